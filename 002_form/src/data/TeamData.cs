/*
 * Holds one team, plus its found state and victory total. A team is loaded from a data line, built
 * from an OnlineTeam, or restored from a save by id. Serialize writes type_ first and then only
 * the fields that type needs, and Deserialize reads them back in the same order, so the two must
 * change together.
 */
using System;
using java.io;
using java.lang;
using data;
using form;
using game;
using bririlin;
using bririlin.unity;
using bririlin.unity.form;
using bririlin.unity.util;
using main;
using UnityEngine;
using game.multiplay;
using bririlin.unity.system;
namespace data
{
	public class TeamData : BaseData
	{
		private static AppData apdat_ = null;
		public string name_;
		public int group_;
		public int driver_;
		public int color_;
		public string explain_;
		public int victoryTotal_;
		
		public const int STATE_UNFINDED = 0;
		public const int STATE_FINDED = 1;
		public int state_;
		public bool new_;
		public const int TYPE_NORMAL = 0;
		public const int TYPE_CREATE = 1;
		public const int TYPE_RECYCLE = -1;
		public int type_;

		public OnlineTeam onlineTeam_;

		public const int FLAG_INIT_FIND = 1;
		public const int FLAG_RIVAL = 2;

		public TeamData (int id)
		{
			if (apdat_ == null) {
				apdat_ = AppData.GetInstance ();
			}
			id_ = id;
		}

		public TeamData (int id, string src)
		{
			if (apdat_ == null) {
				apdat_ = AppData.GetInstance ();
			}
			id_ = id;
			Load (src);
		}

		/// <summary>
		/// A team built from an online team is TYPE_CREATE and links the online driver back to this
		/// team.
		/// </summary>
		public TeamData (int id, OnlineTeam team)
		{
			if (apdat_ == null) {
				apdat_ = AppData.GetInstance ();
			}
			id_ = id;
			onlineTeam_ = team;
			type_ = TYPE_CREATE;
			name_ = team.name_;
			driver_ = team.driver_.id_;
			color_ = team.color_;
			team.driver_.team_ = this;
		}
		
		public override void NewGame ()
		{
			new_ = false;
			ChangeState (STATE_UNFINDED);
			// Team 0 and teams with FLAG_INIT_FIND start found.
			if (Check (TeamData.FLAG_INIT_FIND) || id_ == 0) {
				ChangeState (TeamData.STATE_FINDED);
			}
			victoryTotal_ = 0;
		}
		
		public void Load (string src)
		{
			int index = 0;
			
			string[] parts = StringUtil.Split (src, "\t");
			id_ = JInteger.ParseInt (parts [index++]);
			name_ = parts [index++];
			group_ = JInteger.ParseInt (parts [index++]);
			driver_ = JInteger.ParseInt (parts [index++]);
			color_ = JInteger.ParseInt (parts [index++]);
			explain_ = parts [index++];
			flag_ = JInteger.ParseInt (parts [index++]);
			type_ = TYPE_NORMAL;
		}
	
		public void ChangeState (int state)
		{
			// new_ is set on every change to found, even if the team was already found.
			state_ = state;
			if (state == STATE_FINDED) {
				new_ = true;
			}
		}
		
		public int GetFriendId ()
		{
			// Team 0 uses the local friend id and online teams use their own; any other team
			// returns -1.
			if (id_ == 0) {
				return BririlinBase.GetInstance ().GetFriendIdInt ();
			}
			if (onlineTeam_ != null) {
				return onlineTeam_.friendId_;
			}
			return -1;
		}
		
		public override void Serialize (OutputStream stream)
		{
			StreamUtil.WriteInt (stream, type_);
			// A recycled team writes only its type. Created teams add id, group and driver. A name
			// is written for created teams and for a normal team 0, since && binds before ||.
			if (type_ == TYPE_RECYCLE) {
				return;
			}
			if (type_ == TYPE_CREATE) {
				StreamUtil.WriteInt (stream, id_);
				StreamUtil.WriteInt (stream, group_);
				StreamUtil.WriteInt (stream, driver_);
			}
			if (id_ == 0 && type_ == TYPE_NORMAL || type_ == TYPE_CREATE) {
				StreamUtil.WriteString (stream, name_);
			}
			StreamUtil.WriteInt (stream, color_);
			StreamUtil.WriteInt (stream, victoryTotal_);
			StreamUtil.WriteShort (stream, (short)state_);
			StreamUtil.WriteBoolean (stream, new_);
			StreamUtil.WriteBoolean (stream, onlineTeam_ != null);
			if (onlineTeam_ != null) {
				onlineTeam_.Serialize (stream);
			}
		}
		
		public override void Deserialize (InputStream stream)
		{
			type_ = StreamUtil.ReadInt (stream);
			if (type_ == TYPE_RECYCLE) {
				return;
			}
			if (type_ == TYPE_CREATE) {
				id_ = StreamUtil.ReadInt (stream);
				group_ = StreamUtil.ReadInt (stream);
				driver_ = StreamUtil.ReadInt (stream);
			}
			// For normal teams id_ is not in the stream, so the id given to the constructor
			// decides whether a name is read.
			if (id_ == 0 && type_ == TYPE_NORMAL || type_ == TYPE_CREATE) {
				name_ = StreamUtil.ReadString (stream);
			}
			color_ = StreamUtil.ReadInt (stream);
			victoryTotal_ = StreamUtil.ReadInt (stream);
			state_ = StreamUtil.ReadShort (stream);
			new_ = StreamUtil.ReadBoolean (stream);
			// This is the boolean written by Serialize, saying whether an OnlineTeam follows.
			bool flag = StreamUtil.ReadBoolean (stream);
			if (flag) {
				onlineTeam_ = new OnlineTeam ();
				onlineTeam_.Deserialize (stream);
			}
		}

		public void  DeserializeFinal ()
		{
			if (onlineTeam_ != null) {
				onlineTeam_.DeserializeFinal ();
			}
		}

		public string GetName ()
		{
			// A rival team with a driver takes that character's name instead of name_.
			if (Check (FLAG_RIVAL) && driver_ != -1) {
				return apdat_.characters_ [driver_].name_;
			}
			return name_;
		}
	} 
}
