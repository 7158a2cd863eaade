/*
 * Renders content into a power-of-two RenderTexture through a Unity camera on its own GameObject,
 * then composites dynamic and static mesh layers after the camera renders. CreateOffscreen
 * instantiates a prefab and stores the dynamic, static and layout delegates. It sizes the texture
 * from the layout delegate and registers the instance in a static list. LateUpdate queries the
 * layout again every frame and resizes when the rounded size or format changes. OnPostRender runs
 * the dynamic delegate, repaints statics when one of their meshes breaks, then merges every
 * layer's mesh list by queue value and draws it immediately with a per-layer matrix. Dispose and
 * OnDestroy release the textures, the graphics objects and the list entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using bririlin.common;
using bririlin.common.cfg;
using bririlin.unity.form;
using bririlin.unity.ui;
using bririlin.unity.surface;
using bririlin.unity.util;
using Graphics = bririlin.unity.ui.Graphics;
using Canvas = bririlin.unity.ui.Canvas;

namespace bririlin.unity.graphics
{
	// -------------------------------------------------------------------
	/**
		オフスクリーンレンダリング（描画の大部分を小さい画像に対して行い、
		重ね合わせて最終的な絵を出す事でシェーダーの実行を減らす機能）を
		行います。
	*/
	public class Offscreen : MonoBehaviour, IDisposable
	{
	/**
		オフスクリーンレンダリングの描画のデリゲートです。
		Createする時に使います。
			@param g 描画に使うグラフィックス
			@param offscreen 描画対象のオフスクリーン
			@return 描画が終了したら true, まだ終わってない場合は false
	*/
		public delegate bool RenderMethod( Graphics g, Offscreen offscreen );

	/**
		Createする時に使用する、オフスクリーンの大きさを決める
		デリゲートです。
		GetLayoutMethod で指定した時に呼ばれます。
			@param width オフスクリーンの幅
			@param height オフスクリーンの高さ
			@param format オフスクリーンを格納する画像のフォーマット
			@param filterMode オフスクリーンを格納する画像のフィルタモード
	*/
		public delegate void GetLayoutMethod(
			out int width, out int height, out Image.Format format, out Image.Filter filterMode );

	/**
	 * StaticRender で beginMulti した時に１つ実行されます。
	 **/
		public delegate bool MultiRenderMethod(
			Graphics g, Offscreen offscreen, int id );

		// ---------------------------------------------------------------
		private static GameObject prefabOffscreen_;

		// ---------------------------------------------------------------
		private RenderMethod		DynamicRender;
		/// <summary>
		/// Static-content delegate, run only by RenderStatics into graStatics_. OnDestroy sets it
		/// to null.
		/// </summary>
		private RenderMethod		StaticRedner;
		/// <summary>
		/// Queried once at creation and again in every LateUpdate. When it is null, LateUpdate
		/// never resizes the texture.
		/// </summary>
		private GetLayoutMethod		GetLayout;
		/// <summary>
		/// Set true by Clear, Resize, broken meshes and the end of RenderStatics. Set false after a
		/// dynamic or alter-static paint.
		/// </summary>
		private bool				isEmpty_ = true;
		/// <summary>
		/// Set by Resize so that the next OnPostRender clears the newly allocated texture to
		/// transparent black exactly once.
		/// </summary>
		private bool				clear_ = true;
		private Image				image_;
		/// <summary>
		/// Set by Dispose. Resize, RenderStatics, RenderMultiStatics, LateUpdate, OnPostRender,
		/// Flush and Clear all return early once it is true.
		/// </summary>
		private bool				dispose_;

		// ---------------------------------------------------------------
		private bool				staticRenderd_;
		/// <summary>
		/// One matrix per static layer id. Entry i is applied to graStatics_.meshManList_[i] in
		/// OnPostRender, and SetMultiStaticsTransform grows the array on demand.
		/// </summary>
		private Matrix4x4[]			staticTransform_ = new Matrix4x4[]{ Matrix4x4.identity };	// 多重化に対応させるように配列に変更
		/// <summary>
		/// Fallback matrix for static layers whose id is beyond staticTransform_, and the fill
		/// value for new slots when that array grows.
		/// </summary>
		private Matrix4x4			staticTransformGen_ = Matrix4x4.identity;
		/// <summary>
		/// Applied to the dynamic mesh layer and to text and balloon task positions after each
		/// finished dynamic render.
		/// </summary>
		internal Matrix4x4			dynamicTransform_ = Matrix4x4.identity;
		private Graphics			graDynamics_;
		private Graphics			graStatics_;
		/// <summary>
		/// Parallel per-layer arrays for the merge in OnPostRender. Slot 0 is the dynamic mesh and
		/// slot i is static layer i-1. They start at length 2, are reallocated when more layers
		/// exist, and never shrink.
		/// </summary>
		private Matrix4x4[]			renderMatrix_ = new Matrix4x4[ 2 ];
		private MeshManager[]		renderMesh_ = new MeshManager[ 2 ];
		private int[]				renderIndex_ = new int[ 2 ];
		private int[]				renderLength_ = new int[ 2 ];
		private List<MeshManager.LayerMesh>[]	renderList_ = new List<MeshManager.LayerMesh>[ 2 ];

		/// <summary>
		/// Materials drawn in the last finished pass. The list is reused with
		/// lastRenderMaterialCount_ as its logical length, so slots beyond the count are stale and
		/// are never read.
		/// </summary>
		private List<Material>		lastRenderMaterials_ = new List<Material>();

		private int					lastRenderMaterialCount_;

		// ---------------------------------------------------------------
		private static List<Offscreen>	offscreenList_ = new List<Offscreen>();
		/// <summary>
		/// True only while OnPostRender is running, and reported by IsRendering.
		/// </summary>
		private static bool				rendering_;
		/// <summary>
		/// density_ is the requested multiplier, clamped to at least 1. useDensity_ is the value
		/// AdjustDensity allows for the current layout size.
		/// </summary>
		private int						density_ = 1;
		internal int					useDensity_ = 1;
		/// <summary>
		/// Multiplies the camera depth in OnPostRender when GetDepthBits() is 16 or less.
		/// </summary>
		internal static float			lowDepthScaling_ = 1f;
		internal static int				DepthBits;

		// ---------------------------------------------------------------
		private Offscreen()
		{
		}

		// ---------------------------------------------------------------
		public Image Image
		{
			get { return image_; }
		}

		// ---------------------------------------------------------------
		public bool IsEmpty
		{
			get { return isEmpty_; }
		}

		// ---------------------------------------------------------------
		public int Density
		{
			get { return density_; }
		}

		// ---------------------------------------------------------------
		public int Width
		{
			// This is the real texture width, which includes useDensity_ and the power-of-two
			// sizing in Resize with a floor of 32. It is not the width reported by the layout
			// delegate.
			get { return image_.GetWidth(); }
		}

		// ---------------------------------------------------------------
		public int Height
		{
			get { return image_.GetHeight(); }
		}

		// ---------------------------------------------------------------
		public static Offscreen CreateOffscreen(
			RenderMethod dynamicRender, RenderMethod staticRender, GetLayoutMethod layout
			,int order = 0, int density = 1
		)
		{
	      // All of the setup runs inside the UI-thread delegate, and its return value is cast back
	      // to Offscreen for the caller.
	      return (Offscreen)IApplication.GetCurrentApp().RunOnUiThread( delegate
			{
				// The prefab is loaded once and cached in a static field shared with Render(Image,
				// RenderMethod) and AdjustDensity.
				if( prefabOffscreen_ == null ){
					prefabOffscreen_ = (GameObject)Resources.Load( "Prefabs/Offscreen" );
				}

				GameObject gameObject = (GameObject)Instantiate( prefabOffscreen_ );

				gameObject.SetActive( true );

				Camera camera = gameObject.GetComponent< Camera >();
				// Each camera's depth is offset from -100 by order. For example, order 5 gives
				// depth -95, and Unity renders lower-depth cameras first.
				camera.depth = -100 + order;

				// A density below 1 is raised to 1. For example, 0 or -2 becomes 1.
				if( density < 1 ){
					density = 1;
				}

				gameObject.AddComponent< Offscreen >();

				Offscreen offscreen = gameObject.GetComponent< Offscreen >();
				offscreen.DynamicRender = dynamicRender;
				offscreen.StaticRedner = staticRender;
				offscreen.GetLayout = layout;
				offscreen.density_ = density;
				offscreen.useDensity_ = density;

				// The instance is registered before it is sized, so DisposeAll and OnDestroy can
				// find it in the static list.
				offscreenList_.Add( offscreen );

				//転送先テクスチャ作成
				RenderTexture renderTexture = new RenderTexture(
					1, 1, 24
					,RenderTextureFormat.ARGB32
				);
				renderTexture.enableRandomWrite	= false;

				// A 1x1 placeholder texture gives Resize a non-null image_ to replace, because
				// Resize returns false while image_ is null.
				offscreen.image_ = new Image( renderTexture );

				int			width;
				int			height;
				Image.Format	format;
				Image.Filter	filterMode;

				offscreen.GetLayout( out width, out height,out format, out filterMode );

				offscreen.useDensity_ = AdjustDensity( width, height, offscreen.density_ );
				// force is true so the 1x1 placeholder is always replaced, even when the requested
				// format and size would otherwise match it.
				offscreen.Resize( width * offscreen.useDensity_, height * offscreen.useDensity_, format, filterMode, true );
				if( offscreen.useDensity_ > 1 ){
					// Records the logical size without density. For example, a 1024-wide texture
					// at density 2 gets a standardWidth_ of 512.
					offscreen.image_.standardWidth_ = offscreen.image_.GetWidth() / offscreen.useDensity_;
					offscreen.image_.standardHeight_ = offscreen.image_.GetHeight() / offscreen.useDensity_;
				}

				// graStatics_ is created once per instance. graDynamics_, by contrast, is
				// recreated by Resize for every new texture.
				offscreen.graStatics_ = new Graphics( offscreen, false );

				return offscreen;
			}, true );
		}

		// ---------------------------------------------------------------
/**
		指定したオフスクリーンの内容を落書きします。
			@param image 内容を書き換えたいオフスクリーン
			@param render 描画用のデリゲート
*/
		public static void Render( Image image, RenderMethod render )
		{
	      // Renders one time: a temporary offscreen draws with render as its dynamic delegate, the
	      // camera is rendered synchronously, the pixels are copied into image's Texture2D, and
	      // the temporary offscreen is disposed. image.GetImage() must be a Texture2D because it
	      // is cast to one.
	      IApplication.GetCurrentApp().RunOnUiThread( () => {
				// This only writes a log entry. The rest of the method still runs.
				if( IApplication.GetCurrentApp().IsRendering() ){
					Log.Info( "Offscreen#Render:アプリケーションがレンダリング中の為、この関数は実行出来ません。" );
				}
				if( prefabOffscreen_ == null ){
					prefabOffscreen_ = (GameObject)Resources.Load( "Prefabs/Offscreen" );
				}

				GameObject gameObject = (GameObject)Instantiate( prefabOffscreen_ );
				// Clears to transparent black, so areas the delegate does not draw end up with
				// zero alpha in the target image.
				gameObject.GetComponent<Camera>().clearFlags = CameraClearFlags.Color;
				gameObject.GetComponent<Camera>().backgroundColor = new Color( 0,0,0, 0 );

				gameObject.AddComponent< Offscreen >();

				Offscreen offscreen = gameObject.GetComponent< Offscreen >();
				// The temporary offscreen is not added to offscreenList_ and has no GetLayout, so
				// LateUpdate never resizes it and DisposeAll does not reach it.
				offscreen.DynamicRender = render;

				//転送先テクスチャ作成
				RenderTexture renderTexture = new RenderTexture(
					1, 1, 24
					,RenderTextureFormat.ARGB32
				);
				renderTexture.enableRandomWrite	= false;

				offscreen.image_ = new Image( renderTexture );

				// The texture is sized and formatted from the target image. Because of
				// power-of-two rounding it can be larger than the image.
				offscreen.Resize( image.GetWidth(), image.GetHeight(), (Image.Format)((Texture2D)image.GetImage()).format, (Image.Filter)image.GetImage().filterMode, true );
				offscreen.image_.SetAlphaType( image.GetAlphaType() );

				// Camera.Render triggers this component's OnPostRender, which runs the delegate
				// before the pixels are read back.
				gameObject.GetComponent<Camera>().Render();

				Texture2D texture = ((Texture2D)image.GetImage());
				// ReadPixels reads from the active RenderTexture, so the offscreen texture is made
				// active for the copy and reset to null afterwards.
				RenderTexture.active = (RenderTexture)offscreen.Image.GetImage();
				if( Config.UNITY_EDITOR ){
					texture.ReadPixels( new Rect( 0, 0, image.GetWidth(), image.GetHeight() ), 0, 0 );
				}else
				if( Config.APPLI_TYPE == 3 ){//原因不明だが上下が反転してしまう
					Texture2D tex2 = new Texture2D( offscreen.GetWidth(), offscreen.GetHeight() );
					tex2.ReadPixels( new Rect( 0, 0, tex2.width, tex2.height ), 0, 0 );
					tex2.Apply();
					// The row offset equals the unused height when the texture is taller than the
					// image. For example, a 256-high texture with a 200-high image gives 56.
					int offy = offscreen.GetHeight() - image.GetHeight();
					texture.SetPixels( 0,0, image.GetWidth(), image.GetHeight(), tex2.GetPixels( 0, offy, image.GetWidth(), image.GetHeight() ) );
					Destroy( tex2 );
					tex2 = null;
				}else{
					// Reads the image-sized rectangle whose y origin is the texture height minus
					// the image height, using the same offset as the branch above.
					texture.ReadPixels( new Rect( 0, offscreen.GetHeight() - image.GetHeight(), image.GetWidth(), image.GetHeight() ), 0, 0 );
				}
				texture.Apply();
				RenderTexture.active = null;

				offscreen.Dispose();
			} ,true );
		}

		// ---------------------------------------------------------------
		/**
		オフスクリーンに関連づけられたカメラを Render メソッドを
		使って実行します。
		*/
		public void Render()
		{
	      // Renders the camera synchronously on the UI thread, which runs OnPostRender once
	      // outside the normal frame loop.
	      IApplication.GetCurrentApp().RunOnUiThread( () =>
			{
				GetComponent<Camera>().Render();
			},true );
		}

		// ---------------------------------------------------------------
		private bool Resize(
			int width, int height
			,Image.Format format = Image.Format.ARGB32
			,Image.Filter filterMode = Image.Filter.Default
			,bool force = false
		)
		{
			//if it is not prepared.
			if( image_ == null || dispose_ ) return false;

			// Default format and filter values are mapped to concrete ones before they are
			// compared with the existing texture.
			if( format == Image.Format.Default ) format = Image.Format.ARGB32;
			if( filterMode == Image.Filter.Default ) filterMode = Image.DEFAULT_FILTER;

			return (bool)IApplication.GetCurrentApp().RunOnUiThread(delegate
			{
				// Each side is converted to a power of two, with a minimum of 32. For example, a
				// request of 20x20 ends up at least 32x32.
				int		powerWidth = Image.GetPowerOf2Value( width );
				int		powerHeight = Image.GetPowerOf2Value( height );

				if( powerWidth < 32 ) powerWidth = 32;
				if( powerHeight < 32 ) powerHeight = 32;

				RenderTexture oldTexture = (RenderTexture)image_.GetImage();

				// When the rounded size and format already match and force is false, the texture
				// is kept. Only the filter mode and alpha type are updated, and the method returns
				// false.
				if( ! force &&
					powerWidth == image_.GetWidth() && powerHeight == image_.GetHeight() &&
					Image.GetRenderTextureFormat( format ) == oldTexture.format
				){
					if( (int)filterMode != (int)oldTexture.filterMode ){
						oldTexture.filterMode = (FilterMode)filterMode;
					}

					if( Image.IsAlphaFormat( format ) ){
						image_.SetAlphaType( 1 );
					}else{
						image_.SetAlphaType( 0 );
					}

					return false;
				}

				// The camera is detached from the old texture before image_ disposes it.
				GetComponent<Camera>().targetTexture = null;

				image_.Dispose();

				RenderTexture renderTexture = new RenderTexture(
					powerWidth, powerHeight, 24
					,Image.GetRenderTextureFormat( format )
				);
				renderTexture.enableRandomWrite	= false;
				renderTexture.filterMode = (FilterMode)filterMode;

				image_ = new Image( renderTexture );

				if( Image.IsAlphaFormat( format ) ){
					image_.SetAlphaType( 1 );
				}else{
					image_.SetAlphaType( 0 );
				}

				// Logs when the created texture's format differs from the one requested.
				if( Config.PRINT && Image.GetRenderTextureFormat( format ) != renderTexture.format )
				{
					Log.Info( "" + format + " は使用しないでください。" );
				}

				// An orthographic half-height equal to half the texture height, with the camera
				// centred on the texture, makes one world unit equal one pixel. For example,
				// 512x256 gives size 128 and position (256,128).
				GetComponent<Camera>().orthographicSize = image_.GetHeight() / 2;
				GetComponent<Camera>().transform.position = new Vector3(
					image_.GetWidth() / 2, image_.GetHeight() / 2
					,GetComponent<Camera>().transform.position.z
				);

				GetComponent<Camera>().targetTexture = renderTexture;

				// graDynamics_ is rebuilt for every new texture, and the old one is released
				// first.
				if( graDynamics_ != null ) graDynamics_.Dispose( false );
				graDynamics_ = new Graphics( this, true );

				// The new texture starts empty, and clear_ makes the next OnPostRender clear it.
				isEmpty_ = true;
				clear_ = true;

				return true;
			}, true );
		}

		// ---------------------------------------------------------------
		public void SetStaticsTransform( float x, float y, float depth = 0,float scaleX = 1, float scaleY = 1 )
		{
			// Offsets are in logical pixels scaled by useDensity_, with y and depth negated. For
			// example, x=10, y=5 at density 2 gives a translation of (20,-10,-depth).
			SetStaticsTransform( Matrix4x4.TRS ( new Vector3( x * useDensity_, -y * useDensity_, -depth ),Quaternion.identity, new Vector3( scaleX,scaleY, 1 ) ) );
		}
		public void SetStaticsTransform( Matrix4x4 matrix )
		{
			// Sets the fallback and overwrites every existing per-id entry, which discards earlier
			// SetMultiStaticsTransform values.
			staticTransformGen_ = matrix;
			for( int i = 0 ; i < staticTransform_.Length ; i ++ ){
				staticTransform_[i] = matrix;
			}
		}

// 多重化対応して追加
		// ---------------------------------------------------------------
		public void SetMultiStaticsTransform( int id, int x, int y, int depth = 0,float scaleX = 1, float scaleY = 1 )
		{
			SetMultiStaticsTransform( id, Matrix4x4.TRS ( new Vector3( x * useDensity_, -y * useDensity_, -depth ),Quaternion.identity, new Vector3( scaleX,scaleY, 1 ) ) );
		}
		public void SetMultiStaticsTransform( int id, Matrix4x4 matrix )
		{
			if( id >= staticTransform_.Length ){
				// Grows the array to id+1. New slots get the fallback, then the old entries are
				// copied over it. For example, length 1 with id 3 gives [old, gen, gen, matrix].
				Matrix4x4[]			newStaticTransform = new Matrix4x4[id+1];
				for( int i = 0 ; i < newStaticTransform.Length ; i ++ ){
					newStaticTransform[i] = staticTransformGen_;
				}
				Array.Copy( staticTransform_, newStaticTransform, staticTransform_.Length );
				staticTransform_ = newStaticTransform;
			}
			staticTransform_[id] = matrix;
		}

		// ---------------------------------------------------------------
		public void SetDynamicsTransform( float x, float y, float depth = 0,float scaleX = 1, float scaleY = 1 )
		{
			dynamicTransform_ = Matrix4x4.TRS ( new Vector3( x * useDensity_, -y * useDensity_, -depth ),Quaternion.identity, new Vector3( scaleX,scaleY, 1 ) );
		}
		public void SetDynamicsTransform( Matrix4x4 matrix )
		{
			dynamicTransform_ = matrix;
		}

		// ---------------------------------------------------------------
		/**
		深度バッファが16ビット以下の時のZ軸スケール（初期値は1）を設定します。
		*/
		public static void SetLowDepthScaling( float scale = 1024f )
		{
			// Calling this without an argument sets 1024, while the field itself starts at 1.
			lowDepthScaling_ = scale;
		}

		// ---------------------------------------------------------------
		public void RenderStatics()
		{
			// Paints the static delegate into graStatics_ under layer id -1. Setting
			// staticRenderd_ makes OnPostRender skip this until a static mesh breaks.
			if( graStatics_ == null || dispose_ ) return;

			Canvas canvas = Canvas.GetInstance();

			if( StaticRedner != null ){
				Graphics graphics = canvas.BeginPaint( graStatics_, -1 );
				if( graphics != null ){
					try {
						if( useDensity_ > 1 ){
							// Every paint path in this class applies the same 100 * useDensity_
							// scale. For example, density 2 gives 200.
							graphics.Scale( 100 * useDensity_ );
						}
						StaticRedner( graphics, this );
					}finally{
						canvas.EndPaint( graphics, -1 );
						isEmpty_ = false;
					}
				}
			}
			staticRenderd_ = true;
			isEmpty_ = true;
		}

		// ---------------------------------------------------------------
		public void RenderAlterStatics( RenderMethod method )
		{
			Canvas canvas = Canvas.GetInstance();

			// Called from OnPostRender with a null method when a mesh from the previous merge has
			// AlterStaticMesh set. Unlike RenderStatics, it does not check dispose_.
			Graphics graphics = canvas.BeginAlterStaticRender( graStatics_, -1 );
			if( graphics != null ){
				try {
					if( useDensity_ > 1 ){
						graphics.Scale( 100 * useDensity_ );
					}
					if( method != null ){
						method( graphics, this );
					}
				} finally {
					canvas.EndAlterStaticRender( graphics, -1 );
					isEmpty_ = false;
				}
			}
		}

// 多重化対応して追加
		// ---------------------------------------------------------------
		public void RenderMultiStatics( int id, MultiRenderMethod method )
		{
			if( graStatics_ == null || dispose_ ) return;

			Canvas canvas = Canvas.GetInstance();

			// id selects which static mesh layer is painted, and SetMultiStaticsTransform gives
			// that layer its own matrix.
			Graphics graphics = canvas.BeginPaint( graStatics_, id );
			if( graphics != null ){
				try {
					if( useDensity_ > 1 ){
						graphics.Scale( 100 * useDensity_ );
					}
					method(graphics, this, id );
				}finally{
					canvas.EndPaint( graphics, id );
				}
			}
			isEmpty_ = true;
		}

		// ---------------------------------------------------------------
		public void Dispose()
		{
	      IApplication.GetCurrentApp().RunOnUiThread( () =>
			{
				// dispose_ is set first so that frame callbacks return early. The actual resource
				// release happens in OnDestroy.
				dispose_ = true;
				GetComponent<Camera>().targetTexture = null;
				// For one specific device model, destruction of the GameObject is delayed by 5
				// seconds.
				if( SystemInfo.deviceModel == "motorola Nexus 6" ){
					Destroy( gameObject, 5 );
				}else
				Destroy( gameObject );
			},true );
		}

		// ---------------------------------------------------------------
		private void OnDestroy()
		{
			if( image_ != null ) image_.Dispose();
			image_ = null;
			if( graDynamics_ != null ) graDynamics_.Dispose( false );
			graDynamics_ = null;
			if( graStatics_ != null ) graStatics_.Dispose( false );
			graStatics_ = null;
			DynamicRender = null;
			StaticRedner = null;
			isEmpty_ = true;
			// Removes the instance from the static list so DisposeAll no longer sees it.
			offscreenList_.Remove( this );
		}

		// ---------------------------------------------------------------
		public static void DisposeAll()
		{
			// The loop runs backwards so that RemoveAt keeps the remaining indices valid. Dispose
			// is posted to the UI thread, and the later Remove in OnDestroy no longer finds the
			// entry.
			for( int i = offscreenList_.Count-1; i >= 0; i -- ){
				offscreenList_[i].Dispose();
				offscreenList_.RemoveAt( i );
			}
		}

		// ---------------------------------------------------------------
		private void LateUpdate()
		{
			//if it is disposes. (not prepared.)
			if( image_ == null || dispose_ ) return;

			if( GetLayout == null ) return;

			int			width;
			int			height;
			Image.Format	format;
			Image.Filter	filterMode;

			GetLayout( out width, out height,out format, out filterMode );

			// The layout is queried every frame. Resize is not forced here, so the texture is
			// reallocated only when the rounded size, the format or the density changes.
			useDensity_ = AdjustDensity( width, height, density_ );
			Resize( width * useDensity_, height * useDensity_, format, filterMode );
			if( useDensity_ > 1 ){
				image_.standardWidth_ = image_.GetWidth() / useDensity_;
				image_.standardHeight_ = image_.GetHeight() / useDensity_;
			}
		}

		// ---------------------------------------------------------------
		private void OnPostRender()
		{
			//if it is disposes. (not prepared.)
			if( image_ == null || dispose_ ) return;

			//get application
			IApplication app = IApplication.GetCurrentApp();
			FormManagerBase fam = app.GetFormManager();
			// Nothing is drawn while the form manager reports a form change, and rendering_ stays
			// false.
			if( fam.IsFormChanging() ){
				return;
			}

			rendering_ = true;

			try {
				//start drawing on graphics
				Canvas canvas = Canvas.GetInstance();


				MeshManager 	meshMan = graDynamics_.GetMeshManager();

				// The one-time clear after Resize happens here, while the camera's target texture
				// is the current render target.
				if( clear_ ){
					Clear( 0,0,0,0 );
					clear_ = false;
				}
	    		if( meshMan.CheckBrokenMesh() ){
					isEmpty_ = true;
				}
				if( graStatics_ != null ){
					// Any broken static mesh forces RenderStatics to run again below.
					for( int i = 0 ; i < graStatics_.meshManList_.Length ; i ++ ){
						if( graStatics_.meshManList_[i] != null && graStatics_.meshManList_[i].CheckBrokenMesh() ){
							staticRenderd_ = false;
							isEmpty_ = true;
							break;
						}
					}
				}

				if( ! staticRenderd_ ){
					RenderStatics();
				}

				//回転拡大縮小が掛かる場合は、描画時点で先に実行しておく
				bool isAlterStatic = false;
				// renderMesh_ still holds the layers from the previous merge, so the
				// AlterStaticMesh check uses last frame's meshes.
				foreach( MeshManager meshMng in renderMesh_ ){
					if( meshMng != null && meshMng.AlterStaticMesh ) isAlterStatic = true;
				}
				if( isAlterStatic ){
					RenderAlterStatics( null );
				}

				Graphics graphics = canvas.BeginPaint( graDynamics_ , -1 );
				if( graphics != null )
				{
					// The task counts are saved and reset to zero so that the delegate's drawing
					// refills them. If the delegate reports it is not finished, they are restored.
					int textRenderTasksNum = image_.textRenderTasksNum_;
					int balloonRenderTasksNum = image_.balloonRenderTasksNum_;
					int touchTasksNum = image_.touchTasksNum_;
					if( touchComponentBuffer_.Length < image_.touchTasksNum_ ){
						touchComponentBuffer_ = new TouchComponent[image_.touchTasksNum_];
					}
					for( int i = 0 ; i < image_.touchTasksNum_ ; i ++ ){
						touchComponentBuffer_[i] = image_.touchTasks_[i].Component;
					}
					image_.textRenderTasksNum_ = 0;
					image_.balloonRenderTasksNum_ = 0;
					image_.touchTasksNum_ = 0;

	    			if( useDensity_ > 1 ){
						graphics.Scale( 100 * useDensity_ );
					}
					// The delegate returns true when it has finished. A null delegate counts as
					// finished, so the layers are still composited.
					bool retry = false;
					try {
						if( DynamicRender == null ){
							retry = true;
						}else{
							retry = DynamicRender( graphics, this );
						}
					} finally {
						canvas.EndPaint( graphics , -1 );
						isEmpty_ = false;
					}

					if( retry ){
						// Decrements hasCount for the touch components recorded before this paint.
						for( int i = 0 ; i < touchTasksNum ; i ++ ){
							touchComponentBuffer_[i].hasCount --;
						}
						textRenderTasksNum = 0;
						touchTasksNum = 0;

						int	cameraDepth = graphics.cameraDepth_;
						if( GetDepthBits() <= 16 ){
							// On depth buffers of 16 bits or less, depth is scaled. For example,
							// depth 3 with scaling 1024 becomes 3072.
							cameraDepth = (int)(cameraDepth * lowDepthScaling_);
						}
						Matrix4x4	depthMatrix = Matrix4x4.TRS ( new Vector3( 0,0, cameraDepth ),Quaternion.identity, new Vector3( 1,1, 1 ) );

						// One dynamic layer plus one layer for each static mesh manager slot.
						int				layerNum = 1;

						if( graStatics_ != null ){
							layerNum += graStatics_.meshManList_.Length;
						}
						if( layerNum > renderMesh_.Length ){
							renderMesh_ = new MeshManager[layerNum];
							renderMatrix_ = new Matrix4x4[layerNum];
							renderIndex_ = new int[layerNum];
							renderLength_ = new int[layerNum];
							renderList_ = new List<MeshManager.LayerMesh>[layerNum];
						}

						for( int li = 0 ; li < layerNum ; li ++ ){

							if( li == 0 ){
								renderMesh_[li] = meshMan;
								renderMatrix_[li] = dynamicTransform_ * depthMatrix;
							}else{
								int index = li-1;
								renderMesh_[li] = graStatics_.meshManList_[index];
								if( index < staticTransform_.Length ){
									renderMatrix_[li] = staticTransform_[index];
								}else{
									renderMatrix_[li] = staticTransformGen_;
								}
								// Static layers are also shifted up by the texture height before
								// the depth offset is applied.
								renderMatrix_[li] = renderMatrix_[li] * Matrix4x4.TRS ( new Vector3( 0, GetHeight(), 0 ),Quaternion.identity, new Vector3( 1,1, 1 ) );
								renderMatrix_[li] = renderMatrix_[li] * depthMatrix;
							}

							renderIndex_[li] = 0;
							renderLength_[li] = 0;
							if( renderMesh_[li] != null ){
								renderLength_[li] = renderMesh_[li].layerMeshesNum_;
								renderList_[li] = renderMesh_[li].layerMeshes_;
							}
						}

						lastRenderMaterialCount_ = 0;
						int lastLayer = int.MinValue;
						// Merges the layers by queue. Each pass picks the layer whose current
						// entry has the lowest Queue, with ties going to the lower slot. It then
						// draws that layer's consecutive entries with the same Queue. For example,
						// dynamic [1,3] and static [2] draw in the order 1, 2, 3.
						while( true )
						{
							int		minQueue = 0;
							int		minLayer = -1;
							for( int li = 0 ; li < layerNum ; li ++ ){

								if( renderIndex_[li] >= renderLength_[li] ){
									continue;
								}
								int layerQueue = renderList_[li][renderIndex_[li]].Queue;
								if( minLayer == -1 || layerQueue < minQueue ){
									minLayer = li;
									minQueue = layerQueue;
								}
							}

							if( minLayer == -1 ){
								break;
							}

							List<MeshManager.LayerMesh>	list = renderList_[minLayer];
							int							queue = list[renderIndex_[minLayer]].Queue;
							while( renderIndex_[minLayer] < renderLength_[minLayer] && 
								   queue == list[renderIndex_[minLayer]].Queue ){
								// Entries with no indices are skipped and do not affect lastLayer.
								if( list[renderIndex_[minLayer]].Layer.GetIndexCount() > 0 ){
									// The depth buffer is cleared whenever the drawn Layer.layer
									// changes, so each layer's meshes only depth-test against each
									// other.
									if( lastLayer != int.MinValue && lastLayer != list[renderIndex_[minLayer]].Layer.layer ){
										GL.Clear( true, false, Color.white );
									}
									lastLayer = list[renderIndex_[minLayer]].Layer.layer;
								
									Material material = list[renderIndex_[minLayer]].Material;
									material.NotAccessFrame = 0;
									// Pass 0 of the material is set, then each group's mesh is
									// drawn immediately with the matrix for its layer slot.
									material.SetPass( 0 );
									foreach( MeshBuilder.Group group in list[renderIndex_[minLayer]].Layer.groups )
									{
										UnityEngine.Graphics.DrawMeshNow( group.mesh, renderMatrix_[minLayer] );
										if( Log.IsLoggingDrawCall ) Log.AddLogDrawCall( material, 1 );
									}
									Image image = material.GetImage();
									if( image != null )
									{
										image.checkCount_ = Config.checkCount_;
									}

									// The list grows only when the count passes its size, so slots
									// are reused from frame to frame.
									if( lastRenderMaterialCount_ >= lastRenderMaterials_.Count ){
										lastRenderMaterials_.Add( null );
									}
									lastRenderMaterials_[lastRenderMaterialCount_] = material;
									lastRenderMaterialCount_ ++;
								}
								renderIndex_[minLayer] ++;
							}
						}

						for( int i = 0 ; i < image_.textRenderTasksNum_ ; i++ ){
							Image.TextRenderTask	task = image_.textRenderTasks_[i];

							// Task positions use y-down coordinates, so y is negated before and
							// after the dynamic transform is applied.
							Vector3 trans = dynamicTransform_.MultiplyPoint( new Vector3( task.X, -task.Y,0 ) );
							task.X = trans.x;
							task.Y = -trans.y;

							image_.textRenderTasks_[i] = task;
						}
						for( int i = 0 ; i < image_.balloonRenderTasksNum_ ; i++ ){
							Image.BalloonRenderTask	task = image_.balloonRenderTasks_[i];

							Vector3 trans = dynamicTransform_.MultiplyPoint( new Vector3( task.X, -task.Y,0 ) );
							task.X = trans.x;
							task.Y = -trans.y;

							image_.balloonRenderTasks_[i] = task;
						}
					}else{
						// On an unfinished frame, the previous task counts are restored and the
						// last finished pass's materials are marked as in use, so their images are
						// kept.
						image_.textRenderTasksNum_ = textRenderTasksNum;
						image_.balloonRenderTasksNum_ = balloonRenderTasksNum;
						image_.touchTasksNum_ = touchTasksNum;

						for( int i = 0 ; i < lastRenderMaterialCount_ ; i ++ ){
							Material material = lastRenderMaterials_[i];
							material.NotAccessFrame = 0;
							Image image = material.GetImage();
							if( image != null )
							{
								image.checkCount_ = Config.checkCount_;
							}
						}
					}
				}
			} catch( Exception e ) {
				// Exceptions are logged rather than rethrown, and the finally block always clears
				// rendering_.
				Log.Info( e );
			} finally {
				rendering_ = false;
			}
		}

		// ---------------------------------------------------------------
		internal void Flush()
		{
			//if it is disposes. (not prepared.)
			if( image_ == null || dispose_ ) return;

			// Ends the current dynamic mesh, renders it now with dynamicTransform_, and then
			// starts a new mesh for further drawing.
			MeshManager meshMan = graDynamics_.GetMeshManager();

			meshMan.EndMesh();

    		meshMan.RenderMesh( dynamicTransform_ );

			meshMan.BeginMesh();
		}

		// ---------------------------------------------------------------
		public int GetWidth()
		{
			return image_.GetWidth();
		}

		// ---------------------------------------------------------------
		public int GetHeight()
		{
			return image_.GetHeight();
		}

		// ---------------------------------------------------------------
		public static bool IsRendering()
		{
			return rendering_;
		}

		// ---------------------------------------------------------------
		public void Clear( int color )
		{
			//if it is disposes. (not prepared.)
			if( image_ == null || dispose_ ) return;

			UnityEngine.Color textureColor = Graphics.ArgbToColor( color );
			
			// Formats without alpha are cleared with alpha forced to 1.
			if( image_.format_ == Image.Format.RGB24 ||
				image_.format_ == Image.Format.RGB565 ){
				textureColor.a = 1f;
			}

			isEmpty_ = true;

			// Only the color buffer is cleared. The depth buffer is left as it was.
			GL.Clear( false, true, textureColor );
		}

		// ---------------------------------------------------------------
		public void Clear( int r, int g, int b, int a = 255 )
		{
			Clear( Graphics.GetColorOfRGB( r, g, b, a ) );
		}

		// ---------------------------------------------------------------
		public static int GetDepthBits()
		{
			return DepthBits;
		}

		// ---------------------------------------------------------------
		private static int AdjustDensity( int width, int height, int density )
		{
			//最初の1回だけ最大解像度を調べる
			if( RESOLUTION_MAX == -1 )
			{
				// The probe runs only when a request first exceeds 1024 on either side. Otherwise
				// RESOLUTION_MAX stays -1, density is returned unchanged, and a later call may
				// still probe.
				if( width * density > 1024 ||
					height * density > 1024 )
				{
					if( prefabOffscreen_ == null ){
						prefabOffscreen_ = (GameObject)Resources.Load( "Prefabs/Offscreen" );
					}

					GameObject gameObject = (GameObject)Instantiate( prefabOffscreen_ );

					gameObject.GetComponent<Camera>().clearFlags = CameraClearFlags.Color;
					gameObject.GetComponent<Camera>().backgroundColor = new Color( 0,0,0, 0 );

					gameObject.AddComponent< Offscreen >();

					Offscreen offscreen = gameObject.GetComponent< Offscreen >();
					offscreen.DynamicRender = new RenderMethod( delegate( Graphics g, Offscreen ofs ) {
							ofs.Clear( 255, 0, 255, 255 );	//マゼンタ
							return true;
						} );

					//転送先テクスチャ作成
					RenderTexture renderTexture = new RenderTexture(
						1, 1, 24
						,RenderTextureFormat.ARGB32
					);
					renderTexture.enableRandomWrite	= false;

					offscreen.image_ = new Image( renderTexture );

					// Tries 8192, then 4096, then 2048. Each try accepts the size when the texture
					// width reached it and the sampled pixel is magenta. If all three fail, the
					// final halving leaves 1024.
					RESOLUTION_MAX = 1024 * 8;

					for( int i = 0; i < 3; i ++ )	//３回試して駄目だったらリサイズを２で割る
					{
						offscreen.Resize( RESOLUTION_MAX, RESOLUTION_MAX, Image.Format.ARGB32, Image.Filter.Point, true );
						offscreen.image_.SetAlphaType( 0 );
	
						gameObject.GetComponent<Camera>().Render();
			
						Texture2D texture = new Texture2D( 10, 10, TextureFormat.ARGB32, false );
						RenderTexture.active		= (RenderTexture)offscreen.Image.GetImage();
						if( Config.UNITY_EDITOR ){
							texture.ReadPixels( new Rect( 0, 0, 10, 10 ), 0, 0 );
						}else{
							texture.ReadPixels( new Rect( 0, offscreen.GetHeight() - 10, 10, 10 ), 0, 0 );
						}
						texture.Apply();
						RenderTexture.active		= null;

						// Samples the pixel at (5,5) counted from the top of the 10x10 read-back.
						Color color = texture.GetPixel( 5, texture.height - 1 - 5 );
						UnityEngine.Object.Destroy( texture );

						if( ((RenderTexture)offscreen.Image.GetImage()).width >= RESOLUTION_MAX &&
							Graphics.ColorToArgb( color ) == Graphics.GetColorOfRGB( 255,0,255 )
						){
							break;
						}
						RESOLUTION_MAX /= 2;
					}
					offscreen.Dispose();
				}
			}

			if( RESOLUTION_MAX == -1 ){
				return density;
			}

			// Density is lowered one step at a time until both sides fit. For example, width 1500,
			// density 3 and a maximum of 4096 gives 4500, which is too large, so the result is 2
			// (3000 fits).
			int res = density;
			while( res > 1 )
			{
				if( width   * res > RESOLUTION_MAX ||
					height  * res > RESOLUTION_MAX )
				{
					res --;
				}else{
					break;
				}
			}
			// Logs at most once per process, and only in debug builds.
			if( Config.DEBUG && density != res && ! WARNING ){
				Log.Info( "オフスクリーンの解像度が最大サイズを超えたため、density が " + density + " から " + res + " へ低下しました。" );
				WARNING = true;
			}
			return res;
		}
		
		private static bool	WARNING = false;
		/// <summary>
		/// -1 means the maximum size has not been probed yet.
		/// </summary>
		private static int	RESOLUTION_MAX = -1;
		/// <summary>
		/// Holds the touch components from the previous frame. It grows to the task count and never
		/// shrinks.
		/// </summary>
		private TouchComponent[]	touchComponentBuffer_ = new TouchComponent[0];
	}
}
