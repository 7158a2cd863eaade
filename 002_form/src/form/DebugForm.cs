/*
 * A debug menu form that edits save values, unlocks data tables and grants cars, parts, items and
 * skills. Init builds the lookup lists from apdat_ (sorted car lists, a parts table, gifts,
 * characters, course stage counts) and loads car lamp images. Each frame Update reads the keys,
 * moves select_ and scrollValue_ in a list or select2_ in a picker, then applies the chosen row,
 * and Draw paints whatever GetRows returns for the current state_. ChangeState switches state_ and
 * keeps the main-list cursor while a sub-list is open. Finish applies the rank added here and
 * restamps the time kept in the save.
 */
using System.Collections.Generic;
using bririlin.unity.ui;
using bririlin.unity.util;

namespace form
{
	public class DebugForm : MyFormBase {
		/// <summary>
		/// Cursor row of the main list or of an open sub-list; touch input reads and writes it
		/// through the 0x00020000 touch value.
		/// </summary>
		private int select_ = 0;
		private const int STATE_MAIN = 0;
		private const int STATE_CHARA = 1;
		private const int STATE_BODY = 2;
		private const int STATE_CAR = 3;
		private const int STATE_CHARA2 = 4;
		private const int STATE_COURSE = 5;
		private const int STATE_PARTS = 6;
		private const int STATE_TERRAIN = 7;
		private const int STATE_SKILL = 8;
		private const int STATE_CAR_REINFORCE = 9;
		private const int STATE_PARTS_REINFORCE = 10;
		private const int STATE_MAKEATLAS = 11;
		private const int STATE_LIMITED_LOTTERY = 12;
		private const int STATE_SRANK_CAR = 13;
		/// <summary>
		/// Besides naming a state, this value 14 is the row pitch that Draw and GetScrollShowMax
		/// use.
		/// </summary>
		private const int STATE_CAR_CHECK = 14;
		private const int STATE_GIFT = 15;
		private const int STATE_CHARA_LVUP = 16;
		/// <summary>
		/// One of the STATE_ values. Only ChangeState sets it, so cursor backup and restore always
		/// happen.
		/// </summary>
		private int state_ = 0;
		private int frame_ = 0;
		private int chara_ = 0;
		private int car_ = 0;
		private int[] charaList_;
		private int[] headList_;
		private int[] bodyList_;
		private int[] carList_;
		private int[] driverList_;
		/// <summary>
		/// Frames left to show text_. ShowText sets it to 20, Update counts it down, and Draw
		/// prints text_ while it is above 0.
		/// </summary>
		public int wait_ = 0;
		/// <summary>
		/// Index of the first visible row in a list state. Update keeps select_ inside the visible
		/// window.
		/// </summary>
		private int scrollValue_ = 0;
		/// <summary>
		/// Picker cursor in non-list states. It is reset to 0 on each ChangeState and wraps with
		/// Step.
		/// </summary>
		private int select2_ = 0;
		private bool all_ = false;
		private int keyWait_ = 0;
		private int headIndex_ = 0;
		private int bodyIndex_ = 0;
		private int color_ = 0;
		private int tire_ = 0;
		private int grade_ = 0;
		private bool lamp_ = false;
		private bool brake_ = false;
		private bool damage_ = false;
		private int driver_ = 1;
		private int courseIndex_ = 0;
		private int stageIndex_ = 0;
		/// <summary>
		/// Pairs of (course id, stage count) filled by Init's scan of course00..course99. The
		/// COURSE sub-list shows them.
		/// </summary>
		private List<KeyValuePair<int, int>> courses_ = new List<KeyValuePair<int, int>>();
		private int weatherIndex_ = 0;
		private int timezoneIndex_ = 1;
		private int soundBGM_ = 0;
		private int soundSE_ = 0;
		private int getCarIndex_ = 0;
		/// <summary>
		/// Pages of 4 slots. Each slot is {part id, variant 0 or 1}, and an unused slot has id -1,
		/// which GetNames skips.
		/// </summary>
		private int[][][] partsTable_;
		/// <summary>
		/// Main-list scroll and cursor saved on entering the PARTS, COURSE or SKILL list and
		/// restored on leaving it.
		/// </summary>
		private int backupScroll_;
		private int backupSelect_;
		/// <summary>
		/// Static, so the mode outlives this form. Row 47 cycles it 0, 1, 2 and the row shows it as
		/// 1/3..3/3.
		/// </summary>
		public static int offscreenMode_ = 0;
		private Image[] imgCircuits_;
		private data.CircuitData[] circuits_;
		private int circuitHeight_;
		private int circuitCourse_ = -1;
		
		private int terrainPointX_ = 0;
		private int terrainPointY_ = 0;
		
		private data.SkillData[] mecSKillList_;
		private int mecSkillIndex_;
		private data.SkillData[] skillList_;
		private game.Car[] reinforceCarList_;
		private game.Parts[] reinforcePartsList_;
		private int reinforceIndex_;
		private int[] reinforceSpecks_;
		private data.Character[] lvupCharas_;
		private int lvupIndex_;
		
		private data.RankBonusData[] rankBonusList_;
		private int rankBonusIndex_;
		
		private string[][] makeAtlasList_;
		private int makeAtlasCount_;
		
		private string circuitAudiences_ = "";
		
		/// <summary>
		/// Rank increase pending in this form. Row 9 shows the save rank plus this value, and
		/// Finish passes it to RankUp.
		/// </summary>
		private int addRank_ = 0;
		
		private data.LimitedLotteryData[] limitedLottery_;
		/// <summary>
		/// Enabled lottery ids as they are, then 1000 plus the id of each item with a sale start,
		/// then 2000 plus the id of each entry with an entry start. Item 5 is stored as 1005.
		/// </summary>
		private List<int> limitedContents_;
		
		public int[] srankCarList_;
		public string text_ = "";
		private string keyValue_ = "";
		
		private int talkIndex_;
		private int newsIndex_;
		private int evtIndex_;
		private int charaIndex_;
		private int[] charactersA_;
		private int[] charactersB_;
		private int[] circuitList_;
		private int popupIndex_;
		/// <summary>
		/// One DataPack per item, per part and per car, in that order. The GIFT picker indexes it
		/// with select2_.
		/// </summary>
		private List<game.DataPack> gifts_ = new List<game.DataPack>();
		
