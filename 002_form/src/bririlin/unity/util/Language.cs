using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using java.lang;
using java.net;
using java.util;
using bririlin.common.cfg;
using bririlin.unity.analytics;
using bririlin.unity.io;
using bririlin.unity.system;
using bririlin.unity.ui;

namespace bririlin.unity.util {
    /// <summary>
    /// Static-only localization hub; every member below shares the same static tables, so a pack
    /// switch affects all callers at once.
    /// </summary>
    public class Language {
        /// <summary>
        /// These values double as column indexes into the built-in tables (column 0 is the Japanese
        /// source, column 1 the English text) and as indexes into FOLDERS.
        /// </summary>
        public const int JAPANESE = 0;
        public const int ENGLISH = 1;
        /// <summary>Config.LANGUAGE for a build that follows the device language.</summary>
        public const int MULTI = -1;

        /// <summary>
        /// Base language resolved by Get(); -1 means not resolved yet. Once set it is reused until
        /// InitStaticFields resets it.
        /// </summary>
        protected static int language_ = -1;

        /// <summary>
        /// Override set by SetLanguagePack; when it is not -1 both Get overloads return it before
        /// looking at the cached base language or the locale.
        /// </summary>
        protected static int priorityLanguage_ = -1;

        /// <summary>
        /// Rows of [source, translation] searched linearly by exact match in TranslateSoftLabel;
        /// backslashes in both columns are already turned into yen signs by SetSoftLabelTable.
        /// </summary>
        protected static string[][] softlabelTable_;
        /// <summary>
        /// Length-bucketed text table from MakeTextTable: the first index is StringEx.Length of the
        /// source, then the rows of that length, each [source, translation, ...].
        /// </summary>
        protected static string[][][] textTable_;

        /// <summary>
        /// Markers that stand in for a CSV file name when a built-in language is chosen. Init
        /// treats a stored pack value starting with '*' as one of them.
        /// </summary>
        private static string BRIRILIN_JAPANESE = "*Japanese";
        private static string BRIRILIN_ENGLISH = "*English";

        /// <summary>
        /// Indexed by JAPANESE or ENGLISH through GetFolder.
        /// </summary>
        protected static readonly string[] FOLDERS = {
            "Japanese.lproj", "English.lproj"
        };

        /// <summary>
        /// Built-in fallback translations: column 0 is the Japanese source and column 1 the English
        /// text. LoadLanguagePack can widen a row to three columns with the active pack's text, and
        /// the first non-Japanese lookup in _translateText2 rewrites "\n" to "&lt;br&gt;" in place
        /// before bucketing, so the array is changed at run time.
        /// </summary>
        private static string[][] BUILTIN_TRANSLATE_TABLE = {
            new string[] { "画面が広くなって<br>さらに<co=60,100,200>横回転</co>も<br>可能になりました!", "<po=c>The display area stream now larger and can also be viewed stream <co=3366ff>landscape mode</co>!" },
            new string[] { "無事に広告表示が解除されたようですね！", "You've successfully removed ads from the game!" },
            new string[] { "さらに、画面の回転に対応しました!!ﾒﾆｭｰ｢ｼｽﾃﾑ｣-｢設定変更｣から横回転のON/OFFが切り替えられます。", "You can also rotate the display if your device supports it! Toggle this on or off via \"System\" > \"Options.\"" },
            new string[] { "画面も変わって新しい気分で<br>経営を進めていきましょう!", "Maybe the new display will offer fresh perspectives on the game! Enjoy!" },
            new string[] { "通信を許可し電波を確認して再起動してください。\n通信OFFの場合は一部の機能がご利用頂けない場合がございます。", "Please ensure connections are enabled, check your signal, and restart the app. Some features may be inaccessible with connections disabled." },
            new string[] { "メッセージ", "Message" },
            new string[] { "ﾒｯｾｰｼﾞ", "Message" },
            new string[] { "通信中", "Transmitting" },
            new string[] { "了解", "OK" },
            new string[] { "いらっしゃいませ", "Welcome!" },
            new string[] { "売り切れ", "Sold Out" },
            new string[] { "ﾌﾌﾌﾌ。\nどれにします", "Heh heh. Which do you want?" },
            new string[] { "通信に失敗しました", "A communication error occurred." },
            new string[] { "アイテムの購入", "Buy Items" },
            new string[] { "利用規約を読む(必読)", "Read Terms of Use (Required)" },
            new string[] { "規約に同意してﾏｰｹｯﾄへ移動", "Accept terms and proceed." },
            new string[] { "購入後ｹﾞｰﾑを再開するとｹﾞｯﾄ", "Restart after purchase to claim items." },
            new string[] { "買いに行く", "Proceed" },
            new string[] { "規約に同意して買いに行く", "Accept terms and proceed" },
            new string[] { "報告", "Alert" },
            new string[] { "アイテムが無事に\n届きました", "顺利送到了" },
            new string[] { "どちらに入店しますか", "Select a Shop" },
            new string[] { "パンプキン商会", "Pumpkin Products" },
            new string[] { "チケットショップ", "Ticket Shop" },
            new string[] { "おっと…<br>本部との<co=60,100,200>通信に失敗</co>してしまいました。", "Oh, dear... We <co=60,100,200>can't seem to contact</co> corporate HQ." },
            new string[] { "電波や通信の状態を確認して<br>もう一回お店に来ると…", "Come back to the shop after checking your signal and communications status." },
            new string[] { "本来のステキな商品が陳列されますよ。", "Our usual impressive selection of products should be available to you then." },
            new string[] { "というわけで…<br>またお待ちしています。", "We'll be waiting!" },
            new string[] { "ここは、世界的に見て超レアな<br>｢チケット｣を売るお店ですよ。", "Here we sell tickets--premium items not easily found anywhere else stream the world." },
            new string[] { "なかなかの金額だからよく考えて買っていってくださいね。", "They're a bit pricey, so think carefully before buying, okay?" },
            new string[] { "フフフ。", "Heh heh." },
            new string[] { "フフフ<br>いらっしゃい。", "Welcome!" },
            new string[] { "あー、残念ながら<br>そちらは<co=60,100,200>売り切れ</co>です。<br>他の商品もご覧下さいませ。", "Ah, unfortunately we're <co=60,100,200>sold out</co> of that, but please have a look at our other offerings." },
            new string[] { "チケットが最大の<0>枚を超えてしまいます。", "You can't exceed <0> tickets." },
            new string[] { "おや、お目が高いですね。", "Ah, an excellent choice." },
            new string[] { "こちらは<co=60,100,200>現実のお金で購入する</co>ステキな商品です。", "This wonderful item can only be purchased with <co=60,100,200>actual, real-life money</co>." },
            new string[] { "ちびっこは、<co=60,100,200>保護者の方</co>に確認してから購入するようにして下さいね。フフフ。", "Children must check with a <co=60,100,200>parent or guardian</co> before making purchases." },
            new string[] { "これからいつでもお店はありますからいつでも来て下さいね。", "This shop will be open at all times now, so stop by anytime." },
            new string[] { "フフフ<br>また来てくださいね。", "Come again!" },
            new string[] { "<0>さん", "<0>" },
            new string[] { "ﾌﾟﾚｲ <0>時間<1>分", "Play time: <0> hr <1> min" },
            new string[] { "申請してみる", "Friend Request" },
            new string[] { "全国に散らばるユーザーを<br>フレンドとして最大<0>人まで<br>登録できます。<br>フレンドの合計ﾌﾟﾚｲ時間に<br>よって起動時にボーナスが<br>入ります。IDを聞いて友達<br>に申請してみましょう。", "You can register up to five<br>friends. You'll earn bonuses<br>at game startup based on their<br>total play time. Ask friends for<br>their IDs to add them." },
            new string[] { "ﾆｯｸﾈｰﾑ", "Nickname" },
            new string[] { "ﾆｯｸﾈｰﾑ ", "nickname" },
            new string[] { "ﾆｯｸﾈｰﾑを入力してください", "Enter a nickname." },
            new string[] { "空白以外で入力してください", "Nickname cannot include spaces." },
            new string[] { "利用できない文字があります", "Contains one or more unusable characters." },
            new string[] { "フレンドのID", "Friend's ID" },
            new string[] { "フレンドのID ", "friend's ID" },
            new string[] { "フレンドIDを入力してください", "Enter your friend's ID." },
            new string[] { "おめでとうございます!<br>新しい<co=60,100,200>フレンド</co>が登録されボーナスが入りました!", "Congratulations! You get a bonus for registering a new <co=60,100,200>friend</co>!" },
            new string[] { "一緒にプレイしていれば今後もボーナスが入っていきますよ!", "If you both continue playing, you'll earn more bonuses stream the future!" },
            new string[] { "ちなみに<co=255,0,0>アプリは削除しないで</co>下さいね。削除するとフレンドが全部消えて戻せなくなってしまいます。", "By the way, <co=255,0,0>don't delete this app</co> or all of your friend data will be lost for good." },
            new string[] { "ゲームの前に", "Getting Started" },
            new string[] { "あなたのﾆｯｸﾈｰﾑを入力してね", "Please enter your nickname." },
            new string[] { "ここをタッチ", "Tap here" },
            new string[] { "※あとで変更できます※", "It can be changed later." },
            new string[] { "OK", "OK" },
            new string[] { "新しいﾆｯｸﾈｰﾑを入力してね", "Enter a new nickname." },
            new string[] { "<0>  <1>時間 <2>分", "<0>  <1> hr <2> min" },
            new string[] { "前回起動時", "Last Played" },
            new string[] { "累計", "Total:" },
            new string[] { "<0>時間<1>分", "<0> hr <1> min" },
            new string[] { "から申請があります。", "提出了申请" },
            new string[] { "他<0>件", "<0> other(s)" },
            new string[] { "フレンドを探す", "Find a friend" },
            new string[] { "ﾌﾚﾝﾄﾞ説明", "Help" },
            new string[] { "IDを教える", "Share ID" },
            new string[] { "あなたのIDはこちら(ﾀｯﾁしてね)", "Your ID (tap to share)" },
            new string[] { "検索はこちら", "Search here" },
            new string[] { "ここに入力", "Enter here" },
            new string[] { "検索", "Search" },
            new string[] { "確認", "Message" },
            new string[] { "承認まで時間がかかります", "Approval may take time." },
            new string[] { "申請する", "Request" },
            new string[] { "やめる", "Cancel" },
            new string[] { "に申請しました。", "Friend request sent to" },
            new string[] { "許可されるまでお待ちください", "Please wait for approval." },
            new string[] { "友達に知らせよう", "Message" },
            new string[] { "閉じる", "Close" },
            new string[] { "反映まで時間がかかります", "Updates may take time." },
            new string[] { "承認する", "Approve" },
            new string[] { "拒否する", "Decline" },
            new string[] { "フレンドの承認", "Friend Added" },
            new string[] { "フレンド増加", "New Friend" },
            new string[] { "<co=0070FF><0>さん</co><br>を承認しました。", "<co=0070FF><0></co><br>added." },
            new string[] { "ｹﾞｰﾑを進めるとﾎﾞｰﾅｽがあるかも", "You may receive bonuses." },
            new string[] { "※相手には通知されません※", "The player will not be notified." },
            new string[] { "削除する", "Delete" },
            new string[] { "もどる", "Back" },
            new string[] { "<0>さん\nを削除しますか?", "Delete<br><0>?" },
            new string[] { "フレンドについて", "About Friends" },
            new string[] { "ﾌﾚﾝﾄﾞﾎﾞｰﾅｽ(<0>分毎)", "Friend Bonus (every <0> min)" },
            new string[] { "ﾌﾚﾝﾄﾞから <co=254,233,1><0></co>時間<co=254,233,1><1></co>分 取得", "You got a friend bonus of <co=254,233,1><0></co> hr <co=254,233,1><1></co> min." },
            new string[] { "(最大)", "(Max)" },
            new string[] { "受け取る", "Claim" },
            new string[] { "また次回", "Next Time" },
            new string[] { "ﾌﾚﾝﾄﾞﾎﾞｰﾅｽGET", "Friend Bonus" },
            new string[] { "<co=0070FF>チケット<0>枚</co><br>入手できました。", "You got<br><co=0070FF><0> tickets</co>." },
            new string[] { "ﾌﾚﾝﾄﾞﾎﾞｰﾅｽ", "Friend Bonus" },
            new string[] { "フレンドが<co=254,233,1><0>人</co>増えました!", "New friends: <co=254,233,1><0></co>" },
            new string[] { "<co=0,128,255><0></co>さんが<br>ﾌﾚﾝﾄﾞになりました!", "You've added<br><co=0,128,255><0></co>!" },
            new string[] { "通信できませんでした。|設定を確認し時間を|おいて挑戦して下さい。&ﾌﾚﾝﾄﾞは<friend_max>人まで登録できます", "Transmission failed. Check your settings and try again later." },
            new string[] { "サポート専用\nｼｮｯﾌﾟｺｰﾄﾞを入力して下さい", "Please enter the shop code (for customer support only)." },
            new string[] { "ｼｮｯﾌﾟｺｰﾄﾞ", "Shop Code" },
            new string[] { "セーブデータを受信する", "Receive save data" },
            new string[] { "サポート専用\nお問合せｺｰﾄﾞを入力して下さい", "Please enter your\ninquiry support code." },
            new string[] { "お問合せｺｰﾄﾞ", "Inquiry support code" },
            new string[] { "オススメアプリ情報", "Recommended Apps" },
            new string[] { "タイトル画面へ", "Go to Title Screen" },
            new string[] { "お友達にこのアプリを紹介", "Invite your friends!" },
            new string[] { "0Pは登録できません。", "You can't register 0 points." },
            new string[] { "<0>は登録できません。", "You can't register <0>." },
            new string[] { "ｱﾌﾟﾘのﾊﾞｰｼﾞｮﾝｱｯﾌﾟを行います", "Updating app..." },
            new string[] { "認証に失敗しました。購入時のアカウントを設定し、電波状態を確認してください。", "Authentication failed. Please use the account you used to purchase the app and check your signal." },
            new string[] { "購入時のアカウントを設定し、電波状態を確認してください。", "Please use the account you used to purchase the app and check your signal." },
            new string[] { "横画面モードは", "Landscape mode available" },
            new string[] { "正式版でご利用頂けます!!", "in the Full Version!" },
            new string[] { "システムの都合上 <0> は使えません", "Do not use: <0>" },
            new string[] { "<0>を入力して下さい", "Please enter a <0>." },
            new string[] { "ｱﾌﾟﾘ起動中", "Loading" },
            new string[] { "リソース読込失敗", "Loading failed" },
            new string[] { "スタート", "Start" },
            new string[] { "セーブスロット", "Slot" },
            new string[] { "中断データから再開", "Resume" },
            new string[] { "セーブデータを読込", "Load Data" },
            new string[] { "中断データなし", "No autosave data" },
            new string[] { "空きスロット", "Empty" },
            new string[] { "<0>年", "Yr <0>" },
            new string[] { "<0>月 <1>週", "Mn <0> Wk <1>" },
            new string[] { "システムの都合上 / | < > \\ は使えません", "Do not use: / | < > \\" },
            new string[] { "データを選択してください", "Select data to load" },
            new string[] { "セーブデータがありません", "No save data found" },
            new string[] { "このゲームについて", "About the Game" },
            new string[] { "最高クリアポイント", "Max Clear Points" },
            new string[] { "記録がありません", "None" },
            new string[] { "該当\u3000無し", "None" },
            new string[] { "正式版へ", "Full Ver." },
            new string[] { "ハイスコアは<br>正式版でご利用頂けます!!", "Get the full version to upload your hi scores!" },
            new string[] { "おつかれさまでした。<br>ここでLite版は終了となります", "Well done. You've finished the Lite version." },
            new string[] { "このあと正式版のサイトにアクセスすることが出来ます。", "After this you'll jump to our site, so check it out!" },
            new string[] { "それではまた会いましょう。", "Thanks for playing!" },
            new string[] { "<0>最新号<br>が発行されました", "The latest <0><br>is now on sale." },
            new string[] { "はい", "Yes" },
            new string[] { "いいえ", "No" },
            new string[] { "ｼｽﾃﾑ", "System" },
            new string[] { "セーブ", "Save" },
            new string[] { "設定変更", "Options" },
            new string[] { "遊び方", "Help" },
            new string[] { "ハイスコア", "High Score" },
            new string[] { "ｹﾞｰﾑ終了", "Quit" },
            new string[] { "続きから", "Continue" },
            new string[] { "最初から", "New Game" },
            new string[] { "建築", "Build" },
            new string[] { "情報", "Info" },
            new string[] { "ｱｲﾃﾑ", "Items" },
            new string[] { "ﾀｲﾄﾙへ", "Title" },
            new string[] { "小計 <0>P", "Subtotal: <0>" },
            new string[] { "合計 <0>P !!", "Total: <0>" },
            new string[] { "<0>個", "<0>" },
            new string[] { "<0>種", "<0>" },
            new string[] { "<0>人", "<0>" },
            new string[] { "<0>P", "<0>" },
            new string[] { "<0>P !!", "<0>!!" },
            new string[] { "ゲームセーブ中", "Saving game..." },
            new string[] { "会話ウィンドウ", "Speech Window" },
            new string[] { "イベント", "Event" },
            new string[] { "設定", "Options" },
            new string[] { "画面", "Priority" },
            new string[] { "ｽﾋﾟｰﾄﾞ", "Speed" },
            new string[] { "BGM", "Music" },
            new string[] { "効果音", "SFX" },
            new string[] { "画面回転", "Rotation" },
            new string[] { "描画優先", "Graphics" },
            new string[] { "速度優先", "Perf." },
            new string[] { "高速", "Fast" },
            new string[] { "普通", "Normal" },
            new string[] { "自動", "Auto" },
            new string[] { "固定", "Lock" },
            new string[] { "速度優先にすると一部の演出や", "Selecting “Perf.” prioritizes" },
            new string[] { "表示が削除されます", "performance over graphics." },
            new string[] { "ゲームの動作速度を変更します", "Change the game's speed." },
            new string[] { "ｹﾞｰﾑをｸﾘｱすると変更できます", "(Unlocked after beating game.)" },
            new string[] { "本体の向きに合わせて", "Choose to automatically" },
            new string[] { "画面を回転するか設定します", "rotate the screen or not." },
            new string[] { "ゲーム中のボリュームを", "Adjust the volume." },
            new string[] { "設定します", "" },
            new string[] { "for meldarel", "(C) Welmelia Co., Ltd." },
            new string[] { "(C)callelin", "(C) Welmelia Co., Ltd." },
            new string[] { "クリアポイント", "Clear Points" },
            new string[] { "ｸﾘｱﾎﾟｲﾝﾄの計算", "Page" },
            new string[] { "= + <0>P", "= <0>" },
            new string[] { "次へ", "Next" },
            new string[] { "維持/月", "Maint." },
            new string[] { "基本", "Base" },
            new string[] { "ﾎﾞｰﾅｽ", "Bns" },
            new string[] { "合計", "Total" },
            new string[] { "ボーナス", "Bonus" },
            new string[] { "男性", "Male" },
            new string[] { "女性", "Female" },
            new string[] { "<0>月", "Month <0>" },
            new string[] { "維持費", "Maint." },
            new string[] { "<0>/月", "<0>/month" },
            new string[] { "未設定", "None" },
            new string[] { "価格", "Price" },
            new string[] { "在庫", "Stock" },
            new string[] { "所有数", "Owned" },
            new string[] { "完了", "Complete" },
            new string[] { "実行中", "In progress" },
            new string[] { "<0>個 完了", "<0> complete" },
            new string[] { "<0>\u3000<1>月号", "<0>: <1> Issue" },
            new string[] { "アイテム一覧", "Item List" },
            new string[] { "所有", "Owned" },
            new string[] { "アイテムの一覧", "Item List" },
            new string[] { "使用回数", "Times Used" },
            new string[] { "<0> 回", "<0>" },
            new string[] { "『<0>』", "<0>" },
            new string[] { "概要", "Summary" },
            new string[] { "期間", "Length" },
            new string[] { "費用", "Cost" },
            new string[] { "名前", "Name" },
            new string[] { "順位", "Rank" },
            new string[] { "施設の一覧", "Facilities" },
            new string[] { "全て", "All" },
            new string[] { "全ての施設", "All Facilities" },
            new string[] { "一覧", "List" },
            new string[] { "今のセーブデータに<br>上書きされます", "Overwrite current progress?" },
            new string[] { "今のセーブデータは<br>消えてしまいます", "Delete current progress?" },
            new string[] { "ゲームセーブ完了", "Save complete." },
            new string[] { "画面をスクロールしながら建てる場所を選びます。建物をタッチしながら動かせば細かい調整もできます。", "Scroll to select a location. Keep your finger on the item while scrolling to make fine adjustments. Tap to build." },
            new string[] { "既に設定されています", "Already set." },
            new string[] { "お金が足りません", "You don't have enough money." },
            new string[] { "臨時収入 <co=000080><0></co>を入手しました", "You got <co=000080><0></co>." },
            new string[] { "人の追跡を開始します。<br>このあと、もう一回人をタッチすると詳しい情報も見れます。", "Now following this guest. Tap again to see detailed info." },
            new string[] { "<0>を建築中です", "Building <0>..." },
            new string[] { "『<0>』を撤去", "Remove <0>" },
            new string[] { "どこまで撤去しますか？", "Remove until where?" },
            new string[] { "どこから<0>を敷きますか？", "Start <0> where?" },
            new string[] { "どこまで敷きますか？", "Place until where?" },
            new string[] { "春", "Spr" },
            new string[] { "夏", "Sum" },
            new string[] { "秋", "Aut" },
            new string[] { "冬", "Wnt" },
            new string[] { "『<co=008000><0></co>』が完了", "<co=008000><0></co> is complete." },
            new string[] { "維持費が<0> ひかれました", "-<0> in monthly maintenance." },
            new string[] { "rensanix", "Bririlin News" },
            new string[] { "カイロパークに飛びます", "Visit us at Bririlin Park." },
            new string[] { "アプリ紹介ページに飛びます", "Check out Bririlin Park Apps." },
            new string[] { "ゲームを終了して", "Quit the game and head to" },
            new string[] { "カイロパークへ接続します", "Head to Bririlin Park?" },
            new string[] { "アプリ紹介ページへ接続します", "Head to our App intro page?" },
            new string[] { "サイトへ行く", "OK" },
            new string[] { "ゲームを終了します", "Quit the game?" },
            new string[] { "最新ゲームの情報は", "Stay up-to-date with the" },
            new string[] { "カイロパークでGET", "latest Bririlin Park info!" },
            new string[] { "通貨単位", "Currency" },
            new string[] { "円", "\\" },
            new string[] { "ドル", "$" },
            new string[] { "お金の表記を変更できます", "Switch currency to yen/dollars." },
            new string[] { "\\100 = $1というレートです", "Note that ￥100 = ＄1." },
            new string[] { "カイロパークはこちら", "Enter Bririlin Park" },
            new string[] { "認証中", "Loading" },
            new string[] { "名前を入力して下さい", "Please enter a name." },
            new string[] { "全角<0>文字以内にして下さい", "Enter up to <0> characters." },
            new string[] { "<0>年<1>月<2>週", "Yr <0> Mn <1> Wk <2>" },
            new string[] { "ロードに失敗しました", "Load failed." },
            new string[] { "読み込みに失敗しました。", "Could not read data." },
            new string[] { "通信を許可し電波状態を確認して下さい。", "Make sure to allow connection to network and check your signal strength." },
            new string[] { "通信を許可し電波状況<br>を確認して下さい", "Make sure to allow connection to network and<br>check your signal quality." },
            new string[] { "認証に失敗しました。", "Authentication failed." },
            new string[] { "サーバーエラーが発生しました。", "A server error has occurred." },
            new string[] { "データエラーが発生しました。<br>アプリを再インストールしてください。", "A data error has occurred.<br>Please re-install the application." },
            new string[] { "起動失敗 アプリを再起動して下さい", "An error has occurred.<br>Please restart the application." },
            new string[] { "ゲーム開始に失敗しました", "Could not start game." },
            new string[] { "中断ﾃﾞｰﾀ<0>", "Auto <0>" },
            new string[] { "ｾｰﾌﾞﾃﾞｰﾀ<0>", "Save <0>" },
            new string[] { "全てのﾃﾞｰﾀを送信", "Send all data" },
            new string[] { "エラー内容を表示する", "Show error log" },
            new string[] { "全てのデータを送信します", "Send all data?" },
            new string[] { "中断データ<0> を送信します", "Send Autosave Data <0>?" },
            new string[] { "セーブデータ<0> を送信します", "Send Save Data <0>?" },
            new string[] { "送信を完了しました。<br>ご協力ありがとうございます。<br>今後もカイロパークを宜しくお願い致します。", "Data sent.<br>Thanks for your cooperation.<br>We hope you'll stick with us!" },
            new string[] { "エラーが発生しました<br>リトライしますか？", "An error has occurred.<br>Retry?" },
            new string[] { "セーブデータの送信", "Send Save Data" },
            new string[] { "送る内容を選んでください", "Choose data to send." },
            new string[] { "データの送信中", "Sending data" },
            new string[] { "電源キーを押さないでください。", "Do not turn the device off." },
            new string[] { "ｴﾗｰ", "Error" },
            new string[] { "Lite版", "Lite Version" },
            new string[] { "エラーが発生しました。", "An error has occurred." },
            new string[] { "決定", "OK" },
            new string[] { "アプリの設定画面から「アプリの権限」をすべてオンにして再起動して下さい。", "On the app settings screen, turn on all \"App Permissions\" and restart the app." },
            new string[] { "しばらくお待ちください", "Please wait..." },
            new string[] { "権限：ストレージを許可して起動し直してください。<br>※ゲームの保存に必要となります。", "Authority: Please re-boot to allow the storage.<br>You will need to save the game." },
            new string[] { "起動できません。", "You can not start." },
            new string[] { "内容を短くして下さい", "Please shorten the content" },
            new string[] { "Tapjoyの機能をご利用する際には\n追跡型広告制限を解除し、アプリを再起動してください。\n設定アプリ > プライバシー > 広告 > 追跡型広告制限", "How to use TapJoy\n- Terminate \"Limit Ad Tracking\" and restart the game.\n* Setting app > Privacy > Advertising > Limit Ad Tracking" },
            new string[] { "広告読み込み中", "Loading Advert" },
            new string[] { "この後、動画広告が表示されるよ", "After this, ads video will be played." },
            new string[] { "この後、オファーウォールが表示されるよ", "After this, an offerwall is shown up." },
            new string[] { "カレンシーセールが\n始まりました！", "We're having\na currency sale." }
        };

