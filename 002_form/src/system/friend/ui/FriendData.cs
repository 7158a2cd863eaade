/*
 * Keeps the player's friend state: a Friend record per server entry, a SecureProperty save block
 * holding counters, the registered name and two packed byte lists, and calls through BririlinBase
 * that fetch, search, apply to, approve and refuse friends. RefreshFriendList pulls the list from
 * the server and compares each friend's reported minutes with the last values kept in
 * friendHistory_. It adds the growth to the saved minute counters and records newly made friends,
 * which GetPlayBonus and UpdatePlayTime then turn into bonuses. Load unpacks the byte lists into
 * friendHistory_ and newFriendList_ and Write packs them back, so both lists persist only through
 * that pair of calls. Most server calls first require a registered name.
 */
using System;

using bririlin.common.cfg;
using bririlin.unity.system;
using bririlin.unity.ui;
using bririlin.unity.util;

using java.lang;
using java.io;
using java.net;
using java.util;

using native;
using system.form;

using main;

namespace system.friend.ui {

		/// <summary>
		/// One friend entry as sent by the server or kept in the save; state_ holds STATE_APPLY,
		/// STATE_APPLY_WAIT or STATE_FRIEND, and minute_ is the friend's reported play minutes that
		/// RefreshFriendList compares with history.
		/// </summary>
		public class Friend
	{
		public SecureString friendId_;

		public SecureString name_;

		public const int STATE_APPLY = 1;

		public const int STATE_APPLY_WAIT = 2;

		public const int STATE_FRIEND = 3;

		public SecureInt state_ = new SecureInt();

		public SecureInt minute_ = new SecureInt();

		public SecureInt updated_ = new SecureInt();

		/// <summary>
		/// These defaults are what the parsing constructor keeps for any missing field: no id,
		/// empty name, state 1, zero minutes and zero updated.
		/// </summary>
		public Friend()
		{
			friendId_ = null;
			name_ = SecureString.ValueOf(string.Empty);
			state_ = new SecureInt(1);
			minute_ = new SecureInt(0);
			updated_ = new SecureInt(0);
		}

		/// <summary>
		/// Like the parsing constructor, ends the name with a backspace character unless it already
		/// ends with one, so passing an already-marked name leaves it unchanged.
		/// </summary>
		public Friend(string friendId, string name, int state, int minute, int updated)
		{
			friendId_ = SecureString.ValueOf(friendId);
			name_ = SecureString.ValueOf(name);
			state_ = new SecureInt(state);
			minute_ = new SecureInt(minute);
			updated_ = new SecureInt(updated);
			if (!name_.EndsWith("\b"))
			{
				name_ = SecureString.ValueOf(name_.ToString() + "\b");
			}
		}

		/// <summary>
		/// Turns the bytes into a string with JString.New and hands it to the parsing constructor;
		/// the search and random-friend responses are read this way.
		/// </summary>
		public Friend(byte[] src) : this(JString.New(src))
		{
		}

		/// <summary>
		/// Parses one entry of the form id|URL-encoded name|state|minute|updated, and fields past
		/// the end keep the defaults. For example 12|abc|3|45|7 gives id 12, name abc plus
		/// backspace, STATE_FRIEND, 45 minutes and updated 7, while 12|abc leaves state 1 and both
		/// counters 0.
		/// </summary>
		public Friend(string src) : this()
		{
			string[] fields = StringUtil.Split(src, "|");
			if (0 < fields.Length)
			{
				friendId_ = new SecureString(fields[0]);
			}
			if (1 < fields.Length)
			{
				name_ = new SecureString(URLDecoder.Decode(fields[1]));
			}
			if (2 < fields.Length)
			{
				state_ = new SecureInt((int)JInteger.ValueOf(fields[2]));
			}
			if (3 < fields.Length)
			{
				minute_ = new SecureInt((int)JInteger.ValueOf(fields[3]));
			}
			if (4 < fields.Length)
			{
				updated_ = new SecureInt((int)JInteger.ValueOf(fields[4]));
			}
			if (!name_.EndsWith("\b"))
			{
				name_ = new SecureString(name_.ToString() + "\b");
			}
		}

