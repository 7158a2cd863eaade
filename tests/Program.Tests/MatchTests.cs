using System;
using UnityEngine;
using Xunit;
using static Program.Tests.GroundsTests;

namespace Program.Tests
{
    /// <summary>
    /// Online match races, run from the start: the login through the title, a new team made from
    /// the title's menu, its first car, then the race list's match tab against the server stand-in.
    /// </summary>
    [Collection("engine")]
    public class MatchTests : IDisposable
    {
        readonly string webServer_ = bririlin.common.cfg.Config.WEB_SERVER;

        /// <summary>The next test has the setting's web address again.</summary>
        public void Dispose()
        {
            bririlin.common.cfg.Config.WEB_SERVER = webServer_;
        }

        static form.SubForm TopSub() => DevelopTests.TopSub();

        /// <summary>The driver hired and a new car developed from the garage tab (as
        /// DevelopTests), the grounds' clock run until the car is built.</summary>
        static global::game.Car FirstCar(GameRun game)
        {
            form.FormManager fm = form.FormManager.GetInstance();
            DevelopTests.HireDriver(game);
            game.Run("key Backspace", "frames 3");
            Wait(() => fm.GetTopForm() is form.GameForm, 2000);
            game.Run("key M", "frames 5");
            Tap(game, 47, 1);
            game.Run("key Return", "frames 10");
            surface.GameView view = surface.SurfaceManager.view_;
            bririlin.unity.surface.TouchComponent list = view.GetComponentId(20160204);
            game.Run("tap " + At(view, list.x + list.width / 2f, list.y + list.height / 2f), "frames 10");
            game.Run("key Return", "frames 10", "key Return", "frames 10");
            Assert.Equal(form.SubForm.TYPE_DESIGN, TopSub().type_);
            for (int i = 0; i < 30 && !(fm.GetTopForm() is form.GameForm); i++) game.Run("key Return", "frames 10");
            Wait(() => TopSub()?.type_ == form.SubForm.TYPE_DEVELOPED_MACHINE, 30000);
            for (int i = 0; i < 30 && !(fm.GetTopForm() is form.GameForm); i++) game.Run("key Return", "frames 10");
            return main.AppData.GetInstance().garage_[0];
        }

        /// <summary>Another player on the server stand-in, as the client's own calls make one:
        /// its login, its name registered, its team's record uploaded (the columns and the
        /// owner, car and driver data a match departure uploads); gives its friend id.</summary>
        static int Rival(GameRun game, main.AppData apdat, global::game.Car car)
        {
            string web = "http://127.0.0.1:" + game.Server.HttpPort;
            string q = "?uid=rival-team&pid=" + bririlin.common.cfg.Config.PID;
            using (var http = new System.Net.Http.HttpClient())
            {
                string fid = http.GetStringAsync(web + "/android/gm" + bririlin.common.cfg.Config.PID + "/cgi/login.php" + q).Result.Split('\n')[1].Trim();
                http.GetStringAsync(web + "/friend/regist_friend.php" + q + "&name=Blue%20Comets").Wait();
                global::game.Owner owner = new global::game.Owner(1, 2, 0);
                data.Character driver = apdat.characters_[0];
                var bytes = new java.io.ByteArrayOutputStream();
                owner.SerializeUpload(bytes);
                car.SerializeUpload(bytes);
                driver.SerializeUpload(bytes);
                string info = global::game.multiplay.BattleLog.MakeInfo(apdat.teamData_[0], 0, owner, car, driver, apdat.GetSimulatorPowers());
                string body = "s_info\ts:" + Uri.EscapeDataString(info) + "\nd0\tb:" + Convert.ToBase64String(bytes.ToByteArray())
                    + "\nv0\tn:0\nis_alive\tn:1\nchara_code\tn:0\ncar_code\tn:0\nmoney\tn:50000\ngrain\tn:100\n";
                var res = http.PostAsync(web + "/android/gm" + bririlin.common.cfg.Config.PID + "/cgi/game_data.php" + q + "&mode=data&friendid=" + fid + "&number=0",
                    new System.Net.Http.ByteArrayContent(System.Text.Encoding.UTF8.GetBytes(body))).Result;
                Assert.StartsWith("OK", res.Content.ReadAsStringAsync().Result);
                return int.Parse(fid);
            }
        }

