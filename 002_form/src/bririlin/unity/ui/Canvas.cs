/*
 * Bridges Unity input and display to the application's key, touch and paint model through one
 * lazily created Canvas instance. Each frame, OnInputUpdate turns Unity touches into MotionEvent
 * batches, and DecideKeyState polls the VALID_KEYS table, the mouse and the scroll wheel.
 * DecideKeyState turns the changes it finds into OnKeyDown, OnKeyUp and OnTouchEvent calls, which
 * set bits in Keypad work fields and forward events to the SurfaceManagerBase's surfaces.
 * BeginPaint and EndPaint, or the alter-static pair, bracket a paint pass on a Graphics and are
 * meant to be called in pairs. Shown soft labels, the registered back and menu labels, and
 * disableKeyBits_ decide how back, menu and other keys are routed.
 */
using java.lang;
using java.util;
using bririlin.unity.form;
using bririlin.unity.native;
using bririlin.unity.surface;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using bririlin.unity.system.appli;
using bririlin.unity.util;
using bririlin.unity.component;
using bririlin.unity.graphics;
using bririlin.unity.ad;
using bririlin.common.cfg;
using bririlin.unity.ui;
using Canvas = bririlin.unity.ui.Canvas;
using bririlin.unity.system;

namespace bririlin.unity.ui
{
    /// <summary>
    /// Canvas．
    /// </summary>
    public partial class Canvas
    {
        #region KeyCode
        /// <summary>
        /// Key ids are bit positions. Each public KEY_* mask below is 1 shifted left by its id, and
        /// OnKeyDown and OnKeyUp set or clear that bit in Keypad.keyStateWork_. Ids 12 to 15 are
        /// not assigned to any key.
        /// </summary>
        private const int KEYID_0 = 0;
        private const int KEYID_1 = 1;
        private const int KEYID_2 = 2;
        private const int KEYID_3 = 3;
        private const int KEYID_4 = 4;
        private const int KEYID_5 = 5;
        private const int KEYID_6 = 6;
        private const int KEYID_7 = 7;
        private const int KEYID_8 = 8;
        private const int KEYID_9 = 9;
        private const int KEYID_ASTERISK = 10;
        private const int KEYID_POUND = 11;
        private const int KEYID_LEFT = 16;
        private const int KEYID_UP = 17;
        private const int KEYID_RIGHT = 18;
        private const int KEYID_DOWN = 19;
        private const int KEYID_SELECT = 20;
        private const int KEYID_SOFT1 = 21;
        private const int KEYID_SOFT2 = 22;
        private const int KEYID_SOFT3 = 23;
        private const int KEYID_SOFT4 = 24;
        private const int KEYID_USER1 = 25;
        private const int KEYID_USER2 = 26;
        private const int KEYID_USER3 = 27;
        private const int KEYID_USER4 = 28;
        private const int KEYID_USER5 = 29;
        private const int KEYID_USER6 = 30;
        /// <summary>
        /// Id 31 makes KEY_B_BACK equal to 1 &lt;&lt; 31, which in a 32-bit int is the sign bit, so
        /// that mask is negative (-2147483648).
        /// </summary>
        private const int KEYID_B_BACK = 31;
        /// <summary>
        /// Rows of Unity key codes that count as one key; a row is held when any of its codes is
        /// held. The row index only lines up with onValidKeys_, not with the KEYID_* values,
        /// because the key id is taken from GetKeyID on the row's first code.
        /// </summary>
        private static KeyCode[/*key id*/][/*key code*/] VALID_KEYS;
        /// <summary>
        /// Held state of each VALID_KEYS row from the previous DecideKeyState pass, used to detect
        /// press and release edges. Init sizes it after the Shift rows have been appended.
        /// </summary>
        private static bool[] onValidKeys_;

        /// <summary>
        /// Eight axis slots indexing onAxisKeys_; AXIS_MAX is AXIS_SUB_LEFT + 1, that is 8, the
        /// array's length.
        /// </summary>
        private const int AXIS_0_UP = 0;
        private const int AXIS_0_RIGHT = 1;
        private const int AXIS_0_DOWN = 2;
        private const int AXIS_0_LEFT = 3;
        private const int AXIS_SUB_UP = 4;
        private const int AXIS_SUB_RIGHT = 5;
        private const int AXIS_SUB_DOWN = 6;
        private const int AXIS_SUB_LEFT = 7;
        private static bool[] onAxisKeys_ = new bool[8];
        private const int AXIS_MAX = AXIS_SUB_LEFT + 1;
        #endregion

        public const int KEY_LEFT = 1 << KEYID_LEFT;
        public const int KEY_RIGHT = 1 << KEYID_RIGHT;
        public const int KEY_UP = 1 << KEYID_UP;
        public const int KEY_DOWN = 1 << KEYID_DOWN;
        public const int KEY_SELECT = 1 << KEYID_SELECT;
        public const int KEY_0 = 1 << KEYID_0;
        public const int KEY_1 = 1 << KEYID_1;
        public const int KEY_2 = 1 << KEYID_2;
        public const int KEY_3 = 1 << KEYID_3;
        public const int KEY_4 = 1 << KEYID_4;
        public const int KEY_5 = 1 << KEYID_5;
        public const int KEY_6 = 1 << KEYID_6;
        public const int KEY_7 = 1 << KEYID_7;
        public const int KEY_8 = 1 << KEYID_8;
        public const int KEY_9 = 1 << KEYID_9;
        public const int KEY_POUND = 1 << KEYID_POUND;
        public const int KEY_ASTERISK = 1 << KEYID_ASTERISK;
        public const int KEY_SOFT1 = 1 << KEYID_SOFT1;
        public const int KEY_SOFT2 = 1 << KEYID_SOFT2;
        public const int KEY_SOFT3 = 1 << KEYID_SOFT3;
        public const int KEY_SOFT4 = 1 << KEYID_SOFT4;
        public const int KEY_USER1 = 1 << KEYID_USER1;
        public const int KEY_USER2 = 1 << KEYID_USER2;
        public const int KEY_USER3 = 1 << KEYID_USER3;
        public const int KEY_USER4 = 1 << KEYID_USER4;
        public const int KEY_USER5 = 1 << KEYID_USER5;
        public const int KEY_USER6 = 1 << KEYID_USER6;
        public const int KEY_B_BACK = 1 << KEYID_B_BACK;
        public const int KEY_BACK = 32769;

        public const int OP_REPL = 0;
        public const int OP_ADD = 1;
        public const int OP_SUB = 2;

        public const int SOFT_KEY_1 = 0;
        public const int SOFT_KEY_2 = 1;
        public const int SOFT_KEY_3 = 2;
        public const int SOFT_KEY_4 = 3;

        private const string MOUSE_SCROLLWHEEL = "Mouse ScrollWheel";

        public const int TIMER_EXPIRED_EVENT = 0;
        public const int RESUME_VM_EVENT = 1;
        public const int KEY_RELEASED_EVENT = 2;
        public const int KEY_PRESSED_EVENT = 3;

        /// <summary>
        /// -1 means not set. IsGetStatusBarPosition reports whether statusBarPosition_ holds
        /// another value, while GetStatusBarPosition ignores the field and asks the plugin
        /// directly.
        /// </summary>
        protected int statusBar_ = -1;
        protected int statusBarPosition_ = -1;

        protected Graphics graphics_;
        protected int background_;
        internal Font defaultFont_;
        //サーフェスの描画に必要
        protected SurfaceManagerBase surfaceManager_;