        /// <summary>
        /// Built-in soft-key labels searched linearly by TranslateSoftLabel when the language is
        /// not Japanese; like the text table, LoadLanguagePack may add a third column with the
        /// pack's translation.
        /// </summary>
        private static string[][] BUILTIN_SOFTLABEL_TABLE = {
            new string[] { "決定", "Confirm" },
            new string[] { "終了", "Finish" },
            new string[] { "戻る", "Back" },
            new string[] { "はい", "Yes" },
            new string[] { "いいえ", "No" },
            new string[] { "確認", "Check" },
            new string[] { "セーブ", "Save" },
            new string[] { "メニュー", "Menu" },
            new string[] { "MAP", "Map" },
            new string[] { "通常", "Normal" },
            new string[] { "出発", "Depart" },
            new string[] { "全て", "All" },
            new string[] { "完了", "Complete" },
            new string[] { "HELP", "Help" },
            new string[] { "自分", "Self" },
            new string[] { "上位", "Top" },
            new string[] { "ｻｲﾄ", "Site" },
            new string[] { "価格", "Price" },
            new string[] { "人気", "Popular" },
            new string[] { "開始", "Start" },
            new string[] { "編集", "Edit" },
            new string[] { "相性", "Compat." },
            new string[] { "回転", "Rotate" },
            new string[] { "称号", "Name" },
            new string[] { "次へ", "Next" },
            new string[] { "報告書", "Report" },
            new string[] { "輸出", "Export" },
            new string[] { "自動", "Auto" },
            new string[] { "ヒント", "Hint" },
            new string[] { "順番", "Order" },
            new string[] { "捕捉", "Note" },
            new string[] { "初期化", "Defaults" },
            new string[] { "退却", "Remove" },
            new string[] { "高速", "Fast" },
            new string[] { "標準", "Normal" },
            new string[] { "解除", "Cancel" },
            new string[] { "販売", "Sell" },
            new string[] { "改名", "Rename" },
            new string[] { "詳細", "Details" },
            new string[] { "辞典", "Guide" },
            new string[] { "反転", "Rotate" },
            new string[] { "中止", "Cancel" },
            new string[] { "階層", "Floor" },
            new string[] { "説明", "Info" },
            new string[] { "お任せ", "Auto" },
            new string[] { "切替", "Toggle" },
            new string[] { "外す", "Remove" },
            new string[] { "省略", "Skip" },
            new string[] { "地図", "Map" },
            new string[] { "ｽﾃｰﾀｽ", "Status" },
            new string[] { "部隊", "Units" },
            new string[] { "棄権", "Forfeit" },
            new string[] { "作戦", "Tactics" },
            new string[] { "ｿｰﾄ", "Sort" },
            new string[] { "診断", "Diagnose" },
            new string[] { "ｾｰﾌﾞ", "Save" },
            new string[] { "ﾒﾆｭｰ", "Menu" },
            new string[] { "補足", "Supplement" },
            new string[] { "設定", "Setting" },
            new string[] { "下へ", "Down" },
            new string[] { "上へ", "To top" },
            new string[] { "清算", "Liquidation" },
            new string[] { "合成", "Synthesis" },
            new string[] { "仲間", "Fellow" },
            new string[] { "追跡", "Tracking" },
            new string[] { "最大", "Maximum" },
            new string[] { "褒美", "Reward" },
            new string[] { "船へ", "To ship" },
            new string[] { "牢屋", "Jail" },
            new string[] { "ｼﾞｮﾌﾞ", "Job" },
            new string[] { "ﾊﾟｽﾜｰﾄﾞ", "Password" },
            new string[] { "GET!!", "GET !!" },
            new string[] { "ｵｽｽﾒ", "Recommended" },
            new string[] { "閉じる", "Close up" },
            new string[] { "行動", "Action" },
            new string[] { "倉庫", "Warehouse" },
            new string[] { "効果", "Effect" },
            new string[] { "同意", "Consent" },
            new string[] { "規約", "Agreement" },
            new string[] { "ｼｬｯﾌﾙ", "Shuffle" },
            new string[] { "停止", "Stop" },
            new string[] { "履歴", "History" },
            new string[] { "投入", "Input" },
            new string[] { "完成", "Completion" },
            new string[] { "解雇", "Dismissal" },
            new string[] { "ｽｷﾙ", "Skill" },
            new string[] { "ﾊﾟﾝﾌﾟｷﾝ", "Pumpkin" },
            new string[] { "撤去", "Removal" },
            new string[] { "購入", "Purchase" },
            new string[] { "売却", "Sale" },
            new string[] { "LVUP", "LVUP" },
            new string[] { "ｽﾞｰﾑ", "Zoom" },
            new string[] { "情報", "Information" },
            new string[] { "復元", "Restore" }
        };

        /// <summary>
        /// Bucketed form of BUILTIN_TRANSLATE_TABLE; null means _translateText2 builds it on the
        /// next non-Japanese lookup, and LoadLanguagePack rebuilds it after adding pack columns.
        /// </summary>
        private static string[][][] builtInTextTable_ = null;

        /// <summary>
        /// Optional loader registered by RegistTranslateTable; when set, LoadTranslateTable calls
        /// it instead of reading xls.dat.
        /// </summary>
        private static ThreadStart translateTableMethod_ = null;

        /// <summary>
        /// Separator characters for one data file, read from language_pack_format.txt rows of
        /// "name,lineCode,segCode" with decimal character codes; a row "shop,10,9" gives newline
        /// lines and tab segments. ConvertLanguagePack splits and rejoins the file with them.
        /// </summary>
        private class LangPackFormat {
            public string File;
            public char LineCode = '\n';
            public char SegCode = '\t';

            public LangPackFormat(string file, char lineCode, char segCode) {
                File = file;
                LineCode = lineCode;
                SegCode = segCode;
            }
        }
        /// <summary>
        /// Where a template record's source text sits in a data file: the line index and the first
        /// segment index on that line.
        /// </summary>
        private struct Position {
            public int Line;
            public int Segment;
            public Position(int line, int segment) {
                Line = line;
                Segment = segment;
            }
        }
        /// <summary>
        /// A Position paired with its record, as stored in langPackLines_; ConvertLanguagePack
        /// needs the record to know how many segments to remove and what to insert.
        /// </summary>
        private struct RecordPosition {
            public int Line;
            public int Segment;
            public LangPackRecord Record;
            public RecordPosition(int line, int segment, LangPackRecord record = null) {
                Line = line;
                Segment = segment;
                Record = record;
            }
        }
        /// <summary>
        /// One template entry. File is the lowercased data-file key, From holds the source segments
        /// (the first line plus continuation lines) and To the pack's translated segments. RefOther
        /// and RefRecord are set only by OptimizeLanguagePack to decide which output receives the
        /// record.
        /// </summary>
        private class LangPackRecord {
            public int Id;
            public string File;
            public bool RefOther;
            public LangPackRecord RefRecord;
            public List<Position> Positions = new List<Position>();
            public List<string> From = new List<string>();
            public List<string> To = new List<string>();

            /// <summary>
            /// Records built from pack lines pass no text, so their From list stays empty until a
            /// template is attached.
            /// </summary>
            public LangPackRecord(int id, string file = null, string text = null) {
                Id = id;
                File = file;
                if (text != null) {
                    From.Add(text);
                }
            }
            public void AddPosition(int line, int segment) {
                Positions.Add(new Position(line, segment));
            }
        }
        /// <summary>
        /// Header values of a pack CSV as read by GetLanguagePackInfo; Init builds its duplicate
        /// key from Title, Code and Author.
        /// </summary>
        public class LanguagePackInfo {
            public string Author;
            public string Code;
            public string Title;
            public string Appli;
            public string Version;
            public string Scale;
        }
        /// <summary>
        /// Splits a source string into Text and a trailing Footer made of digits, '+', '-' or the
        /// Roman numeral characters Ⅰ to Ⅹ; "ABC12" gives Text "ABC" and Footer "12".
        /// OptimizeLanguagePack uses Text to find records that differ only by such a suffix.
        /// </summary>
        private class NameElement {
            public string Id;
            public string Text;
            public string Footer;

