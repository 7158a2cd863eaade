/*
 * Handles the outcome of a finished race and some recurring upkeep for the main game form.
 * RaceResult reads pending values from save_.ints (slot 24 holds an index into entryData_, 147 and
 * 17 hold a placing, 84 and 122 are further request slots), fires events and popups, awards points
 * and prizes, and advances or finishes the entry. It resets each slot to -1 or 0 after use. The
 * other methods do related work: they run the Human simulation ahead, centre the camera on the
 * factory, advance mechanic repairs to a given time, and pick the BGM. They also save the game
 * when the app is hidden, check the version on a background thread, and test a building footprint
 * against link gates.
 */
using System;
using System.Collections.Generic;

using java.lang;

using bririlin.common.cfg;
using bririlin.unity.form;
using bririlin.unity.graph;
using bririlin.unity.ui;
using bririlin.unity.util;

using analytics;
using data;
using game;
using game.map;
using main;
using record;
using system;

namespace form
{
	public partial class GameForm : MyFormBase, JRunnable
	{
		/// <summary>
		/// Block order matters: slot 24 is range-checked first because every later block indexes
		/// entryData_ with it. The placing moves from 147 to 17 before the tournament-end block
		/// reads 17.
		/// </summary>
		void RaceResult()
		{
			// ふっ飛んだ場合.
			if(apdat_.save_.ints[24] != -1 && apdat_.save_.ints[24] >= apdat_.entryData_.Length){
				// An index past the end of entryData_ is dropped to -1, so the later lookups are
				// skipped instead of throwing.
				apdat_.save_.ints[24] = -1;
			}

			// 結果の処理.
			if(apdat_.save_.ints[147] != -1) {
				// The pending placing in 147 is used only when no placing is already held in 17
				// and an entry is set. Otherwise it is discarded by the reset below.
				if(apdat_.save_.ints[17] == -1 && apdat_.save_.ints[24] != -1) {
					// 終了した大会.
					EntryData entry = apdat_.entryData_[apdat_.save_.ints[24]];
					string name = ((entry.type_ == 1 || entry.type_ == 7) ? entry.GetName(true) : entry.GetName(false));
					// 最終戦流した(でシリーズの場合.
					if((entry.type_ == 1 || entry.type_ == 7) &&
					   entry.nextCircuit_ + 1 >= entry.circuits_.Length) {
						// Placing 0 also stores the entry id in slot 141 before event 166. Other
						// placings pass the 1-based placing to event 165, so 147 = 2 shows as 3.
						if(apdat_.save_.ints[147] == 0) {
							apdat_.save_.ints[141] = entry.id_;
							apdat_.ExecEvent(166, MyFormBase.LT(entry.name_));
						} else {
							apdat_.ExecEvent(165, MyFormBase.LT(entry.name_) + "\t"+ (apdat_.save_.ints[147] + 1));
						}
						apdat_.save_.ints[17] = apdat_.save_.ints[147];
						apdat_.save_.ints[84] = 0;
						apdat_.save_.ints[147] = -1;
						// The early return skips the rest of this call, including the final clear
						// of slot 17. The copied placing therefore stays in 17 for the next call
						// to process.
						return;
					}
					apdat_.save_.ints[17] = apdat_.save_.ints[147];
					
					// Placing 0 fires event 481 and placings 1 and 2 fire event 482 with the
					// 1-based rank. Anything lower only gets a popup.
					if(apdat_.save_.ints[17] == 0) {
						apdat_.ExecEvent(481, name);
					}
					else if(apdat_.save_.ints[17] <= 2) {
						apdat_.ExecEvent(482, name + "\t"+ (apdat_.save_.ints[17] + 1));
					}
					else {
						apdat_.AddPopupMessage(0, LT("<co=0000c8><0></co>で<1>位でした", name + "\t"+ (apdat_.save_.ints[17] + 1)));
					}

					apdat_.save_.ints[84] = 0;
				}
				apdat_.save_.ints[147] = -1;
			}

			// 棄権の処理.
			if(apdat_.save_.ints[84] == 1) {
				// Retirement needs a valid entry. The flag in 84 is cleared even when slot 24 is
				// -1.
				if(apdat_.save_.ints[24] != -1) {
					EntryData entry = apdat_.entryData_[apdat_.save_.ints[24]];
					string name = ((entry.type_ == 1 || entry.type_ == 7) ? entry.GetName(true) : entry.GetName(false));
					entry.Retire();
					apdat_.AddPopupMessage(0, MyFormBase.LT("", name));
				}
				apdat_.save_.ints[84] = 0;
			}

			// エントリ版数.
			if(apdat_.save_.ints[91] > 0) {
				apdat_.save_.ints[91] = 0;
			}

			// ライセンス合格.
			if(apdat_.save_.ints[122] != -1) {
				// Slot 8 is written before ExecuteScript runs, so the script starts with the
				// license's staff value already in place.
				LicenseData licenseData = apdat_.licenseData_[apdat_.save_.ints[122]];
				// 合格者.
				apdat_.save_.ints[8] = licenseData.charaStaff_;
				// スクリプト.
				apdat_.ExecuteScript(licenseData.script_, true, licenseData.name_);
				apdat_.save_.ints[122] = -1;
			}

			// 大会終了した.
			if(apdat_.save_.ints[17] != -1 && apdat_.save_.ints[24] != -1) {
				EntryData entry = apdat_.entryData_[apdat_.save_.ints[24]];
				entry.lastRaceTime_ = AppData.GetTimeMillis();
				// おかしくなったセーブデータに対応.
				entry.nextCircuit_ = AppData.ClampMax(entry.nextCircuit_, entry.record_.records_.Length - 1);

				RaceRecord record = entry.record_.records_[entry.nextCircuit_];
				// 全員レース終了したか.
				bool end = true;
				foreach(int[] racer in record.racers_){
					if(racer[0] == 0){
						end = false;
					}
				}
				// 最終戦は総合順位が決まるまで.
				if(end) {
					if(entry.type_ == 1 || entry.type_ == 7) {
						// On the final circuit of a series with placing 0, end is forced to false
						// so the scoring and prize block below still runs.
						if(entry.nextCircuit_ == entry.circuits_.Length - 1 && apdat_.save_.ints[17] == 0) {
							end = false;
						}
					}
				}

				// レギュラーはいなくなったら仕事が無い.
				if(apdat_.humans_[4].Size() == 0) {
					// Slot 136 counts processed results while humans_[4] is empty. From 5 on, an
					// appearance is attempted on every later result, and the count resets only
					// when AppearChindon reports success.
					++apdat_.save_.ints[136];
					if(apdat_.save_.ints[136] >= 5 && !AppData.isHW) {
						bool appear = AppearChindon();
						if(appear) {
							apdat_.save_.ints[136] = 0;
						}
					}
				}

				if(!end) {
			        // 破片箱.
					if(entry.caskets_ <= 0 && entry.type_ == 0 && Util.Random(100) < 5) {
						++entry.caskets_;
					}

					// The errLine_ values only record progress through this method; nothing here
					// reads them.
					errLine_ = 2007;
					// チーム戦.
					if(!apdat_.CheckAlreadyEvent(252) &&
						!apdat_.CheckAlreadyEvent(253) &&
						!apdat_.CheckAlreadyEvent(254) &&
						!apdat_.CheckAlreadyEvent(255)) {
						// プレイヤーチーム.
						int[] teamRecord = record.GetTeamRecord(0);
						if(teamRecord != null) {
							// プレイヤー.
							int[] playerRecord = null;
							for(int i=0 ; i<record.racers_.Length ; ++i) {
								if(record.racers_[i][0] == 0) {
									playerRecord = record.racers_[i];
								}
							}
							if(playerRecord != null) {
								if(apdat_.save_.ints[37] == 0) {
									apdat_.ExecEvent(330);
								}
								else {
									apdat_.ExecEvent(329);
								}
								// GetRaceRank picks the event: -1 gives 253, 0 gives 255 and sets
								// eventNum_[242], and the last row gives 254. Any other rank looks
								// up the team whose teams_ column 2 equals rank + 1, so rank 2
								// matches a team with 3.
								int rank = entry.GetRaceRank(entry.nextCircuit_, 0);
								if(rank == -1) {
									apdat_.ExecEvent(253, LT(entry.GetName(false)));
								}
								else if(rank == 0) {
									apdat_.ExecEvent(255, LT(entry.GetName(false)));
									apdat_.eventNum_[242] = 1;
								}
								else if(rank == record.racers_.Length - 1) {
									apdat_.ExecEvent(254, LT(entry.GetName(false)));
								}
								else {
									TeamData anotherTeamData = null;
									for(int i=0 ; i<record.teams_.Length ; ++i) {
										if(record.teams_[i][2] == rank + 1) {
											anotherTeamData = apdat_.teamData_[record.teams_[i][0]];
										}
									}
									apdat_.ExecEvent(252, LT(entry.GetName(false)) + "\t" + LT(anotherTeamData.GetName()) + "\t" + (rank + 1));
								}
								// The chief mechanic's id goes into slot 8 before event 388, and
								// only when the group has one.
								Character chief = apdat_.groups_[0].GetChiefMechanic();
								if(chief != null) {
									apdat_.save_.ints[8] = chief.id_;
									apdat_.ExecEvent(388);
								}
							}
						}
					}

					errLine_ = 2008;

					errLine_ = 2009;

					errLine_ = 2010;

					// Event 227 fires once, for placings 0–2 of any type except 4, with the group
					// 0 driver in slot 8.
					if(!apdat_.CheckAlreadyEvent(227) && apdat_.save_.ints[17] < 3 && entry.type_ != 4) {
						apdat_.save_.ints[8] = apdat_.groups_[0].driver_;
						apdat_.ExecEvent(227);
					}

					// ポイント加算.
					int point = entry.GetRankPoint(apdat_.save_.ints[17]);
					if(point != 0) {
						apdat_.AddRankPoint(point);
					}
					if(apdat_.save_.ints[17] == 0) {
						entry.rankPointDown_ = true;
					}

					// 終戦.
					bool circuitEnd = false;
					if(entry.type_ == 1 || entry.type_ == 7) {
						if(entry.nextCircuit_ == entry.circuits_.Length - 1) {
							circuitEnd = true;
						}
					}
					else if(entry.type_ != 6) {
						circuitEnd = true;
					}

					if(circuitEnd){
						// 参加賞.
						if(!entry.acquireParticPrize_){
							DataPack prize = entry.GetPrizePartic();
							if(prize != null){
								int robo = prize.opt_[0];
								string argText = LT("参加賞 <0><co=60,100,200><1></co>を獲得!!");
								string robotText = "";
								string iconText = "";
								// The icon tag is added only for a nonzero item id. The count text
								// is appended only for quantities above 1, so 3 gives name + " " +
								// GetNumText(3).
								ItemData itemData = prize.Get<ItemData>();
								if(itemData.id_ != 0){
									iconText = "<pic=icon," + itemData.GetIcon() + ",,-1>";
								}
								robotText = itemData.name_;
								if(robo > 1){
									if(robotText.Length > 0){
										robotText += " ";
									}
									robotText += itemData.GetNumText(robo);
								}
								apdat_.AddPopupScriptBuffer(new int []{30, itemData.id_, robo},
									1,
									MyFormBase.LT(argText, iconText + "\t" + robotText));
							}

							entry.acquireParticPrize_ = true;
						}

						// 勝者.
						{
							// 優勝設定忘れてたら.
							bool winnerErr = false;
							// A win with no stored winning record, or a type 1 entry whose
							// GetWinningRecord is null, is rebuilt from the first row of racers_.
							if(apdat_.save_.ints[17] == 0) {
								if(entry.winningRecord_ == null) {
									winnerErr = true;
								}
								if(entry.type_ == 1 && entry.GetWinningRecord() == null){
									winnerErr = true;
								}
							}
							if(winnerErr) {
								int[] racer = record.racers_[0];
								int[][] tables = new int [][]{
									new int []{25, 26},
									new int []{27, 28},
								};
								int[] ints = apdat_.save_.ints;
								// Slots 25/27 hold group indices and 26/28 hold garage indices in
								// pairs. A pair with any -1 is skipped, and the first group whose
								// driver matches racer[1] supplies the car and time.
								for(int i=0 ; i<tables.Length ; ++i) {
									if(ints[tables[i][0]] == -1 || ints[tables[i][1]] == -1) {
										continue;
									}
									if(apdat_.groups_[ints[tables[i][0]]].driver_ == racer[1]) {
										Car car = apdat_.SearchGarage(ints[tables[i][1]]);
										CarRecord carRecord = new CarRecord(CarRecord.Type.Entry, car, apdat_.characters_[racer[1]]);
										carRecord.time_ = racer[2];
										entry.SetWinningRecord(carRecord);
										break;
									}
								}
							}
						}

						// リーグはランクごとに収入違う.
						if(entry.type_ == 2) {
							DataPack income = entry.GetPrizeItem(0);
							ItemData incomeItem = income.Get<ItemData>();
							// League income is opt_[0] times the placing ratio over 100, cut to
							// tens with a minimum of 10. For example, 1234 at 75 gives 925, then
							// 920, and 5 at 50 gives 0, raised to 10.
							int coin = income.opt_[0] * entry.GetMatchGrainRatio(apdat_.save_.ints[17]) / 100;
							// 十円単位にしとく.
							coin = AppData.ClampMin(coin / 10 * 10, 10);
							// The first payout runs event 447 with slot 8 set to 15. Later payouts
							// only add a popup with a script buffer.
							if(!apdat_.CheckAlreadyEvent(447)) {
								// お金.
								apdat_.save_.ints[8] = 15;
								apdat_.ExecEvent(447, "" + (apdat_.save_.ints[17] + 1), new int []{coin});
							}
							else {
								// そのページでメッセージ.
								string text = LT("<0>位賞品 <co=60,100,200><1> <2></co>を獲得!!",
								                 ((apdat_.save_.ints[17] + 1)) + "\t" + incomeItem.name_ + "\t" + incomeItem.GetNumText(coin));
								apdat_.AddPopupScriptBuffer(new int []{30, incomeItem.id_, coin}, 1, text);
							}
						}
						else if(apdat_.save_.ints[17] == 0 &&
						        !entry.acquireWinningPrize_ &&
						        !entry.Check(128L)) {
							List<DataPack> items = new List<DataPack>();
							for(int i=0,iMax=entry.GetPrizeItemNum() ; i<iMax ; ++i){
								items.Add(new DataPack(entry.GetPrizeItem(i)));
							}
							// Items with the same ItemData reference are merged and their counts
							// summed. j is stepped back after RemoveAt so the element shifted into
							// j is still compared. For example, A×1, B×2, A×3 becomes A×4, B×2.
							for(int i=0 ; i<items.Count ; ++i){
								for(int j=i+1 ; j<items.Count ; ++j){
									if(items[i].Get<ItemData>() == items[j].Get<ItemData>()){
										items[i].opt_[0] += items[j].opt_[0];
										items.RemoveAt(j);
										--j;
									}
								}
							}

							// winPrizeElements holds flat pairs of packed item and count, two ints
							// per merged item.
							int[] winPrizeElements = new int [items.Count * 2];
							for(int i=0 ; i<items.Count ; ++i) {
								winPrizeElements[i * 2 + 0] = apdat_.PackElements(items[i]);
								winPrizeElements[i * 2 + 1] = items[i].opt_[0];
							}

							// シリーズはイベント.
							if(entry.type_ == 1 || entry.type_ == 7) {
								apdat_.save_.ints[8] = entry.GetStaff();
								// Entry id 9 uses the president in slot 8 and picks event 459, 492
								// or 493 by levelupCount_ 0, 1 or higher.
								if(entry.id_ == 9) {
									apdat_.save_.ints[8] = entry.GetPresident();
									// マスターズカップの連続通算優勝記録.
									if(entry.levelupCount_ == 0) {
										apdat_.ExecEvent(459, entry.name_, winPrizeElements);
									}
									else if(entry.levelupCount_ == 1) {
										apdat_.ExecEvent(492, entry.name_, winPrizeElements);
									}
									else {
										apdat_.ExecEvent(493, entry.name_, winPrizeElements);
									}
									Counter.CountUp(Counter.Type.MasterGP, 1, entry);
								}
								else {
									ChipModel relayResult = null;
									// When the first prize is a category 12 item, the loop walks
									// rankupPrizes_ until it reaches the row with the same chip
									// model. relayResult ends as the model of the row before that
									// match, so with M1, M2, M3 and prize M3 it is M2. A match on
									// the first row leaves null.
									if(entry.rankupPrizes_.Length > 0 && items[0].type_ == 4) {
										ItemData data = items[0].Get<ItemData>();
										if(data.category_ == 12) {
											ChipModel modelNext = apdat_.chipModels_[data.execsScript_[0][1]];
											for(int i=0 ; i<entry.rankupPrizes_.Length ; ++i) {
												DataPack dataPack = apdat_.UnpackElements(entry.rankupPrizes_[i][0][0]);
												ChipModel modelNow = apdat_.chipModels_[dataPack.Get<ItemData>().execsScript_[0][1]];
												if(modelNext == modelNow) {
													break;
												}
												relayResult = modelNow;
											}
										}
									}
									if(relayResult != null) {
										// Buildings enter the list with index i and stocks with
										// 1000 + i, each paired with its date. The offset keeps
										// the two kinds apart while the building count stays under
										// 1000.
										List<long []> sortList = new List<long []>();
										for(int i=0 ; i<apdat_.mapFactory_.modelBuildings_[relayResult.id_].Count ; ++i) {
											sortList.Add(new long [] {i, apdat_.mapFactory_.modelBuildings_[relayResult.id_][i].date_});
										}
										for(int i=0 ; i<apdat_.chipModels_[relayResult.id_].stocks_.Count ; ++i) {
											sortList.Add(new long [] {1000 + i, apdat_.chipModels_[relayResult.id_].stocks_[i].Date});
										}
										if(sortList.Count <= 0) {
											relayResult = null;
										} else {
											// The comparator puts larger date values first, so the
											// single entry removed below is the one with the
											// highest date.
											ArrayUtil.Sort(sortList,
														   delegate (long [] x, long [] y) {
															   return y[1] - x[1];
														   }, null);

											int removeId = (int)sortList[0][0];
											if(removeId < 1000) {
												Building building = apdat_.mapFactory_.modelBuildings_[relayResult.id_][removeId];
												apdat_.mapFactory_.Destruct(building.mapchip_);
											}
											else {
												relayResult.stocks_.RemoveAt(removeId % 1000);
											}

											// Once no buildings or stocks of that model remain, it
											// returns to state 0.
											if(relayResult.stocks_.Count + apdat_.mapFactory_.modelBuildings_[relayResult.id_].Count <= 0) {
												relayResult.ChangeState(0);
											}
										}
									}


									// The level-up events 486 and 483 pass only the first prize
									// pair plus the entry id. The plain events 485 and 446 pass
									// every pair.
									if(entry.Check(64L) && entry.levelupCount_ < 2 && entry.CheckEntryPeriod()) {
										if(relayResult != null) {
											apdat_.ExecEvent(486, entry.name_ + "\t" + entry.GetName(false, entry.levelupCount_ + 1) + "\t" + relayResult.name_,
															 new int [] {winPrizeElements[0], winPrizeElements[1], entry.id_});
										}
										else {
											apdat_.ExecEvent(483, entry.name_ + "\t" + entry.GetName(false, entry.levelupCount_ + 1),
															 new int [] {winPrizeElements[0], winPrizeElements[1], entry.id_});
										}
									}
									else {
										if(relayResult != null) {
											apdat_.ExecEvent(485, entry.name_ + "\t" + "" + "\t" + relayResult.name_, winPrizeElements);
										}
										else {
											apdat_.ExecEvent(446, entry.name_, winPrizeElements);
										}
									}
								}
							}
							else {
								// Other types fire 420 for one merged prize and 421 for two. Other
								// counts fire nothing, but the prize is still marked as acquired.
								if(winPrizeElements.Length == 2) {
									apdat_.ExecEvent(420, entry.name_, winPrizeElements);
								}
								else if(winPrizeElements.Length == 4) {
									apdat_.ExecEvent(421, entry.name_, winPrizeElements);
								}
							}
							entry.acquireWinningPrize_ = true;
						}
					}

					errLine_ = 2011;

					errLine_ = 2012;

				}

				// 今レース.
				CircuitData circuitData = apdat_.circuitData_[entry.circuits_[entry.nextCircuit_][0]];
				RaceRecord record2 = entry.record_.GetRaceRecord(entry.nextCircuit_);
				if(record2 != null){
					for(int i=0 ; i<record2.racers_.Length ; ++i) {
						int[] racer = record2.racers_[i];
						if(racer[0] != 0) {
							continue;
						}
						// A row with first column 0 updates the circuit's best placing when none
						// exists or its index is lower. The loop breaks only after such an update.
						if(circuitData.highRank_ == -1 || i < circuitData.highRank_) {
							if(i == 0 && entry.type_ == 0) {
								apdat_.ExecEvent(265, LT(circuitData.name_));
							}
							circuitData.highRank_ = i;
							// 3着以内だったらオーラ付ける.
							if(circuitData.highRank_ < 3 && entry.type_ == 0) {
								if(racer[1] >= 0) {
									apdat_.characters_[racer[1]].PutAura(false);
								}
							}
							break;
						}
					}
				}

				errLine_ = 2013;

				errLine_ = 2014;
				// 次戦.
				entry.nextCircuit_ ++;
				// ランダムオーディエンスのリセット.
				if(entry.type_ == 1 || entry.type_ == 7) {
					entry.ResetRandomAudience();
				}

				int nextCircuit = entry.nextCircuit_;
				// Slot 127 set to 1 finishes the entry at once. For a first entry it also marks
				// its history record.
				if(apdat_.save_.ints[127] == 1) {
					entry.EntryFinish();
					if(entry.type_ == 1 || entry.type_ == 7) {
						apdat_.AddPopupMessage(0, MyFormBase.LT("<co=0000c8><0></co>が終了しました", entry.name_));
					}
					if(entry.entryCount_ == 1) {
						History.Record history = apdat_.history_.GetRecord(History.RecordType.Entry, new int [] {entry.id_});
						if(history != null) {
							history.args_[1] = -2;	// 無効.
						}
					}
				}
				else if(nextCircuit < entry.circuits_.Length){
					circuitData = entry.GetCircuit();
					// speckUp_ moves by the placing: 0 adds level_, 1 leaves it, 2 subtracts
					// level_ / 2 and 3 or more subtracts level_. With level 10 that is +10, 0, −5,
					// −10.
					if(apdat_.save_.ints[17] == 0) {
						entry.speckUp_ += entry.level_;
					}
					else if(apdat_.save_.ints[17] >= 2) {
						if(apdat_.save_.ints[17] == 2) {
							entry.speckUp_ -= entry.level_ / 2;
						}
						else {
							entry.speckUp_ -= entry.level_;
						}
					}
					int[] circuitParam = entry.GetCircuitParam();
					// Column 4 of the circuit parameters is the wait shown in the next-race
					// message.
					long time = circuitParam[4];
					string textPick = "";
					if(nextCircuit == entry.circuits_.Length - 1) {
						textPick = LT("最終戦は <0>後 <1>です");
					}
					else {
						textPick = LT("次戦は <0>後 <1>です");
					}
					apdat_.AddPopupMessage(0, MyFormBase.LT(textPick, AppData.GetTimeTextUnit(time) + "\t" + LT(circuitData.name_)));
				}
				// 終了.
				else{
					// 記録.
					if(entry.highRank_ == -1 || entry.highRank_ > apdat_.save_.ints[17]) {
						entry.highRank_ = apdat_.save_.ints[17];
					}
					if(apdat_.save_.ints[17] == 0) {
						++entry.championCount_;
						if(entry.type_ == 8) {
							AnalyticsTracker.TrackPageView(true, entry.name_ + " win");
						}
					}

					int[] racer = null;
					// The racer row is taken at the index equal to the placing, only when that
					// index lies inside record.racers_. record is still the race just run.
					if(0 <= apdat_.save_.ints[17] && apdat_.save_.ints[17] < record.racers_.Length) {
						racer = record.racers_[apdat_.save_.ints[17]];
					}
					Car resultCar = null;
					Character resultChara = null;
					if(racer != null) {
						int[][] tables = new int [][]{
							new int []{25, 26},
							new int []{27, 28},
						};
						int[] ints = apdat_.save_.ints;
						for(int i=0 ; i<tables.Length ; ++i) {
							if(ints[tables[i][0]] == -1 || ints[tables[i][1]] == -1) {
								continue;
							}
							if(apdat_.groups_[ints[tables[i][0]]].driver_ == racer[1]) {
								resultCar = apdat_.SearchGarage(ints[tables[i][1]]);
								resultChara = apdat_.characters_[racer[1]];
								break;
							}
						}
					}

					// 歴史.
					if(entry.entryCount_ == 1) {
						History.Record history = apdat_.history_.GetRecord(History.RecordType.Entry, new int [] {entry.id_});
						if(history != null) {
							history.args_[1] = apdat_.save_.ints[17];
							if(resultCar != null) {
								history.car_ = new CarRecord(CarRecord.Type.Entry, resultCar, resultChara);
							}
						}
					}

					entry.EntryFinish();
					if(apdat_.save_.ints[17] == 0) {
						// レギュラーの最初の合格.
						if(entry.type_ == 0) {
							entry.levelupPossible_ = true;
							if(apdat_.save_.lngs[12] == 0) {
								apdat_.save_.lngs[12] = AppData.GetTimeMillis();
							}
						}
						// 初優勝.
						if(entry.championCount_ == 1 && entry.type_ != 4) {
							if(apdat_.CheckTermScript(entry.champScriptTerm_)) {
								apdat_.AddDelayScript(entry.champScriptTrue_, entry.GetName(false));
							}
							else {
								apdat_.AddDelayScript(entry.champScriptFalse_, entry.GetName(false));
							}
						}
						if(entry.championCount_ == 1 && entry.entryCount_ > 1) {
							apdat_.history_.Victory(entry, resultCar, resultChara);
						}

						if(entry.type_ == 5) {
							// A type 5 entry with id 112 and levelupCount_ of at least 2 ends
							// here. Otherwise it levels up and builds a special prize from the
							// integer mean of racers_[0][3..5], so 10, 11 and 12 give 11.
							if(entry.levelupCount_ >= 2 && entry.id_ == 112) {
								entry.ChangeState(3);
								apdat_.AddPopupMessage(0, Language.LT("<co=0000c8><0></co>が終了しました", entry.GetName(false)));
							}
							else {
								// レベルアップ.
								entry.LevelUp(true);
								// ポイント下降.
								entry.rankPointDown_ = true;
								entry.acquireParticPrize_ = true;
								int num = (entry.racers_[0][3] + entry.racers_[0][4] + entry.racers_[0][5]) / 3;
								int[] itemElement = apdat_.MakeSpecialPrize(num, false, entry);
								// An item index of -1 means no special prize, and the previous
								// prize arrays are kept.
								if(itemElement[0] != -1) {
									int element = apdat_.PackElements(new DataPack(apdat_.itemData_[itemElement[0]]));
									entry.prizeItemFirst_ = new int[1][];
									entry.prizeItemFirst_[0] = new int [] {element, itemElement[1]};
									entry.prizes_ = Util.ArrayCopy(entry.prizeItemFirst_);
								}
							}
						}
						// テストドライブはクリアしたらおわり.
						if(entry.type_ == 8) {
							entry.ChangeState(3);
						}
						// オーラ付ける.
						if(entry.type_ == 1 || entry.type_ == 7) {
							// Every group with a driver gets the aura, not only the racing ones.
							for(int i=0 ; i<apdat_.groups_.Length ; ++i) {
								if(apdat_.groups_[i].driver_ == -1) {
									continue;
								}
								Character chara = apdat_.characters_[apdat_.groups_[i].driver_];
								chara.PutAura(true);
							}
						}
					}
					if(entry.type_ == 1 || entry.type_ == 7) {
						apdat_.AddPopupMessage(0, MyFormBase.LT("<co=0000c8><0></co>が終了しました", entry.name_));
					}
				}
				
				// Slot 17 is cleared here, so the check at the end of the method only acts on
				// paths that skipped this block.
				apdat_.save_.ints[17] = -1;
			
				errLine_ = 2015;

				errLine_ = 2016;

				// 闘争の終了.
				if(entry.type_ == 2) {
					// Match entries are processed after the placing work. Only then are the entry,
					// its team and its character set to type -1, so the type_ == 2 checks above
					// still saw the original type.
					apdat_.ProcessMatchRaceResult(entry);

					TeamData teamData = apdat_.teamData_[entry.racers_[0][0]];
					Character chara = apdat_.characters_[entry.racers_[0][2]];
					// 非参加者に戻す.
					chara.type_ = -1;
					entry.type_ = -1;
					teamData.type_  = -1;

					apdat_.battleMatchLog_ = null;

					++apdat_.save_.ints[80];
				}

				// パーツ.
				apdat_.SetPutSkillTrigger(new int[] {113, 116, 117});

				// この大会で破壊された車を処理.
				for(int i=0 ; i<2 ; ++i) {
					// The same two group/garage slot pairs as above are checked for cars left in
					// state 5.
					int idx = -1;
					int garageIdx = -1;
					if(i == 0) {
						idx = apdat_.save_.ints[25];
						garageIdx = apdat_.save_.ints[26];
					}
					else {
						idx = apdat_.save_.ints[27];
						garageIdx = apdat_.save_.ints[28];
					}
					if(idx == -1 || garageIdx == -1) {
						continue;
					}
					Car car = apdat_.SearchGarage(garageIdx);
					if(car != null) {
						if(car.state_ == 5) {
							// The first destroyed car fires event 381 and later ones 382, each
							// given the repair cost and logged with history_.Destroy.
							int result = 381;
							if(apdat_.CheckAlreadyEvent(381)) {
								result = 382;
							}
							int coin = car.GetRepairCoin();
							apdat_.ExecEvent(result, car.name_, new int []{coin});
							apdat_.history_.Destroy(entry, car, apdat_.groups_[idx].GetDriver());
						}
					}
				}

				// Clearing slot 24 ends the result handling for this entry. Slot 85 is then set to
				// 1.
				apdat_.save_.ints[24] = -1;
				// 結果.
				apdat_.save_.ints[85] = 1;
			}
			
			if(apdat_.save_.ints[17] != -1) {
				apdat_.save_.ints[17] = -1;
			}
		}
		
