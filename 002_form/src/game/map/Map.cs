/*
 * Holds an isometric grid of stacked MapChip layers and runs it in one of two modes chosen at
 * construction: a race course, or a factory lot when isFactory_ is set, where MakeChip creates
 * MapChipF and most editing paths cast to it. LoadMap (called by Init) parses the binary header,
 * stages, chip stacks and traffic lanes. Setup then applies one Stage and builds the wall BSP,
 * snow edges, optional course reversal, model and building tables, the chip BSP, course nodes,
 * check points, ripples and backdrop factors, and must run before the drawing, course or view
 * calls that read them. Factory edits go through Build and Destruct, which unregister and
 * re-register chips in bspMap_ and refresh building tables, route costs and merge frames around
 * each change. Routes come from GetRouteMapDFS, a ring-by-ring flood, and _getRouteMap, a
 * best-first search; both reuse the routeQueue_ ring buffer and, unless another RouteMap is
 * passed, the shared routeMap_, so a returned map is reused by the next search.
 */
using UnityEngine;
using System;
using java.lang;
using bririlin.unity.ui;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.math;
using java.io;
using bririlin.unity.util;
using bririlin.unity.graph;
using data;
using main;
using java.util;
using System.Collections.Generic;
using System.Linq;
using dalviren.bsp;

namespace game.map {
	public class Map {
		/// <summary>
		/// Three road values read from the header by LoadMap. GetRoad falls back to them whenever
		/// the current stage's own roads_ entry at the same index is -1.
		/// </summary>
		public int[] roads_ = new int[3];

		// タイル配置
		public MapChip[][][] mapchips_ = new MapChip[0][][];
		// ちらつき防止
		public bool[][] onMap_ = new bool[0][];
		/// <summary>
		/// Sized height by width in LoadMap next to onMap_. It starts as an empty outer array, so
		/// code that reads it before a load sees no rows at all.
		/// </summary>
		public int[][] onMapTime_ = new int[0][];
		/// <summary>
		/// One colour per cell. LoadMap resets every entry to white, and SetTimeZone overwrites r,
		/// g and b with the clamped light sums divided by 255.
		/// </summary>
		public Color[][] lightMap_ = new Color[0][];

		/// <summary>
		/// Static, so constructing any Map reassigns this shared reference to the AppData
		/// singleton.
		/// </summary>
		private static AppData apdat_;

		// 
		public bool update_ = true;

		private bririlin.unity.ui.Canvas canvas_;

		/// <summary>
		/// Half the length of one isometric step diagonal: sqrt(30*30 + 15*15) = sqrt(1125), about
		/// 33.54, halved to about 16.77 and truncated to 16. The const fields it reads are
		/// compile-time values, so declaration order does not matter here.
		/// </summary>
		public static readonly int NORMAL_ONE_STEP_TIME = (int)(FastMath.Sqrt(STEP_X * STEP_X + STEP_Y * STEP_Y) / 2);

		// 車載画像使用個数
		public int[] speckRatio_ = new int[3];

		// 見えるエリアの4点
		public int viewX_;
		/// <summary>
		/// Together with viewX_, the screen-space rectangle (left, top, width, height) that
		/// UpdateViewRange computes from GetViewRect, from the factory boundary chips, or from the
		/// corner chips of the whole map.
		/// </summary>
		public int viewY_;
		public int viewW_;
		public int viewH_;

		// 空見せの描画範囲
		public int[] viewRange_ = new int[4];

		// マップの大きさ
		public const int STEP_X = 30;
		/// <summary>
		/// STEP_X and STEP_Y are the screen offsets between neighbouring cells in the isometric
		/// layout. GetCellLocation divides by them to turn a pixel back into a cell, and drawing
		/// loops use them to stagger odd rows.
		/// </summary>
		public const int STEP_Y = 15;
		/// <summary>
		/// Twice STEP_X. GetViewRect and UpdateViewRange add it to a chip's draw X to get the right
		/// edge of its tile, and the backdrop loops use it as the horizontal repeat length.
		/// </summary>
		public const int SIZE_W = 60;
		/// <summary>
		/// One less than twice STEP_Y. It is added to a chip's draw Y for the bottom edge of view
		/// rectangles.
		/// </summary>
		public const int SIZE_H = 29;

		// 道路の方角によって幅が違う
		public const int ROAD_MAX = 3;

		// 車関連
		public string file_;
		/// <summary>
		/// Set by LoadMap. Setup reads weather and temperature from it when it is not null, but
		/// DrawViewFactorBegin and DrawViewFactorEnd call entry_.GetWeather directly, so drawing
		/// the backdrop needs a map loaded with a non-null entry.
		/// </summary>
		public EntryData entry_;
		/// <summary>
		/// Two header bytes read by LoadMap right after the three road bytes.
		/// </summary>
		public int[] tire_;

		/// <summary>
		/// Rebuilt by CreateBspList with 60 by 45 cells. Build and Destruct unregister chips before
		/// changing a footprint and register them again afterwards, so the index keeps matching the
		/// stacks in mapchips_.
		/// </summary>
		public BspMap<MapChip> bspMap_;
		/// <summary>
		/// Per cell, either null or a five-int record made in Setup: x and y offsets in slots 0 and
		/// 1, a lifetime counter in slot 2, a style in slot 3 (1 when ripplesS_ matched) and an
		/// effect sprite number in slot 4. ResetRipple refills the first three slots.
		/// </summary>
		public int[][][] rippleMap_;

		/// <summary>
		/// Indexed by model id (500 slots when created here). Each list holds every placed chip
		/// with that id. UpdateModelTable rebuilds it, and CreateViewFactor, UpdateViewRange and
		/// UpdateLinkGate look up fixed ids in it.
		/// </summary>
		public List<MapChip>[] modelTable_;
		
		// 建物座標
		public int[][] grids_;
		/// <summary>
		/// The start-line point from the header, shifted 10 units in x and 5 in y according to
		/// courseDirection_. CreateCheckPoints projects it onto the first straight to get
		/// startLineDist_.
		/// </summary>
		public Vector3D startLinePoint_;
		/// <summary>
		/// Distance, truncated to int, from the check point before straight 0 to the start line,
		/// measured with DotProduct along straight 0's direction.
		/// </summary>
		public int startLineDist_;

		// 監視塔位置
		public int[] controlTower_;
		
		// コース方向
		public int courseDirection_;
		
		// 建物系データ
		public List<Building>[] modelBuildings_;
		/// <summary>
		/// Buildings grouped by their model's type_ (255 slots). GetFactoryChip takes the first
		/// entry of type 1, so a factory map needs at least one building of that type.
		/// </summary>
		public List<Building>[] modelTypeBuildings_;
		/// <summary>
		/// Every placed Building in placement order. Serialize writes them in this order, and
		/// Deserialize rebuilds the list in the same order.
		/// </summary>
		public Vector buildings_;
		/// <summary>
		/// The subset of buildings_ whose IsUpdatePossible is true. Setup rebuilds it, and
		/// UpdateBuildingList adds or removes one building when its state changes.
		/// </summary>
		public Vector updateBuildings_;
		/// <summary>
		/// Reset to an empty Vector by Init, Setup and Deserialize.
		/// </summary>
		public Vector invalidBuildings_;
		
		// 読み込み中かどうか
		public bool loading_;
		
		// 最適化の再描画
		public bool invalidViewInfo_;
		
		// ファクトリーかどうか
		public bool isFactory_;
		
		// ロット情報
		public int[] firstLot_;
		/// <summary>
		/// The factory lot as {left xi, top yi, width, height}, computed by UpdateLot from the
		/// model-224 corner chips. Extention grows it one row upward per step by lowering the top
		/// and raising the height.
		/// </summary>
		public int[] lot_;
		/// <summary>
		/// True for cells that count as open lot ground. UpdateLot fills it, Extention copies rows
		/// into it, and CheckSpace reads it.
		/// </summary>
		public bool[][] lotMap_;

		// 時間帯
		public int timezone_;
		
		// 門リンク状態
		public bool[][] linkGateMap_;
		
		// コース情報
		public int[][][] trafficLanes_;

		// 最も先に先に進んでいる車
		public Human topRacer_;
		public List<Human> racers_;
		
		// コース全長(メートル)
		public float totalDistance_;
		
		// コース設定値
		public int stageNo_;
		/// <summary>
		/// Defaults to 24 in Setup and is replaced from the entry when one exists.
		/// temperatureLevel_ is always derived from the current value through
		/// EntryData.GetTemperaturesLevel.
		/// </summary>
		public int temperature_;
		public int temperatureLevel_;
		/// <summary>
		/// Setup branches on it: 1 gives ripple records to cells that have ripple data, 2 and 3 run
		/// the snow ground pass, and DrawViewFactorBegin lays an extra overlay of model 336 when it
		/// reads 2 from the entry.
		/// </summary>
		public int weather_;
		public bool alwaysLamp_;
		/// <summary>
		/// Read from column 5 of the entry's current circuit row in Init, otherwise 1.
		/// GetTotalLapsDistance multiplies the course length by it.
		/// </summary>
		public int laps_;
		
		// 分岐点
		public Stage[] stages_;
		
		// 避難NPCの表示位置(x)
		public const int STAFF_ENTRY_X = 13;
		public const int STAFF_ENTRY_Y = 1;
		
		// DrawViewFactors
		public int[] viewFactor_;
		/// <summary>
		/// Either a list of distinct model-78 frames found near the control tower (each taken
		/// modulo 50), or a single entry of 1000 plus a model id from the fallback scan.
		/// DrawViewFactorBegin tells the two forms apart by that 1000 offset.
		/// </summary>
		public int[] viewGuardrails_;
		/// <summary>
		/// Only tested for null: null means the rain effect records in viewEffect2_ still have to
		/// be built. ResetViewFactor sets it back to null.
		/// </summary>
		public Vector viewEffect1_;
		public Vector viewEffect2_;
		/// <summary>
		/// Counts DrawViewFactorEnd calls since the last ResetViewFactor and is passed to
		/// DrawWeather as the animation frame.
		/// </summary>
		public int viewFrames_;
		
		/// <summary>
		/// Indices into viewFactor_. A value of -1 in a model slot means no model was chosen, and
		/// the matching drawing step is skipped.
		/// </summary>
		public const int VFACTOR_LIGHT_MODEL = 0;
		public const int VFACTOR_LIGHT_FRAME = 1;
		public const int VFACTOR_ROAD = 2;
		public const int VFACTOR_GROUND = 3;
		public const int VFACTOR_TREE_MODEL = 4;
		public const int VFACTOR_TREE_FRAME = 5;
		/// <summary>
		/// Used as the length of viewFactor_, not as a slot.
		/// </summary>
		public const int VFACTOR_END = 6;
		
		// 車の道路回避タイプ
		public int c3Type_;
		/// <summary>
		/// With C3TYPE_DEFAULT, _getRouteMap skips a step whenever the blocking table rejects it.
		/// GetRouteMap switches to C3TYPE_FORCE for a second search in which only the cost table
		/// decides, and resets the field to DEFAULT in its finally block.
		/// </summary>
		public const int C3TYPE_DEFAULT = 0;
		public const int C3TYPE_FORCE = 1;
		
		// 道路/壁系
		public const int WALL_INSIDE = 0;
		public const int WALL_OUTSIDE = 1;
		
		// コース系
		public const int COURSE_INSIDE = 0;
		public const int COURSE_OUTSIDE = 1;
		/// <summary>
		/// Indexed by COURSE_INSIDE and COURSE_OUTSIDE, each a list of {x, y} points. CreateCource
		/// pairs the two lists by index, so both need the same number of points.
		/// </summary>
		public int[][][] courseLines_;
		
		private List<RouteCache> routeCache_ = new List<RouteCache>();

		#pragma warning disable 414
		/// <summary>
		/// Cache for GetBuildings: each element is {JInteger flag, master array, copy returned to
		/// callers}. ClearCache empties it whenever building tables change.
		/// </summary>
		private java.util.Vector cache_;
		#pragma warning restore 414
		
		// ルート
		private RouteMap routeMap_;
		/// <summary>
		/// Head index and length of the ring buffer in routeQueue_. Both route searches reset and
		/// reuse them, so one search has to finish before another starts.
		/// </summary>
		private int routeQueueIndex_;
		private int routeQueueSize_;

		// 1マスのコスト
		public const int ONE_STEP_COST = 10;
		
		/// <summary>
		/// Fixed 256-slot ring buffer. Positions are head plus offset, taken modulo 256, so the
		/// number of nodes waiting at once has to stay within 256.
		/// </summary>
		private RouteNode[] routeQueue_ = new RouteNode[256];
		private class RouteCache {
			public bool dfs_;
			public int xi_;
			public int yi_;
			public int xi2_;
			public int yi2_;
			public int max_;
			public int priorityDir_;
			public int c3Type_;
			public int[] goal_;
			public RouteMap map_;
		}
		
		// コース
		public CourseNode[] course_;
		/// <summary>
		/// One entry per course node, in course_ order, built by CreateCheckPoints. Each entry's
		/// untilDist_ is the course distance already covered before it.
		/// </summary>
		public CheckPoint[] checkPoints_;

		// 壁
		public class WallObject : IBspObject {
			/// <summary>
			/// Wall end points on the ground plane: map x becomes x and map y becomes z, with
			/// height 0.
			/// </summary>
			public Vector3D p1_;
			public Vector3D p2_;
			public Vector3D normal_;
			public BspKey key_;
			/// <summary>
			/// Axis-aligned bounding box of the wall with non-negative width and height, returned
			/// to the BSP by GetBspRect.
			/// </summary>
			public Rect rect_;

			/// <summary>
			/// Normalises the box so the origin is the smaller corner. Example: a wall from (100,
			/// 50) to (40, 80) gives width -60, which is flipped to 60 with x moved to 40, so the
			/// rect is x 40, y 50, width 60, height 30.
			/// </summary>
			public WallObject(int x1, int y1, int x2, int y2, float nx, float ny) {
				p1_ = new Vector3D(x1, 0, y1);
				p2_ = new Vector3D(x2, 0, y2);
				normal_ = new Vector3D(nx, 0, ny);
				float x = p1_.x_;
				float y = p1_.z_;
				float width = p2_.x_ - p1_.x_;
				float height = p2_.z_ - p1_.z_;
				if(width < 0){
					width = -width;
					x = p2_.x_;
				}
				if(height < 0){
					height = -height;
					y = p2_.z_;
				}
				rect_ = new Rect(x, y, width, height);
			}
			
			#region IBspObject の実装
			public void SetBspKey(BspKey key) {
				key_ = key;
			}
			
			public BspKey GetBspKey() {
				return key_;
			}
			
			/// <summary>
			/// Hands the BSP the box built in the constructor and returns true for every wall.
			/// </summary>
			public bool GetBspRect(out Rect rect) {
				rect = rect_;
				return true;
			}
			#endregion
		}
		
		/// <summary>
		/// One array per wall line of the stage, each holding one WallObject per segment, with the
		/// same shape as the stage's wallLines_.
		/// </summary>
		public WallObject[][] wallObjects_;
		/// <summary>
		/// Spatial index of the wall segments with 120 by 120 cells, rebuilt by each Setup call.
		/// </summary>
		public BspMap<WallObject> wallBspMap_;

		// -----------------------------------------------------------------
		// コンストラクタ
		// -----------------------------------------------------------------
		public Map(string @file = null, bool isFactory = false) {
			// Only stores references and settings. No map data exists until Init or LoadMap runs.
			apdat_ = AppData.GetInstance();
			this.canvas_ = bririlin.unity.ui.Canvas.GetInstance();
			this.cache_ = new Vector();
			this.isFactory_ = isFactory;
			this.file_ = @file;
		}
		
		// -----------------------------------------------------------------
		// レースコースの作成
		// -----------------------------------------------------------------
		public void CreateCource() {
			// Builds course_ as alternating straight and corner nodes from the inside and outside
			// point loops, sets each corner's entry, clip and exit line percentages from its shape
			// and its distance to the next corner, then computes each corner's best circle. With
			// no inside points it returns early and course_ stays as it was.
			int[][] insides = courseLines_[COURSE_INSIDE];
			int[][] outsides = courseLines_[COURSE_OUTSIDE];
			if (insides.Length <= 0) {
				return;
			}
			
			// 直線
			StraightNode[] straights = new StraightNode[insides.Length];
			// Straight i runs from point i to point i+1. The modulo wraps the last straight back
			// to point 0, which closes the loop.
			for (int i=0; i<insides.Length; ++i) {
				int[] inside1 = insides[i];
				int[] inside2 = insides[(i + 1) % insides.Length];
				int[] outside1 = outsides[i];
				int[] outside2 = outsides[(i + 1) % outsides.Length];
				StraightNode straight = new StraightNode(this);
				straight.inside_ = new Vector3D[] { new Vector3D(inside1[0], 0, inside1[1]), new Vector3D(inside2[0], 0, inside2[1]) };
				straight.outside_ = new Vector3D[] { new Vector3D(outside1[0], 0, outside1[1]), new Vector3D(outside2[0], 0, outside2[1]) };
				
				// 道幅
				Vector3D center = new Vector3D(inside1[0] + (inside2[0] - inside1[0]) / 2, 0, inside1[1] + (inside2[1] - inside1[1]) / 2);
				// Road width is the distance between the midpoint of the inner edge and the point
				// BririlinMath.GetCrossPlane returns for that midpoint and the outer edge.
				Vector3D cross = BririlinMath.GetCrossPlane(straight.outside_[0], straight.outside_[1], center);
				float dx = center.GetX() - cross.GetX();
				float dz = center.GetZ() - cross.GetZ();
				straight.width_ = (int)FastMath.Sqrt(dx * dx + dz * dz);
				
				// 向き
				Vector3D dir = new Vector3D(straight.inside_[1].GetX() - straight.inside_[0].GetX(), 0, straight.inside_[1].GetZ() - straight.inside_[0].GetZ());
				// Converts the inner edge direction to one of eight sectors: the angle minus 45 is
				// wrapped into 0..359, then adding 22 and dividing by 45 rounds to the nearest
				// sector. Example: if VecToAngle gives 100, then 415 % 360 = 55, and (55 + 22) /
				// 45 = 1.
				straight.rotate_ = (int)(360f + (BririlinMath.VecToAngle(dir.GetX(), -dir.GetZ()) - 45f)) % 360;
				straight.rotate_ = ((straight.rotate_ + 22) / 45) % 8;
				
				// 法線
				straight.normal_.Set(inside2[1] - inside1[1], 0, -(inside2[0] - inside1[0]));
				straight.normal_.Normalize();
				// The normal is the inner edge direction turned by a quarter turn and normalised.
				// For course directions 0 and 1, CheckReverseCourse is true and the normal is
				// negated.
				if (CheckReverseCourse()) {
					straight.normal_.Set(-straight.normal_.GetX(), -straight.normal_.GetY(), -straight.normal_.GetZ());
				}
				
				// 長さ(短い方)
				float inX = straight.inside_[1].GetX() - straight.inside_[0].GetX();
				float inZ = straight.inside_[1].GetZ() - straight.inside_[0].GetZ();
				float outX = straight.outside_[1].GetX() - straight.outside_[0].GetX();
				float outZ = straight.outside_[1].GetZ() - straight.outside_[0].GetZ();
				// Length is the shorter of the inner and outer edges. The squared lengths are
				// compared, so only the chosen edge needs a square root.
				if (inX * inX + inZ * inZ < outX * outX + outZ * outZ) {
					straight.length_ = (int)FastMath.Sqrt(inX * inX + inZ * inZ);
				} else {
					straight.length_ = (int)FastMath.Sqrt(outX * outX + outZ * outZ);
				}
				straights[i] = straight;
			}
			
			// 曲がり角
			CornerNode[] corners = new CornerNode[insides.Length];
			// Corner i sits at point i, between straight i-1 (entering) and straight i (leaving).
			// Its in and out angles are those straights' eight-way rotations.
			for (int i=0; i<insides.Length; ++i) {
				int[] inner = insides[i];
				int[] outer = outsides[i];
				StraightNode prev = straights[(i - 1 + straights.Length) % straights.Length];
				StraightNode next = straights[i];
				CornerNode corner = new CornerNode(this);
				corner.inAngle_ = prev.rotate_;
				corner.outAngle_ = next.rotate_;
				// The turn in eighth-turn steps, wrapped into -3..4. Example: in 7, out 1 gives
				// -6, which becomes 8 - 6 = 2; in 1, out 7 gives 6, which becomes -2.
				corner.rotate_ = corner.outAngle_ - corner.inAngle_;
				if (corner.rotate_ <= -4) {
					corner.rotate_ = 8 + corner.rotate_;
				} else if (corner.rotate_ > 4) {
					corner.rotate_ = corner.rotate_ - 8;
				}
				corner.innerPoint_.Set(inner[0], 0, inner[1]);
				corner.outerPoint_.Set(outer[0], 0, outer[1]);
				// Sum of the unit direction entries for the in and out angles, normalised, so it
				// points between the entering and leaving directions.
				corner.clipVec_ = new Vector3D(
					AppData.ROTATE8VECTOR[corner.inAngle_][0] + AppData.ROTATE8VECTOR[corner.outAngle_][0], 0f,
					AppData.ROTATE8VECTOR[corner.inAngle_][1] + AppData.ROTATE8VECTOR[corner.outAngle_][1]);
				corner.clipVec_.Normalize();
				float cx = corner.innerPoint_.x_ + (corner.outerPoint_.x_ - corner.innerPoint_.x_) / 2f;
				float cz = corner.innerPoint_.z_ + (corner.outerPoint_.z_ - corner.innerPoint_.z_) / 2f;
				// Road type is sampled at the midpoint between the inner and outer corner points.
				corner.roadType_ = Human.GetRoadType(cx, cz, 0f);
				corners[i] = corner;
			}
			
			// 直線と曲がり角を交互に並べる
			course_ = new CourseNode[straights.Length + corners.Length];
			int n = 0;
			// Straight i is followed by corner i+1, so course_[1] is corner 1 and the last slot
			// holds corner 0, the corner before straight 0. This alternation lets later code treat
			// odd slots as corners and even slots as straights.
			for (int i=0; i<straights.Length; ++i) {
				course_[n++] = straights[i];
				course_[n++] = corners[(i + 1) % corners.Length];
			}
			
			// 走行ラインの初期値
			for (int i=0; i<corners.Length; ++i) {
				CornerNode corner = corners[i];
				// Line values are percentages of road width. Gentle corners, with one eighth-turn
				// or less, start with a wider clip line of 40 instead of 10.
				corner.inLine_ = 85;
				corner.clipLine_ = 10;
				corner.outLine_ = 85;
				if (FastMath.Abs(corner.rotate_) <= 1f) {
					corner.clipLine_ = 40;
				}
			}
			
			// 曲がり角の円
			float[][] circles = JTool.MakeArray<float[][]>(corners.Length, 3);
			// Each corner gets a rough circle: centre at the midpoint of its inner and outer
			// points and radius half their distance, doubled for gentle corners. The circles are
			// used only to measure how close consecutive corners are.
			for (int i=0; i<corners.Length; ++i) {
				CornerNode corner = corners[i];
				Vector3D inner = corner.innerPoint_;
				Vector3D outer = corner.outerPoint_;
				if (corner.CheckReverse()) {
					inner = corner.outerPoint_;
					outer = corner.innerPoint_;
				}
				float dx = outer.GetX() - inner.GetX();
				float dz = outer.GetZ() - inner.GetZ();
				circles[i][0] = inner.GetX() + dx / 2f;
				circles[i][1] = inner.GetZ() + dz / 2f;
				circles[i][2] = FastMath.Sqrt(dx * dx + dz * dz) / 2f;
				if (FastMath.Abs(corner.rotate_) <= 1f) {
					circles[i][2] *= 2f;
				}
			}
			
			// 次の曲がり角との距離で走行ラインを調整
			for (int i=0; i<corners.Length; ++i) {
				CornerNode corner = corners[i];
				CornerNode next = corners[(i + 1) % corners.Length];
				float[] circle1 = circles[i];
				float[] circle2 = circles[(i + 1) % corners.Length];
				if ((corner.rotate_ == 1 && next.rotate_ == -1) || (corner.rotate_ == -1 && next.rotate_ == 1)) {
					corner.outLine_ = 50;
				} else {
					float dx = circle2[0] - circle1[0];
					float dz = circle2[1] - circle1[1];
					float dist = dx * dx + dz * dz;
					float range = circle1[2] + circle2[2];
					if (dist < range * range) {
						corner.clipLine_ = 95;
						corner.outLine_ = 10;
						if (FastMath.Abs(next.rotate_) <= 1f) {
							corner.outLine_ = 40;
						}
					} else if (dist < (range * 2f) * (range * 2f)) {
						corner.outLine_ = 10;
						if (FastMath.Abs(next.rotate_) <= 1f) {
							corner.outLine_ = 40;
						}
					} else if (dist < (range * 3f) * (range * 3f)) {
						corner.outLine_ = 50;
					}
				}
			}
			
			// 近いS字
			for (int i=0; i<corners.Length; ++i) {
				CornerNode corner = corners[i];
				CornerNode next = corners[(i + 1) % corners.Length];
				Vector3D point1 = corner.innerPoint_;
				Vector3D point2 = next.innerPoint_;
				if (corner.CheckReverse()) {
					point1 = corner.outerPoint_;
					point2 = next.outerPoint_;
				}
				float dx = point2.GetX() - point1.GetX();
				float dz = point2.GetZ() - point1.GetZ();
				// 4900 is 70 squared: apex points closer than 70 units whose turns add up to plus
				// or minus 3, such as 2 and 1, get a tight clip of 5 and an exit of 10.
				if (dx * dx + dz * dz < 4900f && FastMath.Abs(corner.rotate_ + next.rotate_) == 3f) {
					corner.clipLine_ = 5;
					corner.outLine_ = 10;
				}
			}
			
			// スタート/ゴール付近
			CornerNode firstCorner = (CornerNode)course_[1];
			// Course_[1] is the first corner after straight 0 and the last slot is the corner just
			// before it, so both corners next to the start straight use a line of 70.
			firstCorner.inLine_ = 70;
			CornerNode lastCorner = (CornerNode)course_[course_.Length - 1];
			lastCorner.outLine_ = 70;
			
			// Nodes reporting type 1 are the corners. MakeBestCornerCircle casts the neighbours at
			// i-1 and i+1 to StraightNode, which the alternating order guarantees.
			for (int i=0; i<course_.Length; ++i) {
				if (course_[i].GetNodeType() == 1) {
					MakeBestCornerCircle(i);
				}
			}
		}