		/// <summary>
		/// Writes id, state, minute, updated and then name; Deserialize reads in exactly this
		/// order, so changing one means changing both, and records already packed into bins[1] use
		/// this layout.
		/// </summary>
		public void Serialize(OutputStream os)
		{
			StreamUtil.WriteString(os, SecureString.ToString(friendId_));
			StreamUtil.WriteInt(os, state_.Get());
			StreamUtil.WriteInt(os, minute_.Get());
			StreamUtil.WriteInt(os, updated_.Get());
			StreamUtil.WriteString(os, SecureString.ToString(name_));
		}

		/// <summary>
		/// Unlike the constructors, does not append the backspace marker; the name is taken exactly
		/// as it was written.
		/// </summary>
		public void Deserialize(InputStream stream)
		{
			friendId_ = new SecureString(StreamUtil.ReadString(stream));
			state_ = new SecureInt(StreamUtil.ReadInt(stream));
			minute_ = new SecureInt(StreamUtil.ReadInt(stream));
			updated_ = new SecureInt(StreamUtil.ReadInt(stream));
			name_ = new SecureString(StreamUtil.ReadString(stream));
		}
	}
	/// <summary>
	/// Abstract holder of friend state; subclasses supply PlayBonus, and GetInstance returns the
	/// static instance_, which nothing in this class assigns.
	/// </summary>
	public abstract class FriendData
{
	/// <summary>
	/// Default shape of friSave_: no properties, six ints indexed by the FRISAVEI_ constants, no
	/// longs, one string for the registered name and two byte arrays indexed by the FRISAVEB_
	/// constants.
	/// </summary>
	public static readonly SecureProperty[] defFriSaveP_ = new SecureProperty[0];

	public static readonly int[] defFriSaveI_ = new int[6];

	public static readonly long[] defFriSaveL_ = new long[0];

	public static readonly string[] defFriSaveS_ = new string[]
	{
		string.Empty
	};

	public static readonly byte[][] defFriSaveB_ = JTool.MakeArray<byte[][]>(new int[]
	{
		2,
		0
	});

	/// <summary>
	/// Sent as the max parameter on apply and approve requests.
	/// </summary>
	public int FRIEND_MAX = 5;

	public int FRIEND_FREE_MAX = 5;

	public string INTRODUCTION_APPLY_SUBJECT = BririlinText.LT("フレンド申請 お住まい夢物語");

	public string INTRODUCTION_APPLY_TEXT = BririlinText.LT("お住まい夢物語for Androidで\nフレンド申請したよ!\n承認してね。");

	public string INTRODUCTION_SUBJECT = BririlinText.LT("フレンド申請 お住まい夢物語");

	public string INTRODUCTION_TEXT = BririlinText.LT("お住まい夢物語for Androidをインストールして\nフレンドで\nID：「<0>」\nを探してね。\n\nDLはこっちだよ\n") + "http://friends-portal.example/friend/?gm=" + Config.PID + "&dl=store";

	/// <summary>
	/// GetPlayBonus grants one unit per this many accumulated friend minutes, capped at
	/// PLAY_BONUS_MAX; setting either of them to 0 makes the bonus 0.
	/// </summary>
	public int PLAY_BONUS_INTERVAL_MINUTE = 40;

	public int PLAY_BONUS_MAX = 20;

	/// <summary>
	/// UpdatePlayTime offers the new-friend bonus form only while this is above 0.
	/// </summary>
	public int PLAY_NEW_FRIEND_BONUS = 7;

	public SecureProperty friSave_;

	/// <summary>
	/// Rebuilt by CgiGetFriendList: friendList_ gets STATE_FRIEND entries and applyList_ gets
	/// STATE_APPLY entries; entries in any other state are dropped.
	/// </summary>
	public Vector friendList_ = new Vector();

	public Vector applyList_ = new Vector();

	/// <summary>
	/// Friends first seen as STATE_FRIEND by RefreshFriendList; packed to bins[1] by Write and
	/// replaced from it by Load.
	/// </summary>
	public Vector newFriendList_ = new Vector();

