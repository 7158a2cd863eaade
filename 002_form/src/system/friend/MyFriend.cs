/*
 * Configures the friend system over FriendData, kept as a singleton in instance_ that is created
 * on first use. The constructor sets the friend limits, the bonus values and the localized subject
 * and message templates. The text properties hide the base ones: setters store the raw template,
 * and getters fill in the platform name, friend ID and a link each time they are read.
 */
using java.util;
using bririlin.unity.system;
using bririlin.unity.util;
using system.friend.ui;
using bririlin.unity.ui;
using bririlin.common.cfg;
using main;

namespace system.friend
{
	public class MyFriend : FriendData
	{
		public const int NEW_FRIEND_BONUS_MAX	= 40;

		internal MyFriend(){
			FRIEND_MAX				= NEW_FRIEND_BONUS_MAX;
			FRIEND_FREE_MAX			= 20;
			string type		= Config.APPLI_TYPE == 2?"Android":"iPhone";
			// These assignments go through the hiding properties below, which store the templates
			// in the base class unchanged.
			INTRODUCTION_APPLY_SUBJECT= INTRODUCTION_SUBJECT = Language.LT(
				"フレンド申請 パドックGP2");
			INTRODUCTION_APPLY_TEXT = Language.LT(
				"パドックGP2で\nフレンド申請したよ!\n承認してね。");
			INTRODUCTION_TEXT = Language.LT(
				"パドックGP2をインストールして\nフレンドで\nID：「<1>」\nを探してね。\n\nDLはこっちだよ\n<2>");
			PLAY_BONUS_INTERVAL_MINUTE	= 0;//フレンドログインは無しにする
			PLAY_BONUS_MAX				= 0;
			// New friends give a bonus of 30, while the play bonus interval and maximum are zero.
			PLAY_NEW_FRIEND_BONUS		= 30;

		}

		/// <summary>
		/// The bonus is granted as medals with the same second argument 2 used for Tapjoy
		/// collection.
		/// </summary>
		public override void PlayBonus(int value){
			AppData ap	= AppData.GetInstance();
			ap.AddMedal(value, 2);
		}

		/// <summary>
		/// Creates the instance on the first call and returns the same object afterwards.
		/// </summary>
		public static MyFriend GetInstance(){
			if(instance_ == null){
				instance_ = new MyFriend();
			}
			return (MyFriend)instance_;
		}

		//友達一覧を取得する
		public override Vector CgiGetFriendList() {
			return base.CgiGetFriendList();
		}

		// フレンドIDからFriendオブジェクトを検索する
		public Friend GetFriend(string friendId) {

			// Null or empty IDs return null without scanning; entries with a null ID are skipped,
			// and the first equal ID wins.
			if (friendId == null || friendId.Length == 0)
				return null;

			for (int i = 0; i < friendList_.Size(); i++) {
				Friend frd = (Friend) friendList_.ElementAt(i);
				if (frd.friendId_ != null && frd.friendId_.Equals(friendId)) {
					return frd;
				}
			}
			return null;
		}

		//友達紹介メッセージ
		public string INTRODUCTION_APPLY_SUBJECT{
			get { 
				return base.INTRODUCTION_APPLY_SUBJECT;
			}
			set { 
				base.INTRODUCTION_APPLY_SUBJECT = value;
			}
		}
		
		public string INTRODUCTION_SUBJECT{
			get { 
				return base.INTRODUCTION_SUBJECT;
			}
			set { 
				base.INTRODUCTION_SUBJECT = value;
			}
		}
		
		/// <summary>
		/// Built on every read from three tab-separated values (platform name, friend ID, and a
		/// store link made from the package name) that StringUtil.Replace substitutes into the
		/// template's numbered placeholders.
		/// </summary>
		public string INTRODUCTION_APPLY_TEXT{
			get { 
				string type	= Config.APPLI_TYPE==2?"Android":"IPhone";
				string url	= "market://details?id="+IApplication.GetCurrentApp().GetPackageName();
				return StringUtil.Replace(base.INTRODUCTION_APPLY_TEXT,
						type+"\t"+GetFriendID()+"\t"+url);
			}
			set { 
				base.INTRODUCTION_APPLY_TEXT = value;
			}
		}
		
		/// <summary>
		/// Filled the same way, but the link is built from Config.PID instead of the package name.
		/// </summary>
		public string INTRODUCTION_TEXT{
			get { 
				string type	= Config.APPLI_TYPE==2?"Android":"IPhone";
				string url	= "http://apps.example/?gid="+Config.PID+"&r="+"friend";
				return StringUtil.Replace(base.INTRODUCTION_TEXT,
						type+"\t"+GetFriendID()+"\t"+url);
			}
			set { 
				base.INTRODUCTION_TEXT = value;
			}
		}
	}
}
