/*
 * Loads numbered images, seb animations and sounds listed in text files inside an archive opened
 * through JarInflater, and draws seb frames with those images. Loading has two phases: LoadReady
 * reads each type's list file into list_ and totals the entries in loadNum_, then LoadStart loads
 * the entries in time-limited slices on the UI thread, moves them to any explicit IDs and builds
 * texture atlases. The loaded_ flag separates a first pass, which loads entries local to the
 * archive, from later passes, which load only entries that start with a parent-directory prefix.
 * Dispose releases everything in slices and resets the state through _init.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using java.io;
using java.lang;
using java.util;
using bririlin.common.cfg;
using bririlin.unity.io;
using bririlin.unity.util;

namespace bririlin.unity.ui {

/**
 * リソース管理
 */
public class ResourceManager {
	/// <summary>
	/// Indexes into listFile_, LIST_FILE and list_; only the first three types also get an object
	/// array (img, seb, sound).
	/// </summary>
	public const int RES_IMAGE = 0;
	public const int RES_SEB = 1;
	public const int RES_SOUND = 2;
	public const int RES_FIGURE = 3;
	public const int RES_ACT_TABLE = 4;
	public const int RES_TEXTURE = 5;
	public const int RES_GROUP = 6;

	/// <summary>
	/// Positions in SOUND_EXT; LoadStart picks the format as the index of the first extension the
	/// file name ends with, and LoadSound only builds an object for SOUND_OGG.
	/// </summary>
	private const int SOUND_MLD = 0;
	private const int SOUND_MMF = 1;
	private const int SOUND_SPF = 2;
	private const int SOUND_MIDI = 3;
	private const int SOUND_WAVE = 4;
	private const int SOUND_JET = 5;
	private const int SOUND_OGG = 6;

	/// <summary>
	/// Loaded objects, indexed by resource ID after the first LoadStart; IDs with no entry leave
	/// null slots.
	/// </summary>
	public Image[] img;
	public Seb[] seb;
	public SoundBase[] sound;
	/// <summary>
	/// Entry strings per resource type. LoadReady fills them as read, optionally as
	/// 'id&lt;TAB&gt;name'; LoadStart strips the ID and, on the first pass, moves each entry to its
	/// ID's position.
	/// </summary>
	public String[][] list_;
	protected String[] listFile_;
	/// <summary>
	/// Set by LoadReady to "Data/" + Config.ROOT_FOLDER + the archive directory when the archive
	/// reports one; used only as a prefix for sound paths.
	/// </summary>
	protected String directory_;
	/// <summary>
	/// loadNum_ is the progress total, counted by LoadReady and SetLoadFileList; loadCnt_ counts
	/// every entry LoadStart passes, skipped ones included.
	/// </summary>
	protected int loadNum_;
	protected int loadCnt_;
	/// <summary>
	/// False until the first LoadStart finishes; while true, LoadReady does nothing and LoadStart
	/// processes only shared ('../') entries.
	/// </summary>
	protected bool loaded_;
	/// <summary>
	/// Record store and record IDs from Load(int, int). -1 means the manager was not loaded from a
	/// record; any other rsId_ makes images be built from the record and lets LoadJarImages reopen
	/// it.
	/// </summary>
	protected int rsId_ = -1;
	protected int rcId_ = -1;

	/** レコードファイル読み込み時のファイル名追加オプション */
	protected int recordNameBits_ = 255;

	/// <summary>
	/// Every LoadStart call adds this manager; Dispose removes it again.
	/// </summary>
	private static List<ResourceManager> all_ = new List<ResourceManager>();
	private static readonly String[] SOUND_EXT = {"mld", "mmf", "spf", "mid", "wav", "jet", "ogg"};
	/// <summary>
	/// Default list file names per RES_* index; each instance copies them so it can override one.
	/// </summary>
	private static readonly String[] LIST_FILE = {
		"img.inf", "seb.inf", "snd.inf",
		"fig.inf", "act.inf", "tex.inf", "grp.inf",
	};

	/**
	 * コンストラクタ
	 * @param imgList 画像リストファイル名
	 * @param sebList seb リストファイル名
	 * @param sndList 音声リストファイル名
	 * @param figList figリストファイル名
	 * @param actList actリストファイル名
	 * @param texList texリストファイル名
	 * @param grpList grpリストファイル名
	 */
	public ResourceManager(String imgList = null, 
				String sebList = null, 
				String sndList = null, 
				String figList = null, 
				String actList = null, 
				String texList = null, 
				String grpList = null) {
		// Copying keeps overrides out of the shared static array. A null argument keeps the
		// default, so only an empty string disables a type, since LoadReady skips empty names.
		listFile_ = new String[LIST_FILE.Length];
		JSystem.Arraycopy(LIST_FILE, 0, listFile_, 0, LIST_FILE.Length);

		if (imgList != null) {
			listFile_[RES_IMAGE] = imgList;
		}
		if (sebList != null) {
			listFile_[RES_SEB] = sebList;
		}
		if (sndList != null) {
			listFile_[RES_SOUND] = sndList;
		}
		if (figList != null) {
			listFile_[RES_FIGURE] = figList;
		}
		if (actList != null) {
			listFile_[RES_ACT_TABLE] = actList;
		}
		if (texList != null) {
			listFile_[RES_TEXTURE] = texList;
		}
		if (grpList != null) {
			listFile_[RES_GROUP] = grpList;
		}
		_init();
	}

	/** 全リソースの一覧を返します */
	internal static List<ResourceManager> All {
		get {
			return all_;
		}
	}

	/** 処理時間を制限するのに1タスクあたりの処理時間(ミリ秒)を設定 */
	public static int YieldTime {
		// Milliseconds a LoadStart slice may run before it hands control back; shared by all
		// managers.
		get {
			return yieldTime_;
		}

		set {
			yieldTime_ = value;
		}
	}

	/** カスタム画像 */
	public Dictionary<int, Image> CustomImages {
		// Replacement images keyed by texture ID; passed to every seb draw call and preferred by
		// GetImage over img. _init replaces it with an empty dictionary.
		get;
		private set;
	}

