using data;
using main;
using java.io;
using java.util;
using bririlin.unity.util;

namespace game.map {
	/// <summary>
	/// The map chip of the team's grounds (the factory map). Layer 0 of each cell carries the
	/// building that stands there (every cell of a building points at it; the building's anchor,
	/// its bottom right cell, is the parent) and the route costs to the four neighbours that the
	/// route searches read: neighborRouteCost_[search][direction], -1 where there is no way.
	/// </summary>
	public class MapChipF : MapChip {
		public Building building_;

		/// <summary>
		/// [search][AppData.DIRECT1 index]: the map's route searches read rows 0 (whether a car
		/// passes) and 1 (its cost) for cars, rows 2 and 3 for people on foot.
		/// </summary>
		public short[][] neighborRouteCost_ = new short[][] { new short[] { -1, -1, -1, -1 }, new short[] { -1, -1, -1, -1 }, new short[] { -1, -1, -1, -1 }, new short[] { -1, -1, -1, -1 } };

		private MapChipF[] neighborChips_ = new MapChipF[4];

		public MapChipF(Map map, int layer, int xi, int yi)
			: base(map, layer, xi, yi) {
		}

		public Building GetBuilding() {
			return building_;
		}

		public void SetBuilding(Building building) {
			building_ = building;
		}

		/// <summary>
		/// The anchor chip of the building on this cell, or this chip.
		/// </summary>
		public MapChipF GetParent() {
			if (building_ != null && building_.mapchip_ != null) {
				return building_.mapchip_;
			}
			return this;
		}

		/// <summary>
		/// The model of the chip, or with building set, of the building standing on it.
		/// </summary>
		public ChipModel GetModel(bool building) {
			if (building && building_ != null) {
				return building_.model_;
			}
			return GetModel();
		}

		public override bool IsConstructing() {
			return building_ != null && building_.isConstruct_;
		}

		/// <summary>
		/// The frame a build cursor on this cell shows: the building's, else the chip's.
		/// </summary>
		public int GetBuildFrame() {
			return building_ != null ? building_.frame_ : frame_;
		}

		/// <summary>
		/// The way map around this cell, [1 + dy][1 + dx] for the cell and its eight neighbours:
		/// the window of the model's way map (of the building, for a building's cell) at this
		/// cell. True where one can step.
		/// </summary>
		public bool[][] GetWayMap() {
			bool[][] window = JTool.MakeArray<bool[][]>(3, 3);
			MapChipF parent = GetParent();
			ChipModel model = (building_ != null) ? building_.model_ : GetModel();
			int frame = (building_ != null) ? building_.frame_ : frame_;
			if (model == null) {
				for (int j = 0; j < 3; j++) {
					for (int i = 0; i < 3; i++) {
						window[j][i] = true;
					}
				}
				return window;
			}
			bool[][] way = model.GetWayMap(frame);
			int bx = 1 + model.GetWidthNum() - 1 - (parent.GetXi() - xi_);
			int by = 1 + model.GetHeightNum() - 1 - (parent.GetYi() - yi_);
			for (int j = 0; j < 3; j++) {
				for (int i = 0; i < 3; i++) {
					int y = by - 1 + j;
					int x = bx - 1 + i;
					window[j][i] = 0 <= y && y < way.Length && 0 <= x && x < way[y].Length && way[y][x];
				}
			}
			return window;
		}

		/// <summary>
		/// The nodes people walk along inside the building on this cell, or null.
		/// </summary>
		public int[][] GetEvadeMap() {
			ChipModel model = (building_ != null) ? building_.model_ : GetModel();
			int frame = (building_ != null) ? building_.frame_ : frame_;
			if (model == null || model.nodeMapTable_ == null || frame < 0 || model.nodeMapTable_.Length <= frame) {
				return null;
			}
			return model.nodeMapTable_[frame];
		}

		/// <summary>
		/// The construction on this cell is done: the anchor shows the building's model, and the
		/// routes around the cell are worked out again (not while the map loads).
		/// </summary>
		public void BuildEnd(bool skip) {
			if (building_ != null && GetParent() == this) {
				SetModelId(building_.model_.id_, building_.frame_);
			}
			if (!map_.loading_) {
				ChangeNeighborChips();
			}
		}

