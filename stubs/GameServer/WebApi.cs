// The game's web servers on this machine (Config.URL_*, Config.NUMB_SERVER,
// Config.BRIRILIN_ACOUNT_SERVER): the CGI scripts the client calls for friends, scores and
// rankings, account links, arena logs, game data, save upload, news, line-up, install bonus
// and notifications. Everything a client sends is kept (in memory and in webapi.json in the
// server's data folder, GAMESERVER_DATA) and every answer is made from what was kept.
//
// Replies follow the client's HttpObject: "OK\n" and the payload, or "NG\n<code>\n<text>" for
// an error; a split reply is a run of 4-byte big-endian lengths, each followed by its bytes.
// Posted bodies carry the client's mark: a 4-byte length, the data, then the int 1234567890.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace GameServer
{
	static partial class WebApi
	{
		// ------------------------------------------------------------------ state
		sealed class User { public string Uid { get; set; } public int Fid { get; set; } public int Ver { get; set; } public string Name { get; set; } public int Minute { get; set; } public long Updated { get; set; } public int Access { get; set; } public int Pid { get; set; } public bool Ban { get; set; } }
		sealed class Relation { public int From { get; set; } public int To { get; set; } public bool Approved { get; set; } }
		sealed class Score { public int Mode { get; set; } public int Fid { get; set; } public long Value { get; set; } public long Time { get; set; } }
		sealed class RankValue { public string Pid { get; set; } public string Type { get; set; } public string User { get; set; } public long Value { get; set; } public long Time { get; set; } }
		sealed class ArenaLog { public int Owner { get; set; } public int VsFid { get; set; } public int Key { get; set; } public int Result { get; set; } public int MyScore { get; set; } public int VsScore { get; set; } public long Time { get; set; } public string Info { get; set; } public string Data { get; set; } }
		sealed class SaveChunk { public string File { get; set; } public int Index { get; set; } public string Data { get; set; } }
		sealed class Bonus { public int Result { get; set; } public string Text { get; set; } public string Item { get; set; } }
		sealed class Notice { public int From { get; set; } public string To { get; set; } public string Text { get; set; } public string Id { get; set; } public long Time { get; set; } }

		sealed class Hand { public string Data { get; set; } public int State { get; set; } }

		sealed class State
		{
			public List<User> Users { get; set; } = new List<User>();
			public List<Relation> Relations { get; set; } = new List<Relation>();
			public List<Score> Scores { get; set; } = new List<Score>();
			public Dictionary<string, string> Tokens { get; set; } = new Dictionary<string, string>();
			public Dictionary<string, string> Links { get; set; } = new Dictionary<string, string>();
			public List<RankValue> RankValues { get; set; } = new List<RankValue>();
			public List<ArenaLog> ArenaLogs { get; set; } = new List<ArenaLog>();
			// friend id -> record number -> column -> value ("s:" text, "n:" number, "b:" base64)
			public Dictionary<string, Dictionary<string, Dictionary<string, string>>> GameData { get; set; } = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
			public List<SaveChunk> Saves { get; set; } = new List<SaveChunk>();
			public Dictionary<string, string> News { get; set; } = new Dictionary<string, string>();
			public Dictionary<string, string> NewsImages { get; set; } = new Dictionary<string, string>();
			public string LineupList { get; set; }
			public long LineupTime { get; set; }
			public Dictionary<string, string> LineupImages { get; set; } = new Dictionary<string, string>();
			public Dictionary<string, string> InstallCodes { get; set; } = new Dictionary<string, string>();
			public Dictionary<string, Bonus> Bonuses { get; set; } = new Dictionary<string, Bonus>();
			public List<Notice> Notices { get; set; } = new List<Notice>();
			public Dictionary<string, string> LangPacks { get; set; } = new Dictionary<string, string>();
			public Dictionary<string, string> Gifts { get; set; } = new Dictionary<string, string>();
			public Dictionary<string, int> Counters { get; set; } = new Dictionary<string, int>();
			public string AppList { get; set; }
			public Dictionary<string, string> Backups { get; set; } = new Dictionary<string, string>();
			public List<string> MarketPurchases { get; set; } = new List<string>();
			public Dictionary<string, Hand> Migrations { get; set; } = new Dictionary<string, Hand>();
			public int NextFid { get; set; } = 100001;
			public int NextToken { get; set; } = 1;
		}

		static readonly object lock_ = new object();
		static State state_;
		static readonly Random random_ = new Random();

		static string DataFile()
		{
			string dir = Environment.GetEnvironmentVariable("GAMESERVER_DATA");
			if (string.IsNullOrEmpty(dir)) dir = Store.Dir;
			if (string.IsNullOrEmpty(dir)) return null;
			Directory.CreateDirectory(dir);
			return Path.Combine(dir, "webapi.json");
		}

		static State Data()
		{
			if (state_ == null)
			{
				string file = DataFile();
				state_ = (file != null && File.Exists(file)) ? JsonSerializer.Deserialize<State>(File.ReadAllText(file)) : new State();
			}
			return state_;
		}

		static void Keep()
		{
			string file = DataFile();
			if (file == null) return;
			string tmp = file + ".tmp";
			File.WriteAllText(tmp, JsonSerializer.Serialize(Data()));
			File.Move(tmp, file, true);
		}

		// ------------------------------------------------------------------ request
		sealed class Req
		{
			public HttpListenerContext Ctx;
			public string Path;
			public Dictionary<string, string> Q = new Dictionary<string, string>();
			public byte[] Body = new byte[0];
			public string Q1(string key) { return Q.TryGetValue(key, out string v) ? v : null; }
			public int Int(string key, int def = 0) { return int.TryParse(Q1(key), out int v) ? v : def; }
			public long Long(string key, long def = 0) { return long.TryParse(Q1(key), out long v) ? v : def; }
		}

		static void ParseQuery(string text, Dictionary<string, string> into)
		{
			if (string.IsNullOrEmpty(text)) return;
			foreach (string part in text.TrimStart('?').Split('&'))
			{
				if (part.Length == 0) continue;
				int eq = part.IndexOf('=');
				string k = WebUtility.UrlDecode(eq < 0 ? part : part.Substring(0, eq));
				string v = eq < 0 ? string.Empty : WebUtility.UrlDecode(part.Substring(eq + 1));
				if (!into.ContainsKey(k)) into[k] = v;
			}
		}

		static Req Read(HttpListenerContext ctx)
		{
			Req r = new Req { Ctx = ctx, Path = ctx.Request.Url.AbsolutePath };
			ParseQuery(ctx.Request.Url.Query, r.Q);
			using (MemoryStream ms = new MemoryStream())
			{
				ctx.Request.InputStream.CopyTo(ms);
				r.Body = ms.ToArray();
			}
			// The client's posted data is [length][data][mark]; the engine sends every post as a
			// form, so a post without the mark is read as form fields.
			if (r.Body.Length >= 8 && BE(r.Body, r.Body.Length - 4) == 1234567890 && BE(r.Body, 0) + 8 == r.Body.Length)
			{
				r.Body = r.Body.Skip(4).Take(BE(r.Body, 0)).ToArray();
			}
			else if ((ctx.Request.ContentType ?? string.Empty).StartsWith("application/x-www-form-urlencoded"))
			{
				ParseQuery(Encoding.UTF8.GetString(r.Body), r.Q);
			}
			return r;
		}

		static int BE(byte[] b, int at) { return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3]; }

		// What the request changed is kept before the answer goes, so a client that has its
		// answer finds it kept.
		static void Send(Req r, byte[] body, string type = "text/plain; charset=utf-8")
		{
			Keep();
			r.Ctx.Response.StatusCode = 200;
			r.Ctx.Response.ContentType = type;
			r.Ctx.Response.ContentLength64 = body.Length;
			r.Ctx.Response.OutputStream.Write(body, 0, body.Length);
			r.Ctx.Response.OutputStream.Close();
		}

		static void Raw(Req r, string text) { Send(r, Encoding.UTF8.GetBytes(text)); }
		static void Ok(Req r, string payload = "") { Ok(r, Encoding.UTF8.GetBytes(payload)); }
		static void Ok(Req r, byte[] payload) { Send(r, Encoding.ASCII.GetBytes("OK\n").Concat(payload).ToArray()); }
		static void Ng(Req r, int code, string text) { Raw(r, "NG\n" + code + "\n" + text.Replace('\n', '|')); }

		static void OkSplit(Req r, IEnumerable<byte[]> parts)
		{
			MemoryStream ms = new MemoryStream();
			foreach (byte[] p in parts)
			{
				ms.Write(new byte[] { (byte)(p.Length >> 24), (byte)(p.Length >> 16), (byte)(p.Length >> 8), (byte)p.Length });
				ms.Write(p);
			}
			Ok(r, ms.ToArray());
		}

		static long Now() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); }

		// The caller: uid names the device, fid the friend id the server gave it.
		static User Caller(Req r, bool create)
		{
			State s = Data();
			string uid = r.Q1("uid");
			User u = null;
			if (!string.IsNullOrEmpty(uid)) u = s.Users.FirstOrDefault(x => x.Uid == uid);
			if (u == null && int.TryParse(r.Q1("fid"), out int fid)) u = s.Users.FirstOrDefault(x => x.Fid == fid);
			if (u == null && create && !string.IsNullOrEmpty(uid))
			{
				u = new User { Uid = uid, Fid = s.NextFid++, Name = string.Empty };
				s.Users.Add(u);
			}
			if (u != null && int.TryParse(r.Q1("ver"), out int ver) && ver > u.Ver) u.Ver = ver;
			if (u != null && int.TryParse(r.Q1("pid"), out int pid)) u.Pid = pid;
			return u;
		}

		static User ByFid(string fid)
		{
			return int.TryParse((fid ?? string.Empty).Trim(), out int id) ? Data().Users.FirstOrDefault(x => x.Fid == id) : null;
		}

		// ------------------------------------------------------------------ routing
		static partial void Route(HttpListenerContext ctx, ref bool handled)
		{
			string path = ctx.Request.Url.AbsolutePath;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			Action<Req> act = Find(path, name);
			if (act == null) return;
			handled = true;
			lock (lock_)
			{
				Req r = Read(ctx);
				try
				{
					act(r);
				}
				catch (Exception e)
				{
					Ng(r, -98, e.Message);
				}
			}
		}

		static Action<Req> Find(string path, string name)
		{
			if (path.Contains("/ncmb/"))
			{
				switch (name)
				{
					case "getEncKeyOpenSSL.php": return EncKey;
					case "login.html": return LinkLogin;
					case "getUsrObjId.php": return UsrObjId;
					case "accessRankData.php": return AccessRankData;
				}
				return null;
			}
			if (path.Contains("/web/"))
			{
				switch (name)
				{
					case "ranking.php": return WebRanking;
					case "scoreRanking.php": return WebScoreRanking;
					case "retSetRanking.php": return WebRetSetRanking;
					case "mypage.php": return WebMyPage;
					case "oneTimePassword.php": return OneTimePassword;
					case "installList.php": return InstallList;
					case "getBonus.php": return GetBonus;
				}
				return null;
			}
			if (path.Contains("/friend/"))
			{
				switch (name)
				{
					case "regist_friend.php": return FriendRegist;
					case "friend_get.php": return FriendGet;
					case "friend_search.php": return FriendSearch;
					case "friend_apply.php": return FriendApply;
					case "friend_approve.php": return FriendApprove;
					case "friend_refuse.php": return FriendRefuse;
					case "friend_num.php": return FriendNum;
					case "friend_random.php": return FriendRandom;
				}
				return null;
			}
			if (path.Contains("/cgi/") && name == "getNews.php") return News;
			if (path.Contains("/news/res/") && name == "getImgData.php") return NewsImage;
			switch (name)
			{
				case "login.php": return Login;
				case "version.php": return Version;
				case "time.php": return Time;
				case "regist_score.php": return RegistScore;
				case "ranking.php": return Ranking;
				case "arena_log.php": return Arena;
				case "game_data.php": return GameData;
				case "app_list.php": return AppList;
				case "backup.php": return Backup;
				case "market_purchase.php": return MarketPurchase;
				case "migration.php": return r => Migration(r, r.Q1("mode"));
				case "migration_start.php": return r => Migration(r, "start");
				case "migration_read.php": return r => Migration(r, "read");
				case "migration_complete.php": return r => Migration(r, "complete");
				case "migration_cancel.php": return r => Migration(r, "cancel");
				case "migration_state.php": return r => Migration(r, "state");
				case "verify_receipt.php": return VerifyReceipt;
				case "save.php": return Save;
				case "lineup_list.php": return LineupList;
				case "GetArgs.php": return GetArgs;
				case "lineup_image.php": return LineupImage;
				case "notification_send.php": return NotificationSend;
				case "lang_pack.php": return LangPack;
				case "gift.php": return Gift;
				case "access_counter.php": return AccessCounter;
			}
			return null;
		}

		// ------------------------------------------------------------------ account, version, time
		static void Login(Req r)
		{
			User u = Caller(r, true);
			if (u == null) { Ng(r, -1, "no user id"); return; }
			Ok(r, u.Fid.ToString());
		}

		// The newest version any client has reported.
		static void Version(Req r)
		{
			Caller(r, false);
			int ver = Data().Users.Count == 0 ? r.Int("ver") : Math.Max(r.Int("ver"), Data().Users.Max(u => u.Ver));
			Ok(r, ver.ToString());
		}

		static void Time(Req r) { Ok(r, Now().ToString()); }

		static void AccessCounter(Req r)
		{
			string key = r.Q1("name") ?? string.Empty;
			Data().Counters.TryGetValue(key, out int n);
			Data().Counters[key] = n + Math.Max(1, r.Int("up", 1));
			Ok(r, Data().Counters[key].ToString());
		}

		// ------------------------------------------------------------------ friends
		static string FriendLine(User other, int state)
		{
			return other.Fid + "|" + WebUtility.UrlEncode(other.Name ?? string.Empty) + "|" + state + "|" + other.Minute + "|" + other.Updated;
		}

		static void FriendRegist(Req r)
		{
			User u = Caller(r, true);
			if (u == null) { Ng(r, -1, "no user id"); return; }
			string name = r.Q1("name");
			if (!string.IsNullOrEmpty(name)) u.Name = name;
			if (int.TryParse(r.Q1("m"), out int m)) u.Minute = m;
			u.Updated = Now() / 1000;
			Ok(r, u.Fid.ToString());
		}

		static IEnumerable<(User other, int state)> Relations(User u)
		{
			foreach (Relation rel in Data().Relations)
			{
				if (rel.From == u.Fid) { User o = ByFid(rel.To.ToString()); if (o != null) yield return (o, rel.Approved ? 3 : 2); }
				else if (rel.To == u.Fid) { User o = ByFid(rel.From.ToString()); if (o != null) yield return (o, rel.Approved ? 3 : 1); }
			}
		}

		static void FriendGet(Req r)
		{
			User u = Caller(r, false);
			if (u == null) { Ok(r); return; }
			Ok(r, string.Join(",", Relations(u).Select(x => FriendLine(x.other, x.state))));
		}

		static void FriendSearch(Req r)
		{
			User o = ByFid(r.Q1("friendid"));
			User u = Caller(r, false);
			if (o == null || string.IsNullOrEmpty(o.Name) || (u != null && o.Fid == u.Fid)) { Ng(r, -10, "Friend not found"); return; }
			Ok(r, FriendLine(o, 0));
		}

		static Relation Between(int a, int b)
		{
			return Data().Relations.FirstOrDefault(x => (x.From == a && x.To == b) || (x.From == b && x.To == a));
		}

		static int Count(User u, bool all)
		{
			return Relations(u).Count(x => all || x.state == 3);
		}

		static void FriendApply(Req r)
		{
			User u = Caller(r, false);
			User o = ByFid(r.Q1("friendid"));
			if (u == null || o == null || o.Fid == u.Fid) { Ng(r, -10, "Friend not found"); return; }
			if (Between(u.Fid, o.Fid) != null) { Ng(r, -11, "You have already sent a friend request"); return; }
			int max = r.Int("max", int.MaxValue);
			if (Count(u, true) >= max) { Ng(r, -12, "フレンドがいっぱいです。"); return; }
			Data().Relations.Add(new Relation { From = u.Fid, To = o.Fid });
			Ok(r);
		}

		static void FriendApprove(Req r)
		{
			User u = Caller(r, false);
			User o = ByFid(r.Q1("friendid"));
			Relation rel = (u == null || o == null) ? null : Data().Relations.FirstOrDefault(x => x.From == o.Fid && x.To == u.Fid);
			if (rel == null) { Ng(r, -10, "申請が見つかりませんでした。"); return; }
			int max = r.Int("max", int.MaxValue);
			if (Count(u, false) >= max || Count(o, false) >= max) { Ng(r, -12, "フレンドがいっぱいです。"); return; }
			rel.Approved = true;
			Ok(r);
		}

		static void FriendRefuse(Req r)
		{
			User u = Caller(r, false);
			User o = ByFid(r.Q1("friendid"));
			Relation rel = (u == null || o == null) ? null : Between(u.Fid, o.Fid);
			if (rel == null) { Ng(r, -10, "申請が見つかりませんでした。"); return; }
			Data().Relations.Remove(rel);
			Ok(r);
		}

		static void FriendNum(Req r)
		{
			User o = ByFid(r.Q1("friendid"));
			Ok(r, (o == null ? 0 : Count(o, r.Q1("all") == "1")).ToString());
		}

		static void FriendRandom(Req r)
		{
			User u = Caller(r, false);
			List<User> pick = Data().Users.Where(x => !string.IsNullOrEmpty(x.Name) && (u == null || (x.Fid != u.Fid && Between(u.Fid, x.Fid) == null))).ToList();
			if (pick.Count == 0) { Ok(r); return; }
			Ok(r, FriendLine(pick[random_.Next(pick.Count)], 0));
		}

		// ------------------------------------------------------------------ scores (URL_REGIST_SCORE, URL_RANKING)
		static readonly long[] PERIODS = { 24L * 3600 * 1000, 7L * 24 * 3600 * 1000, 30L * 24 * 3600 * 1000, long.MaxValue };

		static List<Score> Best(int mode, int term)
		{
			long from = term < PERIODS.Length && PERIODS[term] != long.MaxValue ? Now() - PERIODS[term] : long.MinValue;
			return Data().Scores.Where(x => x.Mode == mode && x.Time >= from)
				.GroupBy(x => x.Fid).Select(g => g.OrderByDescending(x => x.Value).First())
				.OrderByDescending(x => x.Value).ThenBy(x => x.Time).ToList();
		}

		static void RegistScore(Req r)
		{
			User u = Caller(r, true);
			if (u == null) { Ng(r, -1, "no user id"); return; }
			int mode = r.Int("mode");
			if (long.TryParse(r.Q1("score"), out long value))
			{
				Data().Scores.Add(new Score { Mode = mode, Fid = u.Fid, Value = value, Time = Now() });
			}
			// Rank and total for today, week, month and all time.
			List<string> pairs = new List<string>();
			for (int t = 0; t < PERIODS.Length; t++)
			{
				List<Score> best = Best(mode, t);
				int rank = best.FindIndex(x => x.Fid == u.Fid) + 1;
				pairs.Add(rank + "|" + best.Count);
			}
			Ok(r, string.Join(",", pairs));
		}

		static void Ranking(Req r)
		{
			const int PAGE = 10;
			User u = Caller(r, false);
			List<Score> best = Best(r.Int("mode"), r.Int("term", 3));
			int page = r.Int("page");
			if (page < 0)
			{
				int at = u == null ? -1 : best.FindIndex(x => x.Fid == u.Fid);
				page = at < 0 ? 0 : at / PAGE;
			}
			int next = (page + 1) * PAGE < best.Count ? page + 1 : -1;
			IEnumerable<string> rows = best.Skip(page * PAGE).Take(PAGE).Select((x, i) =>
				(page * PAGE + i + 1) + "|" + x.Value + "|" + Convert.ToBase64String(Encoding.UTF8.GetBytes(ByFid(x.Fid.ToString())?.Name ?? string.Empty)));
			Ok(r, page + "," + next + "\n" + string.Join(",", rows));
		}

		// ------------------------------------------------------------------ account link and web ranking (NUMB_SERVER, BRIRILIN_ACOUNT_SERVER)
		// A value handed in comes back as an opaque token; the token stands for the value later.
		static void EncKey(Req r)
		{
			string value = r.Q1("keyword1");
			if (string.IsNullOrEmpty(value)) { Raw(r, string.Empty); return; }
			string kind = r.Q1("keyword2") ?? string.Empty;
			string token = Data().Tokens.FirstOrDefault(x => x.Value == kind + ":" + value).Key;
			if (token == null)
			{
				token = "t" + (Data().NextToken++).ToString("x6") + Guid.NewGuid().ToString("N").Substring(0, 10);
				Data().Tokens[token] = kind + ":" + value;
			}
			Raw(r, token);
		}

		static string Untoken(string token)
		{
			if (token == null || !Data().Tokens.TryGetValue(token, out string v)) return null;
			return v.Substring(v.IndexOf(':') + 1);
		}

		// The login page, opened in a browser with the device key: signing in links the key to an
		// account.
		static void LinkLogin(Req r)
		{
			string key = r.Q1("keyword2");
			if (string.IsNullOrEmpty(key) || Untoken(r.Q1("keyword1")) == null) { Send(r, Encoding.UTF8.GetBytes("<html><body>error</body></html>"), "text/html; charset=utf-8"); return; }
			if (!Data().Links.ContainsKey(key)) Data().Links[key] = "u" + Guid.NewGuid().ToString("N").Substring(0, 16);
			Send(r, Encoding.UTF8.GetBytes("<html><body>linked " + WebUtility.HtmlEncode(Untoken(r.Q1("keyword3")) ?? string.Empty) + "</body></html>"), "text/html; charset=utf-8");
		}

		static void UsrObjId(Req r)
		{
			string key = r.Q1("keyword1") ?? string.Empty;
			Raw(r, Data().Links.TryGetValue(key, out string id) ? id : string.Empty);
		}

		static void AccessRankData(Req r)
		{
			string pid = Untoken(r.Q1("keyword1"));
			string user = Untoken(r.Q1("keyword2"));
			string type = r.Q1("keyword3") ?? "0";
			if (pid == null || user == null || !long.TryParse(r.Q1("keyword4"), out long value) || !Data().Links.ContainsValue(user)) { Raw(r, string.Empty); return; }
			RankValue rv = Data().RankValues.FirstOrDefault(x => x.Pid == pid && x.Type == type && x.User == user);
			if (rv == null) { rv = new RankValue { Pid = pid, Type = type, User = user, Value = value, Time = Now() }; Data().RankValues.Add(rv); }
			else if (value > rv.Value) { rv.Value = value; rv.Time = Now(); }
			Raw(r, RankOf(rv).ToString());
		}

		static List<RankValue> Board(string pid, string type)
		{
			return Data().RankValues.Where(x => x.Pid == pid && x.Type == type).OrderByDescending(x => x.Value).ThenBy(x => x.Time).ToList();
		}

		static int RankOf(RankValue rv) { return Board(rv.Pid, rv.Type).IndexOf(rv) + 1; }

		static void WebRanking(Req r)
		{
			string pid = Untoken(r.Q1("keyword1"));
			string user = Untoken(r.Q1("keyword2"));
			string type = r.Q1("keyword3") ?? "0";
			StringBuilder sb = new StringBuilder("<html><body><ol>\n");
			if (pid != null)
			{
				foreach (RankValue rv in Board(pid, type))
				{
					sb.Append(rv.User == user ? "<li class=\"me\">" : "<li>").Append(rv.Value).Append("</li>\n");
				}
			}
			sb.Append("</ol></body></html>");
			Send(r, Encoding.UTF8.GetBytes(sb.ToString()), "text/html; charset=utf-8");
		}

		static void WebScoreRanking(Req r)
		{
			string user = Untoken(r.Q1("keyword"));
			StringBuilder sb = new StringBuilder("<html><body><ul>\n");
			foreach (RankValue rv in Data().RankValues.Where(x => x.User == user))
			{
				sb.Append("<li>").Append(WebUtility.HtmlEncode(rv.Type)).Append(": ").Append(rv.Value).Append(" (").Append(RankOf(rv)).Append(")</li>\n");
			}
			sb.Append("</ul></body></html>");
			Send(r, Encoding.UTF8.GetBytes(sb.ToString()), "text/html; charset=utf-8");
		}

		static void WebRetSetRanking(Req r)
		{
			string ret = Untoken(r.Q1("keyword")) ?? string.Empty;
			Send(r, Encoding.UTF8.GetBytes("<html><body>" + WebUtility.HtmlEncode(ret) + "</body></html>"), "text/html; charset=utf-8");
		}

		static void WebMyPage(Req r)
		{
			string user = Untoken(r.Q1("keyword")) ?? string.Empty;
			Send(r, Encoding.UTF8.GetBytes("<html><body>" + WebUtility.HtmlEncode(user) + "</body></html>"), "text/html; charset=utf-8");
		}

		// ------------------------------------------------------------------ arena logs
		static void Arena(Req r)
		{
			User u = Caller(r, false);
			if (u == null) { Ng(r, -1, "no user id"); return; }
			List<ArenaLog> logs = Data().ArenaLogs;
			switch (r.Q1("mode"))
			{
				case "add":
					logs.Add(new ArenaLog
					{
						Owner = r.Int("vs_friendid"), VsFid = u.Fid, Key = r.Int("key"), Result = r.Int("result"),
						MyScore = r.Int("vs_score"), VsScore = r.Int("my_score"), Time = Now() / 1000,
						Info = r.Q1("info") ?? string.Empty, Data = Convert.ToBase64String(r.Body)
					});
					Ok(r);
					return;
				case "list":
					long since = r.Long("time");
					OkSplit(r, logs.Where(x => x.Owner == u.Fid && x.Time >= since).Select(x =>
					{
						MemoryStream ms = new MemoryStream();
						foreach (int v in new[] { x.VsFid, x.Key, x.Result, x.MyScore, x.VsScore, (int)x.Time }) ms.Write(new byte[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v });
						byte[] info = Encoding.UTF8.GetBytes(x.Info);
						ms.Write(new byte[] { (byte)(info.Length >> 24), (byte)(info.Length >> 16), (byte)(info.Length >> 8), (byte)info.Length });
						ms.Write(info);
						return ms.ToArray();
					}).ToList());
					return;
				case "clear":
					logs.RemoveAll(x => x.Owner == u.Fid);
					Ok(r);
					return;
				case "data":
					ArenaLog log = logs.LastOrDefault(x => x.Owner == u.Fid && x.VsFid == r.Int("vs_friendid") && x.Key == r.Int("key"));
					Ok(r, log == null ? new byte[0] : Convert.FromBase64String(log.Data));
					return;
			}
			Ng(r, -1, "mode");
		}

		// ------------------------------------------------------------------ game data records
		// A record is a friend id, a number and columns. A request body is lines "column\tvalue"
		// (values "s:<url-encoded text>", "n:<number>" or "b:<base64>"; the text "column+n" adds n)
		// and lines "column" that ask for a column; a reply record is "friendid\tnumber" and then
		// its columns. t_user.name, pid, ban and reg_friend are the player's own.
		static Dictionary<string, string> Record(string fid, string number, bool create)
		{
			State s = Data();
			if (!s.GameData.TryGetValue(fid, out var numbers)) { if (!create) return null; numbers = s.GameData[fid] = new Dictionary<string, Dictionary<string, string>>(); }
			if (!numbers.TryGetValue(number, out var cols)) { if (!create) return null; cols = numbers[number] = new Dictionary<string, string>(); }
			return cols;
		}

		static string Column(string fid, Dictionary<string, string> cols, string c)
		{
			User user = ByFid(fid);
			switch (c)
			{
				case "friendid": return "n:" + fid;
				case "t_user.name": return user == null ? null : "s:" + WebUtility.UrlEncode(user.Name ?? string.Empty);
				case "pid": return user == null ? null : "n:" + user.Pid;
				case "ban": return "n:" + (user != null && user.Ban ? 1 : 0);
				case "reg_friend": return "n:" + (user != null && !string.IsNullOrEmpty(user.Name) ? 1 : 0);
			}
			return cols.TryGetValue(c, out string v) ? v : null;
		}

		static byte[] RecordText(string fid, string number, IEnumerable<string> columns, int rank = 0)
		{
			Dictionary<string, string> cols = Record(fid, number, false);
			if (cols == null) return new byte[0];
			StringBuilder sb = new StringBuilder();
			sb.Append(fid).Append('\t').Append(number).Append('\n');
			foreach (string c in columns ?? cols.Keys)
			{
				string v = Column(fid, cols, c);
				if (v != null) sb.Append(c).Append('\t').Append(v).Append('\n');
			}
			if (rank > 0) sb.Append("_rank\tn:").Append(rank).Append('\n');
			return Encoding.UTF8.GetBytes(sb.ToString());
		}

		static List<string> Columns(Req r)
		{
			string c = r.Q1("columns");
			return string.IsNullOrEmpty(c) ? null : c.Split(',').Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
		}

		static long Num(string v)
		{
			return v != null && v.StartsWith("n:") && long.TryParse(v.Substring(2), out long n) ? n : 0;
		}

		// Records (friend id, number) that meet every "column=value" of cond; "column!=value",
		// "column<=value", "column>=value", "column<value" and "column>value" compare numbers
		// (the match search asks "defensed <= <time>, friendid!=<own id>").
		static IEnumerable<(string fid, string number, Dictionary<string, string> cols)> Matching(Req r)
		{
			List<(string, string, string)> cond = new List<(string, string, string)>();
			foreach (string part in (r.Q1("cond") ?? string.Empty).Split(','))
			{
				Match m = Regex.Match(part, @"^\s*([^<>!=\s]+)\s*(!=|<=|>=|<|>|=)\s*(.*?)\s*$");
				if (m.Success) cond.Add((m.Groups[1].Value, m.Groups[2].Value, m.Groups[3].Value));
			}
			foreach (var f in Data().GameData)
			{
				foreach (var n in f.Value)
				{
					bool ok = true;
					foreach ((string c, string op, string want) in cond)
					{
						string v = Column(f.Key, n.Value, c);
						string have = v == null ? "0" : v.Substring(2);
						if (v != null && v.StartsWith("s:")) have = WebUtility.UrlDecode(have);
						long a = Num("n:" + have), b = Num("n:" + want);
						bool pass = op == "=" ? have == want : op == "!=" ? have != want
							: op == "<=" ? a <= b : op == ">=" ? a >= b : op == "<" ? a < b : a > b;
						if (!pass) { ok = false; break; }
					}
					if (ok) yield return (f.Key, n.Key, n.Value);
				}
			}
		}

		static void GameData(Req r)
		{
			User u = Caller(r, false);
			switch (r.Q1("mode"))
			{
				case "data":
				{
					string fid = r.Q1("friendid") ?? string.Empty;
					string number = r.Q1("number") ?? "0";
					List<string> reads = new List<string>();
					Dictionary<string, string> writes = new Dictionary<string, string>();
					foreach (string line in Encoding.UTF8.GetString(r.Body).Split('\n'))
					{
						if (line.Length == 0) continue;
						int tab = line.IndexOf('\t');
						if (line.StartsWith("#")) continue;
						if (tab < 0) { reads.Add(line); continue; }
						writes[line.Substring(0, tab)] = line.Substring(tab + 1);
						reads.Add(line.Substring(0, tab));
					}
					if (writes.Count > 0)
					{
						// A player creates and writes only its own records; others' take only
						// "column+n" counts and the time a match challenged them ("defensed").
						bool own = u != null && u.Fid.ToString() == fid;
						Dictionary<string, string> cols = Record(fid, number, own);
						if (cols != null)
						{
							foreach (var w in writes)
							{
								string text = w.Value.StartsWith("s:") ? WebUtility.UrlDecode(w.Value.Substring(2)) : null;
								if (text != null && text.StartsWith(w.Key + "+") && long.TryParse(text.Substring(w.Key.Length + 1), out long add))
								{
									cols.TryGetValue(w.Key, out string old);
									cols[w.Key] = "n:" + (Num(old) + add);
								}
								else if (own && w.Key == "ban")
								{
									u.Ban = Num(w.Value) == 1;
								}
								else if (own || w.Key == "defensed")
								{
									cols[w.Key] = w.Value;
								}
							}
						}
					}
					Ok(r, RecordText(fid, number, reads));
					return;
				}
				case "search":
				{
					string key = r.Q1("key") ?? "v0";
					long min = r.Long("min", long.MinValue), max = r.Long("max", long.MaxValue), value = r.Long("value");
					int count = r.Int("count", 50);
					string self = u == null ? null : u.Fid.ToString();
					OkSplit(r, Matching(r).Where(x => x.fid != self)
						.Where(x => { long v = Num(Column(x.fid, x.cols, key)); return v >= min && v <= max; })
						.OrderBy(x => Math.Abs(Num(Column(x.fid, x.cols, key)) - value)).Take(count)
						.Select(x => RecordText(x.fid, x.number, Columns(r))).ToList());
					return;
				}
				case "ranking":
				{
					string key = r.Q1("key") ?? "v0";
					int count = r.Int("count", 30);
					OkSplit(r, Matching(r).OrderByDescending(x => Num(Column(x.fid, x.cols, key))).Take(count)
						.Select((x, i) => RecordText(x.fid, x.number, Columns(r), i + 1)).ToList());
					return;
				}
			}
			Ng(r, -1, "mode");
		}

		// ------------------------------------------------------------------ app list, receipts
		// A POST to app_list.php sets the maker's title list; a GET answers it.
		static void AppList(Req r)
		{
			if (r.Ctx.Request.HttpMethod == "POST") { Data().AppList = Encoding.UTF8.GetString(r.Body); Ok(r); return; }
			Ok(r, Data().AppList ?? string.Empty);
		}

		// The last backup of each device: a post keeps it, a get answers it.
		static void Backup(Req r)
		{
			User u = Caller(r, false);
			if (u == null) { Ng(r, -1, "no user id"); return; }
			if (r.Ctx.Request.HttpMethod == "POST") { Data().Backups[u.Fid.ToString()] = Convert.ToBase64String(r.Body); Ok(r); return; }
			Ok(r, Data().Backups.TryGetValue(u.Fid.ToString(), out string b) ? Convert.FromBase64String(b) : new byte[0]);
		}

		// Save data handed from one device to another under a code (migration.php?mode=... or
		// migration_<mode>.php). State: 1 waiting for the other device, 2 arrived, 0 withdrawn or
		// no such code.
		static void Migration(Req r, string mode)
		{
			Dictionary<string, Hand> hands = Data().Migrations;
			string code = r.Q1("code") ?? string.Empty;
			hands.TryGetValue(code, out Hand h);
			switch (mode)
			{
				case "start":
					do { code = random_.Next(100000000, 999999999).ToString(); } while (hands.ContainsKey(code));
					hands[code] = new Hand { Data = Convert.ToBase64String(r.Body), State = 1 };
					Ok(r, code);
					return;
				case "read":
					if (h == null || h.State != 1) { Ng(r, -30, "コードが違います。"); return; }
					Ok(r, Convert.FromBase64String(h.Data));
					return;
				case "complete":
					if (h == null || h.State != 1) { Ng(r, -30, "コードが違います。"); return; }
					h.State = 2;
					Ok(r);
					return;
				case "cancel":
					if (h != null && h.State == 1) h.State = 0;
					Ok(r, (h == null ? 0 : h.State).ToString());
					return;
				case "state":
					Ok(r, (h == null ? 0 : h.State).ToString());
					return;
			}
			Ng(r, -1, "mode");
		}

		// The purchase records the client reports ("fid,product,order,state"); the list of the
		// caller's comes back.
		static void MarketPurchase(Req r)
		{
			User u = Caller(r, false);
			if (u == null) { Ng(r, -1, "no user id"); return; }
			string line = u.Fid + "," + (r.Q1("product") ?? string.Empty) + "," + (r.Q1("order") ?? string.Empty) + "," + r.Int("state");
			Data().MarketPurchases.Add(line);
			Ok(r, string.Join("\n", Data().MarketPurchases.Where(x => x.StartsWith(u.Fid + ","))));
		}

		// No store tells this server of payments, so no receipt is ever confirmed.
		static void VerifyReceipt(Req r)
		{
			Ng(r, -300, "unverified");
		}

		// ------------------------------------------------------------------ save upload (URL_SP)
		static void Save(Req r)
		{
			List<SaveChunk> saves = Data().Saves;
			string load = r.Q1("load");
			string del = r.Q1("delete");
			if (load != null)
			{
				byte[] all = saves.Where(x => x.File == load).OrderBy(x => x.Index).SelectMany(x => Convert.FromBase64String(x.Data)).ToArray();
				if (all.Length == 0) { Raw(r, "NG"); return; }
				if (r.Q1("size") != null) { Raw(r, all.Length.ToString()); return; }
				int pos = Math.Min(r.Int("pos"), all.Length);
				int len = Math.Min(r.Int("len", all.Length), all.Length - pos);
				Send(r, all.Skip(pos).Take(len).ToArray(), "application/octet-stream");
				return;
			}
			if (del != null)
			{
				saves.RemoveAll(x => x.File == del);
				Ok(r);
				return;
			}
			string file = r.Q1("file");
			if (string.IsNullOrEmpty(file)) { Ng(r, -1, "file"); return; }
			int index = r.Int("index");
			saves.RemoveAll(x => x.File == file && x.Index == index);
			saves.Add(new SaveChunk { File = file, Index = index, Data = Convert.ToBase64String(r.Body) });
			Ok(r);
		}

		// ------------------------------------------------------------------ news
		// A POST to getNews.php (body: the news text, '|' separated fields) sets the news of its
		// language; a GET answers it.
		static void News(Req r)
		{
			string lang = r.Q1("lang") ?? string.Empty;
			if (r.Ctx.Request.HttpMethod == "POST")
			{
				Data().News[lang] = Encoding.UTF8.GetString(r.Body);
				Ok(r);
				return;
			}
			Ok(r, Data().News.TryGetValue(lang, out string text) ? text : string.Empty);
		}

		static void NewsImage(Req r)
		{
			string img = r.Q1("img") ?? string.Empty;
			if (r.Ctx.Request.HttpMethod == "POST") { Data().NewsImages[img] = Convert.ToBase64String(r.Body); Ok(r); return; }
			Send(r, Data().NewsImages.TryGetValue(img, out string b) ? Convert.FromBase64String(b) : new byte[0], "application/octet-stream");
		}

		// ------------------------------------------------------------------ switches
		// GetArgs.php answers the server's switches, "_" between them, bare (no OK line): the first
		// "1" has a match's result sent from the loading screen after the race, the second "1"
		// has the client fetch its site page (GetBtSite.php, not served: "0").
		static void GetArgs(Req r) { Raw(r, Program.Args); }

		// ------------------------------------------------------------------ line-up
		// A POST to lineup_list.php sets the list; a GET with "time" answers [list, time] when the
		// list is newer than that time, and nothing when it is not.
		static void LineupList(Req r)
		{
			State s = Data();
			if (r.Ctx.Request.HttpMethod == "POST") { s.LineupList = Convert.ToBase64String(r.Body); s.LineupTime = Now(); Ok(r); return; }
			if (s.LineupList == null || s.LineupTime <= r.Long("time")) { OkSplit(r, new byte[0][]); return; }
			OkSplit(r, new[] { Convert.FromBase64String(s.LineupList), Encoding.UTF8.GetBytes(s.LineupTime.ToString()) });
		}

		static void LineupImage(Req r)
		{
			string img = r.Q1("name") ?? string.Empty;
			if (r.Ctx.Request.HttpMethod == "POST") { Data().LineupImages[img] = Convert.ToBase64String(r.Body); Ok(r); return; }
			if (!Data().LineupImages.TryGetValue(img, out string b)) { Ng(r, -404, "not found"); return; }
			OkSplit(r, new[] { Convert.FromBase64String(b) });
		}

		// ------------------------------------------------------------------ install bonus
		// oneTimePassword.php keeps the player's install data and gives it a code; a POST to
		// installList.php?code= (what the install page does) puts a bonus on that code; getBonus.php
		// answers "result|text|base64 item" for the bonus kept there.
		static void OneTimePassword(Req r)
		{
			string code = Guid.NewGuid().ToString("N").Substring(0, 12);
			Data().InstallCodes[code] = Convert.ToBase64String(r.Body);
			Ok(r, code);
		}

		static void InstallList(Req r)
		{
			string code = r.Q1("code") ?? string.Empty;
			if (!Data().InstallCodes.ContainsKey(code)) { Send(r, Encoding.UTF8.GetBytes("<html><body>unknown code</body></html>"), "text/html; charset=utf-8"); return; }
			if (r.Ctx.Request.HttpMethod == "POST")
			{
				Data().Bonuses[code] = new Bonus { Result = r.Int("result", 1), Text = r.Q1("text") ?? string.Empty, Item = Convert.ToBase64String(r.Body) };
				Ok(r);
				return;
			}
			Send(r, Encoding.UTF8.GetBytes("<html><body>" + (Data().Bonuses.ContainsKey(code) ? "bonus ready" : "no bonus") + "</body></html>"), "text/html; charset=utf-8");
		}

		static void GetBonus(Req r)
		{
			string code = r.Q1("code") ?? string.Empty;
			if (!Data().Bonuses.TryGetValue(code, out Bonus b)) { Ok(r); return; }
			Data().Bonuses.Remove(code);
			Ok(r, b.Result + "|" + b.Text + "|" + b.Item);
		}

		// ------------------------------------------------------------------ notification, language packs, gifts
		static void NotificationSend(Req r)
		{
			User u = Caller(r, false);
			Data().Notices.Add(new Notice { From = u == null ? 0 : u.Fid, To = r.Q1("friendid") ?? string.Empty, Text = r.Q1("text") ?? string.Empty, Id = r.Q1("id"), Time = Now() });
			Ok(r);
		}

		// A POST sets the library of a language; a GET answers every library kept for it.
		static void LangPack(Req r)
		{
			string lang = r.Q1("lang") ?? string.Empty;
			if (r.Ctx.Request.HttpMethod == "POST") { Data().LangPacks[lang] = Convert.ToBase64String(r.Body); Ok(r); return; }
			OkSplit(r, Data().LangPacks.Where(x => x.Key == lang).Select(x => Convert.FromBase64String(x.Value)).ToList());
		}

		// A POST with a password and a body registers the gift; redeeming answers it once.
		static void Gift(Req r)
		{
			string pass = r.Q1("password") ?? string.Empty;
			if (r.Ctx.Request.HttpMethod == "POST" && r.Body.Length > 0 && r.Q1("set") == "1") { Data().Gifts[pass] = Encoding.UTF8.GetString(r.Body); Ok(r); return; }
			if (!Data().Gifts.TryGetValue(pass, out string gift)) { Ng(r, -20, "パスワードが違います。"); return; }
			Data().Gifts.Remove(pass);
			Ok(r, gift);
		}
	}
}
