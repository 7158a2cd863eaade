/*
 * Supplies the game's concrete coin manager as a lazily created singleton held in the base class's
 * shared instance field, together with the log-type codes used when recording coin changes and
 * their display names.
 */
namespace system.coin
{
	using system.coin.ui;

	public class MyCoin : CoinManager
	{
		public static new MyCoin GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new MyCoin();
			}
			return ((MyCoin)instance_);
		}

		/// <summary>
		/// Indexed by the LOGTYPE_ constants below: eleven names for codes 0 through 10, so a new
		/// code needs a name at the same position.
		/// </summary>
		public static readonly string[] LOGTYPENAMES = new string[] { "その他", "起動ﾎﾞｰﾅｽ", "通信関連", "ｼｮｯﾌﾟ", "ｹﾞｰﾑ中", "ﾘｶﾊﾞﾘ", "引継", "会员登录", "宝物抽奖券(月度礼包)", "礼品码", "畅玩礼包" };

		public const int LOGTYPE_ETC = 0;

		public const int LOGTYPE_LOGIN = 1;

		public const int LOGTYPE_NET = 2;

		public const int LOGTYPE_SHOP = 3;

		public const int LOGTYPE_GAME = 4;

		public const int LOGTYPE_RECOVERY = 5;

		public const int LOGTYPE_TAKE = 6;

		public const int LOGTYPE_VIPLOGIN = 7;

		public const int LOGTYPE_PACK = 8;

		public const int LOGTYPE_LIPIMA = 9;

		public const int LOGTYPE_ADMove = 10;

		/// <summary>
		/// A COIN_MAX of -1 turns off the cap check in AddCoin, so free coins can grow without
		/// limit.
		/// </summary>
		internal MyCoin() : base()
		{
			// カンストしない
			COIN_MAX = -1;
		}
	}
}
