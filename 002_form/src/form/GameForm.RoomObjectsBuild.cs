/*
 * Spawns moving figures on the factory map and resolves which map chip or room object a touch
 * lands on. It keeps the room object list, gameObjects_, in step with those figures and with the
 * fixed factory props. It also runs the build, destruct and replace modes. Every human made
 * through CreateHuman is wrapped in a type 7 GameObject, so it should be removed through
 * RemoveHuman to drop both records. BuildMode must set buildNo_ and buildFrame_ before
 * UpdateBuildPermissions fills the per-cell grid that placement reads, and BuildRun wraps each map
 * change between BuildBefore and BuildAfter.
 */
namespace form
{
	using System;
	using System.Collections.Generic;
	using java.util;
	using bririlin.common.cfg;
	using bririlin.unity.math;
	using bririlin.unity.util;
	using main;
	using data;
	using game;
	using game.map;
	public partial class GameForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>厂外的车辆（1）</summary>
		public void AppearCar()
		{
			// Each lane is a list of [xi, yi] cells. The first cell is the spawn point and the
			// rest become move waypoints, so a lane needs at least one cell.
			int a = Util.Random(apdat_.mapFactory_.trafficLanes_.Length);
			int[][] b = apdat_.mapFactory_.trafficLanes_[a];
			// The new car copies the character index and colour of a random template from
			// passerCars_.
			Human c = passerCars_[Util.Random(passerCars_.Count)];
			Human d = CreateHuman(1, c.characterIndex_);
			d.belong_ = -1;
			d.color_ = c.color_;
			int[] e = apdat_.GetCellCenter(b[0][0], b[0][1]);
			d.x_ = e[0];
			d.y_ = e[1];
			d.driver_ = apdat_.characters_[apdat_.passers_[Util.Random(apdat_.passers_.Length)]];
			// Starts at index 1 because cell 0 was used as the spawn position.
			for (int f = 1; f < b.Length; f++)
			{
				e = apdat_.GetCellCenter(b[f][0], b[f][1]);
				d.AddCommandMove(e);
			}
			// Queued after the last waypoint, so the car leaves the map once it reaches the end of
			// its lane.
			d.AddCommandRemove();
		}

		/// <summary>工厂外面的行人（2）</summary>
		public void AppearPasser()
		{
			int a = apdat_.passers_[Util.Random(apdat_.passers_.Length)];
			// Start and destination are both drawn from the chips listed under modelTable_[51].
			MapChip b = apdat_.mapFactory_.modelTable_[51][Util.Random(apdat_.mapFactory_.modelTable_[51].Count)];
			MapChip c = null;
			// Redraws the destination until its squared distance from the start exceeds 3. For
			// example, an offset of (1,1) gives 2 and is redrawn, while (2,0) gives 4 and is
			// accepted.
			while (true)
			{
				c = apdat_.mapFactory_.modelTable_[51][Util.Random(apdat_.mapFactory_.modelTable_[51].Count)];
				int d = b.GetXi() - c.GetXi();
				int e = b.GetYi() - c.GetYi();
				if (d * d + e * e > 3)
				{
					break;
				}
			}
			Human f = CreateHuman(0, a);
			f.x_ = b.GetCenter()[0];
			f.y_ = b.GetCenter()[1];
			// Direction comes from the map edge the start chip sits on, and later checks override
			// earlier ones. A chip at (0,0) ends with dir 2; a chip on no edge keeps the direction
			// CreateHuman gave it.
			if (b.GetXi() == 0)
			{
				f.dir_ = 1;
			}
			if (b.GetXi() == apdat_.mapFactory_.GetWidthNum() - 1)
			{
				f.dir_ = 3;
			}
			if (b.GetYi() == 0)
			{
				f.dir_ = 2;
			}
			if (b.GetYi() == apdat_.mapFactory_.GetHeightNum() - 1)
			{
				f.dir_ = 0;
			}
			// Shifts the spawn point along the direction one step clockwise in DIRECT4, that is
			// index (dir+1)%4. The x shift is four times the table value and the y shift twice it.
			f.x_ += 2 * AppData.DIRECT4[(f.dir_ + 1) % 4][0] * 2;
			f.y_ += 2 * AppData.DIRECT4[(f.dir_ + 1) % 4][1];
			f.AddCommandMoveRoute(c.GetCenter()[0], c.GetCenter()[1]);
			f.AddCommandRemove();
		}

