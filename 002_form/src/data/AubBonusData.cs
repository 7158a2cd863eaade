/*
 * Describes one bonus type parsed from a tab-separated row, and per save a set of levelMax_ slots,
 * each holding a drawn value and an on/off switch. The constructor runs Load. NewGame then sizes
 * the slot arrays, draws slot values from distributed_ and builds the per-slot power table from
 * valueMax_. Serialize and Deserialize store the slot values and switches, and each change to the
 * switches ends in UpdateValue. NewGame must run before Deserialize or SetAub, because it
 * allocates the arrays those methods index.
 */
using System;
using main;
using bririlin.unity.graph;
using bririlin.unity.util;
using java.lang;
using java.io;

namespace data {
    //──────────────────────────────────────────────────────┐
    //パーツ効果データ処理.                                        │
    //                                                      │
    //──────────────────────────────────────                │
    public class AubBonusData : BaseData {
        private static AppData apdat_;

        public string name_;
        public int icon_;

        public int levelMax_;
        public int valueMax_;

        public int[] distributed_;

        public string explain_;

        public bool[] setup_;
        public int[] aubs_;
        public float[] power_;

        public float value_;

        public const int ID_SPEED = 0;
        public const int ID_ACCEL = 1;
        public const int ID_CURVE = 2;
        public const int ID_BOOST = 3;
        public const int ID_AERO = 4;
        public const int ID_SDASH = 5;
        public const int ID_FACILITY = 6;

        public AubBonusData (string src):base() {
            Load(src);

        }
        
        /**
         * 新規設定.
         */
        public override void NewGame() {
            aubs_ = new int[levelMax_];
            setup_ = new bool[levelMax_];

            power_ = new float[levelMax_];

            // id_ is passed to Randomize before the draws, and the value Randomize returned is
            // passed back to it afterwards, bracketing the picks.
            long rand = Util.Randomize(id_);
            for(int x=0;x<aubs_.Length;x++) {
                aubs_[x] = Util.RandomChoice(distributed_);
            }
            Util.Randomize(rand);

            // Cumulative percentages of valueMax_ at the end of each of four stages; with
            // valueMax_ 20 the stage ends are 7, 13, 17 and 20.
            int[] pr = new int[]{35, 65, 85, 100};

            //３段階進化を四段階に変換
            float[] newpr = new float[pr.Length];
            for(int x=0;x<newpr.Length;x++) {
                newpr[x] = (float)valueMax_ * (float)pr[x] / 100.0f;
            }

            int num = 4;
            float sum = 0f;
            int pow = 0;
            for(int x=0;x<newpr.Length;x++) {
                float st = (x == 0)?0:newpr[x - 1];
                float ed = newpr[x];
                // Each stage is cut into num eased steps, writing 4 × 4 = 16 entries to power_, so
                // levelMax_ must be at least 16 for the writes to stay in range.
                for(int y=0;y<num;y++) {
                    float v = Graph.Easing(st, ed, num, y + 1, 0f);
                    // Stores the increase over the previous eased point, truncated to one decimal.
                    // The 0.01 nudge keeps float error from losing a tenth: 1.7999 + 0.01 =
                    // 1.8099, times 10 truncates to 18, giving 1.8.
                    float w = (int)(((v - sum) + 0.01f) * 10) / 10.0f;

                    power_[pow] = w;
                    // sum keeps the exact eased point, so each step is truncated independently and
                    // the 16 entries need not add up exactly to valueMax_.
                    sum = v;
                    pow ++;
                }
            }

            value_ = 0;
        }

        /**
         * データを読み込みます.
         */
        public void Load(string src) {
            if(apdat_ == null) apdat_ = AppData.GetInstance();
            int readPoint = 0;
            string[] ss = StringUtil.Split(src, "\t");
            // Columns are read in a fixed order: id, name, icon, level count, value cap,
            // distribution list, explanation, flag. A row with fewer than eight columns fails on
            // the array index.
            id_ = JInteger.ParseInt(ss[readPoint++]);
            name_ = ss[readPoint++];
            icon_ = JInteger.ParseInt(ss[readPoint++]);
            levelMax_ = JInteger.ParseInt(ss[readPoint++]);
            valueMax_ = JInteger.ParseInt(ss[readPoint++]);
            distributed_ = Util.GetIntArray(ss[readPoint++]);
            explain_ = ss[readPoint++];
            flag_ = JInteger.ParseInt(ss[readPoint++]);
        }

        public override void Serialize(OutputStream stream) {
            // Writes levelMax_ as the count while the loop runs over aubs_; NewGame sizes aubs_ to
            // levelMax_, so the two agree.
            StreamUtil.WriteInt(stream, levelMax_);

            for(int x=0;x<aubs_.Length;x++) {
                StreamUtil.WriteInt(stream, aubs_[x]);
                StreamUtil.WriteBoolean(stream, setup_[x]);
            }
        }

        public override void Deserialize(InputStream stream) {
            int max = StreamUtil.ReadInt(stream);
            // Every stored pair is read, even past aubs_.Length, so the stream stays aligned for
            // what follows. Extra pairs are dropped, and slots missing from the stream keep their
            // NewGame values.
            for(int x=0;x<max;x++) {
                int k = StreamUtil.ReadInt(stream);
                bool o = StreamUtil.ReadBoolean(stream);
                if(x < aubs_.Length) {
                    aubs_[x] = k;
                    setup_[x] = o;
                }
            }
            UpdateValue();
        }

        public float GetValue() {
            return(value_);
        }

        private void UpdateValue() {
            value_ = 0;
            // Relies on power_ being at least as long as setup_, which NewGame ensures by sizing
            // both to levelMax_.
            for(int x=0;x<setup_.Length;x++) {
                if(setup_[x]) {
                    value_ += power_[x];
                }
            }
        }

        /// <summary>
        /// index must lie in 0..levelMax_-1; value_ is recomputed at once so GetValue reflects the
        /// change.
        /// </summary>
        public void SetAub(int index, bool on) {
            setup_[index] = on;

            UpdateValue();
        }
    }

}
