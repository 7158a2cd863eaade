using System;
using System.Collections.Generic;
using System.Text;

using java.io;
using java.lang;
using java.net;
using bririlin.common.cfg;
using bririlin.unity.io;
using bririlin.unity.system.appli;
using bririlin.unity.util;

namespace bririlin.unity.system
{
	/// <summary>
	/// The base of the game's online service: the player's ids on the service, the service's own
	/// saved data, and the requests to its web server.
	/// A request goes to the host given to Init (or to a full URL) as cgi + query, with an
	/// optional body. The reply is "OK", one separator byte and the payload; a split payload is a
	/// run of parts, each a 4-byte big-endian length and its bytes. Numbers and strings in binary
	/// payloads are written as StreamUtil writes them.
	/// </summary>
	public class BririlinBase
	{
		/// <summary>Makes the bytes kept by a backup; null when there is nothing to keep.</summary>
		public delegate byte[] BackupMethod();

		protected static BririlinBase instance_ = null;

		protected bool login_ = false;
		protected bool start_ = false;
		protected int appliVersion_ = 0;

		private static string host_ = string.Empty;
		private static string secureHost_ = string.Empty;
		private static readonly Dictionary<string, int[]> logLevels_ = new Dictionary<string, int[]>();
		private static readonly List<KeyValuePair<string, byte[]>> asyncConnects_ = new List<KeyValuePair<string, byte[]>>();
		private static readonly object asyncLock_ = new object();
		private static bool batching_ = false;

		private int appearFrame_;
		private bool debug_;
		private int flags_;
		private string userId_ = string.Empty;
		private string friendId_ = string.Empty;
		private bool cheater_;
		private int cheatCount_;
		private int startCount_;
		private int startProgress_;
		private int latestVersion_;
		private string[] arguments_ = new string[0];
		private GameAppli[] appList_ = new GameAppli[0];
		private long lastBackupTime_;
		private bool autoBackup_ = true;
		private BackupMethod backupMethod_;
		private bool playing_;
		private bool termination_;

		protected BririlinBase()
		{
		}

		public static BririlinBase GetInstance()
		{
			return instance_;
		}

		//------------------------------------------------------------------
		// 起動と終了

		/// <summary>
		/// Sets the service up: the hosts of its web server, the service data saved earlier (null
		/// or empty for none) and the running application's version.
		/// </summary>
		public void Init(int appearFrame, string host, string secureHost, byte[] data, int appliVersion, bool debug)
		{
			appearFrame_ = appearFrame;
			host_ = (host == null) ? string.Empty : host;
			secureHost_ = (secureHost == null) ? host_ : secureHost;
			appliVersion_ = appliVersion;
			debug_ = debug;
			if (data != null && data.Length > 0)
			{
				Load(data);
			}
			OnInit();
		}

		protected virtual void OnInit()
		{
		}

		/// <summary>
		/// Logs in when needed, reads the latest version and runs OnStart. Each start is counted.
		/// Queued requests wait until EndConnectBatching.
		/// </summary>
		public void Start()
		{
			startProgress_ = 0;
			batching_ = true;
			if (!login_)
			{
				ConnectLogin(true, false);
			}
			ConnectVersion();
			startCount_++;
			start_ = true;
			playing_ = true;
			OnStart();
			startProgress_ = 100;
		}

		public virtual void OnStart()
		{
		}

		protected void SetOnStartProgress(int progress)
		{
			startProgress_ = progress;
		}

		/// <summary>How far Start has gone, 0 to 100.</summary>
		public int GetStartProgress()
		{
			return startProgress_;
		}

		/// <summary>How many times the service has started, this start included.</summary>
		public int GetStartCount()
		{
			return startCount_;
		}

		public virtual void Update()
		{
		}

		public virtual void Finish()
		{
			termination_ = true;
			playing_ = false;
		}

		public bool IsTermination()
		{
			return termination_;
		}

		/// <summary>Whether a game is running (between Start and Finish).</summary>
		public bool IsGamePlaying()
		{
			return playing_;
		}

		/// <summary>Starts over: the next Start logs in again and reads the version anew.</summary>
		public void Reboot()
		{
			login_ = false;
			start_ = false;
			playing_ = false;
			startProgress_ = 0;
		}

