using System;
using System.IO;
using java.lang;
using bririlin.unity.native;
using bririlin.unity.ui;
using bririlin.unity.util;
using System.Linq;
using System.Collections.Generic;
using bririlin.common.cfg;

namespace bririlin.unity.io
{
  /// <summary>
  /// Each record is one file or one preference entry named by GetFileName. Its stored bytes are an
  /// 8-byte CRC64 of the data followed by the data, all passed through Encrypter.
  /// </summary>
  public class RecordStore
  {
    private const int ADDR_EXIST_FLAG = -4;
    private const int ADDR_NUM_RECORDS = -8;
    private const int RSTORE_MAX = 5;
    private const int RINFO_SIZE = 16 + 9;	/* 先頭7Fで16バイト確保済み */
    private const int RSINFO_SIZE = 8;
    private const int CRC_SIZE = 8;

    private static RecordStore[] recordStores_ = null;
    private static RecordStoreListener listener_ = null;
    private int rsId_;
    private static string[] resourceFiles_ = null;

    private static Storage rootStorage_ = null;
    private static bool usePreference_ = false;

    private Storage storage_;

    private byte[] encryptionKey_ = null;

    public RecordStore(int rsId)
    {
      this.rsId_ = rsId;
      this.storage_ = rootStorage_;
    }

    public RecordStore(int rsId, String assemblyName, byte[] encryptionKey)
    {
      this.rsId_ = rsId;
      this.storage_ = rootStorage_;

      this.encryptionKey_ = encryptionKey;

      if (assemblyName != null && assemblyName.Length > 0)
      {
        this.storage_ = Storage.Open(Storage.Flag.READ_WRITE, true, assemblyName);
      }
    }

    /// <summary>
    /// Preference mode is possible only for app type 2 outside the editor, whatever is passed in.
    /// </summary>
    public static void SetPreferenceMode(bool use)
    {
      usePreference_ = Config.APPLI_TYPE == 2 && !Config.UNITY_EDITOR && use;
    }

    public static bool Setup()
    {
      rootStorage_ = Storage.Open(Storage.Flag.READ_WRITE, true, null);
      return true;
    }

