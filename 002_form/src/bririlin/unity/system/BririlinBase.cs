using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

using bririlin.common.cfg;
using bririlin.unity.io;
using bririlin.unity.system.appli;
using bririlin.unity.util;
using java.io;

namespace bririlin.unity.system
{
	/// <summary>
	/// The service behind the game's web scripts: the player's ids, login, version and server time,
	/// scores and rankings, game data records, gifts, line-up, notifications and the shared data of
	/// the services the game puts on top (billing, friends, coins ...), which a subclass writes in
	/// OnWrite/OnWriteGame and reads back in OnLoad/OnLoadGame.
	/// A script path is relative to the game's script folder on the server given to Init
	/// (Config.WEB_SERVER until then); a path starting with "http" is used as it is. Every request
	/// carries the common query: uid (this device), fid (the friend id the server gave it), pid and
	/// ver.
	/// </summary>
	public abstract class BririlinBase
	{
		protected static BririlinBase instance_;

		protected int appliVersion_ = Config.APPLI_VERSION;
		protected bool login_;
		protected bool start_;

		private int latestVersion_ = -1;
		private int startProgress_;
		private int startCount_;
		private int flags_;
		private bool cheater_;
		private string userId_;
		private int friendId_ = -1;
		private string server_;
		private int appearFrame_;
		private string[] arguments_ = new string[0];
		private GameAppli[] appList_;
		private int cheatCount_;
		private bool illegalCountry_;
		private bool illegalPackage_;
		private long lastBackupTime_;
		private Func<byte[]> backupMethod_;
		private readonly Dictionary<string, int[]> logLevels_ = new Dictionary<string, int[]>();

		private static readonly object connectLock_ = new object();
		private static readonly List<string> asyncConnects_ = new List<string>();

		public bool IsAutoBackup { get; set; }

		protected BririlinBase()
		{
			instance_ = this;
		}

		public static BririlinBase GetInstance()
		{
			return instance_;
		}

		// ------------------------------------------------------------------ life cycle
		/// <summary>
		/// Sets the server and reads the shared data saved before (null or empty for none).
		/// </summary>
		public void Init(int appearFrame, string server, string subServer, byte[] data, int type, bool debug)
		{
			appearFrame_ = appearFrame;
			server_ = server;
			OnInit();
			if (data != null && data.Length > 0)
			{
				Load(data);
			}
		}

		/// <summary>
		/// Counts the start, logs in and runs OnStart. Progress goes from 0 to 100.
		/// </summary>
		public void Start()
		{
			startCount_++;
			startProgress_ = 0;
			if (userId_ == null)
			{
				SetUserId();
			}
			try
			{
				ConnectLogin(true, false);
				ConnectVersion();
			}
			catch (Exception e)
			{
				if (Config.PRINT) Log.Info(e);
			}
			OnStart();
			startProgress_ = 100;
			start_ = true;
		}

		protected virtual void OnInit() { }
		public virtual void OnStart() { }
		public virtual void Update() { }
		public virtual void Finish() { }
		public virtual void Save() { }
		public virtual void SaveAll() { Save(); }
		public virtual void OnSaveGameBegin() { }
		public virtual void OnSaveGameEnd() { }
		protected virtual void OnLoad(InputStream stream) { }
		protected virtual void OnWrite(OutputStream os) { }
		protected virtual void OnNewGame(bool take) { }
		protected virtual void OnLoadGame(InputStream stream) { }
		protected virtual void OnWriteGame(OutputStream os) { }

		/// <summary>
		/// Called after every request with the script, what was sent and whether the reply was split.
		/// </summary>
		protected virtual void Connected(string cgi, byte[] send, bool split) { }

		protected void SetOnStartProgress(int progress)
		{
			startProgress_ = progress;
		}

		public int GetStartProgress()
		{
			return startProgress_;
		}

		public int GetStartCount()
		{
			return startCount_;
		}