	/**
	 * 画像の読み込み
	 * @param src 画像データ
	 * @param format フォーマット
	 * @param filterMode フィルタ
	 */
	public static Image LoadImage(byte[] src, Image.Format format = Image.Format.Default, Image.Filter filterMode = Image.Filter.Default) {
		return Image.Load(src, format, filterMode);
	}

	/**
	 * 画像の読み込み
	 * @param stream 画像データのストリーム
	 * @param format フォーマット
	 * @param filterMode フィルタ
	 */
	public static Image LoadImage(InputStream stream, Image.Format format = Image.Format.Default, Image.Filter filterMode = Image.Filter.Default) {
		return Image.Load(stream, format, filterMode);
	}

	/**
	 * sebの読み込み
	 * @param src sebデータ
	 */
	public static Seb LoadSeb(byte[] src) {
		return new Seb(src);
	}

	/**
	 * sebの読み込み
	 * @param stream sebデータのストリーム
	 */
	public static Seb LoadSeb(InputStream stream) {
		return new Seb(stream);
	}

	/**
	 * 音声の読み込み(バイナリからは非対応)
	 */
	public static SoundBase LoadSound(byte[] src, int format) {
		// Both non-file overloads always throw; sounds can only be loaded by file name.
		throw new System.Exception("loadSound:バイナリからのロードは対応していません。");
	}

	/**
	 * 音声の読み込み(ストリームからは非対応)
	 */
	public static SoundBase LoadSound(InputStream stream, int format) {
		throw new System.Exception("loadSound:ストリームからのロードは対応していません。");
	}

	/**
	 * 音声の読み込み
	 * @param file ファイル名
	 * @param format 音声フォーマット
	 */
	public static SoundBase LoadSound(string file, int format) {
		// The extension is rewritten by Config.ConvertExtension first; any format other than OGG
		// returns null.
		file = Config.ConvertExtension(file);
		SoundBase snd = null;
		if (format == SOUND_OGG) {
			snd = SoundOGG.Load(file);
		}
		return snd;
	}

	/**
	 * 初期化。コンストラクタから呼び出される。
	 */
	protected void _init() {
		_init(false);
	}

	/**
	 * 初期化。コンストラクタから呼び出される。
	 * @param keepFileList ファイルリストの情報を維持するか
	 */
	protected void _init(bool keepFileList) {
		// Empties the object arrays, resets progress and loaded_, and replaces CustomImages;
		// keepFileList true keeps list_ so its entries survive a Dispose.
		img = new Image[0];
		seb = new Seb[0];
		sound = new SoundBase[0];
		if (!keepFileList) {
			// A jagged array with one empty list per LIST_FILE entry, so list_[i].Length is valid
			// for every type before any list is read.
			list_ = JTool.MakeArray<string[][]>(new int[] { LIST_FILE.Length, 0 });
		}
		loadNum_ = loadCnt_ = 0;
		loaded_ = false;

		// 上記で初期化するリソース以外を初期化
		CustomImages = new Dictionary<int, Image>();
	}

	// ロード ========================================================

	/**
	 * リソース情報を一括ロードする
	 * @param data JAR ファイル
	 * @param m3dVer m3dファイルバージョン
	 */
	public void Load(byte[] data, int m3dVer = 3) {
		// The archive built here is closed in finally even if loading throws; the JarInflater
		// overload below leaves closing to its caller.
		JarInflater jar = null;
		try {
			jar = new JarInflater(data);

			Load(jar, m3dVer);
		} finally {
			if (jar != null) {
				jar.Close();
			}
			jar = null;
		}
	}

	/**
	 * リソース情報を一括ロードする
	 * @param jar JAR ファイル
	 * @param m3dVer m3dファイルバージョン
	 */
	public void Load(JarInflater jar, int m3dVer = 3) {
		LoadReady(jar);
		LoadStart(jar, m3dVer);
	}

	/**
	 * @param directory ディレクトリ
	 * @param m3dVer m3dファイルバージョン
	 */
	public void Load(string directory, int m3dVer = 3) {
		// Drops the extension before opening: "data/stage1.jar" becomes "data/stage1".
		int pos = directory.LastIndexOf('.');
		if (pos != -1) {
			directory = StringEx.SubstringJ(directory, 0, pos);
		}

		JarInflater jar = null;
		try {
			jar = new JarInflater(directory);

			LoadReady(jar);
			LoadStart(jar, m3dVer);
		} finally {
			if (jar != null) {
				jar.Close();
			}
			jar = null;
		}
	}

	/**
	 * @param rsId レコードストアID
	 * @param rcId レコードID
	 * @param m3dVer m3dファイルバージョン
	 */
	public void Load(int rsId, int rcId, int m3dVer = 3) {
		JarInflater jar = null;
		try {
			// The IDs are stored only after the record has been opened, and stay set after the
			// archive closes so later image calls can reopen it through OpenJarCache.
			jar = new JarInflater(RecordStore.ReadRecord(rsId, rcId));
			this.rsId_ = rsId;
			this.rcId_ = rcId;

			LoadReady(jar);
			LoadStart(jar, m3dVer);
		} finally {
			if (jar != null) {
				jar.Close();
			}
			jar = null;
		}
	}

	public void Load(System.Reflection.Assembly assembly, string name)
	{
		JarInflater jar = null;
		try {
			jar = new JarInflater(assembly, name);

			LoadReady(jar);
			// Always uses file version 3.
			LoadStart(jar, 3);
		} finally {
			if (jar != null) {
				jar.Close();
			}
			jar = null;
		}
	}
	/**
	 * リソース情報を一括ロードする。読み込み開始までの処理を行う。
	 * @param data JAR ファイル
	 */
	public void LoadReady(byte[] data) {
		JarInflater jar = null;
		try {
			jar = new JarInflater(data);

			LoadReady(jar);
		} finally {
			if (jar != null) {
				jar.Close();
			}
			jar = null;
		}
	}