        protected AdMobView admobView_;
        private bool updateAdMobViewRun_;
        // キーの有効フラグ
        protected int disableKeyBits_;
        /// <summary>
        /// Keyed by finger id: last raw Unity position x, y and last computed delta dx, dy. A Began
        /// touch replaces the entry with zeros, and Ended or Canceled removes it.
        /// </summary>
        protected Dictionary<int, float[]> onTouchPointer_ = new Dictionary<int, float[]>();
        protected bool onTouchPinch_;
        /// <summary>
        /// Set by ClearKeyBuffer. While it is true, OnInputUpdate drops all touches, and
        /// DecideKeyState clears it only once Input.touchCount reaches 0, so fingers already down
        /// at clearing time produce no further events.
        /// </summary>
        protected bool invalidTouch_;
        protected UnityEngine.Vector3 onMousePosition_;
        protected UnityEngine.Vector3 onMouseBeginPosition_;
        /// <summary>
        /// -1 while the left mouse button is up and 0 while it is held. DecideKeyState compares
        /// against it so that each click yields a single press and a single release.
        /// </summary>
        protected int onMouseButton_ = -1;
        /// <summary>
        /// Right-button state from the previous poll; its edges are reported as Keypad4 key down
        /// and up.
        /// </summary>
        protected bool onMouseRight_; // 右クリック
        /// <summary>
        /// True while scroll-wheel input is being reported as a two-pointer pinch.
        /// onMousePinchPointer_ holds x0, y0, x1, y1, and onMousePinchTime_ holds the millisecond
        /// time of the last wheel tick.
        /// </summary>
        protected bool onMousePinch_;
        protected float[] onMousePinchPointer_;
        private long onMousePinchTime_;
        /// <summary>
        /// Pending labels written by SetSoftLabel. showSoftLabel_ holds the labels that the getters
        /// and the back and menu routing read, and UpdateSoftLabel copies pending into shown. Slots
        /// 0 and 1 start empty, slots 2 and 3 start null.
        /// </summary>
        protected string[/*4*/] softLabel_ = new string[] { string.Empty, string.Empty, null, null };
        protected string[/*4*/] showSoftLabel_ = new string[] { string.Empty, string.Empty, null, null };
        /// <summary>
        /// Root keypad; it receives the key bits whenever OnKeyDown or OnKeyUp is called without a
        /// keypad list.
        /// </summary>
        protected Keypad keypad_ = new Keypad();
        protected Keypad currentKeypad_;
        /// <summary>
        /// Keypad used by polling, the Check* methods, and KeyDown, KeyUp and KeyClick: the
        /// assigned one, or keypad_ when none is set. Assigning null therefore returns control to
        /// the root keypad.
        /// </summary>
        public Keypad CurrentKeypad
        {
            get { return currentKeypad_ != null ? currentKeypad_ : keypad_; }
            set { currentKeypad_ = value; }
        }
        /// <summary>
        /// Default intervals for CheckKeyRepeat and CheckKeyDouble when no interval is passed; the
        /// setters name their unit frames.
        /// </summary>
        protected int defaultKeyRepeatInterval_ = 10;
        protected int defaultKeyDoubleInterval_ = 4;
        /// <summary>
        /// -1 until Init fills it from QualitySettings.antiAliasing, with 2 used when that value is
        /// 0 or less.
        /// </summary>
        protected int linearFilterQuality_ = -1;
        /// <summary>
        /// Registering lowercases each label and skips duplicates. OnKeyDown compares each entry,
        /// in list order, with the lowercased shown soft labels.
        /// </summary>
        private List<string> backSoftLabels_ = new List<string>(); // バックキーのソフトラベル。小文字
        private List<string> menuSoftLabels_ = new List<string>();
        /// <summary>
        /// Height as a percentage of width. NaN means GetHeight and GetHeight2 return the plugin's
        /// height unchanged.
        /// </summary>
        private float aspectRatio_ = float.NaN;
        private static DisplayMetrics displayMetrics_ = new DisplayMetrics();

        protected bool fullscreen_;
        protected bool fullscreenChanging_;

        /// <summary>
        /// Single shared Canvas, created by GetInstance; the constructor is private.
        /// </summary>
        protected static Canvas instance_ = null;

        // joystick
        private bool joystickKeyReverse_;
        /// <summary>
        /// Threshold for joystickPointer_[2]; GetJoystickPointer returns null below it. Init sets
        /// it to 0.2.
        /// </summary>
        private float joystickPointerAsobi_;
        protected float[/*stickX,stickY,deadzone*/] joystickPointer_;


        private Canvas()
        {
            Init();
        }
        private void Init()
        {
            // The debug and release tables differ only in the Keypad4 row, which in debug also
            // lists both Control keys. Since DecideKeyState reports a row through its first code,
            // holding Control then acts as Keypad4.
            if (Config.DEBUG)
            {
                VALID_KEYS = new KeyCode[][]{
					new KeyCode[] {KeyCode.Keypad0, KeyCode.Alpha0},
					new KeyCode[] {KeyCode.Keypad1, KeyCode.Alpha1},
					new KeyCode[] {KeyCode.Keypad2, KeyCode.Alpha2},
					new KeyCode[] {KeyCode.Keypad3, KeyCode.Alpha3},
					new KeyCode[] {KeyCode.Keypad4, KeyCode.Alpha4, KeyCode.LeftControl, KeyCode.RightControl},
					new KeyCode[] {KeyCode.Keypad5, KeyCode.Alpha5},
					new KeyCode[] {KeyCode.Keypad6, KeyCode.Alpha6},
					new KeyCode[] {KeyCode.Keypad7, KeyCode.Alpha7},
					new KeyCode[] {KeyCode.Keypad8, KeyCode.Alpha8},
					new KeyCode[] {KeyCode.Keypad9, KeyCode.Alpha9},
					new KeyCode[] {KeyCode.Asterisk}, // ASTERISK
					new KeyCode[] {KeyCode.Hash}, // POUND
					new KeyCode[] {KeyCode.KeypadMultiply}, // ASTERISK
					new KeyCode[] {KeyCode.KeypadDivide}, // POUND
					new KeyCode[] {KeyCode.UpArrow, KeyCode.W}, // UP
					new KeyCode[] {KeyCode.RightArrow, KeyCode.D}, // RIGHT
					new KeyCode[] {KeyCode.DownArrow, KeyCode.S}, // DOWN
					new KeyCode[] {KeyCode.LeftArrow, KeyCode.A}, // LEFT
					new KeyCode[] {KeyCode.KeypadEnter, KeyCode.Space, KeyCode.Z, KeyCode.Return}, // SELECT
					new KeyCode[] {KeyCode.Escape}, // BACK
					new KeyCode[] {KeyCode.Home},
					new KeyCode[] {KeyCode.Backspace}, // B_BACK
					new KeyCode[] {KeyCode.M}, // MENU
					new KeyCode[] {KeyCode.F11}, // SOFT3
					new KeyCode[] {KeyCode.F12}, // SOFT4
	            };
            }
            else
            {
                VALID_KEYS = new KeyCode[][]{
					new KeyCode[] {KeyCode.Keypad0, KeyCode.Alpha0},
					new KeyCode[] {KeyCode.Keypad1, KeyCode.Alpha1},
					new KeyCode[] {KeyCode.Keypad2, KeyCode.Alpha2},
					new KeyCode[] {KeyCode.Keypad3, KeyCode.Alpha3},
					new KeyCode[] {KeyCode.Keypad4, KeyCode.Alpha4},
					new KeyCode[] {KeyCode.Keypad5, KeyCode.Alpha5},
					new KeyCode[] {KeyCode.Keypad6, KeyCode.Alpha6},
					new KeyCode[] {KeyCode.Keypad7, KeyCode.Alpha7},
					new KeyCode[] {KeyCode.Keypad8, KeyCode.Alpha8},
					new KeyCode[] {KeyCode.Keypad9, KeyCode.Alpha9},
					new KeyCode[] {KeyCode.Asterisk}, // ASTERISK
					new KeyCode[] {KeyCode.Hash}, // POUND
					new KeyCode[] {KeyCode.KeypadMultiply}, // ASTERISK
					new KeyCode[] {KeyCode.KeypadDivide}, // POUND
					new KeyCode[] {KeyCode.UpArrow, KeyCode.W}, // UP
					new KeyCode[] {KeyCode.RightArrow, KeyCode.D}, // RIGHT
					new KeyCode[] {KeyCode.DownArrow, KeyCode.S}, // DOWN
					new KeyCode[] {KeyCode.LeftArrow, KeyCode.A}, // LEFT
					new KeyCode[] {KeyCode.KeypadEnter, KeyCode.Space, KeyCode.Z, KeyCode.Return}, // SELECT
					new KeyCode[] {KeyCode.Escape}, // BACK
					new KeyCode[] {KeyCode.Home},
					new KeyCode[] {KeyCode.Backspace}, // B_BACK
					new KeyCode[] {KeyCode.M}, // MENU
					new KeyCode[] {KeyCode.F11}, // SOFT3
					new KeyCode[] {KeyCode.F12}, // SOFT4
	            };
            }

            // Outside the editor each Shift key is appended as its own row; GetKeyID maps
            // LeftShift to SOFT1 and RightShift to SOFT2. onValidKeys_ is sized only after this,
            // so every row gets a slot.
            List<KeyCode[]> list = new List<KeyCode[]>(VALID_KEYS);
            if (!Config.UNITY_EDITOR)
            {
                list.Add(new KeyCode[] { KeyCode.LeftShift });
                list.Add(new KeyCode[] { KeyCode.RightShift });
            }
            VALID_KEYS = list.ToArray();
            onValidKeys_ = new bool[VALID_KEYS.Length];

            defaultFont_ = new Font();

            // Default labels that make Escape or Backspace (back list) and M (menu list) act like
            // pressing whichever soft key currently shows them.
            RegistBackSoftLabel("戻る");
            RegistBackSoftLabel("Back");
            RegistMenuSoftLabel("メニュー");
            RegistMenuSoftLabel("ﾒﾆｭｰ");
            RegistMenuSoftLabel("Menu");

            // linearFilterQuality_ starts at -1, so this branch runs on construction. An
            // antiAliasing value of 0 becomes 2.
            if (linearFilterQuality_ == -1)
            {
                linearFilterQuality_ = QualitySettings.antiAliasing;
                if (linearFilterQuality_ <= 0)
                {
                    linearFilterQuality_ = 2;
                }
            }
            // joystickPointer_ starts as three zeros, so GetJoystickPointer returns null until
            // element 2 reaches the threshold.
            SetJoystickAsobi(0.2f);
            joystickPointer_ = new float[3];

            UpdateAdMobView();
            // Depth-buffer probe, deferred through RunOnUpdate. When the plugin reports 24-bit
            // depth support and LOWDEPTH_TEST is off, 24 bits is tried and then checked. Otherwise
            // 16 bits is set for both Offscreen and Graphics.
            IApplication.GetCurrentApp().RunOnUpdate(delegate
            {
                // 16bitバッファを使ったレンダリング過程でソートが参照できなくなったら16bitを上書きで使用。
                bool support = BririlinPlugin.SupportsDepth24();
                if (support && !bririlin.common.cfg.Config.LOWDEPTH_TEST)
                {
                    bririlin.unity.graphics.Offscreen.DepthBits = 24;
                    Graphics.DepthBits = 24;
                    // A 10x10 target gets one row drawn per y from two solid images, red on even
                    // rows and green on odd rows, so neighbouring rows should differ in colour.
                    Image tmpImg = Image.CreateImage(10, 10, Image.Format.RGB24, Image.Filter.Default);
                    Image[] imgs = new Image[2];
                    for (int i = 0; i < imgs.Length; i++)
                    {
                        imgs[i] = Image.CreateImage(tmpImg.GetWidth(), tmpImg.GetHeight(), Image.Format.RGB24, Image.Filter.Default);
                        imgs[i].Clear(i == 0 ? Graphics.GetColorOfRGB(255, 0, 0) : Graphics.GetColorOfRGB(0, 255, 0));
                    }
                    bririlin.unity.graphics.Offscreen.Render(tmpImg, delegate (Graphics g, bririlin.unity.graphics.Offscreen off)
                    {
                        off.Clear(0, 0, 0, 255);
                        for (int i = 0; i < tmpImg.GetHeight(); i++)
                        {
                            g.DrawImage(imgs[i % imgs.Length], 0f, (float)i);
                        }
                        return true;
                    });
                    // Reads the middle column of each row. If any row has the same RGB as the row
                    // above it, the alternating pattern did not come through and depth falls back
                    // to 16 bits. Example: rows red, green, green stop the loop at row 2.
                    UnityEngine.Color prevCol = new UnityEngine.Color();
                    for (int i = 0; i < tmpImg.GetHeight(); i++)
                    {
                        UnityEngine.Color col = tmpImg.GetPixel(tmpImg.GetWidth() / 2, i);
                        if (i != 0)
                        {
                            if (prevCol.r == col.r && prevCol.g == col.g && prevCol.b == col.b)
                            {
                                bririlin.unity.graphics.Offscreen.DepthBits = 16;
                                Graphics.DepthBits = 16;
                                break;
                            }
                        }
                        prevCol = col;
                    }
                    // The probe images are disposed after the read-back, the helper images in
                    // reverse order and then the target.
                    for (int i = imgs.Length - 1; i >= 0; i--)
                    {
                        imgs[i].Dispose();
                    }
                    tmpImg.Dispose();
                }
                else
                {
                    bririlin.unity.graphics.Offscreen.DepthBits = 16;
                    Graphics.DepthBits = 16;
                }
            });
        }

