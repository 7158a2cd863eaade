/*
 * Imports a bundled save file named HighLevelPlayer from streaming assets into the game's record
 * store and system save, once per value of banhaogaojizhanghaoNum. FirstTimeCopyStorage, a
 * coroutine on the lazily created singleton, loads the bytes and hands them to
 * ChangeStreamDownloadToStorge. That method reads a small header, then either one block or one
 * block per existing record, and copies fields of the parsed Property blocks into AppData's
 * sysSave_ before saving it. SaveStreamDownloadData and GetStreamStorge are standalone helpers:
 * the first writes raw bytes to the data path, the second reads rs/0001 from streaming assets.
 */
using bririlin.unity.util;
using bririlin.unity.ui;
using bririlin.unity.io;
using PlayerPrefs = bririlin.unity.io.PlayerPrefs;
using System.Collections;
using System;
using UnityEngine;
using System.IO;
using java.io;
using java.lang;
using main;

namespace Assets.Scripts.data
{
    class MonkeyForBanhao
    {

        /// <summary>
        /// Value stored under the PlayerPrefs key BanHaoStorage1 after a successful import;
        /// FirstTimeCopyStorage imports again whenever the stored value differs, so changing this
        /// number causes one more import.
        /// </summary>
        public static int banhaogaojizhanghaoNum = 15;
        /// <summary>
        /// Gates the whole import in FirstTimeCopyStorage; while false the coroutine only yields
        /// once and returns.
        /// </summary>
        private static bool USEBANHAO = false;

        private static MonkeyForBanhao instance;

        public static bool IsCreateRecordStoreOK = false;
        public static MonkeyForBanhao GetInstance()
        {
            if (instance == null)
            {
                instance = new MonkeyForBanhao();
            }
            return instance;
        }

        /// <summary>
        /// Coroutine, so it must be driven by a MonoBehaviour's StartCoroutine; the WWW load needs
        /// frames to finish.
        /// </summary>
        public IEnumerator FirstTimeCopyStorage()
        {
            if (USEBANHAO)
            {

                if (PlayerPrefs.GetInt("BanHaoStorage1") != banhaogaojizhanghaoNum)
                {
                    byte[] decodedBytes = null;
                    string path = PathKit.GetStreamingPathByExt("HighLevelPlayer", string.Empty);
                    WWW www = null;
                    // On Android the streaming path is loaded through WWW and the coroutine waits
                    // for it; on other platforms the file is read straight from disk, and only if
                    // it exists.
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        www = new WWW(path);
                        yield return www;
                        decodedBytes = www.bytes;
                    }
                    else if (System.IO.File.Exists(path))
                    {
                        System.IO.FileStream blockRs = new System.IO.FileStream(path, FileMode.Open, FileAccess.Read);
                        decodedBytes = new byte[blockRs.Length];
                        blockRs.Read(decodedBytes, 0, (int)blockRs.Length);
                        blockRs.Close();
                    }
                        

                    // If the record store is not yet flagged as created, yields one frame before
                    // importing.
                    if (!IsCreateRecordStoreOK)
                    {
                        yield return null;
                    }
                    // Missing or empty data leaves BanHaoStorage1 unchanged, so the import is
                    // tried again on the next run.
                    if (decodedBytes != null && decodedBytes.Length > 0)
                    {
                        ChangeStreamDownloadToStorge(decodedBytes);
                        PlayerPrefs.SetInt("BanHaoStorage1", banhaogaojizhanghaoNum);
                    }
                }

            }
            yield return null;   
        }


        public static void SaveStreamDownloadData(byte[] recv_)
        {
            // FileMode.Create truncates any existing file, so afterwards the file holds exactly
            // the bytes of recv_.
            string path = IApplication.GetCurrentApp().GetDataPath() + "/" + "HighLevelPlayer";
            PathKit.CreateDirIfNotExists(path);
            FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write);
            BinaryWriter writer = new BinaryWriter(fs);