		/// <summary>
		/// Runs 600 simulation steps at once. Each step calls Appear, then updates every Human
		/// except type 2, removes those whose Update returned false (ignoring errors), and runs
		/// break updates before move updates.
		/// </summary>
		public void ResetPasser(){
			List<Human> list = new List<Human>();
			for(int i=0 ; i<600 ; ++i) {
				Appear();
				for(int j=apdat_.allHumans_.Size()-1 ; j>=0 ; --j) {
					Human human = (Human)apdat_.allHumans_.ElementAt(j);
					if(human.type_ == 2) {
						continue;
					}

					if(!human.Update(-1)) {
						list.Add(human);
					}
				}
				
				for(int j=0 ; j<list.Count ; ++j) {
					try {
						RemoveHuman(list[j]);
					}
					catch(Exception) {}
				}
				
				// pathは休憩でパスがつくられるので、休憩から更新
				for(int j=apdat_.allHumans_.Size()-1 ; j>=0 ; --j) {
					Human human = (Human)apdat_.allHumans_.ElementAt(j);
					human.UpdateBreak(-1);
				}

				// 移動更新
				for(int j=apdat_.allHumans_.Size()-1 ; j>=0 ; --j) {
					Human human = (Human)apdat_.allHumans_.ElementAt(j);
					human.UpdateMove(-1);
					human.RecordPosition();
				}
			}

			// Slot 54 is reset once the whole run has finished.
			apdat_.save_.ints[54] = 0;
		}