        /// <summary>
        /// The no-argument form creates the instance if needed. GetInstance(false) returns null
        /// before the first creation.
        /// </summary>
        public static Canvas GetInstance()
        {
            return GetInstance(true);
        }
        public static Canvas GetInstance(bool make)
        {
            if (instance_ == null && make)
            {
                instance_ = new Canvas();
            }
            return instance_;
        }

        public void SetDisplayCurrent(IApplication app)
        {
        }

        public Graphics GetGraphicsInstance()
        {
            return graphics_;
        }

        private static Graphics graphicsBuffer_;

        /// <summary>
        /// graphics_ is null outside a pass, so this call goes through the lazy acquisition path of
        /// the overload below.
        /// </summary>
        public Graphics BeginPaint()
        {
            return BeginPaint(graphics_);
        }
        /// <summary>
        /// Starts a paint pass on g. With a null g it returns null if a pass already holds
        /// graphics_; otherwise it adopts the shared static graphicsBuffer_, created once and
        /// re-initialised on each pass. Outside GUI mode it then begins the mesh of meshId, or of
        /// every non-null mesh manager when meshId is -1. Finally it resets render state, applies
        /// the default font and makes g the current Graphics.
        /// </summary>
        internal Graphics BeginPaint(Graphics g, int meshId = -1)
        {
            if (g == null)
            {
                if (graphics_ != null)
                {
                    return null;
                }
                if (graphics_ == null)
                {
                    if (graphicsBuffer_ == null)
                    {
                        graphicsBuffer_ = new Graphics();
                    }
                    graphics_ = graphicsBuffer_; // アプリ側で描画する時。
                    graphics_.Init(null, null);
                }
                g = graphics_;
            }

            if (!g.IsRenderGUIMode())
            {
                if (meshId != -1)
                {
                    if (g.meshManList_[meshId] != null)
                    {
                        g.meshManList_[meshId].BeginMesh();
                    }
                }
                else
                {
                    for (int i = 0; i < g.meshManList_.Length; i++)
                    {
                        if (g.meshManList_[i] != null)
                        {
                            g.meshManList_[i].BeginMesh();
                        }
                    }
                }
            }
            g.ResetRender();
            g.SetFont(defaultFont_);
            // A specific meshId becomes the current mesh manager only outside GUI mode; with -1 no
            // manager is selected here.
            if (!g.IsRenderGUIMode() && meshId != -1)
            {
                g.SetCurrentMeshManager(meshId);
            }

            Graphics.current_ = g; // 通常の描画振り分け用。
            return g;
        }
        /// <summary>
        /// Set by BeginAlterStaticRender and cleared by EndPaint.
        /// </summary>
        internal bool isAlterStaticRendering_;
        /// <summary>
        /// Acquires g the same way as BeginPaint but calls no BeginMesh on the mesh managers. The
        /// pass is closed by EndAlterStaticRender, which calls EndAlterRender on them instead of
        /// EndMesh.
        /// </summary>
        internal Graphics BeginAlterStaticRender(Graphics g, int meshId = -1)
        {
            if (g == null)
            {
                if (graphics_ != null)
                {
                    return null;
                }
                if (graphics_ == null)
                {
                    if (graphicsBuffer_ == null)
                    {
                        graphicsBuffer_ = new Graphics();
                    }
                    graphics_ = graphicsBuffer_; // アプリ側で描画する時。
                    graphics_.Init(null, null);
                }
                g = graphics_;
            }

            g.ResetRender();
            g.SetFont(defaultFont_);
            if (!g.IsRenderGUIMode() && meshId != -1)
            {
                g.SetCurrentMeshManager(meshId);
            }

            isAlterStaticRendering_ = true;
            Graphics.current_ = g; // 通常の描画振り分け用。

            return g;
        }