		public DebugForm() : base(6) {
		}
		
		/// <summary>
		/// Row 81 steps through these templates with popupIndex_ and passes the chosen one, through
		/// LT, to AddPopupMessage.
		/// </summary>
		private string[] POPUPMESSAGES = new string[]
	   {
		   "<co=3c64c8><0></co>から対戦を申し込まれました!!",
		   "新しいレースが追加されました",
		   "『<co=0000c8><0></co>』が研究出来ます",
		   "『<co=0000c8><0></co>』を新発売!!",
		   "『<co=0000c8><0></co>』を入荷",
		   "<co=3c64c8><0></co>を<co=3c64c8><1>個</co>採卵しました",
		   "今日の持込金<co=0000c8><0></co>を振り込みました",
		   "明日は<co=000080><0></co>選手の契約更新",
		   "明日は所属ドライバー<0>名の契約更新です",
		   "<co=3c64c8><0></co>の進化を中止しました",
		   "<co=0000c8><0></co>で<1>位でした",
		   "<co=0000c8><0></co>をﾘﾀｲｱしました",
		   "<co=000080><0></co>の修理を指示しました",
		   "<co=3c64c8><0></co>のｱｯﾌﾟｸﾞﾚｰﾄﾞを開始",
		   "ﾒｶﾆｯｸの教育を開始します",
		   "倉庫外の持ち物が破棄されました…",
		   "<co=3c64c8><0></co>が完成しました",
		   "<co=3c64c8><0></co>と引っ越し費用を復旧"
	   };
		/// <summary>
		/// Rebuilds the main rows as {label, value} pairs on every call; Update and Draw both call
		/// it each frame. A row's index is the select_ value its case in Update handles, so
		/// inserting a row shifts every later case. With Config.PTW only one row exists.
		/// </summary>
		internal string[][] GetText() {
			// Only entries 2, 4 and 5 of the calendar array are shown.
			int[] cal = apdat_.GetCalendar(main.AppData.GetTimeMillis(), false);
			string[] atlasLevel = { "無し", "低", "中", "高" };
			if (bririlin.common.cfg.Config.PTW)
			{
				return new string[][]{
					new string[]{ "経過時間(+1h)", cal[2]+"日"+cal[4]+"時"+cal[5]+"分" },
				};
			}
			// Values come from live fields, so a change made on Return appears on the next frame
			// without any refresh.
			return new string[][]{
				/*00*/ new string[]{ "経過時間(+1h)", cal[2]+"日"+cal[4]+"時"+cal[5]+"分" },
				/*01*/ new string[]{ "経過時間(+1d)", cal[2]+"日"+cal[4]+"時"+cal[5]+"分" },
				/*02*/ new string[]{ "資金", string.Empty + main.AppData.CommaSeparate(apdat_.save_.lngs[0]) + " G" },
				/*03*/ new string[]{ "研究データ", string.Empty + apdat_.save_.ints[21] + " P" },
				/*04*/ new string[]{ "メダル", string.Empty + apdat_.GetMedal() + " 枚" },
				/*05*/ new string[]{ "ピース", string.Empty + apdat_.save_.ints[150] + " 枚" },
				/*06*/ new string[]{ "ガンボル", string.Empty + apdat_.save_.ints[153] + " 匹" },
				/*07*/ new string[]{ "年", string.Empty + (apdat_.save_.ints[0] + 1) + " 年" },
				/*08*/ new string[]{ "月", string.Empty + (apdat_.save_.ints[1] + 1) + " 月" },
				/*09*/ new string[]{ "ランク", string.Empty + (apdat_.save_.ints[53] + addRank_) },
				/*10*/ new string[]{ "ﾗﾝｸﾎﾞｰﾅｽ", string.Empty + MyFormBase.Format(rankBonusIndex_ + 1, 2) + "/" + rankBonusList_.Length + " ID[" + MyFormBase.Format(rankBonusList_[rankBonusIndex_].id_, 2) + "] " + (rankBonusList_[rankBonusIndex_].state_ == 1 ? "○" : "－") },
				new string[]{ "ｱﾄﾗｽLv", string.Empty + atlasLevel[apdat_.save_.ints[113]] },
				new string[]{ "ﾌﾚｰﾑﾚｰﾄ", string.Empty + apdat_.save_.ints[116] },
				new string[]{ "描画", string.Empty + (apdat_.save_.ints[117] == 0 ? "ON" : "OFF") },
				new string[]{ "更新", string.Empty + (apdat_.save_.ints[118] == 0 ? "ON" : "OFF") },
				new string[]{ "ﾚﾝﾀﾞﾘﾝｸﾞ", string.Empty + (apdat_.save_.ints[119] == 0 ? "ON" : "OFF") },
				new string[]{ "スタンド", apdat_.chipModels_[5].Check(32768) ? "static" : "dynamic" },
				new string[]{ "ﾊﾞﾅﾅ", string.Empty + apdat_.itemData_[200].GetStock() + "個" },
				new string[]{ "車GET", MyFormBase.Format(getCarIndex_ + 1, 2) + "/" + carList_.Length + " " + apdat_.carData_[carList_[getCarIndex_]].name_ },
				new string[]{ "ﾒｶﾆｯｸｽｷﾙ", MyFormBase.Format(mecSkillIndex_ + 1, 2) + "/" + mecSKillList_.Length + " " + mecSKillList_[mecSkillIndex_].name_ },
				new string[]{ "フラグALL", string.Empty },
				new string[]{ "車種ALL", string.Empty },
				new string[]{ "パーツALL", string.Empty },
				new string[]{ "ｴﾝﾄﾘｰALL", string.Empty },
				new string[]{ "ｽﾎﾟﾝｻｰALL", string.Empty },
				new string[]{ "建築ALL", string.Empty },
				new string[]{ "ﾗｲｾﾝｽALL", string.Empty },
				new string[]{ "駆動方式ALL", string.Empty },
				new string[]{ "ﾃｸﾉﾛｼﾞｰALL", string.Empty },
				new string[]{ "ｷｬﾗｸﾀ確認", string.Empty },
				new string[]{ "車確認", string.Empty },
				new string[]{ "ﾏｼﾝ強化", string.Empty },
				new string[]{ "ｱｲﾃﾑ追加", string.Empty },
				new string[]{ "ｺｰｽ確認", string.Empty },
				new string[]{ "宅配便", string.Empty },
				new string[]{ "満ﾀﾝ", string.Empty },
				new string[]{ "ﾊﾟｰﾂ情報", string.Empty },
				new string[]{ "地形ﾁｪｯｸ", string.Empty },
				new string[]{ "権利証", string.Empty },
				new string[]{ "引っ越し", string.Empty },
				new string[]{ "敷地・超拡大", string.Empty },
				new string[]{ "ｽｷﾙﾃﾞﾊﾞｯｸﾞ", string.Empty },
				new string[]{ "ﾚｰｽを優勝済みに", string.Empty },
				new string[]{ "車にﾀﾞﾒｰｼﾞを与える", string.Empty },
				new string[]{ "進化可能に", string.Empty },
				new string[]{ "ﾊﾟｰﾂのｸﾞﾚｰﾄﾞｱｯﾌﾟ", string.Empty },
				new string[]{ "ﾗｲｾﾝｽの獲得", string.Empty },
				new string[]{ "ｵﾌｽｸﾘｰﾝﾃｽﾄ", (offscreenMode_ + 1)+"/3" },
				new string[]{ "オーブ増加", string.Empty },
				new string[]{ "車強化", string.Empty },
				new string[]{ "車超強化", string.Empty },
				new string[]{ "パーツ強化", string.Empty },
				new string[]{ "ｻｰｷｯﾄ情報の出力", string.Empty },
				new string[]{ "ｻｰｷｯﾄのｱﾄﾗｽﾋﾝﾄ出力", string.Empty },
				new string[]{ "ちんどん屋", string.Empty },
				new string[]{ "カイロくん像", string.Empty },
				new string[]{ "上級グランプリテスト", string.Empty },
				new string[]{ "限定コンテンツ確認", string.Empty },
				new string[]{ "Sランクカー", string.Empty },
				new string[]{ "車破損チェック", string.Empty },
				new string[]{ "補償コード", string.Empty },
				new string[]{ "キャラLVUP", string.Empty },
				new string[]{ "LTﾁｪｯｸ 会話", string.Empty + (talkIndex_+1) + "/" + main.AppData.talks_.Length },
				new string[]{ "LTﾁｪｯｸ ﾆｭｰｽ", string.Empty + (newsIndex_+1) + "/" + apdat_.newsTexts_.Length },
				new string[]{ "LTﾁｪｯｸ ｲﾍﾞﾝﾄﾒｯｾｰｼﾞ", string.Empty + (evtIndex_+1) + "/" + apdat_.eventMsgs_.Length },
				new string[]{ "LTﾁｪｯｸ ｷｬﾗｸﾀ.A", string.Empty },
				new string[]{ "LTﾁｪｯｸ ｷｬﾗｸﾀ.B", string.Empty + (charaIndex_+1) + "/" + charactersB_.Length + " " + (charactersB_.Length == 0 ? "" : apdat_.characters_[charactersB_[charaIndex_]].name_) },
				new string[]{ "LTﾁｪｯｸ 車種", string.Empty },
				new string[]{ "LTﾁｪｯｸ ﾎﾞﾃﾞｨｽﾀｲﾙ", string.Empty },
				new string[]{ "LTﾁｪｯｸ 给一堆零件啥的", string.Empty },
				new string[]{ "LTﾁｪｯｸ ｱｲﾃﾑ", string.Empty },
				new string[]{ "LTﾁｪｯｸ 限定くじ", string.Empty },
				new string[]{ "LTﾁｪｯｸ 駆動方式", string.Empty },
				new string[]{ "LTﾁｪｯｸ ライセンス", string.Empty },
				new string[]{ "LTﾁｪｯｸ レース", string.Empty },
				new string[]{ "LTﾁｪｯｸ サーキット", string.Empty },
				new string[]{ "LTﾁｪｯｸ チップ", string.Empty },
				new string[]{ "LTﾁｪｯｸ ヒント", string.Empty },
				new string[]{ "LTﾁｪｯｸ ﾃｸﾉﾛｼﾞｰ", string.Empty },
				new string[]{ "LTﾁｪｯｸ PHASE_STR", string.Empty },
				new string[]{ "LTﾁｪｯｸ FUKIDASHITEXT", string.Empty },
				new string[]{ "LTﾁｪｯｸ ポップアップ", string.Empty + (popupIndex_+1) + "/" + POPUPMESSAGES.Length },
				new string[]{ "LTﾁｪｯｸ スポンサー", string.Empty },
			};
		}

