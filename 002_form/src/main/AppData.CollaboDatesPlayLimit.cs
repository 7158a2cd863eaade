/*
 * Gathers AppData helpers for collabo date windows, collabo race events, reward grants, save-time
 * upkeep and play and purchase limits for minors. Reward grants chain together: GetChipModel
 * stores the chip, may push dialog form 52, and then calls AddSlefItem with the same id. The
 * play-limit methods share static state. FCMfirstLoadDaatTime resets FCMPlayGameState to 0 and
 * then calls FCMGetData, which packs today's date into sysSave_.ints[29], may clear the counter in
 * ints[30], and sets the state. Money and report points are mirrored as XOR-masked static copies,
 * and CheckMyData writes these copies back into the save.
 */
using System;
using System.Text.RegularExpressions;
using data;
using form;
using game;
using bririlin.unity;
using bririlin.unity.form;
using bririlin.unity.ui;
using bririlin.unity.util;
using system;
using UnityEngine;
using UnityEngine.Purchasing;

namespace main
{
	public partial class AppData : SaveRecorder
	{
		/// <summary>
		/// Both outputs stay 0 unless the collabo matches and its launch argument (index 2 or 3) is
		/// exactly "on". The argument count is checked first, so GetArgument is never asked for an
		/// index past the end.
		/// </summary>
		public void GetCollaboDate(Collabos collabo, out long beginTime, out long endTime)
		{
		    var ks = BririlinService.GetInstance();
		    beginTime = 0L;
		    endTime = 0L;
		    if (collabo == Collabos.Funya && 2 < ks.GetArgumentsNum() && ks.GetArgument(2) == "on")
		    {
		        //フニャフニャ
		        beginTime = GetCalendarTime(2017, 12, 1 ,0 , 0 ,0, 0, false);
		        endTime = GetCalendarTime(2018, 1, 1 ,0 , 0 ,0, 0, false);
		    }
		    if (collabo == Collabos.Gumball && 3 < ks.GetArgumentsNum() && ks.GetArgument(3) == "on")
		    {
		        //ガムボール
		        beginTime = GetCalendarTime(2018, 2, 1 ,0 , 0 ,0, 0, false);
		        endTime = GetCalendarTime(2018, 2, 28 ,0 , 0 ,0, 0, false);
		    }
		}

		/// <summary>
		/// Returns -1 when save_.ints[50] is not positive. Otherwise it returns the first race
		/// event whose launch argument is "on" and whose window contains the current time. Each
		/// window's begin is inclusive and its end exclusive, so a time equal to the end falls
		/// through to -1.
		/// </summary>
		public int GetCollaboRaceEvent()
		{
			if (this.save_.ints[50] <= 0)
			{
				return -1;
			}

		    var ks = BririlinService.GetInstance();
		    if (2 < ks.GetArgumentsNum() && ks.GetArgument(2) == "on")
		    {
		        //フニャフニャ
		        long daetTimeFunyaBegin = GetCalendarTime(2017, 12, 15 ,0 , 0 ,0, 0, false);
		        long daetTimeFunyaEnd= GetCalendarTime(2018, 1, 15 ,0 , 0 ,0, 0, false);
		        long dateTimeNow = GetTimeMillis();
		        if (daetTimeFunyaBegin <= dateTimeNow && dateTimeNow < daetTimeFunyaEnd)
		        {
		            return EVENT_COLLABO_FUNYA_RACE;
		        }
		    }
		    if (3 < ks.GetArgumentsNum() && ks.GetArgument(3) == "on")
		    {
		        //ガムボール
		        long daetTimeFunyaBegin = GetCalendarTime(2018, 2, 15 ,0 , 0 ,0, 0, false);
		        long daetTimeFunyaEnd= GetCalendarTime(2018, 3, 15 ,0 , 0 ,0, 0, false);
		        long dateTimeNow = GetTimeMillis();
		        if (daetTimeFunyaBegin <= dateTimeNow && dateTimeNow < daetTimeFunyaEnd)
		        {
		            return EVENT_COLLABO_GUMBALL_RACE;
		        }
		    }

		    return -1;
		}