		// -----------------------------------------------------------------
		// 曲がり角の進入時の軌跡用の円を作る
		// -----------------------------------------------------------------
		void MakeBestCornerCircle(int node) {
			// Fits the racing-line circle for one corner. The entering and leaving lines are
			// offset by the line percentages, their intersection is taken as the apex, and both
			// ends are cut where they meet the corner's bisector. The result is then interpolated
			// between the escribed and inscribed circles of that triangle, and the radius is
			// capped by shrinking the clip.
			StraightNode prev = (StraightNode)course_[(node - 1 + course_.Length) % course_.Length];
			CornerNode corner = (CornerNode)course_[node];
			StraightNode next = (StraightNode)course_[(node + 1) % course_.Length];
			Vector3D[] prevLine = prev.inside_;
			Vector3D[] nextLine = next.inside_;
			Vector3D point = corner.innerPoint_;
			// For a reverse corner the outside edges and outer point are used, and sign flips
			// every offset so it still moves toward the road.
			int sign = 1;
			if (corner.CheckReverse()) {
				prevLine = prev.outside_;
				nextLine = next.outside_;
				point = corner.outerPoint_;
				sign = -1;
			}
			int inLine = corner.inLine_;
			int outLine = corner.outLine_;
			int clipLine = corner.clipLine_;
			
			// 前の直線と次の直線の走行ライン
			Vector3D inOffset = new Vector3D(prev.normal_.GetX() * sign * prev.width_ * inLine / 100f, 0f, prev.normal_.GetZ() * sign * prev.width_ * inLine / 100f);
			Vector3D outOffset = new Vector3D(next.normal_.GetX() * sign * next.width_ * outLine / 100f, 0f, next.normal_.GetZ() * sign * next.width_ * outLine / 100f);
			Vector3D start = new Vector3D(prevLine[0].GetX() + inOffset.GetX(), 0f, prevLine[0].GetZ() + inOffset.GetZ());
			Vector3D end = new Vector3D(nextLine[1].GetX() + outOffset.GetX(), 0f, nextLine[1].GetZ() + outOffset.GetZ());
			// The apex is where the offset entering line, extended 1000 units forward along the
			// previous straight's direction, crosses the offset leaving line extended 1000 units
			// backward.
			Vector3D apex = BririlinMath.GetCrossLine(
				start,
				new Vector3D(
					prevLine[1].GetX() + inOffset.GetX() + AppData.ROTATE8VECTOR[prev.rotate_][0] * 1000f, 0f,
					prevLine[1].GetZ() + inOffset.GetZ() + AppData.ROTATE8VECTOR[prev.rotate_][1] * 1000f),
				end,
				new Vector3D(
					nextLine[0].GetX() + outOffset.GetX() - AppData.ROTATE8VECTOR[next.rotate_][0] * 1000f, 0f,
					nextLine[0].GetZ() + outOffset.GetZ() - AppData.ROTATE8VECTOR[next.rotate_][1] * 1000f));
			
			// 曲がり角の二等分線
			Vector3D bisector = new Vector3D();
			// Turn steps in 0..7. An even turn takes the direction halfway through the turn, and
			// an odd one the midpoint of the two directions around it. Example: in angle 2 with
			// rotate -1 gives turn 7 and directions 5 and 6; the bisector is used as a full line
			// through the corner point, so pointing either way gives the same line.
			int turn = (corner.rotate_ + 8) % 8;
			if (turn % 2 == 0) {
				int angle = (corner.inAngle_ + turn / 2) % 8;
				bisector.Set(AppData.ROTATE8VECTOR[angle][0], 0f, AppData.ROTATE8VECTOR[angle][1]);
			} else {
				int angle1 = (corner.inAngle_ + turn / 2) % 8;
				int angle2 = (angle1 + 1) % 8;
				bisector.Set(
					AppData.ROTATE8VECTOR[angle1][0] + (AppData.ROTATE8VECTOR[angle2][0] - AppData.ROTATE8VECTOR[angle1][0]) / 2f, 0f,
					AppData.ROTATE8VECTOR[angle1][1] + (AppData.ROTATE8VECTOR[angle2][1] - AppData.ROTATE8VECTOR[angle1][1]) / 2f);
			}
			Vector3D bisector1 = new Vector3D(point.GetX() - bisector.GetX() * 1000f, 0f, point.GetZ() - bisector.GetZ() * 1000f);
			Vector3D bisector2 = new Vector3D(point.GetX() + bisector.GetX() * 1000f, 0f, point.GetZ() + bisector.GetZ() * 1000f);
			// Start and end become the points where the bisector line crosses the entry and exit
			// lines, which forms the triangle start, apex, end used for the circles.
			start = BririlinMath.GetCrossLine(start, apex, bisector1, bisector2);
			end = BririlinMath.GetCrossLine(apex, end, bisector1, bisector2);
			
			// 内接円と傍接円の間を取る
			float[] inscribed = AppData.GetInscribedCircle(start.GetX(), start.GetZ(), apex.GetX(), apex.GetZ(), end.GetX(), end.GetZ());
			float[] escribed = AppData.GetEscribedCircle(start.GetX(), start.GetZ(), apex.GetX(), apex.GetZ(), end.GetX(), end.GetZ(), 2);
			corner.bestCircleX_ = escribed[0] + (inscribed[0] - escribed[0]) * clipLine / 100f;
			corner.bestCircleY_ = escribed[1] + (inscribed[1] - escribed[1]) * clipLine / 100f;
			corner.bestCircleRad_ = escribed[2] + (inscribed[2] - escribed[2]) * clipLine / 100f;
			
			// 円が大きすぎる場合は小さくする
			float maxRad = 5000f;
			int absRotate = JMath.Abs(corner.rotate_);
			if (outLine <= 10 && clipLine <= 10) {
				maxRad = 60f;
			} else if (outLine <= 50) {
				maxRad = 120f;
			} else if (absRotate > 1) {
				maxRad = 300f;
			}
			if (absRotate <= 1) {
				maxRad *= 2f;
			}
			// Raises the clip one point at a time, up to 90, until the radius drops under the
			// limit, then stores that clip. Example: limit 120, escribed 200, inscribed 50, clip
			// 10: the loop computes 119 at clip 54, steps to 55 and exits, so the stored clip is
			// 55 and the radius 117.5.
			if (corner.bestCircleRad_ >= maxRad) {
				int clip = clipLine;
				for (; clip < 90 && corner.bestCircleRad_ >= maxRad; clip++) {
					corner.bestCircleRad_ = escribed[2] + (inscribed[2] - escribed[2]) * clip / 100f;
				}
				corner.clipLine_ = clip;
				corner.bestCircleX_ = escribed[0] + (inscribed[0] - escribed[0]) * clip / 100f;
				corner.bestCircleY_ = escribed[1] + (inscribed[1] - escribed[1]) * clip / 100f;
				corner.bestCircleRad_ = escribed[2] + (inscribed[2] - escribed[2]) * clip / 100f;
			}
		}
		
		// -----------------------------------------------------------------
		// アニメーション用のコース情報
		// -----------------------------------------------------------------
		public void CreateCheckPoints() {
			// Walks course_ once to build one check point per node and the running course length.
			// Straights get their projected length between targets, and corners get half the
			// circumference of a circle fitted at the corner point. It does nothing until
			// CreateCource has built course_.
			if (course_ == null) {
				return;
			}
			Vector points = new Vector();
			
			// 最後の曲がり角を起点にする
			CornerNode lastCorner = (CornerNode)course_[course_.Length - 1];
			// A virtual point at the last corner serves as the target before straight 0, so the
			// first straight's distance is measured from there.
			CheckPoint first = new CheckPoint();
			if (!lastCorner.CheckReverse()) {
				first.arcPos_ = lastCorner.innerPoint_;
			} else {
				first.arcPos_ = lastCorner.outerPoint_;
			}
			first.targetPos_ = first.arcPos_;
			first.targetVec_ = new Vector3D(AppData.ROTATE8VECTOR[lastCorner.outAngle_][0], 0f, AppData.ROTATE8VECTOR[lastCorner.outAngle_][1]);
			
			totalDistance_ = 0f;
			for (int i=0; i<course_.Length; ++i) {
				CheckPoint before = first;
				if (points.Size() > 0) {
					before = (CheckPoint)points.LastElement();
				}
				// Node type 0 is a straight. Its target is the next corner's inner point, or its
				// outer point when that corner is reversed.
				if (course_[i].GetNodeType() == 0) {
					// 直線
					StraightNode straight = (StraightNode)course_[i];
					CornerNode nextCorner = (CornerNode)course_[(i + 1) % course_.Length];
					CheckPoint cp = new CheckPoint();
					if (!nextCorner.CheckReverse()) {
						cp.targetPos_ = nextCorner.innerPoint_;
					} else {
						cp.targetPos_ = nextCorner.outerPoint_;
					}
					// Not normalised: the straight's direction entry added to the next corner's
					// exit direction entry.
					cp.targetVec_ = new Vector3D(
						AppData.ROTATE8VECTOR[straight.rotate_][0] + AppData.ROTATE8VECTOR[nextCorner.outAngle_][0], 0f,
						AppData.ROTATE8VECTOR[straight.rotate_][1] + AppData.ROTATE8VECTOR[nextCorner.outAngle_][1]);
					cp.section_ = i;
					Vector3D from = before.targetPos_;
					Vector3D to = cp.targetPos_;
					// Distance from the previous target to this one is measured with
					// BririlinMath.DotProduct along the straight's direction. A negative result is
					// clamped to 0, so a target behind its predecessor adds nothing to
					// totalDistance_.
					float dist = BririlinMath.DotProduct(
						from.GetX(), from.GetZ(),
						from.GetX() + AppData.ROTATE8VECTOR[straight.rotate_][0], from.GetZ() + AppData.ROTATE8VECTOR[straight.rotate_][1],
						to.GetX(), to.GetZ());
					if (dist <= 0f) {
						dist = 0f;
					}
					cp.dist_ = dist;
					cp.untilDist_ = totalDistance_;
					cp.rotate_ = straight.rotate_;
					points.AddElement(cp);
					// Only straight 0 measures the start line, with the same projection from the
					// previous target.
					if (i == 0) {
						startLineDist_ = (int)BririlinMath.DotProduct(
							from.GetX(), from.GetZ(),
							from.GetX() + AppData.ROTATE8VECTOR[straight.rotate_][0], from.GetZ() + AppData.ROTATE8VECTOR[straight.rotate_][1],
							startLinePoint_.GetX(), startLinePoint_.GetZ());
					}
					totalDistance_ += cp.dist_;
				} else {
					// 曲がり角
					StraightNode prev = (StraightNode)course_[(i - 1 + course_.Length) % course_.Length];
					CornerNode corner = (CornerNode)course_[i];
					StraightNode next = (StraightNode)course_[(i + 1) % course_.Length];
					CheckPoint cp = new CheckPoint();
					if (!corner.CheckReverse()) {
						cp.arcPos_ = corner.innerPoint_;
					} else {
						cp.arcPos_ = corner.outerPoint_;
					}
					cp.targetPos_ = cp.arcPos_;
					cp.targetVec_ = new Vector3D(AppData.ROTATE8VECTOR[corner.outAngle_][0], 0f, AppData.ROTATE8VECTOR[corner.outAngle_][1]);
					cp.section_ = i;
					// The arc vectors are the neighbouring straights' normals, negated for reverse
					// corners, while arcNormal1_ and arcNormal2_ keep the normals unchanged.
					if (!corner.CheckReverse()) {
						cp.arcVec1_ = prev.normal_;
						cp.arcVec2_ = next.normal_;
					} else {
						cp.arcVec1_ = new Vector3D(-prev.normal_.GetX(), 0f, -prev.normal_.GetZ());
						cp.arcVec2_ = new Vector3D(-next.normal_.GetX(), 0f, -next.normal_.GetZ());
					}
					cp.arcNormal1_ = prev.normal_;
					cp.arcNormal2_ = next.normal_;
					// The angle between the arc vectors is moved into -180..180. Example: 270
					// becomes -90.
					cp.arcAngle_ = BririlinMath.VecToAngle(cp.arcVec1_.GetX(), cp.arcVec1_.GetZ(), cp.arcVec2_.GetX(), cp.arcVec2_.GetZ());
					if (cp.arcAngle_ > 180f) {
						cp.arcAngle_ -= 360f;
					}
					cp.untilDist_ = totalDistance_;
					// Corner length is pi times the radius of the circle inscribed in the triangle
					// formed by the corner point and that point pushed one road width along each
					// straight's normal, which is half that circle's circumference.
					Vector3D point1 = new Vector3D(cp.arcPos_.GetX() + prev.normal_.GetX() * prev.width_, 0f, cp.arcPos_.GetZ() + prev.normal_.GetZ() * prev.width_);
					Vector3D point2 = new Vector3D(cp.arcPos_.GetX() + next.normal_.GetX() * next.width_, 0f, cp.arcPos_.GetZ() + next.normal_.GetZ() * next.width_);
					float[] circle = BririlinMath.GetInscribedCircle(cp.arcPos_.GetX(), cp.arcPos_.GetZ(), point1.GetX(), point1.GetZ(), point2.GetX(), point2.GetZ());
					cp.dist_ = 3.1415927f * circle[2];
					points.AddElement(cp);
					totalDistance_ += cp.dist_;
				}
			}
			// The Vector is copied into a typed array so callers can index check points directly.
			checkPoints_ = new CheckPoint[points.Size()];
			for (int i=0; i<checkPoints_.Length; ++i) {
				checkPoints_[i] = (CheckPoint)points.ElementAt(i);
			}
		}
			
		// -----------------------------------------------------------------
		// マップ読み込み
		// -----------------------------------------------------------------
		public void Init(byte[] source, EntryData entry = null) {

			// Runs LoadMap, then sets time zone 1 and the lap count. For factory maps it builds
			// ground through Build with loading_ set, so Build skips table, BSP and neighbour
			// upkeep. One-cell ground models go first and larger ones second. The finally block
			// clears loading_ even if a Build throws.
			LoadMap(source, entry);

			timezone_ = 1;
			
			// ラップ数
			laps_ = 1;
			if(entry != null){
				// Column 5 of the entry's current circuit row holds the lap count.
				laps_ = entry.circuits_[entry.nextCircuit_][ 5 ];
			}
			
			loading_ = true;
			

			try{

				buildings_ = new Vector();
				updateBuildings_ = new Vector();
				invalidBuildings_ = new Vector();
				
				// ファクトリーだったら背景も作る
				if(isFactory_){
					
					
					// 土地の生成
					for(int j=0; j < mapchips_.Length; j++) {
						for (int i=0; i < mapchips_[j].Length; i++) {
							MapChipF mc = (MapChipF)mapchips_[j][i][0];
							if (mc == null) continue;
							ChipModel m = mc.GetModel(false);
							// Chips with no model are skipped, as in the loop below.
							if (m == null) continue;
							if (m.sizeWidth_ == 1 && m.sizeHeight_ == 1) {
								this.Build(m.id_, i, j, null, true, mc.GetFrame());
							}
						}
					}
					// 大きい土地の生成
					for(int j=0; j < mapchips_.Length; j++) {
						for (int i=0; i < mapchips_[j].Length; i++) {
							MapChipF mc = (MapChipF)mapchips_[j][i][0];
							if (mc == null) continue;
							ChipModel m = mc.GetModel(false);
							if (m == null) continue;
							if (m.sizeWidth_ > 1 || m.sizeHeight_ > 1) {
								this.Build(m.id_, i, j, null, true, mc.GetFrame());
							}
						}
					}
				}
			}finally{
				loading_ = false;
			}
		}
		
		// -----------------------------------------------------------------
		// コースのセットアップ
		// -----------------------------------------------------------------
		public void Setup(int stage = 0, bool reverse = false) {
			
			// Prepares one stage of a loaded map for play. It applies the stage's chips and walls,
			// edits the stacks (hidden chips, snow, course reversal), then rebuilds every derived
			// table in dependency order and resets the offscreen buffer. LoadMap must have run
			// first, since stages_, mapchips_ and grids_ come from it.
			stageNo_ = stage;
			
			// 気温、天気の設定
			weather_ = 0;
			temperature_ = 24;
			temperatureLevel_ = EntryData.GetTemperaturesLevel(temperature_);
			
			if(entry_ != null){
				weather_ = entry_.GetWeather(-1);
				temperature_ = entry_.GetTemperature(-1);
				temperatureLevel_ = EntryData.GetTemperaturesLevel(temperature_);
			}
			
			invalidBuildings_ = new Vector();
			
			// 建物テーブルの作成
			modelBuildings_ = new List<Building>[1024];
			modelTypeBuildings_ = new List<Building>[255];
			for (int i = 0; i < modelBuildings_.Length; i++) {
				modelBuildings_[i] = new List<Building>();
			}
			for (int i = 0; i < modelTypeBuildings_.Length; i++) {
				modelTypeBuildings_[i] = new List<Building>();
			}
			
			// コース設定読み込み
			Stage stg = stages_[stage];
			courseLines_ = stg.courseLines_;
			int[][][] stageWalls = stg.wallLines_;
			float[][][] stageWallNorms = stg.wallNorms_;
			
			// ステージのチップを配置
			foreach (Stage.Chip chip in stg.chipList_) {
				int depth = (chip.layers_.Length / 2);
				mapchips_[chip.yi_][chip.xi_] = new MapChip[depth];
				for (int i = 0; i < depth; i++) {
					mapchips_[chip.yi_][chip.xi_][i] = MakeChip(i, chip.xi_, chip.yi_);
					this.mapchips_[chip.yi_][chip.xi_][i].SetModelId(chip.layers_[i * 2], chip.layers_[i * 2 + 1]);
				}
			}
			
			// 通したい道路を抽出
			List<MapChip>[][] restTraffic = new List<MapChip>[mapchips_.Length][];
			// restTraffic collects, per cell, chips to delete later. Once a non-space chip has
			// been passed, every later chip in that stack goes in, as does any chip with flag
			// 524288 whose road entry in ROAD_GEOLOGY is -1. Example: stack [space A, flagged B
			// with geology -1, ground C, D] collects B and D.
			for (int yi=0; yi<mapchips_.Length; ++yi) {
				restTraffic[yi] = new List<MapChip>[mapchips_[0].Length];
				for (int xi=0; xi<restTraffic[yi].Length; ++xi) {
					restTraffic[yi][xi] = new List<MapChip>();
				}
			}
			for (int yi=0; yi<mapchips_.Length; ++yi) {
				for (int xi=0; xi<mapchips_[yi].Length; ++xi) {
					bool invisiblePass = false;
					for (int i=0; i<mapchips_[yi][xi].Length; ++i) {
						MapChip mapchip = mapchips_[yi][xi][i];
						if (mapchip == null || mapchip.GetModelId() == -1) continue;
						if (invisiblePass) {
							restTraffic[yi][xi].Add(mapchip);
						} else if(mapchip.Check(524288) && ROAD_GEOLOGY[ GetRoad(mapchip.GetSebId() % 1000) ] == -1) {
							restTraffic[yi][xi].Add(mapchip);
						} else if(!mapchip.CheckSpace()) {
							invisiblePass = true;
						}
					}
				}
			}

			// 壁のBSPを作成
			wallBspMap_ = new BspMap<WallObject>(120, 120);
			wallObjects_ = new WallObject[stageWalls.Length][];
			for (int i=0; i<wallObjects_.Length; ++i) {
				wallObjects_[i] = new WallObject[stageWalls[i].Length];
				for (int j=0; j<wallObjects_[i].Length; ++j) {
					wallObjects_[i][j] = 
						new WallObject(
							stageWalls[i][j][0],
							stageWalls[i][j][1],
							stageWalls[i][j][2],
							stageWalls[i][j][3],
							stageWallNorms[i][j][0],
							stageWallNorms[i][j][1]);
					wallBspMap_.Add(wallObjects_[i][j]);
				}
			}
			
			// スノーレースの場合は、地面データを置き換える
			if (!isFactory_) {
				if (weather_ == 2 || weather_ == 3) {
					
					// -1 means no snow cover for a cell. Frames 0..3 of an existing model-336 chip
					// are kept, and any higher frame is discarded.
					int[][] snowPondImpression = new int[mapchips_.Length][];
					for (int i=0; i<snowPondImpression.Length; ++i) {
						snowPondImpression[i] = new int[mapchips_[i].Length];
						for (int j=0; j<snowPondImpression[i].Length; ++j) {
							snowPondImpression[i][j] = -1;
						}
					}
					
					for (int i=0; i<mapchips_.Length; ++i) {
						for (int j=0; j<mapchips_[i].Length; ++j) {
							foreach (MapChip enumMapChip in mapchips_[i][j]) {
								if (enumMapChip.GetModelId() == 336) {
									snowPondImpression[i][j] = enumMapChip.GetFrame();
								}
							}
							if (snowPondImpression[i][j] > 3) { // 温度による変化は全部4の値が入ってくるからキャンセル
								snowPondImpression[i][j] = -1;
							}
							if (snowPondImpression[i][j] != -1) {
								continue;
							}
							// Cells without a kept frame become 0, unless a chip there has geology
							// 6, 4, 7 or 5 for the current weather, which keeps them at -1.
							snowPondImpression[i][j] = 0;
							foreach (MapChip mc in mapchips_[i][j]) {
								// 既に道路などのゲリオロジが高いのがある場合は反応なし
								if (mc == null || mc.GetModel() == null) {
									continue;
								}
								int chipGeo = mc.GetModel().GetGeology(weather_);
								if (chipGeo == 6 ||
									chipGeo == 4 ||
									chipGeo == 7 ||
									chipGeo == 5) {
									snowPondImpression[i][j] = -1;
									break;
								}
							}
						}
					}

					// MakeSnowPouder turns -1 cells next to covered ones into edge frames 4..15.
					MakeSnowPouder(snowPondImpression);

					// Applies the result per cell. With -1 an existing 336 chip is removed;
					// otherwise its frame is set, or a new 336 chip is inserted at the first chip
					// with flag 2. A cell with neither a 336 chip nor a flag-2 chip gets no snow.
					// Layers are renumbered afterwards.
					for (int j=0; j<snowPondImpression.Length; ++j) {
						for (int i=0; i<snowPondImpression[j].Length; ++i) {
							int imp = -1;
							int ground = -1;
							List<MapChip> list = new List<MapChip>();
							for (int k=0; k<mapchips_[j][i].Length; ++k) {
								MapChip mapchip = mapchips_[j][i][k];
								if (mapchip.GetModelId() == 336) {
									imp = k;
								} else if (mapchip.Check(2) && ground == -1) {
									ground = k;
								}
								list.Add(mapchip);
							}
							int frame = snowPondImpression[j][i];
							if (frame == -1) {
								if (imp != -1) {
									list.RemoveAt(imp);
								}
							} else if (imp != -1) {
								list[imp].SetFrame(frame);
							} else if (ground != -1) {
								list.Insert(ground, MakeChip(ground, i, j));
								list[ground].SetModelId(336, frame);
							}
							mapchips_[j][i] = list.ToArray();
							for (int k=0; k<mapchips_[j][i].Length; ++k) {
								mapchips_[j][i][k].SetLayer(k);
							}
						}
					}
				}
			}
			
			// 不要なMapChipを削除
			for (int yi=0; yi<mapchips_.Length; ++yi) {
				for (int xi=0; xi<mapchips_[yi].Length; ++xi) {
					bool flag = false;
					for (int i=0; i<mapchips_[yi][xi].Length; ++i) {
						if(mapchips_[yi][xi][i].GetModelId() == -1 || 
							restTraffic[yi][xi].Contains(mapchips_[yi][xi][i]) ){
							flag = true;
						}
					}
					if(!flag){
						continue;
					}
					List<MapChip> list = new List<MapChip>();
					for (int i=0; i<mapchips_[yi][xi].Length; ++i) {
						if (mapchips_[yi][xi][i].GetModelId() == -1 || 
							restTraffic[yi][xi].Contains(mapchips_[yi][xi][i]) ) {
							continue;
						}
						MapChip mapchip = mapchips_[yi][xi][i];
						mapchip.SetLayer(list.Count);
						list.Add(mapchip);
					}
					mapchips_[yi][xi] = list.ToArray();
				}
			}
			
			// コース方向を逆向きにする
			if (reverse) {
				MapChip goalLine = null;
				for (int j=0; j<mapchips_.Length; j++) {
					for (int i=0; i<mapchips_[j].Length; i++) {
						for (int k=0; k<mapchips_[j][i].Length; k++) {
							if (mapchips_[j][i][k] == null) {
								continue;
							}
							int id = mapchips_[j][i][k].GetModelId();
							if (goalLine == null && id == 8) {
								goalLine = mapchips_[j][i][k];
							}
						}
					}
				}
				
				// ゲートを消す
				MapChip gate = null;
				foreach (int[] entry in grids_) {
					int xi =  entry[0];
					int yi =  entry[1];
					List<MapChip> list = new List<MapChip>();
					for (int i=0; i<mapchips_[yi][xi].Length; i++) {
						if (mapchips_[yi][xi][i].GetModelId() == 7) {
							if (gate == null) {
								gate = mapchips_[yi][xi][i];
							}
						} else {
							list.Add(mapchips_[yi][xi][i]);
						}
					}
					mapchips_[yi][xi] = list.ToArray();
					for (int i=0; i<mapchips_[yi][xi].Length; i++) {
						mapchips_[yi][xi][i].SetLayer(i);
					}
				}
				
				// ゲート位置をゴールラインを軸に反転
				if (courseDirection_ == 3 || courseDirection_ == 1) {
					foreach (int[] entry in grids_) {
						entry[0] = goalLine.GetXi()-(entry[0]-goalLine.GetXi());
					}
				}else{
					foreach (int[] entry in grids_) {
						entry[1] = goalLine.GetYi()-(entry[1]-goalLine.GetYi());
					}
				}
				
				// ゲートを置く
				foreach (int[] entry in grids_) {
					int xi =  entry[0];
					int yi =  entry[1];
					MapChip[] newMapChips = new MapChip[mapchips_[yi][xi].Length+1];
					newMapChips[0] = MakeChip(0, xi, yi);
					newMapChips[0].SetModelId(gate.GetModelId(), (gate.GetFrame() + 2) % 4);
					
					for (int j=0; j<mapchips_[yi][xi].Length; j++) {
						newMapChips[j+1] = mapchips_[yi][xi][j];
						newMapChips[j+1].SetLayer(j+1);
					}
					mapchips_[yi][xi] = newMapChips;
					for (int i=0; i<mapchips_[yi][xi].Length; i++) {
						mapchips_[yi][xi][i].SetLayer(i);
					}
				}
				
				
				// 車のコースを逆向きにする
				courseDirection_ = (courseDirection_ + 2) % 4;
				// Direction turns two steps out of four. newCourseLine[i] is courseLine[(1 - i +
				// n) % n]; with five points the order becomes 1, 0, 4, 3, 2, so point 1 leads and
				// the loop runs backwards. courseLines_ is the stage's own array, so the reversal
				// is written into the stage data.
				for (int j=0; j<courseLines_.Length; j++) {
					int[][] courseLine = courseLines_[j];
					int[][] newCourseLine = new int[courseLine.Length][];
					for (int i=0; i<newCourseLine.Length; i++) {
						newCourseLine[i] = courseLine[(1 - i + courseLine.Length) % courseLine.Length];
					}
					courseLines_[j] = newCourseLine;
				}
			}
			
			// Route costs and neighbour chips are refreshed first (both act only on factory maps),
			// then the model and building tables, the lot and the view range, which all read the
			// final stacks.
			UpdateNeighborRouteCost();
			UpdateNeighborChips();
			
			UpdateModelTable();
			updateBuildings_ = new Vector();
			for (int i=0; i<buildings_.Size(); i++) {
				Building building = (Building)buildings_.ElementAt(i);
				if (building.IsUpdatePossible()) {
					updateBuildings_.AddElement(building);
				}
			}
			UpdateLot();
			
			// 各ChipModel収集
			for (int j=0; j<mapchips_.Length; j++) {
				for (int i=0; i < mapchips_[j].Length; i++) {
					MergeAround(i, j);
				}
			}
			UpdateViewRange();
			
			invalidViewInfo_ = true;
			
			// The chip BSP, course nodes and check points need the final stacks and the possibly
			// reversed courseLines_, so they come after all stack edits.
			CreateBspList();
			CreateCource();
			CreateCheckPoints();
			
			// After the course exists, each building recomputes its surrounding influence and
			// clears both of its bubble numbers.
			for (int i=0; i<buildings_.Size(); i++) {
				Building building = (Building)buildings_.ElementAt(i);
				building.UpdateAroundInfluence(true);
				building.drawFukidashiNo_ = building.fukidashiNo_ = -1;
			}
			UpdateLinkGate();
			
			// コース内の波紋情報を生成
			if (!isFactory_) {
				// Only cells on the goal line (first chip is model 132) or maps with weather 1 can
				// get a ripple record. The first chip in the stack whose frame matches the ripple
				// list, or whose list starts with -1 (any frame), creates the record and stops the
				// scan. Slot 4 gets 56 for the goal line, which overrides 51 for weather 1.
				rippleMap_ = JTool.MakeArray<int[][][]>(GetHeightNum(), GetWidthNum());
				for (int yi=0; yi<mapchips_.Length; ++yi) { 
					for (int xi=0; xi<mapchips_[yi].Length; ++xi) {
						if (mapchips_[yi][xi] == null) continue;
						for (int i=0; i<mapchips_[yi][xi].Length; ++i) {
							if (mapchips_[yi][xi] == null) continue;
							ChipModel model = mapchips_[yi][xi][i].GetModel();
							int geology = model.geology_;
							int[] ripples = model.ripples_;
							// Chips with flag 524288 take their geology from ROAD_GEOLOGY and are
							// skipped when it is -1. Geology 0 under weather 1 switches to the
							// ROADRIPPLES frame list.
							if (model.Check(524288L)) { // 道路
								int road = GetRoad(model.GetSebId(1) % 1000);
								geology = ROAD_GEOLOGY[road];
								if (geology == -1) {
									continue;
								}
								if (geology == 0 && weather_ == 1) {
									ripples = ROADRIPPLES;
									geology = 10;
								}
							}
							bool isGoalLine = mapchips_[yi][xi][0].GetModelId() == 132;
							if (isGoalLine || weather_ == 1) {
								if (ripples.Length > 0) {
									if (ripples[0] == -1 || Util.Search(ripples, mapchips_[yi][xi][i].GetFrame(), 0, -1) != -1) {
										rippleMap_[yi][xi] = new int[5];
										rippleMap_[yi][xi][3] = 0;
										if (weather_ == 1) {
											rippleMap_[yi][xi][4] = 51;
										}
										if (isGoalLine) {
											rippleMap_[yi][xi][4] = 56;
										}
										if (model.ripplesS_.Length > 0) {
											if (model.ripplesS_[0] == -1 || Util.Search(model.ripplesS_, mapchips_[yi][xi][i].GetFrame(), 0, -1) != -1) {
												rippleMap_[yi][xi][3] = 1;
											}
										}
										ResetRipple(xi, yi);
										break;
									}
								}
							}
						}
					}
				}
			}
			
			// The backdrop factors are chosen from the finished tables. The offscreen buffer of
			// the matching screen, factory or race, is then reset so it redraws.
			CreateViewFactor();
			
			if (isFactory_) {
				apdat_.frmGame_.ResetOffscreen();
			}else{
				apdat_.frmRace_.ResetOffscreen();
			}
		}
		