        /// <summary>A column of a player's record as the server stand-in holds it ("0" when
        /// there is none).</summary>
        static string ServerColumn(GameRun game, int fid, string column)
        {
            using (var http = new System.Net.Http.HttpClient())
            {
                var res = http.PostAsync("http://127.0.0.1:" + game.Server.HttpPort + "/android/gm" + bririlin.common.cfg.Config.PID
                    + "/cgi/game_data.php?uid=rival-team&mode=data&friendid=" + fid + "&number=0",
                    new System.Net.Http.ByteArrayContent(System.Text.Encoding.UTF8.GetBytes(column + "\n"))).Result;
                foreach (string line in res.Content.ReadAsStringAsync().Result.Split('\n'))
                {
                    if (line.StartsWith(column + "\t")) return line.Substring(column.Length + 1);
                }
                return "0";
            }
        }

        /// <summary>Once the grounds are up (their loading screen gone), the menu's races (row 1;
        /// the menu keeps its choice), their list, its match tab (2) beside the races (0), and
        /// the search that runs on it.</summary>
        static form.SubForm MatchTab(GameRun game)
        {
            Wait(() => !form.FormManager.GetInstance().IsFormChanging(), 10000);
            game.Run("key M", "frames 3");
            if (TopSub().select_ == 0) game.Run("key DownArrow", "frames 2");
            game.Run("key Return", "frames 5");
            var list = Assert.IsType<form.SubForm>(form.FormManager.GetInstance().GetTopForm());
            Assert.Equal(form.SubForm.TYPE_ENTRY_LIST, list.type_);
            Assert.Equal(new[] { 0, 2 }, list.tabs_);
            game.Run("key RightArrow", "frames 5");
            Wait(() => list.matchRaceTeams_ != null, 10000);
            game.Run("frames 3");
            return list;
        }

        /// <summary>The selected team's match entry page, then the line-up page; Depart (the
        /// first time the notice of the car's grip on the road, event 444, comes first; then
        /// again), the trip to the circuit.</summary>
        static void Depart(GameRun game, string rival)
        {
            bool notice = !main.AppData.GetInstance().CheckAlreadyEvent(444);
            game.Run("key Return", "frames 5");
            Assert.Equal(form.SubForm.TYPE_RIVALRACE_ENTRY, TopSub().type_);
            Assert.Contains(rival, game.Screen);
            game.Run("key Return", "frames 5");
            Assert.Contains("出発する", game.Screen);
            game.Run("key DownArrow", "frames 2", "key DownArrow", "frames 2", "key DownArrow", "frames 2", "key Return", "frames 5");
            if (notice) game.Run("key Return");
            Wait(() => form.FormManager.GetInstance().GetTopForm() is form.GameForm gf && gf.state_ == 3, 10000);
            Assert.Contains("vs." + rival, game.Screen);
        }

        /// <summary>The trip's end hands the screen to the race form (the one of every race, its
        /// state set back to the qualifying's); SELECT through the qualifying to the start, then
        /// the laps run until the player's car is in, to the match's result (RaceForm mode 19)
        /// and its page (128), which names the rival.</summary>
        static void RaceToResult(GameRun game, string rival)
        {
            form.FormManager fm = form.FormManager.GetInstance();
            game.Run("key Return");
            Wait(() => fm.GetTopForm() is form.RaceForm r && r.state_ == 0, 5000);
            var race = (form.RaceForm)fm.GetTopForm();
            RaceTests.Run(() => race.state_ >= 1, true, 20000);
            RaceTests.Run(() => race.state_ == 3, false, 30000);
            Assert.True(Assert.Single(race.players_).goal_);
            RaceTests.Run(() => race.mode_ == form.RaceForm.MODE_RESULT_MATCH, true, 10000);
            RaceTests.Run(() => fm.GetForm(fm.GetFormsNum() - 1) is form.SubForm sf && sf.type_ == 128 && game.Screen.Contains(rival), false, 3000);
        }