	/**
	 * リソース情報を一括ロードする。読み込み開始までの処理を行う。
	 * @param jar JAR ファイル
	 */
	public void LoadReady(JarInflater jar) {
		// After a completed load the current lists and objects are kept; otherwise everything is
		// released first, which also empties list_.
		if (loaded_) {
			return;
		}
		Dispose();


		if (jar.GetDirectory() != null) {
			directory_ = "Data/"
					+ Config.ROOT_FOLDER + jar.GetDirectory();
		}

		loadNum_ = 0;
		for (int i = 0; i < listFile_.Length; i++) {
			// An empty list file name disables that type, leaving its list as it is.
			if (StringEx.Length(listFile_[i]) == 0) {
				continue;
			}
			string[] newList = StringUtil.LoadStringArray(jar, listFile_[i]);
			// If the list file yields null, the current list is kept and still trimmed and
			// counted.
			if(newList != null)
				list_[i] = newList;

			for (int j = 0; j < list_[i].Length; j++) {
				list_[i][j] = list_[i][j].Trim();
			}

			// 多言語辞書
			if (Language.GetLanguagePackFolders() != null && newList != null) {
				try {
					Language.UseResourceLanguage = false;
					string[] tmpLangList = StringUtil.LoadStringArray(jar, listFile_[i]);
					Language.UseResourceLanguage = true;

					if (tmpLangList != null) {
						#region 多言語辞書のオブジェクト配置情報の読み取り
						// 使用中のフラグ
						bool[] langFlgs = new bool[256];
						// 辞書のID
						int langId = 0; 
						// IDs follow one rule: an 'id<TAB>' prefix sets the ID, and an entry
						// without one takes the previous ID plus one. For "5\tA", "B", "", "C" the
						// IDs are 5, 6 and 7, because empty entries take no ID. The flag array
						// grows to hold any higher ID.
						foreach (string str in list_[i]) {
							if (null != str && 0 < str.Length) {
								int tabPos = str.IndexOf('\t'); // ID含みの
								if(-1 != tabPos)
									langId = int.Parse(str.Substring(0, tabPos));
								// 必要なら配列を広げてからフラグを立てる
								if(langId >= langFlgs.Length) {
									bool[] langFlgs_ = new bool[langId + 1];
									System.Array.Copy(langFlgs, 0, langFlgs_, 0, langFlgs.Length);
									langFlgs = langFlgs_;
								}
								// 使用フラグを立て
								langFlgs[langId++] = true;
							}
						}
						#endregion

						#region 指定言語のオブジェクトを追加
						// 辞書のID
						langId = 0;
						// The second list is numbered by the same rule; an appended entry keeps
						// its text as written, so a prefixed one gets that ID again in LoadStart.
						foreach (string origStrO in tmpLangList) {
							String origStr = origStrO;
							if (null != origStr)
								origStr = origStr.Trim();
							if (null != origStr && 0 < origStr.Length) {
								int tabPos = origStr.Trim().IndexOf('\t'); // ID含みの
								if (-1 != tabPos)
									langId = int.Parse(origStr.Substring(0, tabPos));
								// まだ書かれていなければ追加
								if (langId >= langFlgs.Length || false == langFlgs[langId]) {
									string[] newStr = new string[list_[i].Length + 1];
									System.Array.Copy(list_[i], newStr, list_[i].Length);
									newStr[newStr.Length - 1] = origStr;
									list_[i] = newStr;
								}
								langId++;
							}
						}
						#endregion
					}
				} catch (System.Exception e) {
					// A failure while merging is logged, and the list stays as far as the merge
					// got.
					Log.Info(e);
				}
			}

			// Counted after merging, so progress includes appended entries.
			loadNum_ += list_[i].Length;
		}

	}

	/**
	 * リソース情報を一括ロードする。
	 * @param data JAR ファイル
	 * @param m3dVer m3dファイルバージョン
	 */
	public void LoadStart(byte[] data,int m3dVer = 3) {
		JarInflater jar = null;
		try {
			jar = new JarInflater(data);
			LoadStart(jar, m3dVer);
		} finally {
			if (jar != null) {
				jar.Close();
			}
			jar = null;
		}
	}

