using System;
using System.Collections.Generic;
using game;
using game.map;
using game.race;
using bririlin.unity.graphics;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using panel;
using java.lang;
using java.util;
using data;
namespace form {

	/// <summary>
	/// レースフォーム
	/// </summary>
	public partial class RaceForm : MyFormBase {

		// 前予選進行モード
		public const int STATE_PRELIMINARY = 0;

		// スタート信号動作モード
		public const int STATE_SIGNAL = 1;

		// レース進行モード
		public const int STATE_RACE = 2;

		// レース結果モード
		public const int STATE_RESULT = 3;

		// 結果セレモニーモード
		public const int STATE_CELEMONY = 4;

		// レースシーンの状態
		public int state_;
		
		// フォーム全体の演出フレーム
		private long proTime_;
		
		// フォーム全体の描画フレーム
		private long drawTime_;

		// ボトムバーの高さ
		public const int BOTTOM_INFO_BAR = 34;

		// 表示領域; Draw sets the width and height from the view each frame.
		public static int
		VIEW_X = 0,
		VIEW_Y = 20,
		VIEW_W = cfg.MyConfig.GAMESCREEN_WIDTH,
		VIEW_H = cfg.MyConfig.GAMESCREEN_HEIGHT - VIEW_Y - BOTTOM_INFO_BAR;

		// サブメニューフォーム
		private SubForm menu_;

		// フレーム数
		private int frame_;

		// カメラ位置X座標
		public int camX_;

		// カメラ位置Y座標
		public int camY_;

		// 描画開始時のカメラ位置X(DebugGPCheat用)
		private int qCamX_;

		// 描画開始時のカメラ位置Y(DebugGPCheat用)
		private int qCamY_;

		// ジェットを使用するかどうか
		private bool useJet_;

		// ジェットを使用するかどうか
		private bool useJet2_;

		// 最後に更新した時刻
		private long lastUpdateTime_;

		// カメラのパラメータ
		public int[][] camParam_ = new int[3][];

		// スケール値
		public int scale_ = 100;

		// 趣向品
		public List<CasketBox> caskets_ = new List<CasketBox>();

		// 行き会いの牛リスト
		public List<Cow> cows_ = new List<Cow>();

		// true時はカメラがクルマに追従する
		private bool tracking_ = true;

		// カメラ位置取得用の作業領域
		private int[] getCameraPos_tmp = new int[2];

		// スケール範囲取得用の作業領域
		private int[] getScaleRange_tmp = new int[2];

		// 使用するエントリー
		public EntryData entry_;

		// 使用するサーキット
		public CircuitData circuit_;

		// 演出ステージ
		public int stage_;

		// 演出のモード
		public int mode_;

		// 演出モードのフレーム
		public int modeFrame_;

		// フェードイン中
		public const int MODE_FADE_IN = 0;

		// フェードアウト中
		public const int MODE_FADE_OUT = 1;

		// スタート時のカメラ待機中
		public const int MODE_PRE_CAMERA = 2;

		// メッセージ表示中
		public const int MODE_OPENWINDOW = 3;

		// スタート前の演出
		public const int MODE_PRE_EXEC = 4;

		// スタート時のカメラ移動中
		public const int MODE_PRE_END = 5;

		// レース結果中
		public const int MODE_RESULT_RACE = 6;

		// 賞金結果中
		public const int MODE_RESULT_PRIZE = 7;

		// チームポイント加算中
		public const int MODE_RESULT_TEAM_POINT = 8;

		// 1、2位だけ順位表示中
		public const int MODE_RESULT_TEAM_RANK = 9;

		// スポンサー結果中
		public const int MODE_RESULT_SPONSOR = 10;

		// 経験値結果中
		public const int MODE_RESULT_EXP = 11;

		// グリッド待機中
		public const int MODE_GRID_READY = 12;

		// シグナル演出中
		public const int MODE_SIGNAL = 13;

		// 表彰式中
		public const int MODE_CELEMONY = 14;

		// WCHAMPION後の表彰式中
		public const int MODE_WCHAMPCELEMONY = 15;

		// フィニッシュ演出中
		public const int MODE_FIN = 16;

