namespace main
{
	public partial class AppData
	{
		/// <summary>
		/// The collaboration that save_.ints[151] holds, -1 for none. Funya is also named
		/// FUNYAMORA, CookieRun and Walrus by the screens, which test it against its events
		/// (EVENT_FUNYA_APPEAR 495, EVENT_FUNYA_COMPLETE 497).
		/// </summary>
		public enum Collabos
		{
			None = -1,
			Funya = 0,
			FUNYAMORA = Funya,
			CookieRun = Funya,
			Walrus = Funya,
			Gumball = 1,
			Bririlin = 2,
		}
	}
}