	/**
	 * リソース情報を一括ロードする。
	 * 
	 * @param jar JAR ファイル
	 * @param m3dVer m3dファイルバージョン
	 */
	public void LoadStart(JarInflater jar, int m3dVer = 3) {
		int[][] definedIndex = null;

		all_.Add(this);

		// リスト解析
		if (!loaded_) {
			loadCnt_ = 0;
			// definedIndex[i][j] is the ID from 'id<TAB>name' or -1; "12\tbtn.png" yields ID 12
			// and the entry "btn.png". Parsed only on the first pass, because later passes see
			// entries already stripped.
			definedIndex = new int[list_.Length][]; 

			for (int i = 0; i < list_.Length; i++) {
				definedIndex[i] = new int[list_[i].Length]; // 番号は未定義を常設
				for (int j = 0; j < list_[i].Length; j++) {
					definedIndex[i][j] = -1; // 未定義
					string[] fileName = StringUtil.Split(list_[i][j], "\t");
					if (fileName.Length >= 2) {
						definedIndex[i][j] = JInteger.ParseInt(fileName[0]);
						list_[i][j] = fileName[1];
					}
				}
			}
		}

		// 配列初期化
		if (!loaded_) {
			// Sized by entry count here; the remap after loading resizes them to the highest ID
			// plus one.
			img = new Image[list_[RES_IMAGE].Length];
			seb = new Seb[list_[RES_SEB].Length];
			sound = new SoundBase[list_[RES_SOUND].Length];
		}

		// One cursor per loaded type as {type, next entry index}; cursors outlive each slice, so
		// the next slice resumes where the last stopped.
		int[][] loadTask = new int[][] { new int[] { RES_IMAGE, 0 }, new int[] { RES_SEB, 0 }, new int[] { RES_SOUND, 0 } ,
		};

		// File name per seb slot in this call, used to share data between entries that name the
		// same file.
		string[] sebFileName = new string[list_[RES_SEB].Length];

		while (true) {
			// Each outer iteration runs one slice on the UI thread; the delegate walks the types
			// in order and returns early once YieldTime is spent after a successful load.
			IApplication.GetCurrentApp().RunOnUiThread(delegate {
				long startTime = JSystem.CurrentTimeMillis();
				for (int i = 0; i < loadTask.Length; i++) {

					int type = loadTask[i][0];
					int j = loadTask[i][1];
					while (j < list_[type].Length) {
						// Entries skipped by CheckFileEffective still advance the cursor and the
						// progress count.
						if (!CheckFileEffective(list_[type][j])) {
							// 何もしない
						} else {
							int loadCount = 0;
							if (type == RES_IMAGE) {
								string file = GetFileName(list_[RES_IMAGE][j]);

								// Entry format is 'file,opt,opt', e.g.
								// "bg.png,bin,pt,565,q-10,@2,640x960": binary load, point filter,
								// RGB565, render queue -10, atlas 2, standard size 640 by 960.
								string[] imageFileArray = StringUtil.Split(file, ",");
								file = imageFileArray[0];

								bool useBin = false;
								bool useRes = false;
								string file2 = null;

								Image.Filter filterMode = Image.Filter.Default;
								Image.Format format = Image.Format.Default;
								int optRenderQueue = 0;
								int optAtlasId = -1; // atlas無し
								int stdWidth = 0;
								int stdHeight = 0;
								bool unknownOption = false;

								// Options are tested in this order, so an earlier test wins; they
								// are compared in lower case, but a palette name is kept as
								// written.
								for (int k = 1; k < imageFileArray.Length; k++) {
									var mode = imageFileArray[k].ToLower();
									if (mode == "bin") {
										useBin = true;
									} else if (mode == "res") {
										useRes = true;
									} else if (mode == "pt") {
										filterMode = Image.Filter.Point;
									} else if (mode == "bi") {
										filterMode = Image.Filter.Bilinear;
									} else if (mode == "tri") {
										filterMode = Image.Filter.Trilinear;
									} else if (mode == "24") {
										format = Image.Format.RGB24;
									} else if (mode == "565") {
										format = Image.Format.RGB565;
									} else if (mode == "32") {
										format = Image.Format.ARGB32;
									} else if (mode == "4444") {
										format = Image.Format.ARGB4444;
									} else if (mode.EndsWith(".pal")) {
										file2 = imageFileArray[k];
									} else if (mode.StartsWith("q+") || mode.StartsWith("q-")) {
										// "q+5" parses "5", while "q-5" keeps the sign and parses
										// "-5".
										if (mode[1] == '+') {
											mode = mode.Substring(2);
										} else { // mode[1] == '-'
											mode = mode.Substring(1);
										}
										optRenderQueue = int.Parse(mode);
									}else if (mode.StartsWith("@")) {
										// A bare '@' means atlas 0; the default -1 keeps the image
										// out of every atlas.
										if(mode.Length == 1)
											optAtlasId = 0;
										else
											optAtlasId = int.Parse(mode.Substring(1));
									} else if (mode.Contains('x')) { // 標準の画面サイズ情報
										// A size prefixed with 'e' applies only when
										// Language.English() is true; otherwise the option is
										// ignored.
										if(mode[0] == 'e' || mode[0] == 'E') { // e:英用, E:英用英語(エンコード用)
											mode = mode.Substring(1);
											if(!Language.English()) // 対応していない言語はスキップ
												continue;
										}
										string[] widHeiInfo = mode.Split('x');
										stdWidth = int.Parse(widHeiInfo[0]);
										stdHeight = int.Parse(widHeiInfo[1]);
									} else {
										unknownOption = true;
									}
								}

								if (Config.PRINT && unknownOption) {
									Log.Info("ｲﾒｰｼﾞのｵﾌﾟｼｮﾝが[bin][res][pt][bi][tri][24][32][565][4444][*.pal][q][@]のどれにも当てはまりません:" + list_[RES_IMAGE][j], null);
								}

								try {
									// Four ways to build the image: from the record when rsId_ is
									// set (no data read here), from archive bytes as binary, from
									// a resource path under the archive directory, or from archive
									// bytes through LoadImage. On a later pass the byte paths skip
									// files missing from the archive.
									if (rsId_ != -1) {
										img[j] = new Image(rsId_, rcId_, file, file2, format, filterMode);
									} else if (useBin) {
										if (!loaded_ || jar.Exist(file)) {
											byte[] src = jar.GetData(file);
											byte[] paletteSrc = (file2 != null) ? jar.GetData(file2) : null;
											// When a palette file is given, its data is applied to
											// the image bytes before decoding.
											byte[] srcModified = Image.OverwritePaletteData(src, paletteSrc);
											img[j] = new Image(srcModified, format, filterMode);
										}
									} else if (useRes) {
										img[j] = new Image(jar.GetDirectory() + file, file2, format, filterMode);
									} else {
										if (!loaded_ || jar.Exist(file)) {
											byte[] src = jar.GetData(file);
											byte[] paletteSrc = (file2 != null) ? jar.GetData(file2) : null;
											byte[] srcModified = Image.OverwritePaletteData(src, paletteSrc);
											img[j] = LoadImage(srcModified, format, filterMode);
										}
									}

									img[j].SetStandardResolution(stdWidth, stdHeight);

									if (useBin && img[j] != null) {
										// useBin_ tells LoadJarImages to re-read this image's
										// bytes from the record.
										img[j].useBin_ = true;
									}
									if( img[j] != null ) {
										img[j].imageAtlasId_ = optAtlasId;
									}
									img[j].renderQueue_ = optRenderQueue;

									// 画像名
									if ((recordNameBits_ & 1) != 0) {
										if (img[j] != null) {
											img[j].SetName(file);
										}
									}

									// Only successful loads count towards the yield check; a
									// failure is logged and the loop moves on.
									loadCount++;
								} catch (System.Exception e) {
									Log.Error("loadImageに失敗:" + file, e);
								}

							} else if (type == RES_SEB) {
								string file = GetFileName(list_[RES_SEB][j]);

								string[] sebFileArray = StringUtil.Split(file, ",");
								bool isReverseX = false;
								bool isReverseY = false;

								int optSebCacheSize = 0;

								// Options are keyed by first letter: 'u' mirrors X, 'v' mirrors Y,
								// and "c64" sets cache size 64.
								for (int k = 1; k < sebFileArray.Length; k++) {
									char c = StringEx.CharAt(sebFileArray[k], 0);
									if (c == 'u') {
										isReverseX = true;
									} else if (c == 'v') {
										isReverseY = true;
									} else if (c == 'c') {
										optSebCacheSize = JInteger.ParseInt(sebFileArray[k].Substring(1));
									}
								}
								file = sebFileArray[0];

								sebFileName[j] = file;
								try {
									
									Seb sebKeeper = null;
									// An earlier slot in this call with the same file lends its
									// Seb to the copy constructor instead of reading the file
									// again.
									for (int k = 0; k < j; k++) {
										if (! file.Equals(sebFileName[k])) {
											continue;
										}
										sebKeeper = seb[k];
										break;
									}

									if (sebKeeper == null) {
										seb[j] = LoadSeb(jar.GetData(file));
									} else {
										seb[j] = new Seb(sebKeeper);
									}

									// seb名
									if ((recordNameBits_ & 2) != 0) {
										seb[j].SetName(file);
									}
								
									
									// Each Seb is linked back to this manager.
									seb[j].Resource = this;
									seb[j].Reverse(isReverseX, isReverseY);

									if (optSebCacheSize > 0) {
										seb[j].SetCacheSize(optSebCacheSize);
									}

									loadCount++;
								} catch (System.Exception e) {
									Log.Error("loadSebに失敗:" + file, e);
								}
							} else if (type == RES_SOUND) {
								// Sound entries take no options: the name is lower-cased, its
								// extension converted, and the format chosen from SOUND_EXT; with
								// no matching extension the slot is skipped.
								String file = Config.ConvertExtension(StringEx.ToLowerCase(list_[RES_SOUND][j]));
								int format = -1;
								for (int k = 0; k < SOUND_EXT.Length; k++) {
									if (file.EndsWith(SOUND_EXT[k])) {
										format = k;
										break;
									}
								}
								if (format != -1) {
									try {
										// Sound paths are prefixed with directory_, which
										// LoadReady set from the archive.
										string dir = (directory_ == null) ? string.Empty : directory_;
										sound[j] = LoadSound(dir + file, format);

										// サウンド名
										if ((recordNameBits_ & 4) != 0) {
											sound[j].SetName(file);
										}

										loadCount++;
									} catch (System.Exception e) {
										Log.Error("loadSoundに失敗:" + file, e);
									}
								}
							}
							// An entry that triggers the yield advances the cursor before
							// returning, so the next slice starts at the following entry. Only
							// entries skipped by CheckFileEffective never reach this return.
							if (loadCount > 0 && JSystem.CurrentTimeMillis() - startTime >= ResourceManager.YieldTime) {
								loadTask[i][1]++;
								loadCnt_++;
								return;
							}
						}
						// Reached by skipped entries and by loads that finish inside the time
						// budget.
						j++;
						loadTask[i][1]++;
						loadCnt_++;
					}
				}
			}, true);
			// After each slice, loading goes on until every cursor has reached the end of its
			// list.
			bool completed = true;
			for (int i = 0; i < loadTask.Length; i++) {
				if (loadTask[i][1] < list_[loadTask[i][0]].Length) {
					completed = false;
				}
			}
			if (completed) {
				break;
			}
		}

		// Image/SEB/Sound ----

		if (!loaded_) {
			// First pass only: each entry moves to its ID. len is the entry count or the highest
			// ID plus one, whichever is larger, and an entry without an ID takes the smallest
			// number no entry holds yet. IDs -1, 0, -1, 4 become 1, 0, 2, 4 in a list of length 5,
			// with slot 3 null.
			for (int i = 0; i < definedIndex.Length; i++) {
				int len = definedIndex[i].Length;
				for (int j = 0; j < definedIndex[i].Length; j++) {
					if (definedIndex[i][j] + 1 > len) {
						len = definedIndex[i][j] + 1;
					}
				}
				for (int j = 0; j < definedIndex[i].Length; j++) {
					int k = 0;
					while (definedIndex[i][j] == -1) {
						bool used = false;
						for (int l = 0; l < definedIndex[i].Length; l++) {
							if (definedIndex[i][l] == k) {
								used = true;
							}
						}
						if (! used) {
							definedIndex[i][j] = k;
						}
						k++;
					}
				}
				// Two entries with the same ID land in one slot, and the later one stays there.
				String[] newList = new String[len];
				for (int j = 0; j < list_[i].Length; j++) {
					newList[definedIndex[i][j]] = list_[i][j];
				}
				list_[i] = newList;
				// Types with object arrays move their objects too; the other types move only their
				// list_ entries.
				if (i == RES_IMAGE) {
					Image[] newImages = new Image[len];
					for (int j = 0; j < img.Length; j++) {
						newImages[definedIndex[i][j]] = img[j];
					}
					img = newImages;
				} else if (i == RES_SEB) {
					Seb[] newSebing = new Seb[len];
					for (int j = 0; j < seb.Length; j++) {
						newSebing[definedIndex[i][j]] = seb[j];
					}
					seb = newSebing;
				} else if (i == RES_SOUND) {
					SoundBase[] newSounds = new SoundBase[len];
					for (int j = 0; j < sound.Length; j++) {
						newSounds[definedIndex[i][j]] = sound[j];
					}
					sound = newSounds;
				}
			}
		}

		// 追加データ ----

		// リンクされた画像
		if (img != null) {
			// An image whose option file, named by Image.GetOptionFile, exists in the archive is
			// passed that data and the full img array.
			for (int i = 0; i < img.Length; i++) {
				if (img[i] != null) {
					string optFile = Image.GetOptionFile(GetFileName(list_[RES_IMAGE][i]));
					if (jar.Exist(optFile)) {
						img[i].LoadOptimize(jar.GetData(optFile), img);
					}
				}
			}
		}
		// テクスチャアトラスの作成
		List<List<Image>> table = new List<List<Image>>();
		// Groups images by atlas ID; the list grows with null gaps so its index equals the ID, and
		// the atlases are built on the UI thread one group at a time.
		for (int i = 0; i < img.Length; i++) {
			if (img[i] != null) {
				// アトラスIDが指定されている場合のみ
				int imageAtlasId = img[i].imageAtlasId_;
				if (imageAtlasId == -1) {
					continue;
				}
                while (table.Count <= imageAtlasId) {
                    table.Add(null);
                }
				if (table[imageAtlasId] == null) {
					table[imageAtlasId] = new List<Image>();
				}
				table[imageAtlasId].Add(img[i]);
			}
		}
		IApplication.GetCurrentApp().RunOnUiThread(delegate {
			ImageAtlasManager mgr = ImageAtlasManager.GetInstance();
			for (int i=0; i < table.Count; i++) {
                if (table[i] != null) {
					mgr.ImageToAtlas(i, -1, table[i].ToArray(), null);
                }
			}
        },true);


		// Set last, so later LoadReady calls return early and later LoadStart calls take the
		// shared-only path.
		loaded_ = true;
	}

