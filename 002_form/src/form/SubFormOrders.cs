using bririlin.unity.util;

namespace form
{
	/// <summary>
	/// Sort orders of the SubForm lists, and the comparers made once from them.
	/// </summary>
	public partial class SubForm
	{
		/// <summary>Friend slots, by distance key.</summary>
		private static ArrayUtil.CompareMethod<int[]> pm;
		/// <summary>Friends, by their random display key.</summary>
		private static ArrayUtil.CompareMethod<object[]> po;
		/// <summary>Building values, largest first.</summary>
		private static ArrayUtil.CompareMethod<int> pp;

		/// <summary>
		/// The fame list shows the cars in their catalogue order (CarData.sort_).
		/// </summary>
		private long pv(int x, int y)
		{
			return apdat_.carData_[x].sort_ - apdat_.carData_[y].sort_;
		}

		/// <summary>
		/// Trainings are listed in the order they become available (their timing).
		/// </summary>
		private long qp(int x, int y)
		{
			return apdat_.trainingData_[x].GetTiming() - apdat_.trainingData_[y].GetTiming();
		}

		/// <summary>
		/// Largest first, so the most valuable building counts in full.
		/// </summary>
		private static long qi(int x, int y)
		{
			return y - x;
		}
	}
}