            writer.Flush();
            writer.BaseStream.Seek(0, SeekOrigin.Begin);
            writer.Write(recv_);
            writer.Close();
        }

        /// <summary>
        /// Input layout: 4 skipped bytes, then three single bytes (version, an unused value, record
        /// count), then length-prefixed blocks read by StreamUtil.Read. Parse errors in a block are
        /// swallowed, so a bad block still gets written to the record store but leaves sysSave_ as
        /// it was.
        /// </summary>
        public static void ChangeStreamDownloadToStorge(byte[] recv_)
        {
            string dataApp = IApplication.GetCurrentApp().GetDataPath() + "/";
            string rs = dataApp+"rs/";
            PathKit.CreateDirIfNotExists(dataApp);
            PathKit.CreateDirIfNotExists(rs);

            AppData data = AppData.GetInstance();

            ByteArrayInputStream bis = new ByteArrayInputStream(recv_);
            bis.Skip(4);
            int ver = StreamUtil.ReadByte(bis);
            int inv = StreamUtil.ReadByte(bis);
            int recNum = StreamUtil.ReadByte(bis);
            byte[] data2;

            // Any non-negative count takes this path: exactly one block is read and written,
            // whatever the count says.
            if (recNum >= 0)
            {
                data2 = StreamUtil.Read(bis, true);
                RecordStore.WriteRecord(0, 1, data2);

                try
                {
                    Property prop_ = new Property(AppData.defSaveP_, AppData.defSaveI_, AppData.defSaveL_, AppData.defSaveS_, AppData.defSaveB_);
                    prop_.Load(data2);

                    // Packs three small values into one int, two decimal digits each: ints 1, 2
                    // and 3 give 1*10000 + 2*100 + 3 = 10203.
                    data.sysSave_.ints[6] = prop_.ints[0] * 100 * 100
                        + prop_.ints[1] * 100
                        + prop_.ints[2];
                    data.sysSave_.strs[3] = JString.ValueOf(prop_.lngs[0]);
                    data.sysSave_.strs[2] = prop_.strs[0];
                    data.SaveSystem();
                }
                catch (Exception)
                {
                }

            }
            // A count of -1 means one block per record already in store 0; the loop length comes
            // from that store, not from the input, and a count such as -2 writes nothing.
            if (recNum == -1)
            {
                RecordStore store = null;
                try
                {
                    store = RecordStore.OpenRecordStore(0);
                    int numRecs = store.GetNumRecords();
                    for (int i = 0; i < numRecs; i++)
                    {
                        data2 = StreamUtil.Read(bis, true);
                        store.WriteRecord(i, data2);
                        // Record 0 is overwritten but not parsed; only later records update
                        // sysSave_, so the last parsed record wins.
                        if (0 == i)
                        {
                            continue;
                        }
                        try
                        {
                            Property prop_ = new Property(AppData.defSaveP_, AppData.defSaveI_, AppData.defSaveL_, AppData.defSaveS_, AppData.defSaveB_);
                            prop_.Load(data2);

                            data.sysSave_.ints[6] = prop_.ints[0] * 100 * 100
                                + prop_.ints[1] * 100
                                + prop_.ints[2];
                            data.sysSave_.strs[3] = JString.ValueOf(prop_.lngs[0]);
                            data.sysSave_.strs[2] = prop_.strs[0];
                        }
                        catch (Exception)
                        {
                        }

                    }
                }
                finally
                {
                    if (store != null)
                    {
                        store.CloseRecordStore();
                    }
                    store = null;
                }

                try
                {

                    data.SaveSystem();
                }
                catch (Exception)
                {
                }
            }


            bis.Close();
        }

        /// <summary>
        /// Reads the streaming asset rs/0001 ("rs/000" + 1) in full; returns null when the file is
        /// missing or any exception occurs, logging the message in the latter case.
        /// </summary>
        public static byte[] GetStreamStorge()
        {
            try
            {
                string path = PathKit.GetStreamingPathByExt("rs/000" + (1), string.Empty);
                if (!System.IO.File.Exists(path))
                {
                    return null;
                }
                System.IO.FileStream blockRs = new System.IO.FileStream(path, FileMode.OpenOrCreate, FileAccess.Read);
                byte[] decodedBytes = new byte[blockRs.Length];
                blockRs.Read(decodedBytes, 0, (int)blockRs.Length);
                blockRs.Close();
                return decodedBytes;
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                return null;
            }
        }
    }
}