		// -----------------------------------------------------------------
		// 空見せ
		// -----------------------------------------------------------------
		private void CreateViewFactor() {
			// Picks the models for the side-view backdrop: the most placed light model, the most
			// placed model with flag 524288, the ground next to the start line, guardrails near
			// the control tower and the most common tree on that ground. It reads apdat_.mapRace_
			// rather than this instance, so it relies on this map being the race map registered
			// there.
			if (isFactory_) return;
			viewFactor_ = new int[VFACTOR_END];
			viewFactor_[VFACTOR_LIGHT_MODEL] = -1;
			viewFactor_[VFACTOR_ROAD] = -1;
			viewFactor_[VFACTOR_GROUND] = -1;
			viewFactor_[VFACTOR_TREE_MODEL] = -1;
			
			// 取り敢えず一番多く置かれている照明器具を選択
			int line = 0;
			int road = 0;
			// A light model needs lightPositions_, and its backdrop frame comes from
			// lightDirections_[3][0]. A strict greater-than keeps the lowest model id when counts
			// tie.
			for (int i=0; i<apdat_.chipModels_.Length; ++i) {
				ChipModel model = apdat_.chipModels_[i];
				if (model == null || 
					apdat_.mapRace_.modelTable_[i] == null || 
					apdat_.mapRace_.modelTable_[i].Count <= 0) {
					continue;
				}
				int num = apdat_.mapRace_.modelTable_[i].Count;
				if (model.lightPositions_.Length > 0 && num > line) {
					viewFactor_[VFACTOR_LIGHT_MODEL] = i;
					viewFactor_[VFACTOR_LIGHT_FRAME] = model.lightDirections_[3][0];
					line = num;
				}
				if (model.Check(524288L) && num > road) {
					viewFactor_[VFACTOR_ROAD] = i;
					road = num;
				}
			}
			
			// スタートライン
			int sl = 0;
			// A start-line chip (model 8) with exactly one start-line neighbour is an end of the
			// line. Stepping the opposite way, (dir + 2) % 4, leads to the cell whose first
			// non-space chip with flag 4 is the candidate ground. The candidate with the most
			// same-model neighbours wins.
			foreach (MapChip start in apdat_.mapRace_.modelTable_[8]) {
				// 周りが同じスタートラインに囲まれているものが接地点
				int slAround = 0;
				int dir = -1;
				for (int i=0; i<main.AppData.DIRECT1.Length; ++i) {
					int xx = start.GetXi() + main.AppData.DIRECT1[i][0];
					int yy = start.GetYi() + main.AppData.DIRECT1[i][1];
					foreach (MapChip mapchip in apdat_.mapRace_.mapchips_[yy][xx] ) {
						if (mapchip != null && mapchip.GetModelId() == 8) {
							++slAround;
							dir = i;
							break;
						}
					}
				}
				if (slAround == 1) {
					dir = (dir + 2) % 4;
					int nextX = start.GetXi() + main.AppData.DIRECT1[dir][0];
					int nextY = start.GetYi() +  main.AppData.DIRECT1[dir][1];
					MapChip ground = null;
					foreach (MapChip mapchip in apdat_.mapRace_.mapchips_[nextY][nextX] ) {
						if (mapchip != null && !mapchip.CheckSpace() && mapchip.Check(4)) {
							ground = mapchip;
							break;
						}
					}
					if (ground != null) {
						int gr = 0;
						for (int i=0; i<main.AppData.DIRECT1.Length; ++i) {
							int xx = nextX + main.AppData.DIRECT1[i][0];
							int yy = nextY +  main.AppData.DIRECT1[i][1];
							foreach (MapChip mapchip in apdat_.mapRace_.mapchips_[yy][xx] ) {
								if (mapchip != null && !mapchip.CheckSpace() && mapchip.GetModelId() == ground.GetModelId()) {
									++gr;
								}
							}
						}
						if (sl < gr) {
							sl = gr;
							viewFactor_[VFACTOR_GROUND] = ground.GetModelId();
						}
					}
				}
			}
			
			// A ground that also has flag 524288 is rejected. The fallback is the road model,
			// which then moves from the road slot to the ground slot, or, without a road, layer 1
			// of the first start-line chip.
			if (viewFactor_[VFACTOR_GROUND] != -1 && apdat_.chipModels_[viewFactor_[VFACTOR_GROUND]].Check(524288L)) {
				viewFactor_[VFACTOR_GROUND] = -1;
			}
			if (viewFactor_[VFACTOR_GROUND] == -1) {
				if (viewFactor_[VFACTOR_ROAD] == -1) {
					int x = apdat_.mapRace_.modelTable_[8][0].GetXi();
					int y = apdat_.mapRace_.modelTable_[8][0].GetYi();
					viewFactor_[VFACTOR_GROUND] = apdat_.mapRace_.mapchips_[y][x][1].GetModelId();
				} else {
					viewFactor_[VFACTOR_GROUND] = viewFactor_[VFACTOR_ROAD];
					viewFactor_[VFACTOR_ROAD] = -1;
				}
			}
			
			// Scans the 5 by 5 cells around the control tower for model-78 chips and collects
			// distinct frames modulo 50.
			List<int> guardRails = new List<int>();
			for (int yy=-2; yy<=2; ++yy) {
				for (int xx=-2; xx<=2; ++xx) {
					int x = apdat_.mapRace_.controlTower_[0] + xx;
					int y = apdat_.mapRace_.controlTower_[1] + yy;
					foreach (MapChip mapchip in apdat_.mapRace_.mapchips_[y][x] ) {
						if (mapchip != null && mapchip.GetModelId() == 78) {
							int gr = mapchip.GetFrame() % 50;
							if (!guardRails.Contains(gr)) {
								guardRails.Add(gr);
							}
						}
					}
				}
			}
			
			// フェンスがないステージのために追加
			if (guardRails.Count <= 0) {
				for (int yy=-2; yy<=2 && guardRails.Count <= 0; ++yy) {
					for (int xx=-2; xx<=2 && guardRails.Count <= 0; ++xx) {
						int x = apdat_.mapRace_.controlTower_[0] + xx;
						int y = apdat_.mapRace_.controlTower_[1] + yy;
						foreach (MapChip mapchip in apdat_.mapRace_.mapchips_[y][x] ) {
							if (mapchip != null && mapchip.GetModel().edit_ == 1) {
								guardRails.Add(1000+mapchip.GetModelId());
								break;
							}
						}
					}
				}
			}
			
			if (guardRails.Count > 0) {
				viewGuardrails_ = guardRails.ToArray();
			}
			
			
			// 木
			int treeChipId = -1;
			int treeFrame = -1;
			int treeNum = 0;
			for (int i=0; i<apdat_.chipModels_.Length; ++i) {
				ChipModel model = apdat_.chipModels_[i];
				if (model == null || model.treeFrames_.Length <= 0 || 
					apdat_.mapRace_.modelTable_[i].Count <= 0) {
					continue;
				}
				foreach (int frame in model.treeFrames_) {
					int num = 0;
					foreach (MapChip m3dtree in apdat_.mapRace_.modelTable_[i]) {
						if (m3dtree.GetFrame() != frame) continue;
						if (model.CheckSpace(frame)) {
							MapChip ground = apdat_.mapRace_.GetGround(m3dtree.GetXi(), m3dtree.GetYi());
							if (ground != null && ground.GetModelId() == viewFactor_[VFACTOR_GROUND]) {
								++num;
							}
						} else {
							// 周りの地面を調べる
							for (int j=0; j<main.AppData.DIRECT1.Length; ++j) {
								MapChip ground = apdat_.mapRace_.GetGround(m3dtree.GetXi()+main.AppData.DIRECT1[j][0], m3dtree.GetYi()+main.AppData.DIRECT1[j][1]);
								if (ground != null && ground.GetModelId() == viewFactor_[VFACTOR_GROUND]) {
									++num;
									break;
								}
							}	
						}
					}
					if (num > treeNum) {
						treeChipId = i;
						treeFrame = frame;
						treeNum = num;
					}
				}
			}
			if (treeChipId != -1) {
				viewFactor_[VFACTOR_TREE_MODEL] = treeChipId;
				viewFactor_[VFACTOR_TREE_FRAME] = treeFrame;
			}
		}
		
		// 空見せ変更
		public void ResetViewFactor() {
			// Clears the rain records so the next DrawViewFactorBegin rebuilds them, and restarts
			// the weather frame counter.
			viewEffect1_ = null;
			viewEffect2_ = null;
			viewFrames_ = 0;
		}
		
		public void DrawViewFactorBegin(bririlin.unity.ui.Graphics g, int wndLeft, int wndTop, int wndRight, int wndBottom, int cam, int roadNum = 5, int guardRailY = int.MinValue) {
			// Draws the backdrop strip from back to front: ground tiles, rain ripples, road rows,
			// snow, night gradient, trees, lamps and guardrails, with cam as the horizontal
			// scroll. It pushes a clip, GL rendering and up to two blend modes, which
			// DrawViewFactorEnd pops, so every call must be followed by DrawViewFactorEnd with the
			// same time zone.
			int wndW = wndRight - wndLeft;
			int viewX = wndLeft + 2;
			int viewY = wndTop + 2;
			int viewW = wndRight-wndLeft-4;
			int viewH = wndBottom-wndTop-4;
			
			viewRange_[0] = viewX;
			viewRange_[1] = viewY;
			viewRange_[2] = viewW;
			viewRange_[3] = viewH;
			
			g.PushClip(viewX, viewY, viewW, viewH);
			
			if (guardRailY == int.MinValue) guardRailY = wndBottom - 140;
			
			int guardFloorRails = guardRailY + 12;
			int guardCeilingRails = guardRailY;
			// Raises the ceiling line by STEP_X until it is at or above wndTop. Example: wndTop 0
			// and guardRailY 200 step through 170, 140, ..., 20 to -10.
			for (; wndTop<guardCeilingRails; guardCeilingRails -= STEP_X) {}
			int moss = guardRailY - STEP_Y;
			int sun = guardRailY - 5;
			
			int tmpX;
			int tmpY;
			int weather = entry_.GetWeather(-1);
			
			// 光
			int br = 0;
			int bg = 0;
			int bb = 0;
			if (viewFactor_[VFACTOR_LIGHT_MODEL] != -1) {
				ChipModel model = apdat_.chipModels_[viewFactor_[VFACTOR_LIGHT_MODEL]];
				// Light brightness is packed as 0xRRGGBB, split into three 0..255 channels.
				br = (model.lightBrightness_ >> 16) & 0xFF;
				bg = (model.lightBrightness_ >> 8) & 0xFF;
				bb = (model.lightBrightness_ >> 0) & 0xFF;
			}
			
			// Zones 2 and 3 count as night. Zone 1 pushes no tint, other zones push one, and night
			// pushes a second one; DrawViewFactorEnd pops in the reverse order with the same
			// tests.
			int zone = apdat_.mapRace_.timezone_;
			bool night = false;
			if (zone == 2 || zone == 3) {
				night = true;
			}

			g.BeginGLRender(true);
			// 光
			if (zone != 1) {
				int[] tcolor = EntryData.TIMEZONECOLORS[ zone ];
				int rr = tcolor[0];
				int gg = tcolor[1];
				int bb2 = tcolor[2];
				if (night) {
					// At night the zone tint gains a quarter of the lamp brightness, clamped to
					// 255.
					rr = AppData.ClampMax(rr + br / 4, 255);
					gg = AppData.ClampMax(gg + bg / 4, 255);
					bb2 = AppData.ClampMax(bb2 + bb / 4, 255);
				}
				g.PushBlendMode(2, rr, gg, bb2, 255);
			}
			
			if (night) {
				int[] tcolor = EntryData.TIMEZONECOLORS[ zone ];
				// The second night blend adds 140 percent of the lamp brightness. Example: tint
				// red 40 and brightness 100 give 40 + 140, which is 180.
				int rr = AppData.ClampMax(tcolor[0] + br * 140 / 100, 255);
				int gg = AppData.ClampMax(tcolor[1] + bg * 140 / 100, 255);
				int bb2 = AppData.ClampMax(tcolor[2] + bb * 140 / 100, 255);
				g.PushBlendMode(2, rr, gg, bb2, 255);
			}
			
			// 地面
			if (viewFactor_[VFACTOR_GROUND] != -1) {
				ChipModel model = apdat_.chipModels_[viewFactor_[VFACTOR_GROUND]];
				int length = SIZE_W;
				// Ground rows are STEP_Y apart, and odd rows shift by STEP_X for the isometric
				// stagger.
				g.SetImageClip(wndLeft, guardCeilingRails, wndW, wndBottom-guardCeilingRails);
				for (int R=0; ; ++R) {
					int y = guardCeilingRails - STEP_Y + R*STEP_Y;
					if (y > wndBottom) break;
					// Starting one tile plus cam % length to the left makes tiles scroll with cam
					// without gaps. Example: wndLeft 0, cam 130, length 60 gives 0 - 60 - 10 - 30
					// = -100.
					for (int x=wndLeft - length - cam % length - STEP_X; x<wndRight; ) {
						int xx = x + (R % 2) * STEP_X;
						if (model.Check(524288L)) {
							apdat_.resChip_[1][model.GetSebId(1) % 1000].DrawSeb(g, xx, y, 0, 0);
						} else {
							apdat_.resChip_[0][0].DrawSeb(g, xx, y, model.GetSebId(1) % 1000, 0);
						}
						x += length;
					}
				}
				g.ClearImageClip();
			}
			
			// Builds the rain records once after each reset: one per tile in all but the last road
			// row, holding current x, current y, life, home x and home y. Life starts below zero
			// as a start delay, and either x or y is jittered.
			if (viewEffect1_ == null && weather == 1) {
				viewEffect1_ = new Vector();
				viewEffect2_ = new Vector();
				int length = SIZE_W;
				for (int R=0; R<roadNum-1; ++R) {
					int y = R * STEP_Y + 7;
					for (int x=-120; x<wndRight-wndLeft; x+=length) {
						int xx = x + (R % 2) * STEP_X;
						
						// 0 : 現在の座標(左上基準)
						// 1 : 開始座標(左上基準)
						// 2 : 寿命
						// 3 : 開始座標(中央基準)
						// 4 : 開始座標(中央基準)
						int[] info = new int[5];
						info[0] = info[3] = xx + STEP_X;
						info[1] = info[4] = y + STEP_Y;
						info[2] = -1 - Util.Random(5);
						if (Util.Random(2) == 0) {
							info[0] += -20 + Util.Random(40);
						} else {
							info[1] += -10 + Util.Random(20);
						}
						viewEffect2_.Add(info);
					}
				}
			}
			
			// Road rows start just under the guardrail. The first row uses frame 8 and the last
			// frame 7, both clamped to the frames the resource has.
			if (viewFactor_[VFACTOR_ROAD] != -1) {
				ChipModel model = apdat_.chipModels_[viewFactor_[VFACTOR_ROAD]];
				int seb = model.GetSebId(1) % 1000;
				int length = SIZE_W;
				for (int R=0; R<roadNum; ++R) {
					int y = guardFloorRails + R*STEP_Y;
					int frame = 0;
					if (R == 0) {
						frame = 8;
					} else if (R == roadNum-1) {
						frame = 7;
					}
					frame = AppData.ClampMax(frame, apdat_.resChip_[1][seb].seb[0].GetMaxFrame() - 1);
					
					for (int x=wndLeft - length - cam % length - STEP_X; x<wndRight; ) {
						int xx = x + (R % 2) * STEP_X;
						apdat_.resChip_[1][seb].DrawSeb(g, xx, y, 0, frame);
						x += length;
					}
				}
			}
			
			if (weather == 2) {
				int length = SIZE_W;
				g.SetImageClip(wndLeft, guardCeilingRails, wndW, wndBottom-guardCeilingRails);
				for (int R=0; ; ++R) {
					int y = guardCeilingRails - STEP_Y + R*STEP_Y;
					if (y > wndBottom) break;
					for (int x=wndLeft - length - cam % length - STEP_X; x<wndRight;) {
						int xx = x + (R % 2) * STEP_X;
						apdat_.resChip_[0][0].DrawSeb(g, xx, y, apdat_.chipModels_[ 336 ].GetSebId(1), 0);
						x += length;
					}
				}
				g.ClearImageClip();
			}
			
			// -----------------------
			if (viewEffect1_ != null && weather == 1) {
				for (int i=0; i<viewEffect2_.Size(); ++i) {
					int[] info = (int[])viewEffect2_.ElementAt(i);
					tmpX = wndLeft + info[0] - cam;
					tmpY = guardFloorRails + info[1];
					if (info[0] - cam > wndW) {
						info[0] = cam - 120 + (info[0]-cam) - wndW;
					}
					++info[2];
					if (info[2] / 2 >= apdat_.resRace_.seb[51].GetMaxFrame()) {
						info[0] = info[3];
						info[1] = info[4];
						if (Util.Random(2) == 0) {
							info[0] += -20 + Util.Random(40);
						} else {
							info[1] += -10 + Util.Random(20);
						}
						info[2] = -1 - Util.Random(5);
					} else if (
						wndLeft - 10 <= tmpX && tmpX <= wndRight+10 && 
						wndTop - 10 <= tmpY && tmpY <= wndBottom+10) {
						apdat_.resRace_.DrawSeb(g, tmpX, tmpY, 51, info[2] / 2);
					}
				}
			}
			
			// 光
			if (night) {
				int[] tcolor = EntryData.TIMEZONECOLORS[zone];
				g.DrawPolygons(null, new float[] { 
					wndLeft, wndTop, 0,
					wndRight, wndTop, 0,
					wndRight, sun+STEP_X, 0,
					wndLeft, sun+STEP_X, 0},
					null,new int[] {
						bririlin.unity.ui.Graphics.GetColorOfRGB(tcolor[0], tcolor[1], tcolor[2], 200),
						bririlin.unity.ui.Graphics.GetColorOfRGB(tcolor[0], tcolor[1], tcolor[2], 200),
						bririlin.unity.ui.Graphics.GetColorOfRGB(tcolor[0], tcolor[1], tcolor[2], 0),
						bririlin.unity.ui.Graphics.GetColorOfRGB(tcolor[0], tcolor[1], tcolor[2], 0)},
					new int[]{ 0, 1, 2, 0, 2, 3 },
					null
				);
			}
			
			// 木
			if (viewFactor_[VFACTOR_TREE_MODEL] != -1) {
				ChipModel model = apdat_.chipModels_[viewFactor_[VFACTOR_TREE_MODEL]];
				int width = 90;
				for (int xx=wndLeft-width-STEP_X-cam % width-STEP_X; xx<wndRight; xx+=width) {
					apdat_.resChip_[0][0].DrawSeb(g, xx, moss, model.GetSebId(1) % 1000, viewFactor_[VFACTOR_TREE_FRAME]);
				}
			}
			
			// At night lamps repeat every 210 pixels. Models with sebNight_ draw it again in blend
			// mode 0 over the lamp.
			if (night && viewFactor_[VFACTOR_LIGHT_MODEL] != -1) {
				ChipModel model = apdat_.chipModels_[viewFactor_[VFACTOR_LIGHT_MODEL]];
				int sebId = model.GetSebId(1) % 1000;
				int length = 210;
				for (int xx=wndLeft - length - cam % length; xx<wndRight; ) {
					apdat_.resChip_[0][0].DrawSeb(g, xx, sun, sebId, viewFactor_[VFACTOR_LIGHT_FRAME]);
					if (model.sebNight_ != -1) {
						g.PushBlendMode(0, 0);
						apdat_.resChip_[0][0].DrawSeb(g, xx, sun, model.sebNight_, viewFactor_[VFACTOR_LIGHT_FRAME]);
						g.PopBlendMode();
					}
					xx += length;
				}
			}
			
			// A single entry of 1000 or more draws that model's frame 3 on every tile. Otherwise
			// model 78 cycles through the collected frames plus 100, indexed from |cam| / length
			// plus the tile count, so the pattern scrolls with the camera.
			if (viewGuardrails_ != null) {
				if (viewGuardrails_.Length == 1 && viewGuardrails_[0] >= 1000) {
					ChipModel model = apdat_.chipModels_[viewGuardrails_[0]-1000];
					int sebId = model.GetSebId(1) % 1000;
					int length = SIZE_W;
					for (int xx=wndLeft - length - cam % length; xx<wndRight; ) {
						apdat_.resChip_[0][0].DrawSeb(g, xx, guardRailY, sebId, 3);
						xx += length;
					}
				} else {
					ChipModel model = apdat_.chipModels_[78];
					int sebId = model.GetSebId(1) % 1000;
					int length = SIZE_W;
					int offset = 0;
					for (int xx=wndLeft - length - cam % length; xx<wndRight; ) {
						int frame = viewGuardrails_[(int)(System.Math.Abs(cam) / length + offset) % viewGuardrails_.Length]+100;
						apdat_.resChip_[0][0].DrawSeb(g, xx, guardRailY, sebId, frame);
						xx += length;
						++offset;
					}
				}
			}
		}
		
