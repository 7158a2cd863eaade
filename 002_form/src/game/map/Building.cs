/*
 * Simulates one building placed on a map grid and drives its life tick by tick. Update moves the
 * animation, the construction or upgrade timers, the production stock, the model-249 hen and egg
 * cycle, the lab task and the bubble timers forward, and returns true on the tick a build or
 * upgrade finishes. Game state comes from the AppData singleton, cached in static fields, and the
 * building keeps the chips it covers, with mapchip_ as the chip at the largest x and y corner. The
 * usual order is StartBuild or StartUpgrade, repeated Update calls, then BuildEnd or UpgradeEnd,
 * and DestructEnd to detach it. Saves use Serialize and Deserialize in one fixed field order, and
 * DeserializeFinal must run after every building has loaded so links to other buildings and garage
 * cars can resolve.
 */
using System;
using System.Collections.Generic;
using data;
using bririlin.unity.graph;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using game.factory;
using game.ui;
using bririlin.unity.form;
using form;
using java.io;

using java.lang;
using java.util;

namespace game.map
{
	/// <summary>
	/// All per-instance state is held in public fields. The static cache is filled by the first
	/// Init or static GetAroundRect call, so Check, Update and the Get methods expect one of those
	/// to have run.
	/// </summary>
	public class Building
	{
		/// <summary>
		/// Set lazily from AppData.GetInstance() and shared by every building, together with
		/// chipModels_.
		/// </summary>
		static AppData apdat_;
		static ChipModel[] chipModels_;
		
		// Information
		public Map map_;
		/// <summary>
		/// Null when SetModelId is given -1 and after Dispose; almost every method dereferences it
		/// without a check.
		/// </summary>
		public ChipModel model_;
		/// <summary>
		/// Sprite frame index. GetRotateDirect, GetBaseFrame and GetWayMap also read rotation or
		/// variant from it. It is saved as one byte and read back unsigned, so only 0 to 255
		/// survives a save.
		/// </summary>
		public int frame_;
		/// <summary>
		/// Anchor chip at the maximum x and y corner of the footprint; BuildEnd, ReplaceEnd and
		/// GetAroundRect walk back from it by width and height.
		/// </summary>
		public MapChipF mapchip_;
		/// <summary>
		/// Indexed [row by y][column by x]. Init and Move leave it 1x1 around the anchor, and
		/// Deserialize fills the whole footprint.
		/// </summary>
		public MapChipF[][] mapchips_;
		/// <summary>
		/// Starts at 1 and rises by one in UpgradeEnd. A load forces it back to 1 when the model
		/// has levels and the saved value is not positive.
		/// </summary>
		public int level_;
		/// <summary>
		/// Result of UpdateEnvironment. It is copied as -1 from models that take no part in
		/// environment scoring.
		/// </summary>
		public int environment_;
		
		// Parameter
		public static int fukidashiCount_ = 0;
		/// <summary>
		/// Garage link, restored by DeserializeFinal. Update drops it once apdat_.garage_ no longer
		/// contains the car.
		/// </summary>
		public Car car_;
		/// <summary>
		/// Always written, but read back only when save_.ints[13] is at least 29.
		/// </summary>
		public long date_;
		
		public int points_;
		/// <summary>
		/// True while this building waits in map_.invalidBuildings_. BuildEnd and ReplaceEnd check
		/// it so the building is queued only once, and UpdateAroundInfluence clears it.
		/// </summary>
		public bool invalidAroundInfluence_;
		/// <summary>
		/// Suffix shown after the model name by GetName. SetModelId fills it in when it is empty.
		/// </summary>
		public string name_;
		/// <summary>
		/// Production clock. UpdateCrop moves it forward only by whole production units, so
		/// leftover milliseconds carry into the next tick. UpdateHen uses it to bill the grain
		/// eaten.
		/// </summary>
		public long lastUpdateTime_;
		/// <summary>
		/// Units produced and waiting for Crop. UpdateCrop caps it at GetValue().
		/// </summary>
		public int stock_;
		/// <summary>
		/// General tick counter used by the loop animation, the flag-4294967296 frame cycle and
		/// UpdateCrop, so the three uses share one count.
		/// </summary>
		public int count_;
		/// <summary>
		/// When true, the building keeps running production and lab time even if model flag 8388608
		/// is set.
		/// </summary>
		public bool linkedGate_;
		/// <summary>
		/// Counts down by one per Update while not constructing and stops at zero.
		/// </summary>
		public int coolTime_;
		/// <summary>
		/// CheckCrop refuses a crop within 3000 ms of this time. Crop sets it even when the stock
		/// is empty.
		/// </summary>
		public long lastCropTime_;
		/// <summary>
		/// Index into apdat_.sponsorData_, with -1 meaning none. Only model 221 saves and restores
		/// it.
		/// </summary>
		public int sponsor_;
		/// <summary>
		/// For model 246, the building under construction or upgrade that this office's worker
		/// serves.
		/// </summary>
		public Building constructionSite_;
		/// <summary>
		/// Allocated only for model 249, by SetModelId, BuildEnd and Deserialize.
		/// </summary>
		public HenParam hen_;

		// Speed up
		public bool speedUp_;
		/// <summary>
		/// Remaining speed-up time in milliseconds. UpdateSpeedUpTime reduces it and clears
		/// speedUp_ once it reaches zero.
		/// </summary>
		public long speedUpTime_;
		/// <summary>
		/// Last time speed-up time was charged. UpgradeEnd resets it so the paused upgrade time is
		/// not charged afterwards.
		/// </summary>
		public long speedUpLastTime_;

		/// <summary>
		/// Ring width that UpdateEnvironment scans around the footprint. GetAroundChips also uses
		/// it as a divisor.
		/// </summary>
		public const int AROUND_RANGE = 2;
		/// <summary>
		/// Holds data only between Deserialize and DeserializeFinal: an int[]{x, y} site for model
		/// 246 or a boxed garage index for model 254. It is nulled afterwards.
		/// </summary>
		public object deserialize_;

		/// <summary>
		/// Speed-up price, returned by GetSpeedUpCost. It is also the threshold above which the hen
		/// environment percentage is halved.
		/// </summary>
		public const int SPEEDUP_MEDAL = 50;
		/// <summary>
		/// Speed-up price for model 249 and the base grain per egg in GetHenEatGrain.
		/// </summary>
		public const int SPEEDUP_MEDAL2 = 150;
		public const int SPEEDUP_VALUE = 2;

		/// <summary>
		/// Two bubble slots follow. The logic slot (fukidashi*) is timed out by Update. The draw
		/// slot (drawFukidashi*) is set with draw=true and is never counted down in this class.
		/// </summary>
		public int fukidashiTime_;
		public int fukidashiTimeMax_;
		public int fukidashiNo_;
		public int fukidashiArg_;
		public int drawFukidashiTime_;
		public int drawFukidashiTimeMax_;
		public int drawFukidashiNo_;
		public int drawFukidashiArg_;
		
		/// <summary>
		/// Named indexes into param_.
		/// </summary>
		public const int PRODUCTPARAM_TIME = 0;
		public const int PRODUCTPARAM_END = 1;
		/// <summary>
		/// Ten ints, allocated by SetModelId and saved through StreamUtil.WriteArray.
		/// </summary>
		public int[] param_;

		/// <summary>
		/// Also used as the horizontal offset of the crop effects from the chip's draw position.
		/// </summary>
		public const int FUKIDASHI_HEIGHT = 30;
		
		private object[][] aroundBuildings_;
		
		// Construction
		public bool isConstruct_;
		/// <summary>
		/// Construction progress in milliseconds, clamped to the build time. It grows only on ticks
		/// when a worker is present. lastConstructTime_ is reset every tick, so time without a
		/// worker is dropped rather than banked.
		/// </summary>
		public long lastConstructTime_;
		public long progressConstructTime_;

		/// <summary>
		/// Upgrade timing follows the same rules as construction, with a limit of GetUpgradeTime().
		/// </summary>
		public bool isUpgrade_;
		public long lastUpgradeTime_;
		public long progressUpgradeTime_;

		/// <summary>
		/// Lab task. A type_ of -1 means idle. SetModelId and Deserialize replace it with a new
		/// instance.
		/// </summary>
		public LaboTask laboTask_;
		
		/// <summary>
		/// Timed power-up toggle for buildings where IsPowerUpLabo() is true. Update switches it
		/// off once toggleProgTime_ reaches GetPowerUpLaboTime().
		/// </summary>
		public bool isToggle_;
		public long toggleProgTime_;
		public long toggleLastTime_;
		
		/// <summary>
		/// Binds the building to the chip at (0, 0).
		/// </summary>
		public Building(Map map)
		{
			this.map_ = map;
			Init(0, 0);
		}

		public Building(Map map, int xi, int yi)
		{
			this.map_ = map;
			Init(xi, yi);
		}

		/// <summary>
		/// Fills the static cache on first use. If there is no map or either coordinate is -1, it
		/// returns before binding chips or setting name_, level_, sponsor_ and the speed-up
		/// defaults.
		/// </summary>
		void Init(int xi, int yi)
		{
			if (apdat_ == null) 
			{
				apdat_ = AppData.GetInstance();
				chipModels_ = apdat_.chipModels_;
			}
			if (map_ == null || xi == -1 || yi == -1) return;
			mapchip_ = (MapChipF)map_.mapchips_[yi][xi][0];
			// A one-chip footprint; Deserialize replaces it with the model's full size.
			mapchips_ = new[]{new[]{mapchip_}};
			name_ = string.Empty;
			level_ = 1;
			sponsor_ = -1;
			speedUp_ = false;
			speedUpTime_ = 0;
		}
		
