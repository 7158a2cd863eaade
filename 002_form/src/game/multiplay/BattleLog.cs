using System;
using data;
using game;
using java.io;
using bririlin;
using bririlin.unity.util;
using main;

namespace game.multiplay
{
	/// <summary>
	/// One match race of the arena: an offence log when the player challenged another team, a
	/// defence log when another player challenged the player (from the arena log list). The
	/// opponent is kept as an info string (vsInfo_) and unpacked into team_.
	/// </summary>
	public class BattleLog : ISerializable
	{
		public enum LogType
		{
			Offence,
			Defence,
		}

		/// <summary>
		/// CHALLENGER: the opponent challenged the player (a defence log).
		/// </summary>
		public enum BTYPE
		{
			OPPONENT,
			CHALLENGER,
		}

		/// <summary>
		/// How long a challenger may be answered with a revenge race.
		/// </summary>
		public const long REVENGE_TIME = 24L * 60 * 60 * 1000;

		public LogType logType_;
		public BTYPE type_;
		public int vsFriendid_;
		public int key_;
		public string myInfo_;
		public string vsInfo_;
		/// <summary>
		/// -1 undecided, 0 lost, 1 won.
		/// </summary>
		public int result_ = -1;
		public int myScore_;
		public int vsScore_;
		public int revengeScore_;
		public bool isRevenge_;
		public bool decision_;
		public bool sendScore_;
		public bool sendLog_;
		public bool new_;
		public bool read_;
		public long timestamp_;
		public byte[] data_;
		public OnlineTeam team_;

		public BattleLog()
		{
		}

		public BattleLog(LogType type)
		{
			logType_ = type;
			type_ = type == LogType.Defence ? BTYPE.CHALLENGER : BTYPE.OPPONENT;
		}

		/// <summary>
		/// Unpacks the opponent's info string into team_. A broken string throws
		/// FormatException.
		/// </summary>
		public void UnpackInfo()
		{
			OnlineTeam team = new OnlineTeam();
			team.friendId_ = vsFriendid_;
			team.name_ = string.Empty + vsFriendid_;
			team.UnpackInfo(vsInfo_);
			team_ = team;
		}

		/// <summary>
		/// Time left to answer this challenge, 0 when it is over.
		/// </summary>
		public long GetRevangeRemainTime()
		{
			return Math.Max(0L, timestamp_ + REVENGE_TIME - ClockTime.GetTime());
		}

		/// <summary>
		/// Packs a team into the info string that OnlineTeam.UnpackInfo reads: league point,
		/// team color, owner (gender, head, career), car (base, drive, level, color, grade,
		/// nitro), driver (id, level), car specks 0..3 and the four simulator powers.
		/// </summary>
		public static string MakeInfo(TeamData team, int leaguePoint, Owner owner, Car car, Character driver, int[] simulator)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append(leaguePoint).Append(',').Append(team.color_);
			sb.Append(',').Append(owner.gender_).Append(',').Append(owner.head_).Append(',').Append(owner.career_);
			sb.Append(',').Append(car.base_).Append(',').Append(car.drive_).Append(',').Append(car.level_);
			sb.Append(',').Append(car.color_).Append(',').Append(car.grade_).Append(',').Append(car.nitro_);
			sb.Append(',').Append(driver.id_).Append(',').Append(driver.level_);
			for (int i = 0; i < 4; i++)
				sb.Append(',').Append(car.GetSpeck(i, true, true));
			for (int i = 0; i < 4; i++)
				sb.Append(',').Append(simulator != null && i < simulator.Length ? simulator[i] : 0);
			return sb.ToString();
		}

		/// <summary>
		/// The owner of an info string.
		/// </summary>
		public static Owner MakeOwner(string info)
		{
			int[] v = SplitInfo(info);
			return new Owner(v[2], v[3], v[4]);
		}

		internal static int[] SplitInfo(string info)
		{
			if (info == null)
				throw new FormatException("no info");
			string[] ss = info.Split(',');
			if (ss.Length < 21)
				throw new FormatException("info: " + info);
			int[] v = new int[ss.Length];
			for (int i = 0; i < ss.Length; i++)
				v[i] = int.Parse(ss[i]);
			return v;
		}

		public void Serialize(OutputStream stream)
		{
			StreamUtil.WriteInt(stream, (int)logType_);
			StreamUtil.WriteInt(stream, (int)type_);
			StreamUtil.WriteInt(stream, vsFriendid_);
			StreamUtil.WriteInt(stream, key_);
			StreamUtil.WriteString(stream, myInfo_);
			StreamUtil.WriteString(stream, vsInfo_);
			StreamUtil.WriteInt(stream, result_);
			StreamUtil.WriteInt(stream, myScore_);
			StreamUtil.WriteInt(stream, vsScore_);
			StreamUtil.WriteInt(stream, revengeScore_);
			StreamUtil.WriteBoolean(stream, isRevenge_);
			StreamUtil.WriteBoolean(stream, decision_);
			StreamUtil.WriteBoolean(stream, sendScore_);
			StreamUtil.WriteBoolean(stream, sendLog_);
			StreamUtil.WriteBoolean(stream, new_);
			StreamUtil.WriteBoolean(stream, read_);
			StreamUtil.WriteLong(stream, timestamp_);
			StreamUtil.WriteBoolean(stream, data_ != null);
			if (data_ != null)
				StreamUtil.Write(stream, data_, true);
		}

		public void Deserialize(InputStream stream)
		{
			logType_ = (LogType)StreamUtil.ReadInt(stream);
			type_ = (BTYPE)StreamUtil.ReadInt(stream);
			vsFriendid_ = StreamUtil.ReadInt(stream);
			key_ = StreamUtil.ReadInt(stream);
			myInfo_ = StreamUtil.ReadString(stream);
			vsInfo_ = StreamUtil.ReadString(stream);
			result_ = StreamUtil.ReadInt(stream);
			myScore_ = StreamUtil.ReadInt(stream);
			vsScore_ = StreamUtil.ReadInt(stream);
			revengeScore_ = StreamUtil.ReadInt(stream);
			isRevenge_ = StreamUtil.ReadBoolean(stream);
			decision_ = StreamUtil.ReadBoolean(stream);
			sendScore_ = StreamUtil.ReadBoolean(stream);
			sendLog_ = StreamUtil.ReadBoolean(stream);
			new_ = StreamUtil.ReadBoolean(stream);
			read_ = StreamUtil.ReadBoolean(stream);
			timestamp_ = StreamUtil.ReadLong(stream);
			data_ = StreamUtil.ReadBoolean(stream) ? StreamUtil.Read(stream, true) : null;
		}
	}
}