		/// <summary>
		/// The building on this cell is gone.
		/// </summary>
		public void DestructEnd() {
			building_ = null;
			if (mesh_ != null) {
				mesh_.Delete();
			}
			mesh_ = null;
		}

		/// <summary>
		/// Finds the chips on the four sides again (layer 0 of each cell).
		/// </summary>
		public void UpdateNeighborChips() {
			for (int d = 0; d < AppData.DIRECT1.Length; d++) {
				int x = xi_ + AppData.DIRECT1[d][0];
				int y = yi_ + AppData.DIRECT1[d][1];
				neighborChips_[d] = null;
				if (0 <= y && y < map_.mapchips_.Length && 0 <= x && x < map_.mapchips_[y].Length
					&& map_.mapchips_[y][x] != null && map_.mapchips_[y][x].Length > 0) {
					neighborChips_[d] = map_.mapchips_[y][x][0] as MapChipF;
				}
			}
		}

		/// <summary>
		/// Works out the route costs to the four sides: a step is open when this cell's way map
		/// opens to that side and the neighbour's opens back, and no building is going up on
		/// either. It costs Map.ONE_STEP_COST; a car pays three steps off the road (chip models with
		/// edit 8 are road).
		/// </summary>
		public void UpdateNeighborRouteCost() {
			UpdateNeighborChips();
			bool[][] way = GetWayMap();
			bool road = IsRoad();
			for (int d = 0; d < AppData.DIRECT1.Length; d++) {
				int dx = AppData.DIRECT1[d][0];
				int dy = AppData.DIRECT1[d][1];
				MapChipF n = neighborChips_[d];
				bool open = n != null && way[1 + dy][1 + dx] && n.GetWayMap()[1 - dy][1 - dx]
					&& !IsConstructing() && !n.IsConstructing();
				neighborRouteCost_[0][d] = (short)(open ? Map.ONE_STEP_COST : -1);
				neighborRouteCost_[1][d] = (short)(open ? ((road && n.IsRoad()) ? Map.ONE_STEP_COST : Map.ONE_STEP_COST * 3) : -1);
				neighborRouteCost_[2][d] = neighborRouteCost_[0][d];
				neighborRouteCost_[3][d] = neighborRouteCost_[0][d];
			}
		}

		/// <summary>
		/// Tells the cell and its four neighbours that it changed, so their route costs follow.
		/// </summary>
		public void ChangeNeighborChips() {
			UpdateNeighborChips();
			UpdateNeighborRouteCost();
			for (int d = 0; d < neighborChips_.Length; d++) {
				if (neighborChips_[d] != null) {
					neighborChips_[d].UpdateNeighborRouteCost();
				}
			}
		}

		/// <summary>
		/// The cell changed what it gives its surroundings: the buildings within two cells
		/// work out their environment again.
		/// </summary>
		public void UpdateAroundInfluence() {
			for (int y = yi_ - 2; y <= yi_ + 2; y++) {
				for (int x = xi_ - 2; x <= xi_ + 2; x++) {
					if (y < 0 || map_.mapchips_.Length <= y || x < 0 || map_.mapchips_[y].Length <= x
						|| map_.mapchips_[y][x] == null || map_.mapchips_[y][x].Length == 0) {
						continue;
					}
					MapChipF chip = map_.mapchips_[y][x][0] as MapChipF;
					Building building = (chip == null) ? null : chip.GetBuilding();
					if (building != null && building != building_) {
						building.UpdateAroundInfluence(true);
					}
				}
			}
		}

		private bool IsRoad() {
			ChipModel model = GetModel(true);
			return model != null && model.edit_ == 8;
		}

		/// <summary>
		/// The chip as the grounds are saved: model id and frame (the buildings are saved on
		/// their own).
		/// </summary>
		public void Serialize(OutputStream os) {
			StreamUtil.WriteShort(os, (short)modelId_);
			StreamUtil.WriteByte(os, (sbyte)frame_);
		}

		public void Deserialize(InputStream stream) {
			modelId_ = StreamUtil.ReadShort(stream);
			frame_ = StreamUtil.ReadUnsignedByte(stream);
		}
	}
}