		/// <summary>
		/// Rebinds only this object's map and anchor. The footprint collapses to one chip, and the
		/// chips' own building links are not touched.
		/// </summary>
		public void Move(Map map, int xi, int yi)
		{
			map_ = map;
			mapchip_ = (MapChipF)map_.mapchips_[yi][xi][0];
			mapchips_ = new[]{new[]{mapchip_}};
		}
		
		/// <summary>
		/// When evt is false, timers and progress still advance, but construction and upgrade
		/// completion and lab end events wait for a later tick with evt true. The return value is
		/// true only on the tick BuildEnd or UpgradeEnd runs.
		/// </summary>
		public bool Update(bool evt = true)
		{
			bool complete = false;
			// Production and lab time pause while model flag 8388608 is set, unless linkedGate_ is
			// true.
			bool updension = !Check(8388608) || linkedGate_;
			
			if (IsPowerUpLabo() && isToggle_) {
				// Only positive gaps count, so a clock going backwards cannot reduce progress.
				long p = AppData.GetTimeMillis() - toggleLastTime_;
				if (p > 0) toggleProgTime_ += p;
				if (toggleProgTime_ >= GetPowerUpLaboTime()) isToggle_ = false;
				toggleLastTime_ = AppData.GetTimeMillis();
			}
			
			// アニメーション
			int animation = model_.GetLoopAnimation();
			// The animation value is the number of ticks per frame plus one. With 3, count_ must
			// exceed 3, so the frame steps every 4th tick and wraps at the Seb's frame count.
			if (animation > 0) {
				count_++;
				if (animation < count_) {
					count_ = 0;
					frame_ = (frame_ + 1) % GetSeb(-1).GetMaxFrame();
				}
			}
			
			// 建築士事務所
			if (model_.id_ == 246) {
				Human no = null;
				Human yes = null;
				// Looks for the worker in humans_[2] that is bound to this office and remembers
				// any unbound worker as a fallback; the last match wins in both cases.
				for (int k = 0; k < apdat_.humans_[2].Size(); k++) {
					Human ito = (Human)apdat_.humans_[2].ElementAt(k);
					if (ito.carpenterOffice_ == this) no = ito;
					if (ito.carpenterOffice_ == null) yes = ito;
				}
				
				if (no == null && yes != null) no = yes;
				// If no worker exists, one is created at the cell centre of the construction site,
				// or of this office when there is none, and sent to the site at once.
				if (no == null) {
					no = apdat_.CreateHuman(2, 14);
					Building b = this;
					if (constructionSite_ != null) b = constructionSite_;
					int[] p = apdat_.GetCellCenter(b.mapchip_.GetXi(), b.mapchip_.GetYi());
					no.x_ = p[0];
					no.y_ = p[1];
					if (constructionSite_ != null) no.AddCommandConstruction(constructionSite_);
				}
				no.carpenterOffice_ = this;
				// Frames come in pairs: the even frame shows the worker at home and the odd one
				// shows the worker away. Example: frame 5 gives base 4, and id becomes 5 again
				// only if the worker's cell differs from the anchor.
				int id = frame_ / 2 * 2;
				int[] loc = map_.GetCellLocation((int)no.x_, (int)no.y_);
				if (loc[0] != mapchip_.GetXi() ||
					loc[1] != mapchip_.GetYi()) id++;
				if (id != frame_) SetFrame(id);
			}

			// 人材育成センター
			if (model_.id_ == 221) {
				// Model 221 shows the base frame, plus one while a sponsor is assigned.
				int id = GetBaseFrame();
				if (sponsor_ != -1) id++;
				if (id != frame_) SetFrame(id);
			}

			// ニワトリ小屋
			if (model_.id_ == 249) {
				// mul shares scarce grain among several coops on the factory map. Each eating
				// coop's pending demand is its elapsed time divided by the time per grain.
				// Example: 300 grain against a total demand of 600 gives mul 0.5. With 10 grain or
				// fewer, or only one coop, mul stays 1.
				float mul = 1.0f;
				if (apdat_.GetGrain() > 10 && apdat_.mapFactory_.modelBuildings_[249].Count > 1) {
					int total = 0;
					foreach (Building b in apdat_.mapFactory_.modelBuildings_[249]) {
						if (b.hen_.state_ != HenParam.State.Eat) continue;
						long et = b.GetHenEggTime();
						int eg = b.GetHenEatGrain();
						long diff = AppData.GetTimeMillis() - b.lastUpdateTime_;
						long egt = et / eg;
						total += (int)(diff / egt);
					}
					if (total > 0) mul = AppData.ClampMax((float)apdat_.GetGrain() / total, 1f);
				}
				
				UpdateHen(mul);
			}

			// ATM
			if (model_.Check(4294967296L)) {
				count_++;
				
				int id = 1 + ((count_ % (GetSeb(-1).GetMaxFrame() - 1)));
				if (id != frame_) SetFrame(id);
			}

			// Construct or upgrade
			bool ctorio = false;
			// Progress counts only while some worker in humans_[2] targets this site and runs
			// script 13 first.
			if (isConstruct_ || isUpgrade_) {
				for (int k = 0; k < apdat_.humans_[2].Size(); k++) {
					Human ito = (Human)apdat_.humans_[2].ElementAt(k);
					if (ito.GetConstructionSite() == this &&
						ito.GetFirstScriptId() == 13)
						ctorio = true;
				}
			}
			// On a map that is not updating, progress runs without a worker.
			if (!map_.update_) ctorio = true;
			
			if (isConstruct_) {
				// Build
				if (ctorio) progressConstructTime_ = AppData.Clamp(progressConstructTime_ + (AppData.GetTimeMillis() - lastConstructTime_),
					0, model_.GetBuildTime());
				
				lastConstructTime_ = AppData.GetTimeMillis();
				
				if (evt && progressConstructTime_ >= model_.GetBuildTime()) {
					// The footprint's BSP entries are removed before BuildEnd changes the chips
					// and registered again afterwards.
					for (int i = 0; i < model_.sizeWidth_; i++) {
						for (int j = 0; j < model_.sizeHeight_; j++) {
							map_.UnregistBsp(mapchips_[j][i]);
						}
					}
					
					BuildEnd();
					complete = true;
					
					SetFukidashi(25, 20, true);
					
					for (int i = 0; i < model_.sizeWidth_; i++) {
						for (int j = 0; j < model_.sizeHeight_; j++) {
							map_.RegistBsp(mapchips_[j][i]);
						}
					}
				}
				
				map_.UpdateBuildingList(this);
			} else if (isUpgrade_) {
				// Upgrade
				if (ctorio) progressUpgradeTime_ = AppData.Clamp(progressUpgradeTime_ + (AppData.GetTimeMillis() - lastUpgradeTime_),
					0, GetUpgradeTime());
				
				lastUpgradeTime_ = AppData.GetTimeMillis();
				
				if (evt && progressUpgradeTime_ >= GetUpgradeTime()) {
					UpgradeEnd();
					complete = true;
					
					SetFukidashi(25, 20, true);
				}
				
				map_.UpdateBuildingList(this);
			}
			
			// Laboratory
			if (!IsConstructing()) {
				// Lab and production logic is skipped entirely during construction. Task time
				// accrues only when not paused and not upgrading, but lastTime_ is reset every
				// tick, so paused time is skipped.
				if (IsProduct()) UpdateCrop();
				if (laboTask_.type_ != -1) {
					if (updension && !isUpgrade_) {
						long time = AppData.GetTimeMillis() - laboTask_.lastTime_;
						laboTask_.passageTime_ += time;
						laboTask_.workTime_ += time;
					}
					laboTask_.lastTime_ = AppData.GetTimeMillis();
				}
			
				// クールタイム
				if (coolTime_ > 0) coolTime_--;

				// The first evt tick after the task ends fires its event once: 310 with the
				// technology name, a tab and its next level for research (type 0), or 320 for type
				// 1. A following tick sees endEvent_ set and calls Stop(false). An exception from
				// event 310 is ignored.
				if (laboTask_.end_) {
					if (!laboTask_.endEvent_) {
						if (evt) {
							laboTask_.endEvent_ = true;
							if (laboTask_.type_ == 0) {
								TechnologyData td = laboTask_.target_.Get<TechnologyData>();
								
								try {
									apdat_.ExecEvent(310, 
										td.name_ + "\t" + (td.level_ + 1),
										new[]{td.id_});
								} catch (System.Exception) {}
							} else if (laboTask_.type_ == 1) {
								apdat_.ExecEvent(320, null, null);
							}
						}
					} else laboTask_.Stop(false);
				} else {
					// Consumes queued work items in order while enough workTime_ has built up, and
					// carries the remainder over. After the last item, endFrame_ is whole seconds
					// left over times 20. Example: 2500 ms gives 2 s and frame 40.
					while (laboTask_.workTask_.Size() > 0) {
						int[] wo = (int[])laboTask_.workTask_.FirstElement();
						if (wo[LaboTask.WORKTASK_TIME] > laboTask_.workTime_) break;
						laboTask_.workTime_ -= wo[LaboTask.WORKTASK_TIME];
						laboTask_.EndWorkTask();
					}
					if (laboTask_.workTask_.Size() == 0) {
						laboTask_.end_ = true;
						laboTask_.endFrame_ = AppData.ClampMin((int)(laboTask_.workTime_ / 1000 * 20), 0);
					}
				}
			}
			
			if (fukidashiNo_ != -1) {
				// The old value is compared, so the bubble lasts fukidashiTimeMax_ + 1 updates.
				// Example: with max 20 it expires on the 21st call.
				if (fukidashiTime_++ >= fukidashiTimeMax_) {
					fukidashiNo_ = -1;
					fukidashiCount_++;
					map_.UpdateBuildingList(this);
				}
			}

			// ガレージ
			if (model_.id_ == 254 && !IsConstructing()) {
				// The garage drops its car once the car has left apdat_.garage_.
				if (!isUpgrade_) {
					if (car_ != null) {
						bool remove = false;
						if (!apdat_.garage_.Contains(car_)) remove = true;
						if (remove) car_ = null;
					}
				}
			}

			return complete;
		}