		// シーン切り替え中(continue、profile表示中は再生しない)
		public const int MODE_SCENE_CHANGE = 17;

		// 一時停止中
		public const int MODE_WAIT = 18;

		// マッチ結果中
		public const int MODE_RESULT_MATCH = 19;

		// ライバル結果中
		public const int MODE_RESULT_RIVAL = 20;

		// リトライ結果中
		public const int MODE_RETRY = 21;

		// ライセンス獲得演出
		public const int MODE_RESULT_LICENSE = 22;

		// 知名度アップ演出
		public const int MODE_RESULT_FAME = 23;
		
		// 演出モードスタック
		public Vector modeStack_;

		// レーサーのINDEX
		public const int RACERINFO_TEAM = 0;

		// レーサーのINDEX
		public const int RACERINFO_DRIVER = 1;

		// レーサーのINDEX
		public const int RACERINFO_HUMAN_INDEX = 2;

		// レーサーのINDEX
		public const int RACERINFO_PRE_TIME = 3;

		// レーサーのINDEX
		public const int RACERINFO_MEASURE = 4;

		// レーサーのINDEX
		public const int RACERINFO_RESULT_TIME = 5;

		// レーサーのINDEX
		public const int RACERINFO_RESULT_RANK = 6;

		// レーサーのINDEX
		public const int RACERINFO_RESULT_POINT = 7;

		// レーサーのINDEX
		public const int RACERINFO_RESULT_PRIZE = 8;

		// レーサーのINDEX
		public const int RACERINFO_END = 9;

		// レーサー情報
		public int[][] racerInfo_;

		// チームのINDEX
		public const int TEAMINFO_TEAM = 0;

		// チームのINDEX
		public const int TEAMINFO_DRIVERS = 1;

		// チームのINDEX
		public const int TEAMINFO_BESTDRIVER = 2;

		// チームのINDEX
		public const int TEAMINFO_POINT = 3;

		// チームのINDEX
		public const int TEAMINFO_BEFORE_POINT = 4;

		// チームのINDEX
		public const int TEAMINFO_BEFORE_RANK = 5;

		// チームのINDEX
		public const int TEAMINFO_AFTER_POINT = 6;

		// チームのINDEX
		public const int TEAMINFO_AFTER_RANK = 7;

		// チームのINDEX
		public const int TEAMINFO_END = 8;

		// チーム情報
		public int[][] teamInfo_;

		// 予選順の選手詳細
		public Vector prelimRacers_;

		// 表彰式時の順番でソートされた選手詳細
		public Vector resultRacers_;

		// 結果時のチーム情報
		public Vector resultTeams_;

		// キャッチ開始時のカメラ位置X
		public int catchStartX_;

		// キャッチ開始時のカメラ位置Y
		public int catchStartY_;

		// キャッチ開始フレーム
		public int catchFrame_;

		// コメント表示中の演出
		public bool gpResultComment_;

		// マウスが非表示になるまでの時間
		private const int CURSOR_HIDE_WAIT = 40;

		// マウスが押されているフレーム数
		private int cursorPressCnt_;

		// マウスが非表示になるまでの待ち時間
		private int cursorHideWait_;


		// コントローラーパネルを表示する時刻
		public long controlPanelTime_;

		// フレームスキップ時のフレーム数
		public int frameSkips_;

		// フォーカス中のレーサー
		public Human focus_;

		// スクリプトで使用する演出内容
		public const int SCR_EVENT = 0;

		// スクリプトで使用するウェイト
		public const int SCR_WAIT = 1;

		// スクリプトで使用するシーン切り替え
		public const int SCR_SCENE = 2;

		// スクリプトで使用する特殊演出
		public const int SCR_SPECIAL = 3;

		// 演出用スクリプト
		public Vector script_;

		// シーン待機中
		public bool sceneMode_;

		// スクリプト待機中
		public bool stop_;

		// エラーの行を特定するための変数
		private int errFunc_;

		// エラーの行を特定するための変数
		public static int errLine_;
		// 例外の行を特定するための変数
		private int exErrLine_;

		// 信号演出のモード
		public int signalMode_;

		// 信号演出のフレーム
		public int signalFrame_;

