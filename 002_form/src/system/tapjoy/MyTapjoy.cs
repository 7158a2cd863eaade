/*
 * Configures the Tapjoy base class with an SDK key and three placement names, and holds it as a
 * singleton.
 */
namespace system.tapjoy {

	using bririlin.unity.ui;
	using UnityEngine;
	using system.tapjoy.ui;

	public class MyTapjoy : Tapjoy {
		
		private const string SDK_KEY	= "YOUR_TAPJOY_SDK_KEY";
		private const string OFFEREALL_NAME	= "GetFreeMedal";
		private const string MOVIEAD_NAME	= "PlayAd";
		private const string FREEAD_NAME	= "FreeAd";
		
		/// <summary>
		/// Passes the key, the offerwall, movie-ad and free-ad placement names, and true to the
		/// base constructor.
		/// </summary>
		public MyTapjoy() : base(SDK_KEY, OFFEREALL_NAME, MOVIEAD_NAME, FREEAD_NAME,
				true) {}
		
		public static new MyTapjoy GetInstance() {
			// Creates this class only when the base slot is empty; otherwise it casts whatever
			// instance is already there.
			if (Tapjoy.instance_ == null) {
				Tapjoy.instance_ = new MyTapjoy();
			}
			return (MyTapjoy)Tapjoy.instance_;
		}
	}
}
