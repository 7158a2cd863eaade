/*
 * Rebuilds the garage room's figures for each work group, upgrades the room to a larger factory
 * map, refreshes the hourly list of offered drivers and mechanics, picks race-estimation events,
 * manages sponsor contracts, and queues pooled effect records. ResetRoomObjects depends on
 * GetGroupPosition and on the room level in save_.ints[16]. RoomLevelUp raises that level, loads a
 * new map, grows groups_ and then rebuilds every group's figures. Contracting and cancelling a
 * sponsor both end with UpdateSponsorBenefit, which recomputes benefit totals into
 * save_.ints[130..134]. Each effect is a 10-int record in objects_, recycled through objectPool_.
 */
using form;
using game;
using game.map;
using game.paint;
using bririlin.unity.ui;
using bririlin.unity.util;
using java.lang;
using java.util;
using data;
using System;
using JType = data.JType;
using Character = data.Character;
namespace main
{
	public partial class AppData : SaveRecorder
	{
		//----------------------------------------------------------------------
		// Resource Funcs
		//----------------------------------------------------------------------
		public void ResetRoomObjects(int group, bool updateResource)
		{
			// The group's car human is anchored at (might, wit) = (px - 1, py + 18), and mechanics
			// are laid out relative to that point.
			Group groupObject = groups_[group];
			MapChip mapchip = mapFactory_.GetFactoryChip().mapchip_;
			ChipModel model = mapchip.GetModel();
			int[] position = GetGroupPosition(group);
			int px = position[0];
			int py = position[1];
			int might = px - 1;
			int wit = py + 18;
			// Slot 0 keeps the driver's fukidashi state and slot 1 + i keeps mechanic i's.
			// Mechanic humans are always recreated below and the driver may be, so this state is
			// saved now and copied back onto the new humans at the end.
			int[][] fukidashiData = new int[1 + groupObject.mechanic_.Size()][];
			if (groupObject.driver_ != -1) {
				Human human = SearchHuman(groupObject.driver_);
				if (human != null) {
					fukidashiData[0] = new int[]{
	human.fukidashiNo_,
	human.fukidashiTime_,
	human.fukidashiTimeMax_,
	human.fukidashiDelay_,
	human.fukidashiArg_
};
				}
			}
			for (int i = 0; i < groupObject.mechanic_.Size(); i++) {
				int fukidashiIndex = 1 + i;
				Human human = SearchHuman(((JInteger)groupObject.mechanic_.ElementAt(i)).IntValue());
				if (human != null) {
					fukidashiData[fukidashiIndex] = new int[]{
	human.fukidashiNo_,
	human.fukidashiTime_,
	human.fukidashiTimeMax_,
	human.fukidashiDelay_,
	human.fukidashiArg_
};
				}
			}
			// Walks backwards so removals do not shift entries still to be visited. This removes
			// every flag-8 human in this group, so the mechanics are rebuilt from scratch.
			for (int i = humans_[0].Size() - 1; i >= 0; i--) {
				Human human = (Human)humans_[0].ElementAt(i);
				Character character = human.GetCharacter();
				if (character.Check(8L) && human.belong_ == group) {
					frmGame_.RemoveHuman(human);
				}
			}
			int color = teamData_[0].color_;
			int id = -1;
			for (int i = 0; i < characters_.Length; i++) {
				if (characters_[i] != null && characters_[i].Check(8L)) {
					id = i;
					break;
				}
			}
			// Clears the first three status values and reallocates the add and frame arrays to the
			// same length, so no earlier status animation carries over.
			if (groups_[group].car_ != null) {
				Car c = groups_[group].car_;
				frmGame_.showCarStatus_[group][0] = 0;
				frmGame_.showCarStatus_[group][1] = 0;
				frmGame_.showCarStatus_[group][2] = 0;
				frmGame_.showCarStatusAdd_[group] = new int[frmGame_.showCarStatus_[group].Length];
				frmGame_.showCarStatusFrame_[group] = new int[frmGame_.showCarStatus_[group].Length];
			}
			int mecWork = groups_[group].mecWork_;
			int personDist = 24;
			int persoTable = 16;
			int stateMec = 3;
			// && binds tighter than ||, so mode 7 counts here only when mecData_.type_ is 3. These
			// modes use the tighter 16/12 spacing. Modes 2, 4, 5 and other mode-7 work keep the
			// 24/16 spacing. Every listed mode uses state 2, and all other modes, including 0, use
			// state 3.
			if (mecWork == 1 || mecWork == 3 || mecWork == 6 || mecWork == 7 && groupObject.mecData_.type_ == 3) {
				personDist = 16;
				persoTable = 12;
				stateMec = 2;
			} else if (mecWork == 5) {
				stateMec = 2;
			} else if (mecWork == 4) {
				stateMec = 2;
			} else if (mecWork == 2) {
				stateMec = 2;
			} else if (mecWork == 7) {
				stateMec = 2;
			}
			// Rows are indexed by mechanic count minus one (1..6, matching GetMechanicMax). The
			// two columns give how many mechanics stand on side 0 and on side 1.
			int[][] perso = new int[][]{
	new int[]{
		0,
		1
	},
	new int[]{
		0,
		2
	},
	new int[]{
		1,
		2
	},
	new int[]{
		2,
		2
	},
	new int[]{
		2,
		3
	},
	new int[]{
		3,
		3
	}
};
			// One row per mechanic slot: {side, position within that side, facing}. Side 0 is
			// mirrored through a negative sign below.
			int[][] mechanicInfo = new int[][]{
	new int[]{
		1,
		0,
		3
	},
	new int[]{
		1,
		1,
		3
	},
	new int[]{
		0,
		0,
		1
	},
	new int[]{
		0,
		1,
		1
	},
	new int[]{
		1,
		2,
		3
	},
	new int[]{
		0,
		2,
		1
	}
};
			int mechanicNum = groupObject.mechanic_.Size();
			for (int i = 0; i < mechanicNum; i++) {
				id = ((JInteger)groupObject.mechanic_.ElementAt(i)).IntValue();
				Human human = frmGame_.CreateHuman(0, id);
				human.belong_ = group;
				human.group_ = groups_[group];
				human.team_ = 0;
				human.color_ = color;
				human.ChangeState(stateMec);
				int px2 = might;
				int py2 = wit;
				int personDir = mechanicInfo[i][2];
				// Worked example for two mechanics with 24/16 spacing. Slot 0 is {1,0,3}, persoNum
				// = perso[1][1] = 2 and sign = 1, so px2 = might + 24 + 8 - 0 = might + 32 and py2
				// = wit + 12 - 4 + 0 = wit + 8. Slot 1 is {1,1,3}, giving might + 16 and wit + 16.
				int persoNum = perso[mechanicNum - 1][mechanicInfo[i][0]];
				int sign = 1;
				if (mechanicInfo[i][0] == 0) {
					sign = -1;
				}
				px2 += sign * personDist + persoTable * (persoNum - 1) / 2 - persoTable * mechanicInfo[i][1];
				py2 += sign * personDist / 2 - persoTable / 2 * (persoNum - 1) / 2 + persoTable * mechanicInfo[i][1] / 2;
				// In these work modes mechanics face the other way: (dir + 2) % 4 flips 3 to 1 and
				// 1 to 3. Facing 1 is nudged by (6, 3), and at room level 0 everyone is pulled
				// back by (4, 2).
				if (mecWork == 5 || mecWork == 4 || mecWork == 2 || mecWork == 7 && groupObject.mecData_.type_ != 3) {
					personDir = (personDir + 2) % 4;
					if (personDir == 1) {
						px2 += 6;
						py2 += 3;
					}
					if (save_.ints[16] == 0) {
						px2 -= 4;
						py2 -= 2;
					}
				}
				human.SetPosition(px2, py2, personDir);
			}
			Human car = null;
			// Reuses the group's existing car human only if it still carries the group's current
			// car. Otherwise that human is removed and a new one is created with character index
			// 1000 + the car's base_.
			for (int j = humans_[1].Size() - 1; j >= 0; j--) {
				Human human2 = (Human)humans_[1].ElementAt(j);
				if (human2.belong_ == group) {
					car = human2;
					break;
				}
			}
			if (car != null && groupObject.car_ != car.car_) {
				frmGame_.RemoveHuman(car);
				car = null;
			}
			if (groupObject.car_ != null) {
				if (car == null) {
					car = frmGame_.CreateHuman(1, 1000 + groupObject.car_.base_);
				}
				car.characterIndex_ = 1000 + groupObject.car_.base_;
				car.car_ = groupObject.car_;
				car.belong_ = group;
				car.group_ = groups_[group];
				car.team_ = 0;
				car.color_ = groupObject.car_.color_;
				car.ChangeState(3);
				car.SetPosition(might, wit, 4);
			}
			Human driver = null;
			// Keeps the existing flag-4 human of this group when it is still the assigned driver.
			// It is removed when the group has no driver (-1) or a different one.
			for (int k = humans_[0].Size() - 1; k >= 0; k--) {
				Human human3 = (Human)humans_[0].ElementAt(k);
				Character character2 = human3.GetCharacter();
				if (human3.belong_ == group && character2.Check(4L)) {
					driver = human3;
					break;
				}
			}
			if (driver != null && (groupObject.driver_ == -1 || driver.characterIndex_ != groupObject.driver_)) {
				frmGame_.RemoveHuman(driver);
				driver = null;
			}
			if (groupObject.driver_ != -1) {
				if (driver == null) {
					driver = frmGame_.CreateHuman(0, groupObject.driver_);
				}
				driver.belong_ = group;
				driver.group_ = groups_[group];
				driver.team_ = 0;
				driver.color_ = color;
				driver.ChangeState(stateMec);
				// The driver's spot and facing depend on the work mode. The tight-layout modes use
				// the same condition as the spacing choice above.
				if (mecWork == 0) {
					driver.SetPosition(px + 22, py, 2);
				} else if (mecWork == 1 || mecWork == 3 || mecWork == 6 || mecWork == 7 && groupObject.mecData_.type_ == 3) {
					driver.SetPosition(px + 26 - 12, py + 6, 2);
				} else {
					driver.SetPosition(px + 22, py, 1);
				}
			}
			if (groupObject.driver_ != -1) {
				// SearchHuman now finds the recreated humans, so the saved fukidashi values are
				// copied onto them. A slot left null, because its human was not found earlier, is
				// skipped.
				Human temp = SearchHuman(groupObject.driver_);
				if (temp != null && fukidashiData[0] != null) {
					temp.fukidashiNo_ = fukidashiData[0][0];
					temp.fukidashiTime_ = fukidashiData[0][1];
					temp.fukidashiTimeMax_ = fukidashiData[0][2];
					temp.fukidashiDelay_ = fukidashiData[0][3];
					temp.fukidashiArg_ = fukidashiData[0][4];
				}
			}
			for (int l = 0; l < groupObject.mechanic_.Size(); l++) {
				int fukidashiIndex2 = 1 + l;
				Human temp2 = SearchHuman(((JInteger)groupObject.mechanic_.ElementAt(l)).IntValue());
				if (temp2 != null && fukidashiData[fukidashiIndex2] != null) {
					temp2.fukidashiNo_ = fukidashiData[fukidashiIndex2][0];
					temp2.fukidashiTime_ = fukidashiData[fukidashiIndex2][1];
					temp2.fukidashiTimeMax_ = fukidashiData[fukidashiIndex2][2];
					temp2.fukidashiDelay_ = fukidashiData[fukidashiIndex2][3];
					temp2.fukidashiArg_ = fukidashiData[fukidashiIndex2][4];
				}
			}
			// When requested, passes the room's default resources together with every current
			// human to UpdateResource, so that their assets get refreshed.
			if (updateResource) {
				Vector tmp = new Vector();
				AddRoomDefaultResource(tmp);
				for (int i = 0; i < allHumans_.Size(); i++) {
					tmp.AddElement(allHumans_.ElementAt(i));
				}
				UpdateResource(tmp);
			}
		}