		/// <summary>
		/// Must run before Update or Draw: GetText indexes rankBonusList_, carList_, mecSKillList_
		/// and charactersB_, which are only built here. Returns true once every list is built.
		/// </summary>
		public override bool Init() {
			JarInflater jar;
			base.Init();
			canvas_.DecideKeyState();
			
			// The right soft label, index 3, is the one Update checks for the back action.
			SetSoftLabel(main.AppData.softLabels_[0], main.AppData.softLabels_[3], null, null);
			
			state_ = STATE_MAIN;
			
			// charaList_ starts with character 39, then adds every non-null character without flag
			// bit 8.
			java.util.Vector v = new java.util.Vector();
			v.AddElement(new java.lang.JInteger(39));
			for (int i = 0; i < apdat_.characters_.Length; i++) {
				data.Character c = apdat_.characters_[i];
				if (c == null || c.Check(1 << 8) == true) continue;
				v.AddElement(new java.lang.JInteger(i));
			}
			charaList_ = apdat_.IntegerVectorToIntAry(v);
			
			v = new java.util.Vector();
			for (int i = 0; i < apdat_.characters_.Length; i++) {
				data.Character c = apdat_.characters_[i];
				if (c == null || c.Check(1 << 2) == false) continue;
				v.AddElement(new java.lang.JInteger(i));
			}
			// driverList_ holds every non-null character with flag bit 2.
			driverList_ = apdat_.IntegerVectorToIntAry(v);
			
			bool[] isBody = new bool[256];
			bool[] isHead = new bool[256];
			v = new java.util.Vector();
			for (int i = 0; i < isHead.Length; i++) {
				if (isHead[i] == true) v.AddElement(new java.lang.JInteger(i));
			}
			headList_ = apdat_.IntegerVectorToIntAry(v);
			
			v = new java.util.Vector();
			for (int i = 0; i < isBody.Length; i++) {
				if (isBody[i] == true) v.AddElement(new java.lang.JInteger(i));
			}
			bodyList_ = apdat_.IntegerVectorToIntAry(v);
			
			v = new java.util.Vector();
			for (int i = 0; i < apdat_.carData_.Length; i++) {
				if (apdat_.carData_[i] == null) continue;
				v.AddElement(new java.lang.JInteger(i));
			}
			// carList_ holds the index of each non-null car data entry.
			carList_ = apdat_.IntegerVectorToIntAry(v);
			
			// Bubble sort by sort_, ascending. A swap needs a strictly greater key, so cars with
			// equal sort_ keep their index order. For sorts {5, 2, 2} the order becomes 2, 2, 5,
			// with the first 2 still first.
			for (int i = 0; i < carList_.Length - 1; i++) {
				for (int j = carList_.Length - 1; j > i; j--) {
					if (apdat_.carData_[carList_[j - 1]].sort_ > apdat_.carData_[carList_[j]].sort_) {
						int t = carList_[j - 1];
						carList_[j - 1] = carList_[j];
						carList_[j] = t;
					}
				}
			}
			
			v = new java.util.Vector();
			for (int i = 0; i < apdat_.carData_.Length; i++) {
				if (apdat_.carData_[i] == null) continue;
				data.CarData cd = apdat_.carData_[i];
				// S-rank cars are lottery cars with flag bit 10. They are sorted by sort_ in the
				// same way as carList_.
				if (cd.isLottery_ && cd.Check(1 << 10)) v.AddElement(new java.lang.JInteger(i));
			}
			srankCarList_ = apdat_.IntegerVectorToIntAry(v);
			
			for (int i = 0; i < srankCarList_.Length - 1; i++) {
				for (int j = srankCarList_.Length - 1; j > i; j--) {
					if (apdat_.carData_[srankCarList_[j - 1]].sort_ > apdat_.carData_[srankCarList_[j]].sort_) {
						int t = srankCarList_[j - 1];
						srankCarList_[j - 1] = srankCarList_[j];
						srankCarList_[j] = t;
					}
				}
			}
			
			// Row 19 cycles through these three fixed skill entries.
			mecSKillList_ = new data.SkillData[]{
				apdat_.skillData_[113],
				apdat_.skillData_[116],
				apdat_.skillData_[117],
			};
			
			// Keeps skills of type 1 with a non-zero learners_ for the SKILL sub-list.
			List<data.SkillData> skills = new List<data.SkillData>();
			foreach (data.SkillData item in apdat_.skillData_) {
				if (item == null) continue;
				if (item.type_ != 1) continue;
				if (item.learners_ == 0) continue;
				skills.Add(item);
			}
			skillList_ = skills.ToArray();
			
			// Queues a Human for each listed character in each of 9 colors (0..8), then the
			// pending updateResourceHumans_, and hands them all to UpdateResource in one call.
			java.util.Vector machinKit = new java.util.Vector();
			for (int i = 0; i < charaList_.Length; i++) {
				for (int j = 0; j < 9; j++) {
					game.Human h = new game.Human(0, charaList_[i]);
					h.team_ = 0;
					h.color_ = j;
					machinKit.AddElement(h);
				}
			}
			for (int i = 0; i < apdat_.updateResourceHumans_.Size(); i++) {
				machinKit.AddElement(apdat_.updateResourceHumans_.ElementAt(i));
			}
			apdat_.UpdateResource(machinKit);
			
			soundBGM_ = 0;
			soundSE_ = 0;
			
			long now = main.AppData.GetTimeMillis();
			// Adds the milliseconds since the stamp in lngs[6] to lngs[7] and restamps lngs[6].
			// Finish restamps again, so the time spent in this form is not added later.
			apdat_.save_.lngs[7] += (now - apdat_.save_.lngs[6]);
			apdat_.save_.lngs[6] = now;
			
			List<data.PartsData> totalParts = new List<data.PartsData>();
			foreach(data.PartsData item in apdat_.partsData_){
				if (item != null) totalParts.Add(item);
			}
			int PAGE_SIZE = 4;
			// Two slots per part, rounded up to whole pages. With 5 parts there are 10 slots and
			// (10 + 3) / 4 = 3 pages, and the last page keeps 2 empty slots.
			int PARTS_NUM = (totalParts.Count * 2 + PAGE_SIZE - 1) / PAGE_SIZE;
			partsTable_ = new int[PARTS_NUM][][];
			for (int i = 0; i < partsTable_.Length; i++) {
				partsTable_[i] = new int[PAGE_SIZE][];
				for (int j = 0; j < partsTable_[i].Length; j++) {
					partsTable_[i][j] = new int[]{ -1, 0 };
				}
			}
			
			// counter runs over all slots across pages. Slot 5 is page 1, index 1.
			for(int i = 0, counter = 0; i < totalParts.Count; i++){
				for(int j = 0; j < 2; j++){
					int page = counter / PAGE_SIZE;
					int index = counter % PAGE_SIZE;
					partsTable_[page][index][0] = totalParts[i].id_;
					partsTable_[page][index][1] = j;
					++counter;
				}
			}

			List<data.LimitedLotteryData> lls = new List<data.LimitedLotteryData>();
			foreach (data.LimitedLotteryData item in apdat_.limitedLotData_) {
				if (item != null && item.IsEnable()) lls.Add(item);
			}
			limitedLottery_ = lls.ToArray();
			// Sorts the array by sort_ ascending. lls is not reordered, so limitedContents_ below
			// follows data order.
			ArrayUtil.Sort<data.LimitedLotteryData>(limitedLottery_, new ArrayUtil.CompareMethod<data.LimitedLotteryData>(delegate(data.LimitedLotteryData x, data.LimitedLotteryData y) {
				return x.sort_ - y.sort_;
			}), (ArrayUtil.ChangeMethod)null);
			limitedContents_ = new List<int>();
			foreach (data.LimitedLotteryData item in lls)
			{
				limitedContents_.Add(item.id_);
			}
			foreach (data.ItemData ild in apdat_.itemData_)
			{
				if (ild != null && ild.saleStart_ != -1) limitedContents_.Add(1000 + ild.id_);
			}
			foreach (data.EntryData ed in apdat_.entryData_)
			{
				if (ed != null && ed.entryStart_ != -1) limitedContents_.Add(2000 + ed.id_);
			}
			
			// The lottery resource is loaded once and kept on apdat_ for later openings.
			if (apdat_.resLottery_ == null) {
				apdat_.resLottery_ = new ResourceManager(null, null, null, null, null, null, null).SetRecordNameBits(0);
				apdat_.resLottery_.Load(bririlin.unity.io.RecordStore.ReadRecord(1, 24), 3);
			}
			
			circuitCourse_ = -1;
			
			// For each car with a lamp id, loads carNN.png and carNNb.png (id padded to two
			// digits) unless already cached, plus the optional optimize data that
			// Image.GetOptionFile names.
			jar = new JarInflater(bririlin.unity.io.RecordStore.ReadRecord(1, 27));
			foreach (data.CarData cd in apdat_.carData_) {
				if (cd == null) continue;
				
				int id = cd.lamp_;
				if (id == -1) continue;
				
				if (apdat_.imgCarLamp_[id] == null) {
					string file = "car"+StringUtil.FormatString(""+id, 2, '0')+".png";
					// This continue also skips the b.png load for this car when the plain file is
					// absent.
					if (jar.Exist(file) == false) continue;
					byte[] bytes = jar.GetData(file);
					apdat_.imgCarLamp_[id] = Image.Load(bytes, Image.Format.Default, Image.Filter.Default);
					if (apdat_.imgCarLamp_[id] != null && jar.Exist(Image.GetOptionFile(file)) == true) {
						apdat_.imgCarLamp_[id].LoadOptimize(jar.GetData(Image.GetOptionFile(file)), null);
					}
				}
				if (apdat_.imgBreakeLamp_[id] == null) {
					string file = "car"+StringUtil.FormatString(""+id, 2, '0')+"b.png";
					if (jar.Exist(file) == false) continue;
					byte[] bytes = jar.GetData(file);
					apdat_.imgBreakeLamp_[id] = Image.Load(bytes, Image.Format.Default, Image.Filter.Default);
					if (apdat_.imgBreakeLamp_[id] != null && jar.Exist(Image.GetOptionFile(file)) == true) {
						apdat_.imgBreakeLamp_[id].LoadOptimize(jar.GetData(Image.GetOptionFile(file)), null);
					}
				}
			}
			jar.Close();
			
			List<data.RankBonusData> bonuses = new List<data.RankBonusData>();
			foreach (data.RankBonusData item in apdat_.rankBonusData_) {
				if (item == null) continue;
				// Drops bonuses whose bonus, sales and both script arrays are all empty.
				if (item.bonus_.Length <= 0 && item.sales_.Length <= 0 && item.script1_.Length <= 0 && item.script2_.Length <= 0) continue;
				bonuses.Add(item);
			}
			rankBonusList_ = bonuses.ToArray();
			
			{
				bririlin.unity.io.RecordStore rs = null;
				try {
					rs = bririlin.unity.io.RecordStore.OpenRecordStore(1);
					
					// The course scan runs on the UI thread. The finally block closes the jar and
					// the record store even if the scan throws.
					jar = new JarInflater("map");
					bririlin.unity.ui.IApplication.GetCurrentApp().RunOnUiThread(new System.Threading.ThreadStart(delegate() {
						for (int courseId = 0; courseId < 100; courseId++) {
							string courseFile = "course"+StringUtil.FormatString(java.lang.JString.ValueOf(courseId), 2, '0')+".mab";
							if (jar.Exist(courseFile) == false) continue;
							int numStages = game.map.Map.GetStagesNum(jar.GetData(courseFile));
							courses_.Add(new KeyValuePair<int, int>(courseId, numStages));
						}
					}), true);
				} finally {
					if (jar != null) {
						jar.Close();
					}
					// jar is nulled so the finally block does not close it a second time.
					jar = null;
					if (rs != null) {
					   rs.CloseRecordStore();
					}
					rs = null;
				}
			}

			List<int> lst = new List<int>();
			foreach (data.Character c in apdat_.characters_) {
				if (c != null && c.Check(1 << 4)) lst.Add(c.id_);
			}
			charactersA_ = lst.ToArray();
			lst = new List<int>();
			foreach (data.Character c in apdat_.characters_) {
				// Group B: characters without flag bit 4 whose name contains at least one ASCII
				// letter.
				if (c != null && c.Check(1 << 4) == false && c.name_ != null && System.Text.RegularExpressions.Regex.IsMatch(c.name_, "[a-zA-Z]"))
					lst.Add(c.id_);
			}
			charactersB_ = lst.ToArray();
			lst = new List<int>();
			foreach (data.CircuitData circuit in apdat_.circuitData_) {
				if (circuit != null) lst.Add(circuit.id_);
			}
			circuitList_ = lst.ToArray();

			foreach (data.ItemData item in apdat_.itemData_) {
				if (item != null) gifts_.Add(new game.DataPack(item));
			}
			foreach (data.PartsData parts in apdat_.partsData_) {
				if (parts != null) gifts_.Add(new game.DataPack(new game.Parts(parts, null)));
			}
			foreach (data.CarData car in apdat_.carData_) {
				if (car != null) gifts_.Add(new game.DataPack(new game.CarKit(new game.Car(0, 0, car.id_))));
			}
			
			List<data.Character> lvUpCharas = new List<data.Character>();
			// Collects each group's driver, if it has one, followed by its mechanics, found by the
			// character index stored in mechanic_.
			foreach (game.Group group in apdat_.groups_) {
				if (group == null) continue;
				data.Character chara = group.GetDriver();
				if (chara != null) lvUpCharas.Add(chara);
				for (int i = 0; i < group.mechanic_.Size(); i++) {
					int mi = ((java.lang.JInteger)group.mechanic_.ElementAt(i)).IntValue();
					chara = apdat_.characters_[mi];
					lvUpCharas.Add(chara);
				}
			}
			lvupCharas_ = lvUpCharas.ToArray();
			
			return true;
		}
		
