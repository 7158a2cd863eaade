/*
 * Manages Aliyun OSS transfers of save data. It holds upload and download credentials in
 * ossObjDic, save records in scordDic keyed by operate id, and two OssClient instances built from
 * the credentials. When GameDefines.UseCsharpOss is set, UpLoadToOss and DownLoadFromOss only
 * record a pending operation, and the next FixedUpdate starts a coroutine that calls the client
 * synchronously; otherwise the credentials and record are passed to TalkingDataGA calls.
 * FixedUpdate also runs the key-refresh and save timeouts through static flags. Credentials and
 * records must be stored through the Update methods before a transfer can find them.
 */
using UnityEngine;
using System.Collections;
using Aliyun.OSS;
using System.Threading;
using System.IO;
using Aliyun.OSS.Common;
using Aliyun.OSS.Util;
using System;
using bririlin.unity.ui;
using System.Collections.Generic;
using Assets.MonkeyScript;
using Assets.Scripts.data;


public class OssManager : MonoBehaviour
{
    /// <summary>
    /// One credential set for one direction; type holds the ossType value (1 download, 2 upload) as
    /// an int.
    /// </summary>
    class OssStru
    {
        public int type;
        public string endpoint;
        public string accessKeyId;
        public string accessKeySecret;
        public string token;
        /// <summary>
        /// Filled only by the overloads that take an expiration; the four-argument overloads leave
        /// it null on a new entry or unchanged on an existing one.
        /// </summary>
        public string expiration; //新增更新时间

        public OssStru(ossType type, string _endpoint, string accessKeyId, string accessKeySecret, string token)
        {
            this.endpoint = _endpoint;
            this.type = (int)type;
            this.accessKeyId = accessKeyId;
            this.accessKeySecret = accessKeySecret;
            this.token = token;
        }

        public OssStru(ossType type, string _endpoint, string accessKeyId, string accessKeySecret, string token,string expiration)
        {
            this.endpoint = _endpoint;
            this.type = (int)type;
            this.accessKeyId = accessKeyId;
            this.accessKeySecret = accessKeySecret;
            this.token = token;
            this.expiration = expiration;
        }
    }
    #region 断线重连多久开始上传逻辑
    /// <summary>
    /// 锁屏还原后多久开始上传逻辑处理
    /// </summary>
    public static int MaxOssVerifyMinute = 2;
    #endregion
    /// <summary>
    /// 本地存档上传
    /// </summary>
    public static string OssSaveBucketName = string.Empty;
    public static bool OssSaveBucketIng = false;
    public static bool OssGetBucketName = false;
    public static bool FirstDownloadSys = false;
    /// <summary>
    /// One save record, keyed in scordDic by operatId; a _type of 2 marks a game save when it is
    /// downloaded.
    /// </summary>
    public class ScordStru
    {
        public int operatId;
        public int _type;
        public string bucketName;
        public string bucketKey;
        public long gold;
        public string name;
        public string gameTime;
        public string md5;

        public ScordStru(int operatId, int type, string bucketName, string bucketKey, 
                        long gold, string name, string gameTime, string md5)
        {
            this._type = type;
            this.operatId = operatId;
            this.bucketName = bucketName;
            this.bucketKey = bucketKey;
            int splitCount = bucketKey.Split('/').Length;

            this.gold = gold;
            this.name = name;
            this.gameTime = gameTime;
            this.md5 = md5;
        }

        /// <summary>
        /// Takes the last '/'-separated segment of bucketKey: "a/b/save3" gives "save3", and a key
        /// with no '/' gives itself.
        /// </summary>
        public string scordFileName
        {
            get
            {
                int scord_split_count = bucketKey.Split('/').Length;
                return bucketKey.Split('/')[scord_split_count - 1];
            }
        }