		/// <summary>
		/// Adds entry 6 and entry 7 of the factory chip's sprite for this group to the chip's draw
		/// position. The same GetGroupPosition_Result array is returned on every call, so a caller
		/// must read or copy both values before calling again.
		/// </summary>
		public int[] GetGroupPosition(int group)
		{
			MapChip groundChip = mapFactory_.GetFactoryChip().mapchip_;
			ChipModel model = groundChip.GetModel();
			int[] sprite = model.GetSeb().GetSprite(0, group);
			GetGroupPosition_Result[0] = groundChip.GetDrawX() + sprite[6];
			GetGroupPosition_Result[1] = groundChip.GetDrawY() + sprite[7];
			return GetGroupPosition_Result;
		}

		/// <summary>
		/// Mechanic capacity follows the room level in save_.ints[16]: 2 at level 0, 4 at level 1
		/// and 6 above that. Six is also the number of rows in ResetRoomObjects' layout tables.
		/// </summary>
		public int GetMechanicMax()
		{
			if (save_.ints[16] == 0) {
				return 2;
			}
			if (save_.ints[16] == 1) {
				return 4;
			}
			return 6;
		}

		/// <summary>
		/// Lists characters in group order: each group's driver first, if one is set, and then its
		/// mechanics in list order.
		/// </summary>
		public Character[] GetGroupMembers()
		{
			System.Collections.Generic.List<Character> vec = new System.Collections.Generic.List<Character>();
			Group[] array = groups_;
			for (int i = 0; i < array.Length; i++) {
				Group group = array[i];
				if (group.driver_ != -1) {
					vec.Add(characters_[group.driver_]);
				}
				for (int j = 0; j < group.mechanic_.Size(); j++) {
					int member = ((JInteger)group.mechanic_.ElementAt(j)).IntValue();
					vec.Add(characters_[member]);
				}
			}
			return vec.ToArray();
		}

