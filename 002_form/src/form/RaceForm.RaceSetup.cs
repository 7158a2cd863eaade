/*
 * Sets up a race before it starts, working through the owning RaceForm held in form_. It reads the
 * selected entry, circuit and player teams from numbered save slots. On a first run it loads race
 * resources, the offscreen surface and the map, and it resets every per-race field of the form. It
 * then builds one Human per player and per entered rival, choosing rival cars from a power-ranked
 * list of car data. Grid order and preliminary ranks come from sorting racerInfo_ rows. Last come
 * team tallies, save slots, camera waypoints and lamp images; initErr is raised at each stage.
 */
using System;
 using java.lang;
 using java.util;
 using bririlin.unity;
 using bririlin.unity.graphics;
 using bririlin.unity.ui;
 using bririlin.unity.util;
 using game;
 using game.map;
 using game.race;
 using main;
 using data;
using Util = main.Util;

namespace form
{
	public partial class RaceForm:MyFormBase
	{
		private sealed partial class RaceSetup
		{
			/// <summary>
			/// The race form whose fields Build fills; it must be assigned before Build is called.
			/// </summary>
			internal RaceForm form_;
			/// <summary>
			/// Stage marker: each stage of Build assigns it a new value before doing its work, so
			/// it holds the last stage reached.
			/// </summary>
			internal int initErr;
			/// <summary>
			/// A retry (isRetry_) skips every reload guarded below and keeps the resources, map,
			/// offscreen and rival cars from the previous call, so a retry depends on an earlier
			/// non-retry Build.
			/// </summary>
			internal void Build()
			{
				int[] ints = form_.apdat_.save_.ints;
				// Save slot 24 indexes entryData_; the circuit and stage both come from the chosen
				// entry.
				form_.entry_ = form_.apdat_.entryData_[form_.apdat_.save_.ints[24]];
				form_.circuit_ = form_.entry_.GetCircuit(- 1);
				form_.stage_ = form_.entry_.GetStage();
				// For entry type 6, the team named in column 0 of the first racer row takes the
				// color and driver id of the character in column 2 of that row, before any Human
				// is built from it.
				if (form_.entry_.type_ == 6) {
					data.TeamData teamData = form_.apdat_.teamData_[form_.entry_.racers_[0][0]];
					data.Character character = form_.apdat_.characters_[form_.entry_.racers_[0][2]];
					teamData.color_ = character.GetColor();
                    teamData.driver_ = character.id_;
				}
				form_.playerGroups_ = new System.Collections.Generic.List<game.Group>();
				form_.playerCars_ = new System.Collections.Generic.List<game.Car>();
				// Slots 25 and 27 hold group indices and slots 26 and 28 hold garage car ids for
				// up to two players, with -1 marking an empty slot; groups and cars are checked
				// separately, so each list holds zero to two items.
				if (ints[25] != - 1) {
					form_.playerGroups_.Add(form_.apdat_.groups_[ints[25]]);
				}
				if (ints[26] != - 1) {
					form_.playerCars_.Add(form_.apdat_.SearchGarage(ints[26]));
				}
				if (ints[27] != - 1) {
					form_.playerGroups_.Add(form_.apdat_.groups_[ints[27]]);
				}
				if (ints[28] != - 1) {
					form_.playerCars_.Add(form_.apdat_.SearchGarage(ints[28]));
				}
				// An audience character is kept when it has flag 128 or no fans; sponsor ids are
				// stored in the same vector offset by 1000.
				form_.audiences_ = new java.util.Vector();
				for (int i = 0; i < form_.entry_.audiences_.Length; i++) {
					data.Character character = form_.apdat_.characters_[form_.entry_.audiences_[i]];
					// Characters in state 0 get Find() before their flags and fans are read.
					if (character.state_ == 0) {
						character.Find();
					}
					if (!character.Check(128) && character.fans_ > 0) {
						continue;
					}
					form_.audiences_.Add(new java.lang.JInteger(form_.entry_.audiences_[i]));
				}
				foreach (data.SponsorData current in form_.apdat_.GetContractSponsors()) {
					form_.audiences_.Add(new java.lang.JInteger(current.id_ + 1000));
				}
				// Slot 127 is cleared and delayed event 388 removed on every call, but slot 84 and
				// backup() apply only outside the championship ceremony.
				if (!form_.championshipCelemony_) {
					form_.apdat_.save_.ints[84] = 1;
				}
				form_.apdat_.save_.ints[127] = 0;
				form_.apdat_.RemoveDelayEvent(388);
				if (!form_.championshipCelemony_) {
					form_.backup();
				}
				// On a retry the previous race resource manager stays loaded; otherwise it is
				// disposed before a new one is loaded from record 1.
				if (!form_.isRetry_) {
					
					if (form_.apdat_.resRace_ != null) {
						form_.apdat_.resRace_.Dispose();
					}
					form_.apdat_.resRace_ = new bririlin.unity.ui.ResourceManager(null, null,null, null, null, null, null);
					form_.apdat_.resRace_.Load(bririlin.unity.io.RecordStore.ReadRecord(1, MODE_RESULT_EXP), 3);
				}
				initErr = 1;
				form_.scale_ = 100;
				form_.PlaySe(- 1, null);
				form_.barState_ = 2;
				form_.barMoveDir_ = 1;
				// Reads sprite data from resRace_, so resRace_ must already be loaded; on a retry
				// this is the manager from the earlier call.
				form_.barMaxWidth = form_.apdat_.resRace_.seb[3].GetSprite(0, 0)[4];
				form_.celemonyCamX_ = 0;
				form_.celemonyCamY_ = 0;
				form_.pinchScaleValue_ = 100;
				form_.offScreenWidth_ = 0;
				form_.offScreenHeight_ = 0;
				form_.useJet_ = (form_.useJet2_ = false);
				form_.dforceEvent_ = 0;
				form_.caskets_ = new System.Collections.Generic.List<game.race.CasketBox>();
				form_.focusIndex_ = 0;
				form_.bulltes_ = new System.Collections.Generic.List<RaceForm.Bullet>();
				form_.skipMode_ = false;
				// skipModeInfo_ has MODE_RESULT_RIVAL rows of three ints, and skipSmokes_ gets one
				// empty list per row.
				form_.skipModeInfo_ = bririlin.unity.util.ArrayUtil.MakeArray<int[][]>(new int[]
				{
					MODE_RESULT_RIVAL,
					3
				});
				form_.skipSmokes_ = new System.Collections.Generic.List<int[]>[MODE_RESULT_RIVAL];
				for (int j = 0; j < form_.skipSmokes_.Length; j++) {
					form_.skipSmokes_[j] = new System.Collections.Generic.List<int[]>();
				}
				form_.gpResultComment_ = false;
				// The time-based seed is written to save lngs[1] and seeds Util, so every
				// Util.Random call later in Build draws from it.
				form_.randomSeed_ = java.lang.JSystem.CurrentTimeMillis();
				form_.apdat_.save_.lngs[1] = form_.randomSeed_;
				main.Util.Randomize(form_.randomSeed_);
				form_.canvas_.DecideKeyState();
				bool isPop2P = form_.apdat_.save_.ints[9] == 1;
				if (!form_.isRetry_) {
					// The offscreen surface is created only on a first run and reused on retries.
					form_.offScreen_ = bririlin.unity.graphics.Offscreen.CreateOffscreen(new bririlin.unity.graphics.Offscreen.RenderMethod(form_.RenderGameScreen), new bririlin.unity.graphics.Offscreen.RenderMethod(form_.StaticRender), new bririlin.unity.graphics.Offscreen.GetLayoutMethod(form_.GameScreenLayout), 0, 1);
				}
				initErr = 1;
				form_.signalMode_ = - 1;
				form_.mode_ = 0;
				form_.modeFrame_ = 0;
				form_.prelimRacers_ = new java.util.Vector();
				form_.resultRacers_ = new java.util.Vector();
				form_.resultTeams_ = new java.util.Vector();
				form_.controlTower_ = new java.util.Vector();
				form_.frame_ = 0;
				form_.loopCounter_ = 0;
				form_.mode_ = 0;
				form_.modeFrame_ = 0;
				form_.celemonyFrame_ = 0;
				form_.rapFrame_ = 0;
				form_.celemonyEnd_ = false;
				form_.lvupList_ = null;
				form_.levelupWait_ = 0;
				form_.fadeFrame_ = 0;
				form_.fadeType_ = 0;
				form_.focusGoal_ = false;
				form_.focusGoalWait_ = 0;
				form_.showRetryButton_ = false;
				form_.retryMode_ = 0;
				form_.retryFrame_ = 0;
				form_.attentionEffects_ = new System.Collections.Generic.List<game.map.AttentionEffect>();
				form_.apdat_.objects_.Clear();
				form_.aubPoints_ = new System.Collections.Generic.List<RaceForm.AubPoint>();
				// Music defaults to 3; entry types 1 and 7 use 4, or 62 when nextCircuit_ is the
				// last index, e.g. 5 circuits with nextCircuit_ 4 gives 62.
				form_.bgm_ = 3;
				if (form_.entry_.type_ == 1 || form_.entry_.type_ == 7) {
					form_.bgm_ = 4;
					if (form_.entry_.nextCircuit_ >= form_.entry_.circuits_.Length - 1) {
						form_.bgm_ = 62;
					}
				}
				// Map image, map data and map resources are reloaded only on a first run.
				if (!form_.isRetry_) {
					if (form_.apdat_.mapImage_ != null) {
						form_.apdat_.mapImage_.Dispose();
					}
					form_.apdat_.mapImage_ = form_.circuit_.GetChart(false);
					form_.apdat_.mapRace_ = form_.apdat_.LoadMap(form_.circuit_.GetFileName() + ".mab", true, form_.entry_);
					form_.apdat_.mapRace_.Setup(form_.entry_.GetStage(), form_.entry_.IsReverse());
					form_.apdat_.mapRace_.SetTimeZone(form_.entry_.GetTimeZone(- 1));
					// Time zones 2 and 3 and weather 1 set alwaysLamp_, which later decides
					// whether head-lamp images are loaded and lamp_ is set.
					if (form_.apdat_.mapRace_.timezone_ == 2 || form_.apdat_.mapRace_.timezone_ == 3 || form_.apdat_.mapRace_.weather_ == 1) {
						form_.apdat_.mapRace_.alwaysLamp_ = true;
					}
					// num becomes 0 when either player car has base_ 64 or the circuit id is 102;
					// the first chip of each map cell is then swapped from model 5 to 339 and from
					// 6 to 340.
					int num = - 1;
					if (form_.apdat_.save_.ints[25] != - 1 && form_.apdat_.SearchGarage(form_.apdat_.save_.ints[26]).base_ == 64) {
						num = 0;
					}
					if (form_.apdat_.save_.ints[27] != - 1 && form_.apdat_.SearchGarage(form_.apdat_.save_.ints[28]).base_ == 64) {
						num = 0;
					}
					if (form_.circuit_.id_ == 102) {
						num = 0;
					}
					if (num == 0) {
						for (int k = 0; k < form_.apdat_.mapRace_.GetHeightNum(); k++) {
							for (int l = 0; l < form_.apdat_.mapRace_.GetWidthNum(); l++) {
								if (!(form_.apdat_.mapRace_.mapchips_[k][l] == null) && form_.apdat_.mapRace_.mapchips_[k][l].Length > 0) {
									MapChip mapChip = form_.apdat_.mapRace_.mapchips_[k][l][0];
									if (!(mapChip == null)) {
										int modelId = mapChip.GetModelId();
										if (modelId == 5) {
											mapChip.SetModelId(339);
										}
										if (modelId == 6) {
											mapChip.SetModelId(340);
										}
									}
								}
							}
						}
					}
					// Runs after the chip swap, so the swapped models are the ones whose resources
					// are loaded.
					form_.apdat_.LoadMapResource(form_.apdat_.mapRace_);
				}
				form_.audienceMan_ = AudienceManager.GetInstance();
				form_.audienceMan_.Create(form_.apdat_.mapRace_);
				initErr = 9;
				form_.InitOffscreen();
				initErr = MODE_RESULT_SPONSOR;
				form_.menu_ = new SubForm(5, 5, 25);
				form_.menu_.entry_ = form_.entry_;
				// The mode stack is filled with modes 2, 3, 4, 5, grid-ready and signal in that
				// order before NextMode() is called.
				form_.ChangeState(0);
				form_.modeStack_ = new java.util.Vector();
				form_.modeStack_.AddElement(new java.lang.JInteger(2));
				form_.modeStack_.AddElement(new java.lang.JInteger(3));
				form_.modeStack_.AddElement(new java.lang.JInteger(4));
				form_.modeStack_.AddElement(new java.lang.JInteger(5));
				form_.modeStack_.AddElement(new java.lang.JInteger(MODE_GRID_READY));
				form_.modeStack_.AddElement(new java.lang.JInteger(MODE_SIGNAL));
				form_.NextMode();
				form_.script_ = new java.util.Vector();
				form_.apdat_.RemoveAllHumans(true);
				// Every speck ratio is first reset to 100; entries other than type 2 then take the
				// circuit's ratios over the circuit array's length.
				Util.ArrayInit(form_.apdat_.mapRace_.speckRatio_, 100);
				if (form_.entry_.type_ != 2) {
					Array.Copy(form_.circuit_.speckRatio_, form_.apdat_.mapRace_.speckRatio_, form_.circuit_.speckRatio_.Length);
				}
				if (!form_.isRetry_) {
					// Slot 50 grows once per first run, not per retry.
					form_.apdat_.save_.ints[50]++;
				}
				// num3 counts the player groups; players_ is sized to it, and the first num3
				// racerInfo_ rows are players.
				int num3 = 0;
				if (form_.apdat_.save_.ints[25] != - 1) {
					num3++;
				}
				if (form_.apdat_.save_.ints[27] != - 1) {
					num3++;
				}
				initErr = MODE_RESULT_EXP;
				form_.players_ = new Human[num3];
				System.Collections.Generic.List<Human> list = new System.Collections.Generic.List<Human>();
				Car car = null;
				form_.apdat_.mapRace_.racers_ = new System.Collections.Generic.List<Human>();
				int[][] racers = form_.entry_.GetRacers();
				// Default rival cars are chosen only on a first run, so a retry keeps the same
				// rival cars.
				if (!form_.isRetry_) {
					form_.defaultCars_ = new data.CarData[racers.Length];
					if (racers.Length > 0) {
						// The average of columns 3 to 5 of the first racer row sets num4: 0 below
						// 100, otherwise eased from the excess over 100. Cars whose GetValue(0)
						// exceeds num4 are left out of the list.
						int avaregeLv = (racers[0][3] + racers[0][4] + racers[0][5]) / 3;
						int num4 = 0;
						if (avaregeLv >= 100) {
							num4 = bririlin.unity.graph.Graph.Easing(1, MODE_RESULT_SPONSOR, 500, avaregeLv - 100, 0);
						}
						System.Collections.Generic.List<int[]> list2 = new System.Collections.Generic.List<int[]>();
						foreach (data.CarData current2 in form_.apdat_.carData_) {
							// Only non-null car data with flag 128 is ranked.
							if (current2 == null || !current2.Check(128)) {
								continue;
							}
							int road = form_.entry_.GetRoad(- 1);
							int roadSpeck = current2.GetSpeck(MODE_RESULT_LICENSE + road, null, false, true);
							int num5 = current2.GetValue(0);
							if (num5 > num4) {
								continue;
							}
							// num6 grows with the curves and shrinks with distances over 10000.
							// E.g. curves 20 and 10 at distance 10000 give (20+30)*16000/10000 =
							// 80, so speck 3 is weighted 130/100, speck 2 is taken whole and speck
							// 1 is damped by 100/190.
							int num6 = (int)((form_.circuit_.stageCurves_[0] + form_.circuit_.stageCurves_[1] * 3) * 16000L / (10000L + (form_.circuit_.stageDistance_ - 10000L) / 3L));
							int num7 = 0;
							if (num6 > 50) {
								num7 = current2.GetSpeck(3, null, false, true) * (50 + num6) / 100 + current2.GetSpeck(2, null, false, true) + current2.GetSpeck(1, null, false, true) * 100 / (100 + (num6 - 50) * 3);
							}
							else {
								// At 50 or below, num6 is mirrored (30 becomes 70) and the roles
								// of specks 1 and 3 swap; either way num6-50 is not negative in
								// the divisor.
								num6 = 100 - num6;
								num7 = current2.GetSpeck(1, null, false, true) * (50 + num6) / 100 + current2.GetSpeck(2, null, false, true) + current2.GetSpeck(3, null, false, true) * 100 / (100 + (num6 - 50) * 3);
							}
							// The power is scaled by an easing between 50 and 100 of the car's
							// value against num4. A road speck under 80 then divides it by
							// MODE_RESULT_SPONSOR, otherwise it scales by roadSpeck/100, e.g. 200
							// at 120 gives 240.
							num7 = num7 * bririlin.unity.graph.Graph.Easing(50, 100, num4, num5, 0) / 100;
							if (roadSpeck < 80) {
								num7 /= MODE_RESULT_SPONSOR;
							}
							else {
								num7 = num7 * roadSpeck / 100;
							}
							list2.Add(new int[]
							{
								current2.id_,
								num7
							});
						}
						// Sorts descending by power; the comparator never returns 0.
						bririlin.unity.util.ArrayUtil.Sort<int[]>(list2, (int[] pwrs, int[] pwrs1) => { return pwrs[1] > pwrs1[1] ? -1 : 1; }, (bririlin.unity.util.ArrayUtil.ChangeMethod)null);
						int num8 = - 1;
						int num9 = - 1;
						// The first rival takes a random index within the top MODE_RESULT_RIVAL
						// percent of the list, clamped to 1..Count and remembered in num9. The
						// second moves 1 or 2 places down; later ones move 0 or 1 down, or into
						// the last two when near the end.
						for (int m = 0; m < form_.defaultCars_.Length; m++) {
							if (m == 0) {
								int num10 = AppData.ClampMin(list2.Count * MODE_RESULT_RIVAL / 100, 1);
								num10 = AppData.ClampMax(num10, list2.Count);
								num8 = (num9 = Util.Random(num10));
								form_.defaultCars_[m] = form_.apdat_.carData_[list2[num8][0]];
							}
							else {
								if (m == 1) {
									num8 = AppData.ClampMax(num8 + 1 + Util.Random(2), list2.Count - 1);
								}
								else {
									int num11 = num8;
									if (list2.Count - num8 <= 2) {
										num8 = list2.Count - 2 + Util.Random(2);
									}
									else {
										num8 = AppData.ClampMax(num8 + Util.Random(2), list2.Count - 1);
									}
									// When a later pick did not move, it may still step one place,
									// with a chance of (Count-8)*MODE_RESULT_SPONSOR percent
									// capped at 50.
									if (num11 == num8 && Util.Random(100) < AppData.ClampMax((list2.Count - 8) * MODE_RESULT_SPONSOR, 50)) {
										num8 = AppData.ClampMax(num8 + 1, list2.Count - 1);
									}
								}
								// Every pick after the first lies below the first rival's index
								// num9.
								num8 = AppData.ClampMin(num8, num9 + 1);
								form_.defaultCars_[m] = form_.apdat_.carData_[list2[num8][0]];
							}
						}
					}
				}
				// racerInfo_ rows: column 0 team id, 1 character id, 2 index in allHumans_, 3
				// preliminary value, 6 preliminary rank. array holds 28 drive-bonus values per
				// racer in the same row order.
				form_.racerInfo_ = java.util.JTool.MakeArray<int[][]>(new int[]
				{
					racers.Length + num3,
					9
				});
				int[][] array = bririlin.unity.util.ArrayUtil.MakeArray<int[][]>(new int[]
				{
					form_.racerInfo_.Length,
					28
				});
				int[] array2 = null;
				for (int n = 0; n < form_.racerInfo_.Length; n++) {
					data.TeamData teamData = null;
					Car car2 = null;
					data.Character character = null;
					game.Group group = null;
					int num12 = - 1;
					if (n < num3) {
						if (n == 0) {
							group = form_.apdat_.groups_[form_.apdat_.save_.ints[25]];
							car2 = form_.apdat_.SearchGarage(form_.apdat_.save_.ints[26]);
						}
						else {
							group = form_.apdat_.groups_[form_.apdat_.save_.ints[27]];
							car2 = form_.apdat_.SearchGarage(form_.apdat_.save_.ints[28]);
						}
						// Player humans always belong to team 0 and drive their group's driver.
						teamData = form_.apdat_.teamData_[0];
						character = group.GetDriver();
						// A player car not yet on this group (and no car work running) is taken
						// from whatever group holds it. The move is cancelled when that group has
						// mecWork_ 1; mecWork_ 3 work is reset on both groups before the car
						// moves.
						if (car2 != null && (group.car_ == null || group.car_ != car2) && !group.CheckWorkCar()) {
							bool flag = true;
							int carGroup = form_.apdat_.GetCarGroup(car2);
							if (carGroup != - 1) {
								game.Group group2 = form_.apdat_.groups_[carGroup];
								if (group2.mecWork_ == 1) {
									flag = false;
								}
								if (flag) {
									if (group2.mecWork_ == 3) {
										group2.ResetWork(false);
									}
									group2.SetCar(null);
								}
							}
							if (flag) {
								if (group.mecWork_ == 3) {
									group.ResetWork(false);
								}
								group.SetCar(car2);
							}
						}
						// Entry counts grow only outside the championship ceremony.
						if (!form_.championshipCelemony_) {
							character.entryCount_++;
						}
					}
					else {
						// num13 indexes the entry's racer rows; num12 keeps it as dataRank_, and
						// stays -1 for players.
						int num13 = n - num3;
						num12 = num13;
						int[] array3 = racers[num13];
						// For type 2 the first rival is the online team. Its drive bonuses 1 to 3
						// are eased within the setup ranges using a random tension value. Its
						// speck 1 to 3 values replace columns 3 to 5 of its row, and those columns
						// are set to -1 in every later row.
						if (num13 == 0 && form_.entry_.type_ == 2) {
							teamData = form_.apdat_.teamData_[array3[0]];
							car2 = teamData.onlineTeam_.car_;
							character = teamData.onlineTeam_.driver_;
							int setupBonus = form_.apdat_.GetSetupBonus(car2, character, form_.entry_.GetWeather(- 1), form_.entry_.GetTemperature(- 1), form_.entry_.GetTimeZone(- 1));
							int[][] setupStatusRange = form_.apdat_.GetSetupStatusRange(car2, character, setupBonus, 0);
							int[] setupStatusTension = form_.apdat_.GetSetupStatusTension(character.tension_);
							int num14 = setupStatusTension[0];
							int num15 = setupStatusTension[1];
							array[n][1] = bririlin.unity.graph.Graph.Easing(setupStatusRange[0][0], setupStatusRange[0][1], 100, num14 + Util.Random(num15 - num14), 0);
							array[n][2] = bririlin.unity.graph.Graph.Easing(setupStatusRange[1][0], setupStatusRange[1][1], 100, num14 + Util.Random(num15 - num14), 0);
							array[n][3] = bririlin.unity.graph.Graph.Easing(setupStatusRange[2][0], setupStatusRange[2][1], 100, num14 + Util.Random(num15 - num14), 0);
							array3[3] = car2.speck_[1];
							array3[4] = car2.speck_[2];
							array3[5] = car2.speck_[3];
							for (int num16 = num13 + 1; num16 < racers.Length; num16++) {
								racers[num16][3] = - 1;
								racers[num16][4] = - 1;
								racers[num16][5] = - 1;
							}
							form_.entry_.SetAutoData(false);
						}
						else {
							teamData = form_.apdat_.teamData_[array3[0]];
							character = form_.apdat_.characters_[array3[2]];
							// Other rivals get a car made from their chosen default car; in type 2
							// those cars are put in state 8.
							car2 = form_.entry_.MakeCar(num13, form_.defaultCars_[num13]);
							if (form_.entry_.type_ == 2) {
								car2.ChangeState(8);
							}
							// Later rivals copy two speck values from the first rival's car. In
							// type 2 they also get copies of its parts and its drive bonuses, each
							// reduced by value/MODE_RESULT_RIVAL times the row number, so later
							// rows lose more.
							if (num13 != 0 && car != null) {
								car2.speck_[MODE_WAIT] = car.speck_[MODE_WAIT];
								car2.speck_[MODE_RESULT_MATCH] = car.speck_[MODE_RESULT_MATCH];
								if (form_.entry_.type_ == 2) {
									for (int num17 = 0; num17 < car.parts_.Length && num17 < car2.parts_.Length; num17++) {
										car2.parts_[num17] = null;
										if (car.parts_[num17] != null) {
											car2.parts_[num17] = new game.Parts(car.parts_[num17]);
										}
									}
									if (array2 != null) {
										Array.Copy(array2, array[n], array2.Length);
										int[] array4 = array[n];
										for (int num18 = 0; num18 < array4.Length; num18++) {
											array4[num18] -= array4[num18] / MODE_RESULT_RIVAL * num13;
										}
									}
								}
							}
						}
						// Row 0 is stored for the rows after it; this relies on the loop reaching
						// row 0 before them.
						if (num13 == 0) {
							car = car2;
							array2 = array[n];
						}
					}
					// A racer with no car gets a fresh one for its team.
					if (car2 == null) {
						car2 = new Car(teamData.id_, 0, 0);
					}
					Human human = form_.apdat_.CreateHuman(1, car2.base_);
					human.team_ = teamData.id_;
					human.driver_ = character;
					human.group_ = group;
					human.color_ = car2.color_;
					human.dir_ = - 1;
					human.dataRank_ = num12;
					human.SetCar(car2, form_.entry_);
					human.h_ = human.GetCarData().altitude_;
					// One lap-time slot per lap, from column 5 of the current circuit's row.
					human.lapTime_ = new long[form_.entry_.circuits_[form_.entry_.nextCircuit_][5]];
					human.thisLap_ = 0;
					human.startLine_ = false;
					human.corneringRevision_ = 0;
					human.startStriaght_ = true;
					human.learningRevision_ = 1f;
					// Team 0 drivers get a learning factor eased between 0.95 and 1 from their
					// learning value on this circuit.
					if (human.team_ == 0) {
						human.learningRevision_ = bririlin.unity.graph.Graph.Easing(0.95F, 1F, 2f, (float)human.GetDriver().circuitLearning_[form_.circuit_.id_], 0f);
					}
					human.ChangeState(1);
					// Team 0 humans fill players_[0] first, then players_[1], and join the fuel
					// list.
					if (teamData.id_ == 0) {
						if (form_.players_[0] == null) {
							form_.players_[0] = human;
						}
						else {
							form_.players_[1] = human;
						}
						list.Add(human);
						human.analysisPoints_ = new java.util.Vector();
						// num19 picks the segment count: under 50 gives 1, under 100 gives 1 or 2,
						// under 150 gives 2, under 200 gives 2 or 3, else 3; one more is added,
						// and one more again for two or more laps.
						int num19 = human.group_.GetStatus(4, - 1, null, false) * human.speck_[MODE_RESULT_EXP] / 100;
						int num20;
						if (num19 < 50) {
							num20 = 1;
						}
						else if (num19 < 100) {
							num20 = 1 + Util.Random(2);
						}
						else if (num19 < 150) {
							num20 = 2;
						}
						else if (num19 < 200) {
							num20 = 2 + Util.Random(2);
						}
						else {
							num20 = 3;
						}
						num20++;
						int num21 = form_.entry_.circuits_[form_.entry_.nextCircuit_][5];
						if (num21 >= 2) {
							num20++;
						}
						// Points fall 70 to 129 percent into each segment. E.g. distance 10000, 3
						// laps, num19 120: 4 segments of 7500, giving three points; the first lies
						// between 5250 and 9675.
						long num22 = (long)(form_.apdat_.mapRace_.totalDistance_ * num21 / num20);
						for (int num23 = 1; num23 < num20; num23++) {
							long val = (long)(num23 - 1) * num22 + (long)(70 + Util.Random(60)) * num22 / 100L;
							human.analysisPoints_.AddElement(new java.lang.JLong(val));
						}
					}
					// The first entry rival becomes the map's top racer.
					if (num12 == 0) {
						form_.apdat_.mapRace_.topRacer_ = human;
					}
					form_.apdat_.mapRace_.racers_.Add(human);
					int[] array5 = form_.racerInfo_[n];
					array5[0] = teamData.id_;
					array5[1] = character.id_;
					// Column 2 is taken as the last index of allHumans_ right after CreateHuman.
					array5[2] = form_.apdat_.allHumans_.Size() - 1;
				}
				// mapRace_.racers_ and racerInfo_ are still in the same order here, because the
				// grid sort further down reorders racerInfo_. Each car receives its drive bonuses
				// before its preliminary value is computed.
				for (int num24 = 0; num24 < array.Length; num24++) {
					Human human2 = form_.apdat_.mapRace_.racers_[num24];
					Array.Copy(array[num24], human2.car_.driveBonus_, array[num24].Length);
					int[] array6 = form_.racerInfo_[num24];
					int num25 = array6[0];
					if (num25 == 0) {
						array6[3] = form_.circuit_.GetPreliminary(form_.entry_, num25, human2.car_, true, human2);
					}
					else {
						array6[3] = form_.circuit_.GetPreliminary(form_.entry_, num25, human2.car_, true, human2);
					}
				}
				for (int num26 = 0; num26 < array.Length; num26++) {
					Human human3 = form_.apdat_.mapRace_.racers_[num26];
					Array.Copy(array[num26], human3.car_.driveBonus_, array[num26].Length);
					int num27 = 0;
					for (int num28 = 0; num28 < human3.car_.parts_.Length; num28++) {
						if (human3.car_.parts_[num28] != null) {
							num27++;
						}
					}
					int[] array7 = form_.racerInfo_[num26];
					int num29 = array7[0];
					if (num29 == 0) {
						array7[3] = form_.circuit_.GetPreliminary(form_.entry_, num29, human3.car_, true, human3);
					}
					else {
						array7[3] = form_.circuit_.GetPreliminary(form_.entry_, num29, human3.car_, true, human3);
					}
				}
				// Each racer gets one [2] counter pair per racer; non-team-0 racers also reset
				// corner speed and target section 1.
				foreach (game.Human current3 in form_.apdat_.mapRace_.racers_) {
					current3.acquireExpCount_ = new int[form_.apdat_.mapRace_.racers_.Count][];
					for (int num30 = 0; num30 < current3.acquireExpCount_.Length; num30++) {
						current3.acquireExpCount_[num30] = new int[2];
					}
					if (current3.team_ != 0) {
						current3.ResetCornerSpeed();
						current3.SetTargetSection(1);
					}
				}
				// Fuel is charged only outside the ceremony. Players' fuel speck ratio is eased
				// between 50 and 100 from total cost against stock, the charge is capped at the
				// stock, and slot 65 records the amount charged.
				if (!form_.championshipCelemony_) {
					int num31 = 0;
					foreach (game.Human current4 in list) {
						num31 += form_.entry_.GetFuelCost(form_.entry_.nextCircuit_, current4.car_);
					}
					int num32 = bririlin.unity.graph.Graph.Easing(50, 100, num31, form_.apdat_.GetFuel(), 80);
					foreach (game.Human current5 in list) {
						current5.fuelSpeckRatio_ = num32;
					}
					num31 = AppData.ClampMax(num31, form_.apdat_.GetFuel());
					form_.apdat_.SubFuel(num31);
					form_.apdat_.save_.ints[65] = num31;
				}
				initErr = MODE_GRID_READY;
				int[] array8 = new int[form_.racerInfo_.Length];
				@record.RaceRecord raceRecord = null;
				// Types 1 and 7 use the record of the previous circuit, or for the first circuit
				// the last race of oldRecord_; other types use race 0 of oldRecord_. With no
				// record the sort keys are random.
				if (form_.entry_.type_ == 1 || form_.entry_.type_ == 7) {
					if (form_.entry_.nextCircuit_ <= 0) {
						if (form_.entry_.oldRecord_ != null) {
							raceRecord = form_.entry_.oldRecord_.GetRaceRecord(form_.entry_.circuits_.Length - 1);
						}
					}
					else {
						raceRecord = form_.entry_.record_.GetRaceRecord(form_.entry_.nextCircuit_ - 1);
					}
				}
				else if (form_.entry_.oldRecord_ != null) {
					raceRecord = form_.entry_.oldRecord_.GetRaceRecord(0);
				}
				if (raceRecord == null) {
					for (int num33 = 0; num33 < array8.Length; num33++) {
						array8[num33] = Util.Random(MODE_RESULT_RIVAL);
					}
				}
				else {
					// A racer is matched by character id, else by team id. Its key is
					// MODE_RESULT_RIVAL minus its old position, so a racer that placed lower last
					// time gets a smaller key and starts nearer the front. An unmatched racer gets
					// the largest key and starts at the back.
					for (int num34 = 0; num34 < form_.racerInfo_.Length; num34++) {
						int[] array9 = form_.racerInfo_[num34];
						int num35 = - 1;
						int num36 = - 1;
						for (int num37 = 0; num37 < raceRecord.racers_.Length; num37++) {
							if (num35 == - 1 && raceRecord.racers_[num37][1] == array9[1]) {
								num35 = num37;
							}
							if (num36 == - 1 && raceRecord.racers_[num37][0] == array9[0]) {
								num36 = num37;
							}
						}
						if (num35 == - 1) {
							num35 = num36;
						}
						array8[num34] = MODE_RESULT_RIVAL - num35;
					}
				}
				initErr = MODE_SIGNAL;
				// Bubble sort by ascending key, swapping racerInfo_ rows along with keys; from
				// here column 2 is the only link back to each Human.
				for (int num38 = 0; num38 < array8.Length - 1; num38++) {
					for (int num39 = array8.Length - 1; num39 > num38; num39--) {
						if (array8[num39 - 1] > array8[num39]) {
							int num40 = array8[num39];
							array8[num39] = array8[num39 - 1];
							array8[num39 - 1] = num40;
							int[] array10 = form_.racerInfo_[num39];
							form_.racerInfo_[num39] = form_.racerInfo_[num39 - 1];
							form_.racerInfo_[num39 - 1] = array10;
						}
					}
				}
				initErr = MODE_CELEMONY;
				// Sorts row indices by ascending preliminary value. The lowest value gets rank 0,
				// written to column 6 and to the Human's rank_, and equal values keep their grid
				// order.
				int[] array11 = new int[form_.racerInfo_.Length];
				for (int num41 = 0; num41 < array11.Length; num41++) {
					array11[num41] = num41;
				}
				for (int num42 = 0; num42 < array11.Length - 1; num42++) {
					for (int num43 = array11.Length - 1; num43 > num42; num43--) {
						if (form_.racerInfo_[array11[num43 - 1]][3] > form_.racerInfo_[array11[num43]][3]) {
							int num44 = array11[num43];
							array11[num43] = array11[num43 - 1];
							array11[num43 - 1] = num44;
						}
					}
				}
				for (int num45 = 0; num45 < array11.Length; num45++) {
					form_.racerInfo_[array11[num45]][6] = num45;
					Human human4 = (Human)form_.apdat_.allHumans_.ElementAt(form_.racerInfo_[array11[num45]][2]);
					human4.rank_ = num45;
				}
				// One gift list and one MODE_RESULT_SPONSOR-wide parameter row per audience entry.
				form_.audienceGifts_ = new System.Collections.Generic.List<DataPack>[form_.audiences_.Size()];
				for (int num46 = 0; num46 < form_.audienceGifts_.Length; num46++) {
					form_.audienceGifts_[num46] = new System.Collections.Generic.List<DataPack>();
				}
				form_.audienceParam_ = java.util.JTool.MakeArray<int[][]>(new int[]
				{
					form_.audiences_.Size(),
					MODE_RESULT_SPONSOR
				});
				initErr = MODE_WCHAMPCELEMONY;
				// Counts racers per team in first-seen order; teamInfo_ column 0 is team id and
				// column 1 the count.
				java.util.Vector vector = new java.util.Vector();
				for (int num47 = 0; num47 < form_.racerInfo_.Length; num47++) {
					int num48 = - 1;
					for (int num49 = 0; num49 < vector.Size(); num49++) {
						int[] array12 = (int[])vector.ElementAt(num49);
						if (form_.racerInfo_[num47][0] == array12[0]) {
							num48 = num49;
							break;
						}
					}
					if (num48 != - 1) {
						int[] array13 = (int[])vector.ElementAt(num48);
						array13[1]++;
					}
					else {
						vector.AddElement(new int[]
						{
							form_.racerInfo_[num47][0],
							1
						});
					}
				}
				form_.teamInfo_ = java.util.JTool.MakeArray<int[][]>(new int[]
				{
					vector.Size(),
					8
				});
				for (int num50 = 0; num50 < form_.teamInfo_.Length; num50++) {
					int[] array14 = (int[])vector.ElementAt(num50);
					int[] array15 = form_.teamInfo_[num50];
					array15[0] = array14[0];
					array15[1] = array14[1];
				}
				if (bririlin.common.cfg.Config.DEBUG) {
					for (int num51 = 0; num51 < form_.players_.Length; num51++) {
						form_.players_[num51].debug_ = true;
					}
				}
				initErr = MODE_FIN;
				// Slots 29 to 32 are cleared to -1, then filled with the driver and car ids of
				// player 1 (29, 30) and player 2 (31, 32).
				form_.apdat_.save_.ints[29] = (form_.apdat_.save_.ints[31] = - 1);
				form_.apdat_.save_.ints[30] = (form_.apdat_.save_.ints[32] = - 1);
				for (int num52 = 0; num52 < form_.players_.Length; num52++) {
					if (num52 == 0) {
						form_.apdat_.save_.ints[29] = form_.players_[num52].driver_.id_;
						form_.apdat_.save_.ints[30] = form_.players_[num52].car_.id_;
					}
					else {
						form_.apdat_.save_.ints[31] = form_.players_[num52].driver_.id_;
						form_.apdat_.save_.ints[32] = form_.players_[num52].car_.id_;
					}
				}
				form_.camVX_ = 0;
				form_.camVY_ = 0;
				// Three camera waypoints are set around the control tower cell by course
				// direction. E.g. direction 3 from centre (x, y) puts waypoint 2 at (x-40,
				// y-MODE_RESULT_SPONSOR), 1 at 80 above it and 0 at 80 right of that; other
				// directions leave camParam_ unchanged. The cursor starts at waypoint 0.
				int[] cellCenter = form_.apdat_.GetCellCenter(form_.apdat_.mapRace_.controlTower_[0], form_.apdat_.mapRace_.controlTower_[1]);
				if (form_.apdat_.mapRace_.courseDirection_ == 3) {
					form_.camParam_[2] = new int[]
					{
						cellCenter[0] - 40,
						cellCenter[1] - MODE_RESULT_SPONSOR
					};
					form_.camParam_[1] = new int[]
					{
						form_.camParam_[2][0],
						form_.camParam_[2][1] - 80
					};
					form_.camParam_[0] = new int[]
					{
						form_.camParam_[1][0] + 80,
						form_.camParam_[1][1]
					};
				}
				else if (form_.apdat_.mapRace_.courseDirection_ == 1) {
					form_.camParam_[2] = new int[]
					{
						cellCenter[0] - 80,
						cellCenter[1] - 50
					};
					form_.camParam_[1] = new int[]
					{
						form_.camParam_[2][0] + 80,
						form_.camParam_[2][1]
					};
					form_.camParam_[0] = new int[]
					{
						form_.camParam_[1][0],
						form_.camParam_[1][1] - 80
					};
				}
				else if (form_.apdat_.mapRace_.courseDirection_ == 0) {
					form_.camParam_[2] = new int[]
					{
						cellCenter[0] + 45,
						cellCenter[1]
					};
					form_.camParam_[1] = new int[]
					{
						form_.camParam_[2][0],
						form_.camParam_[2][1] - 80
					};
					form_.camParam_[0] = new int[]
					{
						form_.camParam_[1][0] - 80,
						form_.camParam_[1][1]
					};
				}
				else if (form_.apdat_.mapRace_.courseDirection_ == 2) {
					form_.camParam_[2] = new int[]
					{
						cellCenter[0] + 70,
						cellCenter[1] - 50
					};
					form_.camParam_[1] = new int[]
					{
						form_.camParam_[2][0] - 80,
						form_.camParam_[2][1]
					};
					form_.camParam_[0] = new int[]
					{
						form_.camParam_[1][0],
						form_.camParam_[1][1] - 80
					};
				}
				form_.SetCursor(form_.camParam_[0][0], form_.camParam_[0][1]);
				initErr = MODE_SCENE_CHANGE;
				// Lamp images are read once per lamp id from archive record 27 into shared arrays;
				// e.g. lamp 7 uses car07.png and car07b.png, plus their option files when present.
				JarInflater jarInflater = new JarInflater(bririlin.unity.io.RecordStore.ReadRecord(1, 27));
				for (int num53 = 0; num53 < form_.apdat_.allHumans_.Size(); num53++) {
					Human human5 = (Human)form_.apdat_.allHumans_.ElementAt(num53);
					int lamp = human5.car_.GetData().lamp_;
					int color = human5.car_.color_;
					if (lamp != - 1) {
						if (form_.apdat_.mapRace_.alwaysLamp_) {
							if (form_.apdat_.imgCarLamp_[lamp] == null) {
								string text = "car" + StringUtil.FormatString(string.Empty + lamp, 2, '0') + ".png";
								// A missing head-lamp file skips the rest of this human, brake
								// lamp included.
								if (!jarInflater.Exist(text)) {
									continue;
								}
								byte[] src = jarInflater.GetData(text);
								form_.apdat_.imgCarLamp_[lamp] = bririlin.unity.ui.Image.Load(src, bririlin.unity.ui.Image.Format.Default, bririlin.unity.ui.Image.Filter.Default);
								if (form_.apdat_.imgCarLamp_[lamp] != null && jarInflater.Exist(bririlin.unity.ui.Image.GetOptionFile(text))) {
									form_.apdat_.imgCarLamp_[lamp].LoadOptimize(jarInflater.GetData(bririlin.unity.ui.Image.GetOptionFile(text)), null);
								}
							}
							// lamp_ is set only when the head-lamp image exists.
							if (form_.apdat_.imgCarLamp_[lamp] != null) {
								human5.lamp_ = true;
							}
						}
						if (form_.apdat_.imgBreakeLamp_[lamp] == null) {
							string text2 = "car" + StringUtil.FormatString(string.Empty + lamp, 2, '0') + "b.png";
							if (jarInflater.Exist(text2)) {
								byte[] src2 = jarInflater.GetData(text2);
								form_.apdat_.imgBreakeLamp_[lamp] = bririlin.unity.ui.Image.Load(src2, bririlin.unity.ui.Image.Format.Default, bririlin.unity.ui.Image.Filter.Default);
								if (form_.apdat_.imgBreakeLamp_[lamp] != null && jarInflater.Exist(bririlin.unity.ui.Image.GetOptionFile(text2))) {
									form_.apdat_.imgBreakeLamp_[lamp].LoadOptimize(jarInflater.GetData(bririlin.unity.ui.Image.GetOptionFile(text2)), null);
								}
							}
						}
					}
				}
				jarInflater.Close();
				form_.showAllRankWait_ = 100;
				SoundPlayer instance = SoundPlayer.GetInstance();
				instance.StopAll();
				// One row of three longs per entry in humans_[1].
				form_.calcRankBuf_ = java.util.JTool.MakeArray<long[][]>(new int[]
				{
					form_.apdat_.humans_[1].Size(),
					3
				});
				form_.apdat_.save_.ints[35] = 0;
				java.util.Vector vector2 = new java.util.Vector();
				initErr = MODE_WAIT;
				for (int num54 = 0; num54 < vector2.Size(); num54++) {
					int[] array16 = (int[])vector2.ElementAt(num54);
					for (int num55 = vector2.Size() - 1; num55 >= num54 + 1; num55--) {
						int[] array17 = (int[])vector2.ElementAt(num55);
						if (array16[0] == array17[0] && array16[1] == array17[1]) {
							vector2.RemoveElementAt(num55);
						}
					}
				}
				// The window is at least one row per racer and one more than the audience count.
				form_.windowSize_ = form_.racerInfo_.Length;
				if (form_.windowSize_ < form_.audiences_.Size() + 1) {
					form_.windowSize_ = form_.audiences_.Size() + 1;
				}
				if (form_.windowSize_ < vector2.Size()) {
					form_.windowSize_ = vector2.Size();
				}
				// The team value is read before ChampionshipCelemony runs; the event text joins
				// the entry name, circuit count and that value with tabs.
				if (form_.championshipCelemony_) {
					int num56 = form_.entry_.record_.temas_[0][1];
					form_.ChampionshipCelemony();
					form_.apdat_.save_.ints[8] = form_.entry_.GetPresident();
					form_.apdat_.ExecEvent(161, MyFormBase.LT(form_.entry_.GetName(false, - 1)) + "\t" + form_.entry_.circuits_.Length + "\t" + num56, null);
				}
				else {
					form_.electricBuillboard_ = null;
					// Both loops stop at the first cell whose first chip has model
					// MODE_RESULT_RIVAL or MODE_RETRY at frame 6. Its draw position and cell are
					// recorded, and index 6 holds 0 or 1 for the model.
					for (int num57 = 0; num57 < form_.apdat_.mapRace_.mapchips_.Length && form_.electricBuillboard_ == null; num57++) {
						for (int num58 = 0; num58 < form_.apdat_.mapRace_.mapchips_[num57].Length && form_.electricBuillboard_ == null; num58++) {
							if (!(form_.apdat_.mapRace_.mapchips_[num57][num58] == null) && form_.apdat_.mapRace_.mapchips_[num57][num58].Length != 0) {
								MapChip mapChip = form_.apdat_.mapRace_.mapchips_[num57][num58][0];
								if ((mapChip.GetModelId() == MODE_RESULT_RIVAL || mapChip.GetModelId() == MODE_RETRY) && mapChip.GetFrame() == 6) {
									form_.electricBuillboard_ = new int[8];
									form_.electricBuillboard_[0] = mapChip.GetDrawX();
									form_.electricBuillboard_[1] = mapChip.GetDrawY();
									form_.electricBuillboard_[2] = mapChip.GetXi();
									form_.electricBuillboard_[3] = mapChip.GetYi();
									form_.electricBuillboard_[6] = ((mapChip.GetModelId() == MODE_RESULT_RIVAL) ? 0 : 1);
								}
							}
						}
					}
					form_.rankCars_ = new Human[form_.racerInfo_.Length];
					form_.MakeCasket(form_.entry_.caskets_);
					form_.SetFrameRate(true);
				}
			}
		}
	}
}