        public void LockAndUnlock()
        {
        }
        /// <summary>
        /// Ends the pass on graphics_. It has to follow a BeginPaint that left graphics_ set,
        /// because the overload below dereferences g.
        /// </summary>
        public void EndPaint()
        {
            EndPaint(graphics_);
        }
        /// <summary>
        /// Closes a pass. It ends the mesh of meshId, or of every non-null manager, then clears
        /// every group's change flag. It ends GL rendering and, when g is the adopted graphics_,
        /// disposes it and sets graphics_ to null so that the next BeginPaint(null) can start a new
        /// pass.
        /// </summary>
        internal void EndPaint(Graphics g, int meshId = -1)
        {
            if (!g.IsRenderGUIMode())
            {
                if (meshId != -1)
                {
                    if (g.meshManList_[meshId] != null)
                    {
                        g.meshManList_[meshId].EndMesh();
                    }
                }
                else
                {
                    for (int i = 0; i < g.meshManList_.Length; i++)
                    {
                        if (g.meshManList_[i] != null)
                        {
                            g.meshManList_[i].EndMesh();
                        }
                    }
                }
                // 次フレームで作られない描画順位barはchange=trueが残ってしまう。
                foreach (MeshManager mesh in g.meshManList_)
                {
                    foreach (MeshBuilder build in mesh.meshList_.Values)
                    {
                        foreach (MeshBuilder.Layer layer in build.layers.Values)
                        {
                            foreach (MeshBuilder.Group group in layer.groups)
                            {
                                group.change = false;
                            }
                        }
                    }
                }
            }
            g.EndGLRender();

            if (g == graphics_ && graphics_ != null)
            {
                graphics_.Dispose(true);
                graphics_ = null;
            }

            isAlterStaticRendering_ = false;
        }
        /// <summary>
        /// Counterpart of EndPaint for BeginAlterStaticRender. It does the same flag clearing, GL
        /// end and release of graphics_, but calls EndAlterRender on the mesh managers.
        /// </summary>
        internal void EndAlterStaticRender(Graphics g, int meshId = -1)
        {
            if (!g.IsRenderGUIMode())
            {
                if (meshId != -1)
                {
                    if (g.meshManList_[meshId] != null)
                    {
                        g.meshManList_[meshId].EndAlterRender();
                    }
                }
                else
                {
                    for (int i = 0; i < g.meshManList_.Length; i++)
                    {
                        if (g.meshManList_[i] != null)
                        {
                            g.meshManList_[i].EndAlterRender();
                        }
                    }
                }
                // 次フレームで作られない描画順位barはchange=trueが残ってしまう。
                foreach (MeshManager mesh in g.meshManList_)
                {
                    foreach (MeshBuilder build in mesh.meshList_.Values)
                    {
                        foreach (MeshBuilder.Layer layer in build.layers.Values)
                        {
                            foreach (MeshBuilder.Group group in layer.groups)
                            {
                                group.change = false;
                            }
                        }
                    }
                }
            }
            g.EndGLRender();

            if (g == graphics_ && graphics_ != null)
            {
                graphics_.Dispose(true);
                graphics_ = null;
            }
        }

        public void Paint(object arg0)
        {
        }

        /// <summary>
        /// Writes pending labels only. GetSoftLabel and the back and menu routing keep using the
        /// shown labels until UpdateSoftLabel runs.
        /// </summary>
        public void SetSoftLabel(string sk1, string sk2, string sk3 = null, string sk4 = null)
        {
            softLabel_[0] = sk1;
            softLabel_[1] = sk2;
            softLabel_[2] = sk3;
            softLabel_[3] = sk4;
        }

        /// <summary>
        /// Sets one pending slot (0 to 3, see SOFT_KEY_*) and copies pending to shown at once.
        /// </summary>
        public void SetSoftLabel(int type, string label)
        {
            softLabel_[type] = label;
            UpdateSoftLabel();
        }

        public string GetSoftLabelL()
        {
            return showSoftLabel_[0];
        }

        public string GetSoftLabelR()
        {
            return showSoftLabel_[1];
        }

        public string GetSoftLabel(int id)
        {
            return showSoftLabel_[id];
        }

        /// <summary>
        /// Copies each pending label that differs from the shown one. String inequality compares
        /// contents, so null and empty count as different.
        /// </summary>
        public void UpdateSoftLabel()
        {
            for (int i = 0; i < showSoftLabel_.Length; i++)
            {
                if (GetSoftLabel(i) != softLabel_[i])
                {
                    showSoftLabel_[i] = softLabel_[i];
                }
            }
        }

        public void SetKeyRepeatInterval(int frame)
        {
            defaultKeyRepeatInterval_ = frame;
        }

        public int GetKeyRepeatInterval()
        {
            return defaultKeyRepeatInterval_;
        }

        public void SetKeyDoubleInterval(int frame)
        {
            defaultKeyDoubleInterval_ = frame;
        }

        public int GetKeyDoubleInterval()
        {
            return defaultKeyDoubleInterval_;
        }

        /// <summary>
        /// Turns this frame's Unity touches into MotionEvents in screen coordinates, with y
        /// measured from the top. Touches are grouped by phase and sent in the order began, moved,
        /// canceled, ended. Stationary touches produce nothing.
        /// </summary>
        public void OnInputUpdate()
        {
            if (invalidTouch_)
            {
                return;
            }
            // 起動初期にあるらしいゴミeventを無視。
            if (UnityEngine.Input.touchCount > 0 && IApplication.GetCurrentApp().GetTotalFrames() > 10)
            {
                // Lists per phase: touch0 is began, touch2 moved, touch1 ended, touch3 canceled.
                // Each entry is {fingerId, x, flipped y}, and the txt lists hold the matching {dx,
                // dy, deltaTime}.
                List<int[]> touch0 = new List<int[]>();
                List<int[]> touch2 = new List<int[]>();
                List<int[]> touch1 = new List<int[]>();
                List<int[]> touch3 = new List<int[]>();
                List<float[]> txt0 = new List<float[]>(); // deltaPosition, deltaTime
                List<float[]> txt2 = new List<float[]>();
                List<float[]> txt1 = new List<float[]>();
                List<float[]> txt3 = new List<float[]>();
                for (int i = 0; i < UnityEngine.Input.touchCount; i++)
                {
                    Touch touch = UnityEngine.Input.GetTouch(i);
                    UnityEngine.Vector2 pos = touch.position;
                    int vers = BririlinPlugin.GetUnityVarsion();
                    // The plugin's Unity version number and the status bar state decide the shift.
                    // With version 540 or above, not fullscreen and status bar position 0, y is
                    // lowered by 25 density-scaled pixels before flipping.
                    if (vers >= 540 && !IsFullscreen() && GetStatusBarPosition() == 0)
                    { // ステータスバー分補正
                        pos.y -= 25 * DisplayMetrics.Density;
                    }
                    // y is flipped with Screen.height because Unity touch positions grow upward.
                    // The event uses the corrected, flipped position, while last keeps the
                    // unflipped one.
                    int[] a = { touch.fingerId, (int)pos.x, (UnityEngine.Screen.height - (int)pos.y) };
                    float[] txt = { touch.deltaPosition.x, touch.deltaPosition.y, touch.deltaTime };
                    float[] last = null;
                    onTouchPointer_.TryGetValue(touch.fingerId, out last);
                    if (touch.phase == TouchPhase.Began)
                    {
                        onTouchPointer_[touch.fingerId] = last = new float[]{
                            // x, y, dx, dy
                            0, 0, 0, 0
                        };
                    }
                    if (last != null)
                    {
                        // The delta is Unity's deltaPosition when its squared length is at least
                        // 1; otherwise it is the change from the stored point times deltaTime.
                        // Example: deltaPosition (0.5, 0.5) gives 0.5 < 1, so with x moving from
                        // 100 to 103 and deltaTime 0.02, dx = 3 * 0.02 = 0.06. On a Began frame
                        // the stored point is 0, 0.
                        if (touch.deltaPosition.x * touch.deltaPosition.x + touch.deltaPosition.y * touch.deltaPosition.y >= 1)
                        {
                            last[2] = (float)touch.deltaPosition.x;
                            last[3] = (float)touch.deltaPosition.y;
                        }
                        else
                        {
                            last[2] = (pos.x - last[0]) * touch.deltaTime;
                            last[3] = (pos.y - last[1]) * touch.deltaTime;
                        }
                        last[0] = pos.x;
                        last[1] = pos.y;
                        // The computed delta replaces Unity's in the event payload; deltaTime
                        // stays in slot 2.
                        txt[0] = last[2];
                        txt[1] = last[3];
                    }
                    if (touch.phase == TouchPhase.Began)
                    {
                        touch0.Add(a);
                        txt0.Add(txt);
                    }
                    if (touch.phase == TouchPhase.Moved)
                    {
                        touch2.Add(a);
                        txt2.Add(txt);
                    }
                    if (touch.phase == TouchPhase.Ended)
                    {
                        touch1.Add(a);
                        txt1.Add(txt);
                        if (last != null)
                        {
                            onTouchPointer_.Remove(touch.fingerId);
                        }
                    }
                    if (touch.phase == TouchPhase.Canceled)
                    {
                        touch3.Add(a);
                        txt3.Add(txt);
                        if (last != null)
                        {
                            onTouchPointer_.Remove(touch.fingerId);
                        }
                    }
                }
                // With no moved touch this frame, the first began touch goes out alone with action
                // 0 and the rest follow as one event; otherwise all began touches share one event.
                // The combined type is 5 with bit (8 + fingerId) set per finger: fingers 1 and 2
                // give 5 | 512 | 1024 = 1541.
                if (touch0.Count > 0)
                {
                    int offset = 0;
                    if (touch2.Count == 0)
                    {
                        OnTouchEvent(new MotionEvent(0, new int[] { touch0[0][0] }, new float[] { touch0[0][1], touch0[0][2] }, new float[] { txt0[0][0], txt0[0][1], txt0[0][2] }, false));
                        offset = 1;
                    }
                    if (touch0.Count - offset > 0)
                    {
                        int[] ids = new int[touch0.Count - offset];
                        float[] pos = new float[(touch0.Count - offset) * 2];
                        float[] txt = new float[(touch0.Count - offset) * 3];
                        int type = 5;
                        for (int i = 0; i < touch0.Count - offset; i++)
                        {
                            ids[i] = touch0[i + offset][0];
                            pos[i * 2 + 0] = touch0[i + offset][1];
                            pos[i * 2 + 1] = touch0[i + offset][2];
                            txt[i * 3 + 0] = txt0[i + offset][0];
                            txt[i * 3 + 1] = txt0[i + offset][1];
                            txt[i * 3 + 2] = txt0[i + offset][2];
                            type |= 1 << ids[i] << 8;
                        }
                        OnTouchEvent(new MotionEvent(type, ids, pos, txt, false));
                    }
                }
                if (touch2.Count > 0)
                {
                    int[] ids = new int[touch2.Count];
                    float[] pos = new float[touch2.Count * 2];
                    float[] txt = new float[touch2.Count * 3];
                    for (int i = 0; i < touch2.Count; i++)
                    {
                        ids[i] = touch2[i][0];
                        pos[i * 2 + 0] = touch2[i][1];
                        pos[i * 2 + 1] = touch2[i][2];
                        txt[i * 3 + 0] = txt2[i][0];
                        txt[i * 3 + 1] = txt2[i][1];
                        txt[i * 3 + 2] = txt2[i][2];
                    }
                    OnTouchEvent(new MotionEvent(2, ids, pos, txt, false));
                }
                if (touch3.Count > 0)
                {
                    int[] ids = new int[touch3.Count];
                    float[] pos = new float[touch3.Count * 2];
                    float[] txt = new float[touch3.Count * 3];
                    for (int i = 0; i < touch3.Count; i++)
                    {
                        ids[i] = touch3[i][0];
                        pos[i * 2 + 0] = touch3[i][1];
                        pos[i * 2 + 1] = touch3[i][2];
                        txt[i * 3 + 0] = txt3[i][0];
                        txt[i * 3 + 1] = txt3[i][1];
                        txt[i * 3 + 2] = txt3[i][2];
                    }
                    OnTouchEvent(new MotionEvent(3, ids, pos, txt, false));
                }
                // Mirrors the began case. With no moved touch, touch1[0] is held back and sent
                // last on its own with action 1, after the others go out as type 6 with per-finger
                // bits. With moves present, all ended touches go in the type-6 event.
                if (touch1.Count > 0)
                {
                    int offset = 0;
                    if (touch2.Count == 0)
                    {
                        offset = 1;
                    }
                    if (touch1.Count - offset > 0)
                    {
                        int[] ids = new int[touch1.Count - offset];
                        float[] pos = new float[(touch1.Count - offset) * 2];
                        float[] txt = new float[(touch1.Count - offset) * 3];
                        int type = 6;
                        for (int i = 0; i < touch1.Count - offset; i++)
                        {
                            ids[i] = touch1[i + offset][0];
                            pos[i * 2 + 0] = touch1[i + offset][1];
                            pos[i * 2 + 1] = touch1[i + offset][2];
                            txt[i * 3 + 0] = txt1[i + offset][0];
                            txt[i * 3 + 1] = txt1[i + offset][1];
                            txt[i * 3 + 2] = txt1[i + offset][2];
                            type |= 1 << ids[i] << 8;
                        }
                        OnTouchEvent(new MotionEvent(type, ids, pos, txt, false));
                    }
                    if (offset > 0)
                    {
                        OnTouchEvent(new MotionEvent(1, new int[] { touch1[0][0] }, new float[] { touch1[0][1], touch1[0][2] }, new float[] { txt1[0][0], txt1[0][1], txt1[0][2] }, false));
                    }
                }
            }
        }