            public NameElement(string id, string src) {
                Id = id;
                Text = "";
                Footer = "";
                // Walks backwards and stops at the first character outside the set; a source made
                // only of such characters ends with an empty Text, which OptimizeLanguagePack
                // skips.
                for (int i = src.Length - 1; i >= 0; i--) {
                    if (IsLocalize(src[i])) break;
                    Footer = src[i] + Footer;
                }
                Text = src.Substring(0, src.Length - Footer.Length);
            }
            /// <summary>
            /// True for every character that is not a digit, sign or Roman numeral, that is, for
            /// any character that ends the footer.
            /// </summary>
            private bool IsLocalize(char c) {
                if (IsNumberOrResult(c.ToString())) return false;
                return true;
            }
            private bool IsNumberOrResult(string s) {
                return Regex.IsMatch(s, "[+\\-0-9Ⅰ-Ⅹ]");
            }
            public override string ToString() {
                return Text + Footer;
            }
        }

        /// <summary>
        /// Language options loaded from config.inf inside language.dat. GetSettings and Init
        /// dereference it, so Init must have run before any of them.
        /// </summary>
        private static LanguageConfig langConfig_;

        /// <summary>
        /// Active CSV pack records indexed by template Id, with null gaps; null when no CSV pack is
        /// loaded. TranslateSoftLabel and _translateText2 use a non-null value to pick the third
        /// column of built-in rows.
        /// </summary>
        private static LangPackRecord[] langPackRecords_;

        /// <summary>
        /// For each data-file key, an array indexed by line number whose slots list the record
        /// positions on that line, sorted by segment; read by ConvertLanguagePack.
        /// </summary>
        private static Dictionary<string, List<RecordPosition>[]> langPackLines_;

        /// <summary>
        /// Separators per lowercased data-file key from language_pack_format.txt;
        /// ConvertLanguagePack leaves files without an entry unchanged.
        /// </summary>
        private static Dictionary<string, LangPackFormat> langPackFormats_;

        private static string langPackAuthor_;

        private static string langPackCode_;

        private static string langPackTitle_;

        /// <summary>
        /// Font scale percentage for the pack; -1 asks LoadLanguagePack to estimate it, and a value
        /// of 0 or less ends up as 100.
        /// </summary>
        private static int langPackScale_;

        /// <summary>
        /// Folder names to search for localized resources, most specific first; "zh-HK" gives
        /// "zh-HK", "zh-TW", "zh". Null when no CSV pack is loaded.
        /// </summary>
        private static string[] langPackFolders_;

        /// <summary>
        /// File value of the pack currently applied: a marker, one or two comma-separated CSV
        /// names, or a custom location.
        /// </summary>
        private static string langPackFile_;

        /// <summary>
        /// Selectable packs as rows of {display title, file value, locale code}, sorted by priority
        /// with disabled packs removed. The file value may join two CSV names with a comma. Built
        /// once and kept until InitStaticFields clears it.
        /// </summary>
        private static string[][] systemLangPackFiles_;

        /// <summary>
        /// Packs whose settings carry the Disable flag; Init drops a stored preference that names
        /// one of them.
        /// </summary>
        private static string[][] disableLangPackFiles_;

        /// <summary>
        /// Settings for each row of systemLangPackFiles_, at the same index.
        /// </summary>
        private static LanguageConfig.Settings[] systemLangPackSettings_;

        /// <summary>
        /// Base preference keys; Init copies them into the mutable keys below on every call.
        /// </summary>
        private const string PREF_BASE_LANG_PACK = "_language_pack";
        private const string PREF_BASE_LANG_MATCH = "_language_pack_match";
        private const string PREF_BASE_LAST_LOCALE = "_language_pack_locale";
        private const string PREF_BASE_CUSTOM_LANG_LOCATION = "_language_pack_location";
        private const string PREF_BASE_CUSTOM_LANG_SEND = "_language_pack_send";

        /// <summary>
        /// Name under Storage.MAIN where SetLanguagePack keeps a copy of a saved custom pack and
        /// from which it reads it back.
        /// </summary>
        public const string CUSTOM_LANG_FILE = "_custom_lang_pack.csv";

        /// <summary>
        /// Mutable copies of the base keys, reset to the bases by Init; every preference read or
        /// write in the class goes through these.
        /// </summary>
        private static string PREF_LANG_PACK = PREF_BASE_LANG_PACK;
        private static string PREF_LANG_MATCH = PREF_BASE_LANG_MATCH;
        private static string PREF_LAST_LOCALE = PREF_BASE_LAST_LOCALE;
        private static string PREF_CUSTOM_LANG_LOCATION = PREF_BASE_CUSTOM_LANG_LOCATION;
        private static string PREF_CUSTOM_LANG_SEND = PREF_BASE_CUSTOM_LANG_SEND;

        /// <summary>
        /// Changing the value clears TextLayout's cache; assigning the same value leaves it. The
        /// translation cache is not cleared here, so results cached before a change can still be
        /// returned until they expire.
        /// </summary>
        public static bool TranslateEnable {
            get {
                return translateEnable_;
            }
            set {
                if (translateEnable_ != value) {
                    TextLayout.ClearCache();
                }
                translateEnable_ = value;
            }
        }
        private static bool translateEnable_ = true;
        
        /// <summary>
        /// Per-thread flag stored inverted, so its default false reads as UseResourceLanguage being
        /// true on any thread that never set it.
        /// </summary>
        [ThreadStatic()]
        private static bool unuseResourceLanguage_ = false;

        internal static bool UseResourceLanguage {
            get {
                return !unuseResourceLanguage_;
            }
            set {
                unuseResourceLanguage_ = !value;
            }
        }
        
        /// <summary>
        /// Builds the pack list once, rebuilds per-pack settings and the switch/create flags,
        /// decides whether the stored pack preference is still valid or picks a default from the
        /// locale, then reads the file formats and applies the chosen pack.
        /// </summary>
        public static void Init() {
            UseResourceLanguage = true;

            // With several packages in one process, every static is reset and the font is restored
            // to 100% with no offset so the new package starts from a clean state.
            if (Config.MULTIPLE_PACKAGE) {
                InitStaticFields();
                Font.SetScale(100);
                Font.SetOffset(0f);
            }

            PREF_LANG_PACK = PREF_BASE_LANG_PACK;
            PREF_LANG_MATCH = PREF_BASE_LANG_MATCH;
            PREF_LAST_LOCALE = PREF_BASE_LAST_LOCALE;
            PREF_CUSTOM_LANG_LOCATION = PREF_BASE_CUSTOM_LANG_LOCATION;
            PREF_CUSTOM_LANG_SEND = PREF_BASE_CUSTOM_LANG_SEND;

            // Runs only while no list exists, that is on the first call or after InitStaticFields.
            if (systemLangPackFiles_ == null) {
                string LANGUAGE_FILE = "language.dat";
                string CONFIG_FILE = "config.inf";

                List<string[]> langPacks = new List<string[]>();
                List<string[]> disableLangPacks = new List<string[]>();
                JarInflater jar = null;
                try {
                    // A missing or unreadable language.dat leaves jar null; only the two built-in
                    // entries are then offered and enable_ is false.
                    if (Storage.Exists(Storage.ASSETS, LANGUAGE_FILE)) {
                        byte[] zipData = Storage.Read(Storage.ASSETS, false, LANGUAGE_FILE);
                        if (zipData != null) {
                            jar = new JarInflater(zipData);
                        }
                    }

                    langConfig_ = new LanguageConfig();
                    if (jar != null && jar.Exist(CONFIG_FILE)) {
                        langConfig_.Load(jar.GetData(CONFIG_FILE));
                    }
                    langConfig_.enable_ = (jar != null);

                    // The built-in languages are added first so that, with equal priorities, the
                    // stable sort keeps them ahead of CSV packs.
                    langPacks.Add(new string[] { "日本語", BRIRILIN_JAPANESE, "ja-JP" });
                    langPacks.Add(new string[] { "English", BRIRILIN_ENGLISH, "en-US" });

                    if (jar != null) {
                        Dictionary<string, int> reg = new Dictionary<string, int>();
                        foreach (string fileName in jar.GetFiles()) {
                            // Only CSVs at the archive root become packs; files in subfolders are
                            // used only as comparison sources by OptimizeLanguagePack.
                            if (Path.GetDirectoryName(fileName).Length > 0) {
                                continue;
                            }
                            if (fileName.EndsWith(".csv", StringComparison.OrdinalIgnoreCase)) {
                                LanguagePackInfo info = GetLanguagePackInfo(jar.GetData(fileName));
                                // Files with the same title, code and author merge into one entry.
                                // A name containing "(cpy)" is appended after the existing value
                                // and any other name is put in front, so "x(cpy).csv" then "x.csv"
                                // gives "x.csv,x(cpy).csv"; SetLanguagePack loads the second name
                                // first and lets the first override it.
                                string key = info.Title + "." + info.Code + "." + info.Author;
                                int n;
                                if (reg.TryGetValue(key, out n)) {
                                    if (fileName.Contains("(cpy)")) {
                                        langPacks[n][1] += "," + fileName;
                                    } else {
                                        langPacks[n][1] = fileName + "," + langPacks[n][1];
                                    }
                                } else {
                                    langPacks.Add(new string[] { info.Title, fileName, info.Code });
                                    reg[key] = langPacks.Count - 1;
                                }
                            }
                        }
                    }

                    // Looked up by locale code, one settings object per pack, kept parallel to
                    // langPacks.
                    List<LanguageConfig.Settings> settingsList = new List<LanguageConfig.Settings>();
                    foreach (string[] lps in langPacks) {
                        settingsList.Add(langConfig_.GetLanguageSettings(lps[2]));
                    }

                    // Bubble sort by descending priority that swaps langPacks in step; only a
                    // strictly lower priority causes a swap, so ties keep their order.
                    for (int i = 0; i < settingsList.Count - 1; i++) {
                        for (int j = settingsList.Count - 1; j > i; j--) {
                            if (settingsList[j - 1].priority_ < settingsList[j].priority_) {
                                LanguageConfig.Settings swap = settingsList[j];
                                settingsList[j] = settingsList[j - 1];
                                settingsList[j - 1] = swap;

                                string[] swapLp = langPacks[j];
                                langPacks[j] = langPacks[j - 1];
                                langPacks[j - 1] = swapLp;
                            }
                        }
                    }

                    // Runs backwards so RemoveAt does not shift indexes still to be visited.
                    for (int i = settingsList.Count - 1; i >= 0; i--) {
                        if (settingsList[i].Check(LanguageConfig.Flag.Disable)) {
                            disableLangPacks.Add(langPacks[i]);
                            langPacks.RemoveAt(i);
                        }
                    }
                } catch (Exception ex) {
                    // Errors are shown only when printing is enabled; either way whatever lists
                    // were built so far are stored below.
                    if (Config.PRINT) {
                        Log.Info(ex);

                        Dialog error = new Dialog(Dialog.STYLE_2_BUTTON, "error");
                        error.SetText("" + ex.Message);
                        error.Show();

                        JThread.Sleep(1000);
                    }
                } finally {
                    if (jar != null) {
                        jar.Close();
                    }
                    jar = null;
                }

                systemLangPackFiles_ = langPacks.ToArray();
                disableLangPackFiles_ = disableLangPacks.ToArray();
            }

            // Rebuilt on every call, even when the lists are reused; any pack with the Switch or
            // Create flag turns the matching config flag on.
            systemLangPackSettings_ = new LanguageConfig.Settings[systemLangPackFiles_.Length];
            for (int i = 0; i < systemLangPackFiles_.Length; i++) {
                string[] lps = systemLangPackFiles_[i];
                LanguageConfig.Settings settings = systemLangPackSettings_[i] = langConfig_.GetLanguageSettings(lps[2]);
                if (settings.Check(LanguageConfig.Flag.Switch)) {
                    langConfig_.switchable_ = true;
                }
                if (settings.Check(LanguageConfig.Flag.Create)) {
                    langConfig_.creatable_ = true;
                }
            }

            // The stored pack is dropped when switching is not allowed, when it was a fallback (no
            // locale match) and names a built-in marker or nothing, when the device locale changed
            // since the last run, or when it names a disabled pack.
            JLocale locale = JLocale.GetDefault();
            if (PlayerPrefs.HasKey(PREF_LANG_PACK)) {
                string lastPref = PlayerPrefs.GetString(PREF_LANG_PACK);

                bool isDelete = !langConfig_.switchable_;
                if (!isDelete && PlayerPrefs.GetInt(PREF_LANG_MATCH, 0) == 0) {
                    if (lastPref.Length == 0 || lastPref.StartsWith("*")) {
                        isDelete = true;
                    }
                }
                if (!isDelete && PlayerPrefs.GetString(PREF_LAST_LOCALE, string.Empty) != locale.ToString()) {
                    isDelete = true;
                }
                if (!isDelete) {
                    for (int i = 0; i < disableLangPackFiles_.Length; i++) {
                        if (disableLangPackFiles_[i][1] == lastPref) {
                            isDelete = true;
                        }
                    }
                }
                if (isDelete) {
                    PlayerPrefs.DeleteKey(PREF_LANG_PACK);
                    if (Config.PRINT) {
                        Log.Info("PlayerPrefs.DeleteKey(PREF_LANG_PACK)");
                    }
                }
            }
            // Saved for the next run's locale-change check.
            PlayerPrefs.SetString(PREF_LAST_LOCALE, locale.ToString());

            // Without a stored pack, a default comes from the locale: an exact language-country
            // match wins, otherwise a pack of the same language; when several match, the last one
            // in the list is kept.
            if (!PlayerPrefs.HasKey(PREF_LANG_PACK)) {
                string langCode = locale.GetLanguage().ToLower();
                string countryCode = locale.GetCountry().ToLower();
                // Chinese regions are folded onto the two codes the packs use: Singapore to "cn",
                // Hong Kong and Macau to "tw"; a device in zh-HK is matched against "zh-tw".
                if (langCode == "zh") {
                    if (countryCode == "sg") {
                        countryCode = "cn";
                    }
                    if (countryCode == "hk") {
                        countryCode = "tw";
                    }
                    if (countryCode == "mo") {
                        countryCode = "tw";
                    }
                }

                string[] defaultLp = null;
                string[] backupLp = null;
                foreach (string[] lp in systemLangPackFiles_) {
                    string localeCode = lp[2].ToLower();
                    if (langCode + "-" + countryCode == localeCode) {
                        defaultLp = lp;
                    }
                    if (langCode == localeCode.Split('-')[0]) {
                        backupLp = lp;
                    }
                }
                if (defaultLp == null) {
                    defaultLp = backupLp;
                }

                // Records whether the default came from the locale; a stored fallback is later
                // discarded more readily because of this flag.
                PlayerPrefs.SetInt(PREF_LANG_MATCH, (defaultLp != null) ? 1 : 0);
                // With no locale match the highest-priority pack is used.
                if (defaultLp == null && systemLangPackFiles_.Length > 0) {
                    defaultLp = systemLangPackFiles_[0];
                }
                if (defaultLp != null) {
                    PlayerPrefs.SetString(PREF_LANG_PACK, defaultLp[1]);
                }
            }

            // Without the format asset no pack is applied here and langPackFormats_ keeps its
            // previous value.
            byte[] templateData = Storage.Read(Storage.ASSETS, false, "language_pack_format.txt");
            if (templateData != null) {
                string templateSource = StringUtil.GetString(templateData).Replace("\r", "");
                langPackFormats_ = new Dictionary<string, LangPackFormat>();
                foreach (string line in templateSource.Split('\n')) {
                    string[] st = line.Split(',');
                    LangPackFormat lpf = new LangPackFormat(
                        st[0],
                        (char)int.Parse(st[1]),
                        (char)int.Parse(st[2])
                    );
                    langPackFormats_[lpf.File.ToLower()] = lpf;
                }

                // If the stored pack fails to load, a null pack is applied, which loads no CSV and
                // only the xls.dat tables.
                string file = PlayerPrefs.GetString(PREF_LANG_PACK, null);
                bool result = SetLanguagePack(file, null, false);
                if (!result) {
                    SetLanguagePack(null, null, true);
                }

                lock (lock_) {
                    translateCacheTable_.Clear();
                }
            }

            // Each frame update prunes stale cache entries; InitStaticFields removes the handler
            // so a repeated multi-package Init does not add it twice.
            IApplication.GetCurrentApp().Updated += RemoveExpiredTranslateCache;
        }

        /// <summary>
        /// Returns every static to its unloaded value and empties the tables and cache; called by
        /// Init only for multi-package builds.
        /// </summary>
        private static void InitStaticFields() {
            language_ = -1;
            priorityLanguage_ = -1;

            builtInTextTable_ = null;

            translateTableMethod_ = null;

            langConfig_ = null;

            langPackRecords_ = null;
            langPackLines_ = null;
            langPackFormats_ = null;

            langPackAuthor_ = null;
            langPackCode_ = null;
            langPackTitle_ = null;
            langPackScale_ = 0;

            langPackFolders_ = null;
            langPackFile_ = null;

            systemLangPackFiles_ = null;
            disableLangPackFiles_ = null;
            systemLangPackSettings_ = null;

            systemLangPackFiles_ = null;

            translateEnable_ = true;

            ClearTextTable();
            ClearSoftLabelTable();
            lock (lock_) {
                if (translateCacheTable_ != null) translateCacheTable_.Clear();
            }
            IApplication.GetCurrentApp().Updated -= RemoveExpiredTranslateCache;
        }

        /// <summary>
        /// Order: pack override, then the cached base language, then the build setting, then the
        /// device locale. The override is never stored in language_, so clearing it restores the
        /// base language.
        /// </summary>
        public static int Get() {
            if (priorityLanguage_ != -1) {
                return priorityLanguage_;
            }
            if (language_ != -1) {
                return language_;
            }

            if (Config.LANGUAGE == -1) {
                language_ = Get(JLocale.GetDefault());
            } else {
                language_ = Config.LANGUAGE;
            }

            return language_;
        }

