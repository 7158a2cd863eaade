/*
 * Models one working unit of staff: an optional driver id, a list of mechanic character ids, the
 * car they hold, and a single current mechanic job with its timers and data. SetMechanicWork
 * starts a job. CompleteWork applies the job's result and CancelWork undoes its side effects; both
 * then go through ResetWork and an autosave. GetStatus merges member stats into one
 * diminishing-returns score. That score feeds the development, repair, analysis and charm powers,
 * and GetDevelopRatio and CreateCarDevelopTask turn development power into a randomized schedule
 * in developTask_. Cars are saved as garage indices, so Deserialize must be followed by
 * Deserialize2 once the garage is loaded.
 */
using java.lang;
using java.util;
using System.Collections.Generic;
using java.io;
using bririlin.unity.util;
using bririlin.unity.graph;
using main;
using data;
using form;
using game.factory;

namespace game {
    public class Group {
        //==============================================================
        // Constant
        
        // ﾒｶ作業
        public const int MECWORK_NOTHING      = 0;
        /// <summary>
        /// Job codes kept in mecWork_ and saved as a plain int by Serialize, so existing values
        /// must keep their numbers for old saves to load into the same job.
        /// </summary>
        public const int MECWORK_DEVCAR       = 1;
        public const int MECWORK_RESEARCH     = 2;
        public const int MECWORK_REPAIR       = 3;
        public const int MECWORK_TUNECAR      = 4;
        public const int MECWORK_TUNEPARTS    = 5;
        public const int MECWORK_ANALYSIS     = 6;
        public const int MECWORK_EVOLUTION    = 7;
        /// <summary>
        /// Indexed by id_ in GetName(true); it has three entries, so numbered names work for group
        /// ids 0 to 2.
        /// </summary>
        public static readonly string[] HEADNAME                = new string[] { "1st", "2nd", "3rd" };
        
        /// <summary>
        /// AutoRepair with wait counts this many calls between repair searches;
        /// CreateCarDevelopTask also uses it as the default frame spacing between task slots.
        /// </summary>
        public const   int              REPAIR_INTERVAL         = 30;
        /// <summary>
        /// Indices into the int[4] develop task entries: frame, spec index (or -1 while
        /// unassigned), amount of spec, and a flag where -1 marks a filler or split task, 1 a large
        /// chunk and 0 a plain one. Serialize writes the frame as a short and the other three as
        /// single bytes.
        /// </summary>
        public const   int              DTASK_FRAME             = 0;
        public const   int              DTASK_TYPE              = 1;
        public const   int              DTASK_VALUE             = 2;
        public const   int              DTASK_BONUS             = 3;
        public const   int              DTASK_END               = 4;
        
        // 設計の段階
        public const   int              PHASE_DESIGN            = 0;
        public const   int              PHASE_EXPERIMENT        = 1;
        public const   int              PHASE_TEST              = 2;
        public const   int              PHASE_END               = 3;
        public static readonly int[][]  PHASE_STATUS = {
            new int[] { 3, 80, 2, 20 },
            new int[] { 4, 80, 2, 20 },
            new int[] { 0, 80, 4, 20 },
        };
        
        /// <summary>
        /// Difficulty ranks returned in slot 2 of GetDevelopRatio and used to index DEVELOP_COMMENT
        /// and DEVELOP_DIFFICULTY. DEVRANK_VALUES holds their achievement thresholds in percent,
        /// and the rank chosen is the highest one whose threshold does not exceed the achievement.
        /// </summary>
        public const int                DEVRANK_VERY_HARD       = 0;
        public const int                DEVRANK_HARD            = 1;
        public const int                DEVRANK_NORMAL          = 2;
        public const int                DEVRANK_EASY            = 3;
        public const int                DEVRANK_VERY_EASY       = 4;
        public const int                DEVRANK_END             = 5;
        //目指す性能の際どさ
        private static readonly int[] DEVRANK_VALUES = new int[]{     0, 60, 90, 120, 150 }; //%
        /// <summary>
        /// Column indices into a DEVBASE row: the target power, the power that counts as 0%
        /// achievement, and the power that counts as 200%.
        /// </summary>
        private const int DEVBASE_VALUE = 0;
        private const int DEVBASE_MIN   = 1;
        private const int DEVBASE_MAX   = 2;
        
        // 開発の難易度
        public static readonly string[]  DEVELOP_COMMENT     = {
            "性能がとても悪化しそうです…",
            "すこし性能が悪くなるかも",
            "設計通りの性能で作れそうです",
            "もっと性能を良く出来そうです",
            "限界まで性能を引き出せそうです",
        };
        /// <summary>
        /// Difficulty labels in the same rank order as DEVELOP_COMMENT, from hopeless to easy.
        /// </summary>
        public static readonly string[] DEVELOP_DIFFICULTY   = { "絶望的", "難しい", "普通", "簡単", "楽々" };

        //==============================================================
        // Variable
        public static AppData apdat_ = null;
        /// <summary>
        /// One row per two steps of the car's develop rank, since GetDevelopRatio halves the rank
        /// before indexing; six rows accept ranks 0 to 11. For row 2, {120, 25, 268}, power 25
        /// gives 0%, power 120 gives 100% and power 268 gives 200% achievement.
        /// </summary>
        private static readonly int[][] DEVBASE = {
            //開発力   最小最大     目指す性能
            new int[] {  40, -10, 108 },
            new int[] {  66,   0, 169 },
            new int[] { 120,  25, 268 },
            new int[] { 221,  60, 448 },
            new int[] { 350, 100, 651 },
            new int[] { 510, 145, 960 },
        };
        /// <summary>
        /// Position of this group in AppData.groups_, also used for room object resets and
        /// HEADNAME.
        /// </summary>
        public int                  id_;        //0～
        public int                  driver_;    //-1 or キャラID
        /// <summary>
        /// Holds JInteger character ids; the driver is kept separately in driver_ and never appears
        /// here.
        /// </summary>
        public Vector               mechanic_;
        /// <summary>
        /// Car in AppData.garage_ that the group works on; it is saved as its garage index and
        /// restored by Deserialize2.
        /// </summary>
        public Car                  car_;
        
        /// <summary>
        /// One of the MECWORK_ codes; MECWORK_NOTHING means idle, and AutoRepair only looks for
        /// repair work while it is idle.
        /// </summary>
        public int                  mecWork_;
        /// <summary>
        /// Set to -1 when any job starts; an idle switch leaves it unchanged.
        /// </summary>
        public int                  mecFrame_;
        public int                  mecParts_;      //チューン対象パーツ
        public int                  mecCar_;
        public int                  mecCarTune_;
        /// <summary>
        /// Length of frame-timed jobs (car development, parts tuning). GetMecWorkText shows
        /// mecTime_ * 100 / mecMaxTime_ for them, and CreateCarDevelopTask spreads its slots over
        /// mecMaxTime_ - 20 frames.
        /// </summary>
        public int                  mecMaxTime_;
        public int                  mecTime_;
        public int                  mecLoopCount_;
        public int                  mecResearchItem_;
        /// <summary>
        /// For evolution, the object being evolved; its type_ selects Car (3), CarKit (9) or Parts
        /// (1) in the getters.
        /// </summary>
        public DataPack             mecData_;
        /// <summary>
        /// Points paid for the current job; CancelWork hands them back through AddPoint when
        /// positive, and every job start or reset zeroes them.
        /// </summary>
        public int                  mecCostPoint_;
        public long                 mecLastTime_;
        /// <summary>
        /// Accumulated progress of research, tuning, analysis and evolution jobs, compared against
        /// each job's progress maximum for the percentage and the remaining time.
        /// </summary>
        public float                mecProgress_;

        /// <summary>
        /// Call counter for AutoRepair; a search happens once it reaches REPAIR_INTERVAL.
        /// </summary>
        public int                  repairWait_;
        
        /// <summary>
        /// Starts at 100 and drops to 0 whenever SetCar assigns a new car.
        /// </summary>
        public int                  carFrame_;
        
        /// <summary>
        /// Seven slots; starting car development clears them and sets slot 0 to 1.
        /// </summary>
        public int[]                devCarParts_;
        
        /// <summary>
        /// Ordered list of int[4] tasks built by CreateCarDevelopTask; ResetWork empties it.
        /// </summary>
        public Vector               developTask_;
        
        public int                  exp_;
        
        /// <summary>
        /// Car being repaired. Other groups' auto-repair searches skip a car that sits here, and
        /// GetWorkStrFrame reports repair only while this equals car_.
        /// </summary>
        public Car                  repair_;
        
        /// <summary>
        /// Material consumed by an evolution job; CancelWork returns it to the garage or the store
        /// depending on its type_.
        /// </summary>
        public DataPack             evolMaterial_;
        
        /// <summary>
        /// Three rows of equal length; the constructor fills 3 x 4 with -1, and the column count is
        /// saved once so Deserialize can rebuild any width.
        /// </summary>
        public int[][]              phaseLog_;
        
        /// <summary>
        /// Timestamps in milliseconds for UpdateAura: the last once-per-minute buffer refill and
        /// the moment the last aura became active.
        /// </summary>
        public long                 lastUpdateAuraTime_;
        public long                 lastPutAuraTime_;
        
        /// <summary>
        /// Raised when the job changes to a real job, lowered when it changes to idle; repeating
        /// the same job leaves it as it was.
        /// </summary>
        public bool                 playMecWorkSe_;
        
        /// <summary>
        /// Garage indices read by Deserialize and held until Deserialize2 turns them into Car
        /// references; -1 stands for no car.
        /// </summary>
        private int                 deserialize_car         = -1;
        private int                 deserialize_repair      = -1;
        
