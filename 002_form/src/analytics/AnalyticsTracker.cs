/*
 * Joins path segments with '/' and forwards them as a single page view to a library tracker. It
 * uses PROPERTY_ID unless the caller supplies a property id.
 */
namespace analytics
{
	public class AnalyticsTracker
	{
	
		private const string PROPERTY_ID = "UA-XXXXXXXX-X";
	
	
		public AnalyticsTracker ()
		{
		}
	
		public static void TrackPageView (bool packageName, params string[] p)
		{
			TrackPageViewId (packageName, PROPERTY_ID, p);
		}
	
		public static void TrackPageViewId (bool packageName, string id, params string[] p)
		{
			string path = string.Empty;
			// Segments {"menu","shop"} become "menu/shop", and an empty array sends an empty path.
			for (int i = 0; i < p.Length; i++) {
				if (i != 0) {
					path += "/";
				}
				path += p [i];
			}
			bririlin.unity.analytics.AnalyticsTracker.TrackPageView (packageName, id, new string[]{path});
		}

		public static void DispatchPageView ()
		{
		}
	
	}
}