        /// <summary>
        /// Only the Japan and Japanese locales give JAPANESE; every other locale gives ENGLISH.
        /// </summary>
        public static int Get(JLocale locale) {
            if (priorityLanguage_ != -1) {
                return priorityLanguage_;
            }

            if (JLocale.JAPAN.Equals(locale) || JLocale.JAPANESE.Equals(locale)) {
                return JAPANESE;
            }

            return ENGLISH;
        }

        public static bool Japanese() {
            return Get() == JAPANESE;
        }
        
        public static bool English() {
            return Get() == ENGLISH;
        }

        /// <summary>
        /// True for codes starting with ja, zh or ko, case-insensitively; "ko-KR" is true and
        /// "en-US" false. With no pack code the fallback from GetLanguageCode is used.
        /// </summary>
        public static bool IsJapaneseStyleCalendar() {
            string code = GetLanguageCode();
            if (code != null && Regex.IsMatch(code, "^(ja|zh|ko)", RegexOptions.IgnoreCase)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same test with ja, zh, th and ar prefixes.
        /// </summary>
        internal static bool IsJapaneseStyleTextLayout() {
            string code = GetLanguageCode();
            if (code != null && Regex.IsMatch(code, "^(ja|zh|th|ar)", RegexOptions.IgnoreCase)) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps the caller's array and rewrites it in place, turning backslashes into yen signs in
        /// both columns so labels match text already converted by CallTranslateText.
        /// </summary>
        public static void SetSoftLabelTable(string[][] softlabelTable) {
            softlabelTable_ = softlabelTable;

            if (softlabelTable_ == null) {
                return;
            }

            for (int i = 0; i < softlabelTable_.Length; i++) {
                softlabelTable_[i][0] = StringUtil.Replace(softlabelTable_[i][0], "\\", "¥");
                softlabelTable_[i][1] = StringUtil.Replace(softlabelTable_[i][1], "\\", "¥");
            }
        }

        /// <summary>
        /// A null table simply clears the text table; otherwise the rows are normalized and
        /// bucketed by MakeTextTable.
        /// </summary>
        public static void SetTextTable(string[][] textTable) {
            textTable_ = null;

            if (textTable == null) {
                return;
            }

            textTable_ = MakeTextTable(textTable);
        }

        internal static void ClearSoftLabelTable() {
            softlabelTable_ = null;
        }

        internal static void ClearTextTable() {
            textTable_ = null;
        }

        /// <summary>
        /// Builds the length-bucketed lookup. Colour tags in sources become lowercase hex, leading
        /// "&lt;po=...&gt;" headers are dropped, extra rows are added so a source written with the
        /// other colour notation or with a different tilde still matches, and rows are grouped by
        /// source length. The input rows are changed in place.
        /// </summary>
        private static string[][][] MakeTextTable(string[][] textTable) {
            foreach (string[] t in textTable) {
                string src = t[0];

                // First pass: uppercase hex colours become lowercase so they match input lowered
                // by CallTranslateText.
                MatchCollection mc = Regex.Matches(src, "<co=([0-9A-F]+)>");
                if (mc.Count > 0) {
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < mc.Count; i++) {
                        Match m = mc[i];
                        if (i == 0) {
                            sb.Append(src.Substring(0, m.Index));
                        }
                        sb.Append("<co=" + m.Groups[1].Value.ToLower() + ">");
                        int endIndex = src.Length;
                        if (i + 1 < mc.Count) {
                            endIndex = mc[i + 1].Index;
                        }
                        sb.Append(src.Substring(m.Index + m.Length, endIndex - (m.Index + m.Length)));
                    }
                    src = sb.ToString();
                }

                // Second pass: decimal colours become lowercase hex; "<co=60,100,200>" becomes
                // "<co=3c64c8>" since 60, 100 and 200 are 3c, 64 and c8.
                mc = Regex.Matches(src, "<co=([0-9\\s]+),([0-9\\s]+),([0-9\\s]+)>");
                if (mc.Count > 0) {
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < mc.Count; i++) {
                        Match m = mc[i];
                        if (i == 0) {
                            sb.Append(src.Substring(0, m.Index));
                        }
                        string hex = String.Format("{0:x2}{1:x2}{2:x2}",
                            int.Parse(m.Groups[1].Value.Trim()),
                           int.Parse(m.Groups[2].Value.Trim()),
                           int.Parse(m.Groups[3].Value.Trim())
                        );
                        sb.Append("<co=" + hex + ">");
                        int endIndex = src.Length;
                        if (i + 1 < mc.Count) {
                            endIndex = mc[i + 1].Index;
                        }
                        sb.Append(src.Substring(m.Index + m.Length, endIndex - (m.Index + m.Length)));
                    }
                    src = sb.ToString();
                }

                t[0] = src;
            }

            List<string[]> arr = new List<string[]>();
            foreach (string[] t in textTable) {
                for (int i = 0; i < t.Length; i++) {
                    // A leading position header is removed from any column; translations without a
                    // header are left as they are.
                    if (!t[i].StartsWith("<po=")) {
                        continue;
                    }
                    int idx = t[i].IndexOf('>');
                    if (idx != -1) {
                        t[i] = t[i].Substring(idx + 1);
                    }
                    // Only translations get unclosed tags closed here; the source keeps its form
                    // for the exact-match row.
                    if (i != 0) {
                        t[i] = AdjustMacroScope(t[i]);
                    }
                }
                arr.Add(t);

                string src = t[0];
                string macroSrc = src;
                // The variant row closes unclosed tags and then converts colours back: hex becomes
                // decimal "r,g,b" without spaces, so input written in decimal form also finds a
                // row.
                macroSrc = AdjustMacroScope(macroSrc);
                MatchCollection mc = Regex.Matches(macroSrc, "<co=([0-9a-f]+)>");
                // After the first two passes sources hold hex colours, so the decimal branch below
                // only runs for tags the hex pattern did not match.
                bool isHex = mc.Count > 0;
                if (mc.Count == 0) {
                    mc = Regex.Matches(macroSrc, "<co=([0-9\\s]+),([0-9\\s]+),([0-9\\s]+)>");
                }
                if (mc.Count > 0) {
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < mc.Count; i++) {
                        Match m = mc[i];
                        if (i == 0) {
                            sb.Append(macroSrc.Substring(0, m.Index));
                        }
                        string rgb = "";
                        if (isHex) {
                            rgb = "" +
                                int.Parse(m.Groups[1].Value.Substring(0, 2), NumberStyles.HexNumber) + "," +
                                int.Parse(m.Groups[1].Value.Substring(2, 2), NumberStyles.HexNumber) + "," +
                                int.Parse(m.Groups[1].Value.Substring(4, 2), NumberStyles.HexNumber);
                        } else {
                            rgb = String.Format("{0:X2}{1:X2}{2:X2}",
                                int.Parse(m.Groups[1].Value.Trim()),
                                int.Parse(m.Groups[2].Value.Trim()),
                                int.Parse(m.Groups[3].Value.Trim())
                            );
                        }
                        sb.Append("<co=" + rgb + ">");
                        int endIndex = macroSrc.Length;
                        if (i + 1 < mc.Count) {
                            endIndex = mc[i + 1].Index;
                        }
                        sb.Append(macroSrc.Substring(m.Index + m.Length, endIndex - (m.Index + m.Length)));
                    }
                    macroSrc = sb.ToString();
                }
                // A variant is added only when it differs, so rows already balanced and free of
                // colours are not duplicated.
                if (macroSrc != src) {
                    string[] t_ = new string[t.Length];
                    Array.Copy(t, t_, t.Length);
                    t_[0] = macroSrc;
                    arr.Add(t_);
                }
                src = macroSrc;

                // A further variant swaps the fullwidth tilde for the wave dash, based on the tag
                // variant when one was made.
                macroSrc = macroSrc.Replace("～", "〜");
                if (macroSrc != src) {
                    string[] t_ = new string[t.Length];
                    Array.Copy(t, t_, t.Length);
                    t_[0] = macroSrc;
                    arr.Add(t_);
                }
            }
            // Bucket array size is the longest source length plus one so that length is a valid
            // index.
            int maxLength = 0;
            for (int i = 0; i < arr.Count; i++) {
                if (maxLength < StringEx.Length(arr[i][0])) {
                    maxLength = StringEx.Length(arr[i][0]);
                }
            }
            maxLength++;

            Vector[] vecs = new Vector[maxLength];
            for (int i = 0; i < arr.Count; i++) {
                int n = StringEx.Length(arr[i][0]);
                if (vecs[n] == null) {
                    vecs[n] = new Vector();
                }
                vecs[n].Add(arr[i]);

                // Outside Japanese the yen conversion is applied after bucketing, to each row and
                // variant separately.
                if (!Japanese()) {
                    arr[i][0] = StringUtil.Replace(arr[i][0], "\\", "¥");
                    arr[i][1] = StringUtil.Replace(arr[i][1], "\\", "¥");
                }
            }

            string[][][] ret = new string[vecs.Length][][];
            for (int i = 0; i < ret.Length; i++) {
                if (vecs[i] == null) {
                    continue;
                }
                ret[i] = new string[vecs[i].Size()][];
                for (int j = 0; j < ret[i].Length; j++) {
                    ret[i][j] = (string[])vecs[i].ElementAt(j);
                }
            }

            return ret;
        }

        /// <summary>
        /// Closes colour, size and style tags left open by appending their closers in the order
        /// they were opened. A closer removes the most recent matching opener;
        /// "&lt;co=1&gt;a&lt;si=2&gt;b" gains "&lt;/co&gt;&lt;/si&gt;", while
        /// "&lt;co=1&gt;a&lt;/co&gt;" is returned unchanged.
        /// </summary>
        private static string AdjustMacroScope(string src) {
            List<string> offlist = null;
            int from = 0;
            while ((from = src.IndexOf('<', from)) != -1) {
                if (StringEx.StartsWith(src, "<co=", from) || StringEx.StartsWith(src, "<si=", from) || StringEx.StartsWith(src, "<st=", from)) {
                    if (offlist == null) {
                        offlist = new List<string>();
                    }
                    // Builds the closer from the two letters after '<', so "<si=20>" records
                    // "</si>".
                    offlist.Add("</" + src.Substring(from + 1, 2) + ">");
                } else if (StringEx.StartsWith(src, "</co>", from) || StringEx.StartsWith(src, "</si>", from) || StringEx.StartsWith(src, "</st>", from)) {
                    if (offlist != null) {
                        string tag = src.Substring(from, 5);
                        for (int i = offlist.Count - 1; i >= 0; i--) {
                            if (offlist[i] == tag) {
                                offlist.RemoveAt(i);
                                break;
                            }
                        }
                    }
                }
                from++;
            } // while
            if (offlist != null && offlist.Count > 0) {
                string append = "";
                for (int i = 0; i < offlist.Count; i++) {
                    append += offlist[i];
                }
                src += append;
            }
            return src;
        }

        /// <summary>
        /// Exact match against the game's soft-label table first; built-in labels are used only
        /// when the language is not Japanese. An input with no match, null, empty input, or
        /// disabled translation is returned unchanged.
        /// </summary>
        public static string TranslateSoftLabel(string softlabel) {
            if (softlabel == null || softlabel.Length <= 0) {
                return softlabel;
            }

            if (!TranslateEnable) {
                return softlabel;
            }

            string src = softlabel;

            if (softlabelTable_ != null) {
                for (int i = 0; i < softlabelTable_.Length; i++) {
                    if (src.Length == softlabelTable_[i][0].Length && src.Equals(softlabelTable_[i][0])) {
                        return softlabelTable_[i][1];
                    }
                }
            }

            // A built-in row shorter than the language index falls back to English, and a third
            // column wins whenever a CSV pack is loaded. Any exception during the lookup ends in
            // returning the input.
            int lang = Get();
            if (lang != JAPANESE) {
                try {
                    for (int i = 0; i < BUILTIN_SOFTLABEL_TABLE.Length; i++) {
                        if (src.Length == BUILTIN_SOFTLABEL_TABLE[i][0].Length && src.Equals(BUILTIN_SOFTLABEL_TABLE[i][0])) {
                            if (lang >= BUILTIN_SOFTLABEL_TABLE[i].Length) {
                                lang = ENGLISH;
                            }
                            if (langPackRecords_ != null && BUILTIN_SOFTLABEL_TABLE[i].Length >= 3) {
                                lang = 2;
                            }
                            return BUILTIN_SOFTLABEL_TABLE[i][lang];
                        }
                    }
                } catch {
                }
            }

            return softlabel;
        }

        /// <summary>
        /// Cached under both text and arg, so different arguments never share a result. The
        /// translated text is filled from arg by StringUtil.Replace, the same form
        /// OptimizeLanguagePack uses to fill "&lt;0&gt;" and "&lt;1&gt;" from tab-separated values.
        /// </summary>
        public static string LT(string text, string arg = "") {
            string cache = GetTranslateCache(text, arg);
            if (cache != null) return cache;
            string translateLT = StringUtil.Replace(TranslateText(text), arg);
            SetTranslateCache(text, arg, translateLT);
            return translateLT;
        }
        public static string LT(string text, long arg) {
            return LT(text, arg.ToString());
        }
        /// <summary>
        /// Passes the exception's full string form as the argument.
        /// </summary>
        public static string LT(string text, Exception e) {
            return LT(text, e.ToString());
        }

        /// <summary>
        /// Null returns null and empty returns the same string. Results are cached under the text
        /// with a null argument; tabCheck is not part of the key, so a result cached with one
        /// setting is returned for the other.
        /// </summary>
        public static string TranslateText(string text, bool tabCheck = true) {
            if (text == null) {
                return null;
            }

            if (text.Length == 0) {
                return text;
            }

            string cache = GetTranslateCache(text, null);
            if (cache != null) return cache;

            string translate = CallTranslateText(text, tabCheck);

            SetTranslateCache(text, null, translate);
            return translate;
        }

        /// <summary>
        /// Normalizes the text, then tries the whole text, a form with newlines as &lt;br&gt;, and
        /// for tab-separated text each segment in turn, returning the first hit or the input.
        /// </summary>
        private static string CallTranslateText(string text, bool tabCheck = true) {
            // Backslashes become yen signs to match tables that received the same conversion.
            text = StringUtil.Replace(text, "\\", "¥");

            // A backspace anywhere marks text that must not be translated: the backspaces are
            // removed and the rest is returned as is, even when translation is enabled.
            if (text.IndexOf('\b') != -1) {
                text = StringUtil.Replace(text, "\b", string.Empty);
                return text;
            }

            if (!TranslateEnable) {
                return text;
            }

            // Uppercase colour tags are lowered to match the normalized tables; the pattern also
            // accepts letters beyond hex digits and lowers those too.
            if (text.IndexOf("<") != -1) {
                MatchCollection mc = Regex.Matches(text, "<co=[0-9A-Z]+>");
                if (mc.Count > 0) {
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < mc.Count; i++) {
                        Match m = mc[i];
                        if (i == 0) {
                            sb.Append(text.Substring(0, m.Index));
                        }
                        sb.Append(m.Value.ToLower());
                        int endIndex = text.Length;
                        if (i + 1 < mc.Count) {
                            endIndex = mc[i + 1].Index;
                        }
                        sb.Append(text.Substring(m.Index + m.Length, endIndex - (m.Index + m.Length)));
                    }
                    text = sb.ToString();
                }
            }

            // Tabs are first written as "¥t" so a row for the whole tabbed string can match;
            // "A\tB" is looked up as "A¥tB", then with newlines as <br>, and only then as "A" and
            // "B" separately, rejoined with a tab.
            if (text.Contains("\t")) {
                string t = text.Replace("\t", "¥t");

                string src = t;
                string dst = _translateText(t);
                if (src != dst) {
                    return StringUtil.Replace(dst, "¥t", "\t");
                } else {
                    src = StringUtil.Replace(t, "\n", "<br>");
                    dst = _translateText(src);
                    if (src != dst) {
                        return StringUtil.Replace(dst, "¥t", "\t");
                    } else {
                        // With tabCheck off, unmatched tabbed text is returned whole instead of
                        // per segment; per-segment lookups skip the <br> retry.
                        if (tabCheck) {
                            string[] st = StringUtil.Split(text, "\t");
                            text = "";
                            for (int i = 0; i < st.Length; i++) {
                                if (i != 0) {
                                    text += "\t";
                                }
                                text += _translateText(st[i]);
                            }
                            return text;
                        } else {
                            return text;
                        }
                    }
                }
            } else {
                string src = text;
                string dst = _translateText(text);
                if (dst != text) {
                    return dst;
                }
                // CRLF is replaced before LF so no carriage return is left in front of the <br>.
                text = StringUtil.Replace(text, "\r\n", "<br>");
                text = StringUtil.Replace(text, "\n", "<br>");
                dst = _translateText(text);
                if (dst != text) {
                    return dst;
                }
                // A miss returns the normalized input, not the <br> form used for the second
                // lookup.
                return src;
            }
        }

        /// <summary>
        /// A result different from the input counts as a hit, so a row whose translation equals its
        /// source behaves like a miss. On a miss, closing tags at the end are removed one at a time
        /// and the lookup retried, then put back: "Hello&lt;/co&gt;" can match a row for "Hello"
        /// and return its translation followed by "&lt;/co&gt;".
        /// </summary>
        private static string _translateText(string text) {
            string src = _translateText2(text);
            if (src.Length != text.Length || src != text) {
                return src;
            }

            string tail = string.Empty;
            while (true) {
                Match m = Regex.Match(src, "</[a-z]+>$");
                if (!m.Success) {
                    break;
                }
                tail = m.Value + tail;
                src = src.Substring(0, m.Index);

                string check = _translateText2(src);
                if (check != src) {
                    return check + tail;
                }
            }

            return text;
        }

