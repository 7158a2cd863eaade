/*
 * Runs the end-of-race flow of the race screen. Goal settles every racer's rank, time, points and
 * prize, writes a race record into the entry standings, and fills modeStack_ with a sequence of
 * result modes. NextMode then takes one mode per call and runs that mode's setup, such as grid
 * placement, publicity, experience, prize events or the return to the game form. The other methods
 * serve the race itself: camera position and zoom, where scale_ is a percentage and camX_/camY_
 * stay inside the map view, drawing a sprite-sheet figure, and touch input for focus, nitro,
 * brake, KERS, aura and the paid retry. Goal fills racerInfo_ and teamInfo_ columns that later
 * modes read.
 */
namespace form
{
    using game;
    using game.map;
    using game.ui;
    using System;
    using System.Collections.Generic;
    using java.lang;
    using java.util;
    using data;
    using @record;
    using bririlin.unity.surface;
    using bririlin.unity.ui;
    using bririlin.unity.util;
    using main;
    using CompareMethod = bririlin.unity.util.ArrayUtil.CompareMethod<int>;

    public partial class RaceForm : MyFormBase
    {
        /// <summary>
        /// Takes the front entry of modeStack_, so the stack is used as a first-in, first-out
        /// queue, makes it the current mode, and runs that mode's one-time setup. Several modes
        /// (13, 14, 15) set mode_ to -1 after acting, which leaves no current mode. On an empty
        /// queue nothing changes, and mode_ and modeFrame_ keep their values.
        /// </summary>
        public void NextMode()
        {
            if (this.modeStack_.Size() == 0)
            {
                return;
            }
            this.mode_ = ((JInteger)this.modeStack_.FirstElement()).IntValue();
            // modeFrame_ counts frames inside the new mode, so it restarts at zero whenever the
            // mode changes.
            this.modeFrame_ = 0;
            this.modeStack_.RemoveElementAt(0);
            if ((this.mode_ == 3) && (this.state_ == 0))
            {
                // The sound index is offset by the entry's ceremony value, for example ceremony 2
                // plays sound 10.
                this.apdat_.PlaySe(8 + this.entry_.GetCeremony());
            }
            if (this.mode_ == 13)
            {
                this.ChangeState(1);
                this.mode_ = -1;
            }
            // Mode 12 places the preliminary racers on the starting grid in list order. Column 2
            // of each prelimRacers_ row indexes allHumans_.
            if (this.mode_ == 12)
            {
                int i;
                for (i = 0; i < this.prelimRacers_.Size(); i++)
                {
                    int[] racer = (int[])this.prelimRacers_.ElementAt(i);
                    Human human = (Human)this.apdat_.allHumans_.ElementAt(racer[2]);
                    // The racer's position in prelimRacers_ becomes its grid slot and its starting
                    // rank.
                    human.grid_ = i;
                    int[] grid = this.apdat_.mapRace_.grids_[human.grid_];
                    int[] center = this.apdat_.GetCellCenter(grid[0], grid[1]);
                    int courseDirection = this.apdat_.mapRace_.courseDirection_;
                    // ROTATE8VECTOR is indexed at courseDirection * 2, so the four course
                    // directions take every second entry of the eight-entry table. For example,
                    // direction 1 uses entry 2 and sets rotate_ to 90.
                    float[] direction = main.AppData.ROTATE8VECTOR[courseDirection * 2];
                    // The racer stands 80 units behind its grid cell's centre, against the course
                    // direction.
                    human.SetPosition(center[0] - (direction[0] * 80f), center[1] - (direction[1] * 80f), courseDirection);
                    human.rotate_ = courseDirection * 90;
                    human.rank_ = i;
                    human.ChangeState(0);
                }
                // Focuses the player with the lowest grid slot. On a tie the earlier player wins,
                // because the comparison is strict.
                int minGrid = 0x7fffffff;
                for (i = 0; i < this.players_.Length; i++)
                {
                    if (this.players_[i].grid_ < minGrid)
                    {
                        minGrid = this.players_[i].grid_;
                        this.focusIndex_ = i;
                    }
                }
                // With two or more players and barState_ 2, the bar is reset to state 0 and
                // barMoveDir_ flips from 0 to 1 or 1 to 0. This only happens when the newly
                // focused player (0 or 1) matches the current direction (0 or 1).
                if ((1 < this.players_.Length) && (this.barState_ == 2))
                {
                    if ((this.focusIndex_ == 0) && (this.barMoveDir_ == 0))
                    {
                        this.barState_ = 0;
                        this.barMoveDir_ = (this.barMoveDir_ == 1) ? 0 : 1;
                    }
                    else if ((this.focusIndex_ == 1) && (this.barMoveDir_ == 1))
                    {
                        this.barState_ = 0;
                        this.barMoveDir_ = (this.barMoveDir_ == 1) ? 0 : 1;
                    }
                }
            }
            if (this.mode_ == 14)
            {
                this.ChangeState(4);
                this.mode_ = -1;
            }
            if (this.mode_ == 15)
            {
                // Team points come from the top row of the standings. They are read before
                // ChampionshipCelemony runs and passed to event 0xa1 as tab-separated name,
                // circuit count and points.
                int points = this.entry_.record_.temas_[0][1];
                this.ChampionshipCelemony();
                this.apdat_.save_.ints[8] = this.entry_.GetPresident();
                this.apdat_.ExecEvent(0xa1, MyFormBase.LT(this.entry_.GetName(false, -1)) + "\t" + this.entry_.circuits_.Length + "\t" + points, null);
                this.mode_ = -1;
            }
            // Mode 10 computes the publicity each audience member gains. One value goes into
            // publicity_ per entry of audiences_, in the same order.
            if (this.mode_ == 10)
            {
                this.publicity_ = new int[this.audiences_.Size()];
                int topRank = -1;
                int i = 0;
                // topRank ends as the best (lowest) rank among the players. It is used below to
                // decide whether a flagged fan's gauge is filled outside championship entries.
                while (i < this.players_.Length)
                {
                    if ((topRank == -1) || (this.players_[i].rank_ < topRank))
                    {
                        topRank = this.players_[i].rank_;
                    }
                    i++;
                }
                int[] shares = new int[this.players_.Length];
                for (i = 0; i < this.players_.Length; i++)
                {
                    Human player = this.players_[i];
                    // Each player's share is audienceTotal_/40, then scaled by 50% plus half the
                    // player's attention. For example, audienceTotal_ 4000 and attention_ 60 give
                    // 100, then 100 * 80 / 100 = 80.
                    shares[i] = this.audienceMan_.audienceTotal_ / 40;
                    shares[i] = shares[i] * (50 + (player.attention_ / 2)) / 100;
                }
                // The comparer delegate in ou is created once from oz and reused on later calls.
                if (ou == null)
                {
                    ou = new CompareMethod(oz);
                }
                ArrayUtil.Sort<int>(shares, ou, (ArrayUtil.ChangeMethod)null);
                // Whichever share the sort puts first counts in full, and every other share counts
                // at 30%. For example, shares 80 and 60 give 80 + 18 = 98.
                this.fanPoints_ = 0;
                i = 0;
                while (i < shares.Length)
                {
                    if (i == 0)
                    {
                        this.fanPoints_ += shares[i];
                    }
                    else
                    {
                        this.fanPoints_ += (shares[i] * 30) / 100;
                    }
                    i++;
                }
                List<int> sponsorIndices = new List<int>();
                for (i = 0; i < this.audiences_.Size(); i++)
                {
                    int points;
                    int audience = ((JInteger)this.audiences_.ElementAt(i)).IntValue();
                    // Audience values below 1000 index characters_. Values of 1000 or more are
                    // sponsors, indexed by the value modulo 1000.
                    if (audience < 0x3e8)
                    {
                        Character character = this.apdat_.characters_[audience];
                        int hope = character.GetHope();
                        // The divisor grows faster than the hope value. For example, hope 30 gives
                        // 30/1.5 + 900/300 = 23, and fanPoints_ 98 then gives (int)(245 / 23) =
                        // 10. Every audience member gains at least 1.
                        float divisor = (hope / 1.5f) + ((hope * hope) / 300f);
                        points = main.AppData.ClampMin((int)((this.fanPoints_ * 2.5f) / divisor), 1);
                    }
                    else
                    {
                        SponsorData sponsor = this.apdat_.sponsorData_[audience % 0x3e8];
                        int hope = sponsor.GetHope();
                        // Remembers which publicity_ slots belong to sponsors, so their gains can
                        // be totalled once the loop ends.
                        sponsorIndices.Add(i);
                        points = this.fanPoints_;
                        Building building = sponsor.GetPublicity();
                        // A sponsor whose publicity building has linkedGate_ set gets the
                        // building's value as a percentage bonus. For example, 98 with a bonus of
                        // 20 becomes 98 + 19 = 117.
                        if ((building != null) && building.linkedGate_)
                        {
                            int bonus = building.GetValue(true, -1);
                            points += (points * bonus) / 100;
                        }
                        float divisor = (hope / 1.5f) + ((hope * hope) / 300f);
                        // Sponsors use a factor of 10 against the character factor of 2.5.
                        // Continuing the example, 1170 / 23 gives 50.
                        points = main.AppData.ClampMin((int)((points * 10) / divisor), 1);
                    }
                    int publicity = points;
                    // Characters with flag 0x400 can have their gain raised. The raise passes the
                    // room left in the fan's gauge (maximum minus current) to ClampMin as the
                    // floor.
                    if ((audience < 0x3e8) && this.apdat_.characters_[audience].Check(0x400L))
                    {
                        Character fan = this.apdat_.characters_[audience];
                        if ((this.entry_.type_ == 1) || (this.entry_.type_ == 7))
                        {
                            // In entry types 1 and 7 the raise only applies on the last circuit.
                            // It also needs team 0 to hold standings index 0 in column 7, which
                            // Goal sets after adding the race record.
                            if (this.entry_.nextCircuit_ == (this.entry_.circuits_.Length - 1))
                            {
                                for (int team = 0; team < this.teamInfo_.Length; team++)
                                {
                                    if ((this.teamInfo_[team][0] == 0) && (this.teamInfo_[team][7] == 0))
                                    {
                                        publicity = main.AppData.ClampMin(publicity, fan.GetFanGaugeMax() - fan.fanGauge_);
                                        break;
                                    }
                                }
                            }
                        }
                        else if (topRank == 0)
                        {
                            publicity = main.AppData.ClampMin(publicity, fan.GetFanGaugeMax() - fan.fanGauge_);
                        }
                    }
                    this.publicity_[i] = publicity;
                }
                i = 0;
                while (i < sponsorIndices.Count)
                {
                    // The publicity gained by all sponsors is added to save slot 0x31.
                    this.apdat_.save_.ints[0x31] += this.publicity_[sponsorIndices[i]];
                    i++;
                }
            }
            // Mode 8 sorts teamInfo_ by column 5 with an adjacent-swap pass, smallest first.
            // Column 5 holds each team's standings index from before this race was added. The
            // sorted rows are copied into resultTeams_.
            if (this.mode_ == 8)
            {
                this.resultTeams_ = new Vector();
                int i = 0;
                while (i < (this.teamInfo_.Length - 1))
                {
                    int j = this.teamInfo_.Length - 1;
                    while (j > i)
                    {
                        if (this.teamInfo_[j - 1][5] > this.teamInfo_[j][5])
                        {
                            int[] swap = this.teamInfo_[j];
                            this.teamInfo_[j] = this.teamInfo_[j - 1];
                            this.teamInfo_[j - 1] = swap;
                        }
                        j--;
                    }
                    i++;
                }
                for (i = 0; i < this.teamInfo_.Length; i++)
                {
                    this.resultTeams_.AddElement(this.teamInfo_[i]);
                }
            }
            // Mode 16 stores the player team's placing in save slot 0x11 and, for most entry
            // types, runs the prize event. Only racerInfo_ rows of team 0 are considered.
            if (this.mode_ == 0x10)
            {
                int rank = 0x7fffffff;
                int i;
                // For these entry types, and for types 1 and 7 before their last circuit, the
                // placing is the best race rank (column 6) among team 0's racers. It stays
                // int.MaxValue if team 0 has no rows.
                if ((((this.entry_.type_ == 0) || (this.entry_.type_ == 3)) || (this.entry_.type_ == 5)) || ((this.entry_.type_ == 8) || (this.entry_.type_ == 2)))
                {
                    for (i = 0; i < this.racerInfo_.Length; i++)
                    {
                        if (this.racerInfo_[i][0] == 0)
                        {
                            if (this.racerInfo_[i][6] < rank)
                            {
                                rank = this.racerInfo_[i][6];
                            }
                        }
                    }
                }
                else if ((this.entry_.nextCircuit_ + 1) < this.entry_.circuits_.Length)
                {
                    for (i = 0; i < this.racerInfo_.Length; i++)
                    {
                        if (this.racerInfo_[i][0] == 0)
                        {
                            if (this.racerInfo_[i][6] < rank)
                            {
                                rank = this.racerInfo_[i][6];
                            }
                        }
                    }
                }
                else
                {
                    // On the last circuit of the remaining types, the placing is the standings
                    // index of the team 0 row. The loop does not stop early, so the last matching
                    // index is kept.
                    for (i = 0; i < this.entry_.record_.temas_.Length; i++)
                    {
                        if (this.entry_.record_.temas_[i][0] == 0)
                        {
                            rank = i;
                        }
                    }
                }
                for (i = 0; i < this.racerInfo_.Length; i++)
                {
                    int[] info = this.racerInfo_[i];
                    // Only team 0 racers with a real time update the records. int.MaxValue marks a
                    // racer without a time. The circuit uses -1 for no record and the entry uses 0
                    // for no record.
                    if ((info[0] == 0) && (info[5] != 0x7fffffff))
                    {
                        if ((this.circuit_.bestTime_ == -1) || (this.circuit_.bestTime_ > info[5]))
                        {
                            this.circuit_.bestTime_ = info[5];
                        }
                        if ((this.entry_.bestTime_ == 0) || (this.entry_.bestTime_ > info[5]))
                        {
                            this.entry_.bestTime_ = info[5];
                        }
                    }
                }
                this.apdat_.save_.ints[0x11] = rank;
                if ((((this.entry_.type_ == 0) || (this.entry_.type_ == 3)) || (this.entry_.type_ == 5)) || ((this.entry_.type_ == 8) || ((this.entry_.nextCircuit_ + 1) < this.entry_.circuits_.Length)))
                {
                    int prize = 0;
                    for (i = 0; i < this.players_.Length; i++)
                    {
                        // The prize sums GetPrize over every player, using each player's own rank
                        // for the current circuit.
                        prize += this.entry_.GetPrize(this.entry_.nextCircuit_, this.players_[i].rank_, this.players_[i]);
                    }
                    // Ranks shown to the player are one-based. The arguments are tab-separated,
                    // with the formatted prize last. Two players use event 0xa4 and one player
                    // uses event 0xa3.
                    int firstRank = this.players_[0].rank_ + 1;
                    string arg = firstRank + "\t";
                    if (this.players_.Length >= 2)
                    {
                        int secondRank = this.players_[1].rank_ + 1;
                        arg = arg + secondRank + "\t";
                        this.apdat_.ExecEvent(0xa4, arg + MyFormBase.YEN((long)prize), null);
                    }
                    else
                    {
                        this.apdat_.ExecEvent(0xa3, arg + MyFormBase.YEN((long)prize), null);
                    }
                }
            }
            // Mode 17 closes the race. Groups with mecWork_ 3 are reset, the game is saved, and
            // control returns to the game form with backRace_ set.
            if (this.mode_ == 0x11)
            {
                for (int i = 0; i < this.apdat_.groups_.Length; i++)
                {
                    if (this.apdat_.groups_[i].mecWork_ == 3)
                    {
                        this.apdat_.groups_[i].ResetWork(true);
                    }
                }
                this.apdat_.SaveGame(false, true);
                this.apdat_.frmGame_.backRace_ = true;
                this.formMan_.ChangeCurrentForm(this.apdat_.frmGame_, true);
            }
            // Mode 11 shares race experience between each player's driver and some of that group's
            // mechanics. The analyzer state is cleared first, so it only stays active when the
            // trigger below returns one.
            if (this.mode_ == 11)
            {
                this.expAnalyzer_ = null;
                this.expAnalyzeFrame_ = 0;
                this.expAnalyzeMode_ = 0;
                // Once save slot 50 reaches 2, SetPutSkillTrigger is tried with skill 0x73 over
                // every member of the players' groups. A non-null result triples all experience
                // below.
                if (this.apdat_.save_.ints[50] >= 2)
                {
                    List<Character> members = new List<Character>();
                    for (int i = 0; i < this.players_.Length; i++)
                    {
                        Group group = this.players_[i].group_;
                        foreach (Character member in group.GetMembers())
                        {
                            members.Add(member);
                        }
                    }
                    this.expAnalyzer_ = this.apdat_.SetPutSkillTrigger((Group)null, members.ToArray(), new int[] { 0x73 });
                    if (this.expAnalyzer_ != null)
                    {
                        this.expAnalyzeMode_ = 1;
                    }
                }
                this.expList_ = new Vector();
                List<int> experiences = new List<int>();
                for (int i = 0; i < this.players_.Length; i++)
                {
                    Group group = this.players_[i].group_;
                    List<Character> receivers = new List<Character> {
                        this.players_[i].driver_
                    };
                    List<Character> mechanics = new List<Character>();
                    for (int j = 0; j < group.mechanic_.Size(); j++)
                    {
                        int index = ((JInteger)group.mechanic_.ElementAt(j)).IntValue();
                        mechanics.Add(this.apdat_.characters_[index]);
                    }
                    // The number of mechanics who receive experience is 1, plus the skill value
                    // divided by 100, plus one more with a chance equal to the remainder in
                    // percent. For example, skill value 150 gives 2 always and 3 half the time.
                    int count = 1;
                    int skillValue = this.players_[i].driver_.GetSkillValue(this.apdat_.skillData_[0x84], false);
                    count += skillValue / 100;
                    if (main.Util.Random(100) < (skillValue % 100))
                    {
                        count++;
                    }
                    // Mechanics are drawn at random without repeats. The count is capped by how
                    // many mechanics the group has.
                    while ((count > 0) && (mechanics.Count > 0))
                    {
                        int pick = main.Util.Random(mechanics.Count);
                        receivers.Add(mechanics[pick]);
                        mechanics.RemoveAt(pick);
                        count--;
                    }
                    for (int j = 0; j < receivers.Count; j++)
                    {
                        Character receiver = receivers[j];
                        int exp;
                        // The driver is always receiver 0 and gets the player's full
                        // acquireExpTotal_. Each mechanic gets an amount GetAcquireExpFromValue
                        // derives for that character. The 0.01 added before truncation keeps a
                        // float such as 4.9999 from dropping to 4.
                        if (j == 0)
                        {
                            exp = this.players_[i].acquireExpTotal_;
                        }
                        else
                        {
                            exp = (int)(this.players_[i].GetAcquireExpFromValue(this.players_[i].acquireExpValue_, receiver) + 0.01f);
                        }
                        if (this.expAnalyzer_ != null)
                        {
                            exp *= 3;
                        }
                        exp = main.AppData.ClampMin(exp, 1);
                        experiences.Add(exp);
                        // expList_, experience_, lvupList_ and levelupFrame_ are parallel. Entry n
                        // in each refers to the same receiver, across all players in player order.
                        this.expList_.AddElement(new int[] { 0, receiver.id_ });
                    }
                }
                this.experience_ = experiences.ToArray();
                this.lvupList_ = new int[this.experience_.Length];
                this.levelupFrame_ = new int[this.experience_.Length];
            }
        }