		/// <summary>
		/// Closes the state DrawViewFactorBegin opened: blend modes in reverse push order, then
		/// weather drawn over the stored view range, GL rendering and the clip. It advances
		/// viewFrames_.
		/// </summary>
		public void DrawViewFactorEnd(bririlin.unity.ui.Graphics g) {
			
			int zone = apdat_.mapRace_.timezone_;
			bool night = false;
			if (zone == 2 || zone == 3) {
				night = true;
			}
			if (night) {
				g.PopBlendMode();
			}
			
			if (zone != 1) {
				g.PopBlendMode();
			}
			
			apdat_.DrawWeather(g, viewRange_[0], viewRange_[1], viewRange_[2], viewRange_[3], entry_.GetWeather(-1), viewFrames_);

			g.EndGLRender(false);
			g.PopClip();
			++viewFrames_;
		}
		
		// -----------------------------------------------------------------
		// 雪の地面の縁を作る
		// -----------------------------------------------------------------
		public void MakeSnowPouder(int[][] mapchips) {
			// mapchips : 0 ~ N, -1
			
			// 下処理
			for (int j=0; j<mapchips.Length; ++j) {
				// Values of 4 and above are cleared to -1. Every remaining -1 cell then gets an
				// edge frame from which of its 8 neighbours hold 0..3, or stays -1. The frames
				// written are 4..15, outside 0..3, so cells changed earlier in the scan never
				// count as neighbours and the result does not depend on scan order.
				for (int i=0; i<mapchips[j].Length; ++i) {
					if (mapchips[j][i] >= 4) {
						mapchips[j][i] = -1; // 温度による変化は全部4の値が入ってくるからキャンセル
					}
				}
			}
			
			// 周りを勘定するのに使うテンポラリ
			bool[][] around = new bool[3][];
			for (int j=0; j<around.Length; ++j) {
				around[j] = new bool[3];
			}
			
			for (int j=0; j<mapchips.Length; ++j) {
				for (int i=0; i<mapchips[j].Length; ++i) {
					// around[b][a] covers the neighbour at column offset a - 1 and row offset b -
					// 1. Cells outside the grid count as empty.
					if (mapchips[j][i] != -1) {
						continue;
					}
					// 周りの情報を取得
					for (int b=0; b<around.Length; ++b) {
						for (int a=0; a<around[b].Length; ++a) {
							around[b][a] = false;
							int x = i + a - 1;
							int y = j + b - 1;
							if (0 <= y && y < mapchips.Length &&
							0 <= x && x < mapchips[y].Length) {
								int id = mapchips[y][x];
								if (0 <= id && id <= 3) {
									around[b][a] = true;
								}
							}
						}
					}
					
					// tmpに代入
					int tmp = -1;
					// Two orthogonal neighbours forming an L give frames 12..15, a single
					// orthogonal one gives 4..7, and diagonals alone give 8..11. Example: snow
					// above and to the right gives 13; snow above and below matches no L and falls
					// through to the above-only case, 4.
					if (around[0][1] && around[1][2]) {
						tmp = 13;
					} else if (around[0][1] && around[1][0]) {
						tmp = 15;
					} else if (around[2][1] && around[1][2]) {
						tmp = 12;
					} else if (around[2][1] && around[1][0]) {
						tmp = 14;
					} else if (around[1][2]) {
						tmp = 6;
					} else if (around[1][0]) {
						tmp = 5;
					} else if (around[0][1]) {
						tmp = 4;
					} else if (around[2][1]) {
						tmp = 7;
					} else if (around[0][2]) {
						tmp = 9;
					} else if (around[0][0]) {
						tmp = 11;
					} else if (around[2][2]) {
						tmp = 8;
					} else if (around[2][0]) {
						tmp = 10;
					}
					
					// mapchipsに反映
					mapchips[j][i] = tmp;
				}
			}
		}

		// -----------------------------------------------------------------
		// 時間帯セットアップ(僅かながら重いので、ロード時に初めてのみ実行)
		// -----------------------------------------------------------------
		public void SetTimeZone(int timezone) {
			
			// 時間帯によって光の色を反映させる
			timezone_ = timezone;
			
			// Starts every cell at the time-zone colour, adds light from each light-emitting chip
			// to the cells around it, clamps to 0..255 and writes the result into lightMap_.
			// LoadMap must have created lightMap_ first.
			int[] tcolor = EntryData.TIMEZONECOLORS[timezone];

			int[][][] lights = JTool.MakeArray<int[][][]>(GetHeightNum(), GetWidthNum(), 3);
			for (int yi=0; yi<lights.Length; ++yi) {
				for (int xi=0; xi<lights[yi].Length; ++xi) {
					JSystem.Arraycopy(tcolor, 0, lights[yi][xi], 0, lights[yi][xi].Length);
				}
			}

			// マップ上の光源を取得
			for (int j=0; j<mapchips_.Length; ++j) {
				for (int i=0; i<mapchips_[j].Length; ++i) {
					if (mapchips_[j][i] == null) continue;
					foreach (MapChip mapchip in mapchips_[j][i]) {
						if (mapchip == null) continue;
						ChipModel model = mapchip.GetModel();
						if (model == null || model.lightPositions_.Length <= 0) continue;
						int brr = (model.lightBrightness_ >> 16) & 0xFF;
						int bgg = (model.lightBrightness_ >> 8) & 0xFF;
						int bbb = (model.lightBrightness_ >> 0) & 0xFF;
						foreach (int dir in model.lightTable_[mapchip.GetFrame()]) {
							float[] vector1 = ChipModel.LIGHT_DIRECTIONS[dir];
							float[] vector2 = ChipModel.LIGHT_DIRECTIONS[(dir + 2) % ChipModel.LIGHT_DIRECTIONS.Length];
							// Light positions use the cell centre, except for sprites whose slot 1
							// is -10, which use the isometric origin plus sprite slots 6 and 7.
							int[] sprite = mapchip.GetSeb().GetSprite(mapchip.GetFrame(), 0);
							foreach (int[] pos in model.lightPositions_) {
								int[] center = apdat_.GetCellCenter(i, j);
								if (sprite[1] == -10) {
									center = apdat_.GetIsometric(i, j);
									center[0] += sprite[6];
									center[1] += sprite[7];
								}
								// pos[1] moves along light direction dir and pos[0] along the
								// direction two entries later in LIGHT_DIRECTIONS.
								float px = center[0] + vector1[0] * pos[1] + vector2[0] * pos[0];
								float py = center[1] + vector1[1] * pos[1] + vector2[1] * pos[0];
								
								// GetCellLocation returns one shared array, so sx and sy are
								// copied out before the second call overwrites it. The cells
								// between the points lightRange_ * 2 above and below the light are
								// visited.
								int[] lt = GetCellLocation((int)px, (int)(py - model.lightRange_ * 2));
								int sx = lt[0];
								int sy = lt[1];
								int[] rb = GetCellLocation((int)px, (int)(py + model.lightRange_ * 2));
								int ex = rb[0];
								int ey = rb[1];
								for (int yy=sy; yy<=ey; yy++) {
									for (int xx=sx; xx<=ex; xx++) {
										if (yy < 0 || lights.Length <= yy || xx < 0 || lights[yy].Length <= xx) {
											continue;
										}
										center = apdat_.GetCellCenter(xx, yy);
										// x is halved to offset the 2:1 isometric stretch. Within
										// 30 pixels the strength is 150; farther out Graph.Easing
										// lowers it toward 0. Example: brightness 255 at strength
										// 150 adds 150 to that channel.
										float x = (center[0]-px)/2;
										float y = center[1]-py;
										float deg = FastMath.Sqrt(x*x + y*y);
										int range = 150;
										if (deg > 30) {
											range = (int)Graph.Easing(range, 0, model.lightRange_ - STEP_X, deg - 30, 80);
										}
										lights[yy][xx][0] += brr * range / 255;
										lights[yy][xx][1] += bgg * range / 255;
										lights[yy][xx][2] += bbb * range / 255;
									}
								}
							}
						}
					}
				}
			}
			
			for (int j=0; j<lights.Length; ++j) {
				for (int i=0; i<lights[j].Length; ++i) {
					lightMap_[j][i].r = AppData.Clamp(lights[j][i][0], 0, 255) / 255f;
					lightMap_[j][i].g = AppData.Clamp(lights[j][i][1], 0, 255) / 255f; 
					lightMap_[j][i].b = AppData.Clamp(lights[j][i][2], 0, 255) / 255f; 
				}
			}
		}
		
		// -----------------------------------------------------------------
		// ストリームからステージ数を取得
		// -----------------------------------------------------------------
		public static int GetStagesNum(byte[] source) {
			// Parses the same header as LoadMap and stops at the stage count, so the two must
			// follow the same layout: width, height, three road bytes, two ground bytes,
			// direction, a count of four-byte grid entries, two start ints, two tower shorts, then
			// the stage count. Width and height are read only to move the stream forward.
			ByteArrayInputStream stream = null;
			try {
				stream = new ByteArrayInputStream(source);
				
				// タイル数の取得
				int width = StreamUtil.ReadByte(stream) & 0xFF;
				int height = StreamUtil.ReadByte(stream) & 0xFF;
				
				// 道路(3)
				for (int i=0; i<3; ++i) StreamUtil.ReadByte(stream);
				// 地面(2)、コースの向き
				StreamUtil.ReadByte(stream);
				StreamUtil.ReadByte(stream);
				StreamUtil.ReadByte(stream);
				
				// 建物座標のロード
				int gridNum = StreamUtil.ReadByte(stream);
				for (int i=0; i<gridNum; ++i) {
					StreamUtil.ReadShort(stream);
					StreamUtil.ReadShort(stream);
				}
				
				// 初期位置(x, y)
				StreamUtil.ReadInt(stream);
				StreamUtil.ReadInt(stream);
				
				// 監視塔(2)
				StreamUtil.ReadShort(stream);
				StreamUtil.ReadShort(stream);
				
				// 分岐コース設定
				int stagesNum = StreamUtil.ReadByte(stream);
				return stagesNum;
				
			} finally {
				
				//終了
				if (stream != null) {
					stream.Close();
				}
				
				stream = null;
			}
		}
		
		// -----------------------------------------------------------------
		// ストリームからロード
		// -----------------------------------------------------------------
		public void LoadMap(byte[] source, EntryData entry = null) {
			// Parses the binary map: header fields, stages, then for each cell a depth byte and
			// that many (short model id, unsigned byte frame) records. It then builds traffic
			// lanes and per-cell light and visibility arrays. loading_ is set for the parse and
			// cleared in finally, and firstLot_ is computed only after a successful parse.
			loading_ = true;
			this.entry_ = entry;
			
			ByteArrayInputStream stream = null;
			try {
				
				stream = new ByteArrayInputStream(source);
				
				// タイル数の取得
				int width = StreamUtil.ReadByte(stream) & 0xFF;
				// Masking with 0xFF reads the size as 0..255.
				int height = StreamUtil.ReadByte(stream) & 0xFF;
				
				// 道路
				for (int i=0; i<roads_.Length; ++i) {
					roads_[i] = StreamUtil.ReadByte(stream);
				}
				
				// 地面
				tire_ = new int[2];
				tire_[0] =  StreamUtil.ReadByte(stream);
				tire_[1] =  StreamUtil.ReadByte(stream);
				
				// コースの向き
				courseDirection_ = StreamUtil.ReadByte(stream);
				
				// 建物座標のロード
				int buildingNum = StreamUtil.ReadByte(stream);
				grids_ = JTool.MakeArray<int[][]>(buildingNum, 2);
				for (int i=0; i<grids_.Length; ++i) {
					grids_[i][0] = StreamUtil.ReadShort(stream);
					grids_[i][1] = StreamUtil.ReadShort(stream);
				}
				
				// 初期位置(x, y)
				int startLineX = StreamUtil.ReadInt(stream);
				int startLineY = StreamUtil.ReadInt(stream);
				// The start point shifts 10 units in x and 5 in y, with signs set by the
				// direction. Example: direction 2 gives (x + 10, y - 5).
				if (courseDirection_ == 0) {
					startLineX -= 10;
					startLineY += 5;
				} else if (courseDirection_ == 1) {
					startLineX -= 10;
					startLineY -= 5;
				} else if (courseDirection_ == 2) {
					startLineX += 10;
					startLineY -= 5;
				} else if (courseDirection_ == 3) {
					startLineX += 10;
					startLineY += 5;
				}
				startLinePoint_ = new Vector3D(startLineX, 0, startLineY);
				
				// 監視塔
				controlTower_ = new int[2];
				controlTower_[0] = StreamUtil.ReadShort(stream);
				controlTower_[1] = StreamUtil.ReadShort(stream);
				
				// 分岐コース設定
				int stageNums = StreamUtil.ReadByte(stream);
				// Each Stage.Load consumes its own part of the stream, so the chip data starts
				// where the last stage ends.
				stages_ = new Stage[stageNums];
				for (int i=0; i<stages_.Length; ++i) {
					Stage stage = stages_[i] = new Stage();
					stage.Load(stream);
				}
				
				// コースチップの配置
				MapChip[][] _mc = JTool.MakeArray<MapChip[][]>(height, width);
				List<MapChip> enters = new List<MapChip>();
				
				// チップのロード
				mapchips_ = JTool.MakeArray<MapChip[][][]>(height, width);
				for (int j=0; j<mapchips_.Length; j++) {
					for (int i=0; i < mapchips_[j].Length; i++) {
						// 1マスの重ねられる数
						int bldepth = StreamUtil.ReadByte(stream);
						
						// 0だった場合は、空のチップを置く
						if (bldepth == 0) {
							// A depth of 0 gives the cell a single model-0 chip, so such a cell
							// never has an empty stack.
							mapchips_[j][i] = new MapChip[1];
							mapchips_[j][i][0] = MakeChip(0, i, j);
							mapchips_[j][i][0].SetModelId(0);
							continue;
						}
						
						int bld = 0;
						List<MapChip> list = new List<MapChip>();
						while(bld < bldepth){
							// A model id of -1 is read as 0. A later flag-2048 record in the same
							// cell replaces the earlier one in _mc, and a cell whose records all
							// carry that flag ends with an empty stack.
							int modelId = StreamUtil.ReadShort(stream);
							int frame = StreamUtil.ReadUnsignedByte(stream);
							if (modelId == -1) {
								modelId = 0;
							}
							MapChip m;
							ChipModel model = apdat_.chipModels_[modelId];
							if (model.Check(2048L)) {
								m = MakeChip(0, i, j);
								_mc[j][i] = m;
							} else {
								m = MakeChip(list.Count, i, j);
								list.Add(m);
							}
							m.SetModelId(modelId, frame);
							
							// ゴールイン受付チップの登録
							if (m.GetModelId() == 49) {
								enters.Add(m);
							}
							++bld;
						}
						mapchips_[j][i] = list.ToArray();
					}
				}
				
				// コースチップからトラフィックレーンを解析する処理
				MakeTrafficLane(enters, _mc);
				
				lightMap_ = JTool.MakeArray<Color[][]>(height, width);
				for (int j=0; j<mapchips_.Length; j++) {
					for (int i=0; i < mapchips_[j].Length; i++) {
						lightMap_[j][i] = new Color(1f, 1f, 1f);
					}
				}
				
				onMap_ = JTool.MakeArray<bool[][]>(height, width);
				onMapTime_ = JTool.MakeArray<int[][]>(height, width);
				
			} finally {
				//終了
				if (stream != null) {
					stream.Close();
				}
				
				stream = null;
				// loading_ is cleared even when parsing throws. An exception then skips CalcLot,
				// because the call sits after the finally block.
				loading_ = false;
			}
			
			firstLot_ = CalcLot();
		}
		
		// -----------------------------------------------------------------
		// トラフィックレーンの作成
		// -----------------------------------------------------------------
		public void MakeTrafficLane(List<MapChip> enters, MapChip[][] trafficMap) {
			
			// ゴールゲートから DFSで探索
			List<List<MapChip>> trafficLanes = new List<List<MapChip>>();
			// From each start chip, every neighbour holding a flag-2048 chip starts its own lane,
			// searched on a fresh copy of the grid so lanes from different starts do not block
			// each other. The lanes are then pruned and stored as coordinate lists.
			foreach (MapChip start in enters) { //ゴールゲート
				for (int ie = 0; ie < 4; ++ie) { // 上下左右
					int x = start.GetXi() + main.AppData.DIRECT1[ie][0];
					int y = start.GetYi() + main.AppData.DIRECT1[ie][1];
					if (CheckDataRange(x, y) && trafficMap[y][x] != null && trafficMap[y][x].Check(2048)) {
						MapChip[][] _trafficMap = new MapChip[trafficMap.Length][];
						for (int n=0; n<_trafficMap.Length; ++n) {
							_trafficMap[n] = new MapChip[trafficMap[n].Length];
							Array.Copy(trafficMap[n], _trafficMap[n], _trafficMap[n].Length);
						}
						List<MapChip> lane = new List<MapChip>();
						trafficLanes.Add(lane);
						lane.Add(start);
						MakeTrafficLane(_trafficMap, x, y, trafficLanes, lane);
					}
				}
			}
			
			// あまりにも短いレーンは削除
			for (int n=trafficLanes.Count-1; n>=0; --n) {
				List<MapChip> list = trafficLanes[n];
				int tmpX = list[list.Count-1].GetXi() - list[0].GetXi();
				int tmpY = list[list.Count-1].GetYi() - list[0].GetYi();
				if (System.Math.Abs(tmpX) + System.Math.Abs(tmpY) < 3) {
					trafficLanes.RemoveAt(n);
				}
			}
			
			// ｢ほぼ直進のみつながれたレーン｣を削除
			for (int s=trafficLanes.Count-1; s>=0; --s) {
				List<MapChip> list = trafficLanes[s];
				int tmpX = 0;
				int tmpY = 0;
				List<int[]> straights = new List<int[]>(); //内容が{x, y, その方向に続く数}の配列
				for (int n=1; n<list.Count; ++n) {
					if (n >= 1) {
						int tmpX2 = list[n].GetXi() - list[n-1].GetXi();
						int tmpY2 = list[n].GetYi() - list[n-1].GetYi();
						if (n >= 2 && tmpX2 == tmpX && tmpY2 == tmpY) {
							straights[straights.Count-1][2]++;
							// ゴールラインは別口から来るので、絶対に被る事は無いはず！
							list.RemoveAt(n-1);
							n--;
						} else {
							straights.Add(new int[] {tmpX2, tmpY2, 0});
						}
						tmpX = tmpX2;
						tmpY = tmpY2;
					}
				}
				
				// 同じ直線が多すぎるかどうか
				for (int n=2; n<straights.Count; ++n) {
					int[] prev = straights[n-2];
					int[] mid  = straights[n-1];
					int[] next = straights[n-0];
					if (
						( prev[0] ==  next[0] && prev[1] == -next[1])
						||
						(-prev[0] ==  next[0] && prev[1] ==  next[1])
					) {
						if (mid[2] <= 1) {
							// 削除
							trafficLanes.RemoveAt(s);
							break;
						}
					}
				}
			}
			
			// Output lanes are lists of {xi, yi} in travel order, beginning with the start chip.
			trafficLanes_ = new int[trafficLanes.Count][][];
			for (int s=0; s<trafficLanes.Count; ++s) {
				List<MapChip> list = trafficLanes[s];
				trafficLanes_[s] = new int[list.Count][];
				for (int n=0; n<list.Count; ++n) {
					trafficLanes_[s][n] = new int[] {list[n].GetXi(), list[n].GetYi()};
				}
			}
		}
		
		// -----------------------------------------------------------------
		// トラフィックレーンの作成
		// -----------------------------------------------------------------
		public void MakeTrafficLane(MapChip[][] trafficMap, int xi, int yi, List<List<MapChip>> trafficLanes, List<MapChip> lane) {
			// 盤面の外部を再チェック
			if (!CheckDataRange(xi, yi)) {
				return;
			}
			// もし既に通った道だった場合は失敗にして戻る
			for (int i=0; i<lane.Count; ++i) {
				if (lane[i].GetXi() == xi && lane[i].GetYi() == yi) {
					trafficLanes.Remove(lane);
					return;
				}
			}
			
			// MapChipをnullにしておく
			MapChip mapchip = trafficMap[yi][xi];
			if (mapchip == null) {
				return;
			}
			trafficMap[yi][xi] = null;
			
			// コースであることの確認
			ChipModel model = mapchip.GetModel();
			if (!model.Check(2048L)) {
				return;
			}
			
			// 道を登録
			lane.Add(mapchip);
			
			// nextを作成
			int[][] table = model.moveMapTable_[mapchip.GetFrame()]; // ルートの候補だから
			List<int[]> nextData = new List<int[]>();
			for (int i=0; i<4; ++i) {
				int[] dir = main.AppData.DIRECT1[i];
				int c = table[1 + dir[1]][1 + dir[0]];
				if (c == 1) {
					nextData.Add(new int[]{xi + dir[0], yi + dir[1]});
				}
			}
			
			// 行き先が無ければ終了
			if (nextData.Count == 0) {
				return;
			}

			// Branches run from last to first. Branches after the first get a copy of the lane and
			// of the grid, taken before the j = 0 branch consumes cells, while j = 0 continues on
			// the current lane and grid. A lane that reaches a dead end stays in the list.
			for (int j=nextData.Count-1; j>=0; --j) {
				int[] c = nextData[j];
				// j=0の場合は、今のtrafficLanesにコピーなしで追加して処理する
				if (j == 0) {
					MakeTrafficLane(trafficMap, c[0], c[1], trafficLanes, lane);
				} else {
					// j=1以上の場合は、分岐されているので、新しくコピーを作って、再帰処理を行う
					MapChip[][] _trafficMap = new MapChip[trafficMap.Length][];
					for (int m=0; m<_trafficMap.Length; ++m) {
						_trafficMap[m] = new MapChip[trafficMap[m].Length];
						Array.Copy(trafficMap[m], _trafficMap[m], _trafficMap[m].Length);
					}
					
					List<MapChip> newLane = new List<MapChip>(lane);
					trafficLanes.Add(newLane);
					
					MakeTrafficLane(_trafficMap, c[0], c[1], trafficLanes, newLane);
				}
			}
		}