        /// <summary>
        /// Looks up one string in the game text table, then in the built-in table for non-Japanese
        /// languages, then as a soft label. A leading "&lt;po=...&gt;" header is removed before the
        /// lookup and put back in front of the result.
        /// </summary>
        private static string _translateText2(string text) {
            string src = text;

            string head = null;
            if (src.StartsWith("<po=")) {
                int idx = src.IndexOf('>');
                if (idx != -1) {
                    head = src.Substring(0, idx + 1);
                    src = src.Substring(idx + 1);
                }
            }

            int ln = StringEx.Length(src);
            // Only the bucket for the source's length is scanned, so a row is found only when its
            // length matches the input exactly.
            if (textTable_ != null && ln < textTable_.Length && textTable_[ln] != null) {
                for (int i = 0; i < textTable_[ln].Length; i++) {
                    if (src.Equals(textTable_[ln][i][0])) {
                        string replace = textTable_[ln][i][1];
                        // The row's own position header is dropped so the input's header is not
                        // doubled.
                        if (replace.StartsWith("<po=")) {
                            replace = replace.Substring(replace.IndexOf('>') + 1);
                        }
                        return head == null ? replace : (head + replace);
                    }
                }
            }

            int lang = Get();
            if (lang != JAPANESE) {
                try {
                    // Built lazily: newlines in the built-in rows are changed to <br> in place,
                    // matching the <br> form CallTranslateText tries.
                    if (builtInTextTable_ == null) {
                        for (int i = 0; i < BUILTIN_TRANSLATE_TABLE.Length; i++) {
                            for (int j = 0; j < BUILTIN_TRANSLATE_TABLE[i].Length; j++) {
                                BUILTIN_TRANSLATE_TABLE[i][j] = StringUtil.Replace(BUILTIN_TRANSLATE_TABLE[i][j], "\n", "<br>");
                            }
                        }
                        builtInTextTable_ = MakeTextTable(BUILTIN_TRANSLATE_TABLE);
                    }

                    if (builtInTextTable_ != null && ln < builtInTextTable_.Length && builtInTextTable_[ln] != null) {
                        for (int i = 0; i < builtInTextTable_[ln].Length; i++) {
                            if (src.Equals(builtInTextTable_[ln][i][0])) {
                                if (lang >= builtInTextTable_[ln][i].Length) {
                                    lang = ENGLISH;
                                }
                                if (langPackRecords_ != null && builtInTextTable_[ln][i].Length >= 3) {
                                    lang = 2;
                                }

                                return head == null ? builtInTextTable_[ln][i][lang] : (head + builtInTextTable_[ln][i][lang]);
                            }
                        }
                    }
                } catch {
                }
            }

            // Soft labels are the last resort; when they miss too the text comes back unchanged
            // with its header.
            src = TranslateSoftLabel(src);
            return head == null ? src : (head + src);
        }
        
        /// <summary>
        /// Index by JAPANESE or ENGLISH.
        /// </summary>
        public static string GetFolder(int language) {
            return FOLDERS[language];
        }

        public static string GetFolder() {
            return FOLDERS[Get()];
        }
        
        /// <summary>
        /// Applies a pack, optionally stores it as the preference, and reports it to analytics.
        /// Built-in markers load no CSV; asset names are read from language.dat; other non-empty
        /// values are custom packs, read from data or from the stored copy. Returns false when
        /// loading fails, leaving the previous pack in place.
        /// </summary>
        public static bool SetLanguagePack(string file, byte[] data = null, bool save = true) {
            if (Config.PRINT) {
                Log.Info("SetLanguagePack[" + (file == null ? "null" : file) + "]");
            }

            // Sets the language override from the base language: on an English base the Japanese
            // marker forces Japanese; on a Japanese base an empty value or the Japanese marker
            // keeps Japanese, while the English marker and any CSV pack force English so the
            // non-Japanese lookup paths run.
            if (file != null) {
                priorityLanguage_ = -1;

                // English() here reads the base language, because the override was just reset to
                // -1.
                if (English()) {
                    if (file == BRIRILIN_JAPANESE) {
                        priorityLanguage_ = JAPANESE;
                        ClearSoftLabelTable();
                        ClearTextTable();
                    }
                } else if (Japanese()) {
                    if (file == "" || file == BRIRILIN_JAPANESE) {
                        ClearSoftLabelTable();
                        ClearTextTable();
                    } else if (file == BRIRILIN_ENGLISH) {
                        priorityLanguage_ = ENGLISH;
                        // Loads the game's translation tables now that the language is English.
                        LoadTranslateTable();
                    } else {
                        priorityLanguage_ = ENGLISH;
                    }
                }
            }

            // Built-in languages keep their fixed metadata and an automatic scale, then
            // LoadLanguagePack(null) clears the CSV records and reloads the xls.dat tables.
            if (file == BRIRILIN_JAPANESE || file == BRIRILIN_ENGLISH) {
                if (save) {
                    PlayerPrefs.SetString(PREF_LANG_PACK, file);
                    PlayerPrefs.Save();
                }

                langPackFile_ = file;
                langPackCode_ = (file == BRIRILIN_JAPANESE) ? "ja-JP" : "en-US";
                langPackTitle_ = (file == BRIRILIN_JAPANESE) ? "日本語" : "English";
                langPackAuthor_ = "Welmelia";
                langPackScale_ = -1;

                string uaCode = "UA-00000000-0";
                AnalyticsTracker.TrackPageView(true, uaCode, file);
                if (save) {
                    if (Config.PRINT) {
                        Log.Info("DispatchPageView[SetLanguagePack    MultiType]");
                    }
                    AnalyticsTracker.DispatchPageView();
                }

                // langPackFile_ is set before this call because LoadLanguagePack picks Japanese or
                // English defaults from it.
                LoadLanguagePack(null);
                lock (lock_) {
                    translateCacheTable_.Clear();
                }
                return true;
            }

            // Non-custom values are one or two asset names built from letters, digits, '_', '-',
            // '(' and ')', such as "x.csv" or "x.csv,x(cpy).csv"; anything else that is not empty,
            // such as "dir/x.csv", is custom.
            bool custom = (file != null && file.Length > 0 && !Regex.IsMatch(file, "^[a-zA-Z0-9_\\-\\(\\)]+\\.csv(,[a-zA-Z0-9_\\-\\(\\)]+\\.csv)?$"));
            JarInflater jar = null;
            try {
                byte[] partialData = null;
                // Data passed by the caller is used as is; only a missing buffer is read from the
                // archive or the stored custom copy.
                if (file != null && file.Length > 0 && data == null) {
                    if (!custom) {
                        jar = new JarInflater(Storage.Read(Storage.ASSETS, false, "language.dat"));

                        // With two names the first is the main pack and the second partial data
                        // that LoadLanguagePack applies first, so the main pack's entries win.
                        string[] fileList = file.Split(',');
                        if (fileList.Length <= 1) {
                            data = jar.GetData(file);
                        } else {
                            data = jar.GetData(fileList[0]);
                            partialData = jar.GetData(fileList[1]);
                        }
                    } else {
                        // A custom pack without data and without a stored copy cannot load and
                        // returns false.
                        if (!Storage.Exists(Storage.MAIN, CUSTOM_LANG_FILE)) {
                            return false;
                        }
                        data = Storage.Read(Storage.MAIN, false, CUSTOM_LANG_FILE);
                    }
                }

                LoadLanguagePack(data, partialData);

                // Asset packs get the display title of a known language code and a fixed author,
                // whatever their headers say.
                if (!custom) {
                    string title = GetTitle(langPackCode_);
                    if (title != null) {
                        langPackTitle_ = title;
                    }
                    langPackAuthor_ = "Welmelia";
                }

                if (save) {
                    if (custom) {
                        // The share question is asked only when the custom location differs from
                        // the last one saved; the left button stores consent as 1.
                        if (PlayerPrefs.GetString(PREF_CUSTOM_LANG_LOCATION, string.Empty) != file) {
                            Dialog dialog = new Dialog(Dialog.STYLE_3_BUTTON, "Message");
                            dialog.SetText("Data downloaded.\nUpload language pack and creator's name to Welmelia for sharing?\nNo personal data will be sent.");
                            int n = dialog.Show();
                            PlayerPrefs.SetInt(PREF_CUSTOM_LANG_SEND, (n == Dialog.BUTTON_LEFT) ? 1 : 0);
                        }
                        // The pack data is copied into main storage so a later call with no data
                        // can reload it.
                        PlayerPrefs.SetString(PREF_CUSTOM_LANG_LOCATION, file);
                        Storage.Write(Storage.MAIN, false, CUSTOM_LANG_FILE, data);
                    }

                    PlayerPrefs.SetString(PREF_LANG_PACK, file);
                    PlayerPrefs.Save();
                }

                // Author and the URL-encoded location are reported only for custom packs whose
                // sharing was accepted.
                bool send = custom && PlayerPrefs.GetInt(PREF_CUSTOM_LANG_SEND, 0) == 1;

                string uaCode = "UA-00000000-0";
                if (send) {
                    AnalyticsTracker.TrackPageView(true, uaCode, langPackCode_, langPackAuthor_, URLEncoder.Encode(file));
                } else {
                    AnalyticsTracker.TrackPageView(true, uaCode, langPackCode_);
                }
                if (save) {
                    if (Config.PRINT) {
                        Log.Info("DispatchPageView[SetLanguagePack]");
                    }
                    AnalyticsTracker.DispatchPageView();
                }

                langPackFile_ = file;

            } catch (Exception ex) {
                // LoadLanguagePack has already restored its fields before rethrowing; only custom
                // packs show the error, with a generic text when the message is blank.
                if (Config.PRINT) {
                    Log.Info(ex);
                }
                if (custom) {
                    string errStr = ex.Message.Trim();
                    if (errStr.Length <= 0) {
                        errStr = "An error has occurred.";
                    }

                    Dialog dialog = new Dialog(0, "Error");
                    dialog.SetText(errStr);
                    dialog.Show();
                }
                return false;
            } finally {
                if (jar != null) {
                    jar.Close();
                }
                jar = null;
            }

            // Cached results came from the previous tables, so the cache is emptied only after a
            // successful switch.
            lock (lock_) {
                translateCacheTable_.Clear();
            }

            return true;
        }

        public static string GetCustomLanguagePackLocation() {
            return PlayerPrefs.GetString(PREF_CUSTOM_LANG_LOCATION, null);
        }