		/// <summary>
		/// Finishes an upgrade. It raises the level, opens SubForm 85 for this building and reports
		/// to AppData. It then unlocks data for the new level and refreshes lab effects and
		/// neighbour influence. The bubble shows only when the top form is the main window.
		/// </summary>
		public void UpgradeEnd()
		{
			FormManagerBase famgr = IApplication.GetCurrentApp().GetFormManager();
			FormBase top = famgr.GetTopForm();
			if (top.CheckMainWindow()) SetFukidashi(25, 20, true);

			isUpgrade_ = false;
			level_++;
			// Speed-up is not charged during an upgrade, so restarting its clock here keeps the
			// upgrade time from being charged later.
			if (speedUp_) speedUpLastTime_ = AppData.GetTimeMillis();
			
			SubForm form1 = new SubForm(85);
			form1.building_ = this;
			famgr.Push(form1);
			apdat_.EndConstruction(this);
			
			// スポンサー
			if (model_.id_ == 221) {
				// Sponsors in state 0 whose officeLevel_ equals the new level become found.
				foreach (SponsorData sd in apdat_.sponsorData_) {
					if (sd != null && sd.state_ == 0 &&
						sd.officeLevel_ == level_) {
						sd.Find();
					}
				}
			}

			if (model_.id_ == 204) {
				// Every technology in state 0 with a positive level limit is found again on each
				// model-204 upgrade.
				foreach (TechnologyData td in apdat_.technologyData_) {
					if (td != null && td.state_ == 0 &&
						td.GetLevelLimit() > 0) {
						td.Find();
					}
				}
			}

			apdat_.UpdateLaboEffect();
			for (int j = 0; j < mapchips_.Length; j++) {
				for (int k = 0; k < mapchips_[j].Length; k++) {
					mapchips_[j][k].UpdateAroundInfluence();
				}
			}
		}

		public void SetModelId(int id)
		{
			SetModelId(id, frame_);
		}

		/// <summary>
		/// Returns early when both model and frame are unchanged. Otherwise it resets both bubble
		/// slots, names an unnamed building from the model's incremented buildCount_ (the first
		/// non-Japanese name is "#1"), and replaces laboTask_ and param_. Calling it on a live
		/// building therefore discards lab progress and params.
		/// </summary>
		public void SetModelId(int id, int frame)
		{
			ChipModel model;
			if (id == -1) model = null; else model = apdat_.chipModels_[id];
			
			if (model == model_ && frame == frame_) return;
			model_ = model;
			frame_ = frame;
			fukidashiNo_ = -1;
			drawFukidashiNo_ = -1;
			if (name_ == null || name_.Length == 0) {
				model_.buildCount_++;
				if (Language.Japanese()) {
					name_ = Language.LT("その<0>", (long)model.buildCount_);
				} else {
					name_ = "#" + model.buildCount_;
				}
			}

			// The rotated model is used only for the hen check below; model_ keeps the model as
			// passed in.
			model = apdat_.ConvertRotateModel(model);
			map_.UpdateBuildingList(this);
			laboTask_ = new LaboTask();
			param_ = new int[10];
			if (model.id_ == 249) hen_ = new HenParam();

			// Only live factory-map buildings force an offscreen redraw, and only when the map is
			// not loading.
			if (!map_.loading_ && map_.update_ && IsFactory()) apdat_.frmGame_.ResetOffscreen();
		}

		public void SetFrame(int frame)
		{
		    // Models with flag 32768 force an offscreen redraw whenever the frame changes.
		    if (frame_ != frame && Check(32768)) {
		        apdat_.frmGame_.ResetOffscreen();
		    }
		    frame_ = frame;
		}

		/// <summary>
		/// Turns a construction site into a finished building. It clears stock and the counter,
		/// gives model 249 a fresh HenParam, fires one-time events, gives model 221 the first
		/// sponsor in state 2 without publicity, finishes every footprint chip and queues an
		/// environment refresh. The popup appears only when the model's build time is positive, and
		/// history records only the first building of a model.
		/// </summary>
		public void BuildEnd(bool skip = false)
		{
			MapChip[][][] mapchips = map_.mapchips_;
			
			ChipModel model = model_; 
			stock_ = 0;
			count_ = 0;
			isConstruct_ = false;
			lastUpdateTime_ = AppData.GetTimeMillis();
			
			if (model.id_ == 249) hen_ = new HenParam();
		
			if (model == null) return;
			if (model.id_ == 216 && !apdat_.CheckAlreadyEvent(331)) apdat_.ExecEvent(331, null, null);
			if (model.id_ == 204 && !apdat_.CheckAlreadyEvent(338)) apdat_.ExecEvent(338, null, null);
			if (model.id_ == 221 && sponsor_ == -1) {
				foreach (SponsorData sd in apdat_.sponsorData_) {
					if (sd != null && sd.state_ == 2 &&
						sd.GetPublicity() == null) {
						sponsor_ = sd.id_;
						break;
					}
				}
			}
			
			apdat_.EndConstruction(this);

			int w = model.GetWidthNum();
			int h = model.GetHeightNum();
			// Walks the footprint back from the anchor. Example: a 2x2 at (10, 7) visits (10,7),
			// (9,7), (10,6), (9,6). Empty cells get a ground chip and the others finish with the
			// skip flag.
			for (int i = 0; i < h; i++) {
				for (int j = 0; j < w; j++) {
					int x = mapchip_.GetXi() - j;
					int y = mapchip_.GetYi() - i;
					MapChipF mapchip = (MapChipF)mapchips[y][x][0];
					if (mapchip == null) {
						map_.Build(AppData.CHIP_GROUND, x, y, (ChipModel.Stock)null, true);
					} else {
						mapchip.BuildEnd(skip);
					}
				}
			}

			// While loading, no environment refresh is queued.
			if (!map_.loading_) {
				if (!invalidAroundInfluence_) map_.invalidBuildings_.AddElement(this);
				invalidAroundInfluence_ = true;
			}

			if (!map_.loading_ && map_.update_) map_.ChangeMapChip();
			map_.UpdateBuildingList(this);

			apdat_.UpdateLaboEffect();
			
		    if (model.GetBuildTime() > 0) apdat_.AddPopupMessage(0, Language.LT("<co=60,100,200><0></co>が完成しました", GetName()));

			if (model.id_ == 221 && !apdat_.CheckAlreadyEvent(426)) apdat_.ExecEvent(426, model.name_, null);

			if (model.buildCount_ == 1) apdat_.history_.Build(model);
		}
		
		/// <summary>
		/// A lighter BuildEnd for a replacement. It keeps stock, state and sponsor, finishes each
		/// occupied chip with skip=true and leaves empty cells alone.
		/// </summary>
		public void ReplaceEnd()
		{
			MapChip[][][] mapchips = map_.mapchips_;
			
			ChipModel model = model_;
			lastUpdateTime_ = AppData.GetTimeMillis();
			
			int w = model.GetWidthNum();
			int h = model.GetHeightNum();
			for (int i = 0; i < h; i++) {
				for (int j = 0; j < w; j++) {
					int x = mapchip_.GetXi() - j;
					int y = mapchip_.GetYi() - i;
					MapChipF mapchip = (MapChipF)mapchips[y][x][0];
					if (mapchip != null) mapchip.BuildEnd(true);
				}
			}

			if (!map_.loading_) {
				if (!invalidAroundInfluence_) map_.invalidBuildings_.AddElement(this);
				invalidAroundInfluence_ = true;
			}

			if (!map_.loading_ && map_.update_) map_.ChangeMapChip();
			map_.UpdateBuildingList(this);
			apdat_.UpdateLaboEffect();
		}

		/// <summary>
		/// Detaches the building from the map. With keep=true, research stays in progress, offices
		/// keep their constructionSite_ link, and Dispose, the map chip change and the lab effect
		/// update are skipped, so model_ stays set.
		/// </summary>
		public void DestructEnd(bool keep = false)
		{
			MapChip[][][] mapchips = map_.mapchips_;
			ChipModel model = model_;
			
			// 研究未完時
			if (!keep && model.id_ == 204 && laboTask_ != null && laboTask_.type_ == 0) {
				laboTask_.Cancel();
			}
			
			// A destroyed office frees its worker, and the worker leaves the game unless it still
			// has a construction site.
			if (model.id_ == 246) {
				Human gen_human = null;
				for (int k = 0; k < apdat_.humans_[2].Size(); k++) {
					Human ito = (Human)apdat_.humans_[2].ElementAt(k);
					if (ito.carpenterOffice_ == this) {
						gen_human = ito;
						break;
					}
				}
				if (gen_human != null) {
					gen_human.carpenterOffice_ = null;
					if (gen_human.GetConstructionSite() == null) {
						apdat_.frmGame_.RemoveHuman(gen_human);
					}
				}
			}
			
			// Offices that were building this one clear their workers' scripts, and unless keep is
			// set they also drop the link.
			if (map_.modelBuildings_ != null) foreach (Building b in map_.modelBuildings_[246]) {
				if (b != null && b.constructionSite_ == this) {
					if (!keep) b.constructionSite_ = null;
					for (int k = 0; k < apdat_.humans_[2].Size(); k++) {
						Human ito = (Human)apdat_.humans_[2].ElementAt(k);
						if (ito.carpenterOffice_ == b) ito.ClearScript();
					}
				}
			}
			
			// All chips are emptied first, and then the references are cleared in a second pass.
			for (int j = 0; j < mapchips_.Length; j++) {
				// 全マップチップを空に
				for (int k = 0; k < mapchips_[j].Length; k++) {
					mapchips_[j][k].DestructEnd();
				}
			}
			
			for (int j = 0; j < mapchips_.Length; j++) {
				// 全マップチップを初期化
				for (int k = 0; k < mapchips_[j].Length; k++) {
				    mapchips_[j][k] = null;
				}
			}
			mapchips_ = null;
			mapchip_ = null;

			map_.buildings_.RemoveElement(this);
			map_.updateBuildings_.RemoveElement(this);
			// The model and type indexes and the cache are updated only outside loading.
			if (!map_.loading_) {
				map_.modelBuildings_[model_.id_].Remove(this);
				if (model_.type_ != -1) map_.modelTypeBuildings_[model_.type_].Remove(this);
				map_.ClearCache();
			}

            if (!keep) {
				if (!map_.loading_ && map_.update_) map_.ChangeMapChip();
                Dispose();
				apdat_.UpdateLaboEffect();
			}
		}