	public SecureInt previousUpdateMinute_ = new SecureInt(-1);

	/// <summary>
	/// One FriendPlayTimeData per friend ever seen as STATE_FRIEND, holding the minutes last
	/// credited; packed to bins[0]. Entries stay after a friend leaves, marked with state -1.
	/// </summary>
	private Vector friendHistory_ = new Vector();

	/// <summary>
	/// Set by UpdateRandomFriend; null when no suggestion is held.
	/// </summary>
	private Friend randomFriend_;

	/// <summary>
	/// True after a RefreshFriendList that met an entry missing from friendHistory_; cleared at the
	/// start of each refresh and when it fails.
	/// </summary>
	private bool friendDataUpdated_;

	public const int FRISAVEP_END = 0;

	/// <summary>
	/// Indices into friSave_.ints. The methods below use the literal numbers, so these must stay in
	/// step: 1 is counted up by UpdatePlayTime, 3 drives GetPlayBonus, 4 is the running total and 2
	/// is copied from 4 on Load.
	/// </summary>
	public const int FRISAVEI_FLAG = 0;

	public const int FRISAVEI_MINUTE_MY = 1;

	public const int FRISAVEI_MINUTE_PREVIOUS = 2;

	public const int FRISAVEI_MINUTE_DIFF = 3;

	public const int FRISAVEI_MINUTE_TOTAL = 4;

	public const int FRISAVEI_SAVE_VERSION = 5;

	public const int FRISAVEI_END = 6;

	public const int FRISAVE_FLAG_ABOUT_FRIEND = 1;

	public const int FRISAVEL_END = 0;

	/// <summary>
	/// strs[0] holds the registered name, bins[0] the packed history and bins[1] the packed
	/// new-friend list, all used by literal index below.
	/// </summary>
	public const int FRISAVES_FRIEND_NAME = 0;

	public const int FRISAVES_END = 1;

	public const int FRISAVEB_FRIEND_HISTORY = 0;

	public const int FRISAVEB_NEW_FRIEND = 1;

	public const int FRISAVEB_END = 2;

	internal static FriendData instance_;

	/// <summary>
	/// Cleared by InitializeData; the new-friend flag is only read, in UpdatePlayTime.
	/// </summary>
	public bool alreadyCheckPlayTimeBonus_;

	public bool alreadyCheckNewFriendBonus_;

	/// <summary>
	/// Wall-clock start, in milliseconds, of the second UpdatePlayTime is counting; -1 means
	/// counting has not started.
	/// </summary>
	private long playTimeBegin_ = -1L;

	private long playTimeSec_;

	public abstract void PlayBonus(int value);

	internal FriendData()
	{
		// Gives friSave_ the default shape before any Load.
		this.friSave_ = new SecureProperty(system.friend.ui.FriendData.defFriSaveP_, FriendData.defFriSaveI_, system.friend.ui.FriendData.defFriSaveL_, system.friend.ui.FriendData.defFriSaveS_, system.friend.ui.FriendData.defFriSaveB_);
	}

	/// <summary>
	/// Returns instance_ as it is, so it is null until something assigns it.
	/// </summary>
	public static FriendData GetInstance()
	{
		return FriendData.instance_;
	}

	public void Init()
	{
	}

	/// <summary>
	/// Replaces friSave_ with a fresh default block, loads data into it and restores both lists
	/// from the byte arrays, then copies the total minutes in ints[4] into ints[2].
	/// </summary>
	public void Load(byte[] data)
	{
		this.friSave_ = new SecureProperty(system.friend.ui.FriendData.defFriSaveP_, FriendData.defFriSaveI_, system.friend.ui.FriendData.defFriSaveL_, system.friend.ui.FriendData.defFriSaveS_, system.friend.ui.FriendData.defFriSaveB_);
		this.friSave_.Load(data);
		this.UnpackFriendBinalyData();
		this.friSave_.ints[2] = new SecureInt(this.friSave_.ints[4]);
	}