		/// <summary>厂外的行人（3）</summary>
		public void AppearWorker()
		{
			// Candidate characters are the non-null entries of characters_ whose Check(64L) holds.
			List<int> a = new List<int>();
			for (int b = 0; b < apdat_.characters_.Length; b++)
			{
				if (apdat_.characters_[b] != null && apdat_.characters_[b].Check(64L))
				{
					a.Add(b);
				}
			}
			int c = a[Util.Random(a.Count)];
			List<Building> d = apdat_.mapFactory_.GetLinkedBuildings(null);
			// At least two linked buildings are needed so the start and the destination can
			// differ.
			if (d.Count <= 1)
			{
				return;
			}
			// Only buildings whose model fails Check(16777216L) may be the start. The chosen one
			// is removed from d so it cannot also be the destination.
			List<Building> e = new List<Building>();
			foreach (Building f in d)
			{
				if (f != null && !f.model_.Check(16777216L))
				{
					e.Add(f);
				}
			}
			Building h = null;
			if (e.Count > 0)
			{
				h = e[Util.Random(e.Count)];
				d.Remove(h);
			}
			MapChip i = d[Util.Random(d.Count)].mapchip_;
			MapChip j = null;
			if (h != null)
			{
				// The start chip is the building's last row and the last column of its first row.
				j = h.mapchips_[h.mapchips_.Length - 1][h.mapchips_[0].Length - 1];
			}
			// With k in 0..7, k==0 (or no start building) replaces the start with a random
			// table-51 chip, and k==1 replaces the destination instead.
			int k = Util.Random(8);
			if (k == 0 || h == null)
			{
				j = apdat_.mapFactory_.modelTable_[51][Util.Random(apdat_.mapFactory_.modelTable_[51].Count)];
			}
			else if (k == 1)
			{
				i = apdat_.mapFactory_.modelTable_[51][Util.Random(apdat_.mapFactory_.modelTable_[51].Count)];
			}
			// Builds a route map from the start. The destination's lowest chip in that map and a
			// neighbouring node of it decide whether a two-stage approach is possible.
			RouteMap l = apdat_.mapFactory_.GetRouteMapDFS(false, j.GetXi(), j.GetYi());
			MapChipF m = apdat_.GetLowestMapChip(l, i.GetXi(), i.GetYi());
			RouteNode n = null;
			if (m != null)
			{
				n = apdat_.GetNearNeighborNode(l, m.GetXi(), m.GetYi(), -1);
			}
			Human o = CreateHuman(0, c);
			o.x_ = j.GetCenter()[0];
			o.y_ = j.GetCenter()[1];
			// p is the vertical offset of the final move: -5 normally, 0 when the destination chip
			// has flag 16777216. That destination's building also gets coolTime_ set to 400 plus
			// Util.Random(400).
			int p = -5;
			if (i.Check(16777216))
			{
				p = 0;
			}
			if (i.Check(16777216))
			{
				((MapChipF)i).GetBuilding().coolTime_ = 400 + Util.Random(400);
			}
			// With a neighbour node, the worker walks to that node's cell, registers the visit
			// target, steps onto it and visits. Otherwise it routes straight to the destination
			// chip.
			if (n != null)
			{
				MapChipF r = (MapChipF)apdat_.mapFactory_.mapchips_[n.y_][n.x_][0];
				o.AddCommandMoveRoute(r.GetCenter()[0], r.GetCenter()[1]);
				o.AddCommandVisitReady(m.GetXi(), m.GetYi());
				o.AddCommandMoveRoute(m.GetCenter()[0], m.GetCenter()[1], 0, p);
				o.AddCommandVisit();
			}
			else
			{
				o.AddCommandMoveRoute(i.GetCenter()[0], i.GetCenter()[1], 0, p);
				o.AddCommandVisit();
			}
		}

		/// <summary>将br放在门外</summary>
		public bool AppearChindon()
		{
			// Returns false while any human of type 4 exists, so only one such group is on the map
			// at a time.
			if (apdat_.humans_[4].Size() > 0)
			{
				return false;
			}
			Map a = apdat_.mapFactory_;
			// The start chip is at row lot_[1]+lot_[3]+1, column lot_[0] of the map.
			MapChip b = apdat_.mapFactory_.mapchips_[a.lot_[1] + a.lot_[3] + 1][a.lot_[0]][0];
			Human c = CreateHuman(4, 26);
			c.x_ = b.GetCenter()[0];
			c.y_ = b.GetCenter()[1];
			c.dir_ = 1;
			c.x_ += 2 * AppData.DIRECT4[(c.dir_ + 1) % 4][0] * 2;
			c.y_ += 2 * AppData.DIRECT4[(c.dir_ + 1) % 4][1];
			// Adds two followers with character indices 27 and 28. For d=1 they are placed 10 and
			// 5 behind the leader with trackOffset_ 7; for d=2 they are placed 20 and 10 behind
			// with trackOffset_ 14. Only the leader gets move commands.
			for (int d = 1; d < 3; d++)
			{
				Human e = CreateHuman(4, 26 + d);
				e.x_ = c.x_ - d * 10;
				e.y_ = c.y_ - d * 5;
				e.dir_ = c.dir_;
				e.trackOffset_ = d * 7;
				e.chindonNumber_ = d;
			}
			// The leader first heads to the chip of the first building of model 334. It then heads
			// to the chip in that column on the factory chip's top row.
			MapChip f = apdat_.mapFactory_.modelBuildings_[334][0].mapchip_;
			c.AddCommandMoveRoute(f.GetCenter()[0], f.GetCenter()[1]);
			b = apdat_.mapFactory_.mapchips_[a.GetFactoryChip().mapchips_[0][0].GetYi()][f.GetXi()][0];
			c.AddCommandMoveRoute(b.GetCenter()[0], b.GetCenter()[1]);
			return true;
		}