		public bool IsGamePlaying()
		{
			return start_;
		}

		// ------------------------------------------------------------------ flags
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

		public bool IsCheater()
		{
			return cheater_;
		}

		public void SetCheater(bool cheater)
		{
			if (cheater && !cheater_)
			{
				cheatCount_++;
			}
			cheater_ = cheater;
		}

		/// <summary>
		/// How many times the cheater flag was raised.
		/// </summary>
		public int GetCheatCount()
		{
			return cheatCount_;
		}

		/// <summary>
		/// What the server said of this device's country at login.
		/// </summary>
		public bool IsIllegalCountry()
		{
			return illegalCountry_;
		}

		/// <summary>
		/// What the server said of this build's package at login.
		/// </summary>
		public bool IsIllegalPackage()
		{
			return illegalPackage_;
		}

		/// <summary>
		/// Log levels of a script's requests (request, reply, error); 2 and above are printed when
		/// Config.PRINT is set.
		/// </summary>
		public void SetLogLevel(string cgi, int request, int reply, int error)
		{
			logLevels_[cgi] = new int[] { request, reply, error };
		}

		/// <summary>
		/// Starts the service over: the next Start logs in again.
		/// </summary>
		public void Reboot()
		{
			login_ = false;
			start_ = false;
			latestVersion_ = -1;
			appList_ = null;
		}

		// ------------------------------------------------------------------ shared data
		/// <summary>
		/// Shared data: version, user id, friend id, start count, flags, cheater, then the
		/// subclass's blocks.
		/// </summary>
		public byte[] Write()
		{
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			try
			{
				StreamUtil.WriteInt(os, 0);
				StreamUtil.WriteString(os, userId_);
				StreamUtil.WriteInt(os, friendId_);
				StreamUtil.WriteInt(os, startCount_);
				StreamUtil.WriteInt(os, flags_);
				StreamUtil.WriteBoolean(os, cheater_);
				StreamUtil.WriteBoolean(os, IsAutoBackup);
				StreamUtil.WriteInt(os, cheatCount_);
				StreamUtil.WriteLong(os, lastBackupTime_);
				OnWrite(os);
				return os.ToByteArray();
			}
			finally
			{
				os.Close();
			}
		}

