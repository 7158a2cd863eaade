using System;
using System.Collections.Generic;

using UnityEngine;
using java.io;
using java.lang;
using bririlin.unity.graphics;
using bririlin.unity.surface;
using bririlin.unity.util;

namespace bririlin.unity.ui {
	/// <summary>
	/// An image the framework draws: an engine texture with its format, filter and alpha type.
	/// An image made from a resource keeps its source bytes and makes the texture when first
	/// used; with expiration on, a texture not used for that many frames is let go and made
	/// again on the next use. An image drawn to offscreen keeps the text, balloon and touch
	/// tasks to play back when it is itself drawn on screen.
	/// </summary>
	public partial class Image {
		/// <summary>Pixel formats, valued as the engine's texture formats.</summary>
		public enum Format {
			Default = 0,
			ARGB4444 = 2,
			RGB24 = 3,
			ARGB32 = 5,
			RGB565 = 7,
		}

		/// <summary>Texture filters, valued as the engine's filter modes.</summary>
		public enum Filter {
			Default = -1,
			Point = 0,
			Bilinear = 1,
			Trilinear = 2,
		}

		public enum Result {
			Success,
			Failure,
			Over,
		}

		/// <summary>A string drawn on an offscreen image, drawn again when the image is drawn on screen.</summary>
		public struct TextRenderTask {
			public string Text;
			public float X;
			public float Y;
			public int Anchor;
			public int Color;
			public Font Font;

			public TextRenderTask(string text, float x, float y, int anchor, int color, Font font) {
				Text = text;
				X = x;
				Y = y;
				Anchor = anchor;
				Color = color;
				Font = new Font(font);
			}
		}

		/// <summary>A balloon drawn on an offscreen image, drawn again when the image is drawn on screen.</summary>
		public struct BalloonRenderTask {
			public Balloon Balloon;
			public float X;
			public float Y;
			public Offscreen Offscreen;

			public BalloonRenderTask(Balloon balloon, float x, float y, Offscreen offscreen) {
				Balloon = balloon;
				X = x;
				Y = y;
				Offscreen = offscreen;
			}
		}

		/// <summary>A touch area registered on an offscreen image for the surface it is shown on.</summary>
		public struct TouchTask {
			public SurfaceBase Surface;
			public TouchComponent Component;
		}

		/// <summary>The filter used where Filter.Default is asked for.</summary>
		public static Filter DEFAULT_FILTER = Filter.Bilinear;

		/// <summary>Frames an image made from source data keeps its texture unused (0: kept).</summary>
		private static int sourceImageValidateFrames_;

		/// <summary>Time spent making textures this frame (ms); the application clears it every frame.</summary>
		public static long asyncImageTime_;

		internal Texture image_;
		internal Format format_ = Format.Default;
		private Filter filter_ = Filter.Default;
		private int alphaType_;
		private string name_;
		private bool disposed_;
		private int width_;
		private int height_;

		/** A value the game keeps with the image (the touch value of a banner). */
		public int Event_Value;

		internal int standardWidth_;
		internal int standardHeight_;
		internal int checkCount_;
		internal int renderQueue_;
		internal int imageAtlasId_ = -1;
		internal ImageAtlas.AtlasRegion atlasRegion_;

		// Source of a lazily made texture.
		internal byte[] src_;
		internal byte[] optSrc_;
		internal string file_;
		internal string paletteFile_;
		internal bool useBin_;
		private int rsId_ = -1;
		private int rcId_ = -1;
		private string resPath_;

		// Expiration: the texture is let go after expirationFrames_ frames without use.
		private bool expiration_;
		private int expirationFrames_;
		private int lastUseFrame_;
		internal bool lockExpiration_;
		private int useCount_;
		private int transparentColor_;