		public object GetTouchObject(int x, int y)
		{
			float a = 100f / scale_;
			Building b = null;
			int c = int.MaxValue;
			// First priority is a crop building, or a model-249 building whose hen has eggs or is
			// spawning. Each is hit-tested with a 30x38 box above its chip, widened on every side
			// by 1000/scale_, so the margin shrinks as scale_ grows.
			for (int d = 0; d < apdat_.mapFactory_.buildings_.Size(); d++)
			{
				Building e = (Building)apdat_.mapFactory_.buildings_.ElementAt(d);
				if (e.CheckCrop() || e.model_.id_ == 249 && e.hen_ != null && (e.hen_.eggs_.Count > 0 || e.hen_.state_ == Building.HenParam.State.Spawn))
				{
					float f = 30f;
					float g = 38f;
					float h = e.mapchip_.GetDrawX() + 30 - f / 2f;
					float i = e.mapchip_.GetDrawY() - g;
					float j = 1000 / scale_;
					if (BririlinMath.CheckHitPointRect(x, y, h - j, i - j, f + j * 2f, g + j * 2f))
					{
						// Among hit buildings, the one whose box corner is nearest by squared
						// distance wins.
						int k = (int)((h - x) * (h - x) + (i - y) * (i - y));
						if (k < c)
						{
							c = k;
							b = e;
						}
					}
				}
			}
			if (b != null)
			{
				return b.mapchip_;
			}
			// Second priority is touchable objects whose rect contains the point. A type 11 object
			// is returned at once; otherwise the one with the smallest horizontal distance from
			// the rect centre wins.
			GameObject l = null;
			int m = int.MaxValue;
			foreach (GameObject n in gameObjects_)
			{
				if (!n.IsTouchEnable())
				{
					continue;
				}
				int[] p = n.GetTouchRect();
				if (p[0] <= x && p[1] <= y && x <= p[0] + p[2] && y <= p[1] + p[3])
				{
					int r = Math.Abs(p[0] + p[2] / 2 - x);
					if (n.type_ == 11)
					{
						return n;
					}
					if (r < m)
					{
						l = n;
						m = r;
					}
				}
			}
			if (l != null)
			{
				return l;
			}
			// Last fallback is the map chip under the point, kept only if it has flag 16384, so
			// the result may be null.
			MapChip t = apdat_.mapFactory_.GetMapChip(x, y, true);
			if (t != null && !t.Check(16384))
			{
				t = null;
			}
			return t;
		}

		public Human CreateHuman(int type, int charaIndex)
		{
			// The human is registered in apdat_ and also wrapped in a type 7 GameObject, so it
			// enters the room object list used for touch and lookup.
			Human a = apdat_.CreateHuman(type, charaIndex);
			GameObject b = new GameObject();
			b.Init(7, new DataPack(a), 0, 0, 0, 0, 0, 0, null);
			gameObjects_.Add(b);
			return a;
		}

		public void RemoveHuman(Human human)
		{
			apdat_.RemoveHuman(human);
			// Walks backwards so RemoveAt does not skip the next element. It removes every type 7
			// wrapper holding this exact human reference.
			for (int a = gameObjects_.Count - 1; a >= 0; a--)
			{
				GameObject b = gameObjects_[a];
				if (b.type_ == 7 && b.data_.Get<Human>() == human)
				{
					gameObjects_.RemoveAt(a);
				}
			}
		}

		public MapChipF GetSelectMapChip()
		{
			// selectTouchObject_ can hold a MapChipF, a GameObject or null. This getter and
			// GetSelectObject each return their own type or null.
			if (selectTouchObject_ != null && selectTouchObject_ is MapChipF)
			{
				return (MapChipF)selectTouchObject_;
			}
			return null;
		}

		public GameObject GetSelectObject()
		{
			if (selectTouchObject_ != null && selectTouchObject_ is GameObject)
			{
				return (GameObject)selectTouchObject_;
			}
			return null;
		}

		public List<GameObject> GetRoomObjects()
		{
			// Returns the live list itself, so changes made by the caller alter the room's
			// contents.
			return gameObjects_;
		}

		public bool ExistRoomObject(int type)
		{
			return !(GetRoomObject(type) == null);
		}

		public GameObject GetRoomObject(int type)
		{
			// Returns the first match in list order, or null when no object has that type.
			foreach (GameObject a in gameObjects_)
			{
				if (a.type_ == type)
				{
					return a;
				}
			}
			return null;
		}

		public GameObject[] GetRoomObjects(int type)
		{
			List<GameObject> a = new List<GameObject>();
			foreach (GameObject b in gameObjects_)
			{
				if (b.type_ == type)
				{
					a.Add(b);
				}
			}
			return a.ToArray();
		}

		public bool ExistRoomObject(int type, object data)
		{
			return !(GetRoomObject(type, data) == null);
		}

		public void RemoveRoomObject(int type)
		{
			// Removes every object of the type, walking backwards so indices stay valid.
			for (int a = gameObjects_.Count - 1; a >= 0; a--)
			{
				if (gameObjects_[a].type_ == type)
				{
					gameObjects_.RemoveAt(a);
				}
			}
		}

		public GameObject GetRoomObject(int type, object data)
		{
			foreach (GameObject a in gameObjects_)
			{
				// A type of -1 matches any type. data then matches in three ways: both sides null,
				// reference equality with the packed data, or a type-6 pack holding an int equal
				// to data unboxed as int.
				if (type == -1 || a.type_ == type)
				{
					if (a.data_ == null && data == null)
					{
						return a;
					}
					if (a.data_ != null && data == a.data_.data_)
					{
						return a;
					}
					if (a.data_ != null && a.data_.type_ == 6 && a.data_.Get<int>() == (int)data)
					{
						return a;
					}
				}
			}
			return null;
		}

		public bool ExistRoomObject(object data)
		{
			return !(GetRoomObject(data) == null);
		}