        /// <summary>
        /// Ends the race for every racer. Unfinished team 0 racers that are destroyed, or all of
        /// them when retire is true, are dropped to last. Unfinished racers get an estimated time.
        /// Ranks, times, points and prizes are written into racerInfo_, which is re-sorted by rank.
        /// A RaceRecord goes into the entry standings, teamInfo_ gets before-and-after standings,
        /// and the result mode queue is built and started.
        /// </summary>
        public void Goal(bool retire = false)
        {
            if (this.signalMode_ != -1)
            {
                this.signalMode_ = -1;
            }
            // Aura type 3 is the one the aura button starts, so it is cancelled on every player's
            // driver when the race ends.
            for (int i = 0; i < this.players_.Length; i++)
            {
                Character driver = this.players_[i].driver_;
                if (driver.useAuraType_ == 3)
                {
                    driver.useAuraType_ = -1;
                }
            }
            for (int i = 0; i < this.racerInfo_.Length; i++)
            {
                int[] info = this.racerInfo_[i];
                Human human = (Human)this.apdat_.allHumans_.ElementAt(info[2]);
                if ((human.team_ == 0) && !human.goal_)
                {
                    // A team 0 racer that retires or is destroyed moves to the last rank. Every
                    // human in humans_[1] ranked behind it moves up one. For example, with five
                    // racers, dropping rank 1 moves ranks 2 to 4 up to 1 to 3, and the dropped
                    // racer gets rank 4.
                    if (retire || human.destroy_)
                    {
                        for (int j = 0; j < this.apdat_.humans_[1].Size(); j++)
                        {
                            Human other = (Human)this.apdat_.humans_[1].ElementAt(j);
                            if (human.rank_ < other.rank_)
                            {
                                other.rank_--;
                            }
                        }
                        human.rank_ = this.racerInfo_.Length - 1;
                        // The goal and goal camera points freeze at the racer's current position.
                        human.goalX_ = human.goalCamX_ = human.x_;
                        human.goalY_ = human.goalCamY_ = human.y_;
                    }
                }
            }
            // user is the best-ranked team 0 human in humans_[1]. If it won, its driver's
            // entryWin_ and save slot 0x33 go up. user stays null when humans_[1] has no team 0
            // human.
            Human user = null;
            for (int i = 0; i < this.apdat_.humans_[1].Size(); i++)
            {
                Human human = (Human)this.apdat_.humans_[1].ElementAt(i);
                if (human.team_ == 0)
                {
                    if ((user == null) || (human.rank_ < user.rank_))
                    {
                        user = human;
                    }
                }
            }
            if ((user != null) && (user.rank_ == 0))
            {
                user.driver_.entryWin_++;
                this.apdat_.save_.ints[0x33]++;
            }
            if ((this.players_.Length >= 2) && !this.apdat_.CheckAlreadyEvent(0x103))
            {
                this.apdat_.ExecEvent(0x103, null, null);
            }
            for (int i = 0; i < this.players_.Length; i++)
            {
                Human player = this.players_[i];
                if (player != null)
                {
                    player.GetDriver().circuitLearning_[this.circuit_.id_]++;
                }
            }
            // The retry button shows after a failed license run: any player without a time, or
            // slower than passTime_. It also shows when a single player is not first, or when two
            // players do not hold ranks 0 and 1 together. Ranks are non-negative, so their sum is
            // 1 only for 0 and 1.
            if (this.entry_.type_ == 4)
            {
                LicenseData license = this.entry_.GetLicense();
                for (int i = 0; i < this.players_.Length; i++)
                {
                    int goalTime = this.players_[i].goalTime_;
                    if (((goalTime == -1) || (goalTime == 0x7fffffff)) || (this.players_[i].goalTime_ > license.passTime_))
                    {
                        this.showRetryButton_ = true;
                    }
                }
            }
            else if (this.players_.Length == 1)
            {
                if (this.players_[0].rank_ != 0)
                {
                    this.showRetryButton_ = true;
                }
            }
            else if ((this.players_.Length == 2) && ((this.players_[0].rank_ + this.players_[1].rank_) != 1))
            {
                this.showRetryButton_ = true;
            }
            // The result queue starts with MODE_WAIT, followed by the modes that report the race.
            // The NextMode call below pops MODE_WAIT into mode_, so the reporting modes run on
            // later NextMode calls. More modes are appended after the standings are updated.
            this.ChangeState(3);
            this.modeStack_ = new Vector();
            this.modeStack_.AddElement(new JInteger(MODE_WAIT));
            if (this.entry_.type_ == 4)
            {
                this.modeStack_.AddElement(new JInteger(3));
                this.modeStack_.AddElement(new JInteger(6));
                this.modeStack_.AddElement(new JInteger(0x16));
            }
            else
            {
                this.modeStack_.AddElement(new JInteger(3));
                this.modeStack_.AddElement(new JInteger(6));
                if (this.entry_.prizeMoney_ > 0)
                {
                    // Prize mode 7 is queued only when the entry pays prize money. Modes 8 and 9
                    // are queued only for entry types 1 and 7, and publicity mode 10 only when
                    // there are audience members.
                    this.modeStack_.AddElement(new JInteger(7));
                }
                if ((this.entry_.type_ == 1) || (this.entry_.type_ == 7))
                {
                    this.modeStack_.AddElement(new JInteger(8));
                    this.modeStack_.AddElement(new JInteger(9));
                }
                this.modeStack_.AddElement(new JInteger(11));
                if (this.audiences_.Size() > 0)
                {
                    this.modeStack_.AddElement(new JInteger(10));
                }
            }
            this.NextMode();
            this.resultRacers_ = new Vector();
            this.resultTeams_ = new Vector();
            // Copies each human's final rank into column 6. Racers that have not reached the goal
            // get a goal time and are marked finished. Nitro still running on such a racer is
            // switched off.
            for (int i = 0; i < this.racerInfo_.Length; i++)
            {
                int[] info = this.racerInfo_[i];
                Human human = (Human)this.apdat_.allHumans_.ElementAt(info[2]);
                info[6] = human.rank_;
                if (!human.goal_)
                {
                    if (human.destroy_ || (retire && (human.team_ == 0)))
                    {
                        // A destroyed racer, or a team 0 racer that retired, gets int.MaxValue,
                        // meaning no time. Later steps give such rows 0 points and leave them out
                        // of best times.
                        human.goalTime_ = 0x7fffffff;
                    }
                    else if (!human.startLine_)
                    {
                        // A racer that never crossed the start line, or covered less than a third
                        // of the total distance, gets column 3 multiplied by the number of lap
                        // slots.
                        human.goalTime_ = info[3] * human.lapTime_.Length;
                    }
                    else if (human.movingTotalPosition_ < (this.apdat_.mapRace_.totalDistance_ / 3f))
                    {
                        human.goalTime_ = info[3] * human.lapTime_.Length;
                    }
                    else
                    {
                        // Otherwise the laps run so far are summed and scaled up by total laps
                        // distance over distance covered. For example, 60000 over 2000 of 3000
                        // units becomes 60000 * 1.5 = 90000.
                        human.goalTime_ = 0;
                        for (int lap = 0; lap <= human.thisLap_; lap++)
                        {
                            human.goalTime_ += (int)human.lapTime_[lap];
                        }
                        float ratio = human.GetTotalLapsDistance() / human.movingTotalPosition_;
                        human.goalTime_ = (int)(human.goalTime_ * ratio);
                    }
                    human.goal_ = true;
                    if (human.nitroSwitch_)
                    {
                        human.NitroBoost(false);
                    }
                }
                // Columns 5, 7 and 8 receive time, championship points and prize. A racer without
                // a time scores 0 points but still gets the prize for its rank.
                info[5] = human.goalTime_;
                if (human.goalTime_ == 0x7fffffff)
                {
                    info[7] = 0;
                }
                else
                {
                    info[7] = this.entry_.GetPoint(human.rank_);
                }
                info[8] = this.entry_.GetPrize(this.entry_.nextCircuit_, human.rank_, human);
            }
            // Adjacent-swap sort of racerInfo_ by rank (column 6), best first. From here on, row
            // order is finishing order, which the team record and winners_ rely on.
            int pass = 0;
            while (pass < (this.racerInfo_.Length - 1))
            {
                for (int j = this.racerInfo_.Length - 1; j > pass; j--)
                {
                    if (this.racerInfo_[j - 1][6] > this.racerInfo_[j][6])
                    {
                        int[] swap = this.racerInfo_[j];
                        this.racerInfo_[j] = this.racerInfo_[j - 1];
                        this.racerInfo_[j - 1] = swap;
                    }
                }
                pass++;
            }
            // A racer whose time is lower than the one ranked just ahead of it is moved to 50
            // after that racer, so that times and ranks agree. For example, 61230 followed by
            // 61200 turns the second into 61280. The human's goalTime_ is kept in step.
            for (int i = 1; i < (this.racerInfo_.Length - 1); i++)
            {
                int[] previous = this.racerInfo_[i - 1];
                int[] current = this.racerInfo_[i];
                if (previous[5] > current[5])
                {
                    Human human = (Human)this.apdat_.allHumans_.ElementAt(current[2]);
                    current[5] = previous[5] + 50;
                    human.goalTime_ = current[5];
                }
            }
            // Times that match in every digit but the last are split. Each later row with the same
            // value divided by 10 gets 10 added, for example 61234 and 61238 become 61234 and
            // 61248. Earlier rows are adjusted before they are compared again.
            for (int i = 0; i < this.racerInfo_.Length; i++)
            {
                int[] info = this.racerInfo_[i];
                if (info[5] != 0x7fffffff)
                {
                    int tenths = info[5] / 10;
                    for (int j = i + 1; j < this.racerInfo_.Length; j++)
                    {
                        if ((this.racerInfo_[j][5] != 0x7fffffff) && (tenths == (this.racerInfo_[j][5] / 10)))
                        {
                            Human human = (Human)this.apdat_.allHumans_.ElementAt(this.racerInfo_[j][2]);
                            human.goalTime_ += 10;
                            int[] later = this.racerInfo_[j];
                            later[5] += 10;
                        }
                    }
                }
            }
            RaceRecord record = new RaceRecord();
            // Each record racer row holds team (column 0), racerInfo_ column 1, and the final
            // time.
            record.racers_ = JTool.MakeArray<int[][]>(new int[] { this.racerInfo_.Length, 3 });
            for (int i = 0; i < record.racers_.Length; i++)
            {
                int[] sourceArray = this.racerInfo_[i];
                int[] destinationArray = record.racers_[i];
                destinationArray[1] = sourceArray[1];
                destinationArray[0] = sourceArray[0];
                destinationArray[2] = sourceArray[5];
            }
            record.teams_ = JTool.MakeArray<int[][]>(new int[] { this.teamInfo_.Length, 3 });
            for (int i = 0; i < record.teams_.Length; i++)
            {
                // Each team record row holds the team id, the points of that team's best-placed
                // racer, and that racer's row index. Rows are in rank order, so the first match is
                // the best-placed racer. If that racer has no time, the row keeps 0 points and
                // index -1.
                int[] team = this.teamInfo_[i];
                int[] teamRecord = record.teams_[i];
                teamRecord[0] = team[0];
                teamRecord[2] = -1;
                teamRecord[1] = 0;
                for (int j = 0; j < this.racerInfo_.Length; j++)
                {
                    if (this.racerInfo_[j][0] == teamRecord[0])
                    {
                        if (this.racerInfo_[j][5] == 0x7fffffff)
                        {
                            break;
                        }
                        teamRecord[2] = j;
                        teamRecord[1] = this.racerInfo_[j][7];
                        break;
                    }
                }
            }
            // Team records are sorted by points, highest first. Rows swap only on strictly fewer
            // points, so teams with equal points keep their earlier order.
            int teamPass = 0;
            while (teamPass < (record.teams_.Length - 1))
            {
                for (int j = record.teams_.Length - 1; j > teamPass; j--)
                {
                    int[] upper = record.teams_[j - 1];
                    int[] lower = record.teams_[j];
                    if (upper[1] < lower[1])
                    {
                        record.teams_[j] = upper;
                        record.teams_[j - 1] = lower;
                    }
                }
                teamPass++;
            }
            // Before the record is added, column 3 gets the team's points for this race, column 2
            // its best racer's column 1, column 5 its standings index and column 4 its standings
            // value.
            for (int i = 0; i < this.teamInfo_.Length; i++)
            {
                int[] team = this.teamInfo_[i];
                for (int j = 0; j < this.racerInfo_.Length; j++)
                {
                    if (this.racerInfo_[j][0] == team[0])
                    {
                        team[3] = this.racerInfo_[j][7];
                        team[2] = this.racerInfo_[j][1];
                        break;
                    }
                }
                for (int j = 0; j < this.entry_.record_.temas_.Length; j++)
                {
                    if (this.entry_.record_.temas_[j][0] == team[0])
                    {
                        team[5] = j;
                        team[4] = this.entry_.record_.temas_[j][1];
                        break;
                    }
                }
            }
            // After the record is added, columns 7 and 6 get the team's new standings index and
            // value. Mode 8 sorts by the old index in column 5, and publicity checks the new one
            // in column 7.
            this.entry_.record_.AddRaceRecord(record, this.entry_);
            for (int i = 0; i < this.teamInfo_.Length; i++)
            {
                int[] team = this.teamInfo_[i];
                for (int j = 0; j < this.entry_.record_.temas_.Length; j++)
                {
                    if (this.entry_.record_.temas_[j][0] == team[0])
                    {
                        team[7] = j;
                        team[6] = this.entry_.record_.temas_[j][1];
                        break;
                    }
                }
            }
            // Entry types 2, 4 and 6 each queue their own fixed ending, all finishing with modes
            // 16, 1 and 17. In other types, a user ranked in the top three goes to mode 14, which
            // changes the form state instead.
            if (this.entry_.type_ == 2)
            {
                this.modeStack_.AddElement(new JInteger(0x13));
                this.modeStack_.AddElement(new JInteger(0x10));
                this.modeStack_.AddElement(new JInteger(1));
                this.modeStack_.AddElement(new JInteger(0x11));
            }
            else if (this.entry_.type_ == 4)
            {
                this.modeStack_.AddElement(new JInteger(0x10));
                this.modeStack_.AddElement(new JInteger(1));
                this.modeStack_.AddElement(new JInteger(0x11));
            }
            else if (this.entry_.type_ == 6)
            {
                this.modeStack_.AddElement(new JInteger(20));
                this.modeStack_.AddElement(new JInteger(0x10));
                this.modeStack_.AddElement(new JInteger(1));
                this.modeStack_.AddElement(new JInteger(0x11));
            }
            else if (user.rank_ <= 2)
            {
                this.modeStack_.AddElement(new JInteger(14));
            }
            else
            {
                bool champion = false;
                if ((this.entry_.type_ == 1) || (this.entry_.type_ == 7))
                {
                    if (this.entry_.nextCircuit_ == (this.entry_.circuits_.Length - 1))
                    {
                        // The team is champion when the team 0 row is first in the standings on
                        // the last circuit of a type 1 or 7 entry. If no row has team 0, teamRank
                        // stays 0 and also counts as champion.
                        int teamRank = 0;
                        for (int i = 0; i < this.entry_.record_.temas_.Length; i++)
                        {
                            if (this.entry_.record_.temas_[i][0] == 0)
                            {
                                teamRank = i;
                                break;
                            }
                        }
                        if (teamRank == 0)
                        {
                            champion = true;
                        }
                    }
                }
                if (champion)
                {
                    this.modeStack_.AddElement(new JInteger(15));
                }
                else
                {
                    this.modeStack_.AddElement(new JInteger(0x10));
                    this.modeStack_.AddElement(new JInteger(1));
                    this.modeStack_.AddElement(new JInteger(0x11));
                }
            }
            for (int i = 0; i < this.players_.Length; i++)
            {
                // Each player's driver keeps its rank for this entry and circuit.
                this.players_[i].driver_.AddRaceRecord(this.entry_.id_, this.entry_.nextCircuit_, this.players_[i].rank_);
            }
            // winners_ takes the top rows of the rank-sorted racerInfo_, using ClampMax over 3 and
            // the racer count. bestPlayer_ is the first of these rows from team 0, or -1 if there
            // is none.
            int winnerCount = main.AppData.ClampMax(3, this.racerInfo_.Length);
            this.winners_ = new int[winnerCount][];
            this.winnersFrame_ = new int[winnerCount];
            this.bestPlayer_ = -1;
            for (int i = 0; i < this.winners_.Length; i++)
            {
                this.winners_[i] = this.racerInfo_[i];
                if ((this.winners_[i][0] == 0) && (this.bestPlayer_ == -1))
                {
                    this.bestPlayer_ = i;
                }
            }
            this.apdat_.save_.ints[0x54] = 0;
            // For entry types 1 and 7, the placing is stored in save slot 0x93 and an autosave
            // runs. Before the last circuit the placing is team 0's best race rank. On the last
            // circuit it is its standings index. The best times update again, which changes
            // nothing when they are already the minimum.
            if ((this.entry_.type_ == 1) || (this.entry_.type_ == 7))
            {
                int rank = 0x7fffffff;
                if ((((this.entry_.type_ == 0) || (this.entry_.type_ == 3)) || (this.entry_.type_ == 5)) || ((this.entry_.type_ == 8) || (this.entry_.type_ == 2)))
                {
                    for (int i = 0; i < this.racerInfo_.Length; i++)
                    {
                        if (this.racerInfo_[i][0] == 0)
                        {
                            if (this.racerInfo_[i][6] < rank)
                            {
                                rank = this.racerInfo_[i][6];
                            }
                        }
                    }
                }
                else
                {
                    if ((this.entry_.nextCircuit_ + 1) < this.entry_.circuits_.Length)
                    {
                        for (int i = 0; i < this.racerInfo_.Length; i++)
                        {
                            if (this.racerInfo_[i][0] == 0)
                            {
                                if (this.racerInfo_[i][6] < rank)
                                {
                                    rank = this.racerInfo_[i][6];
                                }
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < this.entry_.record_.temas_.Length; i++)
                        {
                            if (this.entry_.record_.temas_[i][0] == 0)
                            {
                                rank = i;
                            }
                        }
                    }
                }
                for (int i = 0; i < this.racerInfo_.Length; i++)
                {
                    int[] info = this.racerInfo_[i];
                    if ((info[0] == 0) && (info[5] != 0x7fffffff))
                    {
                        if ((this.circuit_.bestTime_ == -1) || (this.circuit_.bestTime_ > info[5]))
                        {
                            this.circuit_.bestTime_ = info[5];
                        }
                        if ((this.entry_.bestTime_ == 0) || (this.entry_.bestTime_ > info[5]))
                        {
                            this.entry_.bestTime_ = info[5];
                        }
                    }
                }
                this.apdat_.save_.ints[0x93] = rank;
                this.apdat_.AutoSave();
            }
        }

        /// <summary>
        /// The camera follows the focused player's drawn position. Once that player has finished,
        /// it moves to the start line point, using its X and Z as the screen X and Y. The same
        /// getCameraPos_tmp array is refilled and returned on each call.
        /// </summary>
        public int[] GetCameraPos()
        {
            Human human = this.players_[this.focusIndex_];
            if (human.goal_)
            {
                this.getCameraPos_tmp[0] = (int) this.apdat_.mapRace_.startLinePoint_.GetX();
                this.getCameraPos_tmp[1] = (int) this.apdat_.mapRace_.startLinePoint_.GetZ();
                return this.getCameraPos_tmp;
            }
            this.getCameraPos_tmp[0] = human.drawX_;
            this.getCameraPos_tmp[1] = human.drawY_;
            return this.getCameraPos_tmp;
        }

        /// <summary>
        /// Returns the first teamInfo_ row whose column 0 equals team, or null if no row matches.
        /// The row is returned directly, so writing to it changes teamInfo_.
        /// </summary>
        public int[] GetTeamInfo(int team)
        {
            for (int i = 0; i < this.teamInfo_.Length; i++)
            {
                if (this.teamInfo_[i][0] == team)
                {
                    return this.teamInfo_[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Each direction uses six consecutive frames of sheet 4, two per animation for anim 0 to
        /// 2. The shown frame alternates every 11 ticks, or every 4 for anim 1. For example, dir 1,
        /// anim 1 and frame 9 give 6 + 2 + (9 / 4) % 2 = 8.
        /// </summary>
        public void DrawRacqueen(Graphics g, int x, int y, int rcType, int anim, int dir, int frame)
        {
            int interval = 11;
            if (anim == 1)
            {
                interval = 4;
            }
            frame = (dir * 6) + (anim * 2) + ((frame / interval) % 2);
            int[][] sprites = this.apdat_.resPrize_.seb[4].GetSprites(frame);
            for (int i = 0; i < sprites.Length; i++)
            {
                // Sprite columns 8 and 9 combine into a flip mode, column 9 counting double. The
                // mode is reset to 0 after each flipped sprite, so the next sprite draws
                // unflipped.
                int flip = sprites[i][8] + (sprites[i][9] * 2);
                if (flip != 0)
                {
                    g.SetFlipMode(flip);
                }
                // rcType shifts the image index, so the same sprite layout can draw different
                // image sets.
                int image = sprites[i][1] + rcType;
                g.DrawImage(this.apdat_.resPrize_.img[image], (float) (sprites[i][6] + x), (float) (sprites[i][7] + y), sprites[i][2], sprites[i][3], sprites[i][4], sprites[i][5]);
                if (flip != 0)
                {
                    g.SetFlipMode(0);
                }
            }
        }

        /// <summary>
        /// Visible width in map units: screen width minus VIEW_X, divided by scale_ as a
        /// percentage. For example, 400 pixels at scale 200 show 200 units, and at scale 50 they
        /// show 800.
        /// </summary>
        public int GetGameWidth()
        {
            return ((view_.GetGameWidth() - VIEW_X) * 100) / this.scale_;
        }

        public int GetGameHeight()
        {
            int bottomMargin = 0;
            return ((((view_.GetGameHeight() - VIEW_Y) * 100) / this.scale_) - bottomMargin);
        }

        /// <summary>
        /// Clamps the camera's top-left corner to the map's view rectangle, using the visible size
        /// at the current scale. The centre of the view goes into save slots 4 and 5.
        /// </summary>
        public void SetCemeraPosition(int x, int y)
        {
            Map map = this.apdat_.mapRace_;
            int viewX = map.viewX_;
            int viewY = map.viewY_;
            int bottom = viewY + map.viewH_;
            this.camX_ = main.AppData.Clamp(x, viewX, (viewX + map.viewW_) - this.GetGameWidth());
            this.camY_ = main.AppData.ClampMin(y, viewY);
            this.camY_ = main.AppData.ClampMax(this.camY_, bottom - this.GetGameHeight());
            this.apdat_.save_.ints[4] = this.camX_ + (this.GetGameWidth() / 2);
            this.apdat_.save_.ints[5] = this.camY_ + (this.GetGameHeight() / 2);
        }

        private int[] GetScaleRange()
        {
            this.getScaleRange_tmp[0] = this.GetScaleMin();
            this.getScaleRange_tmp[1] = this.GetScaleMax();
            return this.getScaleRange_tmp;
        }

        /// <summary>
        /// Changes zoom inside GetScaleRange while keeping the view centred. For example, if the
        /// visible width grows from 400 to 500, camX_ moves back by 50 before clamping. Nothing
        /// happens when the clamped scale equals the current one.
        /// </summary>
        private void SetScale(int scale)
        {
            int[] range = this.GetScaleRange();
            scale = main.AppData.Clamp(scale, range[0], range[1]);
            if (scale != this.scale_)
            {
                int gameWidth = this.GetGameWidth();
                int gameHeight = this.GetGameHeight();
                this.scale_ = scale;
                this.SetCemeraPosition(this.camX_ - ((this.GetGameWidth() - gameWidth) / 2), this.camY_ - ((this.GetGameHeight() - gameHeight) / 2));
            }
        }

        private int GetScaleMin()
        {
            // Screens wider than 240 pixels cannot zoom out below 75%. Narrower screens can go
            // down to 60%.
            if (view_.GetGameWidth() > 0xf0)
            {
                return 0x4b;
            }
            return 60;
        }

        private int GetScaleMax()
        {
            return 200;
        }

        /// <summary>
        /// Touch value type 0x30000 is selMenu_. Other types are left to the base form.
        /// </summary>
        public override int GetTouchValue(int type, int index)
        {
            if (type == 0x30000)
            {
                return this.selMenu_;
            }
            return base.GetTouchValue(type, index);
        }

        public override void SetTouchValue(int type, int value)
        {
            switch (type)
            {
                case 0x100000:
                    // The focus index wraps by the number of players, so 3 with two players
                    // focuses player 1.
                    this.focusIndex_ = value;
                    this.focusIndex_ %= this.players_.Length;
                    return;

                case 0x30000:
                    this.selMenu_ = value;
                    return;
            }
            base.SetTouchValue(type, value);
        }

        public override bool OnTouchEvent(TouchEvent e)
        {
            // Component 0x11 passes every event to camera handling and returns false without
            // calling the base handler.
            if (e.component.id == 0x11)
            {
                this.OnTouchCamera(e.type, e.component.value, e);
                return false;
            }
            if (e.component.id == 0x1c)
            {
                if (e.type == 5)
                {
                    // The lower 16 bits of the component value pick the player. A destroyed player
                    // cannot take focus. The event returns false in that case, while other cases
                    // go on to the base handler.
                    int index = e.component.value & 0xffff;
                    Human player = this.players_[index];
                    if (player.destroy_)
                    {
                        return false;
                    }
                    this.focusIndex_ = index;
                    this.focusIndex_ %= this.players_.Length;
                    index = this.focusIndex_;
                    // Changing focus with several players resets the bar from state 2 and flips
                    // its direction, as in mode 12.
                    if ((1 < this.players_.Length) && (this.barState_ == 2))
                    {
                        this.barState_ = 0;
                        this.barMoveDir_ = (this.barMoveDir_ == 1) ? 0 : 1;
                    }
                    surface.TouchEffect effect = view_.AddEffect(2, 0, 0, -1, null);
                    effect.arg_ = this.players_[index];
                }
            }
            else if (e.component.id == 30)
            {
                // Component 30 is the control panel for the focused player and is ignored while
                // that player is destroyed. Value 0 is nitro, 1 brake, 2 KERS and 3 aura.
                Human focused = this.players_[this.focusIndex_];
                Character driver = focused.driver_;
                if (!focused.destroy_)
                {
                    Human racer = this.players_[this.focusIndex_];
                    if ((e.component.value == 0) && (e.type == 5))
                    {
                        if (focused.car_.nitro_ > 0)
                        {
                            racer.NitroBoost(true);
                        }
                        else if (!this.apdat_.CheckAlreadyEvent(0x1c7))
                        {
                            // The first time nitro is pressed with an empty tank, 40% of the tank
                            // is filled and event 0x1c7 runs once. For example, capacity 250 gives
                            // 100. Later presses with an empty tank only show a red toast.
                            focused.car_.nitro_ = (focused.car_.GetNitroTankCapacity() * 40) / 100;
                            this.apdat_.ExecEvent(0x1c7, driver.name_, null);
                        }
                        else
                        {
                            Toast.Add(MyFormBase.LT("ナイトロがありません"), Graphics.GetColorOfRGB(0xff, 0, 0));
                        }
                    }
                    if (e.component.value == 1)
                    {
                        // The brake is held from event type 0 until event type 6 or 10.
                        if (e.type == 0)
                        {
                            racer.UseUserBrake(true);
                        }
                        else if ((e.type == 6) || (e.type == 10))
                        {
                            racer.UseUserBrake(false);
                        }
                    }
                    // KERS toggles only while the car has some stored.
                    if ((e.component.value == 2) && ((e.type == 5) && (focused.car_.kers_ > 0)))
                    {
                        racer.UseKers(!racer.useKers_);
                    }
                    if (((e.component.value == 3) && (e.type == 5)) && !focused.CheckAura())
                    {
                        // An aura press needs auraLevel_ other than -1 and no active aura. It
                        // starts aura type 3, which Goal cancels, shows balloon 0x15, and raises
                        // rapid_ to ClampMax of 12 and GetMaxRapid if it is lower. Without an
                        // aura, event 0x1c6 runs the first time and a red toast appears
                        // afterwards.
                        if (driver.auraLevel_ != -1)
                        {
                            surface.TouchEffect effect2 = view_.AddEffect(2, 0, 0, -1, null);
                            effect2.arg_ = focused;
                            driver.UseAura(3);
                            focused.SetFukidashi(0x15, 20, 0, 0);
                            float rapid = main.AppData.ClampMax(12f, focused.GetMaxRapid());
                            if (focused.rapid_ < rapid)
                            {
                                focused.rapid_ = rapid;
                            }
                            this.PlaySe(0x39, null);
                            main.AppData.Vibrator(100L);
                        }
                        else if (!this.apdat_.CheckAlreadyEvent(0x1c6))
                        {
                            this.apdat_.ExecEvent(0x1c6, driver.name_, null);
                        }
                        else
                        {
                            Toast.Add(MyFormBase.LT("オーラがありません"), Graphics.GetColorOfRGB(0xff, 0, 0));
                        }
                    }
                }
            }
            else if (e.component.id == 0x2d)
            {
                // Component 0x2d offers a retry paid in medals, at GetRetryCost. With enough
                // medals a yes/no dialog with id 0x1f43 is pushed, and event 0x163 runs the first
                // time. Otherwise a shortage dialog is pushed and its result is returned at once.
                if (this.apdat_.CheckMedal(this.apdat_.GetRetryCost()))
                {
                    this.dialog_ = SubForm.MakeDialog(MyFormBase.LT("GPﾒﾀﾞﾙを<0>枚使って\nﾚｰｽをやり直しますか？", (long) this.apdat_.GetRetryCost()), MyFormBase.LT("はい\tいいえ"));
                    this.dialog_.dialogId_ = 0x1f43;
                    this.apdat_.Push(this.dialog_);
                    if (!this.apdat_.CheckAlreadyEvent(0x163))
                    {
                        this.apdat_.ExecEvent(0x163, null, null);
                    }
                }
                else
                {
                    return this.Push(SubForm.MakeDialog(MyFormBase.LT("GPメダルが不足しています"), 2, (long) this.apdat_.GetRetryCost()));
                }
            }
            return base.OnTouchEvent(e);
        }
    }
}