        /// <summary>
        /// Parses a pack against the English template. Headers set metadata, "#n" rows set record
        /// n's translation, rows with an empty key add segments, and "=" entries are resolved as
        /// references. The application id is checked, search folders and the per-line index are
        /// built, and built-in rows gain the pack's text. The xls.dat tables are always reloaded,
        /// then the font scale is set. Any failure restores the earlier pack fields and rethrows.
        /// </summary>
        private static void LoadLanguagePack(byte[] data, byte[] partialData = null) {
            byte[][] dataArr = null;
            // With partial data it is parsed first so the main pack, parsed second, overrides the
            // same records.
            if (partialData == null) {
                dataArr = new byte[][] { data };
            } else {
                dataArr = new byte[][] { partialData, data };
            }

            JarInflater jar = null;
            // Saved so the catch block can restore the previous pack if anything below throws.
            LangPackRecord[] org_langPackRecords_ = langPackRecords_;
            string[] org_langPackFolders_ = langPackFolders_;
            string org_langPackAuthor_ = langPackAuthor_;
            string org_langPackCod_ = langPackCode_;
            string org_langPackTitle_ = langPackTitle_;
            int org_langPackScale_ = langPackScale_;
            // Defaults used unless headers override them; Japanese is used only when the applied
            // file is the Japanese marker.
            langPackCode_ = "en-US";
            langPackAuthor_ = "Welmelia";
            langPackTitle_ = "English";
            langPackScale_ = -1;
            if (langPackFile_ == BRIRILIN_JAPANESE) {
                langPackCode_ = "ja-JP";
                langPackTitle_ = "日本語";
            }
            try {
                Dictionary<string, List<LangPackRecord>> langPackTemplate = new Dictionary<string, List<LangPackRecord>>();
                // Null data unloads any CSV pack; the xls.dat tables below are still loaded.
                if (data == null) {
                    langPackRecords_ = null;
                    langPackFolders_ = null;
                } else {
                    byte[] templateData = Storage.Read(Storage.ASSETS, false, "language_pack_template_en.txt");
                    if (templateData == null) {
                        throw new Exception();
                    }

                    langPackRecords_ = new LangPackRecord[0];
                    langPackFolders_ = null;
                    // The template fixes which ids exist and their source text, so a pack can only
                    // translate ids the template lists.
                    langPackTemplate = ReadTemplate(templateData, out langPackRecords_);
                    templateData = null;

                    // Stays -1 when the pack has no @appli header, and then fails the application
                    // check below unless the application id is also -1.
                    int testAppli = -1;
                    for (int i = 0; i < dataArr.Length; i++) {
                        string source = null;
                        using (var stream = new MemoryStream(dataArr[i])) {
                            using (var reader = new StreamReader(stream, Encoding.UTF8)) {
                                source = reader.ReadToEnd().Replace("\r", "");
                            }
                        }

                        LangPackRecord parentrec = null;
                        string head = string.Empty;
                        string tail = string.Empty;

                        int fromIndex = 0;
                        // Each line is split at its first comma; a key or value keeps its quotes
                        // unless both ends are quoted.
                        while (fromIndex < source.Length) {
                            int kcIndex = source.IndexOf(',', fromIndex);
                            int lcIndex = source.IndexOf('\n', kcIndex + 1);
                            if (lcIndex == -1) {
                                lcIndex = source.Length;
                            }
                            int nextIndex = lcIndex;
                            if (source[lcIndex - 1] == '\r') {
                                lcIndex--;
                            }

                            string key = source.Substring(fromIndex, kcIndex - fromIndex);
                            string value = source.Substring(kcIndex + 1, lcIndex - (kcIndex + 1));
                            if (key.StartsWith("\"") && key.EndsWith("\"")) {
                                key = key.Substring(1, key.Length - 2);
                            }
                            if (value.StartsWith("\"") && value.EndsWith("\"")) {
                                value = value.Substring(1, value.Length - 2);
                            }

                            // Headers are compared case-sensitively here, unlike
                            // GetLanguagePackInfo.
                            if (key.StartsWith("@")) {
                                if (key == "@author") {
                                    langPackAuthor_ = value;
                                }
                                if (key == "@language") {
                                    // Keeps only letters and hyphens; "pt-BR 2" becomes "pt-BR".
                                    langPackCode_ = Regex.Replace(value, "[^a-zA-Z\\-]", string.Empty);
                                }
                                if (key == "@title") {
                                    langPackTitle_ = value;
                                }
                                // "85%" gives 85 and "auto" gives -1; a value that does not parse
                                // leaves 100.
                                if (key == "@scale") {
                                    langPackScale_ = 100;
                                    if (value.EndsWith("%")) {
                                        value = value.Substring(0, value.Length - 1);
                                    }
                                    if (value.Equals("auto", StringComparison.OrdinalIgnoreCase)) {
                                        langPackScale_ = -1;
                                    } else {
                                        int nLangPackScale_ = 0;
                                        if (int.TryParse(value, out nLangPackScale_)) {
                                            langPackScale_ = nLangPackScale_;
                                        }
                                    }
                                }
                                // The first run of digits is the application id; a template header
                                // "123 - Do not change" gives 123.
                                if (key == "@appli") {
                                    Match m = Regex.Match(value, "([0-9]+)");
                                    if (m.Success) {
                                        testAppli = int.Parse(m.Groups[1].Value);
                                    }
                                }
                            } else if (key.StartsWith("#")) {
                                int n = 0;
                                // A key whose number does not parse leaves the current record
                                // unchanged, so following continuation rows still go to it.
                                if (int.TryParse(key.Substring(1), out n)) {
                                    parentrec = langPackRecords_[n];
                                    if (parentrec != null) {
                                        // A template source wrapped in "<po=...>" and "</po>"
                                        // makes the translation get the same wrapper when it lacks
                                        // it.
                                        Match m = Regex.Match(parentrec.From[0], "^<po=[^>]+>");
                                        head = m.Success ? m.Value : string.Empty;
                                        m = Regex.Match(parentrec.From[0], "</po>$");
                                        tail = m.Success ? m.Value : string.Empty;

                                        string val = value;
                                        if (head.Length > 0 && !val.StartsWith(head)) {
                                            val = head + val;
                                        }
                                        if (tail.Length > 0 && !val.EndsWith(tail)) {
                                            val += tail;
                                        }
                                        // Collapses a repeated leading header; with head "<po=c>"
                                        // the value "<po=c><po=c>Hi" becomes "<po=c>Hi".
                                        if (head.Length > 0) {
                                            val = Regex.Replace(val, "^(" + head + "){2,}", "$1");
                                        }
                                        // Cleared first, so a "#n" row in the main pack replaces
                                        // what the partial data gave the same record.
                                        parentrec.To.Clear();
                                        parentrec.To.Add(val);
                                    }
                                }
                            } else if (key.Length <= 0) {
                                // Continuation rows before any "#n" row are ignored.
                                if (parentrec != null) {
                                    string val = value;
                                    if (head.Length > 0 && !val.StartsWith(head)) {
                                        val = head + val;
                                    }
                                    if (tail.Length > 0 && !val.EndsWith(tail)) {
                                        val += tail;
                                    }
                                    if (head.Length > 0) {
                                        val = Regex.Replace(val, "^(" + head + "){2,}", "$1");
                                    }
                                    parentrec.To.Add(val);
                                }
                            }

                            fromIndex = nextIndex + 1;
                        }
                    }

                    // Resolves references. A value exactly "=#n" makes the record share record n's
                    // list; other "=" values containing "#n" are built from '&' literals and
                    // MID(#n,start,length) pieces into the first segment only.
                    if (langPackRecords_ != null) {
                        foreach (LangPackRecord lpr in langPackRecords_) {
                            if (lpr == null || lpr.To == null) {
                                continue;
                            }
                            for (int j = 0; j < lpr.To.Count; j++) {
                                if (!Regex.IsMatch(lpr.To[j], "^\\s*=.*#[0-9]+")) {
                                    continue;
                                }
                                Match m = Regex.Match(lpr.To[j], "^\\s*=\\s*#([0-9]+)\\s*$");
                                if (m.Success) {
                                    int n = int.Parse(m.Groups[1].Value);
                                    if (n < langPackRecords_.Length && langPackRecords_[n] != null) {
                                        // The same list object is shared, so any later change to
                                        // either record shows in both.
                                        lpr.To = langPackRecords_[n].To;
                                    }
                                    break;
                                } else {
                                    string v = lpr.To[j].TrimStart('=');
                                    StringBuilder sb = new StringBuilder();
                                    string buffer = string.Empty;
                                    int cmd = -1;
                                    // Reads tokens: "&" starts a quoted literal that ends at the
                                    // closing quote, "MID" (any case) starts a call that ends at
                                    // ')'. Spaces before a token are skipped.
                                    foreach (char c in v) {
                                        if (buffer.Length <= 0) {
                                            if (c == ' ' || c == '　') continue;
                                        }
                                        buffer += c;
                                        if (cmd == -1) {
                                            if (buffer == "&") {
                                                cmd = 0;
                                            } else if (buffer.Equals("MID", StringComparison.OrdinalIgnoreCase)) {
                                                cmd = 1;
                                            }
                                            if (cmd != -1) {
                                                buffer = string.Empty;
                                            }
                                        } else if (buffer.Length > 1) {
                                            // A one-character buffer cannot close a command, so
                                            // the opening quote of a literal is never taken as its
                                            // end.
                                            if ((cmd == 1 && c == ')') || (cmd == 0 && c == '\'')) {
                                                buffer = buffer.Trim().Trim(new char[] { '(', ')', '\'', '"' });
                                                if (cmd == 1) {
                                                    string[] arr_ = buffer.Split(',');
                                                    arr_[0] = arr_[0].Trim();
                                                    m = Regex.Match(arr_[0], "#([0-9]+)");
                                                    if (m.Success) {
                                                        int n = int.Parse(m.Groups[1].Value);
                                                        if (n < langPackRecords_.Length && langPackRecords_[n] != null && langPackRecords_[n].To.Count > 0) {
                                                            arr_[0] = langPackRecords_[n].To[0];
                                                        }
                                                    }

                                                    // A start of p means index p-1, "-k" means k from
                                                    // the end; a length of "-k" drops k characters from
                                                    // the end. With record 12 as "Potion12",
                                                    // "MID(#00012,1,-2)&'3'" gives "Potion" plus "3",
                                                    // i.e. "Potion3".
                                                    int idx = 0;
                                                    arr_[1] = arr_[1].Trim();
                                                    if (arr_[1].StartsWith("-")) {
                                                        idx = arr_[0].Length + int.Parse(arr_[1]);
                                                    } else {
                                                        idx = int.Parse(arr_[1]) - 1;
                                                    }
                                                    int ln = arr_[0].Length - idx;
                                                    if (2 < arr_.Length) {
                                                        arr_[2] = arr_[2].Trim();
                                                        if (arr_[2].StartsWith("-")) {
                                                            ln = arr_[0].Length - idx + int.Parse(arr_[2]);
                                                        } else {
                                                            ln = int.Parse(arr_[2]);
                                                        }
                                                    }
                                                    sb.Append(arr_[0].Substring(idx, ln));
                                                } else if (cmd == 0) {
                                                    sb.Append(buffer);
                                                }
                                                cmd = -1;
                                                buffer = string.Empty;
                                            }
                                        }
                                    }
                                    lpr.To[0] = sb.ToString();
                                }
                            }
                        }
                    }

                    // A pack made for another application is rejected; the thrown error triggers
                    // the restore in the catch block.
                    if (testAppli != Config.PID) {
                        throw new Exception("The language packs for different applications.");
                    }

                    // Only codes with exactly one hyphen are recased; "ZH-tw" becomes "zh-TW".
                    if (langPackCode_ != null && langPackCode_.Length > 0) {
                        string[] codeSplit = langPackCode_.Split('-');
                        if (codeSplit.Length == 2) {
                            langPackCode_ = codeSplit[0].ToLower() + "-" + codeSplit[1].ToUpper();
                        }
                    }
                    if (langPackTitle_.Length == 0) {
                        langPackTitle_ = langPackCode_;
                    }

                    // Most specific first, with Chinese regions adding their shared folder and
                    // every two-part code adding its bare language: "zh-MO" gives "zh-MO",
                    // "zh-TW", "zh".
                    langPackFolders_ = null;
                    if (langPackCode_ != null) {
                        string[] folderNameList = langPackCode_.Split('-');

                        List<string> langPackFolders = new List<string>();
                        langPackFolders.Add(langPackCode_);
                        if (langPackCode_ == "zh-SG") {
                            langPackFolders.Add("zh-CN");
                        }
                        if (langPackCode_ == "zh-HK") {
                            langPackFolders.Add("zh-TW");
                        }
                        if (langPackCode_ == "zh-MO") {
                            langPackFolders.Add("zh-TW");
                        }
                        if (folderNameList.Length >= 2) {
                            langPackFolders.Add(folderNameList[0]);
                        }

                        langPackFolders_ = langPackFolders.ToArray();
                    }

                    // Indexes each data file by line so ConvertLanguagePack can find every record
                    // on a line without scanning all records; a record with several positions
                    // appears once per position.
                    langPackLines_ = new Dictionary<string, List<RecordPosition>[]>();
                    foreach (KeyValuePair<string, List<LangPackRecord>> pair in langPackTemplate) {
                        int maxLine = 0;
                        foreach (LangPackRecord lpr in pair.Value) {
                            foreach (Position p in lpr.Positions) {
                                if (maxLine < p.Line) {
                                    maxLine = p.Line;
                                }
                            }
                        }
                        maxLine++;
                        List<RecordPosition>[] lines = new List<RecordPosition>[maxLine];
                        foreach (LangPackRecord lpr in pair.Value) {
                            foreach (Position p in lpr.Positions) {
                                if (lines[p.Line] == null) {
                                    lines[p.Line] = new List<RecordPosition>();
                                }
                                lines[p.Line].Add(new RecordPosition(p.Line, p.Segment, lpr));
                            }
                        }
                        foreach (List<RecordPosition> rps in lines) {
                            if (rps == null) {
                                continue;
                            }
                            // Bubble sort by ascending segment, which ConvertLanguagePack relies
                            // on when it walks a line from the right.
                            for (int i = 0; i < rps.Count - 1; i++) {
                                for (int j = rps.Count - 1; j > i; j--) {
                                    if (rps[j - 1].Segment > rps[j].Segment) {
                                        RecordPosition swap = rps[j];
                                        rps[j] = rps[j - 1];
                                        rps[j - 1] = swap;
                                    }
                                }
                            }
                        }
                        langPackLines_[pair.Key] = lines;
                    }

                    // Gives built-in rows the pack's text by matching their Japanese column
                    // against lib.language entries of the Japanese template, whose rows share the
                    // English template's ids.
                    List<LangPackRecord> lib_language_recs = null;
                    if (langPackTemplate.TryGetValue("lib.language", out lib_language_recs)) {
                        byte[] jaTemplateData = Storage.Read(Storage.ASSETS, false, "language_pack_template_ja.txt");
                        if (jaTemplateData == null) {
                            throw new Exception();
                        }
                        string jaTemplateSource = StringUtil.GetString(jaTemplateData).Replace("\r", "");
                        jaTemplateData = null;
                        // Maps each Japanese lib.language text to its ids in template order, since
                        // the same text can appear under several ids.
                        Dictionary<string, List<int>> ids = new Dictionary<string, List<int>>();
                        {
                            int fromIndex = 0;
                            while (fromIndex < jaTemplateSource.Length) {
                                int kcIndex = jaTemplateSource.IndexOf(',', fromIndex);
                                int kkIndex = jaTemplateSource.IndexOf(',', kcIndex + 1);
                                int apIndex = jaTemplateSource.IndexOf(',', kkIndex + 1);
                                int lcIndex = jaTemplateSource.IndexOf('\n', apIndex + 1);
                                if (lcIndex == -1) {
                                    lcIndex = jaTemplateSource.Length;
                                }

                                string id = jaTemplateSource.Substring(fromIndex, kcIndex - fromIndex).Trim();
                                string chars = jaTemplateSource.Substring(kcIndex + 1, kkIndex - (kcIndex + 1)).ToLower();
                                string ja = jaTemplateSource.Substring(apIndex + 1, lcIndex - (apIndex + 1));
                                if (chars == "lib.language" && id.Length > 0) {
                                    List<int> idlist;
                                    if (!ids.TryGetValue(ja, out idlist)) {
                                        ids[ja] = idlist = new List<int>();
                                    }
                                    idlist.Add(int.Parse(id));
                                }

                                fromIndex = lcIndex + 1;
                            }
                        }

                        string[][][] builtInTextTableList = { BUILTIN_TRANSLATE_TABLE, BUILTIN_SOFTLABEL_TABLE };
                        for (int k = 0; k < builtInTextTableList.Length; k++) {
                            for (int i = 0; i < builtInTextTableList[k].Length; i++) {
                                string src = builtInTextTableList[k][i][1];
                                int recIndex = -1;
                                List<int> idlist;
                                // The match fails if the first listed id is no longer present;
                                // otherwise the index ends at the last listed id still present.
                                if (ids.TryGetValue(builtInTextTableList[k][i][0], out idlist)) {
                                    foreach (int id in idlist) {
                                        for (int j = 0; j < lib_language_recs.Count; j++) {
                                            if (lib_language_recs[j].Id == id) {
                                                recIndex = j;
                                                break;
                                            }
                                        }
                                        if (recIndex == -1) {
                                            break;
                                        }
                                    }
                                } else {
                                    // Rows whose Japanese is not in the template are matched by
                                    // their English column against the English source, newest
                                    // first, and only to records that have a translation.
                                    for (int j = lib_language_recs.Count - 1; j >= 0; j--) {
                                        LangPackRecord rec = lib_language_recs[j];
                                        if (rec.From[0].Length == src.Length && rec.From[0] == src && rec.To.Count > 0) {
                                            recIndex = j;
                                            break;
                                        }
                                    }
                                }
                                // The row is widened to three columns. Each match uses up one
                                // position and a record is removed when none remain, so repeated
                                // rows map to successive records.
                                if (recIndex != -1) {
                                    LangPackRecord rec = lib_language_recs[recIndex];
                                    if (builtInTextTableList[k][i].Length <= 2) {
                                        string[] body = new string[3];
                                        Array.Copy(builtInTextTableList[k][i], 0, body, 0, 2);
                                        builtInTextTableList[k][i] = body;
                                    }
                                    if (rec.To.Count <= 0) {
                                        builtInTextTableList[k][i][2] = string.Empty;
                                    } else {
                                        builtInTextTableList[k][i][2] = rec.To[0];
                                    }
                                    if (rec.Positions.Count > 0) {
                                        rec.Positions.RemoveAt(0);
                                    }
                                    if (rec.Positions.Count <= 0) {
                                        lib_language_recs.RemoveAt(recIndex);
                                    }
                                }
                            }
                        }
                        // Rebuilt so lookups see the new third column.
                        builtInTextTable_ = MakeTextTable(BUILTIN_TRANSLATE_TABLE);
                    }
                }

                string[] lines_ = null;
                string[][] lines2_ = null;

                // The game's own tables are reloaded for every pack, including none; xls.dat is
                // read unconditionally here.
                jar = new JarInflater(Storage.Read(Storage.ASSETS, false, "xls.dat"));

                if (jar.Exist("softkey.txt")) {
                    lines_ = StringUtil.LoadStringArray(jar, "softkey.txt");
                    if (lines_ != null) {
                        lines2_ = new string[lines_.Length][];
                        for (int i = 0; i < lines2_.Length; i++) {
                            lines2_[i] = StringUtil.Split(lines_[i], "\t", false, false, false);
                        }
                        SetSoftLabelTable(lines2_);
                    }
                }

                if (jar.Exist("text.txt")) {
                    lines_ = StringUtil.LoadStringArray(jar, "text.txt");
                    if (lines_ != null) {
                        lines2_ = new string[lines_.Length][];
                        for (int i = 0; i < lines2_.Length; i++) {
                            // Literal "\n" sequences in the text sheet become real newlines before
                            // splitting on tabs.
                            lines_[i] = StringUtil.Replace(lines_[i], "\\n", "\n");
                            lines2_[i] = StringUtil.Split(lines_[i], "\t", false, false, false);
                        }
                        SetTextTable(lines2_);
                    }
                }

                jar.Close();
                jar = null;

                // Reset first so a previous pack's scale does not carry over.
                Font.SetScale(100);
                Font.SetOffset(0.0f);
                
                if (langPackRecords_ != null) {
                    // Automatic scale averages source width times 100 over translation width for
                    // about 20 evenly spaced single-segment "text" records with sources of 50 to
                    // 199 characters. Source 300 wide and translation 400 wide gives 75.
                    if (langPackScale_ == -1 && langPackTemplate.ContainsKey("text")) {
                        List<LangPackRecord> langPackTemplateText = new List<LangPackRecord>();
                        foreach (LangPackRecord lpr in langPackTemplate["text"]) {
                            if (lpr.From.Count > 1 || lpr.To.Count > 1 || lpr.To.Count == 0) {
                                continue;
                            }
                            if (50 <= lpr.From[0].Length && lpr.From[0].Length < 200) {
                                langPackTemplateText.Add(lpr);
                            }
                        }

                        int from = 0;
                        int count = 0;
                        // At least every record is sampled when fewer than 20 qualify.
                        int interval = langPackTemplateText.Count / 20;
                        if (interval <= 0) {
                            interval = 1;
                        }
                        langPackScale_ = 0;
                        Font font = new Font();
                        while (from < langPackTemplateText.Count) {
                            LangPackRecord lpr = langPackTemplateText[from];
                            try {
                                // A sample that throws, for example on a zero translation width,
                                // is skipped and does not count.
                                langPackScale_ += (font.StringWidth(lpr.From[0]) * 100) / font.StringWidth(lpr.To[0]);
                                from += interval;
                                count++;
                            } catch {
                                from += interval;
                            }
                        }
                        // No usable samples means 100; averages above 95 are rounded up to 100.
                        if (count <= 0) {
                            langPackScale_ = 100;
                        } else {
                            langPackScale_ /= count;
                        }
                        if (langPackScale_ > 95) {
                            langPackScale_ = 100;
                        }
                    }
                    if (langPackScale_ <= 0) {
                        langPackScale_ = 100;
                    }

                    float offset = 0f;
                    // Thai gets a further 15% reduction: a scale of 80 becomes 68.
                    if (langPackCode_.ToLower().StartsWith("th")) {
                        langPackScale_ = (int)(langPackScale_ * 0.85f);
                    }
                    if (langPackScale_ != 100) {
                        Font.SetScale(langPackScale_);
                    }
                    if (offset != 0f) {
                        Font.SetOffset(offset);
                    }
                }
            } catch (Exception ex) {
                // Restores the pack metadata and records saved on entry; the caller sees the
                // original exception.
                langPackRecords_ = org_langPackRecords_;
                langPackFolders_ = org_langPackFolders_;
                langPackAuthor_ = org_langPackAuthor_;
                langPackCode_ = org_langPackCod_;
                langPackTitle_ = org_langPackTitle_;
                langPackScale_ = org_langPackScale_;
                throw ex;
            } finally {
                if (jar != null) {
                    jar.Close();
                }
                jar = null;
            }
        }

        /// <summary>
        /// Null while no CSV pack is loaded.
        /// </summary>
        internal static string[] GetLanguagePackFolders() {
            return langPackFolders_;
        }

        public static string[][] GetSystemLanguagePackFiles() {
            return systemLangPackFiles_;
        }

        public static string GetLanguagePackFile() {
            return langPackFile_;
        }

        /// <summary>
        /// Falls back to "ja-JP" or "en-US" from the active language when no pack code is set, so
        /// callers always get a code.
        /// </summary>
        public static string GetLanguageCode() {
            if (langPackCode_ == null || langPackCode_.Length <= 0) {
                if (Japanese()) {
                    return "ja-JP";
                } else {
                    return "en-US";
                }
            }

            return langPackCode_;
        }

