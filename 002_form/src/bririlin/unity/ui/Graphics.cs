/*
 * Stateful 2D drawing context that turns shape, image and text calls into Unity output, either as
 * immediate GUI/GL calls or as vertices batched into MeshBuilder objects. Each draw runs
 * BeginRenderMatrix and maps its points through screenMatrix_, which is the local matrix stack
 * combined with the world matrix built from render rect, scale and origin. GetRenderPass then
 * splits render mode, blend mode and forced material into RenderPass objects, geometry is emitted
 * once per pass, and EndRenderMatrix restores the world matrix. Clip, font, render mode, blend,
 * origin, queue and image clip each pair a current field with a counter-indexed stack, and
 * BeginState/EndState unwind them together.
 */
using bririlin.common.cfg;
using bririlin.unity.graphics;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.math;
using bririlin.unity.native;
using bririlin.unity.surface;
using bririlin.unity.util;
using System;
using System.Collections.Generic;
using UnityEngine;
using Color = UnityEngine.Color;
using Material = bririlin.unity.graphics.Material;

namespace bririlin.unity.ui
{

	/// <summary>
	/// 描画クラスです。<br>
	/// <br>
	/// Graphics クラスは Image オブジェクトまたは Component オブジェクト（描画領域）に対して、 図形・画像などのグラフィックス描画を行うクラスです。<br>
	/// Canvas でオーバーライドされた paint メソッドに対して渡される Graphics オブジェクトを使って、 描画を行うことができます。<br>
	/// </summary>
	public partial class Graphics
	{

		/// <summary>
		/// Colors are packed as 0xAARRGGBB with full alpha. The unchecked cast lets values above
		/// int.MaxValue wrap into negative ints, with the same bit pattern that GetColorOfRGB
		/// produces.
		/// </summary>
		public const int AQUA = unchecked((int)0xFF00FFFF);

		public const int BLACK = unchecked((int)0xFF000000);

		public const int BLUE = unchecked((int)0xFF0000FF);

		public const int FUCHSIA = unchecked((int)0xFFFF00FF);

		public const int GRAY = unchecked((int)0xFF808080);

		/// <summary>
		/// GREEN has half intensity (0x80) on the green channel; full-intensity green is LIME.
		/// </summary>
		public const int GREEN = unchecked((int)0xFF008000);

		public const int LIME = unchecked((int)0xFF00FF00);

		public const int MAROON = unchecked((int)0xFF800000);

		public const int NAVY = unchecked((int)0xFF000080);

		public const int OLIVE = unchecked((int)0xFF808000);

		public const int PURPLE = unchecked((int)0xFF800080);

		public const int RED = unchecked((int)0xFFFF0000);

		public const int SILVER = unchecked((int)0xFFC0C0C0);

		public const int TEAL = unchecked((int)0xFF008080);

		public const int WHITE = unchecked((int)0xFFFFFFFF);

		public const int YELLOW = unchecked((int)0xFFFFFF00);

		/// <summary>
		/// 反転なし<br>
		/// </summary>
		public const int FLIP_NONE = 0;

		/// <summary>
		/// 左右反転<br>
		/// </summary>
		public const int FLIP_HORIZONTAL = 1;

		/// <summary>
		/// 上下反転<br>
		/// </summary>
		public const int FLIP_VERTICAL = 2;

		/// <summary>
		/// 左右上下反転<br>
		/// </summary>
		public const int FLIP_ROTATE = 3;

		/// <summary>
		/// 左90度反転<br>
		/// </summary>
		public const int FLIP_ROTATE_LEFT = 4;

		/// <summary>
		/// 右90度反転<br>
		/// </summary>
		public const int FLIP_ROTATE_RIGHT = 5;

		/// <summary>
		/// 基準座標調整<br>
		/// </summary>
		public const int ANCHOR_LEFT = 1 << 0;

		/// <summary>
		/// 基準座標調整<br>
		/// </summary>
		public const int ANCHOR_CENTER = 1 << 1;

		/// <summary>
		/// 基準座標調整<br>
		/// </summary>
		public const int ANCHOR_RIGHT = 1 << 2;

		/// <summary>
		/// 基準座標調整<br>
		/// </summary>
		public const int ANCHOR_TOP = 1 << 4;

		/// <summary>
		/// 基準座標調整<br>
		/// </summary>
		public const int ANCHOR_MIDDLE = 1 << 5;

		/// <summary>
		/// 基準座標調整<br>
		/// </summary>
		public const int ANCHOR_BOTTOM = 1 << 6;

		/// <summary>
		/// RenderMode<br>
		/// </summary>
		public const int OP_REPL = 0;

		/// <summary>
		/// RenderMode<br>
		/// </summary>
		public const int OP_ADD = 1;

		/// <summary>
		/// RenderMode<br>
		/// </summary>
		public const int OP_SUB = 2;

		/// <summary>
		/// 滲み転写<br>
		/// </summary>
		public const int BLEND_NONE = 0;

		/// <summary>
		/// 滲み転写<br>
		/// </summary>
		public const int BLEND_COLOR = 1;

		/// <summary>
		/// 滲み転写<br>
		/// </summary>
		public const int BLEND_LIGHT = 2;

		/// <summary>
		/// 滲み転写<br>
		/// </summary>
		public const int BLEND_GRAYSCALE = 3;

		/// <summary>
		/// コンポーネント描画領域<br>
		/// </summary>
		private Canvas canvas_;

		/// <summary>
		/// Image描画領域<br>
		/// </summary>
		internal Image render_;

		/// <summary>
		/// Screen描画情報<br>
		/// </summary>
		internal UnityEngine.Camera camera_;

		/// <summary>
		/// 描画可能幅<br>
		/// </summary>
		protected int width_;

		/// <summary>
		/// 描画可能高さ<br>
		/// </summary>
		protected int height_;

		/// <summary>
		/// グラフィックスシステムの描画可能エリア<br>
		/// </summary>
		protected int[] renderRect_ = new int[4];

		/// <summary>
		/// Unscaled x, y, width and height last passed to SetRenderRect; renderRect_ holds the same
		/// rectangle after it is multiplied by scale_.
		/// </summary>
		protected int[] renderRectOrigin_ = new int[4];

		/// <summary>
		/// 反転モード<br>
		/// </summary>
		protected int flipmode_;

		/// <summary>
		/// リニアフィルタ<br>
		/// </summary>
		protected bool linearFilter_;

		/// <summary>
		/// 文字描画<br>
		/// </summary>
		protected float[] drawString_buf;

		/// <summary>
		/// カラー(ARGB値)<br>
		/// </summary>
		protected int color_;

		/// <summary>
		/// ドロー文字表示用ＧＵＩスタイル<br>
		/// </summary>
		protected UnityEngine.GUIStyle guiStyle_ = new UnityEngine.GUIStyle();

		/// <summary>
		/// デフォルトＧＵＩスタイル<br>
		/// </summary>
		protected static UnityEngine.GUIStyle defaultGuiStyle_;

		/// <summary>
		/// スケール<br>
		/// </summary>
		protected float scale_ = 100.0f;

		protected int transX_ = 1;

		protected int transY_ = 1;

		/// <summary>
		/// Holds worldMatrix_ while Screen draws its dimming fill under a reset world matrix; the
		/// matrix is then written back.
		/// </summary>
		protected Matrix backupMatrix_ = new Matrix();

		protected Matrix mtxTmp_ = new Matrix();

		/// <summary>
		/// True only for the parameterless constructor. It selects the immediate GUI/GL path in
		/// IsRenderGUIMode, and it is required for touch, text and balloon tasks in _drawBitmap and
		/// for BeginGLRender batching.
		/// </summary>
		private bool isGUI_;

		/// <summary>
		/// Meshの管理者<br>
		/// </summary>
		internal MeshManager[] meshManList_ = new MeshManager[1];

		/// <summary>
		/// Index into meshManList_ used by every mesh-path draw. SetCurrentMeshManager changes it
		/// and ResetRender sets it back to 0.
		/// </summary>
		private int meshId_;

		/// <summary>
		/// Unityのカメラが使うRenderTexture<br>
		/// </summary>
		internal Offscreen offscreen_;

		/// <summary>
		/// TRUEの場合、描画は全てキューにたまり、本当の描画はGUIに任せます<br>
		/// </summary>
		public bool glRender_;

		/// <summary>
		/// Nesting depth of BeginGLRender. EndGLRender flushes and leaves batching only when the
		/// depth drops to zero or the call is forced.
		/// </summary>
		public int glRenderCount_;

		/// <summary>
		/// 変形行列<br>
		/// </summary>
		public UnityEngine.Matrix4x4 glMatrix_;

		/// <summary>
		/// 画像クリア用<br>
		/// </summary>
		private UnityEngine.Mesh clearMesh_;

		/// <summary>
		/// カメラの深度<br>
		/// </summary>
		internal int cameraDepth_;

		/// <summary>
		/// Static, so the toast about seb-optimized images is shown at most once per process.
		/// </summary>
		private static bool imageClipWarning_ = false;

		/// <summary>
		/// imageClipのスタック数<br>
		/// </summary>
		private int imageClipCount_;

		/// <summary>
		/// Image clip as x, y, width, height, in the same coordinates as the destination in
		/// _drawImage. NaN on an axis disables clipping on that axis; ClearImageClip sets that
		/// state.
		/// </summary>
		private float[] imageClip_ = new float[4];

		/// <summary>
		/// スタック<br>
		/// </summary>
		private List<float[]> imageClipStack_ = new List<float[]>();

		/// <summary>
		/// Number of glTextList_ entries filled in the current GL batch. Entries beyond it are kept
		/// and overwritten by Init when reused.
		/// </summary>
		private int glTextCount_;

		/// <summary>
		/// 文字列描画<br>
		/// </summary>
		private List<GLText> glTextList_ = new List<GLText>();

		/// <summary>
		/// Copied into the font's useFontTexture_ flag on every Init.
		/// </summary>
		public static bool DefaultUseFontTexture { get; private set; }

		/// <summary>
		/// レンダリングステートのスタック数<br>
		/// </summary>
		protected int renderModeCount_ = 0;

		/// <summary>
		/// One of OP_REPL, OP_ADD or OP_SUB, set together with the two ratios by SetRenderMode.
		/// </summary>
		internal int renderOperator_;

		/// <summary>
		/// Source weight from 0 to 255. In replace mode, values under 255 scale the drawn colors
		/// down.
		/// </summary>
		internal int renderSrcRatio_;

		/// <summary>
		/// Destination weight from 0 to 255, used by the additive and subtractive passes that
		/// GetRenderPass builds.
		/// </summary>
		internal int renderDstRatio_;

		/// <summary>
		/// True for OP_REPL with source 255, or OP_ADD with source 255 and destination 0. It allows
		/// GUI texture drawing in _drawBitmap and the single replace pass in GetRenderPass.
		/// </summary>
		internal bool renderIsReplace_;

		/// <summary>
		/// スタック<br>
		/// </summary>
		protected List<int[]> renderModeStack_ = new List<int[]>();

		/// <summary>
		/// BlendModeのスタック数<br>
		/// </summary>
		protected int blendModeCount_;

		/// <summary>
		/// 滲み効果のモード BLEND_COLOR, BLEND_LIGHT<br>
		/// </summary>
		internal int blendMode_;

		/// <summary>
		/// 滲み効果の基礎色<br>
		/// </summary>
		internal int blendRgba_;

		/// <summary>
		/// 滲み効果の基礎色<br>
		/// </summary>
		internal Color blendColor_;

		/// <summary>
		/// スタック<br>
		/// </summary>
		protected List<int[]> blendModeStack_ = new List<int[]>();

		/// <summary>
		/// 矩形のクリッピング領域<br>
		/// </summary>
		protected float[] clipRect_ = new float[4];

		/// <summary>
		/// Depth of clipStack_; entries at and above it are free buffers.
		/// </summary>
		protected int clipCount_;

		/// <summary>
		/// スタック<br>
		/// </summary>
		protected List<float[]> clipStack_ = new List<float[]>();

		/// <summary>
		/// True once UpdateGLClip has written clipRegionGL_ into the stencil. Clearing it forces
		/// the next UpdateGLClip to redraw the mask even if the region is unchanged.
		/// </summary>
		protected bool isClipRegionGL;

		/// <summary>
		/// ClipRectを格納<br>
		/// </summary>
		protected Rectangle clipRegion_ = new Rectangle();

		/// <summary>
		/// Copy of clipRegion_ as last written to the stencil. UpdateGLClip compares it with
		/// clipRegion_ to skip rebuilds that change nothing.
		/// </summary>
		protected Rectangle clipRegionGL_ = new Rectangle();

		/// <summary>
		/// Depth of clipEnableStack_.
		/// </summary>
		protected int clipEnableCount_;

		/// <summary>
		/// クリッピング有効フラグ<br>
		/// </summary>
		internal bool clipEnable_;

		/// <summary>
		/// スタック<br>
		/// </summary>
		protected List<bool> clipEnableStack_ = new List<bool>();

		/// <summary>
		/// フィギュアクリップ描画中のフラグ<br>
		/// </summary>
		internal bool setFigureClip_;

		/// <summary>
		/// フィギュアクリップを使って絞っているかどうか<br>
		/// </summary>
		internal bool useFigureClip_;

		/// <summary>
		/// フィギュアクリップを使って絞っているが、Maskとして絞られた範囲外を表示<br>
		/// </summary>
		internal bool isFigureClipMask_;

		/// <summary>
		/// Counts clip operations made while clipping is disabled; only the first one is logged.
		/// </summary>
		private static int clipWarning_ = 0;

		/// <summary>
		/// フォント<br>
		/// </summary>
		protected Font font_;

		/// <summary>
		/// 退避用フォント<br>
		/// </summary>
		protected Font backupFont_;

		/// <summary>
		/// フォントのスタック数<br>
		/// </summary>
		protected int fontCount_;

		/// <summary>
		/// スタック<br>
		/// </summary>
		protected List<Font> fontStack_ = new List<Font>();

		/// <summary>
		/// True once guiStyle_ has received the font asset and style of font_. SetFont clears it so
		/// the next DrawString copies them again.
		/// </summary>
		protected bool fontKeep_;

		protected string localizedFormat_;

		/// <summary>
		/// 外部から渡される座標<br>
		/// </summary>
		protected Matrix worldMatrix_ = new Matrix();

		/// <summary>
		/// ローカル変換（全ての point はここを通る）<br>
		/// </summary>
		protected Matrix[][] localMatrixStack_ = new Matrix[0][];

		/// <summary>
		/// ローカル変換（全ての point はここを通る）<br>
		/// </summary>
		protected int localMatrixIndex_ = -1;

		/// <summary>
		/// ローカル変換を含めたワールド変換<br>
		/// </summary>
		protected Matrix screenMatrix_ = new Matrix();

		/// <summary>
		/// Stack of world matrices saved by BeginRenderMatrix and restored by EndRenderMatrix;
		/// backupWorldMatrixCount_ is its depth and the list only grows.
		/// </summary>
		protected List<Matrix> backupWorldMatrix_ = new List<Matrix>();

		protected int backupWorldMatrixCount_;

		/// <summary>
		/// Translation set by the outermost BeginLocalCoordination. While a coordination is open,
		/// BeginRenderMatrix pre-concatenates it into worldMatrix_.
		/// </summary>
		protected Matrix localCoordinateMatrix_ = new Matrix();

		/// <summary>
		/// Nesting depth of BeginLocalCoordination; levels beyond the first are kept as pushed
		/// local matrices.
		/// </summary>
		protected int localCoordinateCount_;

		/// <summary>
		/// When not null, GetRenderPass returns a single pass using this material and ignores
		/// render mode, blend and alpha type. Set through SetMaterial.
		/// </summary>
		public Material renderForceMaterial_;

		/// <summary>
		/// Static; Init assigns the MaterialManager singleton each time an instance is initialized.
		/// </summary>
		private static MaterialManager mateMan_;

		/// <summary>
		/// Origin translation that UpdateWorldMatrix applies inside the scale; SetOrigin and the
		/// origin stack change it.
		/// </summary>
		protected float originX_;

		protected float originY_;

		/// <summary>
		/// originのスタック数<br>
		/// </summary>
		protected int originCount_;

		/// <summary>
		/// スタック<br>
		/// </summary>
		protected List<float[]> originStack_ = new List<float[]>();

		/// <summary>
		/// 深度オフセット<br>
		/// </summary>
		protected float depthOffset_;

		/// <summary>
		/// 深度オフセットのスタックの数<br>
		/// </summary>
		protected int depthOffsetCount_;

		/// <summary>
		/// スタック<br>
		/// </summary>
		protected List<float> depthOffsetStack_ = new List<float>();

		/// <summary>
		/// 深度計算用スケール<br>
		/// </summary>
		protected float depthScale_ = 100.0f;

		/// <summary>
		/// レンダーキュー<br>
		/// </summary>
		protected int renderQueue_;

		/// <summary>
		/// レンダーキューのスタック数<br>
		/// </summary>
		protected int renderQueueCount_;

		/// <summary>
		/// スタック<br>
		/// </summary>
		protected List<int> renderQueueStack_ = new List<int>();

		/// <summary>
		/// 深度<br>
		/// </summary>
		internal static int DepthBits;

		/// <summary>
		/// 現在描画先に使用している Graphics<br>
		/// </summary>
		internal static Graphics current_;

		/// <summary>
		/// Shared index scratch of 24 entries. DrawRect fills all of it (eight triangles), DrawArc
		/// uses six per segment and FillArc uses three.
		/// </summary>
		private static int[] addIndiciesBuffer_ = new int[6 * 4];