		// 当日発表演出の経過時間(秒)
		public int signalTime_;

		// グリッドタワーのライトフレーム
		public int rapFrame_;

		// 全順位を表示中の待ち時間
		public int showAllRankWait_;

		// 新しいコントローラーパネル
		public Vector controlTower_;

		// フェードを再生する時間
		public int fadeFrame_;

		// 現在のフェードのID
		public int fadeType_;

		// 車に情報のお知らせが起きた時間
		public int carInfoFrame_;

		// 現在選択中のサブメニュー
		private int selMenu_;
		
		// フレーム演出情報
		public int dforceEvent_;

		// カメラのドラッグ操作
		public int camVX_;

		// カメラのドラッグ操作
		public int camVY_;

		// 再生中のBGM
		private int bgm_;

		// 観客のマネージャー
		public AudienceManager audienceMan_;

		// 称賛エフェクト
		public List<AttentionEffect> attentionEffects_;

		// 称賛の画像の座標がアップ中のフレーム
		public int attentionUpFrame_;

		// 称賛の画像の座標がホップ中のフレーム
		public int attentionHopFrame_;

		// 再生中のチアリングの追加ファン数
		public int fanPoints_;

		// Z蛇(ウェービングとか、蛇行)中のフレーム
		public int zawamekiFrame_;

		// Z蛇(ウェービングとか、蛇行)する方向
		public int zawamekiInside_;

		// ランキングのクルマ詳細データ
		private Human[] rankCars_;
		
		// スキップモードの場合true
		public bool skipMode_;

		// スキップ用の情報
		public int[][] skipModeInfo_;

		// スキップ用の煙
		public List<int[]>[] skipSmokes_;

		// 安全運転レースの場合はtrue
		public bool safetyRace_;

		// 弾
		public List<Bullet> bulltes_;

		// 再開中：なし
		public const int RESTARTMODE_NONE = 0;

		// 再開中：フェードイン
		public const int RESTARTMODE_IN = 1;

		// 再開中：フェードアウト
		public const int RESTARTMODE_OUT = 2;

		// 再開中：実行
		public const int RESTARTMODE_RUN = 3;
		
		// 再開の演出
		public int restartMode_;

		// 再開の演出
		public int restartFrame_;

		// 再開の演出
		public float restartX_;

		// 電光掲示板のINDEX
		private const int ELBOARD_X = 0;

		// 電光掲示板のINDEX
		private const int ELBOARD_Y = 1;

		// 電光掲示板のINDEX
		private const int ELBOARD_XI = 2;

		// 電光掲示板のINDEX
		private const int ELBOARD_YI = 3;

		// 電光掲示板のINDEX
		private const int ELBOARD_MODE = 4;

		// 電光掲示板のINDEX
		private const int ELBOARD_FRAME = 5;

		// 電光掲示板のINDEX
		private const int ELBOARD_DIR = 6;

		// 電光掲示板のINDEX
		private const int ELBOARD_LOOP = 7;

		// 電光掲示板のINDEX
		private const int ELBOARD_END = 8;

		// 電光掲示板のアニメーション
		private int[] electricBuillboard_;
		
		/// <summary>
		/// 順位計算用の使いまわし用
		/// </summary>
		private long[][] calcRankBuf_;

		/// <summary>
		/// プレイヤーのグループ
		/// </summary>
		public List<Group> playerGroups_;

		/// <summary>
		/// プレイヤーのクルマ
		/// </summary>
		public List<Car> playerCars_;

		/// <summary>
		/// プレイヤーの情報
		/// </summary>
		public Human[] players_;

		/// <summary>
		/// フォーカス中の選手のINDEX
		/// </summary>
		private int focusIndex_;

		/// <summary>
		/// ゴールモードでフォーカスが当たっているかどうか
		/// </summary>
		private bool focusGoal_;

		/// <summary>
		/// ゴールモードの待機時間
		/// </summary>
		private int focusGoalWait_;

		/// <summary>
		/// デフォルトの車の保存用
		/// </summary>
		private data.CarData[] defaultCars_;
		
		/// <summary>
		/// デバッグ用INDEX
		/// </summary>
		private const int DEBUG_INDEX = -1;