		public int GetUpkeep()
		{
			return model_.upkeepCost_;
		}

		public int GetDestructCost()
		{
			return model_.removalCost_;
		}
		
		/// <summary>
		/// A bit test on the model's flags. The int parameter cannot reach flags above bit 31,
		/// which the code tests through model_.Check with a long instead.
		/// </summary>
		public bool Check(int flag)
		{
			return ((model_.flag_ & flag) != 0);	
		}
		
		public bool IsConstructing()
		{
			return isConstruct_;
		}
		
		/// <summary>
		/// Writes the save record. The field order must match Deserialize exactly, and the
		/// conditional blocks depend on the model id and IsPowerUpLabo, so a reader must know the
		/// model before reading them. The speed-up fields and date_ are always written, but are
		/// read only for newer save_.ints[13] values.
		/// </summary>
		public void Serialize(OutputStream os)
		{
			short ep = -1;
			if (model_ != null) ep = (short)model_.id_;
			StreamUtil.WriteShort(os, ep);
			StreamUtil.WriteByte(os, (byte)frame_);
			StreamUtil.WriteBoolean(os, isConstruct_);
			StreamUtil.WriteLong(os, lastConstructTime_);
			StreamUtil.WriteLong(os, progressConstructTime_);
			StreamUtil.WriteString(os, name_ == null ? string.Empty : name_);
			// Saves the minimum corner mapchips_[0][0], not the anchor mapchip_; Deserialize
			// rebuilds the footprint forward from it.
			StreamUtil.WriteShort(os, (short)mapchips_[0][0].GetXi());
			StreamUtil.WriteShort(os, (short)mapchips_[0][0].GetYi());
			StreamUtil.WriteInt(os, stock_);
			StreamUtil.WriteInt(os, count_);
			StreamUtil.WriteLong(os, lastUpdateTime_);
			StreamUtil.WriteBoolean(os, isUpgrade_);
			StreamUtil.WriteLong(os, lastUpgradeTime_);
			StreamUtil.WriteLong(os, progressUpgradeTime_);
			StreamUtil.WriteInt(os, level_);
			StreamUtil.WriteArray(os, param_, 4);
			StreamUtil.WriteInt(os, coolTime_);

			StreamUtil.WriteBoolean(os, speedUp_);
			StreamUtil.WriteLong(os, speedUpTime_);
			StreamUtil.WriteLong(os, speedUpLastTime_);

			if (IsPowerUpLabo()) {
				StreamUtil.WriteBoolean(os, isToggle_);
				StreamUtil.WriteLong(os, toggleProgTime_);
				StreamUtil.WriteLong(os, toggleLastTime_);
			}

			// 建築士事務所
			if (model_.id_ == 246) {
				StreamUtil.WriteBoolean(os, constructionSite_ != null);
				if (constructionSite_ != null) {
					StreamUtil.WriteInt(os, constructionSite_.mapchip_.GetXi());
					StreamUtil.WriteInt(os, constructionSite_.mapchip_.GetYi());
				}
			}

			// ニワトリ小屋
			if (model_.id_ == 249) hen_.Serialize(os);
			
			// 人材育成センター
			if (model_.id_ == 221) {
				StreamUtil.WriteInt(os, sponsor_);
			}
			
			laboTask_.Serialize(os);
			
			// ガレージ
			if (model_.id_ == 254) {
				int index = -1;
				// The car's position in the garage list; DeserializeFinal reads -1 back as no car.
				index = apdat_.garage_.IndexOf(car_);
				StreamUtil.WriteInt(os, index);
			}
			
			StreamUtil.WriteLong(os, date_);
		}
		
		/// <summary>
		/// Reads the Serialize layout. SetModelId runs first so the size and the model-dependent
		/// blocks are known, and laboTask_ and param_ are then overwritten from the stream. Links
		/// to other objects are only stashed in deserialize_ until DeserializeFinal.
		/// </summary>
		public void Deserialize(InputStream stream, Vector buf)
		{
			int id = StreamUtil.ReadShort(stream);
			frame_ = StreamUtil.ReadUnsignedByte(stream);
			SetModelId(id, frame_);

			isConstruct_ = StreamUtil.ReadBoolean(stream);
			lastConstructTime_ = StreamUtil.ReadLong(stream);
			progressConstructTime_ = StreamUtil.ReadLong(stream);
			name_ = StreamUtil.ReadString(stream);
			
			if (StringEx.Length(name_) == 0) name_ = string.Empty;
			
			int x = StreamUtil.ReadShort(stream);
			int y = StreamUtil.ReadShort(stream);
			int w = model_.GetWidthNum();
			int h = model_.GetHeightNum();
			// Rebuilds the footprint from the saved minimum corner and points each chip back at
			// this building. Example: corner (4, 6) with w=2 and h=3 covers x 4..5 and y 6..8, and
			// the anchor becomes (5, 8).
			mapchips_ = new MapChipF[h][];
			for (int i = 0; i < h; i++) {
				mapchips_[i] = new MapChipF[w];
				for (int j = 0; j < w; j++) {
					mapchips_[i][j] = (MapChipF)map_.mapchips_[y + i][x + j][0];
					mapchips_[i][j].building_ = this;
				}
			}
			mapchip_ = mapchips_[mapchips_.Length - 1][mapchips_[0].Length - 1];
			
			stock_ = StreamUtil.ReadInt(stream);
			count_ = StreamUtil.ReadInt(stream);
			lastUpdateTime_ = StreamUtil.ReadLong(stream);
			isUpgrade_ = StreamUtil.ReadBoolean(stream);
			lastUpgradeTime_ = StreamUtil.ReadLong(stream);
			progressUpgradeTime_ = StreamUtil.ReadLong(stream);
			level_ = StreamUtil.ReadInt(stream);
			param_ = StreamUtil.ReadArray<int[]>(stream, 4);
			coolTime_ = StreamUtil.ReadInt(stream);

			// Older saves lack these fields and keep the defaults.
			if (apdat_.save_.ints[13] >= 19) {
				speedUp_ = StreamUtil.ReadBoolean(stream);
				speedUpTime_ = StreamUtil.ReadLong(stream);
				speedUpLastTime_ = StreamUtil.ReadLong(stream);
			}
			
			if (IsPowerUpLabo()) {
				isToggle_ = StreamUtil.ReadBoolean(stream);
				toggleProgTime_ = StreamUtil.ReadLong(stream);
				toggleLastTime_ = StreamUtil.ReadLong(stream);
			}

			// 建築士事務所
			if (model_.id_ == 246) {
				constructionSite_ = null;
				if (StreamUtil.ReadBoolean(stream)) {
					x = StreamUtil.ReadInt(stream);
					y = StreamUtil.ReadInt(stream);
					deserialize_ = new[]{x, y};
				}
			}

			// ニワトリ小屋
			if (model_.id_ == 249) {
				hen_ = new HenParam();
				hen_.Deserialize(stream);
			}

			if (model_.id_ == 221) sponsor_ = StreamUtil.ReadInt(stream);
			
			laboTask_ = new LaboTask();
			laboTask_.Deserialize(stream);

			// Stored boxed; DeserializeFinal unboxes it with an int cast.
			if (model_.id_ == 254) deserialize_ = StreamUtil.ReadInt(stream);

			if (apdat_.save_.ints[13] >= 29) date_ = StreamUtil.ReadLong(stream);

			if (model_.HasLevel() && level_ <= 0) level_ = 1;
		}

		/// <summary>
		/// Must run after every building has deserialized. The office site is linked only if the
		/// building at the saved cell is still constructing or upgrading. The garage index is
		/// mapped to the car at that position.
		/// </summary>
		public void DeserializeFinal(Vector buf)
		{
			
			// 建築士事務所
			if (model_.id_ == 246 && deserialize_ != null) {
				int[] p = (int[])deserialize_;
				Building b = ((MapChipF)map_.mapchips_[p[1]][p[0]][0]).GetBuilding();
				if (b != null) {
					if (b.IsConstructing() || b.isUpgrade_) this.constructionSite_ = b;
				}
			}

			// ガレージ
			if (model_.id_ == 254) {
				car_ = null;
				int o = (int)deserialize_;
				if (o != -1) car_ = apdat_.garage_[o];
			}

			deserialize_ = null;
		}

		/// <summary>
		/// Splits the Seb id into a group (thousands) and a remainder. Only group 1 with a
		/// remainder of 0 to 2 uses the remainder as the second index. Example: 1002 gives
		/// resChip_[1][2], 1005 gives [1][0], 2003 gives [2][0].
		/// </summary>
		public ResourceManager GetResource()
		{
			int id1 = GetSebId() / 1000;
			int id2 = 0;
			if (id1 == 1 && GetSebId() % 1000 < 3) id2 = GetSebId() % 1000;
			return apdat_.resChip_[id1][id2];
		}
		
