/*
 * Loads news entries and their banner images for display elsewhere, keeping a copy in device
 * storage. GetInstance creates one shared instance. GetNewsData tries the server list first and
 * falls back to the stored list, then splits each entry into image name, intro, banner intro and
 * URL lists. It loads each banner image from storage or the server, sets active_ only when every
 * image loads, and writes back to storage only data that came from the server. Callers read the
 * lists through the getters after checking isNewsActive.
 */
namespace system.form
{

	using MyFormBase = global::form.MyFormBase;
	using BririlinBase = bririlin.unity.system.BririlinBase;
	using Http = bririlin.unity.io.Http;
	using Image = bririlin.unity.ui.Image;
	using Storage = bririlin.unity.io.Storage;
	using IApplication = bririlin.unity.ui.IApplication;
	using Log = bririlin.unity.util.Log;
	using StringUtil = bririlin.unity.util.StringUtil;
	using JString = java.lang.JString;

	public class NewsForm : MyFormBase
	{
		/// <summary>
		/// 画面ID </summary>
		public const int FORMID_NEWS = 913;

		/// <summary>
		/// Base for both the news list request and the banner image path.
		/// </summary>
		private static readonly string domein_ = bririlin.common.cfg.Config.WEB_SERVER + "/";
		private static readonly string imgPath_ = domein_ + "com/gm900/news/res/";

		private const string PRE_DIR = "news/";

		private const string FILE_NAME = "news.bin";
		/// <summary>
		/// Raw server response, kept so SetNewsDataToDevice can store exactly the bytes received.
		/// </summary>
		private byte[] byteDataList_;

		/// <summary>
		/// Field positions within one '#'-separated entry.
		/// </summary>
		private const int IMG_NAME = 0;
		private string[] imgNameList_;
		private byte[][] byteImgList_;
		private Image[] bnrImgList_;

		private const int INTRO = 1;
		private string[] introList_;

		private const int BNR_INTRO = 2;
		private string[] bnrIntroList_;

		private const int URL = 3;
		private string[] urlList_;

		private static NewsForm news_ = null;

		public bool active_ = false;

		private const char DELIMITER = '#';

		private NewsForm() : base(FORMID_NEWS)
		{
		}

		public override string ToString()
		{
			return "NewsForm";
		}

		/// <summary>
		/// Creates and initializes the single instance on first call and returns the same object
		/// afterwards.
		/// </summary>
		public static NewsForm GetInstance()
		{
			if (news_ == null)
			{
				news_ = new NewsForm();
				news_.Init();
			}

			return news_;
		}

		public override bool Init()
		{
			base.Init();
			return true;
		}

		public override bool Finish()
		{
			base.Finish();
			return true;
		}

		/// <summary>
		/// サーバからお知らせ情報を取得する
		/// </summary>
		private string[] GetNewsDataListFrmSrv()
		{

			string[] dataList;
			try
			{
				// An empty response or any exception returns null, which makes GetNewsData fall
				// back to the stored copy.
				byteDataList_ = BririlinBase.Connect(domein_ + "com/cgi/getNews.php?lang=" + GetLangCodeByNews(), null);
				if (byteDataList_.Length == 0)
				{
					return null;
				}

				string str = JString.New(byteDataList_);
				// Entries are separated by '|'.
				dataList = StringUtil.Split(str, "|");
			}
			catch (System.Exception)
			{
				Log.Info("サーバ取得に失敗したため、端末からお知らせ情報を復帰します。", null);
				return null;
			}

			return dataList;
		}

		/// <summary>
		/// サーバからバナー画像データを取得する
		/// </summary>
		/// <param name="imgName"> 取得画像名 </param>
		private byte[] GetImgDataFrmSrv(string imgName)
		{
			byte[] imgData;
			try
			{
				// An empty response is treated like a failure and returns null.
				imgData = Http.Connect(imgPath_ + "getImgData.php?img=" + imgName, null, false);
				if (imgData.Length == 0)
				{
					return null;
				}
			}
			catch (System.Exception)
			{
				Log.Info("バナー画像の取得に失敗しました。", null);
				return null;
			}

			return imgData;
		}

		/// <summary>
		/// サーバからデータ情報を分離
		/// 配列から指定したインデックスのデータを配列で返却する
		/// </summary>
		private string[] GetDataFromList(string[] dataList, int type)
		{
			// Every entry must have at least type + 1 fields; for the entry a#b#c#d, type 3
			// returns d.
			int dataLen = dataList.Length;
			string[] data = new string[dataLen];

			for (int i = 0;i < dataLen;i++)
			{
				string[] tmpData = dataList[i].Split('#');
				data[i] = tmpData[type];
			}
			return data;
		}

		/// <summary>
		/// お知らせ情報を端末へ保存する
		/// </summary>
		private void SetNewsDataToDevice()
		{
			// Images are stored under their own names, then the list under FILE_NAME; this relies
			// on byteImgList_ having the same length as imgNameList_.
			for (int i = 0, length = imgNameList_.Length;i < length;i++)
			{
				PutPreferences(imgNameList_[i], byteImgList_[i]);
			}

			PutPreferences(FILE_NAME, byteDataList_);
		}