		private static readonly string[] NUMBERS = new string[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" };

		/// <summary>
		/// Distance between the main text and each outline copy in the bold text methods; also sets
		/// the outline thickness of bold font textures.
		/// </summary>
		internal static float outlineWidth_ = 1.0f;

		/// <summary>
		/// Number of outline rings minus one. The bold loops run outlineQuality_ + 1 times, each
		/// ring at a proportionally larger offset.
		/// </summary>
		internal static int outlineQuality_ = 0;

		/// <summary>
		/// Extra line spacing passed to TextLayout. When nonzero, DrawString hands text that
		/// contains a newline to DrawString2.
		/// </summary>
		private static int lineSpacing_;

		/// <summary>
		/// Margin added around image quads, half on each side; half of it is also added to the
		/// default polygon pivot.
		/// </summary>
		private static float imageExpand_ = 0.2f;

		/// <summary>
		/// When true, top-anchored DrawString moves text down by the font's scale padding and
		/// offset; ResetRender turns it back on.
		/// </summary>
		internal bool fontScaleOffsetEnable_ = true;

		/// <summary>
		/// PushFontTextureのスタック数<br>
		/// </summary>
		protected int useFontTextureCount_ = 0;

		/// <summary>
		/// PushFontTextureのスタック<br>
		/// </summary>
		protected List<bool> useFontTextureStack_ = new List<bool>();

		/// <summary>
		/// 描画の状態をスタックに退避<br>
		/// </summary>
		private int stackStateCount_;

		/// <summary>
		/// One record of stack depths per open BeginState; stackStateCount_ is the number of open
		/// records.
		/// </summary>
		private List<StackState> stackState_ = new List<StackState>();

		/// <summary>
		/// Global switch, read and written only through SetRenderCache and IsRenderCache.
		/// </summary>
		private static bool renderCacheEnable_ = true;

		/// <summary>
		/// Remembers the texture, source window and meshes of the previous _drawBitmap call, so a
		/// repeat draw of the same texture can append a quad without rebuilding passes. Every state
		/// change calls Reset.
		/// </summary>
		private RenderCache renderCache_ = new RenderCache();

		/// <summary>
		/// Static cache of plugin-rendered text images, most recently used first. GetFontTexture
		/// and RemoveExpiredFontTextures trim it.
		/// </summary>
		private static List<FontTexture> fontTextureList_ = new List<FontTexture>();

		/// <summary>
		/// グレースケールで描画した画像のキャッシュ<br>
		/// </summary>
		private List<GrayscaleImage> grayscaleImages_ = new List<GrayscaleImage>();

		/// <summary>
		/// Rectangle of the GUI group currently open. It is shared by all instances because GUI
		/// groups belong to the GUI call sequence.
		/// </summary>
		protected static Rectangle guiGroupRect_ = new Rectangle();

		protected static bool isGuiGroupRect_ = false;

		/// <summary>
		/// True while a GUI.BeginGroup opened here is waiting for its EndGroup.
		/// </summary>
		internal static bool guiBeginGroup_ = false;

		/// <summary>
		/// Value that PeekAutoTextLayout and PopAutoTextLayout return when the per-thread stack is
		/// empty.
		/// </summary>
		private static bool autoTextLayout_ = false;

		/// <summary>
		/// Thread-static fields start null on each thread, so PushAutoTextLayout creates the list
		/// lazily.
		/// </summary>
		[ThreadStatic]
		private static List<bool> autoTextLayoutStack_ = null;

		[ThreadStatic]
		private static int autoTextLayoutCount_ = 0;

		/// <summary>
		/// The static scratch objects from here on are reused by every call on every instance. A
		/// method that returns one of them hands out data that the next call overwrites.
		/// </summary>
		private static RectangleF SetClip_tmp = new RectangleF();

		private static RectangleF ClipRect_tmp = new RectangleF();

		/// <summary>
		/// Four points for DrawArc: inner and outer edge at the current angle, then inner and outer
		/// edge at the next angle.
		/// </summary>
		private static float[][] drawArcPoints = java.util.JTool.MakeArray<float[][]>(4, 2);

		/// <summary>
		/// The DrawPolygons buffers grow to the largest vertex count seen and never shrink.
		/// </summary>
		private static Color[] DrawPolygon_ColorBuffer = new Color[0];

		private static Vector3[] DrawPolygon_VertexBuffer = new Vector3[0];

		private static Vector2[] DrawPolygon_TexCoordBuffer = new Vector2[0];

		private static float[] DrawPolygon_Pt = new float[2];

		/// <summary>
		/// Four vertices of x, y, z for DrawImageRepeat. The first vertex and all z values keep
		/// their zero initial values.
		/// </summary>
		private static float[] DrawImageRepeat_Verticies = new float[3 * 4];

		private static float[] DrawImageRepeat_TexCoords = new float[2 * 4];

		private static int[] DrawImageRepeat_Indicies = new int[] { 0, 1, 2, 0, 2, 3 };

		/// <summary>
		/// Up to six points of five floats each for DrawImageArc: destination x and y, angle
		/// relative to the start ray, then source x and y.
		/// </summary>
		private static float[][] DrawImageArc_Buffer;

		private static float[] DrawImageArc_Verticies;

		private static float[] DrawImageArc_TexCoords;

		private static int[] DrawImageArc_Indicies;

		/// <summary>
		/// Pivot that DrawImageArc hands to DrawPolygons, so the local transform is anchored at the
		/// destination x, y.
		/// </summary>
		private static float[] DrawImageArc_Pivot = new float[2];

		private static RectangleF drawImageRect_ = new RectangleF();

		/// <summary>
		/// Source rectangle scratch for _drawBitmap. rc2 is the target; rc3 and rc4 keep the source
		/// and destination rectangles for text and balloon tasks.
		/// </summary>
		private static RectangleF _drawBitmap_rc1 = new RectangleF();

		private static RectangleF _drawBitmap_rc2 = new RectangleF();

		private static RectangleF _drawBitmap_rc3 = new RectangleF();

		private static RectangleF _drawBitmap_rc4 = new RectangleF();

		private static Vector3[] _drawBitmap_vertices = new Vector3[4];

		private static Color[] _drawBitmap_colros;

		private static RectangleF _drawBitmapSharpnessRect = new RectangleF();

		private static Matrix _drawBitmapMatrix = new Matrix();

		/// <summary>
		/// Reused font for drawing an image's text tasks; it is copied from each task and resized
		/// to the drawing scale.
		/// </summary>
		private static Font _drawBitmapFont = new Font();

		private static Vector3[] DrawLine_Vertices = new Vector3[4];

		/// <summary>
		/// Outer and inner rectangles of the one-pixel frame drawn by DrawRect.
		/// </summary>
		private static Vector3[] DrawRect_Vertices1 = new Vector3[4];

		private static Vector3[] DrawRect_Vertices2 = new Vector3[4];

		private static RectangleF DrawString_tmp = new RectangleF();

		private static float[] DrawString_tmp2 = new float[2];

		/// <summary>
		/// フォントテクスチャで輪郭付きの文字を描画するか<br>
		/// </summary>
		private bool FontTextureBold_ = false;

		/// <summary>
		/// Three points for FillArc: the center, the previous rim point and the next rim point.
		/// </summary>
		private static float[][] fillArcPoints_ = java.util.JTool.MakeArray<float[][]>(3, 2);

		private static Vector3[] FillRect_Vertices = new Vector3[4];

		private static float[] FillTriangle_tmp1 = new float[2];

		private static float[] FillTriangle_tmp2 = new float[2];

		private static float[] FillTriangle_tmp3 = new float[2];

		/// <summary>
		/// Returned directly by GetAnchorPosition, so callers must read it before the next call.
		/// </summary>
		private static int[] getAnchorPosition_tmp = new int[2];

		private static float[] getAnchorPositionF_tmp = new float[2];

		private static int[] getSharpnessInfo_result = new int[4];

		/// <summary>
		/// Single white color used when an image is drawn without an explicit tint.
		/// </summary>
		private static Color[] GetRenderPass_tmp;

		private static Color[] GetRenderPass_color = new Color[1];

		/// <summary>
		/// Pass arrays indexed by pass count, 0 to 4, so GetRenderPass can return an exactly sized
		/// array without allocating.
		/// </summary>
		private static RenderPass[][] GetRenderPass_Buffer;

		/// <summary>
		/// Per-instance array that GetClip returns and each call overwrites.
		/// </summary>
		private int[] getClip_tmp = new int[4];

		/// <summary>
		/// Per-instance array returned by GetRenderRect.
		/// </summary>
		private float[] getRenderRect_tmp = new float[4];

		/// <summary>
		/// Hooks the font texture purge to the application's Updated event once per process.
		/// </summary>
		static Graphics()
		{
			IApplication.GetCurrentApp().Updated += RemoveExpiredFontTextures;
		}

		/// <summary>
		/// GUI graphics: it draws through immediate GUI and GL calls unless BeginGLRender switches
		/// it to mesh batching.
		/// </summary>
		public Graphics()
		{
			meshManList_[0] = new MeshManager(this, null, true);
			isGUI_ = true;
			Init(null, null, null);
		}

		/// <summary>
		/// 指定された Image を描画域とするオブジェクトを構築します。<br>
		/// <br>
		/// <b>Parameters:</b><br>
		/// image 描画域とする Image オブジェクト
		/// camera
		/// </summary>
		public Graphics(Image img, UnityEngine.Camera camera = null)
		{
			// Image-backed graphics are not in GUI mode, so shape and image draws are batched into
			// the dynamic MeshManager in slot 0.
			meshManList_[0] = new MeshManager(this, null, true);
			Init(null, img, camera);
		}

		/// <summary>
		/// The dynamic flag is passed to the MeshManager. A non-dynamic manager makes the GL
		/// conversions use a base height of 0, so y is negated instead of flipped against the
		/// target height.
		/// </summary>
		public Graphics(Offscreen offscreen, bool dynamic = true)
		{
			if (dynamic)
			{
				offscreen_ = offscreen;
				meshManList_[0] = new MeshManager(this, offscreen, true);
				Init(null, offscreen.Image, offscreen_.GetComponent<UnityEngine.Camera>());
			}
			else
			{
				meshManList_[0] = new MeshManager(this, offscreen, false);
				Init(null, offscreen.Image, offscreen.GetComponent<UnityEngine.Camera>());
			}
		}

		/// <summary>
		/// Binds the target and resets drawing state. The size comes from the image, else the
		/// camera's pixel size, else the display. Camera.main is substituted only after the size is
		/// chosen, so a Graphics with neither image nor camera takes the display size.
		/// </summary>
		internal void Init(object g, Image img, UnityEngine.Camera camera = null)
		{
			canvas_ = Canvas.GetInstance();
			mateMan_ = MaterialManager.GetInstance();
			render_ = img;
			camera_ = camera;
			IApplication app = IApplication.GetCurrentApp();
			float flScale = app.GetScaleRatio(false);
			// Allocated once, so repeated Init calls keep the same buffer.
			if (drawString_buf == null)
			{
				drawString_buf = new float[1024];
			}
			if (img != null)
			{
				width_ = img.GetWidth();
				height_ = img.GetHeight();
			}
			else if (camera_ != null)
			{
				width_ = (int)(camera_.pixelWidth + 0.1f);
				height_ = (int)(camera_.pixelHeight + 0.1f);
			}
			else
			{
				width_ = DisplayMetrics.WidthPixels;
				height_ = DisplayMetrics.HeightPixels;
			}
			if (camera_ == null)
			{
				camera_ = UnityEngine.Camera.main;
			}
			// The render rectangle starts as the full target; ClearRenderRect restores this same
			// rectangle.
			renderRect_[0] = 0;
			renderRect_[1] = 0;
			renderRect_[2] = width_;
			renderRect_[3] = height_;
			if (font_ == null)
			{
				font_ = new Font();
			}
			if (backupFont_ == null)
			{
				backupFont_ = new Font();
			}
			// Passing font_ through SetFont clears fontKeep_ and fits the font to the current
			// scale. The useFontTexture_ assignment must come after it because SetFont keeps the
			// old flag.
			font_.Init();
			SetFont(font_);
			linearFilter_ = flScale % 100.0f == 0 ? false : true;
			linearFilter_ = true;
			// Scale rebuilds the world and screen matrices from renderRect_, so renderRect_ must
			// be set first.
			Scale(100.0f);
			SetRenderMode(OP_REPL, 255, 0);
			localMatrixIndex_ = -1;
			font_.useFontTexture_ = DefaultUseFontTexture;
			useFontTextureCount_ = 0;
			fontKeep_ = false;
		}

		public object GetGraphics()
		{
			return null;
		}

		/// <summary>
		/// Returns clipEnable_. The first call made while clipping is disabled logs a message, and
		/// every such call is counted.
		/// </summary>
		private bool CheckClip()
		{
			if (clipEnable_)
			{
				return true;
			}
			if (clipWarning_ == 0 && Config.PRINT)
			{
				Log.Info("クリップが無効です", null);
			}
			clipWarning_++;
			return false;
		}

		/// <summary>
		/// Stores the rectangle, already in screen coordinates, as floats in clipRect_ and as
		/// integer edges in clipRegion_. The 0.01 bias stops float error from losing a pixel: 9.999
		/// becomes 10, not 9. The render cache is reset because cached meshes were built under the
		/// old clip.
		/// </summary>
		private void _setClip(float x, float y, float w, float h)
		{
			CheckClip();
			clipRect_[0] = x;
			clipRect_[1] = y;
			clipRect_[2] = w;
			clipRect_[3] = h;
			clipRegion_.Set((int)(x + 0.01f), (int)(y + 0.01f), (int)(x + w + 0.01f), (int)(y + h + 0.01f));
			renderCache_.Reset();
		}

		/// <summary>
		/// Saves the current screen-space clip in a reused buffer. The list only grows, and
		/// clipCount_ marks the top.
		/// </summary>
		public void PushClip()
		{
			while (clipCount_ >= clipStack_.Count)
			{
				clipStack_.Add(new float[4]);
			}
			float[] clip_buffer = clipStack_[clipCount_];
			clip_buffer[0] = clipRect_[0];
			clip_buffer[1] = clipRect_[1];
			clip_buffer[2] = clipRect_[2];
			clip_buffer[3] = clipRect_[3];
			clipCount_++;
		}

		/// <summary>
		/// Saves the clip, then replaces it (rather than intersecting it) with the given rectangle.
		/// </summary>
		public void PushClip(float x, float y, float w, float h)
		{
			PushClip();
			SetClip(x, y, w, h);
		}

		/// <summary>
		/// Restores through _setClip directly because the stored values are already transformed.
		/// Popping an empty stack does nothing.
		/// </summary>
		public void PopClip()
		{
			if (clipCount_ <= 0)
			{
				return;
			}
			float[] clip_buffer = clipStack_[clipCount_ - 1];
			clipCount_--;
			_setClip(clip_buffer[0], clip_buffer[1], clip_buffer[2], clip_buffer[3]);
		}

		/// <summary>
		/// クリッピング領域を設定します。<br>
		/// <br>
		/// <b>Parameters:</b><br>
		/// x クリッピング領域の X 座標
		/// y クリッピング領域の Y 座標
		/// width クリッピング領域の幅
		/// height クリッピング領域の高さ
		/// </summary>
		public void SetClip(float x, float y, float w, float h)
		{
			// Maps the rectangle through the current transform. GetTransRect maps only the
			// top-left and bottom-right corners, so the result matches the drawn area under
			// translation and scaling.
			BeginRenderMatrix(ref x, ref y);
			try
			{
				RectangleF trans = GetTransRect(x, y, w, h, SetClip_tmp);
				_setClip(trans.left, trans.top, trans.Width(), trans.Height());
			}
			finally
			{
				EndRenderMatrix();
			}
		}

		/// <summary>
		/// 現在設定されているクリッピング領域と指定された矩形が重なった部分を、新しいクリッピング領域とします。<br>
		/// </summary>
		public void ClipRect(float x, float y, float width, float height, bool push = true)
		{
			// Intersects the transformed rectangle with the current clip. With clip (0, 0, 100,
			// 100) and request (50, -20, 80, 60), right is 100, bottom 40, left 50 and top 0, so
			// the new clip is (50, 0, 50, 40). A request that misses the clip yields zero width or
			// height. Pass push false to change the top without saving it.
			if (push)
			{
				PushClip();
			}
			BeginRenderMatrix(ref x, ref y);
			try
			{
				RectangleF trans = GetTransRect(x, y, width, height, ClipRect_tmp);
				x = trans.left;
				y = trans.top;
				width = trans.Width();
				height = trans.Height();
				float[] cr = clipRect_;
				float x2 = (x + width);
				if (x2 > (cr[0] + cr[2]))
				{
					x2 = cr[0] + cr[2];
				}
				float y2 = (y + height);
				if (y2 > (cr[1] + cr[3]))
				{
					y2 = cr[1] + cr[3];
				}
				if (x < cr[0])
				{
					x = cr[0];
				}
				if (y < cr[1])
				{
					y = cr[1];
				}
				width = x2 - x;
				height = y2 - y;
				if (width < 0)
				{
					width = 0;
				}
				if (height < 0)
				{
					height = 0;
				}
				_setClip(x, y, width, height);
			}
			finally
			{
				EndRenderMatrix();
			}
		}

		/// <summary>
		/// 現在設定されているクリッピング領域を取り除きます。<br>
		/// </summary>
		public void ClearClip()
		{
			// Resets the clip to the render rectangle, which is already in screen pixels and
			// therefore is not transformed.
			_setClip(renderRect_[0], renderRect_[1], renderRect_[2], renderRect_[3]);
		}

		/// <summary>
		/// Starts drawing a figure clip mask. Pending offscreen or GL-batched geometry is flushed
		/// first so earlier draws are not masked. Depth and stencil are then cleared, and
		/// setFigureClip_ makes GetRenderPass use replace passes for the mask shapes. With clear
		/// false, the current clip region is drawn first as the starting mask.
		/// </summary>
		public void SetFigureClipBegin(bool clear = true)
		{
			if (CheckClip() == false)
			{
				return;
			}
			if (offscreen_ != null)
			{
				offscreen_.Flush();
			}
			if (glRender_)
			{
				FlushGLRender(true);
			}
			setFigureClip_ = true;
			isFigureClipMask_ = false;
			GLClear(true, false, true, -1);
			if (!clear)
			{
				MaterialManager mm = MaterialManager.GetInstance();
				Material material = mm.GetMaterial(this, null, 1f, true, -1, false, false, false);
				material.SetPass(0);
				GL.PushMatrix();
				GL.LoadPixelMatrix();
				GL.Viewport(new Rect(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height));
				GL.Begin(GL.QUADS);
				float x = clipRegion_.left;
				float width = clipRegion_.Width();
				float y = clipRegion_.top;
				float height = clipRegion_.Height();
				// Unity GL pixel coordinates start at the bottom left, so the top edge is
				// converted: screen height 600, top 100 and height 50 give y 450.
				y = UnityEngine.Screen.height - y - height;
				GL.Vertex3(x, y, 0);
				GL.Vertex3(x, (y + height), 0);
				GL.Vertex3((x + width), (y + height), 0);
				GL.Vertex3((x + width), y, 0);
				GL.End();
				GL.PopMatrix();
				if (Log.IsLoggingDrawCall)
				{
					Log.AddLogDrawCall("* SetFigureClipBegin", 1);
				}
			}
			renderCache_.Reset();
		}

		/// <summary>
		/// Closes the mask. Geometry drawn so far is flushed into the stencil, and useFigureClip_
		/// makes later draws respect it until ClearFigureClip.
		/// </summary>
		public void SetFigureClipEnd()
		{
			if (CheckClip() == false)
			{
				return;
			}
			if (offscreen_ != null)
			{
				offscreen_.Flush();
			}
			if (glRender_)
			{
				FlushGLRender(true);
			}
			setFigureClip_ = false;
			useFigureClip_ = true;
			isFigureClipMask_ = false;
			renderCache_.Reset();
		}

		/// <summary>
		/// Passing false selects mask mode, where drawing shows outside the figure rather than
		/// inside it.
		/// </summary>
		public void SetFigureClipMode(bool clip)
		{
			isFigureClipMask_ = !clip;
		}

		/// <summary>
		/// フィギュアクリップを解除します<br>
		/// </summary>
		public void ClearFigureClip()
		{
			// Turns off figure clipping. Clearing isClipRegionGL makes the next UpdateGLClip
			// rebuild the rectangular stencil that the figure overwrote.
			if (CheckClip() == false)
			{
				return;
			}
			useFigureClip_ = false;
			isClipRegionGL = false;
			renderCache_.Reset();
		}

		/// <summary>
		/// 現在設定されているクリッピング領域を配列に返します。<br>
		/// </summary>
		public int[] GetClip()
		{
			// Truncates the float clip to ints into a per-instance array that the next call
			// overwrites.
			for (int i = 0; i < clipRect_.Length; i++)
			{
				getClip_tmp[i] = (int)clipRect_[i];
			}
			return getClip_tmp;
		}

		/// <summary>
		/// Paints the canvas background color with FillRect, so the current render mode and clip
		/// still apply; the previous color is restored afterwards.
		/// </summary>
		public virtual void ClearRect(float x, float y, float width, float height)
		{
			int backupColor = GetColor();
			SetColor(canvas_.GetBackColor());
			FillRect(x, y, width, height);
			SetColor(backupColor);
		}

		/// <summary>
		/// Unless keep is set, clears each MeshManager from the last slot to the first and replaces
		/// the list with an empty single-slot array, so the instance holds no manager afterwards.
		/// </summary>
		public void Dispose(bool keep = false)
		{
			if (!keep)
			{
				for (int i = meshManList_.Length - 1; i >= 0; i--)
				{
					if (meshManList_[i] != null)
					{
						meshManList_[i].Clear();
					}
					meshManList_[i] = null;
				}
				meshManList_ = new MeshManager[1];
			}
		}

		/// <summary>
		/// 指定された楕円の弧を描画します。<br>
		/// <br>
		/// <b>Parameters:</b><br>
		/// x 矩形領域の左上の x 座標
		/// y 矩形領域の左上の y 座標
		/// width 矩形領域の x 軸の長さ
		/// height 矩形領域の y 軸の長さ
		/// startAngle 開始角度
		/// arcAngle 範囲角度
		/// </summary>
		public void DrawArc(float x, float y, float width, float height, float startAngle, float arcAngle, float lineWidth = 1.0f)
		{
			// Draws an elliptical ring lineWidth thick, with angles in degrees. Angles are
			// normalized first: start -30 and arc -60 become start 330, then the negative arc
			// moves the start to 270 with arc 60, so the span from 270 to 330 is drawn.
			BeginRenderMatrix(ref x, ref y);
			try
			{
				if (arcAngle < -360)
				{
					arcAngle = -360;
				}
				if (arcAngle > 360)
				{
					arcAngle = 360;
				}
				startAngle %= 360;
				if (startAngle < 0)
				{
					startAngle += 360;
				}
				if (arcAngle < 0)
				{
					startAngle += arcAngle;
					arcAngle *= -1;
				}
				UpdateGLClip();
				// a and b are the outer radii. c and d are the inner radii reduced by lineWidth,
				// so the ring lies lineWidth thick inside the bounding box.
				float a = width / 2f;
				float b = height / 2f;
				float c = width / 2f - lineWidth;
				float d = height / 2f - lineWidth;
				x += width / 2f;
				y += height / 2f;
				// The segment step gets finer as size grows: width and height 100 give (1 + 400 /
				// 50) * 8 + 8 = 80 segments per circle, so delta is 4.5 degrees.
				float delta = 360.0f / (int)((1 + (width + height) * 2 / 50) * 8 + 8);
				foreach (RenderPass pass in GetRenderPass(guiStyle_.normal.textColor))
				{
					Color color = pass.BeginShape()[0];
					try
					{
						Material material = pass.Material != null ? mateMan_.GetMaterial(pass.Material, null) : mateMan_.GetMaterial(this, null, color.a, false, -1, false, false, false);
						float end = startAngle + arcAngle;
						float angle = startAngle;
						float[][] pts = drawArcPoints;
						// Mesh path: one inner and one outer vertex per angle, forming a strip of
						// quads.
						if (IsRenderGUIMode() == false)
						{
							MeshBuilder mesh = meshManList_[meshId_].GetMeshBuilder(material);
							mesh.ReadyAddition();
							float sin = FastMath.Sin(angle);
							float cos = FastMath.Cos(angle);
							GetTransPointGL(x + cos * c, y - sin * d, pts[0]);
							GetTransPointGL(x + cos * a, y - sin * b, pts[1]);
							mesh.AddVertex(pts[0][0], pts[0][1], 0, color);
							mesh.AddVertex(pts[1][0], pts[1][1], 0, color);
							int q = 0;
							while (angle < end)
							{
								float angleNext = angle + delta;
								// Only the first step snaps to the next multiple of delta, so
								// later segment boundaries fall on fixed angles. With delta 4.5
								// and start 10, angle + delta is 14.5, and (int)(14.5 / 4.5) = 3
								// gives 13.5 + 4.5 = 18, so the first segment runs from 10 to 18.
								if (q == 0)
								{
									angleNext = ((int)((angleNext) / delta)) * delta + delta;
									if (angleNext < angle)
									{
										angleNext += delta;
									}
								}
								// The last segment is shortened so it ends exactly at the end
								// angle.
								if (angleNext > end)
								{
									angleNext = end;
								}
								float s = FastMath.Sin(angleNext);
								float c1 = FastMath.Cos(angleNext);
								GetTransPointGL(x + c1 * c, y - s * d, pts[2]);
								GetTransPointGL(x + c1 * a, y - s * b, pts[3]);
								mesh.AddVertex(pts[2][0], pts[2][1], 0, color);
								mesh.AddVertex(pts[3][0], pts[3][1], 0, color);
								// Vertices 2q and 2q+1 are inner and outer at the current angle,
								// and 2q+2 and 2q+3 at the next angle; the two triangles fill the
								// quad between them.
								int q2 = q * 2;
								int[] indicies = addIndiciesBuffer_;
								indicies[0] = q2;
								indicies[1] = q2 + 1;
								indicies[2] = q2 + 3;
								indicies[3] = q2;
								indicies[4] = q2 + 3;
								indicies[5] = q2 + 2;
								mesh.AddIndicies(indicies, 6);
								angle = angleNext;
								q++;
							}
						}
						else
						{
							// Immediate path: GL mode 1 (LINES) when lineWidth is 0, otherwise 7
							// (QUADS). Each segment emits inner-start, inner-next, outer-next and
							// outer-start.
							material.SetPass(0);
							if (lineWidth == 0)
							{
								GL.Begin(1);
							}
							else
							{
								GL.Begin(7);
							}
							GL.Color(color);
							int q = 0;
							while (angle < end)
							{
								float angleNext = angle + delta;
								if (q == 0)
								{
									angleNext = ((int)((angleNext) / delta)) * delta + delta;
									if (angleNext < angle)
									{
										angleNext += delta;
									}
								}
								if (angleNext > end)
								{
									angleNext = end;
								}
								if (q == 0)
								{
									float s = FastMath.Sin(angle);
									float c1 = FastMath.Cos(angle);
									GetTransPointGL(x + c1 * c, y - s * d, pts[0]);
									GetTransPointGL(x + c1 * a, y - s * b, pts[1]);
								}
								else
								{
									// After the first segment, the previous next points become the
									// current ones, which saves two transforms per step.
									System.Array.Copy(pts[2], 0, pts[0], 0, 2);
									System.Array.Copy(pts[3], 0, pts[1], 0, 2);
								}
								float s2 = FastMath.Sin(angleNext);
								float c2 = FastMath.Cos(angleNext);
								GetTransPointGL(x + c2 * c, y - s2 * d, pts[2]);
								GetTransPointGL(x + c2 * a, y - s2 * b, pts[3]);
								GL.Vertex3(pts[0][0], pts[0][1], 0);
								GL.Vertex3(pts[2][0], pts[2][1], 0);
								GL.Vertex3(pts[3][0], pts[3][1], 0);
								GL.Vertex3(pts[1][0], pts[1][1], 0);
								angle = angleNext;
								q++;
							}
							GL.End();
							if (Log.IsLoggingDrawCall)
							{
								Log.AddLogDrawCall("* DrawArc", 1);
							}
						}
					}
					finally
					{
						pass.End();
					}
				}
				// Counts one shape per call, whatever the number of passes.
				if (Config.COUNT_ENABLE)
				{
					Config.drawShapeCount_++;
				}
			}
			finally
			{
				EndRenderMatrix();
			}
		}

		/// <summary>
		/// Variant that shrinks the bounding box by one pixel on each axis.
		/// </summary>
		public void DrawArc2(float x, float y, float width, float height, float startAngle, float arcAngle)
		{
			DrawArc(x, y, width - 1, height - 1, startAngle, arcAngle);
		}

		/// <summary>
		/// 配列から文字列を描画します。<br>
		/// </summary>
		public void DrawChars(char[] data, float x, float y, int off, int len)
		{
			// Builds a string from len characters starting at off and draws it anchored left and
			// top.
			DrawString(new string(data, off, len), x, y);
		}

		/// <summary>
		/// Draws indexed triangles. verticies holds x, y, z triplets, texCoords holds u, v pairs in
		/// source pixels, colors holds one ARGB value per vertex, and indicies lists triangles. The
		/// vertex array is shifted in place, so callers must refill it before reuse. Without a
		/// pivot, the pivot is the smallest x and y plus half of imageExpand_.
		/// </summary>
		public void DrawPolygons(Image image, float[] verticies, float[] texCoords, int[] colors, int[] indicies, float[] pivot = null)
		{
			float pivotX = float.MaxValue;
			float pivotY = float.MaxValue;
			if (pivot != null)
			{
				pivotX = pivot[0];
				pivotY = pivot[1];
			}
			else
			{
				for (int i = 0; i < verticies.Length; i += 3)
				{
					if (pivotX > verticies[i])
					{
						pivotX = verticies[i];
					}
					if (pivotY > verticies[i + 1])
					{
						pivotY = verticies[i + 1];
					}
				}
				pivotX += imageExpand_ / 2;
				pivotY += imageExpand_ / 2;
			}
			float ox = pivotX;
			float oy = pivotY;
			// BeginRenderMatrix moves the pivot into the transform and sets it to 0, and every
			// vertex is shifted by the same delta. With pivot (10, 20) and a local matrix active,
			// vertex (15, 25) becomes (5, 5). Without a local matrix the delta is zero.
			BeginRenderMatrix(ref pivotX, ref pivotY);
			pivotX -= ox;
			pivotY -= oy;
			for (int i = 0; i < verticies.Length; i += 3)
			{
				verticies[i] += pivotX;
				verticies[i + 1] += pivotY;
			}
			Image imageEx = image;
			// Atlas-packed images sample the atlas texture. The atlas image takes this image's
			// alpha type, and uvs are later offset by the region position.
			if (image != null && image.atlasRegion_ != null && image.atlasRegion_.IsValid())
			{
				imageEx = image.atlasRegion_.Atlas.GetImage();
				imageEx.SetAlphaType(image.GetAlphaType());
			}
			ImageCheckUse(imageEx);
			try
			{
				// A missing texture-coordinate array or a missing image makes the draw untextured;
				// each check clears the other.
				if (texCoords == null)
				{
					image = null;
				}
				if (image == null)
				{
					texCoords = null;
				}
				int verticiesNum = verticies.Length / 3;
				if (DrawPolygon_TexCoordBuffer.Length < verticiesNum)
				{
					DrawPolygon_TexCoordBuffer = new Vector2[verticiesNum];
				}
				Vector2[] uv = DrawPolygon_TexCoordBuffer;
				if (texCoords != null)
				{
					float ox2 = 0;
					float oy2 = 0;
					if (image != null && image.atlasRegion_ != null && image.atlasRegion_.IsValid())
					{
						ox2 = image.atlasRegion_.X;
						oy2 = image.atlasRegion_.Y;
					}
					for (int i = 0, j = 0; i < verticiesNum; ++i)
					{
						uv[i].x = texCoords[j] + ox2;
						uv[i].y = texCoords[j + 1] + oy2;
						j += 2;
					}
				}
				UnityEngine.Texture texture = null;
				if (imageEx != null)
				{
					ImageCheckUse(imageEx);
					texture = imageEx.GetImage();
					float width = texture.width;
					float height = texture.height;
					// Converts source pixels to normalized uv with v flipped: in a 256-pixel-tall
					// texture, row 0 becomes v 1 and row 256 becomes v 0.
					for (int i = 0; i < verticiesNum; ++i)
					{
						uv[i].x /= width;
						uv[i].y = (height - uv[i].y) / height;
					}
				}
				if (DrawPolygon_VertexBuffer.Length < verticiesNum)
				{
					DrawPolygon_VertexBuffer = new Vector3[verticiesNum];
				}
				Vector3[] vertex = DrawPolygon_VertexBuffer;
				float[] pt = DrawPolygon_Pt;
				// Vertex x and y go through the screen transform and the y flip; z is passed
				// through unchanged.
				for (int i = 0, j = 0; i < verticiesNum; ++i)
				{
					GetTransPointGL(verticies[j], verticies[j + 1], pt);
					vertex[i].x = pt[0];
					vertex[i].y = pt[1];
					vertex[i].z = verticies[j + 2];
					j += 3;
				}
				if (DrawPolygon_ColorBuffer.Length < verticiesNum)
				{
					DrawPolygon_ColorBuffer = new Color[verticiesNum];
				}
				Color[] col = DrawPolygon_ColorBuffer;
				// Without per-vertex colors, textured polygons use white so the texture shows
				// unchanged, and untextured ones use the current color.
				if (colors != null)
				{
					for (int i = 0; i < verticiesNum; ++i)
					{
						col[i] = ArgbToColor(colors[i]);
					}
				}
				else
				{
					Color col2 = ArgbToColor(GetColorOfRGB(255, 255, 255));
					if (imageEx == null)
					{
						col2 = ArgbToColor(color_);
					}
					for (int i = 0; i < verticiesNum; ++i)
					{
						col[i] = col2;
					}
				}
				// A nonzero image render queue is added to the current queue for this draw only,
				// and popped afterwards.
				if (image != null && image.renderQueue_ != 0)
				{
					PushRenderQueue(renderQueue_ + image.renderQueue_);
				}
				UpdateGLClip();
				foreach (RenderPass pass in GetRenderPass(imageEx, col))
				{
					// Textured draws use Begin and shapes use BeginShape; the two differ in how
					// BLEND_COLOR is applied.
					Color[] cs = imageEx != null ? pass.Begin() : pass.BeginShape();
					try
					{
						// The shared material from MaterialManager receives the per-vertex colors;
						// a pass that carries its own material uses that material instead.
						Material material = pass.Material != null ? mateMan_.GetMaterial(pass.Material, imageEx) : mateMan_.GetMaterial(this, imageEx, cs, cs[0].a, false, pass.opaqueTransOrder_, false, false, false);
						if (IsRenderGUIMode() == false)
						{
							MeshBuilder mesh = meshManList_[meshId_].GetMeshBuilder(material);
							mesh.ReadyAddition();
							if (texCoords == null)
							{
								for (int i = 0; i < verticiesNum; ++i)
								{
									mesh.AddVertex(vertex[i].x, vertex[i].y, vertex[i].z, cs[i]);
								}
							}
							else
							{
								for (int i = 0; i < verticiesNum; ++i)
								{
									mesh.AddVertex(vertex[i].x, vertex[i].y, vertex[i].z, uv[i].x, uv[i].y, cs[i]);
								}
							}
							mesh.AddIndicies(indicies);
						}
						else
						{
							material.SetPass(0);
							// Immediate path: GL mode 4 (TRIANGLES), emitting vertices in index
							// order with their color and uv.
							GL.Begin(4);
							if (texCoords == null)
							{
								for (int i2 = 0; i2 < indicies.Length; i2++)
								{
									int i = indicies[i2];
									GL.Color(cs[i]);
									GL.Vertex3(vertex[i].x, vertex[i].y, vertex[i].z);
								}
							}
							else
							{
								for (int i2 = 0; i2 < indicies.Length; i2++)
								{
									int i = indicies[i2];
									GL.Color(cs[i]);
									GL.TexCoord2(uv[i].x, uv[i].y);
									GL.Vertex3(vertex[i].x, vertex[i].y, vertex[i].z);
								}
							}
							GL.End();
							if (Log.IsLoggingDrawCall)
							{
								Log.AddLogDrawCall(image, 1);
							}
						}
					}
					finally
					{
						pass.End();
					}
				}
				if (image != null && image.renderQueue_ != 0)
				{
					PopRenderQueue();
				}
				// 描画関連カウント
				if (Config.COUNT_ENABLE)
				{
					// Drawn area is summed in texels from each triangle's uv. A source image's
					// full area is added only once per check cycle, tracked through checkCount_.
					if (image != null)
					{
						Config.drawImageCount_++;
						for (int i = 0; i < indicies.Length; i += 3)
						{
							Vector3 v = uv[indicies[i]];
							Vector3 v2 = uv[indicies[i + 1]];
							Vector3 v3 = uv[indicies[i + 2]];
							Config.drawImageArea_ += (int)BririlinMath.GetTriangleArea(v.x * texture.width, v.y * texture.height, v2.x * texture.width, v2.y * texture.height, v3.x * texture.width, v3.y * texture.height);
						}
						if (Config.checkCount_ != image.checkCount_)
						{
							Config.drawSourceImageArea_ += image.GetWidth() * image.GetHeight();
						}
					}
					else
					{
						Config.drawShapeCount_++;
					}
				}
				if (image != null)
				{
					image.checkCount_ = Config.checkCount_;
				}
			}
			finally
			{
				EndRenderMatrix();
			}
		}

		/// <summary>
		/// Forces every following draw to use this material until it is set to null. The render
		/// cache is reset because cached meshes use the old material.
		/// </summary>
		public void SetMaterial(Material material)
		{
			renderForceMaterial_ = material;
			renderCache_.Reset();
		}

		/// <summary>
		/// Tiles a source window by setting the texture to repeat wrap and giving uvs that run
		/// width and height pixels from sx, sy. The quad spans (0, 0) to (width, height) before
		/// DrawPolygons applies its pivot.
		/// </summary>
		private void DrawImageRepeat(Image image, float x, float y, int sx, int sy, int width, int height)
		{
			if (Config.PRINT && image == null)
			{
				Log.Info("[drawImage] image=null", null);
			}
			if (image == null)
			{
				return;
			}
			image.GetImage().wrapMode = TextureWrapMode.Repeat;
			float[] verticies = DrawImageRepeat_Verticies;
			float[] texCoords = DrawImageRepeat_TexCoords;
			int[] indicies = DrawImageRepeat_Indicies;
			verticies[3] = width;
			verticies[4] = 0;
			verticies[6] = width;
			verticies[7] = height;
			verticies[9] = 0;
			verticies[10] = height;
			texCoords[0] = sx;
			texCoords[1] = sy;
			texCoords[2] = sx + width;
			texCoords[3] = sy;
			texCoords[4] = sx + width;
			texCoords[5] = sy + height;
			texCoords[6] = sx;
			texCoords[7] = sy + height;
			DrawPolygons(image, verticies, texCoords, null, indicies);
		}

		/// <summary>
		/// Draws the whole image at its standard size. Block-optimized images are drawn one block
		/// at a time over the grid. Otherwise standardWidth_ shrinks the drawn size: an image 200
		/// pixels wide with standard width 100 gives r = 2, so it is drawn 100 wide while sampling
		/// all 200 source pixels.
		/// </summary>
		public void DrawImage(Image image, float x, float y)
		{
			if (Config.PRINT && image == null)
			{
				Log.Info("[drawImage] image=null", null);
			}
			if (image == null)
			{
				return;
			}
			ImageCheckUse(image);
			if (image.optimizePass_ != 0)
			{
				int ow = image.optimizeBlockWidth_;
				int oh = image.optimizeBlockHeight_;
				for (int oy = 0; oy < image.optimizeHeightNum_; oy++)
				{
					for (int ox = 0; ox < image.optimizeWidthNum_; ox++)
					{
						_drawImage(image, x + (ox * ow), y + (oy * oh), ow, oh, ox * ow, oy * oh, ow, oh);
					}
				}
			}
			else
			{
				float width = image.GetWidth();
				float height = image.GetHeight();
				if (image.standardWidth_ > 0)
				{
					float r = ((float)image.GetWidth()) / ((float)image.standardWidth_);
					width /= r;
				}
				if (image.standardHeight_ > 0)
				{
					float r = ((float)image.GetHeight()) / ((float)image.standardHeight_);
					height /= r;
				}
				_drawImage(image, x, y, width, height, 0, 0, image.GetWidth(), image.GetHeight());
			}
		}

		/// <summary>
		/// Draws a source window at one-to-one size; a null image is logged and skipped.
		/// </summary>
		public void DrawImage(Image image, float dx, float dy, int sx, int sy, int width, int height)
		{
			if (Config.PRINT && image == null)
			{
				Log.Info("[drawImage] image=null", null);
			}
			if (image != null)
			{
				_drawImage(image, dx, dy, width, height, sx, sy, width, height);
			}
		}

		/// <summary>
		/// Draws a source window stretched to the destination size.
		/// </summary>
		public void DrawScaledImage(Image image, float dx, float dy, float width, float height, int sx, int sy, int swidth, int sheight)
		{
			if (Config.PRINT && image == null)
			{
				Log.Info("[drawImage] image=null", null);
			}
			if (image != null)
			{
				_drawImage(image, dx, dy, width, height, sx, sy, swidth, sheight);
			}
		}

		/// <summary>
		/// Draws a sector of the whole image around its center.
		/// </summary>
		public void DrawImageArc(Image image, float x, float y, float startAngle, float arcAngle)
		{
			if (Config.PRINT && image == null)
			{
				Log.Info("[drawImage] image=null", null);
			}
			if (image == null)
			{
				return;
			}
			DrawImageArc(image, x, y, 0, 0, image.GetWidth(), image.GetHeight(), startAngle, arcAngle);
		}

		/// <summary>
		/// 画像を中心から扇形に切り取って描画します。<br>
		/// startAngleは常に0～360の範囲にしています。<br>
		/// </summary>
		public void DrawImageArc(Image image, float x, float y, int sx, int sy, int width, int height, float startAngle, float arcAngle)
		{
			// Draws the part of the image swept from startAngle by arcAngle around its center, as
			// a fan of triangles. Points 0 to 3 are the expanded destination corners with their
			// source positions; points 4 and 5 are where the start and end rays leave the
			// rectangle. Corners outside the sweep are dropped and the rest are sorted by angle.
			if (Config.PRINT && image == null)
			{
				Log.Info("[drawImage] image=null", null);
			}
			if (image == null)
			{
				return;
			}
			ImageCheckUse(image);
			// A negative sweep is turned into a positive one that starts at the other end; sweeps
			// under 0.1 degree draw nothing.
			if (arcAngle < 0)
			{
				startAngle += arcAngle;
				arcAngle = -arcAngle;
			}
			if (arcAngle > 360)
			{
				arcAngle = 360;
			}
			if (arcAngle < 0.1f)
			{
				return;
			}
			arcAngle %= 360;
			// Adds 360 until the start is non-negative, so -400 becomes 320.
			for (; startAngle < 0; startAngle += 360)
				;
			if (DrawImageArc_Buffer == null)
			{
				DrawImageArc_Buffer = new float[6][];
				for (int i = 0; i < DrawImageArc_Buffer.Length; i++)
				{
					DrawImageArc_Buffer[i] = new float[5];
				}
			}
			// The destination rectangle is enlarged by imageExpand_, and its center is the apex of
			// the fan.
			float rx = x - imageExpand_ / 2;
			float ry = y - imageExpand_ / 2;
			float rw = width + imageExpand_;
			float rh = height + imageExpand_;
			float cx = rx + rw / 2;
			float cy = ry + rh / 2;
			float scx = sx + width / 2f - 0.01f;
			float scy = sy + height / 2f - 0.01f;
			float[][] points = DrawImageArc_Buffer;
			int count = 4;
			points[0][0] = rx;
			points[0][1] = ry;
			points[0][3] = sx;
			points[0][4] = sy;
			points[1][0] = rx + rw;
			points[1][1] = ry;
			points[1][3] = sx + width;
			points[1][4] = sy;
			points[2][0] = rx + rw;
			points[2][1] = ry + rh;
			points[2][3] = sx + width;
			points[2][4] = sy + height;
			points[3][0] = rx;
			points[3][1] = ry + rh;
			points[3][3] = sx;
			points[3][4] = sy + height;
			// i = 0 uses the start ray and i = 1 the end ray. Each ray first tries the left or
			// right edge, chosen by the sign of its x direction, then the top or bottom edge,
			// chosen by the sign of y; y is negated because screen y grows downward. The first
			// crossing inside the rectangle, within half a pixel, is kept, and the source
			// rectangle is intersected the same way.
			for (int i = 0; i < 2; i++)
			{
				float angle = startAngle + (arcAngle * i);
				float dx = FastMath.Cos(angle);
				float dy = -FastMath.Sin(angle);
				for (int j = 0; j < 2; j++)
				{
					float rxn = float.NaN;
					float ryn = 0;
					float sxn = 0;
					float syn = 0;
					if (j == 0)
					{
						if (dx < 0)
						{
							BririlinMath.GetCrossLine(cx, cy, cx + dx, cy + dy, rx, ry, rx, ry + rh, out rxn, out ryn);
							BririlinMath.GetCrossLine(scx, scy, scx + dx, scy + dy, sx, sy, sx, sy + height, out sxn, out syn);
						}
						else if (dx > 0)
						{
							BririlinMath.GetCrossLine(cx, cy, cx + dx, cy + dy, rx + rw, ry, rx + rw, ry + rh, out rxn, out ryn);
							BririlinMath.GetCrossLine(scx, scy, scx + dx, scy + dy, sx + width, sy, sx + width, sy + height, out sxn, out syn);
						}
					}
					else
					{
						if (dy < 0)
						{
							BririlinMath.GetCrossLine(cx, cy, cx + dx, cy + dy, rx, ry, rx + rw, ry, out rxn, out ryn);
							BririlinMath.GetCrossLine(scx, scy, scx + dx, scy + dy, sx, sy, sx + width, sy, out sxn, out syn);
						}
						else if (dy > 0)
						{
							BririlinMath.GetCrossLine(cx, cy, cx + dx, cy + dy, rx, ry + rh, rx + rw, ry + rh, out rxn, out ryn);
							BririlinMath.GetCrossLine(scx, scy, scx + dx, scy + dy, sx, sy + height, sx + width, sy + height, out sxn, out syn);
						}
					}
					if (!float.IsNaN(rxn) && BririlinMath.CheckHitPointRect(rxn, ryn, rx - 0.5f, ry - 0.5f, rw + 1, rh + 1))
					{
						points[count][0] = rxn;
						points[count][1] = ryn;
						points[count][3] = sxn;
						points[count][4] = syn;
						count++;
						break;
					}
				}
			}
			// Fewer than six points means a ray found no edge, and nothing is drawn.
			if (count < 6)
			{
				return;
			}
			// Angles are measured from the center and then made relative to the start point, so
			// point 4 has angle 0.
			for (int i = 0; i < count; i++)
			{
				float dx = points[i][0] - cx;
				float dy = points[i][1] - cy;
				float deg = BririlinMath.VecToAngle(dx, dy);
				points[i][2] = deg;
			}
			float dd = points[4][2];
			for (int i = 0; i < count; i++)
			{
				points[i][2] -= dd;
			}
			float[] bp1 = points[4];
			float[] bp2 = points[5];
			// Corners whose relative angle lies outside the swept range are marked NaN. The second
			// branch handles an end angle that is not greater than the start's.
			for (int i = 0; i < 4; i++)
			{
				float check = points[i][2];
				if (bp1[2] < bp2[2])
				{
					if (check < bp1[2] || bp2[2] < check)
					{
						points[i][2] = float.NaN;
					}
				}
				else
				{
					if (check < bp1[2] && bp2[2] < check)
					{
						points[i][2] = float.NaN;
					}
				}
			}
			// Remaining negative angles are wrapped into 0 to 360 so they sort after the start.
			for (int i = 0; i < count; i++)
			{
				if (!float.IsNaN(points[i][2]) && points[i][2] < 0)
				{
					points[i][2] += 360;
				}
			}
			// The end point is left out of the sort and appended last; NaN corners sort to the
			// end.
			count--;
			ArrayUtil.Sort(points, 0, count, delegate(float[] pts1, float[] pts2)
			{
				if (float.IsNaN(pts1[2]))
				{
					if (float.IsNaN(pts2[2]))
					{
						return 0;
					}
					return 1;
				}
				if (float.IsNaN(pts2[2]))
				{
					return -1;
				}
				if (pts1[2] < pts2[2])
				{
					return -1;
				}
				if (pts1[2] > pts2[2])
				{
					return 1;
				}
				return 0;
			}, null);
			// Each NaN found trims one point from the end, which drops the rejected corners.
			for (int i = count - 1; i >= 0; i--)
			{
				if (float.IsNaN(points[i][2]))
				{
					count--;
				}
			}
			System.Array.Copy(bp2, 0, points[count], 0, bp2.Length);
			count++;
			// Buffers are reallocated when the point count changes. count rim points plus the
			// center need (count + 1) * 3 vertex floats and count - 1 triangles.
			if (DrawImageArc_Verticies == null || (count + 1) * 3 != DrawImageArc_Verticies.Length)
			{
				DrawImageArc_Verticies = new float[(count + 1) * 3];
				DrawImageArc_TexCoords = new float[(count + 1) * 2];
				DrawImageArc_Indicies = new int[(count - 1) * 3];
			}
			float[] verticies = DrawImageArc_Verticies;
			float[] texCoords = DrawImageArc_TexCoords;
			int[] indicies = DrawImageArc_Indicies;
			verticies[0] = cx;
			verticies[1] = cy;
			texCoords[0] = sx + width / 2.0f;
			texCoords[1] = sy + height / 2.0f;
			for (int i = 0; i < count; i++)
			{
				int p = i + 1;
				verticies[p * 3] = points[i][0];
				verticies[p * 3 + 1] = points[i][1];
				texCoords[p * 2] = points[i][3];
				texCoords[p * 2 + 1] = points[i][4];
			}
			// Fan triangles (0, i + 1, i + 2) connect the center with consecutive rim points.
			for (int i = 0, c = indicies.Length / 3; i < c; i++)
			{
				indicies[i * 3] = 0;
				indicies[i * 3 + 1] = i + 1;
				indicies[i * 3 + 2] = i + 2;
			}
			// The pivot is the unexpanded destination origin, so a local matrix transforms the
			// sector around x, y.
			DrawImageArc_Pivot[0] = x;
			DrawImageArc_Pivot[1] = y;
			DrawPolygons(image, verticies, texCoords, null, indicies, DrawImageArc_Pivot);
		}

		/// <summary>
		/// Common image path. It applies the image clip by shrinking the destination and the source
		/// window in proportion, and applies flip mode through a temporary matrix. It then draws
		/// either the image itself or, for block-optimized images, each sub-image piece that covers
		/// the source window.
		/// </summary>
		protected void _drawImage(Image image, float dx, float dy, float width, float height, int sx, int sy, float swidth, float sheight)
		{
			if (image == null)
			{
				return;
			}
			ImageCheckUse(image);
			// Clipping on an axis needs both its position and its size set.
			bool imageClipX = !float.IsNaN(imageClip_[0]) && !float.IsNaN(imageClip_[2]);
			bool imageClipY = !float.IsNaN(imageClip_[1]) && !float.IsNaN(imageClip_[3]);
			if (imageClipX || imageClipY)
			{
				// Images optimized with a seb table are matched by exact source rectangle, so an
				// image clip that would change the rectangle is turned off for them.
				if (image.optimizePass_ != 0 && image.optimizeSeb_ != null)
				{
					if (!imageClipWarning_ && Config.PRINT)
					{
						BririlinPlugin.ShowToast("sebを使って最適化した画像に ImageClip は使えません。", 0);
						imageClipWarning_ = true;
					}
					imageClipX = false;
					imageClipY = false;
				}
			}
			if (imageClipX)
			{
				// Example: destination x 0 and width 100, clip x 20 and width 50, source x 0 and
				// width 200. The kept span is 20 to 70, fractions 0.2 and 0.7, so the source
				// becomes x 40 width 100 and the destination x 20 width 50.
				float sxl = dx;
				float sxr = dx + width;
				if (sxl < imageClip_[0])
				{
					sxl = imageClip_[0];
				}
				if (imageClip_[0] + imageClip_[2] < sxr)
				{
					sxr = imageClip_[0] + imageClip_[2];
				}
				float sxl2 = (sxl - dx) / width;
				float sxr2 = (sxr - dx) / width;
				float sxl3 = sx + swidth * sxl2;
				float sxr3 = sx + swidth * sxr2;
				float bsx = sx;
				float bswidth = swidth;
				dx = sxl;
				width = sxr - sxl;
				sx = (int)sxl3;
				swidth = sxr3 - sxl3;
				// Under horizontal flip, the kept source window is mirrored inside the original
				// one: in the example above, 0 + 200 - (40 + 100) = 60, so source x becomes 60.
				if ((flipmode_ & 1) != 0)
				{
					sx = (int)(bsx + (bsx + bswidth) - (sx + swidth));
				}
				// A fully clipped image returns here, before any flip matrix is pushed.
				if (width <= 0 || swidth <= 0)
				{
					return;
				}
			}
			if (imageClipY)
			{
				float syl = dy;
				float syr = dy + height;
				if (syl < imageClip_[1])
				{
					syl = imageClip_[1];
				}
				if (imageClip_[1] + imageClip_[3] < syr)
				{
					syr = imageClip_[1] + imageClip_[3];
				}
				float syl2 = (syl - dy) / height;
				float syr2 = (syr - dy) / height;
				float syl3 = sy + sheight * syl2;
				float syr3 = sy + sheight * syr2;
				float bsy = sy;
				float bsheight = sheight;
				dy = syl;
				height = syr - syl;
				sy = (int)syl3;
				sheight = syr3 - syl3;
				if ((flipmode_ & 2) != 0)
				{
					sy = (int)(bsy + (bsy + bsheight) - (sy + sheight));
				}
				if (height <= 0 || sheight <= 0)
				{
					return;
				}
			}
			if (flipmode_ != FLIP_NONE)
			{
				// Flip and rotation are applied as a pushed matrix centered on half the source
				// size. The finally block pops it only when flipmode_ is still non-zero, so
				// flipmode_ must not change during the draw.
				switch (flipmode_)
				{
				case FLIP_ROTATE_LEFT:
					PushMatrix(Matrix.RotateTemporary(-90f, swidth / 2f, sheight / 2f));
					break;

				case FLIP_ROTATE_RIGHT:
					PushMatrix(Matrix.RotateTemporary(90f, swidth / 2f, sheight / 2f));
					break;

				default:
					float scaleX = (flipmode_ & FLIP_HORIZONTAL) != 0 ? -1 : 1;
					float scaleY = (flipmode_ & FLIP_VERTICAL) != 0 ? -1 : 1;
					PushMatrix(Matrix.ScaleTemporary(scaleX, scaleY, swidth / 2f, sheight / 2f));
					break;
				}
			}
			if (image.optimizePass_ != 0 && image.optimizeSeb_ == null)
			{
				// For block-optimized images without a seb table, the source window is rescaled
				// from standard size to the full size of the block grid.
				if (image.standardWidth_ > 0)
				{
					float r = ((float)(image.optimizeBlockWidth_ * image.optimizeWidthNum_)) / ((float)image.standardWidth_);
					sx = (int)(sx * r);
					swidth = (int)(swidth * r);
				}
				if (image.standardHeight_ > 0)
				{
					float r = ((float)(image.optimizeBlockHeight_ * image.optimizeHeightNum_)) / ((float)image.standardHeight_);
					sy = (int)(sy * r);
					sheight = (int)(sheight * r);
				}
			}
			try
			{
				if (image.optimizePass_ != 0)
				{
					// Destination pixels per source pixel, used to move the destination edges when
					// a piece's source window is cropped.
					float swr = width / swidth;
					float shr = height / sheight;
					if (image.optimizeSeb_ == null)
					{
						// The block that holds the window's top-left corner decides which pieces
						// are drawn; a window starting outside the grid draws nothing.
						int ox1 = sx / image.optimizeBlockWidth_;
						int oy1 = sy / image.optimizeBlockHeight_;
						if (oy1 < 0 || image.optimizeHeightNum_ <= oy1 || ox1 < 0 || image.optimizeWidthNum_ <= ox1)
						{
							return;
						}
						for (int pass = 0; pass < image.optimizePass_; pass++)
						{
							// Each pass yields one piece, or null. values[0] selects a sub-image
							// (-1 for the image itself), values[1] and values[2] are subtracted
							// from the window offset, values[3] and values[4] are added as the
							// source origin, and values[5] and values[6] bound the piece's width
							// and height.
							int[] values = image.GetOptimize(ox1, oy1, pass);
							if (values == null)
							{
								continue;
							}
							Image subimage = image;
							if (values[0] != -1)
							{
								subimage = image.images_[values[0]];
								ImageCheckUse(subimage);
							}
							RectangleF rc = drawImageRect_;
							rc.Set(dx, dy, dx + width, dy + height);
							float sx1 = sx - ox1 * image.optimizeBlockWidth_ - values[1];
							float sy1 = sy - oy1 * image.optimizeBlockHeight_ - values[2];
							float sw1 = swidth;
							float sh1 = sheight;
							// Cropping example: sx1 = -4 with swr 2 shrinks the source width by 4
							// and moves the destination's left edge right by 8.
							if (sx1 < 0)
							{
								sw1 += sx1;
								rc.left -= sx1 * swr;
								sx1 = 0;
							}
							if (values[5] < (sx1 + sw1))
							{
								rc.right -= ((sx1 + sw1) - values[5]) * swr;
								sw1 = values[5] - sx1;
							}
							if (sy1 < 0)
							{
								sh1 += sy1;
								rc.top -= sy1 * shr;
								sy1 = 0;
							}
							if (values[6] < (sy1 + sh1))
							{
								rc.bottom -= ((sy1 + sh1) - values[6]) * shr;
								sh1 = values[6] - sy1;
							}
							// With a local matrix active, the crop shift is pushed as a
							// translation and the draw stays at dx, dy, so the shift goes through
							// the local transform too.
							if (CheckLocalMatrix())
							{
								PushMatrix(Matrix.TranslateTemporary(rc.left - dx, rc.top - dy));
								try
								{
									if (subimage != null)
									{
										_drawBitmap(subimage, dx, dy, rc.Width(), rc.Height(), values[3] + sx1, values[4] + sy1, sw1, sh1);
									}
								}
								finally
								{
									PopMatrix();
								}
							}
							else
							{
								if (subimage != null)
								{
									_drawBitmap(subimage, rc.left, rc.top, rc.Width(), rc.Height(), values[3] + sx1, values[4] + sy1, sw1, sh1);
								}
							}
							if (Config.COUNT_ENABLE)
							{
								Config.drawImageCount_++;
								Config.drawImageArea_ += values[5] * values[6];
								if (Config.checkCount_ != subimage.checkCount_)
								{
									Config.drawSourceImageArea_ += subimage.GetWidth() * subimage.GetHeight();
								}
							}
							subimage.checkCount_ = Config.checkCount_;
						}
					}
					else
					{
						// Seb path: finds the entry whose rectangle equals the requested source
						// window. Entries marked -1 point into optimizeSebEx_ for full-size
						// values; the others compare only the low 8 bits of each packed field.
						// Without a match, nothing is drawn.
						int t = -1;
						for (int i = 0, c = image.optimizeSeb_.Length / 4; i < c; i++)
						{
							int t2 = i * 4;
							if (image.optimizeSeb_[t2] == -1)
							{
								t2 = image.optimizeSeb_[t2 + 1] * 4;
								if (image.optimizeSebEx_[t2] == sx && image.optimizeSebEx_[t2 + 1] == sy && image.optimizeSebEx_[t2 + 2] == swidth && image.optimizeSebEx_[t2 + 3] == sheight)
								{
									t = i;
									break;
								}
							}
							else
							{
								if ((image.optimizeSeb_[t2] & 0xff) == sx && (image.optimizeSeb_[t2 + 1] & 0xff) == sy && (image.optimizeSeb_[t2 + 2] & 0xff) == swidth && (image.optimizeSeb_[t2 + 3] & 0xff) == sheight)
								{
									t = i;
									break;
								}
							}
						}
						if (t != -1)
						{
							image.GetOptimizeSeb(t);
							int p;
							for (int pass = 0; pass < image.optimizePass_; pass++)
							{
								// Pieces for entry t are stored at t * optimizePass_ + pass and
								// read through whichever access table the image has.
								p = t * image.optimizePass_ + pass;
								int[] values = null;
								if (image.optimizeAccess_ != null)
								{
									values = image.GetOptimize(image.optimizeAccess_[p]);
								}
								else
								{
									values = image.GetOptimize(image.optimizeAccessL_[p]);
								}
								if (values == null)
								{
									continue;
								}
								Image subimage = image;
								if (values[0] != -1)
								{
									subimage = image.images_[values[0]];
									ImageCheckUse(subimage);
								}
								RectangleF rc = drawImageRect_;
								rc.Set(dx, dy, dx + width, dy + height);
								// The window equals the entry exactly, so only the piece offsets
								// crop it.
								float sx1 = (-values[1]);
								float sy1 = (-values[2]);
								float sw1 = swidth;
								float sh1 = sheight;
								if (sx1 < 0)
								{
									sw1 += sx1;
									rc.left -= sx1 * swr;
									sx1 = 0;
								}
								if (values[5] < (sx1 + sw1))
								{
									rc.right -= ((sx1 + sw1) - values[5]) * swr;
									sw1 = values[5] - sx1;
								}
								if (sy1 < 0)
								{
									sh1 += sy1;
									rc.top -= sy1 * shr;
									sy1 = 0;
								}
								if (values[6] < (sy1 + sh1))
								{
									rc.bottom -= ((sy1 + sh1) - values[6]) * shr;
									sh1 = values[6] - sy1;
								}
								if (CheckLocalMatrix())
								{
									PushMatrix(Matrix.TranslateTemporary(rc.left - dx, rc.top - dy));
									try
									{
										if (subimage != null)
										{
											_drawBitmap(subimage, dx, dy, rc.Width(), rc.Height(), values[3] + sx1, values[4] + sy1, sw1, sh1);
										}
									}
									finally
									{
										PopMatrix();
									}
								}
								else
								{
									if (subimage != null)
									{
										_drawBitmap(subimage, rc.left, rc.top, rc.Width(), rc.Height(), values[3] + sx1, values[4] + sy1, sw1, sh1);
									}
								}
								if (Config.COUNT_ENABLE)
								{
									Config.drawImageCount_++;
									Config.drawImageArea_ += values[5] * values[6];
									if (Config.checkCount_ != subimage.checkCount_)
									{
										Config.drawSourceImageArea_ += subimage.GetWidth() * subimage.GetHeight();
									}
								}
								subimage.checkCount_ = Config.checkCount_;
							}
						}
					}
				}
				else
				{
					_drawBitmap(image, dx, dy, width, height, sx, sy, swidth, sheight);
				}
			}
			finally
			{
				// Pops the matrix pushed for flip or rotation.
				if (flipmode_ != FLIP_NONE)
				{
					PopMatrix();
				}
			}
		}

		/// <summary>
		/// Draws one texture rectangle. It rescales the source from standard size, remaps atlas
		/// regions, substitutes a cached grayscale copy under BLEND_GRAYSCALE and registers touch
		/// tasks. It then uses GUI.DrawTextureWithTexCoords, appends to the cached meshes, or runs
		/// the full render pass loop, and finally draws the image's queued text and balloon tasks.
		/// </summary>
		protected void _drawBitmap(Image image, float dx, float dy, float width, float height, float sx, float sy, float swidth, float sheight)
		{
			ImageCheckUse(image);
			if (image.optimizePass_ == 0 || image.optimizeSeb_ != null)
			{
				// Block-optimized images without a seb table were already rescaled in _drawImage,
				// so only other images are rescaled here.
				if (image.standardWidth_ > 0)
				{
					float r = ((float)image.GetWidth()) / ((float)image.standardWidth_);
					sx *= r;
					swidth *= r;
				}
				if (image.standardHeight_ > 0)
				{
					float r = ((float)image.GetHeight()) / ((float)image.standardHeight_);
					sy *= r;
					sheight *= r;
				}
			}
			Image imageEx = image;
			// Integer source rectangle before atlas offsets; it is the key for the grayscale
			// cache.
			int isx = (int)(sx + 0.1f);
			int isy = (int)(sy + 0.1f);
			int iswidth = (int)(swidth + 0.1f);
			int isheight = (int)(sheight + 0.1f);
			if (image.atlasRegion_ != null && image.atlasRegion_.IsValid())
			{
				sx += image.atlasRegion_.X;
				sy += image.atlasRegion_.Y;
				imageEx = image.atlasRegion_.Atlas.GetImage();
				imageEx.SetAlphaType(image.GetAlphaType());
			}

			// Grayscale copies are cached per source image and rectangle. A disposed entry is
			// removed when found, and a new copy is built.
			if (blendMode_ == BLEND_GRAYSCALE && (imageEx.image_ is UnityEngine.Texture2D))
			{
				GrayscaleImage temp = null;
				for (int i = 0; i < grayscaleImages_.Count; i++)
				{
					GrayscaleImage gray = grayscaleImages_[i];
					if (gray.Source == image && gray.X == isx && gray.Y == isy && gray.Width == iswidth && gray.Height == isheight)
					{
						if (gray.Image.IsDisposed)
						{
							grayscaleImages_.RemoveAt(i);
						}
						else
						{
							temp = gray;
						}
						break;
					}
				}
				if (temp == null)
				{
					temp = new GrayscaleImage();
					temp.Source = image;
					temp.X = isx;
					temp.Y = isy;
					temp.Width = iswidth;
					temp.Height = isheight;
					Color[] colors = imageEx.GetPixels((int)(sx + 0.1f), (int)(sy + 0.1f), iswidth, isheight, null, 0);
					for (int i = 0; i < colors.Length; i++)
					{
						// The gray value is the plain average: (0.9, 0.3, 0.0) becomes 0.4 on all
						// three channels; alpha is kept.
						float r = (colors[i].r + colors[i].g + colors[i].b) / 3.0f;
						colors[i].a = colors[i].a;
						colors[i].r = r;
						colors[i].g = r;
						colors[i].b = r;
					}
					temp.Image = Image.CreateImage(iswidth, isheight, Image.Format.ARGB32, Image.Filter.Default);
					temp.Image.SetPixels(0, 0, iswidth, isheight, colors, 0);
					// The copy gets SetExpiration(true, 20); once it reports itself disposed, the
					// lookup above drops it.
					temp.Image.SetExpiration(true, 20);
					grayscaleImages_.Add(temp);
				}
				// Drawing continues from the gray copy at its origin, since the copy holds only
				// the source window.
				imageEx = temp.Image;
				sx = 0;
				sy = 0;
			}

			UnityEngine.Texture texture = imageEx.image_;
			if (texture == null)
			{
				return;
			}
			// A nonzero image render queue offsets the current one; the finally block pops it.
			if (image.renderQueue_ != 0)
			{
				PushRenderQueue(renderQueue_ + image.renderQueue_);
			}
			// Called before the try so that EndRenderMatrix in the finally block always pairs with
			// it.
			BeginRenderMatrix(ref dx, ref dy);
			bool isRenderGUIMode = IsRenderGUIMode();
			try
			{
				RectangleF inputRect = _drawBitmap_rc3;
				RectangleF guiRect = _drawBitmap_rc4;
				// Destination and source rectangles are kept so text and balloon task positions
				// can be mapped later.
				if ((image.textRenderTasksNum_ > 0 || image.balloonRenderTasksNum_ > 0) && isGUI_)
				{
					guiRect.Set(dx, dy, dx + width, dy + height);
					inputRect.Set(sx, sy, sx + swidth, sy + sheight);
				}
				if (image.touchTasksNum_ > 0 && isGUI_)
				{
					// Each touch component is registered once per surface, shifted from source to
					// destination by dx - sx and dy - sy.
					for (int i = 0; i < image.touchTasksNum_; i++)
					{
						Image.TouchTask task = image.touchTasks_[i];
						if (task.Surface.ExistTouchComponent(task.Component))
						{
							continue;
						}
						TouchComponent tpoc = new TouchComponent(task.Component);
						if (isGUI_ == false)
						{
							float ratio = task.Surface.GetScaleRatio() / 100;
							tpoc.x = (int)(tpoc.x / ratio + 0.01f);
							tpoc.y = (int)(tpoc.y / ratio + 0.01f);
							tpoc.width = (int)(tpoc.width / ratio + 0.01f);
							tpoc.height = (int)(tpoc.height / ratio + 0.01f);
						}
						tpoc.x = (int)(tpoc.x + dx - sx);
						tpoc.y = (int)(tpoc.y + dy - sy);
						tpoc.hasCount = 0;
						if (tpoc.option != null)
						{
							tpoc.option.hasCount = 0;
						}
						task.Surface.AddTouchComponent(tpoc);
					}
				}
				// ***** RenderCacheの有無を判定 ****************
				bool useCache = !renderCache_.Empty && renderCache_.Image == imageEx && renderCache_.AlphaType == imageEx.GetAlphaType();
				// The cache applies only when it holds geometry for the same texture and alpha
				// type. Any state change resets it, so reuse happens only across consecutive draws
				// of one texture under unchanged state.
				renderCache_.Image = imageEx;
				renderCache_.AlphaType = imageEx.GetAlphaType();
				if (!useCache)
				{
					renderCache_.Empty = true;
				}
				// *****sourceの設定*************
				if (!useCache || renderCache_.Source[0] != sx || renderCache_.Source[1] != sy || renderCache_.Source[2] != swidth || renderCache_.Source[3] != sheight)
				{
					// A changed source window is clamped to the texture and turned into uvs. For
					// example, sx -5 with width 20 becomes sx 0 with width 15.
					renderCache_.Source[0] = sx;
					renderCache_.Source[1] = sy;
					renderCache_.Source[2] = swidth;
					renderCache_.Source[3] = sheight;
					if (sx < 0)
					{
						swidth += sx;
						sx = 0;
					}
					if (sx + swidth > imageEx.GetWidth())
					{
						swidth = imageEx.GetWidth() - sx;
					}
					if (sy < 0)
					{
						sheight += sy;
						sy = 0;
					}
					if (sy + sheight > imageEx.GetHeight())
					{
						sheight = imageEx.GetHeight() - sy;
					}
					renderCache_.Valid = swidth > 0 && sheight > 0;
					if (!renderCache_.Valid)
					{
						// 画像の範囲外だった場合
						return;
					}
					RectangleF source = _drawBitmap_rc1;
					// Left and top move in by 0.005, right and bottom by 0.01, and v is flipped.
					// In a 256-tall texture, a window at top 0 with height 64 maps to v from about
					// 0.75 to 1.0.
					source.Set(sx + 0.005f, sy + 0.005f, sx + swidth - 0.01f, sy + sheight - 0.01f);
					float u = source.Width() / texture.width;
					float v = source.Height() / texture.height;
					float revu = source.left / texture.width;
					float revv = (texture.height - source.Height() - source.top) / texture.height;
					renderCache_.SourceRect.Set(revu, revv, revu + u, revv + v);
				}
				// A window found to lie outside the texture on an earlier call stays invalid when
				// the cache is reused.
				if (!renderCache_.Valid)
				{
					return;
				}
				RectangleF source2 = renderCache_.SourceRect;
				RectangleF target = _drawBitmap_rc2;
				// The target grows by imageExpand_, half on each side.
				target.Set(dx - imageExpand_ / 2,
						dy - imageExpand_ / 2,
						dx + width + imageExpand_ / 2,
						dy + height + imageExpand_ / 2);

				// Drawing with the GUI texture call needs GUI mode with full replace, no color
				// blend, no forced material, no local matrix and no figure clip. Coordinates are
				// made relative to the GUI group, which carries the clip.
				bool canDrawWithoutMesh = isRenderGUIMode && renderIsReplace_ && (blendMode_ == BLEND_NONE || blendMode_ == BLEND_GRAYSCALE) && renderForceMaterial_ == null && localMatrixIndex_ == -1 && !useFigureClip_ && !setFigureClip_;
				if (canDrawWithoutMesh)
				{
					UpdateGUIGroup();
					UnityEngine.GUI.DrawTextureWithTexCoords(GetTransRectGUI(target, target).ToRect(), texture, new Rect(source2.left, source2.top, source2.Width(), source2.Height()), image.GetAlphaType() != 0);
					if (Log.IsLoggingDrawCall)
					{
						Log.AddLogDrawCall(image, 1);
					}
				}
				else if (isRenderGUIMode == false && useCache)
				{
					// カメラに溜め込んで、一度に描画する mesh.<br>
					Vector3[] vertices = GetTransRectGL(target, _drawBitmap_vertices);
					// Cached path: reuses the meshes and colors recorded by the last full draw and
					// only appends the new quad.
					for (int i = 0; i < renderCache_.Count; i++)
					{
						MeshBuilder mesh = renderCache_.Meshes[i];
						if (mesh.vertexColor)
						{
							mesh.AddQuad(vertices, source2.left, source2.top, source2.right - source2.left, source2.bottom - source2.top, renderCache_.Colors[i]);
						}
						else
						{
							mesh.AddQuad(vertices, source2.left, source2.top, source2.right - source2.left, source2.bottom - source2.top);
						}
					}
				}
				else
				{
					// Full path: refreshes the stencil clip, builds the passes and records each
					// pass's mesh and color in the cache, which has room for five entries, more
					// than GetRenderPass returns.
					UpdateGLClip();
					Vector3[] vertices = GetTransRectGL(target, _drawBitmap_vertices);
					RenderPass[] passes = GetRenderPass(imageEx);
					renderCache_.Count = passes.Length;
					for (int i = 0; i < passes.Length; i++)
					{
						RenderPass pass = passes[i];
						Color color = renderCache_.Colors[i] = pass.Begin()[0];
						Material material = pass.Material != null ? mateMan_.GetMaterial(pass.Material, imageEx) : mateMan_.GetMaterial(this, imageEx, color.a, false, pass.opaqueTransOrder_, false, false, false);
						if (isRenderGUIMode == false)
						{
							MeshBuilder mesh = renderCache_.Meshes[i] = meshManList_[meshId_].GetMeshBuilder(material);
							if (mesh.vertexColor)
							{
								mesh.AddQuad(vertices, source2.left, source2.top, (source2.right - source2.left), (source2.bottom - source2.top), color);
							}
							else
							{
								mesh.AddQuad(vertices, source2.left, source2.top, (source2.right - source2.left), (source2.bottom - source2.top));
							}
						}
						else
						{
							material.SetPass(0);
							// Immediate quad in which the bottom uv pairs with the first vertex,
							// since the vertices were y-flipped for GL.
							GL.Begin(7);
							GL.Color(color);
							GL.TexCoord2(source2.left, source2.bottom);
							GL.Vertex(vertices[0]);
							GL.TexCoord2(source2.right, source2.bottom);
							GL.Vertex(vertices[1]);
							GL.TexCoord2(source2.right, source2.top);
							GL.Vertex(vertices[2]);
							GL.TexCoord2(source2.left, source2.top);
							GL.Vertex(vertices[3]);
							GL.End();
							if (Log.IsLoggingDrawCall)
							{
								Log.AddLogDrawCall(image, 1);
							}
						}
						pass.End();
					}
					// Marks the cache as filled for the next call.
					renderCache_.Image = image;
					renderCache_.Empty = false;
				}
				// TextRendererの組み込み
				if (isGUI_ && image.textRenderTasksNum_ > 0)
				{
					// Text tasks are drawn clipped to the destination, with font size and
					// positions scaled by the smaller destination-to-source ratio. Color, font and
					// localization are restored and the clip is popped afterwards.
					ClipRect(guiRect.left, guiRect.top, guiRect.Width(), guiRect.Height());
					int bakaColor = GetColor();
					Font bakaFont = GetFont();
					try
					{
						Font.PushLocalizeSetting(false);
						for (int i = 0; i < image.textRenderTasksNum_; i++)
						{
							Image.TextRenderTask task = image.textRenderTasks_[i];
							// Example: a destination 200 wide over a source 100 wide, with height
							// scaled the same, gives ratio 2, so a task 10 source pixels into the
							// window is drawn 20 pixels in.
							float ratio = System.Math.Min(guiRect.Width() / inputRect.Width(), guiRect.Height() / inputRect.Height());
							Font f = _drawBitmapFont;
							f.Copy(task.Font);
							f.SetSize((int)(f.GetHeight() * ratio + 0.01f), false);
							SetFont(f);
							SetColor(task.Color);
							DrawString(task.Text, guiRect.left + (task.X - inputRect.left) * ratio, guiRect.top + (task.Y - inputRect.top) * ratio, task.Anchor);
						}
					}
					finally
					{
						SetColor(bakaColor);
						SetFont(bakaFont);
						Font.PopLocalizeSetting();
					}
					PopClip();
				}
				if (isGUI_ && image.balloonRenderTasksNum_ > 0)
				{
					// Balloon tasks get the same clip and ratio. The balloon's scale is multiplied
					// for the draw and then restored, and an offscreen transform is passed with
					// its m13 translation negated.
					ClipRect(guiRect.left, guiRect.top, guiRect.Width(), guiRect.Height());
					try
					{
						Font.PushLocalizeSetting(false);
						for (int i = 0; i < image.balloonRenderTasksNum_; i++)
						{
							Image.BalloonRenderTask task = image.balloonRenderTasks_[i];
							float ratio = System.Math.Min(guiRect.Width() / inputRect.Width(), guiRect.Height() / inputRect.Height());
							Matrix4x4 matrix = Matrix4x4.identity;
							if (task.Offscreen != null)
							{
								matrix = task.Offscreen.dynamicTransform_;
								matrix.m13 = -matrix.m13;
							}
							float scale = task.Balloon.scale2_;
							task.Balloon.scale2_ *= ratio;
							task.Balloon.Draw(this, guiRect.left + (task.X - inputRect.left) * ratio, guiRect.top + (task.Y - inputRect.top) * ratio, matrix);
							task.Balloon.scale2_ = scale;
						}
					}
					finally
					{
						Font.PopLocalizeSetting();
					}
					PopClip();
				}
			}
			finally
			{
				EndRenderMatrix();
				if (image.renderQueue_ != 0)
				{
					PopRenderQueue();
				}
			}
			// The counters run after the finally block, so early returns inside the try skip them.
			if (Config.COUNT_ENABLE)
			{
				Config.drawImageCount_++;
				Config.drawImageArea_ += (int)(swidth * sheight);
				if (Config.checkCount_ != image.checkCount_)
				{
					Config.drawSourceImageArea_ += (image.GetWidth() * image.GetHeight());
				}
			}
			image.checkCount_ = Config.checkCount_;
		}

		/// <summary>
		/// Lets the image refresh its use state before drawing; null is ignored.
		/// </summary>
		protected void ImageCheckUse(Image image)
		{
			if (image != null)
			{
				image.CheckUse();
			}
		}

		/// <summary>
		/// Axis-aligned one-pixel lines become a FillRect covering both endpoints: (0, 0) to (10,
		/// 0) fills 11 by 1. Other lines are a quad offset along the normal, with lineWidth split
		/// into a truncated half and the rest: width 3 gives 1 on one side and 2 on the other.
		/// </summary>
		public void DrawLine(float x1, float y1, float x2, float y2, float lineWidth = 1f)
		{
			float width = x2 - x1;
			float height = y2 - y1;
			if (lineWidth == 1f)
			{
				if (width == 0 || height == 0)
				{
					FillRect(x1, y1, width + 1, height + 1);
					return;
				}
			}
			// BeginRenderMatrix may zero the start point, so the end point is rebuilt from the
			// saved width and height.
			BeginRenderMatrix(ref x1, ref y1);
			x2 = x1 + width;
			y2 = y1 + height;
			try
			{
				UpdateGLClip();
				Vector3[] verticies = DrawLine_Vertices;
				Vector2 nv;
				nv = new Vector2();
				nv.Set(y2 - y1, -(x2 - x1));
				nv.Normalize();
				float size1 = (int)(lineWidth * 0.5f);
				float size2 = lineWidth - size1;
				Vector2 nvx1 = -nv * size1;
				Vector2 nvx2 = nv * size2;
				verticies[0].Set(x1 + nvx1.x, y1 + nvx1.y, 0);
				verticies[1].Set(x2 + nvx1.x, y2 + nvx1.y, 0);
				verticies[2].Set(x2 + nvx2.x, y2 + nvx2.y, 0);
				verticies[3].Set(x1 + nvx2.x, y1 + nvx2.y, 0);
				// Maps the four corners through the screen transform and flips y in place.
				GetTransPointGL(verticies);
				foreach (RenderPass pass in GetRenderPass(guiStyle_.normal.textColor))
				{
					Color color = pass.BeginShape()[0];
					try
					{
						Material material = pass.Material != null ? mateMan_.GetMaterial(pass.Material, null) : mateMan_.GetMaterial(this, null, color.a, false, -1, false, false, false);
						if (IsRenderGUIMode() == false)
						{
							MeshBuilder mesh = meshManList_[meshId_].GetMeshBuilder(material);
							mesh.ReadyAddition();
							mesh.AddVertex(verticies[0], color);
							mesh.AddVertex(verticies[1], color);
							mesh.AddVertex(verticies[2], color);
							mesh.AddVertex(verticies[3], color);
							mesh.AddQuadIndicies();
						}
						else
						{
							material.SetPass(0);
							GL.Begin(7);
							GL.Color(color);
							GL.Vertex(verticies[0]);
							GL.Vertex(verticies[1]);
							GL.Vertex(verticies[2]);
							GL.Vertex(verticies[3]);
							GL.End();
							if (Log.IsLoggingDrawCall)
							{
								Log.AddLogDrawCall("* DrawLine", 1);
							}
						}
					}
					finally
					{
						pass.End();
					}
				}
				if (Config.COUNT_ENABLE)
				{
					Config.drawShapeCount_++;
				}
			}
			finally
			{
				EndRenderMatrix();
			}
		}

		/// <summary>
		/// Draws a one-pixel frame as the area between an outer rectangle of width + 1 by height +
		/// 1 and an inner one inset by one pixel. With x 0 and width 10, the outer spans 0 to 11
		/// and the inner 1 to 10, so columns 0 and 10 are painted.
		/// </summary>
		public void DrawRect(float x, float y, float width, float height)
		{
			BeginRenderMatrix(ref x, ref y);
			try
			{
				UpdateGLClip();
				Vector3[] verticies = GetTransRectGL(x, y, width + 1, height + 1, DrawRect_Vertices1, true);
				Vector3[] verticies2 = GetTransRectGL(x + 1, y + 1, width - 1, height - 1, DrawRect_Vertices2, true);
				foreach (RenderPass pass in GetRenderPass(guiStyle_.normal.textColor))
				{
					Color color = pass.BeginShape()[0];
					try
					{
						Material material = pass.Material != null ? mateMan_.GetMaterial(pass.Material, null) : mateMan_.GetMaterial(this, null, color.a, false, -1, false, false, false);
						if (IsRenderGUIMode() == false)
						{
							MeshBuilder mesh = meshManList_[meshId_].GetMeshBuilder(material);
							mesh.ReadyAddition();
							for (int i = 0; i < verticies.Length; i++)
							{
								mesh.AddVertex(verticies[i].x, verticies[i].y, verticies[i].z, color);
							}
							for (int i = 0; i < verticies2.Length; i++)
							{
								mesh.AddVertex(verticies2[i].x, verticies2[i].y, verticies2[i].z, color);
							}
							// Vertices 0 to 3 are the outer corners and 4 to 7 the inner ones.
							// Each run of six indices fills one side with the triangles (outer i,
							// outer i+1, inner i+1) and (outer i, inner i+1, inner i).
							int[] indicies = addIndiciesBuffer_;
							indicies[0] = 0;
							indicies[6] = 1;
							indicies[12] = 2;
							indicies[18] = 3;
							indicies[1] = 1;
							indicies[7] = 2;
							indicies[13] = 3;
							indicies[19] = 0;
							indicies[2] = 5;
							indicies[8] = 6;
							indicies[14] = 7;
							indicies[20] = 4;
							indicies[3] = 0;
							indicies[9] = 1;
							indicies[15] = 2;
							indicies[21] = 3;
							indicies[4] = 5;
							indicies[10] = 6;
							indicies[16] = 7;
							indicies[22] = 4;
							indicies[5] = 4;
							indicies[11] = 5;
							indicies[17] = 6;
							indicies[23] = 7;
							mesh.AddIndicies(addIndiciesBuffer_, 24);
						}
						else
						{
							// The immediate path draws the same four side quads.
							material.SetPass(0);
							GL.Begin(7);
							GL.Color(color);
							GL.Vertex(verticies[0]);
							GL.Vertex(verticies[1]);
							GL.Vertex(verticies2[1]);
							GL.Vertex(verticies2[0]);
							GL.Vertex(verticies[1]);
							GL.Vertex(verticies[2]);
							GL.Vertex(verticies2[2]);
							GL.Vertex(verticies2[1]);
							GL.Vertex(verticies[2]);
							GL.Vertex(verticies[3]);
							GL.Vertex(verticies2[3]);
							GL.Vertex(verticies2[2]);
							GL.Vertex(verticies[3]);
							GL.Vertex(verticies[0]);
							GL.Vertex(verticies2[0]);
							GL.Vertex(verticies2[3]);
							GL.End();
							if (Log.IsLoggingDrawCall)
							{
								Log.AddLogDrawCall("* DrawRect", 1);
							}
						}
					}
					finally
					{
						pass.End();
					}
				}
				if (Config.COUNT_ENABLE)
				{
					Config.drawShapeCount_++;
				}
			}
			finally
			{
				EndRenderMatrix();
			}
		}

		/// <summary>
		/// Frame whose outer edge covers exactly width by height pixels.
		/// </summary>
		public void DrawRect2(float x, float y, float width, float height)
		{
			DrawRect(x, y, width - 1, height - 1);
		}

		/// <summary>
		/// Frame given by edge coordinates, with right and bottom exclusive.
		/// </summary>
		public void DrawRectPoint(float left, float top, float right, float bottom)
		{
			DrawRect(left, top, right - left - 1, bottom - top - 1);
		}

		/// <summary>
		/// The number overloads format the value with ToString and draw it anchored left and top
		/// unless an anchor is given.
		/// </summary>
		public void DrawString(long v, float x, float y)
		{
			DrawString((TextFormat) null, v.ToString(), x, y, ANCHOR_LEFT | ANCHOR_TOP);
		}

		public void DrawString(TextFormat lf, long v, float x, float y)
		{
			DrawString(lf, v.ToString(), x, y, ANCHOR_LEFT | ANCHOR_TOP);
		}

		public void DrawString(long v, float x, float y, int anchor)
		{
			DrawString((TextFormat) null, v.ToString(), x, y, anchor);
		}

		public void DrawString(TextFormat lf, long v, float x, float y, int anchor)
		{
			DrawString(lf, v.ToString(), x, y, anchor);
		}

		public void DrawString(string str, float x, float y)
		{
			DrawString((TextFormat) null, str, x, y, ANCHOR_LEFT | ANCHOR_TOP);
		}

		/// <summary>
		/// TextFormatを用いて、文字を描画します。<br>
		/// </summary>
		public void DrawString(TextFormat lf, string str, float x, float y)
		{
			DrawString(lf, str, x, y, ANCHOR_LEFT | ANCHOR_TOP);
		}

		/// <summary>
		/// Draws with a temporary color and restores the previous color afterwards.
		/// </summary>
		public void DrawString(string str, float x, float y, int anchor, int color)
		{
			int tmp = GetColor();
			SetColor(color);
			DrawString((TextFormat) null, str, x, y, anchor);
			SetColor(tmp);
		}

		public void DrawString(string str, float x, float y, int anchor)
		{
			DrawString((TextFormat) null, str, x, y, anchor);
		}

		public void DrawString(TextFormat lf, string str, float x, float y, int anchor, int color)
		{
			int tmp = GetColor();
			SetColor(color);
			DrawString(lf, str, x, y, anchor);
			SetColor(tmp);
		}

		public void DrawText(string str, float x, float y, float width, int anchor = 0)
		{
			DrawText((TextFormat) null, str, x, y, width, anchor);
		}

		public void DrawTextBold(string str, float x, float y, float width, int color, int anchor = 0)
		{
			DrawTextBold((TextFormat) null, str, x, y, width, color, anchor);
		}

		/// <summary>
		/// Draws layout text with an outline in the given color and the body in the current color.
		/// A TextFormat overrides font size, position and anchor only when the language is not
		/// Japanese. Pictographs are hidden while the outline is drawn, so they appear only in the
		/// body.
		/// </summary>
		public void DrawTextBold(TextFormat lf, string str, float x, float y, float width, int color, int anchor = 0)
		{
			int anchorOrigin = anchor;
			// Without a vertical anchor the layout gets ANCHOR_MIDDLE, but y is shifted only for
			// anchors the caller gave: MIDDLE moves it up half a line and BOTTOM a full line.
			if ((anchor & (ANCHOR_TOP | ANCHOR_MIDDLE | ANCHOR_BOTTOM)) == 0)
			{
				anchor |= ANCHOR_MIDDLE;
			}
			int fontSize = -1;
			if (Language.Japanese() == false && lf != null)
			{
				if (lf.GetFont() != -1 && lf.GetFont() != font_.GetSize())
				{
					fontSize = font_.GetSize();
					font_.SetSize(lf.GetFont(), true);
				}
				x = lf.GetX(x);
				y = lf.GetY(y);
				anchor = lf.GetAnchor(anchor);
			}
			// Localized sizing applies when the TextFormat sets no font size. Top-anchored text is
			// re-centered for the size change: height 20 becoming 16 moves y down by 2.
			bool localize = (lf == null || lf.GetFont() == -1) && font_.IsNeedLocalizeScale();
			if (localize)
			{
				fontSize = font_.GetSize();
				int height = font_.GetHeight();
				font_.SetSize(font_.GetLocalizeScale(), true);
				if ((anchor & (ANCHOR_MIDDLE | ANCHOR_BOTTOM)) == 0)
				{
					y += (height - font_.GetHeight()) / 2f;
				}
				Font.LockLocalizeSetting();
			}
			if ((anchorOrigin & ANCHOR_MIDDLE) != 0)
			{
				y -= font_.GetHeight() / 2;
			}
			else if ((anchorOrigin & ANCHOR_BOTTOM) != 0)
			{
				y -= font_.GetHeight();
			}
			bool pictoVisible = TextLayout.IsPictographVisible();
			TextLayout.SetPictographVisible(false);
			int prevColor = GetColor();
			try
			{
				// Each ring draws the eight neighbours at the ring's offset. Quality 1 with width
				// 2 gives rings at 1 and 2, for sixteen outline draws.
				for (int i = 0; i < outlineQuality_ + 1; i++)
				{
					float size = outlineWidth_ * (i + 1) / (outlineQuality_ + 1);
					for (int oy = 0; oy < 3; oy++)
					{
						for (int ox = 0; ox < 3; ox++)
						{
							if (ox == 1 && oy == 1)
							{
								continue;
							}
							TextLayout.Draw(this, str, x - size + ox * size, y - size + oy * size, width, font_.GetHeight(), color, lineSpacing_, anchor);
						}
					}
				}
			}
			finally
			{
				TextLayout.SetPictographVisible(pictoVisible);
			}
			TextLayout.Draw(this, str, x, y, width, font_.GetHeight(), prevColor, lineSpacing_, anchor);
			// Lock and unlock pair around the draw, and the saved size is restored last.
			if (localize)
			{
				Font.UnlockLocalizeSetting();
			}
			if (fontSize != -1)
			{
				font_.SetSize(fontSize, true);
			}
		}

		/// <summary>
		/// 文字を描画します。<br>
		/// </summary>
		public void DrawText(TextFormat lf, string str, float x, float y, float width, int anchor = 0)
		{
			// Same anchor, TextFormat and localization handling as DrawTextBold, with a single
			// TextLayout draw in the current color.
			int anchorOrigin = anchor;
			if ((anchor & (ANCHOR_TOP | ANCHOR_MIDDLE | ANCHOR_BOTTOM)) == 0)
			{
				anchor |= ANCHOR_MIDDLE;
			}
			int fontSize = -1;
			if (Language.Japanese() == false && lf != null)
			{
				if (lf.GetFont() != -1 && lf.GetFont() != font_.GetSize())
				{
					fontSize = font_.GetSize();
					font_.SetSize(lf.GetFont(), true);
				}
				x = lf.GetX(x);
				y = lf.GetY(y);
				anchor = lf.GetAnchor(anchor);
			}
			bool localize = (lf == null || lf.GetFont() == -1) && font_.IsNeedLocalizeScale();
			if (localize)
			{
				fontSize = font_.GetSize();
				int height = font_.GetHeight();
				font_.SetSize(font_.GetLocalizeScale(), true);
				if ((anchor & (ANCHOR_MIDDLE | ANCHOR_BOTTOM)) == 0)
				{
					y += (height - font_.GetHeight()) / 2f;
				}
				Font.LockLocalizeSetting();
			}
			if ((anchorOrigin & ANCHOR_MIDDLE) != 0)
			{
				y -= font_.GetHeight() / 2;
			}
			else if ((anchorOrigin & ANCHOR_BOTTOM) != 0)
			{
				y -= font_.GetHeight();
			}
			TextLayout.Draw(this, str, x, y, width, font_.GetHeight(), GetColor(), lineSpacing_, anchor);
			if (localize)
			{
				Font.UnlockLocalizeSetting();
			}
			if (fontSize != -1)
			{
				font_.SetSize(fontSize, true);
			}
		}

		/// <summary>
		/// Main text draw. Text is translated first. Under auto layout, text with a '&lt;' tag goes
		/// to DrawString2, as does text with a newline when line spacing is set. Otherwise the text
		/// is anchored by its measured width and font height, scaled to the screen transform, and
		/// drawn as a font texture, a queued GL text or an immediate GUI label.
		/// </summary>
		public void DrawString(TextFormat lf, string str, float x, float y, int anchor)
		{
			str = Language.TranslateText(str, true);
			if ((PeekAutoTextLayout() && str.IndexOf('<') != -1) || (lineSpacing_ != 0 && str.IndexOf('\n') != -1))
			{
				DrawString2(str, x, y, anchor);
				return;
			}
			int fontSize = -1;
			if (Language.Japanese() == false && lf != null)
			{
				if (lf.GetFont() != -1 && lf.GetFont() != font_.GetSize())
				{
					fontSize = font_.GetSize();
					font_.SetSize(lf.GetFont(), true);
				}
				x = lf.GetX(x);
				y = lf.GetY(y);
				anchor = lf.GetAnchor(anchor);
			}
			bool localize = (lf == null || lf.GetFont() == -1) && font_.IsNeedLocalizeScale();
			if (localize)
			{
				fontSize = font_.GetSize();
				int height = font_.GetHeight();
				font_.SetSize(font_.GetLocalizeScale(), true);
				if ((anchor & (ANCHOR_MIDDLE | ANCHOR_BOTTOM)) == 0)
				{
					y += (height - font_.GetHeight()) / 2f;
				}
				Font.LockLocalizeSetting();
			}
			BeginRenderMatrix(ref x, ref y);
			try
			{
				// Non-GUI graphics do not draw text themselves. When there is a target image, the
				// text is stored on it as a task, which _drawBitmap draws when a GUI graphics
				// draws that image. The font is resized by the smaller transform scale, and
				// positions are multiplied by the offscreen density.
				if (isGUI_ == false)
				{
					if (render_ != null)
					{
						Font font = new Font(GetFont());
						RectangleF gui = GetTransRectGUI(0, 0, font.GetWidth(), font.GetHeight(), DrawString_tmp);
						float r1 = gui.Width() / font.GetWidth();
						float r2 = gui.Height() / font.GetHeight();
						float r = r1 < r2 ? r1 : r2;
						int size = 1;
						if (offscreen_ != null)
						{
							size = offscreen_.useDensity_;
						}
						font.SetSize((int)(font.GetHeight() * r), false);
						y += (font.GetHeight() - font.GetHeight() * r / r2) / 2;
						render_.AddTextRenderTask(new Image.TextRenderTask(str, x * size, y * size, anchor, color_, font));
					}
					return;
				}
				// Horizontal anchors use the measured string width; vertical anchors use the font
				// height.
				if ((anchor & ANCHOR_CENTER) != 0)
				{
					x -= font_.StringWidthF(str) / 2;
				}
				else if ((anchor & ANCHOR_RIGHT) != 0)
				{
					x -= font_.StringWidthF(str);
				}
				if ((anchor & ANCHOR_MIDDLE) != 0)
				{
					y -= font_.GetHeight() / 2f;
				}
				else if ((anchor & ANCHOR_BOTTOM) != 0)
				{
					y -= font_.GetHeight();
				}
				else if (fontScaleOffsetEnable_)
				{
					// Top-anchored text moves down by half the scale padding plus the font offset:
					// height 20 with fontScale_ 80 gives (20 * 100 / 80 - 20) / 2, half of the 5
					// pixels of padding.
					int fontHeight = font_.GetHeight();
					y += ((fontHeight * 100 / font_.fontScale_ - fontHeight) / 2 + font_.GetOffset());
				}
				// r_2 is the smaller of the transform's x and y scales for one character cell. The
				// GUI font size follows it, and y is re-centered for the difference.
				RectangleF rc = GetTransRectGUI(0, 0, font_.GetWidth(), font_.GetHeight(), DrawString_tmp);
				float r1_2 = rc.Width() / font_.GetWidth();
				float r2_2 = rc.Height() / font_.GetHeight();
				float r_2 = r1_2 < r2_2 ? r1_2 : r2_2;
				// The font asset and style are copied to the GUI style only after SetFont has
				// cleared fontKeep_.
				if (fontKeep_ == false)
				{
					guiStyle_.font = font_.GetFont();
					guiStyle_.fontStyle = font_.GetFontStyle();
					fontKeep_ = true;
				}
				guiStyle_.fontSize = (int)(font_.GetHeight() * r_2);
				y += ((font_.GetHeight() - font_.GetHeight() * r_2 / r2_2) / 2);
				// 実際描画
				if (UnityEngine.GUI.skin.font != guiStyle_.font)
				{
					// GUI.skin.font is kept equal to the style's font.
					UnityEngine.GUI.skin.font = guiStyle_.font;
				}
				float[] gui_2 = GetTransPointGUI(x, y, DrawString_tmp2);
				Color prevCol = guiStyle_.normal.textColor;
				// Partial render modes are simulated on the text color: OP_REPL with ratio 128
				// halves r, g and b toward black, while OP_ADD with ratio 128 halves alpha.
				if (renderOperator_ == OP_REPL && renderSrcRatio_ < 255)
				{
					Color col = guiStyle_.normal.textColor;
					col.r = (col.r * renderSrcRatio_) / 255;
					col.g = (col.g * renderSrcRatio_) / 255;
					col.b = (col.b * renderSrcRatio_) / 255;
					guiStyle_.normal.textColor = col;
				}
				else if (renderOperator_ == OP_ADD && renderSrcRatio_ < 255)
				{
					Color col = guiStyle_.normal.textColor;
					col.a = (col.a * renderSrcRatio_) / 255;
					guiStyle_.normal.textColor = col;
				}
				// The font texture path draws a plugin-rendered image. Transparency is emulated
				// with an additive mode of alpha over 255 - alpha. The image was rendered at GUI
				// size, so it is drawn at its size divided by scale / 100 to undo the transform's
				// scale.
				if (font_.useFontTexture_)
				{
					int alpha = (int)(guiStyle_.normal.textColor.a * 255);
					if (alpha < 255)
					{
						PushRenderMode(OP_ADD, alpha, 255 - alpha);
					}
					if (FontTextureBold_)
					{
						Image image = GetFontTextureBold(str);
						if (image != null)
						{
							float ratio = GetScale() / 100;
							float w = outlineWidth_ * ratio;
							// The bold texture includes the outline, so it is shifted up and left
							// by the outline width.
							DrawScaledImage(image, x - (w / ratio), y - (w / ratio), image.Width / ratio, image.Height / ratio, 0, 0, image.Width, image.Height);
						}
					}
					else
					{
						Image image = GetFontTexture(str);
						if (image != null)
						{
							float ratio = GetScale() / 100;
							DrawScaledImage(image, x, y, image.Width / ratio, image.Height / ratio, 0, 0, image.Width, image.Height);
						}
					}
					if (alpha < 255)
					{
						PopRenderMode();
					}
				}
				else if (glRender_)
				{
					// During GL batching, the label is queued with a snapshot of the style and
					// clip, and FlushGLRender draws it after the meshes.
					if (glTextCount_ >= glTextList_.Count)
					{
						glTextList_.Add(new GLText());
					}
					glTextList_[glTextCount_].Init(new Rect(gui_2[0], gui_2[1], 1, rc.Height() * 2), str, guiStyle_, clipRegion_);
					glTextCount_++;
				}
				else
				{
					// Immediate GUI label, drawn inside the group that carries the clip region.
					UpdateGUIGroup();
					UnityEngine.GUI.Label(new Rect(gui_2[0], gui_2[1], 1, rc.Height() * 2), str, guiStyle_);
					if (Log.IsLoggingDrawCall)
					{
						Log.AddLogDrawCall("* DrawString", 1);
					}
				}
				// Restores the unadjusted text color so render-mode scaling does not accumulate
				// across calls.
				guiStyle_.normal.textColor = prevCol;
				if (Config.COUNT_ENABLE)
				{
					Config.drawStringCount_++;
				}
			}
			finally
			{
				EndRenderMatrix();
				if (localize)
				{
					Font.UnlockLocalizeSetting();
				}
				if (fontSize != -1)
				{
					font_.SetSize(fontSize, true);
				}
			}
		}


		#region FontTextureへの対応

		/// <summary>
		/// Returns a cached or new non-bold text image. The key is the text, the GUI font size
		/// scaled by the font texture percentage, and the rgb color; alpha is not part of the key.
		/// A cache hit moves to the front of the list.
		/// </summary>
		private Image GetFontTexture(string text)
		{
			int frame = IApplication.GetCurrentApp().GetTotalFrames();
			int size = (guiStyle_.fontSize * Font.GetFontTextureScale()) / 100;
			Color color = guiStyle_.normal.textColor;
			for (int i = 0; i < fontTextureList_.Count; i++)
			{
				FontTexture ft = fontTextureList_[i];
				if (ft.Bold == false && ft.Text == text && ft.Size == size && ft.Color.r == color.r && ft.Color.g == color.g && ft.Color.b == color.b)
				{
					ft.LastFrame = frame;
					if (i != 0)
					{
						fontTextureList_.RemoveAt(i);
						fontTextureList_.Insert(0, ft);
					}
					return ft.Image;
				}
			}
			// 使わなくなったものを消す<br>
			if (fontTextureList_.Count > 100)
			{
				// Past 100 entries, the least recently used one is disposed only if it has been
				// unused for more than 5 frames, so at most one entry is removed per miss.
				FontTexture ft = fontTextureList_[fontTextureList_.Count - 1];
				if (frame - ft.LastFrame > 5)
				{
					ft.Dispose();
					fontTextureList_.RemoveAt(fontTextureList_.Count - 1);
				}
			}
			// A null image from the plugin is returned without being cached.
			Image image = BririlinPlugin.MakeFontTexture(text, ColorToArgb(color), size);
			if (image == null)
			{
				return null;
			}
			fontTextureList_.Insert(0, new FontTexture(text, image, color, size));
			return image;
		}

		private Image GetFontTextureBold(string text)
		{
			int frame = IApplication.GetCurrentApp().GetTotalFrames();
			int size = (guiStyle_.fontSize * Font.GetFontTextureScale()) / 100;
			Color color = guiStyle_.normal.textColor;
			for (int i = 0; i < fontTextureList_.Count; i++)
			{
				FontTexture ft = fontTextureList_[i];
				if (ft.Bold && ft.Text == text && ft.Size == size && ft.Color.r == color.r && ft.Color.g == color.g && ft.Color.b == color.b)
				{
					ft.LastFrame = frame;
					if (i != 0)
					{
						fontTextureList_.RemoveAt(i);
						fontTextureList_.Insert(0, ft);
					}
					return ft.Image;
				}
			}
			// 使わなくなったものを消す<br>
			if (fontTextureList_.Count > 100)
			{
				FontTexture ft = fontTextureList_[fontTextureList_.Count - 1];
				if (frame - ft.LastFrame > 5)
				{
					ft.Dispose();
					fontTextureList_.RemoveAt(fontTextureList_.Count - 1);
				}
			}
			// The outline width in texture pixels is outlineWidth_ scaled by the graphics scale
			// and truncated: width 1.5 at scale 200 gives 3.
			Image image = BririlinPlugin.MakeFontTextureBold(text, ColorToArgb(color), size, (int)((outlineWidth_ * GetScale() / 100.0f)), outlineQuality_);
			if (image == null)
			{
				return null;
			}
			FontTexture ft2 = new FontTexture(text, image, color, size);
			ft2.Bold = true;
			fontTextureList_.Insert(0, ft2);
			return image;
		}

		/// <summary>
		/// フォント以外でフォントテクスチャを使用したいときに呼び出します、<br>
		/// まだフォントテクスチャならではの問題を解決できていないので、使いどころは限られるかもしれません。<br>
		/// </summary>
		public void PushFontTexture(bool use)
		{
			// Saves the font's texture flag and sets a new one; the stack grows as needed.
			if (useFontTextureCount_ >= useFontTextureStack_.Count)
			{
				useFontTextureStack_.Add(false);
			}
			useFontTextureStack_[useFontTextureCount_] = font_.useFontTexture_;
			useFontTextureCount_++;
			font_.useFontTexture_ = use;
		}

		/// <summary>
		/// PushFontTexture で退避した設定を戻します。<br>
		/// </summary>
		public void PopFontTexture()
		{
			// Restores the last saved flag; extra pops are ignored.
			if (useFontTextureCount_ <= 0)
			{
				return;
			}
			bool buf = useFontTextureStack_[useFontTextureCount_ - 1];
			useFontTextureCount_--;
			font_.useFontTexture_ = buf;
		}

		/// <summary>
		/// Runs on every application update. It scans from the end so RemoveAt keeps the remaining
		/// indices valid, and disposes entries unused for more than 40 frames.
		/// </summary>
		internal static void RemoveExpiredFontTextures(object sender, EventArgs e)
		{
			int frame = IApplication.GetCurrentApp().GetTotalFrames();
			for (int i = fontTextureList_.Count - 1; i >= 0; i--)
			{
				FontTexture ft = fontTextureList_[i];
				int span = frame - ft.LastFrame;
				if (span > 40)
				{
					ft.Dispose();
					fontTextureList_.RemoveAt(i);
				}
			}
		}

		#endregion


		/// <summary>
		/// The DrawString2 overloads draw through TextLayout, which handles tags and line breaks.
		/// </summary>
		public void DrawString2(string str, float x, float y)
		{
			DrawString2((TextFormat) null, str, x, y, ANCHOR_LEFT | ANCHOR_TOP);
		}

		public void DrawString2(TextFormat lf, string str, float x, float y)
		{
			DrawString2(lf, str, x, y, ANCHOR_LEFT | ANCHOR_TOP);
		}

		public void DrawString2(string str, float x, float y, int anchor, int color)
		{
			int tmp = GetColor();
			SetColor(color);
			DrawString2((TextFormat) null, str, x, y, anchor);
			SetColor(tmp);
		}

		public void DrawString2(string str, float x, float y, int anchor)
		{
			DrawString2((TextFormat) null, str, x, y, anchor);
		}

		public void DrawString2(TextFormat lf, string str, float x, float y, int anchor, int color)
		{
			int tmp = GetColor();
			SetColor(color);
			DrawString2(lf, str, x, y, anchor);
			SetColor(tmp);
		}

		public void DrawString2(TextFormat lf, string str, float x, float y, int anchor)
		{
			// The color is read from the current graphics color at call time.
			TextLayout.Draw(lf, this, str, x, y, GetColor(), anchor);
		}

		public void DrawStringBold(string str, float x, float y, int color)
		{
			DrawStringBold((TextFormat) null, str, x, y, color, ANCHOR_LEFT | ANCHOR_TOP);
		}

		/// <summary>
		/// 輪郭を表示する文字<br>
		/// </summary>
		public void DrawStringBold(TextFormat lf, string str, float x, float y, int color)
		{
			DrawStringBold(lf, str, x, y, color, ANCHOR_LEFT | ANCHOR_TOP);
		}

		/// <summary>
		/// 輪郭を表示する文字で基準座標が必要な場合。<br>
		/// </summary>
		public void DrawStringBold(string str, float x, float y, int color, int anchor)
		{
			DrawStringBold((TextFormat) null, str, x, y, color, anchor);
		}

		/// <summary>
		/// 輪郭を表示する文字で基準座標が必要な場合<br>
		/// </summary>
		public void DrawStringBold(TextFormat lf, string str, float x, float y, int color, int anchor)
		{
			// Outlined single-line text; under auto layout, text with a '<' tag goes to
			// DrawStringBold2. With font textures, the bold texture is drawn in the outline color,
			// then the plain text in the color saved on entry. Otherwise eight DrawString copies
			// per ring form the outline before the body is drawn.
			int bak = color_;
			int fontSize = -1;
			str = Language.TranslateText(str, true);
			if (PeekAutoTextLayout() && str.IndexOf('<') != -1)
			{
				DrawStringBold2(lf, str, x, y, color, anchor);
				return;
			}
			if (Language.Japanese() == false && lf != null)
			{
				if (lf.GetFont() != -1 && lf.GetFont() != font_.GetSize())
				{
					fontSize = font_.GetSize();
					font_.SetSize(lf.GetFont(), true);
				}
				x = lf.GetX(x);
				y = lf.GetY(y);
				anchor = lf.GetAnchor(anchor);
			}
			bool localize = (lf == null || lf.GetFont() == -1) && font_.IsNeedLocalizeScale();
			if (localize)
			{
				fontSize = font_.GetSize();
				int height = font_.GetHeight();
				font_.SetSize(font_.GetLocalizeScale(), true);
				if ((anchor & (ANCHOR_MIDDLE | ANCHOR_BOTTOM)) == 0)
				{
					y += (height - font_.GetHeight()) / 2f;
				}
				Font.LockLocalizeSetting();
			}
			if (font_.useFontTexture_)
			{
				// FontTextureBold_ switches DrawString to the bold texture for one call.
				FontTextureBold_ = true;
				SetColor(color);
				DrawString(str, x, y, anchor);
				FontTextureBold_ = false;
				SetColor(bak);
				DrawString(str, x, y, anchor);
			}
			else
			{
				SetColor(color);
				for (int i = 0; i < outlineQuality_ + 1; i++)
				{
					float size = outlineWidth_ * (i + 1) / (outlineQuality_ + 1);
					DrawString(str, x - size, y - size, anchor);
					DrawString(str, x, y - size, anchor);
					DrawString(str, x + size, y - size, anchor);
					DrawString(str, x - size, y, anchor);
					DrawString(str, x + size, y, anchor);
					DrawString(str, x - size, y + size, anchor);
					DrawString(str, x, y + size, anchor);
					DrawString(str, x + size, y + size, anchor);
				}
				SetColor(bak);
				DrawString(str, x, y, anchor);
			}
			if (localize)
			{
				Font.UnlockLocalizeSetting();
			}
			if (fontSize != -1)
			{
				font_.SetSize(fontSize, true);
			}
		}

		/// <summary>
		/// DrawStringBoldのレイアウト対応版<br>
		/// </summary>
		public void DrawStringBold2(string str, float x, float y, int color)
		{
			DrawStringBold2((TextFormat) null, str, x, y, color, ANCHOR_LEFT | ANCHOR_TOP);
		}

		/// <summary>
		/// DrawStringBoldのレイアウト対応版<br>
		/// </summary>
		public void DrawStringBold2(TextFormat lf, string str, float x, float y, int color)
		{
			DrawStringBold2(lf, str, x, y, color, ANCHOR_LEFT | ANCHOR_TOP);
		}

		/// <summary>
		/// DrawStringBoldのレイアウト対応版<br>
		/// </summary>
		public void DrawStringBold2(string str, float x, float y, int color, int anchor)
		{
			DrawStringBold2((TextFormat) null, str, x, y, color, anchor);
		}

		/// <summary>
		/// DrawStringBoldのレイアウト対応版<br>
		/// </summary>
		public void DrawStringBold2(TextFormat lf, string str, float x, float y, int color, int anchor)
		{
			// Layout-aware outline that works like DrawStringBold but draws through DrawString2.
			// Color tags are removed from the outline copies so they stay in the outline color.
			int bak = color_;
			int fontSize = -1;
			if (Language.Japanese() == false && lf != null)
			{
				if (lf.GetFont() != -1 && lf.GetFont() != font_.GetSize())
				{
					fontSize = font_.GetSize();
					font_.SetSize(lf.GetFont(), true);
				}
				x = lf.GetX(x);
				y = lf.GetY(y);
				anchor = lf.GetAnchor(anchor);
			}
			bool localize = (lf == null || lf.GetFont() == -1) && font_.IsNeedLocalizeScale();
			if (localize)
			{
				fontSize = font_.GetSize();
				int height = font_.GetHeight();
				font_.SetSize(font_.GetLocalizeScale(), true);
				if ((anchor & (ANCHOR_MIDDLE | ANCHOR_BOTTOM)) == 0)
				{
					y += (height - font_.GetHeight()) / 2f;
				}
				Font.LockLocalizeSetting();
			}
			if (font_.useFontTexture_)
			{
				FontTextureBold_ = true;
				SetColor(color);
				DrawString2(str, x, y, anchor);
				FontTextureBold_ = false;
				SetColor(bak);
				DrawString2(str, x, y, anchor);
			}
			else
			{
				SetColor(color);
				for (int i = 0; i < outlineQuality_ + 1; i++)
				{
					float size = outlineWidth_ * (i + 1) / (outlineQuality_ + 1);
					string str2 = TextLayout.RemoveColorTag(str);
					DrawString2(str2, x - size, y - size, anchor);
					DrawString2(str2, x, y - size, anchor);
					DrawString2(str2, x + size, y - size, anchor);
					DrawString2(str2, x - size, y, anchor);
					DrawString2(str2, x + size, y, anchor);
					DrawString2(str2, x - size, y + size, anchor);
					DrawString2(str2, x, y + size, anchor);
					DrawString2(str2, x + size, y + size, anchor);
				}
				SetColor(bak);
				DrawString2(str, x, y, anchor);
			}
			if (localize)
			{
				Font.UnlockLocalizeSetting();
			}
			if (fontSize != -1)
			{
				font_.SetSize(fontSize, true);
			}
		}

		/// <summary>
		/// Filled sector drawn as a triangle fan from the center in fixed 8-degree steps. The first
		/// step snaps to the next multiple of 8: start 10 gives 18, then (int)(18 / 8) * 8 + 8 =
		/// 24, so the first triangle spans 10 to 24.
		/// </summary>
		public void FillArc(float x, float y, float width, float height, float startAngle, float arcAngle)
		{
			BeginRenderMatrix(ref x, ref y);
			try
			{
				if (arcAngle < -360)
				{
					arcAngle = -360;
				}
				if (arcAngle > 360)
				{
					arcAngle = 360;
				}
				startAngle %= 360;
				if (startAngle < 0)
				{
					startAngle += 360;
				}
				if (arcAngle < 0)
				{
					startAngle += arcAngle;
					arcAngle *= -1;
				}
				UpdateGLClip();
				float a = width / 2f;
				float b = height / 2f;
				x += width / 2f;
				y += height / 2f;
				float delta = 8;
				foreach (RenderPass pass in GetRenderPass(guiStyle_.normal.textColor))
				{
					Color color = pass.BeginShape()[0];
					try
					{
						Material material = pass.Material != null ? mateMan_.GetMaterial(pass.Material, null) : mateMan_.GetMaterial(this, null, color.a, false, -1, false, false, false);
						float end = startAngle + arcAngle;
						float angle = startAngle;
						float[][] pts = fillArcPoints_;
						// pts[0] is the transformed center and pts[1] the rim point at the start
						// angle.
						GetTransPointGL(x, y, pts[0]);
						GetTransPointGL(x + FastMath.Cos(angle) * a, y - FastMath.Sin(angle) * b, pts[1]);
						if (IsRenderGUIMode() == false)
						{
							MeshBuilder mesh = meshManList_[meshId_].GetMeshBuilder(material);
							mesh.ReadyAddition();
							mesh.AddVertex(pts[0][0], pts[0][1], 0, color);
							mesh.AddVertex(pts[1][0], pts[1][1], 0, color);
							int q = 0;
							while (angle < end)
							{
								float angleNext = angle + delta;
								if (q == 0)
								{
									angleNext = ((int)((angleNext) / delta)) * delta + delta;
									if (angleNext < angle)
									{
										angleNext += delta;
									}
								}
								if (angleNext > end)
								{
									angleNext = end;
								}
								float cos = FastMath.Cos(angleNext);
								float sin = FastMath.Sin(angleNext);
								GetTransPointGL(x + cos * a, y - sin * b, pts[2]);
								mesh.AddVertex(pts[2][0], pts[2][1], 0, color);
								// Vertex 0 is the center; triangle q joins rim vertices q + 1 and
								// q + 2.
								int[] indicies = addIndiciesBuffer_;
								indicies[0] = 0;
								indicies[1] = (q + 1);
								indicies[2] = (q + 2);
								mesh.AddIndicies(indicies, 3);
								angle = angleNext;
								q++;
							}
						}
						else
						{
							material.SetPass(0);
							GL.Begin(4);
							GL.Color(color);
							int q = 0;
							while (angle < end)
							{
								float angleNext = angle + delta;
								if (q == 0)
								{
									angleNext = ((int)((angleNext) / delta)) * delta + delta;
									if (angleNext < angle)
									{
										angleNext += delta;
									}
								}
								if (angleNext > end)
								{
									angleNext = end;
								}
								float cos = FastMath.Cos(angleNext);
								float sin = FastMath.Sin(angleNext);
								GetTransPointGL(x + cos * a, y - sin * b, pts[2]);
								GL.Vertex3(pts[0][0], pts[0][1], 0);
								GL.Vertex3(pts[1][0], pts[1][1], 0);
								GL.Vertex3(pts[2][0], pts[2][1], 0);
								// The next rim point becomes the previous one for the following
								// triangle.
								System.Array.Copy(pts[2], 0, pts[1], 0, 2);
								angle = angleNext;
								q++;
							}
							GL.End();
							if (Log.IsLoggingDrawCall)
							{
								Log.AddLogDrawCall("* FillArc", 1);
							}
						}
					}
					finally
					{
						pass.End();
					}
				}
				if (Config.COUNT_ENABLE)
				{
					Config.drawShapeCount_++;
				}
			}
			finally
			{
				EndRenderMatrix();
			}
		}

		/// <summary>
		/// Filled rectangle drawn through the current transform, clip and render passes.
		/// </summary>
		public void FillRect(float x, float y, float width, float height)
		{
			BeginRenderMatrix(ref x, ref y);
			try
			{
				UpdateGLClip();
				Vector3[] verticies = GetTransRectGL(x, y, width, height, FillRect_Vertices, true);
				foreach (RenderPass pass in GetRenderPass(guiStyle_.normal.textColor))
				{
					Color color = pass.BeginShape()[0];
					try
					{
						Material material = pass.Material != null ? mateMan_.GetMaterial(pass.Material, null) : mateMan_.GetMaterial(this, null, color.a, false, -1, false, false, false);
						if (IsRenderGUIMode() == false)
						{
							MeshBuilder mesh = meshManList_[meshId_].GetMeshBuilder(material);
							mesh.ReadyAddition();
							for (int i = 0; i < verticies.Length; i++)
							{
								mesh.AddVertex(verticies[i].x, verticies[i].y, verticies[i].z, color);
							}
							mesh.AddQuadIndicies();
						}
						else
						{
							material.SetPass(0);
							GL.Begin(7);
							GL.Color(color);
							for (int i = 0; i < verticies.Length; i++)
							{
								GL.Vertex3(verticies[i].x, verticies[i].y, verticies[i].z);
							}
							GL.End();
							if (Log.IsLoggingDrawCall)
							{
								Log.AddLogDrawCall("* FillRect", 1);
							}
						}
					}
					finally
					{
						pass.End();
					}
				}
			}
			finally
			{
				EndRenderMatrix();
			}
			if (Config.COUNT_ENABLE)
			{
				Config.drawShapeCount_++;
			}
		}

		/// <summary>
		/// クリップ領域の描画用<br>
		/// </summary>
		internal void FillClipRect(float x, float y, float width, float height)
		{
			// Draws a clip rectangle that is already in screen pixels. transform is false and
			// neither BeginRenderMatrix nor UpdateGLClip is called, so only the y flip is applied.
			// UpdateGLClip calls it while setFigureClip_ is set.
			Vector3[] verticies = GetTransRectGL(x, y, width, height, FillRect_Vertices, false);
			foreach (RenderPass pass in GetRenderPass(guiStyle_.normal.textColor))
			{
				Color color = pass.BeginShape()[0];
				try
				{
					Material material = pass.Material != null ? mateMan_.GetMaterial(pass.Material, null) : mateMan_.GetMaterial(this, null, color.a, false, -1, false, false, false);
					if (IsRenderGUIMode() == false)
					{
						MeshBuilder mesh = meshManList_[meshId_].GetMeshBuilder(material);
						mesh.ReadyAddition();
						for (int i = 0; i < verticies.Length; i++)
						{
							mesh.AddVertex(verticies[i].x, verticies[i].y, verticies[i].z, color);
						}
						mesh.AddQuadIndicies();
					}
					else
					{
						material.SetPass(0);
						GL.Begin(7);
						GL.Color(color);
						for (int i = 0; i < verticies.Length; i++)
						{
							GL.Vertex3(verticies[i].x, verticies[i].y, verticies[i].z);
						}
						GL.End();
						if (Log.IsLoggingDrawCall)
						{
							Log.AddLogDrawCall("* FillClipRect", 1);
						}
					}
				}
				finally
				{
					pass.End();
				}
			}
		}

		/// <summary>
		/// Rectangle given by edge coordinates.
		/// </summary>
		public void FillRectPoint(float left, float top, float right, float bottom)
		{
			FillRect(left, top, right - left, bottom - top);
		}

		/// <summary>
		/// Rounded rectangle built from four quarter arcs of radius r in the corners plus three
		/// rectangles: a left strip, a full-height center and a right strip. With width 100, height
		/// 50 and r 10, the center is 80 by 50 and each side strip 10 by 30.
		/// </summary>
		public void FillRoundRect(float x, float y, float width, float height, float r)
		{
			FillArc(x, y, r * 2, r * 2, 90, 90);
			FillArc(x + width - r * 2, y, r * 2, r * 2, 0, 90);
			FillArc(x + width - r * 2, y + height - r * 2, r * 2, r * 2, 270, 90);
			FillArc(x, y + height - r * 2, r * 2, r * 2, 180, 90);
			FillRect(x, y + r, r, height - r * 2);
			FillRect(x + r, y, width - r * 2, height);
			FillRect(x + width - r, y + r, r, height - r * 2);
		}

		public void FillTriangle(int x1, int y1, int x2, int y2, int x3, int y3)
		{
			FillTriangle((float) x1, (float) y1, (float) x2, (float) y2, (float) x3, (float) y3);
		}

		/// <summary>
		/// When BeginRenderMatrix moves the first point into the transform and returns true, the
		/// other two points are shifted by the same offset so they stay relative to it.
		/// </summary>
		public void FillTriangle(float x1, float y1, float x2, float y2, float x3, float y3)
		{
			float ox = x1;
			float oy = y1;
			bool reverse = BeginRenderMatrix(ref x1, ref y1);
			if (reverse)
			{
				x2 -= ox;
				y2 -= oy;
				x3 -= ox;
				y3 -= oy;
			}
			try
			{
				UpdateGLClip();
				float[] p1 = GetTransPointGL(x1, y1, FillTriangle_tmp1);
				float[] p2 = GetTransPointGL(x2, y2, FillTriangle_tmp2);
				float[] p3 = GetTransPointGL(x3, y3, FillTriangle_tmp3);
				foreach (RenderPass pass in GetRenderPass(guiStyle_.normal.textColor))
				{
					Color color = pass.BeginShape()[0];
					try
					{
						Material material = pass.Material != null ? mateMan_.GetMaterial(pass.Material, null) : mateMan_.GetMaterial(this, null, color.a, false, -1, false, false, false);
						if (IsRenderGUIMode() == false)
						{
							MeshBuilder mesh = meshManList_[meshId_].GetMeshBuilder(material);
							mesh.ReadyAddition();
							mesh.AddVertex(p1[0], p1[1], 0, color);
							mesh.AddVertex(p2[0], p2[1], 0, color);
							mesh.AddVertex(p3[0], p3[1], 0, color);
							mesh.AddTriangleIndicies();
						}
						else
						{
							material.SetPass(0);
							GL.Begin(4);
							GL.Color(color);
							GL.Vertex3(p1[0], p1[1], 0);
							GL.Vertex3(p2[0], p2[1], 0);
							GL.Vertex3(p3[0], p3[1], 0);
							GL.End();
							if (Log.IsLoggingDrawCall)
							{
								Log.AddLogDrawCall("* FillTriangle", 1);
							}
						}
					}
					finally
					{
						pass.End();
					}
				}
				if (Config.COUNT_ENABLE)
				{
					Config.drawShapeCount_++;
				}
			}
			finally
			{
				EndRenderMatrix();
			}
		}

		/// <summary>
		/// Color names are already ARGB values and are returned unchanged.
		/// </summary>
		public static int GetColorOfName(int name)
		{
			return name;
		}

		public static int GetColorOfRGB(int r, int g, int b)
		{
			return GetColorOfRGB(r, g, b, 255);
		}

		/// <summary>
		/// Clamps each channel to 0..255 and packs the result as ARGB: (300, -5, 128, 255) gives
		/// red 255, green 0, blue 128 with full alpha. An alpha above 127 sets the sign bit, as in
		/// the color constants.
		/// </summary>
		public static int GetColorOfRGB(int r, int g, int b, int a)
		{
			if (r < 0)
			{
				r = 0;
			}
			if (r > 255)
			{
				r = 255;
			}
			if (g < 0)
			{
				g = 0;
			}
			if (g > 255)
			{
				g = 255;
			}
			if (b < 0)
			{
				b = 0;
			}
			if (b > 255)
			{
				b = 255;
			}
			if (a < 0)
			{
				a = 0;
			}
			if (a > 255)
			{
				a = 255;
			}
			return (a << 24) + (r << 16) + (g << 8) + b;
		}

		/// <summary>
		/// Moves the point from the anchor to the top-left corner: x 100, width 30 and
		/// ANCHOR_CENTER give 85, using integer halving. The static result array is overwritten by
		/// the next call.
		/// </summary>
		public static int[] GetAnchorPosition(int x, int y, int width, int height, int anchor)
		{
			if ((anchor & (ANCHOR_CENTER)) != 0)
			{
				x -= (width / 2);
			}
			else if ((anchor & (ANCHOR_RIGHT)) != 0)
			{
				x -= width;
			}
			if ((anchor & (ANCHOR_MIDDLE)) != 0)
			{
				y -= (height / 2);
			}
			else if ((anchor & (ANCHOR_BOTTOM)) != 0)
			{
				y -= height;
			}
			getAnchorPosition_tmp[0] = x;
			getAnchorPosition_tmp[1] = y;
			return getAnchorPosition_tmp;
		}

		/// <summary>
		/// Float variant that still truncates the half sizes: width 31 centers by 15, not 15.5.
		/// </summary>
		public static float[] GetAnchorPositionF(float x, float y, float width, float height, int anchor)
		{
			if ((anchor & (ANCHOR_CENTER)) != 0)
			{
				x -= ((int)(width / 2));
			}
			else if ((anchor & (ANCHOR_RIGHT)) != 0)
			{
				x -= width;
			}
			if ((anchor & (ANCHOR_MIDDLE)) != 0)
			{
				y -= ((int)(height / 2));
			}
			else if ((anchor & (ANCHOR_BOTTOM)) != 0)
			{
				y -= height;
			}
			getAnchorPositionF_tmp[0] = x;
			getAnchorPositionF_tmp[1] = y;
			return getAnchorPositionF_tmp;
		}

		public void Lock()
		{
		}

		/// <summary>
		/// Sets both the ARGB value and the GUI text color, which shape drawing passes to
		/// GetRenderPass.
		/// </summary>
		public void SetColor(int c)
		{
			color_ = c;
			guiStyle_.normal.textColor = ArgbToColor(c);
		}

		public void SetColor(int r, int g, int b)
		{
			SetColor(GetColorOfRGB(r, g, b));
		}

		/// <summary>
		/// 赤、緑、青、不透明度を指定して現在の画像描画色を設定します。<br>
		/// <br>
		/// <b>Parameters:</b><br>
		/// Red 画像描画色の赤（0～255）
		/// Green 画像描画色の緑（0～255）
		/// Blue 画像描画色の青（0～255）
		/// alpha 画像描画色の不透明度（透明:0～255:不透明）
		/// </summary>
		public void SetColor(int r, int g, int b, int a)
		{
			SetColor(GetColorOfRGB(r, g, b, a));
		}

		public int GetColor()
		{
			return color_;
		}

		public void SetFlipMode(int flipmode)
		{
			flipmode_ = flipmode;
		}

		/// <summary>
		/// Copies the font but keeps this graphics' font texture flag, then fits the size to the
		/// current scale. fontKeep_ is cleared so the next DrawString refreshes the GUI style.
		/// </summary>
		public void SetFont(Font f)
		{
			fontKeep_ = false;
			bool temp = font_.useFontTexture_;
			font_.Copy(f);
			font_.useFontTexture_ = temp;
			font_.AdjustFontSize(GetScale());
		}

		/// <summary>
		/// Returns a copy, never font_ itself; changing the copy has no effect until it is passed
		/// to SetFont.
		/// </summary>
		public Font GetFont(Font copy = null)
		{
			if (copy == null)
			{
				return new Font(font_);
			}
			copy.Copy(font_);
			return copy;
		}

		/// <summary>
		/// Copies font_ into a reused slot; PopFont applies it again through SetFont.
		/// </summary>
		public void PushFont()
		{
			if (fontCount_ >= fontStack_.Count)
			{
				fontStack_.Add(new Font());
			}
			fontStack_[fontCount_].Set(font_);
			fontCount_++;
		}

		public void PushFont(Font f)
		{
			PushFont();
			SetFont(f);
		}

		/// <summary>
		/// Pushes a copy of the current font with a new size.
		/// </summary>
		public void PushFont(int fontSize)
		{
			Font f = GetFont();
			f.SetSize(fontSize, true);
			PushFont(f);
		}

		public void PopFont()
		{
			if (fontCount_ <= 0)
			{
				return;
			}
			Font f = fontStack_[fontCount_ - 1];
			fontCount_--;
			SetFont(f);
		}

		/// <summary>
		/// Rebuilds the world matrix, which places the origin inside the scale.
		/// </summary>
		public void SetOrigin(float x, float y)
		{
			originX_ = x;
			originY_ = y;
			UpdateWorldMatrix();
		}

		public int GetOriginX()
		{
			return (int) originX_;
		}

		public int GetOriginY()
		{
			return (int) originY_;
		}

		public float GetOriginFX()
		{
			return originX_;
		}

		public float GetOriginFY()
		{
			return originY_;
		}

		/// <summary>
		/// Returns per-frame state to defaults. Stack counters are zeroed without popping, so
		/// stored entries are simply forgotten. Clipping is enabled first, when the target supports
		/// stencil, so ClearClip and the calls after it run with it on; it is then set to isGUI_,
		/// so image-backed graphics end with clipping disabled.
		/// </summary>
		public void ResetRender()
		{
			if (defaultGuiStyle_ == null)
			{
				defaultGuiStyle_ = new UnityEngine.GUIStyle();
			}
			isGuiGroupRect_ = false;
			if (guiStyle_ == null)
			{
				guiStyle_ = new UnityEngine.GUIStyle();
			}
			guiStyle_.font = defaultGuiStyle_.font;
			guiStyle_.fontSize = defaultGuiStyle_.fontSize;
			guiStyle_.fontStyle = defaultGuiStyle_.fontStyle;
			Font.UnlockLocalizeSetting();
			Font.ClearLocalizeSettings();
			renderModeCount_ = 0;
			blendModeCount_ = 0;
			originCount_ = 0;
			fontCount_ = 0;
			clipCount_ = 0;
			clipEnableCount_ = 0;
			renderQueueCount_ = 0;
			imageClipCount_ = 0;
			stackStateCount_ = 0;
			autoTextLayoutCount_ = 0;
			fontScaleOffsetEnable_ = true;
			ClearImageClip();
			renderCache_.Reset();
			SetClipEnable(true);
			isClipRegionGL = false;
			ClearRenderRect();
			SetRenderMode(OP_REPL, 255, 0);
			SetFlipMode(FLIP_NONE);
			SetColor(GetColorOfRGB(0, 0, 0, 255));
			SetPictoColorEnabled(false);
			ClearClip();
			SetRenderQueue(0);
			SetClipEnable(isGUI_);
			TextLayout.SetPictographVisible(true);
			meshId_ = 0;
			blendModeCount_ = 0;
			SetBlendMode(BLEND_NONE, 0);
			originX_ = originY_ = 0;
			font_.Init();
			depthOffset_ = 0;
			depthOffsetCount_ = 0;
			scale_ = 100;
			cameraDepth_ = 0;
			setFigureClip_ = false;
			useFigureClip_ = false;
			localMatrixIndex_ = -1;
			worldMatrix_.Reset();
			localCoordinateMatrix_.Reset();
			localCoordinateCount_ = 0;
			renderCache_.Reset();
			Scale(100);
		}

		/// <summary>
		/// 描画状態を初期化します。<br>
		/// </summary>
		public void Init()
		{
			// Same as ResetRender.
			ResetRender();
		}

		public void Unlock(bool forced)
		{
		}

		public void CopyArea(int x, int y, int width, int height, int dx, int dy)
		{
		}

		public bool IsRenderModeEnable()
		{
			return true;
		}

		public void SetRenderMode()
		{
			SetRenderMode(OP_REPL, 255, 0);
		}

		/// <summary>
		/// Two-ratio form: OP_ADD gets destination 255 - source, so 128 gives 127; other operators
		/// get destination 255.
		/// </summary>
		public void SetRenderMode(int op, int srcRatio)
		{
			int dstRatio = 255;
			if (op == OP_ADD)
			{
				dstRatio = 255 - srcRatio;
			}
			SetRenderMode(op, srcRatio, dstRatio);
		}

		/// <summary>
		/// An OP_ADD pair that sums to 256 is reduced by one so GetRenderPass treats it as a
		/// crossfade: (128, 128) becomes (128, 127).
		/// </summary>
		public void SetRenderMode(int op, int srcRatio, int dstRatio)
		{
			if (op == OP_ADD && srcRatio + dstRatio == 256)
			{
				dstRatio--;
			}
			renderOperator_ = op;
			renderSrcRatio_ = srcRatio;
			renderDstRatio_ = dstRatio;
			renderIsReplace_ = false;
			if (renderOperator_ == OP_REPL)
			{
				if (renderSrcRatio_ >= 255)
				{
					renderIsReplace_ = true;
				}
			}
			if (renderOperator_ == OP_ADD)
			{
				if (renderSrcRatio_ >= 255 && renderDstRatio_ == 0)
				{
					renderIsReplace_ = true;
				}
			}
			renderCache_.Reset();
		}

		public int GetRenderModeOperator()
		{
			return renderOperator_;
		}

		public int GetRenderModeSrcRatio()
		{
			return renderSrcRatio_;
		}

		public int GetRenderModeDstRatio()
		{
			return renderDstRatio_;
		}

		/// <summary>
		/// Saves the operator and ratios; PopRenderMode restores them through SetRenderMode.
		/// </summary>
		public void PushRenderMode()
		{
			if (renderModeCount_ >= renderModeStack_.Count)
			{
				renderModeStack_.Add(new int[3]);
			}
			int[] mode_buffer = renderModeStack_[renderModeCount_];
			mode_buffer[0] = renderOperator_;
			mode_buffer[1] = renderSrcRatio_;
			mode_buffer[2] = renderDstRatio_;
			renderModeCount_++;
		}

		public void PushRenderMode(int op, int srcRatio, int dstRatio)
		{
			PushRenderMode();
			SetRenderMode(op, srcRatio, dstRatio);
		}

		public void PopRenderMode()
		{
			if (renderModeCount_ <= 0)
			{
				return;
			}
			int[] mode_buffer = renderModeStack_[renderModeCount_ - 1];
			renderModeCount_--;
			SetRenderMode(mode_buffer[0], mode_buffer[1], mode_buffer[2]);
		}

		public static bool CheckAlphaRectEnable()
		{
			return true;
		}

		public static bool CheckTransparentImageEnable()
		{
			return true;
		}

		public void SetPictoColorEnabled(bool b)
		{
		}

		/// <summary>
		/// The scale is a percentage; 100 draws one unit per pixel.
		/// </summary>
		public void Scale(float scaleRatio)
		{
			scale_ = scaleRatio;
			UpdateWorldMatrix();
		}

		public float GetScale()
		{
			return scale_;
		}

		public void LinearFilter(bool enable)
		{
			linearFilter_ = enable;
		}

		public bool IsLinearFilter()
		{
			return linearFilter_;
		}

		/// <summary>
		/// 描画領域を設定します。<br>
		/// 回転を使うと描画領域がずれるので、正しく表示できません。<br>
		/// </summary>
		public void SetRenderRect(int x, int y, int w, int h)
		{
			// Confines drawing to a sub-rectangle. The rectangle is scaled by scale_ with a 0.01
			// bias, so x 10 at scale 150 becomes 15. The origin is reset and the clip is set to
			// the new rectangle.
			renderRectOrigin_[0] = x;
			renderRectOrigin_[1] = y;
			renderRectOrigin_[2] = w;
			renderRectOrigin_[3] = h;
			ClearRenderRect();
			renderRect_[0] = (int)(x * scale_ / 100 + 0.01f);
			renderRect_[1] = (int)(y * scale_ / 100 + 0.01f);
			renderRect_[2] = (int)(w * scale_ / 100 + 0.01f);
			renderRect_[3] = (int)(h * scale_ / 100 + 0.01f);
			SetOrigin(0, 0);
			ClearClip();
		}

		/// <summary>
		/// Returns a copy of the current clip rectangle in screen coordinates, in a per-instance
		/// array.
		/// </summary>
		public float[] GetRenderRect()
		{
			java.lang.JSystem.Arraycopy(clipRect_, 0, getRenderRect_tmp, 0, getRenderRect_tmp.Length);
			return getRenderRect_tmp;
		}

		/// <summary>
		/// Restores the full target size, origin 0, and a clip covering the whole target.
		/// </summary>
		public void ClearRenderRect()
		{
			renderRect_[0] = 0;
			renderRect_[1] = 0;
			renderRect_[2] = width_;
			renderRect_[3] = height_;
			SetOrigin(0, 0);
			ClearClip();
		}

		/// <summary>
		/// 画面を中央に表示<br>
		/// </summary>
		public void Screen(int w, int h)
		{
			// Dims the whole target with half-transparent black under a reset world matrix, then
			// centers a w by h render rectangle in it. Without an image the target is taken as
			// 1024 square, so w 800 gives x 112.
			int pw = 1024;
			int ph = 1024;
			if (render_ != null)
			{
				pw = render_.GetWidth();
				ph = render_.GetHeight();
			}
			backupMatrix_.Set(worldMatrix_);
			worldMatrix_.Reset();
			SetRenderMode(OP_ADD, 128);
			SetColor(0, 0, 0);
			FillRect(0, 0, pw, ph);
			SetRenderMode();
			worldMatrix_.Set(backupMatrix_);
			SetMatrix(backupMatrix_);
			if (render_ != null)
			{
				pw = render_.GetWidth();
				ph = render_.GetHeight();
			}
			int x = (pw - w) / 2;
			int y = (ph - h) / 2;
			SetRenderRect(x, y, w, h);
		}

		/// <summary>
		/// Sets the top pushed local matrix, or the world matrix when none is pushed; null means
		/// identity.
		/// </summary>
		public void SetMatrix(Matrix m)
		{
			if (localMatrixIndex_ == -1)
			{
				if (m == null)
				{
					worldMatrix_.Reset();
				}
				else
				{
					worldMatrix_.Set(m);
				}
			}
			else
			{
				if (m == null)
				{
					localMatrixStack_[localMatrixIndex_][0].Reset();
				}
				else
				{
					localMatrixStack_[localMatrixIndex_][0].Set(m);
				}
			}
			UpdateScreenMatrix();
		}

		/// <summary>
		/// 変換行列をdstに設定して返却する。<br>
		/// dstにnullを渡した場合は新しく生成して返却する<br>
		/// </summary>
		public Matrix GetMatrix(Matrix dst = null)
		{
			// Returns whichever matrix SetMatrix would change.
			if (dst == null)
			{
				dst = new Matrix();
			}
			if (localMatrixIndex_ == -1)
			{
				dst.Set(worldMatrix_);
			}
			else
			{
				dst.Set(localMatrixStack_[localMatrixIndex_][0]);
			}
			return dst;
		}

		/// <summary>
		/// Each stack level holds its own matrix at [0] and the parent's accumulated product at
		/// [1]. Growing the stack copies the old levels and allocates only the new tail. The new
		/// level starts from the given matrix, or from identity for null.
		/// </summary>
		public void PushMatrix(Matrix matrix = null)
		{
			localMatrixIndex_++;
			if (localMatrixIndex_ >= localMatrixStack_.Length)
			{
				Matrix[][] mtxs = new Matrix[localMatrixIndex_ + 1][];
				System.Array.Copy(localMatrixStack_, 0, mtxs, 0, localMatrixStack_.Length);
				for (int i = mtxs.Length - 1; i >= 0; i--)
				{
					if (mtxs[i] == null)
					{
						mtxs[i] = new Matrix[]{new Matrix(), new Matrix()};
					}
					else
					{
						break;
					}
				}
				localMatrixStack_ = mtxs;
			}
			if (localMatrixIndex_ - 1 < 0)
			{
				localMatrixStack_[localMatrixIndex_][1].Reset();
			}
			else
			{
				localMatrixStack_[localMatrixIndex_][1].SetConcat(localMatrixStack_[localMatrixIndex_ - 1][0], localMatrixStack_[localMatrixIndex_ - 1][1]);
			}
			SetMatrix(matrix);
		}

		/// <summary>
		/// Extra pops are clamped at -1 and logged.
		/// </summary>
		public void PopMatrix()
		{
			localMatrixIndex_--;
			if (localMatrixIndex_ < -1)
			{
				localMatrixIndex_ = -1;
				if (Config.PRINT)
				{
					Log.Info("PopMatrix の呼び出し回数が PushMatrix を超えています", null);
				}
			}
			UpdateScreenMatrix();
		}

		/// <summary>
		/// True while a pushed matrix or a local coordination is active; drawing then goes through
		/// BeginRenderMatrix.
		/// </summary>
		public bool CheckLocalMatrix()
		{
			return localMatrixIndex_ >= 0 || localCoordinateCount_ > 0;
		}

		/// <summary>
		/// Drops all local levels at once.
		/// </summary>
		public void ClearLocalMatrix()
		{
			localMatrixIndex_ = -1;
			UpdateScreenMatrix();
		}

		/// <summary>
		/// The world matrix combines the render rectangle offset, the scale percentage and the
		/// origin.
		/// </summary>
		private void UpdateWorldMatrix()
		{
			worldMatrix_.Reset();
			worldMatrix_.PreTranslate(renderRect_[0], renderRect_[1]);
			worldMatrix_.PreScale(scale_ / 100.0f, scale_ / 100.0f, 0, 0);
			worldMatrix_.PreTranslate(originX_, originY_);
			UpdateScreenMatrix();
		}

		/// <summary>
		/// ローカル変換と外部から渡される行列を統合した値。最終的な画面の座標変換に使われる。<br>
		/// </summary>
		private void UpdateScreenMatrix()
		{
			// The screen matrix is the top level's own matrix combined with its accumulated
			// parents, followed by the world matrix.
			if (localMatrixIndex_ <= -1)
			{
				screenMatrix_.Reset();
			}
			else
			{
				screenMatrix_.SetConcat(localMatrixStack_[localMatrixIndex_][0], localMatrixStack_[localMatrixIndex_][1]);
			}
			screenMatrix_.PostConcat(worldMatrix_);
		}

		/// <summary>
		/// Local part only; identity when no level is pushed.
		/// </summary>
		public Matrix GetLocalMatrix(Matrix dst = null)
		{
			if (dst == null)
			{
				dst = new Matrix();
			}
			dst.Reset();
			if (localMatrixIndex_ >= 0)
			{
				dst.SetConcat(localMatrixStack_[localMatrixIndex_][0], localMatrixStack_[localMatrixIndex_][1]);
			}
			return dst;
		}

		public Matrix GetScreenMatrix(Matrix dst = null)
		{
			if (dst == null)
			{
				dst = new Matrix();
			}
			dst.Set(screenMatrix_);
			return dst;
		}

		public void SetSharpnessEnable(bool enable)
		{
			SetSharpnessEnable(enable, 1, int.MaxValue, int.MaxValue);
		}

		public void SetSharpnessEnable(bool enable, int quality, int limitedWidth, int limitedHeight)
		{
		}

		public int[] GetSharpnessInfo()
		{
			return getSharpnessInfo_result;
		}

		public static void disposeSharpnessBuffer()
		{
		}

		/// <summary>
		/// clipRegion_ を GUI.BeginGroup に反映<br>
		/// </summary>
		public void UpdateGUIGroup()
		{
			// Opens a GUI group matching clipRegion_, so GUI draws are clipped to it and use
			// coordinates relative to it. Skipped during figure clipping, and when the open group
			// already matches. A previous group is closed first, and exceptions from EndGroup are
			// ignored.
			if (useFigureClip_ || setFigureClip_)
			{
				return;
			}
			if (isGuiGroupRect_ && guiGroupRect_.Equals(clipRegion_))
			{
				return;
			}
			if (guiBeginGroup_)
			{
				guiBeginGroup_ = false;
				try
				{
					UnityEngine.GUI.EndGroup();
				}
				catch (Exception)
				{
				}
			}
			guiGroupRect_.Set(clipRegion_);
			isGuiGroupRect_ = true;
			UnityEngine.GUI.BeginGroup(new Rect(guiGroupRect_.left, guiGroupRect_.top, guiGroupRect_.Width(), guiGroupRect_.Height()));
			guiBeginGroup_ = true;
		}

		/// <summary>
		/// Forgets any open group without calling EndGroup.
		/// </summary>
		internal static void InitGUIGroup()
		{
			guiBeginGroup_ = false;
			isGuiGroupRect_ = false;
		}

		/// <summary>
		/// Closes the group opened by UpdateGUIGroup, if there is one.
		/// </summary>
		internal static void EndGUIGroup()
		{
			if (guiBeginGroup_)
			{
				guiBeginGroup_ = false;
				try
				{
					UnityEngine.GUI.EndGroup();
				}
				catch (Exception)
				{
				}
			}
			isGuiGroupRect_ = false;
		}

		/// <summary>
		/// 渡されたRectangleを変形行列を通してから返却する<br>
		/// </summary>
		internal RectangleF GetTransRect(RectangleF rect, RectangleF output = null)
		{
			// Maps only the top-left and bottom-right corners, so under rotation the result is not
			// a bounding box.
			Matrix m = screenMatrix_;
			float x1 = rect.left;
			float y1 = rect.top;
			m.MapPoints(ref x1, ref y1);
			float x2 = rect.right;
			float y2 = rect.bottom;
			m.MapPoints(ref x2, ref y2);
			if (output == null)
			{
				output = new RectangleF();
			}
			output.Set(x1, y1, x2, y2);
			return output;
		}

		/// <summary>
		/// GUI描画に対応するためにclipRegion分を引いた値を返却。<br>
		/// </summary>
		internal RectangleF GetTransRectGUI(RectangleF rect, RectangleF output = null)
		{
			// GUI groups start at the clip region, so its left and top are subtracted.
			output = GetTransRect(rect, output);
			output.left -= clipRegion_.left;
			output.right -= clipRegion_.left;
			output.top -= clipRegion_.top;
			output.bottom -= clipRegion_.top;
			return output;
		}

		internal Vector3[] GetTransRectGL(RectangleF rect, Vector3[] output)
		{
			return GetTransRectGL(rect.left, rect.top, rect.Width(), rect.Height(), output);
		}

		internal RectangleF GetTransRect(float x, float y, float width, float height, RectangleF dst = null)
		{
			if (dst == null)
			{
				dst = new RectangleF();
			}
			dst.Set(x, y, x + width, y + height);
			return GetTransRect(dst, dst);
		}

		internal RectangleF GetTransRectGUI(float x, float y, float width, float height, RectangleF dst = null)
		{
			if (dst == null)
			{
				dst = new RectangleF();
			}
			dst.Set(x, y, x + width, y + height);
			return GetTransRectGUI(dst, dst);
		}

		internal Vector3[] GetTransRectGL(float x, float y, float width, float height, Vector3[] output = null, bool transform = true)
		{
			// Builds the corners clockwise from the top-left, optionally maps them, and flips y
			// against the target height: height 600 and y 100 give 500. Non-dynamic mesh managers
			// use base 0, so y is only negated.
			if (output == null)
			{
				output = new Vector3[4];
			}
			output[0].x = x;
			output[0].y = y;
			output[1].x = x + width;
			output[1].y = y;
			output[2].x = x + width;
			output[2].y = y + height;
			output[3].x = x;
			output[3].y = y + height;
			float bh;
			if (meshManList_[meshId_].IsDynamic() == false)
			{
				bh = 0;
			}
			else if (render_ != null)
			{
				bh = render_.GetHeight();
			}
			else if (camera_ != null)
			{
				bh = camera_.pixelHeight;
			}
			else
			{
				bh = UnityEngine.Screen.height;
			}
			for (int i = 0; i < output.Length; i++)
			{
				output[i].z = 0;
				if (transform)
				{
					screenMatrix_.MapPoints(ref output[i].x, ref output[i].y);
				}
				output[i].y = bh - output[i].y;
			}
			return output;
		}

		internal float[] GetTransPoint(float x, float y, float[] output = null)
		{
			// Maps a point through the screen matrix into an optional output array.
			screenMatrix_.MapPoints(ref x, ref y);
			if (output == null)
			{
				output = new float[2];
			}
			output[0] = x;
			output[1] = y;
			return output;
		}

		internal float[] GetTransPointGUI(float x, float y, float[] output = null)
		{
			output = GetTransPoint(x, y, output);
			output[0] -= clipRegion_.left;
			output[1] -= clipRegion_.top;
			return output;
		}

		internal float[] GetTransPointGL(float x, float y, float[] output = null)
		{
			// Same y-flip rules as GetTransRectGL.
			output = GetTransPoint(x, y, output);
			float bh;
			if (meshManList_[meshId_].IsDynamic() == false)
			{
				bh = 0;
			}
			else if (render_ != null)
			{
				bh = render_.GetHeight();
			}
			else if (camera_ != null)
			{
				bh = camera_.pixelHeight;
			}
			else
			{
				bh = UnityEngine.Screen.height;
			}
			output[1] = bh - output[1];
			return output;
		}

		internal void GetTransPointGL(Vector3[] vertices)
		{
			// In-place version for vertex arrays; points are always transformed.
			float bh;
			if (meshManList_[meshId_].IsDynamic() == false)
			{
				bh = 0;
			}
			else if (render_ != null)
			{
				bh = render_.GetHeight();
			}
			else if (camera_ != null)
			{
				bh = camera_.pixelHeight;
			}
			else
			{
				bh = UnityEngine.Screen.height;
			}
			for (int i = 0; i < vertices.Length; i++)
			{
				screenMatrix_.MapPoints(ref vertices[i].x, ref vertices[i].y);
				vertices[i].y = bh - vertices[i].y;
			}
		}

		/// <summary>
		/// Accepts only the four BLEND constants and throws ArgumentException for anything else.
		/// The ARGB color is also kept as a Unity Color for the pass color math.
		/// </summary>
		public void SetBlendMode(int mode, int color = 0)
		{
			if (mode == BLEND_NONE || mode == BLEND_COLOR || mode == BLEND_LIGHT || mode == BLEND_GRAYSCALE)
			{
				blendMode_ = mode;
				blendRgba_ = color;
				blendColor_ = ArgbToColor(color);
				renderCache_.Reset();
			}
			else
			{
				throw new System.ArgumentException();
			}
		}

		public void SetBlendMode(int mode, int r, int g, int b, int a = 255)
		{
			SetBlendMode(mode, GetColorOfRGB(r, g, b, a));
		}

		public int GetBlendMode()
		{
			return blendMode_;
		}

		public int GetBlendColor()
		{
			return blendRgba_;
		}

		public void PushBlendMode()
		{
			if (blendModeCount_ >= blendModeStack_.Count)
			{
				blendModeStack_.Add(new int[2]);
			}
			int[] m = blendModeStack_[blendModeCount_];
			m[0] = blendMode_;
			m[1] = blendRgba_;
			blendModeCount_++;
		}

		public void PushBlendMode(int mode, int color = 0)
		{
			PushBlendMode();
			SetBlendMode(mode, color);
		}

		public void PushBlendMode(int mode, int r, int g, int b, int a = 255)
		{
			PushBlendMode(mode, GetColorOfRGB(r, g, b, a));
		}

		/// <summary>
		/// Restores mode and color through SetBlendMode before lowering the count.
		/// </summary>
		public void PopBlendMode()
		{
			if (blendModeCount_ <= 0)
			{
				return;
			}
			int[] t = blendModeStack_[blendModeCount_ - 1];
			SetBlendMode(t[0], t[1]);
			blendModeCount_--;
		}

		/// <summary>
		/// Writes the rectangular clip into the stencil, but only when the region has changed since
		/// the last write and no figure clip is active; the region is recorded even when clipping
		/// is off. GUI mode clears depth and stencil and draws the region directly in pixel
		/// coordinates. Offscreen and GL batching flush pending geometry, draw the region as a
		/// replace-mode figure, and flush again.
		/// </summary>
		protected void UpdateGLClip()
		{
			if (useFigureClip_ || setFigureClip_)
			{
				return;
			}
			if (isClipRegionGL && clipRegionGL_.Equals(clipRegion_))
			{
				return;
			}
			clipRegionGL_.Set(clipRegion_);
			isClipRegionGL = true;
			if (clipEnable_ == false)
			{
				return;
			}
			if (IsRenderGUIMode())
			{
				GLClear(true, false, true);
				MaterialManager mm = MaterialManager.GetInstance();
				Material material = mm.GetMaterial(this, null, 1f, true, -1, false, false, false);
				material.SetPass(0);
				GL.PushMatrix();
				GL.LoadPixelMatrix();
				GL.Viewport(new Rect(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height));
				GL.Begin(GL.QUADS);
				float x = clipRegionGL_.left;
				float width = clipRegionGL_.Width();
				float y = clipRegionGL_.top;
				float height = clipRegionGL_.Height();
				y = UnityEngine.Screen.height - y - height;
				GL.Vertex3(x, y, 0);
				GL.Vertex3(x, (y + height), 0);
				GL.Vertex3((x + width), (y + height), 0);
				GL.Vertex3((x + width), y, 0);
				GL.End();
				GL.PopMatrix();
				if (Log.IsLoggingDrawCall)
				{
					Log.AddLogDrawCall("* UpdateGLClip", 1);
				}
			}
			else
			{
				if (offscreen_ != null)
				{
					offscreen_.Flush();
					GLClear(true, false, true);
					setFigureClip_ = true;
					isFigureClipMask_ = false;
					FillClipRect(clipRegionGL_.left, clipRegionGL_.top, clipRegionGL_.Width(), clipRegionGL_.Height());
					setFigureClip_ = false;
					offscreen_.Flush();
				}
				else if (glRender_)
				{
					FlushGLRender(true);
					GLClear(true, false, true);
					setFigureClip_ = true;
					isFigureClipMask_ = false;
					FillClipRect(clipRegionGL_.left, clipRegionGL_.top, clipRegionGL_.Width(), clipRegionGL_.Height());
					setFigureClip_ = false;
					FlushGLRender(true);
				}
			}
		}

		/// <summary>
		/// Unpacks ARGB into 0..1 channels: 0x80FF0000 gives alpha about 0.502 and red 1.
		/// </summary>
		public static Color ArgbToColor(int argb)
		{
			Color color;
			color.a = ((float)((argb >> 24) & 0xff)) / ((float)255);
			color.r = ((float)((argb >> 16) & 0xff)) / ((float)255);
			color.g = ((float)((argb >> 8) & 0xff)) / ((float)255);
			color.b = ((float)((argb >> 0) & 0xff)) / ((float)255);
			return color;
		}

		/// <summary>
		/// Ignores the alpha byte and returns an opaque color.
		/// </summary>
		public static Color RgbToColor(int rgb)
		{
			Color color;
			color.a = 1;
			color.r = ((float)((rgb >> 16) & 0xff)) / ((float)255);
			color.g = ((float)((rgb >> 8) & 0xff)) / ((float)255);
			color.b = ((float)((rgb >> 0) & 0xff)) / ((float)255);
			return color;
		}

		/// <summary>
		/// Packs with truncation after a 0.001 bias and clamps each channel, so 0.5 becomes 127.
		/// </summary>
		public static int ColorToArgb(Color color)
		{
			int a = ((int)(color.a * 255 + 0.001f));
			int r = ((int)(color.r * 255 + 0.001f));
			int g = ((int)(color.g * 255 + 0.001f));
			int b = ((int)(color.b * 255 + 0.001f));
			if (a > 255)
			{
				a = 255;
			}
			if (a < 0)
			{
				a = 0;
			}
			if (r > 255)
			{
				r = 255;
			}
			if (r < 0)
			{
				r = 0;
			}
			if (g > 255)
			{
				g = 255;
			}
			if (g < 0)
			{
				g = 0;
			}
			if (b > 255)
			{
				b = 255;
			}
			if (b < 0)
			{
				b = 0;
			}
			return (a << 24) + (r << 16) + (g << 8) + b;
		}

		/// <summary>
		/// Opaque RGB; BLACK supplies the full alpha byte.
		/// </summary>
		public static int ColorToRgb(Color color)
		{
			return BLACK | ((int)(color.r * 255 + 0.001f)) << 16 | ((int)(color.g * 255 + 0.001f)) << 8 | ((int)(color.b * 255 + 0.001f));
		}

		/// <summary>
		/// These overloads feed GetRenderPass with white, one color or a color array.
		/// </summary>
		protected RenderPass[] GetRenderPass()
		{
			return GetRenderPass((Image) null);
		}

		protected RenderPass[] GetRenderPass(Image image)
		{
			if (GetRenderPass_tmp == null)
			{
				GetRenderPass_tmp = new Color[]{Color.white};
			}
			return GetRenderPass(image, GetRenderPass_tmp);
		}

		protected RenderPass[] GetRenderPass(Color color)
		{
			GetRenderPass_color[0] = color;
			return GetRenderPass((Image) null, GetRenderPass_color);
		}

		protected RenderPass[] GetRenderPass(params Color[] colors)
		{
			return GetRenderPass((Image) null, colors);
		}

		protected RenderPass[] GetRenderPass(Image image, Color color)
		{
			GetRenderPass_color[0] = color;
			return GetRenderPass(image, GetRenderPass_color);
		}

		/// <summary>
		/// 一つの imageの描画に対して<br>
		/// 透明度、DrawModeの設定、マテリアルの設定を考慮した描画パスを抽出したもの<br>
		/// </summary>
		protected RenderPass[] GetRenderPass(Image image, params Color[] colors)
		{
			// Splits one draw into passes. A forced material gives one material pass. Replace
			// mode, or figure-clip drawing, gives one pass with color scaled by the source ratio.
			// OP_ADD or OP_SUB with ratios summing to 255 gives one pass at alpha src. Other pairs
			// give up to two: source 0 with destination dst at alpha 255 - dst, then source src
			// with destination 255. Alpha type 3 in mesh mode doubles these into order 1 and order
			// 2 copies. The returned array is shared.
			if (GetRenderPass_Buffer == null)
			{
				GetRenderPass_Buffer = new RenderPass[5][];
				for (int i = 0; i < GetRenderPass_Buffer.Length; i++)
				{
					GetRenderPass_Buffer[i] = new RenderPass[i];
					for (int j = 0; j < GetRenderPass_Buffer[i].Length; j++)
					{
						GetRenderPass_Buffer[i][j] = new RenderPass();
					}
				}
			}
			int alphaType = -1;
			if (image != null)
			{
				alphaType = image.GetAlphaType();
				// In GUI mode, alpha type 3 is treated as no alpha type.
				if (alphaType == 3 && IsRenderGUIMode())
				{
					alphaType = -1;
				}
			}
			RenderPass[] buffer = GetRenderPass_Buffer[1];
			int count = 0;
			if (renderForceMaterial_ != null)
			{
				buffer[count].Init(this, renderForceMaterial_, colors);
			}
			else
			{
				bool replace = renderIsReplace_;
				if (setFigureClip_)
				{
					replace = true;
				}
				if (alphaType == 3 && !IsRenderGUIMode())
				{
					// Alpha type 3 in mesh mode needs room for the copied passes, so the one-pass
					// array is swapped for the two-pass one.
					buffer = GetRenderPass_Buffer[buffer.Length * 2];
				}
				if (!replace && (renderOperator_ == OP_ADD || renderOperator_ == OP_SUB))
				{
					// Example: OP_ADD 200 with destination 55 sums to 255 and uses one pass at
					// alpha 200.
					if ((renderDstRatio_ + renderSrcRatio_) == 255)
					{
						buffer[count++].Init(this, renderOperator_, renderSrcRatio_, renderDstRatio_, 255, renderSrcRatio_, colors);
					}
					else
					{
						// Example: a pure add of (255, 255) skips the destination pass and returns
						// only the source pass.
						int size = 0;
						if (renderDstRatio_ < 255)
						{
							size++;
						}
						if (renderSrcRatio_ > 0)
						{
							size++;
						}
						if (alphaType == 3 && !IsRenderGUIMode())
						{
							size *= 2;
						}
						buffer = GetRenderPass_Buffer[size];
						if (renderDstRatio_ < 255)
						{
							buffer[count++].Init(this, renderOperator_, 0, renderDstRatio_, 255, 255 - renderDstRatio_, colors);
						}
						if (renderSrcRatio_ > 0)
						{
							buffer[count++].Init(this, renderOperator_, renderSrcRatio_, 255, 255, renderSrcRatio_, colors);
						}
					}
				}
				else
				{
					buffer[count++].Init(this, -1, 255, 255, renderSrcRatio_, 255, colors);
				}
				if (alphaType == 3)
				{
					if (IsRenderGUIMode() == false)
					{
						for (int i = 0; i < count; i++)
						{
							buffer[i].opaqueTransOrder_ = 1;
							buffer[count + i].Copy(buffer[i]);
							buffer[count + i].opaqueTransOrder_ = 2;
						}
					}
					else
					{
						buffer[0].opaqueTransOrder_ = 2;
					}
				}
			}
			return buffer;
		}

		public bool IsGUI()
		{
			return isGUI_;
		}

		/// <summary>
		/// True for GUI graphics outside BeginGLRender; only then do draws use immediate GL and GUI
		/// calls.
		/// </summary>
		internal bool IsRenderGUIMode()
		{
			return isGUI_ && glRender_ == false;
		}

		public MeshManager GetMeshManager()
		{
			return meshManList_[meshId_];
		}

		public MeshManager GetMeshManager(int id)
		{
			return meshManList_[id];
		}

		#region 簡易整形関連

		public static void SetAutoTextLayout(bool enable)
		{
			autoTextLayout_ = enable;
		}

		public static bool IsAutoTextLayout()
		{
			return autoTextLayout_;
		}

		/// <summary>
		/// Graphics.drawString で レイアウトを自動実行するフラグの設定を退避<br>
		/// </summary>
		internal static void PushAutoTextLayout(bool enable)
		{
			// Pushes a per-thread value that PeekAutoTextLayout returns until it is popped.
			if (autoTextLayoutStack_ == null)
			{
				autoTextLayoutStack_ = new List<bool>();
			}
			if (autoTextLayoutCount_ >= autoTextLayoutStack_.Count)
			{
				autoTextLayoutStack_.Add(false);
			}
			autoTextLayoutStack_[autoTextLayoutCount_] = enable;
			autoTextLayoutCount_++;
		}

		/// <summary>
		/// Returns the popped value, or the global default when nothing is stacked.
		/// </summary>
		internal static bool PopAutoTextLayout()
		{
			if (autoTextLayoutCount_ <= 0 || autoTextLayoutStack_ == null)
			{
				return autoTextLayout_;
			}
			autoTextLayoutCount_--;
			return autoTextLayoutStack_[autoTextLayoutCount_];
		}

		/// <summary>
		/// PushAutoTextLayout で退避された最後の値を、スタックを減らさずに返却<br>
		/// </summary>
		internal static bool PeekAutoTextLayout()
		{
			// DrawString and DrawStringBold read this value to decide whether tagged text goes
			// through TextLayout.
			if (autoTextLayoutCount_ <= 0 || autoTextLayoutStack_ == null)
			{
				return autoTextLayout_;
			}
			return autoTextLayoutStack_[autoTextLayoutCount_ - 1];
		}

		#endregion

		/// <summary>
		/// Returns false when enabling is refused; the state is then unchanged but has still been
		/// pushed.
		/// </summary>
		public bool PushClipEnable(bool enable)
		{
			PushClipEnable();
			return SetClipEnable(enable);
		}

		public void PushClipEnable()
		{
			if (clipEnableCount_ >= clipEnableStack_.Count)
			{
				clipEnableStack_.Add(true);
			}
			clipEnableStack_[clipEnableCount_] = clipEnable_;
			clipEnableCount_++;
		}

		public void PopClipEnable()
		{
			if (clipEnableCount_ <= 0)
			{
				return;
			}
			bool enable = clipEnableStack_[clipEnableCount_ - 1];
			clipEnableCount_--;
			SetClipEnable(enable);
		}

		/// <summary>
		/// Enabling is refused when the target is a RenderTexture without stencil support. Any
		/// accepted change forces UpdateGLClip to rewrite the stencil.
		/// </summary>
		public bool SetClipEnable(bool enable)
		{
			if (enable && IsStencil() == false)
			{
				return false;
			}
			clipEnable_ = enable;
			isClipRegionGL = false;
			return true;
		}

		public bool IsClipEnable()
		{
			return clipEnable_;
		}

		public void PushOrigin()
		{
			if (originCount_ >= originStack_.Count)
			{
				originStack_.Add(new float[2]);
			}
			float[] origin = originStack_[originCount_];
			origin[0] = originX_;
			origin[1] = originY_;
			originCount_++;
		}

		/// <summary>
		/// With concat the new origin is relative to the current one: origin (10, 10) pushed with
		/// (5, 0, true) becomes (15, 10).
		/// </summary>
		public void PushOrigin(float x, float y, bool concat = false)
		{
			if (originCount_ >= originStack_.Count)
			{
				originStack_.Add(new float[2]);
			}
			float[] origin = originStack_[originCount_];
			origin[0] = originX_;
			origin[1] = originY_;
			originCount_++;
			if (concat)
			{
				x += originX_;
				y += originY_;
			}
			SetOrigin(x, y);
		}

		public void PopOrigin()
		{
			if (originCount_ <= 0)
			{
				return;
			}
			float[] originBuffer = originStack_[originCount_ - 1];
			originCount_--;
			SetOrigin(originBuffer[0], originBuffer[1]);
		}

		/// <summary>
		/// When a local matrix or coordination is active, moves the draw position into the
		/// transform and sets x and y to 0. Without local coordination, the position is
		/// pre-translated into the world matrix. Inside one, the coordination translation is
		/// pre-concatenated and the position is pushed as a new local level. Otherwise it returns
		/// false and changes nothing. EndRenderMatrix undoes the move and does nothing when no
		/// world matrix is saved.
		/// </summary>
		private bool BeginRenderMatrix(ref float x, ref float y)
		{
			if (CheckLocalMatrix() == false)
			{
				return false;
			}
			if (backupWorldMatrixCount_ >= backupWorldMatrix_.Count)
			{
				backupWorldMatrix_.Add(new Matrix());
			}
			backupWorldMatrix_[backupWorldMatrixCount_].Set(worldMatrix_);
			backupWorldMatrixCount_++;
			if (localCoordinateCount_ == 0)
			{
				worldMatrix_.PreTranslate(x, y);
				UpdateScreenMatrix();
			}
			else
			{
				worldMatrix_.PreConcat(localCoordinateMatrix_);
				PushMatrix(Matrix.TranslateTemporary(x, y));
			}
			x = y = 0;
			return true;
		}

		/// <summary>
		/// Int overload with the same steps.
		/// </summary>
		private bool BeginRenderMatrix(ref int x, ref int y)
		{
			if (CheckLocalMatrix() == false)
			{
				return false;
			}
			if (backupWorldMatrixCount_ >= backupWorldMatrix_.Count)
			{
				backupWorldMatrix_.Add(new Matrix());
			}
			backupWorldMatrix_[backupWorldMatrixCount_].Set(worldMatrix_);
			backupWorldMatrixCount_++;
			if (localCoordinateCount_ == 0)
			{
				worldMatrix_.PreTranslate(x, y);
				UpdateScreenMatrix();
			}
			else
			{
				worldMatrix_.PreConcat(localCoordinateMatrix_);
				PushMatrix(Matrix.TranslateTemporary(x, y));
			}
			x = y = 0;
			return true;
		}

		/// <summary>
		/// Restores the saved world matrix, and pops the level that was pushed under local
		/// coordination.
		/// </summary>
		private void EndRenderMatrix()
		{
			if (backupWorldMatrixCount_ <= 0)
			{
				return;
			}
			worldMatrix_.Set(backupWorldMatrix_[backupWorldMatrixCount_ - 1]);
			backupWorldMatrixCount_--;
			if (localCoordinateCount_ == 0)
			{
				UpdateScreenMatrix();
			}
			else
			{
				PopMatrix();
			}
		}

		/// <summary>
		/// Opens a coordination at position (0, 0).
		/// </summary>
		public void BeginLocalCoordination()
		{
			int x = 0;
			int y = 0;
			BeginLocalCoordination(ref x, ref y);
		}

		/// <summary>
		/// Takes effect only while a local matrix or coordination is already active. The first
		/// level becomes localCoordinateMatrix_, and deeper levels are pushed as matrices. x and y
		/// are then zeroed for the caller.
		/// </summary>
		public void BeginLocalCoordination(ref float x, ref float y)
		{
			if (CheckLocalMatrix() == false)
			{
				return;
			}
			localCoordinateCount_++;
			if (localCoordinateCount_ == 1)
			{
				localCoordinateMatrix_.Set(Matrix.TranslateTemporary(x, y));
				UpdateScreenMatrix();
			}
			else
			{
				PushMatrix(Matrix.TranslateTemporary(x, y));
			}
			x = y = 0;
		}

		/// <summary>
		/// Int overload that first refreshes the stencil clip and, at the first level, does not
		/// call UpdateScreenMatrix.
		/// </summary>
		public void BeginLocalCoordination(ref int x, ref int y)
		{
			if (CheckLocalMatrix() == false)
			{
				return;
			}
			UpdateGLClip();
			localCoordinateCount_++;
			if (localCoordinateCount_ == 1)
			{
				localCoordinateMatrix_.Set(Matrix.TranslateTemporary(x, y));
			}
			else
			{
				PushMatrix(Matrix.TranslateTemporary(x, y));
			}
			x = y = 0;
		}

		/// <summary>
		/// Leaving the first level only lowers the count; deeper levels pop their matrix.
		/// </summary>
		public void EndLocalCoordination()
		{
			localCoordinateCount_--;
			if (localCoordinateCount_ <= 0)
			{
				localCoordinateCount_ = 0;
			}
			else
			{
				PopMatrix();
			}
		}

		public int StringWidth(string text)
		{
			return font_.StringWidth(null, text);
		}

		public int StringWidth(TextFormat lf, string text)
		{
			return font_.StringWidth(lf, text);
		}

		public float StringWidthF(string text)
		{
			return font_.StringWidthF(null, text);
		}

		public float StringWidthF(TextFormat lf, string text)
		{
			return font_.StringWidthF(lf, text);
		}

		/// <summary>
		/// 描画先の RenderTexture がステンシルに対応しているか<br>
		/// </summary>
		public bool IsStencil()
		{
			// Screen and plain texture targets count as stencil-capable; a RenderTexture is
			// checked through RenderTexture.SupportsStencil.
			if (render_ == null)
			{
				return true;
			}
			if (render_.GetImage() is UnityEngine.RenderTexture)
			{
				return UnityEngine.RenderTexture.SupportsStencil((UnityEngine.RenderTexture) render_.GetImage());
			}
			return true;
		}

		/// <summary>
		/// Image targets report Offscreen's depth bits; the screen reports the static DepthBits.
		/// </summary>
		public int GetDepthBits()
		{
			if (render_ != null)
			{
				return Offscreen.GetDepthBits();
			}
			return DepthBits;
		}

		public static Graphics GetCurrent()
		{
			return current_;
		}

		/// <summary>
		/// The render queue is a plain value here; _drawBitmap and DrawPolygons add image offsets
		/// to it.
		/// </summary>
		public void SetRenderQueue(int queue)
		{
			renderQueue_ = queue;
		}

		public int GetRenderQueue()
		{
			return renderQueue_;
		}

		public void PushRenderQueue()
		{
			if (renderQueueCount_ >= renderQueueStack_.Count)
			{
				renderQueueStack_.Add(0);
			}
			renderQueueStack_[renderQueueCount_] = renderQueue_;
			renderQueueCount_++;
		}

		public void PushRenderQueue(int queue)
		{
			PushRenderQueue();
			SetRenderQueue(queue);
		}

		public void PopRenderQueue()
		{
			if (renderQueueCount_ <= 0)
			{
				return;
			}
			SetRenderQueue(renderQueueStack_[renderQueueCount_ - 1]);
			renderQueueCount_--;
		}

		public void SetCameraDepth(int depth)
		{
			cameraDepth_ = depth;
		}

		/// <summary>
		/// Starts mesh batching for GUI graphics; other graphics ignore the call. A nested call
		/// flushes what is already batched and raises the depth, while the first call begins every
		/// mesh manager and clears queued text. Each call pushes the clip enable state, which
		/// EndGLRender pops.
		/// </summary>
		public void BeginGLRender(bool clipEnable = true)
		{
			if (offscreen_ != null || isGUI_ == false)
			{
				return;
			}
			if (glRender_)
			{
				FlushGLRender(false);
			}
			else
			{
				foreach (MeshManager mesh in meshManList_)
				{
					if (mesh != null)
					{
						mesh.BeginMesh();
					}
				}
				glTextCount_ = 0;
				glRender_ = true;
			}
			glRenderCount_++;
			glMatrix_ = Matrix4x4.identity;
			renderCache_.Reset();
			PushClipEnable(clipEnable);
		}

		/// <summary>
		/// Pops the clip enable state and, on the outermost call or when forced, flushes and
		/// returns to immediate drawing.
		/// </summary>
		public void EndGLRender(bool force = false)
		{
			if (offscreen_ != null || glRender_ == false || isGUI_ == false)
			{
				return;
			}
			PopClipEnable();
			glRenderCount_--;
			if (glRenderCount_ <= 0 || force)
			{
				FlushGLRender(false);
				glRenderCount_ = 0;
				glRender_ = false;
			}
			renderCache_.Reset();
		}

		/// <summary>
		/// Renders every mesh manager, draws queued GUI text over the meshes, clears depth and
		/// restarts the meshes. The camera depth shifts z in integer math: depth 30000 gives 30000
		/// * -100 / 1500000 = -2, while magnitudes under 15000 give 0. With meshOnly set, queued
		/// text waits for a later flush.
		/// </summary>
		public void FlushGLRender(bool meshOnly = false)
		{
			if (offscreen_ != null || glRender_ == false || isGUI_ == false)
			{
				return;
			}
			int floatCamera = cameraDepth_ * -100 / 1500000;
			Matrix4x4 trans = Matrix4x4.TRS(new Vector3(0, 0, floatCamera), Quaternion.identity, new Vector3(1, 1, 1));
			foreach (MeshManager mesh in meshManList_)
			{
				if (mesh == null)
				{
					continue;
				}
				mesh.EndMesh();
				mesh.RenderMesh(glMatrix_ * trans);
			}
			if (meshOnly == false && glTextCount_ > 0)
			{
				// Each queued label is drawn with its own clip group and style; the live style and
				// clip are restored afterwards.
				Rectangle bakaRegion = clipRegion_;
				UnityEngine.Font bakaFont = guiStyle_.font;
				FontStyle bakaStyle = guiStyle_.fontStyle;
				int bakaSize = guiStyle_.fontSize;
				Color bakaColor = guiStyle_.normal.textColor;
				for (int i = 0; i < glTextCount_; i++)
				{
					GLText gl = glTextList_[i];
					clipRegion_ = gl.IsClip ? gl.Clip : null;
					UpdateGUIGroup();
					guiStyle_.font = gl.Font;
					guiStyle_.fontStyle = gl.Style;
					guiStyle_.fontSize = gl.Size;
					guiStyle_.normal.textColor = gl.Color;
					UnityEngine.GUI.Label(gl.Position, gl.Text, guiStyle_);
					if (Log.IsLoggingDrawCall)
					{
						Log.AddLogDrawCall("* DrawString", 1);
					}
				}
				glTextCount_ = 0;
				guiStyle_.font = bakaFont;
				guiStyle_.fontStyle = bakaStyle;
				guiStyle_.fontSize = bakaSize;
				guiStyle_.normal.textColor = bakaColor;
				clipRegion_ = bakaRegion;
				UpdateGUIGroup();
			}
			GLClear(true, false, false);
			foreach (MeshManager mesh in meshManList_)
			{
				if (mesh != null)
				{
					mesh.BeginMesh();
				}
			}
		}

		public bool IsGLRender()
		{
			return glRender_;
		}

		public void SetGLMatrix(Matrix4x4 matrix)
		{
			glMatrix_ = matrix;
		}

		public static void SetRenderCache(bool enable)
		{
			renderCacheEnable_ = enable;
		}

		public static bool IsRenderCache()
		{
			return renderCacheEnable_;
		}

		/// <summary>
		/// 深度・色・ステンシルのバッファをクリアします。<br>
		/// </summary>
		public void GLClear(bool clearDepth, bool clearColor, bool clearStencil, int color = -1)
		{
			// Fills the target with a material that clears the selected buffers; color -1 means
			// opaque black. GUI graphics draw a pixel-space quad at z -100. Others draw a mesh at
			// z 1499901, built once at the first target size, whose vertex colors are replaced
			// when clearColor is set and the color differs.
			MaterialManager mm = MaterialManager.GetInstance();
			Material material = mm.GetMaterial(this, clearDepth, clearColor, clearStencil);
			int width = UnityEngine.Screen.width;
			int height = UnityEngine.Screen.height;
			if (render_ != null)
			{
				width = render_.GetWidth();
				height = render_.GetHeight();
			}
			else if (camera_ != null)
			{
				width = camera_.pixelWidth;
				height = camera_.pixelHeight;
			}
			if (color == -1)
			{
				color = GetColorOfRGB(0, 0, 0, 255);
			}
			Color clear = ArgbToColor(color);
			float z = isGUI_ ? -100 : 1499901;
			if (isGUI_)
			{
				GL.PushMatrix();
				GL.LoadPixelMatrix();
				GL.Viewport(new Rect(0, 0, width, height));
				material.SetPass(0);
				GL.Begin(GL.QUADS);
				GL.Color(clear);
				GL.Vertex3(0, height, z);
				GL.Color(clear);
				GL.Vertex3(width, height, z);
				GL.Color(clear);
				GL.Vertex3(width, 0, z);
				GL.Color(clear);
				GL.Vertex3(0, 0, z);
				GL.End();
				GL.PopMatrix();
				if (Log.IsLoggingDrawCall)
				{
					Log.AddLogDrawCall("* GLClear", 1);
				}
			}
			else
			{
				material.SetPass(0);
				if (clearMesh_ == null)
				{
					clearMesh_ = new UnityEngine.Mesh();
					clearMesh_.Clear();
					clearMesh_.vertices = new Vector3[] { new Vector3(0, 0, z), new Vector3(width, 0, z), new Vector3(width, height, z), new Vector3(0, height, z) };
					clearMesh_.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
				}
				if (clearColor)
				{
					if (clearMesh_.colors == null || clearMesh_.colors.Length == 0 || clearMesh_.colors[0] != clear)
					{
						clearMesh_.colors = new Color[] { clear, clear, clear, clear };
					}
				}
				UnityEngine.Graphics.DrawMeshNow(clearMesh_, Matrix4x4.identity);
				if (Log.IsLoggingDrawCall)
				{
					Log.AddLogDrawCall(material, 1);
				}
			}
		}

		/// <summary>
		/// The rectangle is in the same coordinates as the destination in _drawImage, before the
		/// transform.
		/// </summary>
		public void SetImageClip(float x, float y, float width, float height)
		{
			imageClip_[0] = x;
			imageClip_[1] = y;
			imageClip_[2] = width;
			imageClip_[3] = height;
		}

		public void PushImageClip()
		{
			if (imageClipCount_ >= imageClipStack_.Count)
			{
				imageClipStack_.Add(new float[4]);
			}
			float[] clip = imageClipStack_[imageClipCount_];
			clip[0] = imageClip_[0];
			clip[1] = imageClip_[1];
			clip[2] = imageClip_[2];
			clip[3] = imageClip_[3];
			imageClipCount_++;
		}

		public void PushImageClip(float x, float y, float width, float height)
		{
			PushImageClip();
			SetImageClip(x, y, width, height);
		}

		public void PopImageClip()
		{
			if (imageClipCount_ <= 0)
			{
				return;
			}
			float[] clip = imageClipStack_[imageClipCount_ - 1];
			imageClipCount_--;
			SetImageClip(clip[0], clip[1], clip[2], clip[3]);
		}

		/// <summary>
		/// Returns null when the clip is disabled, otherwise the live array.
		/// </summary>
		public float[] GetImageClip()
		{
			if (float.IsNaN(imageClip_[0]))
			{
				return null;
			}
			return imageClip_;
		}

		public void ClearImageClip()
		{
			imageClip_[0] = float.NaN;
			imageClip_[1] = float.NaN;
			imageClip_[2] = float.NaN;
			imageClip_[3] = float.NaN;
		}

		public static void SetOutlineWidth(float width)
		{
			outlineWidth_ = width;
		}

		public static void SetOutlineQuality(int quality)
		{
			outlineQuality_ = quality;
		}

		public static float GetOutlineWidth()
		{
			return outlineWidth_;
		}

		public static int GetOutlineQuality()
		{
			return outlineQuality_;
		}

		/// <summary>
		/// Selects a mesh manager and grows the list as needed. A new manager is built from manager
		/// 0 and begun at once so it can accept geometry.
		/// </summary>
		public void SetCurrentMeshManager(int id)
		{
			meshId_ = id;
			if (meshId_ >= meshManList_.Length)
			{
				MeshManager[] managerList = new MeshManager[meshId_ + 1];
				System.Array.Copy(meshManList_, managerList, meshManList_.Length);
				meshManList_ = managerList;
			}
			if (meshManList_[id] == null)
			{
				meshManList_[id] = new MeshManager(meshManList_[0]);
				meshManList_[id].BeginMesh();
			}
		}


		#region State Stack の活用

		/// <summary>
		/// Records every stack depth except the depth offset and font texture stacks. EndState pops
		/// each stack back to these depths, including pushes that were never popped.
		/// </summary>
		public void BeginState()
		{
			if (stackStateCount_ >= stackState_.Count)
			{
				stackState_.Add(new StackState());
			}
			StackState state = stackState_[stackStateCount_];
			state.Clip = clipCount_;
			state.Font = fontCount_;
			state.RenderMode = renderModeCount_;
			state.Matrix = localMatrixIndex_;
			state.BlendMode = blendModeCount_;
			state.ClipEnable = clipEnableCount_;
			state.Origin = originCount_;
			state.RenderQueue = renderQueueCount_;
			state.ImageClip = imageClipCount_;
			stackStateCount_++;
		}

		/// <summary>
		/// Pops run in a fixed order, clip first and image clip last.
		/// </summary>
		public void EndState()
		{
			if (stackStateCount_ <= 0)
			{
				return;
			}
			stackStateCount_--;
			StackState state = stackState_[stackStateCount_];
			while (state.Clip < clipCount_)
			{
				PopClip();
			}
			while (state.Font < fontCount_)
			{
				PopFont();
			}
			while (state.RenderMode < renderModeCount_)
			{
				PopRenderMode();
			}
			while (state.Matrix < localMatrixIndex_)
			{
				PopMatrix();
			}
			while (state.BlendMode < blendModeCount_)
			{
				PopBlendMode();
			}
			while (state.ClipEnable < clipEnableCount_)
			{
				PopClipEnable();
			}
			while (state.Origin < originCount_)
			{
				PopOrigin();
			}
			while (state.RenderQueue < renderQueueCount_)
			{
				PopRenderQueue();
			}
			while (state.ImageClip < imageClipCount_)
			{
				PopImageClip();
			}
		}

		#endregion

		public static void SetLineSpace(int lineSpace)
		{
			lineSpacing_ = lineSpace;
		}

		public static int GetLineSpace()
		{
			return lineSpacing_;
		}

		public static void SetImageExpand(float expand = 0.2f)
		{
			imageExpand_ = expand;
		}

		/// <summary>
		/// Makes a new record current on the active mesh manager and keeps it in the manager's
		/// list.
		/// </summary>
		public void BeginMeshRecord()
		{
			MeshManager manager = GetMeshManager();
			manager.meshRecordList_.Add(manager.meshRecord_ = new MeshRecord());
		}

		/// <summary>
		/// Detaches and returns the current record; it stays in the manager's list.
		/// </summary>
		public MeshRecord EndMeshRecord()
		{
			MeshManager manager = GetMeshManager();
			MeshRecord record = manager.meshRecord_;
			manager.meshRecord_ = null;
			return record;
		}

		/// <summary>
		/// Adds the rectangle as a mask to every balloon task of the target image.
		/// </summary>
		public void MaskBalloon(int x, int y, int width, int height)
		{
			if (render_ != null)
			{
				foreach (Image.BalloonRenderTask task in render_.balloonRenderTasks_)
				{
					task.Balloon.AddMask(x, y, width, height);
				}
			}
		}

		/// <summary>
		/// Depth is (offset + depth) * depthScale_, truncated: offset 1.5, depth 2 and scale 100
		/// give 350.
		/// </summary>
		public void SetDepth(float depth)
		{
			MeshManager manager = GetMeshManager();
			manager.SetDepth((int)((depthOffset_ + depth) * depthScale_), false);
		}

		/// <summary>
		/// Sets the offset and applies it directly as the depth.
		/// </summary>
		public void SetDepthOffset(float offset)
		{
			depthOffset_ = offset;
			MeshManager manager = GetMeshManager();
			manager.SetDepth((int)(depthOffset_ * depthScale_), false);
		}

		public float GetDepthOffset()
		{
			return depthOffset_;
		}

		public void PushDepthOffset()
		{
			if (depthOffsetCount_ >= depthOffsetStack_.Count)
			{
				depthOffsetStack_.Add(0f);
			}
			depthOffsetStack_[depthOffsetCount_] = depthOffset_;
			depthOffsetCount_++;
		}

		/// <summary>
		/// Saves the current offset, adds the given one to it, then applies the result.
		/// </summary>
		public void PushDepthOffset(float offset)
		{
			PushDepthOffset();
			depthOffset_ = depthOffset_ + offset;
			MeshManager manager = GetMeshManager();
			manager.SetDepth((int)(depthOffset_ * depthScale_), false);
		}

		/// <summary>
		/// Restores the value only; the mesh manager keeps its depth until the next SetDepth or
		/// SetDepthOffset.
		/// </summary>
		public void PopDepthOffset()
		{
			if (depthOffsetCount_ <= 0)
			{
				return;
			}
			depthOffsetCount_--;
			depthOffset_ = depthOffsetStack_[depthOffsetCount_];
		}

		public void SetDepthScale(float scale = 100f)
		{
			depthScale_ = scale;
		}

		/// <summary>
		/// Snapshot of a GUI label queued during GL batching. The clip is copied by value, so later
		/// clip changes do not affect it.
		/// </summary>
		private class GLText
		{
			public Rect Position;

			public string Text;

			public UnityEngine.Font Font;

			public int Size;

			public FontStyle Style;

			public Color Color;

			public bool IsClip;

			public Rectangle Clip = new Rectangle();

			public void Init(Rect pos, string text, GUIStyle style, Rectangle clip)
			{
				Position = pos;
				Text = text;
				Font = style.font;
				Size = style.fontSize;
				Style = style.fontStyle;
				Color = style.normal.textColor;
				IsClip = clip != null;
				if (clip != null)
				{
					Clip.left = clip.left;
					Clip.top = clip.top;
					Clip.bottom = clip.bottom;
					Clip.right = clip.right;
				}
			}
		}

		/// <summary>
		/// Stack depths captured by BeginState.
		/// </summary>
		private class StackState
		{
			public int Clip;

			public int Font;

			public int RenderMode;

			public int Matrix;

			public int BlendMode;

			public int ClipEnable;

			public int Origin;

			public int RenderQueue;

			public int ImageClip;
		}

		/// <summary>
		/// One drawing pass. Begin or BeginShape pushes the pass's render mode, may suspend color
		/// blending, and returns tinted colors; End undoes the pushes, so every Begin must be
		/// paired with End. Result arrays are shared per color count across all passes.
		/// </summary>
		protected class RenderPass
		{
			private Graphics g_;

			public int RenderOperator;

			public int RenderSrcRatio;

			public int RenderDstRatio;

			public Color[] Colors;

			public Material Material;

			public int opaqueTransOrder_;

			private bool pushBlendColor_;

			private int colorRatio_;

			private int alphaRatio_;

			private Color[] resultColors_;

			private Color[] OneColors = new Color[1];

			private static Dictionary<int, Color[]> ResultColors = new Dictionary<int, Color[]>();

			private static Color[] DefaultColors = new Color[]{Color.white};

			public RenderPass()
			{
			}

			public void Init(Graphics g, Material material, Color color)
			{
				OneColors[0] = color;
				Init(g, material, OneColors);
			}

			/// <summary>
			/// Material pass: no render mode is pushed, and colors pass through at full ratio.
			/// </summary>
			public void Init(Graphics g, Material material, params Color[] colors)
			{
				g_ = g;
				RenderOperator = OP_REPL;
				RenderSrcRatio = 255;
				RenderDstRatio = 0;
				pushBlendColor_ = false;
				colorRatio_ = 255;
				alphaRatio_ = 255;
				Material = material;
				opaqueTransOrder_ = -1;
				// A single color is copied into OneColors, so the caller's shared buffer can
				// change afterwards.
				if (colors.Length == 0)
				{
					Colors = DefaultColors;
				}
				else if (colors.Length == 1)
				{
					Colors = OneColors;
					OneColors[0] = colors[0];
				}
				else
				{
					Colors = colors;
				}
				if (ResultColors.TryGetValue(Colors.Length, out resultColors_) == false)
				{
					resultColors_ = ResultColors[Colors.Length] = new Color[Colors.Length];
				}
			}

			public void Init(Graphics g, int renderOperator, int renderSrcRatio, int renderDstRatio, int colorRatio, int alphaRatio, Color color)
			{
				OneColors[0] = color;
				Init(g, renderOperator, renderSrcRatio, renderDstRatio, colorRatio, alphaRatio, OneColors);
			}

			/// <summary>
			/// An operator of -1 means no render mode is pushed.
			/// </summary>
			public void Init(Graphics g, int renderOperator, int renderSrcRatio, int renderDstRatio, int colorRatio, int alphaRatio, params Color[] colors)
			{
				g_ = g;
				RenderOperator = renderOperator;
				RenderSrcRatio = renderSrcRatio;
				RenderDstRatio = renderDstRatio;
				Colors = colors.Length == 0 ? DefaultColors : colors;
				pushBlendColor_ = false;
				colorRatio_ = colorRatio;
				alphaRatio_ = alphaRatio;
				Material = null;
				opaqueTransOrder_ = -1;
				if (colors.Length == 0)
				{
					Colors = DefaultColors;
				}
				else if (colors.Length == 1)
				{
					Colors = OneColors;
					OneColors[0] = colors[0];
				}
				else
				{
					Colors = colors;
				}
				if (ResultColors.TryGetValue(Colors.Length, out resultColors_) == false)
				{
					resultColors_ = ResultColors[Colors.Length] = new Color[Colors.Length];
				}
			}

			/// <summary>
			/// Copies every field, sharing the color arrays.
			/// </summary>
			public void Copy(RenderPass from)
			{
				g_ = from.g_;
				RenderOperator = from.RenderOperator;
				RenderSrcRatio = from.RenderSrcRatio;
				RenderDstRatio = from.RenderDstRatio;
				Colors = from.Colors;
				Material = from.Material;
				opaqueTransOrder_ = from.opaqueTransOrder_;
				pushBlendColor_ = from.pushBlendColor_;
				colorRatio_ = from.colorRatio_;
				alphaRatio_ = from.alphaRatio_;
				resultColors_ = from.resultColors_;
			}

			/// <summary>
			/// GUI mode pushes a pixel matrix. A pass with source 0 and destination below 255 is
			/// the destination pass from GetRenderPass, and BLEND_COLOR is suspended for it.
			/// </summary>
			private void _begin()
			{
				if (g_.IsRenderGUIMode())
				{
					GL.PushMatrix();
					GL.LoadPixelMatrix();
					GL.Viewport(new Rect(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height));
				}
				if (Material == null)
				{
					if (RenderOperator != -1)
					{
						g_.PushRenderMode(RenderOperator, RenderSrcRatio, RenderDstRatio);
					}
					if (RenderSrcRatio == 0 && RenderDstRatio < 255)
					{
						pushBlendColor_ = g_.blendMode_ == Graphics.BLEND_COLOR;
						if (pushBlendColor_)
						{
							g_.PushBlendMode(Graphics.BLEND_NONE);
						}
					}
				}
			}

			/// <summary>
			/// Texture tint: alpha is scaled by alphaRatio_ and rgb by colorRatio_; under
			/// BLEND_LIGHT, rgb is also multiplied by the blend color times its alpha. colorRatio
			/// 128 keeps 128 / 255 of each channel.
			/// </summary>
			public Color[] Begin()
			{
				_begin();
				for (int i = 0; i < resultColors_.Length; i++)
				{
					resultColors_[i].a = Colors[i].a * alphaRatio_ / 255;
					resultColors_[i].r = Colors[i].r * colorRatio_ / 255;
					resultColors_[i].g = Colors[i].g * colorRatio_ / 255;
					resultColors_[i].b = Colors[i].b * colorRatio_ / 255;
					if (g_.blendMode_ == Graphics.BLEND_LIGHT)
					{
						resultColors_[i].r = g_.blendColor_.r * g_.blendColor_.a * resultColors_[i].r;
						resultColors_[i].g = g_.blendColor_.g * g_.blendColor_.a * resultColors_[i].g;
						resultColors_[i].b = g_.blendColor_.b * g_.blendColor_.a * resultColors_[i].b;
					}
				}
				return resultColors_;
			}

			/// <summary>
			/// Shape color: under BLEND_COLOR, rgb first moves toward the blend color by its alpha,
			/// so white under half-alpha red becomes (1, 0.5, 0.5). The ratios and BLEND_LIGHT then
			/// apply as in Begin.
			/// </summary>
			public Color[] BeginShape()
			{
				_begin();
				for (int i = 0; i < resultColors_.Length; i++)
				{
					resultColors_[i] = Colors[i];
					if (g_.blendMode_ == Graphics.BLEND_COLOR)
					{
						resultColors_[i].r = g_.blendColor_.r * g_.blendColor_.a + resultColors_[i].r * (1 - g_.blendColor_.a);
						resultColors_[i].g = g_.blendColor_.g * g_.blendColor_.a + resultColors_[i].g * (1 - g_.blendColor_.a);
						resultColors_[i].b = g_.blendColor_.b * g_.blendColor_.a + resultColors_[i].b * (1 - g_.blendColor_.a);
					}
					resultColors_[i].a = resultColors_[i].a * alphaRatio_ / 255;
					resultColors_[i].r = resultColors_[i].r * colorRatio_ / 255;
					resultColors_[i].g = resultColors_[i].g * colorRatio_ / 255;
					resultColors_[i].b = resultColors_[i].b * colorRatio_ / 255;
					if (g_.blendMode_ == Graphics.BLEND_LIGHT)
					{
						resultColors_[i].r = g_.blendColor_.r * g_.blendColor_.a * resultColors_[i].r;
						resultColors_[i].g = g_.blendColor_.g * g_.blendColor_.a * resultColors_[i].g;
						resultColors_[i].b = g_.blendColor_.b * g_.blendColor_.a * resultColors_[i].b;
					}
				}
				return resultColors_;
			}

			public void End()
			{
				if (g_.IsRenderGUIMode())
				{
					GL.PopMatrix();
				}
				if (Material == null)
				{
					if (RenderOperator != -1)
					{
						g_.PopRenderMode();
					}
					if (pushBlendColor_)
					{
						g_.PopBlendMode();
					}
				}
			}
		}

		/// <summary>
		/// Empty marks whether Meshes and Colors can be reused. Reset only sets Empty, keeping the
		/// stored source window for comparison.
		/// </summary>
		private class RenderCache
		{
			public Image Image;

			public int AlphaType;

			public bool Valid;

			public int Count;

			public float[] Source = new float[4];

			public RectangleF SourceRect = new RectangleF();

			public MeshBuilder[] Meshes = new MeshBuilder[5];

			public Color[] Colors = new Color[5];

			public bool Empty = true;

			public void Reset()
			{
				Empty = true;
			}
		}

		/// <summary>
		/// Cached text image; LastFrame is refreshed on each hit and decides eviction.
		/// </summary>
		private class FontTexture
		{
			public string Text;

			public Image Image;

			public Color Color;

			public int Size;

			public int LastFrame;

			public bool Bold = false;

			public FontTexture(string text, Image image, Color color, int size)
			{
				Text = text;
				Image = image;
				Color = color;
				Size = size;
				LastFrame = IApplication.GetCurrentApp().GetTotalFrames();
			}

			public void Dispose()
			{
				if (Image != null)
				{
					Image.Dispose();
				}
				Image = null;
			}
		}

		/// <summary>
		/// Grayscale copy of one source rectangle of one image.
		/// </summary>
		private class GrayscaleImage
		{
			public Image Source;

			public Image Image;

			public int X;

			public int Y;

			public int Width;

			public int Height;
		}

		public enum Depth
		{
			Front = 0,
			Back = 1,
		}
	}

}
