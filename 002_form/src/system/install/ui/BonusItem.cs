/*
 * Holds one install-bonus grant decoded from a binary record: gid, bonus value, receive time in
 * milliseconds, state and install-data gid, then a count and that many gid/flag pairs as
 * GameAppliState. The string constructor first unpacks intent data through IntentUtil, while the
 * byte-array constructor reads its bytes directly. Both parse the same layout, so a format change
 * must be made in both. After construction only ClampBonusValue changes anything.
 */
using java.io;

using bririlin.unity.system;
using bririlin.unity.util;

namespace system.install.ui
{
	public class BonusItem
	{
		private int gid_;

		private int bonusValue_;

		private long receivedTimeMillis_;

		private int state_;

		private int installDataGid_;

		public java.util.Vector<InstallManager.GameAppliState> gameAppliStateList_;

		/// <summary>
		/// Fields are read in fixed order; if reading fails, the exception leaves the constructor,
		/// and IbHelper catches it and reports a bad response.
		/// </summary>
		public BonusItem(string installBonusInfo)
		{
			byte[] buf = IntentUtil.UnpackReceivedData(installBonusInfo);
			ByteArrayInputStream byteArrayInputStream = new ByteArrayInputStream(buf);
			this.gid_ = StreamUtil.ReadInt(byteArrayInputStream);
			this.bonusValue_ = StreamUtil.ReadInt(byteArrayInputStream);
			this.receivedTimeMillis_ = StreamUtil.ReadLong(byteArrayInputStream);
			this.state_ = StreamUtil.ReadInt(byteArrayInputStream);
			this.installDataGid_ = StreamUtil.ReadInt(byteArrayInputStream);
			this.gameAppliStateList_ = new java.util.Vector<InstallManager.GameAppliState>();
			int stateCount = StreamUtil.ReadInt(byteArrayInputStream);
			for (int i = 0; i < stateCount; i++)
			{
				InstallManager.GameAppliState gameAppliState = new InstallManager.GameAppliState();
				gameAppliState.gid_ = StreamUtil.ReadInt(byteArrayInputStream);
				gameAppliState.flag_ = StreamUtil.ReadInt(byteArrayInputStream);
				this.gameAppliStateList_.Add(gameAppliState);
			}
			byteArrayInputStream.Close();
		}

		public BonusItem(byte[] serverBonusInfo)
		{
			ByteArrayInputStream byteArrayInputStream = new ByteArrayInputStream(serverBonusInfo);
			this.gid_ = StreamUtil.ReadInt(byteArrayInputStream);
			this.bonusValue_ = StreamUtil.ReadInt(byteArrayInputStream);
			this.receivedTimeMillis_ = StreamUtil.ReadLong(byteArrayInputStream);
			this.state_ = StreamUtil.ReadInt(byteArrayInputStream);
			this.installDataGid_ = StreamUtil.ReadInt(byteArrayInputStream);
			this.gameAppliStateList_ = new java.util.Vector<InstallManager.GameAppliState>();
			int stateCount = StreamUtil.ReadInt(byteArrayInputStream);
			for (int i = 0; i < stateCount; i++)
			{
				InstallManager.GameAppliState gameAppliState = new InstallManager.GameAppliState();
				gameAppliState.gid_ = StreamUtil.ReadInt(byteArrayInputStream);
				gameAppliState.flag_ = StreamUtil.ReadInt(byteArrayInputStream);
				this.gameAppliStateList_.Add(gameAppliState);
			}
			byteArrayInputStream.Close();
		}

		public int GetGid()
		{
			return this.gid_;
		}

		public int GetBonusValue()
		{
			return this.bonusValue_;
		}

		/// <summary>
		/// Only lowers the value: with max 9999, 12000 becomes 9999 and 500 stays 500.
		/// </summary>
		internal void ClampBonusValue(int max)
		{
			if (this.bonusValue_ > max)
			{
				this.bonusValue_ = max;
			}
		}

		public long GetReceivedTimeMillis()
		{
			return this.receivedTimeMillis_;
		}

		public int GetState()
		{
			return this.state_;
		}

		public int GetInstallDataGid()
		{
			return this.installDataGid_;
		}
	}
}