		public void ResetCamera() {
			Building building = apdat_.mapFactory_.GetFactoryChip();
			MapChipF[][] chips = building.mapchips_;
			// The bounding box is read from the chip grid's corners with pixel margins. The camera
			// is placed so the box centre sits at the screen centre. For example, minX 100, maxX
			// 500 and width 320 give an x of 300 − 160 = 140.
			int minX = chips[chips.Length - 1][0].GetDrawX();
			int minY = chips[0][0].GetDrawY() - 50;
			int maxX = chips[0][chips[0].Length - 1].GetDrawX() + 60;
			int maxY = chips[chips.Length - 1][chips[0].Length - 1].GetDrawY() + 29;
			SetCameraPosition(minX + (maxX - minX) / 2 - GetGameWidth() / 2,
			                  minY + (maxY - minY) / 2 - GetGameHeight() / 2);
		}

		void PlayBGM()
		{
			// State 3 passes -1. Otherwise slot 16 of 0 or less selects track 1, exactly 1 selects
			// 2, and higher selects 61.
			if(state_ == 3) {
				apdat_.PlayBgm(-1);
			}
			else {
				if(apdat_.save_.ints[16] <= 0) {
					apdat_.PlayBgm(1);
				}
				else if(apdat_.save_.ints[16] <= 1) {
					apdat_.PlayBgm(2);
				}
				else {
					apdat_.PlayBgm(61);
				}
			}
		}