		/// <summary>
		/// Runs each frame. Returns Pop() when back is pressed in the main list and true otherwise.
		/// </summary>
		public override bool Update() {
			base.Update();
			// The grounds set their own labels after pushing this form; 戻る is kept on the right.
			SetSoftLabel(main.AppData.softLabels_[0], main.AppData.softLabels_[3], null, null);
			if (wait_ > 0) wait_--;
			// GetText, and GetNames when not in the main state, are rebuilt every frame so that
			// count matches what Draw shows.
			bool list = IsList();
			string[] names = state_ == STATE_MAIN ? null : GetNames();
			int count = names == null ? GetText().Length : names.Length;
			// Lists move the cursor (select_) and scroll, an empty one stays at 0; the other states
			// pick from their list with left and right (select2_).
			if (list && count > 0) {
				if (canvas_.CheckKeyRepeat(Canvas.KEY_UP)) select_ = Step(select_, -1, count);
				else if (canvas_.CheckKeyRepeat(Canvas.KEY_DOWN)) select_ = Step(select_, 1, count);
				// Scrolls just enough to keep the cursor visible. With 15 visible rows, moving
				// select_ from 14 to 15 raises scrollValue_ from 0 to 1.
				if (select_ >= scrollValue_ + GetScrollShowMax()) scrollValue_ = select_ - GetScrollShowMax() + 1;
				if (select_ < scrollValue_) scrollValue_ = select_;
			}
			int add = canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT) ? 1 : canvas_.CheckKeyRepeat(Canvas.KEY_LEFT) ? -1 : 0;
			bool decide = canvas_.CheckKeyPulse(Canvas.KEY_SELECT);
			// 戻る: a sub-list returns to the main list, the main list leaves the form.
			if (apdat_.IsPushSoftLabel(3)) {
				// Pop leaves this form and Finish applies addRank_. From a sub-state, back only
				// returns to the main list.
				if (state_ == STATE_MAIN) return Pop();
				ChangeState(STATE_MAIN);
				return true;
			}
			if (state_ != STATE_MAIN) {
				// An empty list returns here before Step can divide by a zero count.
				if (names.Length == 0) return true;
				// Pickers step select2_ with left and right. List sub-states leave it at 0.
				if (!list) select2_ = Step(select2_, add, names.Length);
				if (!decide) return true;
				// Only the S-rank, level-up and gift states act on Return. The car picker and the
				// list sub-states only browse.
				if (state_ == STATE_SRANK_CAR) game.Store.GetInstance().Add(new game.CarKit(new game.Car(0, 0, srankCarList_[select2_])));
				if (state_ == STATE_CHARA_LVUP) lvupCharas_[select2_].LevelUp();
				if (state_ == STATE_GIFT) {
					game.DataPack pack = gifts_[select2_];
					// Items are granted one at a time. Parts and cars are granted as new objects
					// built from the stored data.
					if (pack.type_ == game.DataPack.TYPE_ITEM_DATA) game.Store.GetInstance().Add(pack.Get<data.ItemData>(), 1);
					else if (pack.type_ == game.DataPack.TYPE_PARTS) game.Store.GetInstance().Add(new game.Parts(pack.Get<game.Parts>().GetData(), null));
					else if (pack.type_ == game.DataPack.TYPE_CARKIT) game.Store.GetInstance().Add(new game.CarKit(new game.Car(0, 0, pack.Get<game.CarKit>().GetData().id_)));
				}
				return true;
			}
			// Left and right step the rows that pick from a list; every row applies on Return.
			bool pick = select_ == 10 || select_ == 18 || select_ == 19 || (select_ >= 62 && select_ <= 64) || select_ == 66 || select_ == 81;
			// Left and right act only on picker rows. On any other row only Return does anything,
			// and rows without a case here do nothing.
			if (!decide && (add == 0 || !pick)) return true;
			switch (select_) {
			// Moves time forward by adding milliseconds to lngs[3]: one hour for row 0, one day
			// for row 1.
			case 0: apdat_.save_.lngs[3] += 60 * 60 * 1000L; break;
			case 1: apdat_.save_.lngs[3] += 24 * 60 * 60 * 1000L; break;
			case 2: apdat_.AddMoney(1000000); break;
			case 3: apdat_.AddResearch(100); break;
			case 4: apdat_.AddMedal(100); break;
			case 5: apdat_.save_.ints[150] += 10; break;
			case 6: apdat_.save_.ints[153] += 10; break;
			case 7: apdat_.save_.ints[0]++; break;
			// Month wraps from 11 back to 0; row 8 shows it as 1..12.
			case 8: apdat_.save_.ints[1] = (apdat_.save_.ints[1] + 1) % 12; break;
			case 9: addRank_++; break;
			case 10:
				// Left and right choose a bonus. Return flips its state between 0 and 1, shown as
				// ○ when it is 1.
				if (add != 0) rankBonusIndex_ = Step(rankBonusIndex_, add, rankBonusList_.Length);
				else rankBonusList_[rankBonusIndex_].ChangeState(1 - rankBonusList_[rankBonusIndex_].state_);
				break;
			case 11: apdat_.save_.ints[113] = (apdat_.save_.ints[113] + 1) % 4; break;
			// The argument is true whenever the stored frame rate is not 20.
			case 12: SetFrameRate(apdat_.save_.ints[116] != 20); break;
			// Rows 13, 14 and 15 flip ints[117], [118] and [119] between 0 (shown ON) and 1.
			case 13: case 14: case 15: apdat_.save_.ints[117 + select_ - 13] ^= 1; break;
			// Bit 32768 of chip model 5; row 16 shows static while the bit is set.
			case 16: apdat_.chipModels_[5].flag_ ^= 32768; break;
			case 17: game.Store.GetInstance().Add(apdat_.itemData_[200], 10); break;
			case 18:
				if (add != 0) getCarIndex_ = Step(getCarIndex_, add, carList_.Length);
				else game.Store.GetInstance().Add(new game.CarKit(new game.Car(0, 0, carList_[getCarIndex_])));
				break;
			case 19:
				// Return gives the chosen skill at level 0 to each mechanic that has it at -1.
				// Mechanics at 0 or higher keep their level.
				if (add != 0) mecSkillIndex_ = Step(mecSkillIndex_, add, mecSKillList_.Length);
				else foreach (data.Character c in apdat_.GetMechanics()) if (c.skillLevels_[mecSKillList_[mecSkillIndex_].id_] == -1) c.skillLevels_[mecSKillList_[mecSkillIndex_].id_] = 0;
				break;
			case 20: apdat_.On(-1); break;
			// Rows 21..28 raise every non-null entry still in state 0 to state 1. Row 27 sets
			// drive data to 1 directly.
			case 21: foreach (data.CarData d in apdat_.carData_) if (d != null && d.state_ == 0) d.ChangeState(1); break;
			case 22: foreach (data.PartsData d in apdat_.partsData_) if (d != null && d.state_ == 0) d.ChangeState(1); break;
			case 23: foreach (data.EntryData d in apdat_.entryData_) if (d != null && d.state_ == 0) d.ChangeState(1); break;
			case 24: foreach (data.SponsorData d in apdat_.sponsorData_) if (d != null && d.state_ == 0) d.ChangeState(1); break;
			case 25: foreach (data.ChipModel d in apdat_.chipModels_) if (d != null && d.state_ == 0) d.ChangeState(1); break;
			case 26: foreach (data.LicenseData d in apdat_.licenseData_) if (d != null && d.state_ == 0) d.ChangeState(1); break;
			case 27: foreach (data.DriveData d in apdat_.driveData_) if (d != null) d.state_ = 1; break;
			case 28: foreach (data.TechnologyData d in apdat_.technologyData_) if (d != null && d.state_ == 0) d.ChangeState(1); break;
			case 30: ChangeState(STATE_CAR); break;
			case 32: ChangeState(STATE_GIFT); break;
			case 33: ChangeState(STATE_COURSE); break;
			case 35:
				// Each resource is topped up by the gap to its maximum. At 30 of 100 fuel, 70 is
				// added.
				apdat_.AddFuel(apdat_.GetFuelMax() - apdat_.GetFuel());
				apdat_.AddNitro(apdat_.GetNitroMax() - apdat_.GetNitro());
				apdat_.AddGrain(apdat_.GetGrainMax() - apdat_.GetGrain());
				break;
			case 36: ChangeState(STATE_PARTS); break;
			case 39: apdat_.PushMovingDialog(); break;
			case 41: ChangeState(STATE_SKILL); break;
			case 47: offscreenMode_ = (offscreenMode_ + 1) % 3; break;
			case 58: ChangeState(STATE_SRANK_CAR); break;
			case 61: ChangeState(STATE_CHARA_LVUP); break;
			case 62:
				if (add != 0) talkIndex_ = Step(talkIndex_, add, main.AppData.talks_.Length);
				else ShowText(LT(main.AppData.talks_[talkIndex_]));
				break;
			case 63:
				if (add != 0) newsIndex_ = Step(newsIndex_, add, apdat_.newsTexts_.Length);
				else ShowText(LT(apdat_.newsTexts_[newsIndex_]));
				break;
			case 64:
				if (add != 0) evtIndex_ = Step(evtIndex_, add, apdat_.eventMsgs_.Length);
				else ShowText(LT(apdat_.eventMsgs_[evtIndex_]));
				break;
			case 66:
				// With an empty group B nothing happens, so Step never gets a count of 0.
				if (charactersB_.Length == 0) break;
				if (add != 0) charaIndex_ = Step(charaIndex_, add, charactersB_.Length);
				else ShowText(LT(apdat_.characters_[charactersB_[charaIndex_]].name_));
				break;
			case 81:
				if (add != 0) popupIndex_ = Step(popupIndex_, add, POPUPMESSAGES.Length);
				else apdat_.AddPopupMessage(0, LT(POPUPMESSAGES[popupIndex_]));
				break;
			}
			return true;
		}
		