		public bool CheckEnable()
		{
			return !IsConstructing();
		}
		
		public void SetFukidashi(int id, int time)
		{
			SetFukidashi(id, time, false);
		}
		
		/// <summary>
		/// Replaces the slot's bubble and restarts its timer only when CheckFukidashiPriority
		/// allows the new id over the current one. A rejected bubble still triggers
		/// UpdateBuildingList.
		/// </summary>
		public void SetFukidashi(int id, int time, bool draw, int arg = 0)
		{
			if (draw) {
				if (apdat_.CheckFukidashiPriority(id, drawFukidashiNo_)) {
					drawFukidashiNo_ = id;
					drawFukidashiTimeMax_ = time;
					drawFukidashiTime_ = 0;
					drawFukidashiArg_ = arg;
				}
			} else {
				if (apdat_.CheckFukidashiPriority(id, fukidashiNo_)) {
					fukidashiNo_ = id;
					fukidashiTimeMax_ = time;
					fukidashiTime_ = 0;
					fukidashiArg_ = arg;
				}
			}
			map_.UpdateBuildingList(this);
		}
		
		public int GetHeight()
		{
			// A building under construction reports zero height.
			if (IsConstructing()) return 0;
			return model_.height_;
		}
		
		public void Dispose()
		{
			model_ = null;
			mapchip_ = null;
			if (mapchips_ != null) {
				for (int i = 0; i < mapchips_.Length; i++) {
					for (int j = 0; j < mapchips_[i].Length; j++) {
						mapchips_[i][j] = null;
					}
					mapchips_[i] = null;
				}
				mapchips_ = null;
			}
		}
		
		/// <summary>
		/// Model name, then a space and name_ when name_ is not empty.
		/// </summary>
		public string GetName()
		{
			string str = model_.name_;
			if (name_.Length > 0) str = str + " " + name_;
			return str;
		}
		
		/// <summary>
		/// Active construction or either bubble keeps a building updating even without a chip or
		/// model. Otherwise only producers qualify.
		/// </summary>
		public bool IsUpdatePossible()
		{
			if (isConstruct_ || isUpgrade_) return true;
			if (fukidashiNo_ != -1 || drawFukidashiNo_ != -1) return true;
			if (mapchip_ == null || model_ == null) return false;
			if (IsProduct()) return true;
			return false;
		}
		
		public int GetWidthNum()
		{
			return model_.GetWidthNum();
		}
		
		public int GetHeightNum()
		{
			return model_.GetHeightNum();
		}
		
		public bool CheckDestruction()
		{
			return model_.CheckDestruction();
		}
		
		public bool IsFactory()
		{
			return map_ == apdat_.mapFactory_;
		}
		
		/// <summary>
		/// Needs at least 5% of capacity (minimum 1) in stock and more than 3 s since the last
		/// crop. Example: capacity 30 needs 1 and capacity 200 needs 10.
		/// </summary>
		public bool CheckCrop()
		{
			if (!IsProduct() || GetValue() <= 0) return false;
			return (stock_ >= AppData.ClampMin(GetValue() * 5 / 100, 1)) &&
				(AppData.GetTimeMillis() - lastCropTime_ > 3000);
		}

		/// <summary>
		/// A full, paused, upgrading or constructing producer keeps its clock at now, so idle time
		/// is never credited. While a lab task runs the clock is also held.
		/// </summary>
		public void UpdateCrop() {
			if (!IsProduct()) return;
			bool updension = !Check(8388608) || linkedGate_;
			
			// 生産
			if (stock_ >= GetValue() || !updension || isUpgrade_ || IsConstructing()) {
				count_ = 0;
				lastUpdateTime_ = AppData.GetTimeMillis();
			} else {
				count_++;
				if (speedUp_) count_++;

				if (laboTask_ != null && laboTask_.type_ != -1) {
					lastUpdateTime_ = AppData.GetTimeMillis();
				} else {
					int in_ = GetValue();
					if (in_ > 0) {
						// Time per unit uses the level-1 product time divided by the current
						// capacity. Example: 60000 ms and capacity 30 give t = 2000. A 5000 ms gap
						// adds 2 units and moves the clock by 4000, leaving 1000 ms for next time.
						long t = model_.GetProductTime(1) / in_;
						long diff = AppData.GetTimeMillis() - lastUpdateTime_;
						if (diff >= t) {
							long d = diff / t;
							long add = stock_ + d;

							if (speedUp_) {
								add += Graph.Easing(0, d, diff, speedUpLastTime_);
							}
							
							if (add >= in_) add = in_;
							stock_ = (int)add;
							lastUpdateTime_ += d * t;
						}
					}
				}
			}

			UpdateSpeedUpTime();
		}

		/// <summary>
		/// Runs the model-249 coop once per tick. It moves flying eggs, launches a queued egg in
		/// Spawn state, switches between Eat and Idle, turns grain into egg experience and egg
		/// items, and charges speed-up time. mul scales the grain taken (see Update).
		/// </summary>
		public void UpdateHen(float mul = 1) {
			if (model_.id_ != 249) return;

			hen_.frame_++;
			if (speedUp_ && hen_.state_ == HenParam.State.Eat) hen_.frame_++;

			// Iterates backwards so RemoveAt does not skip eggs. Each tick moves an egg by its
			// velocity, with 0.5 gravity on height. The first ground hit bounces it back with half
			// the vertical and horizontal speed, and the second adds the item to Store and starts
			// a 20-tick pop.
			for (int i = hen_.layEggs_.Count - 1; i >= 0; i--) {
				HenParam.Egg egg = hen_.layEggs_[i];
				if (egg.state_ == 0) {
					egg.x_ += egg.vx_;
					egg.y_ += egg.vy_;
					egg.h_ += egg.vh_;

					if (egg.h_ <= 0) {
						if (egg.bounce_ == 0) {
							egg.bounce_++;
							egg.h_ *= -1;
							egg.vh_ *= -0.5f;
							egg.vx_ *= 0.5f;
						} else {
							Store store = Store.GetInstance();
							store.Add(apdat_.itemData_[egg.egg_], 1);
							apdat_.frmGame_.popEggs_.Add(apdat_.itemData_[egg.egg_]);
							egg.vh_ = 0;
							egg.state_ = 1;
							egg.frame_ = 0;
							apdat_.PlaySe(7);
						}
					} else egg.vh_ -= 0.5f;
				} else {
					egg.frame_++;
					if (egg.frame_ >= 20) hen_.layEggs_.RemoveAt(i);
				}
			}

			if (hen_.state_ == HenParam.State.Spawn) {
				// On frame 1 the first queued egg is launched from the coop offset. The launch
				// speed grows by 0.2 for each egg already in flight: with none, the factor is 0.6
				// (vx -0.6, vh 1.8), and with one it is 0.8.
				if (hen_.frame_ == 1) {
					int[] d = GetHenOffset();
					HenParam.Egg egg = new HenParam.Egg
					{
						egg_ = hen_.eggs_[0],
						x_ = d[0] - 5,
						y_ = d[1],
						h_ = 5,
						vx_ = -1 * (0.8f + ((hen_.layEggs_.Count - 1) * 0.2f)),
						vh_ = 3 * (0.8f + ((hen_.layEggs_.Count - 1) * 0.2f))
					};

					hen_.layEggs_.Add(egg);
					hen_.eggs_.RemoveAt(0);
					apdat_.PlaySe(51);
				}

				if (hen_.frame_ >= 20) hen_.ChangeState(HenParam.State.Idle);
			}

			if (hen_.state_ != HenParam.State.Spawn) {
				int glain = apdat_.GetGrain();
				bool updension = !Check(8388608) || linkedGate_;

				// The hen rests when it has EGGMAX queued eggs, when production is paused, during
				// an upgrade or construction, or when there is no grain.
				if (hen_.eggs_.Count >= HenParam.EGGMAX || !updension || isUpgrade_ || IsConstructing() || glain <= 0) {
					hen_.ChangeState(HenParam.State.Idle);
				} else hen_.ChangeState(HenParam.State.Eat);

				if (hen_.state_ == HenParam.State.Eat) {
					// egt is the milliseconds per grain. Example: an egg time of 300000 and 150
					// grain per egg give 2000 ms, so a 10 s gap allows 5 grain. The amount is
					// capped by the stock and by lastGrain_ from the previous tick.
					long et = GetHenEggTime();
					int eg = GetHenEatGrain();
					long diff = AppData.GetTimeMillis() - lastUpdateTime_;
					long egt = et / eg;
					int gr = AppData.ClampMax((int)(diff / egt * mul), apdat_.GetGrain());
					gr = AppData.ClampMax(gr, hen_.lastGrain_);

					while (gr > 0 && hen_.eggs_.Count < HenParam.EGGMAX) {
						// Eats only what is missing for the next egg. The clock advances before
						// the speed-up bonus is added, so bonus grain takes no time.
						int addeat = AppData.ClampMax(gr, GetHenEatGrain() - hen_.eatGrain_);
						lastUpdateTime_ += addeat * egt;

						if (speedUp_) addeat = AppData.ClampMax(
							addeat + (int)Graph.Easing(0, addeat, diff, speedUpLastTime_), 
							GetHenEatGrain() - hen_.eatGrain_);

						hen_.eatGrain_ += addeat;
						gr -= addeat;
						apdat_.SubGrain(addeat);

						if (hen_.eatGrain_ >= GetHenEatGrain()) {
							hen_.eatGrain_ -= GetHenEatGrain();
							hen_.eggExp_ += GetHenEggExp();

							int max = 0;
							ItemData maxid = null;
							// Finds the egg item with the highest experience among entries from
							// index 1, which is used when the experience exceeds every tier.
							for (int i = 1; i < apdat_.eggItemData_.Length; i++) {
								ItemData dat = apdat_.eggItemData_[i];
								if (max < dat.composeExperience_) {
									max = dat.composeExperience_;
									maxid = dat;
								}
							}


							// Picks the first tier whose threshold is above eggExp_.
							// Util.Random(max1) is compared with the progress past the lower tier,
							// so more progress favours the upper tier. The chosen egg's experience
							// is then subtracted. Example: tiers at 100 and 300 with eggExp_ 200
							// give ra 100 and max1 200.
							for (int i = 1; i < apdat_.eggItemData_.Length; i++) {
								ItemData dat = apdat_.eggItemData_[i];
								if (hen_.eggExp_ < dat.composeExperience_) {
									int ra = AppData.ClampMin(hen_.eggExp_ - apdat_.eggItemData_[i - 1].composeExperience_, 0);
									int max1 = dat.composeExperience_ - apdat_.eggItemData_[i - 1].composeExperience_;

									ItemData id = apdat_.eggItemData_[i - 1];
									if (Util.Random(max1) < ra) id = dat;

									hen_.eggExp_ = AppData.ClampMin(hen_.eggExp_ - id.composeExperience_, 0);
									hen_.eggs_.Add(id.id_);
									break;
								} else if (i == apdat_.eggItemData_.Length - 1) {
									hen_.eggExp_ = AppData.ClampMin(hen_.eggExp_ - maxid.composeExperience_, 0);
									hen_.eggs_.Add(maxid.id_);
									break;
								}
							}
						}
					}
					// After a tick with no recorded grain, the clock restarts so time without
					// grain is not billed. The current grain is stored to cap the next tick.
					if (hen_.lastGrain_ <= 0) lastUpdateTime_ = AppData.GetTimeMillis();
					hen_.lastGrain_ = apdat_.GetGrain();
					
					if (hen_.eggs_.Count >= HenParam.EGGMAX) hen_.ChangeState(HenParam.State.Idle);
				}

				if (hen_.state_ != HenParam.State.Eat) {
					lastUpdateTime_ = AppData.GetTimeMillis();
				}
			}

			UpdateSpeedUpTime();
		}