        //毎回処理を避ける
        int[] getStatus_tmp = new int[20];
        /// <summary>
        /// GetDevelopRatio returns this same array on every call, so each call overwrites the
        /// previous result and a caller that changes it changes the shared copy.
        /// </summary>
        int[] getDevelopRatio_tmp = new int[3];
        
        //==============================================================
        // Constructor
        public Group(int id) {
            // The AppData instance is cached statically by the first Group built; SetCar,
            // CreateCarDevelopTask and GetMecWorkRemainTime read it through apdat_.
            if (apdat_ == null) {
                apdat_ = AppData.GetInstance();
            }
            id_         = id;
            driver_     = -1;
            mechanic_   = new java.util.Vector();
            car_        = null;
            
            mecWork_    = 0;
            mecFrame_   = 0;
            mecParts_   = -1;
            mecCar_     = -1;
            mecCarTune_ = -1;
            mecMaxTime_ = 0;
            mecTime_    = 0;
            mecResearchItem_ = -1;
            
            devCarParts_ = new int[7];
            carFrame_ = 100;
            
            developTask_ = new java.util.Vector();
            
            exp_ = 0;
            
            repair_ = null;
            
            mecData_ = null;
            evolMaterial_ = null;
            
            lastUpdateAuraTime_ = AppData.GetTimeMillis();
            lastPutAuraTime_    = AppData.GetTimeMillis();
            
            playMecWorkSe_ = false;
            
            // -1 marks an empty phase log entry.
            phaseLog_ = JTool.MakeArray<int[][]>(3, 4);
            for (int i = 0; i < phaseLog_.Length; i++) {
                Util.ArrayInit(phaseLog_[i], -1);
            }
        }
        
        //==============================================================
        // I/O
        public void Serialize(OutputStream os) {
            // The write order here must match Deserialize field for field, since the stream
            // carries no tags.
            var ad = AppData.GetInstance();
            StreamUtil.WriteInt(os, driver_);
            // The mechanic count goes out as one signed byte, followed by one int per mechanic id.
            StreamUtil.WriteByte(os, (sbyte)mechanic_.Size());
            for (int j = 0; j < mechanic_.Size(); j++) {
                int v = ((JInteger)mechanic_.ElementAt(j)).IntValue();
                StreamUtil.WriteInt(os, v);
            }
            // Cars are written as their garage index from SearchGarage, not as car data, so they
            // can be relinked after the garage itself is loaded.
            StreamUtil.WriteInt(os, ad.SearchGarage(car_));
            StreamUtil.WriteInt(os, ad.SearchGarage(repair_));
            StreamUtil.WriteInt(os, mecWork_);
            StreamUtil.WriteInt(os, mecFrame_);
            StreamUtil.WriteInt(os, mecParts_);
            StreamUtil.WriteInt(os, mecCar_);
            StreamUtil.WriteInt(os, mecCarTune_);
            StreamUtil.WriteInt(os, mecMaxTime_);
            StreamUtil.WriteInt(os, mecTime_);
            StreamUtil.WriteInt(os, mecLoopCount_);
            StreamUtil.WriteInt(os, mecResearchItem_);
            StreamUtil.WriteInt(os, repairWait_);

            StreamUtil.WriteInt(os, exp_);
            
            StreamUtil.WriteLong(os, mecLastTime_);
            StreamUtil.WriteFloat(os, mecProgress_);

            StreamUtil.WriteInt(os, mecCostPoint_);
            // A boolean precedes each optional DataPack so Deserialize knows whether a pack
            // follows.
            StreamUtil.WriteBoolean(os, mecData_ != null);
            if (mecData_ != null) {
                mecData_.Serialize(os, true);
            }
            
            StreamUtil.WriteBoolean(os, evolMaterial_ != null);
            if (evolMaterial_ != null) {
                evolMaterial_.Serialize(os, true);
            }
            
            //開発タスク
            StreamUtil.WriteInt(os, developTask_.Size());
            for (int i = 0; i < developTask_.Size(); i++) {
                int[] dt = (int[])developTask_.ElementAt(i);
                // Task frame is narrowed to a short and the other fields to bytes.
                StreamUtil.WriteShort(os, (short)dt[DTASK_FRAME]);
                StreamUtil.WriteByte(os, (sbyte)dt[DTASK_TYPE]);
                StreamUtil.WriteByte(os, (sbyte)dt[DTASK_VALUE]);
                StreamUtil.WriteByte(os, (sbyte)dt[DTASK_BONUS]);
            }
            
            for (int i = 0; i < devCarParts_.Length; i++) {
                StreamUtil.WriteInt(os, devCarParts_[i]);
            }
            
            // The row length is taken from row 0 and written once as a byte; rows are then written
            // one after another, which assumes all three rows share that length.
            int phaseNum = phaseLog_[0].Length;
            StreamUtil.WriteByte(os, (sbyte)phaseNum);
            for (int a = 0; a < phaseLog_.Length; a++) {
                for (int b = 0; b < phaseLog_[a].Length; b++) {
                    StreamUtil.WriteInt(os, phaseLog_[a][b]);
                }
            }
            
            StreamUtil.WriteLong(os, lastUpdateAuraTime_);
            StreamUtil.WriteLong(os, lastPutAuraTime_);
        }
        
        public void Deserialize(InputStream stream) {
            AppData ad = AppData.GetInstance();
            // Reads fields in exactly the order Serialize writes them.
            driver_ = StreamUtil.ReadInt(stream);
            mechanic_.RemoveAllElements();
            int size = StreamUtil.ReadByte(stream);
            for (int i = 0; i < size; i++) {
                int v = StreamUtil.ReadInt(stream);
                mechanic_.AddElement(new JInteger(v));
            }
            // Only the garage indices are kept here; car_ and repair_ stay untouched until
            // Deserialize2 runs.
            deserialize_car = StreamUtil.ReadInt(stream);
            deserialize_repair = -1;
            deserialize_repair = StreamUtil.ReadInt(stream);
            mecWork_ = StreamUtil.ReadInt(stream);
            mecFrame_ = StreamUtil.ReadInt(stream);
            mecParts_ = StreamUtil.ReadInt(stream);
            mecCar_ = StreamUtil.ReadInt(stream);
            mecCarTune_ = StreamUtil.ReadInt(stream);
            mecMaxTime_ = StreamUtil.ReadInt(stream);
            mecTime_ = StreamUtil.ReadInt(stream);
            mecLoopCount_ = StreamUtil.ReadInt(stream);
            mecResearchItem_ = StreamUtil.ReadInt(stream);
            repairWait_ = StreamUtil.ReadInt(stream);
            
            exp_ = StreamUtil.ReadInt(stream);
            
            mecLastTime_ = StreamUtil.ReadLong(stream);
            mecProgress_ = StreamUtil.ReadFloat(stream);
            
            mecCostPoint_ = StreamUtil.ReadInt(stream);
            mecData_ = null;
            if (StreamUtil.ReadBoolean(stream)) {
                mecData_ = new DataPack();
                mecData_.Deserialize(stream);
            }
            
            evolMaterial_ = null;
            if (StreamUtil.ReadBoolean(stream)) {
                evolMaterial_ = new DataPack();
                evolMaterial_.Deserialize(stream);
            }
            
            //開発タスク
            developTask_ = new java.util.Vector();
            int develop_size = StreamUtil.ReadInt(stream);
            for (int i = 0; i < develop_size; i++) {
                int[] dt = new int[DTASK_END];
                dt[DTASK_FRAME] = StreamUtil.ReadShort(stream);
                dt[DTASK_TYPE] = StreamUtil.ReadByte(stream);
                dt[DTASK_VALUE] = StreamUtil.ReadByte(stream);
                dt[DTASK_BONUS] = StreamUtil.ReadByte(stream);
                developTask_.AddElement(dt);
            }
            
            // The part count is not in the stream, so the existing seven-slot array decides how
            // many ints are read.
            for (int i = 0; i < devCarParts_.Length; i++) {
                devCarParts_[i] = StreamUtil.ReadInt(stream);
            }
            
            int phaseNum = StreamUtil.ReadByte(stream);
            // The row count is fixed at 3 and the column count comes from the stream.
            phaseLog_ = JTool.MakeArray<int[][]>(3, phaseNum);
            for (int a = 0; a < phaseLog_.Length; a++) {
                for (int b = 0; b < phaseLog_[a].Length; b++) {
                    phaseLog_[a][b] = StreamUtil.ReadInt(stream);
                }
            }
            
            lastUpdateAuraTime_ = StreamUtil.ReadLong(stream);
            lastPutAuraTime_    = StreamUtil.ReadLong(stream);
        }
        
        public void Deserialize2() {
            // Must run after AppData.garage_ holds the loaded cars, since the saved indices point
            // into that list.
            AppData ad = AppData.GetInstance();
            car_ = null;
            if (deserialize_car != -1) {
                car_ = ad.garage_[deserialize_car];
            }
            repair_ = null;
            if (deserialize_repair != -1) {
                repair_ = ad.garage_[deserialize_repair];
            }
        }
        