        /// <summary>
        /// Reads a one-digit slot from the end of the file name. "save3" gives 3; a name ending in
        /// two digits, such as "save12", gives -1; a non-digit ending, such as "saveX", gives 0,
        /// the value TryParse leaves on failure. Names shorter than two characters make Substring
        /// throw.
        /// </summary>
        public int slotSite
        {
            get
            {
                int altSiteStrLen = scordFileName.Length;
                string altKeyStr = scordFileName.Substring(altSiteStrLen - 2, 2);
                int testNum = -1;
                if (int.TryParse(altKeyStr, out testNum))
                {
                    return -1;
                }

                string altSite_1 = scordFileName.Substring(altSiteStrLen - 1, 1);
                int altNum = -1;
                int.TryParse(altSite_1, out altNum);
                return altNum;
            }
        }
    }
    enum ossType
    {
        download = 1,
        upload = 2
    }
    /// <summary>
    /// 最后一次获取Key的时间
    /// </summary>
    public static long LastSaveDataTime = 0;
    public static int Save_Once;
    public long CurrServerTime;
    /// <summary>
    /// Maps a save type to the last bucketKey stored for it by UpdateScordDic.
    /// </summary>
    private Dictionary<int, string> ossNamePathDic = new Dictionary<int, string>();
    /// <summary>
    /// Current credentials keyed by (int)ossType, so it holds at most two entries.
    /// </summary>
    private Dictionary<int, OssStru> ossObjDic = new Dictionary<int, OssStru>(2);
    private Dictionary<int, ScordStru> scordDic = new Dictionary<int, ScordStru>();

    private ScordStru currentScord;
    /// <summary>
    /// Credentials captured per upload index on the non-C# path, so the by-index lookups below can
    /// report the key used for that upload.
    /// </summary>
    Dictionary<int, OssStru> ossBackObjDic = new Dictionary<int, OssStru>();
    private byte[] testContent = new byte[20];

    public static bool IsUseOss = false;

    /// <summary>
    /// Insert or overwrite: a later path for the same type replaces the earlier one.
    /// </summary>
    public void setOssNamePathDic(int ossType, string ossPath)
    {
        if (ossNamePathDic.ContainsKey(ossType))
        {
            ossNamePathDic[ossType] = ossPath;
        }
        else
        {
            ossNamePathDic.Add(ossType, ossPath);
        }
    }

    /// <summary>
    /// Returns string.Empty, not null, for a type that has no path.
    /// </summary>
    public string getOssPathByType(int ossType)
    {
        String ossPath = null;
        if (ossNamePathDic.TryGetValue(ossType, out ossPath))
        {
            return ossPath;
        }
        return string.Empty;
    }

    public float fromLastGetKeyTime = 0;
    public static bool logError = false;
    /// <summary>
    /// 获取Key刷新时长
    /// </summary>
    private float keyFreshTime = 20 * 60;
    /// <summary>
    /// Counts the refresh cycles started by FixedUpdate.
    /// </summary>
    public int getKeyFreshTime = 0;
    public int resKeyFreshTime = 0;
    /// <summary>
    /// Static flag meaning a key refresh is pending. It is cleared by the upload credential
    /// setters, by the 10-second timeout, or when it coincides with a pending save.
    /// </summary>
    public static bool GetKeyIng = false;
    public float getKeyTime = 0;
    public float saveBucketTime = 0;
    public void clearCurrentScord()
    {
        currentScord = null;
    }

    /// <summary>
    /// On a miss, TryGetValue sets currentScord to null and this returns false.
    /// </summary>
    public bool SetCurrentScord(int operateId)
    {
        return scordDic.TryGetValue(operateId, out currentScord);
    }

    /// <summary>
    /// Returns a new dictionary, so callers can add or remove keys without touching scordDic, but
    /// its values are the same ScordStru objects.
    /// </summary>
    public Dictionary<int, ScordStru> GetScordList()
    {
        Dictionary<int, ScordStru> retDic = new Dictionary<int, ScordStru>();
        foreach (int i in scordDic.Keys)
        {
            retDic.Add(i, scordDic[i]);
        }
        return retDic;
    }
    /// <summary>
    /// Creates the record on first use, then overwrites its key, bucket, gold, name, time and md5;
    /// an existing record keeps the _type it was created with. The argument order bucketKey,
    /// bucketName is the reverse of the ScordStru constructor's.
    /// </summary>
    public void UpdateScordDic(int operateId, int type, string bucketKey, string bucketName,
        long gold = 0, string name = "", string gameTime = "", string md5 = "")
    {

        ScordStru pStru = null;
        if (!scordDic.TryGetValue(operateId, out pStru))
        {
            pStru = new ScordStru(operateId, type, bucketName, bucketKey, gold, name, gameTime, md5);
            scordDic.Add(operateId, pStru);
        }

        // Static, so other code sees the bucket name from the most recent call, whatever its
        // operate id.
        OssSaveBucketName = bucketName;
        pStru.bucketKey = bucketKey;
        pStru.bucketName = bucketName;
        pStru.gold = gold;
        pStru.name = name;
        pStru.gameTime = gameTime;
        pStru.md5 = md5;
        // Also records the key as the path for this type in ossNamePathDic.
        setOssNamePathDic(type, bucketKey);
    }