		// -----------------------------------------------------------------
		// 見てる範囲の切り替え
		// -----------------------------------------------------------------
		public void UpdateViewRange() {
			// Uses the model-48 chips when any exist. A factory map without them uses the
			// model-224 boundary chips padded by one tile, otherwise the whole map.
			if (modelTable_[ 48 ] != null && 
				modelTable_[ 48 ].Count > 0) {
				int[] ary = GetViewRect(modelTable_[ 48 ].ToArray());
				viewX_ = ary[0];
				viewY_ = ary[1];
				viewW_ = ary[2];
				viewH_ = ary[3];
			} else if(isFactory_){
				int[] ary = GetViewRect(modelTable_[ 224 ].ToArray());
				viewX_ = ary[0] - STEP_X;
				viewY_ = ary[1] - STEP_Y;
				viewW_ = ary[2] + SIZE_W;
				viewH_ = ary[3] + STEP_X;
				
				// 建物が置かれていない時に広がるのを防ぐ処理
				for (int tt=0; tt<10; ++tt) {
					int minX = viewX_ - STEP_X;
					int minY = viewY_ - STEP_Y;
					int maxW = viewW_ + SIZE_W;
					int maxH = viewH_ + STEP_X;
					int[] location = GetCellLocation(minX, minY);
					if (!CheckDataRange(location[0], location[1])) {
						break;
					}
					location = GetCellLocation(minX, minY + maxH);
					if (!CheckDataRange(location[0], location[1])) {
						break;
					}
					location = GetCellLocation(minX + maxW, minY);
					if (!CheckDataRange(location[0], location[1])) {
						break;
					}
					location = GetCellLocation(minX + maxW, minY + maxH);
					if (!CheckDataRange(location[0], location[1])) {
						break;
					}
					viewX_ = minX;
					viewY_ = minY;
					viewW_ = maxW;
					viewH_ = maxH;
				}
			}else{
				// デフォルトはマップ全体
				int x = 0;
				// The whole-map rectangle runs from the first chips of the corner cells, with a
				// tile of margin on top; every corner cell needs at least one chip.
				int x2 = mapchips_[0].Length-1;
				int y = 0;
				int y2 = mapchips_.Length-1;
				int left = mapchips_[y2][x][0].GetDrawX();
				int right = mapchips_[y][x2][0].GetDrawX() + SIZE_W;
				int top = mapchips_[y][x][0].GetDrawY();
				int bottom = mapchips_[y2][x2][0].GetDrawY() + SIZE_H;
				viewX_ = left;
				viewY_ = top - SIZE_H;
				viewW_ = right - viewX_;
				viewH_ = bottom + SIZE_H - viewY_ - STEP_Y;
			}
		}
		
		// -----------------------------------------------------------------
		// 横の大きさ(横切り)取得
		// -----------------------------------------------------------------
		public int GetWidthNum() {
			// Width comes from row 0, so every row is expected to have that length.
			if (mapchips_.Length > 0) {
				return mapchips_[0].Length;
			}
			return 0;
		}

		// -----------------------------------------------------------------
		// 縦の大きさ(縦切り)取得
		// -----------------------------------------------------------------
		public int GetHeightNum() {
			 return mapchips_.Length;
		}

		// -----------------------------------------------------------------
		// ワールド -> サブ座標
		// -----------------------------------------------------------------
		public int[] GetCellLocation(int x, int y) {
			// Inverts the isometric projection. Adding 3000 and 1500 (100 steps each) keeps the
			// dividends positive before the division, and the 100 is removed afterwards. Example:
			// (0, 0) gives (0, 0); (90, 15) gives 3090 / 30 = 103, so (103 - 100) / 2 = 1, and
			// 1485 / 15 = 99, so -1 / 2 = 0, which makes (1, 0). The array returned is shared, so
			// callers must copy it before the next call.
			getCellLocation_tmp[0] =  (x + y * STEP_X / STEP_Y - STEP_X + 3000);
			getCellLocation_tmp[1] =  (y - x * STEP_Y / STEP_X + STEP_Y + 1500);
			getCellLocation_tmp[0] =  (getCellLocation_tmp[0] / STEP_X - 100) / 2;
			getCellLocation_tmp[1] =  (getCellLocation_tmp[1] / STEP_Y - 100) / 2;
			return getCellLocation_tmp;
		}
		private int[] getCellLocation_tmp = new int[2];

		// -----------------------------------------------------------------
		// 終了
		// -----------------------------------------------------------------
		public void Dispose() {
			
			// Disposes every chip and nulls every level of mapchips_, so the map cannot be used
			// again without a new load.
			for (int j=0; j<mapchips_.Length; j++) {
				for (int i=0; i<mapchips_[j].Length; i++) {
					if (mapchips_[j][i] == null) {
						continue;
					}
					for (int k=0; k<mapchips_[j][i].Length; k++){
						mapchips_[j][i][k].Dispose();
						mapchips_[j][i][k] = null;
					}
					mapchips_[j][i] = null;
				}
				mapchips_[j] = null;
			}
			
			if (modelTable_ != null) {
				for (int i=0; i<modelTable_.Length; i++) {
					if (modelTable_[i] == null) continue;
					for (int j=0; j<modelTable_[i].Count; j++) {
						modelTable_[i][j] = null;
					}
					modelTable_[i] = null;
				}
			}
			modelTable_ = null;
			
			if (buildings_ != null) {
				for(int i=0;i<buildings_.Size();i++){
					Building building =  (Building)buildings_.ElementAt(i);
					building.Dispose();
				}
				buildings_.RemoveAllElements();
			}
			if (updateBuildings_ != null) {
				updateBuildings_.RemoveAllElements();
			}
		}

		// -----------------------------------------------------------------
		// BSP配列作成
		// -----------------------------------------------------------------
		public void CreateBspList() {
			// For each cell, registers stack entries from index 0 up to and including the first
			// non-space chip. Entries below that chip stay out of the BSP.
			bspMap_ = new BspMap<MapChip>(SIZE_W, 45);
			for(int j=0; j<mapchips_.Length; j++) {
				for (int i=0; i<mapchips_[j].Length; i++){
					if (mapchips_[j][i] == null) {
						continue;
					}
					for (int d=0; d<mapchips_[j][i].Length; d++){
						MapChip mc = mapchips_[j][i][d];
						if (mc == null) {
							continue;
						}
						RegistBsp(mc);
						// スペースでないチップに当たったら終了
						if (!mc.CheckSpace()) {
							break;
						}
					}
				}
			}
		}
		
		// -----------------------------------------------------------------
		// 静的なBSPに登録
		// 
		// -----
		// 先頭スペースチップ以下の配置物とBSPの関連付けを行います。
		// 静的な変化があったMapChipは、反映しないと実際の判定に使われないのでご注意を。
		// -----
		// -----------------------------------------------------------------
		public void RegistBsp(MapChip mc) {
			if (mc == null) {
				return;
			}
			// Chips with flag 32768 and without flag 536870912 stay out of the BSP unless they are
			// under construction. UnregistBsp uses the same test, so registration and removal stay
			// paired.
			if (!mc.IsConstructing() && mc.Check(32768) && !mc.Check(536870912)) {
				return;
			}
			bspMap_.Add( mc );
		}
		
		// -----------------------------------------------------------------
		// 静的なBSPから外す
		// 
		// -----
		// 先頭スペースチップ以下の配置物とBSPの関連を解除します。
		// 静的な変化があったMapChipは、反映しないと実際の判定に使われないのでご注意を。
		// -----
		// -----------------------------------------------------------------
		public void UnregistBsp(MapChip mc) {
			if (mc == null) {
				return;
			}
			if (!mc.IsConstructing() && mc.Check(32768) && !mc.Check(536870912)) {
				return;
			}
			bspMap_.Remove( mc );
		}

		public int[] GetMapChipPosition(int xi, int yi){
			// Copies into a shared array that the next call overwrites.
			int[] iso = apdat_.GetIsometric(xi, yi);
			getMapChipPosition_tmp[0] = iso[0];
			getMapChipPosition_tmp[1] = iso[1];
			return getMapChipPosition_tmp;
		}
		private int[] getMapChipPosition_tmp = new int[2];
		
		// -----------------------------------------------------------------
		// 指定した座標のMapChipを返す
		// -----------------------------------------------------------------
		public MapChip GetMapChip(float x, float y, bool parent = true) {
			// For a factory map, returns the parent chip that anchors a multi-cell model covering
			// the point, if there is one. Otherwise it returns the cell's first chip, or null off
			// the grid.
			int[] location = GetCellLocation((int)x, (int)y);
			
			if (!CheckDataRange(location[0], location[1])) {
				return null;
			}
			
			MapChip[] mcs = mapchips_[location[1]][location[0]];
			MapChip parentTile = mcs[0];
			MapChip mapchip = null;
			if (parentTile != null && isFactory_) {
				mapchip = ((MapChipF)parentTile).GetParent();
			}
			if (mapchip != null) {
				return mapchip;
			}
			return parentTile;
		}

		// -----------------------------------------------------------------
		// 指定した座標のMapChipを返す
		// -----------------------------------------------------------------
		public MapChip[] GetMapChips(float x, float y) {
			int[] location = GetCellLocation((int)x, (int)y);
			
			if (!CheckDataRange(location[0], location[1])) {
				return null;
			}
			
			return mapchips_[location[1]][location[0]];
		}

		// -----------------------------------------------------------------
		// 指定した地点の地面タイルを返す
		// -----------------------------------------------------------------
		public MapChip GetGround(int xi, int yi) {
			if (!CheckDataRange(xi, yi)) {
				return null;
			}
			
			// The ground is the first non-space chip with flag 4. It is null off the grid or when
			// no chip matches.
			foreach (MapChip mapchip in mapchips_[yi][xi]) {
				if (mapchip != null && !mapchip.CheckSpace() && mapchip.Check(4)) {
					return mapchip;
				}
			}
			return null;
		}
		
		// -----------------------------------------------------------------
		// データ配列外チェック
		// -----------------------------------------------------------------
		public bool CheckDataRange(int x, int y) {
			if (y < 0 || mapchips_.Length <= y || x < 0 || mapchips_[y].Length <= x) {
				return false;
			}
			return true;
		}

		// -----------------------------------------------------------------
		// コースが逆かどうか
		// -----------------------------------------------------------------
		public bool CheckReverseCourse() {
			// Directions 0 and 1 count as reversed. CreateCource uses this to negate straight
			// normals.
			if (courseDirection_ == 1 || courseDirection_ == 0) {
				return true;
			}
			return false;
		}

		// -----------------------------------------------------------------
		// ファクトリー用建物インスタンスを返す
		// -----------------------------------------------------------------
		public Building GetFactoryChip() {
			// Needs Setup or UpdateModelTable to have filled the type tables and at least one
			// building of type 1.
			return modelTypeBuildings_[1][0];
		}

		// -----------------------------------------------------------------
		// 指定したチップのView幅、View高さ、x座標、y座標を返す
		// -----------------------------------------------------------------
		public int[] GetViewRect(params MapChip[] mcs) {
			// A chip's footprint extends toward smaller x and y from its cell, so its four corners
			// are (x, y), (x - w + 1, y), (x - w + 1, y - h + 1) and (x, y - h + 1): eight ints
			// per chip.
			int[] xy = new int[mcs.Length * 2 * 4]; // 8
			int width = 0;
			
			for (int i=0; i<mcs.Length; i++) {
				MapChip mc = mcs[i];
				ChipModel model = mc.GetModel();
				int x = mc.GetXi();
				int y = mc.GetYi();
				int w = model.GetWidthNum();
				int h = model.GetHeightNum();
				xy[width++] = x;
				xy[width++] = y;
				xy[width++] = x - w + 1;
				xy[width++] = y;
				xy[width++] = x - w + 1;
				xy[width++] = y - h + 1;
				xy[width++] = x;
				xy[width++] = y - h + 1;
			}
			
			return GetViewRect(xy);
		}

		// -----------------------------------------------------------------
		// 指定した座標のView幅、View高さ、x座標、y座標を返す
		// -----------------------------------------------------------------
		public int[] GetViewRect(params int[] coords) {
			// Reads coords as (x, y) pairs, so i moves forward twice per pass. Each pair's
			// isometric origin plus one tile size widens the box, and the result is {left, top,
			// width, height}.
			int left = int.MaxValue;
			int right = int.MinValue;
			int top = int.MaxValue;
			int bottom = int.MinValue;
			
			for (int i=0; i<coords.Length; ++i) {
				int[] xy = apdat_.GetIsometric(coords[i], coords[i + 1]);
				if (xy[0] < left) {
					left = xy[0];
				}
				if (xy[0] + SIZE_W > right) {
					right = xy[0] + SIZE_W;
				}
				if (xy[1] < top) {
					top = xy[1];
				}
				if (xy[1] + SIZE_H > bottom) {
					bottom = xy[1] + SIZE_H;
				}
				++i;
			}
			return new int[] { left, top, right - left, bottom - top };
		}

		// -----------------------------------------------------------------
		// 保存
		// -----------------------------------------------------------------
		public void Serialize(OutputStream os) {
			
			// WIDTH
			StreamUtil.WriteByte(os, (sbyte)GetWidthNum());
			
			// HEIGHT
			StreamUtil.WriteByte(os, (sbyte)GetHeightNum());

			// チップ
			for (int m=0; m<GetHeightNum(); m++) {
				// Writes width and height bytes, then for each cell a depth byte and each chip's
				// own record, then a short building count and each building. Every chip is cast to
				// MapChipF, so only factory maps can be saved.
				for (int n=0; n<GetWidthNum(); n++) {
					StreamUtil.WriteByte(os, (sbyte)mapchips_[m][n].Length);
					
					for (int i=0; i<mapchips_[m][n].Length; ++i){
						MapChipF mc = (MapChipF)mapchips_[m][n][i];
						mc.Serialize(os);
					}
				}
			}

			// 店舗数
			StreamUtil.WriteShort(os, (short)buildings_.Size());
			
			// 店舗情報を保存
			for(int i=0;i<buildings_.Size();++i){
				Building building = (Building)buildings_.ElementAt(i);
				building.Serialize(os);
			}
		}
		
		// -----------------------------------------------------------------
		// 現在のデータをファイルから指定した場所に読み込みする。
		// -----------------------------------------------------------------
		public void Deserialize(InputStream stream) {
			
			// Reads the width and height bytes but loops over the current grid size, so the map
			// must already have the saved dimensions. loading_ is set while chips and buildings
			// are rebuilt and cleared in finally.
			try{
				loading_ = true;
				
				buildings_ = new Vector();
				updateBuildings_ = new Vector();
				invalidBuildings_ = new Vector();
				
				// サイズの取得
				sbyte width = StreamUtil.ReadByte(stream);
				sbyte height = StreamUtil.ReadByte(stream);
				
				// 建物位置の取得
				for (int i=0; i < GetHeightNum(); i++) {
					for (int j=0; j < GetWidthNum(); j++) {
						// 置かれているチップの数を取得
						sbyte depth = StreamUtil.ReadByte(stream);
						// Each saved depth byte sets the new stack length, and every chip is
						// created as MapChipF at its layer and cell.
						mapchips_[i][j] = new MapChipF[depth];
						
						for (int k=0; k<mapchips_[i][j].Length; k++){
							MapChipF rmc = new MapChipF(this, k, j, i);
							rmc.Deserialize(stream);
							mapchips_[i][j][k] = rmc;
						}
					}
				}
				
				// Buildings are read with a null second argument. DeserializeFinal has to run
				// afterwards to complete them and set up the map.
				int buildingNum = StreamUtil.ReadShort(stream);
				
				for (int i=0; i < buildingNum; i++) {
					Building rb =new Building(this);
					rb.Deserialize(stream, null);
					
					buildings_.AddElement(rb);
				}
			}finally{
				loading_ = false;
			}
		}
		
		// -----------------------------------------------------------------
		// 現在のデータをファイルから指定した場所に読み込みする。
		// -----------------------------------------------------------------
		public void DeserializeFinal() {

			// Completes each building, then runs Setup with stage 0 and no reversal, which needs
			// stages_ from an earlier LoadMap.
			for (int i=0; i<buildings_.Size(); i++) {
				Building rb = (Building)buildings_.ElementAt(i);
				rb.DeserializeFinal(null);
			}
			
			Setup();
			
		}

		// -----------------------------------------------------------------
		// テーブルを作成
		// -----------------------------------------------------------------
		public void UpdateModelTable() {
			// Does nothing while loading_ is set. Callers rebuild the tables once the bulk load
			// finishes, as Setup does.
			if (loading_) return;
			
			// 建物テーブルの生成
			if (modelBuildings_ == null) {
				modelBuildings_ = new List<Building>[256];
			}
			
			for (int i=0; i < modelBuildings_.Length; i++) {
				if(modelBuildings_[i] == null) {
					modelBuildings_[i] = new List<Building>();
				} else {
					// Existing lists are cleared rather than replaced, so table sizes chosen by
					// Setup survive. Buildings whose model id is -1 are left out.
					modelBuildings_[i].Clear();
				}
			}
			for (int i=0; i < buildings_.Size(); i++) {
				Building rb = (Building)buildings_.ElementAt(i);
				int id = rb.model_.id_;
				if(id != -1){
					modelBuildings_[id].Add(rb);
				}
			}
			
			// 建物タイプテーブルの生成
			if (modelTypeBuildings_ == null) {
				modelTypeBuildings_ = new List<Building>[255];
			}
			
			for (int i=0; i < modelTypeBuildings_.Length; i++) {
				if (modelTypeBuildings_[i] == null) {
					modelTypeBuildings_[i] = new List<Building>();
				} else {
					modelTypeBuildings_[i].Clear();
				}
			}
			for (int i=0; i < buildings_.Size(); i++) {
				Building rb = (Building)buildings_.ElementAt(i);
				ChipModel model = rb.model_;
				if (model.type_ != -1) {
					modelTypeBuildings_[model.type_].Add(rb);
				}
			}
			
			// チップテーブルを作る
			if (modelTable_ == null) {
				modelTable_ = new List<MapChip>[500];
			}
			
			for (int i=0; i < modelTable_.Length; i++) {
				if (modelTable_[i] == null) {
					modelTable_[i] = new List<MapChip>();
				} else {
					modelTable_[i].Clear();
				}
			}
			for (int j=0; j < mapchips_.Length; j++) {
				if (mapchips_[j] == null) continue;
				for (int i=0; i < mapchips_[j].Length; i++) {
					if (mapchips_[j][i] == null) continue;
					for (int k=0; k < mapchips_[j][i].Length; k++) {
						if (mapchips_[j][i][k] == null) continue;
						int id = mapchips_[j][i][k].GetModelId();
						if (id != -1) {
							modelTable_[id].Add(mapchips_[j][i][k]);
						}
					}
				}
			}
			
			// Building tables changed, so the GetBuildings results cached under each flag are
			// dropped.
			ClearCache();
		}
		
		// -----------------------------------------------------------------
		// 建物を建設
		// -----------------------------------------------------------------
		public MapChipF Build(Building building, int xi, int yi) {
			// Re-places an existing building at (xi, yi) with its model and frame. Passing the
			// building makes the core overload move it and call ReplaceEnd instead of starting a
			// new one.
			return Build(building.model_.id_, xi, yi, null, true, building.frame_, building);
		}
		
		// -----------------------------------------------------------------
		// 建物を建設
		// -----------------------------------------------------------------
		public MapChipF Build(int buildId, int xi, int yi, ChipModel.Stock stock, bool skipConstruction) {
			// Uses the model's default frame_ as the frame.
			ChipModel model = null;
			int frame = 0;
			if (buildId != -1) {
				model = apdat_.chipModels_[buildId];
				frame = model.frame_;
			}
			return Build(buildId, xi, yi, stock, skipConstruction, frame);
		}
		
		// -----------------------------------------------------------------
		// 建物を建設
		// -----------------------------------------------------------------
		public MapChipF Build(int buildId, int xi, int yi, ChipModel.Stock stock, bool skipConstruction, int frame) {
			return Build(buildId, xi, yi, stock, skipConstruction, frame, null);
		}
		
		// -----------------------------------------------------------------
		// 建物を建設
		// -----------------------------------------------------------------
		MapChipF Build(int buildId, int xi, int yi, ChipModel.Stock stock, bool skipConstruction, int frame, Building building) {
			
			// 空のマスにチップを作る
			if (mapchips_[yi][xi] == null || mapchips_[yi][xi].Length <= 0 || mapchips_[yi][xi][0] == null) {
				// Places model buildId with its footprint ending at cell (xi, yi) and covering xi
				// - w + 1 .. xi and yi - h + 1 .. yi. Empty cells get a model-0 chip first. Space
				// models push an empty layer onto each footprint cell. Then the old footprint
				// leaves the BSP, a Building is created, moved or finished, or the land chip is
				// set, and the cells are re-registered and re-merged. Results rely on MapChipF, so
				// this is for factory maps.
				MapChipF mcf = (MapChipF)MakeChip(0, xi, yi);
				mapchips_[yi][xi] = new MapChip[] { mcf };
				mcf.SetModelId(0, 0);
			}
			
			ChipModel model = apdat_.chipModels_[buildId];
			bool replace = building != null;
			
			// 空き地を作る
			{
				int width = model.GetWidthNum();
				int height = model.GetHeightNum();
				for (int i=0; i<width; ++i) {
					for (int j=0; j<height; ++j) {
						int x = xi - i;
						int y = yi - j;
						if (mapchips_[y][x] == null || mapchips_[y][x].Length == 0) {
							mapchips_[y][x] = new MapChipF[] { new MapChipF(this, 0, x, y) };
							mapchips_[y][x][0].SetModelId(0, 0);
						}
					}
				}
			}
			
			// スペースのチップを作る
			if (model.CheckSpace(frame)) {
				int startX = xi;
				int startY = yi;
				int width = model.GetWidthNum();
				int height = model.GetHeightNum();
				bool[][] way = model.GetWayMap(frame);
				for (int j=0; j<width; j++) {
					for (int i=0; i<height; i++) {
						int x = startX - j;
						int y = startY - i;
						
						MapChip checker = null;
						if (mapchips_[y][x].Length > 0) {
							checker = mapchips_[y][x][0];
						}
						
						bool b = true;
						if (isFactory_ && j == 0 && i == 0) {
							for (int n=0; n<mapchips_[y][x].Length; n++) {
								if (mapchips_[y][x][n].GetModelId() == buildId && mapchips_[y][x][n].GetFrame() == frame) {
									b = false;
								}
							}
						}
						if (!b) {
							continue;
						}
						
						// With flag 4194304 an existing top chip whose model has edit_ 8 is
						// removed first. With flag 8192, model 222 is built on the cell when the
						// way map marks any side of it open, and an edit_ 8 chip is removed
						// otherwise. The way map has a one-cell border, hence the leading 1 in the
						// indices.
						if (checker != null) {
							if (model.Check(4194304L)) {
								if (checker.GetModel().edit_ == 8) {
									Destruct(checker, true, false);
								}
							} else if (model.Check(8192L)) {
								bool flag = false;
								for (int idx=0; idx<main.AppData.DIRECT1.Length; idx++) {
									int bwX = (1+width-1-j)+main.AppData.DIRECT1[idx][0];
									int bwY = (1+height-1-i)+main.AppData.DIRECT1[idx][1];
									if (way[bwY][bwX]) {
										flag = true;
									}
								}
								if (flag) {
									if (checker.GetModelId() != 222) {
										Build(222, x, y, null, true);
									}
								} else if (checker.GetModel().edit_ == 8) {
									Destruct(checker, true, false);
								}
							}
						}
						
						// 先頭に空きチップを追加
						MapChipF[] fmapchips = new MapChipF[mapchips_[y][x].Length + 1];
						Array.Copy(mapchips_[y][x], 0, fmapchips, 1, mapchips_[y][x].Length);
						fmapchips[0] = (MapChipF)MakeChip(0, x, y);
						fmapchips[0].SetModelId(0, 0);
						
						for (int d=0; d<fmapchips.Length; d++) {
							fmapchips[d].SetLayer(d);
						}
						mapchips_[y][x] = fmapchips;
					}
				}
			}
			
			// The cell's first chip knows the parent anchoring whatever model covers it now. That
			// parent's footprint is taken out of the BSP before anything changes.
			MapChipF mcf2 = (MapChipF)mapchips_[yi][xi][0];
			int sx = mcf2.GetParent().GetXi();
			int sy = mcf2.GetParent().GetYi();
			int baseX = 1;
			int baseY = 1;
			if (mcf2.GetModel() != null) {
				baseX = mcf2.GetModel().GetWidthNum();
				baseY = mcf2.GetModel().GetHeightNum();
			}
			
			// 静的なBSPから外す。
			if (!loading_ && update_) {
				for (int w=0; w<baseX; ++w) {
					for (int h=0; h<baseY; ++h) {
						UnregistBsp(mapchips_[sy-h][sx-w][0]);
					}
				}
			}
			
			// From here the size is the new model's, while sx and sy still hold the previous
			// parent's anchor for re-registration below.
			baseX = model.GetWidthNum();
			baseY = model.GetHeightNum();
			
			// 建設の場合
			if (model.Check(8L)) {
				if (building == null) {
					building = new Building(this, mcf2.GetXi(), mcf2.GetYi());
					
					// 名前(NPCの場合用)
					if (stock != null) {
						building.name_ = stock.Name;
					}
					building.SetModelId(model.id_, frame);
					
					// レベル(NPCの場合用)
					if (stock != null) {
						building.level_ = stock.Level;
					}
					
					// 日付(NPCの場合用)
					if (stock != null) {
						building.date_ = stock.Date;
					}
				} else {
					// 既存の建物を移動
					building.Move(this, mcf2.GetXi(), mcf2.GetYi());
				}
				// During loading the model tables are left alone, because UpdateModelTable
				// rebuilds them afterwards. Otherwise the building is added to both tables and the
				// flag cache is cleared.
				buildings_.AddElement(building);
				UpdateBuildingList(building);

				if (!loading_) {
					modelBuildings_[model.id_].Add(building);
					if (model.type_ != -1) {
						modelTypeBuildings_[model.type_].Add(building);
					}
					ClearCache();
				}
				
				int width3 = model.GetWidthNum();
				int height3 = model.GetHeightNum();
				
				// Row i and column j of the building's chip array map to cell (xi - (w - 1) + j,
				// yi - (h - 1) + i). A cell already tied to another building has that building
				// destructed first (dust shown, not kept).
				MapChipF[][] mapchips = JTool.MakeArray<MapChipF[][]>(height3, width3);
				for (int i=0; i<mapchips.Length; ++i) {
					for (int j=0; j<mapchips[i].Length; ++j) {
						int x = xi - (width3 - 1) + j;
						int y = yi - (height3 - 1) + i;
						// 空き地を作る
						if (mapchips_[y][x][0] == null) {
							MapChipF mcf = (MapChipF)MakeChip(0, x, y);
							mapchips_[y][x][0] = mcf;
							mcf.SetModelId(0, 0);
						}
						// 建物が置かれていた場合は、その土地に関連付けられている建物を削除
						else if (((MapChipF)mapchips_[y][x][0]).GetBuilding() != null) {
							Destruct((MapChipF)mapchips_[y][x][0], false, true, false);
						}
						MapChipF mcf3 = (MapChipF)mapchips_[y][x][0];
						mapchips[i][j] = mcf3;
						mcf3.SetBuilding(building);
					}
				}
				building.mapchips_ = mapchips;
				
				// A moved building updates route costs over its footprint and calls ReplaceEnd
				// unless loading. With skipConstruction or no build time it finishes at once;
				// otherwise a construction timer starts from the current milliseconds with no
				// progress.
				if (replace) {
					if (!this.loading_) {
						MapChip baseMapChip = building.mapchips_[0][0];
						UpdateNeighborRouteCost(baseMapChip.GetXi(), baseMapChip.GetYi(), width3, height3);
						building.ReplaceEnd();
					}
				} else if (skipConstruction || model.GetBuildTime() <= 0L) {
					building.BuildEnd(skipConstruction);
				} else {
					building.isConstruct_ = true;
					building.progressConstructTime_ = 0;
					building.lastConstructTime_ = AppData.GetTimeMillis();
					
					if (!this.loading_) {
						MapChip baseMapChip = building.mapchips_[0][0];
						UpdateNeighborRouteCost(baseMapChip.GetXi(), baseMapChip.GetYi(), width3, height3);
					}
				}
			}
			// 建物ではなく土地だった場合
			else {
				// Land models just change the cell's first chip and finish immediately.
				mcf2.SetModelId(model.id_, frame);
				mcf2.BuildEnd(true);
			}
			
			// 静的なBSPに再登録する。
			if (!this.loading_ && this.update_) {
				for (int w=0; w<baseX; ++w) {
					for (int h=0; h<baseY; ++h) {
						RegistBsp(mapchips_[sy-h][sx-w][0]);
					}
				}
			}
			
			// 建て始めの変化を周りに伝える(道路切り替えるかどうか)
			if (!loading_ && mcf2.IsConstructing()) {
				mcf2.ChangeNeighborChips();
			}
			
			int width4 = model.GetWidthNum();
			int height4 = model.GetHeightNum();
			
			// Every footprint cell is re-merged, which also re-merges its four neighbours. The
			// chip returned is the anchor cell's first chip.
			for (int i=0; i<width4; i++) {
				for (int j=0; j<height4; j++) {
					MergeAround(xi - i, yi - j);
				}
			}
			
			return (MapChipF)mapchips_[yi][xi][0];
		}