		//------------------------------------------------------------------
		// フラグ

		public bool Check(int flag)
		{
			return (flags_ & flag) != 0;
		}

		public void On(int flag)
		{
			flags_ |= flag;
		}

		public void Off(int flag)
		{
			flags_ &= ~flag;
		}

		//------------------------------------------------------------------
		// ユーザー

		public bool IsLogin()
		{
			return login_;
		}

		/// <summary>Logs in when the player has no user id on the service yet.</summary>
		public void SetUserId()
		{
			if (userId_.Length == 0)
			{
				ConnectLogin(true, false);
			}
		}

		protected bool CheckUserId()
		{
			return userId_.Length > 0;
		}

		public string GetUserId()
		{
			return userId_;
		}

		public int GetUserIdInt()
		{
			int id;
			return int.TryParse(userId_, out id) ? id : 0;
		}

		public string GetFriendId()
		{
			return friendId_;
		}

		public int GetFriendIdInt()
		{
			int id;
			return int.TryParse(friendId_, out id) ? id : -1;
		}

		public bool IsCheater()
		{
			return cheater_;
		}

		/// <summary>Marks or clears the cheat flag; each marking is counted.</summary>
		public void SetCheater(bool cheater)
		{
			if (cheater && !cheater_)
			{
				cheatCount_++;
			}
			cheater_ = cheater;
		}

		public int GetCheatCount()
		{
			return cheatCount_;
		}

		/// <summary>Whether the device's country is one the service is not offered in.</summary>
		public bool IsIllegalCountry()
		{
			return Check(FLAG_ILLEGAL_COUNTRY);
		}

		/// <summary>Whether the installed package is not the one the service knows.</summary>
		public bool IsIllegalPackage()
		{
			return Check(FLAG_ILLEGAL_PACKAGE);
		}

		private const int FLAG_ILLEGAL_COUNTRY = 0x40000000;
		private const int FLAG_ILLEGAL_PACKAGE = 0x20000000;

		//------------------------------------------------------------------
		// 引数

		/// <summary>The values the server handed out with the version (see ConnectVersion).</summary>
		public int GetArgumentsNum()
		{
			return arguments_.Length;
		}

		public string GetArgument(int index)
		{
			return (0 <= index && index < arguments_.Length) ? arguments_[index] : null;
		}

		public int GetArgumentInt(int index)
		{
			int v;
			return int.TryParse(GetArgument(index), out v) ? v : 0;
		}

		public int GetLatestVersion()
		{
			return latestVersion_;
		}

		/// <summary>The titles the service lists, read with the version.</summary>
		public GameAppli[] GetAppList(bool released, bool sameLanguage)
		{
			List<GameAppli> list = new List<GameAppli>();
			foreach (GameAppli a in appList_)
			{
				if (released && !a.IsReleaseAndroid() && !a.IsReleaseIOS()) continue;
				if (sameLanguage && a.Language != null && a.Language.Length > 0 && a.Language != Language.GetLanguageCode()) continue;
				list.Add(a);
			}
			return list.ToArray();
		}

		//------------------------------------------------------------------
		// 保存

		/// <summary>The service's own data, as Load reads it back.</summary>
		public byte[] Write()
		{
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			StreamUtil.WriteString(os, userId_);
			StreamUtil.WriteString(os, friendId_);
			StreamUtil.WriteInt(os, flags_);
			StreamUtil.WriteBoolean(os, cheater_);
			StreamUtil.WriteInt(os, cheatCount_);
			StreamUtil.WriteInt(os, startCount_);
			StreamUtil.WriteLong(os, lastBackupTime_);
			StreamUtil.WriteBoolean(os, autoBackup_);
			OnWrite(os);
			return os.ToByteArray();
		}

		public void Load(byte[] data)
		{
			ByteArrayInputStream stream = new ByteArrayInputStream(data);
			try
			{
				userId_ = StreamUtil.ReadString(stream);
				friendId_ = StreamUtil.ReadString(stream);
				flags_ = StreamUtil.ReadInt(stream);
				cheater_ = StreamUtil.ReadBoolean(stream);
				cheatCount_ = StreamUtil.ReadInt(stream);
				startCount_ = StreamUtil.ReadInt(stream);
				lastBackupTime_ = StreamUtil.ReadLong(stream);
				autoBackup_ = StreamUtil.ReadBoolean(stream);
				OnLoad(stream);
			}
			finally
			{
				stream.Close();
			}
		}