		public int GetUpkeep()
		{
			return 0;
		}

		/// <summary>
		/// Stops at level 2, which is the value GetRoomLevelMax returns. History recording and
		/// popups are suspended while the map is swapped and are only re-enabled at the end, after
		/// the rebuild.
		/// </summary>
		public void RoomLevelUp()
		{
			if (save_.ints[16] >= 2) {
				return;
			}
			RemoveAllHumans(false);
			history_.stop_ = true;
			save_.ints[16]++;
			history_.Moving(save_.ints[16]);
			popupMessageEnable_ = false;
			// Snapshots the old lot rectangle (x, y, width, height in lot_[0..3]). A building is
			// recorded only at the cell whose chip is its own mapchip_, so a building spanning
			// several cells is rebuilt once.
			int[] tmp = Util.ArrayCopy(mapFactory_.lot_);
			Building[][] buildings = JTool.MakeArray<Building[][]>(new int[]{
	tmp[3],
	tmp[2]
});
			MapChip[][][] mapchips = JTool.MakeArray<MapChip[][][]>(new int[]{
	tmp[3],
	tmp[2]
});
			for (int yi = 0; yi < tmp[3]; yi++) {
				for (int xi = 0; xi < tmp[2]; xi++) {
					int x = tmp[0] + xi;
					int y = tmp[1] + yi;
					Building building = ((MapChipF)mapFactory_.mapchips_[y][x][0]).GetBuilding();
					if (building != null && building.mapchip_ == mapFactory_.mapchips_[y][x][0]) {
						buildings[yi][xi] = building;
					}
					mapchips[yi][xi] = mapFactory_.mapchips_[y][x];
				}
			}
			ChipModel oldModel = mapFactory_.GetFactoryChip().model_;
			// The new map file name is built from the new level, and the map is then extended by
			// the item purchases of items 92 and 124.
			mapFactory_ = LoadMap("factory0" + save_.ints[16] + ".mab", true);
			mapFactory_.Setup(0, false);
			mapFactory_.Extention(itemData_[92].buyNum_ * itemData_[92].execsScript_[0][1] + itemData_[124].buyNum_ * itemData_[124].execsScript_[0][1], -1);
			ChipModel newModel = mapFactory_.GetFactoryChip().model_;
			// Pastes the old rectangle into the bottom-right corner of the new lot. It is lifted
			// by the growth in the factory chip's height count, so the contents stay aligned with
			// the bigger factory chip.
			int startx = mapFactory_.lot_[0] + mapFactory_.lot_[2] - tmp[2];
			int starty = mapFactory_.lot_[1] + mapFactory_.lot_[3] - tmp[3] - (newModel.GetHeightNum() - oldModel.GetHeightNum());
			for (int yi = 0; yi < mapchips.Length; yi++) {
				for (int xi = 0; xi < mapchips[yi].Length; xi++) {
					int x = startx + xi;
					int y = starty + yi;
					// Replays the old chip stack from the top layer down. Only chips with flag 128
					// and without flag 8 are rebuilt, with their old frame.
					for (int zi = mapchips[yi][xi].Length - 1; zi >= 0; zi--) {
						MapChip mapchip = mapchips[yi][xi][zi];
						if (!mapchip.Check(128) || mapchip.Check(8)) {
							continue;
						}
						mapFactory_.Build(mapchip.GetModelId(), x, y, null, true, mapchip.GetFrame());
					}
					Building building = buildings[yi][xi];
					if (building != null && building.model_.type_ != 1) {
						if (building.model_.id_ == 205) {
							mapFactory_.Build(building, x, y);
						} else {
							mapFactory_.Build(building, x, y);
						}
					}
				}
			}
			int chipX = mapFactory_.modelTable_[334][0].GetXi();
			int chipY = mapFactory_.modelTable_[334][0].GetYi();
			// Starting at the chip of model 334, fills each cell upward with model 222. An
			// occupied cell has its chip removed, model 222 placed, and the chip rebuilt with its
			// frame. The loop stops once chipY moves above the pasted block's bottom row (starty +
			// block height). It always runs at least once.
			while (true) {
				if (mapFactory_.mapchips_[chipY][chipX][0].CheckSpace()) {
					int modelid = mapFactory_.mapchips_[chipY][chipX][0].GetModelId();
					int oldFrame = mapFactory_.mapchips_[chipY][chipX][0].GetFrame();
					mapFactory_.Destruct(mapFactory_.mapchips_[chipY][chipX][0], false, false, false);
					mapFactory_.Build(222, chipX, chipY, null, true);
					mapFactory_.Build(modelid, chipX, chipY, null, true, oldFrame);
				} else {
					mapFactory_.Build(222, chipX, chipY, null, true);
				}
				chipY--;
				if (chipY < starty + mapchips.Length) {
					break;
				}
			}
			// Flag-64 humans are dropped. In list 2, humans without a carpenter office are
			// removed, and the rest are moved to their construction site's cell centre and
			// re-given that construction, or moved to their office's cell centre.
			for (int i = humans_[0].Size() - 1; i >= 0; i--) {
				Human human = (Human)humans_[0].ElementAt(i);
				if (human.GetCharacter().Check(64L)) {
					RemoveHuman(human);
				}
			}
			for (int i = humans_[2].Size() - 1; i >= 0; i--) {
				Human human2 = (Human)humans_[2].ElementAt(i);
				if (human2.carpenterOffice_ == null) {
					RemoveHuman(human2);
				} else {
					human2.ClearScript();
					if (human2.carpenterOffice_.constructionSite_ != null) {
						Building building2 = human2.carpenterOffice_.constructionSite_;
						int[] realpos = GetCellCenter(building2.mapchip_.GetXi(), building2.mapchip_.GetYi());
						human2.x_ = realpos[0];
						human2.y_ = realpos[1];
						human2.AddCommandConstruction(building2);
					} else {
						Building building3 = human2.carpenterOffice_;
						int[] realpos2 = GetCellCenter(building3.mapchip_.GetXi(), building3.mapchip_.GetYi());
						human2.x_ = realpos2[0];
						human2.y_ = realpos2[1];
					}
				}
			}
			mapFactory_.UpdateViewRange();
			LoadMapResource(mapFactory_);
			if (save_.ints[113] >= 2) {
				mapFactory_.CreateImageAtras(10, true);
			}
			objects_.Clear();
			// The group count follows the level: 1, 2 or 3. Array.Copy keeps the existing groups
			// in their slots, and only the new trailing slots get fresh Group objects.
			int newGroupsNum = 1;
			if (save_.ints[16] == 1) {
				newGroupsNum = 2;
			}
			if (save_.ints[16] == 2) {
				newGroupsNum = 3;
			}
			Group[] newGroups = new Group[newGroupsNum];
			Array.Copy(groups_, newGroups, groups_.Length);
			groups_ = newGroups;
			for (int i = 0; i < groups_.Length; i++) {
				if (groups_[i] == null) {
					groups_[i] = new Group(i);
				}
			}
			for (int i = 0; i < groups_.Length; i++) {
				ResetRoomObjects(i);
			}
			frmGame_.ResetCamera();
			frmGame_.ResetPasser();
			frmGame_.UpdateFactoryObjects();
			frmGame_.ResetOffscreen();
			popupMessageEnable_ = true;
			history_.stop_ = false;
		}