		/// <summary>
		/// 施策の結果
		/// </summary>
		private int[] publicity_;

		/// <summary>
		/// 経験値に該当する演出リスト
		/// </summary>
		private Vector expList_;

		/// <summary>
		/// レベルアップする分
		/// </summary>
		private int[] lvupList_;

		/// <summary>
		/// 表示している経験値
		/// </summary>
		private int[] experience_;

		/// <summary>
		/// レベルアップの画像の経過フレーム
		/// </summary>
		private int[] levelupFrame_;

		/// <summary>
		/// レベルアップ演出の待機時間
		/// </summary>
		private int levelupWait_;

		/// <summary>
		/// 経験値を分析中のキャラクター
		/// </summary>
		private data.Character expAnalyzer_;

		/// <summary>
		/// 経験値分析中の画像のフレーム
		/// </summary>
		private int expAnalyzeFrame_;

		/// <summary>
		/// 経験値分析中のモード
		/// </summary>
		private int expAnalyzeMode_;

		/// <summary>
		/// 観客情報
		/// </summary>
		private Vector audiences_;

		/// <summary>
		/// サポーターのくれたプレゼント
		/// </summary>
		private List<DataPack>[] audienceGifts_;

		/// <summary>
		/// 観客の演出パラメータ
		/// </summary>
		private int[][] audienceParam_;

		/// <summary>
		/// ウィンドウの直前のサイズ
		/// </summary>
		private int windowSize_;

		/// <summary>
		/// リトライボタンを使用するかどうか
		/// </summary>
		private bool showRetryButton_;

		/// <summary>
		/// リトライの演出のモード
		/// </summary>
		private int retryMode_;

		/// <summary>
		/// リトライの演出のフレーム数
		/// </summary>
		private int retryFrame_;

		/// <summary>
		/// リトライしたレースかどうか
		/// </summary>
		private bool isRetry_;

		/// <summary>
		/// 保存していたデータ
		/// </summary>
		private Queue<object>[] backups_;

		/// <summary>
		/// 保存していたデータ
		/// </summary>
		private int[] backupEventNum_;

		/// <summary>
		/// 保存していたRandom
		/// </summary>
		private long randomSeed_;

		/// <summary>
		/// オフスクリーン
		/// </summary>
		private Offscreen offScreen_;

		/// <summary>
		/// リサイズすべきかどうか
		/// </summary>
		private bool resetOffscreen_;

		/// <summary>
		/// オフスクリーンのサイズ
		/// </summary>
		private int offScreenWidth_;

		/// <summary>
		/// オフスクリーンのサイズ
		/// </summary>
		private int offScreenHeight_;

		/// <summary>
		/// MainDrawのみ更新するかどうか
		/// </summary>
		private bool resetMainDraw_;

		/// <summary>
		/// DebugGPCheat用の停止フラグ
		/// </summary>
		private bool debugProStop_;

		/// <summary>
		/// スピードメーターを表示するかどうか
		/// </summary>
		private int speedMeter_;

		/// <summary>
		/// 車速を表示するかどうか
		/// </summary>
		private int speedMeterPlayer_;

		/// <summary>
		/// 直前のオープニングレースID
		/// </summary>
		private int backupOpenRace_;

		/// <summary>
		/// 応援ポイント
		/// </summary>
		public List<AubPoint> aubPoints_;

		/// <summary>
		/// 使用するアトラスのモード
		/// </summary>
		private int atlasMode_;

		/// <summary>
		/// エラー中はtrueになる
		/// </summary>
		private bool error_;

		/// <summary>
		/// Processで受け取った選択情報
		/// </summary>
		internal int select_;

		/// <summary>
		/// ピンチ時のスケール
		/// </summary>
		private int pinchScaleValue_;

		/// <summary>
		/// ピンチ計算用のスケール余白
		/// </summary>
		private const int PINCH_SACLE_PADDING = 40;

		/// <summary>
		/// タッチ操作時のカメラ速度
		/// </summary>
		internal Vector3D touchCameraSpeed_ = new Vector3D();

		/// <summary>
		/// 座標保存用
		/// </summary>
		internal Vector3D touchCameraDecimal_ = new Vector3D();