		/// <summary>The service's part of a game save, as LoadGame reads it back.</summary>
		public byte[] WriteGame()
		{
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			OnWriteGame(os);
			return os.ToByteArray();
		}

		public void LoadGame(byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				return;
			}
			ByteArrayInputStream stream = new ByteArrayInputStream(data);
			try
			{
				OnLoadGame(stream);
			}
			finally
			{
				stream.Close();
			}
		}

		public void NewGame(bool take)
		{
			OnNewGame(take);
		}

		protected virtual void OnLoad(InputStream stream) { }
		protected virtual void OnWrite(OutputStream os) { }
		protected virtual void OnNewGame(bool take) { }
		protected virtual void OnLoadGame(InputStream stream) { }
		protected virtual void OnWriteGame(OutputStream os) { }

		public virtual void Save() { }
		public virtual void SaveAll() { }
		public virtual void OnSaveGameBegin() { }
		public virtual void OnSaveGameEnd() { }

		//------------------------------------------------------------------
		// バックアップ

		public bool IsAutoBackup
		{
			get { return autoBackup_; }
			set { autoBackup_ = value; }
		}

		public void SetBackupMethod(BackupMethod method)
		{
			backupMethod_ = method;
		}

		/// <summary>When the last backup was sent (ClockTime), 0 for never.</summary>
		public long GetLastBackupTime()
		{
			return lastBackupTime_;
		}

		/// <summary>Sends the bytes the backup method makes to the server.</summary>
		public void BackupUpload()
		{
			if (backupMethod_ == null)
			{
				return;
			}
			byte[] data = backupMethod_();
			if (data == null)
			{
				return;
			}
			Connect("backup.php" + MakeQuery("uid", userId_), data);
			lastBackupTime_ = ClockTime.GetTime();
		}

		//------------------------------------------------------------------
		// 通信

		/// <summary>How much of each cgi is logged: request, reply and error (2 logs it).</summary>
		public void SetLogLevel(string cgi, int request, int response, int error)
		{
			lock (logLevels_)
			{
				logLevels_[cgi] = new int[] { request, response, error };
			}
		}

		private static int LogLevel(string cgi, int kind)
		{
			string name = cgi;
			int q = name.IndexOf('?');
			if (q != -1) name = name.Substring(0, q);
			name = name.Substring(name.LastIndexOf('/') + 1);
			if (name.EndsWith(".php")) name = name.Substring(0, name.Length - 4);
			lock (logLevels_)
			{
				int[] levels;
				return logLevels_.TryGetValue(name, out levels) ? levels[kind] : 0;
			}
		}

		/// <summary>One query parameter, "&amp;name=value" with the value URL-encoded.</summary>
		public static string MakeQuery(string name, string value)
		{
			return "&" + name + "=" + URLEncoder.Encode(value == null ? string.Empty : value);
		}

		public static string MakeQuery(string name, long value)
		{
			return MakeQuery(name, JString.ValueOf(value));
		}

		/// <summary>The full URL of a cgi: a relative one goes to the host, the first '&amp;' opens the query.</summary>
		private static string MakeUrl(string cgi)
		{
			string url = (cgi.StartsWith("http://") || cgi.StartsWith("https://")) ? cgi : host_ + cgi;
			if (url.IndexOf('?') == -1)
			{
				int amp = url.IndexOf('&');
				if (amp != -1)
				{
					url = url.Substring(0, amp) + "?" + url.Substring(amp + 1);
				}
			}
			return url;
		}

		public static byte[] Connect(string cgi)
		{
			return Connect(cgi, null);
		}

		public static byte[] Connect(string cgi, byte[] send)
		{
			byte[][] ret = Connect(cgi, send, false, true);
			return (ret.Length > 0) ? ret[0] : new byte[0];
		}