	/// <summary>
	/// First pass (loaded_ false) loads entries without a '../' or '..\' prefix; later passes load
	/// only entries with it. Null or empty entries are never loaded.
	/// </summary>
	private bool CheckFileEffective(String file) {
		if (file == null || StringEx.Length(file) == 0) {
			return false;		// nullのエントリは何もしない
		} else if (file.StartsWith("..\\") || file.StartsWith("../")) {
			return loaded_;		// コンテキスト共有のファイルは2回読み込まない
		} else {
			return !loaded_;	// コンテキスト固有のファイルは
								// ロードされていればスキップ
		}
	}

	/// <summary>
	/// Entries with a parent prefix keep only the part after the last separator, so
	/// "../common/btn.png" becomes "btn.png"; other entries keep their subdirectories. Both are
	/// trimmed.
	/// </summary>
	private String GetFileName(String file) {
		if (file.StartsWith("..\\") || file.StartsWith("../")) {
			int pos = file.LastIndexOf('\\');
			if (pos != -1) {
				file = file.Substring(pos + 1);
			}
			pos = file.LastIndexOf('/');
			if (pos != -1) {
				file = file.Substring(pos + 1);
			}
		}
		return file.Trim();
	}

	// 後片付け ========================================================

	/** 後片付け */
	public void Dispose() {
		Dispose(false);
	}

