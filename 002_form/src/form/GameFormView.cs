using bririlin.unity.ui;
using bririlin.unity.util;
using data;
using main;

namespace form
{
	/// <summary>
	/// The grounds' camera, zoom and object lists, and the chart of the race trip: state 2 picks
	/// the circuit (ProgramMode), state 3 travels to it (TransportMode) until the race form takes
	/// over.
	/// </summary>
	public partial class GameForm
	{
		/// <summary>
		/// Visible map width at scale_ percent; e.g. a 480 px view at 200 shows 240 units.
		/// </summary>
		public int GetGameWidth()
		{
			return ((view_.GetGameWidth() - VIEW_X) * 100) / scale_;
		}

		public int GetGameHeight()
		{
			return ((view_.GetGameHeight() - VIEW_Y) * 100) / scale_;
		}

		/// <summary>
		/// Moves the cursor (save slots 4 and 5) inside the grounds' view rectangle and centres the
		/// camera on it, never showing anything outside the map view.
		/// </summary>
		public void SetCursor(int x, int y)
		{
			game.map.Map map = apdat_.mapFactory_;
			if (map == null) return;
			int w = map.viewX_ + map.viewW_;
			int h = map.viewY_ + map.viewH_;
			apdat_.save_.ints[4] = AppData.Clamp(x, map.viewX_, w - 6);
			apdat_.save_.ints[5] = AppData.Clamp(y, map.viewY_, h - 6);
			camX_ = AppData.Clamp(apdat_.save_.ints[4] - GetGameWidth() / 2, map.viewX_, w - GetGameWidth());
			camY_ = AppData.Clamp(apdat_.save_.ints[5] - GetGameHeight() / 2, map.viewY_, h - GetGameHeight());
		}

		/// <summary>
		/// Sets the zoom and recentres the camera on the cursor.
		/// </summary>
		private void SetScale(int scale)
		{
			if (scale != scale_)
			{
				scale_ = scale;
				SetCursor(apdat_.save_.ints[4], apdat_.save_.ints[5]);
			}
		}

		/// <summary>
		/// Views wider than 240 px allow zooming out to 75%, others to 60%.
		/// </summary>
		private int GetScaleMin()
		{
			if (view_.GetGameWidth() > 240)
			{
				return 75;
			}
			return 60;
		}

		private int GetScaleMax()
		{
			return 200;
		}

