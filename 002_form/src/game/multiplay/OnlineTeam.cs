using System;
using data;
using game;
using java.io;
using bririlin.unity.util;
using bririlin.unity.system;
using main;

namespace game.multiplay
{
	/// <summary>
	/// A rival team of the match races: a default team from online_teams.txt, a team another
	/// player uploaded (found through the game data search), or the team of an arena log. Its
	/// owner, car and driver are packed into an info string (BattleLog.MakeInfo) that the server
	/// keeps as s_info.
	/// </summary>
	public class OnlineTeam
	{
		private static AppData apdat_;

		public int id_ = -1;
		public int friendId_ = -1;
		public string name_;
		public int leaguePoint_;
		public int color_;
		public long defensed_;
		/// <summary>
		/// The money and grain the team had when it was found (money, grain of the search).
		/// </summary>
		public long money_;
		public int grain_;
		public Owner owner_;
		public Car car_;
		public Character driver_;
		public int[] simulator_ = new int[4];
		/// <summary>
		/// The car's specks (Car.GetSpeck ids, as many as a car has): 0..3 as the team uploaded
		/// them (1 speed, 2 accel, 3 curve), the rest its car's; the match entry reads 18 and 22..25.
		/// </summary>
		public int[] carSpeck_ = new int[28];

		public OnlineTeam()
		{
			if (apdat_ == null)
				apdat_ = AppData.GetInstance();
			owner_ = new Owner();
			car_ = new Car(-1);
			driver_ = new Character(-1);
			driver_.NewGame();
		}

		/// <summary>
		/// A default team; it has no friend id, so it is a ghost.
		/// </summary>
		public OnlineTeam(OnlineTeamData data)
			: this()
		{
			id_ = data.id_;
			name_ = data.name_;
			leaguePoint_ = data.leaguePoint_;
			color_ = data.color_;
			owner_ = new Owner(data.ownerGender_, data.ownerHead_, data.ownerCareer_);
			car_ = new Car(-1, 0, data.carId_, data.carDrive_);
			car_.SetLevel(data.carLevel_);
			car_.ResetSpeck(true);
			car_.nitro_ = data.carNitro_;
			driver_.level_ = data.driverSkill_;
			for (int i = 0; i < carSpeck_.Length; i++)
				carSpeck_[i] = car_.GetSpeck(i, true, true);
		}

		/// <summary>
		/// A team another player uploaded, from the columns friendid, t_user.name, league and
		/// s_info of the game data search.
		/// </summary>
		public OnlineTeam(GameDataRecord record)
			: this()
		{
			friendId_ = record.GetFriendId();
			name_ = record.GetString("t_user.name");
			leaguePoint_ = (int)record.GetValue("league");
			money_ = record.GetValue("money");
			grain_ = (int)record.GetValue("grain");
			UnpackInfo(record.GetString("s_info"));
		}

		/// <summary>
		/// Reads an info string of BattleLog.MakeInfo. A broken string throws FormatException.
		/// </summary>
		public void UnpackInfo(string info)
		{
			int[] v = BattleLog.SplitInfo(info);
			int i = 0;
			leaguePoint_ = v[i++];
			color_ = v[i++];
			owner_ = new Owner(v[i++], v[i++], v[i++]);
			int carBase = v[i++];
			int carDrive = v[i++];
			car_ = new Car(-1, 0, carBase, carDrive);
			car_.SetLevel(v[i++]);
			car_.color_ = v[i++];
			car_.grade_ = v[i++];
			car_.nitro_ = v[i++];
			driver_ = new Character(v[i++]);
			driver_.NewGame();
			driver_.level_ = v[i++];
			for (int j = 0; j < carSpeck_.Length; j++)
				carSpeck_[j] = j < 4 ? v[i++] : car_.GetSpeck(j, true, true);
			for (int j = 0; j < simulator_.Length; j++)
				simulator_[j] = v[i++];
		}

		public bool IsGhost()
		{
			return friendId_ == -1;
		}

		/// <summary>
		/// The mean of the speed, accel and curve specks.
		/// </summary>
		public int GetPerformance()
		{
			return (carSpeck_[1] + carSpeck_[2] + carSpeck_[3]) / 3;
		}

		/// <summary>
		/// The driver goes as it is uploaded for other players (Character.SerializeUpload): it
		/// belongs to no team of ours, so it leaves nothing for the characters' team pass.
		/// </summary>
		public void Serialize(OutputStream stream)
		{
			StreamUtil.WriteInt(stream, id_);
			StreamUtil.WriteInt(stream, friendId_);
			StreamUtil.WriteString(stream, name_);
			StreamUtil.WriteInt(stream, leaguePoint_);
			StreamUtil.WriteInt(stream, color_);
			StreamUtil.WriteLong(stream, defensed_);
			owner_.Serialize(stream);
			car_.Serialize(stream);
			driver_.SerializeUpload(stream);
			for (int i = 0; i < carSpeck_.Length; i++)
				StreamUtil.WriteInt(stream, carSpeck_[i]);
			for (int i = 0; i < simulator_.Length; i++)
				StreamUtil.WriteInt(stream, simulator_[i]);
		}

		public void Deserialize(InputStream stream)
		{
			id_ = StreamUtil.ReadInt(stream);
			friendId_ = StreamUtil.ReadInt(stream);
			name_ = StreamUtil.ReadString(stream);
			leaguePoint_ = StreamUtil.ReadInt(stream);
			color_ = StreamUtil.ReadInt(stream);
			defensed_ = StreamUtil.ReadLong(stream);
			owner_.Deserialize(stream);
			car_.Deserialize(stream);
			driver_.DeserializeUpload(stream);
			for (int i = 0; i < carSpeck_.Length; i++)
				carSpeck_[i] = StreamUtil.ReadInt(stream);
			for (int i = 0; i < simulator_.Length; i++)
				simulator_[i] = StreamUtil.ReadInt(stream);
		}

		/// <summary>
		/// Called when all of the save is read (TeamData.DeserializeFinal); the driver as
		/// uploaded has no team to resolve.
		/// </summary>
		public void DeserializeFinal()
		{
		}
	}
}
