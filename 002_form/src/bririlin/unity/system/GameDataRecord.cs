using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace bririlin.unity.system
{
	/// <summary>
	/// One record of a player's game data on the server: the player's friend id (-1 for this
	/// player), a record number and named columns. Add(column, value) writes a column, Add(column)
	/// asks for it; after BririlinBase.ConnectGameData the record holds what the server answered.
	/// A text value of the form "column+n" adds n to the column on the server.
	/// On the wire a record is lines "column\tvalue", values written "s:" url-encoded text, "n:"
	/// a number or "b:" base64 data; a reply starts with the line "friendid\tnumber".
	/// </summary>
	public class GameDataRecord
	{
		private int friendId_;
		private int number_;
		private bool create_;
		private readonly List<string> reads_ = new List<string>();
		private readonly Dictionary<string, string> writes_ = new Dictionary<string, string>();
		private readonly Dictionary<string, string> values_ = new Dictionary<string, string>();
		private bool exist_;

		public GameDataRecord(int number, bool create) : this(-1, number, create)
		{
		}

		public GameDataRecord(int friendId, int number, bool create)
		{
			friendId_ = friendId;
			number_ = number;
			create_ = create;
		}

		/// <summary>
		/// A record that asks for the comma-separated columns.
		/// </summary>
		public GameDataRecord(int friendId, int number, string columns) : this(friendId, number, false)
		{
			foreach (string c in columns.Split(','))
			{
				Add(c.Trim());
			}
		}

		public void Add(string column)
		{
			if (column.Length > 0 && !reads_.Contains(column))
			{
				reads_.Add(column);
			}
		}

		public void Add(string column, long value)
		{
			writes_[column] = "n:" + value;
		}

		public void Add(string column, string value)
		{
			writes_[column] = "s:" + WebUtility.UrlEncode(value ?? string.Empty);
		}

		public void Add(string column, byte[] data)
		{
			writes_[column] = "b:" + Convert.ToBase64String(data ?? new byte[0]);
		}

		/// <summary>
		/// The columns the record asks for or sends.
		/// </summary>
		public string[] GetNames()
		{
			List<string> names = new List<string>(reads_);
			foreach (string column in writes_.Keys)
			{
				if (!names.Contains(column))
				{
					names.Add(column);
				}
			}
			return names.ToArray();
		}

		public int GetFriendId()
		{
			return friendId_;
		}

		public int GetNumber()
		{
			return number_;
		}

		/// <summary>
		/// True when the server holds this record.
		/// </summary>
		public bool Exist()
		{
			return exist_;
		}

		public long GetValue(string column)
		{
			string v;
			long n;
			if (!values_.TryGetValue(column, out v) || v.Length < 2)
			{
				return 0;
			}
			return long.TryParse(v.Substring(2), out n) ? n : 0;
		}

		public int GetInteger(string column)
		{
			return (int)GetValue(column);
		}

		public string GetString(string column)
		{
			string v;
			if (!values_.TryGetValue(column, out v) || v.Length < 2)
			{
				return null;
			}
			return v.StartsWith("s:") ? WebUtility.UrlDecode(v.Substring(2)) : v.Substring(2);
		}

		public byte[] GetData(string column)
		{
			string v;
			if (!values_.TryGetValue(column, out v) || !v.StartsWith("b:"))
			{
				return null;
			}
			return Convert.FromBase64String(v.Substring(2));
		}

		internal byte[] ToText()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("#create\t").Append(create_ ? "1" : "0").Append('\n');
			foreach (KeyValuePair<string, string> w in writes_)
			{
				sb.Append(w.Key).Append('\t').Append(w.Value).Append('\n');
			}
			foreach (string r in reads_)
			{
				if (!writes_.ContainsKey(r))
				{
					sb.Append(r).Append('\n');
				}
			}
			return Encoding.UTF8.GetBytes(sb.ToString());
		}

		/// <summary>
		/// The record as the server answered it; an empty reply is a record that does not exist.
		/// </summary>
		internal static GameDataRecord FromText(byte[] text, GameDataRecord asked)
		{
			GameDataRecord r = new GameDataRecord(asked.friendId_, asked.number_, false);
			string[] lines = Encoding.UTF8.GetString(text).Split('\n');
			if (lines.Length == 0 || lines[0].Length == 0)
			{
				return r;
			}
			string[] head = lines[0].Split('\t');
			r.friendId_ = int.Parse(head[0]);
			r.number_ = int.Parse(head[1]);
			r.exist_ = true;
			for (int i = 1; i < lines.Length; i++)
			{
				int tab = lines[i].IndexOf('\t');
				if (tab > 0)
				{
					r.values_[lines[i].Substring(0, tab)] = lines[i].Substring(tab + 1);
				}
			}
			return r;
		}
	}
}