		//チップ取得
		public void GetChipModel(int id)
		{
			SubForm pushForm = null;
			ChipModel chip_model = null;

			// The direct slot is tried first. The fallback scan keeps the last model with a
			// matching id, so duplicate ids resolve to the later entry.
			if (chipModels_[id] != null && chipModels_[id].id_ == id)
			{
				chip_model = chipModels_[id];
			}
			else
			{
				foreach (ChipModel cm in chipModels_)
				{
					if (cm != null)
					{
						if (cm.id_ == id)
						{
							chip_model = cm;
						}
					}
				}
			}
			if (chip_model == null)
			{
				return;
			}
			
			// ポイント用倉庫にチップを入れる
			chip_model.PushStock(1, 0, string.Empty);

			// チップを持っていなかった時
			bool isDispMessage = true;

			// State 0 pushes the dialog and moves the chip to state 1. Any other state pushes the
			// dialog with arg1_ set to 1, but only when Check(64L) is true.
			if (chip_model.state_ == 0)
			{
				if (isDispMessage)
				{
					// ダイアログを表示する
					pushForm = new SubForm(52);
					pushForm.list1_ = new int[]{4, chip_model.id_};
					Push(pushForm);
				}
				chip_model.ChangeState(1);
			}
			// 新規ゲット
			else if (chip_model.Check(64L) && isDispMessage)
			{
				pushForm = new SubForm(52);
				pushForm.list1_ = new int[]{4, chip_model.id_};
				pushForm.arg1_ = 1;
				Push(pushForm);
			}

			// Runs on every path past the null check, so the item count rises by one even when no
			// dialog is shown.
			AddSlefItem(chip_model.id_);
		}

		/**
		 * アイテム所持数加算
		 */
		public void AddSlefItem(int id)
		{
			Store store = Store.GetInstance();

			ItemData work_item;

			work_item  = itemData_[id];
			// When the direct slot misses, the scan adds one unit for every entry whose id
			// matches.
			if (work_item != null && work_item.id_ == id)
			{
				store.Add(work_item, 1);
				return;
			}
			foreach (ItemData item in itemData_)
			{
				if (item != null)
				{
					if (item.id_ == id)
					{
						store.Add(item, 1);
					}
				}
			}
		}

		//パーツ取得
		public void AddParts()
		{
			//gumball 特典
			int getParts = 24;
			PartsData workPartsData = null;

			// Looks up part id 24 the same way chips are looked up: direct slot first, then a scan
			// that keeps the last match. Nothing is granted when no entry matches.
			if (partsData_[getParts] != null && partsData_[getParts].id_ == getParts)
			{
				//パーツを出す
				workPartsData = partsData_[getParts];
			}
			else
			{
				foreach (PartsData pData in partsData_)
				{
					if (pData != null)
					{
						if (pData.id_ == getParts)
						{
							workPartsData = pData;
						}
					}
				}
			}
			if (workPartsData == null)
			{
				return;
			}
			// パーツとして1回生成する
			Parts new_parts = new Parts(workPartsData, null);

			Store store = Store.GetInstance();
			store.Add(new_parts, true);
		}
		/// <summary>
		/// Raises sysSave_.lngs[4] to the largest of itself, the server time and the local clock,
		/// and never lowers it. For example, a stored 100, server 90 and clock 120 ends at 120.
		/// </summary>
		public void refreshLocalSaveTime(){
			//タイムサーバーの時間を優先する・	
			if (sysSave_.lngs[4] < Globals.Instance.MOssManager.CurrServerTime ) {
				sysSave_.lngs[4] = Globals.Instance.MOssManager.CurrServerTime;
			}
			if (sysSave_.lngs[4] < ClockTime.GetTime() ) {
				sysSave_.lngs[4] = ClockTime.GetTime();
			}

		}
		//今日人气馆搜索状态重置
		public void Chindon_Close()
		{
			// An empty group returns before the result event fires. Otherwise, each human with
			// chindonNumber_ 0 gets its skip count raised, and every human is flagged to end and
			// has its script cleared.
			if (humans_[4].Size() == 0)
			{
				return;
			}
			
			// 珍道中の馬を調べ、完了が無かった時は完了する
			for (int i = 0; i < humans_[4].Size(); ++i)
			{
				Human work_human = (Human)humans_[4].ElementAt(i);
				if (work_human.chindonNumber_ == 0)
				{
					// 完了が無かったのでスキップ回数に1回加算
					++work_human.chindonReadCnt_;
				}

				// 開催中を終了予約
				work_human.chindonCmEnd_ = true;
				// スクリプトを削除
				work_human.ClearScript();
			}

			// 珍道中リザルトイベント実行
			ExecEvent(EVENT_CHINDON_RESULT, null, null);
		}

