namespace bririlin.unity.util
{
	/// <summary>Checks on the engine the program runs in.</summary>
	public static class UnityUtil
	{
		/// <summary>Whether the engine's version is the given one ("5.6.4") or later.</summary>
		public static bool CheckUnityVersion(string version)
		{
			string[] have = UnityEngine.Application.unityVersion.Split('.');
			string[] want = version.Split('.');
			for (int i = 0; i < want.Length; i++)
			{
				int h = i < have.Length ? ParseLeadingInt(have[i]) : 0;
				int w = ParseLeadingInt(want[i]);
				if (h != w)
				{
					return h > w;
				}
			}
			return true;
		}

		private static int ParseLeadingInt(string s)
		{
			int v = 0;
			foreach (char c in s)
			{
				if (c < '0' || c > '9') break;
				v = v * 10 + (c - '0');
			}
			return v;
		}
	}
}