		/// <summary>
		/// Brings mechanic groups forward from their mecLastTime_ to nowTime, starting and
		/// completing repairs in turn. Destroyed cars (state 5) and busy or empty groups are left
		/// out.
		/// </summary>
		public void ProgressRepair(long nowTime) {
			List<Car> cars = new List<Car>();
			List<Group> groups = new List<Group>();

			foreach(Car car in apdat_.garage_) {
				if(car.durability_ < car.GetSpeck(0) && car.state_ != 5) {
					cars.Add(car);
				}
			}
			foreach(Group group in apdat_.groups_) {
				if(group.GetMemberNum() <= 0 || group.CheckWorkOccupy()) {
					continue;
				}
				groups.Add(group);
			}

			if(cars.Count <= 0 || groups.Count <= 0) {
				return;
			}

			// 修理が速い順に並びかえる.
			for(int i=0 ; i<groups.Count-1 ; ++i) {
				for(int j=groups.Count-1 ; j>i ; --j) {
					if(groups[j - 1].GetRepairSpeed() < groups[j].GetRepairSpeed()) {
						 Util.ArrayChange(groups, j - 1, j);
					}
				}
			}

			foreach(Group group in groups) {
				long nextTime = group.mecLastTime_;
				while(nextTime < nowTime) {
					// 自動修理を開始しようとしても車が残っていないなら終了.
					if(group.mecWork_ == 0) {
						Car car = group.AutoRepair(true);
						if(car == null) {
							break;
						}
					}
					// 修理中のチーム.
					else if(group.mecWork_ == 3){
						// 修理を完了させるのに、かかる時間.
						Car car = group.car_;
						// The remaining time is the time for the missing durability minus
						// GetRepairTime(car, 1.0f) scaled by the car's repair_ progress.
						long time = group.GetRepairTime(car, car.GetSpeck(0) - car.durability_) -
							(long)(group.GetRepairTime(car, 1.0f) * car.repair_);
						// 時間が足りなかった.
						if(nowTime -  nextTime < time) {
							car.Repair(group.GetRepairProgress(car,  nowTime - nextTime), false);
							break;
						}
						// 修理終了.
						car.durability_ = car.GetSpeck(0);
						car.repair_ = 0.0f;
						nextTime += time;
						group.SetMechanicWork(0);
						if(group.repair_ == car) {
							group.repair_ = null;
						}
					}
					else {
						break;
					}
				}
				// mecLastTime_ is always set to nowTime, so the next call only covers new time.
				group.mecLastTime_ = nowTime;
			}
		}