		/// <summary>
		/// 端末からお知らせ情報を取得する
		/// </summary>
		/// <returns> 取得に成功した場合 ... true, 失敗した場合 ... false </returns>
		private bool GetNewsDataFrmDevice()
		{
			// Returns false only when nothing is stored under FILE_NAME; stored bytes are parsed
			// the same way as a server response.
			byte[] byteData = GetPreferences(FILE_NAME);
			if (byteData == null)
			{
				return false;
			}

			string str = JString.New(byteData);
			string[] dataList = StringUtil.Split(str, "|");

			imgNameList_ = GetDataFromList(dataList, IMG_NAME);
			introList_ = GetDataFromList(dataList, INTRO);
			bnrIntroList_ = GetDataFromList(dataList, BNR_INTRO);
			urlList_ = GetDataFromList(dataList, URL);

			return true;
		}


		/// <summary>
		/// サーバからお知らせ情報を取得する
		/// </summary>
		/// <returns> 取得に成功した場合 ... true, 失敗した場合 ... false </returns>
		private bool GetNewsDataFrmSrv()
		{
			string[] dataList = GetNewsDataListFrmSrv();
			if (dataList == null)
			{
				return false;
			}


			imgNameList_ = GetDataFromList(dataList, IMG_NAME);
			introList_ = GetDataFromList(dataList, INTRO);
			bnrIntroList_ = GetDataFromList(dataList, BNR_INTRO);
			urlList_ = GetDataFromList(dataList, URL);

			return true;
		}

		/// <summary>
		/// 永続データに対象データを格納する
		/// </summary>
		/// <param name="key"> キー </param>
		/// <param name="data"> データ </param>
		private void PutPreferences(string key, byte[] data)
		{
			IApplication app = IApplication.GetCurrentApp();

			// All keys are placed under the news/ prefix.
			key = PRE_DIR + key;

			// Null data is stored as an empty array.
			if (data == null)
			{
				data = new byte[0];
			}

			Storage.Write(1, true, key, data);
		}

		/// <summary>
		/// 永続データから対象のデータを取得する
		/// </summary>
		/// <param name="key"> キー </param>
		/// <returns> データ </returns>
		private byte[] GetPreferences(string key)
		{
			IApplication app = IApplication.GetCurrentApp();

			key = PRE_DIR + key;
			return Storage.Read(1, true, key);
		}

		/// <summary>
		/// 永続データが存在するか
		/// </summary>
		/// <param name="key"> キー </param>
		/// <returns> 存在した場合 .... true, 存在していない場合 .... false </returns>
		private bool ExistPreferences(string key)
		{
			IApplication app = IApplication.GetCurrentApp();

			key = PRE_DIR + key;

			// Storage is closed in finally, even when Exists throws.
			Storage storage = Storage.Open(1, true, null);

			try
			{
				return storage.Exists(key);
			}
			finally
			{
				storage.Close();
			}
		}

		private string GetLangCodeByNews()
		{
			// Hyphens are removed from the language code, so en-US becomes enUS.
			return bririlin.unity.util.Language.GetLanguageCode().Replace("-", string.Empty);
		}


		/// <summary>
		/// お知らせ情報を取得する
		/// </summary>
		public void GetNewsData()
		{
			bool didGetData = GetNewsDataFrmSrv();
			if (!didGetData)
			{
				bool didGetFromLocal = GetNewsDataFrmDevice();
				if (!didGetFromLocal)
				{
					Log.Info("表示できるお知らせ情報がありません。", null);
					return;
				}
			}

			int length = imgNameList_.Length;

			bnrImgList_ = new Image[length];

			byteImgList_ = new byte[length][];

			bool error = false;
			for (int i = 0;i < length;i++)
			{
				// A stored image is preferred; otherwise it is fetched from the server.
				if (ExistPreferences(imgNameList_[i]))
				{
					byteImgList_[i] = GetPreferences(imgNameList_[i]);
				}
				else
				{
					byteImgList_[i] = GetImgDataFrmSrv(imgNameList_[i]);
				}

				// One missing image stops the loop and leaves active_ false, so nothing is saved.
				if (byteImgList_[i] == null)
				{
					error = true;
					break;
				}

				bnrImgList_[i] = Image.Load(byteImgList_[i], Image.Format.Default, Image.Filter.Default);
			}

			if (!error)
			{
				// Only server data is saved, since data read from the device is already stored.
				if (didGetData)
				{
					SetNewsDataToDevice();
				}
				active_ = true;
			}
		}

		/// <summary>
		/// 画像情報を取得する
		/// </summary>
		/// <returns> 画像情報 </returns>
		public Image[] GetBnrImgList()
		{
			return bnrImgList_;
		}

		/// <summary>
		/// 広告紹介文を取得する
		/// </summary>
		/// <returns> 広告紹介文 </returns>
		public string[] GetIntroList()
		{
			return introList_;
		}

		/// <summary>
		/// バナー広告紹介文を取得する
		/// </summary>
		/// <returns> バナー広告紹介文 </returns>
		public string[] GetBnrIntroList()
		{
			return bnrIntroList_;
		}

		/// <summary>
		/// URL情報を取得する
		/// </summary>
		/// <returns> URL情報 </returns>
		public string[] GetUrlList()
		{
			return urlList_;
		}

		/// <summary>
		/// お知らせを読み込んだかどうか
		/// </summary>
		/// <returns> 読み込んだ場合 .... true, 読み込んでいない場合 .... false </returns>
		public bool isNewsActive()
		{
			return active_;
		}

	}

}