		// Optimized (split into blocks drawn from sub images) layout, from the option file.
		internal int optimizePass_;
		internal int optimizeBlockWidth_;
		internal int optimizeBlockHeight_;
		internal int optimizeWidthNum_;
		internal int optimizeHeightNum_;
		internal int[] optimizeSeb_;
		internal int[] optimizeSebEx_;
		internal short[] optimizeAccess_;
		internal int[] optimizeAccessL_;
		internal Image[] images_;
		private int[][] optimizeValues_;
		private int[] optimizeTable_;

		internal TextRenderTask[] textRenderTasks_ = new TextRenderTask[0];
		internal int textRenderTasksNum_;
		internal BalloonRenderTask[] balloonRenderTasks_ = new BalloonRenderTask[0];
		internal int balloonRenderTasksNum_;
		internal TouchTask[] touchTasks_ = new TouchTask[0];
		internal int touchTasksNum_;

		/// <summary>An image with no texture (stands for "no image").</summary>
		public Image() {
		}

		/// <summary>An image over a texture made elsewhere (an offscreen's render texture).</summary>
		public Image(Texture texture) {
			SetTexture(texture);
		}

		/// <summary>An image decoded from PNG bytes; the texture is made when first used.</summary>
		public Image(byte[] src, Format format, Filter filterMode) {
			src_ = src;
			format_ = format;
			filter_ = filterMode;
			ReadSize(src);
		}

		/// <summary>An image of a file in the resources folder; made when first used.</summary>
		public Image(string path, string paletteFile, Format format, Filter filterMode) {
			resPath_ = path;
			file_ = path;
			paletteFile_ = paletteFile;
			format_ = format;
			filter_ = filterMode;
		}

		public Image(string path, Format format, Filter filterMode) : this(path, null, format, filterMode) {
		}

		/// <summary>An image of a file in a resource archive kept in the record store; made when first used.</summary>
		public Image(int rsId, int rcId, string file, string paletteFile, Format format, Filter filterMode) {
			rsId_ = rsId;
			rcId_ = rcId;
			file_ = file;
			paletteFile_ = paletteFile;
			format_ = format;
			filter_ = filterMode;
		}

		/// <summary>A blank image of the given size.</summary>
		public static Image CreateImage(int width, int height, Format format, Filter filterMode) {
			if (format == Format.Default) {
				format = Format.ARGB32;
			}
			Texture2D texture = new Texture2D(width, height, (TextureFormat)format, false);
			texture.filterMode = (FilterMode)(filterMode == Filter.Default ? DEFAULT_FILTER : filterMode);
			Image image = new Image(texture);
			image.format_ = format;
			image.filter_ = filterMode;
			image.alphaType_ = IsAlphaFormat(format) ? 1 : 0;
			return image;
		}

		public static Image Load(byte[] src) {
			return Load(src, Format.Default);
		}

		public static Image Load(byte[] src, Format format, Filter filterMode = Filter.Default) {
			if (src == null) {
				return null;
			}
			Image image = new Image(src, format, filterMode);
			image.Use();
			return image;
		}

		public static Image Load(InputStream stream, Format format, Filter filterMode = Filter.Default) {
			ByteArrayOutputStream bos = new ByteArrayOutputStream();
			byte[] buf = new byte[4096];
			int n;
			while ((n = stream.Read(buf, 0, buf.Length)) > 0) {
				bos.Write(buf, 0, n);
			}
			return Load(bos.ToByteArray(), format, filterMode);
		}

		/// <summary>The option (optimize) file that goes with an image file: the same name with ".opt".</summary>
		public static string GetOptionFile(string file) {
			if (file == null) {
				return null;
			}
			int dot = file.LastIndexOf('.');
			int slash = file.LastIndexOf('/');
			return (dot > slash ? file.Substring(0, dot) : file) + ".opt";
		}