		public bool CheckTouchableRoomObject(int type)
		{
			GameObject a = GetRoomObject(type);
			if (a == null)
			{
				return false;
			}
			return a.IsTouchEnable();
		}

		public bool CheckTouchableRoomObject(object data)
		{
			GameObject a = GetRoomObject(data);
			if (a == null)
			{
				return false;
			}
			return a.IsTouchEnable();
		}

		public GameObject GetRoomObject(object data)
		{
			return GetRoomObject(-1, data);
		}

		public bool BuildMode(int no, bool focusCamera = true)
		{
			return BuildMode(no, false, null, focusCamera);
		}

		public bool BuildMode(int no, bool init, bool focusCamera)
		{
			return BuildMode(no, init, null, focusCamera);
		}

		public bool BuildMode(int no, bool init, MapChip replace, bool focusCamera = true)
		{
			// Uses the model's default frame_ as the placement frame.
			return BuildMode(no, init, null, apdat_.chipModels_[no].frame_, focusCamera);
		}

		/// <param name="no">data内0开始的数据序号</param>
		public bool BuildMode(int no, bool init, MapChip replace, int frame, bool focusCamera = true)
		{
			// Records the model, clamps the frame to at least 0 and clears any road drag start.
			// init resets rotation. A model with flag 2097152 enters state 7, and every other
			// model enters state 6.
			ChipModel a = apdat_.chipModels_[no];
			buildNo_ = no;
			buildFrame_ = AppData.ClampMin(frame, 0);
			buildRoadStartX_ = -1;
			buildRoadStartY_ = -1;
			if (init)
			{
				buildRotate_ = false;
			}
			if (BitUtil.Check(a.flag_, 2097152L))
			{
				ChangeState(7);
			}
			else
			{
				ChangeState(6);
			}
			AutoRotateBuilde();
			constructBlinkWait_ = 0;
			selectTouchObject_ = null;
			buildTouchFrame_ = 0;
			isBuildTrack_ = false;
			// Must run after buildNo_ and buildFrame_ are set, because it fills the grid from
			// both.
			UpdateBuildPermissions();
			if (focusCamera)
			{
				SetBuildCamera();
			}
			return true;
		}

		/// <summary>了解拆卸工厂的状态</summary>
		public bool DestructMode(bool focusCamera = true)
		{
			// Switches to state 8 and clears the road start, focus and selection so no earlier
			// target carries over.
			ChangeState(8);
			buildRoadStartX_ = -1;
			buildRoadStartY_ = -1;
			Map a = apdat_.mapFactory_;
			int b = a.GetWidthNum();
			int c = a.GetHeightNum();
			focus_ = null;
			trackingFocus_ = false;
			selectTouchObject_ = null;
			buildTouchFrame_ = 0;
			isBuildTrack_ = false;
			if (focusCamera)
			{
				SetBuildCamera();
			}
			return true;
		}

		public bool ReplaceMode(MapChipF from)
		{
			Map a = apdat_.mapFactory_;
			int b = a.GetWidthNum();
			int c = a.GetHeightNum();
			// A null source clears the replace coordinates and sets buildNo_ to -1, leaving no
			// model to place.
			if (from == null)
			{
				replaceFromX_ = -1;
				replaceFromY_ = -1;
				buildNo_ = -1;
			}
			else
			{
				// Normalizes to the parent chip so the stored coordinates are those of the chip
				// the building is anchored on.
				from = from.GetParent();
				replaceFromX_ = from.GetXi();
				replaceFromY_ = from.GetYi();
				buildNo_ = from.GetModelId();
				BuildMode(buildNo_, false, from, from.GetBuilding().GetBaseFrame(), true);
			}
			// Runs after BuildMode, so it overrides the state 6 or 7 that BuildMode set and the
			// form ends in state 9.
			ChangeState(9);
			buildRoadStartX_ = -1;
			buildRoadStartY_ = -1;
			focus_ = null;
			trackingFocus_ = false;
			selectTouchObject_ = null;
			buildTouchFrame_ = 0;
			isBuildTrack_ = false;
			SetBuildCamera();
			return true;
		}

		public void SetBuildCamera()
		{
		}

		public bool IsBuildPossible(int id, int xi, int yi)
		{
			return IsBuildPossible(id, xi, yi, null);
		}

		public bool IsBuildPossible(int id, int xi, int yi, MapChip replace)
		{
			return GetBuildPossible(id, xi, yi, replace) == 0;
		}

		public int GetBuildPossible(int id, int xi, int yi)
		{
			return GetBuildPossible(id, xi, yi, null);
		}

		/// <summary>Once=Only use the initial one</summary>
		public int GetBuildPossible(int id, int xi, int yi, bool once)
		{
			return GetBuildPossible(id, xi, yi, null, once);
		}

		public int GetBuildPossible(int id, int xi, int yi, MapChip replace)
		{
			return GetBuildPossible(id, xi, yi, replace, false);
		}