        /// <summary>
        /// Polls keys, mouse and wheel on the UI thread and turns state changes into key and touch
        /// events. It then lets CurrentKeypad compute its state from the work bits.
        /// </summary>
        public void DecideKeyState()
        {
            IApplication.GetCurrentApp().RunOnUiThread(delegate
            {
                // Lifts the ClearKeyBuffer block only once no finger remains on the screen.
                if (UnityEngine.Input.touchCount == 0 && invalidTouch_)
                {
                    invalidTouch_ = false;
                }
                // The target keypads are the root keypad plus the keypad of each visible, enabled
                // component whose input mode is not None. A Modal component takes over as the sole
                // target: Float display adds 1000 to its layer, the highest layer wins and later
                // components win ties. Since modalLayer starts at 0, a Modal component whose final
                // layer is below 0 is never chosen.
                List<Keypad> keypads = new List<Keypad>();
                keypads.Add(keypad_);
                Keypad modalKeypad = null;
                int modalLayer = 0;
                FormManagerBase formManager = IApplication.GetCurrentApp().GetFormManager();
                for (int i = 0; i < formManager.GetFormsNum(); i++)
                {
                    FormBase form = formManager.GetForm(i);
                    foreach (UIComponent comp in form.Components)
                    {
                        if (!comp.Visible || !comp.Enable || comp.KeyInputMode == UIComponent.KeyInputModes.None)
                        {
                            continue;
                        }
                        keypads.Add(comp.Keypad);
                        if (comp.KeyInputMode == UIComponent.KeyInputModes.Modal)
                        {
                            int layer = comp.Layer;
                            if (comp.DisplayMode == UIComponent.DisplayModes.Float)
                            {
                                layer += 1000;
                            }
                            if (layer >= modalLayer)
                            {
                                modalLayer = layer;
                                modalKeypad = comp.Keypad;
                            }
                        }
                    }
                }
                if (modalKeypad != null)
                {
                    keypads.Clear();
                    keypads.Add(modalKeypad);
                }

                // Edge detection per row: press and release are each reported once, always with
                // the row's first code. Holding W is therefore reported as UpArrow, and the
                // Control keys in the debug Keypad4 row as Keypad4.
                for (int i = 0; i < VALID_KEYS.Length; i++)
                {
                    KeyCode[] keys = VALID_KEYS[i];
                    bool on = false;
                    foreach (KeyCode key in keys)
                    {
                        if (UnityEngine.Input.GetKey(key))
                        {
                            on = true;
                            break;
                        }
                    }
                    if (!onValidKeys_[i] && on)
                    {
                        onValidKeys_[i] = true;
                        OnKeyDown(keys[0], new KeyEvent(0, keys[0]), keypads);
                    }
                    else if (onValidKeys_[i] && !on)
                    {
                        onValidKeys_[i] = false;
                        OnKeyUp(keys[0], new KeyEvent(1, keys[0]), keypads);
                    }
                }

                // Mouse emulation of touch runs only off Android and iOS. In debug builds, holding
                // either Shift key suspends it.
                if (UnityEngine.Application.platform != RuntimePlatform.Android && UnityEngine.Application.platform != RuntimePlatform.IPhonePlayer)
                {
                    bool mouseEnable = true;
                    if (Config.DEBUG)
                    {
                        if (UnityEngine.Input.GetKey(KeyCode.LeftShift) || UnityEngine.Input.GetKey(KeyCode.RightShift))
                        {
                            mouseEnable = false;
                        }
                    }
                    if (mouseEnable)
                    {
                        // The left button acts as finger 0: action 0 on press, 2 whenever the
                        // whole-pixel move since the last event is non-zero, and 1 on release. Its
                        // coordinates are flipped like touches but get no status bar shift.
                        bool press = UnityEngine.Input.GetMouseButton(0);
                        int action = -1;
                        if (press)
                        {
                            onMousePinch_ = false;
                            if (onMouseButton_ == -1)
                            {
                                action = 0;
                                onMouseButton_ = 0;
                                onMouseBeginPosition_ = onMousePosition_ = UnityEngine.Input.mousePosition;
                            }
                            else
                            {
                                UnityEngine.Vector3 mouse = UnityEngine.Input.mousePosition;
                                int dx = (int)(mouse.x - onMousePosition_.x);
                                int dy = (int)(UnityEngine.Input.mousePosition.y - onMousePosition_.y);
                                if (dx * dx + dy * dy > 0)
                                {
                                    action = 2;
                                    onMousePosition_ = UnityEngine.Input.mousePosition;
                                }
                            }
                        }
                        else if (onMouseButton_ != -1)
                        {
                            action = 1;
                            onMouseButton_ = -1;
                            onMousePosition_ = UnityEngine.Input.mousePosition;
                        }
                        if (action != -1)
                        {
                            MotionEvent evt = new MotionEvent(action, new int[1], new float[] { UnityEngine.Input.mousePosition.x, UnityEngine.Screen.height - UnityEngine.Input.mousePosition.y }, null, true);
                            OnTouchEvent(evt);
                        }

                        // Right-button edges become Keypad4 down and up with a null keypad list,
                        // so only the root keypad_ gets the bit.
                        press = UnityEngine.Input.GetMouseButton(1);
                        if (press && !onMouseRight_)
                        {
                            OnKeyDown(KeyCode.Keypad4, new KeyEvent(0, KeyCode.Keypad4), null);
                        }
                        else if (!press && onMouseRight_)
                        {
                            OnKeyUp(KeyCode.Keypad4, new KeyEvent(0, KeyCode.Keypad4), null);
                        }
                        onMouseRight_ = press;

                        // press now holds the right-button state, so the wheel pinch runs only
                        // when neither button is down.
                        if (!press && onMouseButton_ == -1)
                        {
                            float wheel = UnityEngine.Input.GetAxis(MOUSE_SCROLLWHEEL);
                            if (wheel != 0)
                            {
                                float x = UnityEngine.Input.mousePosition.x;
                                float y = UnityEngine.Screen.height - UnityEngine.Input.mousePosition.y;
                                // The scroll wheel emulates a pinch. The first tick sends action 0
                                // at the cursor, then 261 (5 | 256, the type-5 form with bit 8)
                                // for two pointers: the cursor and a point 500 pixels to its
                                // right.
                                if (!onMousePinch_)
                                {
                                    onMousePinch_ = true;
                                    onMousePinchPointer_ = new float[] { x, y, x + 500, y };
                                    OnTouchEvent(new MotionEvent(0, new int[1], new float[] { onMousePinchPointer_[0], onMousePinchPointer_[1] }, null, true));
                                    OnTouchEvent(new MotionEvent(261, new int[] { 0, 1 }, onMousePinchPointer_, null, true));
                                }
                                // Each tick moves the second pointer by wheel * 200 and never left
                                // of the first. Example: from an offset of 500, wheel 0.1 gives
                                // 520, while wheel -3 gives -100, which is clamped to offset 0.
                                onMousePinchPointer_[2] += wheel * 200;
                                if (onMousePinchPointer_[2] < onMousePinchPointer_[0])
                                {
                                    onMousePinchPointer_[2] = onMousePinchPointer_[0];
                                }
                                OnTouchEvent(new MotionEvent(2, new int[] { 0, 1 }, onMousePinchPointer_, null, true));
                                onMousePinchTime_ = JSystem.CurrentTimeMillis();
                            }
                            else if (onMousePinch_ && JSystem.CurrentTimeMillis() - onMousePinchTime_ >= 500)
                            {
                                // After 500 ms without a tick the pinch ends with 262 (6 | 256),
                                // and the next tick starts a new one.
                                OnTouchEvent(new MotionEvent(262, new int[] { 0, 1 }, onMousePinchPointer_, null, true));
                                onMousePinch_ = false;
                            }
                        }
                    }
                }
                // Runs after all OnKeyDown and OnKeyUp calls of this pass, so the keypad works
                // from this poll's work bits.
                CurrentKeypad.DecideKeyState();
            }, true);
        }

