using System;
using System.Collections.Generic;

using UnityEngine;

namespace bririlin.unity.ui {
	/// <summary>
	/// One atlas texture that images are copied into, so they draw from a shared texture. Images
	/// are placed on shelves from the top-left, in rows as tall as the tallest image of the row;
	/// one that does not fit gets a region that is not valid.
	/// </summary>
	public class ImageAtlas {

		/// <summary>Where an image stands in the atlas.</summary>
		public class AtlasRegion {
			public ImageAtlas Atlas;
			public Image Image;
			public int X;
			public int Y;
			public int Width;
			public int Height;
			/** Placed in the atlas (false: it did not fit). */
			public bool Valid;
			/** The image was already in the atlas when it was asked again. */
			public bool Hint;

			public bool IsValid() {
				return Valid;
			}
		}

		private int id_;
		private Image image_;
		internal Dictionary<Image, AtlasRegion> regions_ = new Dictionary<Image, AtlasRegion>();
		private string hint_ = string.Empty;
		private int shelfX_;
		private int shelfY_;
		private int shelfHeight_;

		private ImageAtlas(int id, Image image) {
			id_ = id;
			image_ = image;
			image_.SetName("atlas" + id);
		}

		public static ImageAtlas CreateImageAtlas(int id, int width, int height, Image.Format format, Image.Filter filterMode) {
			Image image = Image.CreateImage(width, height, format, filterMode);
			image.Clear(0);
			return new ImageAtlas(id, image);
		}

		/// <summary>Images by area, largest first, which packs the shelves tighter.</summary>
		public static Image[] SortForAtlas(Image[] images) {
			List<Image> list = new List<Image>();
			foreach (Image i in images) {
				if (i != null) {
					list.Add(i);
				}
			}
			list.Sort(delegate(Image a, Image b) {
				return (b.GetWidth() * b.GetHeight()).CompareTo(a.GetWidth() * a.GetHeight());
			});
			return list.ToArray();
		}

		public Image GetImage() {
			return image_;
		}

		public void SetHint(string hint) {
			hint_ = hint;
		}

		public string GetHint() {
			return hint_;
		}

		public byte[] GetPng() {
			Texture2D texture = image_.GetImage() as Texture2D;
			return texture != null ? texture.EncodeToPNG() : new byte[0];
		}

		/// <summary>Copies the image into the atlas; the region says where, or that it did not fit.</summary>
		public AtlasRegion ImageToAtlas(Image image) {
			AtlasRegion region;
			if (regions_.TryGetValue(image, out region) && region.Valid) {
				region.Hint = true;
				return region;
			}
			if (region == null) {
				region = new AtlasRegion();
				region.Atlas = this;
				region.Image = image;
				regions_[image] = region;
			}
			region.Hint = false;
			region.Width = image.GetWidth();
			region.Height = image.GetHeight();
			region.Valid = Place(region);
			if (region.Valid) {
				CopyIn(region);
			}
			image.atlasRegion_ = region;
			return region;
		}

		private bool Place(AtlasRegion region) {
			int w = image_.GetWidth();
			int h = image_.GetHeight();
			if (region.Width > w) {
				return false;
			}
			if (shelfX_ + region.Width > w) {
				shelfX_ = 0;
				shelfY_ += shelfHeight_;
				shelfHeight_ = 0;
			}
			if (shelfY_ + region.Height > h) {
				return false;
			}
			region.X = shelfX_;
			region.Y = shelfY_;
			shelfX_ += region.Width;
			shelfHeight_ = Math.Max(shelfHeight_, region.Height);
			return true;
		}

		private void CopyIn(AtlasRegion region) {
			Color[] colors = region.Image.GetPixels(0, 0, region.Width, region.Height, null, 0);
			image_.SetPixels(region.X, region.Y, region.Width, region.Height, colors, 0);
		}

		/// <summary>Gives the image its own texture again from the atlas pixels and takes it out.</summary>
		public void AtlasToImage(Image image) {
			AtlasRegion region;
			if (!regions_.TryGetValue(image, out region)) {
				return;
			}
			if (region.Valid) {
				Color[] colors = image_.GetPixels(region.X, region.Y, region.Width, region.Height, null, 0);
				Texture2D texture = new Texture2D(region.Width, region.Height);
				image.image_ = texture;
				image.SetPixels(0, 0, region.Width, region.Height, colors, 0);
			}
			RemoveAtlas(image);
		}

		/// <summary>Every image gets its own texture back.</summary>
		public void AtlasToImages() {
			foreach (Image image in new List<Image>(regions_.Keys)) {
				if (ReferenceEquals(image.image_, null)) {
					AtlasToImage(image);
				} else {
					RemoveAtlas(image);
				}
			}
		}

		public void RemoveAtlas(Image image) {
			if (regions_.Remove(image)) {
				image.atlasRegion_ = null;
			}
		}

		/// <summary>Empties the atlas.</summary>
		public void Reset() {
			foreach (AtlasRegion region in regions_.Values) {
				region.Image.atlasRegion_ = null;
			}
			regions_.Clear();
			shelfX_ = shelfY_ = shelfHeight_ = 0;
			image_.Clear(0);
		}

		/// <summary>Places every image again, largest first, closing the gaps left by removed ones.</summary>
		public void Compaction() {
			List<Image> images = new List<Image>(regions_.Keys);
			foreach (Image image in images) {
				if (ReferenceEquals(image.image_, null) && regions_[image].Valid) {
					AtlasToImage(image);
				}
			}
			Reset();
			foreach (Image image in SortForAtlas(images.ToArray())) {
				ImageToAtlas(image);
			}
		}

		/// <summary>Packs the placed images again from the top before more are added.</summary>
		public void RaiseHeightMap() {
			Compaction();
		}

		public void Dispose() {
			AtlasToImages();
			image_.Dispose();
		}
	}
}