		/// <summary>
		/// Returns 0 when placement is allowed, 1 when it is not, and 3 when it overlaps a
		/// facility. Codes 2, 4 and 5 are never produced here.
		/// </summary>
		public int GetBuildPossible(int id, int xi, int yi, MapChip replace, bool once)
		{
			Map a = apdat_.mapFactory_;
			MapChip[][][] b = a.mapchips_;
			if (id == -1)
			{
				// With id -1, a single cell is checked: it passes only with flag 128 set and flag
				// 2097152 clear.
				if (b[yi][xi][0].Check(128) && !b[yi][xi][0].Check(2097152))
				{
					return 0;
				}
				return 1;
			}
			ChipModel c = apdat_.chipModels_[id];
			int d = c.GetWidthNum();
			int e = c.GetHeightNum();
			int f = apdat_.mapFactory_.GetFactoryChip().mapchips_[0][0].GetYi();
			if (once)
			{
				d = e = 1;
			}
			// The footprint extends up and left from (xi, yi), which acts as the bottom-right
			// anchor. For example, a 2x3 model at (10,8) covers x 9..10 and y 6..8. With once,
			// only the anchor cell is checked.
			for (int g = 0; g < e; g++)
			{
				for (int h = 0; h < d; h++)
				{
					int i = xi - h;
					int j = yi - g;
					if (!a.CheckSpace(i, j))
					{
						return 1;
					}
					// Rejects any cell whose row reaches one above the factory chip's top row or
					// lower.
					if (f - 1 <= j)
					{
						return 1;
					}
					// Cells inside the footprint of the building being replaced are skipped, using
					// the same bottom-right anchor rule, so a building can be moved onto its own
					// cells.
					if (replace != null)
					{
						ChipModel k = replace.GetModel();
						int l = k.GetWidthNum();
						int m = k.GetHeightNum();
						if (replace.GetXi() - (l - 1) <= i && i <= replace.GetXi() && replace.GetYi() - (m - 1) <= j && j <= replace.GetYi())
						{
							continue;
						}
					}
					MapChip n = b[j][i][0];
					if (n == null)
					{
						return 1;
					}
					ChipModel o = n.GetModel();
					int p = o.id_;
					// Each cell returns on its first blocking rule and passes only through a
					// continue: model 0 needs an empty chip, the same model returns 3, edit_ 8 or
					// flag 4 passes, flag 128 returns 3, and anything else returns 1.
					if (c.id_ == 0 && !n.IsEmptyChip())
					{
						return 1;
					}
					if (p == c.id_)
					{
						return 3;
					}
					if (apdat_.chipModels_[p].edit_ == 8)
					{
						continue;
					}
					if (o.Check(4L))
					{
						continue;
					}
					if (o.Check(128L))
					{
						return 3;
					}
					return 1;
				}
			}
			return 0;
		}

		public string GetBuildImpossibleExplain(int info)
		{
			// Maps the codes from GetBuildPossible and related checks to localized messages
			// through LT. Any other code, including 0, gives an empty string.
			if (info == 1)
			{
				return MyFormBase.LT("そこには建てられません");
			}
			if (info == 2)
			{
				return MyFormBase.LT("そこにはまだ建てられません");
			}
			if (info == 3)
			{
				return MyFormBase.LT("施設と重なっています");
			}
			if (info == 4)
			{
				return MyFormBase.LT("壁と重なっています");
			}
			if (info == 5)
			{
				return MyFormBase.LT("同じ場所に配置替えは出来ません");
			}
			return string.Empty;
		}

		public void BuildBefore()
		{
		}

		public void BuildRun()
		{
			// The placement cell is the cursor cell.
			MapChip a = GetCursorChip();
			int b = a.GetXi();
			int c = a.GetYi();
			ChipModel d = apdat_.chipModels_[buildNo_];
			apdat_.RemovePopupMessages(100);
			if (state_ == 9)
			{
				apdat_.PlaySe(49);
				BuildBefore();
				// Replace path: the original building object is torn down and then rebuilt at the
				// cursor, so the same Building instance and its data move.
				MapChipF e = (MapChipF)apdat_.mapFactory_.mapchips_[replaceFromY_][replaceFromX_][0];
				Building f = e.GetBuilding();
				apdat_.mapFactory_.Destruct(e, true, false, true);
				if (buildRotate_)
				{
					// Keeps the building's offset from its base frame. For example, base 4 and
					// frame_ 5 with buildFrame_ 2 give frame 3.
					f.SetFrame(buildFrame_ + (f.frame_ - f.GetBaseFrame()));
				}
				apdat_.mapFactory_.Build(f, b, c);
				if (f != null)
				{
					f.fukidashiNo_ = f.drawFukidashiNo_ = -1;
				}
				BuildAfter();
				ResetOffscreen();
				// Clears the replace source and buildNo_ while staying in state 9, ready to choose
				// another building.
				ReplaceMode(null);
			}
			else
			{
				// Normal path: charges the model's cost and takes a stock entry when the model has
				// flag 64 and stock remains.
				apdat_.SubMoney(d.buildCost_, true);
				apdat_.PlaySe(49);
				BuildBefore();
				ChipModel.Stock h = null;
				if (d.Check(64L) && apdat_.chipModels_[buildNo_].GetStockNum() > 0)
				{
					h = apdat_.chipModels_[buildNo_].PopStock();
				}
				MapChip i = apdat_.mapFactory_.Build(buildNo_, a.GetXi(), a.GetYi(), h, false, buildFrame_);
				// A stock-limited model that has run out ends build mode. Otherwise build mode is
				// re-entered with the same frame and without moving the camera, which also
				// recomputes permissions for the cells just occupied.
				if (apdat_.chipModels_[buildNo_].Check(64L) && apdat_.chipModels_[buildNo_].GetStockNum() <= 0)
				{
					apdat_.RemovePopupMessages(100);
					ChangeState(1);
				}
				else
				{
					BuildMode(buildNo_, false, null, buildFrame_, false);
				}
				buildEffectX_ = a.GetXi();
				buildEffectY_ = a.GetYi();
				// The build effect plays at the anchor cell for 40 wait ticks.
				buildEffectWait_ = 40;
				BuildAfter();
				// Model 216 also runs event 328 once, leaving build mode, and unlocks item 52 for
				// sale. Any count queued in saleNum_ is moved into AddShopSale and then zeroed.
				if (d.id_ == 216)
				{
					apdat_.ClearTouchGuide(10);
					if (!apdat_.CheckAlreadyEvent(328))
					{
						apdat_.ExecEvent(328, null, null);
						apdat_.RemovePopupMessages(100);
						ChangeState(1);
					}
					ItemData j = apdat_.itemData_[52];
					if (j.saleLock_)
					{
						j.saleLock_ = false;
						if (j.saleNum_ > 0)
						{
							int k = j.saleNum_;
							j.saleNum_ = 0;
							j.AddShopSale(true, k);
						}
					}
				}
				Building l = ((MapChipF)i).GetBuilding();
				if (l != null && l.IsConstructing())
				{
					apdat_.StartConstruction(l);
				}
				// A model with build time and no idle carpenters returns to state 1.
				if (d.GetBuildTime() > 0L && apdat_.GetIdleCarpenters() <= 0)
				{
					ChangeState(1);
				}
			}
		}