        //==============================================================
        // Mechanic Work.
        public void SetMechanicWork(int work, int time = 0, bool resetRoomObject = true) {
            // Compares against the old job before it is overwritten, so restarting the same job
            // does not raise the sound flag again.
            if (mecWork_ != work) {
                playMecWorkSe_ = (work != MECWORK_NOTHING);
            }

            mecWork_ = work;
            mecMaxTime_ = time;
            mecTime_ = 0;
            mecLoopCount_ = 0;
            mecLastTime_ = AppData.GetTimeMillis();
            mecProgress_ = 0.0f;
            mecCostPoint_ = 0;
            // These seven codes are every job other than MECWORK_NOTHING, so any real job start
            // resets mecFrame_ to -1.
            if (work == MECWORK_DEVCAR || work == MECWORK_TUNEPARTS || work == MECWORK_TUNECAR || work == MECWORK_RESEARCH || work == MECWORK_REPAIR || work == MECWORK_ANALYSIS || work == MECWORK_EVOLUTION) {
                mecFrame_ = -1;
            }

            if (work == MECWORK_DEVCAR) {
                // A new car development starts with parts progress [1, 0, 0, 0, 0, 0, 0].
                for (int i = 0; i < devCarParts_.Length; i++) {
                    devCarParts_[i] = 0;
                }
                devCarParts_[0] = 1;
            }
            
            if (mecWork_ == MECWORK_DEVCAR || mecWork_ == MECWORK_RESEARCH || mecWork_ == MECWORK_TUNECAR || mecWork_ == MECWORK_TUNEPARTS || mecWork_ == MECWORK_ANALYSIS || mecWork_ == MECWORK_EVOLUTION) {
                AppData ad = AppData.GetInstance();
                if (driver_ != -1 && ad.characters_[driver_].auraLevel_ != -1) {
                    Character d = ad.characters_[driver_];
                    int auraType = -1;
                    // Only car development maps to an aura type, so for the other listed jobs
                    // auraType stays -1 and the driver's aura is not used.
                    if (mecWork_ == MECWORK_DEVCAR)         auraType = 1;
                    if (auraType != -1) {
                        d.UseAura(auraType);
                        Human human = ad.SearchHuman(d.id_);
                        if (human != null) {
                            human.SetFukidashi(21, 20, 5, 0);
                        }
                    }
                }
            }
            
            // Repair and idle do not fire the skill trigger with id 117; every other job does.
            if (work != MECWORK_NOTHING && work != MECWORK_REPAIR) {
                AppData ad = AppData.GetInstance();
                ad.SetPutSkillTrigger(this, new int[] { 117 });
            }
            AppData app = AppData.GetInstance();
            // Callers that update the room themselves can pass false to skip this reset.
            if (resetRoomObject) {
                app.ResetRoomObjects(id_);
            }
        }

        //==============================================================
        // Setting.
        public void Emproy(Character chara) {
            AppData ad = AppData.GetInstance();
            // A character whose team id is 0 only gets its contract renewed. Anyone else is hired
            // as driver (flag 4) or mechanic (flag 8), moved to team 0, refilled to full energy
            // and logged.
            if (chara.GetTeamId() == 0) {
                chara.contract_ = 7;
                chara.contractLastCheckTime_ = AppData.GetTimeMillis();
            }
            else {
                // A new driver simply overwrites driver_, and the character's aura level, buffer
                // and active aura type are cleared.
                if (chara.Check(4L)) {
                    chara.contract_ = 7;
                    chara.contractLastCheckTime_ = AppData.GetTimeMillis();
                    driver_ = chara.id_;
                    chara.auraLevel_ = -1;
                    chara.auraBuf_ = 0;
                    chara.useAuraType_ = -1;
                }
                else if (chara.Check(8L)) {
                    mechanic_.AddElement(new JInteger(chara.id_));
                }
                // These steps run even when neither the driver nor the mechanic flag is set, in
                // which case the character joins team 0 without a role in this group.
                chara.team_ = ad.teamData_[0];
                chara.decideLevel_ = true;
                chara.energy_ = chara.GetEnergyMax();
                chara.employCount_++;
                ad.history_.Employ(chara, this);
            }
        }
        
        public bool Layoff(Character chara) {
            AppData ad = AppData.GetInstance();
            bool result = false;
            // A driver who is not this group's driver is refused with false, before any history
            // entry is written.
            if (chara.Check(4L)) {
                if (driver_ != chara.id_) return false;
                chara.contract_ = 0;
                chara.team_ = null;
                if (driver_ == chara.id_) driver_ = -1;
                chara.auraLevel_ = -1;
                chara.auraBuf_ = 0;
                chara.useAuraType_ = -1;
                chara.entryCount_ = 0;
                chara.entryWin_ = 0;
                result = true;
            } else if (chara.Check(8L)) {
                chara.team_ = null;
                // Scans backwards so that removing an element does not shift the entries still to
                // be checked, and removes every copy of the id.
                for (int i = mechanic_.Size() - 1; i >= 0; i--) {
                    int mid = ((JInteger)mechanic_.ElementAt(i)).IntValue();
                    if (mid == chara.id_) {
                        mechanic_.RemoveElementAt(i);
                        result = true;
                    }
                }
            }
            // After a successful layoff the character cannot be offered again for three days of
            // game time.
            if (result == true) {
                chara.isOffer_ = false;
                chara.layoffWaitTime_ = AppData.GetTimeMillis() + GM.MILLISEC_OF_DAY * 3L;
            }
            // The history entry is written whenever the driver check above did not return early,
            // even if nothing was removed.
            ad.history_.Layoff(chara, this);
            return result;
        }
        
        //==============================================================
        // Getter.
        public string GetName() {
            // The group number prefix appears only when more than one group exists.
            AppData ad = AppData.GetInstance();
            return GetName(ad.groups_.Length > 1);
        }
        
        public string GetName(bool number) {
            // English puts a space between the ordinal and the translated word; other languages
            // join them directly.
            string sp = Language.English() ? " " : string.Empty;
            if (number == false) return MyFormBase.LT("ｸﾞﾙｰﾌﾟ");
            return HEADNAME[id_] + sp + MyFormBase.LT("ｸﾞﾙｰﾌﾟ");
        }
        
        public int GetStatus(int status, int auraType = -1, CarData car = null, bool tension = false) {
            AppData ad = AppData.GetInstance();
            int num = 0;
            // Shared scratch buffer of 20 slots, one per member value, so a group contributes at
            // most 20 members to the score.
            int[] s = getStatus_tmp;
            if (driver_ != -1) {
                Character _d = ad.characters_[driver_];
                //オーラによるブーストは別途処理する
                int stat = _d.GetStatus(status);
                if (car != null) {
                    // Car skill and tension are percentage boosts on the driver's stat: with stat
                    // 80 and a car skill of 25, stat becomes 80 + 20 = 100.
                    stat += stat * _d.GetSkillValue(car) / 100;
                }
                if (tension == true) {
                    stat += stat * Character.TENSIONVALUES[_d.tension_] / 100;
                }
                s[num] = stat;
                num++;
            }
            for (int i = 0; i < mechanic_.Size(); i++) {
                int id = ((JInteger)mechanic_.ElementAt(i)).IntValue();
                Character _d = ad.characters_[id];
                int stat = _d.GetStatus(status);
                if (tension == true) {
                    stat += stat * Character.TENSIONVALUES[_d.tension_] / 100;
                }
                s[num] = stat;
                num++;
            }
            
            // Clears slots left over from an earlier call; without this a stale larger value could
            // be sorted into the first num slots and be counted.
            for (int i = num; i < s.Length; i++) {
                s[i] = 0;
            }
            int start = 0;
            // For status 5 with a driver, the driver's value stays in slot 0 and only the
            // mechanics are sorted; for every other status the driver is sorted in with them.
            if (driver_ != -1 && status == 5) start = 1;
            IList<int> lst = s;
            ArrayUtil.CompareMethod<int> fe = delegate(int x, int y) {
                return y - x;
            };
            ArrayUtil.Sort<int>(lst, start, -1, fe, null);
            int result = 0;
            
            // The values are sorted largest first and weighted by 1/2, 1/3, 1/4 and so on. Values
            // 100 and 80 give 100*100/200 = 50 plus 80*100/300 = 26, so 76. That is doubled to
            // 152, and the part above 50 is halved, giving 50 + 51 = 101.
            int per = 200;
            for (int i = 0; i < num; i++) {
                int v = s[i] * 100 / per;
                if (v > 50) v = 50 + (v - 50) / 2;
                if (v > 100) v = 100 + (v - 100) / 2;
                result += s[i] * 100 / per;
                per += 100;
            }
            // Doubling undoes the first weight of 1/2, so a lone member with stat 40 scores 40.
            // Results above 50 grow at half speed.
            result *= 2;
            if (result > 50) result = (50 + (result - 50) / 2);
            
            return result;
        }
        
        public int GetMemberNum() {
            int num = mechanic_.Size();
            if (driver_ != -1) num++;
            return num;

        }
        
        public Character[] GetMembers() {
            AppData ad = AppData.GetInstance();
            System.Collections.Generic.List<Character> plst = new System.Collections.Generic.List<Character>();
            // The driver comes first when present, followed by mechanics in list order.
            if (driver_ != -1) {
                plst.Add(ad.characters_[driver_]);
            }
            for (int i = 0; i < mechanic_.Size(); i++) {
                int id = ((JInteger)mechanic_.ElementAt(i)).IntValue();
                plst.Add(ad.characters_[id]);
            }
            return plst.ToArray();
        }
        
        //メインで会話するキャラ
        public int GetMainTalkChara() {
            // Without a driver, the mechanic with the highest contract cost speaks, with the
            // earliest one winning ties. It returns -1 when there are no mechanics or no cost is
            // above 0.
            if (driver_ != -1) return driver_;
            AppData apdat = AppData.GetInstance();
            int max = 0;
            int idx = -1;
            for (int i = 0; i < mechanic_.Size(); i++) {
                int id = ((JInteger)mechanic_.ElementAt(i)).IntValue();
                if (max < apdat.characters_[id].GetContractCost()) {
                    max = apdat.characters_[id].GetContractCost();
                    idx = id;
                }
            }
            return idx;
        }
        
