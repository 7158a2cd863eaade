/*
 * Runs the sub-form's background network and save jobs and steps its save, config and
 * item-received screens once per frame. Run carries out the single job selected by thMode_,
 * reading inputs left in fields such as text_, password_, battleLog_ and team_. It hands results
 * back through shared fields such as thResult_, compensation_ and matchRankingNew_. It sets
 * thState_ to 2 on success, or to 3 with the exception in thExp_, and it always clears th_ so a
 * poller can tell the thread has ended. Each Update method returns true to stay on its screen and
 * returns Pop() to leave it.
 */
namespace form {
	using main;
	using bririlin;
	using java.util;
	using data;
	using game;
	using system;
	using system.friend;
	using system.billing;
	using cfg;
	using bririlin.common.cfg;
	using bririlin.unity.ui;
	using bririlin.unity.util;
	using bririlin.unity.math;
	using bririlin.unity.system;
	using bririlin.unity.graph;
	using java.io;
	using game.multiplay;
	using System.Threading;
	using java.lang;
	using System.Collections.Generic;

	public partial class SubForm : MyFormBase, JRunnable {
		/// <summary>
		/// Catches every exception and stores it instead of rethrowing, so the caller learns of
		/// failure only through thState_ and thExp_.
		/// </summary>
		public void Run() {
			try {
				BririlinBase.ExecuteAsyncConnects();

				// Mode 0 registers the typed friend name and sends an initial game data record. It
				// then rebuilds the character list and starts a new game.
				if (thMode_ == 0) {
					BririlinService bririlin = BririlinService.GetInstance();
					ServerData serv = ServerData.GetInstance();
					MyFriend fri = MyFriend.GetInstance();

					string name = text_;
					fri.CgiRegistFriend(name, fri.friSave_.ints[1].Get());
					fri.SetFriendName(text_);
					bririlin.Save();

					serv.name_ = name;
					apdat_.SaveSystem();

					human_ = (Human)ary1_.ElementAt(value1_);

					GameDataRecord record = new GameDataRecord(0, true);
					record.Add("v0", AppData.defSaveI_[TYPE_COMPOSE_MATERIAL]);
					record.Add("owner_gender", owner_.gender_);
					record.Add("owner_head", owner_.head_);
					record.Add("owner_career", owner_.career_);
					// Writes the same code to the server record and to sysSave_.ints[21] so that
					// both agree; for example color_ 3 gives 300 + TYPE_EVOLUTION_GROUP.
					record.Add("owner_car", human_.color_ * 100 + TYPE_EVOLUTION_GROUP);
					apdat_.sysSave_.ints[21] = human_.color_ * 100 + TYPE_EVOLUTION_GROUP;
					bririlin.ConnectGameData(record);

					try {
						// Creates one Character per characterSource_ entry, then replaces the
						// array with the result of AdjustDataList.
						apdat_.characters_ = new Character[apdat_.characterSource_.Length];
						for (int s0 = 0; s0 < apdat_.characterSource_.Length; s0++) {
							apdat_.characters_[s0] = new Character(apdat_.characterSource_[s0]);
						}
						apdat_.characters_ = apdat_.AdjustDataList(apdat_.characters_);

						IApplication.GetCurrentApp().RunOnUiThread(new ThreadStart(() => { apdat_.SetRandomAccount(); }), true);

						apdat_.owner_ = owner_;
						StartNewGame();
						apdat_.save_.strs[0] = text_;
						owner_.NewGame();
						apdat_.LoadMapChipResource(apdat_.mapFactory_);
					} catch {
						apdat_.save_ = null;
						throw new System.Exception(LT("ゲーム開始に失敗しました"));
					}
				} else if (thMode_ == 1) {
					BririlinService bririlin = BririlinService.GetInstance();
					compensation_ = bririlin.ConnectGift(password_);
				} else if (thMode_ == 8) {
					MyBilling billing = MyBilling.GetInstance();
					billing.UpdateBillingItems(true);

					// Failures of UpdateApplyTask on the treasure shop are swallowed, so the
					// billing refresh still ends in state 2.
					if (type_ == TYPE_TREASURE_SHOP) {
						try {
							billing.UpdateApplyTask(true);
						} catch (System.Exception) {
						}
					}
				} else if (thMode_ == 9) {
					MyBilling billing = MyBilling.GetInstance();
					billing.LaunchPurchaseFlow(billingItem_);
				} else if (thMode_ == 2 || thMode_ == 3) {
					BririlinService bririlin = BririlinService.GetInstance();
					MyFriend fri = MyFriend.GetInstance();

					List<OnlineTeam> teams = new List<OnlineTeam>();
					if (battleLog_ != null) {
						byte[] tdata = null;
						int tcnt = 2;
						// Tries the arena log download at most tcnt times; earlier failures are
						// ignored and only the last one is rethrown.
						for (int s0 = 0; s0 < tcnt; s0++) {
							try {
								tdata = bririlin.ConnectArenaLogData(battleLog_);
								break;
							} catch (System.Exception e) {
								if (s0 == tcnt - 1) {
									throw e;
								}
							}
						}

						OnlineTeam team = new OnlineTeam();
						team.friendId_ = battleLog_.vsFriendid_;
						team.name_ = battleLog_.team_.name_;
						team.leaguePoint_ = battleLog_.team_.leaguePoint_;
						team.UnpackInfo(battleLog_.vsInfo_);

						// Reads owner, car and driver in the same order that mode 5 writes them
						// into d0.
						ByteArrayInputStream bais = new ByteArrayInputStream(tdata);
						team.owner_.DeserializeUpload(bais);
						team.car_.DeserializeUpload(bais);
						team.driver_.DeserializeUpload(bais);
						bais.Close();

						teams.Add(team);
					} else if (ltCheck_) {
						for (int s0 = 0; s0 < apdat_.defaultOnlineTeams_.Length; s0++) {
							OnlineTeam team = apdat_.defaultOnlineTeams_[s0];
							teams.Add(team);
						}
					} else {
						// Searches the server for real rivals, topping up with default teams if
						// fewer than three are found.
						apdat_.SynchronizeCheat(30000);

						string columns = "friendid, v0, t_user.name, league, money, grain, s_info";
						// The ban value matches the caller's own cheater flag, so cheaters are
						// only matched with cheaters. Rows with the given pid, alive and
						// registered are searched.
						string conditions = "pid=" + Config.PID + ", ban=" + (bririlin.IsCheater() ? 1 : 0) + ", is_alive=1, reg_friend=1, chara_code=" + 0 + ", car_code=" + 0;
						if (!MyConfig.DEFENSE_DISABLE) {
							// Excludes players whose defensed time, in seconds, falls within the
							// last 3 hours (10,800,000 ms), unless DEFENSE_DISABLE is set.
							conditions += ", defensed <= " + (ClockTime.GetTime() - 3 * 60 * 60 * 1000) / 1000;
						}
						conditions += ", friendid!=" + bririlin.GetFriendIdInt();

						int ptOld = apdat_.GetLeaguePoint();
						int ptRange;
						// The search window widens with league points. For example, 1200 points
						// gives a range of 250 and a window of 950 to 1450. Below 500 points,
						// TYPE_RIVALRACE_RESULT is used as the range.
						if (ptOld < 500) {
							ptRange = TYPE_RIVALRACE_RESULT;
						} else if (ptOld < 1000) {
							ptRange = 200;
						} else if (ptOld < 1500) {
							ptRange = 250;
						} else if (ptOld < 2000) {
							ptRange = 300;
						} else {
							ptRange = 350;
						}
						int pt0 = ptOld - ptRange - 0;
						int pt1 = ptOld + ptRange;

						int ccnt0 = 3;
						GameDataRecord[] records = bririlin.ConnectGameDataSearch(columns, conditions, null, "v0", ptOld, pt0, pt1, ccnt0 + "," + ccnt0, 2);
						foreach (GameDataRecord record in records) {
							// A record that cannot become an OnlineTeam is logged and skipped.
							try {
								teams.Add(new OnlineTeam(record));
							} catch (System.Exception e) {
								Log.Info(e);
							}
						}
						// Default teams below the player's points score their full distance, and
						// those above score half of it, so stronger teams rank closer. With 1000
						// points, a team at 900 scores 100 and a team at 1100 scores 50.
						if (teams.Count < 3) {
							int[] score = new int[apdat_.defaultOnlineTeams_.Length], same = new int[apdat_.defaultOnlineTeams_.Length];
							for (int s0 = 0; s0 < apdat_.defaultOnlineTeams_.Length; s0++) {
								OnlineTeam team = apdat_.defaultOnlineTeams_[s0];
								int temp = 0;
								if (team.leaguePoint_ < ptOld) {
									temp = System.Math.Abs(ptOld - team.leaguePoint_);
								} else {
									temp = System.Math.Abs(team.leaguePoint_ - ptOld) / 2;
								}
								score[s0] = temp;
								same[s0] = s0;
							}
							// A bubble sort by ascending score that swaps the index array in step,
							// so same ends up listing default-team indices from best to worst
							// match.
							for (int s0 = 0; s0 < score.Length - 1; s0++) {
								for (int s1 = score.Length - 1; s1 > s0; s1--) {
									if (score[s1 - 1] > score[s1]) {
										Util.ArrayChange(score, s1 - 1, s1);
										Util.ArrayChange(same, s1 - 1, s1);
									}
								}
							}
							// Picks an index from Util.Random(same.Length / 2) and marks each
							// chosen slot -1, so no default team is added twice; the loop draws
							// again when it hits a used slot.
							while (teams.Count < 3) {
								int rate = Util.Random(same.Length / 2);
								if (same[rate] == -1) {
									continue;
								}
								OnlineTeam team = apdat_.defaultOnlineTeams_[same[rate]];
								teams.Add(team);
								same[rate] = -1;
							}
						}
						// The comparator returns false whenever team0 is a ghost, true whenever
						// only team1 is, and otherwise compares GetPerformance with <.
						ArrayUtil.Sort(teams, (index0, team0, index1, team1) => {
							if (team0.IsGhost()) {
								return false;
							}
							if (team1.IsGhost()) {
								return true;
							}
							int temp1 = team0.GetPerformance();
							int temp2 = team1.GetPerformance();
							return temp1 < temp2;
						});
					}

					List<int[]> circuitParams_ = new List<int[]>();
					List<DataPack[]> prizes_ = new List<DataPack[]>();
					List<int> monies_ = new List<int>();
					foreach (OnlineTeam mte0 in teams) {
						int[] params_ = new int[8];
						Car car = mte0.car_;
						List<int[]> list1 = new List<int[]>(), list2 = new List<int[]>();
						int rankSk = car.GetSpeck(22, true, true);
						int rankDr = car.GetSpeck(23, true, true);
						int rankTy = car.GetSpeck(25, true, true);
						int rankCr = car.GetSpeck(24, true, true);
						// Circuits with a rank_ above rankEa, null entries, and circuits flagged
						// Check(4L) are never candidates.
						int rankEa = Graph.Easing(0, 12, 5000, mte0.leaguePoint_, 0);
						foreach (CircuitData circuit in apdat_.circuitData_) {
							if (circuit == null || rankEa < circuit.rank_) {
								continue;
							}
							if (circuit.Check(4L)) {
								continue;
							}
							// Whichever of specks 22 to 25 is highest decides the candidate roads,
							// and a tie adds candidates for every tied speck. Plain entries weigh
							// 100 and weather variants weigh 30.
							if (rankSk >= rankDr && rankSk >= rankTy && rankSk >= rankCr) {
								if (circuit.GetRoad(0) == 0) {
									list1.Add(new int[] { circuit.id_, 0, 100 });
								}
							}
							if (rankCr >= rankSk && rankCr >= rankDr && rankCr >= rankTy) {
								if (circuit.GetRoad(0) == 2) {
									list1.Add(new int[] { circuit.id_, 0, 100 });
								}
								if (circuit.weatherRatios_[0] > 0 && circuit.GetRoad(0) == 0) {
									list1.Add(new int[] { circuit.id_, 1, 30 });
								}
							}
							if (rankDr >= rankSk && rankDr >= rankTy && rankDr >= rankCr) {
								if (circuit.GetRoad(0) == 1) {
									list1.Add(new int[] { circuit.id_, 0, 100 });
								}
							}
							if (rankTy >= rankSk && rankTy >= rankDr && rankTy >= rankCr) {
								if (circuit.GetRoad(0) == 3) {
									list1.Add(new int[] { circuit.id_, 0, 100 });
								}
								if (circuit.weatherRatios_[1] > 0 && circuit.GetRoad(2) == 3) {
									list2.Add(new int[] { circuit.id_, 2, 30 });
								}
							}
						}
						// Weather entries in list2 replace list1 when list1 is empty, or when
						// Util.Random(100) is below 10.
						if (list2.Count > 0) {
							if (list1.Count == 0 || Util.Random(100) < 10) {
								list1 = list2;
							}
						}
						// A weighted pick that sums the weights, draws rate1, then walks the
						// running total and reuses rate1 as the chosen index. With weights 100,
						// 100 and 30, a draw of 150 passes 100 and stops at 200, giving index 1.
						int rate0 = 0;
						for (int s0 = 0; s0 < list1.Count; s0++) {
							rate0 += list1[s0][2];
						}
						int rate1 = Util.Random(rate0);
						rate0 = 0;
						for (int s0 = 0; s0 < list1.Count; s0++) {
							rate0 += list1[s0][2];
							if (rate1 < rate0) {
								rate1 = s0;
								break;
							}
						}
						// Looks the circuit up by its id_, so circuitData_ positions must match
						// circuit ids.
						CircuitData circuit1 = apdat_.circuitData_[list1[rate1][0]];
						// Slot 0 holds the circuit id, slot 2 the variant from the chosen entry,
						// slot 5 the minimum laps, and slot 3 the temperature. Slot 1 starts at 1;
						// on circuits with hasLight_ it becomes 3 for a draw below 10 and 2 for a
						// draw from 10 to 19.
						params_[0] = circuit1.id_;
						params_[2] = list1[rate1][1];
						params_[5] = circuit1.lapsMin_;
						params_[1] = 1;
						if (circuit1.hasLight_) {
							int rate = Util.Random(100);
							if (rate < 10) {
								params_[1] = 3;
							} else if (rate < 20) {
								params_[1] = 2;
							}
						}
						params_[3] = EntryData.GetRandomTempertature(circuit1, params_[1], params_[2]);
						// Runs after the temperature is drawn, so the temperature uses the
						// original slot 2 value; Check(2L) circuits then force slot 2 to 3 unless
						// it is 2.
						if (circuit1.Check(2L) && params_[2] != 2) {
							params_[2] = 3;
						}
						circuitParams_.Add(params_);
						int road = circuit1.GetRoad(params_[2]);
						List<DataPack> prize = new List<DataPack>();
						// Points above 500 count, and any excess beyond 3500 is halved and capped
						// at 9999. For example, 5000 points gives 4500, then 3500 + 500 = 4000.
						int rankLp = mte0.leaguePoint_ - 500;
						if (rankLp > 3500) {
							rankLp = AppData.ClampMax(3500 + (rankLp - 3500) / 2, 9999);
						}
						int teamGainMax = apdat_.GetGrainMax();
						int grain_ = Graph.Easing(300, 500, 500, mte0.leaguePoint_, 0) + rankLp * rankLp / 100;
						grain_ = grain_ / 2 + mte0.grain_ / 4 + teamGainMax / 10;
						grain_ = Util.GetRoundValue(grain_);
						prize.Add(new DataPack(apdat_.itemData_[5]).SetOption(grain_));
						// Money prize: a tenth of the rival's money is compressed above each
						// multiple of the halved base, with each step halving the excess, up to at
						// most 4× base. With a base of 1000 and 40000 money, 4000 becomes 2500 and
						// then 2250, for 3250 before rounding.
						long basePrize = EntryData.GetBasePrize(car.GetSpeck(1, true, true), car.GetSpeck(2, true, true), car.GetSpeck(3, true, true)) / 2;
						long rankMoney = mte0.money_ / 10;
						if (rankMoney > basePrize) {
							rankMoney = basePrize + (rankMoney - basePrize) / 2;
						}
						if (rankMoney > basePrize * 2) {
							rankMoney = basePrize * 2 + (rankMoney - basePrize * 2) / 2;
						}
						if (rankMoney > basePrize * 3) {
							rankMoney = basePrize * 3 + (rankMoney - basePrize * 3) / 2;
						}
						if (rankMoney > basePrize * 4) {
							rankMoney = basePrize * 4;
						}
						basePrize += rankMoney;
						basePrize = Util.GetRoundValue(basePrize);
						monies_.Add((int)basePrize);
						prizes_.Add(prize.ToArray());
					}

					// The four lists run parallel and are indexed by team position.
					thResult_ = new object[] { teams, circuitParams_, prizes_, monies_ };
				} else if (thMode_ == 4) {
					BririlinService bririlin = BririlinService.GetInstance();

					apdat_.SynchronizeCheat(30000);
					string c0 = "friendid, number, v0, t_user.name, s_info";
					string conditions = "pid=" + Config.PID + ", ban=" + (!bririlin.IsCheater() ? "0" : "1") + ", is_alive=1";
					GameDataRecord[][] records_ = bririlin.ConnectGameDataRanking(bririlin.GetFriendId(), c0, conditions, "v0", 30.ToString(), true, null);
					for (int s0 = 0; s0 < records_.Length; s0++) {
						matchRankingNew_[s0] = new MatchRankingRecord[records_[s0].Length];
						for (int s1 = 0; s1 < matchRankingNew_[s0].Length; s1++) {
							GameDataRecord record = records_[s0][s1];
							MatchRankingRecord rec = matchRankingNew_[s0][s1] = new MatchRankingRecord();
							// A record that fails partway keeps the fields already set; its
							// exception is dropped.
							try {
								rec.friendId_ = record.GetFriendId();
								rec.score_ = (int)record.GetValue("v0");
								rec.teamName_ = record.GetString("t_user.name");
								rec.rank_ = (int)record.GetValue("_rank");
								if (rec.teamName_ == null) {
									rec.teamName_ = Comma(rec.friendId_);
								}
								string info = record.GetString("s_info");
								rec.owner_ = BattleLog.MakeOwner(info);
							} catch (System.Exception) {
							}
						}
					}
				} else if (thMode_ == 5) {
					// Mode 5 picks the player's strongest car and group and, for a fresh attack,
					// downloads the rival's data. It uploads the player's own team, then stamps
					// the rival as defended or scores a revenge.
					BririlinService bririlin = BririlinService.GetInstance();
					ServerData serv = ServerData.GetInstance();
					MyFriend fri = MyFriend.GetInstance();

					int friendId = team_.GetFriendId();

					if (serv.IsSendRequired()) {
						serv.Send();
					}

					Car rivalCar = null;
					Group rivalGroup = null;
					int point0 = -1;
					// Entries with -1 in either slot are skipped; the highest performance point
					// under entry_'s conditions wins, starting from -1.
					for (int s0 = 0; s0 < qlist1_.Length; s0++) {
						int carId = qlist1_[s0][0];
						int groupId = qlist1_[s0][1];
						if (groupId == -1 || carId == -1) {
							continue;
						}
						Car car1 = apdat_.SearchGarage(groupId);
						Group group1 = apdat_.groups_[carId];
						int point1 = apdat_.GetPerformancePoint(null, apdat_.teamData_[0], car1, group1.GetDriver(), entry_.GetRoad(-1), entry_.GetWeather(-1), entry_.GetTemperature(-1), entry_.GetTimeZone(-1));
						if (point0 < point1) {
							point0 = point1;
							rivalCar = car1;
							rivalGroup = group1;
						}
					}
					Character driver = rivalGroup.GetDriver();

					if (battleLog_ == null && friendId != -1 && type_ != TYPE_RACE_READY_RETRY) {
						GameDataRecord record = new GameDataRecord(friendId, 0, true);
						record.Add("defensed");
						record.Add("d0");
						record = bririlin.ConnectGameData(record);
						// defensed is stored in seconds on the server and converted to
						// milliseconds here; a rival defended within the last 3 hours raises a
						// UserException.
						team_.onlineTeam_.defensed_ = record.GetValue("defensed") * 1000L;
						if (!MyConfig.DEFENSE_DISABLE && team_.onlineTeam_.defensed_ > ClockTime.GetTime() - 3 * 60 * 60 * 1000) {
							throw new UserException(LT("相手が他のチームと対戦中です"));
						}
						byte[] bytes = record.GetData("d0");
						if (bytes == null || bytes.Length <= 0) {
							throw new UserException(LT("データの取得に失敗しました"));
						}
						ByteArrayInputStream bais = new ByteArrayInputStream(bytes);
						team_.onlineTeam_.owner_.DeserializeUpload(bais);
						team_.onlineTeam_.car_.DeserializeUpload(bais);
						team_.onlineTeam_.driver_.DeserializeUpload(bais);
						bais.Close();

						team_.onlineTeam_.car_.ChangeState(8);
					}

					// save_.ints[TYPE_HEAD_SELECT] == 0 triggers an arena log clear and the upload
					// of v0. It is set to 1 after the upload, so both happen only while the flag
					// is still 0.
					if (apdat_.save_.ints[TYPE_HEAD_SELECT] == 0) {
						bririlin.ConnectArenaLogClear();
					}
					GameDataRecord record1 = new GameDataRecord(bririlin.GetFriendIdInt(), 0, true);
					string info = BattleLog.MakeInfo(
						apdat_.teamData_[0],
						apdat_.GetLeaguePoint(),
						apdat_.owner_,
						rivalCar,
						driver,
						apdat_.GetSimulatorPowers()
						);
					// The car code is grade × 1000 + color × 100 + base; for example grade 2,
					// color 3 and base 5 give 2305.
					apdat_.sysSave_.ints[21] = rivalCar.grade_ * 1000 + rivalCar.color_ * 100 + rivalCar.base_;
					// speck is the integer average of specks 1 to 3, and status is the integer
					// average of the driver's six statuses.
					int teamPerf = (rivalCar.GetSpeck(1, true, true) + rivalCar.GetSpeck(2, true, true) + rivalCar.GetSpeck(3, true, true)) / 3;
					int teamStat = 0;
					for (int s0 = 0; s0 < 6; s0++) {
						teamStat += driver.GetStatus(s0);
					}
					teamStat /= 6;
					record1.Add("s_info", info);
					record1.Add("chara_code", 0);
					record1.Add("car_code", 0);
					record1.Add("owner_car", rivalCar.grade_ * 1000 + rivalCar.color_ * 100 + rivalCar.base_);
					record1.Add("money", AppData.ClampMax(apdat_.save_.lngs[0], 100000000L));
					record1.Add("grain", AppData.ClampMax(apdat_.GetGrain(), 100000));
					record1.Add("playtime", (int)(apdat_.save_.lngs[7] / 60000));
					record1.Add("speck", teamPerf);
					record1.Add("status", teamStat);
					record1.Add("is_alive", 1);
					// A pending license flag sends ban 0 and resets itself. Otherwise ban 1 is
					// sent only for a cheater, and no ban field is sent at all.
					if (apdat_.save_.ints[TYPE_LICENSE_ACQUIRE] == 1) {
						record1.Add("ban", 0);
						apdat_.save_.ints[TYPE_LICENSE_ACQUIRE] = 0;
					} else if (bririlin.IsCheater()) {
						record1.Add("ban", 1);
					}
					if (apdat_.save_.ints[TYPE_HEAD_SELECT] == 0) {
						record1.Add("v0", apdat_.GetLeaguePoint());
					}
					// d0 packs owner, car and driver in this order, which the readers in modes 2,
					// 3 and 5 rely on.
					ByteArrayOutputStream baos = new ByteArrayOutputStream();
					apdat_.owner_.SerializeUpload(baos);
					rivalCar.SerializeUpload(baos);
					driver.SerializeUpload(baos);
					byte[] bytes1 = baos.ToByteArray();
					record1.Add("d0", bytes1);
					bririlin.ConnectGameData(record1);
					apdat_.save_.ints[TYPE_HEAD_SELECT] = 1;

					// A fresh attack stamps the rival's defensed time in seconds and logs the
					// match. A revenge instead scores the battle log, marks it decided, and adds
					// the score to the save.
					if (battleLog_ == null) {
						if (friendId != -1) {
							record1 = new GameDataRecord(friendId, 0, true);
							record1.Add("defensed", (int)(ClockTime.GetTime() / 1000));
							bririlin.ConnectGameData(record1);
						}
						apdat_.AddMatchOffenceLog(team_, rivalCar, driver);
						apdat_.save_.ints[TYPE_MATCHRACE_LOG] = 0;
					} else {
						int revengeScore = apdat_.GetLeagueResultScore(apdat_.GetLeaguePoint(), apdat_.save_.ints[TYPE_COMPOSE_EXECUTE], team_.onlineTeam_.leaguePoint_, false);
						battleLog_.revengeScore_ = revengeScore;
						battleLog_.isRevenge_ = true;
						battleLog_.decision_ = true;
						battleLog_.result_ = 0;

						apdat_.save_.ints[TYPE_EQUIP_PARTS] += battleLog_.revengeScore_;
					}
				} else if (thMode_ == 6) {
					apdat_.UpdateMatchLog();
					// Tries SendMatch up to three times and rethrows only the third failure.
					for (int s0 = 0; s0 < 3; s0++) {
						try {
							apdat_.SendMatch(true);
							break;
						} catch (System.Exception e) {
							if (Config.PRINT) {
								Log.Info(e);
							}
							if (s0 == 2) {
								throw e;
							}
						}
					}
				} else if (thMode_ == 7) {
					ServerData serv = ServerData.GetInstance();
					if (serv.IsSendRequired()) {
						serv.Send();
					}
				} else if (thMode_ == 10) {
					BririlinService bririlin = BririlinService.GetInstance();
					bririlin.ConnectVersion();
				} else if (thMode_ == 11) {
					BririlinService bririlin = BririlinService.GetInstance();

					// ban is 1 for a cheater and 0 otherwise. Modes 11 and 12 differ in the last
					// argument, and mode 12 also reloads resShare_ from record store 1.
					int ban = 0;
					if (bririlin.IsCheater()) {
						ban++;
					}
					thResult_ = bririlin.ConnectRegistScore(ban.ToString(), System.Convert.ToString(apdat_.sysSave_.lngs[0]), 0.ToString(), 1.ToString());
				} else if (thMode_ == 12) {
					BririlinService bririlin = BririlinService.GetInstance();

					int ban = 0;
					if (bririlin.IsCheater()) {
						ban++;
					}
					thResult_ = bririlin.ConnectRegistScore(ban.ToString(), System.Convert.ToString(apdat_.sysSave_.lngs[0]), 0.ToString(), 0.ToString());
					apdat_.resShare_ = new ResourceManager(null, null, null, null, null, null, null);
					apdat_.resShare_.Load(global::bririlin.unity.io.RecordStore.ReadRecord(1, 30), 3);
				}

				// Also reached for a thMode_ value that no branch handles.
				thState_ = 2;
			} catch (System.Exception e) {
				if (Config.PRINT) {
					Log.Info(e);
				}
				thExp_ = e;
				thState_ = 3;
			} finally {
				th_ = null;
			}
		}

