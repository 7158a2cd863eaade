/*
 * Keeps one shared manager that owns a list of image atlases indexed by id, with null in slots
 * that were never created or have been disposed. Creation, compaction, disposal and moving images
 * in and out of an atlas are queued through IApplication's RunOnUiThread. The batch ImageToAtlas
 * overloads sort images, place them into one atlas and spill any that do not fit into following
 * ids, creating or resizing atlases through CheckAtlas and CreateImageAtlas. The enable_ flag is
 * checked first by CreateImageAtlas, Compaction and the batch overload, which return early when it
 * is false. SavePng writes each non-empty atlas as PNG plus text files through Storage.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

using bririlin.unity.io;

namespace bririlin.unity.ui {
/**
 * <ja>
 * Image.Atlas機能を管理するクラスです。アプリケーション毎に1つのインスタンスを
 * 作成し、以下の機能を提供します.
 * <li> 複数個のImageAtlasの管理
 * <li> ImageAtlasの作成
 * <li> Imageのアトラスへの追加・削除
 * <li> マスター画像とアトラスのベント化処理
 * </ja>
 */
public class ImageAtlasManager : IDisposable {
	/** インスタンスです。 */
	private static ImageAtlasManager instance_;

	/** イメージアトラスのリストです。 */
	private List<ImageAtlas> imageAtlas_ = new List<ImageAtlas>();

	/** Pngアトラス機能が有効かどうか */
	internal bool enable_ = true;

	/**
	 * インスタンスを作成します。
	 */
	private ImageAtlasManager() {}

	/**
	 * インスタンスを作成して取得します。
	 * @return <ja>ImageAtlasManagerクラスのインスタンス</ja>
	 */
	public static ImageAtlasManager GetInstance() {
		// The instance is created on the first call, and every later call returns that same
		// object.
		if(instance_ == null) {
			instance_ = new ImageAtlasManager();
		}
		return instance_;
	}

	/**
	 * <ja>このインスタンスで保持しているネイティブ領域などを破棄します。</ja>
	 */
	public void Dispose() {
		IApplication.GetCurrentApp().RunOnUiThread(new System.Threading.ThreadStart(() => {
			// Slots are disposed from last to first and set to null, but the list keeps its
			// length, so ids stay valid, GetAtlasCount does not change and CreateImageAtlas can
			// refill any slot.
			for(int i = imageAtlas_.Count - 1;i >= 0;i--) {
				if(imageAtlas_[i] != null) {
					imageAtlas_[i].Dispose();
				}
				imageAtlas_[i] = null;
			}
		}), true);
	}

	/**
	 * <ja>このインスタンスで保持しているネイティブ領域などを破棄します。</ja>
	 * @param id イメージアトラスのID
	 */
	public void Dispose(int id) {
		IApplication.GetCurrentApp().RunOnUiThread(new System.Threading.ThreadStart(() => {
			// Out-of-range ids are ignored, and a slot that is already null is left untouched.
			if(id < 0 || id >= imageAtlas_.Count) {
				return;
			}
			if(imageAtlas_[id] != null) {
				imageAtlas_[id].Dispose();
				imageAtlas_[id] = null;
			}
		}), true);
	}