		/// <summary>
		/// Paints the screen black, then the rows GetRows returns, then text_ at the bottom while
		/// wait_ runs.
		/// </summary>
		public override void Draw(Graphics g) {
			base.Draw(g);
			bool list = IsList();
			string[][] rows = GetRows();
			int w = view_.GetGameWidth();
			int h = view_.GetGameHeight();
			g.SetColor(0, 0, 0);
			g.FillRect(0, 0, w, h);
			// Pickers draw their single row from the top with no cursor mark.
			int top = list ? scrollValue_ : 0;
			for (int i = top; i < top + GetScrollShowMax() && i < rows.Length; i++) {
				// Rows start at y 10 and are 14 apart. The fourth visible row is at y 52.
				int y = 10 + (i - top) * STATE_CAR_CHECK;
				g.SetColor(255, 255, 255);
				if (list && i == select_) {
					g.SetColor(255, 255, 0);
					g.DrawString(">", 2, y);
				}
				g.DrawString(rows[i][0], 10, y);
				// Values are drawn at w - 4 with anchor flag 4, and labels at x 10.
				g.DrawString(rows[i][1], w - 4, y, 4);
			}
			if (wait_ > 0) {
				g.SetColor(255, 255, 255);
				// The message line sits 6 + 14 above the bottom edge, under the last row
				// GetScrollShowMax allows.
				g.DrawString(text_, 10, h - 6 - STATE_CAR_CHECK);
			}
		}
		
