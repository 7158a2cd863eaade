/*
 * Keeps short-lived 3D effects as integer records, moves them forward each update, and hands each
 * one to InsertGameObject to be drawn; it also holds small lookups, error-log saving, saving and
 * loading of the owned-item tables, scaled sprite drawing and language loading. Each Add method
 * fills a record from AddEffect3D: slot 0 is the type code, slots 1 to 3 are position and height
 * times 100, slot 4 is the frame counter, and later slots hold type-specific data. UpdateEffect3D
 * changes records in place and removes finished ones, while DrawEffect3D only reads them and turns
 * camera-relative positions into draw calls. LoadTakeData and SaveTakeData must use the same byte
 * layout in sysSave_.bins[1].
 */
namespace main
{
	using System;
	using System.Linq;
	using bririlin.common.cfg;
	using bririlin.unity;
	using bririlin.unity.util;
	using bririlin.unity.math;
	using bririlin.unity.ui;
	using bririlin.unity.graph;
	using game;
	using game.map;
	using data;
	using java.io;
	using java.lang;
	using java.util;

	//=========================================================================
	///<summary>
	/// アプリケーション情報
	///</summary>
	//=========================================================================
	public partial class AppData : SaveRecorder
	{
		//=====================================================================
		/// <summary>
		/// 3Dエフェクトを追加。
		/// </summary>
		//=====================================================================
		public void AddEffectNitroBoost(int x, int y, int h, float vx, float vy, float vh, int dir)
		{
			// Positions and velocities are stored as fixed point times 100, so x = 12 becomes 1200
			// and vx = 1.5f becomes 150. The draw code divides by 100 to get back to pixels. Slot
			// 8 keeps the direction index used to pick the rotation and Car.NITROBOOST entry.
			int[] addObj = AddEffect3D();
			addObj[0] = 8;
			addObj[1] = x * 100;
			addObj[2] = y * 100;
			addObj[3] = h * 100;
			addObj[4] = 0;
			addObj[5] = (int)(vx * 100);
			addObj[6] = (int)(vy * 100);
			addObj[7] = (int)(vh * 100);
			addObj[8] = dir;
		}
		