        /// <summary>
        /// Rewrites a data text file with the active pack's translations and returns other files
        /// unchanged. The key is the file name without extension, lowercased, and must have both a
        /// line index and a format.
        /// </summary>
        internal static byte[] ConvertLanguagePack(string file, byte[] data) {
            file = StringUtil.Replace(file, "\r", "");
            // Built-in languages have no records, so their data passes through untouched.
            if (langPackRecords_ == null || !file.EndsWith(".txt")) {
                return data;
            }
            file = Path.GetFileNameWithoutExtension(file).ToLower();
            List<RecordPosition>[] org_lines = null;
            if (!langPackLines_.TryGetValue(file, out org_lines)) {
                return data;
            }
            LangPackFormat lpf = null;
            if (!langPackFormats_.TryGetValue(file, out lpf)) {
                return data;
            }
            string src = StringUtil.GetString(data);
            if (src == null) {
                return data;
            }
            // Lines beyond the index or without records are copied as they are.
            string[] lines = src.Split(lpf.LineCode);
            src = null;
            StringBuilder ret = new StringBuilder();
            for (int i = 0; i < lines.Length; i++) {
                if (i != 0) {
                    ret.Append(lpf.LineCode);
                }
                if (i >= org_lines.Length || org_lines[i] == null || org_lines[i].Count <= 0) {
                    ret.Append(lines[i]);
                    lines[i] = null;
                    continue;
                }
                List<string> line = new List<string>(lines[i].Split(lpf.SegCode));
                lines[i] = null;
                // Runs from the highest segment down so replacing a record whose translation has a
                // different number of segments does not shift the positions of records to its
                // left; a line "a\tb\tc" with a one-segment record at 1 translated as ["x","y"]
                // becomes "a\tx\ty\tc".
                for (int j = org_lines[i].Count - 1; j >= 0; j--) {
                    RecordPosition lpr = org_lines[i][j];
                    if (lpr.Record.To.Count <= 0) {
                        continue;
                    }
                    // Records without translations are skipped above, so the original segments
                    // stay.
                    line.RemoveRange(lpr.Segment, lpr.Record.From.Count);
                    line.InsertRange(lpr.Segment, lpr.Record.To);
                }
                for (int j = 0; j < line.Count; j++) {
                    if (j != 0) {
                        ret.Append(lpf.SegCode);
                    }
                    ret.Append(line[j]);
                }
            }
            return StringEx.GetBytes(ret.ToString());
        }

        /// <summary>
        /// Reads only the leading header: parsing stops at the first line without a comma or whose
        /// key does not start with '@'. Keys are unquoted, trimmed and lowercased; values are
        /// unquoted.
        /// </summary>
        public static LanguagePackInfo GetLanguagePackInfo(byte[] data) {
            LanguagePackInfo info = new LanguagePackInfo();
            if (data == null) {
                return info;
            }
            using (var stream = new MemoryStream(data)) {
                using (var reader = new StreamReader(stream, Encoding.UTF8)) {
                    while (true) {
                        string line = reader.ReadLine();
                        if (line == null) {
                            break;
                        }
                        int commaIndex = line.IndexOf(',');
                        if (commaIndex == -1) {
                            break;
                        }

                        string key = line.Substring(0, commaIndex);
                        string value = line.Substring(commaIndex + 1);

                        // Quotes are removed only when they wrap the whole trimmed key or value.
                        Match m = Regex.Match(key, "^\\s*\"(.*)\"\\s*$");
                        if (m.Success) {
                            key = m.Groups[1].Value;
                        }
                        key = key.Trim().ToLower();

                        m = Regex.Match(value, "^\\s*\"(.*)\"\\s*$");
                        if (m.Success) {
                            value = m.Groups[1].Value;
                        }

                        if (!key.StartsWith("@")) {
                            break;
                        }

                        switch (key) {
                            case "@title":
                                info.Title = value;
                                break;
                            case "@language":
                                info.Code = Regex.Replace(value, "[^a-zA-Z\\-]", string.Empty);
                                break;
                            case "@scale":
                                info.Scale = value;
                                break;
                            case "@appli":
                                info.Appli = value;
                                break;
                            case "@version":
                                // Keeps the first run of digits and dots; "1.05 - Do not change"
                                // gives "1.05".
                                m = Regex.Match(value, "([0-9.]+)");
                                if (m.Success) {
                                    info.Version = m.Groups[1].Value;
                                }
                                break;
                            case "@author":
                                info.Author = value;
                                break;
                        }
                    }
                }
            }
            // Known language codes override the header title, and the author is always replaced
            // with a fixed name.
            string title = GetTitle(info.Code);
            if (title != null) {
                info.Title = title;
            }
            info.Author = "Welmelia";
            return info;
        }

        /// <summary>
        /// Single-output form: no separate copy file is produced.
        /// </summary>
        public static void MakeLangPackTemplate(bool japanese, int version, out string file, out string data) {
            string data2;
            MakeLangPackTemplate(japanese, version, out file, out data, out data2, false);
        }

        /// <summary>
        /// Builds a pack CSV: header rows, then one "#id" row per template entry with its source
        /// text, or, in debug with a pack loaded, the pack's current translations. The result is
        /// saved to text.txt, optimized, and given a file name.
        /// </summary>
        public static void MakeLangPackTemplate(bool japanese, int version, out string file, out string orgData, out string copyData, bool separate = true) {
            // A second output file is only made for the Japanese template while no pack is loaded.
            if (!japanese) {
                separate = false;
            }
            if (langPackRecords_ != null && langPackRecords_.Length > 0) {
                separate = false;
            }

            // In debug with a loaded pack the template is filled from that pack instead of the
            // source text.
            bool customTemplate = (Config.DEBUG && langPackRecords_ != null && langPackRecords_.Length > 0);
            string outputLangCode = null;

            string[][] templateDataList = null;
            // For the English template, connected data supplies pairs: array i gives column i of
            // rows "id,text", so ids must fit the 1000-row table. Only rows present in both
            // columns are used.
            if (!japanese && !customTemplate) {
                BririlinBase bririlin = BririlinBase.GetInstance();
                byte[][] connected = bririlin.ConnectLangPackLib();
                if (connected.Length > 0) {
                    templateDataList = JTool.MakeArray<string[][]>(1000, 2);
                    for (int i = 0; i < connected.Length; i++) {
                        string lines = Encoding.UTF8.GetString(connected[i]).TrimStart();
                        foreach (string line in lines.Split('\n')) {
                            int fromCode = line.IndexOf(',');
                            int id = int.Parse(line.Substring(0, fromCode));
                            templateDataList[id][i] = line.Substring(fromCode + 1).Replace("\r", string.Empty).Trim(new char[] { '"' });
                        }
                    }
                }
            }
            List<string[]> templateDataList2 = new List<string[]>();
            if (templateDataList != null) {
                for (int i = 0; i < templateDataList.Length; i++) {
                    if (templateDataList[i][0] != null && templateDataList[i][1] != null) {
                        templateDataList2.Add(templateDataList[i]);
                    }
                }
            }

            // Rows are "id,file,positions,text"; the text runs to the end of the line so it may
            // contain commas.
            string tempFile = japanese ? "language_pack_template_ja.txt" : "language_pack_template_en.txt";
            string source = StringUtil.GetString(Storage.Read(Storage.ASSETS, false, tempFile));
            source = source.Replace("\r\n", "\n");

            string langCode = japanese ? "ja-JP" : "en-US";
            string langTitle = japanese ? "日本語" : "English";
            if (customTemplate) {
                langCode = langPackCode_;
                langTitle = langPackTitle_;
            }

            StringBuilder sb = new StringBuilder();
            // Version as major.minor with two minor digits: 105 gives "1.05" and 203 gives "2.03".
            string appVersion =
                (version / 100) + "." +
                StringUtil.FormatString("" + (version % 100), 2, '0');
            // The @appli value starts with the application id so LoadLanguagePack's digit check
            // accepts the file.
            string[][] rec = {
                new string[] { "@title", langTitle },
                new string[] { "@language", langCode },
                new string[] { "@scale", "auto" },
                new string[] { "@appli", "" + Config.PID + " - Do not change" },
                new string[] { "@version", appVersion + " - Do not change" },
                new string[] { "@author", "Your Name" }
            };
            foreach (string[] r in rec) {
                if (sb.Length > 0) {
                    sb.Append("\n");
                }
                sb.Append("\"" + r[0] + "\",\"" + r[1] + "\"");
            }

            // After a record is written from the loaded pack, its continuation lines are skipped
            // because the pack's list already holds every segment.
            bool stow = false;
            int fromIndex = 0;
            while (fromIndex < source.Length) {
                int kcIndex = source.IndexOf(',', fromIndex);
                int kkIndex = source.IndexOf(',', kcIndex + 1);
                int apIndex = source.IndexOf(',', kkIndex + 1);
                int lcIndex = source.IndexOf('\n', apIndex + 1);
                if (lcIndex == -1) {
                    lcIndex = source.Length;
                }

                string id = source.Substring(fromIndex, kcIndex - fromIndex);
                string appArea = source.Substring(kcIndex + 1, kkIndex - (kcIndex + 1));
                string ja = source.Substring(apIndex + 1, lcIndex - (apIndex + 1));

                if (stow && id.Length <= 0) {
                    fromIndex = lcIndex + 1;
                    continue;
                }
                stow = false;
                // Ids beyond the loaded records fall through to the source-text path.
                if (customTemplate && id.Length > 0 && (int.Parse(id) < langPackRecords_.Length)) {
                    int id_ = int.Parse(id);
                    LangPackRecord lpr = langPackRecords_[id_];
                    if (lpr != null && lpr.To.Count > 0) {
                        for (int i = 0; i < lpr.To.Count; i++) {
                            if (sb.Length > 0) {
                                sb.Append("\n");
                            }
                            // Quotes are doubled for CSV, and an existing doubled pair is kept as
                            // one pair: both a"b and a""b come out as a""b.
                            StringBuilder sb2 = new StringBuilder();
                            for (int j = 0; j < lpr.To[i].Length; j++) {
                                char c = lpr.To[i][j];
                                sb2.Append(c);
                                if (c == '"') sb2.Append('"');
                                if (c == '"' && j + 1 < lpr.To[i].Length && lpr.To[i][j + 1] == '"') j++;
                            }
                            string to = sb2.ToString();
                            if (i == 0) {
                                // Ids are zero-padded to five digits: "12" becomes "00012".
                                while (id.Length < 5) {
                                    id = "0" + id;
                                }
                                sb.Append("\"#" + id + "\",\"" + to + "\"");
                            } else {
                                sb.Append(",\"" + to + "\"");
                            }
                            outputLangCode = langPackCode_;
                        }
                        fromIndex = lcIndex + 1;
                        stow = true;
                        continue;
                    }
                }
                // Outside debug, a lib.language source equal to a pair's first column is replaced
                // with its second column, and each pair is used once.
                if (templateDataList != null) {
                    if (appArea == "lib.language" && !Config.DEBUG) {
                        for (int i = 0; i < templateDataList2.Count; i++) {
                            if (templateDataList2[i][0] == ja) {
                                ja = templateDataList2[i][1];
                                templateDataList2.RemoveAt(i);
                                break;
                            }
                        }
                    }
                }

                // Removes wrapper headers and closers repeatedly until nothing changes:
                // "<po=c><po=c>Hi</po>" becomes "Hi".
                while (true) {
                    int len = ja.Length;
                    ja = Regex.Replace(ja, "^<po=[^>]+>|</po>$", string.Empty);
                    if (len == ja.Length) {
                        break;
                    }
                }

                // Empty texts produce no row; continuation rows are written as ,"text" with an
                // empty key.
                if (ja.Length > 0) {
                    ja = ja.Replace("\"", "\"\"");
                    if (id.Length <= 0) {
                        if (sb.Length > 0) {
                            sb.Append("\n");
                        }
                        sb.Append(",\"" + ja + "\"");
                    } else {
                        while (id.Length < 5) {
                            id = "0" + id;
                        }
                        if (sb.Length > 0) {
                            sb.Append("\n");
                        }
                        sb.Append("\"#" + id + "\",\"" + ja + "\"");
                    }
                }

                fromIndex = lcIndex + 1;
            }
            Storage.Write(Storage.MAIN, true, "text.txt", StringEx.GetBytes(sb.ToString()));

            orgData = sb.ToString();
            try {
                File.WriteAllText("E:\\A.txt", orgData);
            } catch {
            }

            copyData = null;

            string fileFooter = null;
            // Optimization failures are ignored outside debug, leaving the unoptimized text;
            // copyData stays null unless the second output has content.
            try {
                string orgData_, copyData_;
                OptimizeLanguagePack(orgData, source, out fileFooter, out orgData_, out copyData_, separate);
                orgData = orgData_;
                if (copyData_.Length > 0) {
                    copyData = copyData_;
                }
                File.WriteAllText("E:\\B.txt", orgData);
            } catch (Exception e) {
                if (Config.DEBUG) {
                    throw e;
                }
            }

            // The name comes from Config.OUTPUT_CSV_NAME plus a footer: the one the optimizer
            // found, else "_ja" for the Japanese template, else the custom pack's code unless it
            // is en-US. A base name "game" with code "zh-TW" gives "game_zh_TW.csv".
            if (fileFooter == null && japanese) {
                fileFooter = "_ja";
            }
            file = Config.OUTPUT_CSV_NAME;
            if (fileFooter != null && fileFooter.Length > 0) {
                if (!fileFooter.StartsWith("_")) {
                    fileFooter = "_" + fileFooter;
                }
                file += fileFooter;
            }
            if (fileFooter == null && outputLangCode != null && !outputLangCode.Equals("en-US", StringComparison.OrdinalIgnoreCase)) {
                fileFooter = outputLangCode.Replace('-', '_');
                if (!fileFooter.StartsWith("_")) {
                    fileFooter = "_" + fileFooter;
                }
                file += fileFooter;
            }
            // Everything but letters, digits and underscores is removed before adding the
            // extension.
            file = Regex.Replace(file, "[^a-zA-Z0-9_]", string.Empty);
            file += ".csv";
            if (Config.PRINT) {
                Log.Info("OUTPUT_NAME    file[" + file + "]");
            }
        }

        private static Dictionary<string, List<LangPackRecord>> ReadTemplate(byte[] bin, out LangPackRecord[] records) {
            return ReadTemplate(StringUtil.GetString(bin).Replace("\r", string.Empty), out records);
        }

        /// <summary>
        /// Parses template rows. A row with an id starts a record whose positions come from
        /// "line-segment" pairs joined by '&amp;', so "3-1&amp;7-0" gives (3,1) and (7,0); rows
        /// with an empty id add source segments to that record. Records are stored at the index of
        /// their id and also grouped by file.
        /// </summary>
        private static Dictionary<string, List<LangPackRecord>> ReadTemplate(string templateSource, out LangPackRecord[] records) {
            Dictionary<string, List<LangPackRecord>> langPackTemplate = new Dictionary<string, List<LangPackRecord>>();
            records = new LangPackRecord[0];
            LangPackRecord parentrec = null;
            int fromIndex = 0;
            while (fromIndex < templateSource.Length) {
                int kcIndex = templateSource.IndexOf(',', fromIndex);
                int kkIndex = templateSource.IndexOf(',', kcIndex + 1);
                int apIndex = templateSource.IndexOf(',', kkIndex + 1);
                int lcIndex = templateSource.IndexOf('\n', apIndex + 1);
                if (lcIndex == -1) {
                    lcIndex = templateSource.Length;
                }

                string id = templateSource.Substring(fromIndex, kcIndex - fromIndex).Trim();
                string chars = templateSource.Substring(kcIndex + 1, kkIndex - (kcIndex + 1)).ToLower();
                string apps = templateSource.Substring(kkIndex + 1, apIndex - (kkIndex + 1)).Trim();
                string ja = templateSource.Substring(apIndex + 1, lcIndex - (apIndex + 1));

                if (id.Length > 0) {
                    parentrec = new LangPackRecord(int.Parse(id), chars, ja);
                    foreach (string app in apps.Split('&')) {
                        string[] st = app.Split('-');
                        parentrec.AddPosition(int.Parse(st[0]), int.Parse(st[1]));
                    }
                    // Grows in steps of 512 slots until the id fits, leaving null gaps for ids
                    // that are not used.
                    while (parentrec.Id >= records.Length) {
                        LangPackRecord[] swap = new LangPackRecord[records.Length + 512];
                        Array.Copy(records, 0, swap, 0, records.Length);
                        records = swap;
                    }
                    records[parentrec.Id] = parentrec;

                    List<LangPackRecord> list;
                    if (!langPackTemplate.TryGetValue(parentrec.File, out list)) {
                        langPackTemplate[parentrec.File] = list = new List<LangPackRecord>();
                    }
                    list.Add(parentrec);
                } else if (parentrec != null) {
                    // Continuation rows before the first id are dropped because no record exists
                    // yet.
                    parentrec.From.Add(ja);
                }

                fromIndex = lcIndex + 1;
            }
            return langPackTemplate;
        }

        /// <summary>
        /// Reads a pack's "#n" rows into records indexed by n, padding the list with nulls; unlike
        /// LoadLanguagePack a repeated "#n" appends to the record instead of replacing it. Header
        /// rows are ignored and From stays empty.
        /// </summary>
        private static LangPackRecord[] ReadLangPackRecords(string langSource) {
            List<LangPackRecord> langPackRecords = new List<LangPackRecord>();
            LangPackRecord parentrec = null;
            string head = string.Empty;
            string tail = string.Empty;

            int fromIndex = 0;
            while (fromIndex < langSource.Length) {
                int kcIndex = langSource.IndexOf(',', fromIndex);
                int lcIndex = langSource.IndexOf('\n', kcIndex + 1);
                if (lcIndex == -1) {
                    lcIndex = langSource.Length;
                }
                int nextIndex = lcIndex;
                if (langSource[lcIndex - 1] == '\r') {
                    lcIndex--;
                }

                string key = langSource.Substring(fromIndex, kcIndex - fromIndex);
                string value = langSource.Substring(kcIndex + 1, lcIndex - (kcIndex + 1));
                if (key.StartsWith("\"") && key.EndsWith("\"")) {
                    key = key.Substring(1, key.Length - 2);
                }
                if (value.StartsWith("\"") && value.EndsWith("\"")) {
                    value = value.Substring(1, value.Length - 2);
                }

                if (key.StartsWith("#")) {
                    int n = 0;
                    if (int.TryParse(key.Substring(1), out n)) {
                        while (n >= langPackRecords.Count) {
                            langPackRecords.Add(null);
                        }
                        if (langPackRecords[n] == null) {
                            langPackRecords[n] = new LangPackRecord(n);
                        }
                        parentrec = langPackRecords[n];
                        parentrec.To.Add(value);
                    }
                } else if (key.Length <= 0) {
                    if (parentrec != null) {
                        parentrec.To.Add(head + value + tail);
                    }
                }

                fromIndex = nextIndex + 1;
            }
            return langPackRecords.ToArray();
        }