		/// <summary>
		/// 座標位置保存用
		/// </summary>
		internal FastVector touchCameraPoint_ = new FastVector();

		/// <summary>
		/// カメラをドラッグ中かどうか
		/// </summary>
		internal bool touchDragCamera_;

		/// <summary>
		/// ドラッグ操作中かどうか
		/// </summary>
		internal bool touchBuildDrag_;

		// バーのドラッグ状態：開始
		private const int BAR_STATE_START = 0;

		// バーのドラッグ状態：移動中
		private const int BAR_STATE_MOVE = 1;

		// バーのドラッグ状態：終了
		private const int BAR_STATE_END = 2;

		// バーのドラッグ方向：左
		private const int BAR_DIR_LEFT = 0;

		// バーのドラッグ方向：右
		private const int BAR_DIR_RIGHT = 1;

		/// <summary>
		/// バーのドラッグ処理状態
		/// </summary>
		private int barState_ = BAR_STATE_END;

		/// <summary>
		/// バーのドラッグ方向
		/// </summary>
		private int barMoveDir_ = BAR_DIR_RIGHT;

		// バーの移動位置
		private int barMovePos_;

		// バー始点タッチ位置
		private int barStartPos_;

		/// <summary>
		/// バーの値が移動しているフレーム
		/// </summary>
		private int barMoveFrame_;

		/// <summary>
		/// バーの最大幅
		/// </summary>
		private int barMaxWidth;

		/// <summary>
		/// ズームイン演出
		/// </summary>
		public const int CMODE_ZOOMIN = 0;

		/// <summary>
		/// レース結果
		/// </summary>
		public const int CMODE_RACERESULT = 1;

		/// <summary>
		/// WCHAMPION演出
		/// </summary>
		public const int CMODE_WCHAMPION = 2;
		
		// 結果セレモニーのモード
		public int celemonyMode_;

		// 結果セレモニー時のカメラX
		private int celemonyCamX_;

		// 結果セレモニー時のカメラY
		private int celemonyCamY_;

		/// <summary>
		/// セレモニー時に配置する観客
		/// </summary>
		private List<int[]> celemonyAudience_;

		/// <summary>
		/// チャンピオン獲得演出かどうか
		/// </summary>
		public bool championshipCelemony_;
		
		// チアリングの中心になる位置
		public int bestPlayer_;

		// WCHAMPION演出中の優勝者
		public int[][] winners_;

		// 優勝者がスライドしてきてから経過したフレーム
		public int[] winnersFrame_;

		// WCHAMPIONに使用するキャラクター
		public int[][] championCharas_;

		// WCHAMPIONに使用するクルマ
		public Car[] championCars_;

		// WCHAMPION中のフレーム
		public int celemonyFrame_;

		// WCHAMPIONが終了したら
		public bool celemonyEnd_;

		// 演出中の紙吹雪
		public Vector confettis_;

		// WCHAMPIONの処理段階
		public int celemonyProcess_;

		// WCHAMPION演出中に表示するメッセージ
		public Vector celemonyMessage_;

