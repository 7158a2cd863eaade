/*
 * Holds one entry of the coin log, recording its kind, the balance before and after, optional
 * extra integers and a timestamp, and writes or reads it as binary.
 */
namespace system.coin.ui
{
	using java.io;
	using bririlin.unity.util;

	/// <summary>
	/// コインのログレコード管理クラス
	/// </summary>
	public class CoinLogRecord : ISerializable
	{
		public SecureInt Type = 0;

		public SecureInt Before = 0;

		public SecureInt After = 0;

		public SecureInt[] Params = null;

		public SecureLong Time = 0L;

		/// <summary>
		/// Field order here (Type, Before, After, Time, then Params) must match Deserialize
		/// exactly; Params comes last even though it is declared before Time.
		/// </summary>
		public void Serialize(OutputStream stream)
		{
			StreamUtil.WriteInt(stream, Type);
			StreamUtil.WriteInt(stream, Before);
			StreamUtil.WriteInt(stream, After);
			StreamUtil.WriteLong(stream, Time);
			StreamUtil.WriteArray(stream, Params, 4);
		}

		public void Deserialize(InputStream stream)
		{
			Type = StreamUtil.ReadInt(stream);
			Before = StreamUtil.ReadInt(stream);
			After = StreamUtil.ReadInt(stream);
			Time = StreamUtil.ReadLong(stream);
			Params = StreamUtil.ReadArray<SecureInt[]>(stream, 4);
		}
	}
}