		// One step of add along a list of count, round from its end to its start and back.
		private static int Step(int index, int add, int count) {
			// Expects a positive count and an add of -1, 0 or 1. For index 0, add -1 and count 5,
			// (0 - 1 + 5) % 5 gives 4.
			return (index + add + count) % count;
		}
		
		// The main list and the sub-lists whose place ChangeState keeps; the other states pick.
		private bool IsList() {
			return state_ == STATE_MAIN || state_ == STATE_PARTS || state_ == STATE_COURSE || state_ == STATE_SKILL;
		}
		
		// The rows a state draws: the menu's, a sub-list's names, or the picked name of a picker.
		private string[][] GetRows() {
			if (state_ == STATE_MAIN) return GetText();
			string[] names = GetNames();
			if (!IsList()) {
				// A picker's label is the main row that select_ still points at, because
				// ChangeState does not reset select_ for pickers. The value reads as
				// position/total and name, or is empty when the list is empty.
				return new string[][]{ new string[]{ GetText()[select_][0], names.Length == 0 ? string.Empty : (select2_ + 1) + "/" + names.Length + " " + names[select2_] } };
			}
			string[][] rows = new string[names.Length][];
			for (int i = 0; i < names.Length; i++) rows[i] = new string[]{ names[i], string.Empty };
			return rows;
		}
		