		/// <summary>
		/// saveState_ moves from 0 to 1 without saving, so the save runs on the next call. Error
		/// text is cut to 256 characters, and the screen stays in state 2 until soft label 3 is
		/// pushed.
		/// </summary>
		private bool TYPE_SAVE_Update() {
			if (saveState_ == 0) {
				saveState_ = 1;
			} else if (saveState_ == 1) {
				try {
					apdat_.SaveGame(false, true);
					text_ = LT("ゲームセーブ完了");
				} catch (System.Exception e) {
					if (Config.PRINT) {
						Log.Info(e);
					}
					text_ = LT("セーブに失敗しました【<0>】", apdat_.saveLine_) + "\n" + e;
					if (text_.Length > 256) {
						text_ = text_.Substring(0, 256);
					}
				}
				saveState_ = 2;
			} else if (saveState_ == 2 && apdat_.IsPushSoftLabel(3, 1048576)) {
				return Pop();
			}
			return true;
		}

		/// <summary>
		/// The up and down keys wrap select_; for example, with 5 names, pressing up at 0 gives (0
		/// - 1 + 5) % 5 = 4. Reversed options flip 0 and 1 on read and flip back on write.
		/// </summary>
		private bool TYPE_CONFIG_Update() {
			frame_ = (frame_ + 1) % 20;
			if (canvas_.CheckKeyRepeat(131072)) {
				select_ = (select_ - 1 + CONFIG_NAMES.Length) % CONFIG_NAMES.Length;
			}
			if (canvas_.CheckKeyRepeat(524288)) {
				select_ = (select_ + 1) % CONFIG_NAMES.Length;
			}
			int temp0 = GetTouchValue(CONFIG_VALUES[select_], 0);
			if (CONFIG_VALUE_REVERSE[select_]) {
				temp0 = (temp0 + 1) % 2;
			}
			// A stored orientation of -1 shows as 0 and anything else as 1. Writing 0 stores -1,
			// and writing 1 stores the app's current orientation.
			if (select_ == CONFIG_ORIENTATION) {
				if (temp0 == -1) {
					temp0 = 0;
				} else {
					temp0 = 1;
				}
			}
			int oldTemp0 = temp0;
			// The speed option cannot be changed while sysSave_.ints[7] is 0.
			if (select_ != CONFIG_SPEED || apdat_.sysSave_.ints[7] != 0) {
				if (canvas_.CheckKeyRepeat(65536)) {
					temp0 = (temp0 - 1 + CONFIG_VALUE_MAX[select_]) % CONFIG_VALUE_MAX[select_];
				}
				if (canvas_.CheckKeyRepeat(262144)) {
					temp0 = (temp0 + 1) % CONFIG_VALUE_MAX[select_];
				}
			}
			if (oldTemp0 != temp0) {
				if (CONFIG_VALUE_REVERSE[select_]) {
					temp0 = (temp0 + 1) % 2;
				}
				if (select_ == CONFIG_ORIENTATION) {
					if (temp0 == 0) {
						temp0 = -1;
					} else {
						temp0 = app_.GetOrientation();
					}
				}
				SetTouchValue(CONFIG_VALUES[select_], temp0);
			}

			// Leaves the screen even if SaveSystem fails; the failure is only logged.
			if (apdat_.IsPushSoftLabel(3)) {
				try {
					apdat_.SaveSystem();
				} catch (System.Exception e) {
					if (Config.PRINT) {
						Log.Info(e);
					}
				}
				return Pop();
			}
			return true;
		}

		/// <summary>
		/// Input is ignored until frame_ reaches 17, and a debug key jumps straight there.
		/// </summary>
		private bool TYPE_GETITEM_Update() {
			if (Config.DEBUG_CMD && canvas_.CheckKeyState(64)) {
				frame_ = 17;
			}
			if (frame_ >= 17) {
				apdat_.resCom_.seb[4].Frame();

				if (canvas_.CheckKeyPulse(1048576) || (Config.DEBUG_CMD && canvas_.CheckKeyState(64))) {
					// Only a TYPE_GETITEM screen with list1_[0] == 2 adds parts_ to the store; a
					// new-entry screen calls entry_.Find instead.
					if (type_ == TYPE_GETITEM && list1_[0] == 2) {
						Store.GetInstance().Add(parts_, true);
					}
					if (type_ == TYPE_NEW_ENTRY) {
						entry_.Find(false);
					}
					return Pop();
				}
			}
			return true;
		}
	}
}