		public void BuildAfter()
		{
			// Refreshes link gates first, since the permission check for link-aware models reads
			// linkGateMap_.
			apdat_.mapFactory_.UpdateLinkGate();
			// Clears the model's new_ flag after any build or replace, but not in destruct state
			// 8.
			if (state_ != 8 && buildNo_ != -1 && apdat_.chipModels_[buildNo_].new_)
			{
				apdat_.chipModels_[buildNo_].new_ = false;
			}
			try
			{
				// Recomputes influence for flagged invalid buildings. Any exception is swallowed
				// and logged only when Config.PRINT is set, and the list is emptied afterwards
				// either way.
				for (int a = apdat_.mapFactory_.invalidBuildings_.Size() - 1; a >= 0; a--)
				{
					Building b = (Building)apdat_.mapFactory_.invalidBuildings_.ElementAt(a);
					if (b.invalidAroundInfluence_)
					{
						b.UpdateAroundInfluence(true);
					}
				}
			}
			catch (Exception c)
			{
				if (Config.PRINT)
				{
					Log.Info(c);
				}
			}
			if (apdat_.mapFactory_.invalidBuildings_.Size() > 0)
			{
				apdat_.mapFactory_.invalidBuildings_.RemoveAllElements();
			}
			apdat_.AutoSave();
		}

		private MapChipF GetCursorChip()
		{
			// Returns null when the cursor cell lies outside the map data range.
			int[] a = GetCurCellLocation();
			if (!apdat_.mapFactory_.CheckDataRange(a[0], a[1]))
			{
				return null;
			}
			return (MapChipF)apdat_.mapFactory_.mapchips_[a[1]][a[0]][0];
		}

		private int[] GetCurCellLocation()
		{
			// The cursor position is kept in save_.ints[4] and [5] and converted to a cell here.
			// The result is a shared buffer that the next call overwrites, so callers that keep it
			// must copy it.
			int[] a = apdat_.mapFactory_.GetCellLocation(apdat_.save_.ints[4], apdat_.save_.ints[5]);
			getCurCellLocation_tmp[0] = a[0];
			getCurCellLocation_tmp[1] = a[1];
			return getCurCellLocation_tmp;
		}

		/// <summary>判断触摸操作是否可行</summary>
		public bool CheckTouchEnable()
		{
			// Touch is accepted in state 1 and in the build, destruct and replace states 6, 8 and
			// 9, but not in state 7.
			return state_ == 1 || state_ == 6 || state_ == 8 || state_ == 9;
		}

		public void StartCatch2(MapChip mc)
		{
			if (mc == null)
			{
				return;
			}
			// Records the caught chip and the cursor position at catch time, and marks build
			// tracking so later drags can be measured from that start.
			focus_ = null;
			catchMapChip_ = mc;
			catchFrame_ = 0;
			catchStartCursorX_ = apdat_.save_.ints[4];
			catchStartCursorY_ = apdat_.save_.ints[5];
			trackingFocus_ = false;
			isBuildTrack_ = true;
		}

		private bool CheckTouchCell(int xi, int yi, int tx, int ty)
		{
			int[] a = apdat_.TransormTopView(tx, ty);
			tx = a[0];
			ty = a[1];
			int[] b;
			int c;
			int d;
			int e;
			int f;
			// Builds a top-view rect from the cell's isometric point moved right by 30. It runs
			// from margin 2000/scale_ above that point to 30 plus the margin below, and the touch
			// is transformed the same way before the hit test.
			int g = 2000 / scale_;
			a = apdat_.GetIsometric(xi, yi);
			a[0] += 30;
			b = apdat_.TransormTopView(a[0], a[1] - g);
			c = b[0];
			d = b[1];
			b = apdat_.TransormTopView(a[0], a[1] + 30 + g);
			e = b[0];
			f = b[1];
			return BririlinMath.CheckHitPointRect(tx, ty, c, d, e - c, f - d);
		}