		// -----------------------------------------------------------------
		// 建物を撤去
		// -----------------------------------------------------------------
		public void Destruct(MapChip mc, bool notEmpty = false, bool dust = true, bool keep=false) {
			
			// Removes a chip. A MapChipF uses its parent's footprint: effects, BSP removal,
			// building or chip teardown, dropping the space layer, optional ground refill and BSP
			// re-registration. A plain race chip is taken out of its own stack instead. A null
			// chip does nothing.
			if (mc == null) {
				return;
			}

			if (mc is MapChipF) {
				MapChipF m3dmc = (MapChipF)mc;
				Building building = m3dmc.GetBuilding();
				ChipModel model = m3dmc.GetModel();
				int m3dframe = m3dmc.GetFrame();
				
				// 建物サイズ取る
				int width = model.GetWidthNum();
				int height = model.GetHeightNum();
				
				// 撤去開始座標
				int sx = m3dmc.GetParent().GetXi();
				int sy = m3dmc.GetParent().GetYi();
				
				// 撤去エフェクト
				if (dust && !mc.Check(2097152)) {
					for(int i=0;i<width;i++){
						for(int j=0; j<height; j++){
							MapChip mc2 = mapchips_[sy-j][sx-i][0];
							apdat_.AddEffectDestructBuild(mc2.GetDrawX(), mc2.GetDrawY());
						}
					}
				}
				
				// 静的なBSPから削除する。
				if (!loading_ && update_) {
					for (int w=0; w<width; ++w) {
						for (int h=0; h<height; ++h) {
							UnregistBsp(mapchips_[sy-h][sx-w][0]);
						}
					}
				}
				
				// 撤去
				if (building != null) {
					building.DestructEnd(keep);
				} else {
					m3dmc.DestructEnd();
				}
				
				// スペースの撤去を作る
				if (model.CheckSpace(m3dframe) || m3dmc.map_.mapchips_[m3dmc.GetYi()][m3dmc.GetXi()].Length > 1) {
					for (int i=0; i<width; i++) {
						for (int j=0; j<height; j++) {
							int x = sx-i;
							int y = sy-j;
							if (mapchips_[y][x].Length <= 0) continue;
							
							MapChipF[] mapchips = new MapChipF[mapchips_[y][x].Length-1];
							Array.Copy(mapchips_[y][x], 1, mapchips, 0, mapchips.Length);
							for (int k=0; k<mapchips.Length; k++) {
								mapchips[k].SetLayer(k);
							}
							mapchips_[y][x] = mapchips;
						}
					}
				}
				
				// 土地の生成
				if (model.Check(256L)) {
					ChipModel model2 = GetBaseGround();
					for(int i=0;i<width;i++){
						for(int j=0;j<height;j++){
							int x = sx-i;
							int y = sy-j;
							if(mapchips_[y][x].Length <= 0 || mapchips_[y][x][0].GetModelId () != model2.id_){
								int frame = model2.frame_;
								if (model2.randomFrames_.Length > 0) {
									int range = 100;
									int sum = 0;
									List<int[]> rfms = new List<int[]>();
									for (int k=0; k<model2.randomFrames_.Length; k++) {
										sum += range;
										rfms.Add(new int[]{ model2.randomFrames_[k], range });
										range /= 2;
									}
									int rnd = Util.Random(sum);
									sum = 0;
									for (int k=0; k<rfms.Count; k++) {
										sum += rfms[k][1];
										if (rnd < sum) {
											frame = rfms[k][0];
											break;
										}
									}
								}
								Build(model2.id_, x, y, null, true, frame);
							}
						}
					}
				}
				
				// 空白の生成
				if(notEmpty) {
					for(int i=0;i<width;i++){
						for(int j=0;j<height;j++){
							int x = sx-i;
							int y = sy-j;
							if(mapchips_[y][x].Length == 0){
								Build(GetBaseGround().id_, x, y, null, true);
							} else if(((MapChipF)mapchips_[y][x][0]).IsEmptyChip()){
								Build(GetBaseGround().id_, x, y, null, true);
							}
						}
					}
					UpdateNeighborRouteCost(sx-(width-1), sy-(height-1), width, height);
				}
				
				// 静的なBSPに再登録する。
				if (!loading_ && update_) {
					for (int w=0; w<width; ++w) {
						for (int h=0; h<height; ++h) {
							RegistBsp(mapchips_[sy-h][sx-w][0]);
						}
					}
				}
				
				if (!loading_) {
					ChangeMapChip();
				}
			}else{
				// In the race path the chip is taken out of its stack. If it was the only chip it
				// stays in place as model 0, so the cell never ends up empty.
				if(dust) {
					apdat_.AddEffectDestructSmoke(mc.GetDrawX(), mc.GetDrawY());
				}
				
				if (mc.mesh_ != null) {
					mc.mesh_.Delete();
					mc.mesh_ = null;
				}
				
				int x = mc.GetXi();
				int y = mc.GetYi();
				
				UnregistBsp(mc);
				
				Vector vec = new Vector();
				
				MapChip[] mcs = mapchips_[y][x];
				for (int i=0; i<mcs.Length; i++) {
					if (mc != mcs[i]) {
						vec.AddElement(mcs[i]);
					}
				}
				if (vec.Size() == 0) {
					mc.SetModelId(0, 0);
					RegistBsp(mc);
					vec.AddElement(mc);
				}
				mapchips_[y][x] = new MapChip[vec.Size()];
				for (int i=0; i<vec.Size(); i++) {
					mapchips_[y][x][i] = (MapChip)vec.ElementAt(i);
					mapchips_[y][x][i].SetLayer(i);
				}
				
				apdat_.frmRace_.ResetOffscreen();
			}
		}

		// -----------------------------------------------------------------
		// 全方向へのマス目コストマップを出力する
		// -----------------------------------------------------------------
		public RouteMap GetRouteMapDFS(bool isCar, int xi, int yi) {
			return GetRouteMapDFS(isCar, xi, yi, int.MaxValue);
		}

		// -----------------------------------------------------------------
		// 全方向へのマス目コストマップを出力する
		// -----------------------------------------------------------------
		public RouteMap GetRouteMapDFS(bool isCar, int xi, int yi, int max, RouteMap nodeMap = null) {
			// Floods outward from (xi, yi) one ring per pass over neighbourRouteCost_ table 0 for
			// cars or 2 for walkers. Each reached node gets its parent and cost = ring number *
			// ONE_STEP_COST, and flag bit 1 marks every node reached. Steps with a negative table
			// entry are not taken.
			int dir = isCar ? 0 : 2;
			int width = GetWidthNum();
			int height = GetHeightNum();
			
			// キャッシュにあったらそれで終わりぃ
			RouteCache cache = SearchRouteCache(isCar, xi, yi, max);
			if (cache != null) {
				return cache.map_;
			}
			
			if (nodeMap == null) {
				if (routeMap_ == null || routeMap_.Route.Length != height || routeMap_.Route[0].Length != width) {
					routeMap_ = new RouteMap(width, height, isCar);
				}
				nodeMap = routeMap_;
			}
			
			nodeMap.IsCar = isCar;
			
			// Node objects are created only once per RouteMap and then reset on every search.
			if (nodeMap.Route[0][0] == null) {
				for (int j=0; j<height; ++j) {
					for (int i=0; i<width; ++i) {
						nodeMap.Route[j][i] = new RouteNode(i, j);
					}
				}
			}
			
			// 初期化
			for (int y=0; y<height; ++y) {
				for (int x=0; x<width; ++x) {
					nodeMap.Route[y][x].fromX_ = -1;
					nodeMap.Route[y][x].cost_ = int.MaxValue;
					nodeMap.Route[y][x].flag_ = 0;
				}
			}
			
			// 検索開始地点
			nodeMap.Route[yi][xi].cost_ = 0;
			nodeMap.Route[yi][xi].flag_ |= 1;
			
			// マスへの判定
			int cost = 1;
			
			// スタートを作る
			routeQueueIndex_ = 0;
			routeQueue_[routeQueueIndex_] = nodeMap.Route[yi][xi];
			routeQueueSize_ = 1;
			// Each outer pass handles exactly the nodes queued by the previous pass, so cost
			// counts rings. Example: the start is 0, its neighbours 10, and theirs 20.
			while (routeQueueSize_ > 0) {
				int before = routeQueueSize_;
				for (int i=0; i<before; ++i) {
					// 1マスずつ進んでみる
					RouteNode node = routeQueue_[routeQueueIndex_];
					routeQueueIndex_ = (routeQueueIndex_ + 1) % routeQueue_.Length;
					routeQueueSize_ --;

					// 4方向
					for (int j=0; j<main.AppData.DIRECT1.Length; j++) {
						
						MapChipF m3dmc = (MapChipF)mapchips_[node.y_][node.x_][0];
						if (m3dmc == null) {
							continue;
						}
						int link = m3dmc.neighborRouteCost_[dir][j];
						if (link < 0) {
							continue;
						}
						
						int x = node.x_ + main.AppData.DIRECT1[j][0];
						int y = node.y_ + main.AppData.DIRECT1[j][1];
						
						RouteNode n = nodeMap.Route[y][x];
						
						// 既に解析済み
						if ( (n.flag_ & 1) != 0) {
							continue;
						}
						
						// 通られて無い場合に限る
						if (link != -1) {
							n.fromX_ = (sbyte)node.x_;
							n.fromY_ = (sbyte)node.y_;
							n.cost_ = cost * ONE_STEP_COST;
							n.flag_ |= 1;
							
							routeQueue_[(routeQueueIndex_ + routeQueueSize_) % routeQueue_.Length] = n;
							routeQueueSize_++;
						} else {
							n.flag_ |= 1;
						}
					}
				}
				cost++;
				// Stops once the ring count reaches max. Example: max 3 assigns costs 10 and 20
				// and then stops. The one-argument overload passes int.MaxValue, which leaves the
				// flood unlimited.
				if (cost >= max) {
					break;
				}
			}
			RegistRouteCache(nodeMap, xi, yi, max);
			return nodeMap;
		}

		// -----------------------------------------------------------------
		// ルートマップから指定の座標へのルート配列を返す
		// -----------------------------------------------------------------
		public RouteMap GetRouteMap(bool isCar, int xi, int yi) {
			return GetRouteMap(isCar, xi, yi, -1, -1, -1, false, null);
		}

		// -----------------------------------------------------------------
		// ルートマップから指定の座標へのルート配列を返す
		// -----------------------------------------------------------------
		public RouteMap GetRouteMap(bool isCar, int xi, int yi, int priorityDir) {
			return GetRouteMap(isCar, xi, yi, -1, -1, priorityDir, false, null);
		}

		// -----------------------------------------------------------------
		// ルートマップから指定の座標へのルート配列を返す
		// -----------------------------------------------------------------
		public RouteMap GetRouteMap(bool isCar, int xi1, int yi1, int xi2, int yi2) {
			return GetRouteMap(isCar, xi1, yi1, xi2, yi2, -1, false, null);
		}

		// -----------------------------------------------------------------
		// ルートマップから指定の座標へのルート配列を返す
		// -----------------------------------------------------------------
		public RouteMap GetRouteMap(bool isCar, int xi1, int yi1, int xi2, int yi2, bool force) {
			return GetRouteMap(isCar, xi1, yi1, xi2, yi2, -1, force, null);
		}

		// -----------------------------------------------------------------
		// ルートマップから指定の座標へのルート配列を返す
		// -----------------------------------------------------------------
		public RouteMap GetRouteMap(bool isCar, int xi1, int yi1, int xi2, int yi2, int priorityDir) {
			return GetRouteMap(isCar, xi1, yi1, xi2, yi2, priorityDir, false, null);
		}

		// -----------------------------------------------------------------
		// ルートマップから指定の座標へのルート配列を返す
		// (forceの場合、ゴールに着けなければ障害物を無視して再検索)
		// -----------------------------------------------------------------
		public RouteMap GetRouteMap(bool isCar, int xi1, int yi1, int xi2, int yi2, int priorityDir, bool force, int[] goal = null) {
			// When no goal array is given, a shared scratch array receives the goal and is
			// overwritten by later calls. With force set, a search that misses a given goal runs
			// again in C3TYPE_FORCE mode. The finally block restores the default mode even if a
			// search throws.
			if (goal == null) goal = getRouteMap_tmp;
			try{
				RouteMap rt = _getRouteMap(isCar, xi1, yi1, xi2, yi2, priorityDir, goal);
				if (force && xi2 != -1 && yi2 != -1 && goal[0] == -1) {
					c3Type_ = C3TYPE_FORCE;
					rt = _getRouteMap(isCar, xi1, yi1, xi2, yi2, priorityDir, goal);
				}
				return rt;
			}finally{
				c3Type_ = C3TYPE_DEFAULT;
			}
		}
		private int[] getRouteMap_tmp = new int[2];

		/// <summary>
		/// Best-first search from (xi1, yi1) over routeMap_. Nodes wait in the ring buffer sorted
		/// by hcost_, which is cost plus a Manhattan estimate. With a goal, the target is the ring
		/// of cells around the goal's parent footprint, corners excluded. The goal cell found is
		/// written into goal as {x, y} or {-1, -1}, and the parent links let callers trace the
		/// path.
		/// </summary>
		private RouteMap _getRouteMap(bool isCar, int xi1, int yi1, int xi2, int yi2, int priorityDir, int[] goal) {
			// キャッシュにあったらそれで終わりぃ
			RouteCache cache = SearchRouteCache(isCar, xi1, yi1, xi2, yi2, priorityDir, goal);
			if (cache != null) {
				return cache.map_;
			}
			
			// Table dir (0 cars, 2 walkers) tells whether a step is open. Table chk (1 or 3) gives
			// its cost and is the only one consulted in FORCE mode.
			int dir = isCar ? 0 : 2;
			int chk = isCar ? 1 : 3;
			int width = GetWidthNum();
			int height = GetHeightNum();
			
			if (routeMap_ == null || routeMap_.Route.Length != height || routeMap_.Route[0].Length != width) {
				routeMap_ = new RouteMap(width, height, isCar);
			}
			
			if (routeMap_.Route[0][0] == null) {
				for (int j=0; j<height; ++j) {
					for (int i=0; i<width; ++i) {
						routeMap_.Route[j][i] = new RouteNode(i, j);
					}
				}
			}
			
			// 初期化
			for (int j=0; j<height; ++j) {
				for (int i=0; i<width; ++i) {
					RouteNode rn = routeMap_.Route[j][i];
					rn.fromX_ = -1;
					rn.hcost_ = rn.cost_ = int.MaxValue;
					rn.flag_ = 0;
				}
			}
			
			routeMap_.IsCar = isCar;
			int wx = int.MaxValue;
			
			ChipModel model = null;
			// ゴールの範囲
			int mx = 0;
			int my = 0;
			int mw = 1;
			int mh = 1;
			
			// ゴール地点のチェック
			if (xi2 != -1) {
				MapChipF building = (MapChipF)mapchips_[yi2][xi2][0];
				if (building != null) {
					building = building.GetParent();
					
					routeMap_.Route[yi2][xi2].flag_ |= 4;
					mw = 3;
					mh = 3;
					// マルチサイズの建物
					if (building != null) {
						model = building.GetModel();
						mw = model.GetWidthNum() + 2;
						mh = model.GetHeightNum() + 2;
					}
					mx = building.GetXi() - (mw - 2);
					my = building.GetYi() - (mh - 2);
					// マルチサイズの建物は四角にして、コストを求める
					for (int j=0; j<mh; j++) {
						for (int i=0; i<mw; i++) {
							// 四隅は含めない
							if ((j == 0 || j == mh-1) && (i == 0 || i == mw-1)) {
								continue;
							}
							int x = mx + i;
							int y = my + j;
							if (y < 0 || routeMap_.Route.Length <= y || x < 0 || routeMap_.Route[y].Length <= x) {
								continue;
							}
							if (1 <= j && j <= mh-2 && 1 <= i && i <= mw-2) {
								// 建物の内側
								routeMap_.Route[y][x].flag_ |= 4;
							}
							// ゴールにあたる場所を追加
							else {
								// Each edge cell looks at the cell one DIRECT1 step in the
								// opposite direction and reads its cost for moving in direction
								// direct. Edge cells whose cost is negative are not marked as goal
								// cells.
								int select = dir;
								if (c3Type_ == C3TYPE_FORCE) {
									select = chk;
								}
								int direct = -1;
								if (i == 0) {
									// 左
									direct = 3;
								} else if (i == mw-1) {
									// 右
									direct = 1;
								} else if (j == 0) {
									// 上
									direct = 0;
								} else {
									// 下
									direct = 2;
								}
								MapChipF neighbor = (MapChipF)mapchips_[y + main.AppData.DIRECT1[(direct + 2) % 4][1]][x + main.AppData.DIRECT1[(direct + 2) % 4][0]][0];
								short cost = neighbor.neighborRouteCost_[select][direct];
								if (cost >= 0 && neighbor != null) {
									routeMap_.Route[y][x].flag_ |= 4;
									// An entry the blocking table allows costs 0. wx keeps the
									// cheapest entry, or 0 when none was found, and is later
									// subtracted from goal costs.
									if (neighbor.neighborRouteCost_[dir][direct] >= 0) {
										// 障害物が無い場合はコストなし
										cost = 0;
									}
									if (cost < wx) {
										wx = cost;
									}
								}
							}
						}
					}
					if (wx == int.MaxValue) {
						wx = 0;
					}
				}
			}
			
			// ここからルート検索を開始
			routeMap_.Route[yi1][xi1].cost_ = 0;
			routeMap_.Route[yi1][xi1].hcost_ = 0;
			
			// スタートを作る
			routeQueueIndex_ = 0;
			routeQueue_[routeQueueIndex_] = routeMap_.Route[yi1][xi1];
			routeQueueSize_ = 1;
			bool foundGoal = false;
			int gTmp = int.MaxValue;
			RouteNode record = null;
			// A start cell already inside the goal area becomes the first goal candidate, with its
			// entry cost added when it lies on the edge.
			if ((routeMap_.Route[yi1][xi1].flag_ & 4) != 0) {
				// スタート地点がゴール地点と被った場合
				RouteNode node = routeMap_.Route[yi1][xi1];
				int tmpcost = 0;
				if (node.x_ == mx || node.x_ == mx + mw - 1 || node.y_ == my || node.y_ == my + mh - 1) {
					int direct = 0;
					if (node.x_ == mx) {
						// 左
						direct = 1;
					} else if (node.y_ == my) {
						// 上
						direct = 2;
					} else if (node.x_ == mx + mw - 1) {
						// 右
						direct = 3;
					}
					int select = dir;
					if (c3Type_ == C3TYPE_FORCE) {
						select = chk;
					}
					MapChipF m3dmc = (MapChipF)mapchips_[node.y_ + main.AppData.DIRECT1[direct][1]][node.x_ + main.AppData.DIRECT1[direct][0]][0];
					if (m3dmc != null && m3dmc.neighborRouteCost_[dir][(direct + 2) % 4] < 0) {
						tmpcost = m3dmc.neighborRouteCost_[select][(direct + 2) % 4] - wx;
					}
				}
				gTmp = tmpcost + node.cost_;
				record = node;
			}
			
			while (routeQueueSize_ > 0) {
				// コストの低い人から取り出してみる
				RouteNode node = routeQueue_[routeQueueIndex_];
				routeQueueIndex_ = (routeQueueIndex_ + 1) % routeQueue_.Length;
				routeQueueSize_--;
				
				// キュー内にないぜ
				node.flag_ &= ~2;
				// 解析完了
				node.flag_ |= 1;
				
				// Reaching a node that still has the maximum cost means no reachable nodes remain.
				if (node.cost_ == int.MaxValue) {
					// スタートからたどり着けないだから、不可能だわ。
					break;
				}
				
				if ((node.flag_ & 4) != 0) {
					foundGoal = true;
				}
				
				// すでにゴールにたどり着いて、これ以上短くならないと分かった時
				if (gTmp <= node.cost_ && foundGoal) {
					break;
				}
				
				// ４方向
				for (int i=0; i<main.AppData.DIRECT3.Length; i++) {
					MapChipF m3dmc = (MapChipF)mapchips_[node.y_][node.x_][0];
					if (m3dmc == null) {
						continue;
					}
					
					// マスの接触判定
					int linkBase = m3dmc.neighborRouteCost_[dir][main.AppData.DIRECT3_DIR[i]];
					// In DEFAULT mode a step the blocking table rejects is skipped. In FORCE mode
					// it is still taken at the cost table's price, as long as that price is not
					// negative.
					if (linkBase < 0 && c3Type_ == C3TYPE_DEFAULT) {
						continue;
					}

					// コスト用
					int link = m3dmc.neighborRouteCost_[chk][main.AppData.DIRECT3_DIR[i]];
					if (link < 0) {
						continue;
					}

					// 相手先のタイルの座標
					int x = node.x_ + main.AppData.DIRECT3[i][0];
					int y = node.y_ + main.AppData.DIRECT3[i][1];
					
					// 今のマスの向きと方向が違った場合 costを+1増やす
					if (node.fromX_ != -1) {
						if ((x - node.x_ != node.x_ - node.fromX_) || (y - node.y_ != node.y_ - node.fromY_)) {
							link++;
						}
					}
					// スタート地点での方向制限
					else if (priorityDir != -1 && main.AppData.DIRECT3_DIR[i] != priorityDir) {
						link++;
					}

					// 直線距離
					int cost = node.cost_ + link;
					int hcost = 0;
					if (xi2 != -1) {
						int xxx = x - xi2;
						if (xxx < 0) {
							xxx = -xxx;
						}
						int yyy = y - yi2;
						if (yyy < 0) {
							yyy = -yyy;
						}
						// The estimate is 30 per Manhattan cell to the goal. Example: from (2, 3)
						// to (5, 7) it is 7 * 30 = 210.
						hcost = (xxx+yyy) * (ONE_STEP_COST*3);
					}

					RouteNode n = routeMap_.Route[y][x];
					// A node is updated when the new cost plus estimate is at most the stored
					// value, so ties also replace the parent.
					if (cost+hcost <= n.hcost_) {
						// 現在のマスの更新
						n.fromX_ = (sbyte)node.x_;
						n.fromY_ = (sbyte)node.y_;
						n.cost_ = cost;
						n.hcost_ = cost+hcost;
						
						// ゴール地点だった場合
						if ( (n.flag_ & 4) != 0) {
							// A goal cell on the edge whose facing cell is blocked for dir adds
							// that cell's cost from table select, minus wx. The cheapest total
							// becomes the recorded goal.
							int gTmp2 = 0;
							if (n.x_ == mx || n.x_ == mx + mw - 1 || n.y_ == my || n.y_ == my + mh - 1) {
								int direct = 0;
								if (n.x_ == mx) {
									// 左
									direct = 1;
								} else if (n.y_ == my) {
									// 上
									direct = 2;
								} else if (n.x_ == mx + mw - 1) {
									// 右
									direct = 3;
								}
								
								int select = dir;
								if (c3Type_ == C3TYPE_FORCE) {
									select = chk;
								}
								
								MapChipF bb = (MapChipF)mapchips_[n.y_ + main.AppData.DIRECT1[direct][1]][n.x_ + main.AppData.DIRECT1[direct][0]][0];
								if (bb != null && bb.neighborRouteCost_[dir][(direct + 2) % 4] < 0) {
									gTmp2 = bb.neighborRouteCost_[select][(direct + 2) % 4] - wx;
								}
							}
							gTmp2 += n.cost_;
							if (gTmp2 < gTmp) {
								gTmp = gTmp2;
								record = n;
							}
						}
						
						// A node not yet queued is inserted by shifting later entries with a
						// larger hcost_ back one slot, which keeps the buffer sorted and places it
						// after equal entries.
						if ( (n.flag_ & 2) == 0) {
							// キューに入れる
							int i2;
							for (i2=routeQueueSize_-1; i2>=0; i2--) {
								RouteNode cruise = routeQueue_[(routeQueueIndex_ + i2) % routeQueue_.Length];
								if (n.hcost_ >= cruise.hcost_) {
									break;
								}
								routeQueue_[(routeQueueIndex_ + i2 + 1) % routeQueue_.Length] = cruise;
							}
							routeQueue_[(routeQueueIndex_ + i2 + 1) % routeQueue_.Length] = n;
							routeQueueSize_++;
							n.flag_ |= 2;
						} else {
							// キュー内の位置を並べ替える
							int i2;
							for (i2=0; i2<routeQueueSize_; i2++) {
								RouteNode cruise = routeQueue_[(routeQueueIndex_ + i2) % routeQueue_.Length];
								if (n.hcost_ <= cruise.hcost_) {
									break;
								}
							}
							int start = i2;
							for (; i2<routeQueueSize_; i2++) {
								RouteNode cruise = routeQueue_[(routeQueueIndex_ + i2) % routeQueue_.Length];
								if (n == cruise) {
									break;
								}
							}
							for (int j=i2-1; j>=start; j--) {
								routeQueue_[(routeQueueIndex_ + j + 1) % routeQueue_.Length] = routeQueue_[(routeQueueIndex_ + j) % routeQueue_.Length];
							}
							routeQueue_[(routeQueueIndex_ + start) % routeQueue_.Length] = n;
						}
					}
				}
			}
			
			// The reached goal cell is flagged 8 and written into goal. goal stays {-1, -1} when
			// no goal was recorded.
			goal[0] = goal[1] = -1;
			// ゴールにたどり着けた場合
			if (record != null) {
				record.flag_ |= 8;
				goal[0] = record.x_;
				goal[1] = record.y_;
			}
			
			RegistRouteCache(routeMap_, xi1, yi1, xi2, yi2, priorityDir, goal);
			return routeMap_;
		}