        public int GetDriverId() { return driver_; }
        
        public Character GetDriver() {
            int driverId = GetDriverId();
            if (driverId == -1) return null;
            return AppData.GetInstance().characters_[driverId];
        }
        
        public Character GetChiefMechanic() {
            AppData ad = AppData.GetInstance();
            Character result = null;
            int v = 0;
            for (int i = 0; i < mechanic_.Size(); i++) {
                int id = ((JInteger)mechanic_.ElementAt(i)).IntValue();
                Character _d = ad.characters_[id];
                // Level is weighted by 10000 so it outranks the summed main stats unless they
                // exceed 10000; ties keep the earlier mechanic.
                int v2 = _d.level_ * 10000;
                for (int k = 0; k < Character.MAIN_STATUS.Length; k++) {
                    v2 += _d.GetStatus(Character.MAIN_STATUS[k]);
                }
                if (v < v2) { v = v2; result = _d; }
            }
            // With no mechanics the driver is used, and the result is null if the group also has
            // no driver.
            if (result == null) result = GetDriver();
            return result;
        }
        
        //==============================================================
        // Method.
        
        public bool CheckWorkOccupy() {
            // Idle and repair leave the group free to take other work.
            if (mecWork_ == MECWORK_NOTHING || mecWork_ == MECWORK_REPAIR) return false;
            return true;
        }
        
        public bool CheckWorkCar() {
            // Car development, evolution and analysis are the jobs that tie up a car.
            if (mecWork_ == MECWORK_DEVCAR || mecWork_ == MECWORK_EVOLUTION || mecWork_ == MECWORK_ANALYSIS) {
                return true;
            }
            return false;
        }

        public void ResetWork(bool isRoom = true) {
            // Returns to idle and drops job data and development tasks, but leaves car_, repair_
            // and the mecTime_ and mecMaxTime_ counters as they were.
            AppData ad = AppData.GetInstance();
            repairWait_ = 0;
            mecWork_ = MECWORK_NOTHING;
            mecLastTime_ = AppData.GetTimeMillis();
            mecProgress_ = 0.0f;
            mecCostPoint_ = 0;
            mecData_ = null;
            evolMaterial_ = null;
            if (isRoom) {
                ad.ResetRoomObjects(id_);
            }
            developTask_.RemoveAllElements();
        }
        
        public void CancelWork() {
            AppData ad = AppData.GetInstance();
            // Each branch undoes what starting the job changed: the research item goes back to
            // state 1, the analysed car back to state 0, and for evolution the target is released
            // and the material returned.
            if (mecWork_ == MECWORK_RESEARCH) {
                ItemData item = ad.itemData_[mecResearchItem_];
                item.ChangeState(1);
            }
            if (mecWork_ == MECWORK_ANALYSIS && car_ != null) {
                car_.ChangeState(0);
            }
            // Requires both mecData_ and evolMaterial_ to be set, since their types are read
            // without a null check. A Car material goes back to the garage, while a kit or parts
            // go back to the store.
            if (mecWork_ == MECWORK_EVOLUTION) {
                Store store = Store.GetInstance();
                DataPack data = mecData_;
                if (data.type_ == 3) {
                    data.Get<Car>().ChangeState(0);
                }
                data = evolMaterial_;
                if (data.type_ == 3) {
                    ad.garage_.Add(data.Get<Car>());
                } else if (data.type_ == 9) {
                    store.Add(data.Get<CarKit>());
                } else if (data.type_ == 1) {
                    store.Add(data.Get<Parts>(), true);
                }
            }
            //開発が途中の車は開発から作ったパックに戻す
            if (mecWork_ == MECWORK_DEVCAR && car_.devKit_ != null) {
             	// An unfinished development car that came from a kit is removed from the garage
             	// and its kit is returned to the store; this branch needs car_ to be set.
             	Store.GetInstance().Add(car_.devKit_);
                ad.garage_.Remove(car_);
                car_ = null;
            }
            // Refunds run before ResetWork, which zeroes mecCostPoint_.
            if (mecCostPoint_ > 0) {
                ad.AddPoint(mecCostPoint_);
            }
            // The autosave follows the reset, so the saved state is the idle one.
            ResetWork();
            AppData.GetInstance().AutoSave();
        }
        
        public void CompleteWork() {
            AppData ad = AppData.GetInstance();
            
            // Every finished job fires the skill trigger with id 117, including repair.
            if (mecWork_ != MECWORK_NOTHING) {
                ad.SetPutSkillTrigger(this, new int[] { 117 });
            }

            if (mecWork_ == MECWORK_DEVCAR) {
                // Captures the finished specs for the result screen before the development bonus
                // is removed; the 28 slots set the upper limit on spec count.
                int[] sp = new int[28];
                for (int i = 0; i < car_.speck_.Length; i++) {
                    sp[i] = car_.GetSpeck(i, false, true);
                }
                //開発された分の性能をカット
                for (int j = 0; j < car_.devExSpeck_.Length; j++) {
                    // Takes off devExSpeck_, the expected gain set in CreateCarDevelopTask, so the
                    // stored speck_ keeps only the base part.
                    car_.speck_[j] -= car_.devExSpeck_[j];
                }
                car_.ChangeState(0);
                // ResetWork only touches job fields, so car_ stays valid for the event and history
                // calls below.
                ResetWork();
                CarData capha = car_.GetData();
                // The main talking character is stored before event 123 runs.
                ad.save_.ints[8] = GetMainTalkChara();
                ad.ExecEvent(123, Language.LT(car_.name_), null);
                SubForm sf = new SubForm(67);
                sf.arg1_ = id_;
                sf.list4_ = sp;
                ad.Push(sf);
                // This counter is checked by CreateCarDevelopTask, where a value of 0 selects the
                // fixed first-car outcome; once a car is completed later developments are random.
                // Event 201 runs once, and event 423 runs once the player owns at least two cars.
                ad.save_.ints[19]++;
                if (ad.CheckAlreadyEvent(201) == false) {
                    ad.ExecEvent(201);
                }
                if (ad.CheckAlreadyEvent(423) == false && ad.GetCars().Count >= 2) {
                    ad.ExecEvent(423);
                }
                ad.history_.MakeCar(car_, this);
            } else if (mecWork_ == MECWORK_TUNECAR) {
                // Tuning hands car data id and tune id to the result form, which applies the
                // result.
                CarData cd = ad.carData_[mecCar_];
                SubForm fm = new SubForm(70);
                fm.arg1_ = id_;
                fm.arg2_ = cd.id_;
                fm.arg3_ = mecCarTune_;
                ad.Push(fm);
                ResetWork();
            } else if (mecWork_ == MECWORK_RESEARCH) {
                ItemData item = ad.itemData_[mecResearchItem_];
                item.ChangeState(3);
                ResetWork();
                // Finishing research lifts the sale lock on the linked target. Any count queued
                // while it was locked is moved into the shop, and the count is zeroed first so it
                // is not added twice.
                if (item.saleLockTo_ != null) {
                    item.saleLockTo_.saleLock_ = false;

                    if (item.saleLockTo_.saleNum_ > 0) {
                        int tsnum = item.saleLockTo_.saleNum_;
                        item.saleLockTo_.saleNum_ = 0;
                        item.saleLockTo_.AddShopSale(true, tsnum);
                    }
                }
                ad.save_.ints[33]++;
                ad.history_.Research(item, this);
            } else if (mecWork_ == MECWORK_ANALYSIS) {
                SubForm fm = new SubForm(72);
                fm.group_ = this;
                fm.car_ = car_;
                ad.Push(fm);
                ResetWork();
            } else if (mecWork_ == MECWORK_EVOLUTION) {
                SubForm fm = new SubForm(141);
                fm.group_ = this;
                fm.data_ = mecData_;
                ad.Push(fm);
                ResetWork();
            } else if (mecWork_ == MECWORK_REPAIR) {
                // repair_ is cleared only when it is the car this group holds.
                ResetWork();
                if (repair_ == car_) {
                    repair_ = null;
                }
                //修理が完了したとき、汗表示を載せられる奴を探し、表示する
                Vector v = new Vector();
                if (driver_ != -1) {
                    v.AddElement(new JInteger(driver_));
                }
                for (int i = 0; i < mechanic_.Size(); i++) {
                    v.AddElement(mechanic_.ElementAt(i));
                }
                // Shows the done bubble over the first member, driver first, whose figure is in
                // the room and has no bubble showing (-1).
                for (int i = 0; i < v.Size(); i++) {
                    int id = ((JInteger)v.ElementAt(i)).IntValue();
                    Human human = ad.SearchHuman(id);
                    if (human == null || human.GetFukidashi() != -1) continue;
                    human.SetFukidashi(20, 20, 0, 0);
                    break;
                }
            }
            
            // Jobs without a branch here, such as parts tuning, only fire the skill trigger and
            // save; they stay in their current job.
            AppData.GetInstance().AutoSave();
        }
        