		public void AddEffectSplashWater(int x, int y, int frame=0)
		{
			// For splash types, slot 5 is a countdown that UpdateEffect3D uses before the
			// animation starts. Here it is always 0, so playback starts on the first update. Slot
			// 4 lets a caller start part way through the animation.
			int[] addObj = AddEffect3D();
			addObj[0] = 9;
			addObj[1] = x * 100;
			addObj[2] = y * 100;
			addObj[3] = 0;
			addObj[4] = frame;
			addObj[5] = 0;
		}
		//---------------------------
		public void AddEffectSplashMagam(int x, int y)
		{
			int[] addObj = AddEffect3D();
			addObj[0] = 10;
			addObj[1] = x * 100;
			addObj[2] = y * 100;
			addObj[3] = 0;
			addObj[4] = 0;
			addObj[5] = 0;
		}
		//---------------------------
		public void AddEffectSplashEarth(int x, int y)
		{
			int[] addObj = AddEffect3D();
			addObj[0] = 11;
			addObj[1] = x * 100;
			addObj[2] = y * 100;
			addObj[3] = 0;
			addObj[4] = 0;
			addObj[5] = 0;
		}
		//---------------------------
		public void AddEffectSplashIce(int x, int y)
		{
			int[] addObj = AddEffect3D();
			addObj[0] = 12;
			addObj[1] = x * 100;
			addObj[2] = y * 100;
			addObj[3] = 0;
			addObj[4] = 0;
			addObj[5] = 0;
		}
		//---------------------------
		public void AddEffectSplashSnow(int x, int y)
		{
			int[] addObj = AddEffect3D();
			addObj[0] = 13;
			addObj[1] = x * 100;
			addObj[2] = y * 100;
			addObj[3] = 0;
			addObj[4] = 0;
			addObj[5] = 0;
		}
		//---------------------------
		public void AddEffectSplashSand(int x, int y)
		{
			int[] addObj = AddEffect3D();
			addObj[0] = 14;
			addObj[1] = x * 100;
			addObj[2] = y * 100;
			addObj[3] = 0;
			addObj[4] = 0;
			addObj[5] = 0;
		}
		//---------------------------
		public void AddEffectSplashRanch(int x, int y)
		{
			int[] addObj = AddEffect3D();
			addObj[0] = 15;
			addObj[1] = x * 100;
			addObj[2] = y * 100;
			addObj[3] = 0;
			addObj[4] = 0;
			addObj[5] = 0;
		}
		//---------------------------
		public void AddEffectSplashSandGrain(int x, int y)
		{
			int[] addObj = AddEffect3D();
			addObj[0] = 16;
			addObj[1] = x * 100;
			addObj[2] = y * 100;
			addObj[3] = 0;
			addObj[4] = 0;
			addObj[5] = 0;
		}
		//---------------------------
		public void AddEffectRipple(int x, int y, int depth, int frame=0)
		{
			// Slot 5 holds depth rather than a delay. DrawEffect3D passes this value straight
			// through as the ordering value for ripple and magma.
			int[] addObj = AddEffect3D();
			addObj[0] = 17;
			addObj[1] = x*100;
			addObj[2] = y*100;
			addObj[3] = 0;
			addObj[4] = frame;
			addObj[5] = depth;
		}
		//---------------------------
		public void AddEffectMagma(int x, int y, int depth, int frame=0)
		{
			int[] addObj = AddEffect3D();
			addObj[0] = 18;
			addObj[1] = x*100;
			addObj[2] = y*100;
			addObj[3] = 0;
			addObj[4] = frame;
			addObj[5] = depth;
		}
		//---------------------------
		public void AddEffectHeal(int chara)
		{
			// Stores no position, only the character id in slot 5. The draw step looks that
			// character up each frame, so the effect follows the character.
			int[] addObj = AddEffect3D();
			addObj[0] = 19;
			addObj[1] = 0;
			addObj[2] = 0;
			addObj[3] = 0;
			addObj[4] = 0;
			addObj[5] = chara;
		}
		//---------------------------
		public void AddEffectSLSmoke(float x, float y, float h, float vx, float vy)
		{
			// The frame counter starts at -2, which delays the removal test (o[4]/2 against the
			// sprite's frame count) by two updates compared with a start at 0.
			int[] addObj = AddEffect3D();
			addObj[0] = 20;
			addObj[1] = (int)(x*100);
			addObj[2] = (int)(y*100);
			addObj[3] = (int)(h*100);
			addObj[4] = -2;
			addObj[5] = (int)(vx*100);
			addObj[6] = (int)(vy*100);
		}
		//---------------------------
		public void AddEffectHit(float x, float y, float h, float vx, float vy)
		{
			int[] addObj = AddEffect3D();
			addObj[0] = 21;
			addObj[1] = (int)(x*100);
			addObj[2] = (int)(y*100);
			addObj[3] = (int)(h*100);
			addObj[4] = 0;
			addObj[5] = (int)(vx*100);
			addObj[6] = (int)(vy*100);
		}
		//---------------------------
		public void AddEffectLocusSmoke(float x, float y, float h, float vx, float vy)
		{
			int[] addObj = AddEffect3D();
			addObj[0] = 22;
			addObj[1] = (int)(x*100);
			addObj[2] = (int)(y*100);
			addObj[3] = (int)(h*100);
			addObj[4] = 0;
			addObj[5] = (int)(vx*100);
			addObj[6] = (int)(vy*100);
		}
		//---------------------------
		public void AddEffectBomb(float x, float y, float h)
		{
			// Velocity slots 5 and 6 are not set here, so the update adds whatever values the
			// record already holds.
			int[] addObj = AddEffect3D();
			addObj[0] = 23;
			addObj[1] = (int)(x*100);
			addObj[2] = (int)(y*100);
			addObj[3] = (int)(h*100);
			addObj[4] = 0;
		}
		//---------------------------
		//=====================================================================
		/// <summary>
		/// 全ての３Ｄエフェクトを再生。
		/// </summary>
		//=====================================================================
		public void UpdateEffect3D()
		{
			// Walks backwards, so if RemoveEffect3D(i) shifts later entries down, the entries
			// still to be visited keep their indices.
			for(int i = objects_.Count-1; 0 <= i; i--){
				int[] o = objects_.ElementAt(i);
				// 通常エフェクト。
				if(o[0] == 0){
					o[4] += 1;
					if(o[4] >= resRace_.seb[6].GetMaxFrame()){
						RemoveEffect3D(i);
					}
				}
				// リングボム。
				else if(o[0] == 1){
					o[1] += o[5];
					o[2] += o[6];
					o[3] += o[7];
					// Integer damping keeps 75 percent each update, for example 400, 300, 225,
					// 168, and small speeds truncate to 0. Vertical speed o[7] is not damped.
					o[5] = o[5]*75/100;
					o[6] = o[6]*75/100;
					o[4] += 1;
					// Halving the counter shows each sprite frame for two updates, so a 10-frame
					// sprite lasts 20 updates.
					if(o[4]/2 >= resCom_.seb[47].GetMaxFrame()){
						RemoveEffect3D(i);
					}
				}
				// ヒートショット。
				else if(o[0] == 5){
					o[1] += o[5];
					o[2] += o[6];
					o[3] += o[7];
					o[5] = o[5]*75/100;
					o[6] = o[6]*75/100;
					o[4] += 1;
					if(o[4]/2 >= resRace_.seb[19].GetMaxFrame()){
						RemoveEffect3D(i);
					}
				}
				// 跳ねる炎。
				else if(o[0] == 3){
					o[1] += o[5];
					o[2] += o[6];
					o[3] += o[7];
					// Vertical speed drops by 200 (2.00 units) each update, so the flame rises and
					// falls back. The fixed lifetime of 12 updates does not depend on a sprite.
					o[7] -= 2*100;
					o[4] += 1;
					if(o[4] >= 12){
						RemoveEffect3D(i);
					}
				}
				// 爆炎。
				else if(o[0] == 4){
					// Slot 5 is a start delay: the counter holds while it counts down to 0.
					// DrawEffect3D skips this type until then.
					if(o[5] > 0){
						o[5]--;
					}
					else{
						o[4] += 1;
						if(o[4]/2 >= resGame_.seb[32].GetMaxFrame()){
							RemoveEffect3D(i);
						}
					}
				}
				// 策の炎。
				else if(o[0] == 6){
					o[4] += 1;
					if(o[4] >= resGame_.seb[55].GetMaxFrame()){
						RemoveEffect3D(i);
					}
				}
				// 動く炎。
				else if(o[0] == 7){
					o[1] += o[5];
					o[2] += o[6];
					o[3] += o[7];
					// Damps more gently (95 percent) than ring bomb or heat shot, and the lifetime
					// is fixed at 18 updates.
					o[5] = o[5]*95/100;
					o[6] = o[6]*95/100;
					o[4] += 1;
					if(o[4] >= 18){
						RemoveEffect3D(i);
					}
				}
				// ニトロブースト。
				else if(o[0] == 8){
					o[1] += o[5];
					o[2] += o[6];
					o[3] += o[7];
					// The boost lasts only 6 updates, and its velocity keeps 80 percent per step,
					// for example 500, 400, 320.
					o[5] = o[5]*80/100;
					o[6] = o[6]*80/100;
					o[4] += 1;
					if(o[4] >= 6){
						RemoveEffect3D(i);
					}
				}
				// 回復。
				else if(o[0] == 19){
					o[4] += 1;
					if(o[4] >= resGame_.seb[108].GetMaxFrame()){
						RemoveEffect3D(i);
					}
				}
				// 煙。
				else if(o[0] == 20){
					o[4] += 1;
					o[1] += o[5];
					o[2] += o[6];
					// Smoke drifts upward by a constant 1.00 unit of height each update while its
					// ground velocity decays to 90 percent.
					o[3] += 1*100;
					o[5] = o[5]*90/100;
					o[6] = o[6]*90/100;
					if(o[4]/2 >= resRace_.seb[79].GetMaxFrame()){
						RemoveEffect3D(i);
					}
				}
				// 被弾。
				else if(o[0] == 21){
					o[4] += 1;
					o[1] += o[5];
					o[2] += o[6];
					if(o[4]/2 >= resRace_.seb[80].GetMaxFrame()){
						RemoveEffect3D(i);
					}
				}
				// 煙。
				else if(o[0] == 22){
					o[4] += 1;
					o[1] += o[5];
					o[2] += o[6];
					if(o[4]/2 >= resRace_.seb[83].GetMaxFrame()){
						RemoveEffect3D(i);
					}
				}
				// 爆弾。
				else if(o[0] == 23){
					o[4] += 1;
					o[1] += o[5];
					o[2] += o[6];
					if(o[4]/2 >= resCom_.seb[54].GetMaxFrame()){
						RemoveEffect3D(i);
					}
				}
				// スプラッシュ。
				else if(EFF3DSPLASH[o[0]] != -1){
					// Same delay rule as type 4: the animation starts only after slot 5 has
					// counted down to 0.
					if(o[5] > 0){
						o[5]--;
					}
					else{
						o[4] += 1;
						if(o[4]/2 >= resRace_.seb[EFF3DSPLASH[o[0]]].GetMaxFrame()){
							RemoveEffect3D(i);
						}
					}
				}
			}
		}
		//---------------------------
		/// <summary>
		/// 全ての３Ｄエフェクトを描画。
		/// </summary>
		public void DrawEffect3D(int camX, int camY, int[] clip)
		{
			// Goes forward in list order and makes no changes, so the order of InsertGameObject
			// calls follows the record order.
			for(int i = 0; i < objects_.Count; i++){
				int[] o = objects_.ElementAt(i);
				// 通常エフェクト。
				if(o[0] == 0){
					if(o[4] < 0){
						continue;
					}
					// Type 0 and type 6 use slots 1 to 3 without dividing by 100, unlike the
					// fixed-point types below.
					int[] r = GetBRectSeb(resRace_.seb[6], o[1]-camX, o[2]-camY, o[4]);
					// Inserts the effect only if the sprite's bounding rectangle overlaps the clip
					// rectangle. Several branches below insert without this test.
					if(BririlinMath.CheckHitRect(clip[0], clip[1], clip[2], clip[3], r[0], r[1], r[2], r[3])){
						// The ordering argument comes from ground y (o[2]) scaled by 500, while
						// the drawn y subtracts the height. A sprite lifted by height keeps the
						// ordering of its ground point.
						InsertGameObject(0, 4, 0, (o[2]+30)*500, 6, o[4], o[1], o[2]-o[3], 0, -1, -1, null);
					}
				}
				// リングボム。
				else if(o[0] == 1){
					// Screen y subtracts height from ground y before removing the fixed point, for
					// example y 5000 and h 1000 give cy 40.
					int f = o[4]/2;
					int cx = o[1]/100;
					int cy = (o[2]-o[3])/100;;
					// The ordering value uses only ground y, so y 5000 gives (50 + 6) * 500 =
					// 28000.
					int h = (o[2]/100 + 6)*500;
					
					int[] r = GetBRectSeb(resCom_.seb[47], cx-camX, cy-camY, f);
					if(BririlinMath.CheckHitRect(clip[0], clip[1], clip[2], clip[3], r[0], r[1], r[2], r[3])){
						InsertGameObject(0, 6, 0, h, 47, f, cx, cy, 0, -1, -1, null);
					}
				}
				// ヒートショット。
				else if(o[0] == 5){
					int f = o[4]/2;
					int cx = o[1]/100-camX;
					int cy = (o[2]-o[3])/100-camY;
					int h = (o[2]/100 + 6)*500;
					
					InsertGameObject(0, 4, 0, h, 19, f, cx, cy, 0, -1, -1, null);
				}
				// 跳ねる炎。
				else if(o[0] == 3){
					// The frame comes from slot 8 instead of the counter, so this flame keeps one
					// fixed pose for its life.
					int f = 1+o[8];
					int cx = o[1]/100;
					int cy = (o[2]-o[3])/100;;
					int h = (o[2]/100 + 7)*500;
					
					int[] r = GetBRectSeb(resCom_.seb[55], cx-camX, cy-camY, f);
					if(BririlinMath.CheckHitRect(clip[0], clip[1], clip[2], clip[3], r[0], r[1], r[2], r[3])){
						InsertGameObject(0, 6, 0, h, 55, f, cx, cy, 0, -1, -1, null);
					}
				}
				// 爆炎。
				else if(o[0] == 4){
					// Draws nothing while the start delay in slot 5 is still counting down.
					if(o[5] <= 0){
						int f = o[4]/2;
						// Coordinates are used as stored, without dividing by 100.
						int cx = o[1];
						int cy = o[2]-o[3];
						int h = (o[2]+7)*500;
						
						int[] r = GetBRectSeb(resGame_.seb[32], cx-camX, cy-camY, f);
						if(BririlinMath.CheckHitRect(clip[0], clip[1], clip[2], clip[3], r[0], r[1], r[2], r[3])){
							InsertGameObject(0, 5, 0, h, 32, f, cx, cy, 0, -1, -1, null);
						}
					}
				}
				// 策の炎。
				else if(o[0] == 6){
					if(o[4] < 0){
						continue;
					}
					int[] r = GetBRectSeb(resGame_.seb[55], o[1]-camX, o[2]-camY, o[4]);
					if(BririlinMath.CheckHitRect(clip[0], clip[1], clip[2], clip[3], r[0], r[1], r[2], r[3])){
						InsertGameObject(0, 5, 0, (o[2]+30)*500, 55, o[4], o[1], o[2]-o[3], 0, -1, -1, null);
					}
				}
				// 動く炎。
				else if(o[0] == 7){
					// The frame follows half the counter and is passed through ClampMax with 5. It
					// is combined with reverse * 10 below to choose the frame within the region.
					int f = ClampMax(o[4]/2, 5);
					int cx = o[1]/100-camX;
					int cy = (o[2]-o[3])/100-camY;
					int h = (o[2]/100-camY)*500;
					
					int d = o[8];
					// Offsets the flame along ROTATE8VECTOR, two direction steps from d, wrapping
					// around the table length.
					float[] vec = ROTATE8VECTOR[(d+2)%ROTATE8VECTOR.Length];
					int reverse = 0;
					int dvector = -1;
					// Maps direction d to a region and a reverse index: d 0 to 2 use region 37
					// with reverse 1 to 3, d 4 to 6 use region 38 with reverse 3 to 1, and d 3 and
					// 7 leave dvector at -1.
					if(d == 7)
						reverse = 0;
					if(d == 0){
						reverse = 1;
						dvector = 37;
					}
					if(d == 1){
						reverse = 2;
						dvector = 37;
					}
					if(d == 2){
						reverse = 3;
						dvector = 37;
					}
					if(d == 3)
						reverse = 4;
					if(d == 4){
						reverse = 3;
						dvector = 38;
					}
					if(d == 5){
						reverse = 2;
						dvector = 38;
					}
					if(d == 6){
						reverse = 1;
						dvector = 38;
					}
					// When no region was set (d 3 or 7), slot 9 picks 37 or 38.
					int region = dvector;
					if(region == -1){
						region = 37+o[9];
					}
					
					// Slot 9 picks the sign, so 0 gives -1 and 1 gives +1. The offset grows with
					// age, for example o[4] = 6 and o[9] = 1 give 1 * (3 + 4) = 7.
					int yure = (o[9]*2-1)*(o[4]/2 + 4);
					int xx = (int)(cx + vec[0]*yure);
					int yy = (int)(cy + vec[1]*yure);
					int hh = (int)(h + vec[1]*yure*500);
					
					// Alpha is eased over the 18-update lifetime from the counter; the table or
					// mode argument is EVENT_FIRST_RACE_CHAMP.
					int alpha = bririlin.unity.graph.Graph.Easing(EVENT_FIRST_RACE_CHAMP, 0, 18, o[4], -80);
					InsertGameObject(0, 4, 0, hh, region, reverse*10+f, xx, yy, 0, -1, alpha, null);
				}
				// ニトロブースト。
				else if(o[0] == 8){
					int dir = o[8];
					// Car.NITROBOOST is indexed by the same direction, and its third entry shifts
					// the ordering value.
					int[] nb = Car.NITROBOOST[dir];
					int f = ClampMax(3+o[4], 8);
					int cx = o[1]/100-camX;
					int cy = (o[2]-o[3])/100-camY;
					int h = (o[2]/100-camY+nb[2]+30)*500;
					int frame = 6;
					int alpha = bririlin.unity.graph.Graph.Easing(EVENT_FIRST_RACE_CHAMP, 0, frame, o[4], -80);
					// The angle is taken from the direction vector with y negated, then turned by
					// 180 degrees.
					int rotate = (int)BririlinMath.VecToAngle(ROTATE8VECTOR[dir][0], -ROTATE8VECTOR[dir][1])-180;
					InsertGameObject(0, 24, 0, h, rotate, f, cx, cy, 0, -1, alpha, null);
				}
				// スプラッシュ。
				else if(EFF3DSPLASH[o[0]] != -1){
					// Draws without a clip test, using the sprite index from EFF3DSPLASH for this
					// type.
					int f = o[4]/2;
					int cx = o[1]/100-camX;
					int cy = (o[2]-o[3])/100-camY;
					int h = (o[2]/100)*500;
					
					// Looks up the map chip under the effect's ground point in pixels. Its
					// coordinates and layer are packed into slot 11 of the inserted object.
					MapChip m = mapRace_.GetMapChip(o[1]/100, o[2]/100, true);
					int[] arr = InsertGameObject(0, 4, 0, h, EFF3DSPLASH[o[0]], f, cx, cy, 0, -1, -1, null);
					// Packs chip x into bits 20 and up, y into bits 10 to 19 and layer into bits 0
					// to 9; x 3, y 5 and layer 2 give 3150850. This only stays separate while y
					// and layer are below 1024.
					arr[11] = (m.GetXi()<<20)|(m.GetYi()<<10)|m.GetLayer();
				}
				// リップル。
				else if(o[0] == 17){
					int f = o[4]/2;
					int cx = o[1]/100-camX;
					int cy = (o[2]-o[3])/100-camY;
					int h = o[5];
					
					MapChip m = mapRace_.GetMapChip(o[1]/100, o[2]/100, true);
					int[] arr = InsertGameObject(0, 4, 0, h, 51, f, cx, cy, 0, -1, -1, null);
					arr[11] = (m.GetXi()<<20)|(m.GetYi()<<10)|m.GetLayer();
				}
				// マグマ。
				else if(o[0] == 18){
					int f = o[4]/2;
					int cx = o[1]/100-camX;
					int cy = (o[2]-o[3])/100-camY;
					int h = o[5];
					
					MapChip m = mapRace_.GetMapChip(o[1]/100, o[2]/100, true);
					int[] arr = InsertGameObject(0, 4, 0, h, 56, f, cx, cy, 0, -1, -1, null);
					arr[11] = (m.GetXi()<<20)|(m.GetYi()<<10)|m.GetLayer();
				}
				// 回復。
				else if(o[0] == 19){
					// Position comes from the character each frame, and the ordering value uses
					// the character's y plus 1.
					Human h = SearchHuman(o[5]);
					InsertGameObject(0, 5, 0, ((int)(h.y_+1))*500, 108, o[4], (int)h.x_, (int)h.y_, 0, -1, -1, null);
				}
				// 被弾。
				else if(o[0] == 21){
					if(0 <= o[4]){
						int f = o[4]/2;
						int cx = o[1]/100-camX;
						int cy = (o[2]-o[3])/100-camY;
						MapChip m = mapRace_.GetMapChip(o[1]/100, o[2]/100, true);
						int[] arr = InsertGameObject(0, 4, 0, (o[2]/100+10)*500, 80, f, cx, cy, 0, -1, -1, null);
						// Slot 11 is filled only when a chip is found at that point.
						if(m != null){
							arr[11] = (m.GetXi()<<20)|(m.GetYi()<<10)|m.GetLayer();
						}
					}
				}
				// 煙。
				else if(o[0] == 22){
					if(0 <= o[4]){
						int f = o[4]/2;
						int cx = o[1]/100-camX;
						int cy = (o[2]-o[3])/100-camY;
						MapChip m = mapRace_.GetMapChip(o[1]/100, o[2]/100, true);
						int[] arr = InsertGameObject(0, 4, 0, (o[2]/100+10)*500, 83, f, cx, cy, 0, -1, -1, null);
						if(m != null){
							arr[11] = (m.GetXi()<<20)|(m.GetYi()<<10)|m.GetLayer();
						}
					}
				}
				// 爆弾。
				else if(o[0] == 23){
					if(0 <= o[4]){
						int f = o[4]/2;
						int cx = o[1]/100-camX;
						int cy = (o[2]-o[3])/100-camY;
						MapChip m = mapRace_.GetMapChip(o[1]/100, o[2]/100, true);
						int[] arr = InsertGameObject(0, 6, 0, (o[2]/100+10)*500, 54, f, cx, cy, 0, -1, -1, null);
						if(m != null){
							arr[11] = (m.GetXi()<<20)|(m.GetYi()<<10)|m.GetLayer();
						}
					}
				}
			}
		}
		