        [Fact]
        public void First_car_opens_match_races_whose_search_finds_server_and_default_teams_whose_match_races_run_to_their_result()
        {
            using (GameRun game = NewGame())
            {
                form.FormManager fm = form.FormManager.GetInstance();
                main.AppData apdat = main.AppData.GetInstance();
                Assert.False(apdat.Check(main.AppData.FLAG_MATCHRACE));

                // The first car built leads to the races (event 201); the match races open after
                // it (event 346 turns flag 4096 on).
                global::game.Car car = FirstCar(game);
                Assert.True(apdat.CheckAlreadyEvent(201));
                Wait(() => apdat.Check(main.AppData.FLAG_MATCHRACE), 5000);
                Assert.True(apdat.CheckAlreadyEvent(346));

                // Another team on the server: a player who registered its name and uploaded its
                // team (the record a match departure writes: s_info, d0, v0 and the rest).
                int rivalFid = Rival(game, apdat, car);

                // The race menu's list now has the match tab; on it the search runs against the
                // server: its one other team first, the default teams making up three, a row for
                // each and the closing "another team" row (-1).
                var list = MatchTab(game);
                Assert.Equal(new[] { -100, -101, -102, -1 }, list.list1_);
                Assert.Equal("Blue Comets", list.matchRaceTeams_[0].name_);
                Assert.Equal(rivalFid, list.matchRaceTeams_[0].friendId_);
                Assert.True(list.matchRaceTeams_[1].IsGhost() && list.matchRaceTeams_[2].IsGhost());

                // The "another team" row searches again; a repeat search costs 500.
                var found = list.matchRaceTeams_;
                long money = apdat.save_.lngs[0];
                game.Run("key DownArrow", "frames 2", "key DownArrow", "frames 2", "key DownArrow", "frames 2", "key Return", "frames 3");
                Wait(() => list.matchRaceTeams_ != found, 10000);
                Assert.Equal(money - main.AppData.MATCH_COST, apdat.save_.lngs[0]);
                Assert.Equal("Blue Comets", list.matchRaceTeams_[0].name_);
                game.Run("key UpArrow", "frames 2", "key UpArrow", "frames 2", "key UpArrow", "frames 2");
                Assert.Equal(0, list.select_);

                // The server team's match departs: the team's record uploaded, the rival stamped
                // as challenged, the offence log kept, the match's event for even league points
                // (348).
                money = apdat.save_.lngs[0];
                Depart(game, "Blue Comets");
                Assert.True(apdat.CheckAlreadyEvent(444));
                Assert.True(apdat.CheckAlreadyEvent(348));
                Assert.Equal(rivalFid, Assert.Single(apdat.matchLog_[1]).vsFriendid_);
                Assert.Equal(money, apdat.save_.lngs[0]);
                Assert.NotEqual("0", ServerColumn(game, rivalFid, "defensed"));
                int own = system.BririlinService.GetInstance().GetFriendIdInt();
                Assert.StartsWith("s:", ServerColumn(game, own, "s_info"));
                Assert.StartsWith("b:", ServerColumn(game, own, "d0"));

                // The race to the match's result: won when the player's car came in ahead of the
                // rival's (slot 81); the offence log takes it, a win its league scores anew, and
                // the player's score is added to its fame (slot 82); then the grounds.
                RaceToResult(game, "Blue Comets");
                global::game.multiplay.BattleLog log = apdat.matchLog_[1][0];
                Assert.Equal(apdat.save_.ints[81], log.result_);
                Assert.Equal(Math.Max(log.myScore_, 0), apdat.save_.ints[82]);
                Assert.Equal(1, apdat.save_.ints[86]);
                RaceTests.Run(() => fm.GetTopForm() is form.GameForm, true, 20000);

                // Back on the grounds, the match entry ends: the league match counted (slot 80),
                // no race entered (slot 22). The loading screen after the race sent the result
                // (the server's switch on): each team's score added to its record's v0 on the
                // server, the log to the arena log.
                RaceTests.Run(() => apdat.save_.ints[80] == 1, false, 10000);
                Assert.Equal(-1, apdat.save_.ints[22]);
                Wait(() => log.sendLog_, 10000);
                Assert.True(log.sendScore_);
                Assert.Equal("n:" + log.myScore_, ServerColumn(game, own, "v0"));
                Assert.Equal("n:" + log.vsScore_, ServerColumn(game, rivalFid, "v0"));

                // The server's team, challenged, is found no more: default teams make up the
                // three. One of them (a ghost: its car made from its data, with no record to fetch)
                // races to its result too, and back on the grounds the match counts.
                list = MatchTab(game);
                Assert.True(list.matchRaceTeams_.TrueForAll(t => t.IsGhost()));
                string ghost = list.matchRaceTeams_[0].name_;
                Depart(game, ghost);
                RaceToResult(game, ghost);
                RaceTests.Run(() => fm.GetTopForm() is form.GameForm, true, 20000);
                RaceTests.Run(() => apdat.save_.ints[80] == 2, false, 10000);
                // The grounds start again (a car worn out by the races is drawn damaged).
                Wait(() => fm.GetTopForm() is form.GameForm g && g.state_ == form.GameForm.STATE_MAIN, 10000);
            }
        }
    }
}