    /// <summary>
    /// Deletes the local file named by the record's last key segment, then the record itself; an
    /// unknown id does nothing.
    /// </summary>
    public void DelOneScore(int operateId)
    {
        ScordStru pStru = null;
        if (scordDic.TryGetValue(operateId, out pStru))
        {
            string scordFileName = pStru.scordFileName;
            //删除
            MonkeyData.DelScordFromLocal(scordFileName);
            scordDic.Remove(operateId);
        }
    }
    // Use this for initialization;
    void Awake()
    {
        testContent[0] = 0x02;
        testContent[3] = 0x01;
        testContent[4] = 0x06;
    }

    // Update is called once per frame;
    // FixedUpdate 每秒运行50次;
    // Update 根据运行环境不定;
    void FixedUpdate()
    {
        // Key-refresh time accumulates only while connected, so offline time does not count toward
        // the 1200 seconds.
        if (Globals.Instance.MGSNetManager.Connected == true)
        {

            fromLastGetKeyTime += Time.fixedDeltaTime;
            // A new cycle starts only when no save upload and no key refresh is pending; it resets
            // the counters and marks GetKeyIng without sending anything yet.
            if (fromLastGetKeyTime >= keyFreshTime && !OssSaveBucketIng && !GetKeyIng)
            {
                getKeyFreshTime++;
                fromLastGetKeyTime = 0;
                GetKeyIng = true;
                getKeyTime = 0;
            }
        }
        // Operations queued by UpLoadToOss and DownLoadFromOss start here once each, and resetting
        // to -1 keeps them from restarting on the next tick. Only one upload and one download can
        // be pending, so a second call before this tick replaces the first.
        if (oss_uploadOperateID >= 0)
        {
            StartCoroutine( IE_UploadOssFile(oss_uploadOperateID));
            oss_uploadOperateID = -1;
        }
        if (oss_downloadOperateID >= 0)
        {
            StartCoroutine(IE_DownloadOssFile(oss_downloadOperateID));
            oss_downloadOperateID = -1;
        }



        // When a key refresh and a save are both pending, both are dropped.
        if (GetKeyIng && OssSaveBucketIng)
        {
            OssSaveBucketIng = false;
            GetKeyIng = false;
        }

        if (GetKeyIng)
        {
            getKeyTime += Time.fixedDeltaTime;

            // If more than 10 seconds pass with no upload key arriving through
            // UpdateUpLoadOssStru, the flag is cleared and the key request is sent; at the default
            // 0.02 s step that is about 500 ticks.
            if (getKeyTime > 10)
            {
                getKeyTime = 0;
                GetKeyIng = false;

                NetSender.Instance.RequestOssKey(-1);
                if (logError)
                {
                    Dialog dialog = new Dialog(0, "超时处理");
                    dialog.SetText("超时处理， GetKeyIng");
                    dialog.Show();
                }
            }
        }

        if (OssSaveBucketIng)
        {
            saveBucketTime += Time.fixedDeltaTime;

            // A pending save is given up after 30 seconds, which also ends the wait loop in
            // IE_UploadOssFile.
            if (saveBucketTime > 30)
            {
                saveBucketTime = 0;
                OssSaveBucketIng = false;
                if (logError)
                {
                    Dialog dialog = new Dialog(0, "超时处理");
                    dialog.SetText("超时处理， saveBucketTime");
                    dialog.Show();
                }
            }
        }

        // Called on every fixed step, connected or not.
        MonkeyData.OnOssUpdateSend();


    }
    #region 字典处理 
    /// <summary>
    /// 获取上传到阿里云的key 过期时间
    /// </summary>
    /// <returns></returns>
    public string GetUploadKeyExpiration()
    {
        OssStru pStru = null;
        // Returns string.Empty when no upload key is stored, and null when one was stored only
        // through a four-argument overload.
        if (!ossObjDic.TryGetValue((int)ossType.upload, out pStru))
        {
            return string.Empty;
        }
        return pStru.expiration;
    }

