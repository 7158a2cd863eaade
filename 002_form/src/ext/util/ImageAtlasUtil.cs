/*
 * Keeps static atlas hints and a load list, restored from a byte blob by Load and written back by
 * Save in the same layout. A Hint describes one atlas: a list of size entries and the names and
 * rectangles of the images it expects. Check tells whether an image set fills a hint of a given
 * size by name and exact dimensions. SetHint creates atlases in ImageAtlasManager from the hints,
 * and GetImgList pairs each image with the atlas index its name is listed under.
 */
using System;
using System.Collections.Generic;
using System.Text;

using bririlin.unity.ui;
using bririlin.unity.util;

using java.io;
using java.lang;

namespace ext.util{
	public class ImageAtlasUtil{
		/// <summary>
		/// Both lists are replaced, not cleared, by Load.
		/// </summary>
		public static List<Hint> hints_ = new List<Hint>();
		public static List<Int32[]> loadList_ = new List<Int32[]>();

		public class Hint{
			public String text_;
			public Int32 atlasIndex_;
			public List<Int32[]> heightPointList_;
			public List<ImageInfo> imgInfoList_;

			/// <summary>
			/// The text is newline-separated: a count, that many "a,b" integer pairs, then a second
			/// count and that many image-info lines.
			/// </summary>
			public Hint (Int32 index, String text){
				text_ = text;
				atlasIndex_ = index;

				StringArrayStream sas = new StringArrayStream(text, "\n");
				Int32 count = sas.GetInt();

				heightPointList_ = new List<Int32[]>();
				for(Int32 j=0;j<count;j++){
					String[] c = StringUtil.Split(sas.GetString(), ",");
					heightPointList_.Add(
						new Int32[]{
							Int32.Parse(c[0]),
							Int32.Parse(c[1])
						});
				}

				count = sas.GetInt();
				imgInfoList_ = new List<ImageInfo>();
				for(Int32 j=0;j<count;j++){
					imgInfoList_.Add(new ImageInfo(sas.GetString()));
				}
			}

			/// <summary>
			/// The number of height-point entries, which SetHint passes as both atlas width and
			/// height.
			/// </summary>
			public Int32 imgSize{ get{
					return heightPointList_.Count;
				}
			}

			public class ImageInfo{
				public String name_;
				public Int32 x_;
				public Int32 y_;
				public Int32 w_;
				public Int32 h_;

				/// <summary>
				/// Comma-separated fields in the order name, x, y, w, h.
				/// </summary>
				public ImageInfo(String text){
					StringArrayStream sas = new StringArrayStream(text, ",");
					name_ = sas.GetString();
					x_ = sas.GetInt();
					y_ = sas.GetInt();
					w_ = sas.GetInt();
					h_ = sas.GetInt();
				}
				
				/// <summary>
				/// Fails on a null image, an empty name (which is logged) or a different name. A
				/// matching name is added to imgCount before the size check, so a size mismatch is
				/// still recorded and both sizes are logged.
				/// </summary>
				public Boolean Check(Image img, List<String> imgCount){
					if(img == null) return false;
					String name = img.GetName();
					if(name.Length <= 0 || !name.Equals(name_)){
						if(name.Length <= 0) Log.Info("画像読込時に画像名を消さないでください");
						return false;
					}
					imgCount.Add(name);

					if(img.GetWidth() != w_ || img.GetHeight() != h_){
						Log.Info("org " + name + " : " + img.GetWidth() + "," + img.GetHeight());
						Log.Info("atl " + name_ + " : " + w_ + "," + h_);
						return false;
					}
					return true;
				}
			}
		}