        public int GetKeyState()
        {
            return CurrentKeypad.GetKeyState();
        }

        public bool CheckKeyState(int key)
        {
            return CurrentKeypad.CheckKeyState(key);
        }

        public bool CheckKeyPulse(int key)
        {
            return CurrentKeypad.CheckKeyPulse(key);
        }

        /// <summary>
        /// Without an interval, the repeat and double checks use defaultKeyRepeatInterval_ (10) and
        /// defaultKeyDoubleInterval_ (4) unless those have been changed.
        /// </summary>
        public bool CheckKeyRepeat(int key)
        {
            return CheckKeyRepeat(key, defaultKeyRepeatInterval_);
        }

        public bool CheckKeyRepeat(int key, int interval)
        {
            return CurrentKeypad.CheckKeyRepeat(key, interval);
        }

        public bool CheckKeyDouble(int key)
        {
            return CheckKeyDouble(key, defaultKeyDoubleInterval_);
        }

        public bool CheckKeyDouble(int key, int interval)
        {
            return CurrentKeypad.CheckKeyDouble(key, interval);
        }

        public int GetKeypadState()
        {
            return CurrentKeypad.GetKeypadState();
        }

        /// <summary>
        /// Clears buffered keys and per-surface touches, then blocks touch input through
        /// invalidTouch_ until all fingers lift. Touches already in the Canceled phase are still
        /// delivered as one action-3 event, with coordinates flipped but not shifted for the status
        /// bar, and with a zero-filled delta array.
        /// </summary>
        public void ClearKeyBuffer()
        {
            IApplication.GetCurrentApp().RunOnUiThread(delegate
            {
                CurrentKeypad.ClearKeyBuffer();
                Vector<SurfaceBase> list = GetSurfaceManager().GetSurfaceList();
                for (int i = 0; i < list.Size(); i++)
                {
                    list.ElementAt(i).ClearTouchEvent();
                }
                invalidTouch_ = true;
                if (UnityEngine.Input.touchCount > 0)
                {
                    List<int[]> canceled = new List<int[]>();
                    for (int i = 0; i < UnityEngine.Input.touchCount; i++)
                    {
                        Touch touch = UnityEngine.Input.GetTouch(i);
                        int[] a = { touch.fingerId, (int)touch.position.x, UnityEngine.Screen.height - (int)touch.position.y };
                        float[] last = null;
                        onTouchPointer_.TryGetValue(touch.fingerId, out last);
                        if (touch.phase == TouchPhase.Canceled)
                        {
                            canceled.Add(a);
                            if (last != null)
                            {
                                onTouchPointer_.Remove(touch.fingerId);
                            }
                        }
                    }
                    if (canceled.Count > 0)
                    {
                        int[] ids = new int[canceled.Count];
                        float[] pos = new float[canceled.Count * 2];
                        float[] txt = new float[canceled.Count * 3];
                        for (int i = 0; i < canceled.Count; i++)
                        {
                            ids[i] = canceled[i][0];
                            pos[i * 2 + 0] = canceled[i][1];
                            pos[i * 2 + 1] = canceled[i][2];
                        }
                        OnTouchEvent(new MotionEvent(3, ids, pos, txt, false));
                    }
                }
            }, true);
        }