		// 出現してからのメッセージのフレーム
		public int celemonyMsgFrame_;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public RaceForm() : base(3) {
			apdat_ = AppData.GetInstance();
			canvas_ = bririlin.unity.ui.Canvas.GetInstance();
			formMan_ = FormManager.GetInstance();
			// 使用するクラスを事前に生成する
			SubForm subForm1 = new SubForm();
			SubForm subForm2 = new SubForm();
			RankForm rankForm = new RankForm();
			DelayEvent delayEvent = new DelayEvent();
			Human human = new Human();
			game.map.Map map = new game.map.Map(null, false);
			MapChip mapChip = new MapChip();
			MainPanel mainPanel = new MainPanel();
		}
		#region overrideMethod
		public override bool Init() {
			// デリゲート用の変数
			int initErr = 0;
			// 初期化
			base.Init();
			
			IApplication app = IApplication.GetCurrentApp();
			
			// リザルトのリスタートのカウントをリセットする
			SubForm.RevisePreliminaryTimeBase_ = 0;
			SubForm.RevisePreliminaryTimeRatio_ = 0;
			
			// オープニングレースの状態を保存する
			backupOpenRace_ = -1;
			// For the ceremony, the current opening race is kept in backupOpenRace_ and replaced
			// by the value in slot 141. The entry's next circuit is set to its last circuit.
			// backupOpenRace_ stays -1 when no swap happened.
			if (championshipCelemony_) {
				// 今のオープニングレースを保存
				backupOpenRace_ = apdat_.save_.ints[24];
				// 設定を切り替える
				apdat_.save_.ints[24] = apdat_.save_.ints[141];
				entry_ = apdat_.entryData_[apdat_.save_.ints[24]];
				entry_.nextCircuit_ = entry_.circuits_.Length - 1;
			}
			
			// 再戦のINDEXを初期化
			apdat_.save_.ints[147] = -1;
			
			// キャラクターを表現する画像をロードするUIスレッドを行うハンドラ
			RaceSetup race = new RaceSetup { form_ = this };
			app.RunOnUiThread(delegate {
				race.Build();
			}, true);
			
			// WCHAMPION用のウィンドウに進む
			if (championshipCelemony_) {
				// The ceremony path returns here, skipping resource loading, the cows reset, the
				// safety race check and the supporter items. Those fields keep whatever values
				// they already had.
				return true;
			}

			// リトライの場合は再読み込みしない
			if (!isRetry_) {
				// 必要なリソースを頭出し
				apdat_.LoadMapChipResource(apdat_.mapRace_);
				apdat_.UpdateResource(apdat_.allHumans_);
				atlasMode_ = -1;
			}
			// リトライのパラメータを元に戻す
			isRetry_ = false;
			// カメラから遮断されている牛の生成
			cows_ = new List<Cow>();
			// 初期化中に使用するビューの通常の値を初期化
			safetyRace_ = false;
			for (int i = 0; i < apdat_.allHumans_.Size(); i++) {
				Human h = (Human)apdat_.allHumans_.ElementAt(i);
				// One car whose feature is 74 is enough to make the whole race a safety race.
				if (h.car_ != null && h.car_.GetData().feature_ == 74) {
					safetyRace_ = true;
					break;
				}
			}
			
			// 応援キャンペーン
			if (apdat_.GetCollabo() != AppData.Collabos.None) {
				// 応援ポイントの残りを取得
				int remainPoint = apdat_.GetRemainCollaboPoint();
				// 出現させる応援ポイント
				bool appear = true;
				// During these two collaborations no items appear until the given event has been
				// seen.
				if (apdat_.GetCollabo() == AppData.Collabos.CookieRun && !apdat_.CheckAlreadyEvent(495)) {
					appear = false;
				}
				if (apdat_.GetCollabo() == AppData.Collabos.Gumball && !apdat_.CheckAlreadyEvent(502)) {
					appear = false;
				}
				if (appear) {
					// 出現する量に応援
					int level = apdat_.save_.ints[152];
					int appearRatio;
					// Later appearances get fewer items: 100, 80, 60 and 40 percent for levels 0
					// to 3, and 30 percent from level 4 on.
					if (level == 0) {
						appearRatio = 100;
					} else if (level == 1) {
						appearRatio = 80;
					} else if (level == 2) {
						appearRatio = 60;
					} else if (level == 3) {
						appearRatio = 40;
					} else {
						appearRatio = 30;
					}
					// 大量のパターン
					if (Util.Random(10) == 0) {
						appearRatio *= 2;
					}
					// 出現させる応援の量
					int appearNum = 10 * appearRatio / 100 + Util.Random(2);
					appearNum = AppData.ClampMax(appearNum, remainPoint);
					// 応援ポイントを出す演出を開始
					for (int ii = 0; ii < appearNum; ii++) {
						MakeAub(null, -1);
					}
					// 次回のために増やす
					apdat_.save_.ints[152] += 1;
				}
			}
			
			return true;
		}
		#endregion
		#region Method
		public void ResetOffscreen() {
			// int.MaxValue in both coordinates cannot match a real camera position, so a later
			// comparison against the current camera sees a change.
			qCamX_ = qCamY_ = int.MaxValue;
		}
		#endregion
		#region MethodInit
		public void InitOffscreen() {
			// キャプチャのサイズ
			offScreenWidth_ = view_.GetGameWidth();
			offScreenHeight_ = view_.GetGameHeight();
			// 通常時は実行
			resetMainDraw_ = false;
			
			ResetOffscreen();
		}
		#endregion
		//	-------------------------------------------------------------
		//	スクリプト関係のメソッドとか
		//	-------------------------------------------------------------
		#region MethodScript
		/// <summary>
		/// 先頭のスクリプト情報
		/// </summary>
		public int[] GetFirstScript() {
			// An empty queue gives null rather than an exception, so callers must check the result
			// before reading index 0.
			if (script_.Size() == 0) {
				return null;
			}
			return (int[])script_.FirstElement();
		}

