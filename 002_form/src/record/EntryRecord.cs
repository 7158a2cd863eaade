/*
 * Tracks a series of races: RaceRecord slots filled by circuit, a standings table of team id and
 * cumulative points, and a progress count. AddRaceRecord stores a race, adds its team points to
 * the standings and re-sorts them, using GetRankNum to break ties. Serialize and Deserialize share
 * one byte layout.
 */
using java.io;
using bririlin.unity.ui;

namespace record
{
	public class EntryRecord
	{
		/// <summary>
		/// Number of races stored; only records_[0..progress_-1] are read by GetRaceRecord,
		/// GetRankNum and CheckEnd.
		/// </summary>
		public int progress_;
		public RaceRecord[] records_;
		public int[][] temas_;

		public EntryRecord()
		{
			this.records_ = new RaceRecord[0];
			this.temas_ = new int[0][];
		}

		public void Serialize(OutputStream os)
		{
			// Layout: record count byte, each record, standings count byte, each row's values as
			// bytes, then progress; every value goes through an sbyte cast.
			bririlin.unity.util.StreamUtil.WriteByte(os, (sbyte)this.records_.Length);
			for (int i = 0; i < this.records_.Length; i++) this.records_[i].Serialize(os);
			bririlin.unity.util.StreamUtil.WriteByte(os, (sbyte)this.temas_.Length);
			for (int i = 0; i < this.temas_.Length; i++)
			{
				int[] ds = this.temas_[i];
				for (int s = 0; s < ds.Length; s++)
				{
					bririlin.unity.util.StreamUtil.WriteByte(os, (sbyte)ds[s]);
				}
			}
			bririlin.unity.util.StreamUtil.WriteByte(os, (sbyte)this.progress_);
		}

		public void Deserialize(InputStream stream)
		{
			int length = bririlin.unity.util.StreamUtil.ReadByte(stream);
			this.records_ = new RaceRecord[length];
			for (int i = 0; i < this.records_.Length; i++)
			{
				this.records_[i] = new RaceRecord();
				this.records_[i].Deserialize(stream);
			}

			length = bririlin.unity.util.StreamUtil.ReadByte(stream);
			// Each standings row is read back as exactly two values, team id then points.
			this.temas_ = java.util.JTool.MakeArray<int[][]>(new int[] { length, 2 });
			for (int i = 0; i < this.temas_.Length; i++)
			{
				int[] ds = this.temas_[i];
				for (int s = 0; s < ds.Length; s++)
				{
					ds[s] = bririlin.unity.util.StreamUtil.ReadByte(stream);
				}
			}

			this.progress_ = bririlin.unity.util.StreamUtil.ReadByte(stream);
		}

		public void AddRaceRecord(RaceRecord record, data.EntryData entry)
		{
			// The slot comes from entry.nextCircuit_, so progress_ ends one past that circuit.
			this.progress_ = entry.nextCircuit_;
			this.records_[progress_] = record;
			this.progress_++;
			for (int i = 0; i < this.temas_.Length; i++)
			{
				int[] teams = this.temas_[i];
				int[] team = record.GetTeamRecord(teams[0]);
				if (team != null)
				{
					teams[1] += team[1];
				}
			}

			// Bubble sort into descending order: more points first; on equal points a team whose
			// id equals TEAM_TEAMID (0) gains one; then more finishes at position 0, then 1, and
			// so on; finally the larger team id. E.g. rows [2,4],[7,9] compare 4<9 and swap to
			// [7,9],[2,4].
			for (int i = 0; i < this.temas_.Length - 1; i++)
			{
				for (int j = this.temas_.Length - 1; j > i; j--)
				{
					int[] teams0 = this.temas_[j - 1];
					int[] teams1 = this.temas_[j];
					int point0 = teams0[1];
					int point1 = teams1[1];
					if (point0 == point1)
					{
						if (teams0[0] == EntryRecord.TEAM_TEAMID || teams1[0] == EntryRecord.TEAM_TEAMID)
						{
							if (teams0[0] == EntryRecord.TEAM_TEAMID)
							{
								point0++;
							}
							if (teams1[0] == EntryRecord.TEAM_TEAMID)
							{
								point1++;
							}
						}
					}

					for (int k = 0; k < this.temas_.Length; k++)
					{
						if (point0 != point1)
						{
							break;
						}
						point0 = GetRankNum(teams0[0], k);
						point1 = GetRankNum(teams1[0], k);
					}

					if (point0 == point1)
					{
						point0 = teams0[0];
						point1 = teams1[0];
					}
					if (point0 < point1)
					{
						//	ài¥ÇÃícÇ…ÇµÇÊÇ§
						int[] tmp = this.temas_[j];
						this.temas_[j] = this.temas_[j - 1];
						this.temas_[j - 1] = tmp;
					}
				}
			}
		}

		/**
		 * îÕàÕäOÇÃèÍçáÇÕ nullÇï‘Ç∑ÅB
		 */
		public RaceRecord GetRaceRecord(int index)
		{
			// Any index at or past progress_ returns null, even if that slot is already allocated.
			if (this.progress_ <= index)
			{
				return null;
			}
			return this.records_[index];
		}

		public bool CheckEnd()
		{
			if (this.progress_ < this.records_.Length)
			{
				return false;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Counts played races where the team sits at index rank of that race's teams_; an absent
		/// team gives -1 and never matches.
		/// </summary>
		public int GetRankNum(int team, int rank)
		{
			int counter = 0;
			for (int i = 0; i < this.progress_; i++)
			{
				int posi = this.records_[i].SearchTeamRecord(team);
				if (posi == rank)
				{
					counter++;
				}
			}
			return counter;
		}

		public const int TEAM_TEAMID = 0;
		public const int TEAM_POINT = 1;
		public const int TEAM_END = 2;
	}
}