        /// <summary>
        /// Handles one key press. With a surface manager present, every call is forwarded to it
        /// with the raw code, and repeats stop there. Otherwise a mapped id not masked by
        /// disableKeyBits_ is set in the work bits of each target keypad (only the root when
        /// keypads is null) and reported to the surface manager by id. Escape, Backspace and M then
        /// go on to back or menu handling.
        /// </summary>
        public bool OnKeyDown(KeyCode keyCode, KeyEvent evt, List<Keypad> keypads = null)
        {
            if (surfaceManager_ != null)
            {
                surfaceManager_.OnKeyDown((int)keyCode, evt);
            }
            if (evt.GetRepeatCount() == 0)
            {
                int keyId = GetKeyID(keyCode);
                if (keyId != -1 && (disableKeyBits_ & (1 << keyId)) == 0)
                {
                    if (keypads == null)
                    {
                        keypad_.keyStateWork_ |= 1 << keyId; // ワークパッドに登録、スレッド保持
                    }
                    else
                    {
                        foreach (Keypad kp in keypads)
                        {
                            kp.keyStateWork_ |= 1 << keyId;
                        }
                    }
                    if (surfaceManager_ != null)
                    {
                        surfaceManager_.OnKeyDown(keyId);
                    }
                }

                IApplication app = IApplication.GetCurrentApp();
                // Unless the app is terminating, the lowercased shown labels are compared with the
                // menu list for M and with the back list otherwise. Each registered label is
                // checked against the left, right, 3 and 4 slots in turn. Example: a left label of
                // Back with Escape gives KEY_SOFT1.
                if (keyCode == KeyCode.Escape // Androidバック互換
                    || keyCode == KeyCode.Backspace
                    || keyCode == KeyCode.M) // Androidメニュー互換
                {
                    if (app.IsTermination())
                    {
                        return true;
                    }
                    string sl = GetSoftLabelL();
                    string sr = GetSoftLabelR();
                    string s3 = GetSoftLabel(SOFT_KEY_3);
                    string s4 = GetSoftLabel(SOFT_KEY_4);
                    if (sl != null)
                    {
                        sl = sl.ToLower();
                    }
                    if (sr != null)
                    {
                        sr = sr.ToLower();
                    }
                    if (s3 != null)
                    {
                        s3 = s3.ToLower();
                    }
                    if (s4 != null)
                    {
                        s4 = s4.ToLower();
                    }
                    int toKey = -1;

                    List<string> list = backSoftLabels_;
                    if (keyCode == KeyCode.M) // menu
                    {
                        list = menuSoftLabels_;
                    }
                    foreach (string label in list)
                    {
                        if (sl == label)
                        {
                            toKey = KEY_SOFT1;
                        }
                        else if (sr == label)
                        {
                            toKey = KEY_SOFT2;
                        }
                        else if (s3 == label)
                        {
                            toKey = KEY_SOFT3;
                        }
                        else if (s4 == label)
                        {
                            toKey = KEY_SOFT4;
                        }
                        // Stops at the first registered label that matches, so list order decides
                        // between labels shown on two slots.
                        if (toKey != -1)
                        {
                            break;
                        }
                    }

                    // keyBackWork_ is set on CurrentKeypad whether or not a label matched. With no
                    // match, the form manager processes the back key and is told whether the key
                    // was Escape.
                    CurrentKeypad.keyBackWork_ = true;
                    if (toKey != -1)
                    { // ソフトキーを押したときと同じ動作
                        KeyDown(toKey);
                    }
                    else
                    {
                        if (app.GetFormManager() != null)
                        {
                            app.GetFormManager().ProcessBackKey(keyCode == KeyCode.Escape);
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Mirror of OnKeyDown for release: it clears the id bit in the same target keypads.
        /// Repeats, unmapped ids and disabled ids are ignored, and there is no raw-code forwarding
        /// and no back handling.
        /// </summary>
        public bool OnKeyUp(KeyCode keyCode, KeyEvent evt, List<Keypad> keypads = null)
        {
            if (evt.GetRepeatCount() == 0)
            {
                int keyId = GetKeyID(keyCode);
                if (keyId != -1 && (disableKeyBits_ & (1 << keyId)) == 0)
                {
                    if (keypads == null)
                    {
                        keypad_.keyStateWork_ &= ~(1 << keyId);
                    }
                    else
                    {
                        foreach (Keypad kp in keypads)
                        {
                            kp.keyStateWork_ &= ~(1 << keyId);
                        }
                    }
                    if (surfaceManager_ != null)
                    {
                        surfaceManager_.OnKeyUp(keyId);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Takes a KEY_* mask, not a key id, and is not filtered by disableKeyBits_. It sets the
        /// bits in CurrentKeypad's event and work state; pulse true clears them from
        /// keyPulseInvalid_, while false sets them there.
        /// </summary>
        public void KeyDown(int key, bool pulse = true)
        {
            if (key == -1)
            {
                return;
            }
            CurrentKeypad.keyEventState_ |= key;
            CurrentKeypad.keyStateWork_ |= key;
            if (pulse)
            {
                CurrentKeypad.keyPulseInvalid_ &= ~key;
            }
            else
            {
                CurrentKeypad.keyPulseInvalid_ |= key;
            }
            if (surfaceManager_ != null)
            {
                surfaceManager_.OnKeyDown(key);
            }
        }

        /// <summary>
        /// Clears only the work bits; keyEventState_ keeps whatever was set.
        /// </summary>
        public void KeyUp(int key)
        {
            if (key == -1)
            {
                return;
            }
            CurrentKeypad.keyStateWork_ &= ~key;
            if (surfaceManager_ != null)
            {
                surfaceManager_.OnKeyUp(key);
            }
        }

        /// <summary>
        /// Marks a one-shot event without touching the held work bits, and gives the surface
        /// manager a down and up pair.
        /// </summary>
        public void KeyClick(int key)
        {
            if (key == -1)
            {
                return;
            }
            CurrentKeypad.keyEventState_ |= key;
            if (surfaceManager_ != null)
            {
                surfaceManager_.OnKeyDown(key);
                surfaceManager_.OnKeyUp(key);
            }
        }

        /// <summary>
        /// Maps a Unity key code to a KEYID_*, or to -1 for codes outside the switch such as
        /// Escape, Home, M, the Alpha digits and W, A, S, D. DecideKeyState passes only each row's
        /// first code, and Control maps to KEYID_4 only in debug builds.
        /// </summary>
        protected int GetKeyID(KeyCode keyCode)
        {
            switch (keyCode)
            {
                case KeyCode.Keypad0:
                    return KEYID_0;
                case KeyCode.Keypad1:
                    return KEYID_1;
                case KeyCode.Keypad2:
                    return KEYID_2;
                case KeyCode.Keypad3:
                    return KEYID_3;
                case KeyCode.Keypad4:
                    return KEYID_4;
                case KeyCode.Keypad5:
                    return KEYID_5;
                case KeyCode.Keypad6:
                    return KEYID_6;
                case KeyCode.Keypad7:
                    return KEYID_7;
                case KeyCode.Keypad8:
                    return KEYID_8;
                case KeyCode.Keypad9:
                    return KEYID_9;
                case KeyCode.KeypadMultiply:
                case KeyCode.Asterisk:
                    return KEYID_ASTERISK;
                case KeyCode.KeypadDivide:
                case KeyCode.Hash:
                    return KEYID_POUND;
                case KeyCode.UpArrow:
                    return KEYID_UP;
                case KeyCode.RightArrow:
                    return KEYID_RIGHT;
                case KeyCode.DownArrow:
                    return KEYID_DOWN;
                case KeyCode.LeftArrow:
                    return KEYID_LEFT;
                case KeyCode.KeypadEnter:
                case KeyCode.Return:
                case KeyCode.Z:
                case KeyCode.Space:
                    return KEYID_SELECT;
                case KeyCode.Backspace:
                    return KEYID_B_BACK;
                case KeyCode.LeftShift:
                    return KEYID_SOFT1;
                case KeyCode.RightShift:
                    return KEYID_SOFT2;
                case KeyCode.F11:
                    return KEYID_SOFT3;
                case KeyCode.F12:
                    return KEYID_SOFT4;
                case KeyCode.RightControl:
                case KeyCode.LeftControl:
                    if (Config.DEBUG)
                    {
                        return KEYID_4;
                    }
                    break;
            }
            return -1;
        }

        /// <summary>
        /// true vibrates for 100 ms; false does nothing.
        /// </summary>
        public static void Vibrator(bool flag)
        {
            if (flag)
            {
                Vibrator(100);
            }
        }

        /// <summary>
        /// Passed to the plugin as the two-element array {0, ms}.
        /// </summary>
        public static void Vibrator(long ms)
        {
            BririlinPlugin.Vibrator(new long[] { 0, ms });
        }

        public static void Vibrator(long[] pattern)
        {
            BririlinPlugin.Vibrator(pattern);
        }

        public static void BackLight(bool on)
        {
        }

        /// <summary>
        /// Frame count at the last OpenBrowser dispatch, or -1 before any.
        /// </summary>
        internal static int lastOpenBrowserFrame_ = -1;
        /// <summary>
        /// Opens url. When APPLI_TYPE is 3 it first rewrites market details links to store pages.
        /// Then, on the UI thread, it raises a Browser event, records the frame and appends the
        /// language code. Returns true once the work is handed to RunOnUiThread, and false when the
        /// synchronous part throws or a debug lookup fails.
        /// </summary>
        public static bool OpenBrowser(string url)
        {
            try
            {
                if (Config.APPLI_TYPE == 3)
                {
                    // Rewriting happens only when a BririlinBase instance exists and the url
                    // matches a market details link; the captured group is taken as the package.
                    BririlinBase bririlin = BririlinBase.GetInstance();
                    if (bririlin != null)
                    {
                        // APP版シリーズアプリリストの読み込み
                        Match m = Regex.Match(url, @"market://details\?id=([\w\.]+)");
                        if (m.Success)
                        {
                            string pkg = m.Groups[1].Value;
                            GameAppli best = new GameAppli();
                            int point = 0;
                            // A candidate needs a non-empty IOSId and a package equal to pkg,
                            // ignoring case, in either platform field. It scores 1, plus 1 when
                            // whether its Language is ja agrees with Language.Japanese(). The
                            // first highest score wins.
                            foreach (GameAppli appli in bririlin.GetAppList(false, false))
                            {
                                if (appli.IOSId == null || appli.IOSId.Length <= 0)
                                { // app版の存在する有料版のみ
                                    continue;
                                }
                                if (appli.AndPkg.Equals(pkg, StringComparison.CurrentCultureIgnoreCase)
                                    || appli.IOSPkg.Equals(pkg, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    int myPoint = 1;
                                    // Parsed as (appli.Language == "ja") == Language.Japanese().
                                    if (appli.Language == "ja" == Language.Japanese())
                                    {
                                        myPoint++;
                                    }
                                    if (myPoint > point)
                                    {
                                        point = myPoint;
                                        best = appli;
                                    }
                                }
                            }
                            // In debug builds, a failed lookup shows a dialog and returns false
                            // before anything opens.
                            if (point == 0 && Config.DEBUG)
                            {
                                Dialog dialog = new Dialog(2, "OpenBrowser");
                                dialog.SetText(
                                    "ﾊﾟｯｹｰｼﾞ「" + pkg + "」からAppleIdへの変換に失敗しました。\n共有DBに登録されているか確認してください。"
                                );
                                dialog.Show();
                                return false;
                            }
                            // The store page takes the regional form for a ja entry and the plain
                            // form otherwise, built from best's IOSId.
                            if (best.Language == "ja")
                            {
                                url = "https://itunes.apple.com/jp/app/id" + best.IOSId + "?mt=8";
                            }
                            else
                            {
                                url = "https://itunes.apple.com/app/id" + best.IOSId + "?mt=8";
                            }
                        }
                    }
                }
                IApplication app = IApplication.GetCurrentApp();
                app.RunOnUiThread(delegate
                {
                    FormManagerBase.ProcessEvent(AppEventType.Browser, new object[] { url });
                    lastOpenBrowserFrame_ = IApplication.GetCurrentApp().GetTotalFrames();
                    // Appends _lh with the language code, joined by & if url already contains ?
                    // and by ? otherwise. It is inserted before the last # so that it stays in the
                    // query. Example: page?b=1#top with code ja becomes page?b=1&_lh=ja#top.
                    string param = "_lh=" + Language.GetLanguageCode();
                    if (url.Contains("?"))
                    {
                        param = "&" + param;
                    }
                    else
                    {
                        param = "?" + param;
                    }
                    int index = url.LastIndexOf('#');
                    if (index != -1)
                    { // アンカーの前に
                        url = url.Insert(index, param);
                    }
                    else
                    {
                        url += param;
                    }

                    UnityEngine.Application.OpenURL(url);
                }, true);

                return true;
            }
            catch (System.Exception)
            {
                // Only exceptions from the synchronous part reach this handler; they are logged
                // when PRINT is on, and the method returns false.
                if (Config.PRINT)
                {
                    bririlin.unity.util.Log.Info("ブラウザの起動に失敗しました。" + url);
                }
            }
            return false;
        }

        #region マーケットアクセス
        /// <summary>
        /// Both store jumps return false without doing anything.
        /// </summary>
        public static bool JumpStore(long ID)
        {
            return JumpStore("" + ID);
        }
        public static bool JumpStore(string ID)
        {
            return false;
        }
        public static bool JumpStoreWelmelia()
        {
            return false;
        }
        public static void VersionUp(string url)
        {
        }
        #endregion

        public string ImeOnBlock(string text, int displayMode, int inputMode)
        {
            return BririlinPlugin.ImeOnBlock(text, displayMode, inputMode);
        }

        public void SetBackground(int c)
        {
            SetBackColor(c);
        }

        public void SetBackColor(int c)
        {
            background_ = c;
        }

        public int GetBackColor()
        {
            return background_;
        }

        public int GetSyncMillSecound(int framerate)
        {
            return 0;
        }

        /// <summary>
        /// The request is ignored while the form manager is capturing.
        /// </summary>
        public void Fullscreen(bool enable)
        {
            if (IApplication.GetCurrentApp().GetFormManager().IsCapturing()) {
                return;
            }
            BririlinPlugin.Fullscreen(enable);
        }

        public bool IsFullscreen()
        {
            return BririlinPlugin.IsFullscreen();
        }

        public void SetSurfaceManager(SurfaceManagerBase surfaceManager)
        {
            surfaceManager_ = surfaceManager;
        }

        public SurfaceManagerBase GetSurfaceManager()
        {
            return surfaceManager_;
        }

        public void RemoveView()
        {
        }
        public int GetWidth()
        {
            return BririlinPlugin.GetWidth();
        }
        /// <summary>
        /// With an aspect ratio set, height is derived from width. SetAspectRatio(16, 9) stores
        /// 56.25, and a width of 1280 gives 1280 * 56.25 / 100 + 0.01 = 720.01, truncated to 720.
        /// The 0.01 keeps a result like 719.9999 from truncating one pixel short.
        /// </summary>
        public int GetHeight()
        {
            if (float.IsNaN(aspectRatio_))
            {
                return BririlinPlugin.GetHeight();
            }
            return (int)(GetWidth() * aspectRatio_ / 100 + 0.01f);
        }
        /// <summary>
        /// Same derivation as GetWidth and GetHeight.
        /// </summary>
        public int GetWidth2()
        {
            return BririlinPlugin.GetWidth();
        }
        public int GetHeight2()
        {
            if (float.IsNaN(aspectRatio_))
            {
                return BririlinPlugin.GetHeight();
            }
            return (int)(GetWidth2() * aspectRatio_ / 100 + 0.01f);
        }

        public int GetStatusBarHeight()
        {
            return BririlinPlugin.GetStatusBarHeight();
        }
        public bool IsGetStatusBarHeight()
        {
            return true;
        }

        /// <summary>
        /// Delivers evt to every surface, starting from the last in the list. Surface results are
        /// ignored, and the method returns true in every case.
        /// </summary>
        public bool OnTouchEvent(MotionEvent evt)
        {
            if (surfaceManager_ != null)
            {
                Vector<SurfaceBase> list = surfaceManager_.GetSurfaceList();
                for (int i = list.Size() - 1; i >= 0; i--)
                {
                    SurfaceBase s = list.ElementAt(i);
                    s.OnReceiveTouchEvent(evt);
                }
            }
            return true;
        }
        public bool OnTrackballEvent(MotionEvent evt)
        {
            if (surfaceManager_ != null)
            {
                Vector<SurfaceBase> list = surfaceManager_.GetSurfaceList();
                for (int i = list.Size() - 1; i >= 0; i--)
                {
                    SurfaceBase s = list.ElementAt(i);
                    s.OnReceiveTrackballEvent(evt);
                }
            }
            return true;
        }

        public void SetLinearFilterEnable(bool enable)
        {
        }

        /// <summary>
        /// Reads QualitySettings directly; SetLinearFilterEnable does not change it.
        /// </summary>
        public bool IsLinearFilterEnable()
        {
            return (QualitySettings.antiAliasing != 0);
        }

        public int GetStatusBarPosition()
        {
            return BririlinPlugin.GetStatusBarPosition();
        }
        public bool IsGetStatusBarPosition()
        {
            return statusBarPosition_ != -1;
        }


        public bool UpdateAdMobView()
        {
            return false;
        }
        public AdMobView GetAdMobView()
        {
            return admobView_;
        }
        /// <summary>
        /// Bit n set disables key id n in OnKeyDown and OnKeyUp. KeyDown, KeyUp and KeyClick are
        /// not filtered by it.
        /// </summary>
        public void SetDisableKeyBits(int keyBits)
        {
            disableKeyBits_ = keyBits;
        }
        /// <summary>
        /// Labels are stored lowercased and without duplicates so that OnKeyDown can compare them
        /// with lowercased soft labels. label must not be null, since ToLower is called on it.
        /// </summary>
        public void RegistBackSoftLabel(string label)
        {
            label = label.ToLower();
            if (!backSoftLabels_.Contains(label))
            {
                backSoftLabels_.Add(label);
            }
        }
        /// <summary>
        /// Removal lowercases too, so any casing of a registered label removes it.
        /// </summary>
        public void UnregistBackSoftLabel(string label)
        {
            label = label.ToLower();
            backSoftLabels_.Remove(label);
        }

        public void RegistMenuSoftLabel(string label)
        {
            label = label.ToLower();
            if (!menuSoftLabels_.Contains(label))
            {
                menuSoftLabels_.Add(label);
            }
        }
        public void UnregistMenuSoftLabel(string label)
        {
            label = label.ToLower();
            menuSoftLabels_.Remove(label);
        }
        /// <summary>
        /// Stores height as a percentage of width. A width of 0 gives an infinite ratio through
        /// float division, or NaN when height is also 0, and GetHeight treats NaN as unset.
        /// </summary>
        public void SetAspectRatio(int width, int height)
        {
            aspectRatio_ = height * 100.0f / width;
        }
        /// <summary>
        /// Clears the ratio, so heights come from the plugin again.
        /// </summary>
        public void SetAspectRatio()
        {
            aspectRatio_ = float.NaN;
        }

        /// <summary>
        /// Returns the shared array itself, not a copy, when its element 2 reaches
        /// joystickPointerAsobi_, and null otherwise.
        /// </summary>
        public float[/*3*/] GetJoystickPointer()
        {
            if (joystickPointer_ == null)
            {
                return null;
            }
            // 反応が微弱
            if (joystickPointer_[2] < joystickPointerAsobi_)
            {
                return null;
            }
            return joystickPointer_;
        }

        public void SetJoystickAsobi(float asobi)
        {
            joystickPointerAsobi_ = asobi;
        }

        public void SetJoystickKeyReverse(bool r)
        {
            joystickKeyReverse_ = r;
        }
    }
}
