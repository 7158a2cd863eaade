using System;
using System.Collections.Generic;
using System.Text;

using bririlin.common.cfg;
using bririlin.unity.util;

namespace bririlin.unity.system
{
	/// <summary>
	/// The service's log levels, the backup and the move of the save data to another device
	/// (migration), and the cheat forgiveness checks.
	/// </summary>
	public abstract partial class BririlinBase
	{
		private readonly Dictionary<string, int[]> logLevels_ = new Dictionary<string, int[]>();
		private Func<byte[]> backupMethod_;
		private long lastBackupTime_;
		private int cheatCount_;
		private bool illegalCountry_;
		private bool illegalPackage_;

		/// <summary>
		/// How much is logged of a script's requests: the levels of the request, of the reply and
		/// of a failure; 0 nothing, 1 the script's name, 2 the name and what was sent. A request
		/// is logged at its level once it is answered.
		/// </summary>
		public void SetLogLevel(string cgi, int request, int reply, int error)
		{
			lock (logLevels_)
			{
				logLevels_[cgi] = new int[] { request, reply, error };
			}
		}

		/// <summary>The level of the script's requests (0 request, 1 reply, 2 failure); 0 when none is set.</summary>
		private int GetLogLevel(string path, int kind)
		{
			string cgi = path;
			int q = cgi.IndexOfAny(new char[] { '?', '&' });
			if (q != -1)
			{
				cgi = cgi.Substring(0, q);
			}
			if (cgi.EndsWith(".php"))
			{
				cgi = cgi.Substring(0, cgi.Length - 4);
			}
			lock (logLevels_)
			{
				int[] levels;
				return logLevels_.TryGetValue(cgi, out levels) ? levels[kind] : 0;
			}
		}

		private void LogConnect(string path, int kind, string text)
		{
			int level = GetLogLevel(path, kind);
			if (level >= 2)
			{
				Log.Info(path + " " + text);
			}
			else if (level == 1)
			{
				Log.Info(path);
			}
		}

		// ------------------------------------------------------------------ backup
		/// <summary>The save data that BackupUpload sends (null when there is nothing to back up).</summary>
		public void SetBackupMethod(Func<byte[]> method)
		{
			backupMethod_ = method;
		}

		/// <summary>Sends the save data to the server and remembers when.</summary>
		public void BackupUpload()
		{
			byte[] data = backupMethod_ != null ? backupMethod_() : null;
			if (data == null)
			{
				return;
			}
			Connect("backup.php", data);
			lastBackupTime_ = java.lang.JSystem.CurrentTimeMillis();
		}

		/// <summary>The time of the last backup in milliseconds, 0 when none was made.</summary>
		public long GetLastBackupTime()
		{
			return lastBackupTime_;
		}

		// ------------------------------------------------------------------ migration
		/// <summary>Hands the save data to the server; the reply is the code to read it with on the other device.</summary>
		public string ConnectMigrationStart(byte[] data)
		{
			byte[] res = Connect("migration_start.php", data);
			return Encoding.UTF8.GetString(res).Trim();
		}

		/// <summary>The save data handed over under the code.</summary>
		public byte[] ConnectMigrationRead(string code)
		{
			return Connect("migration_read.php" + MakeQuery("code", code));
		}

		/// <summary>Tells the server the data under the code has arrived.</summary>
		public void ConnectMigrationComplete(string code)
		{
			Connect("migration_complete.php" + MakeQuery("code", code));
		}

		/// <summary>Withdraws the data under the code; the reply is the migration's state.</summary>
		public int ConnectMigrationCancel(string code)
		{
			return ReadState(Connect("migration_cancel.php" + MakeQuery("code", code)));
		}

		/// <summary>The state of the migration under the code (0 waiting for the other device).</summary>
		public int ConnectMigrationState(string code)
		{
			return ReadState(Connect("migration_state.php" + MakeQuery("code", code)));
		}

		private static int ReadState(byte[] res)
		{
			return int.Parse(Encoding.UTF8.GetString(res).Trim());
		}

		/// <summary>Sends the requests queued while the load ran.</summary>
		public void EndConnectBatching()
		{
			ExecuteAsyncConnects();
		}

		/// <summary>Starts the service anew, as after the save data came from another device.</summary>
		public void Reboot()
		{
			login_ = false;
			start_ = false;
			startProgress_ = 0;
		}

		// ------------------------------------------------------------------ cheat checks
		/// <summary>How often the player was found cheating.</summary>
		public int GetCheatCount()
		{
			return cheatCount_;
		}

		/// <summary>Whether the login server found the device in a country the game is not sold in.</summary>
		public bool IsIllegalCountry()
		{
			return illegalCountry_;
		}

		/// <summary>Whether the login server found the game installed from a package not its own.</summary>
		public bool IsIllegalPackage()
		{
			return illegalPackage_;
		}

		/// <summary>The marks of the login reply's lines after the friend id.</summary>
		private void ReadLoginMarks(string[] lines)
		{
			for (int i = 1; i < lines.Length; i++)
			{
				string mark = lines[i].Trim();
				if (mark == "illegal_country")
				{
					illegalCountry_ = true;
				}
				else if (mark == "illegal_package")
				{
					illegalPackage_ = true;
				}
			}
		}
	}
}
