/*
 * Describes a queued task: a Type, a list of DataPack entries, and rows of long arguments. Each
 * AddData or AddArgs call copies into a larger new array, and every AddArgs call appends exactly
 * one row. Serialize writes the type, the pack count, each pack, and then the argument rows;
 * Deserialize reads them back in the same order.
 */
using System;
using java.io;
using bririlin.unity.util;

namespace game
{
	public class ReserveTask : ISerializable 
	{
		public Type type_;
		public DataPack[] data_ = new DataPack[0];
		public long[][] args_ = new long[0][];

		public ReserveTask() {
		}

		public ReserveTask(Type type, DataPack data = null) {
			type_ = type;
			if (data != null) {
				AddData (data);
			}
		}

		public void AddData(params DataPack[] data) {
			DataPack[] buf = new DataPack[data_.Length + data.Length];
			System.Array.Copy (data_, 0, buf, 0, data_.Length);
			System.Array.Copy (data, 0, buf, data_.Length, data.Length);
			this.data_ = buf;
		}

		/// <summary>
		/// The int values are widened to long and appended as a single row, so AddArgs(3, 5) adds
		/// the row {3, 5}.
		/// </summary>
		public void AddArgs(params int[] args) {
			long[] buf = new long[args.Length];
			for (int n = 0; n < args.Length; n++) {
				buf [n] = args [n];
			}
			AddArgs (buf);
		}

		public void AddArgs(params long[] args) {
			long[][] buf = new long[args_.Length + 1][];
			System.Array.Copy (args_, 0, buf, 0, args_.Length);
			buf [buf.Length - 1] = args;
			args_ = buf;
		}

		public void Serialize(OutputStream stream)
		{
			StreamUtil.WriteInt(stream, (int)type_);
			StreamUtil.WriteInt(stream, data_.Length);
			for (int n = 0; n < data_.Length; n++) {
				data_ [n].Serialize (stream, true);
			}
			StreamUtil.WriteArray (stream, args_, 4);
		}

		public void Deserialize(InputStream stream)
		{
			this.type_ = (Type)StreamUtil.ReadInt(stream);
			int num = StreamUtil.ReadInt(stream);
			data_ = new DataPack[num];
			for (int n = 0; n < data_.Length; n++) {
				data_ [n] = new DataPack ();
				data_ [n].Deserialize (stream);
			}
			args_ = (long[][])StreamUtil.ReadArray<long[][]> (stream, 4);
		}

		/// <summary>
		/// The type is stored as its int value, so reordering or inserting members changes how
		/// saved tasks are read back.
		/// </summary>
		public enum Type {
			Training,
			SkillLvup,
		}
	}
}