    /// <summary>
    /// 获取从阿里云下载的key 过期时间
    /// </summary>
    /// <returns></returns>
    public string GetDownloadKeyExpiration()
    {
        OssStru pStru = null;
        if (!ossObjDic.TryGetValue((int)ossType.download, out pStru))
        {
            return string.Empty;
        }
        return pStru.expiration;
    }



    /// <summary>
    /// 获取上传key 通过索引编号
    /// </summary>
    /// <param name="indexId"></param>
    /// <returns></returns>
    public string GetUploadKeyExpirationByIndex(int indexId)
    {
        OssStru pStru = null;
        // Reads ossBackObjDic, which only UpLoadToOss fills; the download variant below reads the
        // same dictionary, so for one index both return the same value.
        if (!ossBackObjDic.TryGetValue(indexId, out pStru))
        {
            return string.Empty;
        }
        return pStru.expiration;
    }


    /// <summary>
    /// 获取下载key 通过索引编号 
    /// </summary>
    /// <param name="indexId"></param>
    /// <returns></returns>
    public string GetDownloadKeyExpirationByIndex(int indexId)
    {
        OssStru pStru = null;
        if (!ossBackObjDic.TryGetValue(indexId, out pStru))
        {
            return string.Empty;
        }
        return pStru.expiration;
    }

    /// <summary>
    /// 获取上传到阿里云 AccessKeyId
    /// </summary>
    /// <returns></returns>
    public string GetUploadAccessKeyIdby()
    {
        OssStru pStru = null;
        if (!ossObjDic.TryGetValue((int)ossType.upload, out pStru))
        {
            return string.Empty;
        }
        return pStru.accessKeyId;
    }

    /// <summary>
    /// 获取从阿里云下载 AccessKeyId
    /// </summary>
    /// <returns></returns>
    public string GetDownloadAccessKeyId()
    {
        OssStru pStru = null;
        if (!ossObjDic.TryGetValue((int)ossType.download, out pStru))
        {
            return string.Empty;
        }
        return pStru.accessKeyId;
    }

    /// <summary>
    /// 获取上传 AccessKeyId 按照索引
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public string GetUploadAccessKeyIdByIndex(int index)
    {
        OssStru pStru = null;
        if (!ossBackObjDic.TryGetValue(index, out pStru))
        {
            return string.Empty;
        }
        return pStru.accessKeyId;
    }

    /// <summary>
    /// 获取下载 AccessKeyId  按照索引
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public string GetDownloadAccessKeyIdByIndex(int index)
    {
        OssStru pStru = null;
        if (!ossBackObjDic.TryGetValue(index, out pStru))
        {
            return string.Empty;
        }
        return pStru.accessKeyId;
    }

    /// <summary>
    /// 删除 备份OSS key 按照索引
    /// </summary>
    /// <param name="index"></param>
    public void RemoveBackObjByIndex(int index)
    {
        // Removing an index that is not present does nothing.
        ossBackObjDic.Remove(index);
    }



    /*
     * type 1--download, 2 -- upload
     */
    public void UpdateUpLoadOssStru(string endpoint, string accessKeyId,
                        string accessKeySecret, string token)
    {
        // This overload also builds a new PutClient from the arguments, so it must run before an
        // upload on the C# path; the expiration of an existing entry is left unchanged.
        OssStru pStru = null;
        if (!ossObjDic.TryGetValue((int)ossType.upload, out pStru))
        {
            pStru = new OssStru(ossType.upload, endpoint, accessKeyId, accessKeySecret, token);
            ossObjDic.Add((int)ossType.upload, pStru);
        }
        PutClient = new OssClient(endpoint, accessKeyId, accessKeySecret, token);

        pStru.endpoint = endpoint;
        pStru.accessKeyId = accessKeyId;
        pStru.accessKeySecret = accessKeySecret;
        pStru.token = token;
        // Arriving upload credentials end a pending key refresh, so FixedUpdate will not send its
        // timeout request.
        GetKeyIng = false;
    }