	/**
	 * @param keepFileList ファイルリストの情報を維持するか
	 */
	public void Dispose(bool keepFileList) {
		// Releases sounds, sebs and images in that order, each walk in 200 ms slices;
		// StartAsyncTask loops until its method reports the end, so each walk is over before _init
		// replaces the arrays.
		StartAsyncTask(200, delegate(int index) {
			if (sound == null || index >= sound.Length) {
				return false;
			}
			if (sound[index] != null) {
				sound[index].Dispose();
			}
			return true;
		});
		StartAsyncTask(200, delegate(int index) {
			if (seb == null || index >= seb.Length) {
				return false;
			}
			if (seb[index] != null) {
				seb[index].Dispose();
			}
			return true;
		});
		StartAsyncTask(200, delegate(int index) {
			if (img == null || index >= img.Length) {
				return false;
			}
			if (img[index] != null) {
				img[index].Dispose();
			}
			return true;
		});
			

		// Allから該当のオブジェクトを解放する
		all_.Remove(this);

		// Also resets loaded_, so the next LoadReady loads from scratch.
		_init(keepFileList);
	}

	// 状態をチェック ========================================================

	/** プログレスバーの母数 */
	public int GetProgTotal() {
		return loadNum_;
	}

	/** プログレスバーの子数 */
	public int GetProgNow() {
		return loadCnt_;
	}

	/** 現在のプログレス度0-100) */
	public int GetProgLevel() {
		// Integer percentage of loadCnt_ over loadNum_, e.g. 30 of 120 gives 25; 0 while nothing
		// is counted.
		if (loadNum_ == 0) {
			return 0;
		}
		return loadCnt_ * 100 / loadNum_;
	}

	// 描画 ========================================================
	/**
	 * Sebの描画
	 * @param g
	 * @param x
	 * @param y
	 * @param depth
	 * @param seb
	 */
	public void RenderSeb(Graphics g, float x, float y, float depth, int seb) {
		// Uses the seb's current frame.
		RenderSeb(g,x,y,depth,seb, this.seb[seb].GetCurFrame());
	}

	/**
	 * Sebの描画
	 * @param g
	 * @param x
	 * @param y
	 * @param depth
	 * @param seb
	 * @param frame
	 */
	public void RenderSeb(Graphics g, float x, float y, float depth, int seb, int frame) {
		// Each depth group sets depth plus its own offset and draws layers start through start +
		// length - 1.
		DepthInfo[] depthInfos = this.seb[seb].GetDepthInfo(frame, 1, 0);
		foreach (DepthInfo depthInfo in depthInfos) {
			g.SetDepth(depth + depthInfo.depth);
			for (int i = depthInfo.start; i < depthInfo.start + depthInfo.length; i++) {
				DrawSeb(g, x, y, seb, frame, i);
			}
		}
	}

	/**
	 * Sebの描画
	 * @param g
	 * @param x
	 * @param y
	 * @param depth
	 * @param seb
	 * @param frame
	 * @param layer
	 */
	public void RenderSeb(Graphics g, float x, float y, float depth, int seb, int frame, int layer) {
		g.SetDepth(depth);
		DrawSeb(g, x, y, seb, frame, layer);
	}

	/**
	 * Sebの描画（補助）
	 * @param g
	 * @param x
	 * @param y
	 * @param depth
	 * @param seb
	 * @param anchor
	 */
	public void RenderSebAnchor(Graphics g, float x, float y, float depth, int seb, int anchor) {
		RenderSebAnchor(g, x, y, depth, seb, this.seb[seb].GetCurFrame(), anchor);
	}