        public void SetCar(Car car) {
            // Assigning a car takes it away from any other group that holds it. That group's
            // repair job is reset and its room refreshed, and the nested SetCar(null) on that
            // group only clears its car.
            if (car_ == car) return;
            if (car != null) {
                int fromId = apdat_.GetCarGroup(car);
                // GetCarGroup returns -1 when no group holds the car, and the group's own id means
                // nothing needs to be taken over.
                if (fromId != -1 && fromId != id_) {
                    Group fromGroup = apdat_.groups_[fromId];
                    if (fromGroup.mecWork_ == MECWORK_REPAIR) {
                        fromGroup.ResetWork();
                    }
                    fromGroup.SetCar(null);
                    apdat_.ResetRoomObjects(fromGroup.id_);
                }
            }
            car_ = car;
            if (car_ != null) {
                carFrame_ = 0; //車のチェンジアップフレームのカウントリセット
            }
        }
        
        public int[] GetDevelopRatio(int developRank, bool practice, CarKit kit) {
            AppData ad = AppData.GetInstance();
            
            // Halved to index DEVBASE, so ranks 4 and 5 both use row 2.
            developRank /= 2;

            CarData car = null;
            if (kit != null) car = kit.car_;
            
            int w = 0;
            // In practice mode power is first taken with aura type 1 only when the driver's active
            // aura is type 1, and kits always take it. The call with -1 is the fallback when that
            // gave 0 or was skipped.
            if (practice) {
                if (driver_ != -1 && ad.characters_[driver_].useAuraType_ == 1) {
                    w = GetDevelopmentPower(car, 1);
                }
            } else {
                w = GetDevelopmentPower(car, 1); //キットの場合
            }
            if (w == 0) {
                w = GetDevelopmentPower(car, -1);
            }
            // Remembered so the aura bonus can widen both bounds at the end.
            int auraLevel = -1;
            if (driver_ != -1) {
                Character driver = GetDriver();
                if (driver.useAuraType_ == 1) {
                    auraLevel = driver.useAuraLevel_;
                }
            }
            
            int[] bas = DEVBASE[developRank];
            int v;
            // Achievement in percent, linear on each side of the target. For row {120, 25, 268},
            // power 72 gives (72-25)*100/95 = 49, and power 194 gives 100 + 74*100/148 = 150.
            if (w < bas[DEVBASE_VALUE]) {
                //達成度を%で計算
                v = (w - bas[DEVBASE_MIN]) * 100 / (bas[DEVBASE_VALUE] - bas[DEVBASE_MIN]);
            } else {
                v = 100 + (w - bas[DEVBASE_VALUE]) * 100 / (bas[DEVBASE_MAX] - bas[DEVBASE_VALUE]);
            }
            
            int last = DEVRANK_VALUES[DEVRANK_VALUES.Length - 1];
            // Graph.Easing sets the cap from the halved rank. Above the midpoint calc150 the
            // excess is halved and the result clamped to the cap: if max were 200, calc150 is 150
            // and v = 180 becomes 165.
            int max = Graph.Easing(150, 250, 5, developRank);
            int calc150 = 100 + (max - 100) / 2;
            if (v > calc150) {
                v = calc150 + (v - calc150) / 2;
            }
            
            v = AppData.ClampMax(v, max);
            
            //難度評価
            int rank = 0;
            // Picks the highest threshold reached: v = 95 gives rank 2 (threshold 90), and v below
            // 0 keeps rank 0.
            for (int i = DEVRANK_VALUES.Length - 1; i >= 0; i--) {
                if (DEVRANK_VALUES[i] <= v) {
                    rank = i;
                    break;
                }
            }
            // The lower bound compresses the part above 100 to one fifth and then drops 10, never
            // below 0. v = 150 gives 110 - 10 = 100, and v = 70 gives 60.
            int a = v;
            if (a > 100) {
                a = 100 + (a - 100) / 5;
            }
            a = AppData.ClampMin(a - 10, 0);
            // The upper bound is 10 above the lower, plus 20 more up to 100 while under 100. Lower
            // bound 60 gives 70 + 20 = 90, and lower bound 100 gives 110 unchanged.
            int b = a + 10;
            if (b < 100) {
                b = AppData.ClampMax(b + 20, 100);
            }
            // Lot kits never drop below 100% and always report normal difficulty.
            if (kit != null && kit.isLots_ == true) {
                if (a < 100) a = 100;
                if (b < 100) b = 100;
                rank = DEVRANK_NORMAL; //ロットキット
            }
        
            // Parameter column 3 of the active aura level is read as a percentage, and its excess
            // over 100 is added to both bounds.
            if (auraLevel != -1) {
                int buf = Character.AURAPARAM[auraLevel][3] - 100;
                a += buf;
                b += buf;
            }
            
            // Returns [lower %, upper %, rank] in the shared buffer.
            int[] result = getDevelopRatio_tmp;
            result[0] = a;
            result[1] = b;
            result[2] = rank;
            return result;
        }
        
        public int GetDevelopRank(int developRank, bool practice, CarKit kit) {
            // Runs the full ratio calculation and overwrites the shared buffer from any earlier
            // call.
            int[] ch = GetDevelopRatio(developRank, practice, kit);
            return ch[2];
        }
        
        public string GetDevelopComment(int developRank, bool practice, CarKit kit) {
            int[] ch = GetDevelopRatio(developRank, practice, kit);
            return DEVELOP_COMMENT[ch[2]];
        }
        