		public void Load(byte[] data)
		{
			ByteArrayInputStream stream = new ByteArrayInputStream(data);
			try
			{
				StreamUtil.ReadInt(stream);
				userId_ = StreamUtil.ReadString(stream);
				friendId_ = StreamUtil.ReadInt(stream);
				startCount_ = StreamUtil.ReadInt(stream);
				flags_ = StreamUtil.ReadInt(stream);
				cheater_ = StreamUtil.ReadBoolean(stream);
				IsAutoBackup = StreamUtil.ReadBoolean(stream);
				cheatCount_ = StreamUtil.ReadInt(stream);
				lastBackupTime_ = StreamUtil.ReadLong(stream);
				OnLoad(stream);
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

		public byte[] WriteGame()
		{
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			try
			{
				OnWriteGame(os);
				return os.ToByteArray();
			}
			finally
			{
				os.Close();
			}
		}

		public void LoadGame(byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				OnNewGame(false);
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

		// ------------------------------------------------------------------ ids
		/// <summary>
		/// The device's id (Config.UID when DEBUG_UID is set in a debug build).
		/// </summary>
		public void SetUserId()
		{
			if (userId_ != null)
			{
				return;
			}
			userId_ = (Config.DEBUG && Config.DEBUG_UID) ? Config.UID : UnityEngine.SystemInfo.deviceUniqueIdentifier;
		}

		public string GetUserId()
		{
			return userId_;
		}

		/// <summary>
		/// A number made from the device id, the same on every start.
		/// </summary>
		public int GetUserIdInt()
		{
			int h = 0;
			foreach (char c in userId_ ?? string.Empty)
			{
				h = h * 31 + c;
			}
			return h & int.MaxValue;
		}

		public bool CheckUserId()
		{
			return userId_ != null && friendId_ != -1;
		}

		public string GetFriendId()
		{
			return friendId_ == -1 ? string.Empty : friendId_.ToString();
		}

		public int GetFriendIdInt()
		{
			return friendId_;
		}

		public bool IsLogin()
		{
			return login_;
		}

		/// <summary>
		/// Asks the server for this device's friend id.
		/// </summary>
		public void ConnectLogin(bool force, bool async)
		{
			if (login_ && !force)
			{
				return;
			}
			SetUserId();
			// The reply is the friend id, then optionally "country,package" flags (1 for illegal).
			string[] lines = Encoding.UTF8.GetString(Connect("login.php")).Trim().Split('\n');
			friendId_ = int.Parse(lines[0].Trim());
			if (lines.Length > 1)
			{
				string[] flags = lines[1].Trim().Split(',');
				illegalCountry_ = flags[0] == "1";
				illegalPackage_ = flags.Length > 1 && flags[1] == "1";
			}
			login_ = true;
		}

		public void ConnectVersion()
		{
			byte[] res = Connect("version.php");
			latestVersion_ = int.Parse(Encoding.UTF8.GetString(res).Trim());
		}

		public int GetLatestVersion()
		{
			return latestVersion_;
		}

		/// <summary>
		/// The server's clock in milliseconds.
		/// </summary>
		public long ConnectTime()
		{
			byte[] res = Connect("time.php");
			return long.Parse(Encoding.UTF8.GetString(res).Trim());
		}

		// ------------------------------------------------------------------ arguments and app list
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
			int value;
			return int.TryParse(GetArgument(index), out value) ? value : 0;
		}

		/// <summary>
		/// The maker's titles the server lists, one "pid,language,name,androidPackage,androidPrice,
		/// androidDate,iosPackage,iosId,iosPrice,iosDate" line each. released keeps the titles out
		/// on this device's platform; language keeps those in the game's language.
		/// </summary>
		public GameAppli[] GetAppList(bool released, bool language)
		{
			if (appList_ == null)
			{
				List<GameAppli> list = new List<GameAppli>();
				try
				{
					string text = Encoding.UTF8.GetString(Connect("app_list.php"));
					foreach (string line in text.Split('\n'))
					{
						string[] f = line.Split(',');
						if (f.Length < 10)
						{
							continue;
						}
						GameAppli a = new GameAppli();
						a.Pid = int.Parse(f[0]);
						a.Language = f[1];
						a.Name = f[2];
						a.AndPkg = f[3];
						a.AndPrice = int.Parse(f[4]);
						a.AndDate = int.Parse(f[5]);
						a.IOSPkg = f[6];
						a.IOSId = f[7];
						a.IOSPrice = int.Parse(f[8]);
						a.IOSDate = int.Parse(f[9]);
						list.Add(a);
					}
				}
				catch (Exception e)
				{
					if (Config.PRINT) Log.Info(e);
					return new GameAppli[0];
				}
				appList_ = list.ToArray();
			}
			List<GameAppli> ret = new List<GameAppli>();
			foreach (GameAppli a in appList_)
			{
				if (released && !(Config.APPLI_TYPE == Config.APPLITYPE_IPHONE ? a.IsReleaseIOS() : a.IsReleaseAndroid()))
				{
					continue;
				}
				if (language && a.Language != Language.GetLanguageCode())
				{
					continue;
				}
				ret.Add(a);
			}
			return ret.ToArray();
		}

		// ------------------------------------------------------------------ connection
		private sealed class ConnectionHold : IDisposable
		{
			public void Dispose()
			{
				Monitor.Exit(connectLock_);
			}
		}

		/// <summary>
		/// Holds the connection for the caller until the result is disposed, so requests made in
		/// the block do not mix with other threads' requests.
		/// </summary>
		public IDisposable ReadyConnection()
		{
			Monitor.Enter(connectLock_);
			return new ConnectionHold();
		}

		public static string MakeQuery(string key, string value)
		{
			return "&" + key + "=" + java.net.URLEncoder.Encode(value ?? string.Empty, "UTF-8");
		}

		public static string MakeQuery(string key, long value)
		{
			return MakeQuery(key, value.ToString());
		}

		private string MakeUrl(string path)
		{
			string url = path.StartsWith("http") ? path : (server_ ?? Config.WEB_SERVER) + "/android/gm" + Config.PID + "/cgi/" + path;
			string common = "uid=" + java.net.URLEncoder.Encode(userId_ ?? string.Empty, "UTF-8")
				+ "&fid=" + friendId_ + "&pid=" + Config.PID + "&ver=" + appliVersion_;
			// The first query item of the path ("&a=b" from MakeQuery) follows the common query.
			int q = url.IndexOf('?');
			if (q == -1)
			{
				int amp = url.IndexOf('&');
				return amp == -1 ? url + "?" + common : url.Substring(0, amp) + "?" + common + url.Substring(amp);
			}
			return url.Substring(0, q + 1) + common + "&" + url.Substring(q + 1);
		}

		public static byte[] Connect(string path)
		{
			return Connect(path, (byte[])null);
		}

		public static byte[] Connect(string path, byte[] send)
		{
			byte[][] res = Connect(path, send, false, true);
			return res.Length == 0 ? new byte[0] : res[0];
		}

		/// <summary>
		/// Sends the request (a post when send is given) and returns the reply after "OK"; split
		/// gives each part of a split reply. A refused request throws, and Http.PopErrorText tells
		/// why.
		/// </summary>
		public static byte[][] Connect(string path, byte[] send, bool split, bool check)
		{
			BririlinBase b = instance_;
			string url = b != null ? b.MakeUrl(path) : path;
			if (b != null && Config.PRINT && b.LogLevel(path, 0) >= 2)
			{
				Log.Info("[" + path + "] " + url);
			}
			byte[][] res = Http.Connect(url, send, check, split);
			if (b != null)
			{
				b.Connected(path, send, split);
			}
			return res;
		}

		private int LogLevel(string path, int kind)
		{
			string name = path.StartsWith("http") ? path.Substring(path.LastIndexOf('/') + 1) : path;
			int end = name.IndexOfAny(new char[] { '.', '&', '?' });
			name = end == -1 ? name : name.Substring(0, end);
			name = name.Substring(name.LastIndexOf('/') + 1);
			int[] levels;
			return logLevels_.TryGetValue(name, out levels) ? levels[kind] : 0;
		}

		/// <summary>
		/// Sends the requests queued while the load ran.
		/// </summary>
		public void EndConnectBatching()
		{
			ExecuteAsyncConnects();
		}

		/// <summary>
		/// Queues a request that is sent later by ExecuteAsyncConnects.
		/// </summary>
		public static void ConnectAsync(string path)
		{
			lock (asyncConnects_)
			{
				asyncConnects_.Add(path);
			}
		}

		public int GetAsyncConnectNum()
		{
			lock (asyncConnects_)
			{
				return asyncConnects_.Count;
			}
		}

		/// <summary>
		/// Sends the queued requests in order; a request that fails stays queued with those after it.
		/// </summary>
		public static void ExecuteAsyncConnects()
		{
			while (true)
			{
				string path;
				lock (asyncConnects_)
				{
					if (asyncConnects_.Count == 0)
					{
						return;
					}
					path = asyncConnects_[0];
				}
				Connect(path);
				lock (asyncConnects_)
				{
					asyncConnects_.Remove(path);
				}
			}
		}

		// ------------------------------------------------------------------ services
		public void AccessCounter(int type, string name, int up)
		{
			ConnectAsync("access_counter.php" + MakeQuery("type", type) + MakeQuery("name", name) + MakeQuery("up", up));
		}

		/// <summary>
		/// Registers a score; the reply is "rank|total" for today, week, month and all time.
		/// </summary>
		public byte[] ConnectRegistScore(string mode, string score, string sub, string type)
		{
			return Connect(Config.URL_REGIST_SCORE != null ? Config.URL_REGIST_SCORE + MakeQuery("mode", mode) + MakeQuery("score", score) + MakeQuery("sub", sub) + MakeQuery("type", type)
				: "regist_score.php" + MakeQuery("mode", mode) + MakeQuery("score", score) + MakeQuery("sub", sub) + MakeQuery("type", type));
		}

		/// <summary>
		/// A page of the ranking: "page,next" then "rank|score|base64 name" rows. page -1 asks for
		/// the page holding the player.
		/// </summary>
		public byte[] ConnectRanking(string mode, string term, string page)
		{
			string q = MakeQuery("mode", mode) + MakeQuery("term", term) + MakeQuery("page", page);
			return Connect(Config.URL_RANKING != null ? Config.URL_RANKING + q : "ranking.php" + q);
		}

		/// <summary>
		/// Redeems a gift password; each line of the reply is one compensation.
		/// </summary>
		public string[] ConnectGift(string password)
		{
			byte[] res = Connect("gift.php" + MakeQuery("password", password));
			string text = Encoding.UTF8.GetString(res);
			return text.Length == 0 ? new string[0] : text.Split('\n');
		}

		public byte[][] ConnectLangPackLib()
		{
			return Connect("lang_pack.php" + MakeQuery("lang", Language.GetLanguageCode()), null, true, true);
		}

		/// <summary>
		/// The line-up list and its time, or null when the server has nothing newer than updateTime.
		/// </summary>
		public byte[][] ConnectLineupList(string updateTime)
		{
			byte[][] res = Connect("lineup_list.php" + MakeQuery("time", updateTime), null, true, true);
			return res.Length == 0 ? null : res;
		}

		public byte[][] ConnectLineupImage(string name)
		{
			return Connect("lineup_image.php" + MakeQuery("name", name), null, true, true);
		}

		public void ConnectNotificationSend(string friendId, string text, string id)
		{
			Connect("notification_send.php" + MakeQuery("friendid", friendId) + MakeQuery("text", text) + (id == null ? string.Empty : MakeQuery("id", id)));
		}

		/// <summary>
		/// Asks the server to verify a store purchase; null when it does not answer.
		/// </summary>
		public string VerificationReceipt(string productId, string orderId, string token, bool sub)
		{
			try
			{
				byte[] res = Connect("verify_receipt.php" + MakeQuery("product", productId) + MakeQuery("order", orderId) + MakeQuery("token", token) + MakeQuery("sub", sub ? "1" : "0"));
				return Encoding.UTF8.GetString(res);
			}
			catch (Exception e)
			{
				if (Config.PRINT) Log.Info(e);
				return null;
			}
		}

		// ------------------------------------------------------------------ backup and data migration
		/// <summary>
		/// The method that gives the data BackupUpload sends (null: nothing to back up).
		/// </summary>
		public void SetBackupMethod(Func<byte[]> method)
		{
			backupMethod_ = method;
		}

		public long GetLastBackupTime()
		{
			return lastBackupTime_;
		}

		/// <summary>
		/// Sends the backup data to the server and keeps the time it went.
		/// </summary>
		public void BackupUpload()
		{
			byte[] data = backupMethod_ == null ? null : backupMethod_();
			if (data == null)
			{
				return;
			}
			Connect("backup.php" + MakeQuery("mode", "upload"), data);
			lastBackupTime_ = java.lang.JSystem.CurrentTimeMillis();
			Save();
		}

		/// <summary>
		/// Hands the data to the server for moving to another device; the reply is the code the
		/// other device enters.
		/// </summary>
		public string ConnectMigrationStart(byte[] data)
		{
			return Encoding.UTF8.GetString(Connect("migration.php" + MakeQuery("mode", "start"), data)).Trim();
		}

		/// <summary>
		/// The data handed over under code.
		/// </summary>
		public byte[] ConnectMigrationRead(string code)
		{
			return Connect("migration.php" + MakeQuery("mode", "read") + MakeQuery("code", code));
		}

		public void ConnectMigrationComplete(string code)
		{
			Connect("migration.php" + MakeQuery("mode", "complete") + MakeQuery("code", code));
		}

		/// <summary>
		/// Takes the hand-over back; the reply is its state (0 none, 1 waiting, 2 done).
		/// </summary>
		public int ConnectMigrationCancel(string code)
		{
			return int.Parse(Encoding.UTF8.GetString(Connect("migration.php" + MakeQuery("mode", "cancel") + MakeQuery("code", code))).Trim());
		}

		public int ConnectMigrationState(string code)
		{
			return int.Parse(Encoding.UTF8.GetString(Connect("migration.php" + MakeQuery("mode", "state") + MakeQuery("code", code))).Trim());
		}

		// ------------------------------------------------------------------ game data records
		public GameDataRecord ConnectGameData(GameDataRecord record)
		{
			return ConnectGameData(new GameDataRecord[] { record })[0];
		}

		/// <summary>
		/// Sends each record's writes and returns each record as the server then holds it, with the
		/// columns asked for.
		/// </summary>
		public GameDataRecord[] ConnectGameData(GameDataRecord[] records)
		{
			GameDataRecord[] ret = new GameDataRecord[records.Length];
			for (int i = 0; i < records.Length; i++)
			{
				GameDataRecord r = records[i];
				int fid = r.GetFriendId() == -1 ? friendId_ : r.GetFriendId();
				byte[] res = Connect("game_data.php" + MakeQuery("mode", "data") + MakeQuery("friendid", fid) + MakeQuery("number", r.GetNumber()), r.ToText());
				ret[i] = GameDataRecord.FromText(res, r);
			}
			return ret;
		}

		/// <summary>
		/// Records of other players matching the conditions ("column=value, ..."; pid, ban and
		/// reg_friend are the player's) whose column key lies between min and max, at most the
		/// first number of count ("n,n"), nearest to value first.
		/// </summary>
		public GameDataRecord[] ConnectGameDataSearch(string columns, string conditions, string order, string key, long value, long min, long max, string count, int type)
		{
			string[] counts = (count ?? "50").Split(',');
			byte[][] res = Connect("game_data.php" + MakeQuery("mode", "search") + MakeQuery("columns", columns) + MakeQuery("cond", conditions)
				+ MakeQuery("key", key) + MakeQuery("value", value) + MakeQuery("min", min) + MakeQuery("max", max) + MakeQuery("count", counts[0]), null, true, true);
			return Records(res);
		}

		/// <summary>
		/// The records matching the conditions with the highest column key, at most count, each
		/// with its place in "_rank"; one list.
		/// </summary>
		public GameDataRecord[][] ConnectGameDataRanking(string friendId, string columns, string conditions, string key, string count, bool top, string option)
		{
			byte[][] res = Connect("game_data.php" + MakeQuery("mode", "ranking") + MakeQuery("columns", columns) + MakeQuery("cond", conditions)
				+ MakeQuery("key", key) + MakeQuery("count", count), null, true, true);
			return new GameDataRecord[][] { Records(res) };
		}

		private static GameDataRecord[] Records(byte[][] res)
		{
			List<GameDataRecord> list = new List<GameDataRecord>();
			foreach (byte[] b in res)
			{
				GameDataRecord r = GameDataRecord.FromText(b, new GameDataRecord(-1, 0, false));
				if (r.Exist())
				{
					list.Add(r);
				}
			}
			return list.ToArray();
		}
	}
}