		public void UpdateFactoryObjects()
		{
			int ui, up;
			GameObject a;
			MapChip b = apdat_.mapFactory_.GetFactoryChip().mapchip_;
			// save_.ints[16] selects which row of the factory offset tables positions every prop.
			int c = apdat_.save_.ints[16];
			// Type 4 and type 0 objects are always kept, created once and then repositioned
			// relative to the factory chip on every call.
			a = GetRoomObject(4);
			if (a == null)
			{
				gameObjects_.Add(a = new GameObject());
				a.Init(4, null, 0, 0, 0, 68, 0, 0, null);
			}
			a.X = b.GetDrawX() + AppData.FACTORY_GARBAGE[c][0];
			a.Y = b.GetDrawY() + AppData.FACTORY_GARBAGE[c][1];
			a = GetRoomObject(0);
			if (a == null)
			{
				gameObjects_.Add(a = new GameObject());
				a.Init(0, null, 0, 0, 0, 26, 0, 0, null);
			}
			a.X = b.GetDrawX() + AppData.FACTORY_DESK[c][0] + AppData.FACTORY_DESK[c][2];
			a.Y = b.GetDrawY() + AppData.FACTORY_DESK[c][1] + AppData.FACTORY_DESK[c][3];
			// The type 8 object exists only while there are audience gifts and apdat_ flag 128 is
			// set. The type 10 object exists only while save_.ints[23] is not -1.
			if (apdat_.audienceGifts_.Count > 0 && apdat_.Check(128))
			{
				a = GetRoomObject(8);
				if (a == null)
				{
					gameObjects_.Add(a = new GameObject(8, null, 0, 0, 0, -1, 0, 0, null));
				}
				a.X = b.GetDrawX() + AppData.FACTORY_TRANSPORTER[c][0];
				a.Y = b.GetDrawY() + AppData.FACTORY_TRANSPORTER[c][1];
			}
			else
			{
				RemoveRoomObject(8);
			}
			if (apdat_.save_.ints[23] != -1)
			{
				a = GetRoomObject(10);
				if (a == null)
				{
					gameObjects_.Add(a = new GameObject(10, null, 0, 0, 0, -1, 0, 0, null));
				}
				a.X = b.GetDrawX() + AppData.FACTORY_RQ[c][0];
				a.Y = b.GetDrawY() + AppData.FACTORY_RQ[c][1];
			}
			else
			{
				RemoveRoomObject(10);
			}
			AppData.Collabos d = apdat_.GetCollabo();
			Character e = null;
			if (d == AppData.Collabos.Walrus)
			{
				e = apdat_.characters_[37];
			}
			if (d == AppData.Collabos.Gumball)
			{
				e = apdat_.characters_[44];
			}
			a = GetRoomObject(11);
			if (a != null)
			{
				// An existing type 11 object is dropped when no collabo character applies or the
				// character changed, and recreated below for the new one.
				if (e == null || e != a.data_.Get<Character>())
				{
					gameObjects_.Remove(a);
					a = null;
				}
			}
			if (e != null)
			{
				if (a == null)
				{
					gameObjects_.Add(a = new GameObject());
					a.Init(11, new DataPack(e), 0, 0, 0, 1, 0, 1, null);
					// A freshly created collabo object gets flag 4 while its matching event (495
					// or 502) has not yet run.
					if (d == AppData.Collabos.Walrus && !apdat_.CheckAlreadyEvent(495))
					{
						a.FlagOn(4);
					}
					if (d == AppData.Collabos.Gumball && !apdat_.CheckAlreadyEvent(502))
					{
						a.FlagOn(4);
					}
				}
				a.X = b.GetDrawX() + AppData.FACTORY_COLLABO[c][0];
				a.Y = b.GetDrawY() + AppData.FACTORY_COLLABO[c][1];
			}
		}

		/// <summary>放置过程中得到最新建立的桥梁（参考箭头的旋转）</summary>
		public MapChip GetBuildRoadLast()
		{
			int[] a = GetBuildRoadLastLocation();
			return apdat_.mapFactory_.mapchips_[a[1]][a[0]][0];
		}

		/// <summary>得到建桥时最近的坐标</summary>
		public int[] GetBuildRoadLastLocation()
		{
			int[] a;
			Vector b = GetBuildRoadList();
			if (b.Size() == 0)
			{
				a = GetCurCellLocation();
			}
			else
			{
				// Returns the end of the line away from the drag start. For example, with start
				// (5,3) and cursor (2,3) the list runs x 2..5, the last element equals the start,
				// so (2,3) is returned.
				a = (int[])b.LastElement();
				if (a[0] == buildRoadStartX_ && a[1] == buildRoadStartY_)
				{
					a = (int[])b.FirstElement();
				}
			}
			return a;
		}