        public void CreateCarDevelopTask(CarKit kit) {
            // A fresh vector replaces the old list, and an empty list is left when there is no car
            // or nobody to work.
            developTask_ = new java.util.Vector();
            if (car_ == null || GetMemberNum() == 0) return;
            
            AppData ad = AppData.GetInstance();
            
            CarData cd = car_.GetData();
            DriveData drive = apdat_.driveData_[car_.drive_];
            // Sample car built from the car data and kit, whose specs are the expected values
            // after development.
            Car canpus = ad.MakeSampleCar(cd, kit, apdat_.driveData_[car_.drive_]);
            
            int develop_rank = cd.GetRank();
            // Car data id 89 always uses normal develop rank.
            if (cd.id_ == 89) {
                develop_rank = DEVRANK_NORMAL;
            }
            int[] ch = GetDevelopRatio(develop_rank, true, kit);
            
            // Cars developed more often get a higher lower bound: with [60, 90] and devcnt_ 4 the
            // lower bound becomes 60 + 30/4 = 67, and with devcnt_ 2 or 3 it becomes 60 + 30/5 =
            // 66. ch is the shared ratio buffer, so this changes it in place.
            if (cd.devcnt_ >= 4) {
                ch[0] += (ch[1] - ch[0]) / 4;
            } else if (cd.devcnt_ >= 2) {
                ch[0] += (ch[1] - ch[0]) / 5;
            }
            
            Vector v = new Vector();
            car_.devExSpeck_ = new int[car_.speck_.Length];
            for (int i = 0; i < car_.speck_.Length; i++) {
                // Only specs whose parameter flags include bit 128 take part in development.
                if (BitUtil.Check(CarData.SPECKPARAMS[i][4], 128) == false) continue;
                int bs = cd.GetSpeck(i, drive, false, true); //素の値
                int cs = canpus.GetSpeck(i, false, false); //期待値
                int maxbs = bs * ch[1] / 100;
                int minbs = bs * ch[0] / 100;
                // The final value is the kit's expected gain plus a random share of the base
                // between the two bounds. Base 200 with bounds [60, 90] gives 120 to 180, and with
                // expected 230 fbs lands between 150 and 210.
                int fbs = cs - bs + minbs + Util.Random(maxbs - minbs + 1);
                // Before any car has been completed, the counter is 0 and the result is fixed at
                // the expected value minus 3.
                if (ad.save_.ints[19] == 0) {
                    fbs = cs - bs + bs - 3;
                }
                // The expected gain is stored so CompleteWork can subtract it again after
                // development.
                car_.devExSpeck_[i] = cs - bs;
                SkillData.Script script = SkillData.Script.None;
                if (i == 1) {
                    script = SkillData.Script.DevSpeed;
                } else if (i == 2) {
                    script = SkillData.Script.DevAccel;
                } else if (i == 3) {
                    script = SkillData.Script.DevCurve;
                }
                // Specs 1, 2 and 3 each add the matching development skill of every member, driver
                // included.
                if (script != SkillData.Script.None) {
                    foreach (var m in GetMembers()) {
                        fbs += m.GetSkillValue(script);
                    }
                }
                // Each entry is {spec index, amount still to hand out, base value}; slot 1 is used
                // up as the tasks take their shares.
                v.AddElement(new int[] { i, fbs, bs });
            }
            int[][] sort = new int[v.Size()][];
            for (int ii = 0; ii < v.Size(); ii++) {
                sort[ii] = (int[])v.ElementAt(ii);
            }

            // Harder ranks space slots 50 frames apart, normal and easy 30, very easy 20, so
            // easier work produces more tasks.
            int insertInterval = REPAIR_INTERVAL;
            int rank = GetDevelopRank(develop_rank, true, kit);
            if (rank <= DEVRANK_HARD) {
                insertInterval = 50;
            } else if (rank == DEVRANK_NORMAL) {
                insertInterval = REPAIR_INTERVAL;
            } else if (rank == DEVRANK_EASY) {
                insertInterval = REPAIR_INTERVAL;
            } else if (rank == DEVRANK_VERY_EASY) {
                insertInterval = 20;
            } else if (rank >= DEVRANK_END) {
                insertInterval = 10;
            }
            
            java.util.Vector stlst = new java.util.Vector();
            
            // The schedule covers the job length minus 20 frames, minus frames already spent.
            int origin_itv = (mecMaxTime_ - 20);
            int rest_itv = origin_itv - mecTime_;

            int ifr = 20;
            // Slots start at frame 20 and are spaced by the interval. With mecMaxTime_ 200,
            // mecTime_ 0 and interval 30, the range is 180 frames and slots land at 20, 50, 80,
            // 110, 140 and 170.
            while (ifr < rest_itv) {
                stlst.AddElement(new int[] { ifr, -1, 0, 0 });
                ifr += insertInterval;
            }
            
            int totalShinri = 0; //性能分配数
            for (int i = 0; i < sort.Length; i++) {
                totalShinri += sort[i][2];
            }

            // Target amount per slot is the summed base values over the slot count, plus 1: bases
            // totalling 300 over 6 slots give 51.
            int avgShinri = totalShinri / stlst.Size() + 1;
            
            java.util.Vector[] stlstw = new java.util.Vector[sort.Length];
            for (int i = 0; i < stlstw.Length; i++) {
                stlstw[i] = new java.util.Vector();
            }
            int averageLast = -1;
            
            // First pass: each slot in turn takes up to one average share from one spec. The scan
            // starts at a random spec and rotates to the next with amount left. When every spec is
            // exhausted, the first unfilled slot is recorded in averageLast and filling stops.
            for (int i = 0; i < stlst.Size(); i++) {
                int[] st = (int[])stlst.ElementAt(i);
                bool last = true;
                int startN = Util.Random(sort.Length);
                for (int j = 0; j < sort.Length; j++) {
                    int call = (startN + j) % sort.Length;
                    if (sort[call][1] <= 0) continue;
                    int rec = avgShinri;
                    rec = AppData.ClampMax(rec, sort[call][1]);
                    sort[call][1] -= rec;
                    st[1] = sort[call][0];
                    st[2] = rec;
                    
                    stlstw[call].AddElement(st);
                    
                    last = false;
                    break;
                }
                if (last) {
                    averageLast = i;
                    break;
                }
            }
            
            // Share bounds of about 90% and 110% of the average, kept at least one below and one
            // above it. For an average of 50 they are 45 and 55, with 11 possible values.
            int alwaysSave = avgShinri * 90 / 100;
            int maxSave = avgShinri * 110 / 100;
            alwaysSave = AppData.ClampMax(alwaysSave, avgShinri - 1);
            maxSave = AppData.ClampMin(maxSave, avgShinri + 1);
            int divSave = maxSave - alwaysSave + 1;
            for (int i = 0; i < stlstw.Length; i++) {
                if (stlstw[i].Size() <= 0) continue;
                Vector sv = stlstw[i];
                int[] last = (int[])sv.LastElement();
                // The last slot of each spec is raised to at least average minus 1 by moving one
                // unit at a time from earlier slots that still hold more than 1.
                for (int a2 = avgShinri - 1; last[2] < a2; a2--) {
                    for (int i2 = 0; i2 < sv.Size() - 1; i2++) {
                        int[] f = (int[])sv.ElementAt(i2);
                        if (f[2] <= 1) continue;
                        last[2]++;
                        f[2]--;
                        if (last[2] >= a2) break;
                    }
                }
                //調整 0.9～1.1が望ましい。上がりすぎも厳禁
                for (int i2 = 0; i2 < sv.Size() - 1; i2 += 2) {
                    // Slots are handled in pairs; the first gets a random share within the bounds
                    // and its partner absorbs the difference, so each pair's total and the spec's
                    // total are unchanged.
                    int[] f = (int[])sv.ElementAt(i2);
                    int[] s = (int[])sv.ElementAt(i2 + 1);
                    int move = alwaysSave + Util.Random(divSave) - f[2];
                    f[2] += move;
                    s[2] -= move;
                }
            }
            
            int gf = 0;
            int[] gfi = null;
            
            int hi = 0;
            int[] hii = null;
            
            // Slots left empty after the specs ran out are filled. Without an earlier slot holding
            // more than 1, a filler task of size 1 goes to a random spec 1 to 3. Otherwise an
            // earlier task is split, keeping 1 unit and handing the rest of its amount and its
            // spec to the empty slot.
            if (averageLast != -1) {
                for (int i = averageLast; i < stlst.Size(); i++) {
                    Vector lbvw = new Vector();
                    for (int j = 0; j < i; j++) {
                        int[] st = (int[])stlst.ElementAt(j);
                        if (st[2] <= 1) continue;
                        lbvw.AddElement(st);
                    }
                    if (lbvw.Size() == 0) {
                        int[] st = (int[])stlst.ElementAt(i);
                        int nspwn = Util.Random(3);
                        if (nspwn == 0) st[1] = 1;
                        else if (nspwn == 1) st[1] = 2;
                        else if (nspwn == 2) st[1] = 3;
                        st[2] = 1;
                        st[3] = -1;
                        gf++;
                        if (gfi == null) {
                            gfi = st;
                        }
                    } else {
                        // Both the filler and the split source are flagged -1, and the first one
                        // found is remembered in gfi for the early-slot swap below.
                        int[] st = (int[])lbvw.ElementAt(Util.Random(lbvw.Size()));
                        int bak = st[2] - 1;
                        st[2] = 1;
                        st[3] = -1;
                        int[] st2 = (int[])stlst.ElementAt(i);
                        st2[1] = st[1];
                        st2[2] = bak;
                        gf++;
                        if (gfi == null) {
                            gfi = st;
                        }
                    }
                }
            }
            
            // Amounts still left, when slots ran out before the specs did, are added in chunks of
            // up to one average share to a slot of the same spec. Slots holding between half and
            // twice the average are preferred.
            for (int s = 0; s < sort.Length; s++) {
                while (sort[s][1] > 0) {
                    int sspware = AppData.ClampMax(avgShinri, sort[s][1]);
                    java.util.Vector lsv = new java.util.Vector();
                    java.util.Vector lsv2 = new java.util.Vector();
                    for (int i = 0; i < stlst.Size(); i++) {
                        int[] st = (int[])stlst.ElementAt(i);
                        if (st[1] != sort[s][0]) continue;
                        if (((double)avgShinri / 2) < st[2] && st[2] < avgShinri * 2) {
                            lsv.AddElement(st);
                        }
                        lsv2.AddElement(st);
                    }
                    int[] mek = null;
                    if (lsv.Size() > 0) {
                        mek = (int[])lsv.ElementAt(Util.Random(lsv.Size()));
                    } else {
                        mek = (int[])lsv2.ElementAt(Util.Random(lsv2.Size()));
                    }
                    mek[2] += sspware;
                    sort[s][1] -= sspware;
                    // A chunk of at least 75% of the average flags its slot as large, and the
                    // first such slot is remembered in hii.
                    if (sspware >= avgShinri * 75 / 100) {
                        mek[3] = 1;
                        hi++;
                        if (hii == null) {
                            hii = mek; //初の作戦を記録する
                        }
                    }
                }
            }

            // Swaps both the frame values and the vector positions. Each position keeps its frame,
            // so the list stays in frame order while the task contents are shuffled across the
            // frames.
            for (int i = 0; i < stlst.Size(); i++) {
                int rnf = Util.Random(stlst.Size());
                if (i == rnf) continue;
                int[] st = (int[])stlst.ElementAt(i);
                int[] st2 = (int[])stlst.ElementAt(rnf);
                int stsg = st[0];
                st[0] = st2[0];
                st2[0] = stsg;
                stlst.SetElementAt(st2, i);
                stlst.SetElementAt(st, rnf);
            }
            
            // When flagged tasks exist, the more common kind (large chunks over fillers on a
            // strict majority) is moved into a random slot in the first half of the schedule by
            // swapping contents, not frames.
            if (hi > 0 || gf > 0) {
                //先行作戦か終盤作戦を入れられるやつらを抽出する
                Vector pv = new Vector();
                for (int i = 0; i < stlst.Size(); i++) {
                    int[] st = (int[])stlst.ElementAt(i);
                    if (st[0] < origin_itv / 2) pv.AddElement(st);
                }
                if (pv.Size() > 0) {
                    int[] sitro = null;
                    if (hi > gf) {
                        sitro = hii;
                    } else {
                        sitro = gfi;
                    }
                    int rnpa = Util.Random(pv.Size());
                    if (sitro == hii) {
                        // With the driver's development aura active, the earliest first-half slot
                        // is used instead of a random one.
                        if (driver_ != -1 && ad.characters_[driver_].useAuraType_ == 1) {
                            rnpa = 0; //オーラが優先
                        }
                    }
                    int[] st = (int[])pv.ElementAt(rnpa);
                    int[] sentou = new int[st.Length];
                    JSystem.Arraycopy(st, 0, sentou, 0, st.Length);
                    for (int i = 1; i < st.Length; i++) {
                        st[i] = sitro[i];
                        sitro[i] = sentou[i];
                    }
                }
            }
            
            // With the development aura active, a first task that is a filler or a plain share
            // swaps contents with the first later large task, or failing that with the first later
            // plain task.
            if (driver_ != -1 && ad.characters_[driver_].useAuraType_ == 1) {
                int[] first = (int[])stlst.FirstElement();
                if (first[3] == -1 || first[3] == 0) {
                    int[] swto = null;
                    int[] sw0x = null;
                    for (int i = 1; i < stlst.Size(); i++) {
                        int[] st = (int[])stlst.ElementAt(i);
                        if (swto == null && st[3] == 1) {
                            swto = st;
                        }
                        if (sw0x == null && st[3] == 0) {
                            sw0x = st;
                        }
                    }
                    if (swto == null) swto = sw0x;
                    if (swto != null) {
                        int[] ep = new int[first.Length];
                        JSystem.Arraycopy(first, 0, ep, 0, first.Length);
                        for (int i = 1; i < first.Length; i++) {
                            first[i] = swto[i];
                            swto[i] = ep[i];
                        }
                    }
                }
            }
            
            // Tasks are copied in frame order until the first slot with amount 0; that slot and
            // all after it are dropped.
            for (int i = 0; i < stlst.Size(); i++) {
                int[] st = (int[])stlst.ElementAt(i);
                if (st[2] == 0) break;
                developTask_.AddElement(st);
            }

        }
        
