/*
 * Keeps the ints, longs and strings of a property tree wrapped in SecureInt, SecureLong and
 * SecureString, and does all byte work through a plain Property. Load reads the bytes into a
 * Property and copies the result in through Set. ToByteArray and ToProperty go the other way,
 * unwrapping every value. Both directions recurse through the nested pros, so a tree of any depth
 * converts as a whole.
 */
using java.io;

namespace bririlin.unity.util {
	/// <summary>
	/// A Property whose numbers and strings are kept as Secure values. It reads and writes the
	/// same bytes as Property.
	/// </summary>
	public class SecureProperty : PropertyBase {
		public SecureProperty[] pros;
		public SecureInt[] ints;
		public SecureLong[] lngs;
		public SecureString[] strs;

		public SecureProperty() : base() {
		}

		/// <summary>
		/// A null argument leaves its field null. Every value is copied into a new wrapper, each
		/// bins array is cloned, and each nested SecureProperty is rebuilt from its ToProperty
		/// snapshot, so later changes to the arguments do not reach this object.
		/// </summary>
		public SecureProperty(SecureProperty[] pros, int[] ints, long[] lngs, string[] strs, byte[][] bins) : base() {
			if (ints != null) {
				this.ints = new SecureInt[ints.Length];
				for (int i = 0; i < ints.Length; i++) this.ints[i] = new SecureInt(ints[i]);
			}
			if (lngs != null) {
				this.lngs = new SecureLong[lngs.Length];
				for (int i = 0; i < lngs.Length; i++) this.lngs[i] = new SecureLong(lngs[i]);
			}
			if (strs != null) {
				this.strs = new SecureString[strs.Length];
				for (int i = 0; i < strs.Length; i++) this.strs[i] = SecureString.ValueOf(strs[i]);
			}
			if (bins != null) {
				this.bins = new byte[bins.Length][];
				for (int i = 0; i < bins.Length; i++) this.bins[i] = (byte[])bins[i].Clone();
			}
			if (pros != null) {
				this.pros = new SecureProperty[pros.Length];
				for (int i = 0; i < pros.Length; i++) {
					this.pros[i] = new SecureProperty();
					this.pros[i].Set(pros[i].ToProperty());
				}
			}
		}

		/// <summary>Reads the bytes that ToByteArray (or Property.ToByteArray) wrote.</summary>
		public void Load(byte[] data) {
			// The Property starts as a snapshot of the current values before p.Load reads data
			// into it; Set then replaces every field of this object from the result.
			Property p = ToProperty();
			p.Load(data);
			Set(p);
		}

		private void Set(Property p) {
			// Each section is set to null first, so a section that p lacks ends up null instead of
			// keeping old values.
			ints = null;
			if (p.ints != null) {
				ints = new SecureInt[p.ints.Length];
				for (int i = 0; i < ints.Length; i++) ints[i] = new SecureInt(p.ints[i]);
			}
			lngs = null;
			if (p.lngs != null) {
				lngs = new SecureLong[p.lngs.Length];
				for (int i = 0; i < lngs.Length; i++) lngs[i] = new SecureLong(p.lngs[i]);
			}
			strs = null;
			if (p.strs != null) {
				strs = new SecureString[p.strs.Length];
				for (int i = 0; i < strs.Length; i++) strs[i] = SecureString.ValueOf(p.strs[i]);
			}
			// Unlike the constructor, which clones each array, this takes p's bins by reference,
			// so the byte arrays are shared with p.
			bins = p.bins;
			pros = null;
			if (p.pros != null) {
				pros = new SecureProperty[p.pros.Length];
				for (int i = 0; i < pros.Length; i++) {
					pros[i] = new SecureProperty();
					pros[i].Set(p.pros[i]);
				}
			}
		}

		public override byte[] ToByteArray() {
			return ToProperty().ToByteArray();
		}

		/// <summary>A plain Property holding the current values.</summary>
		public override Property ToProperty() {
			Property p = new Property();
			if (ints != null) {
				p.ints = new int[ints.Length];
				for (int i = 0; i < ints.Length; i++) p.ints[i] = ints[i].Get();
			}
			if (lngs != null) {
				p.lngs = new long[lngs.Length];
				for (int i = 0; i < lngs.Length; i++) p.lngs[i] = lngs[i].Get();
			}
			if (strs != null) {
				p.strs = new string[strs.Length];
				// The static ToString turns a null element into null instead of throwing.
				for (int i = 0; i < strs.Length; i++) p.strs[i] = SecureString.ToString(strs[i]);
			}
			p.SetData(bins);
			if (pros != null) {
				p.pros = new Property[pros.Length];
				for (int i = 0; i < pros.Length; i++) p.pros[i] = pros[i].ToProperty();
			}
			return p;
		}
	}
}