		// 指定サイズのヒントに画像が揃っているか検査
		public static Boolean Check(Int32 size, Image[] imgs){
			foreach(Hint h in hints_){
				if(h.heightPointList_.Count != size) continue;
				if(!Check(h, imgs)) continue;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Every ImageInfo must match at least one image; a single miss returns false at once.
		/// </summary>
		private static Boolean Check(Hint hint, Image[] imgs){
			Int32 count = 0;
			List<String> imgCount = new List<String>();
			foreach(Hint.ImageInfo ii in hint.imgInfoList_){
				Boolean found = false;
				foreach(Image img in imgs){
					if(ii.Check(img, imgCount)){
						found = true;
						break;
					}
				}
				if(!found){
					return false;
				}
				count++;
			}
			return hint.imgInfoList_.Count == count;
		}

		// ヒント作成
		public static Boolean SetHint(){
			ImageAtlasManager manager = ImageAtlasManager.GetInstance();
			foreach(Hint h in hints_){
				manager.CreateImageAtlas(h.atlasIndex_, h.imgSize, h.imgSize, 
					Image.Format.ARGB32, Image.Filter.Default);
				manager.GetAtlas(h.atlasIndex_).SetHint(h.text_);
			}
			return 0 < hints_.Count;
		}

		// 画像とアトラス番号のリストを取得する
		public static List<Object[]> GetImgList(Image[] imgs){
			List<Object[]> c = new List<Object[]>();
			foreach(Image img in imgs){
				if(img == null) continue;
				Int32 atlasIndex = GetAtlasIndex(img.GetName());
				c.Add(new Object[]{img, atlasIndex});
			}
			return c;
		}

		// 指定された画像をいれときたいアトラス番号を取得する
		private static Int32 GetAtlasIndex(String name){
			foreach(Hint h in hints_){
				foreach(Hint.ImageInfo ii in h.imgInfoList_){
					if(ii.name_.Equals(name)){
						return h.atlasIndex_;
					}
				}
			}
			return -1;
		}

		// ヒントを保存する
		public static Byte[] Save(){
			ByteArrayOutputStream baos = new ByteArrayOutputStream();
			ImageAtlasManager manager = ImageAtlasManager.GetInstance();
			List<Object[]> c = new List<Object[]>();
			for(Int32 i=0;i<manager.GetAtlasCount();i++){
				ImageAtlas atlas = manager.GetAtlas(i);
				if(atlas == null) continue;
				c.Add(new Object[]{i, atlas.GetHint()});
			}
			
			StreamUtil.WriteInt(baos, c.Count);
			foreach(Object[] o in c){
				StreamUtil.WriteInt(baos , (Int32)o[0]);
				StreamUtil.WriteString(baos , (String)o[1]);
			}

			StreamUtil.WriteInt(baos, loadList_.Count);
			foreach(Int32[] li in loadList_){
				StreamUtil.WriteInt(baos, li[0]);
				StreamUtil.WriteInt(baos, li[1]);
			}

			return baos.ToByteArray();
		}
		
		// ヒントを読み込む
		public static Boolean Load(Byte[] dat, Int32[][] list){
			loadList_ = new List<Int32[]>();
			hints_ = new List<Hint>();
			// Both lists are emptied before this, so an empty blob leaves no hints.
			if(dat == null || dat.Length <= 0){
				return false;
			}
			try{
				ByteArrayInputStream bais = new ByteArrayInputStream(dat);
				Int32 tmpCount = StreamUtil.ReadInt(bais);
				// 作成ヒント読込
				for(Int32 i=0;i<tmpCount;i++){
					hints_.Add(
						new Hint(
							StreamUtil.ReadInt(bais),
							StreamUtil.ReadString(bais)
						)
					);
				}

				tmpCount = StreamUtil.ReadInt(bais);
				for(Int32 i=0;i<tmpCount;i++){
					Int32 tmpIndex = StreamUtil.ReadInt(bais);
					Int32 tmpSize  = StreamUtil.ReadInt(bais);
					loadList_.Add(new Int32[]{tmpIndex, tmpSize});
				}
			}catch(Exception e){
				if(bririlin.common.cfg.Config.DEBUG){
					UnityEngine.Debug.LogException(e);
					Log.Info("ImageAtlasのヒントの読込に失敗しました");
				}
				// A parse failure discards anything read so far.
				loadList_ = new List<Int32[]>();
				hints_ = new List<Hint>();
				return false;
			}
			try{
				if(list.Length != loadList_.Count) return false;
				for(Int32 i=0;i<list.Length;i++){
					if(list[i][0] != loadList_[i][0]) return false;
					if(list[i][1] != loadList_[i][1]) return false;
				}
			}finally{
				loadList_ = new List<Int32[]>();
				foreach(Int32[] li in list){
					loadList_.Add(new Int32[]{li[0], li[1]});
				}
			}

			return true;
		}
	}
}