		public int GetFactoryInfoHeight()
		{
			// The bar height eases between 20 and BOTTOM_INFO_BAR_MAX according to
			// pullFactoryInfoFrame_.
			int factoryBarHeight = Graph.Easing(20, GameForm.BOTTOM_INFO_BAR_MAX, 3, pullFactoryInfoFrame_, 0);
			return factoryBarHeight;
		}

		public bool Push(string text, int itemId, long num) {
			return Push(SubForm.MakeDialog(text, itemId, num));
		}

		#region UnityMIGRATION
		/// <summary>
		/// Returning true marks Hidden, Sleep, Browser and Exit as handled. Exit returns before any
		/// save.
		/// </summary>
		public override bool ProcessEvent(AppEvent evt)
		{
			switch(evt.Type) {
				case AppEventType.Hidden:       // OnApplicationPause(true) in Unity iOS
				case AppEventType.Sleep:
				case AppEventType.Browser:
				case AppEventType.Exit:
					if(evt.Type == AppEventType.Exit) {
						return true;
					}
					// 全部メニュー画面なら.
					bool isMenu = true;
					// Index 0 is skipped. isMenu stays true only if every live form above it is a
					// SubForm with id 5 reporting IsMenu.
					for(int i=1 ; i<formMan_.GetFormsNum() ; ++i) {
                        FormBase form = formMan_.GetForm(i);
						if(!form.IsAlive()) {
							continue;
						}
						if(form.GetId() != 5 ||
							!((SubForm)form).IsMenu()) {
							isMenu = false;
						}
					}
					// Saving happens only in state 1, and only when this form is on top or only
					// menus cover it.
					if(state_ != 1) {
						return true;
					}

					FormBase topForm = formMan_.GetTopForm();
					if(this == topForm || isMenu) {
						apdat_.SaveGame(false, true);
					}
					if(evt.Type == AppEventType.Hidden) {
						initialMatchUpdate_ = false;
					}
					return true;
				case AppEventType.Resume:
					// バージョン確認.
					if(Config.APPLI_TYPE == 3 && threadVersion_ == null && AppData.GetTimeMillis() - lastCheckVersionTime_ > 1800000L){
						threadVersion_ = new JThread(new System.Threading.ThreadStart(UpdateVersion));
						threadVersion_.Start();
					}
					break;
			}

			return false;
		}

