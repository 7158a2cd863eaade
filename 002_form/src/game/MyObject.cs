/*
 * MyObject holds one scene object's position, velocity, sprite animation state and depth sort key.
 * MyObjectManager keeps these objects in a list and offers depth sorting, lookups by type and id,
 * and removal of killed objects. Update moves an object by its velocity, recomputes its depth,
 * steps its sprite frame, and flags kill once the frames run out. Killed objects stay in the list
 * until CheckAndKill removes them.
 */
using System.Collections.Generic;
using bririlin.unity.ui;

namespace game
{
	public class MyObject
	{
		public int type;
		public int id;
		public float x;
		public float y;
		public float h;
		public float vx;
		public float vy;
		public float vh;
		public float speed;
		public int sebId = -1;
		public Seb seb;
		public int state;
		public int dir = -1;
		public int frame;
		public int wait;
		public int count;
		public long depth;
		public int depthOffset;
		public int layer;
		public int alpha = 0xff;
		public float angle;
		public int[] args = new int[10];
		public float[] argsf = new float[10];
		public DataPack data;
		public object obj;
		public bool kill;
		private bool updated;

		public MyObject()
		{}

		public void Update()
		{
			if (this.kill)
				return;

			this.x += this.vx;
			this.y += this.vy;
			this.h += this.vh;

			// Layer dominates the key, and y then depthOffset order objects within a layer. For
			// example, layer 1, y 2.5 and offset 10 give 500000 + 1260 = 501260. Layers stay
			// separate only while y * 500 + depthOffset stays below 500000.
			this.depth = layer * 1000L * 500L + (int)(this.y * 500 + this.depthOffset);
			// The frame never advances on an object's first Update, because updated is still
			// false. A wait of -1 (the default) disables animation. Otherwise the frame advances
			// when count is a multiple of wait + 1. With wait 2, that happens at counts 3, 6, 9
			// and so on.
			if (this.updated && this.seb != null && this.count >= 0 && this.wait >= 0)
			{
				if (this.count % (this.wait + 1) == 0)
				{
					this.frame++;
					if (this.frame >= this.seb.GetMaxFrame())
					{
						this.kill = true;
					}
				}
			}

			// Type -99 is a one-shot sound object: it plays sound effect id and kills itself. A
			// negative starting count delays this by that many updates, since count rises by one
			// per call.
			if (this.type == -99 && this.count >= 0)
			{
				main.AppData apdat = main.AppData.GetInstance();
				apdat.PlaySe(this.id);
				kill = true;
			}
			this.count++;
			this.updated = true;
		}
	}

	public class MyObjectManager
	{
		public List<MyObject> list_ = new List<MyObject>();

		public MyObjectManager()
		{}

		/// <summary>
		/// This is a bubble sort into ascending depth. Swaps happen only on strictly greater depth,
		/// so objects with equal depth keep their insertion order.
		/// </summary>
		public void ZSort()
		{
			for (int n = 0; n < this.list_.Count - 1; n++)
			{
				for (int i = this.list_.Count - 1; i > n; i--)
				{
					if (this.list_[i - 1].depth > this.list_[i].depth)
					{
						MyObject temp = list_[i];
						this.list_[i] = (this.list_[i - 1]);
						this.list_[i - 1] = temp;
					}
				}
			}
		}

		public void CheckAndKill()
		{
			// The loop walks backwards so that RemoveAt never shifts an entry that has not been
			// checked yet.
			for (int n = list_.Count - 1; n >= 0; n--)
			{
				if (list_[n].kill)
				{
					list_.RemoveAt(n);
				}
			}
		}

		/// <summary>
		/// Returns the first match in the current list order, which ZSort may have changed, or null
		/// if there is none.
		/// </summary>
		public MyObject Search(int type)
		{
			for (int n = 0; n < this.list_.Count; n++)
			{
				MyObject o = this.list_[n];
				if (o.type == type)
					return o;
			}

			return null;
		}

		public MyObject Search(int type, int id)
		{
			for (int n = 0; n < this.list_.Count; n++)
			{
				MyObject o = this.list_[n];
				if (o.type == type && o.id == id)
					return o;
			}

			return null;
		}

		public MyObject[] SearchAll(int type)
		{
			List<MyObject> objs = new List<MyObject>();
			for (int n = 0; n < this.list_.Count; n++)
			{
				MyObject o = this.list_[n];
				if (o.type == type)
					objs.Add(o);
			}

			return objs.ToArray();
		}

		public MyObject[] SearchAll(int type, int id)
		{
			List<MyObject> objs = new List<MyObject>();
			for (int n = 0; n < this.list_.Count; n++)
			{
				MyObject o = this.list_[n];
				if (o.type == type && o.id == id)
					objs.Add(o);
			}

			return objs.ToArray();
		}

		public MyObject Add(MyObject obj)
		{
			this.list_.Add(obj);
			return obj;
		}

		/// <summary>
		/// Depth uses the same formula as Update, so a freshly added object sorts correctly before
		/// its first update.
		/// </summary>
		public MyObject Add(int type, int id, float x, float y, float h = 0, int layer = 0, int depthOffset = 0, Seb seb = null, int frame = 0, int wait = -1)
		{
			MyObject obj = new MyObject();
			obj.type = type;
			obj.id = id;
			obj.x = x;
			obj.y = y;
			obj.h = h;
			obj.layer = layer;
			obj.depthOffset = depthOffset;
			obj.depth = layer * 1000L * 500L + (int)(y * 500 + depthOffset);
			obj.seb = seb;
			obj.frame = frame;
			obj.wait = wait;
			return Add(obj);
		}

		public void Remove(MyObject obj)
		{
			// MyObject does not override Equals, so this removes the first entry that is this same
			// instance.
			this.list_.Remove(obj);
		}

		public void Clear()
		{
			this.list_.Clear();
		}
	}
}