		private string[] GetNames() {
			List<string> names = new List<string>();
			switch (state_) {
			case STATE_CAR: foreach (int i in carList_) names.Add(apdat_.carData_[i].name_); break;
			case STATE_SRANK_CAR: foreach (int i in srankCarList_) names.Add(apdat_.carData_[i].name_); break;
			case STATE_GIFT: foreach (game.DataPack p in gifts_) names.Add(p.GetName()); break;
			case STATE_CHARA_LVUP: foreach (data.Character c in lvupCharas_) names.Add(c.name_ + " Lv" + c.level_); break;
			case STATE_SKILL: foreach (data.SkillData s in skillList_) names.Add(s.name_); break;
			case STATE_COURSE: foreach (KeyValuePair<int, int> c in courses_) names.Add("course" + MyFormBase.Format(c.Key, 2, '0') + " " + c.Value); break;
			case STATE_PARTS:
				// Empty slots (id -1) are skipped. Each part appears twice, with suffix 0 and
				// suffix 1.
				foreach (int[][] page in partsTable_) foreach (int[] p in page) if (p[0] != -1) names.Add(apdat_.partsData_[p[0]].name_ + " " + p[1]);
				break;
			}
			return names.ToArray();
		}
		
		/// <summary>
		/// Draws each sprite of frame frame from resBody_'s seb[sebId]. Each sprite entry gives
		/// source index at 1, size at 2 and 3, source position at 4 and 5, and offset at 6 and 7.
		/// </summary>
		public void DrawChara(Graphics g, int x, int y, int sebId, int frame, int body, int head) {
			ResourceManager res = apdat_.resBody_;
			int[][] ary = res.seb[sebId].GetSprites(frame);
			for (int i = 0; i < ary.Length; i++) {
				int[] sprite = ary[i];
				Image[] img = res.img;
				int w = sprite[2];
				int h = sprite[3];
				int src = sprite[1];
				
				// A source of 0 takes image head from resHead_. A source of 10 or more takes a
				// body image. Negative sources and 1..9 are skipped.
				if (src < 0) continue;
				else if (src == 0) {
					img = apdat_.resHead_.img;
					src = head;
				}
				else if (src >= 10) {
					src = body;
					// A body below 100 is offset by 10. Body 3 draws resBody_ image 13, and body
					// 120 draws image 120.
					if (body < 100) {
						src = 10 + body;
					}
					else {
						src = body;
					}
				}
				else continue;
				g.DrawImage(img[src], x + sprite[6], y + sprite[7], w, h, sprite[4], sprite[5]);
			}
		}
		
