/*
 * Holds an image's raw bytes and optional optimisation bytes, read either from a JarInflater or
 * from a byte array, until ToImage turns them into an Image.
 */
using System;

using bririlin.unity.ui;
using bririlin.unity.util;

using java.io;
using java.lang;

namespace ext.lib{
	public class ByteImage{
		public String imgName_;
		public byte[] imgDat_;
		public byte[] imgOptDat_;

		/// <summary>
		/// A tab-separated path uses its second column. A name ending in "gif" is switched to
		/// "png", and the opt file shares the name minus its last three characters, so "a.gif"
		/// loads "a.png" and, when GetSize does not return -1, "a.opt".
		/// </summary>
		public static ByteImage Load(JarInflater jar, String path){
			ByteImage bi = new ByteImage();
			
			// パス
			String[] cs = StringUtil.Split(path, "\t");
			if(1 < cs.Length){
				path = cs[1];
			}
			bi.imgName_ = path.Trim();
			if(bi.imgName_.EndsWith("gif")){
				bi.imgName_ = bi.imgName_.Substring(0, bi.imgName_.Length - 3) + "png";
			}
			
			// 画像データ
			bi.imgDat_ = jar.GetData(bi.imgName_);

			// OPTデータ
			String optName = bi.imgName_.Substring(0, bi.imgName_.Length - 3) + "opt";
			if(jar.GetSize(optName) != -1){
				bi.imgOptDat_ = jar.GetData(optName);
			}
			
			return bi;
		}

		/// <summary>
		/// Throws on null data; the result carries no opt data.
		/// </summary>
		public static ByteImage Load(Byte[] dat, String path){
			if(dat == null) throw new Exception();
			return new ByteImage(){
				imgDat_ = dat, imgName_ = path
			};
		}

		public Image ToImage(){
			Image img = Image.Load(imgDat_);
			img.SetName(imgName_);
			if(imgOptDat_ != null){
				img.LoadOptimize(imgOptDat_, null);
			}
			return img;
		}

		// 画像情報を破棄
		public void Dispose(){
			imgName_ = null;
			imgDat_ = null;
			imgOptDat_ = null;
		}
	}
}