	/**
	 * Sebの描画（補助）
	 * @param g
	 * @param x
	 * @param y
	 * @param depth
	 * @param seb
	 * @param frame
	 * @param anchor
	 */
	public void RenderSebAnchor(Graphics g, float x, float y, float depth, int seb, int frame, int anchor) {
		DepthInfo[] depthInfos = this.seb[seb].GetDepthInfo(frame, 1, 0);
		foreach (DepthInfo depthInfo in depthInfos) {
			g.SetDepth(depth + depthInfo.depth);
			for (int i = depthInfo.start; i < depthInfo.start + depthInfo.length; i++) {
				DrawSebAnchor(g, x, y, seb, frame, i, anchor);
			}
		}
	}

	/**
	 * Sebの描画（補助）
	 * @param g
	 * @param x
	 * @param y
	 * @param depth
	 * @param seb
	 * @param frame
	 * @param layer
	 * @param anchor
	 */
	public void RenderSebAnchor(Graphics g, float x, float y, float depth, int seb, int frame, int layer, int anchor) {
		g.SetDepth(depth);
		DrawSebAnchor(g, x, y, seb, frame, layer, anchor);
	}

	/**
	 * Sebの描画
	 * @param g
	 * @param x
	 * @param y
	 * @param seb
	 */
	public void DrawSeb(Graphics g, float x, float y, int seb) {
		this.seb[seb].Draw(g, x, y, img, CustomImages, - 1);
	}

	/**
	 * Sebの描画
	 * @param g
	 * @param x
	 * @param y
	 * @param seb
	 * @param frame
	 */
	public void DrawSeb(Graphics g, float x, float y, int seb, int frame) {
		// Wraps the frame: frame 13 of a 10-frame seb draws frame 3.
		frame %= this.seb[seb].GetMaxFrame();
		this.seb[seb].DrawFrame(g, x, y, img, CustomImages, frame, - 1);			// 1.5 ADD
	}

	/**
	 * Sebの描画
	 * @param g
	 * @param x
	 * @param y
	 * @param seb
	 * @param frame
	 * @param layer
	 */
	public void DrawSeb(Graphics g, float x, float y, int seb, int frame, int layer) {
		frame %= this.seb[seb].GetMaxFrame();
		this.seb[seb].DrawFrame(g, x, y, img, CustomImages, frame, layer);			// 1.5 ADD
	}

	/**
	 * Sebの描画（補助）
	 * @param g
	 * @param x
	 * @param y
	 * @param seb
	 * @param anchor
	 */
	public void DrawSebAnchor(Graphics g, float x, float y, int seb, int anchor) {
		// The anchor offset is set on the Seb only for this draw; finally clears it, so it cannot
		// shift a later draw even if drawing throws.
		float[] pos = GetSebAnchorPosition(0, 0, seb, this.seb[seb].GetCurFrame(), anchor);
		this.seb[seb].SetOffset(pos[0], pos[1]);
		try {
			this.seb[seb].Draw(g, x, y, img, CustomImages, - 1);
		} finally {
			this.seb[seb].ClearOffset();
		}
	}

	/**
	 * Sebの描画（補助）
	 * @param g
	 * @param x
	 * @param y
	 * @param seb
	 * @param frame
	 * @param anchor
	 */
	public void DrawSebAnchor(Graphics g, float x, float y, int seb, int frame, int anchor) {
		frame %= this.seb[seb].GetMaxFrame();

		float[] pos = GetSebAnchorPosition(0, 0, seb, frame, anchor);
		this.seb[seb].SetOffset(pos[0], pos[1]);
		try {
			this.seb[seb].DrawFrame(g, x, y, img, CustomImages, frame, - 1);			// 1.5 ADD
		} finally {
			this.seb[seb].ClearOffset();
		}
	}

	/**
	 * Sebの描画（補助）
	 * @param g
	 * @param x
	 * @param y
	 * @param seb
	 * @param frame
	 * @param layer
	 * @param anchor
	 */
	public void DrawSebAnchor(Graphics g, float x, float y, int seb, int frame, int layer, int anchor) {
		frame %= this.seb[seb].GetMaxFrame();

		float[] pos = GetSebAnchorPosition(0, 0, seb, frame, anchor);
		this.seb[seb].SetOffset(pos[0], pos[1]);
		try {
			this.seb[seb].DrawFrame(g, x, y, img, CustomImages, frame, layer);			// 1.5 ADD
		} finally {
			this.seb[seb].ClearOffset();
		}
	}
	
	protected float[] GetSebAnchorPosition(float x, float y, int seb, int frame, int anchor){
		// Shifts by the bounding rect origin (elements 0 and 1) and anchors within its size
		// (elements 2 and 3); with x and y at 0 the result is the offset passed to SetOffset.
		short[] boundingRect = this.seb[seb].GetBoundingRect(frame);
		x -= (float)boundingRect[0];
		y -= (float)boundingRect[1];

		return Graphics.GetAnchorPositionF(x, y, boundingRect[2], boundingRect[3], anchor);
	}
	/// <summary>
	/// Same computation as GetSebAnchorPosition.
	/// </summary>
	protected float[] GetSebAnchorPositionF(float x, float y, int seb, int frame, int anchor){
		short[] boundingRect = this.seb[seb].GetBoundingRect(frame);
		x = (float)x - (float)boundingRect[0];
		y = (float)y - (float)boundingRect[1];

		return Graphics.GetAnchorPositionF(x, y, boundingRect[2], boundingRect[3], anchor);
	}



	// 読み込みファイルハンドリング ========================================================