		public void Chindon_Failure(){
			Push(SubForm.MakeDialog("哎呀!我好像把委托给丢了\n请再点击我试试看"));
		}

		public void ShowJifen(bool iskeep){
			// A non-positive remaining time shows the ad and pops the current form unless iskeep
			// is true. Otherwise the wait is split into minutes and seconds, so 125 gives 2 and 5,
			// and minutes appear only when they are non-zero.
			if (GameDefines.AD_REMAINTIME <= 0) {
				TalkingDataGA.AndroidMovieAdShow (ThirdPartyPlatform.JifenStr);
				if (!iskeep) {
					FormManager.GetInstance().Pop(false);
				}
			}else {
				int addtime=GameDefines.AD_REMAINTIME;
				int addmin=addtime/60;
				int addsec=addtime%60;
				if(addtime/60==0){
					string addStr="请等待"+addsec+"秒\n可打开免费广告奖励";
					Push(SubForm.MakeDialog(addStr));
				}else{
					string addStr="请等待"+addmin+"分"+addsec+"秒\n可打开免费广告奖励";
					Push(SubForm.MakeDialog(addStr));
				}
			}
		}

		public string GetErrorLine(Exception e)
		{
			// Takes the text after the first ".cs:" up to the next newline, so a trace containing
			// "Foo.cs:42\n" yields "42". A trace without that marker yields "0".
			string[] strerro = Regex.Split(e.StackTrace,".cs:");
			if (strerro.Length >= 2 && strerro.Length > 0) {
				string[] strerro2 = strerro[1].Split('\n');
				return strerro2[0];
			} else {
				return "0";
			}
		}
		public static void CheckMyData(){
			// Unmasks the static copies with the same XOR keys that SetMoney and SetReportpoint
			// use. Any save value that differs is overwritten with the unmasked copy.
			if (isStartGameform) {
				long fxgmney=FXGMoney^FXGYHLong;
				int fxgrp= FXGReportpoint^FXGYHInt;
				AppData appdata= AppData.GetInstance();
				if(fxgmney!=appdata.save_.lngs[0]){
					appdata.save_.lngs[0]=fxgmney;
				}
				if(fxgrp!=appdata.save_.ints[21]){
					appdata.save_.ints[21]=fxgrp;
				}
			}
		}
		/// <summary>
		/// Needs to run after each change to save_.lngs[0]; otherwise CheckMyData will restore the
		/// older mirrored amount once isStartGameform is set.
		/// </summary>
		public static  void SetMoney(){
			AppData appdata= AppData.GetInstance();
			FXGMoney=appdata.save_.lngs[0]^FXGYHLong;
		}
		public static  void SetReportpoint(){
			AppData appdata= AppData.GetInstance();
			FXGReportpoint=appdata.save_.ints[21]^FXGYHInt;
		}
		//防沉迷系统**************
		public static int  FCMgetpjprice(string id){
			// Branches test substrings in the order shown, and the first match wins. Ids that
			// match no branch fall back to 6.
			int pirce = 6;
			if (id.Contains ("medal_150")) {
				pirce = 6;
			} else if (id.Contains ("#01700")) {
				pirce = 30;
			} else if (id.Contains ("#011800")) {
				pirce = 78;
			} else if (id.Contains ("#014000")) {
				pirce = 178;
			} else if (id.Contains ("medal_8500")) {
				pirce = 348;
			} else if (id.Contains ("medal_16800")) {
				pirce = 648;
			}else if (id.Contains ("pack_120")||id.Contains("月")) {//月苹果安卓
				pirce = 6;
			}else if (id.Contains ("ad")||id.Contains("畅玩")) {
				pirce = 12;
			}else if (id.Contains ("subscription")||id.Contains("黄金")) {
				pirce = 38;
			}else
				pirce = 6;
			
			return pirce;
		}
		public static  void GetMD(){
			long calTime=ClockTime.GetTime();
			DateTime targetTime= new DateTime();
			targetTime=GetDateTime(calTime);
			TodayM = targetTime.Month;
			TodayD = targetTime.Day;
		}
		public static void FCMLimitTimeTC(string str){
			FormManager.GetInstance().Push(SubForm.MakeDialog(str));
		}