    /// <summary>
    /// 上传 升级版本 增加时间 expiration
    /// </summary>
    /// <param name="endpoint"></param>
    /// <param name="accessKeyId"></param>
    /// <param name="accessKeySecret"></param>
    /// <param name="token"></param>
    /// <param name="expiration"></param>
    public void UpdateUpLoadOssStru(string endpoint, string accessKeyId,
                        string accessKeySecret, string token,string expiration)
    {
        // This overload updates the stored entry, including expiration, but builds no PutClient;
        // the client stays the one made by the last four-argument call.
        OssStru pStru = null;
        if (!ossObjDic.TryGetValue((int)ossType.upload, out pStru))
        {
            pStru = new OssStru(ossType.upload, endpoint, accessKeyId, accessKeySecret, token,expiration);
            ossObjDic.Add((int)ossType.upload, pStru);
        }

        pStru.endpoint = endpoint;
        pStru.accessKeyId = accessKeyId;
        pStru.accessKeySecret = accessKeySecret;
        pStru.token = token;
        pStru.expiration = expiration;
        GetKeyIng = false;
    }



    public void UpdateDownLoadOssStru(string endpoint, string accessKeyId,
                        string accessKeySecret, string token)
    {
        OssStru pStru = null;
        if (!ossObjDic.TryGetValue((int)ossType.download, out pStru))
        {
            pStru = new OssStru(ossType.download, endpoint, accessKeyId, accessKeySecret, token);
            ossObjDic.Add((int)ossType.download, pStru);
        }
        // GetClient is rebuilt here, which the C# download path through GetObject needs; the
        // five-argument overload below does not rebuild it.
        GetClient = new OssClient(endpoint, accessKeyId, accessKeySecret, token);

        pStru.endpoint = endpoint;
        pStru.accessKeyId = accessKeyId;
        pStru.accessKeySecret = accessKeySecret;
        pStru.token = token;
    }


    /// <summary>
    /// 更新增加过期时间
    /// </summary>
    /// <param name="endpoint"></param>
    /// <param name="accessKeyId"></param>
    /// <param name="accessKeySecret"></param>
    /// <param name="token"></param>
    public void UpdateDownLoadOssStru(string endpoint, string accessKeyId,
                        string accessKeySecret, string token, string expiration)
    {
        // Unlike the upload setters, neither download overload clears GetKeyIng.
        OssStru pStru = null;
        if (!ossObjDic.TryGetValue((int)ossType.download, out pStru))
        {
            pStru = new OssStru(ossType.download, endpoint, accessKeyId, accessKeySecret, token, expiration);
            ossObjDic.Add((int)ossType.download, pStru);
        }

        pStru.endpoint = endpoint;
        pStru.accessKeyId = accessKeyId;
        pStru.accessKeySecret = accessKeySecret;
        pStru.token = token;
        pStru.expiration = expiration;
    }
    #endregion

    public bool UpLoadToOss(int indexID, int operateId, string bucketName, string bucketKey,
                                    byte[] contentByte)
    {
        // On the C# path this only records the transfer for the next FixedUpdate and always
        // returns true; otherwise the upload key must exist or false is returned.
        if (GameDefines.UseCsharpOss)
        {
            oss_uploadByte = contentByte;
            oss_uploadOperateID = operateId;
            oss_zhixingid = indexID;

            oss_uploadBucketName = bucketName;
            oss_uploadBucketKey = bucketKey;
        }
        else
        {
            OssStru pStru = null;
            if (!ossObjDic.TryGetValue((int)ossType.upload, out pStru))
            {
                MonkeyGameLog.SendGameError(" UpLoadToOss error no ossObjDic ");
                return false;
            }
            // Add throws if indexID is already present, so an index must be removed with
            // RemoveBackObjByIndex before reuse. The stored entry is the same object that the
            // upload setters modify in place.
            ossBackObjDic.Add(indexID, pStru);
            TalkingDataGA.UpLoadScord(indexID.ToString(), pStru.accessKeyId, pStru.accessKeySecret,
                pStru.token, bucketName, bucketKey, "" + operateId, contentByte);
        }
        return true;
    }


    /// <summary>
    /// 是否下载成功 云游戏档 与 邮件附件
    /// </summary>
    bool _isDownLoadDataPrepared = false;

    public bool isDownLoadDataPrepared
    {
        get
        {
            return _isDownLoadDataPrepared;
        }

        set
        {
            _isDownLoadDataPrepared = value;
        }
    }

    /// <summary>
    /// 是否下载成功 本地存档
    /// </summary>
    bool _isDownLoadDataPrepared_Save = false;

    public bool isDownLoadDataPrepared_Save
    {
        get
        {
            return _isDownLoadDataPrepared_Save;
        }

        set
        {
            _isDownLoadDataPrepared_Save = value;
        }
    }


