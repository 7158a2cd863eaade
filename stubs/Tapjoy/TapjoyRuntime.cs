// Stands in for the Tapjoy Unity SDK's runtime hooks: the callbacks base class a game overrides
// and the internal table of engine functions its init script fills. Nothing calls them here.
using System;

namespace TapjoyUnity
{
	public class TapjoyRuntimeCallbacks
	{
		public virtual string GetFyberUserId()
		{
			return null;
		}
	}
}

namespace TapjoyUnity.Internal
{
	public static class UnityDependency
	{
		public static Func<int> sceneCount;
		public static Func<int, object> GetSceneAt;
		public static Func<object, string> ToJson;

		public static void OnSceneLoaded(object scene, int buildIndex, string name, string path, int mode) { }
		public static void OnSceneUnloaded(object scene, int buildIndex, string name, string path) { }
	}
}
