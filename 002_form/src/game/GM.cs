namespace game
{
	/// <summary>
	/// Lengths of time in milliseconds, as the game's clock (AppData.GetTimeMillis) counts them.
	/// </summary>
	public static class GM
	{
		public const long MILLISEC_OF_MINUTE = 60L * 1000L;
		public const long MILLISEC_OF_HOUR = 60L * MILLISEC_OF_MINUTE;
		public const long MILLISEC_OF_DAY = 24L * MILLISEC_OF_HOUR;
	}
}