		//=====================================================================
		/// <summary>
		/// 相性の値からランクを取得。
		/// </summary>
		//=====================================================================
		public int GetCompatiRank(int v)
		{
			// Boundaries are exclusive on the upper side: 69 gives 0, 70 and 99 give 1, 100 gives
			// 2, 115 gives 3, and 130 or more gives 4.
			if(v < 70)
				return 0;
			if(v < 100)
				return 1;
			if(v < 115)
				return 2;
			if(v < 130)
				return 3;
			return 4;
		}
		//=====================================================================
		/// <summary>
		/// パーツ改造機のグループを取得。
		/// </summary>
		//=====================================================================
		public int GetTunePartsGroup(int parts)
		{
			// Returns the index of the first group whose mecWork_ is 5 and whose part matches, or
			// -1 if none matches.
			for(int i = 0; i < groups_.Length; i++){
				Group g = groups_[i];
				if(g.mecWork_==5
				&& g.mecParts_==parts){
					return i;
				}
			}
			return -1;
		}
		//=====================================================================
		/// <summary>
		/// 車改造機のグループを取得。
		/// </summary>
		//=====================================================================
		public int GetTuneCarGroup(int car)
		{
			for(int i = 0; i < groups_.Length; i++){
				Group g = groups_[i];
				if(g.mecWork_==4
				&& g.mecCar_==car){
					return i;
				}
			}
			return -1;
		}
		//=====================================================================
		/// <summary>
		/// 車作業機のグループを取得。
		/// </summary>
		//=====================================================================
		public int GetWorkCarGroup(Car car)
		{
			for(int i = 0; i < groups_.Length; i++){
				Group g = groups_[i];
				// Which work code is matched depends on the car's state: 6 needs work 7 with the
				// car in mecData_, 4 needs 6, 1 needs 1, and 0 needs 3, each compared with car_.
				// Other states always give -1.
				if(car.state_ == 6 && g.mecWork_==7 && g.mecData_.Get<Car>()==car){
					return i;
				}
				
				if(car.state_ == 4 && g.mecWork_==6 && g.car_==car){
					return i;
				}
				if(car.state_ == 1 && g.mecWork_==1 && g.car_==car){
					return i;
				}
				if(car.state_ == 0 && g.mecWork_==3 && g.car_==car){
					return i;
				}
			}
			return -1;
		}
		