		public int GetRoomLevelMax()
		{
			return 2;
		}

		/// <summary>
		/// With scale 1 the kit box and car are drawn in place, and the car is scaled only by the
		/// car data's kitScale_ percent (for example 80 gives 0.8). Any other scale wraps the box
		/// and car in a scale matrix with local coordinates. In that case the rank, grade and level
		/// badges stay at 0.67 scale and only their offsets are multiplied by scale. Each
		/// PushMatrix is paired with a PopMatrix in the same branch.
		/// </summary>
		public void DrawKit(Graphics g, int x, int y, CarKit kit, float scale = 1f, bool level = true, bool rank = true)
		{
			if (kit == null) {
				return;
			}
			Car car = kit.GetCar();
			int xInit = x;
			int yInit = y;
			int scaleKit = car.GetData().kitScale_;
			if (scale == 1f) {
				resCom_.DrawSeb(g, (float)xInit, (float)yInit, 99, kit.GetBox());
				if (scaleKit != 100) {
					float scaleKitFloat = (float)scaleKit / 100f;
					g.PushMatrix(Matrix.ScaleTemporary(scaleKitFloat, scaleKitFloat, 0f, 0f));
					g.BeginLocalCoordination(ref xInit, ref yInit);
				}
				DrawCar(g, (float)(xInit - 4), (float)(yInit - 6 + car.GetData().kitOffset_), new PaintCar(car, 4, 0, 0, 0), 0, -1);
				if (scaleKit != 100) {
					g.EndLocalCoordination();
					g.PopMatrix();
				}
				if (rank) {
					g.PushMatrix(Matrix.ScaleTemporary(0.67f, 0.67f, 0f, 0f));
					resCom_.DrawSebAnchor(g, (float)(x + 19), (float)(y - 35), 34, kit.GetRank(), 4);
					g.PopMatrix();
				}
				if (kit.grade_ > 0) {
					g.PushMatrix(Matrix.ScaleTemporary(0.67f, 0.67f, 0f, 0f));
					resCom_.DrawSebAnchor(g, (float)(x - 26), (float)y + 0.5f, 133, kit.grade_, 64);
					g.PopMatrix();
				}
				if (level) {
					g.PushMatrix(Matrix.ScaleTemporary(0.67f, 0.67f, 0f, 0f));
					int lv = car.level_;
					DrawSebLevel(g, x - 4, (float)y + 0.5f, car.GetRare(), 64);
					DrawNumImage(g, 80, (long)lv, (float)(x + 19), (float)y + 0.5f, 0, 68);
					g.PopMatrix();
				}
			} else {
				g.PushMatrix(Matrix.ScaleTemporary(scale, scale, 0f, 0f));
				g.BeginLocalCoordination(ref xInit, ref yInit);
				resCom_.DrawSeb(g, (float)xInit, (float)yInit, 99, kit.GetBox());
				if (scaleKit != 100) {
					g.PushMatrix(Matrix.ScaleTemporary((float)scaleKit / 100f, (float)scaleKit / 100f, 0f, 0f));
				}
				DrawCar(g, (float)(xInit - 4), (float)(yInit - 6 + car.GetData().kitOffset_), new PaintCar(car, 4, 0, 0, 0), 0, -1);
				if (scaleKit != 100) {
					g.PopMatrix();
				}
				g.EndLocalCoordination();
				g.PopMatrix();
				if (rank) {
					g.PushMatrix(Matrix.ScaleTemporary(0.67f, 0.67f, 0f, 0f));
					resCom_.DrawSebAnchor(g, (float)x + 19f * scale, (float)y - 35f * scale, 34, kit.GetRank(), 4);
					g.PopMatrix();
				}
				if (kit.grade_ > 0) {
					g.PushMatrix(Matrix.ScaleTemporary(0.67f, 0.67f, 0f, 0f));
					resCom_.DrawSebAnchor(g, (float)x - 26f * scale, (float)y + 0.5f, 133, kit.grade_, 64);
					g.PopMatrix();
				}
				if (level) {
					g.PushMatrix(Matrix.ScaleTemporary(0.67f, 0.67f, 0f, 0f));
					int lv = car.level_;
					DrawSebLevel(g, (float)x + 19f * scale - 21f, (float)y + 0.5f, car.GetRare(), 64);
					DrawNumImage(g, 80, (long)lv, (float)x + 19f * scale, (float)y + 0.5f, 0, 68);
					g.PopMatrix();
				}
			}
		}
		/// <summary>
		/// Counts cars whose durability_ is below GetSpeck(0, true, true) and whose state_ is 0.
		/// </summary>
		public int GetRepairCars()
		{
			int n = 0;
			foreach (Car car in GetCars()) {
				if (car.durability_ < car.GetSpeck(0, true, true) && car.state_ == 0) {
					n++;
				}
			}
			return n;
		}