	/// <summary>
	/// Packs the two lists into bins[0] and bins[1] first, so the returned bytes reflect the lists
	/// in memory rather than whatever the arrays held before.
	/// </summary>
	public byte[] Write()
	{
		this.PackFriendBinalyData();
		return this.friSave_.ToByteArray();
	}

	/// <summary>
	/// NewGame and LoadGame only reset the bonus-check flags through InitializeData.
	/// </summary>
	public void NewGame(bool take)
	{
		this.InitializeData();
	}

	public void LoadGame(byte[] data)
	{
		this.InitializeData();
	}

	public byte[] WriteGame()
	{
		ByteArrayOutputStream byteArrayOutputStream = null;
		byte[] result;
		try
		{
			byteArrayOutputStream = new ByteArrayOutputStream();
			result = byteArrayOutputStream.ToByteArray();
		}
		finally
		{
			if (byteArrayOutputStream != null)
			{
				byteArrayOutputStream.Close();
			}
			byteArrayOutputStream = null;
		}
		return result;
	}

	/// <summary>
	/// Each list is written as an int count followed by its records, friendHistory_ into bins[0]
	/// and newFriendList_ into bins[1]; UnpackFriendBinalyData reads the same layout.
	/// </summary>
	private void PackFriendBinalyData()
	{
		ByteArrayOutputStream byteArrayOutputStream = null;
		try
		{
			byteArrayOutputStream = new ByteArrayOutputStream();
			StreamUtil.WriteInt(byteArrayOutputStream, this.friendHistory_.Size());
			int i = 0;
			while (i < this.friendHistory_.Size())
			{
				FriendPlayTimeData friendPlayTimeData = (FriendPlayTimeData)this.friendHistory_.ElementAt(i);
				friendPlayTimeData.Serialize(byteArrayOutputStream);
				i++;
			}
			this.friSave_.bins[0] = byteArrayOutputStream.ToByteArray();
			byteArrayOutputStream.Close();
			byteArrayOutputStream = new ByteArrayOutputStream();
			StreamUtil.WriteInt(byteArrayOutputStream, this.newFriendList_.Size());
			int j = 0;
			while (j < this.newFriendList_.Size())
			{
				Friend friend = (Friend)this.newFriendList_.ElementAt(j);
				friend.Serialize(byteArrayOutputStream);
				j++;
			}
			this.friSave_.bins[1] = byteArrayOutputStream.ToByteArray();
			byteArrayOutputStream.Close();
		}
		finally
		{
			if (byteArrayOutputStream != null)
			{
				byteArrayOutputStream.Close();
			}
			byteArrayOutputStream = null;
		}
	}

	/// <summary>
	/// Returns without touching either list when bins[0] is null or empty, so newFriendList_ is
	/// also left as it was in that case. Otherwise each block is read only if it has bytes, and its
	/// leading count says how many records follow.
	/// </summary>
	private void UnpackFriendBinalyData()
	{
		if (this.friSave_.bins[0] == null || this.friSave_.bins[0].Length == 0)
		{
			return;
		}
		ByteArrayInputStream byteArrayInputStream = null;
		try
		{
			this.friendHistory_.Clear();
			byteArrayInputStream = new ByteArrayInputStream(this.friSave_.bins[0]);
			if (byteArrayInputStream.Available() > 0)
			{
				int historyCount = StreamUtil.ReadInt(byteArrayInputStream);
				for (int i = 0; i < historyCount; i++)
				{
					FriendPlayTimeData friendPlayTimeData = new FriendPlayTimeData();
					friendPlayTimeData.Deserialize(byteArrayInputStream);
					this.friendHistory_.AddElement(friendPlayTimeData);
				}
			}
			byteArrayInputStream.Close();
			this.newFriendList_.Clear();
			byteArrayInputStream = new ByteArrayInputStream(this.friSave_.bins[1]);
			if (byteArrayInputStream.Available() > 0)
			{
				int newFriendCount = StreamUtil.ReadInt(byteArrayInputStream);
				for (int j = 0; j < newFriendCount; j++)
				{
					Friend friend = new Friend();
					friend.Deserialize(byteArrayInputStream);
					this.newFriendList_.AddElement(friend);
				}
			}
			byteArrayInputStream.Close();
		}
		finally
		{
		}
	}