		// バージョン確認.
		public void UpdateVersion()
		{
			BririlinService service = BririlinService.GetInstance();
			using(service.ReadyConnection()) {
				// Errors are swallowed. lastCheckVersionTime_ moves only on success, so a failed
				// check can run again at the next resume. Clearing threadVersion_ in finally
				// allows that.
				try {
					service.ConnectVersion();
					latestVersion_ = service.GetLatestVersion();
					lastCheckVersionTime_ = AppData.GetTimeMillis();
				}
				catch(Exception) {
				} finally {
					threadVersion_ = null;
				}
			}
		}

		#endregion
		/// <summary>
		/// Returns true when any cell marked in the building's way map falls on a link gate. The
		/// cell is placed relative to sel: with width 2, sel x 10 and j 0, xi is 10 − 1 − 1 + 0 =
		/// 8.
		/// </summary>
		public bool CheckLink(MapChip sel, ChipModel build) {
			bool err = false;
			bool[][] map = build.GetWayMap(buildFrame_);
			for(int i=0 ; i<map.Length ; ++i) {
				for(int j=0 ; j<map[i].Length ; ++j) {
					if(!map[i][j]){
						continue;
					}
					int xi = (sel.GetXi() - (build.GetWidthNum() - 1)) - 1 + j;
					int yi = (sel.GetYi() - (build.GetHeightNum() - 1)) - 1 + i;
					if(apdat_.mapFactory_.linkGateMap_[yi][xi]) {
						err = true;
					}
				}
			}
			return err;
		}
	}
}
