/*
 * Stores one race's results as team rows (id, points) and racer rows (team id, driver, time), with
 * a byte-oriented binary form. EntryRecord looks teams up here and treats the row index from
 * SearchTeamRecord as that team's finishing position.
 */
using java.io;

namespace record
{
	public class RaceRecord
	{
		public int[][] teams_;
		public int[][] racers_;

		public RaceRecord()
		{
			this.teams_ = new int[0][];
			this.racers_ = new int[0][];
		}

		public void Serialize(OutputStream os)
		{
			// Format: team count, then id and points as signed bytes; racer count, then team id as
			// signed byte, driver as unsigned byte and time as int.
			bririlin.unity.util.StreamUtil.WriteByte(os, (sbyte)this.teams_.Length);
			for (int i = 0; i < this.teams_.Length; i++)
			{
				int[] ds = this.teams_[i];
				bririlin.unity.util.StreamUtil.WriteByte(os, (sbyte)ds[RaceRecord.TEAM_TEAMID]);
				bririlin.unity.util.StreamUtil.WriteByte(os, (sbyte)ds[RaceRecord.TEAM_POINT]);
			}

			bririlin.unity.util.StreamUtil.WriteByte(os, (sbyte)this.racers_.Length);
			for (int i = 0; i < this.racers_.Length; i++)
			{
				int[] ds = this.racers_[i];
				bririlin.unity.util.StreamUtil.WriteByte(os, (sbyte)ds[RaceRecord.RACER_TEAMID]);
				bririlin.unity.util.StreamUtil.WriteByte(os, (byte)ds[RaceRecord.RACER_DRIVER]);
				bririlin.unity.util.StreamUtil.WriteInt(os, ds[RaceRecord.RACER_TIME]);
			}
		}

		public void Deserialize(InputStream sis)
		{
			int length = bririlin.unity.util.StreamUtil.ReadByte(sis);
			// Rows get three columns but only two are read, so TEAM_BESTRANK stays 0 after
			// loading.
			this.teams_ = java.util.JTool.MakeArray<int[][]>(new int[] { length, 3 });
			for (int i = 0; i < this.teams_.Length; i++)
			{
				int[] ds = this.teams_[i];
				ds[RaceRecord.TEAM_TEAMID] = bririlin.unity.util.StreamUtil.ReadByte(sis);
				ds[RaceRecord.TEAM_POINT] = bririlin.unity.util.StreamUtil.ReadByte(sis);
			}

			length = bririlin.unity.util.StreamUtil.ReadByte(sis);
			this.racers_ = java.util.JTool.MakeArray<int[][]>(new int[] { length, 3 });
			for (int i = 0; i < this.racers_.Length; i++)
			{
				int[] ds = this.racers_[i];
				ds[RaceRecord.RACER_TEAMID] = bririlin.unity.util.StreamUtil.ReadByte(sis);
				ds[RaceRecord.RACER_DRIVER] = bririlin.unity.util.StreamUtil.ReadUnsignedByte(sis);
				ds[RaceRecord.RACER_TIME] = bririlin.unity.util.StreamUtil.ReadInt(sis);
			}
		}

		/// <summary>
		/// Returns the stored row itself, not a copy; null when the team is absent.
		/// </summary>
		public int[] GetTeamRecord(int teamId)
		{
			int pos = SearchTeamRecord(teamId);
			if (pos == -1)
			{
				return null;
			}
			return teams_[pos];
		}

		/// <summary>
		/// Linear scan returning the first matching index, or -1.
		/// </summary>
		public int SearchTeamRecord(int teamId)
		{
			for (int i = 0; i < this.teams_.Length; i++)
			{
				if (this.teams_[i][RaceRecord.TEAM_TEAMID] == teamId)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Column indexes into the rows; each *_END constant is the row width, 3.
		/// </summary>
		public const int TEAM_TEAMID = 0;
		public const int TEAM_POINT = 1;
		public const int TEAM_BESTRANK = 2;
		public const int TEAM_END = 3;

		public const int RACER_TEAMID = 0;
		public const int RACER_DRIVER = 1;
		public const int RACER_TIME = 2;
		public const int RACER_END = 3;
	}
}