		/// <summary>
		/// Charges the time since the last charge against speed-up. During construction or upgrade
		/// both the charge and the clock stop.
		/// </summary>
		void UpdateSpeedUpTime() {
			if (speedUp_ && !IsConstructing() && !isUpgrade_) {
				long diff = AppData.GetTimeMillis() - speedUpLastTime_;
				speedUpTime_ = AppData.ClampMin(speedUpTime_ - diff, 0);
				if (speedUpTime_ <= 0) speedUp_ = false;
				speedUpLastTime_ += diff;
			}
		}

		public long GetHenEggTime() {
			return GetProductTime();
		}

		public int GetHenEggExp() {
			return GetValue() * 5;
		}

		/// <summary>
		/// 150 grain at level 1, plus 250 times (level-1) squared. Level 2 needs 400 and level 3
		/// needs 1150.
		/// </summary>
		public int GetHenEatGrain()
		{
			int level = level_ - 1;
			return SPEEDUP_MEDAL2 + level * 0 + level * level * 250;
		}

		static int[] GetHenOffset_Result = new int[2];
		/// <summary>
		/// Returns one shared static array, so callers must copy it before the next call if they
		/// need to keep it.
		/// </summary>
		public static int[] GetHenOffset() {
			GetHenOffset_Result[0] = 34;
			GetHenOffset_Result[1] = 14;
			return GetHenOffset_Result;
		}
		
		/// <summary>
		/// Model value at the level. Producers add the Product skill percentage and then round.
		/// Example: 100 with a 20% skill gives 120 before rounding. The environment bonus is added
		/// unless bonus is false.
		/// </summary>
		public int GetValue(bool bonus = true, int level = -1)
		{
			if (level == -1) level = level_;
			int value = model_.GetValue(level);
			
			if (IsProduct()) {
				value = value + value * apdat_.GetSkillValue(SkillData.Script.Product) / 100;
				value = Util.GetRoundValue(value);
			}
			
			if (bonus) value += GetEnvironmentBonus();
			return value;
		}
		
		public long GetProductTime(int level = -1)
		{
			if (level == -1) level = level_;
			return model_.GetProductTime(level);
		}
		
		public long GetUpgradeCost(int level = -1)
		{
			if (level == -1) level = level_;
			return model_.GetUpgradeCost(level);
		}
		
		/// <summary>
		/// Depends only on the level through TimeManager, not on the model.
		/// </summary>
		public long GetUpgradeTime(int level = -1)
		{
			if (level == -1) level = level_;
			return TimeManager.GetTime(TimeManager.Type.Upgrade, level);
		}
		
		/// <summary>
		/// The level argument is not used; the sprite always follows the current level's Seb id.
		/// </summary>
		public Seb GetSeb(int level = -1)
		{
			return GetResource().seb[GetSebId() % 1000];
		}
		
		public int GetSebId(int level = -1)
		{
			if (level == -1) level = level_;
			return model_.GetSebId(level);
		}
		
		/// <summary>
		/// Blocked at the model's maximum level or while a lab task is active.
		/// </summary>
		public bool IsUpgradePossible()
		{
			// レベルアップ
			if (level_ >= model_.GetLevelMax()) return false;
			if (laboTask_ != null && laboTask_.type_ != -1) return false;
			return true;
		}
		
		/// <summary>
		/// Moves stock into the matching resource. Fuel, nitro and points are capped by free
		/// capacity, and when the target is full a toast is shown and nothing is taken. Money is
		/// not capped. Example: stock 40, fuel 80 of 100 moves 20 and leaves 20.
		/// </summary>
		public void Crop()
		{
			lastCropTime_ = AppData.GetTimeMillis();
			if (stock_ <= 0) return;
			int v = stock_;

			if (model_.productType_ == 2) {
				v = AppData.ClampMax(stock_, apdat_.GetFuelMax() - apdat_.GetFuel());
				if (v <= 0) {
					Toast.Add(Language.LT("燃料タンクが満杯です", string.Empty), Toast.COLOR_AQUA);
					return;
				}
				CropFuel(v);

				// 発掘チュートリアル
				if (apdat_.save_.ints[66] == 1 && !apdat_.CheckAlreadyEvent(332)) {
					apdat_.ExecEvent(332, null, null);
					apdat_.save_.ints[66] = 0;
				}
			} else if (model_.productType_ == 3) {
				v = AppData.ClampMax(stock_, apdat_.GetNitroMax() - apdat_.GetNitro());
				if (v <= 0) {
					Toast.Add(Language.LT("ナイトロタンクが満杯です", string.Empty), Toast.COLOR_AQUA);
					return;
				}
				CropNitro(v);
			} else if (model_.productType_ == 1) {
				v = AppData.ClampMax(stock_, apdat_.GetPointMax() - apdat_.GetPoint());
				if (v <= 0) {
					Toast.Add(Language.LT("研究データが最大です", string.Empty), Toast.COLOR_AQUA);
					return;
				}
				CropPoint(v);
			} else if (model_.productType_ == 0) {
				CropMoney(v);
			}
			stock_ -= v;
		}

		/// <summary>
		/// Plays the sound and effects at the anchor chip's draw position and adds v. It changes no
		/// stock, which is left to Crop.
		/// </summary>
		public void CropFuel(int v) {
			apdat_.PlaySe(69);
			apdat_.AddEffectFireWorks(mapchip_.GetXi(), mapchip_.GetYi(),
				mapchip_.GetDrawX() + FUKIDASHI_HEIGHT, mapchip_.GetDrawY() - 10, 0);
			apdat_.AddFuel(v);
			apdat_.AddEffectFuel(mapchip_.GetXi(), mapchip_.GetYi(), 
				mapchip_.GetDrawX() + FUKIDASHI_HEIGHT, mapchip_.GetDrawY() - 25, v);
		}

		public void CropNitro(int v) {
			apdat_.PlaySe(71);
			apdat_.AddEffectFireWorks(mapchip_.GetXi(), mapchip_.GetYi(),
				mapchip_.GetDrawX() + FUKIDASHI_HEIGHT, mapchip_.GetDrawY() - 10, 0);
			apdat_.AddNitro(v, true);
			apdat_.AddEffectNitro(mapchip_.GetXi(), mapchip_.GetYi(), 
				mapchip_.GetDrawX() + FUKIDASHI_HEIGHT, mapchip_.GetDrawY() - 25, v);
		}

		public void CropPoint(int v) {
			apdat_.PlaySe(68);
			apdat_.AddEffectFireWorks(mapchip_.GetXi(), mapchip_.GetYi(),
				mapchip_.GetDrawX() + FUKIDASHI_HEIGHT, mapchip_.GetDrawY() - 10, 0);
			apdat_.AddPoint(v);
			apdat_.AddEffectPoint(mapchip_.GetXi(), mapchip_.GetYi(),
				mapchip_.GetDrawX() + FUKIDASHI_HEIGHT, mapchip_.GetDrawY() - 25, v);
		}

		public void CropMoney(int v) {
			apdat_.PlaySe(70);
			apdat_.AddEffectFireWorks(mapchip_.GetXi(), mapchip_.GetYi(),
				mapchip_.GetDrawX() + FUKIDASHI_HEIGHT, mapchip_.GetDrawY() - 10, 0);
			apdat_.AddMoney(v, true);
			apdat_.AddEffectSurplus(mapchip_.GetXi(), mapchip_.GetYi(), 
				mapchip_.GetDrawX() + FUKIDASHI_HEIGHT, mapchip_.GetDrawY() - 25, v);
		}
		

