/*
 * Shows one banner picked at random from the images in banner.dat. A touch of type 5 opens the
 * site URL for component values other than 0 and 1, and Visible hides the banner when it is
 * off-screen or an AdMob view has loaded. Load must run before any image exists; calling it again
 * picks a banner other than the current one.
 */
namespace system.surface
{
	using System;
	using java.lang;
	using java.util;
	using bririlin.common.cfg;
	using bririlin.unity;
	using bririlin.unity.ad;
	using bririlin.unity.io;
	using bririlin.unity.ui;
	using bririlin.unity.surface;
	using bririlin.unity.util;
	using main;
	using form;
	using surface;
	
	using system.billing;
	
	public class GameBanner : SurfaceBase
	{
		/// <summary>
		/// image_ is static, so it is shared across instances, while current_ is per instance.
		/// </summary>
		internal static GameBanner instance_ = null;
		internal static readonly string[] FILENAMES = {
			"friend_banner_00.png",
			"ad_off_banner_00.png",
			"park_banner_00.png",
			"park_banner_01.png",
			"park_banner_02.png",
			"park_banner_03.png",
			"park_banner_04.png",
		};
		internal IApplication app_;
		internal Canvas canvas_;
		internal global::surface.TouchEffectManager effMan_;
		internal static Image image_;
		internal int current_;
		internal long currentBeginTime_;
		internal long showBeginTime_;
		internal JRandom random_;
		internal bool useAdmob_;
		internal string friendBanner_;
		private GameBanner() {
			app_       = IApplication.GetCurrentApp();
			canvas_      = bririlin.unity.ui.Canvas.GetInstance();
			effMan_    = global::surface.TouchEffectManager.GetInstance();
			random_    = new JRandom();
			current_   = -1;
			showBeginTime_ = JSystem.CurrentTimeMillis();
			useAdmob_  = true;
		}

		public static GameBanner GetInstance() {
			if (instance_ == null) {
				instance_ = new GameBanner();
			}
			return instance_;
		}

		public override bool IsGameSurface() {
			return false;
		}

		protected override void OnTouchEvent(TouchEvent evt) {
			TouchComponent cmp = evt.component;
			int id = evt.type;
			switch(id) {
			// Handles only touch type 5; value 0 builds a share text, value 1 does nothing, and
			// any other value opens Config.URL_SITE.
			case 5:
				if (cmp.value ==0) {
					string str = friendBanner_ + "\nhttp://friends.example/friend/?gm=" + Config.PID + "&dl=store\n\n";
					IApplication iapp = IApplication.GetCurrentApp();
				} else if (cmp.value ==1) {
				} else {
					Canvas.OpenBrowser(Config.URL_SITE);
				}
				break;
			}
		}
		
		public override void Draw(Graphics g) {
		}

		public override void RotateClear() {
		}

		internal void Load() {
			JarInflater jar = null;
			try {
				jar = new JarInflater(Storage.Read(3, false, "banner.dat"));
				friendBanner_ = JString.New(jar.GetData("friend_banner.txt"));
	
	            Vector v = new Vector();
				for (int i = 0; i < FILENAMES.Length; ++i) {
					// While no image is loaded, only index 0 can be chosen; after that, every
					// index can.
					if (image_ == null && i != 0) continue;
					// Skipping the current index forces a reload to change banner whenever another
					// candidate exists.
					if (i == current_) continue;
					// Files missing from the archive report size -1 and are skipped.
					if (jar.GetSize(FILENAMES[i]) == -1) continue;
					// Index 1 is dropped when billing item 0 passes Check(4), or while the title
					// form is among the open forms.
					if (i == 1 && system.billing.MyBilling.GetInstance().GetItem(0).Check(4)) continue;
					if (i == 1) {
						bool keyCon = true;
						main.AppData iappdat = main.AppData.GetInstance();
						global::form.FormManager iform = global::form.FormManager.GetInstance();
						for (int j = 0;j< iform.GetFormsNum();j++) {
							bririlin.unity.form.FormBase fromb = iform.GetForm (j);
							if (fromb == iappdat.frmTitle_) {
								keyCon = false;
							}
						}
						if (!keyCon) continue;
						
					}
					v.AddElement(new JInteger(i));
				}
	
				// Unload runs before the pick, so with no candidates the banner is cleared and
				// current_ becomes -1.
				Unload();
				if (v.Size() > 0) {
					// NextInt can be negative, so the remainder is made positive: -7 % 3 gives -1,
					// and Abs turns it into index 1.
					int index = JMath.Abs(random_.NextInt() % v.Size());
					current_ = ((JInteger)v.ElementAt(index)).IntValue();
					image_ = Image.Load(jar.GetData(FILENAMES[current_]), Image.Format.Default, Image.Filter.Default);
					currentBeginTime_ = JSystem.CurrentTimeMillis();
				}
				return;
			} catch (System.Exception e) {
				// Any failure reading the archive or an image leaves no banner loaded.
				Unload();
				return;
			} finally {
				if (jar != null) {
					jar.Close();
				}
				jar = null;
			}
		}

		internal void Unload() {
			if (image_ != null) {
				image_.Dispose();
			}
			image_ = null;
			current_ = -1;
		}

		/// <summary>
		/// Returns false when the banner's Y is at or below the app height, or when an AdMob view
		/// has loaded.
		/// </summary>
		internal bool Visible() {
			if (app_.GetHeight() <= GetY()) {
				return false;
			}
	
			AdMobView amv = canvas_.GetAdMobView();
			if (amv != null) {
				if (amv.IsLoad()) {
					return false;
				}
			}
			
			return true;
		}
	}
}
