using data;
using main;
using bririlin.unity.graphics;
using dalviren.bsp;

namespace game.map {
	/// <summary>
	/// マップチップ: one layer of one map cell, showing a chip model (data.ChipModel) in a frame.
	/// Layer 0 is the bottom of the cell's stack. Model 0 is the empty chip of a cell with nothing
	/// on it; -1 means no model. The look of the chip (flags, space, seb) comes from its model.
	/// </summary>
	public class MapChip : IBspObject {
		protected static AppData apdat_;

		public Map map_;
		protected int layer_;
		protected int xi_;
		protected int yi_;
		protected int modelId_ = -1;
		public int frame_;

		/// <summary>
		/// What the drawing recorded for this chip (the level-up glow), deleted with the chip.
		/// </summary>
		public MeshRecord mesh_;

		private BspKey bspKey_;

		public MapChip() {
			if (apdat_ == null) apdat_ = AppData.GetInstance();
		}

		public MapChip(Map map, int layer, int xi, int yi)
			: this() {
			map_ = map;
			layer_ = layer;
			xi_ = xi;
			yi_ = yi;
		}

		public int GetXi() {
			return xi_;
		}

		public int GetYi() {
			return yi_;
		}

		public int GetLayer() {
			return layer_;
		}

		public void SetLayer(int layer) {
			layer_ = layer;
		}

		/// <summary>
		/// Sets the model in its own first frame.
		/// </summary>
		public void SetModelId(int id) {
			ChipModel model = (id < 0) ? null : apdat_.chipModels_[id];
			SetModelId(id, model == null ? 0 : model.frame_);
		}

		public void SetModelId(int id, int frame) {
			modelId_ = id;
			frame_ = frame;
		}

		public int GetModelId() {
			return modelId_;
		}

		public ChipModel GetModel() {
			if (modelId_ < 0 || apdat_.chipModels_ == null || apdat_.chipModels_.Length <= modelId_) {
				return null;
			}
			return apdat_.chipModels_[modelId_];
		}

		public int GetFrame() {
			return frame_;
		}

		public void SetFrame(int frame) {
			frame_ = frame;
		}

		public int GetSebId() {
			ChipModel model = GetModel();
			return model == null ? -1 : model.GetSebId();
		}

		public bririlin.unity.ui.Seb GetSeb() {
			return GetModel().GetSeb();
		}

		public bririlin.unity.ui.ResourceManager GetResource() {
			return GetModel().GetResource();
		}

		/// <summary>
		/// The empty chip (model 0) or no model at all.
		/// </summary>
		public bool IsEmptyChip() {
			return modelId_ <= 0;
		}

		/// <summary>
		/// Whether the chip leaves its cell open in its frame (a chip without model does).
		/// </summary>
		public bool CheckSpace() {
			ChipModel model = GetModel();
			return model == null || model.CheckSpace(frame_);
		}

		public bool Check(long bit) {
			ChipModel model = GetModel();
			return model != null && model.Check(bit);
		}

		/// <summary>
		/// The top left of the cell on the screen (isometric).
		/// </summary>
		public int GetDrawX() {
			return apdat_.GetIsometricX(xi_, yi_);
		}

		public int GetDrawY() {
			return apdat_.GetIsometricY(xi_, yi_);
		}

		/// <summary>
		/// The center of the cell on the screen, { x, y }.
		/// </summary>
		public int[] GetCenter() {
			int[] c = apdat_.GetCellCenter(xi_, yi_);
			return new int[] { c[0], c[1] };
		}

		/// <summary>
		/// How high the model stands above the cell, in pixels.
		/// </summary>
		public int GetHeight() {
			ChipModel model = GetModel();
			return model == null ? 0 : model.height_;
		}

		/// <summary>
		/// The drawing depth of the chip offset rows below its top: 500 a row, and a higher layer
		/// a quarter row further back.
		/// </summary>
		public int GetDepth(int offset) {
			return (GetDrawY() + offset) * 500 - layer_ * 500 / 4;
		}

		public void SetBspKey(BspKey key) {
			bspKey_ = key;
		}

		public BspKey GetBspKey() {
			return bspKey_;
		}

		/// <summary>
		/// Where the chip is drawn: its cell (60 by 30) and the height of its model above it.
		/// </summary>
		public bool GetBspRect(out UnityEngine.Rect rect) {
			int h = GetHeight();
			rect = new UnityEngine.Rect(GetDrawX(), GetDrawY() - h, 60, 30 + h);
			return true;
		}

		/// <summary>
		/// Whether a building is going up on the chip (only chips of the grounds carry one).
		/// </summary>
		public virtual bool IsConstructing() {
			return false;
		}

		public virtual void Dispose() {
			if (mesh_ != null) {
				mesh_.Delete();
			}
			mesh_ = null;
			map_ = null;
		}
	}
}