        //==============================================================
        // Help.
        public void UpdateExp() {
        }

        public int GetDevelopmentPower(CarData car = null, int auraType = -1) {
            // Stat 2 plus a quarter of stat 0, with the car skill bonus and tension applied to the
            // driver.
            return GetStatus(2, auraType, car, true) + GetStatus(0, auraType, car, true) / 4;
        }
        
        public int GetRepairSpeed(int auraType = -1) {
            // Stat 1 plus a quarter of stat 0, with neither car skill nor tension.
            return GetStatus(1, auraType) + GetStatus(0, auraType) / 4;
        }
        
        public int GetAnalysys(int auraType = -1) {
            return GetStatus(4, auraType, null, true);
        }
        
        public int GetCharm(int auraType = -1) {
            // GetStatus keeps the driver's value first for this stat instead of sorting it with
            // the mechanics.
            return GetStatus(5, auraType, null, true);
        }

        public float GetResearchProgress(ItemData item, long ms) {
            // CalcWorkSpeedTime gives 1000 per second, so 1500 ms yield 1000 * 1500 / 1000 = 1500
            // progress; progress units equal milliseconds of work.
            return GetResearchSpeed(item) * ms / 1000L;
        }
        
        public int GetResearchSpeed(ItemData item) {
            long max = item.GetResearchProgressMax();
            return CalcWorkSpeedTime(MECWORK_RESEARCH, max);
        }
        
        public long GetResearchTime(ItemData item, long researchProgress) {
            int v = GetResearchSpeed(item);
            return researchProgress * 1000L / v;
        }
        
        public float GetTuneProgress(CarData car, int tuneId, long ms) {
            return GetTuneSpeed(car, tuneId) * ms / 1000L;
        }
        
        public int GetTuneSpeed(CarData car, int tuneId) {
            long max = car.GetTuneProgressMax(tuneId);
            return CalcWorkSpeedTime(MECWORK_TUNECAR, max);
        }
        
        public long GetTuneTime(CarData car, int tuneId, long tuneProgress) {
            int v = GetTuneSpeed(car, tuneId);
            return tuneProgress * 1000 / v;
        }
        
        public float GetAnalysisProgress(Car car, long ms) {
            return GetAnalysisSpeed(car) * ms / 1000L;
        }
        
        public int GetAnalysisSpeed(Car car) {
            long max = car.GetAnalysisProgressMax();
            return CalcWorkSpeedTime(MECWORK_ANALYSIS, max);
        }
        
        public long GetAnalysisTime(Car car, long tuneProgress) {
            int v = GetAnalysisSpeed(car);
            return tuneProgress * 1000L / v;
        }
        
        public float GetRepairSpeed(Car car) {
            // Durability restored in one second of repair.
            return GetRepairProgress(car, 1000);
        }
        
        public float GetRepairProgress(Car car, long ms) {
            long time = GetRepairTime(car); //何秒かかるか
            // Scales elapsed time by the full durability over the full repair time: 1000 ms with
            // durability 100 and time 60000 ms give 1000 * 100 / 60000, about 1.67.
            return ((float)ms) * (float)car.GetSpeck(0, true, true) / (float)time;
        }
        
        //耐久度どこまで回復するまでの時間
        public long GetRepairTime(Car car, float durability = float.NaN) {
            // Repair speed below 1 is treated as 1 so the divisor further down stays positive.
            int speed = GetRepairSpeed(-1);
            
            if (speed <= 0) speed = 1;
            
            //補正
            float t = 60.0f + (car.GetValue() - 1) * 15;
            float t0 = 1.0f; //レベル追加分
            float t1 = 0.01f; //レベル*レベル追加分
            int level = car.level_ - 1;
            // Base minutes grow by 15 per value step above 1, plus (level-1) and 0.01*(level-1)^2,
            // and are scaled by 100 over spec 10. Value 1, level 1 and spec 10 of 100 give exactly
            // 60 minutes.
            float tt = (t + level * t0 + level * level * t1) * 100.0f / (float)car.GetSpeck(10, true, true);
            // Speed divides the time by (1 + speed/500): those 60 minutes at speed 500 become 60 *
            // 60000 / 2 = 1,800,000 ms.
            long minute = (long)(tt * 60 * 1000 / (1.0f + (float)speed / 500));
            if (float.IsNaN(durability)) {
                return minute;
            } else {
                // When a durability amount is given, the time is scaled to that share of full
                // durability: restoring 25 of 100 at the example above takes 450,000 ms.
                return (long)(((float)durability) * minute / car.GetSpeck(0, true, true));
            }
        }
        
        public float GetEvolutionProgress(DataPack data, long ms) {
            return GetEvolutionSpeed(data) * ms / 1000L;
        }
        
        public int GetEvolutionSpeed(DataPack data) {
            long max = 0;
            // Types other than 3, 9 and 1 leave max at 0.
            if (data.type_ == 3) {
                max = data.Get<Car>().GetEvolutionTime();
            }
            if (data.type_ == 9) {
                max = data.Get<CarKit>().GetEvolutionTime();
            }
            if (data.type_ == 1) {
                max = data.Get<Parts>().GetEvolutionTime();
            }
            return CalcWorkSpeedTime(MECWORK_EVOLUTION, max);
        }
        
        public int CalcWorkSpeedTime(int work, long max) {
            // Both arguments are ignored; every work speed is 1000, so progress and remaining-time
            // conversions treat progress units as milliseconds.
            return 1000;
        }
        
        public long GetEvolutionTime(DataPack data, long evolutionProgress) {
            int v = GetEvolutionSpeed(data);
            return evolutionProgress * 1000L / v;
        }

        //==============================================================
        // Auto.

        public Car AutoRepair(bool wait = true) {
            AppData ad = AppData.GetInstance();
            // Only an idle group with at least one member looks for repairs, and with wait it
            // searches on every REPAIR_INTERVAL-th call.
            if (GetMemberNum() == 0) return null;
            if (mecWork_ != MECWORK_NOTHING) return null;
            if (wait) {
                repairWait_++;
                if (repairWait_ < REPAIR_INTERVAL) {
                    return null;
                }
            }
            repairWait_ = 0;
            Car car = GetAutoRepaitCar();
            if (car != null) {
                // When the best candidate is not the group's own car, this call only drops the
                // held car and starts no repair. A later search, with car_ now null, takes the
                // other branch. The candidate is returned either way.
                if (car_ != null && car_ != car) {
                    SetCar(null);
                    ad.ResetRoomObjects(id_);
                } else {
                    // A car held by another group is taken over first, cancelling that group's
                    // repair job if it had one.
                    int pgi = ad.GetCarGroup(car);
                    if (pgi != -1 && pgi != id_) {
                        Group group = ad.groups_[pgi];
                        if (group.mecWork_ == MECWORK_REPAIR) {
                            group.ResetWork();
                        }
                        group.SetCar(null);
                        ad.ResetRoomObjects(group.id_);
                    }

                    SetCar(car);
                    // Repair runs with time 0 because it ends on durability, not on mecMaxTime_.
                    SetMechanicWork(MECWORK_REPAIR, 0);

                    ad.ResetRoomObjects(id_);
                }
            }
            return car;
        }
        
        public Car GetAutoRepaitCar() {
            AppData ad = AppData.GetInstance();
            if (GetMemberNum() == 0) return null;
            if (mecWork_ != MECWORK_NOTHING) return null;
            Car repair = null;
            int pr = int.MaxValue;
            // The group's own damaged, idle car wins outright; otherwise the whole garage is
            // scanned.
            if (car_ != null && car_.durability_ < car_.GetSpeck(0, true, true) && car_.state_ == 0) {
                repair = car_;
            } else {
                for (int i = 0; i < ad.garage_.Count; i++) {
                    Car car = ad.garage_[i];
                    if (car.state_ != 0) continue; //作業中は除外
                    if (car.durability_ >= car.GetSpeck(0, true, true)) continue; //直ってるので除外
                    
                    int pgi = ad.GetCarGroup(car);
                    // A car held by a group that is repairing it at least as fast as this group
                    // would, or whose repair_ is that car, is left to that group.
                    if (pgi != -1) {
                        Group group = ad.groups_[pgi];
                        if (group.mecWork_ == MECWORK_REPAIR && (GetRepairSpeed() <= group.GetRepairSpeed() || group.repair_ == car)) {
                            continue;
                        }
                    }
                    // The lowest durability percentage wins, and ties keep the car earlier in the
                    // garage.
                    int per = car.durability_ * 100 / car.GetSpeck(0, true, true);
                    if (per < pr) {
                        pr = per;
                        repair = car;
                    }
                }
            }
            return repair;
        }
        