		/// <summary>
		/// Sends the request and returns the payload, split into its parts when split is set.
		/// With check the reply must start with "OK"; an error reply throws.
		/// </summary>
		public static byte[][] Connect(string cgi, byte[] send, bool split, bool check)
		{
			string url = MakeUrl(cgi);
			if (Config.PRINT && LogLevel(cgi, 0) >= 2) Log.Info("[service] " + url);
			byte[][] ret;
			try
			{
				ret = Http.Connect(url, send, check, split);
			}
			catch (System.Exception e)
			{
				if (Config.PRINT && LogLevel(cgi, 2) >= 2) Log.Info("[service error] " + url + " " + e.Message);
				throw;
			}
			if (Config.PRINT && LogLevel(cgi, 1) >= 2) Log.Info("[service reply] " + url + " " + ret.Length);
			if (instance_ != null)
			{
				instance_.Connected(cgi, send, split);
			}
			return ret;
		}

		protected virtual void Connected(string cgi, byte[] send, bool split)
		{
		}

		/// <summary>
		/// A connection scope: it logs in first when the service is not logged in yet.
		/// </summary>
		public IDisposable ReadyConnection()
		{
			if (!login_ && host_.Length > 0)
			{
				ConnectLogin(true, false);
			}
			return new ConnectionScope();
		}

		private sealed class ConnectionScope : IDisposable
		{
			public void Dispose()
			{
			}
		}

		/// <summary>Queues a request to be sent later by ExecuteAsyncConnects.</summary>
		protected static void ConnectAsync(string cgi, byte[] send)
		{
			lock (asyncLock_)
			{
				asyncConnects_.Add(new KeyValuePair<string, byte[]>(cgi, send));
			}
		}

		public int GetAsyncConnectNum()
		{
			lock (asyncLock_)
			{
				return asyncConnects_.Count;
			}
		}

		/// <summary>Sends the queued requests in order; one that fails stays queued with those after it.</summary>
		public static void ExecuteAsyncConnects()
		{
			while (true)
			{
				KeyValuePair<string, byte[]> next;
				lock (asyncLock_)
				{
					if (asyncConnects_.Count == 0 || batching_)
					{
						return;
					}
					next = asyncConnects_[0];
				}
				Connect(next.Key, next.Value);
				lock (asyncLock_)
				{
					asyncConnects_.RemoveAt(0);
				}
			}
		}

		/// <summary>Ends a run of requests made during loading and sends what was queued meanwhile.</summary>
		public void EndConnectBatching()
		{
			batching_ = false;
			if (login_)
			{
				ExecuteAsyncConnects();
			}
		}

		//------------------------------------------------------------------
		// 各種通信

		/// <summary>
		/// Logs in with the saved user id, or (with create) gets a new one. The reply is the text
		/// "userId,friendId,flags".
		/// </summary>
		public void ConnectLogin(bool create, bool force)
		{
			if (!create && userId_.Length == 0)
			{
				return;
			}
			string cgi = "login.php" + MakeQuery("uid", userId_) + MakeQuery("pid", Config.PID)
				+ MakeQuery("ver", appliVersion_) + MakeQuery("create", create ? "1" : "0") + MakeQuery("force", force ? "1" : "0");
			string[] cols = StringUtil.Split(JString.New(Connect(cgi)).Trim(), ",");
			if (cols.Length < 2)
			{
				throw new System.IO.IOException("login: bad reply");
			}
			userId_ = cols[0];
			friendId_ = cols[1];
			if (cols.Length > 2)
			{
				int flags;
				if (int.TryParse(cols[2], out flags))
				{
					flags_ = (flags_ & ~(FLAG_ILLEGAL_COUNTRY | FLAG_ILLEGAL_PACKAGE)) | (flags & (FLAG_ILLEGAL_COUNTRY | FLAG_ILLEGAL_PACKAGE));
				}
			}
			login_ = true;
		}

