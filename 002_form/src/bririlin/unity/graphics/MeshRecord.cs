/*
 * Records spans of indices added to mesh groups, each a group with a start index and a length, so
 * that Delete can later remove them by calling RemoveIndex on each index in each span. Combine
 * merges the spans of another record into this one.
 */
using System.Collections.Generic;

namespace bririlin.unity.graphics
{
	public class MeshRecord
	{
		internal List<MeshBuilder.Group> Groups = new List<MeshBuilder.Group>();

		internal List<int[]> Indicies = new List<int[]>();

		public MeshRecord()
		{
		}

		internal void Add(MeshBuilder.Group group, int index, int length)
		{
			this.Groups.Add(group);
			this.Indicies.Add(new int[]
			{
				index,
				length
			});
		}

		internal void Dispose()
		{
			this.Groups.Clear();
			// Lists are set to null so that a later Delete returns false instead of acting.
			this.Groups = null;
			this.Indicies.Clear();
			this.Indicies = null;
		}

		public bool Delete()
		{
			if (this.Indicies == null || this.Groups == null)
			{
				return false;
			}
			// Spans are visited newest first, and each index in a span is passed to RemoveIndex.
			for (int i = this.Groups.Count - 1; i >= 0; i--)
			{
				for (int j = 0; j < this.Indicies[i][1]; j++)
				{
					this.Groups[i].RemoveIndex(this.Indicies[i][0] + j);
				}
			}
			return true;
		}

		public void Combine(MeshRecord record)
		{
			if (this.Groups == null)
			{
				this.Groups = new List<MeshBuilder.Group>();
			}
			if (this.Indicies == null)
			{
				this.Indicies = new List<int[]>();
			}
			if (record.Groups == null)
			{
				return;
			}
			// Adds the other record's groups and its span arrays without copying them.
			for (int i = 0; i < record.Groups.Count; i++)
			{
				this.Groups.Add(record.Groups[i]);
				this.Indicies.Add(record.Indicies[i]);
			}
		}

		/// <summary>
		/// When only one record is non-null it is returned; otherwise record2's spans are merged
		/// into record1.
		/// </summary>
		public static MeshRecord Combine(MeshRecord record1, MeshRecord record2)
		{
			if (record1 == null && record2 != null)
			{
				return record2;
			}
			if (record1 != null && record2 == null)
			{
				return record1;
			}
			record1.Combine(record2);
			return record1;
		}
	}
}