		/// <summary>获取修桥期间的未铺桥信息</summary>
		public Vector GetBuildRoadList()
		{
			int[] a = GetCurCellLocation();
			Vector b = new Vector();
			// Empty until a drag start is set, since -1 means none. The line runs from start to
			// cursor and collapses to the longer axis, with ties going vertical.
			if (buildRoadStartX_ != -1)
			{
				int c = AppData.Min(buildRoadStartX_, a[0]);
				int d = AppData.Min(buildRoadStartY_, a[1]);
				int e = AppData.Max(buildRoadStartX_, a[0]);
				int f = AppData.Max(buildRoadStartY_, a[1]);
				int g = 0;
				// 只插入直线上的数据
				if (e - c > f - d)
				{
					// Horizontal lines use the start row and tag each cell with 4; vertical lines
					// use the start column and tag 0. For example, start (2,2) and cursor (6,4)
					// give row 2, x 2..6, five cells.
					f = d = buildRoadStartY_;
					g = 4;
				}
				else
				{
					e = c = buildRoadStartX_;
					g = 0;
				}
				for (int h = d; h <= f; h++)
				{
					for (int i = c; i <= e; i++)
					{
						// Cells outside the map, or whose chip has no model, are left out of the
						// list.
						if (0 <= i && i < apdat_.mapFactory_.GetWidthNum() && 0 <= h && h < apdat_.mapFactory_.GetHeightNum())
						{
							MapChip j = apdat_.mapFactory_.mapchips_[h][i][0];
							ChipModel k = j.GetModel();
							if (k != null)
							{
								b.AddElement(new int[] { j.GetXi(), j.GetYi(), g });
							}
						}
					}
				}
			}
			return b;
		}

		/// <summary>待建筑道路的总成本</summary>
		public int GetBuildRoadPrice(int modelNo)
		{
			Vector a = GetBuildRoadList();
			int b = 0;
			for (int c = 0; c < a.Size(); c++)
			{
				int[] d = (int[])a.ElementAt(c);
				MapChip e = apdat_.mapFactory_.mapchips_[d[1]][d[0]][0];
				// Only cells where this model can be built add its buildCost_.
				if (IsBuildPossible(apdat_.chipModels_[modelNo].id_, e.GetXi(), e.GetYi()))
				{
					b += apdat_.chipModels_[modelNo].buildCost_;
				}
			}
			return b;
		}

		/// <summary>待车道的总成本</summary>
		public int GetDestructRoadPrice(int modelNo)
		{
			Vector a = GetBuildRoadList();
			int b = 0;
			for (int c = 0; c < a.Size(); c++)
			{
				int[] d = (int[])a.ElementAt(c);
				MapChip e = apdat_.mapFactory_.mapchips_[d[1]][d[0]][0];
				// Only cells already holding the given model id add that model's removalCost_.
				if (e.GetModelId() == modelNo)
				{
					b += e.GetModel().removalCost_;
				}
			}
			return b;
		}

		private void RotateBuildModel()
		{
			ChipModel a = apdat_.chipModels_[buildNo_];
			// rotate_ holds pairs whose second value is a frame. The current frame advances to the
			// next entry cyclically, and if no entry matches, the frame stays the same.
			for (int b = 0; b < a.rotate_.Length; b++)
			{
				if (a.rotate_[b][1] == buildFrame_)
				{
					buildFrame_ = a.rotate_[(b + 1) % a.rotate_.Length][1];
					break;
				}
			}
			AutoRotateBuilde();
			// In replace mode, permissions are recomputed with the source building excluded so it
			// does not block its own cells.
			if (state_ == 9 && buildNo_ != -1)
			{
				UpdateBuildPermissions(((MapChipF)apdat_.mapFactory_.mapchips_[replaceFromY_][replaceFromX_][0]));
			}
			else
			{
				UpdateBuildPermissions();
			}
			constructBlinkWait_ = 0;
		}

		public void AutoRotateBuilde()
		{
		}

		public void UpdateBuildPermissions()
		{
			UpdateBuildPermissions(null);
		}

		public void UpdateBuildPermissions(MapChip replace)
		{
			Map a = apdat_.mapFactory_;
			int b = a.GetWidthNum();
			int c = a.GetHeightNum();
			ChipModel d = apdat_.chipModels_[buildNo_];
			// The grid is indexed [row][column] and reallocated only when the map size changes.
			if (buildPermissions_ == null || buildPermissions_.Length != c || buildPermissions_[0].Length != b)
			{
				buildPermissions_ = JTool.MakeArray<int[][]>(new int[] { c, b });
			}
			for (int e = 0; e < buildPermissions_.Length; e++)
			{
				for (int f = 0; f < buildPermissions_[e].Length; f++)
				{
					// Values: 0 not buildable, 1 buildable, 2 buildable and touching a link gate.
					// Only models with flag 8388608 can reach 2.
					buildPermissions_[e][f] = 0;
					if (GetBuildPossible(buildNo_, f, e, replace) != 0)
					{
						continue;
					}
					if (!d.Check(8388608L))
					{
						buildPermissions_[e][f] = 1;
					}
					else
					{
						buildPermissions_[e][f] = 1;
						bool g = false;
						bool[][] h = d.GetWayMap(buildFrame_);
						for (int i = 0; i < h.Length; i++)
						{
							for (int j = 0; j < h[i].Length; j++)
							{
								if (!h[i][j])
								{
									continue;
								}
								// The way map starts one cell up and left of the footprint. For
								// example, a 2-wide model anchored at x=10 covers x 9..10, and way
								// map column 0 lands on x 8.
								int k = f - (d.GetWidthNum() - 1) - 1 + j;
								int l = e - (d.GetHeightNum() - 1) - 1 + i;
								if (apdat_.mapFactory_.linkGateMap_[l][k])
								{
									g = true;
								}
							}
						}
						if (g)
						{
							buildPermissions_[e][f] = 2;
						}
					}
				}
			}
		}
	}
}
