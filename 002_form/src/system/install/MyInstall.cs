/*
 * Sets up the install-bonus manager for this game and pays bonuses as medals. GetInstance lazily
 * creates the single instance in InstallManager.instance_, and the private constructor sets the
 * static layout, bonus name and 9999 cap. ExecuteApplyBonus clamps the value, pushes a result
 * form, then calls Provisioning, which adds medals with the coin cap lifted before running the
 * base provisioning.
 */
using bririlin.unity.system;
using bririlin.common.cfg;
using bririlin.unity.ui;
using bririlin.unity.util;
using java.lang;

using form;

namespace system.install
{

	public class MyInstall : system.install.ui.InstallManager
	{
		private MyInstall()
		{
			system.install.ui.InstallManager.LAYOUT_ID = 0;
			system.install.ui.InstallManager.BONUS_NAME = Language.LT("メダル", string.Empty);
			system.install.ui.InstallManager.BONUS_MAX = 9999;
		}

		/// <summary>
		/// Rows of two numbers read by GetBonusFromPrice: {0, 1000} serves price 0 and {100, 300}
		/// positive prices. The layout 99 table has one one-element row, which that method skips,
		/// so every price gives 0.
		/// </summary>
		internal override int[][] GetBonusItemRateTable()
		{
			if (system.install.ui.InstallManager.LAYOUT_ID == 99)
			{
				return new int[][]
				{
					new int[]
					{
						2
					}
				};
			}
			return new int[][]
			{
				new int[]
				{
					0,
					1000
				},
				new int[]
				{
					100,
					300
				}
			};
		}

		public static MyInstall GetInstance()
		{
			if (system.install.ui.InstallManager.instance_ == null)
			{
				system.install.ui.InstallManager.instance_ = new MyInstall();
			}
			return (MyInstall)system.install.ui.InstallManager.instance_;
		}

		public override void Init()
		{
			base.Init();
		}

		public override bool ExecuteApplyBonus(system.install.ui.BonusItem item)
		{
			item.ClampBonusValue(system.install.ui.InstallManager.BONUS_MAX);
			SubForm subForm = new SubForm(164);
			subForm.value1_ = item.GetBonusValue();
			system.install.ui.InstallManager.fm_.Push(subForm);
			this.Provisioning(item);
			return true;
		}

		/// <summary>
		/// COIN_MAX is set to -1 only around AddMedal and restored in finally, so the old cap
		/// returns even if AddMedal throws. The value is clamped here too, for callers that skip
		/// ExecuteApplyBonus.
		/// </summary>
		public override void Provisioning(system.install.ui.BonusItem item)
		{
			item.ClampBonusValue(system.install.ui.InstallManager.BONUS_MAX);
			system.coin.MyCoin coin = system.coin.MyCoin.GetInstance();
			int coinMax = (int)coin.COIN_MAX;
			try
			{
				coin.COIN_MAX = new SecureInt(-1);
				system.install.ui.InstallManager.apdat_.AddMedal(item.GetBonusValue(), 2, new int[0]);
			}
			finally
			{
				coin.COIN_MAX = new SecureInt(coinMax);
			}
			base.Provisioning(item);
		}

		/// <summary>
		/// Price 0 uses the row starting with 0: 1000 / 100 = 10. A positive price uses the first
		/// row with a positive first value: 500 * 300 / 100 / 100 = 15, truncating at each
		/// division, so 30 gives 0. Negative prices give 0.
		/// </summary>
		public int GetBonusFromPrice(int price)
		{
			int[][] table = this.GetBonusItemRateTable();
			foreach (int[] rate in table)
			{
				if (rate.Length > 1)
				{
					if (price == 0 && rate[0] == 0)
					{
						return rate[1] / 100;
					}
					if (price > 0 && rate[0] > 0)
					{
						return price * rate[1] / rate[0] / 100;
					}
				}
			}
			return 0;
		}
	}
}
