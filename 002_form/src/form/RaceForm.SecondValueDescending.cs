/*
 * Nested in RaceForm, a comparer for int arrays by their second element, where larger values sort
 * first.
 */
using java.lang;
using bririlin.common.cfg;
using bririlin.unity.ui;
using bririlin.unity.form;
using bririlin.unity.io;
using bririlin.unity.surface;
using bririlin.unity.ui;
using bririlin.unity.util;
using bririlin.unity.form;
using main;
using system;
namespace form
{
	public partial class RaceForm : MyFormBase
	{
		// Comparer of the ceremony audience, made once.
		private static ArrayUtil.CompareMethod<int[]> ow;

		private sealed class SecondValueDescending
		{
			internal static long Compare(int[] x, int[] y)
			{
				// For example, x[1]=5 and y[1]=3 give -2, so x is placed before y.
				return y[1] - x[1];
			}
		}
	}
}