	/** 
	 * <ja>
	 * アトラスを作成します。同じ内容のアトラスが既に作成されている場合は、既存のアトラスを使用します。
	 * </ja>
	 * @param id <ja>アトラス固有IDを指定します。</ja>
	 * @param width <ja>アトラスのパレットの幅を指定します。</ja>
	 * @param height <ja>アトラスのパレットの高さを指定します。</ja>
	 * @param format <ja>アトラスのフォーマットを指定します。</ja>
	 * @param filterMode <ja>指定値フィルタリングを有効にします。</ja>
	 */
	public void CreateImageAtlas(int id, int width = 512, int height = 512, Image.Format format = Image.Format.ARGB32, Image.Filter filterMode = Image.Filter.Default) {
		if(!enable_) {
			return;
		}

		//idが配列の大きさを超えていたら、大きさを拡張する
		while(id >= imageAtlas_.Count) {
			imageAtlas_.Add(null);
		}
		// The list is grown with nulls before the work is queued, so imageAtlas_[id] is a valid
		// index inside it; for example, Count 2 and id 4 adds three null slots.
		IApplication.GetCurrentApp().RunOnUiThread(new System.Threading.ThreadStart(() => {
			// Default format and filter are resolved to concrete values here, so the reuse test
			// below compares against real settings.
			if(format == Image.Format.Default) {
				format = Image.Format.ARGB32;
			}
			if(filterMode == Image.Filter.Default) {
				filterMode = Image.DEFAULT_FILTER;
			}

			//既にアトラスが作成されていて、生成する内容が同じであれば、既存のアトラスを使う
			if(imageAtlas_[id] != null) {
				Image i = imageAtlas_[id].GetImage();
				// AtlasToImages runs before the size check, so it happens whether the atlas is
				// then reused or disposed; for example, an existing 512x512 ARGB32 atlas asked for
				// 1024x1024 is disposed and a new one is built below.
				imageAtlas_[id].AtlasToImages();
				if(i.GetWidth() == width && i.GetHeight() == height && i.format_ == format) {
					imageAtlas_[id].Reset();
					i.SetFilterMode(filterMode);
				} else {
					imageAtlas_[id].Dispose();
					imageAtlas_[id] = null;
				}
			}

			//アトラスが作成されていなければ、新規に作成する
			if(imageAtlas_[id] == null) {
				// This handles both a slot that was never used and one cleared just above.
				imageAtlas_[id] = ImageAtlas.CreateImageAtlas(id, width, height, format, filterMode);
			}
		}), true);
	}

	/**
	 * <ja>
	 * アトラス内で互いに隣接して配置されているImageをマージして、アトラスのデータ容量を減らします。
	 * </ja>
	 * @param id <ja>圧縮化するImageAtlasのIDを指定します。デフォルトは-1でImageAtlasManagerが保持する全てのImageAtlasを圧縮化します。</ja>
	 */
	public void Compaction(int id = -1) {
		if(!enable_) {
			return;
		}

		IApplication.GetCurrentApp().RunOnUiThread(new System.Threading.ThreadStart(() => {
			// An id of -1 compacts every non-null atlas; any other id indexes the list directly,
			// so it must already be in range.
			if(id == -1) {
				for(int i = 0;i < imageAtlas_.Count; i++) {
					if(imageAtlas_[i] != null) {
						imageAtlas_[i].Compaction();
					}
				}
			} else {
				if(imageAtlas_[id] != null) {
					imageAtlas_[id].Compaction();
				}
			}
		}), true);
	}

	/**
	 * <ja>管理しているアトラスの数を返します。</ja>
	 * @return <ja>管理しているアトラスの数</ja>
	 */
	public int GetAtlasCount() {
		// The count includes null slots, so it is the number of id slots, not the number of live
		// atlases.
		return imageAtlas_.Count;
	}

	/**
	 * <ja>指定したIDのアトラスを返します。</ja>
	 * @param id <ja>アトラスID</ja>
	 * @return <ja>アトラス</ja>
	 */
	public ImageAtlas GetAtlas(int id) {
		// Returns null for an empty slot; an id outside the list makes List throw
		// ArgumentOutOfRangeException.
		return imageAtlas_[id];
	}

	/**
	 * <ja>指定したImageをアトラスに含めます。</ja>
	 * @param id <ja>アトラスID</ja>
	 * @param image <ja>アトラスに含めるイメージ</ja>
	 * @return <ja>アトラスへの登録結果</ja>
	 */
	internal Image.Result ImageToAtlas(int id, Image image) {
		return (Image.Result)IApplication.GetCurrentApp().RunOnUiThread(new IApplication.UIMethod(() => {
			try {
				// A missing atlas is first created at 512x512 ARGB32 with the default filter, and
				// then the image is added.
				if(id >= imageAtlas_.Count || imageAtlas_[id] == null) {
					CreateImageAtlas(id, 512, 512, Image.Format.ARGB32, Image.Filter.Default);
				}
					
				ImageAtlas.AtlasRegion region = imageAtlas_[id].ImageToAtlas(image);
				// The region is mapped to a result: null gives Failure, Hint gives Success, a
				// region that is not valid gives Over, and any other region gives Success.
				if(region == null) {
					return Image.Result.Failure;
				}
				//既にアトラスに含まれていれば、処理をしない
				if(region.Hint) {
					return Image.Result.Success;
				}
				if(!region.IsValid()) {
					return Image.Result.Over;
				}
				return Image.Result.Success;
			} catch(Exception e) {
				// Exceptions are swallowed and logged only when Config.PRINT is set; execution
				// then falls through to Failure.
				if(bririlin.common.cfg.Config.PRINT) {
					bririlin.unity.util.Log.Info(e);
				}
			}
			return Image.Result.Failure;
		}), true);
	}