		public static void FCMfirstLoadDaatTime(){

			FCMPlayGameState = 0;
			if (isNeedFCM) {
				FCMGetData ();
			}
		}
		private static DateTime GetDateTime(long timeStamp)
		{
			// Reads the millisecond stamp as whole seconds from the epoch shifted to local time;
			// integer division drops the sub-second remainder.
			DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
			DateTime targetTime = dtStart.AddSeconds(timeStamp/1000);
			return targetTime;
		}
		public static void FCMGetData(){
			long calTime=ClockTime.GetTime();
			DateTime targetTime= new DateTime();
			targetTime=GetDateTime(calTime);
			int year=targetTime.Year;
			int month=targetTime.Month;
			int day=targetTime.Day;
			DayOfWeek targetDayOfWeek= targetTime.DayOfWeek;
			int hour=targetTime.Hour;
			int days=Convert.ToInt32(targetDayOfWeek);

			int daem=AppData.GetInstance().sysSave_.ints[29];
			if (daem == 0) {
				AppData.GetInstance ().sysSave_.ints [30] = 0;
			} else {
				// ints[29] holds year*10000+month*100+day, so dividing by 10000 and then by 100
				// recovers the three parts.
				int tpjson=daem/10000;
				int tpjsom=(daem-tpjson*10000)/100;
				int tpjsod=daem-tpjson*10000-tpjsom*100;
				if (year > tpjson || month > tpjsom || day > tpjsod) {
					AppData.GetInstance ().sysSave_.ints [30] = 0;
				}

			}
			daem=year*10000+month*100+day;
			AppData.GetInstance().sysSave_.ints[29]=daem;
			// Hours 22 through 23 and 0 through 8 set state 2. The counter check below can still
			// replace this with 1.
			if (hour >= 22 || hour <= 8) {
				FCMPlayGameState = 2;
			}

			// FCMTimeLimitMax becomes 10800 when isJJR is set or the day is Saturday or Sunday
			// (DayOfWeek 6 or 0). Otherwise it keeps its previous value.
			if (isJJR) {
				FCMTimeLimitMax=10800;
			}
			if (days == 6 || days == 0) {//是周6 周天
				FCMTimeLimitMax=10800;
			}
			int timer=AppData.GetInstance().sysSave_.ints[30];
			if (timer >= FCMTimeLimitMax) {
				FCMPlayGameState = 1;
			}
		}
		//减退出游戏时判断防沉迷系统状态 true表示要退出游戏 false表示不退出游戏
		public static  bool FCMisTimeToQuit(){
			long calTime=ClockTime.GetTime();
			DateTime targetTime= new DateTime();
			targetTime=GetDateTime(calTime);
			int hour=targetTime.Hour;
			// Uses the same 22-to-8 hour window as FCMGetData.
			if (hour >= 22 || hour <= 8) {
				return true;
			}
			return false;
		}
		public static bool FCMisCanBuying(int price){
			if (isNeedFCM) {
				// Level 3 always refuses and level 0 always allows. Other levels cap a single
				// purchase at 50 and the running total at 200, raised to 100 and 400 for level 1.
				// For example, level 1 with ints[31] at 350 and price 60 totals 410 and is
				// refused. When isNeedFCM is false, every purchase is allowed.
				if (FCMLV == 3) {
					FormManager.GetInstance().Push(SubForm.MakeDialog("应国家政策要求，对未成年用户充值进行限制。请您适度游戏，合理安排时间，谨防沉迷游戏！"));
					return false;
				}else if (FCMLV == 0) {//0 表示已成年 不需要做限制  
					return true;
				}else {
					int tpcs=AppData.GetInstance().sysSave_.ints[31];
					int tpcss = tpcs + price;
					int limcz=50;
					int limcspm=200;
					if (FCMLV == 1) {
						limcz=100;
						limcspm= 400;
					}
					if (price > limcz) {
						FormManager.GetInstance().Push(SubForm.MakeDialog("应国家政策要求，对未成年用户充值进行限制。请您适度游戏，合理安排时间，谨防沉迷游戏！"));
						return false;
					}
					if (tpcss>limcspm) {
						FormManager.GetInstance().Push(SubForm.MakeDialog("应国家政策要求，对未成年用户充值进行限制。请您适度游戏，合理安排时间，谨防沉迷游戏！"));
						return false;
					}
				}
			}
			return true;
		}
	}
}
