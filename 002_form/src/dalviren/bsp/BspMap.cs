using System;
using System.Collections.Generic;

namespace dalviren.bsp
{
	/// <summary>
	/// Where an object sits in a BspMap: the cells its rect covers and the order it was added in.
	/// </summary>
	public class BspKey
	{
		internal long order_;
		internal int x1_, y1_, x2_, y2_;
		internal bool placed_;
	}

	/// <summary>
	/// A space split into equal cells for finding the objects whose rects meet a given area.
	/// Every added object is also kept in a list in the order it was added.
	/// </summary>
	public class BspMap<T> where T : class, IBspObject
	{
		private readonly float cellW_;
		private readonly float cellH_;
		private readonly Dictionary<long, List<T>> cells_ = new Dictionary<long, List<T>>();
		private readonly List<T> list_ = new List<T>();
		private readonly HashSet<T> found_ = new HashSet<T>();
		private T[] result_ = new T[16];
		private long order_;

		public BspMap(int cellWidth, int cellHeight)
		{
			cellW_ = Math.Max(1, cellWidth);
			cellH_ = Math.Max(1, cellHeight);
		}

		public int Count
		{
			get { return list_.Count; }
		}

		public T this[int index]
		{
			get { return list_[index]; }
		}

		private static long CellId(int cx, int cy)
		{
			return ((long)cx << 32) ^ (uint)cy;
		}

		public void Add(T obj)
		{
			if (obj.GetBspKey() != null)
			{
				Remove(obj);
			}
			BspKey key = new BspKey();
			key.order_ = order_++;
			obj.SetBspKey(key);
			list_.Add(obj);
			Place(obj, key);
		}

		public void Remove(T obj)
		{
			BspKey key = obj.GetBspKey();
			if (key == null)
			{
				return;
			}
			Unplace(obj, key);
			list_.Remove(obj);
			obj.SetBspKey(null);
		}

		/// <summary>Moves the object to the cells of its current rect.</summary>
		public void Update(T obj)
		{
			BspKey key = obj.GetBspKey();
			if (key == null)
			{
				return;
			}
			Unplace(obj, key);
			Place(obj, key);
		}

		private void Place(T obj, BspKey key)
		{
			UnityEngine.Rect r;
			if (!obj.GetBspRect(out r))
			{
				return;
			}
			key.x1_ = (int)Math.Floor(r.x / cellW_);
			key.y1_ = (int)Math.Floor(r.y / cellH_);
			key.x2_ = (int)Math.Floor((r.x + r.width) / cellW_);
			key.y2_ = (int)Math.Floor((r.y + r.height) / cellH_);
			for (int cy = key.y1_; cy <= key.y2_; cy++)
			{
				for (int cx = key.x1_; cx <= key.x2_; cx++)
				{
					List<T> cell;
					long id = CellId(cx, cy);
					if (!cells_.TryGetValue(id, out cell))
					{
						cell = new List<T>();
						cells_[id] = cell;
					}
					cell.Add(obj);
				}
			}
			key.placed_ = true;
		}

		private void Unplace(T obj, BspKey key)
		{
			if (!key.placed_)
			{
				return;
			}
			for (int cy = key.y1_; cy <= key.y2_; cy++)
			{
				for (int cx = key.x1_; cx <= key.x2_; cx++)
				{
					List<T> cell;
					if (cells_.TryGetValue(CellId(cx, cy), out cell))
					{
						cell.Remove(obj);
					}
				}
			}
			key.placed_ = false;
		}

		/// <summary>
		/// Finds the objects whose rects meet the area, in the order they were added. The array
		/// is reused by the next call and may be longer than the returned count.
		/// </summary>
		public int GetRange(float x, float y, float width, float height, out T[] result)
		{
			found_.Clear();
			List<T> hits = new List<T>();
			int x1 = (int)Math.Floor(x / cellW_);
			int y1 = (int)Math.Floor(y / cellH_);
			int x2 = (int)Math.Floor((x + width) / cellW_);
			int y2 = (int)Math.Floor((y + height) / cellH_);
			for (int cy = y1; cy <= y2; cy++)
			{
				for (int cx = x1; cx <= x2; cx++)
				{
					List<T> cell;
					if (!cells_.TryGetValue(CellId(cx, cy), out cell))
					{
						continue;
					}
					foreach (T obj in cell)
					{
						if (found_.Contains(obj))
						{
							continue;
						}
						UnityEngine.Rect r;
						if (!obj.GetBspRect(out r))
						{
							continue;
						}
						if (r.x <= x + width && x <= r.x + r.width && r.y <= y + height && y <= r.y + r.height)
						{
							found_.Add(obj);
							hits.Add(obj);
						}
					}
				}
			}
			hits.Sort((a, b) => a.GetBspKey().order_.CompareTo(b.GetBspKey().order_));
			if (result_.Length < hits.Count)
			{
				result_ = new T[Math.Max(hits.Count, result_.Length * 2)];
			}
			hits.CopyTo(result_);
			result = result_;
			return hits.Count;
		}
	}
}
