/*
 * Describes one rank bonus loaded from a tab-separated line. CheckPass tests its rank and
 * technology requirements. Execute grants the bonus item, starts car, parts and item sales, runs
 * its two scripts and marks the bonus complete. GetRankSales sums item sale amounts over every
 * bonus up to a rank, so Execute can grant only the part of that running total not yet recorded in
 * each item's rankBonusSales_. The completion state is the only value saved per bonus.
 */
using System;
using java.io;
using java.lang;
using data;
using form;
using game;
using game.map;
using bririlin;
using bririlin.unity;
using bririlin.unity.form;
using bririlin.unity.graph;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using UnityEngine;
namespace data
{
	public class RankBonusData : BaseData
	{
		public static AppData apdat_ = null;
		public int rank_;
		public int[] technology_;
		public int[][] sales_;
		public int[] bonus_;
		public int[][] script1_;
		public int[][] script2_;
		
		public const int FLAG_SHOW = 1;
		
		public const int STATE_UNFINDED = 0;
		public const int STATE_COMPLETE = 1;
		public int state_;

		public RankBonusData ()
		{
			if (apdat_ == null) {
				apdat_ = AppData.GetInstance ();
			}
		}

		public RankBonusData (string src)
		{
			if (apdat_ == null) {
				apdat_ = AppData.GetInstance ();
			}
			Load (src);
		}

		public void Load (string src)
		{
			int index = 0;

			// Columns are read in a fixed order: id, rank, technology levels, sales, bonus, two
			// scripts, flag. Each sales row holds a packed element id followed by an amount.
			string[] parts = StringUtil.Split (src, "\t");
			id_ = JInteger.ParseInt (parts [index++]);
			rank_ = JInteger.ParseInt (parts [index++]);
			technology_ = AppData.GetIntArray (parts [index++]);
			sales_ = AppData.GetInt2Array (parts [index++]);
			bonus_ = AppData.GetIntArray (parts [index++]);
			script1_ = EventData.ReadScript (parts [index++]);
			script2_ = EventData.ReadScript (parts [index++]);
			flag_ = JInteger.ParseInt (parts [index++]);
		}

		public void ChangeState (int state)
		{
			state_ = state;
		}

		public override void NewGame ()
		{
			state_ = STATE_UNFINDED;
		}

		public override void Deserialize (InputStream stream)
		{
			state_ = (StreamUtil.ReadByte (stream));
		}

		public override void Serialize (OutputStream stream)
		{
			StreamUtil.WriteByte (stream, (sbyte)state_);
		}

		public bool CheckPass ()
		{
			// A rank of -1 means there is no rank requirement; otherwise the rank must not exceed
			// save_.ints[53].
			if (rank_ != -1) {
				if (rank_ > apdat_.save_.ints [53]) {
					return false;
				}
			}
			// technology_ lines up by position with technologyData_. For example {-1, 3} ignores
			// the first technology and passes only if technologyData_[1].level_ is at least 3.
			for (int i = 0; i < technology_.Length; i++) {
				if (technology_ [i] != -1) {
					if (technology_ [i] > apdat_.technologyData_ [i].level_) {
						return false;
					}
				}
			}

			return true;
		}

		public void Execute (bool popup = true)
		{        
			FormBase form = FormManager.GetInstance ().GetCurrentForm ();
			// A non-empty bonus_ is read as an item index then an option, so it needs at least two
			// entries.
			if (bonus_.Length > 0) {
				if (!apdat_.CheckAlreadyEvent (412)) {
					apdat_.ExecEvent (412, null, null);
				}

				SubForm subForm = new SubForm (90);
				subForm.data_ = new DataPack (apdat_.itemData_ [bonus_ [0]]).SetOption (bonus_ [1]);
				subForm.chara_ = apdat_.characters_ [apdat_.charaNationalStaff_];
				form.Push (subForm);
			}
			// This runs before the bonus is marked complete, so the highest completed rank used
			// for the totals does not yet include this bonus.
			int[] tallys = GetRankSales ();
			foreach (int[] array in sales_) {
				DataPack data = apdat_.UnpackElements (array [0]);
				// Type 3 entries become car sales, type 1 entries parts sales at the part's grade,
				// and type 4 entries item sales; other types are skipped.
				if (data.type_ == 3) {
					CarData car = data.Get<CarData> ();
					car.StartShopSale (popup);
				} else if (data.type_ == 1) {
					PartsData parts = data.Get<PartsData> ();
					parts.StartShopSale (popup, data.Get<Parts> ().grade_);
				} else if (data.type_ == 4) {
					ItemData item = data.Get<ItemData> ();
					// Adds any earlier amount not yet granted to this entry's own amount. A tally
					// of 5, 3 already granted and an entry of 2 give a sale of 4.
					int sale = (tallys [item.id_])- item.rankBonusSales_ + array [1];
					if (sale > 0) {
						Sale (item, sale, popup);
					}
				}
			}

			if (script1_.Length > 0) {
				// save_.ints[8] is set to the national staff character before each script runs.
				apdat_.save_.ints [8] = apdat_.charaNationalStaff_;
				apdat_.ExecuteScript (script1_);
			}
			if (script2_.Length > 0) {
				apdat_.save_.ints [8] = apdat_.charaNationalStaff_;
				apdat_.ExecuteScript (script2_);
			}
			ChangeState (STATE_COMPLETE);
		}

		public static void Sale (ItemData item, int num, bool popup = true, bool force = false)
		{
			// Forcing always shows the popup. Category 1 items are granted through event 441 or
			// Find and count as one sale whatever num is. Other items add num to the shop;
			// category 12 passes force rather than popup as the first AddShopSale argument.
			if (force) {
				popup = true;
			}
			if (item.category_ == 1) {
				if (item.findsScript_.Length > 0) {
					apdat_.ExecEvent (441, null, new int[] {
						item.id_
					});

				} else {
					item.Find (popup);
				}
				item.rankBonusSales_ += 1;
			} else {
				if (item.category_ == 12) {
					item.AddShopSale (force, num);
				} else {
					item.AddShopSale (popup, num);
				}
				item.rankBonusSales_ += num;
			}
		}

		public static  int[] GetRankSales (int rank = -1)
		{
			AppData app = AppData.GetInstance ();

			// With no rank given, uses the highest rank among completed bonuses, or 0 if none is
			// complete; bonuses with rank -1 never count.
			if (rank == -1) {
				rank = 0;
				foreach (RankBonusData data in app.rankBonusData_) {
					if (data == null || data.rank_ == -1 || data.state_ != RankBonusData.STATE_COMPLETE) {
						continue;
					}
					if (rank < data.rank_) {
						rank = data.rank_;
					}
				}
			}
			int[] tallys = new int[app.itemData_.Length];
			// Sums the amounts of type 4 sales for every bonus at or below that rank, indexed by
			// item id. For example, ranks 1 and 2 each selling 3 of one item give 6 at rank 2.
			foreach (RankBonusData data in app.rankBonusData_) {
				if (data == null || data.rank_ == -1 || rank < data.rank_) {
					continue;
				}
				for (int i = 0; i < data.sales_.Length; i++) {
					DataPack pack = app.UnpackElements (data.sales_ [i] [0]);
					if (pack != null && pack.type_ == 4) {
						tallys [pack.Get<ItemData> ().id_] += data.sales_ [i] [1];
					}
				}
			}
			return tallys;
		}
	}
}