        /// <summary>
        /// Shrinks a generated pack. Entries whose source differs from an earlier one only by a
        /// numeric suffix become references to it. If language.dat exists, entries whose source
        /// matches a translated entry in an archive subfolder pack take that translation and the
        /// subfolder's header values. With separate, entries tied to a subfolder pack go to
        /// copyText and the rest to originalText.
        /// </summary>
        private static void OptimizeLanguagePack(string data, string templateSource, out string fileFooter, out string originalText, out string copyText, bool separate = true) {
            fileFooter = null;

            // Everything before the first "#" row is kept as the header and written at the top of
            // each output.
            string head = data.Substring(0, data.IndexOf("\n\"#"));
            LangPackRecord[] records = ReadLangPackRecords(data);
            LangPackRecord[] templateRecords;
            // The template passed in is the one the data was generated from, so ids line up and
            // each record regains its file, positions and source.
            ReadTemplate(templateSource, out templateRecords);
            for (int i = 0; i < templateRecords.Length; i++) {
                if (templateRecords[i] == null || i >= records.Length || records[i] == null) {
                    continue;
                }
                records[i].File = templateRecords[i].File;
                records[i].Positions = templateRecords[i].Positions;
                records[i].From = templateRecords[i].From;
            }

            // Both totals start as the full translated length; length then drops by the text each
            // reference replaces, for the log line.
            int org_length = 0;
            int length = 0;
            foreach (LangPackRecord lpr in records) {
                if (lpr == null) {
                    continue;
                }
                for (int i = 0; i < lpr.To.Count; i++) {
                    org_length += lpr.To[i].Length;
                    length += lpr.To[i].Length;
                }
            }

            // Only single-segment records take part; the first record with a given Text is kept
            // and later ones refer to it.
            Dictionary<string, NameElement> elements = new Dictionary<string, NameElement>();
            foreach (LangPackRecord lpr in records) {
                if (lpr == null || lpr.From.Count != 1 || lpr.To.Count != 1) {
                    continue;
                }
                NameElement ne = new NameElement(lpr.Id.ToString(), lpr.From[0]);
                if (ne.Text.Length <= 0) {
                    continue;
                }
                NameElement ne2;
                // Record 12 "ABC1" kept as "XYZ1" turns a later record "ABC2" into
                // "=MID(#00012,1,-1)&'2'", which LoadLanguagePack resolves to "XYZ2".
                if (elements.TryGetValue(ne.Text, out ne2)) {
                    length -= lpr.To[0].Length;
                    string popo = "#" + StringUtil.FormatString(ne2.Id, 5, '0');
                    if (ne2.Footer.Length <= 0) {
                        lpr.To[0] = StringUtil.Replace("=<0>", popo);
                    } else {
                        lpr.To[0] = StringUtil.Replace("=MID(<0>,1,-<1>)", popo + "\t" + ne2.Footer.Length) + "&'" + ne.Footer + "'";
                    }
                    lpr.RefRecord = records[int.Parse(ne2.Id)];
                } else {
                    elements[ne.Text] = ne;
                }
            }

            // Each subfolder of the archive is compared with the generated pack: its CSV whose
            // @language best matches the device locale is used, an exact match scoring 2 and a
            // one-part code equal to the locale's language 1.
            if (Storage.Exists(Storage.ASSETS, "language.dat")) {
                string locale = JLocale.GetDefault().ToString().ToLower();
                string[] localeArr = locale.Split('-');
                Dictionary<string, List<string>> folderList = new Dictionary<string, List<string>>();
                JarInflater templateJar = new JarInflater(Storage.Read(Storage.ASSETS, false, "language.dat"));
                foreach (string file in templateJar.GetFiles()) {
                    string d = Path.GetDirectoryName(file);
                    if (d.Length <= 0) {
                        continue;
                    }
                    List<string> list;
                    if (!folderList.TryGetValue(d, out list)) {
                        folderList[d] = list = new List<string>();
                    }
                    list.Add(file);
                }
                foreach (KeyValuePair<string, List<string>> folderPair in folderList) {
                    int localeMatch = 0;
                    string altFile = null;
                    foreach (string altFile2 in folderPair.Value) {
                        if (!altFile2.EndsWith(".csv")) {
                            continue;
                        }
                        string altData = Encoding.UTF8.GetString(templateJar.GetData(altFile2));
                        int index = altData.IndexOf("@language");
                        if (index != -1) {
                            index = altData.IndexOf(',', index) + 1;
                            string altLang = altData.Substring(index, altData.IndexOf('\n', index) - index - 1).ToLower().Trim(new char[] { '"' });
                            string[] s = altLang.Split('-');
                            int m = 0;
                            if (altLang == locale) {
                                m = 2;
                            } else if (s.Length == 1 && s[0] == localeArr[0]) {
                                m = 1;
                            }
                            if (localeMatch < m) {
                                localeMatch = m;
                                altFile = altFile2;
                            }
                        }
                    }
                    if (altFile == null) {
                        continue;
                    }

                    // The subfolder's own Japanese template supplies the sources and its CSV the
                    // translations, grouped by data file.
                    ReadTemplate(templateJar.GetData(folderPair.Key + "/language_pack_template_ja.txt"), out templateRecords);
                    string altSource;
                    using (var stream = new MemoryStream(templateJar.GetData(altFile))) {
                        using (var reader = new StreamReader(stream, Encoding.UTF8)) {
                            altSource = reader.ReadToEnd().Replace("\r", "");
                        }
                    }
                    string title = Regex.Match(altSource, "\"?@title\"?,\"?([^\"\\r\\n]*)\"?").Groups[1].Value;
                    string language = Regex.Match(altSource, "\"?@language\"?,\"?([^\"\\r\\n]*)\"?").Groups[1].Value;
                    string author = Regex.Match(altSource, "\"?@author\"?,\"?([^\"\\r\\n]*)\"?").Groups[1].Value;
                    Match m2 = Regex.Match(head, "\"?@title\"?,\"?([^\"\\r\\n]*)\"?");
                    if (m2.Success) {
                        head = head.Remove(m2.Groups[1].Index, m2.Groups[1].Length).Insert(m2.Groups[1].Index, title);
                    }
                    m2 = Regex.Match(head, "\"?@language\"?,\"?([^\"\\r\\n]*)\"?");
                    if (m2.Success) {
                        head = head.Remove(m2.Groups[1].Index, m2.Groups[1].Length).Insert(m2.Groups[1].Index, language);
                    }
                    m2 = Regex.Match(head, "\"?@author\"?,\"?([^\"\\r\\n]*)\"?");
                    if (m2.Success) {
                        head = head.Remove(m2.Groups[1].Index, m2.Groups[1].Length).Insert(m2.Groups[1].Index, author);
                    }
                    // A file ending "_zh.csv" gives the footer "zh", used later in the output file
                    // name.
                    m2 = Regex.Match(altFile, "_([a-zA-Z]+)\\.csv$");
                    if (m2.Success) {
                        fileFooter = m2.Groups[1].Value;
                    }

                    LangPackRecord[] altRecords = ReadLangPackRecords(altSource);
                    int max = 0;
                    foreach (LangPackRecord lpr in templateRecords) {
                        if (lpr == null) {
                            continue;
                        }
                        if (max < lpr.Id) {
                            max = lpr.Id;
                        }
                    }
                    max++;
                    LangPackRecord[] tmp = new LangPackRecord[max];
                    foreach (LangPackRecord lpr in templateRecords) {
                        if (lpr == null) {
                            continue;
                        }
                        tmp[lpr.Id] = lpr;
                    }
                    foreach (LangPackRecord lpr in altRecords) {
                        if (lpr == null || lpr.Id >= tmp.Length || tmp[lpr.Id] == null) {
                            continue;
                        }
                        tmp[lpr.Id].To = lpr.To;
                    }
                    Dictionary<string, List<LangPackRecord>> keyArr = new Dictionary<string, List<LangPackRecord>>();
                    for (int i = 0; i < tmp.Length; i++) {
                        if (tmp[i] == null || tmp[i].From.Count <= 0) {
                            continue;
                        }
                        List<LangPackRecord> list;
                        if (!keyArr.TryGetValue(tmp[i].File, out list)) {
                            keyArr[tmp[i].File] = list = new List<LangPackRecord>();
                        }
                        keyArr[tmp[i].File].Add(tmp[i]);
                    }
                    // Records already pointing at another record in this pack are not compared;
                    // the first same-file subfolder record with identical source segments supplies
                    // the translation.
                    foreach (LangPackRecord lpr in records) {
                        if (lpr == null) {
                            continue;
                        }
                        if (lpr.RefRecord != null) {
                            continue;
                        }
                        List<LangPackRecord> brry;
                        if (keyArr.TryGetValue(lpr.File, out brry)) {
                            foreach (LangPackRecord olpr in brry) {
                                if (olpr == null || olpr.From.Count <= 0 || olpr.To.Count <= 0) {
                                    continue;
                                }
                                if (olpr.From.Count != lpr.From.Count) {
                                    continue;
                                }
                                bool find = true;
                                for (int j = 0; j < olpr.From.Count; j++) {
                                    if (olpr.From[j] != lpr.From[j]) {
                                        find = false;
                                        break;
                                    }
                                }
                                if (!find) {
                                    continue;
                                }
                                for (int j = 0; j < lpr.To.Count; j++) {
                                    length -= lpr.To[j].Length;
                                }
                                lpr.To = olpr.To;
                                lpr.RefOther = true;
                                break;
                            }
                        }
                    }
                }
                templateJar.Close();
            }

            // Writes "#id" rows with continuation rows; the second output also gets the header
            // when it is not empty.
            StringBuilder ret = new StringBuilder();
            StringBuilder ret2 = new StringBuilder();
            ret.Append(head);
            foreach (LangPackRecord lpr in records) {
                if (lpr == null) {
                    continue;
                }
                string id = "" + lpr.Id;
                while (id.Length < 5) {
                    id = "0" + id;
                }
                StringBuilder ret3 = ret;
                // Without separate every record goes to the first output; with it, a record
                // follows its target when it refers to one.
                if (separate) {
                    if (lpr.RefRecord != null) {
                        ret3 = (!lpr.RefRecord.RefOther) ? ret : ret2;
                    } else {
                        ret3 = (!lpr.RefOther) ? ret : ret2;
                    }
                }
                if (ret3.Length > 0) {
                    ret3.Append("\n");
                }
                ret3.Append("\"#" + id + "\",\"" + lpr.To[0] + "\"");
                for (int i = 1; i < lpr.To.Count; i++) {
                    ret3.Append("\n,\"" + lpr.To[i] + "\"");
                }
            }

            if (ret2.Length > 0) {
                ret2.Insert(0, head + "\n");
            }

            // Logs the saving as a percentage: 1000 characters reduced to 800 prints -20%.
            if (Config.PRINT) {
                Log.Info("言語パックの最適化:" + org_length + " => " + length + " 文字 (-" + ((org_length - length) * 100 / org_length) + "%)");
            }

            originalText = ret.ToString();
            copyText = ret2.ToString();
        }

        /// <summary>
        /// Display title for a language code, case-insensitively; null for a null or unknown code.
        /// </summary>
        private static string GetTitle(string code) {
            string title = null;
            if (code != null) {
                code = code.ToLower();
            } else {
                return title;
            }
            // Tested in order: "ja" prefix; "en" or "en-us" only, so "en-GB" gets no title;
            // "zh-cn" or "zh-sg" simplified Chinese; any other "zh" code traditional Chinese; "ko"
            // prefix.
            if (Regex.IsMatch(code, "^ja")) {
                title = "日本語";
            } else if (Regex.IsMatch(code, "^en(-us)?$")) {
                title = "English";
            } else if (Regex.IsMatch(code, "^zh(-cn|-sg)")) {
                title = "中文(简体)";
            } else if (Regex.IsMatch(code, "^zh(-tw|-hk|-mo)?")) {
                title = "中文(繁體)";
            } else if (Regex.IsMatch(code, "^ko")) {
                title = "한국어";
            }
            return title;
        }

        /// <summary>
        /// Settings for the current language code; requires Init to have created langConfig_.
        /// </summary>
        internal static LanguageConfig.Settings GetSettings() {
            return langConfig_.GetLanguageSettings(GetLanguageCode());
        }

        public static bool IsLanguageSwitch() {
            return GetSettings().Check(LanguageConfig.Flag.Switch);
        }

        public static bool IsLanguageCreate() {
            return GetSettings().Check(LanguageConfig.Flag.Create);
        }

        /// <summary>
        /// The method replaces LoadTranslateTable's default xls.dat loading while it is set.
        /// </summary>
        public static void RegistTranslateTable(ThreadStart method) {
            translateTableMethod_ = method;
        }

        /// <summary>
        /// Called when the English marker is chosen on a Japanese base. Errors are only logged and
        /// the archive and storage are closed either way.
        /// </summary>
        public static void LoadTranslateTable() {
            Storage src = null;
            JarInflater jar = null;
            try {
                if (translateTableMethod_ != null) {
                    translateTableMethod_();
                } else {
                    string[] lines_ = null;
                    string[][] lines2_ = null;

                    src = Storage.Open(Storage.ASSETS, false);
                    if (src.Exists("xls.dat")) {
                        jar = new JarInflater(src.Read("xls.dat"));

                        lines_ = StringUtil.LoadStringArray(jar, "softkey.txt");
                        if (lines_ != null) {
                            lines2_ = new string[lines_.Length][];
                            for (int i = 0; i < lines2_.Length; i++) {
                                lines2_[i] = StringUtil.Split(lines_[i], "\t", false, false, false);
                            }
                            SetSoftLabelTable(lines2_);
                        }

                        lines_ = StringUtil.LoadStringArray(jar, "text.txt");
                        if (lines_ != null) {
                            lines2_ = new string[lines_.Length][];
                            for (int i = 0; i < lines2_.Length; i++) {
                                lines_[i] = StringUtil.Replace(lines_[i], "\\n", "\n");
                                lines2_[i] = StringUtil.Split(lines_[i], "\t", false, false, false);
                            }
                            SetTextTable(lines2_);
                        }
                    }
                }
            } catch (Exception e) {
                if (Config.PRINT) {
                    Log.Info(e);
                }
            } finally {
                if (jar != null) {
                    jar.Close();
                }
                if (src != null) {
                    src.Close();
                }
            }
        }
        
        /// <summary>
        /// True only for a non-Japanese language whose code is en-US while translation is enabled.
        /// </summary>
        public static bool IsUSA() {
            return !Japanese() &&
                (GetLanguageCode() == null || GetLanguageCode() == "en-US") &&
                TranslateEnable;
        }
        
        #region Cache

        /// <summary>
        /// One cached result; args_ is null for TranslateText entries, and frame_ is the frame of
        /// the last use.
        /// </summary>
        private class TranslateCache {
            public string source_;
            public string result_;
            public string args_;
            public int frame_;
        }

        /// <summary>
        /// Searched linearly; entries are removed only by expiry or by a pack change.
        /// </summary>
        static List<TranslateCache> translateCacheTable_ = new List<TranslateCache>();

        /// <summary>
        /// A hit refreshes the entry's frame, so text used every frame never expires.
        /// </summary>
        private static string GetTranslateCache(string source, string args) {
            lock (lock_) {
                foreach (TranslateCache tc in translateCacheTable_) {
                    if (tc.source_ == source && tc.args_ == args) {
                        tc.frame_ = IApplication.GetCurrentApp().GetTotalFrames();
                        return tc.result_;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// No check for an existing entry: two misses on the same key keep both, and lookups return
        /// the earlier one.
        /// </summary>
        private static void SetTranslateCache(string source, string args, string result) {
            TranslateCache tc = new TranslateCache();
            tc.source_ = source;
            tc.args_ = args;
            tc.result_ = result;
            tc.frame_ = IApplication.GetCurrentApp().GetTotalFrames();
            lock (lock_) {
                translateCacheTable_.Add(tc);
            }
        }

        /// <summary>
        /// Runs on each application update and removes entries unused for 20 or more frames; at
        /// frame 100 an entry last used at 80 goes and one used at 81 stays. The loop runs
        /// backwards so RemoveAt does not skip entries.
        /// </summary>
        static internal void RemoveExpiredTranslateCache(object sender, EventArgs e) {
            lock (lock_) {
                int frame = IApplication.GetCurrentApp().GetTotalFrames();
                for (int i = translateCacheTable_.Count - 1; i >= 0; i--) {
                    if (frame - translateCacheTable_[i].frame_ >= 20) {
                        translateCacheTable_.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Guards translateCacheTable_; every read or change of that list in the class happens
        /// under this lock.
        /// </summary>
        static object lock_ = new object();

        #endregion
    }
}
