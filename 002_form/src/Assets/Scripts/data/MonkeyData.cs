/*
 * Queues game saves for upload to OSS storage and sends them one at a time. It also reads, writes
 * and deletes files under PathKit.RESROOT. SaveData and its wrappers only add an entry to
 * OssUpdateListDic. OnOssUpdateSend, called again and again, first gets a bucket name from the
 * server, then for one unsent entry sends the save request, compresses the bytes and starts the
 * upload, setting OssManager.OssSaveBucketIng so no second upload starts. OnOssPutBucketRes stores
 * the bucket name and operateId from the server reply, and OnOperateIDUpdateExit clears the busy
 * flag and drops the entry. The other methods build save payloads from record stores, extract text
 * tables from an archive and load base game data in a coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using java.io;
using bririlin.common.cfg;
using UnityEngine;
using bririlin.unity.io;
using PlayerPrefs = bririlin.unity.io.PlayerPrefs;
using Debug = UnityEngine.Debug;
using Assets.MonkeyScript;
using bririlin.unity.util;
using game;

namespace Assets.Scripts.data
{
    /// <summary>
    /// Every member except LoadBaseGameData is static, so an instance, such as the one from
    /// GetInstance, is needed only to run that coroutine.
    /// </summary>
    class MonkeyData
    {
        private static ISubscriber _serverAllowSaveToOss;

        #region 2015年4月17日 添加 服务器保存

        /// <summary>
        /// Base of the upload query; callers append file=, index= and date=(...) straight after the
        /// trailing '?'.
        /// </summary>
        public static string SendGaojiZhangHaoUrl = "http://devhost.example/developer/saveGaojiZhangHao/api/upload.php?";

        /// <summary>
        /// Filled by DownloadPlayerNetData and left unchanged when the file is not found.
        /// </summary>
        public static byte[] TestDownloadNetPlayerData = null;
        public static byte[] TestDownloadNetPlayerData_Save = null;


        /// <summary>
        /// 
        /// 2015年10月29日  为了   1保证 脱离服务器之后  发送存储数据到OSS
        ///                        2保证 不出现 存储复数数据  导致种种错误  采用Dic 缓存的方式 保证  OSS 是串行化 单任务
        ///   OSS 上传策略
        /// </summary>
        public class OssUpdateDataBucketItem
        {
            /// <summary>
            /// Key of this entry in OssUpdateListDic; it is passed with the save request, and
            /// OnOssPutBucketRes finds the entry again by the reply's bufIndex.
            /// </summary>
            public int index;
            public int _type;
            public byte[] _data;
            public string scordWholeName;
            public long gold;
            public String gameDate;		//记录保存日期
            public String fileName;		//给玩家看的文件名称
            /// <summary>
            /// Set once the save request and upload have been started, so OnOssUpdateSend never
            /// starts the same entry twice.
            /// </summary>
            public bool isSend;			//记录发送
            /// <summary>
            /// Stays 0 until OnOssPutBucketRes copies it from the server reply.
            /// </summary>
            public int operateId;       //根据返回获得operateId  向服务器验证
        }

        //缓存数据队列
        public static Dictionary<int, OssUpdateDataBucketItem> OssUpdateListDic = new Dictionary<int, OssUpdateDataBucketItem>();
        /// <summary>
        /// Incremented before use in SaveDataToOss, so keys start at 1 and grow with each save.
        /// </summary>
        public static int GI_OssUpdateIndex = 0;	//缓存Dic的索引



        //退出游戏之后 发送 OSS数据保存验证
        public static int getOperateIDFromItem(int index)
        {
            OssUpdateDataBucketItem item = null;
            // Returns 0 both when the entry is gone and when its operateId has not yet arrived.
            if (OssUpdateListDic.TryGetValue(index, out item))
            {
                return item.operateId;
            }
            return 0;
        }

        //保证  退出游戏之后 不会发送给服务器
        public static void OnOperateIDUpdateExit(int index)
        {
            // Clearing the busy flag lets the next OnOssUpdateSend call start the next queued
            // entry; removing an index that is not present does nothing.
            OssManager.OssSaveBucketIng = false;
            OssUpdateListDic.Remove(index);
        }

        /// <summary>
        /// Starts at most one upload per call, so it must be called repeatedly to drain the queue;
        /// it does nothing while disconnected, while an upload is in progress or while
        /// OssManager.GetKeyIng is set.
        /// </summary>
        public static void OnOssUpdateSend()
        {
            //退出时 加入状态判断  不存储
            if (Singleton<Globals>.Instance.MGSNetManager.Connected && !OssManager.OssSaveBucketIng && !OssManager.GetKeyIng)
            {
                foreach (OssUpdateDataBucketItem item in OssUpdateListDic.Values)
                {
                    //还没有第一次存储   发送获得第一次命令
                    if (OssManager.OssSaveBucketName.Length <= 0)
                    {
                        if (OssManager.OssGetBucketName == false)
                        {
                            NetSender.Instance.RequestSaveScord(item.fileName, item.scordWholeName, item.gold, item.gameDate, item._type, item.index);
                        }
                        OssManager.OssGetBucketName = true;
                    }
                    else
                    {
                        //开始发送存储指令
                        if (!item.isSend)
                        {
                            // Each unsent entry sends its own save request, and the server answers
                            // it through OnOssPutBucketRes.
                            NetSender.Instance.RequestSaveScord(item.fileName, item.scordWholeName, item.gold, item.gameDate, item._type, item.index);
                            item.isSend = true;
                            byte[] bytes = null;
                            try
                            {
                                bytes = CompressioManager.Instance.CompressionMemoryData(item._data);
                            }
                            catch (Exception e)
                            {
                                MonkeyGameLog.SendGameError("SaveData CompressionMemoryData error " + (e != null ? e.Message : String.Empty));
                                // Removing the entry and leaving the loop at once stops the
                                // foreach from going on over a dictionary that was just changed,
                                // which would throw.
                                OssUpdateListDic.Remove(item.index);
                                break;
                            }
                            try
                            {
                                string scordPath = Singleton<Globals>.Instance.MOssManager.getOssPathByType(item._type);
                                // An empty path from the OSS manager falls back to
                                // channel/player/game/file; for example channel 7, player 123,
                                // game 100 and file 100_123_slotNum2 give
                                // 7/123/100/100_123_slotNum2.
                                if (scordPath == string.Empty)
                                {
                                    scordPath = ThirdPartyPlatform.ChannelId + "/" + Singleton<Globals>.Instance.MGameDataManager.MActorData.PlayerID + "/" + GameDefines.GAME_ID + "/" + item.scordWholeName;
                                }

                                // A true result marks an upload in progress, which blocks further
                                // sends until the flag is cleared; a false result drops the entry
                                // with no retry.
                                if (Singleton<Globals>.Instance.MOssManager.UpLoadToOss(item.index, item.operateId, OssManager.OssSaveBucketName, scordPath, bytes))
                                {
                                    OssManager.OssSaveBucketIng = true;
                                }
                                else
                                {
                                    OssUpdateListDic.Remove(item.index);
                                }
                            }
                            catch (Exception e)
                            {
                                OssManager.OssSaveBucketIng = false;
                                OssUpdateListDic.Remove(item.index);
                                MonkeyGameLog.SendGameError("SaveData UpLoadToOss error " + (e != null ? e.Message : String.Empty));
                            }
                            // Leaving after the first unsent entry keeps uploads serial and also
                            // ends the enumeration after any removal above.
                            break;
                        }
                    }
                }
            }
        }

        //第一次 OSS存储获得
        public static void OnOssPutBucketRes(rennotia.GS2C_OSS_Put_Bucket_Res res)
        {
            OssUpdateDataBucketItem item;
            // Replies for entries that were already removed are ignored.
            if (!OssUpdateListDic.TryGetValue(res.bufIndex, out item))
            {
                return;
            }
            // The first bucket name received is kept, and later replies do not replace it.
            if (OssManager.OssSaveBucketName.Length <= 0)
            {
                OssManager.OssSaveBucketName = res.bucket;
            }
            item.operateId = res.operateId;

            // In the Windows editor without the C# OSS path, the upload is done here over HTTP,
            // and the entry is finished and removed in this same call.
            if (Application.platform == RuntimePlatform.WindowsEditor && !GameDefines.UseCsharpOss)
            {
                byte[] bytes = CompressioManager.Instance.CompressionMemoryData(item._data);
                // The object key must have at least four '/'-separated parts, and the fourth
                // becomes the file name; for example a/b/c/name gives name.
                string[] str = res.objKey.Split(new char[] { '/' });
                string scordName = str[3];
                string date = getDate();
                int operateId = res.operateId;

                try
                {
                    // HTTP errors are only logged, so the steps below still remove the entry and
                    // report the check.
                    bririlin.unity.io.Http.Connect(SendGaojiZhangHaoUrl + "file=" + scordName + "&index=" + 1 + "&date=(" + date + ")", bytes, true);
                }
                catch (Exception error)
                {
                    UnityEngine.Debug.LogWarning(error);
                }

                OssUpdateListDic.Remove(res.bufIndex);	//到了这个位置 说明已经全部 发送完毕

                // Reports the result for this operateId right away, then clears the busy flag so
                // OnOssUpdateSend can start the next entry.
                NetSender.Instance.RequestCheckSaveResult(operateId, 1, "1234567890abcdefg0WindowsTest");
                if (MailManager.GetMailID > 0)
                {
                    MailManager.NeedCheckMail = true;
                }
                OssManager.OssSaveBucketIng = false;
            }
        }

        #endregion





		/// <summary>
		/// 从 本地载入 文件
		/// </summary>
		/// <returns>The data from local.</returns>
		/// <param name="fileName">File name.</param>
		public static byte[] LoadDataFromLocal ( string fileName )
		{

			// Returns null both for a missing file and for any read error; otherwise the whole
			// file is read into one array.
			try
			{
				string filePath = PathKit.RESROOT + fileName;
				if (!File.Exists(filePath))
				{
					return null;
				}
				FileStream fs = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Read);
				byte[] bytes = new byte[fs.Length];
				fs.Read(bytes, 0, (int)fs.Length);
				fs.Close();
				return bytes;
			}
			catch (Exception e)
			{
				UnityEngine.Debug.Log(e.Message);

				return null;
			}
		}

		/// <summary>
		/// 
		/// 返回 -1 或者服务器中说的 operate Id（如果是外挂触发不相容错误 ）  返回 0 表示 合格 ！
		/// 
		/// 核对方法  ：     首先 将数据进行 比较 如果数据吻合 直接返回 0 
		///                 如果数据不吻合 ，则 找相容错误  如果 找到 返回 operateId
		///                                              没有 ，返回 -1
		/// </summary>
		/// <param name="fileName">File name.</param>
		/// <param name="data">Data.</param>
		public static int CheckMD5 ( string fileName, byte[] data )
		{
			string dataMD5 = DataHelper.GetMD5HashFromByteArry(data);			//将 数据 核对 MD5
			Dictionary<int, OssManager.ScordStru> scordDictionary = Singleton<Globals>.Instance.MOssManager.GetScordList();
			// With no server list, even data that would match counts as not found and gives -1.
			if (scordDictionary == null || scordDictionary.Count < 1)
			{
				return -1;
			}
			// Only the first entry with the same file name is checked: equal hashes give 0 and
			// different ones give that entry's operatId; for example a listed name with operatId
			// 57 and another hash returns 57.
			foreach (OssManager.ScordStru info in scordDictionary.Values)
			{
				if (info.scordFileName.Equals(fileName))
				{
					if (info.md5.Equals(dataMD5))
					{
						return 0;
					}
					else
					{
						return info.operatId;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// 本地 删除
		/// </summary>
		/// <param name="fileName">File name.</param>
		public static void DelScordFromLocal ( string fileName)
		{
			// A missing file is not an error; delete failures are logged and swallowed.
			try
			{
				string filePath = PathKit.RESROOT + fileName;
				if (!File.Exists(filePath))
				{
					return ;
				}
				File.Delete(filePath);
			}
			catch (Exception e)
			{
				UnityEngine.Debug.Log(e.Message);
				return ;
			}
		}

        //测试客户端加载
        public static byte[] GetPlayerNetData()
        {
            // dkey is fixed at -1, so both dkey branches below always run.
            int dkey = -1;
            main.AppData app = main.AppData.GetInstance();
            var devStr = app.platform_;
            string header = "dev=" + devStr + "\n" + "ver" + 100 + "\n";
            if (dkey == -1)
            {
                header = header + "system";
            }
            ByteListOutputStream saveOut = new ByteListOutputStream();
            // Payload layout: the bytes s, a, v, e, 0, then one byte of Config.APPLI_TYPE, one
            // byte of dkey (-1, written as 0xFF), then every record of record store 0 in index
            // order.
            StreamUtil.WriteByte(saveOut, (sbyte)'s');
            StreamUtil.WriteByte(saveOut, (sbyte)'a');
            StreamUtil.WriteByte(saveOut, (sbyte)'v');
            StreamUtil.WriteByte(saveOut, (sbyte)'e');
            StreamUtil.WriteByte(saveOut, (sbyte)'0');
            StreamUtil.WriteByte(saveOut, (sbyte)Config.APPLI_TYPE);
            if (dkey == -1)
            {
                StreamUtil.WriteByte(saveOut, (sbyte)dkey);
                RecordStore rs = null;
                try
                {
                    rs = RecordStore.OpenRecordStore(0);
                    int num = rs.GetNumRecords();
                    for (int i = 0; i < num; i++)
                    {
                        byte[] data = rs.ReadRecord(i);
                        StreamUtil.Write(saveOut, data, true);
                    }
                }
                finally
                {
                    // The finally closes the store even when reading a record throws, and the
                    // exception still reaches the caller.
                    if (rs != null)
                    {
                        rs.CloseRecordStore();
                    }
                    rs = null;
                }
            }
            return saveOut.ToByteArray();
        }

        //测试客户端保存
        public static void DownloadPlayerNetData(string fileName)
        {
            string scordPath = @"\\devhost.example\update\";
            scordPath = scordPath + fileName;
            if (File.Exists(scordPath))
            {
                FileStream fs = new FileStream(scordPath, FileMode.Open, FileAccess.Read);
                TestDownloadNetPlayerData = new byte[fs.Length];
                fs.Read(TestDownloadNetPlayerData, 0, (int)fs.Length);
                fs.Close();
            }
            // The ready flag is set even when the file does not exist, and then
            // TestDownloadNetPlayerData keeps whatever value it had before.
            Singleton<Globals>.Instance.MOssManager.isDownLoadDataPrepared = true;
        }

        //测试客户端保存
        public static void DownloadPlayerNetData_Save(string fileName)
        {
            string scordPath = @"\\devhost.example\update\";
            scordPath = scordPath + fileName;
            if (File.Exists(scordPath))
            {
                FileStream fs = new FileStream(scordPath, FileMode.Open, FileAccess.Read);
                TestDownloadNetPlayerData_Save = new byte[fs.Length];
                fs.Read(TestDownloadNetPlayerData_Save, 0, (int)fs.Length);
                fs.Close();
            }
            // Same as above for the _Save buffer and its own ready flag.
            Singleton<Globals>.Instance.MOssManager.isDownLoadDataPrepared_Save = true;
        }

        //系统默认 存储
        public static void SavePlayerSysData(byte[] data, string gameDate)
        {
            if (!GameDefines.loginFinish)
                return;

            // Slot 99 with type 1 makes SaveData name the file with slot 100; for example game 100
            // and player 123 give 100_123_slotNum100.
            SaveData(data, 99, 0, gameDate, "sys", 1);
        }

        //玩家存储
        public static void SavePlayerNetData(int slotNum, long gold, string gameDate, string fileName)
        {

            if (!GameDefines.loginFinish)
                return;
            // The payload is rebuilt from record store 0 at each save and queued as type 2.
            byte[] data = GetPlayerNetData();
            SaveData(data, slotNum, gold, gameDate, fileName, 2);
        }

        /// <summary>
        /// 获得最新游戏数据 用于拼接玩家存储数据  每次 加载 的时候进行拼接
        /// </summary>
        public IEnumerator LoadBaseGameData()
        {
            // Each buffer is loaded only while it is still null, so later runs keep the first
            // result.
            if (MonkeyMC.LastSystemData == null)
            {
                // The editor reads the streaming-assets file directly, while Android uses WWW
                // because its streaming assets sit inside the app package and cannot be opened
                // with FileStream; other platforms load nothing here.
                string filePath = PathKit.GetStreamingPathByExt("100_slotNum1", string.Empty);
                if (Application.platform == RuntimePlatform.WindowsEditor)
                {
                    if (File.Exists(filePath))
                    {
                        FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                        MonkeyMC.LastSystemData = new byte[fs.Length];
                        fs.Read(MonkeyMC.LastSystemData, 0, (int)fs.Length);
                        fs.Close();
                    }
                    MonkeyMC.LastSystemData = CompressioManager.Instance.DecompressionMemoryData(MonkeyMC.LastSystemData);
                }
                else if (Application.platform == RuntimePlatform.Android)
                {
                    WWW www = null;
                    www = new WWW(filePath);
                    // Yielding pauses the coroutine until the request completes, so the second
                    // file is not requested until this one has finished.
                    yield return www;
                    MonkeyMC.LastSystemData = www.bytes;
                    MonkeyMC.LastSystemData = CompressioManager.Instance.DecompressionMemoryData(MonkeyMC.LastSystemData);
                }
            }




            // Same steps for the second base file, 100_slotNum2, into LastGameData.
            if (MonkeyMC.LastGameData == null)
            {
                string filePath = PathKit.GetStreamingPathByExt("100_slotNum2", string.Empty);
                if (Application.platform == RuntimePlatform.WindowsEditor)
                {
                    if (File.Exists(filePath))
                    {
                        FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                        MonkeyMC.LastGameData = new byte[fs.Length];
                        fs.Read(MonkeyMC.LastGameData, 0, (int)fs.Length);
                        fs.Close();
                    }
                    MonkeyMC.LastGameData = CompressioManager.Instance.DecompressionMemoryData(MonkeyMC.LastGameData);
                }
                else if (Application.platform == RuntimePlatform.Android)
                {
                    WWW www = null;
                    www = new WWW(filePath);
                    yield return www;
                    MonkeyMC.LastGameData = www.bytes;
                    MonkeyMC.LastGameData = CompressioManager.Instance.DecompressionMemoryData(MonkeyMC.LastGameData);
                }
            }
        }

        private static MonkeyData instance = null;

        /// <summary>
        /// Creates the instance on the first call and returns that same instance afterwards.
        /// </summary>
        public static MonkeyData GetInstance()
        {
            if (instance == null)
            {
                instance = new MonkeyData();
            }
            return instance;
        }

        /// <summary>
        /// Stores the string under the key MonkeyStoreData, which ReadData reads back.
        /// </summary>
        private static void SaveData(string saveLocalPayStorge)
        {
            PlayerPrefs.SetString("MonkeyStoreData", saveLocalPayStorge);
        }

        private static string ReadData()
        {
            return PlayerPrefs.GetString("MonkeyStoreData");
        }

        /// <summary>
        /// The stream argument is overwritten with the archive entry's stream, so callers may pass
        /// null; the entry is written under RESROOT with its own name, and the stream is closed
        /// even if writing fails.
        /// </summary>
        private static void SaveSingleTxt(java.io.InputStream stream, bririlin.unity.util.JarInflater jar, string _name)
        {
            try
            {
                stream = jar.GetInputStream(_name);
                byte[] bytes = StreamUtil.Read(stream);
                SaveDataLocalByName(bytes, _name);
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

        /// <summary>
        /// Record 0 of record store 1 holds an archive; its scr.inf entry lists the names of the
        /// entries to extract, and SaveSingleTxt writes each one under RESROOT.
        /// </summary>
        public static void SaveSkiXLS()
        {
            RecordStore rs = RecordStore.OpenRecordStore(1);
            byte[] jarData = rs.ReadRecord(0);
            rs.CloseRecordStore();
            bririlin.unity.util.JarInflater jar = null;
            jar = new bririlin.unity.util.JarInflater(jarData);
            java.io.InputStream stream = null;
            string[] names = bririlin.unity.util.StringUtil.LoadStringArray(jar, "scr.inf", true);
            foreach (string name in names)
            {
                SaveSingleTxt(stream, jar, name);
            }
            if (jar != null)
            {
                jar.Close();
            }
            jar = null;
        }

        /// <summary>
        /// Uses the same archive as SaveSkiXLS, but extracts a fixed list of 21 text tables instead
        /// of reading the list from scr.inf.
        /// </summary>
        public static void SavefukuyaXLS()
        {
            RecordStore rs = RecordStore.OpenRecordStore(1);
            byte[] jarData = rs.ReadRecord(0);
            rs.CloseRecordStore();
            bririlin.unity.util.JarInflater jar = null;
            jar = new bririlin.unity.util.JarInflater(jarData);
            java.io.InputStream stream = null;
            SaveSingleTxt(stream, jar, "manual.txt");
            SaveSingleTxt(stream, jar, "talk.txt");
            SaveSingleTxt(stream, jar, "news.txt");
            SaveSingleTxt(stream, jar, "strtbl.txt");
            SaveSingleTxt(stream, jar, "events.txt");
            SaveSingleTxt(stream, jar, "request.txt");
            SaveSingleTxt(stream, jar, "ranking.txt");
            SaveSingleTxt(stream, jar, "stage.txt");
            SaveSingleTxt(stream, jar, "maker.txt");
            SaveSingleTxt(stream, jar, "job.txt");
            SaveSingleTxt(stream, jar, "coordinate.txt");
            SaveSingleTxt(stream, jar, "trophy.txt");
            SaveSingleTxt(stream, jar, "shop_event.txt");
            SaveSingleTxt(stream, jar, "floor.txt");
            SaveSingleTxt(stream, jar, "item.txt");
            SaveSingleTxt(stream, jar, "talent.txt");
            SaveSingleTxt(stream, jar, "character.txt");
            SaveSingleTxt(stream, jar, "clothes.txt");
            SaveSingleTxt(stream, jar, "combination.txt");
            SaveSingleTxt(stream, jar, "chips.txt");
            SaveSingleTxt(stream, jar, "evtmsgs.txt");
            if (jar != null)
            {
                jar.Close();
            }
            jar = null;
        }

        /// <summary>
        /// FileMode.Create truncates an existing file, so the bytes replace any earlier content at
        /// RESROOT plus the name.
        /// </summary>
        public static void SaveDataLocalByName(byte[] bytes, string _name)
        {
            string writePath = PathKit.RESROOT + _name;
            FileStream f = new FileStream(writePath, FileMode.Create, FileAccess.Write);
            BinaryWriter b = new BinaryWriter(f);
            b.Flush();
            b.BaseStream.Seek(0, SeekOrigin.Begin);
            b.Write(bytes);
            b.Close();
        }

        //玩家存储
        public static void SaveData(byte[] p_bytes, int p_slotNum, long p_gold, string p_gameDate, string p_fileName, int p_type = 2)
        {
            // These log lines run before the login check, so they appear even when the save is
            // skipped.
            if (GameDefines.ShowLog) { Debug.Log("【槽位】****************》" + p_slotNum); Debug.Log("【 ID 】****************》" + Singleton<Globals>.Instance.MGameDataManager.MActorData.PlayerID); }

            if (!GameDefines.loginFinish) return;
            // The file name is the game id, the player id and the slot plus one; for example slot
            // 1 for player 123 in game 100 gives 100_123_slotNum2.
            string saveFileName = GameDefines.GAME_ID + "_" + Singleton<Globals>.Instance.MGameDataManager.MActorData.PlayerID + "_slotNum" + (p_slotNum + 1);

            //去UI	8
            p_fileName = p_fileName.Replace("\x8", string.Empty);

            // useOSS is always true, so every save goes to the OSS queue, and errors while queuing
            // are logged but not rethrown; backspace characters (0x08) have already been stripped
            // from the display name above.
            bool useOSS = true;
            if (useOSS)
            {
                try
                {
                    // This only queues the data; the upload itself happens later in
                    // OnOssUpdateSend.
                    SaveDataToOss(p_bytes, saveFileName, p_gold, p_gameDate, p_fileName, p_type);
                }
                catch (Exception e)
                {
                    MonkeyGameLog.SendGameError("SaveData sendMsg error " + (e != null ? e.Message : String.Empty));
                }
            }

        }

        //保存 数据到 本地中 所有 平台调试 用
        private static void SaveDataToLocal(byte[] content, string saveFileName)
        {
            // Overwrites any existing file of that name under RESROOT.
            string writePath = PathKit.RESROOT + saveFileName;

            //用文件流创建一个 16进制文件  wirtePath 为文件名
            FileStream f = new FileStream(writePath, FileMode.Create, FileAccess.Write);


            //用文件流将文字写进去
            BinaryWriter b = new BinaryWriter(f);
            b.Flush();
            b.BaseStream.Seek(0, SeekOrigin.Begin);
            b.Write(content);
            b.Close();
        }

        //保存2进制文件上 传到 服务器文件 中
        private static void SaveBinByteToLocalServer()
        {
            //获取当前玩家的 存储数据
            int dkey = -1;
            // Builds the same payload as GetPlayerNetData, then posts it over HTTP.
            main.AppData app = main.AppData.GetInstance();
            var devStr = app.platform_;
            string header = "dev=" + devStr + "\n" + "ver" + 100 + "\n";
            if (dkey == -1)
            {
                header = header + "system";
            }
            ByteListOutputStream saveOut = new ByteListOutputStream();
            StreamUtil.WriteByte(saveOut, (sbyte)'s');
            StreamUtil.WriteByte(saveOut, (sbyte)'a');
            StreamUtil.WriteByte(saveOut, (sbyte)'v');
            StreamUtil.WriteByte(saveOut, (sbyte)'e');
            StreamUtil.WriteByte(saveOut, (sbyte)'0');
            StreamUtil.WriteByte(saveOut, (sbyte)Config.APPLI_TYPE);
            if (dkey == -1)
            {
                StreamUtil.WriteByte(saveOut, (sbyte)dkey);
                RecordStore rs = null;
                try
                {
                    rs = RecordStore.OpenRecordStore(0);
                    int num = rs.GetNumRecords();
                    for (int i = 0; i < num; i++)
                    {
                        byte[] data = rs.ReadRecord(i);
                        StreamUtil.Write(saveOut, data, true);
                    }
                }
                finally
                {
                    if (rs != null)
                    {
                        rs.CloseRecordStore();
                    }
                    rs = null;
                }
            }

            //将完整数据分成无数份小包发送
            int maxLen = 20 * 1024 * 1024;
            // The payload is cut into 20 MiB chunks, each stored as {bytes, "save", chunk id}; for
            // example 45 MiB gives chunks of 20, 20 and 5 MiB with ids 0, 1 and 2.
            java.util.Vector listBytes = new java.util.Vector();
            int start = 0;
            int bid = 0;
            while (start < saveOut.Size())
            {
                int len = saveOut.Size() - start;
                if (len > maxLen)
                {
                    len = maxLen;
                }
                listBytes.Add(new object[] { saveOut.ToByteArray(start, len), "save", java.lang.JString.ValueOf(bid) });
                start += maxLen;
                bid++;
            }
            int num2 = listBytes.Size();

            //获取日期
            string date = getDate();
            // The name comes from one segment of RESROOT: with a trailing slash the last split
            // element is empty, so Length-2 is the final directory, for example /x/y/game/ gives
            // game, and Android takes the directory one level above.
            string[] nArry = PathKit.RESROOT.Split(new char[] { '/' });
            string name = String.Empty;
            if (UnityEngine.Application.platform == RuntimePlatform.WindowsPlayer || UnityEngine.Application.platform == RuntimePlatform.WindowsEditor)
            {
                name = nArry[nArry.Length - 2] + "_" + date;
            }
            else if (UnityEngine.Application.platform == RuntimePlatform.Android)
            {
                name = nArry[nArry.Length - 3] + "_" + date;
            }
            else if (UnityEngine.Application.platform == RuntimePlatform.OSXEditor || UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
            {
                name = nArry[nArry.Length - 2] + "_" + date;
            }
            else
            {
                name = nArry[nArry.Length - 2] + "_" + date;
            }
            // Dots, including those in the date, become underscores, so game_YYYY.MM.DD_HH becomes
            // game_YYYY_MM_DD_HH, while the date query parameter keeps its dots.
            name = name.Replace('.', '_');

            // The header bytes make the payload at least seven bytes long, so chunk 0 always
            // exists here.
            object[] nb = (object[])listBytes.ElementAt(0);
            try
            {
                // Only chunk 0 is posted here, and any HTTP error is swallowed.
                bririlin.unity.io.Http.Connect(SendGaojiZhangHaoUrl + "file=" + name + "&index=" + nb[2] + "&date=(" + date + ")", (byte[])nb[0], true);
            }
            catch (Exception)
            {

            }
            nb[0] = null;
            listBytes.RemoveElementAt(0);

        }

        /// <summary>
        /// Returns local time as YYYY.MM.DD_HH with two-digit fields; minutes and seconds are
        /// padded but left out of the result, so calls within the same hour return the same string.
        /// </summary>
        public static String getDate()
        {
            String date = String.Empty;
            java.util.JCalendar cal = java.util.JCalendar.GetInstance();
            cal.SetTime(new java.util.JDate(java.lang.JSystem.CurrentTimeMillis()));
            String year = String.Empty + cal.Get(java.util.JCalendar.YEAR);
            // The month is treated as zero-based, hence the +1; for example 3 becomes 4 and is
            // then padded to 04.
            String month = String.Empty + (cal.Get(java.util.JCalendar.MONTH) + 1);
            if (month.Length == 1)
            {
                month = "0" + month;
            }
            String day = String.Empty + cal.Get(java.util.JCalendar.DAY_OF_MONTH);
            if (day.Length == 1)
            {
                day = "0" + day;
            }
            String hour = String.Empty + cal.Get(java.util.JCalendar.HOUR_OF_DAY);
            if (hour.Length == 1)
            {
                hour = "0" + hour;
            }
            String min = String.Empty + cal.Get(java.util.JCalendar.MINUTE);
            if (min.Length == 1)
            {
                min = "0" + min;
            }
            String sec = String.Empty + cal.Get(java.util.JCalendar.SECOND);
            if (sec.Length == 1)
            {
                sec = "0" + sec;
            }
            date = String.Empty + year + "." + month + "." + day + "_" + hour;
            return date;
        }


        public static void SaveDataToAndroidExternDir(byte[] content)
        {
            // Delegates to SaveBinByteToLocalServer, which builds its own payload from record
            // store 0.
            SaveBinByteToLocalServer();
        }

        /// <summary>
        /// 2015年11月13日 进行修改 为了全平台都用服务器保存
        /// </summary>
        /// <param name="content"></param>
        private static void SaveDataToAndroidExternDir_2(byte[] content)
        {
            // The name is the final RESROOT directory, with dots replaced by underscores.
            string[] nArry = PathKit.RESROOT.Split(new char[] { '/' });
            string name = nArry[nArry.Length - 2];// default is window
            name = name.Replace('.', '_');

            String wirtePath = String.Empty;
            if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
            {
                //C#的写法 直接存到 服务器文件中
                wirtePath = @"\\devhost.example\update\" + name;
                FileStream f = new FileStream(wirtePath, FileMode.Create, FileAccess.Write);
                BinaryWriter b = new BinaryWriter(f);
                b.Flush();
                b.BaseStream.Seek(0, SeekOrigin.Begin);
                b.Write(content);
                b.Close();
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                wirtePath = Application.persistentDataPath;
                wirtePath = wirtePath.Substring(0, wirtePath.IndexOf(@"/Android"));
                wirtePath += @"/welmelia/";
                String wirtePath2 = wirtePath + name;
                string info = String.Empty;
                name += ".save";
                // On Android the bytes go to the native plugin under the name plus .save, and the
                // plugin's message comes back in info.
                bririlin.unity.native.BririlinPlugin.SaveToSd(name, content, out info);
            }
            else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.IPhonePlayer)
            {
                wirtePath = @"\\devhost.example\update\" + name;
            }
        }

        /// <summary>
        ///  上传save 数据到阿里云
        /// </summary>
        /// <param name="content"></param>
        /// <param name="scordWholeName"></param>
        /// <param name="gold"></param>
        /// <param name="gameDate"></param>
        /// <param name="fileName"></param>
        /// <param name="type"></param>
        private static void SaveDataToOss(byte[] content, string scordWholeName, long gold, string gameDate, string fileName, int type)
        {
            // Incrementing first gives each save a new key starting at 1, so Add does not hit a
            // duplicate key on repeated saves.
            GI_OssUpdateIndex++;		//获得索引   处理客户端多次存储错误
            OssUpdateDataBucketItem item = new OssUpdateDataBucketItem();
            item.index = GI_OssUpdateIndex;
            item._type = type;
            item._data = content;
            item.fileName = fileName;
            item.scordWholeName = scordWholeName;
            item.gold = gold;
            item.gameDate = gameDate;
            item.isSend = false;
            // The entry waits here with isSend false until OnOssUpdateSend takes it.
            OssUpdateListDic.Add(GI_OssUpdateIndex, item);

        }
        public static string UserId = "1000";
    }
}
