/*
 * Holds one sponsor read from a tab-separated line, together with its saved progress: state,
 * attention, fee, satisfaction count and cancel lock. A sponsor is found at new game, or later
 * when CheckTerm's term script passes and Find runs the find script and pushes a notice form. The
 * pay methods build on each other: GetBasePay grows with satisfactionCount_, GetBonusPay scales it
 * by attention_ against hope_, and GetTotalPay adds the two.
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
using bririlin.unity.util;
using main;
using UnityEngine;
namespace data
{
	public class SponsorData : BaseData
	{
		private static AppData apdat_ = null;

		public static readonly string[] BUSINESS_CATEGORY = {"食品業","ｻｰﾋﾞｽ業","金融業","ｶｰ用品","技術系"};
		/// <summary>
		/// Indexed by business_, which therefore must be 0 to 4; column 0 becomes icon_ and column
		/// 1 becomes tvIcon_.
		/// </summary>
		private static readonly int[][] BUSINESS_ICON = {
				new int[]{11,0},
				new int[]{12,1},
				new int[]{13,2},
				new int[]{14,3},
				new int[]{15,4}};

		public static readonly int[] SPONSOR_DAY = {2, 6};
		
		public string name_;
		public int business_;
		public int officeLevel_;
		public int icon_;
		private int hope_;
		public int satisfactionRatio_;
		public int fee_;
		public int feeUp_;
		public int character_;
		public string post_;
		public int[][] rewards_;
		public const int BENEFITTYPE_COMPOSE = 0;
		public const int BENEFITTYPE_FACILITY = 1;
		public const int BENEFITTYPE_SUPPLY = 2;
		public const int BENEFITTYPE_END = 3;
		public int benefitType_;
		public const int BENECON_MONEY = 0;
		public const int BENECON_POINT = 1;
		public const int BENECON_FUEL = 2;
		public const int BENECON_NITRO = 3;
		public int benefitContents_;
		public int benefitValue_;
		public string benefitText_;
		public int timing_;
		public int[][] termsScript_;
		public int[][] findsScript_;
		public int[][] bonusScript_;
		public string explain_;
		
		public const int STATE_UNFINDED = 0;
		public const int STATE_FINDED = 1;
		public const int STATE_CONTRACT = 2;
		public int state_;
		public bool new_;

		public int attention_;
		public int rewardsGet_;
		public int satisfaction_;
		public int satisfactionCount_;
		public int tvIcon_;
		public bool cancelLock_;

		public const int FLAG_INIT_FIND = 1;
		public const int FLAG_INIT_CONTRACT = 2;

		/// <summary>
		/// Load takes id_ from the first column, not from the id argument.
		/// </summary>
		public SponsorData (int id, string src)
		{
			if (apdat_ == null) {
				apdat_ = AppData.GetInstance ();
			}
			Load (src);
		}
		
		public override void NewGame ()
		{
			// new_ is cleared and the state reset first. A sponsor found here through
			// FLAG_INIT_FIND or an office level of 1 or less then passes through the
			// unfound-to-found change and starts marked new.
			new_ = false;
			ChangeState (STATE_UNFINDED);
			if (Check (SponsorData.FLAG_INIT_FIND) || officeLevel_ <= 1) {
				ChangeState (SponsorData.STATE_FINDED);
			}
			attention_ = 0;
			rewardsGet_ = 0;
			satisfaction_ = 0;
			satisfactionCount_ = 0;
			cancelLock_ = false;
		}

		public void Load (string src)
		{
			int index = 0;

			string[] parts = StringUtil.Split (src, "\t");
			id_ = JInteger.ParseInt (parts [index++]);
			name_ = parts [index++];
			business_ = JInteger.ParseInt (parts [index++]);
			officeLevel_ = JInteger.ParseInt (parts [index++]);
			hope_ = JInteger.ParseInt (parts [index++]);
			satisfactionRatio_ = JInteger.ParseInt (parts [index++]);
			fee_ = JInteger.ParseInt (parts [index++]);
			feeUp_ = JInteger.ParseInt (parts [index++]);
			character_ = JInteger.ParseInt (parts [index++]);
			post_ = parts [index++];
			rewards_ = Util.GetInt2Array(parts [index++]);
			benefitType_ = JInteger.ParseInt (parts [index++]);
			benefitContents_ = JInteger.ParseInt (parts [index++]);
			benefitValue_ = JInteger.ParseInt (parts [index++]);
			benefitText_ = parts [index++];
			timing_ = JInteger.ParseInt (parts [index++]);
			termsScript_ = EventData.ReadScript(parts [index++]);
			findsScript_ = EventData.ReadScript(parts [index++]);
			bonusScript_ = EventData.ReadScript(parts [index++]);
			explain_ = parts [index++];
			flag_ = JInteger.ParseInt (parts [index++]);
			icon_ = BUSINESS_ICON [business_] [0];
			tvIcon_ = BUSINESS_ICON [business_] [1];

			// A supply benefit (type 2) without a positive value is raised to 1.
			if (benefitType_ == 2 && benefitValue_ <= 0) {
				benefitValue_ = 1;
			}
		}

		public void ChangeState (int state)
		{
			if (state_ == STATE_UNFINDED && state == STATE_FINDED) {
				new_ = true;
			}
			state_ = state;
		}
		
		/// <summary>
		/// fee_ is saved as well, so loading a save replaces the fee read from data; the write
		/// order must match Deserialize.
		/// </summary>
		public override void Serialize (OutputStream os)
		{
			StreamUtil.WriteShort (os, (short)state_);
			StreamUtil.WriteBoolean (os, new_);
			StreamUtil.WriteInt (os, attention_);
			StreamUtil.WriteInt (os, rewardsGet_);
			StreamUtil.WriteInt (os, fee_);
			StreamUtil.WriteInt (os, satisfaction_);
			StreamUtil.WriteInt (os, satisfactionCount_);
			StreamUtil.WriteBoolean (os, cancelLock_);
		}
		
		public override void Deserialize (InputStream stream)
		{
			state_ = StreamUtil.ReadShort (stream);
			new_ = StreamUtil.ReadBoolean (stream);
			attention_ = StreamUtil.ReadInt (stream);
			rewardsGet_ = StreamUtil.ReadInt (stream);
			fee_ = StreamUtil.ReadInt (stream);
			satisfaction_ = StreamUtil.ReadInt (stream);
			satisfactionCount_ = StreamUtil.ReadInt (stream);
			// cancelLock_ is read only when save_.ints[13] is at least 17; otherwise it keeps its
			// current value and nothing more is read.
			if (apdat_.save_.ints [13] >= 17) {
				cancelLock_ = StreamUtil.ReadBoolean (stream);
			}
		}

		public string GetBusinessName ()
		{
			return BUSINESS_CATEGORY [business_];
		}

		public long GetBasePay ()
		{
			// Long arithmetic keeps the product from overflowing int, and the result is floored to
			// a multiple of 10. Fee 1000, feeUp 55 and count 3 give 1165, then 1160.
			long ret = AppData.ClampMin (fee_ + (long)feeUp_ * (long)satisfactionCount_, 0L);
			ret = ret / 10 * 10;
			return ret;
		}

		public long GetBonusPay()
		{
			// The base is scaled by attention_ over hope_, clamped to 0..base and floored to tens.
			// Base 1160, attention 30 and hope 100 give 348, then 340, so total pay is at most
			// twice the base.
			long ret = AppData.Clamp (GetBasePay () * attention_ / hope_, 0, GetBasePay ());
			ret = ret / 10 * 10;
			return ret;
		}

		public long GetTotalPay ()
		{
			return AppData.ClampMin (GetBasePay() + GetBonusPay(), 0);
		}

		public bool CheckEnable ()
		{
			return (state_ != STATE_UNFINDED);
		}

		public override int GetTiming ()
		{
			return timing_;
		}

		public override bool CheckTerm ()
		{
			// A passing term script also finds the sponsor as a side effect, running its find
			// script and pushing the notice form.
			bool check = apdat_.CheckTermScript(termsScript_);
			if (check) {
				Find ();
			}
			return check;
		}

		public override bool CheckNotFind ()
		{
			return (state_ == STATE_UNFINDED);
		}
		
		public SubForm Find ()
		{
			ChangeState (SponsorData.STATE_FINDED);
			apdat_.ExecuteScript (findsScript_, true, name_ + "\t" + post_);
			SubForm form = new SubForm (52);
			form.list1_ = new int[]{ 3, id_ };
			apdat_.Push (form);
			return form;
		}

		public int GetSatisfactionMax ()
		{
			// lim is hope_ times 2.5, scaled by satisfactionRatio_ percent. lev grows by limup
			// percent per count, and limup halves after the 4th, 7th and 10th counts (50, 25, 12,
			// 6). Hope 100, ratio 100 and count 2 give lim 250 and lev 150 then 225, so the result
			// is 562.
			int lim = hope_ * 250 / 100 * satisfactionRatio_ / 100;
			int lev = 100;
			int limup = 50;
			for (int i=0; i < satisfactionCount_; i++) {
				lev += lev * limup / 100;
				if (i == 3) {
					limup /= 2;
				}
				if (i == 6) {
					limup /= 2;
				}
				if (i == 9) {
					limup /= 2;
				}
			}
			lim = lim * lev / 100;
			return lim;
		}

		public string GetBenefitExplain ()
		{
			if (benefitType_ == -1) {
				return null;
			}
			return Language.LT (bririlin.unity.ui.TextLayout.RemovePositionTag(benefitText_), benefitValue_);
		}

		public Building GetPublicity ()
		{
			foreach(Building b in apdat_.mapFactory_.modelBuildings_[221]) {
				if (b != null && b.sponsor_ == id_) {
					return b;
				}
			}
			return null;
		}

		public int GetHope ()
		{
			return hope_;
		}
	}
}