    /// <summary>
    /// When preference mode is off, moves record entries from preferences into files. Only keys of
    /// at least 4 characters that parse as an int are taken.
    /// </summary>
    public static void PreferencesToFile()
    {
      if (usePreference_)
      {
        return;
      }
      string[] keys = BririlinPlugin.GetPreferenceKeys();
      List<object[]> list = new List<object[]>();
      for (int i = 0; i < keys.Length; i++)
      {
        int rsid;
        if (keys[i] == null || keys[i].Length < 4 || !int.TryParse(keys[i], out rsid))
        {
          continue;
        }
        byte[] dat = BririlinPlugin.GetPreference(keys[i]);
        list.Add(new object[] { keys[i], dat });
      }
      for (int j = 0; j < list.Count; j++)
      {
        string key = (string)list[j][0];
        byte[] dat = (byte[])list[j][1];
        // A key is the store id times 1000 plus the record id, so "2015" means store 2, record 15.
        int rcId = int.Parse(key);
        int rsId = rcId / 1000;
        int rsRcId = rcId % 1000;
        RecordStore rs = null;
        try
        {
          rs = new RecordStore(rsId);
          // An existing record is never overwritten, and an empty entry is dropped. The source
          // entry is removed either way unless an exception occurs.
          if (!rs.ExistRecord(rsRcId) && dat.Length > 0)
          {
            string fileName = GetFileName(rsId, rsRcId);
            rootStorage_.Write(fileName, dat);
          }
          BririlinPlugin.RemovePreference(key);
          continue;
        }
        catch (Exception ex)
        {
          Log.Info(ex);
          continue;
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
    }

    /// <summary>
    /// Mirror of PreferencesToFile: when preference mode is on, moves record files into
    /// preferences.
    /// </summary>
    public static void FileToPreferences()
    {
      if (!usePreference_)
      {
        return;
      }
      string[] files = rootStorage_.GetFiles();
      List<object[]> list = new List<object[]>();
      for (int i = 0; i < files.Length; i++)
      {
        int rsid;
        if (files[i] == null || files[i].Length < 4 || !int.TryParse(files[i], out rsid))
        {
          continue;
        }
        byte[] dat = rootStorage_.Read(files[i]);
        list.Add(new object[] { files[i], dat });
      }
      for (int j = 0; j < list.Count; j++)
      {
        string key = (string)list[j][0];
        byte[] dat = (byte[])list[j][1];
        int rcId = int.Parse(key);
        int rsId = rcId / 1000;
        int rsRcId = rcId % 1000;
        RecordStore rs = null;
        try
        {
          rs = new RecordStore(rsId);
          if (!rs.ExistRecord(rsRcId) && dat.Length > 0)
          {
            string fileName = GetFileName(rsId, rsRcId);
            BririlinPlugin.PutPreference(fileName, dat);
          }
          rootStorage_.Delete(key);
          continue;
        }
        catch (Exception ex)
        {
          Log.Info(ex);
          continue;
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
    }

    public static void CreateRecordStore()
    {
      Setup();
    }

    /// <summary>
    /// レコードをストアの末尾に追加する
    /// </summary>
    /// <param name="size">サイズ</param>
    /// <returns>追加したレコードのID（正常終了は0以上の値）</returns>
    public int AddRecord(int size)
    {
      // Store 1 with resource files set holds read-only resources. Writes are ignored and
      // AddRecord returns -1.
      if (this.rsId_ == 1 && RecordStore.resourceFiles_ != null)
      {
        return -1;
      }
      // The new id is one past the highest id present, so gaps left by deleted records are never
      // reused.
      int numRecords = this.GetNumRecords();

      String fileName = GetFileName(this.rsId_, numRecords);
      if (!usePreference_)
      {
        this.storage_.Write(fileName, new byte[0]);
      }
      else
      {
        BririlinPlugin.PutPreference(fileName, new byte[0]);
      }
      return numRecords;
    }

    /// <summary>
    /// レコードをストアの末尾に追加する
    /// </summary>
    /// <param name="data">データ</param>
    /// <returns>追加したレコードのID（正常終了は0以上の値）</returns>
    public int AddRecord(byte[] data)
    {
      if (this.rsId_ == 1 && RecordStore.resourceFiles_ != null)
      {
        return -1;
      }
      int recId = this.AddRecord(data.Length);
      this.WriteRecord(recId, data);
      return recId;
    }

    /// <summary>
    /// record data changed
    /// </summary>
    /// <param name="rcId">ID</param>
    /// <param name="data">データ</param>
    public void WriteRecord(int rcId, byte[] data)
    {
      this.WriteRecord(rcId, new byte[][] { data });
    }

    /// <summary>
    /// record data changed
    /// </summary>
    /// <param name="rcId">ID</param>
    /// <param name="data">データ</param>
    public void WriteRecord(int rcId, byte[][] data)
    {
      if (this.rsId_ == 1 && RecordStore.resourceFiles_ != null)
      {
        return;
      }
      String fileName = GetFileName(this.rsId_, rcId);
      byte[] src = data[0];
      // The caller's array slot is cleared, so data[0] must not be read after this call.
      data[0] = null;
      data = null;
      // For example, 10 data bytes become 18 stored bytes once the 8-byte CRC is added.
      byte[] dst = new byte[src.Length + RecordStore.CRC_SIZE];
      JSystem.Arraycopy(EncodeUtil.LongToByteAry(CRC64.GetValue(src), true), 0, dst, 0, RecordStore.CRC_SIZE);
      JSystem.Arraycopy(src, 0, dst, RecordStore.CRC_SIZE, src.Length);
      if (this.encryptionKey_ != null)
      {
        Encrypter.Encode(dst, this.encryptionKey_);
      }
      else
      {
        Encrypter.Encode(dst);
      }

      if (!usePreference_)
      {
        this.storage_.Write(fileName, dst);
      }
      else
      {
        BririlinPlugin.PutPreference(fileName, dst);
      }
    }

    public bool ExistRecord(int rcId)
    {
      if (this.rsId_ == 1 && RecordStore.resourceFiles_ != null)
      {
        return true;
      }

      IApplication app = IApplication.GetCurrentApp();
      String fileName = GetFileName(this.rsId_, rcId);
      if (!usePreference_)
      {
        return this.storage_.Exists(fileName);
      }
      else
      {
        string[] keys = BririlinPlugin.GetPreferenceKeys();
        return keys.Contains(fileName);
      }
    }

    /// <summary>
    /// record data read
    /// </summary>
    /// <param name="rcId">ID</param>
    /// <returns>byte 配列</returns>
    /// <exception cref="bririlin.unity.util.IllegalFileException">ファイルに異常があるとき.</exception>
    public byte[] ReadRecord(int rcId)
    {
      // 環境データ保存用
      if (this.rsId_ == 1 && RecordStore.resourceFiles_ != null)
      {
        // Resource ids index resourceFiles_ directly, and ".dat" is appended only when the name
        // lacks it.
        return Storage.Read(Storage.Flag.READ, false, resourceFiles_[rcId] + (resourceFiles_[rcId].EndsWith(".dat") ? string.Empty : ".dat"));
      }

      IApplication app = IApplication.GetCurrentApp();
      String fileName = GetFileName(this.rsId_, rcId);
      byte[] data = null;
      if (!usePreference_)
      {
        data = this.storage_.Read(fileName);
      }
      else
      {
        data = BririlinPlugin.GetPreference(fileName);
      }

      // A missing record and an empty record both come back as an empty array, and neither is
      // checked against a CRC.
      if (data == null)
      {
        data = new byte[0];
      }
      if (data.Length == 0)
      {
        return data;
      }

      if (this.encryptionKey_ != null)
      {
        Encrypter.Decode(data, this.encryptionKey_);
      }
      else
      {
        Encrypter.Decode(data);
      }
      long crc = EncodeUtil.ByteAryToLong(data, true);
      byte[] src = new byte[data.Length - RecordStore.CRC_SIZE];
      JSystem.Arraycopy(data, RecordStore.CRC_SIZE, src, 0, src.Length);
      data = null;

      // A mismatch means the data was damaged or was decoded with a different key from the one it
      // was written with.
      if (CRC64.GetValue(src) != crc)
      {
        throw new IllegalFileException();
      }

      return src;
    }

    public void RemoveLastRecord()
    {
      if (this.rsId_ == 1 && RecordStore.resourceFiles_ != null)
      {
        return;
      }
      int numRecords = this.GetNumRecords();
      if (numRecords == 0)
      {
        return;
      }

      String fileName = GetFileName(this.rsId_, numRecords - 1);

      if (!usePreference_)
      {
        this.storage_.Delete(fileName);
      }
      else
      {
        BririlinPlugin.RemovePreference(fileName);
      }
    }

    public void RemoveAllRecord()
    {
      if (this.rsId_ == 1 && RecordStore.resourceFiles_ != null)
      {
        return;
      }
      if (!usePreference_)
      {
        string[] files = this.storage_.GetFiles();
        foreach (string key in files)
        {
          if (this.IsOwnRecordKey(key))
          {
            this.storage_.Delete(key);
          }
        }
      }
      else
      {
        string[] keys = BririlinPlugin.GetPreferenceKeys();
        foreach (string key in keys)
        {
          if (!this.IsOwnRecordKey(key))
          {
            continue;
          }
          BririlinPlugin.RemovePreference(key);
        }
      }
    }

    public int GetRecordSize(int rcId)
    {
      if (this.rsId_ == 1 && RecordStore.resourceFiles_ != null)
      {
        return 0;
      }
      String fileName = GetFileName(this.rsId_, rcId);

      if (!usePreference_)
      {
        return this.storage_.GetSize(fileName);
      }
      byte[] dat = BririlinPlugin.GetPreference(fileName);
      if (dat == null)
      {
        return -1;
      }
      return dat.Length;
    }

    public int GetNumRecords()
    {
      if (this.rsId_ == 1 && RecordStore.resourceFiles_ != null)
      {
        return 0;
      }
      IApplication app = IApplication.GetCurrentApp();
      int numRecords = 0;
      string[] keys = null;
      if (!usePreference_)
      {
        keys = this.storage_.GetFiles();
      }
      else
      {
        keys = BririlinPlugin.GetPreferenceKeys();
      }
      foreach (String key in keys)
      {
        // Only keys whose first character is the digit of rsId count, which holds for store ids 0
        // to 9.
        if (key == null || key.CharAt(0) != '0' + this.rsId_)
        {
          continue;
        }

        // For example, "2015" gives record 15, so the count becomes 16.
        int rcId = JInteger.ParseInt(System.IO.Path.GetFileNameWithoutExtension(key)) % 1000;
        if (numRecords <= rcId)
        {
          numRecords = rcId + 1;
        }
      }
      return numRecords;
    }

    public static RecordStore OpenRecordStore(int rsId)
    {
      return new RecordStore(rsId, null, null);
    }

    public static RecordStore OpenRecordStore(int rsId, String assemblyName, byte[] encryptionKey)
    {
      return new RecordStore(rsId, assemblyName, encryptionKey);
    }

    public static void WriteRecord(int rsId, int rcId, byte[] data)
    {
      RecordStore recStore = null;
      try
      {
        recStore = RecordStore.OpenRecordStore(rsId);
        recStore.WriteRecord(rcId, data);
      }
      finally
      {
        if (recStore != null)
        {
          recStore.CloseRecordStore();
        }
        recStore = null;
      }
    }

    public static byte[] ReadRecord(int rsId, int rcId)
    {
      RecordStore recStore = null;
      try
      {
        recStore = OpenRecordStore(rsId);
        return recStore.ReadRecord(rcId);
      }
      finally
      {
        if (recStore != null)
        {
          recStore.CloseRecordStore();
        }
        recStore = null;
      }
    }

    public void CloseRecordStore()
    {
    }

    /// <summary>
    /// Fixed figures; nothing is measured.
    /// </summary>
    public int GetSizeAvailable()
    {
      return 1024 * 1024;
    }

    public int GetCapacity()
    {
      return this.GetSizeAvailable() + this.GetSize();
    }

    public int GetSize()
    {
      return 0;
    }

    public static int GetRecordInfoSize()
    {
      return RecordStore.RINFO_SIZE + RecordStore.CRC_SIZE;
    }

    private bool IsOwnRecordKey(string key)
    {
      int rcId;
      return key != null && key.Length >= 4 && int.TryParse(key, out rcId) && rcId / 1000 == this.rsId_;
    }

    private int GetDataWriteSize(int size)
    {
      return RecordStore.CRC_SIZE + 1 + size;
    }

    public static void SetListener(RecordStoreListener listener)
    {
      listener_ = listener;
    }

    /// <summary>
    /// ファイル名を取得する。
    /// </summary>
    /// <param name="rsId">レコード識別ID</param>
    /// <param name="rcId">アクセスレコードの識別ID</param>
    /// <returns>
    /// ファイル名を返す
    /// </returns>
    public static String GetFileName(int rsId, int rcId)
    {
      // The record id is zero-padded to three digits, so store 2, record 5 gives "2005".
      return rsId + StringUtil.FormatString(JString.ValueOf(rcId), 3, '0', false);
    }

    public static void SetResourceFiles(string[] files)
    {
      resourceFiles_ = files;
    }

    /// <summary>
    /// Appends a resource at the end of the table and returns its index.
    /// </summary>
    public static int CreateResource(string file)
    {
      if (resourceFiles_ == null)
      {
        resourceFiles_ = new string[0];
      }
      int id = resourceFiles_.Length;
      RegistResource(id, file);
      return id;
    }

    public static void RegistResource(int id, string file)
    {
      if (resourceFiles_ == null)
      {
        resourceFiles_ = new string[0];
      }
      // Grows the table to id + 1 entries, and any skipped slots stay null.
      if (id >= resourceFiles_.Length /*expands*/)
      {
        resourceFiles_ = ArrayUtil.Expand(resourceFiles_, id + 1);
      }
      resourceFiles_[id] = file;
    }

    public static string GetResourceFile(int id)
    {
      if (resourceFiles_ == null || id >= resourceFiles_.Length)
      {
        return null;
      }
      return resourceFiles_[id];
    }
  }
}
