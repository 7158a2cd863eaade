using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    /// <summary>
    /// The rules the jobs rest on, through main.AppData and the game classes it joins, on a new
    /// game made as the program makes it: the app started as the player starts it, the title's
    /// data load, and AppData.NewGame as the make-team dialog calls it.
    /// </summary>
    [Collection("engine")]
    public class RulesTests
    {
        const float Dt = 0.05f;

        /// <summary>The tables stay loaded in the one AppData for the rest of the run.</summary>
        static bool loaded;

        /// <summary>
        /// Starts the app, runs the title's data load once (TitleForm.Load, on a worker as the title's
        /// load thread runs it, with frames going on), then a new game for a logged-in player: the
        /// online service started as the title starts it once the login has finished, saving
        /// enabled and the grounds' counters set as GameForm.Init sets them.
        /// </summary>
        static main.AppData NewGame()
        {
            // Not logged in yet, the title's own load thread waits (TitleForm.Run); this load stands for it.
            GameDefines.loginFinish = false;
            Engine.Reset();
            Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(Path.GetTempPath(), "p2rules-" + Guid.NewGuid().ToString("N")));
            PlayerPrefs.Reload();
            new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
            new GameObject("Main").AddComponent<main.Main>();
            form.FormManager fm = form.FormManager.GetInstance();
            for (int i = 0; i < 200 && !(fm.GetTopForm() is form.TitleForm); i++) Engine.Step(Dt);
            var title = Assert.IsType<form.TitleForm>(fm.GetTopForm());
            if (!loaded)
            {
                Task load = Task.Run(() => title.Load());
                DateTime until = DateTime.Now.AddSeconds(30);
                while (!load.IsCompleted && DateTime.Now < until) { Engine.Step(Dt); System.Threading.Thread.Sleep(1); }
                load.Wait();
                loaded = true;
            }

            main.AppData a = main.AppData.GetInstance();
            // The found-characters flags of this start's new system save, sized as the title's
            // load (run once above) sizes them.
            if (a.sysSave_.bins[0].Length == 0) a.sysSave_.bins[0] = new byte[a.characters_.Length];
            GameDefines.loginFinish = true;
            // TitleForm.Update, on its first frame after the login (100: its APPEAR_FRAME): the service
            // reads its part of the system save, which every system save writes back (AppData.OnSaveSystem).
            system.BririlinService.GetInstance().Init(100, GameDefines.PHP_Server_Name, GameDefines.PHP_Server_Name, a.sysSave_.bins[main.AppData.SYSSAVEB_BRIRILIN_SERVICE], 2, false);
            a.owner_ = new game.Owner(0, 0, 0);
            a.NewGame("Rennteam", 2);
            GameDefines.IsEnableSave = true;
            main.AppData.isStartGameform = true;
            a.frmGame_.displayValue_ = new int[] { a.GetPoint(), a.GetFuel(), a.GetNitro(), a.GetGrain() };
            a.frmGame_.displayBegin_ = (int[])a.frmGame_.displayValue_.Clone();
            a.frmGame_.displayTime_ = new long[4];
            return a;
        }

        /// <summary>The newest save the game queued for upload (MonkeyData.SaveData).</summary>
        static byte[] LastQueuedSave()
        {
            Type monkeyData = typeof(OssManager).Assembly.GetType("Assets.Scripts.data.MonkeyData");
            var queue = (System.Collections.IDictionary)monkeyData.GetField("OssUpdateListDic").GetValue(null);
            return queue.Values.Cast<object>()
                .OrderBy(item => (int)item.GetType().GetField("index").GetValue(item))
                .Select(item => (byte[])item.GetType().GetField("_data").GetValue(item)).Last();
        }

        static data.Character Staff(main.AppData a, int flag) =>
            a.characters_.First(c => c != null && c.Check(flag));

        [Fact]
        public void Save_written_by_the_game_loads_back_equal()
        {
            main.AppData a = NewGame();
            a.AddMoney(12345);
            a.AddResearch(40);
            a.groups_[0].Emproy(Staff(a, data.Character.FLAG_MECHANIC));
            // The first load settles what a load sets itself (the fence on the grounds, the
            // free races' table prizes, the one-time fixes); from then on a save loads back as
            // it was written.
            a.SaveGame(false);
            a.LoadGame(LastQueuedSave());
            a.SaveGame(false);
            byte[] save = LastQueuedSave();
            byte[][] packs = Enumerable.Range(1, main.AppData.SAVEB_END - 1).Select(a.PackSave).ToArray();
            int[] ints = (int[])a.save_.ints.Clone();
            long[] lngs = (long[])a.save_.lngs.Clone();

            a.LoadGame(save);
            Assert.Equal(ints, a.save_.ints);
            Assert.Equal(lngs, a.save_.lngs);
            Assert.Equal("Rennteam", a.save_.strs[0]);
            for (int i = 1; i < main.AppData.SAVEB_END; i++)
                Assert.True(packs[i - 1].SequenceEqual(a.PackSave(i)), "save record " + i);
            Assert.Equal(12345, a.save_.lngs[0]);
            Assert.Same(a.teamData_[0], Staff(a, data.Character.FLAG_MECHANIC).team_);

            // The system save goes to record 0 of the record store and reads back from it.
            a.sysSave_.ints[main.AppData.SYSSAVEI_OWNER_CAR] = 7;
            byte[] sys = a.sysSave_.ToByteArray();
            Assert.True(a.LoadSystem(sys, true));
            a.sysSave_.ints[main.AppData.SYSSAVEI_OWNER_CAR] = 0;
            Assert.True(a.LoadSystem(null, false));
            Assert.Equal(7, a.sysSave_.ints[main.AppData.SYSSAVEI_OWNER_CAR]);
        }

        /// <summary>The first game save after a system save, then a start from the two: the
        /// service's part of the game save (install block, then coins) loads back its coins.</summary>
        [Fact]
        public void Coins_come_back_on_a_start_from_a_game_saved_after_the_system_save()
        {
            main.AppData a = NewGame();
            a.SaveSystem();
            byte[] service = a.sysSave_.bins[main.AppData.SYSSAVEB_BRIRILIN_SERVICE];
            system.coin.MyCoin.GetInstance().AddCoin(30, -1);
            int coins = system.coin.MyCoin.GetInstance().GetCoin();
            a.SaveGame(false);
            byte[] save = LastQueuedSave();

            // The start: the title hands the service its part of the system save, then the game loads.
            system.BririlinService.GetInstance().Init(100, GameDefines.PHP_Server_Name, GameDefines.PHP_Server_Name, service, 2, false);
            a.LoadGame(save);
            Assert.Equal(coins, system.coin.MyCoin.GetInstance().GetCoin());
        }

        [Fact]
        public void Money_and_research_points_move_and_guard_their_bounds()
        {
            main.AppData a = NewGame();
            Assert.Equal(500, a.AddMoney(500));
            Assert.True(a.CheckMoney(500));
            Assert.False(a.CheckMoney(501));
            // Spending more than there is leaves a debt; nothing stops it here.
            Assert.Equal(-100, a.SubMoney(600));
            // A value changed behind the game's back is put back from its kept copy.
            a.save_.lngs[0] = 999999;
            Assert.Equal(-90, a.AddMoney(10));

            Assert.Equal(a.GetPointMax(), a.AddPoint(a.GetPointMax() + 50));
            Assert.Equal(0, a.SubPoint(a.GetPointMax() + 1));
            Assert.False(a.CheckPoint(1));
        }

        [Fact]
        public void An_amount_in_units_ends_in_the_unit_it_is_given()
        {
            Assert.Equal("1234G", form.MyFormBase.YENU(1234));
            Assert.Equal("1234pt", form.MyFormBase.YENU(1234, "pt"));
        }

        [Fact]
        public void Staff_hired_work_in_the_group_and_a_layoff_blocks_them_three_days()
        {
            main.AppData a = NewGame();
            game.Group group = a.groups_[0];
            data.Character driver = Staff(a, data.Character.FLAG_DRIVER);
            data.Character mechanic = Staff(a, data.Character.FLAG_MECHANIC);
            group.Emproy(driver);
            group.Emproy(mechanic);
            Assert.Equal(driver.id_, group.driver_);
            Assert.Equal(2, group.GetMemberNum());
            Assert.Same(a.teamData_[0], mechanic.team_);
            Assert.Equal(mechanic.GetEnergyMax(), mechanic.energy_);
            a.UpdateAvgLevel();
            Assert.Equal(mechanic.level_, a.save_.ints[main.AppData.SAVEI_AVG_MECHANINC_LEVEL]);

            // Only a member can be laid off.
            Assert.False(group.Layoff(a.characters_.Last(c => c != null && c.Check(data.Character.FLAG_MECHANIC))));
            long before = main.AppData.GetTimeMillis();
            Assert.True(group.Layoff(mechanic));
            Assert.Null(mechanic.team_);
            Assert.Equal(1, group.GetMemberNum());
            Assert.InRange(mechanic.layoffWaitTime_ - before, 3 * game.GM.MILLISEC_OF_DAY, 3 * game.GM.MILLISEC_OF_DAY + 60000);
        }

        [Fact]
        public void Research_completes_after_its_time_and_gives_what_it_says()
        {
            main.AppData a = NewGame();
            game.Group group = a.groups_[0];
            group.Emproy(Staff(a, data.Character.FLAG_MECHANIC));
            data.ItemData kit = a.itemData_[8];
            data.PartsTypeData type = a.partsTypeData_[kit.execsScript_[0][1]];
            int gradeLimit = type.gradeLimit_;
            a.AddResearch(kit.devPoint_ + 5);

            // As the laboratory starts it (SubForm TYPE_LABORATORY).
            kit.ChangeState(data.ItemData.STATE_RESEARCH);
            group.SetMechanicWork(game.Group.MECWORK_RESEARCH, 0, true);
            group.mecResearchItem_ = kit.id_;
            group.mecCostPoint_ = kit.devPoint_;
            a.SubResearch(kit.devPoint_);
            Assert.Equal(5, a.GetPoint());

            // Cancelled, the points come back and the item can be researched again.
            group.CancelWork();
            Assert.Equal(kit.devPoint_ + 5, a.GetPoint());
            Assert.Equal(data.ItemData.STATE_FINDED, kit.state_);

            kit.ChangeState(data.ItemData.STATE_RESEARCH);
            group.SetMechanicWork(game.Group.MECWORK_RESEARCH, 0, true);
            group.mecResearchItem_ = kit.id_;
            long max = kit.GetResearchProgressMax();
            long time = group.GetResearchTime(kit, max);
            Assert.True(group.GetResearchProgress(kit, time - 1000) < max);
            Assert.True(group.GetResearchProgress(kit, time) >= max);
            int researched = a.save_.ints[33];
            group.CompleteWork();
            Assert.Equal(data.ItemData.STATE_COMPLETE, kit.state_);
            Assert.Equal(gradeLimit + 1, type.gradeLimit_);
            Assert.Equal(researched + 1, a.save_.ints[33]);
            Assert.Equal(game.Group.MECWORK_NOTHING, group.mecWork_);
        }

        [Fact]
        public void Stock_added_to_a_part_or_car_on_sale_counts()
        {
            main.AppData a = NewGame();
            // The spanner set sold as a part, then as a car (the packs ItemData's load unpacks
            // for an item of scripts 9 and 12), restocked as ExecuteScript's AddShopSale does.
            data.ItemData item = a.itemData_[30];
            game.DataPack pack = item.datapack_;
            try
            {
                foreach (game.DataPack sold in new[] {
                    new game.DataPack(new game.Parts(a.partsData_.First(p => p != null))), new game.DataPack(new game.Car(0, -1, 0)) })
                {
                    item.datapack_ = sold;
                    item.AddShopSale(false, 1);
                    Assert.True(item.shopSale_);
                    int num = item.saleNum_;
                    item.AddShopSale(false, 2);
                    Assert.Equal(num + 2, item.saleNum_);
                }
            }
            finally
            {
                item.datapack_ = pack;
            }
        }

        [Fact]
        public void A_number_pack_is_saved_and_loaded_back_with_its_number()
        {
            NewGame();
            // A number as an element script unpacks it (AppData.UnpackElements), written and read back.
            var os = new java.io.ByteArrayOutputStream();
            new game.DataPack(7).Serialize(os);
            var back = new game.DataPack();
            game.DataPack.BeginDeserialize();
            back.Deserialize(new java.io.ByteArrayInputStream(os.ToByteArray()));
            game.DataPack.EndDeserialize();
            Assert.Equal(7, back.Get<int>());
            Assert.Equal("7", back.GetName());
        }

        [Fact]
        public void A_laboratory_task_can_be_cancelled_while_it_runs_only()
        {
            main.AppData a = NewGame();
            // As the technology page starts one (SubForm.PartsTechDesignUpdate), then cancelled.
            var labo = new game.LaboTask();
            Assert.False(labo.IsCancelable());
            labo.Init(game.LaboTask.TYPE_TECHNOLOGY, new game.DataPack(a.technologyData_.First(t => t != null)));
            Assert.True(labo.IsCancelable());
            int stock = a.itemData_[200].GetStock();
            labo.Cancel();
            Assert.False(labo.IsCancelable());
            // Not started, it took no cost, so none comes back.
            Assert.Equal(stock, a.itemData_[200].GetStock());
        }

        [Fact]
        public void Each_data_table_grown_by_a_load_is_kept_in_its_own_field()
        {
            main.AppData a = NewGame();
            // LoadGame hands SetDataList a table grown to a save's longer table, by the row's slot.
            object[][] rows = a.GetDataList();
            for (int i = 0; i < rows.Length; i++)
            {
                var table = (data.BaseData[])rows[i][0];
                if (table == null) continue;
                var grown = (data.BaseData[])Array.CreateInstance(table.GetType().GetElementType(), table.Length + 1);
                Array.Copy(table, grown, table.Length);
                a.SetDataList((int)rows[i][2], grown);
                Assert.Same(grown, a.GetDataList()[i][0]);
                a.SetDataList((int)rows[i][2], table);
            }
        }

        [Fact]
        public void Time_passing_adds_play_time_and_fills_the_owner_gauge()
        {
            main.AppData a = NewGame();
            long now = main.AppData.GetTimeMillis();
            // The new game counts its play time from its start.
            a.UpdatePlayTime();
            Assert.InRange(a.save_.lngs[main.AppData.SAVEL_PLAYTIME], 0, 60000);

            // The owner's skill gauge fills 300 in 120 hours: a day gives 60, a level every 100.
            a.owner_.skillTime_ = now - game.GM.MILLISEC_OF_DAY;
            a.owner_.UpdateSkillGague();
            Assert.Equal(60f, a.owner_.skillGauge_, 0);
            Assert.Equal(0, a.owner_.GetSkillLevel());
            a.owner_.skillTime_ = main.AppData.GetTimeMillis() - 5 * game.GM.MILLISEC_OF_DAY;
            a.owner_.UpdateSkillGague();
            Assert.Equal(game.Owner.SKILL_LEVEL_MAX, a.owner_.GetSkillLevel());
        }

        [Fact]
        public void Rank_points_of_a_race_fill_the_rank_gauge_and_raise_the_rank()
        {
            main.AppData a = NewGame();
            int rank = a.save_.ints[main.AppData.SAVEI_RANK];
            int next = a.GetNextRankPoint(-1);
            a.AddRankPoint(next - 1);
            Assert.Equal(next - 1, a.save_.ints[61]);
            Assert.Equal(rank, a.save_.ints[main.AppData.SAVEI_RANK]);
            a.AddRankPoint(3);
            Assert.Equal(rank + 1, a.save_.ints[main.AppData.SAVEI_RANK]);
            Assert.Equal(2, a.save_.ints[61]);
        }

        [Fact]
        public void A_race_prize_goes_by_place_in_tens_and_grows_a_tenth_with_each_level_up()
        {
            main.AppData a = NewGame();
            // The tables stay for the next test, and a new game leaves these as they are.
            data.EntryData cup = a.entryData_.First(e => e != null && e.type_ == data.EntryData.TYPE_FREE);
            int prizeMoney = cup.prizeMoney_;
            try
            {
                cup.prizeMoney_ = 1234;
                // What the result page pays a racer of the team (RaceForm, EntryData.GetPrize).
                Assert.Equal(1230, cup.GetPrize(0, 0));
                Assert.Equal(610, cup.GetPrize(0, 1));
                Assert.Equal(120, cup.GetPrize(0, 11));
                cup.levelupCount_ = 2;
                Assert.Equal(1480, cup.GetPrize(0, 0));
            }
            finally
            {
                cup.prizeMoney_ = prizeMoney;
            }

            // A grand prix pays the prize of the round raced.
            data.EntryData gp = a.entryData_.First(e => e != null && e.type_ == data.EntryData.TYPE_GRANDPRIX);
            int[] roundPrizes = gp.circuits_.Select(c => c[data.EntryData.CIRCUIT_PRIZE]).ToArray();
            Assert.NotEqual(roundPrizes[0], roundPrizes[1]);
            Assert.Equal(roundPrizes[1], gp.GetPrize(1, 0));
        }

        [Fact]
        public void A_free_race_without_a_prize_item_levels_up_once()
        {
            main.AppData a = NewGame();
            // A free race whose table gives no prize item (its one prize slot -1), levelled up as
            // the rivalry prize's dialog levels it (SubForm.45); the tables stay for the next
            // test, so the last such race is taken, not the first free race the others use.
            data.EntryData race = a.entryData_.Last(e => e != null && e.type_ == data.EntryData.TYPE_FREE && e.prizes_[0][0] == -1);
            int count = race.levelupCount_;
            int speed = race.racers_[0][data.EntryData.RACER_SPEED];
            race.LevelUp(true);
            Assert.Equal(count + 1, race.levelupCount_);
            Assert.True(race.racers_[0][data.EntryData.RACER_SPEED] > speed);
        }

        [Fact]
        public void Rank_points_of_a_result_are_full_only_for_a_win_of_the_last_round()
        {
            main.AppData a = NewGame();
            data.EntryData gp = a.entryData_.First(e => e != null && e.type_ == data.EntryData.TYPE_GRANDPRIX);
            gp.nextCircuit_ = gp.circuits_.Length - 1;
            int full = gp.GetRankPoint(0);
            Assert.True(full > 3);
            Assert.True(gp.GetRankPoint(1) < full * 30 / 100 + 1);
            // A round before the last, or a race the team won before (GameForm.RaceResult marks
            // it), gives three tenths.
            gp.nextCircuit_ = 0;
            Assert.Equal(full * 30 / 100, gp.GetRankPoint(0));
            gp.nextCircuit_ = gp.circuits_.Length - 1;
            gp.rankPointDown_ = true;
            Assert.Equal(full * 30 / 100, gp.GetRankPoint(0));
            // A match race gives none.
            gp.type_ = data.EntryData.TYPE_MATCH;
            int none = gp.GetRankPoint(0);
            gp.type_ = data.EntryData.TYPE_GRANDPRIX;
            Assert.Equal(0, none);
        }

        [Fact]
        public void A_car_design_takes_its_cost_and_the_car_is_kept_when_its_time_is_up()
        {
            main.AppData a = NewGame();
            game.Group group = a.groups_[0];
            data.Character mechanic = Staff(a, data.Character.FLAG_MECHANIC);
            group.Emproy(mechanic);
            data.CarData body = a.carData_[0];
            data.DriveData drive = a.driveData_.First(d => d.price_ > 0);
            a.AddMoney(10000);
            // The body's development cost, and the drive's price on top.
            long cost = a.GetDevelopCarCost(new game.DataPack(body), drive.id_);
            Assert.Equal(a.GetDevelopCarCost(new game.DataPack(body), -1) + drive.price_, cost);

            // The design page, as the designer's choice (SubForm TYPE_DESIGNER_SELECT) opens it,
            // pays and puts the group to work on the new car.
            var design = new form.SubForm(form.SubForm.TYPE_DESIGN);
            design.data_ = new game.DataPack(body);
            design.carData_ = body;
            design.drive_ = drive;
            design.chara_ = mechanic;
            design.group_ = group;
            a.frmTitle_.Push(design);
            for (int i = 0; i < 3 && a.garage_.Count == 0; i++) Engine.Step(Dt);
            Assert.Equal(10000 - cost, a.save_.lngs[0]);
            game.Car car = Assert.Single(a.garage_);
            Assert.Same(car, group.car_);
            Assert.Equal(game.Car.STATE_DEVELOP, car.state_);
            Assert.Equal(game.Group.MECWORK_DEVCAR, group.mecWork_);
            // Its days become ticks of the grounds (200 a day, GameForm.UpdateGroupWork).
            Assert.Equal(body.GetDevelopTime(drive.id_) / 432, group.mecMaxTime_);
            Assert.Equal(1, body.devcnt_);

            // When the grounds see its time up, the car is the team's, without development's extras.
            int[] speck = (int[])car.speck_.Clone();
            group.CompleteWork();
            Assert.Equal(game.Car.STATE_NORMAL, car.state_);
            Assert.Equal(speck.Select((v, i) => v - car.devExSpeck_[i]), car.speck_);
            Assert.Equal(game.Group.MECWORK_NOTHING, group.mecWork_);
            Assert.Same(car, Assert.Single(a.garage_));
        }

        [Fact]
        public void Staff_energy_comes_back_one_a_minute_up_to_its_max()
        {
            main.AppData a = NewGame();
            data.Character mechanic = Staff(a, data.Character.FLAG_MECHANIC);
            a.groups_[0].Emproy(mechanic);
            long now = main.AppData.GetTimeMillis();
            mechanic.energy_ = 10;
            mechanic.energyHealTime_ = now - 150000;
            mechanic.UpdateEnergy();
            Assert.Equal(12, mechanic.energy_);
            // The part minute is kept for the next point.
            Assert.InRange(mechanic.energyHealTime_ - now, -30000, -29000);

            mechanic.energyHealTime_ = now - 60 * 60000;
            mechanic.UpdateEnergy();
            Assert.Equal(mechanic.GetEnergyMax(), mechanic.energy_);
        }

        [Fact]
        public void A_money_building_fills_its_stock_as_time_passes_and_its_crop_is_paid()
        {
            main.AppData a = NewGame();
            // A stand (chips.txt 210): 30 in stock at most, filled in a minute.
            a.mapFactory_.Build(210, 3, 3, null, true);
            game.map.Building stand = a.mapFactory_.modelBuildings_[210].Last();
            long now = main.AppData.GetTimeMillis();
            // The grounds bring each building up to now when the player comes back (GameForm.Init).
            stand.lastUpdateTime_ = now - 5000;
            stand.Update(false);
            Assert.Equal(2, stand.stock_);
            // The odd second counts toward the next one.
            Assert.Equal(now - 1000, stand.lastUpdateTime_);
            stand.lastUpdateTime_ = now - 3600000;
            stand.Update(false);
            Assert.Equal(30, stand.stock_);

            long money = a.save_.lngs[0];
            stand.Crop();
            Assert.Equal(money + 30, a.save_.lngs[0]);
            Assert.Equal(0, stand.stock_);
        }

        [Fact]
        public void Hiring_on_the_offer_page_pays_the_fee_as_a_wage_and_is_refused_without_the_money()
        {
            main.AppData a = NewGame();
            data.Character[] mechanics = a.characters_.Where(c => c != null && c.Check(data.Character.FLAG_MECHANIC) && c.GetContractCost() > 0).Take(2).ToArray();
            int fee = mechanics[0].GetContractCost();
            Assert.True(mechanics[1].GetContractCost() > 100);
            a.AddMoney(fee + 100);
            // The offer page as the member list opens it (SubForm TYPE_MEMBERLIST).
            var offer = new form.SubForm(form.SubForm.TYPE_OFFER);
            offer.list1_ = mechanics.Select(c => c.id_).ToArray();
            a.frmTitle_.Push(offer);
            Engine.Step(Dt);
            Input.Press(KeyCode.Return);
            Engine.Step(Dt);
            Assert.Equal(100, a.save_.lngs[0]);
            Assert.Equal(0, mechanics[0].GetGroup());
            // Booked in both reports as a mechanic's wage (a driver's goes to the row before).
            Assert.All(a.recordReports_, report => Assert.Equal(fee, report[1][3]));

            Input.Press(KeyCode.DownArrow);
            Engine.Step(Dt);
            Input.Press(KeyCode.Return);
            Engine.Step(Dt);
            Assert.Equal(-1, mechanics[1].GetGroup());
            Assert.Equal(100, a.save_.lngs[0]);
        }

        [Fact]
        public void The_entry_page_pages_through_the_races_of_the_list_without_its_license_row()
        {
            main.AppData a = NewGame();
            int race = a.entryData_.First(e => e != null && e.type_ == data.EntryData.TYPE_FREE).id_;
            // The race tab as the race list (SubForm TYPE_ENTRY_LIST) hands it on: the license
            // row (-2) first, while a license is open, and the race chosen below it.
            var entry = new form.SubForm(form.SubForm.TYPE_ENTRY_RACE);
            entry.list1_ = new[] { -2, race };
            entry.page_ = 1;
            a.frmTitle_.Push(entry);
            Engine.Step(Dt);
            Assert.Equal(new[] { race }, entry.list1_);
            Assert.Equal(0, entry.page_);
            Input.Press(KeyCode.LeftArrow);
            Engine.Step(Dt);
            Assert.Same(entry, form.FormManager.GetInstance().GetTopForm());
        }

        [Fact]
        public void The_evolution_page_of_a_car_without_materials_takes_the_material_arrows_as_nothing()
        {
            main.AppData a = NewGame();
            game.Car car = a.MakeSampleCar(new game.DataPack(a.carData_[0]), a.driveData_[0]);
            // The evolution page as the evolution list (SubForm TYPE_EVOLUTION_SELECT) opens it,
            // with no car or kit of the same body and grade to use up.
            var evolution = new form.SubForm(form.SubForm.TYPE_EVOLUTION_WINDOW);
            evolution.data_ = new game.DataPack(car);
            a.frmTitle_.Push(evolution);
            Engine.Step(Dt);
            Assert.Empty(evolution.dataList_);
            // The material arrow's key, as its tap gives it.
            bririlin.unity.ui.Canvas.GetInstance().KeyClick(bririlin.unity.ui.Canvas.KEY_USER3);
            Engine.Step(Dt);
            Assert.Same(evolution, form.FormManager.GetInstance().GetTopForm());
            Assert.Equal(0, evolution.select_);
        }

        [Fact]
        public void The_evolution_page_of_the_next_car_starts_on_its_first_material()
        {
            main.AppData a = NewGame();
            // Three cars of one body in the garage and two of another: the first has two cars to
            // use up, the fourth one.
            game.Car[] cars = new[] { 0, 0, 0, 1, 1 }.Select(body =>
            {
                game.Car car = a.MakeSampleCar(new game.DataPack(a.carData_[body]), a.driveData_[0]);
                car.state_ = game.Car.STATE_NORMAL;
                a.garage_.Add(car);
                return car;
            }).ToArray();
            // The evolution page as the evolution list (SubForm TYPE_EVOLUTION_SELECT) opens it,
            // on the first car, with the fourth as its next page.
            var evolution = new form.SubForm(form.SubForm.TYPE_EVOLUTION_WINDOW);
            evolution.data_ = new game.DataPack(cars[0]);
            evolution.ary1_ = new java.util.Vector();
            evolution.ary1_.Add(evolution.data_);
            evolution.ary1_.Add(new game.DataPack(cars[3]));
            a.frmTitle_.Push(evolution);
            Engine.Step(Dt);
            Assert.Equal(2, evolution.dataList_.Count);
            bririlin.unity.ui.Canvas.GetInstance().KeyClick(bririlin.unity.ui.Canvas.KEY_USER3);
            Engine.Step(Dt);
            Assert.Equal(1, evolution.select_);
            Input.Press(KeyCode.RightArrow);
            Engine.Step(Dt);
            Assert.Same(cars[4], Assert.Single(evolution.dataList_).Get<game.Car>());
            Assert.Equal(0, evolution.select_);
        }

        [Fact]
        public void A_match_race_counts_as_lost_until_won_and_its_result_moves_the_league_points_once()
        {
            main.AppData a = NewGame();
            // A rival of the league (online_teams.txt) on a team record, as the match pages set it;
            // the tables stay for the next test, so they are put back.
            data.TeamData rival = a.teamData_[1];
            data.EntryData match = a.entryData_.First(e => e != null && e.type_ == data.EntryData.TYPE_FREE);
            int racerTeam = match.racers_[0][data.EntryData.RACER_TEAM];
            rival.onlineTeam_ = new game.multiplay.OnlineTeam(a.onlineTeamData_[0]);
            match.racers_[0][data.EntryData.RACER_TEAM] = rival.id_;
            try
            {
                data.Character driver = Staff(a, data.Character.FLAG_DRIVER);
                a.groups_[0].Emproy(driver);
                game.Car car = a.MakeSampleCar(new game.DataPack(a.carData_[0]), a.driveData_[0]);
                int rivalPoint = rival.onlineTeam_.leaguePoint_;
                Assert.Equal(0, a.GetLeaguePoint());

                // The challenge is logged as lost until the race is won; at no points a loss takes none.
                a.AddMatchOffenceLog(rival, car, driver);
                game.multiplay.BattleLog log = a.matchLog_[1].Last();
                Assert.Equal(0, log.result_);
                Assert.Equal(0, log.myScore_);

                // Won (RaceForm's match result page): a twenty-fifth of the gap and 400, counted once.
                a.save_.ints[main.AppData.SAVEI_MATCH_RACE_RESULT_FIN] = 0;
                a.save_.ints[81] = 1;
                a.ProcessMatchRaceResult(match);
                Assert.Equal(1, log.result_);
                Assert.Equal((rivalPoint + 400) / 25, log.myScore_);
                Assert.Equal(log.myScore_, a.GetLeaguePoint());
                a.ProcessMatchRaceResult(match);
                Assert.Equal(log.myScore_, a.GetLeaguePoint());

                // Lost to a stronger team, a point goes.
                int point = a.GetLeaguePoint();
                a.AddMatchOffenceLog(rival, car, driver);
                a.save_.ints[main.AppData.SAVEI_MATCH_RACE_RESULT_FIN] = 0;
                a.save_.ints[81] = 0;
                a.ProcessMatchRaceResult(match);
                Assert.Equal(point - 1, a.GetLeaguePoint());
            }
            finally
            {
                match.racers_[0][data.EntryData.RACER_TEAM] = racerTeam;
                rival.onlineTeam_ = null;
            }
        }

        /// <summary>A match race's entry page as the match list opens it for a team found (its
        /// circuit, money and prizes), with no prize item: drawn to its end, the winning chance.</summary>
        [Fact]
        public void A_match_entry_without_a_prize_item_draws_its_page()
        {
            main.AppData a = NewGame();
            data.CircuitData circuit = a.circuitData_.First(c => c != null);
            var entry = new form.SubForm(form.SubForm.TYPE_RIVALRACE_ENTRY);
            entry.list1_ = new[] { -100 };
            entry.matchRaceTeams_ = new System.Collections.Generic.List<game.multiplay.OnlineTeam> { a.defaultOnlineTeams_[0] };
            entry.matchRaceCircuits_ = new System.Collections.Generic.List<int[]> { new[] { circuit.id_, 1, 0, 20, 0, circuit.lapsMin_, 0, 0 } };
            entry.matchRacePrizes_ = new System.Collections.Generic.List<game.DataPack[]> { new game.DataPack[0] };
            entry.matchRaceMonies_ = new System.Collections.Generic.List<int> { 1000 };
            a.frmTitle_.Push(entry);
            for (int i = 0; i < 10; i++) Engine.Step(Dt);
            Assert.Contains("勝 率", Engine.FrameText);
        }

        /// <summary>The fame grand prix's entry page (a grand prix flagged for the fame cars, as
        /// the race list opens it): its buttons count the cars that may enter and those in the
        /// hall of fame, each against the car models acquired. Drawn within a clip of its
        /// caller, the page leaves that clip as it found it.</summary>
        [Fact]
        public void The_fame_grand_prix_page_counts_the_cars_on_its_buttons_and_keeps_its_callers_clip()
        {
            main.AppData a = NewGame();
            data.EntryData fame = a.entryData_.First(e => e != null && e.type_ == 1);
            long flag = fame.flag_;
            fame.flag_ |= data.EntryData.FLAG_FAME;
            try
            {
                var page = new form.SubForm(form.SubForm.TYPE_ENTRY_GRANDPRIX);
                page.list1_ = new[] { fame.id_ };
                a.frmTitle_.Push(page);
                for (int i = 0; i < 10; i++) Engine.Step(Dt);
                int models = a.carData_.Count(c => c != null && c.acquired_);
                Assert.Contains("ｴﾝﾄﾘｰ済み(0/" + models + "台)殿堂(0/" + models + "台)", Engine.FrameText);

                var g = new bririlin.unity.ui.Graphics();
                g.PushClip(0, 0, 120, 120);
                int[] clip = (int[])g.GetClip().Clone();
                page.Draw(g);
                Assert.Equal(clip, g.GetClip());
            }
            finally
            {
                fame.flag_ = flag;
            }
        }

        /// <summary>A gift of three of an item counted in pieces (as an item's use or a staff
        /// member hands it over): its message names the number.</summary>
        [Fact]
        public void A_gift_of_three_items_names_their_number()
        {
            main.AppData a = NewGame();
            data.ItemData item = a.itemData_.First(it => it != null && it.id_ > 5 && string.IsNullOrEmpty(it.unit_));
            var gift = new form.SubForm(form.SubForm.TYPE_GIFT);
            gift.data_ = new game.DataPack(item).SetOption(3);
            gift.chara_ = a.characters_[a.charaNationalStaff_];
            a.frmTitle_.Push(gift);
            for (int i = 0; i < 40; i++) Engine.Step(Dt);
            Assert.Contains(item.name_ + "を" + item.GetNumText(3), Engine.FrameText);
        }

        /// <summary>A race's first entry ended in retirement (the race result marks its record
        /// -2): the team's history (the team info's last page) tells it.</summary>
        [Fact]
        public void A_first_race_retired_from_shows_in_the_team_history()
        {
            main.AppData a = NewGame();
            data.EntryData race = a.entryData_.First(e => e != null && e.type_ == 0);
            a.history_.Entry(race);
            a.history_.GetRecord(game.History.RecordType.Entry, race.id_).args_[1] = -2;
            var info = new form.SubForm(form.SubForm.TYPE_TEAMINFO);
            a.frmTitle_.Push(info);
            for (int i = 0; i < 10; i++) Engine.Step(Dt);
            Input.Press(KeyCode.LeftArrow);
            for (int i = 0; i < 10; i++) Engine.Step(Dt);
            Assert.Equal(3, info.page_);
            Assert.Contains(Engine.FrameText, t => t.StartsWith("初の" + race.name_));
        }
    }
}
