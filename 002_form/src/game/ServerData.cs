/*
 * A singleton that holds the name, rank, play points and wappen_ flags last sent to the server.
 * IsSendRequired compares these against the current save data. Send first registers the score if
 * points have changed since the last registration. It then sends only the differing fields, copies
 * the current values in, and saves system data. Write and Read store these fields as bytes, and
 * Read resets to defaults before reading.
 */
using main;
using java.io;
using bririlin.unity.util;
using bririlin.unity.system;
using system;

namespace game
{
	public class ServerData
	{
		static ServerData instance_;
		static AppData apdat_;
		public string name_;
		public int rank_;
		public long playPoint_;
		public int wappen_;

		public const int WAPPEN_GOLD = 1;
		public const int WAPPEN_PLAT = 2;

		private ServerData()
		{
			apdat_ = AppData.GetInstance();
			this.Init();
		}

		public static ServerData GetInstance()
		{
			if (ServerData.instance_ == null)
			{
				ServerData.instance_ = new ServerData();
			}
			return ServerData.instance_;
		}

		private void Init()
		{
			this.name_ = null;
			this.rank_ = 1;
			this.playPoint_ = 0;
			this.wappen_ = 0;
		}

		/// <summary>
		/// The field order is name, rank, wappen_, then playPoint_, and Read must follow the same
		/// order.
		/// </summary>
		public byte[] Write()
		{
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			try
			{
				StreamUtil.WriteString(os, this.name_);
				StreamUtil.WriteInt(os, this.rank_);
				StreamUtil.WriteInt(os, this.wappen_);
				StreamUtil.WriteLong(os, this.playPoint_);
				return os.ToByteArray();
			}
			finally
			{
				if (os != null)
				{
					os.Close();
				}
				os = null;
			}
		}

		public void Read(byte[] data)
		{
			this.Init();
			// Null or empty data leaves the defaults set by Init.
			if (data == null || data.Length <= 0)
				return;

			ByteArrayInputStream stream = new ByteArrayInputStream(data);
			try
			{
				this.name_ = StreamUtil.ReadString(stream);
				this.rank_ = StreamUtil.ReadInt(stream);
				this.wappen_ = StreamUtil.ReadInt(stream);
				this.playPoint_ = StreamUtil.ReadLong(stream);
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
				stream = null;
			}
		}

		public bool IsSendRequired()
		{
			// C# string != compares values. sysSave_.lngs[1] records the points at the last score
			// registration, so any difference from lngs[0] means a registration is pending.
			bool bRet = (name_ != apdat_.save_.strs[0])
					|| (rank_ != apdat_.save_.ints[53])
					|| (playPoint_ != apdat_.sysSave_.lngs[0])
					|| (apdat_.sysSave_.lngs[1] != apdat_.sysSave_.lngs[0]);

			if (bRet == false)
			{
				// The flags are 1 when item 185 is in stock and 2 when item 186 is in stock, so
				// having both gives 3.
				int wappen = 0;
				if (apdat_.itemData_[185].GetStock() > 0)
					wappen |= WAPPEN_GOLD; // pt ゴールド
				if (apdat_.itemData_[186].GetStock() > 0)
					wappen |= WAPPEN_PLAT; // pt プラチナ

				bRet = (wappen_ != wappen);
			}

			return bRet;
		}

		public void Send()
		{
			BririlinService service = BririlinService.GetInstance();
			// The point mark is updated and system data saved immediately after the registration
			// call, so the score is registered at most once per change.
			if (apdat_.sysSave_.lngs[1] != apdat_.sysSave_.lngs[0])
			{ // 前回送信時のポイント数と違う（ポイントが変わった）
				int cheater = service.IsCheater() ? 1 : 0;
				service.ConnectRegistScore(cheater.ToString(), apdat_.sysSave_.lngs[0] + "", "0", "0");
				apdat_.sysSave_.lngs[1] = apdat_.sysSave_.lngs[0];
				apdat_.SaveSystem();
			}

			int wappen = 0;
			if (apdat_.itemData_[185].GetStock() > 0)
				wappen |= WAPPEN_GOLD; // pt ゴールド
			if (apdat_.itemData_[186].GetStock() > 0)
				wappen |= WAPPEN_PLAT; // pt プラチナ

			GameDataRecord _tmp = new GameDataRecord(0, true);
			
			if (name_ != apdat_.save_.strs[0])
			{
				_tmp.Add("t_user.name", apdat_.save_.strs[0]);
			}
			if (rank_ != apdat_.save_.ints[53])
			{
			    _tmp.Add("rank", (long)apdat_.save_.ints[53]);
			}
			if (playPoint_ != apdat_.sysSave_.lngs[0])
			{
				_tmp.Add("playpoint", apdat_.sysSave_.lngs[0]);
			}
			if (wappen_ != wappen)
			{
			    _tmp.Add("wappen", (long)wappen);
			}

			// とりあえず初期化時にも送る
			if (_tmp.GetNames().Length > 0) {
				service.ConnectGameData(_tmp);
				name_ = apdat_.save_.strs[0];
				rank_ = apdat_.save_.ints[53];
				wappen_ = wappen;
				playPoint_ = apdat_.sysSave_.lngs[0];
				apdat_.SaveSystem();
			}
		}
	}
}
