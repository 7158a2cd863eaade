/*
 * Holds one online team built from a tab-separated row, with the id given by the caller rather
 * than read from the row. It has no save state: NewGame, Serialize and Deserialize do nothing, so
 * every value comes from the row each time it is loaded.
 */
using System;
using bririlin;

using bririlin.unity;
using bririlin.unity.util;
using main;

namespace data
{
    /**
     * オンラインチームDATA
     */
    public class OnlineTeamData : BaseData
    {
        private static AppData apdat_;

        public String name_;
        public int leaguePoint_;
        public int color_;
        public int ownerGender_;
        public int ownerHead_;
        public int ownerCareer_;
        public int driverSkill_;
        public int carId_;
        public int carDrive_;
        public int carLevel_;
        public int carNitro_;

        /**
         * constructor
         */
        public OnlineTeamData(int id, String src)
        {
            if (apdat_ == null)
                apdat_ = AppData.GetInstance();
            // id_ is set before Load, which never touches it.
            id_ = id;
            Load(src);
        }

        public override void NewGame()
        {
        }

        /**
         * ロード
         */
        public void Load(String src)
        {
            int i = 0;
            // Twelve fields in fixed order: name, league points, color, the three owner values,
            // driver skill, the four car values, and flag; a short row throws
            // IndexOutOfRangeException.
            String[] ss = StringUtil.Split(src, "\t");

            name_ = ss[i++];
            leaguePoint_ = java.lang.JInteger.ParseInt(ss[i++]);
            color_ = java.lang.JInteger.ParseInt(ss[i++]);
            ownerGender_ = java.lang.JInteger.ParseInt(ss[i++]);
            ownerHead_ = java.lang.JInteger.ParseInt(ss[i++]);
            ownerCareer_ = java.lang.JInteger.ParseInt(ss[i++]);
            driverSkill_ = java.lang.JInteger.ParseInt(ss[i++]);
            carId_ = java.lang.JInteger.ParseInt(ss[i++]);
            carDrive_ = java.lang.JInteger.ParseInt(ss[i++]);
            carLevel_ = java.lang.JInteger.ParseInt(ss[i++]);
            carNitro_ = java.lang.JInteger.ParseInt(ss[i++]);
            flag_ = java.lang.JInteger.ParseInt(ss[i++]);
        }

        //-------------------------------

        /**
         * データをシリアライズする
         */
        public override void Serialize(java.io.OutputStream os)
        {
        }

        /**
         * 現在のゲームデータを取り出す
         */
        public override void Deserialize(java.io.InputStream stream)
        {
        }
    }
}