		/// <summary>
		/// Puts the palette (RGB triplets, or a PNG whose PLTE chunk is taken) into the PLTE chunk
		/// of an indexed PNG. Without a palette the source is returned as it is.
		/// </summary>
		public static byte[] OverwritePaletteData(byte[] src, byte[] palette) {
			if (src == null || palette == null) {
				return src;
			}
			byte[] plte = palette;
			int pi = FindChunk(palette, "PLTE");
			if (pi >= 0) {
				int len = ReadInt(palette, pi - 4);
				plte = new byte[len];
				Array.Copy(palette, pi + 4, plte, 0, len);
			}
			int si = FindChunk(src, "PLTE");
			if (si < 0) {
				return src;
			}
			int oldLen = ReadInt(src, si - 4);
			byte[] dst = new byte[src.Length - oldLen + plte.Length];
			Array.Copy(src, 0, dst, 0, si - 4);
			WriteInt(dst, si - 4, plte.Length);
			Array.Copy(src, si, dst, si, 4);
			Array.Copy(plte, 0, dst, si + 4, plte.Length);
			uint crc = Crc32(dst, si, 4 + plte.Length);
			WriteInt(dst, si + 4 + plte.Length, (int)crc);
			int rest = si + 4 + oldLen + 4;
			Array.Copy(src, rest, dst, si + 4 + plte.Length + 4, src.Length - rest);
			return dst;
		}

		private static int FindChunk(byte[] png, string type) {
			if (png.Length < 8 || png[0] != 0x89 || png[1] != (byte)'P') {
				return -1;
			}
			int i = 8;
			while (i + 8 <= png.Length) {
				int len = ReadInt(png, i);
				if (png[i + 4] == type[0] && png[i + 5] == type[1] && png[i + 6] == type[2] && png[i + 7] == type[3]) {
					return i + 4;
				}
				i += 12 + len;
			}
			return -1;
		}

		private static int ReadInt(byte[] b, int i) {
			return (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];
		}

		private static void WriteInt(byte[] b, int i, int v) {
			b[i] = (byte)(v >> 24);
			b[i + 1] = (byte)(v >> 16);
			b[i + 2] = (byte)(v >> 8);
			b[i + 3] = (byte)v;
		}

		private static uint Crc32(byte[] b, int off, int len) {
			uint crc = 0xFFFFFFFF;
			for (int i = off; i < off + len; i++) {
				crc ^= b[i];
				for (int k = 0; k < 8; k++) {
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
				}
			}
			return ~crc;
		}

		/// <summary>The smallest power of two not below the value.</summary>
		public static int GetPowerOf2Value(int value) {
			int p = 1;
			while (p < value) {
				p <<= 1;
			}
			return p;
		}

		public static RenderTextureFormat GetRenderTextureFormat(Format format) {
			switch (format) {
				case Format.ARGB4444:
					return RenderTextureFormat.ARGB4444;
				case Format.RGB565:
					return RenderTextureFormat.RGB565;
				default:
					return RenderTextureFormat.ARGB32;
			}
		}

		public static bool IsAlphaFormat(Format format) {
			return format == Format.ARGB32 || format == Format.ARGB4444 || format == Format.Default;
		}

		private void SetTexture(Texture texture) {
			image_ = texture;
			if (texture != null) {
				width_ = texture.width;
				height_ = texture.height;
			}
		}

		private void ReadSize(byte[] png) {
			if (png != null && png.Length >= 24 && png[0] == 0x89 && png[1] == (byte)'P') {
				width_ = ReadInt(png, 16);
				height_ = ReadInt(png, 20);
			}
		}

		public int GetWidth() {
			EnsureSize();
			return width_;
		}

		public int GetHeight() {
			EnsureSize();
			return height_;
		}

		public int Width {
			get { return GetWidth(); }
		}

		public int Height {
			get { return GetHeight(); }
		}

		private void EnsureSize() {
			if (width_ == 0 && height_ == 0 && image_ == null && !disposed_) {
				Use();
				Unuse();
			}
		}

		/// <summary>The engine texture; a lazily made image makes it now.</summary>
		public Texture GetImage() {
			CheckUse();
			return image_;
		}

		public void SetAlphaType(int type) {
			alphaType_ = type;
		}

		public int GetAlphaType() {
			return alphaType_;
		}

		public void SetName(string name) {
			name_ = name;
		}

		public string GetName() {
			return name_ != null ? name_ : file_;
		}