    public void DownLoadFromOss(int operatId)
    {
        // On the C# path only the id is queued; the record is looked up when the coroutine runs.
        if (GameDefines.UseCsharpOss)
        {
            oss_downloadOperateID = operatId;
        }
        else
        {
            ScordStru pStru = null;
            // On the native path, this returns silently if the record or the download key is
            // missing.
            if (!scordDic.TryGetValue(operatId, out pStru))
            {
                return;
            }
            string bucketName = pStru.bucketName;
            string bucketKey = pStru.bucketKey;

            OssStru downLoadOssStru = null;
            if (!ossObjDic.TryGetValue((int)ossType.download, out downLoadOssStru))
            {
                
                return;
            }
            // The downloaded file is saved under the resource root.
            string saveFilePath = PathKit.RESROOT + string.Empty;
            TalkingDataGA.DownLoadScord(downLoadOssStru.accessKeyId, downLoadOssStru.accessKeySecret,
             downLoadOssStru.token, bucketName, bucketKey, saveFilePath);
        }
    }

    
    /// <summary>
    /// Parameters of the one pending upload, written by UpLoadToOss and read when IE_UploadOssFile
    /// starts.
    /// </summary>
    byte[] oss_uploadByte = null;
    int oss_zhixingid = 0;
    int oss_uploadOperateID = -1;
    string oss_uploadBucketName = string.Empty;
    string oss_uploadBucketKey = string.Empty;

    int oss_downloadOperateID = -1;

    IEnumerator IE_UploadOssFile(int operatId)
    {
        // Copied into locals before the first yield, so a later UpLoadToOss that overwrites the
        // fields cannot change this upload mid-run.
        string bucketName = oss_uploadBucketName;
        string bucketKey = oss_uploadBucketKey;
        int index = oss_zhixingid;

        MemoryStream inStream = new MemoryStream(oss_uploadByte);

        yield return null;

        //把上传的数据并返回MD5给服务器
        string md5 = string.Empty;
        // The put runs synchronously on the main thread, and the returned value is the Content-MD5
        // computed before sending.
        md5 = PutObjectWithMd5(inStream, bucketKey, bucketName);
        yield return null;

        // Status 1 with the MD5 reports a stored save, under the operate id that the answer to the
        // save's request gives its queued item, waited for while the save is pending. Status 0
        // reports a failure.
        if (md5.Length > 0)
        {
            // Waits frame by frame until the queued item at this index has an operate id or the
            // pending save is cleared, for example by the 30-second timeout; either way, the
            // result is then reported with whatever id the item holds.
            while (MonkeyData.getOperateIDFromItem(index) == 0 && OssSaveBucketIng)
            {
                yield return null;
            }
            NetSender.Instance.RequestCheckSaveResult(MonkeyData.getOperateIDFromItem(index), 1, md5);
            // Called only after the result has been sent.
            MonkeyData.OnOperateIDUpdateExit(index);
        }
        else
        {
            // The failure report uses the operate id given to the coroutine, not the item's.
            NetSender.Instance.RequestCheckSaveResult(operatId, 0, md5);
        }

        yield return null;
    }

    IEnumerator IE_DownloadOssFile(int operatId)
    {
        ScordStru pStru = null;
        if (scordDic.TryGetValue(operatId, out pStru))
        {
            yield return null;

            string bucketName = pStru.bucketName;
            string bucketKey = pStru.bucketKey;


            // GetObject returns null after logging any failure, and in that case neither ready
            // flag changes.
            Stream resStream = GetObject(bucketKey, bucketName);
            if (resStream != null)
            {
                // The whole object is read into one buffer sized from the stream's Length, which
                // must fit in an int.
                int hadLen = (int)resStream.Length;
                byte[] data = new byte[hadLen];
                resStream.Seek(0, SeekOrigin.Begin);
                resStream.Read(data, 0, (int)resStream.Length);
                resStream.Close();

                // Set only after the bytes have been copied, so readers never see a half-filled
                // buffer. A game save (type 2) is what TitleForm.LoadGame reads; the rest is the
                // system data that TitleForm.OnOssDownLoadSysSuccess reads.
                if (pStru._type == 2)
                {
                    MonkeyData.TestDownloadNetPlayerData_Save = data;
                    Globals.Instance.MOssManager.isDownLoadDataPrepared_Save = true;
                }
                else
                {
                    MonkeyData.TestDownloadNetPlayerData = data;
                    Globals.Instance.MOssManager.isDownLoadDataPrepared = true;
                }
            }
        }



        yield return null;
    }