	/**
	 * <ja>指定したImageをアトラスから外します。画像が必要な時はImageに再描画させます。</ja>
	 * @param image <ja>アトラスから取り出すイメージ</ja>
	 */
	internal void AtlasToImage(Image image) {
		IApplication.GetCurrentApp().RunOnUiThread(new System.Threading.ThreadStart(() => {
			if(image.atlasRegion_ != null) {
				// The call used depends on whether the image still holds its own image_: when
				// image_ is null the atlas's AtlasToImage is called, otherwise its RemoveAtlas.
				if(ReferenceEquals(image.image_, null)) {
					image.atlasRegion_.Atlas.AtlasToImage(image);
				} else {
					image.atlasRegion_.Atlas.RemoveAtlas(image);
				}
			}
		}), true);
	}

	/**
	 * <ja>指定したImageをアトラスから外します。Imageのデータは破棄します。</ja>
	 * @param image <ja>アトラスから外すイメージ</ja>
	 */
	internal void RemoveAtlas(Image image) {
		IApplication.GetCurrentApp().RunOnUiThread(new System.Threading.ThreadStart(() => {
			// An image that was never placed in an atlas is ignored.
			if(image.atlasRegion_ == null) {
				return;
			}
			image.atlasRegion_.Atlas.RemoveAtlas(image);
		}), true);
	}

	/**
	 * <ja>アトラス機能の有効・無効を切り替えます。</ja>
	 * @param enable <ja>アトラス機能を有効にする場合はtrue、無効にする場合はfalseを指定します。</ja>
	 */
	public void SetEnable(bool enable) {
		// Atlases that already exist are not disposed when the feature is turned off.
		enable_ = enable;
	}

	/**
	 * <ja>現在アトラス化しているPNG画像を保存します。</ja>
	 * <en>Currently PNG image to save atlas.</en>
	 */
	public void SavePng() {
		Storage.Delete(1, "atlas/");
		Storage.Write(1, false, "atlas/", null);

		foreach(ImageAtlas atlas in imageAtlas_) {
			// Only atlases with at least one region are saved; each one writes <name>.png and a
			// <name>.txt holding its hint as UTF-8.
			if(atlas != null && atlas.regions_.Count > 0) {
				string path = "atlas/" + atlas.GetImage().GetName();
				Storage.Write(1, false, path + ".png", atlas.GetPng());
				Storage.Write(1, false, path + ".txt", Encoding.UTF8.GetBytes(atlas.GetHint()));

				// Names of regions whose Valid is false are joined with newlines; two such images
				// named a and b give "a\nb" in <name>_over.txt, and no file is written when there
				// are none.
				string over = string.Empty;
				foreach(ImageAtlas.AtlasRegion region in atlas.regions_.Values) {
					if(region != null && !region.Valid) {
						if(over.Length > 0) {
							over += "\n";
						}
						over += region.Image.GetName();
					}
				}
				if(over.Length > 0) {
					Storage.Write(1, false, path + "_over.txt", Encoding.UTF8.GetBytes(over));
				}
			}
		}
	}

