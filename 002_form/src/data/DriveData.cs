using System;
using java.io;
using main;
using form;
using bririlin.unity.util;

namespace data {
	/// <summary>
	/// A drive layout of drives.txt (engine position and driven wheels). It changes the car
	/// specks by effect_ (one value per speck id), adds price_ to the cost of developing a car,
	/// and is found by event scripts.
	/// </summary>
	public class DriveData : BaseData {
		private static AppData apdat_ = null;

		public const int STATE_UNFINDED = 0;
		public const int STATE_FINDED = 1;
		public const int FLAG_INIT_FIND = 0x1;

		public string name_;
		public string engine_;
		public string drive_;
		public string explain_;
		public int price_;
		public int[] effect_;
		public int state_ = STATE_UNFINDED;

		public DriveData(int id) {
			if (apdat_ == null) apdat_ = AppData.GetInstance();
			id_ = id;
		}

		public DriveData(int id, string src) {
			if (apdat_ == null) apdat_ = AppData.GetInstance();
			id_ = id;
			Load(src);
		}

		/// <summary>
		/// Columns: id, name, engine, drive, price, effect (28 values, by speck id), explain,
		/// flag.
		/// </summary>
		public void Load(string src) {
			int ct = 0;
			string[] tmp = StringUtil.Split(src, "\t");
			id_ = java.lang.JInteger.ParseInt(tmp[ct++]);
			name_ = tmp[ct++];
			engine_ = tmp[ct++];
			drive_ = tmp[ct++];
			price_ = java.lang.JInteger.ParseInt(tmp[ct++]);
			int[] effect = AppData.GetIntArray(tmp[ct++]);
			effect_ = new int[28];
			Array.Copy(effect, effect_, Math.Min(effect.Length, effect_.Length));
			explain_ = tmp[ct++];
			flag_ = java.lang.JInteger.ParseInt(tmp[ct++]);
		}

		public override void NewGame() {
			state_ = Check(FLAG_INIT_FIND) ? STATE_FINDED : STATE_UNFINDED;
		}

		public override bool CheckNotFind() {
			return state_ == STATE_UNFINDED;
		}

		/// <summary>
		/// Finds the drive and shows it (SubForm 52, table 1).
		/// </summary>
		public SubForm Find() {
			state_ = STATE_FINDED;
			SubForm form = new SubForm(52);
			form.list1_ = new int[] { 1, id_ };
			apdat_.Push(form);
			return form;
		}

		public override void Serialize(OutputStream os) {
			StreamUtil.WriteByte(os, (sbyte)state_);
		}

		public override void Deserialize(InputStream stream) {
			state_ = StreamUtil.ReadByte(stream);
		}
	}
}