	/// <summary>
	/// Registers the name with the server; a minute of -1 sends an empty m value.
	/// </summary>
	public void CgiRegistFriend(string name, long minute)
	{
		string nameQuery = BririlinBase.MakeQuery("name", name);
		string minuteQuery = BririlinBase.MakeQuery("m", (minute != -1L) ? JString.ValueOf(minute) : string.Empty);
		BririlinBase.Connect("friend/regist_friend.php" + nameQuery + minuteQuery);
	}

	/// <summary>
	/// Clears both lists before the request, so an empty response or an exception leaves them
	/// empty. The body is comma-separated entries in Friend's pipe format. Returns friendList_
	/// itself, not a copy.
	/// </summary>
	public virtual Vector CgiGetFriendList()
	{
		this.friendList_.RemoveAllElements();
		this.applyList_.RemoveAllElements();
		Vector result;
		try
		{
			byte[] response = BririlinBase.Connect("friend/friend_get.php");
			if (response.Length == 0)
			{
				result = this.friendList_;
				return result;
			}
			string[] entries = StringUtil.Split(JString.New(response), ",");
			for (int i = 0; i < entries.Length; i++)
			{
				Friend friend = new Friend(entries[i]);
				if (friend.state_.Get() == 1)
				{
					this.applyList_.AddElement(friend);
				}
				else if (friend.state_.Get() == 3)
				{
					this.friendList_.AddElement(friend);
				}
			}
			result = this.friendList_;
		}
		catch (System.Exception ex)
		{
			this.friendList_.RemoveAllElements();
			this.applyList_.RemoveAllElements();
			throw ex;
		}
		return result;
	}

	/// <summary>
	/// Like the apply, approve and refuse calls, throws when no name is registered, and returns
	/// null for an empty response; only here is the id trimmed before sending.
	/// </summary>
	public Friend CgiSearchFriend(string friendId)
	{
		if (!this.CheckRegistFriend())
		{
			throw new System.Exception();
		}
		string idQuery = BririlinBase.MakeQuery("friendid", friendId.Trim());
		byte[] response = BririlinBase.Connect("friend/friend_search.php" + idQuery);
		if (response.Length == 0)
		{
			return null;
		}
		return new Friend(response);
	}

	public void CgiApplyFriend(string friendId)
	{
		if (!this.CheckRegistFriend())
		{
			throw new System.Exception();
		}
		string idQuery = BririlinBase.MakeQuery("friendid", friendId);
		string maxQuery = BririlinBase.MakeQuery("max", JString.ValueOf(this.FRIEND_MAX));
		BririlinBase.Connect("friend/friend_apply.php" + idQuery + maxQuery);
	}

	public void CgiApproveFriend(string friendId)
	{
		if (!this.CheckRegistFriend())
		{
			throw new System.Exception();
		}
		string idQuery = BririlinBase.MakeQuery("friendid", friendId);
		string maxQuery = BririlinBase.MakeQuery("max", JString.ValueOf(this.FRIEND_MAX));
		BririlinBase.Connect("friend/friend_approve.php" + idQuery + maxQuery);
	}

	public void CgiRefuseFriend(string friendId)
	{
		if (!this.CheckRegistFriend())
		{
			throw new System.Exception();
		}
		string idQuery = BririlinBase.MakeQuery("friendid", friendId);
		BririlinBase.Connect("friend/friend_refuse.php" + idQuery);
	}

	/// <summary>
	/// Returns 0 for an empty response; otherwise the body must be a plain integer or int.Parse
	/// throws.
	/// </summary>
	public int CgiFriendNum(string friendId, bool all = false)
	{
		string idQuery = BririlinBase.MakeQuery("friendid", friendId);
		string allQuery = BririlinBase.MakeQuery("all", (!all) ? "0" : "1");
		byte[] response = BririlinBase.Connect("friend/friend_num.php" + idQuery + allQuery);
		if (response.Length == 0)
		{
			return 0;
		}
		return int.Parse(JString.New(response));
	}