		// -----------------------------------------------------------------
		// 指定タイプの建物のテーブルを返す
		// -----------------------------------------------------------------
		public Building[] GetBuildings(int flag) {
			// A cached flag returns the same copy array every time, refilled from the master
			// first, so changes a caller made are undone by the next call.
			int size = cache_.Size();
			for (int i=0; i<size; ++i) {
				object[] vs = (object[])cache_.ElementAt(i);
				if (((JInteger)vs[0]).IntValue() == flag) {
					// あった
					Building[] bld = (Building[])vs[1];
					Building[] tld = (Building[])vs[2];
					JSystem.Arraycopy(bld, 0, tld, 0, bld.Length);
					return tld;
				}
			}
			
			List<Building> list = new List<Building>();
			
			// Collects the buildings of every model that has the flag, in model id order.
			for (int i=0; i<apdat_.chipModels_.Length; ++i) {
				ChipModel tm = apdat_.chipModels_[i];
				if (tm == null || !tm.Check(flag)) {
					continue;
				}
				
				for (int j=0; j<modelBuildings_[i].Count; ++j) {
					list.Add(modelBuildings_[i][j]);
				}
			}
			
			// 呼び出し側で書き換えられても元データが変わらないように
			Building[] building = list.ToArray();
			Building[] building2 = new Building[building.Length];
			JSystem.Arraycopy(building, 0, building2, 0, building.Length);
			
			// キャッシュへ登録
			cache_.AddElement(new object[] { new JInteger(flag), building, building2 });
			
			return building2;
		}
		
		// -----------------------------------------------------------------
		// 指定タイプの建物のテーブルを返す
		// (毎回生成でスキャンする処理を簡略化したのでキャッシュは作らない)
		// -----------------------------------------------------------------
		public Building[] GetTypeBuildings(int type) {
			// Creates a new array on every call.
			return modelTypeBuildings_[ type ].ToArray();
		}

		// -----------------------------------------------------------------
		// キャッシュをクリア
		// -----------------------------------------------------------------
		public void ClearCache() {
			cache_.RemoveAllElements();
		}

		// -----------------------------------------------------------------
		// 画面上の座標から建物を取得する
		// -----------------------------------------------------------------
		public Building GetBuilding(float x, float y) {
			
			// The cast needs a factory map. The building is the one tied to the parent chip under
			// the point, and the result is null off the grid.
			MapChipF mc3d = (MapChipF)GetMapChip(x, y);
			
			// 建物取る
			if (mc3d != null) {
				return mc3d.GetBuilding();
			}
			
			return null;
		}

		// -----------------------------------------------------------------
		// 全部のチップの隣り操作！
		// -----------------------------------------------------------------
		public void UpdateNeighborChips() {
			
			// Only factory chips carry neighbour data, so race maps skip this.
			if (!isFactory_) {
				return;
			}
			
			for (int j=0; j<mapchips_.Length; j++) {
				for (int i=0; i<mapchips_[j].Length; i++) {
					if (mapchips_[j][i].Length > 0 && mapchips_[j][i][0] != null) {
						((MapChipF)mapchips_[j][i][0]).UpdateNeighborChips();
					}
				}
			}
		}
		
		// -----------------------------------------------------------------
		// 全部のチップの隣りのルートコスト操作！
		// -----------------------------------------------------------------
		public void UpdateNeighborRouteCost() {
			
			if (!isFactory_) {
				return;
			}
			
			for (int j=0; j<mapchips_.Length; j++) {
				for (int i=0; i<mapchips_[j].Length; i++) {
					if (mapchips_[j][i].Length > 0 && mapchips_[j][i][0] != null) {
						((MapChipF)mapchips_[j][i][0]).UpdateNeighborRouteCost();
					}
				}
			}
		}
		
		// -----------------------------------------------------------------
		// マップチップ変更の反映
		// -----------------------------------------------------------------
		public void ChangeMapChip() {
			apdat_.frmGame_.ResetOffscreen();
		}

		// -----------------------------------------------------------------
		// 指定した領域だけリンク解析
		// -----------------------------------------------------------------
		public void UpdateNeighborRouteCost(int x, int y, int w, int h) {
			// Widens the area by one cell on every side and skips that ring's four corners.
			// Example: x 5, y 5, w 2, h 1 covers x 4..7 and y 4..6, which is 12 cells minus 4
			// corners, leaving 8.
			x--;
			y--;
			w += 2;
			h += 2;
			for (int j=y; j<y+h; j++) {
				for (int i=x; i<x+w; i++) {
					if (j < 0 || mapchips_.Length <= j || i < 0 || mapchips_[j].Length <= i) {
						continue;
					}
					if ((j == y || j == y+h-1) && (i == x || i == x+w-1)) {
						continue;
					}
					if (mapchips_[j][i].Length > 0 && mapchips_[j][i][0] != null) {
						((MapChipF)mapchips_[j][i][0]).UpdateNeighborRouteCost();
					}
				}
			}
		}

		public sbyte[] ConvertToCache(RouteMap routeMap) {
			// Two sbytes per cell in row-major order: the parent direction (0 above, 2 below, 3
			// left, 1 right, -1 none), then the cost in steps clamped to 127, or -128 when
			// unreachable. Example: cost 250 is stored as 25.
			sbyte[] cache = new sbyte[routeMap.Route.Length * routeMap.Route[0].Length * 2];
			int offset = 0;
			for (int j=0; j<routeMap.Route.Length; ++j) {
				for (int i=0; i<routeMap.Route[j].Length; ++i) {
					RouteNode route = routeMap.Route[j][i];
					sbyte dir = -1;
					if (route.fromY_ == j - 1) {
						dir = 0;
					} else if (route.fromY_ == j + 1) {
						dir = 2;
					} else if (route.fromX_ == i - 1) {
						dir = 3;
					} else if (route.fromX_ == i + 1) {
						dir = 1;
					}
					sbyte cost = -128;
					if (route.cost_ < int.MaxValue) {
						cost = (sbyte)main.AppData.ClampMax(route.cost_ / ONE_STEP_COST, 127);
					}
					cache[offset++] = dir;
					cache[offset++] = cost;
				}
			}
			return cache;
		}

		/// <summary>
		/// Reads the two bytes per cell in the order direction then cost, as ConvertToCache
		/// writes them. Cells with no parent get fromX_/fromY_ = -1. flag_ is always
		/// set to 2.
		/// </summary>
		public void ConvertFromCache(sbyte[] cache) {
			// Decodes into routeMap_, so that map must already exist at the cached size. Costs
			// come back as steps * 10, so any cost clamped at 127 steps returns as 1270.
			int offset = 0;
			for (int j=0; j<routeMap_.Route.Length; ++j) {
				for (int i=0; i<routeMap_.Route[j].Length; ++i) {
					RouteNode route = routeMap_.Route[j][i];
					sbyte c = cache[offset + 1];
					route.cost_ = int.MaxValue;
					if (c != -128) {
						route.cost_ = c * ONE_STEP_COST;
					}
					route.fromX_ = (sbyte)i;
					route.fromY_ = (sbyte)j;
					route.flag_ = 2;
					sbyte dir = cache[offset];
					offset += 2;
					if (dir == 0) {
						route.fromY_--;
					} else if (dir == 1) {
						route.fromX_++;
					} else if (dir == 2) {
						route.fromY_++;
					} else if (dir == 3) {
						route.fromX_--;
					} else {
						route.fromX_ = route.fromY_ = -1;
					}
				}
			}
		}

		// -----------------------------------------------------------------
		// 移動可能建物リストへ
		// -----------------------------------------------------------------
		public void UpdateBuildingList(Building b) {
			// Adds the building when it can now update, and removes it when it cannot. Nothing
			// changes when its state already matches the list.
			int index = updateBuildings_.IndexOf(b);
			if (index == -1) {
				if (b.IsUpdatePossible()){
					updateBuildings_.AddElement(b);
				}
			} else {
				if (!b.IsUpdatePossible()){
					updateBuildings_.RemoveElementAt(index);
				}
			}
		}
		
		// -----------------------------------------------------------------
		// チップ生成
		// -----------------------------------------------------------------
		public MapChip MakeChip() {
			return MakeChip(0, 0, 0);
		}
		
		public MapChip MakeChip(int layer, int xi, int yi) {
			// Factory maps need MapChipF, because Build, Destruct and the route code cast the
			// chips they read.
			if (isFactory_) {
				return new MapChipF(this, layer, xi, yi);
			}
			return new MapChip(this, layer, xi, yi);
		}

		// -----------------------------------------------------------------
		// ロット情報を作成
		// -----------------------------------------------------------------
		public void UpdateLot() {
			// 初期化
			lot_ = new int[4];
			// The initial values are the swapped map extremes. On race maps, or without corner
			// chips, the lot becomes {W - 1, H - 1, 2 - W, 2 - H}. Frame 5 of model 224 sets left
			// and top one cell inward, and frame 8 sets right and bottom. Example: corners at (3,
			// 4) and (12, 15) give {4, 5, 8, 10}.
			int maxXi = GetWidthNum()-1;
			int minYi = GetHeightNum()-1;
			int minXi = 0;
			int maxYi = 0;
			if (isFactory_) {
				for (int yi=0; yi<mapchips_.Length; ++yi) {
					for (int xi=0; xi<mapchips_[yi].Length; ++xi) {
						for (int d=0; d<mapchips_[yi][xi].Length; ++d) {
							if (mapchips_[yi][xi][d] == null) {
								continue;
							}
							ChipModel model = mapchips_[yi][xi][d].GetModel();
							// 左上角
							if (model.id_ == 224 && mapchips_[yi][xi][d].GetFrame() == 5) {
								maxXi = xi+1;
								minYi = yi+1;
							}
							// 右下角
							if (model.id_ == 224 && mapchips_[yi][xi][d].GetFrame() == 8) {
								minXi = xi-1;
								maxYi = yi-1;
							}
						}
					}
				}
			}
			lot_[0] = maxXi;
			lot_[1] = minYi;
			lot_[2] = minXi-maxXi+1;
			lot_[3] = maxYi-minYi+1;
			
			// 空き地情報を作る
			if (isFactory_) {
				// Open ground is the full lot width from the top row down to two rows above the
				// factory building's first chip, plus the columns from two right of the building's
				// own chip to the lot's right edge over the full height.
				Building building = GetFactoryChip();
				minYi = building.mapchips_[0][0].GetYi()-2;
				minXi = building.mapchip_.GetXi()+2;
				lotMap_ = JTool.MakeArray<bool[][]>(GetHeightNum(), GetWidthNum());
				for (int yi=lot_[1]; yi<=minYi; ++yi) {
					for (int xi=lot_[0]; xi<lot_[0]+lot_[2]; ++xi) {
						lotMap_[yi][xi] = true;
					}
				}
				for (int xi=minXi; xi<lot_[0]+lot_[2]; ++xi) {
					for (int yi=lot_[1]; yi<lot_[1]+lot_[3]; ++yi) {
						lotMap_[yi][xi] = true;
					}
				}
			}
			
			UpdateViewRange();
		}

		// -----------------------------------------------------------------
		// ロット情報を計算
		// -----------------------------------------------------------------
		public int[] CalcLot() {
			// Same corner scan as UpdateLot, but it returns a new array and leaves lot_ alone.
			// Race maps get null.
			if (!isFactory_) {
				return null;
			}
			int maxXi = GetWidthNum()-1;
			int minYi = GetHeightNum()-1;
			int minXi = 0;
			int maxYi = 0;
			for (int yi=0; yi<mapchips_.Length; ++yi) {
				for (int xi=0; xi<mapchips_[yi].Length; ++xi) {
					for (int d=0; d<mapchips_[yi][xi].Length; ++d) {
						if (mapchips_[yi][xi][d] == null) {
							continue;
						}
						ChipModel model = mapchips_[yi][xi][d].GetModel();
						// 左上角
						if (model.id_ == 224 && mapchips_[yi][xi][d].GetFrame() == 5) {
							maxXi = xi+1;
							minYi = yi+1;
						}
						// 右下角
						if (model.id_ == 224 && mapchips_[yi][xi][d].GetFrame() == 8) {
							minXi = xi-1;
							maxYi = yi-1;
						}
					}
				}
			}
			int[] lot = new int[4];
			lot[0] = maxXi;
			lot[1] = minYi;
			lot[2] = minXi-maxXi+1;
			lot[3] = maxYi-minYi+1;
			return lot;
		}

		// -----------------------------------------------------------------
		// 連続した空き地を取得
		// -----------------------------------------------------------------
		private void GetContinuousLot(int xi, int yi, bool[][] lotMap, List<int[]> points) {
			// データ配列外か、空き地でなければ終了
			if (!CheckDataRange(xi, yi) || !lotMap[yi][xi]) {
				return;
			}
			points.Add(new int[] { xi, yi });
			lotMap[yi][xi] = false;
			for (int i=0; i<4; ++i) {
				int xc = xi + main.AppData.DIRECT1[i][0];
				int yc = yi + main.AppData.DIRECT1[i][1];
				
				GetContinuousLot(xc, yc, lotMap, points);
			}
		}

		// -----------------------------------------------------------------
		// 指定した座標がロット上かチェックする
		// -----------------------------------------------------------------
		public bool CheckLot(int xi, int yi) {
			// Half-open test: the left and top edges are inside, right and bottom are not.
			return (lot_[0] <= xi && xi < lot_[0] + lot_[2] &&
				lot_[1] <= yi && yi < lot_[1] + lot_[3]);
		}

		// -----------------------------------------------------------------
		// 指定した座標が空き地かチェックする
		// -----------------------------------------------------------------
		public bool CheckSpace(int xi, int yi) {
			// Needs a factory map whose lotMap_ was built by UpdateLot.
			return (CheckDataRange(xi, yi) && lotMap_[yi][xi]);
		}

		private RouteCache SearchRouteCache(bool isCar, int xi, int yi, int max) {
			return null;
		}

		private RouteCache SearchRouteCache(bool isCar, int xi1, int yi1, int xi2, int yi2, int priorityDir, int[] goal) {
			return null;
		}

		private void RegistRouteCache(RouteMap map, int xi, int yi, int max) {
		}

		private void RegistRouteCache(RouteMap map, int xi1, int yi1, int xi2, int yi2, int priorityDir, int[] goal) {
		}

		// -----------------------------------------------------------------
		// モデルのバリエーションフレームを決定
		// -----------------------------------------------------------------
		public int GetMergeFrame(int xi, int yi, int modelId){
			// Passes the model's own frame_ as the fallback, or -1 when it has none.
			int defaultFrame = -1;
			if (apdat_.chipModels_[modelId].frame_ != -1) {
				defaultFrame = apdat_.chipModels_[modelId].frame_;
			}
			return GetMergeFrame(xi, yi, modelId, defaultFrame);
		}
		
		// -----------------------------------------------------------------
		// モデルのバリエーションフレームを決定
		// -----------------------------------------------------------------
		private static bool[][] getMergeFrame_tmp = JTool.MakeArray<bool[][]>(3, 3);
		/// <summary>
		/// Picks a frame for model modelId at (xi, yi) from its neighbours. It returns 0 when the
		/// model is not in the stack before the first non-space chip, and defaultFrame for models
		/// without flag 32. For edit_ 8 models it returns the 4-neighbour pattern, after both this
		/// cell's and each neighbour's way map confirm the link. Uses a static 3 by 3 scratch array
		/// shared by all maps.
		/// </summary>
		public int GetMergeFrame(int xi, int yi, int modelId, int defaultFrame) {
			MapChip[][][] map = this.mapchips_;
			MapChipF found = null;

			// 一番後ろの自分を検索
			for (int i=0; i<map[yi][xi].Length; i++) {
				if (map[yi][xi][i] == null) {
					continue;
				}
				if (modelId == map[yi][xi][i].GetModelId()) {
					found = (MapChipF)map[yi][xi][i];
					break;
				}
				if (!map[yi][xi][i].CheckSpace()) {
					break;
				}
			}

			// 見つからなければ0
			if (found == null) {
				return 0;
			}
			
			ChipModel model = apdat_.chipModels_[modelId];
			// mergeじゃなければデフォルトのフレームを返す
			if (!model.Check(32L)) {
				return defaultFrame;
			}
			
			// 周りのタイルチェック
			bool[][] exist = getMergeFrame_tmp;
			// A neighbour counts when a chip in its stack, before the first non-space chip, has
			// the same edit_ or an editLink_ equal to this model's edit_. Cells off the grid count
			// as absent.
			for (int j=0; j<exist.Length; ++j) {
				for (int i=0; i<exist[j].Length; ++i) {
					exist[j][i] = false;
					
					int tmpX = xi-1+i;
					int tmpY = yi-1+j;
					if (!CheckDataRange(tmpX, tmpY) || map[tmpY][tmpX] == null) {
						continue;
					}
					
					// 一番後ろの自分を検索
					foreach (MapChip mapchip in map[tmpY][tmpX]) {
						if (mapchip == null) {
							continue;
						}
						ChipModel subModel = mapchip.GetModel();
						if (subModel == null) {
							continue;
						}
						if (subModel.edit_ == model.edit_ || subModel.editLink_ == model.edit_) {
							exist[j][i] = true;
							break;
						}
						if (!mapchip.CheckSpace()) {
							break;
						}
					}
				}
			}

			// 道は、隣の建物の出入口とも繋げる
			if (model.edit_ == 8) {
				// 334のチップがある場合は繋げない
				for (int i=0; i<map[yi][xi].Length; i++) {
					// A model-334 chip in the cell fixes the frame at 16, with no linking.
					if (map[yi][xi][i] != null && map[yi][xi][i].GetModelId() == 334) {
						return 16;
					}
				}
				for (int j=0; j<main.AppData.DIRECT1.Length; ++j) {
					int[] dir1 = main.AppData.DIRECT1[j];
					int tmpX = xi+dir1[0];
					int tmpY = yi+dir1[1];
					if (!CheckDataRange(tmpX, tmpY)) {
						continue;
					}
					
					// A neighbour with flag 8388608 or model 258 also counts when its way map
					// opens toward this cell.
					bool t = map[tmpY][tmpX][0].Check(8388608) || map[tmpY][tmpX][0].GetModelId() == 258; // mode_object_4x4x1.gifのNo25
					if (!t) {
						continue;
					}
					
					// 出入口の向き
					bool[][] way = ((MapChipF)map[tmpY][tmpX][0]).GetWayMap();
					int[] dir2 = main.AppData.DIRECT1[(j+2)%4];
					if (way[1+dir2[1]][1+dir2[0]]) {
						exist[1+dir1[1]][1+dir1[0]] = true;
					}
				}
			}
			
			if (model.edit_ == 8) {
				// 自分の道から出ているかどうかの拡張ルーチン
				bool[][] way = ((MapChipF)map[yi][xi][0]).GetWayMap();
				for (int j=0; j<main.AppData.DIRECT1.Length; ++j) {
					int[] dir1 = main.AppData.DIRECT1[j];
					if (!exist[1+dir1[1]][1+dir1[0]]) {
						continue;
					}
					if (!way[1+dir1[1]][1+dir1[0]]) {
						exist[1+dir1[1]][1+dir1[0]] = false;
					}
				}
				
				// 周りの道から出ているかどうかのチェック
				for (int j=0; j<main.AppData.DIRECT1.Length; ++j) {
					int[] dir1 = main.AppData.DIRECT1[j];
					if (!exist[1+dir1[1]][1+dir1[0]]) {
						continue;
					}
					int tmpX = xi+dir1[0], tmpY = yi+dir1[1];
					way = ((MapChipF)map[tmpY][tmpX][0]).GetWayMap();
					
					int[] dir2 = main.AppData.DIRECT1[(j+2)%4];
					if (!way[1+dir2[1]][1+dir2[0]]) {
						exist[1+dir1[1]][1+dir1[0]] = false;
					}
				}
				// 解析をする
				if (exist[0][1] && exist[2][1] && exist[1][0] && exist[1][2]) return 2;
				else if (exist[0][1] && exist[2][1] && exist[1][0]) return 4;
				else if (exist[0][1] && exist[2][1] && exist[1][2]) return 6;
				else if (exist[0][1] && exist[1][0] && exist[1][2]) return 5;
				else if (exist[2][1] && exist[1][0] && exist[1][2]) return 7;
				else if (exist[0][1] && exist[2][1]) return 0;
				else if (exist[0][1] && exist[1][0]) return 11;
				else if (exist[0][1] && exist[1][2]) return 9;
				else if (exist[2][1] && exist[1][0]) return 8;
				else if (exist[2][1] && exist[1][2]) return 10;
				else if (exist[1][0] && exist[1][2]) return 1;
				else if (exist[0][1]) return 14;
				else if (exist[2][1]) return 12;
				else if (exist[1][0]) return 15;
				else if (exist[1][2]) return 13;
				else return 3;
			}

			return defaultFrame;
		}

		// -----------------------------------------------------------------
		// 周りのマージ
		// -----------------------------------------------------------------
		public void MergeAround(int xi, int yi) {
			// Recomputes merge frames for the chips with flag 32 in the cell and in its four
			// neighbours, each stack only up to its first non-space chip. A result of -1 falls
			// back to the model's frame_, clamped to at least 0. Race maps skip this.
			if (!isFactory_) {
				return;
			}
			
			MapChip[][][] map = this.mapchips_;
			foreach (MapChip mapchip in map[yi][xi]) {
				if (mapchip == null) {
					continue;
				}
				ChipModel model = mapchip.GetModel();
				// モデルのフレームを探す
				if (mapchip.Check(32)) {
					int ff = GetMergeFrame(xi, yi, model.id_, mapchip.GetFrame());
					if (ff == -1) {
						ff = AppData.ClampMin(model.frame_, 0);
					}
					mapchip.SetModelId(model.id_, ff);
				}
				if (!mapchip.CheckSpace()) {
					break;
				}
			}

			// ４方向もみる
			int[][] dir = main.AppData.DIRECT1;
			for (int iii=0; iii<dir.Length; iii++) {
				int tmpX = xi + dir[iii][0];
				int tmpY = yi + dir[iii][1];
				if (!CheckDataRange(tmpX, tmpY)) {
					continue;
				}
				foreach (MapChip mapchip in map[tmpY][tmpX]) {
					if (mapchip == null) {
						continue;
					}
					ChipModel model = mapchip.GetModel();
					// モデルのフレームを探す
					if (mapchip.Check(32)) {
						int ff = GetMergeFrame(tmpX, tmpY, model.id_, mapchip.GetFrame());
						if (ff == -1) {
							ff = AppData.ClampMin(model.frame_, 0);
						}
						mapchip.SetModelId(model.id_, ff);
					}
					if (!mapchip.CheckSpace()) {
						break;
					}
				}
			}
		}