		public void SetStandardResolution(int width, int height) {
			standardWidth_ = width;
			standardHeight_ = height;
		}

		public void SetFilterMode(Filter filterMode) {
			filter_ = filterMode;
			if (image_ != null) {
				image_.filterMode = (FilterMode)(filterMode == Filter.Default ? DEFAULT_FILTER : filterMode);
			}
		}

		/// <summary>Images made from source data let their texture go after this many frames without use (0: never).</summary>
		public static void SetSourceImageValidateFrames(int frames) {
			sourceImageValidateFrames_ = frames;
		}

		/// <summary>Whether the image is drawn from blocks of sub images (an option file was read).</summary>
		public bool HasOptimize {
			get { return optimizePass_ != 0; }
		}

		/// <summary>A graphics that draws on this image.</summary>
		public Graphics GetGraphics() {
			return new Graphics(this);
		}

		/// <summary>The colour made transparent by SetTransparentEnabled.</summary>
		public void SetTransparentColor(int color) {
			transparentColor_ = color;
		}

		/// <summary>With enable, the pixels of the transparent colour become clear.</summary>
		public void SetTransparentEnabled(bool enable) {
			if (!enable) {
				return;
			}
			Texture2D texture = GetImage() as Texture2D;
			if (texture == null) {
				return;
			}
			UnityEngine.Color key = Graphics.ArgbToColor(transparentColor_);
			UnityEngine.Color[] colors = texture.GetPixels();
			for (int i = 0; i < colors.Length; i++) {
				UnityEngine.Color c = colors[i];
				if (c.r == key.r && c.g == key.g && c.b == key.b) {
					colors[i] = UnityEngine.Color.clear;
				}
			}
			texture.SetPixels(colors);
			texture.Apply();
			alphaType_ = 1;
		}

		/// <summary>Whether the texture is let go after the given frames without use.</summary>
		public void SetExpiration(bool enable, int frames) {
			expiration_ = enable;
			expirationFrames_ = frames;
		}

		public bool IsDisposed {
			get { return disposed_; }
		}

		/// <summary>Marks the image used in this frame, making its texture if it is not there.</summary>
		public void CheckUse() {
			lastUseFrame_ = UnityEngine.Time.frameCount;
			if (image_ == null && !disposed_) {
				MakeTexture();
			}
		}

		/// <summary>Holds the texture until the matching Unuse.</summary>
		public void Use() {
			useCount_++;
			CheckUse();
		}

		/// <summary>Lets go of one Use; with none left and expiration on, the texture may be let go.</summary>
		public void Unuse() {
			if (useCount_ > 0) {
				useCount_--;
			}
			ExpireIfUnused();
		}

		/// <summary>Lets the texture go when expiration is on, it is not held, and it was not used for the set frames.</summary>
		internal void ExpireIfUnused() {
			bool expiration = expiration_ || (src_ != null && sourceImageValidateFrames_ > 0);
			int frames = expiration_ ? expirationFrames_ : sourceImageValidateFrames_;
			if (!expiration || lockExpiration_ || useCount_ > 0 || image_ == null || !CanRemake()) {
				return;
			}
			if (UnityEngine.Time.frameCount - lastUseFrame_ >= frames) {
				image_ = null;
			}
		}

		private bool CanRemake() {
			return src_ != null || resPath_ != null || rsId_ != -1;
		}

		private void MakeTexture() {
			byte[] src = src_;
			if (src == null && resPath_ != null) {
				TextAsset asset = Resources.Load(resPath_) as TextAsset;
				if (asset != null) {
					src = asset.bytes;
				}
			}
			if (src == null && rsId_ != -1) {
				JarInflater jar = ResourceManager.OpenJarCache(rsId_, rcId_);
				src = OverwritePaletteData(jar.GetData(file_), paletteFile_ != null ? jar.GetData(paletteFile_) : null);
			}
			if (src == null) {
				return;
			}
			long start = JSystem.CurrentTimeMillis();
			Format format = format_ == Format.Default ? Format.ARGB32 : format_;
			Texture2D texture = new Texture2D(2, 2, (TextureFormat)format, false);
			if (!texture.LoadImage(src)) {
				return;
			}
			texture.filterMode = (FilterMode)(filter_ == Filter.Default ? DEFAULT_FILTER : filter_);
			SetTexture(texture);
			alphaType_ = IsAlphaFormat(format_) ? 1 : 0;
			asyncImageTime_ += JSystem.CurrentTimeMillis() - start;
		}