	/// <summary>
	/// Unlike the other calls, returns null instead of throwing when no name is registered.
	/// </summary>
	public Friend CgiRandomFriend()
	{
		if (!this.CheckRegistFriend())
		{
			return null;
		}
		byte[] response = BririlinBase.Connect("friend/friend_random.php");
		if (response.Length == 0)
		{
			return null;
		}
		return new Friend(response);
	}

	public string GetFriendName()
	{
		return SecureString.ToString(this.friSave_.strs[0]);
	}

	public string GetFriendID()
	{
		BririlinBase instance = BririlinBase.GetInstance();
		if (instance == null)
		{
			return string.Empty;
		}
		return instance.GetFriendId();
	}

	public void SetFriendName(string name)
	{
		this.friSave_.strs[0] = SecureString.ValueOf(name);
	}

	/// <summary>
	/// Registration is judged only from the locally saved name in strs[0].
	/// </summary>
	public bool CheckRegistFriend()
	{
		return this.friSave_.strs[0] != null && this.friSave_.strs[0].Length() > 0;
	}

	/// <summary>
	/// ints[3] divided by the interval, then capped: with the defaults, 130 minutes gives 3, and
	/// 1000 minutes gives 25, which is capped to 20. Nothing here resets ints[3].
	/// </summary>
	public int GetPlayBonus()
	{
		if (this.PLAY_BONUS_MAX == 0 || this.PLAY_BONUS_INTERVAL_MINUTE == 0)
		{
			return 0;
		}
		int bonus = this.friSave_.ints[3].Get() / this.PLAY_BONUS_INTERVAL_MINUTE;
		if (bonus > this.PLAY_BONUS_MAX)
		{
			bonus = this.PLAY_BONUS_MAX;
		}
		return bonus;
	}

	/// <summary>
	/// Does nothing until a name is registered. Fetches the list, then checks friends and
	/// applicants against friendHistory_. For a known STATE_FRIEND entry only growth counts:
	/// history 50 and server 80 adds 30, while server 40 adds nothing but lowers history to 40. An
	/// unknown STATE_FRIEND entry adds all its minutes and joins newFriendList_. The sum goes into
	/// both ints[3] and ints[4].
	/// </summary>
	public void RefreshFriendList()
	{
		if (!this.CheckRegistFriend())
		{
			return;
		}
		try
		{
			this.friendDataUpdated_ = false;
			this.CgiGetFriendList();
			int addedMinutes = 0;
			Vector allFriends = new Vector();
			for (int i = 0; i < this.friendList_.Size(); i++)
			{
				allFriends.AddElement(this.friendList_.ElementAt(i));
			}
			for (int j = 0; j < this.applyList_.Size(); j++)
			{
				allFriends.AddElement(this.applyList_.ElementAt(j));
			}
			for (int k = 0; k < allFriends.Size(); k++)
			{
				Friend friend = (Friend)allFriends.ElementAt(k);
				bool found = false;
				for (int l = 0; l < this.friendHistory_.Size(); l++)
				{
					FriendPlayTimeData friendPlayTimeData = (FriendPlayTimeData)this.friendHistory_.ElementAt(l);
					if (friend.friendId_.Equals(friendPlayTimeData.friendId_))
					{
						found = true;
						if (friend.state_.Get() == 3)
						{
							int diff = friend.minute_.Get() - friendPlayTimeData.minute_.Get();
							if (diff > 0)
							{
								addedMinutes += diff;
							}
							friendPlayTimeData.minute_ = new SecureInt(friend.minute_);
						}
						friendPlayTimeData.state_ = new SecureInt(friend.state_);
						break;
					}
				}
				// An unknown applicant is not added to history, so it sets friendDataUpdated_
				// again on every refresh until it becomes a friend.
				if (!found)
				{
					if (friend.state_.Get() == 3)
					{
						FriendPlayTimeData history = new FriendPlayTimeData(SecureString.ToString(friend.friendId_), friend.minute_.Get(), friend.state_.Get());
						this.friendHistory_.AddElement(history);
						addedMinutes += friend.minute_.Get();
						this.newFriendList_.AddElement(friend);
					}
					this.friendDataUpdated_ = true;
				}
			}
			this.friSave_.ints[3] = new SecureInt(this.friSave_.ints[3].Get() + addedMinutes);
			this.friSave_.ints[4] = new SecureInt(this.friSave_.ints[4].Get() + addedMinutes);
			// History entries still marked STATE_FRIEND but absent from friendList_ get state -1;
			// their minutes are kept, so a returning friend is credited only for growth beyond
			// them.
			for (int m = 0; m < this.friendHistory_.Size(); m++)
			{
				FriendPlayTimeData entry = (FriendPlayTimeData)this.friendHistory_.ElementAt(m);
				if (entry.state_.Get() == 3)
				{
					bool stillFriend = false;
					for (int n = 0; n < this.friendList_.Size(); n++)
					{
						Friend current = (Friend)this.friendList_.ElementAt(n);
						if (entry.friendId_.Equals(current.friendId_))
						{
							stillFriend = true;
							break;
						}
					}
					if (!stillFriend)
					{
						entry.state_ = new SecureInt(-1);
					}
				}
			}
			// Saves only after all counters are updated; any exception is logged when Config.PRINT
			// is set, clears friendDataUpdated_ and is rethrown.
			BririlinBase instance = BririlinBase.GetInstance();
			instance.Save();
		}
		catch (System.Exception ex)
		{
			if (Config.PRINT)
			{
				bririlin.unity.util.Log.Info(ex);
			}
			this.friendDataUpdated_ = false;
			throw ex;
		}
	}