    /// <summary>
    /// Synchronous download through GetClient. It returns the content stream, which the caller
    /// closes, or null after logging an OSS exception or any other exception.
    /// </summary>
    public Stream GetObject(string key, string bucketName)
    {
        Stream retStream = null;
        try
        {
            var result = GetClient.GetObject(bucketName, key);

            retStream = result.Content;
            Debug.LogWarning("Get object succeeded");
        }
        catch (OssException ex)
        {
            Debug.LogWarningFormat("Failed with error code: {0}; Error info: {1}. \nRequestID:{2}\tHostID:{3}",
               ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId);
            retStream = null;
        }
        catch (Exception ex)
        {
            Debug.LogWarningFormat("Failed with error info: {0}", ex.Message);
            retStream = null;
        }
        return retStream;
    }

    /// <summary>
    /// Auto-reset, so each Set releases one WaitOne, pairing one BeginGetObject with one callback.
    /// </summary>
    private AutoResetEvent _getevent = new AutoResetEvent(false);
    public void AsyncGetObject(string key, string bucketName)
    {
        try
        {
            var ars = "Notice user: put object finish";
            GetClient.BeginGetObject(bucketName, key, GetObjectCallback, ars.Clone());
            // Blocks the calling thread until GetObjectCallback sets the event; if BeginGetObject
            // throws, the catch runs instead and nothing waits.
            _getevent.WaitOne();
        }
        catch (OssException ex)
        {
            Debug.LogWarningFormat("Failed with error code: {0}; Error info: {1}. \nRequestID:{2}\tHostID:{3}",
                ex.ErrorCode, ex.Message, ex.RequestId, ex.HostId);
        }
        catch (Exception ex)
        {
            Debug.LogWarningFormat("Failed with error info: {0}", ex.Message);
        }

    }

    private void GetObjectCallback(IAsyncResult ar)
    {
        try
        {
            var result = GetClient.EndGetObject(ar);
            var content = result.Content;
            Debug.LogWarning(ar.AsyncState as string);
        }
        catch (Exception ex)
        {
            Debug.LogWarning(ex.Message);
        }
        // Set outside the try so the waiting thread is released on failure as well as success.
        _getevent.Set();
    }


    public string PutObjectWithMd5(Stream content, string key, string bucketName)
    {
        // The MD5 is computed over the full length and sent as ContentMd5 together with
        // ContentLength, so OSS can check the body it receives. Exceptions from PutObject are not
        // caught here and end the calling coroutine.
        string contentMd5 = OssUtils.ComputeContentMd5(content, content.Length);
         var metadata = new ObjectMetadata
         {
             ContentMd5 = contentMd5,
             ContentLength = content.Length
         };
         var result = PutClient.PutObject(bucketName, key, content, metadata);
         Debug.LogWarningFormat("Put object:{0} succeeded", key);
         return contentMd5;
    }

    public void AsyncPutObject(Stream fs, string key, string bucketName)
    {
        var metadata = new ObjectMetadata();
        
        metadata.UserMetadata.Add("mykey1", "myval1");
        metadata.UserMetadata.Add("mykey2", "myval2");
        metadata.CacheControl = "No-Cache";
        metadata.ContentType = "text/html";

        var ars = "Notice user: put object finish";

        PutClient.BeginPutObject(bucketName, key, fs, metadata, PutObjectCallback, ars.ToCharArray());
        // Blocks until PutObjectCallback sets _putevent, whether the put succeeded or failed.
        _putevent.WaitOne();
    }

    private AutoResetEvent _putevent = new AutoResetEvent(false);
    void PutObjectCallback(IAsyncResult ar)
    {
        try
        {
            var result = PutClient.EndPutObject(ar);
            Debug.LogWarning(ar.AsyncState as string);
        }
        catch (Exception ex)
        {
            Debug.LogWarning(ex.Message);
        }
        // Set even when EndPutObject throws, so a failed put still releases AsyncPutObject.
        _putevent.Set();
    }

    /// <summary>
    /// Built only by the four-argument download and upload setters, and null until they run.
    /// </summary>
    OssClient GetClient;
    OssClient PutClient;
}