		/// <summary>Fills the image with an ARGB colour.</summary>
		public void Clear(int color) {
			Texture2D texture = GetImage() as Texture2D;
			if (texture == null) {
				return;
			}
			UnityEngine.Color c = Graphics.ArgbToColor(color);
			UnityEngine.Color[] colors = new UnityEngine.Color[texture.width * texture.height];
			for (int i = 0; i < colors.Length; i++) {
				colors[i] = c;
			}
			texture.SetPixels(colors);
			texture.Apply();
		}

		/// <summary>The colour at x, y counted from the top.</summary>
		public UnityEngine.Color GetPixel(int x, int y) {
			Texture2D texture = GetImage() as Texture2D;
			if (texture == null) {
				return UnityEngine.Color.clear;
			}
			return texture.GetPixel(x, texture.height - 1 - y);
		}

		/// <summary>The colours of a rectangle, rows from the top, into buffer at offset (a new array when null).</summary>
		public UnityEngine.Color[] GetPixels(int x, int y, int width, int height, UnityEngine.Color[] buffer, int offset) {
			if (buffer == null) {
				buffer = new UnityEngine.Color[offset + width * height];
			}
			for (int j = 0; j < height; j++) {
				for (int i = 0; i < width; i++) {
					buffer[offset + j * width + i] = GetPixel(x + i, y + j);
				}
			}
			return buffer;
		}

		/// <summary>Sets the colours of a rectangle, rows from the top, from colors at offset.</summary>
		public void SetPixels(int x, int y, int width, int height, UnityEngine.Color[] colors, int offset) {
			Texture2D texture = GetImage() as Texture2D;
			if (texture == null) {
				return;
			}
			for (int j = 0; j < height; j++) {
				for (int i = 0; i < width; i++) {
					texture.SetPixel(x + i, texture.height - 1 - (y + j), colors[offset + j * width + i]);
				}
			}
			texture.Apply();
		}

		/// <summary>Sets the colours of a rectangle as the device hands them (rows from the top); Apply sends them to the texture.</summary>
		public void SetNativePixels(int x, int y, int width, int height, UnityEngine.Color[] colors) {
			Texture2D texture = GetImage() as Texture2D;
			if (texture == null) {
				return;
			}
			for (int j = 0; j < height; j++) {
				for (int i = 0; i < width; i++) {
					texture.SetPixel(x + i, texture.height - 1 - (y + j), colors[j * width + i]);
				}
			}
		}

		public void Apply() {
			Texture2D texture = image_ as Texture2D;
			if (texture != null) {
				texture.Apply();
			}
		}

		/// <summary>Puts the image into the atlas of that id (ImageAtlasManager's).</summary>
		public Result SetImageAtlasId(int id) {
			return ImageAtlasManager.GetInstance().ImageToAtlas(id, this);
		}

		internal void AddTextRenderTask(TextRenderTask task) {
			if (textRenderTasksNum_ >= textRenderTasks_.Length) {
				Array.Resize(ref textRenderTasks_, textRenderTasksNum_ + 1);
			}
			textRenderTasks_[textRenderTasksNum_++] = task;
		}

		internal void AddBalloonRenderTask(BalloonRenderTask task) {
			if (balloonRenderTasksNum_ >= balloonRenderTasks_.Length) {
				Array.Resize(ref balloonRenderTasks_, balloonRenderTasksNum_ + 1);
			}
			balloonRenderTasks_[balloonRenderTasksNum_++] = task;
		}