		// -----------------------------------------------------------------
		// 門リンク状態取得
		// -----------------------------------------------------------------
		public void UpdateLinkGate() {
			// 初期化
			if (linkGateMap_ == null) {
				// Floods the walker route map from the first model-334 chip and marks every cell
				// reached. A building is linked when any open cell of its way map, a window
				// starting one cell up and left of its first chip, is reached. Linked buildings
				// showing bubble 35 have it cleared. Without a model-334 chip the map stays all
				// false.
				linkGateMap_ = new bool[GetHeightNum()][];
				for (int j=0; j<linkGateMap_.Length; ++j) {
					linkGateMap_[j] = new bool[GetWidthNum()];
				}
			}
			Util.ArrayInit(linkGateMap_, false);
			
			// マップ上の門の座標から開始
			if (modelTable_[ 334 ].Count <= 0) {
				return;
			}
			MapChip first = modelTable_[ 334 ].ElementAt(0);
			RouteMap rm = GetRouteMapDFS(false, first.GetXi(), first.GetYi());
			
			// 門のルートマップを展開
			for (int j=0; j<linkGateMap_.Length; ++j) {
				for (int i=0; i<linkGateMap_[j].Length; ++i) {
					linkGateMap_[j][i] = BitUtil.Check(rm.Route[j][i].flag_, 1);
				}
			}
			
			// 建物のリンク情報を取得
			for (int j=0; j<buildings_.Size(); ++j) {
				Building b = (Building)buildings_.ElementAt(j);
				b.linkedGate_ = false;
				bool[][] bw = b.GetWayMap();
				for (int k=0; k<bw.Length; ++k) {
					for (int i=0; i<bw[k].Length; ++i) {
						if (!bw[k][i]) {
							continue;
						}
						int tmpX = b.mapchips_[0][0].GetXi() - 1 + i;
						int tmpY = b.mapchips_[0][0].GetYi() - 1 + k;
						if (!CheckDataRange(tmpX, tmpY)) {
							continue;
						}
						if (linkGateMap_[tmpY][tmpX]) {
							b.linkedGate_ = true;
						}
					}
				}
				if (b.linkedGate_ && b.fukidashiNo_ == 35) {
					b.fukidashiNo_ = -1;
				}
			}
		}
		
		// -----------------------------------------------------------------
		// 基盤となる地面情報取得
		// -----------------------------------------------------------------
		public data.ChipModel GetBaseGround() {
			// 基準となる建物の位置
			Building building = modelBuildings_[ 334 ][0];
			// The base ground is the first non-space chip under the first model-334 building, or
			// model 0 when the stack has none. It needs that building in the tables.
			int xi = building.mapchip_.GetXi();
			int yi = building.mapchip_.GetYi();
			
			// 地面のチップ
			for (int i=0; i<mapchips_[yi][xi].Length; ++i) {
				if (!mapchips_[yi][xi][i].CheckSpace()) {
					return mapchips_[yi][xi][i].GetModel();
				}
			}
			
			return apdat_.chipModels_[0];	// 背景
		}
		
		// -----------------------------------------------------------------
		// リンクしている建物を取得
		// -----------------------------------------------------------------
		public List<Building> GetLinkedBuildings(Human h = null) {
			// Reads apdat_.mapFactory_ instead of this instance. It keeps buildings of flag-8192
			// models that are linked, not under construction or upgrade, and have no cool time,
			// skipping the one under the human.
			Building b = (h == null) ? null : apdat_.mapFactory_.GetBuilding(h.x_, h.y_);
			List<Building> list = new List<Building>();
			for (int i=0; i<apdat_.mapFactory_.modelBuildings_.Length && i<apdat_.chipModels_.Length; ++i) {
				ChipModel model = apdat_.chipModels_[i];
				if (model == null || !model.Check(8192L)) {
					continue;
				}
				foreach (Building jj in apdat_.mapFactory_.modelBuildings_[i]) {
					if (jj == b) {
						continue;
					}
					if (jj.isConstruct_ || jj.isUpgrade_) {
						continue;
					}
					if (jj.linkedGate_ && jj.coolTime_ <= 0) {
						list.Add(jj);
					}
				}
			}
			return list;
		}
		
		// -----------------------------------------------------------------
		// 最高レベル取得
		// -----------------------------------------------------------------
		public int GetHighLevel(int chip) {
			// Only finished buildings count, and the result is 0 when the model has none.
			if (modelBuildings_[chip] == null) {
				return 0;
			}
			int retValue = 0;
			for (int i=0; i<modelBuildings_[chip].Count; ++i) {
				Building building = modelBuildings_[chip][i];
				if (!building.IsConstructing() && building.level_ > retValue) {
					retValue = building.level_;
				}
			}
			return retValue;
		}
		
		// -----------------------------------------------------------------
		// 波紋リセット
		// -----------------------------------------------------------------
		public void ResetRipple(int xi, int yi) {
			// Resets slots 0 and 1 to the tile centre with jitter on one axis, and slot 2 to a
			// negative start delay, drawn from a wider range for effect 56. Style 1 uses smaller
			// jitter and stretches the delay to delay * 3 - 1. Example: -3 becomes -10.
			int[] info = rippleMap_[yi][xi];
			info[0] = STEP_X;
			info[1] = STEP_Y;
			info[2] = -1 - Util.Random(5);
			if (info[4] == 56) {
				info[2] = -5 - Util.Random(SIZE_W);
			}
			if (info[3] == 0) {
				if (Util.Random(2) == 0) {
					info[0] += -20 + Util.Random(40);
				} else {
					info[1] += -10 + Util.Random(20);
				}
			} else {
				if (Util.Random(2) == 0) {
					info[0] += -5 + Util.Random(10);
				} else {
					info[1] += -2 + Util.Random(4);
				}
				info[2] = info[2] * 3 - 1;
			}
		}
		
		// ロット拡張
		public void Extention(int space, int phase = -1) {
			
			// 自動更新を切る
			bool u = update_;
			// Grows the factory lot upward by space rows. Phase 0 clears and rebuilds the new row,
			// phase 1 places boundary chips above it, phase 2 moves lot_ and lotMap_ up, phase 3
			// refreshes the lot and tables after the loop, and -1 runs them all. update_ and popup
			// messages are switched off meanwhile and restored at the end.
			bool p = apdat_.popupMessageEnable_;
			update_ = false;
			apdat_.popupMessageEnable_ = false;
			
			for(;space>0;space--){
				MapChip mc;
				// The row just above the current lot top, widened by one cell on each side, one
				// row high.
				int[] lot = new int[]{lot_[0]-1, lot_[1]-1, lot_[2]+2, 1};
				if (phase == 0 || phase == -1) {
					int yi = lot[1];
					for (int xi=lot[0]; xi<lot[0]+lot[2]; ++xi) {
						// 現在のLotの一番上の段の土地を消す。地下データも含む
						if (apdat_.save_.ints[16] == 0) {
							for (int i=mapchips_[yi-1][xi].Length-1; i>=0; --i) {
								mc = mapchips_[yi-1][xi][i];
								if(!mc.Check(2)){
									Destruct(mc, true);
								}
							}
						}
						
						bool first = true;
						// Each cell's stack is cut down to one chip, with the dust effect shown
						// only for the first removal.
						while(mapchips_[yi][xi].Length > 1){
							Destruct(mapchips_[yi][xi][0], false, first, false);
							first = false;
						}
						
						// The edge cells get boundary model 224 with frames 3 and 1, the inner
						// cells base ground. The last chip of every stack is then forced to base
						// ground.
						if (xi == lot[0]) {
							Build(224, xi, yi, null, true, 3);
						} else if (xi == lot[0]+lot[2]-1) {
							Build(224, xi, yi, null, true, 1);
						} else {
							mapchips_[yi][xi][0].SetModelId(GetBaseGround().id_);
						}
						// 最上段のチップが基盤の地面か確認
						mc = mapchips_[yi][xi][mapchips_[yi][xi].Length-1];
						if (mc.GetModel() != GetBaseGround()) {
							mc.SetModelId(GetBaseGround().id_);
						}
					}
					
					apdat_.popupMessageEnable_ = false;
					
					// 古いチュートリアル時は建物を再構築
					if (apdat_.save_.ints[16] >= 1) {
						int[][][] bdata = new int[lot[1]][][];
						for (yi=0; yi<lot[1]; ++yi) {
							bdata[yi] = new int[lot[2]][];
							for (int xi=0; xi<lot[2]; ++xi) {
								if (mapchips_[yi][lot[0]+xi].Length <= 0) {
									continue;
								}
								mc = mapchips_[yi][lot[0]+xi][0];
								Building building = ((MapChipF)mc).GetBuilding();
								if (building != null && building.mapchip_ == mc) {
									bdata[yi][xi] = new int[] { building.model_.id_, building.frame_ };
									// 一度建物チップを削除する
									Destruct(mc, true, false);
								}
							}
						}
						for (yi=0; yi<lot[1]; ++yi) {
							for (int xi=0; xi<lot[2]; ++xi) {
								if (mapchips_[yi][lot[0]+xi].Length <= 0) {
									continue;
								}
								mc = mapchips_[yi][lot[0]+xi][0];
								Building building = ((MapChipF)mc).GetBuilding();
								if (building != null) {
									Destruct(mc, true, false);
								}
							}
						}
						
						for (yi=0; yi<lot[1]; ++yi) {
							for (int xi=0; xi<lot[2]; ++xi) {
								int x = lot[0]+xi;
								
								for (int i=0; i<mapchips_[yi][x].Length-1; ++i) {
									Destruct(mapchips_[yi][x][i], false, false);
								}
								if (mapchips_[yi][x].Length <= 0) {
									mapchips_[yi][x] = new MapChipF[] { new MapChipF(this, 0, x, yi) };
								}
								mapchips_[yi][x][0].SetModelId(GetBaseGround().id_);
								
								if (yi < lot[1]-1) {
									MapChip[] mapchips = mapchips_[yi + 1][x];
									for (int i = mapchips.Length - 1; i >= 0; --i) {
										MapChip m = mapchips[i];
										ChipModel model = m.GetModel();
										
										if (yi - (model.GetHeightNum() - 1) < 0 || mapchips_.Length <= yi || 
											x - (model.GetWidthNum() - 1) < 0 || mapchips_[0].Length <= x) {
											continue;
										}
										if (i == mapchips.Length-1) {
											mapchips_[yi][x][0].SetModelId(m.GetModelId(), m.GetFrame());
										} else {
											Build(m.GetModelId(), x, yi, null, true, m.GetFrame());
										}
									}
									
									MergeAround(x, yi);
								}
							}
						}
						
						for (yi=1; yi<bdata.Length; ++yi) {
							for (int xi=0; xi<bdata[yi].Length; ++xi) {
								if (bdata[yi][xi] == null) {
									continue;
								}
								int x = lot[0]+xi;
								int y = yi - 1;
								ChipModel model = apdat_.chipModels_[bdata[yi][xi][0]];
								if (x - (model.sizeWidth_ - 1) < 0 || y - (model.sizeHeight_ - 1)< 0) {
									continue;
								}
								apdat_.mapFactory_.Build(model.id_, x, y, null, true, bdata[yi][xi][1]);
							}
						}
					}
				}
				
				if (phase == 1 || phase == -1) {
					// Lotの次の横段には、最上段の土地チップを設置しておこう
					int yi = lot[1];
					for (int xi=lot[0]; xi<lot[0]+lot[2]; ++xi) {
						int frame = 2;
						if (xi == lot[0]) frame = 5;
						if (xi == lot[0]+lot[2]-1) frame = 7;
						Build(224, xi, yi-1, null, true, frame);
					}
				}
				
				if (phase == 2 || phase == -1) {
					// 空き地のコピー
					JSystem.Arraycopy(lotMap_[lot_[1]], 0, lotMap_[lot_[1]-1], 0, GetWidthNum());
					lot_[1] --;
					lot_[3] ++;
					UpdateViewRange();
				}
				
			}
			
			if (phase == 3 || phase == -1) {
				// ロット情報、建物テーブル更新
				UpdateLot();
				UpdateModelTable();
			}
			
			// 自動更新を元に戻す
			apdat_.popupMessageEnable_ = p;
			update_ = u;
		}
		
		// ------------------------------------
		// 周強のModelの付属エフェクトを更新する
		// ------------------------------------
		public void UpdateEnviroments(bool show = true) {
			// Passes show on to every building's environment effects.
			for (int i=0; i<buildings_.Size(); ++i) {
				Building building = (Building)buildings_.ElementAt(i);
				if (building != null) {
					building.UpdateEnvironment(show);
				}
			}
		}
		
		// コース情報取得
		public int GetRoad(int index) {
			// A stage entry of -1 falls back to the map's own road value.
			if (stages_ != null) {
				int[] stageRoads = stages_[stageNo_].roads_;
				if (stageRoads[index] != -1) {
					return stageRoads[index];
				}
			}
			return roads_[index];
		}
		
		// ------------------------------------
		// チップ画像をマッピングする処理
		// ------------------------------------
		public ImageAtlas[] CreateImageAtras(int id, bool loadHint = true) {
			
			// Collects every sprite image used by placed chips (and on factory maps every frame of
			// flag-128 models) into atlas id. A hint file named after file_ with the stage number
			// is loaded when present. Example: map.dat at stage 2 reads map_2.txt. file_ must
			// contain a dot, because Substring throws when LastIndexOf returns -1.
			ImageAtlasManager iam = ImageAtlasManager.GetInstance();
			
			// アトラスnew
			int startId = id;
			int width = 1024;
			int height = 1024;
			iam.CreateImageAtlas(id, width, height, Image.Format.ARGB32, Image.Filter.Default);
			
			// ヒントファイル読み込み
			string hint = null;
			if (loadHint) {
				string path = file_.Substring(0, file_.LastIndexOf('.')) + "_" + stageNo_ + ".txt";
				JarInflater jar = null;
				try{
					jar = new JarInflater("map");
					if (jar.Exist(path)) {
						hint = JString.New(jar.GetData(path));
					}
				}finally{
					if (jar != null) {
						jar.Close();
					}
					jar = null;
				}
			}
			
			List<Image> images = new List<Image>();
			for (int j=0; j<mapchips_.Length; ++j) {
				for (int i=0; i<mapchips_[j].Length; ++i) {
					for (int k=0; k<mapchips_[j][i].Length; ++k) {
						MapChip mc = mapchips_[j][i][k];
						if (mc == null) {
							continue;
						}
						ChipModel model = mc.GetModel();
						if (model == null) {
							continue;
						}
						if (isFactory_ && (model.type_ == 1 || model.Check(128L))) {
							continue;
						}
						
						// Sprite ids carry the resource area in the thousands and the index below
						// 1000. Area 1 with index under 3 uses a resource manager of its own.
						int mid = mc.GetSebId();
						int area = mid / 1000;
						int baseIndex = 0;
						if (area == 1 && (mid % 1000) < 3) {
							baseIndex = mid % 1000;
						}
						ResourceManager resMgr = apdat_.resChip_[area][baseIndex];
						Seb seb= resMgr.seb[mid % 1000];
						int[][] sprites = seb.GetSprites(mc.GetFrame());
						
						// Sprite entries with a negative image index are skipped, and each image
						// is added only once.
						foreach (int[] sprite in sprites) {
							if (sprite[1] < 0) {
								continue;
							}
							Image img = resMgr.img[sprite[1]];
							if (img != null && !images.Contains(img)) {
								images.Add(img);
							}
						}
					}
				}
			}
			
			if (isFactory_) {
				
				for (int i=0; i<apdat_.chipModels_.Length; ++i) {
					ChipModel model = apdat_.chipModels_[i];
					if (model == null || !model.Check(128L)) {
						continue;
					}
					
					int mid = model.GetSebId(1);
					int area = mid / 1000;
					int baseIndex = 0;
					if (area == 1 && (mid % 1000) < 3) {
						baseIndex = mid % 1000;
					}
					ResourceManager resMgr = apdat_.resChip_[area][baseIndex];
					Seb seb= resMgr.seb[mid % 1000];
					
					for (int j=0; j<seb.GetMaxFrame(); ++j) {
						int[][] sprites = seb.GetSprites(j);
						foreach (int[] sprite in sprites) {
							if (sprite[1] < 0) {
								continue;
							}
							Image img = resMgr.img[sprite[1]];
							if (img != null && !images.Contains(img)) {
								images.Add(img);
							}
						}
					}
				}
			}
			
			// アトラスに出力
			iam.ImageToAtlas(10, height, images.ToArray(), hint);
			
			// id is not changed here, so the array holds just the atlas created at id.
			int num = id - startId + 1;
			ImageAtlas[] atlases = new ImageAtlas[num];
			for (int n=0; n<atlases.Length; ++n) {
				atlases[n] = iam.GetAtlas(startId + n);
			}
			
			return atlases;
		}
		
		// NPCのエントリー数
		public int GetNPCEntries() {
			if (entry_ == null) return 0;
			return entry_.entries_;
		}
		
		// コース全長 * 周回数により、メートルで取得
		public float GetTotalLapsDistance() {
			// Meters covered by the whole race. Both values come from CreateCheckPoints and Init.
			return totalDistance_ * laps_;
		}
		
		public void ModifyLottery() {
			// ロット最上段の整備
			int xi = lot_[0];
			int yi = lot_[1]-1;
			for (int i=0; i<lot_[2]; ++i) {
				int x = xi+i;
				// upper over destruct
				MapChipF mc = (MapChipF)mapchips_[yi][x][0];
				if (mapchips_[yi][x][0].GetModelId() == 222) {
					Destruct(mapchips_[yi][x][0], true, false);
				}
				if (mapchips_[yi-1][x][0].GetModelId() == 222) {
					Destruct(mapchips_[yi-1][x][0], true, false);
				}
				// construct
				if (mc.GetModelId() == 224 && mc.GetFrame() == 2) {
					continue;
				}
				for (int j=0; j<5; ++j) {
					MapChip mcj = mapchips_[yi-j][x][0];
					if (mcj.Check(64)) {
						Building building = ((MapChipF)mcj).GetBuilding();
						if (building != null) {
							apdat_.chipModels_[mcj.GetModelId()].PushStock(building.level_, building.date_, building.name_);
						}
					}
					Destruct(mcj, true, false);
				}
				
				Build(224, x, yi, null, true, 2);
			}
			
			// 在庫も確保するための処理
			// 最低保障枠の追加
			int[] nums = new int[apdat_.chipModels_.Length];
			foreach (ItemData data in apdat_.itemData_) {
				if (data == null || data.execsScript_ == null) {
					continue;
				}
				int have = 0;
				// Category 1 items in state 3 count once unless their script is waiting as a
				// delayed event, and category 12 items count their buy number.
				if (data.category_ == 1 && data.state_ == 3 && !ContainsDelayEventScript(data.execsScript_)) {
					have = 1;
				}
				if (data.category_ == 12) {
					have = data.buyNum_;
				}
				if (have <= 0) {
					continue;
				}
				foreach (int[] rewardScript in data.execsScript_) {
					if (rewardScript[0] == 27) {
						int mag = 1;
						if (2 < rewardScript.Length) mag = rewardScript[2];
						nums[ rewardScript[1] ] += mag * have;
					}
				}
			}
			foreach (EventData data in apdat_.eventData_) {
				if (data == null || data.execsScript_ == null) {
					continue;
				}
				int have = 0;
				if (apdat_.CheckAlreadyEvent(data.id_) && !ContainsDelayEventScript(data.execsScript_)) {
					have = 1;
				}
				if (have <= 0) {
					continue;
				}
				foreach (int[] rewardScript in data.execsScript_) {
					if (rewardScript[0] == 27) {
						int mag = 1;
						if (2 < rewardScript.Length) mag = rewardScript[2];
						nums[ rewardScript[1] ] += mag * have;
					}
				}
			}
			foreach (ChipModel model in apdat_.chipModels_) {
				if (model == null) continue;
				nums[model.id_] += model.firstHaveNum_;
			}
			
			// 初期設置分などを加算
			nums[223]++;
			nums[246]++;
			nums[206]++;
			nums[242] += 3;
			
			// 平均レベルを求める
			int levelNum = 0;
			int count = 0;
			for (int i=0; i<apdat_.chipModels_.Length; ++i) {
				ChipModel model = apdat_.chipModels_[i];
				if (model == null || !model.Check(64L) || !model.Check(128L)) {
					continue;
				}
				if (model.levelMax_ <= 1) {
					continue;
				}
				
				for (int j=0; j<modelBuildings_[model.id_].Count; ++j) {
					levelNum += modelBuildings_[model.id_][j].level_;
					++count;
				}
				for (int j=0; j<model.stocks_.Count; ++j) {
					levelNum += model.stocks_[j].Level;
					++count;
				}
			}
			// Average level rounded up (+0.99). count can be 0 if no levelled models exist; level 1 is used then.
			int averageLevel = count > 0 ? (int)((float)levelNum / (float)count + 0.99f) : 1;
			
			// 足りない在庫を追加
			for (int i=0; i<nums.Length; ++i) {
				ChipModel model = apdat_.chipModels_[i];
				if (model == null || !model.Check(64L) || !model.Check(128L)) {
					continue;
				}
				int have = model.stocks_.Count + modelBuildings_[i].Count;
				int add = nums[i] - have;
				if (add > 0) {
					for (int j=0; j<add; ++j) {
						int level = AppData.ClampMax(averageLevel, model.levelMax_);
						model.PushStock(level, 0, string.Empty);
					}
				}
			}
			
			// 現在必要なスロット数を計算
			int slotNum = 0;
			foreach (ItemData data in apdat_.itemData_) {
				if (data == null || data.execsScript_ == null) {
					continue;
				}
				for (int j=0; j<data.execsScript_.Length; ++j) {
					if (data.execsScript_[j][0] == 31) {
						slotNum += data.execsScript_[j][1] * data.buyNum_;
					}
				}
			}
			
			// Rows still needed: first lot height plus slots minus current height. Example: 10 + 3
			// - 11 gives 2, so Extention(2) runs.
			int space = apdat_.mapFactory_.firstLot_[3] + slotNum - apdat_.mapFactory_.lot_[3];
			if (space > 0) {
				Extention(space);
			}
		}
		
		private bool ContainsDelayEventScript(int[][] script) {
			// Compares by reference: true only when a delayed event's script is this exact array.
			for (int i=0; i<apdat_.delayEvents_.Count; ++i) {
				DelayEvent de = apdat_.delayEvents_.ElementAt(i);
				if (apdat_.GetDelayScript(de.delayId_) == script) {
					return true;
				}
			}
			return false;
		}
		// 以下静的項目
		
		// 道路ロジック
		public static readonly int[] ROAD_GEOLOGY = new int[]
		{	0					// 1 horizontal_ns_43x15x10.gif
		,	0					// 2 horizontal_ew_43x15x10.gif
		,	0					// 3 vertical_ne_30x30x10.gif
		,	0					// 4 vertical_nw_30x30x10.gif
		,	0					// 5 vertical_se_30x30x10.gif
		,	0					// 6 vertical_sw_30x30x10.gif
		,	0					// 7 vertical_corner
		,	5					// 8 way_grass_43x28x10.gif
		,	5					// 9 way_grass_tree_43x30x10.gif
		,	3					// 10 snow_pile_43x28x10.gif
		,	3					// 11 snow_pile_tree_43x28x10.gif
		,	0					// 12 mode_099_road_30x30x10.gif
		,	8					// 13 way_junkyard_43x28x10.gif
		,	3					// 14 snow_road_43x28x10.gif
		,	4					// 15 tunnel_road_in_43x43x10.gif
		,	0					// 16 goal_gate_30x30x10.gif
		,	0					// 17 foundation_30x15x10.gif
		,	1					// 18 way_43x28x10.gif
		,	0					// 19 mode_behind_wires_43x28x10.gif
		,	3					// 20 mode_028_43x28x10.gif
		,	3					// 21 mode_029_43x28x10.gif
		,	4					// 22 mode_085_43x28x10.gif
		,	4					// 23 mode_086_43x28x10.gif
		,	-1					// 24 start
		};
		
		// 道路の水溜まり
		public static readonly int[] ROADRIPPLES = new int[]
		{	0	// 1 horizontal_ns_43x15x10.gif
		,	1	// 2 horizontal_ew_43x15x10.gif
		,	2	// 3 vertical_ne_30x30x10.gif
		,	3	// 4 vertical_nw_30x30x10.gif
		,	4	// 5 vertical_se_30x30x10.gif
		,	9	// 8 way_grass_43x28x10.gif
		,	12	// 9 way_grass_tree_43x30x10.gif
		,	14	// 15 tunnel_road_in_43x43x10.gif
		,	15	// 16 goal_gate_
		,	20	// 21 mode_029_43x28x10.gif
		,	21	// 22 mode_085_43x28x10.gif
		,	23	// 24 mode_086_43x28x10.gif
		,	26	// 27 mode_030_43x28x10.gif
		};
		
		// マージテーブル
		public static readonly int[][] MERGE_TABLE = new int[][] { // => mappatool_m3d.png
			new int[]{ 0, 4, 4,  4 }, 
			new int[]{ 0, 9, 2,  5 },
			new int[]{ 0, 6, 8, 10 }, 
			new int[]{ 0, 1, 7,  3 }
		};
	}
}