	/// <summary>
	/// Server errors are logged and treated as no result. A candidate whose id, parsed as an
	/// integer, equals that of someone in the current friendList_ is discarded, so 007 and 7 count
	/// as the same. Returns whether a suggestion is now held.
	/// </summary>
	public bool UpdateRandomFriend()
	{
		Friend friend = null;
		try
		{
			friend = this.CgiRandomFriend();
		}
		catch (System.Exception ex)
		{
			if (Config.PRINT)
			{
				bririlin.unity.util.Log.Info(ex);
			}
		}
		if (friend != null)
		{
			for (int i = 0; i < this.friendList_.Size(); i++)
			{
				Friend listed = (Friend)this.friendList_.ElementAt(i);
				if (listed.friendId_ != null && listed.friendId_.Length() > 0 && JInteger.ParseInt((string)listed.friendId_) == JInteger.ParseInt((string)friend.friendId_))
				{
					friend = null;
					break;
				}
			}
		}
		this.randomFriend_ = friend;
		return this.randomFriend_ != null;
	}

	public bool ExistRandomFriend()
	{
		return this.randomFriend_ != null;
	}

	public Friend GetRandomFriend()
	{
		return this.randomFriend_;
	}

	private static void DrawGradation(Graphics g, int dx, int dy, int sx, int sy, int w, int h, int sr, int sg, int sb, int dr, int dg, int db)
	{
		if (w <= 0 || h <= 0)
		{
			return;
		}
		int x = dx;
		int y = dy;
		int bottom = dy + h;
		double stepR = (double)(dr - sr) / (double)(h / 4 + 1);
		double stepG = (double)(dg - sg) / (double)(h / 4 + 1);
		double stepB = (double)(db - sb) / (double)(h / 4 + 1);
		double red = (double)sr + (double)(sy / 4) * stepR;
		double green = (double)sg + (double)(sy / 4) * stepG;
		double blue = (double)sb + (double)(sy / 4) * stepB;
		while (y < bottom)
		{
			red = ((red > 255.0) ? 255.0 : red);
			red = ((red < 0.0) ? 0.0 : red);
			green = ((green > 255.0) ? 255.0 : green);
			green = ((green < 0.0) ? 0.0 : green);
			blue = ((blue > 255.0) ? 255.0 : blue);
			blue = ((blue < 0.0) ? 0.0 : blue);
			g.SetColor(Graphics.GetColorOfRGB((int)red, (int)green, (int)blue));
			int lineHeight = 0;
			if (y == dy && sy % 4 != 0)
			{
				lineHeight = sy % 4;
			}
			else if (y + 4 > bottom)
			{
				lineHeight = bottom - y;
			}
			else
			{
				lineHeight = 4;
			}
			g.FillRect(x, y, w, lineHeight);
			y += lineHeight;
			red += stepR;
			green += stepG;
			blue += stepB;
		}
	}