		/// <summary>
		/// Reads the option file that splits the image into blocks drawn from sub images. The file
		/// holds big-endian ints: block width, block height, blocks across, blocks down, passes;
		/// then the piece count and per piece seven values (sub image index or -1, x and y offset
		/// in the block, x and y in the sub image, width, height); then per block and pass the
		/// piece index or -1; then the seb rect count and per rect four values (x, y, width,
		/// height) and per rect and pass the piece index.
		/// </summary>
		public void LoadOptimize(byte[] data, Image[] images) {
			if (data == null) {
				return;
			}
			int p = 0;
			Func<int> next = delegate { int v = ReadInt(data, p); p += 4; return v; };
			optimizeBlockWidth_ = next();
			optimizeBlockHeight_ = next();
			optimizeWidthNum_ = next();
			optimizeHeightNum_ = next();
			int pass = next();
			int pieces = next();
			optimizeValues_ = new int[pieces][];
			for (int i = 0; i < pieces; i++) {
				optimizeValues_[i] = new int[7];
				for (int k = 0; k < 7; k++) {
					optimizeValues_[i][k] = next();
				}
			}
			optimizeTable_ = new int[optimizeWidthNum_ * optimizeHeightNum_ * pass];
			for (int i = 0; i < optimizeTable_.Length; i++) {
				optimizeTable_[i] = next();
			}
			if (p < data.Length) {
				int sebs = next();
				optimizeSeb_ = new int[sebs * 4];
				List<int> ex = new List<int>();
				for (int i = 0; i < sebs; i++) {
					int x = next(), y = next(), w = next(), h = next();
					if (x > 0xff || y > 0xff || w > 0xff || h > 0xff) {
						optimizeSeb_[i * 4] = -1;
						optimizeSeb_[i * 4 + 1] = ex.Count / 4;
						ex.Add(x); ex.Add(y); ex.Add(w); ex.Add(h);
					} else {
						optimizeSeb_[i * 4] = x;
						optimizeSeb_[i * 4 + 1] = y;
						optimizeSeb_[i * 4 + 2] = w;
						optimizeSeb_[i * 4 + 3] = h;
					}
				}
				optimizeSebEx_ = ex.ToArray();
				optimizeAccessL_ = new int[sebs * pass];
				for (int i = 0; i < optimizeAccessL_.Length; i++) {
					optimizeAccessL_[i] = next();
				}
			}
			images_ = images;
			optimizePass_ = pass;
		}

		/// <summary>The piece drawn for block (ox, oy) in the pass, or null.</summary>
		public int[] GetOptimize(int ox, int oy, int pass) {
			return GetOptimize(optimizeTable_[(oy * optimizeWidthNum_ + ox) * optimizePass_ + pass]);
		}

		/// <summary>The piece of that index, or null for -1.</summary>
		public int[] GetOptimize(int index) {
			return index < 0 ? null : optimizeValues_[index];
		}

		/// <summary>The seb rect t of the optimize data (x, y, width, height).</summary>
		public int[] GetOptimizeSeb(int t) {
			int t2 = t * 4;
			if (optimizeSeb_[t2] == -1) {
				t2 = optimizeSeb_[t2 + 1] * 4;
				return new int[] { optimizeSebEx_[t2], optimizeSebEx_[t2 + 1], optimizeSebEx_[t2 + 2], optimizeSebEx_[t2 + 3] };
			}
			return new int[] { optimizeSeb_[t2], optimizeSeb_[t2 + 1], optimizeSeb_[t2 + 2], optimizeSeb_[t2 + 3] };
		}

		public void Dispose() {
			if (atlasRegion_ != null) {
				ImageAtlasManager.GetInstance().RemoveAtlas(this);
			}
			if (image_ is RenderTexture) {
				((RenderTexture)image_).Release();
			}
			image_ = null;
			src_ = null;
			optSrc_ = null;
			disposed_ = true;
		}

		public override string ToString() {
			return "Image[" + GetName() + "," + width_ + "x" + height_ + "]";
		}
	}
}