		/// <summary>
		/// Like InsertGameObject, with the sprite layer given; bit j of zlistBits chooses list j,
		/// and the copy in the first list is returned.
		/// </summary>
		public int[] InsertGameObjectLayer(int zlistBits, int type, int id, int depth, int seb, int frame, int x, int y, int layer, game.map.MapChip chip = null)
		{
			int[] result = null;
			for (int j = 0; j < 2; j++)
			{
				if (BitUtil.Check(zlistBits, 1 << j))
				{
					int[] obj = apdat_.InsertGameObject(j, type, id, depth, seb, frame, x, y, 0, layer, -1, null);
					if (chip != null)
					{
						obj[11] = (chip.GetXi() << 20 | chip.GetYi() << 10 | chip.GetLayer());
					}
					if (result == null)
					{
						result = obj;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Opens the chart to pick the circuit of the entry in save slot 23, or 22 when 23 is -1,
		/// starting at the entry's next circuit.
		/// </summary>
		public void ProgramMode()
		{
			int entryId = apdat_.save_.ints[23] != -1 ? apdat_.save_.ints[23] : apdat_.save_.ints[22];
			EntryData entry = apdat_.entryData_[entryId];
			selectCircuit_ = AppData.Clamp(entry.nextCircuit_, 0, entry.circuits_.Length - 1);
			ChangeState(2);
			InitMapView();
		}

		/// <summary>
		/// Starts the trip to the race of the entry in save slot 24; the chart shows the way for
		/// 150 frames (or until a key), then the race form takes over.
		/// </summary>
		public void TransportMode()
		{
			EntryData entry = apdat_.entryData_[apdat_.save_.ints[24]];
			selectCircuit_ = AppData.Clamp(entry.nextCircuit_, 0, entry.circuits_.Length - 1);
			transportFrame_ = 0;
			transportFade_ = 0;
			ChangeState(3);
			InitMapView();
		}

		/// <summary>
		/// Loads the course picture of the chosen circuit, if not yet loaded, and puts it back in
		/// the middle of its box.
		/// </summary>
		private void InitMapView()
		{
			int entryId = state_ == 3 ? apdat_.save_.ints[24]
				: (apdat_.save_.ints[23] != -1 ? apdat_.save_.ints[23] : apdat_.save_.ints[22]);
			EntryData entry = apdat_.entryData_[entryId];
			CircuitData circuit = apdat_.circuitData_[entry.circuits_[selectCircuit_][0]];
			if (imgCircuits_ == null)
			{
				imgCircuits_ = new Image[apdat_.mapInfo_.Length][];
			}
			if (imgCircuits_[circuit.course_] == null)
			{
				imgCircuits_[circuit.course_] = new Image[apdat_.mapInfo_[circuit.course_].Length];
			}
			if (imgCircuits_[circuit.course_][circuit.stage_] == null)
			{
				imgCircuits_[circuit.course_][circuit.stage_] = circuit.GetChart(false);
			}
			mapViewX_ = 0;
			mapViewY_ = 0;
		}

		/// <summary>
		/// Lets go of the course pictures loaded for the chart.
		/// </summary>
		private void DisposeChart()
		{
			if (imgCircuits_ == null)
			{
				return;
			}
			for (int i = 0; i < imgCircuits_.Length; i++)
			{
				if (imgCircuits_[i] == null) continue;
				for (int j = 0; j < imgCircuits_[i].Length; j++)
				{
					if (imgCircuits_[i][j] != null)
					{
						imgCircuits_[i][j].Dispose();
					}
				}
			}
			imgCircuits_ = null;
		}

		/// <summary>
		/// Keeps the camera inside the grounds' view rectangle; the centre of the view is stored
		/// in save slots 4 and 5.
		/// </summary>
		public void SetCameraPosition(int x, int y)
		{
			game.map.Map map = apdat_.mapFactory_;
			camX_ = AppData.Clamp(x, map.viewX_, map.viewX_ + map.viewW_ - GetGameWidth());
			camY_ = AppData.ClampMin(y, map.viewY_);
			camY_ = AppData.ClampMax(camY_, map.viewY_ + map.viewH_ - GetGameHeight());
			apdat_.save_.ints[4] = camX_ + GetGameWidth() / 2;
			apdat_.save_.ints[5] = camY_ + GetGameHeight() / 2;
		}

		/// <summary>
		/// Builds the draw lists of the grounds. Without clips, every still chip (flag 32768) of
		/// the map goes to list 1, the offscreen's still layer; each cell stops at the first chip
		/// that leaves no space above. With clips {x, y, w, h}, the other chips in that rectangle
		/// and the first n humans go to list 0.
		/// </summary>
		private void MakeZObjects(game.map.Map map, game.Human[] humans, int n, int[] clips)
		{
			if (clips == null)
			{
				for (int y = 0; y < map.mapchips_.Length; y++)
				{
					for (int x = 0; x < map.mapchips_[y].Length; x++)
					{
						foreach (game.map.MapChip chip in map.mapchips_[y][x])
						{
							if (chip == null || chip.IsEmptyChip())
							{
								continue;
							}
							if (chip.Check(32768))
							{
								MakeZMapChip(chip, 2);
							}
							if (!chip.CheckSpace())
							{
								break;
							}
						}
					}
				}
				return;
			}
			game.map.MapChip[] found;
			int count = map.bspMap_.GetRange(clips[0], clips[1], clips[2], clips[3], out found);
			for (int i = 0; i < count; i++)
			{
				if (!found[i].Check(32768))
				{
					MakeZMapChip(found[i], 1);
				}
			}
			for (int i = 0; i < n; i++)
			{
				game.Human human = humans[i];
				for (int j = 0; j < human.paintNum_; j++)
				{
					int[] paint = human.paintInfo_[j];
					int[] obj = apdat_.InsertGameObject(0, paint[0], paint[1], paint[2], paint[3], paint[4], paint[5], paint[6], 0, paint[8], paint[9], null);
					obj[11] = paint[11];
				}
			}
		}

		/// <summary>
		/// One chip, layer by layer; higher layers sort a quarter row behind.
		/// </summary>
		private void MakeZMapChip(game.map.MapChip chip, int zlistBits)
		{
			ChipModel model = chip.GetModel();
			if (model == null)
			{
				return;
			}
			int frame = chip.GetFrame();
			int baseDepth = chip.GetDrawY() * 500 - (chip.GetLayer() * 500 / 4);
			for (int i = 0; i < model.depthLayers_[frame].Length; i++)
			{
				InsertGameObjectLayer(zlistBits, 3, model.id_ * 10000, baseDepth + model.depthLayers_[frame][i][1], chip.GetSebId(), frame, chip.GetDrawX(), chip.GetDrawY(), model.depthLayers_[frame][i][0], chip);
			}
		}
	}
}
