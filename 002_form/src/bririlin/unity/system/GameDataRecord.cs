using System.Collections.Generic;

using java.io;
using bririlin.unity.util;

namespace bririlin.unity.system
{
	/// <summary>
	/// One record of a player's data kept by the service's game data store, keyed by friend id
	/// and record number. Columns named v* hold numbers, s* strings and d* data. A column added
	/// without a value is asked for; a column added with a value is written. A string given to a
	/// number column (for example "v1+1") is handed to the store as an expression.
	/// </summary>
	public class GameDataRecord
	{
		private const byte TYPE_NONE = 0;
		private const byte TYPE_LONG = 1;
		private const byte TYPE_STRING = 2;
		private const byte TYPE_DATA = 3;

		private int friendId_;
		private int number_;
		private bool create_;
		private bool exist_;
		private readonly List<string> names_ = new List<string>();
		private readonly Dictionary<string, object> values_ = new Dictionary<string, object>();

		/// <summary>The player's own record of the given number. With create, a missing record is made.</summary>
		public GameDataRecord(int number, bool create)
			: this(-1, number, create)
		{
		}

		public GameDataRecord(int friendId, int number, bool create)
		{
			friendId_ = friendId;
			number_ = number;
			create_ = create;
		}

		/// <summary>A request for the comma-separated columns of another player's record.</summary>
		public GameDataRecord(int friendId, int number, string columns)
			: this(friendId, number, false)
		{
			foreach (string c in columns.Split(','))
			{
				if (c.Trim().Length > 0)
				{
					Add(c.Trim());
				}
			}
		}

		private void Put(string name, object value)
		{
			if (!names_.Contains(name))
			{
				names_.Add(name);
			}
			values_[name] = value;
		}

		public void Add(string name)
		{
			Put(name, null);
		}

		public void Add(string name, long value)
		{
			Put(name, value);
		}

		public void Add(string name, string value)
		{
			Put(name, value);
		}

		public void Add(string name, byte[] value)
		{
			Put(name, value);
		}

		public string[] GetNames()
		{
			return names_.ToArray();
		}

		/// <summary>Whether the store held the record when it answered.</summary>
		public bool Exist()
		{
			return exist_;
		}

		public int GetFriendId()
		{
			return friendId_;
		}

		public int GetNumber()
		{
			return number_;
		}

		/// <summary>A number column; 0 when the record has no such value.</summary>
		public long GetValue(string name)
		{
			object v;
			if (values_.TryGetValue(name, out v) && v is long)
			{
				return (long)v;
			}
			return 0L;
		}

		public int GetInteger(string name)
		{
			return (int)GetValue(name);
		}

		public string GetString(string name)
		{
			object v;
			values_.TryGetValue(name, out v);
			return v as string;
		}

		public byte[] GetData(string name)
		{
			object v;
			values_.TryGetValue(name, out v);
			return v as byte[];
		}

		internal void Write(OutputStream os)
		{
			StreamUtil.WriteInt(os, friendId_);
			StreamUtil.WriteInt(os, number_);
			StreamUtil.WriteBoolean(os, create_);
			WriteColumns(os);
		}

		private void WriteColumns(OutputStream os)
		{
			StreamUtil.WriteInt(os, names_.Count);
			foreach (string name in names_)
			{
				object v = values_[name];
				StreamUtil.WriteString(os, name);
				if (v is long)
				{
					StreamUtil.WriteByte(os, TYPE_LONG);
					StreamUtil.WriteLong(os, (long)v);
				}
				else if (v is string)
				{
					StreamUtil.WriteByte(os, TYPE_STRING);
					StreamUtil.WriteString(os, (string)v);
				}
				else if (v is byte[])
				{
					StreamUtil.WriteByte(os, TYPE_DATA);
					StreamUtil.Write(os, (byte[])v, true);
				}
				else
				{
					StreamUtil.WriteByte(os, TYPE_NONE);
				}
			}
		}

		/// <summary>Reads a record as the store sends it: exist, friend id, number, columns.</summary>
		internal static GameDataRecord Read(InputStream stream)
		{
			bool exist = StreamUtil.ReadBoolean(stream);
			int friendId = StreamUtil.ReadInt(stream);
			int number = StreamUtil.ReadInt(stream);
			GameDataRecord r = new GameDataRecord(friendId, number, false);
			r.exist_ = exist;
			int count = StreamUtil.ReadInt(stream);
			for (int i = 0; i < count; i++)
			{
				string name = StreamUtil.ReadString(stream);
				byte type = StreamUtil.ReadUnsignedByte(stream);
				if (type == TYPE_LONG) r.Put(name, StreamUtil.ReadLong(stream));
				else if (type == TYPE_STRING) r.Put(name, StreamUtil.ReadString(stream));
				else if (type == TYPE_DATA) r.Put(name, StreamUtil.Read(stream, true));
				else r.Put(name, null);
			}
			return r;
		}
	}
}