        //オーラは自動回復、自動発動する
        public void UpdateAura() {
            AppData ad = AppData.GetInstance();
            long millitime = AppData.GetTimeMillis();
            Character driver = GetDriver();
            // Without a driver the refill clock is kept current so no backlog builds up for a
            // later driver.
            if (driver == null) {
                lastUpdateAuraTime_ = millitime;
                return;
            }
            //バッファ回復
            if (millitime - lastUpdateAuraTime_ > GM.MILLISEC_OF_MINUTE) {
                lastUpdateAuraTime_ = millitime;
                // Refill runs at most once per minute. Its size comes from Graph.Easing on the
                // time since the last aura became active minus six hours, over a 2880-minute span.
                int spd = (int)(Graph.Easing(0, 200000, 2880 * GM.MILLISEC_OF_MINUTE, millitime - lastPutAuraTime_ - GM.MILLISEC_OF_HOUR * 6));
                if (spd > 0) {
                    // Adds a random amount from a fifth of spd up to spd: spd 100 adds 20 plus 0
                    // to 80.
                    driver.auraBuf_ += spd / 5 + Util.Random(spd - spd / 5 + 1);
                }
            }
            //自動発動
            if (driver.auraBuf_ >= driver.GetAuraBufMax() && driver.delayAuraLevel_ == -1) {
                // Triggered when the buffer is full and no delayed aura is pending; PutAura may
                // schedule a delayed level handled below.
                driver.PutAura(false, -1);
            }
            if (driver.delayAuraLevel_ != -1) {
                // The wait counts down once per call. When it ends, the pending level becomes
                // active and the bubble shows 23 if no aura was active before or 2 if one was. The
                // time is stored so the refill curve restarts.
                if ((--driver.delayAuraWait_) <= 0) {
                    Human human = ad.SearchHuman(driver.id_);
                    if (human != null) {
                        human.SetFukidashi(driver.auraLevel_ == -1 ? 23 : 2, 40, 0, 0);
                    }
                    driver.auraLevel_ = driver.delayAuraLevel_;
                    driver.delayAuraLevel_ = -1;
                    driver.delayAuraWait_ = 0;
                    lastPutAuraTime_ = millitime;
                }
            }
        }
        
        //予約スキル発動
        public void UpdateReserveSkill() {
            AppData ad = AppData.GetInstance();
            
            //発動
            for (int i = -1; i < mechanic_.Size(); i++) {
                Character chara = null;
                // Index -1 stands for the driver, so the driver is handled before the mechanics.
                if (i == -1) {
                    chara = GetDriver();
                } else {
                    chara = ad.characters_[((JInteger)mechanic_.ElementAt(i)).IntValue()];
                }
                if (chara == null || chara.reservePutSKillId_ == -1) continue;
                // The delay counts down once per call, and when it reaches 0 the reserved skill
                // fires.
                if ((--chara.reservePutSkillDelay_) <= 0) {
                    SkillData skill = ad.skillData_[chara.reservePutSKillId_];
                    Group g = ad.groups_[chara.GetGroup()];
                    Character driver = g.GetDriver();
                    Human human = ad.SearchHuman(chara.id_);
                    if (human != null) {
                        if (skill.id_ == 113 && driver != null && driver.auraLevel_ < 4) {
                            chara.lastPutSkillTime_[skill.id_] = AppData.GetTimeMillis();
                            human.AddCommandHeapUp();
                        }
                        if (skill.id_ == 116 && driver != null && driver.energy_ < driver.GetEnergyMax()) {
                            //エネルギー充電ができる場合のみ
                            chara.lastPutSkillTime_[skill.id_] = AppData.GetTimeMillis();
                            human.AddCommandHeal();
                        }
                        if (skill.id_ == 117) {
                            chara.lastPutSkillTime_[skill.id_] = AppData.GetTimeMillis();
                            human.AddCommandStudy();
                        }
                    }
                    // The reservation is cleared even if the character's figure was absent or the
                    // skill's condition did not hold.
                    chara.reservePutSKillId_ = -1;
                }
            }
        }
        
        public string GetMecWorkText() {
            AppData ad = AppData.GetInstance();
            int per = -1;
            // Repair percent comes from current durability over full durability and needs car_ to
            // be set.
            if (mecWork_ == MECWORK_REPAIR) {
                per = car_.durability_ * 100 / car_.GetSpeck(0, true, true);
            } else if (mecWork_ == MECWORK_RESEARCH) { //研究
                ItemData item = ad.itemData_[mecResearchItem_];
                // Progress-based jobs add 0.01 before truncating so a value just under a whole
                // percent, such as 99.999, still shows 100.
                per = (int)(mecProgress_ * 100 / item.GetResearchProgressMax() + 0.01f);
            } else if (mecWork_ == MECWORK_TUNECAR) { //チューン
                CarData cd = ad.carData_[mecCar_];
                per = (int)(mecProgress_ * 100 / cd.GetTuneProgressMax(mecCarTune_) + 0.01f);
            } else if (mecWork_ == MECWORK_ANALYSIS) { //解析
                Car car = car_;
                per = (int)(mecProgress_ * 100 / car.GetAnalysisProgressMax() + 0.01f);
            } else if (mecWork_ == MECWORK_EVOLUTION) { //進化
                DataPack data = mecData_;
                per = (int)(mecProgress_ * 100 / ad.GetEvolutionTime(data) + 0.01f);
            } else if (mecWork_ != MECWORK_NOTHING) { //開発 パーツチューン
                per = mecTime_ * 100 / mecMaxTime_;
            }
            
            // Idle with members gives the waiting text; idle with no members falls through to
            // null.
            if (mecWork_ == MECWORK_NOTHING) {
                if (GetMemberNum() > 0) {
                    return Language.LT("修理優先で待機しています");
                }
            } else if (mecWork_ == MECWORK_TUNEPARTS) {
                // Name and percent are joined with a tab to fill the placeholders 0 and 1 of the
                // translated template.
                return Language.LT("<0>の改良 <co=1e1e1e><1>%</co> 完了", ad.partsData_[mecParts_].name_ + "\t" + per);
            } else if (mecWork_ == MECWORK_TUNECAR) {
                return Language.LT("<0>の改良 <co=1e1e1e><1>%</co> 完了", ad.carData_[mecCar_].name_ + "\t" + per);
            } else if (mecWork_ == MECWORK_DEVCAR) {
                return Language.LT("<0>の開発 <co=1e1e1e><1>%</co> 完了", car_.GetData().name_ + "\t" + per);
            } else if (mecWork_ == MECWORK_RESEARCH) {
                return Language.LT("<0>の研究 <co=1e1e1e><1>%</co> 完了", ad.itemData_[mecResearchItem_].name_ + "\t" + per);
            } else if (mecWork_ == MECWORK_ANALYSIS) {
                return Language.LT("<0>の解析 <co=1e1e1e><1>%</co> 完了", car_.name_ + "\t" + per);
            } else if (mecWork_ == MECWORK_REPAIR) {
                return Language.LT("<0>の修理 <co=1e1e1e><1>%</co> 達成", car_.name_ + "\t" + per);
            } else if (mecWork_ == MECWORK_EVOLUTION) {
                return Language.LT("<0>の進化 <co=1e1e1e><1>%</co> 達成", mecData_.GetName() + "\t" + per);
            }
            return null;
        }
        
        public long GetMecWorkRemainTime() {
            // With no members, or for car development and parts tuning, no remaining time is
            // reported.
            if (GetMemberNum() == 0) return 0L;
            if (mecWork_ == MECWORK_RESEARCH) {
                ItemData item = apdat_.itemData_[mecResearchItem_];
                return GetResearchTime(item, (long)(item.GetResearchProgressMax() - mecProgress_));
            } else if (mecWork_ == MECWORK_TUNECAR) {
                CarData carData = apdat_.carData_[mecCar_];
                return GetTuneTime(carData, mecCarTune_, (long)(carData.GetTuneProgressMax(mecCarTune_) - mecProgress_));
            } else if (mecWork_ == MECWORK_ANALYSIS) {
                Car car = car_;
                return GetAnalysisTime(car, (long)(car.GetAnalysisProgressMax() - mecProgress_));
            } else if (mecWork_ == MECWORK_EVOLUTION) {
                DataPack data = mecData_;
                return GetEvolutionTime(data, (long)(apdat_.GetEvolutionTime(data) - mecProgress_));
            } else if (mecWork_ == MECWORK_REPAIR && car_ != null) {
                // Time to restore the missing durability, from the scaled form of GetRepairTime.
                return GetRepairTime(car_, car_.GetSpeck(0, true, true) - car_.durability_); //直る時間
            } else {
                return 0L;
            }
        }
        
        public int GetMecWorkSkipMedal() {
            // Medal cost depends only on the remaining time, so jobs that report 0 remaining time
            // are passed 0.
            return TimeManager.GetSkipTimeMedal(GetMecWorkRemainTime());
        }
        
        public bool CanMecWorkSkip() {
            // Only the progress-based jobs can be skipped; development, parts tuning and repair
            // cannot.
            return mecWork_ == MECWORK_RESEARCH || mecWork_ == MECWORK_TUNECAR || mecWork_ == MECWORK_ANALYSIS || mecWork_ == MECWORK_EVOLUTION;
        }
        
        public int GetWorkStrFrame() {
            // Frame index per job for the work display; repair gives 1 only while repair_ is the
            // held car and -1 otherwise.
            if (mecWork_ == MECWORK_NOTHING) return -1;
            int strfr = -1;
            if (mecWork_ == MECWORK_DEVCAR) {
                strfr = 0;
            } else if (mecWork_ == MECWORK_REPAIR) {
                if (repair_ == car_) {
                    strfr = 1;
                }
            } else if (mecWork_ == MECWORK_TUNEPARTS || mecWork_ == MECWORK_TUNECAR) {
                strfr = 2;
            } else if (mecWork_ == MECWORK_ANALYSIS) {
                strfr = 4;
            } else if (mecWork_ == MECWORK_EVOLUTION) {
                strfr = 5;
            } else if (mecWork_ == MECWORK_RESEARCH) {
                strfr = 3;
            }
            return strfr;
        }
    }
}