	/**
	 * <ja>登録できなかったイメージを他のアトラスにまとめて登録します</ja>
	 * @param id <ja>起点となるアトラスのID</ja>
	 * @param size <ja>作成するアトラスのサイズ。0以下なら512x512</ja>
	 * @param images <ja>アトラス化するイメージデータ</ja>
	 * @param hint <ja>登録したデータを特定するための文字列（アトラス化したパレットの.txt内に書き込み）</ja>
	 */
	public void ImageToAtlas(int id, int size, Image[] images, string hint = null) {
		// Passing max 1 keeps the whole batch in atlas id, so images that overflow get only the
		// retry after RaiseHeightMap.
		ImageToAtlas(id, 1, size, images, hint);
	}

	/**
	 * <ja>登録できなかったイメージを他のアトラスにまとめて登録します</ja>
	 * @param id <ja>起点となるアトラスのID</ja>
	 * @param max <ja>アトラスを先に何枚まで作れるかを指定</ja>
	 * @param size <ja>作成するアトラスのサイズ。0以下なら512x512</ja>
	 * @param images <ja>アトラス化するイメージデータ</ja>
	 * @param hint <ja>登録したデータを特定するための文字列（アトラス化したパレットの.txt内に書き込み）</ja>
	 */
	public void ImageToAtlas(int id, int max, int size, Image[] images, string hint = null) {
		if(!enable_) {
			return;
		}

		// Atlases made here are always square, size by size.
		if(size <= 0) {
			size = 512;
		}

		//最大エリアを計算する
		int endArea = id + max - 1;

		//指定されたアトラスを挿入する
		CheckAtlas(id, size);

		// ヒントを設定する
		if(hint != null) {
			// The hint is set only on the starting atlas, even when images spill into later ids.
			GetAtlas(id).SetHint(hint);
		}

		List<Image> over = new List<Image>();

		//入れてみる
		//面積降順でソートしておく
		Image[] imgs = ImageAtlas.SortForAtlas(images);
		foreach(Image img in imgs)
		{
			// Null entries in the array are skipped.
			if (img == null) continue;

			Image.Result ret = img.SetImageAtlasId(id);
			if (ret == Image.Result.Over) over.Add(img);
		}

		//テクスチャ容量をオーバーしたら、新たなアトラスを作る
		int newImage = 1;	//テクスチャ再生成状態
		// newImage starts at 1, so the first retry follows RaiseHeightMap on the starting atlas.
		// If images are still left over, id advances, a new atlas is prepared and newImage becomes
		// 0, so the next pass retries without raising. A further failure sets newImage back to 1
		// and raises that atlas's height map. Each atlas therefore gets one plain attempt and one
		// raised attempt.
		while (over.Count > 0) {
			if (newImage == 1) {
				GetAtlas(id).RaiseHeightMap();
			}

			List<Image> over_ = over;
			over = new List<Image>();

			foreach(Image im in over_) {
				Image.Result ret = im.SetImageAtlasId(id);
				if(ret == Image.Result.Over) {
					over.Add(im);
				}
			}

			if(over.Count <= 0) {
				break;
			}

			//再度入れる
			if (newImage == 0) {
				newImage = 1;
			//書き込めなかったら新しいアトラスを作る
			} else if (newImage == 1) {
				id++;

				// With id 2 and max 3, endArea is 4, so atlases 2, 3 and 4 are tried; images still
				// in over after that stay out of any atlas.
				if (id > endArea) break; //規定値を超えたらループを抜ける

				//非アクティブだったら作成する
				CheckAtlas(id, size);
				newImage = 0;
			}
		}
	}

	private void CheckAtlas(int id, int size) {
		bool check = false;
		// An atlas is (re)created when its slot is missing or null, or when its image is not size
		// by size; with size at or below 0, an existing atlas of any size is kept.
		if(id >= imageAtlas_.Count || imageAtlas_[id] == null) {
			check = true;
		} else {
			if(size > 0) {
				ImageAtlas atlas = imageAtlas_[id];
				Image i = atlas.GetImage();
				if(i.GetWidth() != size || i.GetHeight() != size) {
					check = true;
				}
			}
		}
		if(check) {
			if(size <= 0) {
				size = 512;
			}
			// When an existing 512x512 atlas is checked with size 1024, CreateImageAtlas disposes
			// it because the dimensions differ, then builds a new one.
			CreateImageAtlas(id, size, size, Image.Format.ARGB32, Image.Filter.Default);
		}
	}

}

}