	/**
	 * 読み込みファイルの追加
	 * @param type 追加するリソース種別
	 * @param list ファイル名
	 */
	public void SetLoadFileList(int type, String[] list) {
		// Keeps loadNum_ consistent: the old list's count is removed and the new one's added, and
		// a null list leaves an empty list and adds nothing. A LoadReady before the first
		// completed load empties these lists again through Dispose.
		if (list_[type] != null) {
			loadNum_ -= list_[type].Length;
		}
		if (list == null) {
			list_[type] = new String[0];
			return;
		}
		list_[type] = new String[list.Length];
		if (list.Length > 0) {
			JSystem.Arraycopy(list, 0, list_[type], 0, list.Length);

			for (int i = 0; i < list_[type].Length; i++) {
				list_[type][i] = list_[type][i].Trim();
			}
			loadNum_ += list_[type].Length;
		}
	}

	// レコード音源再生の為のメソッド ========================================================

	public ResourceManager SetRecordNameBits(int bits) {
		// Returns this for chaining; the bits take effect on the next LoadStart.
		recordNameBits_ = bits;
		return this;
	}

	public int GetRecordNameBits() {
		return recordNameBits_;
	}

	// マスタ上のオブジェクトに対しての操作 ========================================================

	public void UseAllImages() {
		// Calls Use on each loaded image in 200 ms slices; UnuseAllImages below does the same with
		// Unuse.
		if (img == null) {
			return;
		}
		StartAsyncTask(200, delegate(int index) {
			if (index >= img.Length) {
				return false;
			}
			if (img[index] != null) {
				img[index].Use();
			}
			return true;
		});
	}

	public void UnuseAllImages() {
		if (img == null) {
			return;
		}
		StartAsyncTask(200, delegate(int index) {
			if (index >= img.Length) {
				return false;
			}
			if (img[index] != null) {
				img[index].Unuse();
			}
			return true;
		});
	}

	public void LoadJarImages() {
		if (img == null) {
			return;
		}
		StartAsyncTask(200, delegate(int index) {
			if (index >= img.Length) {
				return false;
			}
			if (img[index] != null) {
				Image imgInst = img[index];
				// For binary images of a record-loaded manager, reloads the bytes (palette
				// applied) and option data from the cached record archive; other images are put in
				// use and their expiration locked.
				if (imgInst.useBin_ && rsId_ != -1) {
					JarInflater jar = OpenJarCache(rsId_, rcId_);
					imgInst.src_ = Image.OverwritePaletteData(jar.GetData(imgInst.file_), ((imgInst.paletteFile_ != null) ? jar.GetData(imgInst.paletteFile_) : null));
					string optFile = Image.GetOptionFile(imgInst.file_);
					imgInst.optSrc_ = jar.Exist(optFile) ? jar.GetData(optFile) : null;
				} else {
					imgInst.Use();
					imgInst.lockExpiration_ = true;
				}
			}
			return true;
		});
	}

	public void DisposeJarImages() {
		if (img == null) {
			return;
		}
		StartAsyncTask(200, delegate(int index) {
			if (index >= img.Length) {
				return false;
			}
			if (img[index] != null) {
				// Counterpart of LoadJarImages: record-loaded images drop their byte buffers,
				// which LoadJarImages can read back.
				img[index].Unuse();
				if (rsId_ != -1) {
					img[index].src_ = null;
					img[index].optSrc_ = null;
				}
				img[index].lockExpiration_ = true;
			}
			return true;
		});
	}

	/**
	 * レコードストアからjarを取得する
	 */
	internal static JarInflater OpenJarCache(int rsId, int rcId) {
		// Linear search on the record ID pair; on a miss the record is read once and its archive
		// kept open until CloseJarCache.
		foreach (var jc in jarCache_) {
			if (jc.RsId == rsId && jc.RcId == rcId) {
				return jc.Jar;
			}
		}
		var jar = new JarInflater(RecordStore.ReadRecord(rsId, rcId));
		jarCache_.Add(new JarCache(rsId, rcId, jar));
		return jar;
	}

	/// <summary>
	/// Value type; entries are only added and read, never changed in place.
	/// </summary>
	private struct JarCache 
	{
		public int RsId;
		public int RcId;
		public JarInflater Jar;
		public JarCache(int rsId, int rcId, JarInflater jar) {
			RsId = rsId;
			RcId = rcId;
			Jar = jar;
		}
	}
	private static List<JarCache> jarCache_ = new List<JarCache>();

	/**
	 * キャッシュしたjarを閉じる
	 */
	internal static void CloseJarCache() {
		if (jarCache_.Count == 0) {
			return;
		}
		// Closes the archives in reverse order of opening, then forgets every entry.
		for (int i = jarCache_.Count - 1; i >= 0; i--) {
			if (jarCache_[i].Jar != null) {
				jarCache_[i].Jar.Close();
			}
		}
		jarCache_.Clear();
	}

	/// <summary>
	/// Default YieldTime for LoadStart slices; StartAsyncTask callers pass their own limit.
	/// </summary>
	private static int yieldTime_ = 150;

	private delegate bool AsyncProcessMethod(int index);

	/// <summary>
	/// Calls method with rising indexes until it returns false. Each UI-thread slice makes at least
	/// one call and ends once yieldTime ms have passed; index lives outside the delegate so the
	/// next slice resumes. At 1 ms per item and 200 ms per slice, each slice handles about 200
	/// items.
	/// </summary>
	private void StartAsyncTask(long yieldTime, AsyncProcessMethod method) {
		int index = 0;
		while (true) {
			bool ret = (bool) IApplication.GetCurrentApp().RunOnUiThread(delegate {
				long startTime = JSystem.CurrentTimeMillis();
				while (true) {
					bool ret2 = method(index);
					if (! ret2) {
						return false;
					}
					index++;
					if (index > 0 && JSystem.CurrentTimeMillis() - startTime >= yieldTime) {
						return true;
					}
				}
			}, true);
			if (! ret) {
				break;
			}
		}
	}

	/** テクスチャIDの指す画像を返します */
	internal Image GetImage(int texId) {

		// A custom image replaces img[texId] unless it is missing or disposed.
		Image img = null;
		CustomImages.TryGetValue(texId, out img);

		if (img == null || img.IsDisposed) {
			img = this.img[texId];
		}
		return img;
	}

}

}
