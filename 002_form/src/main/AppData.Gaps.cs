using data;
using game;
using game.map;
using bririlin.unity.ui;
using Graphics = bririlin.unity.ui.Graphics;

namespace main
{
	public partial class AppData : SaveRecorder
	{
		/// <summary>
		/// Draws a chip model's sprite with its frame, as the map draws the chip (unlit). x, y is
		/// the top left of the model's first cell (MapChip.GetDrawX/Y); with center it is the
		/// middle of the model's cells instead, so models of any size sit in the same place.
		/// still draws the frame the model's rotation starts from (GetBaseFrame) instead of the
		/// animation frame. allLayers false draws only the model's solid layers when it has any.
		/// </summary>
		public void DrawChipModel(Graphics g, ChipModel model, int x, int y, bool center, int frame, bool still, bool allLayers)
		{
			if (model == null)
			{
				return;
			}
			if (center)
			{
				int wn = model.GetWidthNum() - 1;
				int hn = model.GetHeightNum() - 1;
				x = x - (-wn + hn) * 30 / 2 - 30;
				y = y - (-wn - hn) * 15 / 4 - 15;
			}
			if (still)
			{
				frame = model.GetBaseFrame(frame);
			}
			Seb seb = model.GetSeb();
			Image[] img = model.GetResource().img;
			if (allLayers || model.solidLayers_ == null || model.solidLayers_.Length == 0)
			{
				seb.DrawFrame(g, x, y, img, frame, -1);
				return;
			}
			for (int i = 0; i < model.solidLayers_.Length; i++)
			{
				seb.DrawFrame(g, x, y, img, frame, model.solidLayers_[i]);
			}
		}

		/// <summary>
		/// A chip model in its own animation frame (model.frame_), all layers.
		/// </summary>
		public void DrawChipModel(Graphics g, ChipModel model, int x, int y, bool center = false, bool still = false)
		{
			if (model == null)
			{
				return;
			}
			DrawChipModel(g, model, x, y, center, model.frame_, still, true);
		}

		/// <summary>
		/// A building as it stands: its model in the building's frame, with the sprite of its level.
		/// </summary>
		public void DrawChipModel(Graphics g, Building building, int x, int y, bool center)
		{
			if (building == null)
			{
				return;
			}
			ChipModel model = building.model_;
			if (center)
			{
				int wn = model.GetWidthNum() - 1;
				int hn = model.GetHeightNum() - 1;
				x = x - (-wn + hn) * 30 / 2 - 30;
				y = y - (-wn - hn) * 15 / 4 - 15;
			}
			ResourceManager res = building.GetResource();
			res.seb[building.GetSebId() % 1000].DrawFrame(g, x, y, res.img, building.frame_, -1);
		}

		/// <summary>
		/// The cars the team can hold: what its finished garages (CHIP_GARAGE) give.
		/// </summary>
		public int GetCarMax()
		{
			int result = 0;
			if (mapFactory_ == null || mapFactory_.modelBuildings_ == null)
			{
				return result;
			}
			foreach (Building b in mapFactory_.modelBuildings_[CHIP_GARAGE])
			{
				if (!b.IsConstructing())
				{
					result += b.GetValue(false);
				}
			}
			return result;
		}

		/// <summary>
		/// The average level of the team's drivers (save_.ints[SAVEI_AVG_DRIVER_LEVEL]) and
		/// mechanics (save_.ints[SAVEI_AVG_MECHANINC_LEVEL]).
		/// </summary>
		public void UpdateAvgLevel()
		{
			int driverTotal = 0;
			int drivers = 0;
			int mechanicTotal = 0;
			int mechanics = 0;
			foreach (Character chara in characters_)
			{
				if (chara == null || chara.team_ != teamData_[0])
				{
					continue;
				}
				if (chara.Check(Character.FLAG_DRIVER))
				{
					driverTotal += chara.level_;
					drivers++;
				}
				if (chara.Check(Character.FLAG_MECHANIC))
				{
					mechanicTotal += chara.level_;
					mechanics++;
				}
			}
			save_.ints[SAVEI_AVG_DRIVER_LEVEL] = drivers == 0 ? 0 : driverTotal / drivers;
			save_.ints[SAVEI_AVG_MECHANINC_LEVEL] = mechanics == 0 ? 0 : mechanicTotal / mechanics;
		}

		/// <summary>
		/// One of the team's support points (aub: 0 sphere, 1 triangle, 2 square): its mark
		/// (RESCOM_AUB) with the count in the mark's own number colors beside it.
		/// </summary>
		public void DrawAubPoint(Graphics g, float x, float y, int type, int value, int anchor = 0)
		{
			resCom_.DrawSebAnchor(g, x, y, RESCOM_AUB, type, anchor);
			short[] rect = resCom_.seb[RESCOM_AUB].GetBoundingRect(type);
			DrawNumImage(g, RESCOM_NUM_AUB_BLUE + type, (long)value, x + rect[2] / 2 + 2, y, 0, 1 | 32);
		}

		/// <summary>
		/// The support points a friend lends (GameFriend.aub_); nothing for an unknown friend.
		/// </summary>
		public void DrawAubPoint(Graphics g, int x, int y, game.friend.GameFriend friend, int anchor)
		{
			if (friend == null)
			{
				return;
			}
			DrawAubPoint(g, x, y, 0, friend.aub_, anchor);
		}

		/// <summary>
		/// The rarity badge (RESCOM_LEVEL) that stands before a level number.
		/// </summary>
		public void DrawSebLevel(Graphics g, float x, float y, int rare, int anchor)
		{
			resCom_.DrawSebAnchor(g, x, y, RESCOM_LEVEL, rare, anchor);
		}

		/// <summary>
		/// The small rarity badge of an icon (RESCOM_ICON_LEVEL), drawn before its level number.
		/// </summary>
		public void DrawSebIconLevel(Graphics g, float x, float y, int rare, int anchor)
		{
			resCom_.DrawSebAnchor(g, x, y, RESCOM_ICON_LEVEL, rare, anchor);
		}

		/// <summary>
		/// The lock mark of a locked car, kit or part.
		/// </summary>
		public void DrawLock(Graphics g, float x, float y, int anchor)
		{
			resCom_.DrawSebAnchor(g, x, y, RESCOM_KEY, anchor);
		}

		/// <summary>
		/// The grade badge (RESCOM_PARTS_GRADE) of a car or part body; grade 0 has none.
		/// </summary>
		public void DrawGrade(Graphics g, float x, float y, BaseData data, int grade, int anchor)
		{
			if (data == null || grade <= 0)
			{
				return;
			}
			resCom_.DrawSebAnchor(g, x, y, RESCOM_PARTS_GRADE, grade, anchor);
		}

		public void DrawGrade(Graphics g, float x, float y, DataPack pack, int grade, int anchor)
		{
			if (pack == null || grade <= 0)
			{
				return;
			}
			resCom_.DrawSebAnchor(g, x, y, RESCOM_PARTS_GRADE, grade, anchor);
		}

		/// <summary>
		/// The mark of a car, kit or part that mechanics are evolving (CheckWorkEvolution): the
		/// work mark of the evolution work.
		/// </summary>
		public void DrawWorkEvolutionMark(Graphics g, float x, float y, object target, int anchor = 0)
		{
			resGame_.DrawSebAnchor(g, x, y, RESGAME_WORK_MARK, Group.MECWORK_EVOLUTION, anchor);
		}
	}
}