		public void ClearScript() {
			script_.RemoveAllElements();
		}

		/// <summary>
		/// 時間待機コマンドの追加
		/// </summary>
		public void AddCommandWait(int wait) {
			// Each command is an int array with its type in slot 0 and its single operand in slot
			// 1.
			script_.AddElement(new int[] { SCR_WAIT, wait });
		}

		/// <summary>
		/// イベント処理コマンドの追加
		/// </summary>
		public void AddCommandEvent(int evtId) {
			script_.AddElement(new int[] { SCR_EVENT, evtId });
		}

		/// <summary>
		/// シーン切り替えコマンドの追加
		/// </summary>
		public void AddCommandScene(int on) {
			script_.AddElement(new int[] { SCR_SCENE, on });
		}

		/// <summary>
		/// 特殊演出コマンドの追加
		/// </summary>
		/// <param name='arg'>
		/// 演出引数
		/// </param>
		public void AddCommandSpecial(int[] arg) {
			if (arg == null) {
				arg = new int[0];
			}
			// The command keeps its type in slot 0 and the arguments from slot 1, e.g. {5, 7} is
			// stored as {SCR_SPECIAL, 5, 7}. A null or empty argument gives a one-slot command.
			int[] obj = new int[arg.Length + 1];
			obj[0] = SCR_SPECIAL;
			if (arg.Length > 0) {
				JSystem.Arraycopy(arg, 0, obj, 1, arg.Length);
			}
			script_.AddElement(obj);
		}

		/// <summary>
		/// スクリプトを実行する
		/// </summary>
		public void Script() {
			// スクリプトが存在しない場合は処理しない
			while (script_.Size() > 0) {
				// 先頭スクリプトを取得
				int[] obj = GetFirstScript();
				// Each pass handles only the head command. Wait, event and special commands are
				// removed and then stop the loop, so at most one of them runs per call. A scene
				// command is removed and the loop continues, so any scene toggles at the front are
				// consumed together with the next command in the same call.
				switch (obj[0]) {
				case SCR_WAIT:
					// The wait is pushed as a mode and then removed from the queue; the remaining
					// commands run only on a later Script call.
					Push(SubForm.MakeWait(obj[1]));
					script_.RemoveElementAt(0);
					break;
				case SCR_EVENT:
					// The event runs with the first saved string as its argument and is removed
					// only after ExecEvent returns, so an exception leaves it at the head of the
					// queue.
					apdat_.ExecEvent(obj[1], apdat_.save_.strs[0], null);
					script_.RemoveElementAt(0);
					break;
				case SCR_SCENE:
					// Only the value 1 turns scene mode on; 0 or any other value turns it off.
					sceneMode_ = (obj[1] == 1);
					script_.RemoveElementAt(0);
					// continue skips the final break, which is what lets a scene toggle fall
					// through to the next queued command.
					continue;
				case SCR_SPECIAL:
					// 今は何もないけど
					script_.RemoveElementAt(0);
					break;
				}
				// Reached after a wait, event or special command, and also for an unknown command
				// type. An unknown type is not removed, so it stays at the head and blocks the
				// queue on every later call.
				break;
			}
		}
		#endregion
		#region ToString
		public override string ToString() {
			// The state and both error markers are included so a log line shows where the form
			// was.
			return "RaceForm:" + state_ + "," + errFunc_ + "," + errLine_;
		}
		#endregion
	}
}