		/// <summary>
		/// Reads the latest version and the arguments. Part 0 is "version,arg0,arg1,...";
		/// each later part is one title of the list, "pid,language,name,andPkg,andPrice,andDate,iosPkg,iosId,iosPrice,iosDate".
		/// </summary>
		public void ConnectVersion()
		{
			byte[][] parts = Connect("version.php" + MakeQuery("pid", Config.PID) + MakeQuery("ver", appliVersion_), null, true, true);
			if (parts.Length == 0)
			{
				return;
			}
			string[] head = StringUtil.Split(JString.New(parts[0]).Trim(), ",");
			int v;
			if (int.TryParse(head[0], out v))
			{
				latestVersion_ = v;
			}
			string[] args = new string[head.Length - 1];
			Array.Copy(head, 1, args, 0, args.Length);
			arguments_ = args;
			List<GameAppli> apps = new List<GameAppli>();
			for (int i = 1; i < parts.Length; i++)
			{
				string[] c = StringUtil.Split(JString.New(parts[i]).Trim(), ",");
				if (c.Length < 10) continue;
				GameAppli a = new GameAppli();
				a.Pid = JInteger.ParseInt(c[0]);
				a.Language = c[1];
				a.Name = c[2];
				a.AndPkg = c[3];
				a.AndPrice = JInteger.ParseInt(c[4]);
				a.AndDate = JInteger.ParseInt(c[5]);
				a.IOSPkg = c[6];
				a.IOSId = c[7];
				a.IOSPrice = JInteger.ParseInt(c[8]);
				a.IOSDate = JInteger.ParseInt(c[9]);
				apps.Add(a);
			}
			appList_ = apps.ToArray();
		}

		/// <summary>Sets the game clock from the server's time (milliseconds, as text).</summary>
		public void ConnectTime()
		{
			long time = JLong.ParseLong(JString.New(Connect("time.php")).Trim());
			ClockTime.SetTime(time);
		}

		/// <summary>Writes the given columns and reads the asked ones of one record.</summary>
		public GameDataRecord ConnectGameData(GameDataRecord record)
		{
			return ConnectGameData(new GameDataRecord[] { record })[0];
		}

		/// <summary>
		/// The body is the count and the records; the reply holds one part for each record.
		/// The player's own records (friend id -1) are sent under the player's friend id.
		/// </summary>
		public GameDataRecord[] ConnectGameData(GameDataRecord[] records)
		{
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			StreamUtil.WriteInt(os, records.Length);
			foreach (GameDataRecord r in records)
			{
				r.Write(os);
			}
			byte[][] parts = Connect("gamedata.php" + MakeQuery("uid", userId_) + MakeQuery("friendid", friendId_), os.ToByteArray(), true, true);
			return ReadRecords(parts);
		}

		private static GameDataRecord[] ReadRecords(byte[][] parts)
		{
			GameDataRecord[] ret = new GameDataRecord[parts.Length];
			for (int i = 0; i < parts.Length; i++)
			{
				ByteArrayInputStream stream = new ByteArrayInputStream(parts[i]);
				ret[i] = GameDataRecord.Read(stream);
				stream.Close();
			}
			return ret;
		}

		/// <summary>
		/// Records whose sort column lies between min and max, nearest to center first; counts
		/// says how many to take below and above center ("3,3").
		/// </summary>
		public GameDataRecord[] ConnectGameDataSearch(string columns, string conditions, string order, string sortColumn, int center, int min, int max, string counts, int number)
		{
			string cgi = "gamedata_search.php" + MakeQuery("friendid", friendId_) + MakeQuery("columns", columns)
				+ MakeQuery("conditions", conditions) + MakeQuery("order", order) + MakeQuery("sort", sortColumn)
				+ MakeQuery("center", center) + MakeQuery("min", min) + MakeQuery("max", max)
				+ MakeQuery("counts", counts) + MakeQuery("number", number);
			return ReadRecords(Connect(cgi, null, true, true));
		}

		/// <summary>
		/// The ranking by the sort column: each part of the reply is one list (the top, then the
		/// ranks around friendId when around is set), a count and its records.
		/// </summary>
		public GameDataRecord[][] ConnectGameDataRanking(string friendId, string columns, string conditions, string sortColumn, string count, bool around, string order)
		{
			string cgi = "gamedata_ranking.php" + MakeQuery("friendid", friendId) + MakeQuery("columns", columns)
				+ MakeQuery("conditions", conditions) + MakeQuery("sort", sortColumn) + MakeQuery("count", count)
				+ MakeQuery("around", around ? "1" : "0") + MakeQuery("order", order);
			byte[][] parts = Connect(cgi, null, true, true);
			GameDataRecord[][] ret = new GameDataRecord[parts.Length][];
			for (int i = 0; i < parts.Length; i++)
			{
				ByteArrayInputStream stream = new ByteArrayInputStream(parts[i]);
				int n = StreamUtil.ReadInt(stream);
				ret[i] = new GameDataRecord[n];
				for (int j = 0; j < n; j++)
				{
					ret[i][j] = GameDataRecord.Read(stream);
				}
				stream.Close();
			}
			return ret;
		}