		/// <summary>
		/// Unlike StartUpgrade, this does not call apdat_.StartConstruction; BuildEnd later calls
		/// EndConstruction.
		/// </summary>
		public void StartBuild()
		{
			isConstruct_ = true;
			lastConstructTime_ = AppData.GetTimeMillis();
			progressConstructTime_ = 0;
		}

		public void StartUpgrade()
		{
			isUpgrade_ = true;
			lastUpgradeTime_ = AppData.GetTimeMillis();
			progressUpgradeTime_ = 0;
			
			// Starting an upgrade throws away uncropped stock.
			if (IsProduct()) stock_ = 0;
			apdat_.StartConstruction(this);
		}
		
		static int[] getAroundRect_tmp = new int[4];
		/// <summary>
		/// Returns the shared static array, which the next GetAroundRect call overwrites.
		/// </summary>
		private Int32[] GetAroundRect(int range)
		{
			return GetAroundRect(model_, mapchip_.GetXi(), mapchip_.GetYi(), frame_, range);
		}
		
		/// <summary>
		/// Returns {x, y, width, height} for the footprint, grown by one cell plus range-1 on each
		/// side, with the footprint measured back from the anchor. Example: a 2x2 at (10, 7) with
		/// range 2 gives {7, 4, 6, 6}. If the left edge works out to exactly -1, no one-cell growth
		/// is applied.
		/// </summary>
		public static Int32[] GetAroundRect(ChipModel model, int x, int y, int frame, int range)
		{
			if (apdat_ == null) {
				apdat_ = AppData.GetInstance();
				chipModels_ = apdat_.chipModels_;
			}

			MapChip[][][] mapchips = apdat_.mapFactory_.mapchips_;
			
			int w = model.GetWidthNum();
			int h = model.GetHeightNum();
			int x1 = x - (w - 1);
			int y1 = y - (h - 1);
			if (x1 != -1) {
				x1--;
				y1--;
				w += 2;
				h += 2;
			}
			
			range--;
			getAroundRect_tmp[0] = x1 - range;
			getAroundRect_tmp[1] = y1 - range;
			getAroundRect_tmp[2] = w + range * 2;
			getAroundRect_tmp[3] = h + range * 2;
			
			return getAroundRect_tmp;
		}
		
		static int[] getAroundChips_tmp;
		static bool[][] getAroundChips_check;
		/// <summary>
		/// Counts neighbouring buildings by model id in the outer ring of the range rectangle and
		/// skips cells under construction. A chip's building model is counted too when it differs
		/// from the chip model. excludeDouble counts each building once. The counts array is static
		/// and shared, so the next call overwrites it.
		/// </summary>
		public int[] GetAroundChips(int range = 1, bool excludeDouble = false)
		{
			MapChip[][][] mapchips = map_.mapchips_;
			if (getAroundChips_tmp == null) getAroundChips_tmp = new int[apdat_.chipModels_.Length];
			for (int i = 0; i < getAroundChips_tmp.Length; getAroundChips_tmp[i++] = 0);

			if (getAroundChips_check == null) getAroundChips_check = JTool.MakeArray<bool[][]>(100, 100);
			// The visit grid is reset only over the map's own size, and each cell is counted once
			// per call.
			for (int i = 0; i < mapchips.Length; i++) for (int j = 0; j < mapchips[i].Length; j++) getAroundChips_check[i][j] = false;
			
			Int32[] rect = GetAroundRect(range);
			Vector bsList = null;
			if (excludeDouble) bsList = new Vector();
			
			for (int i = 0; i < rect[3]; i++) {
				for (int j = 0; j < rect[2]; j++) {
					if (range / AROUND_RANGE < i && i < rect[3] - range &&
						range / AROUND_RANGE < j && j < rect[2] - range) continue;
					
					int x = (rect[0] + j);
					int y = (rect[1] + i);
					if (!map_.CheckSpace(x, y)) continue;
					MapChipF mapchip = (MapChipF)mapchips[y][x][0];
					Building b = mapchip == null ? null : mapchip.GetBuilding();
					if (b == null || b.IsConstructing()) continue;
					
					if (getAroundChips_check[y][x]) continue;
					getAroundChips_check[y][x] = true;
					
					ChipModel md = mapchip.GetModel();
					if (md != null) {
						bool flag = true;
						Building b1 = mapchip.GetBuilding();
						if (excludeDouble && b1 != null) {
							if (bsList.IndexOf(b1) != -1) flag = false;
							else bsList.AddElement(b1);
						}
						
						if (flag) getAroundChips_tmp[md.id_]++;
					}
					Building b2 = mapchip.GetBuilding();
					if (b2 != null && b2.model_ != md) {
						bool flag = true;
						if (excludeDouble) {
							if (bsList.IndexOf(b2) != -1) flag = false;
							else bsList.AddElement(b2);
						}
						
						if (flag) getAroundChips_tmp[b2.model_.id_]++;
					}
				}
			}
			
			return getAroundChips_tmp;
		}

		static bool[] parkingBuffer_ = new bool[10];
		/// <summary>
		/// Ranks a cell by its position in the w x h ring. Outer corners are 4, cells beside them
		/// on the outer edge are 3, the rest of the outer edge is 2, inner-ring corners are 1, and
		/// anything else is 0. Example in 6x6: (0,0)=4, (1,0)=3, (2,0)=2, (1,1)=1, (2,1)=0.
		/// </summary>
		public static int GetEnvironmentEffectPower(int x, int y, int w, int h)
		{
			if (y == 0 || y == h - 1) {
				if (x == 0 || x == w - 1) return 4;
				if (x == 1 || x == w - 2) return 3;
				return 2;
			} else if (x == 0 || x == w - 1) {
				if (y == 1 || y == h - 2) return 3;
				return 2;
			} else if (y == 1 || y == h - 2) {
				if (x == 1 || x == w - 2) return 1;
				return 0;
			} else if (x == 1 || x == w - 2) {
				return 0;
			}
			return 0;
		}
		
		/// <summary>
		/// Always clears the pending flag and removes the building from the queue, but recomputes
		/// only if it is still in map_.buildings_.
		/// </summary>
		public void UpdateAroundInfluence(bool show)
		{
			invalidAroundInfluence_ = false;
			if (map_ == null) return;

			map_.invalidBuildings_.RemoveElement(this);
			if (map_.buildings_.IndexOf(this) != -1) UpdateEnvironment(show);
		}
		
		/// <summary>
		/// Starts from the building's own facility value and adds weighted values from facility
		/// neighbours (flag 1048576) in a two-cell ring, then the facility paint percentage with a
		/// minimum of +1. A neighbour covering several ring cells adds once per cell. When show is
		/// true it bubbles the change in value percentage.
		/// </summary>
		public int UpdateEnvironment(bool show)
		{
			MapChip[][][] mapchips = map_.mapchips_;
			ChipModel model = model_;
			
			if (model.environment_ == -1) {
				environment_ = model.environment_;
				return environment_;
			}

			int maxval = 0;
			// The percentage before the recompute. Example: a base value of 100 showing 120 gives
			// maxval 120.
			if (GetValue(false) > 0) maxval = GetValue() * 100 / GetValue(false);

			environment_ = model.GetFacilEnvironment(level_);
			// Sites under construction and facilities themselves do not collect from neighbours.
			if (IsConstructing() || Check(1048576)) return environment_;
			
			Int32[] rect = GetAroundRect(AROUND_RANGE);
			for (int i = 0; i < rect[3]; i++) {
				for (int j = 0; j < rect[2]; j++) {
					// Skips the footprint itself, so only the two outer rows and columns are
					// scanned.
					if (1 < i && i < rect[3] - 2 &&
						1 < j && j < rect[2] - 2) continue;
						
					int x = (rect[0] + j);
					int y = (rect[1] + i);
					if (!map_.CheckSpace(x, y)) continue;
					if (mapchips[y][x][0] == null) continue;
					MapChipF mapchip = (MapChipF)mapchips[y][x][0];
					ChipModel around_model = mapchip.GetModel();
					Building around_building = mapchip.GetBuilding();
					if (around_building != null && around_building.IsConstructing()) continue;
					
					int val = 0;
					if (around_model != null && around_model.Check(1048576L)) {
						int level = 1;
						if (around_building != null) level = around_building.level_;
						val = around_model.GetFacilEnvironment(level);
					}
					if (val > 0) {
						// The weight divides the value: rank 0 keeps it, and ranks 1 to 4 divide
						// by 2, 4, 8 and 10.
						int pow_ = GetEnvironmentEffectPower(j, i, rect[2], rect[3]);
						
						if (pow_ == 0) val = val;
						else if (pow_ == 1) {
							val /= 2;
						} else if (pow_ == 2) {
							val /= 4;
						} else if (pow_ == 3) {
							val /= 8;
						} else if (pow_ == 4) {
							val /= 10;
						}
						environment_ += val;
					}
				}
			}

			float paint = apdat_.aubBonusData_[AubBonusData.ID_FACILITY].GetValue();
			if (paint > 0) environment_ += AppData.ClampMin((int)(environment_ * paint / 100.0f), 1);
			
			if (show) {
				int hugam = 0;
				// The gain or loss in percentage points. Example: 120 before and 130 now gives
				// bubble 57 with argument 10, and a drop gives bubble 58.
				if (GetValue(false) > 0) hugam = GetValue() * 100 / GetValue(false) - maxval;
				
				if (hugam != 0) {
					if (hugam > 0) {
						SetFukidashi(57, 40, true, hugam);
					} else {
						SetFukidashi(58, 40, true, hugam);
					}
				}
			}
			return environment_;
		}
		
		public int GetEnvironmentPower()
		{
			int power = environment_;
			if (power <= 0) return 0;

			int p = power;
			return AppData.ClampMin(p, 1);
		}
		