	public static void ActionSendMail(string subject, string text)
	{
		AppPlugin.LaunchMailer(subject, text);
	}

	public bool IsFriendDataUpdated()
	{
		return this.friendDataUpdated_;
	}

	/// <summary>
	/// Resets the per-session bonus-check flags.
	/// </summary>
	public void InitializeData()
	{
		this.alreadyCheckPlayTimeBonus_ = false;
		this.alreadyCheckNewFriendBonus_ = false;
	}

	public static bool IsEffectiveRegistName(string name)
	{
		return system.friend.ui.FriendData.IsEffectiveRegistName(name, -1);
	}

	/// <summary>
	/// Rejects null, empty or blank names, names longer than max when max is not -1 (length as
	/// StringEx.Length counts it), and names whose UTF-8 URL encoding throws or comes out empty or
	/// blank.
	/// </summary>
	public static bool IsEffectiveRegistName(string name, int max)
	{
		if (name == null)
		{
			return false;
		}
		if (StringEx.Length(name) == 0)
		{
			return false;
		}
		if (StringEx.Length(name.Trim()) == 0)
		{
			return false;
		}
		if (max != -1 && StringEx.Length(name) > max)
		{
			return false;
		}
		try
		{
			string text = URLEncoder.Encode(name, "UTF-8");
			if (text == null)
			{
				return false;
			}
			if (StringEx.Length(text) == 0)
			{
				return false;
			}
			if (StringEx.Length(text.Trim()) == 0)
			{
				return false;
			}
		}
		catch (System.Exception)
		{
			return false;
		}
		return true;
	}

	public FriendForm GetCurrentForm()
	{
		return this.GetCurrentForm(null);
	}

	/// <summary>
	/// Name entry when not registered, carrying the given friend along; the friend list when no
	/// friend is given; otherwise the apply screen for that friend.
	/// </summary>
	public FriendForm GetCurrentForm(Friend friend)
	{
		if (!this.CheckRegistFriend())
		{
			return new FriendForm(FriendForm.TYPE_INPUT_NAME)
			{
				friend_ = friend
			};
		}
		if (friend == null)
		{
			return new FriendForm(FriendForm.TYPE_FRIEND_LIST);
		}
		return new FriendForm(FriendForm.TYPE_APPLY)
		{
			friend_ = friend
		};
	}

	/// <summary>
	/// Meant to be called repeatedly. A call that comes more than 1000 ms after the last counted
	/// second adds exactly one second, however long the gap, and every 60 counted seconds add one
	/// to ints[1].
	/// </summary>
	public void UpdatePlayTime()
	{
		AppData appData = AppData.GetInstance();
		long now = JSystem.CurrentTimeMillis();
		if (this.playTimeBegin_ == -1L)
		{
			this.playTimeSec_ = 0L;
			this.playTimeBegin_ = now;
		}
		long elapsed = now - this.playTimeBegin_;
		if (elapsed > 1000L)
		{
			this.playTimeSec_ += 1L;
			this.playTimeBegin_ = now;
		}
		if (this.playTimeSec_ >= 60L)
		{
			this.friSave_.ints[1] = new SecureInt(this.friSave_.ints[1].Get() + 1);
			this.playTimeSec_ = 0L;
		}
		
		global::form.FormManager instance = global::form.FormManager.GetInstance();
		// Pushes the new-friend bonus form on every call while the flag is false, new friends
		// exist, the bonus is positive and appData.save_.ints[143] is below 40; this method never
		// sets the flag.
		if (!this.alreadyCheckNewFriendBonus_ && this.newFriendList_.Size() > 0 && this.PLAY_NEW_FRIEND_BONUS > 0 && appData.save_.ints[143] < 40)
		{
			instance.Push(new FriendForm(FriendForm.TYPE_NEW_FRIEND_BONUS1));
		}
	}
}

}