		/// <summary>
		/// Matches by reference and returns the first group holding this car, or -1 if no group
		/// does.
		/// </summary>
		public int GetCarGroup(Car car)
		{
			for (int i = 0; i < groups_.Length; i++) {
				if (groups_[i].car_ == car) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// save_.lngs[10] is the start of the next unprocessed hour. Each whole elapsed hour (3 600
		/// 000 ms) counts as one update step, and the remainder carries over to the next call.
		/// </summary>
		public void UpdateOfferList(int forceUpdate = 0)
		{
			int updateNum = 0;
			long time = GetTimeMillis();
			// On the first call the anchor is set to hour 0 or 12 of the current day, by rounding
			// cal[4] down and zeroing the later fields, and 10 update steps are granted at once.
			if (save_.lngs[10] == 0L) {
				int[] cal = GetCalendar(time, false);
				if (cal[4] < 12) {
					cal[4] = 0;
				} else {
					cal[4] = 12;
				}
				save_.lngs[10] = GetCalendarTime(cal[0], cal[1], cal[2], cal[4], 0, 0, 0, false);
				updateNum = 10;
			} else {
				long span = 3600000L;
				updateNum = (int)((time - save_.lngs[10]) / span);
				// If the time has gone backwards, the anchor is cleared and no steps are run. The
				// next call then re-anchors, as on a first call.
				if (updateNum < 0) {
					save_.lngs[10] = 0L;
					updateNum = 0;
				}
				save_.lngs[10] += span * (long)updateNum;
			}
			updateNum += forceUpdate;
			if (updateNum <= 0) {
				return;
			}
			Vector characters = new Vector();
			Character[] array = characters_;
			for (int i = 0; i < array.Length; i++) {
				Character character = array[i];
				// Candidates are flag-4 or flag-8 characters whose team id is -1 or 0 and that
				// pass CheckOfferPass.
				if (character != null && (character.Check(4L) || character.Check(8L)) && (character.GetTeamId() == -1 || character.GetTeamId() == 0) && character.CheckOfferPass()) {
					characters.AddElement(character);
				}
			}
			// The target list size grows with save_.ints[53]: 4 by default, 5 above 10, 6 above 30
			// and 7 above 50, plus a random bonus.
			int goalOffer = 4;
			if (save_.ints[53] > 50) {
				goalOffer = 7;
			} else if (save_.ints[53] > 30) {
				goalOffer = 6;
			} else if (save_.ints[53] > 10) {
				goalOffer = 5;
			}
			goalOffer += Util.Random(2);
			int newOffer = 0;
			// Each update step adds one offer, plus a random extra that gets larger as the
			// candidate pool reaches 10, 20, 30 or 40. The total is then capped at goalOffer.
			for (int j = 0; j < updateNum && newOffer < goalOffer; j++) {
				newOffer++;
				if (characters.Size() >= 40) {
					newOffer += Util.Random(210) / 100;
				} else if (characters.Size() >= 30) {
					newOffer += Util.Random(180) / 100;
				} else if (characters.Size() >= 20) {
					newOffer += Util.Random(150) / 100;
				} else if (characters.Size() >= 10) {
					newOffer += Util.Random(120) / 100;
				}
			}
			newOffer = ClampMax(newOffer, goalOffer);
			Vector option = new Vector();
			Vector waiting = new Vector();
			for (int j = 0; j < characters.Size(); j++) {
				Character character = (Character)characters.ElementAt(j);
				if (character.team_ != null) {
					continue;
				}
				if (character.isOffer_) {
					option.AddElement(character);
				} else {
					waiting.AddElement(character);
				}
			}
			// Bubble sort that orders the current offers by ascending offerTime_.
			for (int k = 0; k < option.Size() - 1; k++) {
				for (int l = option.Size() - 1; l > k; l--) {
					Character character = (Character)option.ElementAt(l - 1);
					Character character2 = (Character)option.ElementAt(l);
					if (character.offerTime_ > character2.offerTime_) {
						Character temp = (Character)option.ElementAt(l);
						option.SetElementAt(option.ElementAt(l - 1), l);
						option.SetElementAt(temp, l - 1);
					}
				}
			}
			// Bubble sort of the waiting characters. A pair swaps when a new_ character sits
			// behind a non-new one, or when the earlier one has the larger offerTime_.
			for (int k = 0; k < waiting.Size() - 1; k++) {
				for (int i = waiting.Size() - 1; i > k; i--) {
					Character character = (Character)waiting.ElementAt(i - 1);
					Character character2 = (Character)waiting.ElementAt(i);
					if ((!character.new_ && character2.new_) || character.offerTime_ > character2.offerTime_) {
						Character temp = (Character)waiting.ElementAt(i);
						waiting.SetElementAt(waiting.ElementAt(i - 1), i);
						waiting.SetElementAt(temp, i - 1);
					}
				}
			}
			// Drops current offers until there is room for newOffer fresh ones. The random index
			// is drawn from a small bound at the front of the sorted list, and a dropped character
			// loses isOffer_ and goes back to waiting.
			while (option.Size() > goalOffer - newOffer) {
				int r = Util.Random(ClampMax(2, option.Size()));
				Character offer = (Character)option.ElementAt(r);
				offer.isOffer_ = false;
				waiting.AddElement(offer);
				option.RemoveElementAt(r);
			}
			int offerWaitDriver = 0;
			int offerWaitMechanic = 0;
			for (int i = 0; i < option.Size(); i++) {
				Character character = (Character)option.ElementAt(i);
				if (character.Check(4L)) {
					offerWaitDriver++;
				} else {
					offerWaitMechanic++;
				}
			}
			// Refills from waiting, favouring the role with fewer current offers: list 0 holds
			// flag-4 characters and list 1 holds the rest. If the favoured list is empty the other
			// is used. That list cannot also be empty while waiting is non-empty, and each pass
			// removes one character, so the loop ends.
			while (option.Size() < goalOffer && waiting.Size() > 0) {
				Vector[] waitList = new Vector[]{
	new Vector(),
	new Vector()
};
				for (int i = 0; i < waiting.Size(); i++) {
					Character character = (Character)waiting.ElementAt(i);
					if (character.Check(4L)) {
						waitList[0].AddElement(character);
					} else {
						waitList[1].AddElement(character);
					}
				}
				int cType = 0;
				if (offerWaitDriver > offerWaitMechanic) {
					cType = 1;
				} else {
					cType = 0;
				}
				if (waitList[cType].Size() == 0) {
					cType = (cType + 1) % 2;
				}
				Vector wait = waitList[cType];
				int r = Util.Random(ClampMax(3, wait.Size()));
				Character offer = (Character)wait.ElementAt(r);
				if (offer.state_ == 0) {
					offer.ChangeState(1);
				}
				offer.AddOfferList();
				option.AddElement(offer);
				waiting.RemoveElement(offer);
				if (offer.Check(4L)) {
					offerWaitDriver++;
				} else {
					offerWaitMechanic++;
				}
			}
		}
		/// <summary>
		/// time is in milliseconds. int.MaxValue gives a localized label and -1 gives a blank
		/// placeholder. For example, 83456 gives minute 1, second 23 and hundredths 45, which is
		/// "1:23.45".
		/// </summary>
		public string GetTimeString(int time)
		{
			if (time == 2147483647) {
				return Language.LT("ﾘﾀｲｱ");
			}
			if (time == -1) {
				return "-:--:--";
			}
			int minute = time / 60000;
			int second = time % 60000 / 1000;
			int mSecond = time % 1000 / 10;
			return minute + ":" + Format(second, 2, '0') + "." + Format(mSecond, 2, '0');
		}
		//----------------------------------------------------------------------
		// Utility
		//----------------------------------------------------------------------
		public void ExecRaceEstimationEvent(EntryData entry, CircuitData circuit, Car car, Group driver)
		{
			// The group's driver supplies the event context. The event is drawn by weight among
			// the candidates, and the car's road-specific stat is mapped to a compatibility rank.
			Character character = characters_[driver.driver_];
			int speed = car.GetSpeck(22 + entry.GetRoad(-1), true, true);
			int rank = GetCompatiRank(speed);
			int maxEnergy = character.GetEnergyMax();
			Vector eventList = new Vector();
			if (rank == 0) {
				eventList.AddElement(new int[]{
	234,
	100
});
			} else if (rank == 1) {
				eventList.AddElement(new int[]{
	235,
	100
});
			} else if (rank == 3) {
				eventList.AddElement(new int[]{
	236,
	100
});
			}
			eventList.AddElement(new int[]{
	237,
	100
});
			// For entry types 1 and 7, a weight-10000 event is added on the first circuit or the
			// last circuit. These far outweigh the weight-100 events.
			if (entry.type_ == 1 || entry.type_ == 7) {
				if (entry.nextCircuit_ == 0) {
					eventList.AddElement(new int[]{
	233,
	10000
});
				} else if (entry.nextCircuit_ == entry.circuits_.Length - 1) {
					// temai is the index of the first temas_ record whose entry 0 is 0, or 10 if
					// none matches. Only the choice between index 0 and any other index decides
					// which event is used.
					int temai = 10;
					for (int i = 0; i < entry.record_.temas_.Length; i++) {
						if (entry.record_.temas_[i][0] == 0) {
							temai = i;
							break;
						}
					}
					if (temai == 0) {
						eventList.AddElement(new int[]{
	232,
	10000
});
					} else {
						eventList.AddElement(new int[]{
	231,
	10000
});
					}
				}
			}
			int possession = 0;
			for (int j = 0; j < eventList.Size(); j++) {
				int[] array = (int[])eventList.ElementAt(j);
				possession += array[1];
			}
			// Weighted draw. For example, with rank 0 on the first circuit the weights are 100,
			// 100 and 10000, totalling 10200. r below 100 picks 234, below 200 picks 237, and
			// anything else picks 233. save_.ints[8] is set to the driver id before the event
			// runs.
			int r = Util.Random(possession);
			possession = 0;
			for (int j = 0; j < eventList.Size(); j++) {
				int[] event_ = (int[])eventList.ElementAt(j);
				possession += event_[1];
				if (r < possession) {
					save_.ints[8] = driver.GetDriverId();
					ExecEvent(event_[0], null,null);
					break;
				}
			}
		}

		public void RemoveGarageCar(int car)
		{
			RemoveGarageCar(garage_[car]);
		}

		/// <summary>
		/// Cars with state_ 1 are left in the garage. If the car belongs to a group, that group's
		/// work is reset when the work is in mode 1, 3 or 6, or in mode 7 on this car. The car is
		/// then unassigned, and the room figures are rebuilt only when no race map is loaded.
		/// </summary>
		public void RemoveGarageCar(Car car)
		{
			if (car == null) {
				return;
			}
			if (car.state_ == 1) {
				return;
			}
			int group = GetCarGroup(car);
			if (group != -1) {
				Group groupObject = groups_[group];
				if (groupObject.mecWork_ == 1 || groupObject.mecWork_ == 3 || groupObject.mecWork_ == 6 || (groupObject.mecWork_ == 7 && groupObject.mecData_.Get<Car>() == car)) {
					groupObject.ResetWork(true);
				}
				groupObject.SetCar(null);
				if (mapRace_ == null) {
					ResetRoomObjects(groupObject.id_);
				}
			}
			garage_.Remove(car);
		}

		public void SponsorContract(SponsorData sponsor, Building publicity)
		{
			// Any sponsor already on this building is cancelled first. That clears every model-221
			// building tied to that sponsor, and then this building takes the new sponsor.
			if (publicity.sponsor_ != -1) {
				SponsorCancel(publicity.GetSponsor());
			}
			publicity.sponsor_ = sponsor.id_;
			sponsor.attention_ = 0;
			sponsor.cancelLock_ = true;
			sponsor.ChangeState(2);
			history_.Sponsor(sponsor);
			UpdateSponsorBenefit();
		}

		public void SponsorCancel(SponsorData sponsor)
		{
			if (sponsor == null) {
				return;
			}
			// Unlinks the sponsor from every model-221 building. Both contracting and cancelling
			// end by recomputing the benefit totals, so those totals always reflect the sponsors
			// in state 2.
			Building[] array = mapFactory_.modelBuildings_[221].ToArray();
			for (int i = 0; i < array.Length; i++) {
				Building building = array[i];
				if (building.GetSponsor() == sponsor) {
					building.sponsor_ = -1;
				}
			}
			sponsor.attention_ = 0;
			sponsor.cancelLock_ = false;
			sponsor.ChangeState(1);
			UpdateSponsorBenefit();
		}

		public void UpdateSponsorBenefit()
		{
			// The totals are rebuilt from zero on every call. benefitType_ 0 sums into ints[130],
			// and type 1 sums into ints[131..134] by benefitContents_ 0..3. Any other value
			// contributes nothing.
			save_.ints[130] = 0;
			save_.ints[131] = 0;
			save_.ints[132] = 0;
			save_.ints[133] = 0;
			save_.ints[134] = 0;
			SponsorData[] array = sponsorData_;
			for (int i = 0; i < array.Length; i++) {
				SponsorData sponsor = array[i];
				if (sponsor != null && sponsor.state_ == 2) {
					if (sponsor.benefitType_ == 0) {
						save_.ints[130] += sponsor.benefitValue_;
					}
					if (sponsor.benefitType_ == 1) {
						if (sponsor.benefitContents_ == 0) {
							save_.ints[131] += sponsor.benefitValue_;
						}
						if (sponsor.benefitContents_ == 1) {
							save_.ints[132] += sponsor.benefitValue_;
						}
						if (sponsor.benefitContents_ == 2) {
							save_.ints[133] += sponsor.benefitValue_;
						}
						if (sponsor.benefitContents_ == 3) {
							save_.ints[134] += sponsor.benefitValue_;
						}
					}
				}
			}
		}

		public SponsorData[] GetContractSponsors()
		{
			System.Collections.Generic.List<SponsorData> sponsors = new System.Collections.Generic.List<SponsorData>();
			SponsorData[] array = sponsorData_;
			for (int i = 0; i < array.Length; i++) {
				SponsorData sponsor = array[i];
				if (sponsor != null && sponsor.state_ == 2) {
					sponsors.Add(sponsor);
				}
			}
			return sponsors.ToArray();
		}

		/// <summary>
		/// Counts the model-221 buildings that are not under construction, which are the ones able
		/// to hold a sponsor.
		/// </summary>
		public int GetSponsorSpace()
		{
			int n = 0;
			Building[] array = mapFactory_.modelBuildings_[221].ToArray();
			for (int i = 0; i < array.Length; i++) {
				Building building = array[i];
				if (!building.IsConstructing()) {
					n++;
				}
			}
			return n;
		}
		//----------------------------------------------------------------------
		// Effect
		//----------------------------------------------------------------------
		private int[] AddEffect3D()
		{
			int[] result;
			if (objectPoolSize_ <= 0) {
				result = new int[10];
			} else {
				result = objectPool_[objectPoolSize_ - 1];
				objectPoolSize_--;
			}
			objects_.Add(result);
			return result;
		}

		/// <summary>
		/// Returns the record to the pool stack and grows objectPool_ only when the stack is full.
		/// objectPoolSize_ counts the usable entries, which may be fewer than the list's length.
		/// </summary>
		private void RemoveEffect3D(int index)
		{
			int[] object_ = objects_[index];
			objects_.RemoveAt(index);
			if (objectPoolSize_ >= objectPool_.Count) {
				objectPool_.Add(object_);
			} else {
				objectPool_[objectPoolSize_] = object_;
			}
			objectPoolSize_++;
		}

		public void AddEffectDestructSmoke(int x, int y)
		{
			int[] object_ = AddEffect3D();
			// Slot 0 holds the effect kind and slots 1 and 2 hold the position as given. Slot 3
			// and the counter in slot 4 start at 0.
			object_[0] = 0;
			object_[1] = x;
			object_[2] = y;
			object_[3] = 0;
			object_[4] = 0;
		}

		public void AddEffectDestructBuild(int x, int y)
		{
			int[] object_ = AddEffect3D();
			object_[0] = 6;
			object_[1] = x;
			object_[2] = y;
			object_[3] = 0;
			object_[4] = 0;
		}

		public void AddEffectBlackSmoke(int x, int y, int h, float vx, float vy, float vh)
		{
			int[] object_ = AddEffect3D();
			object_[0] = 1;
			// The moving effects store position and velocity multiplied by 100 as fixed-point
			// ints. For example, x = 12 becomes 1200 and vx = 0.5f becomes 50. The (int) cast
			// truncates any finer fractions.
			object_[1] = x * 100;
			object_[2] = y * 100;
			object_[3] = h * 100;
			object_[4] = 0;
			object_[5] = (int)(vx * 100f);
			object_[6] = (int)(vy * 100f);
			object_[7] = (int)(vh * 100f);
		}

		public void AddEffectSmoke(int x, int y, int h, float vx, float vy, float vh)
		{
			int[] object_ = AddEffect3D();
			object_[0] = 5;
			object_[1] = x * 100;
			object_[2] = y * 100;
			object_[3] = h * 100;
			object_[4] = 0;
			object_[5] = (int)(vx * 100f);
			object_[6] = (int)(vy * 100f);
			object_[7] = (int)(vh * 100f);
		}

		public void AddEffectDriftSmoke(int x, int y, int h, float vx, float vy, float vh, int dir, int index)
		{
			int[] object_ = AddEffect3D();
			object_[0] = 7;
			object_[1] = x * 100;
			object_[2] = y * 100;
			object_[3] = h * 100;
			object_[4] = 0;
			object_[5] = (int)(vx * 100f);
			object_[6] = (int)(vy * 100f);
			object_[7] = (int)(vh * 100f);
			// Drift smoke also keeps a direction and an index in slots 8 and 9, which are the last
			// slots of the 10-int record.
			object_[8] = dir;
			object_[9] = index;
		}

		public void AddEffectTire(int x, int y, int h, int tire, float vx, float vy, float vh)
		{
			int[] object_ = AddEffect3D();
			object_[0] = 3;
			object_[1] = x * 100;
			object_[2] = y * 100;
			object_[3] = h * 100;
			object_[4] = 0;
			object_[5] = (int)(vx * 100f);
			object_[6] = (int)(vy * 100f);
			object_[7] = (int)(vh * 100f);
			object_[8] = tire;
		}

		public void AddEffectRepair(int x, int y, int h, int frame = 0, int wait = 0)
		{
			int[] object_ = AddEffect3D();
			// Repair effects keep unscaled coordinates and start from the given frame. The wait
			// value goes into slot 5.
			object_[0] = 4;
			object_[1] = x;
			object_[2] = y;
			object_[3] = h;
			object_[4] = frame;
			object_[5] = wait;
		}
	}
}