		/// <summary>
		/// First takes the saved percentage for the product type from save_.ints[131] to [134],
		/// with the types matching Crop: 0 money, 1 points, 2 fuel, 3 nitro. Environment then adds
		/// more.
		/// </summary>
		public int GetEnvironmentBonus()
		{
			int factPow = 0;
			int value = GetValue(false);
			if (model_.productType_ == 0) {
				factPow = value * apdat_.save_.ints[131] / 100;
			}
			if (model_.productType_ == 1) {
				factPow = value * apdat_.save_.ints[132] / 100;
			}
			if (model_.productType_ == 2) {
				factPow = value * apdat_.save_.ints[133] / 100;
			}
			if (model_.productType_ == 3) {
				factPow = value * apdat_.save_.ints[134] / 100;
			}
			
			int power = GetEnvironmentPower();
			if (power > 0) {
				// 鶏小屋
				if (model_.id_ == 249) {
					// For the coop, room is half the power above the model's environment value,
					// used as a percent and halved beyond SPEEDUP_MEDAL. Example: power 150 and
					// base 10 give 70, then 60. div2 passes three threshold steps at value/10,
					// value/5 and value/2 before it is added.
					int room = (power - model_.environment_) / 2;
					if (SPEEDUP_MEDAL < room) room = SPEEDUP_MEDAL + (room - SPEEDUP_MEDAL) / 2;

					int div2 = (power - model_.environment_) / 2;
					if (value / 10 < div2) div2 = value / 10 + (div2 - value / 10 / 2);
					if (value / 5 < div2) div2 = value / 5 + (div2 - value / 5 / 2);
					if (value / 2 < div2) div2 = value / 2 + (div2 - value / 2 / 2);

					factPow += value * (room) / 100 + div2;
				} else {
					int up = 0;
					// The percentage is power times environmentBonus_ / 100, with the part above
					// environmentReduce_ halved. Example: power 80, bonus 50 and reduce 30 give
					// 40, then 35, and value 200 gains 70. Power above the model's own value
					// grants at least 1.
					up = power * model_.environmentBonus_ / 100;
					if (up > model_.environmentReduce_) {
						// 減衰
						up = model_.environmentReduce_ + (up - model_.environmentReduce_) / 2;
					}
					int x = value * up / 100;
					if (power > model_.environment_) x = AppData.ClampMin(x, 1);
					factPow += x;
				}
			}
			
			return Util.GetRoundValue(factPow);
		}
		
		public int GetMecTrainings() {
		    return model_.GetMecTrainings();
		}
		
		public bool[][] GetWayMap()
		{
			return model_.GetWayMap(frame_);
		}

		public bool IsPowerUpLabo() {
			if (model_ != null) return model_.Check(33554432L);
			return false;
		}

		/// <summary>
		/// Eight hours in milliseconds.
		/// </summary>
		public long GetPowerUpLaboTime() {
			return 28800000L;
		}

		/// <summary>
		/// Cost 5 at level 1, plus 1 per further level.
		/// </summary>
		public int GetPowerUpLaboCost()
		{
			int c = 5 + (level_ - 1);
			return c;
		}

		/// <summary>
		/// Any call, on or off, restarts the progress and refreshes lab effects.
		/// </summary>
		public void SetToggle(bool on)
		{
			isToggle_ = on;
			toggleLastTime_ = AppData.GetTimeMillis();
			toggleProgTime_ = 0;
			apdat_.UpdateLaboEffect();
		}

		public int GetRotateDirect() {
			return model_.GetRotateDirect(frame_);
		}

		public bool IsProduct()
		{
			return model_.IsProduct();
		}
		
		public SponsorData GetSponsor()
		{
			if (sponsor_ == -1) return null;
			return apdat_.sponsorData_[sponsor_];
		}

		public bool CheckUpgradeCondition() {
			EntryData ignore;
			return CheckUpgradeCondition(out ignore);
		}

		/// <summary>
		/// Rows of upgradeTable_ are {target level, entry index}. The first row for the next level
		/// decides: its entry needs a positive levelupCount_ or state 4. Without a row, the upgrade
		/// is allowed.
		/// </summary>
		public bool CheckUpgradeCondition(out EntryData entry) {
			entry = null;
			for (int i = 0; i < model_.upgradeTable_.Length; i++) {
				if (level_ + 1 == model_.upgradeTable_[i][0]) {
					entry = apdat_.entryData_[model_.upgradeTable_[i][1]];
					return entry.levelupCount_ > 0 || entry.state_ == 4;
				}
			}
			return true;
		}
		
		public int GetBaseFrame()
		{
			return model_.GetBaseFrame(frame_);
		}
		
		public int GetTrainingTime()
		{
			return (int)GetProductTime();
		}
		
		/// <summary>
		/// 400 at level 1, with each level adding 200, then 300, then 400 and so on. Level 3 costs
		/// 900 and level 4 costs 1300.
		/// </summary>
		public int GetTrainingCost()
		{
			int cost = 400;
			int temp = 200;
			for (int i = 1; i < level_; i++)
			{
				cost += temp;
				temp += 100;
			}
			
			return cost;
		}

		public int GetTrainingExp()
		{
			return GetValue();
		}
		
		public int GetSpeedUpCost() {
			if (model_.id_ == 249) return SPEEDUP_MEDAL2;
			return SPEEDUP_MEDAL;
		}

		public int GetFacilEnvironment(int level = 1) {
			return model_.GetFacilEnvironment(level);
		}

		/// <summary>
		/// Models with an appliId_ get 12; others get 24.
		/// </summary>
		public int GetSpeedUpHour() {
			if (model_.appliId_ != -1) return 12;
			return 24;
		}
		
		/// <summary>
		/// eggs_ is the queue of egg item ids waiting to be laid, held below EGGMAX by UpdateHen.
		/// layEggs_ holds eggs in flight or popping. frame_ counts ticks within the current state.
		/// </summary>
		public class HenParam
		{
			public const int EGGMAX = 5;
			public int eatGrain_;
			public int eggExp_;
            public List<int> eggs_;
            public List<Egg> layEggs_;
            public State state_;
			public int frame_;
			/// <summary>
			/// Not saved; at 0, the next eating tick eats nothing, restarts the building clock and
			/// records the grain level.
			/// </summary>
			public int lastGrain_;

            public HenParam()
			{
				eggs_ = new List<int>();
				layEggs_ = new List<Egg>();
				state_ = State.Idle;
			}

			/// <summary>
			/// frame_ restarts only on a real state change, so repeated calls keep the animation
			/// running.
			/// </summary>
			public void ChangeState(State state) {
				if (state_ == state) return;
				state_ = state;
				frame_ = 0;
			}

			/// <summary>
			/// The field order here and in Deserialize must match, including the egg count prefix
			/// before the eggs.
			/// </summary>
			public void Serialize(OutputStream stream)
			{
				StreamUtil.WriteInt(stream, eatGrain_);
				StreamUtil.WriteInt(stream, eggExp_);
				StreamUtil.WriteArray(stream, eggs_.ToArray(), 4);
				StreamUtil.WriteInt(stream, (int)state_);
				StreamUtil.WriteInt(stream, frame_);
                StreamUtil.WriteInt(stream, layEggs_.Count);
                foreach (Egg e in layEggs_) e.Serialize(stream);
			}

			public void Deserialize(InputStream stream)
			{
				eatGrain_ = StreamUtil.ReadInt(stream);
				eggExp_ = StreamUtil.ReadInt(stream);
				eggs_ = new List<int>(StreamUtil.ReadArray<int[]>(stream, 4));
				state_ = (State)StreamUtil.ReadInt(stream);
				frame_ = StreamUtil.ReadInt(stream);
                layEggs_ = new List<Egg>();
                int s = StreamUtil.ReadInt(stream);
                for (int i = 0; i < s; i++) {
                    Egg e = new Egg();
                    e.Deserialize(stream);
                    layEggs_.Add(e);
                }
			}

            /// <summary>
            /// Position x_ and y_, height h_ above ground, and their velocities. state_ 0 is flying
            /// and 1 is landed and popping for 20 frames. bounce_ counts ground hits.
            /// </summary>
            public class Egg {
                public int egg_;
                public float x_;
                public float y_;
                public float h_;
                public float vx_;
                public float vy_;
                public float vh_;
                public int frame_;
                public int state_;
                public int bounce_;

                public void Serialize(OutputStream stream) {
                    StreamUtil.WriteInt(stream, egg_);
                    StreamUtil.WriteFloat(stream, x_);
                    StreamUtil.WriteFloat(stream, y_);
                    StreamUtil.WriteFloat(stream, h_);
                    StreamUtil.WriteFloat(stream, vx_);
                    StreamUtil.WriteFloat(stream, vy_);
                    StreamUtil.WriteFloat(stream, vh_);
                    StreamUtil.WriteInt(stream, state_);
                    StreamUtil.WriteInt(stream, frame_);
                    StreamUtil.WriteInt(stream, bounce_);
                }

                public void Deserialize(InputStream stream) {
                    egg_ = StreamUtil.ReadInt(stream);
                    x_ = StreamUtil.ReadFloat(stream);
                    y_ = StreamUtil.ReadFloat(stream);
                    h_ = StreamUtil.ReadFloat(stream);
                    vx_ = StreamUtil.ReadFloat(stream);
                    vy_ = StreamUtil.ReadFloat(stream);
                    vh_ = StreamUtil.ReadFloat(stream);
                    state_ = StreamUtil.ReadInt(stream);
                    frame_ = StreamUtil.ReadInt(stream);
                    bounce_ = StreamUtil.ReadInt(stream);
                }
            }

            public enum State {
                Idle, Eat, Spawn
            }
        }
	}
}
