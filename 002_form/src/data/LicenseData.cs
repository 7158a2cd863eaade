/*
 * Holds one license's table row and its save state. The constructor parses a tab-separated row
 * through Load, which also caches the shared AppData that NewGame, ChangeState and
 * CheckAchievementTerm read entry data from. NewGame resets the state to not found, or to found
 * for a license flagged as found from the start, and collects the ids of the entries tied to this
 * license. Moving into the acquired state unlocks matching closed grand prix and special entries.
 * Serialize and Deserialize carry only state_ and new_.
 */
using System;
using System.Collections.Generic;
using bririlin;

using bririlin.unity;
using bririlin.unity.util;
using main;

namespace data
{
    /**
     * 免许DATA
     */
    public class LicenseData : BaseData
    {
        private static AppData apdat_;

        public String name_;
        public int icon_;
        /// <summary>
        /// Rows of pairs read by CheckAchievementTerm: element 0 indexes apdat_.entryData_ and
        /// element 1 is the rank limit for that entry.
        /// </summary>
        public int[][] termRace_;
        public int[][] termScript_;
        public int[] carCategory_ = new int[2];   // no table column gives it
        public int cost_;
        public int entry_;
        public int passTime_;
        public int charaStaff_;
        public int charaPresident_;
        public int[][] prizes_;      //獲得物
        public int[][] script_;      //スクリプト
        public String explain_;

        /// <summary>
        /// Holds one of the STATE_ values; change it through ChangeState so the NEW flag and entry
        /// unlocking stay in step.
        /// </summary>
        public int state_;               //現在の状態
        /* state */
        public const int FLAG_INIT_FIND = 0x01;  //最初から出現している
        public const int FLAG_NATIONAL = 0x02;  //全国
        public const int STATE_UNFINDED = 0;
        public const int STATE_FINDED = 1;
        public const int STATE_ACQUIRE = 2;

        public bool new_;    //NEWフラグ

        public bool read_;  //ニュース読んだか

        public int[] freeRaces_;   //フリーレース
        public int[] grandprixs_;  //グランプリレース

        //--------------------------------------

        /**
         * constructor
         */
        public LicenseData(string src)
        {
            Load(src);
        }

        //----------------------------------------

        public override void NewGame()
        {
            new_ = false;

            // Moving to STATE_UNFINDED first makes the next call see the unfound-to-found step, so
            // a license with FLAG_INIT_FIND starts with new_ set to true.
            ChangeState(STATE_UNFINDED);

            if (Check(FLAG_INIT_FIND))
                ChangeState(STATE_FINDED);

            //フリー/ＧＰレースを取得
            List<int> free = new List<int>();
            List<int> gp = new List<int>();

            foreach (EntryData e in apdat_.entryData_)
            {
                if (e == null || e.license_ != this.id_)
                    continue;

                // Any type other than TYPE_GRANDPRIX, including special entries, counts as a free
                // race; ids keep the order of apdat_.entryData_.
                if (e.type_ == EntryData.TYPE_GRANDPRIX)
                    gp.Add(e.id_);
                else
                    free.Add(e.id_);
            }

            grandprixs_ = (int[])gp.ToArray();

            freeRaces_ = (int[])free.ToArray();
        }

        /**
         * ロード
         */
        public void Load(String src)
        {
            if (apdat_ == null)
                apdat_ = AppData.GetInstance();

            int i = 0;
            // Fields are read by position, 14 in all; a row with fewer tab fields throws
            // IndexOutOfRangeException.
            String[] ss = StringUtil.Split(src, "\t");

            id_ = java.lang.JInteger.ParseInt(ss[i++]);
            name_ = ss[i++];
            icon_ = java.lang.JInteger.ParseInt(ss[i++]);
            termRace_ = Util.GetInt2Array(ss[i++]);
            termScript_ = EventData.ReadScript(ss[i++]);
            cost_ = java.lang.JInteger.ParseInt(ss[i++]);
            entry_ = java.lang.JInteger.ParseInt(ss[i++]);
            passTime_ = java.lang.JInteger.ParseInt(ss[i++]);
            charaStaff_ = java.lang.JInteger.ParseInt(ss[i++]);
            charaPresident_ = java.lang.JInteger.ParseInt(ss[i++]);
            prizes_ = Util.GetInt2Array(ss[i++]);
            script_ = EventData.ReadScript(ss[i++]);
            explain_ = ss[i++];
            flag_ = java.lang.JInteger.ParseInt(ss[i++]);
        }

        //-------------------------------

        /**
         * 状態を切り替える
         */
        public void ChangeState(int state)
        {
            //発見したら
            if (state_ == STATE_UNFINDED && state == STATE_FINDED)
                new_ = true;

            //取得したら
            if (state_ != STATE_ACQUIRE && state == STATE_ACQUIRE)
            {
                //イベント系で利用するレースを見つける
                List<EntryData> list = new List<EntryData>();

                // Only the first move into STATE_ACQUIRE gets here; entries still in STATE_CLOSE
                // are kept if their license matches, their term script passes and their entry
                // period check passes.
                foreach (EntryData e in apdat_.entryData_)
                {
                    if (e == null || e.state_ != EntryData.STATE_CLOSE)
                        continue;

                    switch (e.type_)
                    {
                        case EntryData.TYPE_GRANDPRIX:
                        case EntryData.TYPE_SPECIAL:

                            if (e.license_ == this.id_ &&
                                apdat_.CheckTermScript(e.termsScript_) &&
                                e.CheckEntryPeriod())
                            {
                                // Inserting at 0 puts every grand prix ahead of the special
                                // entries but reverses the grand prix scan order: GP A, special S,
                                // GP B gives [B, A, S].
                                if (e.type_ == EntryData.TYPE_GRANDPRIX)
                                    list.Insert(0, e);  //ＧＰはイベントより優先
                                else
                                    list.Add(e);
                            }
                            break;

                    }
                }

                for (int i = 0; i < list.Count; i++)
                {
                    // Find(true) runs in list order while state_ still holds the old value.
                    list[i].Find(true);
                }
            }

            // new_ is set only on the unfound-to-found step; a direct jump from STATE_UNFINDED to
            // STATE_ACQUIRE leaves it unchanged.
            state_ = state;
        }

        //-------------------------------

        /**
         * データをシリアライズする
         */
        public override void Serialize(java.io.OutputStream stream)
        {
            // state_ is written as a short, then new_, and Deserialize reads them in the same
            // order; read_ and the race id arrays are not saved.
            StreamUtil.WriteShort(stream, (short)state_);
            StreamUtil.WriteBoolean(stream, new_);
        }

        /**
         * 現在のゲームデータを取り出す
         */
        public override void Deserialize(java.io.InputStream stream)
        {
            state_ = StreamUtil.ReadShort(stream);
            new_ = StreamUtil.ReadBoolean(stream);
        }

        //---------------------------------

        /**
         * 合格条件
         */
        public bool CheckAchievementTerm()
        {
            foreach (int[] term in termRace_)
            {
                EntryData e = apdat_.entryData_[term[0]];

                // An entry with highRank_ -1 fails, as does one above term[1] - 1; for the term
                // {5, 3}, entry 5 passes with highRank_ 0, 1 or 2. term[0] must index a non-null
                // entry.
                if (e.highRank_ == -1 || e.highRank_ > (term[1] - 1))
                    return false;
            }

            // The term script is checked only after every race term passes; an empty termRace_
            // goes straight here.
            if (!apdat_.CheckTermScript(termScript_))
                return false;

            return true;
        }
    }
}
