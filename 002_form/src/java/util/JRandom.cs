/*
 * A 48-bit linear congruential generator whose state is guarded by a lock on the instance; each
 * draw advances the state once and returns its top bits.
 */
namespace java.util
{
	/// <summary>
	/// java.util.Random: the same 48-bit linear congruential generator, so a seed gives Java's
	/// sequence.
	/// </summary>
	public class JRandom
	{
		private const long MULTIPLIER = 0x5DEECE66DL;
		private const long ADDEND = 0xBL;
		private const long MASK = (1L << 48) - 1;
		private static long seedUniquifier_ = 8682522807148012L;

		private long seed_;

		/// <summary>
		/// Each unseeded instance advances a shared counter atomically and mixes in the clock
		/// ticks, so two instances made in the same tick still differ.
		/// </summary>
		public JRandom()
			: this(System.Threading.Interlocked.Add(ref seedUniquifier_, 181783497276652981L) ^ System.DateTime.Now.Ticks)
		{
		}

		public JRandom(long seed)
		{
			SetSeed(seed);
		}

		public void SetSeed(long seed)
		{
			lock (this) {
				seed_ = (seed ^ MULTIPLIER) & MASK;
			}
		}

		protected int Next(int bits)
		{
			lock (this) {
				seed_ = (seed_ * MULTIPLIER + ADDEND) & MASK;
				return (int)((ulong)seed_ >> (48 - bits));
			}
		}

		public int NextInt()
		{
			return Next(32);
		}

		public int NextInt(int n)
		{
			if (n <= 0) throw new System.ArgumentException("n must be positive");
			// For a power of two the top bits are used directly, so n = 8 keeps the top 3 of the
			// 31 bits. For any other n, a draw whose block would overflow is rejected, so every
			// remainder is equally likely.
			if ((n & -n) == n) return (int)((n * (long)Next(31)) >> 31);
			int bits, val;
			do {
				bits = Next(31);
				val = bits % n;
			} while (bits - val + (n - 1) < 0);
			return val;
		}

		public long NextLong()
		{
			return ((long)Next(32) << 32) + Next(32);
		}
	}
}