		/// <summary>Registers a score; the reply is the server's text (rows of comma-separated values).</summary>
		public byte[] ConnectRegistScore(string mode, string score, string sub, string type)
		{
			return Connect("regist_score.php" + MakeQuery("friendid", friendId_) + MakeQuery("mode", mode)
				+ MakeQuery("score", score) + MakeQuery("sub", sub) + MakeQuery("type", type));
		}

		public byte[] ConnectRanking(string mode, string from, string count)
		{
			return Connect("ranking.php" + MakeQuery("friendid", friendId_) + MakeQuery("mode", mode)
				+ MakeQuery("from", from) + MakeQuery("count", count));
		}

		/// <summary>Counts an event on the server; sent later with the queued requests.</summary>
		public void AccessCounter(int kind, string name, int count)
		{
			ConnectAsync("counter.php" + MakeQuery("kind", kind) + MakeQuery("name", name) + MakeQuery("count", count), null);
		}

		public void ConnectNotificationSend(string friendId, string text, string id)
		{
			Connect("notification_send.php" + MakeQuery("friendid", friendId_) + MakeQuery("to", friendId)
				+ MakeQuery("id", id), Encoding.UTF8.GetBytes(text));
		}

		/// <summary>The gift for a password: the reply's lines are the items given.</summary>
		public string[] ConnectGift(string password)
		{
			string text = JString.New(Connect("gift.php" + MakeQuery("friendid", friendId_) + MakeQuery("password", password)));
			List<string> lines = new List<string>();
			foreach (string l in text.Replace("\r", string.Empty).Split('\n'))
			{
				if (l.Length > 0) lines.Add(l);
			}
			return lines.ToArray();
		}

		/// <summary>The list of titles newer than updateTime: part 0 is the list, part 1 its update time.</summary>
		public byte[][] ConnectLineupList(string updateTime)
		{
			return Connect("lineup.php" + MakeQuery("mode", "list") + MakeQuery("time", updateTime), null, true, true);
		}

		public byte[][] ConnectLineupImage(string name)
		{
			return Connect("lineup.php" + MakeQuery("mode", "image") + MakeQuery("name", name), null, true, true);
		}

		/// <summary>The language pack library, one part per language.</summary>
		public byte[][] ConnectLangPackLib()
		{
			return Connect("langpack_lib.php" + MakeQuery("lang", Language.GetLanguageCode()), null, true, true);
		}

		/// <summary>
		/// Asks the server to check a purchase receipt and returns its answer. Nothing is granted
		/// here: the caller acts on the answer.
		/// </summary>
		public string VerificationReceipt(string productId, string orderId, string token, string sub)
		{
			byte[] ret = Connect("verification_receipt.php" + MakeQuery("friendid", friendId_) + MakeQuery("product", productId)
				+ MakeQuery("order", orderId) + MakeQuery("token", token) + MakeQuery("sub", sub));
			return JString.New(ret);
		}

		/// <summary>Uploads the save for moving to another device; returns the code that fetches it.</summary>
		public string ConnectMigrationStart(byte[] data)
		{
			return JString.New(Connect("migration.php" + MakeQuery("mode", "start") + MakeQuery("friendid", friendId_), data)).Trim();
		}

		public byte[] ConnectMigrationRead(string code)
		{
			return Connect("migration.php" + MakeQuery("mode", "read") + MakeQuery("code", code));
		}

		public void ConnectMigrationComplete(string code)
		{
			Connect("migration.php" + MakeQuery("mode", "complete") + MakeQuery("code", code));
		}

		/// <summary>Cancels a move; the reply is the code's state afterwards.</summary>
		public int ConnectMigrationCancel(string code)
		{
			return JInteger.ParseInt(JString.New(Connect("migration.php" + MakeQuery("mode", "cancel") + MakeQuery("code", code))).Trim());
		}

		/// <summary>The state of a move code, as a number.</summary>
		public int ConnectMigrationState(string code)
		{
			return JInteger.ParseInt(JString.New(Connect("migration.php" + MakeQuery("mode", "state") + MakeQuery("code", code))).Trim());
		}
	}
}