		private void ChangeState(int state) {
			// Entering a list sub-state from another state saves the main cursor and starts the
			// list at its top.
			if ((state == STATE_PARTS && state_ != STATE_PARTS)
			 || (state == STATE_COURSE && state_ != STATE_COURSE)
			 || (state == STATE_SKILL && state_ != STATE_SKILL) ) {
				
				backupScroll_ = scrollValue_;
				backupSelect_ = select_;
				scrollValue_ = 0;
				select_ = 0;
			}
			// Only a return from one of these three lists restores the saved cursor. Other states
			// never changed select_.
			if ((state == STATE_MAIN && state_ == STATE_PARTS)
			 || (state == STATE_MAIN && state_ == STATE_COURSE)
			 || (state == STATE_MAIN && state_ == STATE_SKILL) ) {
				
				scrollValue_ = backupScroll_;
				select_ = backupSelect_;
			}
			state_ = state;
			
			// Every switch resets the picker cursor and clears any message shown.
			chara_ = 0;
			car_ = 0;
			driver_ = 0;
			select2_ = 0;
			grade_ = 0;
			wait_ = 0;
			
			if (state_ == STATE_COURSE) {
				courseIndex_ = 0;
				stageIndex_ = 0;
			}
		}
		
		private void ShowText(string str) {
			text_ = str;
			// Shown for 20 Update frames.
			wait_ = 20;
		}
		
		public override bool Resume() {
			return base.Resume();
		}
		
		public override bool Finish() {
			base.Finish();
			// Rank is applied once when the form closes, not on each press of row 9.
			if (addRank_ > 0) {
				apdat_.RankUp(addRank_);
			}
			if (imgCircuits_ != null) {
				for (int i = 0; i < imgCircuits_.Length; i++) {
					if (imgCircuits_[i] != null) imgCircuits_[i].Dispose();
				}
				imgCircuits_ = null;
			}
			
			// Restamps the time that Init accumulated from, so time spent in the form is not
			// counted again.
			apdat_.save_.lngs[6] = main.AppData.GetTimeMillis();
			return true;
		}
		
		public override bool CheckMainWindow() {
			return false;
		}
		
		private int GetScrollShowMax() {
			// Rows that fit between y 10 and the message line. A height of 240 gives (240 - 28) /
			// 14 = 15 rows.
			return (view_.GetGameHeight() - 10 - STATE_CAR_CHECK - 6 + 1 + 1) / STATE_CAR_CHECK;
		}
		
		public override int GetTouchValue(int type, int index) {
			// Only the high 16 bits choose the value, so 0x00020003 reads select_. Types this form
			// does not handle go to the base class.
			type &= ~0xffff;
			switch (type) {
			case 0x00020000:
				return select_;
			case 0x00150000:
				return select2_;
			case 0x001B0000:
				return stageIndex_;
			case 0x00040000:
				return scrollValue_;
			default:
				return base.GetTouchValue(type, index);
			}
		}
		public override void SetTouchValue(int type, int value) {
			// Writes use the same mapping as GetTouchValue. The value is stored without a range
			// check.
			type &= ~0xffff;
			switch (type) {
			case 0x00020000:
				select_ = value;
				break;
			case 0x00150000:
				select2_ = value;
				break;
			case 0x001B0000:
				stageIndex_ = value;
				break;
			case 0x00040000:
				scrollValue_ = value;
				break;
			default:
				base.SetTouchValue(type, value);
				break;
			}
		}

		public override bool OnTouchEvent(bririlin.unity.surface.TouchEvent e) {
			bririlin.unity.surface.TouchComponent comp = e.component;
			switch (comp.id) {
			// A touch on component 17 records its point in terrainPointX_ and terrainPointY_.
			// Every event then goes on to the base handler.
			case 17:
				terrainPointX_ = e.x;
				terrainPointY_ = e.y;
				break;
			default:
				break;
			}
			return base.OnTouchEvent(e);
		}
		
	}
}