		public int GetSpeedFromDevelopRank(int rank){
			// No range check is done: rank must be a valid index into DEVELOPRANK_SPEED.
			return DEVELOPRANK_SPEED[rank];
		}
		
		public void AddErrorLog(string log)
		{
			// Slot 4 of the system save strings works as a rolling log.
			sysSave_.strs[4] += log;
			// When the log is longer than FLAG_LOTTEY, SubstringJ starts at length minus limit, so
			// only the newest characters are kept.
			if(sysSave_.strs[4].Length() > FLAG_LOTTEY){
				sysSave_.strs[4] = sysSave_.strs[4].SubstringJ(sysSave_.strs[4].Length()-FLAG_LOTTEY);
			}
			// A failed save is ignored, so logging never throws to the caller.
			try {
				SaveSystem();
			} catch (System.Exception) {
			}
		}
		//=====================================================================
		/// <summary>
		/// 所有リストをロード（２次元配列版）。
		/// </summary>
		//=====================================================================
		public void LoadTakeData()
		{
			// The tables are rebuilt zero-filled with one row per car, part and character
			// definition. An empty save therefore leaves every entry at 0.
			takeCars_ = JTool.MakeArray<int[][]>(new int[]{ carData_.Length,  10});
			takeParts_ = JTool.MakeArray<int[][]>(new int[]{ partsData_.Length,  8});
			takeCharas_ = JTool.MakeArray<int[][]>(new int[]{ characters_.Length,  7});
			
			// An empty blob means nothing has been saved yet. The zeroed tables are kept.
			if(sysSave_.bins[1].Length == 0){
				// 設定がなければ、何もしない。
				return;
			}

			ByteArrayInputStream bis = null;
			try{
				bis = new ByteArrayInputStream(sysSave_.bins[1]);
				// Each car row takes 1 + 4 * 2 + 5 = 14 bytes, each part row 13 bytes and each
				// character row 7 bytes. For example, 20 cars use 280 bytes. The order must match
				// SaveTakeData exactly.
				for (int i = 0; i < takeCars_.Length; i++) {
					takeCars_[i][0] = StreamUtil.ReadByte(bis);
					takeCars_[i][1] = StreamUtil.ReadShort(bis);
					takeCars_[i][2] = StreamUtil.ReadShort(bis);
					takeCars_[i][3] = StreamUtil.ReadShort(bis);
					takeCars_[i][4] = StreamUtil.ReadShort(bis);
					takeCars_[i][5] = StreamUtil.ReadByte(bis);
					takeCars_[i][6] = StreamUtil.ReadByte(bis);
					takeCars_[i][7] = StreamUtil.ReadByte(bis);
					takeCars_[i][8] = StreamUtil.ReadByte(bis);
					takeCars_[i][9] = StreamUtil.ReadByte(bis);
				}
				for (int i = 0; i < takeParts_.Length; i++) {
					takeParts_[i][0] = StreamUtil.ReadByte(bis);
					takeParts_[i][1] = StreamUtil.ReadShort(bis);
					takeParts_[i][2] = StreamUtil.ReadShort(bis);
					takeParts_[i][3] = StreamUtil.ReadShort(bis);
					takeParts_[i][4] = StreamUtil.ReadShort(bis);
					takeParts_[i][5] = StreamUtil.ReadShort(bis);
					takeParts_[i][6] = StreamUtil.ReadByte(bis);
					takeParts_[i][7] = StreamUtil.ReadByte(bis);
				}
				for (int i = 0; i < takeCharas_.Length; i++) {
					takeCharas_[i][0] = StreamUtil.ReadByte(bis);
					takeCharas_[i][1] = StreamUtil.ReadByte(bis);
					takeCharas_[i][2] = StreamUtil.ReadByte(bis);
					takeCharas_[i][3] = StreamUtil.ReadByte(bis);
					takeCharas_[i][4] = StreamUtil.ReadByte(bis);
					takeCharas_[i][5] = StreamUtil.ReadByte(bis);
					takeCharas_[i][6] = StreamUtil.ReadByte(bis);
				}
			} finally {
				if (bis != null) {
					bis.Close();
				}
				bis = null;
			}
		}
		//=====================================================================
		/// <summary>
		/// 所有リストをセーブ。
		/// </summary>
		//=====================================================================
		public void SaveTakeData()
		{
			ByteArrayOutputStream bos = null;
			try {
				// アプリケーションデータを作成します。
				bos = new ByteArrayOutputStream();
				// Values are written through sbyte and short casts, so only values that fit those
				// widths come back unchanged on load.
				for (int i = 0; i < takeCars_.Length; i++) {
					StreamUtil.WriteByte(bos, (sbyte)takeCars_[i][0]);
					StreamUtil.WriteShort(bos, (short)takeCars_[i][1]);
					StreamUtil.WriteShort(bos, (short)takeCars_[i][2]);
					StreamUtil.WriteShort(bos, (short)takeCars_[i][3]);
					StreamUtil.WriteShort(bos, (short)takeCars_[i][4]);
					StreamUtil.WriteByte(bos, (sbyte)takeCars_[i][5]);
					StreamUtil.WriteByte(bos, (sbyte)takeCars_[i][6]);
					StreamUtil.WriteByte(bos, (sbyte)takeCars_[i][7]);
					StreamUtil.WriteByte(bos, (sbyte)takeCars_[i][8]);
					StreamUtil.WriteByte(bos, (sbyte)takeCars_[i][9]);
				}
				for (int i = 0; i < takeParts_.Length; i++) {
					StreamUtil.WriteByte(bos, (sbyte)takeParts_[i][0]);
					StreamUtil.WriteShort(bos, (short)takeParts_[i][1]);
					StreamUtil.WriteShort(bos, (short)takeParts_[i][2]);
					StreamUtil.WriteShort(bos, (short)takeParts_[i][3]);
					StreamUtil.WriteShort(bos, (short)takeParts_[i][4]);
					StreamUtil.WriteShort(bos, (short)takeParts_[i][5]);
					StreamUtil.WriteByte(bos, (sbyte)takeParts_[i][6]);
					StreamUtil.WriteByte(bos, (sbyte)takeParts_[i][7]);
				}
				for (int i = 0; i < takeCharas_.Length; i++) {
					StreamUtil.WriteByte(bos, (sbyte)takeCharas_[i][0]);
					StreamUtil.WriteByte(bos, (sbyte)takeCharas_[i][1]);
					StreamUtil.WriteByte(bos, (sbyte)takeCharas_[i][2]);
					StreamUtil.WriteByte(bos, (sbyte)takeCharas_[i][3]);
					StreamUtil.WriteByte(bos, (sbyte)takeCharas_[i][4]);
					StreamUtil.WriteByte(bos, (sbyte)takeCharas_[i][5]);
					StreamUtil.WriteByte(bos, (sbyte)takeCharas_[i][6]);
				}
				// The bytes are stored in memory first and then written out by SaveSystem after
				// the stream is closed. A failure in SaveSystem goes back to the caller.
				sysSave_.bins[1] = bos.ToByteArray();
			} finally {
				if (bos != null) {
					bos.Close();
				}
				bos = null;
			}
			
			SaveSystem();
		}
		//=====================================================================
		// テンポラリ描画（３Ｄエフェクト以外などの描画を最下層にします。）
		//=====================================================================
		public void DrawSebScale(Graphics g, float x, float y, float width, float height, Seb seb, int frame, int sx, int sy, int swidth, int sheight)
		{
			// Draws every sprite part of one frame. A value of -1 for a size or source field means
			// the part's own value is used.
			ResourceManager m = seb.GetManager();
			int[][] sprites = seb.GetSprites(frame);
			foreach(int[] param in sprites){
				// A negative image index marks an entry with no image, which is skipped.
				if(param[1] < 0){
					continue;
				}
				// Part fields used here: 2 and 3 are source x and y, 4 and 5 are source width and
				// height, and 6 and 7 are the offset added to the draw position.
				float w = width==-1?param[4]:width;
				float h = height==-1?param[5]:height;
				int tsx = sx==-1?param[2]:sx;
				int tsy = sy==-1?param[3]:sy;
				int tswidth = swidth==-1?param[4]:swidth;
				int tsheight = sheight==-1?param[5]:sheight;
				Image image = m.img[param[1]];
				
				g.DrawScaledImage(image, x+param[6], y+param[7], w, h, tsx, tsy, tswidth, tsheight);
			}
		}
		//---------------------------
		public void DrawSebScale(Graphics g, float x, float y, Seb seb, int frame, float width, float height)
		{
			ResourceManager m = seb.GetManager();
			int[][] sprites = seb.GetSprites(frame);
			foreach(int[] param in sprites){
				if(param[1] < 0){
					continue;
				}
				// Only the destination size can be overridden here, and the source rectangle
				// always comes from the part.
				float w = width;
				float h = height;
				if(w == -1){
					w = param[4];
				}
				if(h == -1){
					h = param[5];
				}
				Image image = m.img[param[1]];
				g.DrawScaledImage(image, x+param[6], y+param[7], w, h, param[2], param[3], param[4], param[5]);
			}
		}
		//---------------------------
		public Graphics BeginTempRender(Graphics g)
		{
			// Returns the same Graphics; any real redirect is set up through bakTemporary_ and
			// undone in EndTempRender.
			return g; // いまは一時変数の用途にしておきます。
		}
		public Graphics EndTempRender(Graphics g, int height)
		{
			// With no saved target, there is nothing to copy back, and the given Graphics is
			// returned.
			if(bakTemporary_ == null){
				return g;
			}
			surface.GameView view = surface.GameView.GetInstance();
			int bw = view.GetSideSoftWidth();
			// The source width w - bw * 2 always works out to 240, while the destination width is
			// the game width minus both side borders.
			int w = 240+bw*2;
			int x = bw-bakTemporary_.GetOriginX();
			// Copies a bottom strip of the given height from imgTemporary_ into the saved target.
			// The source is shifted by the temporary Graphics' origin.
			bakTemporary_.DrawScaledImage(imgTemporary_, x, view.GetGameHeight()-height, view.GetGameWidth()-bw*2, height,
				x+g.GetOriginX(), view.GetGameHeight()-height+g.GetOriginY(), w-bw*2, height);
			
			Graphics bg = bakTemporary_;
			// Clears the field, so a second EndTempRender without a new setup returns its argument
			// unchanged.
			bakTemporary_ = null;
			
			return bg;
		}
		//=====================================================================
		/// <summary>
		/// 言語の読み込み。
		/// </summary>
		//=====================================================================
		public void LoadLanguage(byte[] xls)
		{
			JarInflater inflater = null;
			try {
				string[] arrayStr = null;
				string[][] param = null;
				// Opens the byte archive and reads the two tab-separated tables from it by file
				// name.
				inflater = new JarInflater(xls);
				
				// ソフトキーを作成します。
				arrayStr = StringUtil.LoadStringArray(inflater, "softkey.txt");
				// A missing file gives null, and that table is left as it was.
				if(arrayStr != null){
					param = new string[arrayStr.Length][];
					for(int i = 0; i < param.Length; i++)
					{
						// Each line becomes one row of cells split on tab.
						param[i] = StringUtil.Split(arrayStr[i], "\t", false, false, false);
					}
					Language.SetSoftLabelTable(param);
				}
				
				// テキスを作成します。
				arrayStr = StringUtil.LoadStringArray(inflater, "text.txt");
				if(arrayStr != null){
					param = new string[arrayStr.Length][];
					for(int i = 0; i < param.Length; i++)
					{
						param[i] = StringUtil.Split(arrayStr[i], "\t", false, false, false);
					}
					Language.SetTextTable(param);
				}
			} catch(System.Exception e) {
				// A failure while loading is only logged, and only when Config.PRINT is set. Any
				// table already set stays in place.
				if(Config.PRINT){
					Log.Info(e);
				}
			}finally{
				// The inflater is closed whether loading succeeded or not.
				if (inflater != null) {
					inflater.Close();
				}
			}
		}
	}
}
