/*
 * Holds one lottery row parsed from tab-separated text and a free_ flag that is saved separately.
 * NewGame sets free_ from FLAG_FREE, and after that the save stream keeps it. The ticket helpers
 * resolve ticket_ through the shared AppData item table.
 */
using System;
using bririlin;

using bririlin.unity;
using bririlin.unity.util;
using main;

namespace data
{
    /**
     * ロットDATA
     */
    public class LotData : BaseData
    {
        public static AppData apdat_;

        public String name_;        //名前
        public int category_;       //カテゴリ
        public int coin_;           //コイン
        public int num_;            //数
        public int ticket_;         //回数券
        /// <summary>
        /// Indexed by the RATIO_ constants: car, parts, item.
        /// </summary>
        public int[] ratios_;       //比率
        public String explain_;

        /* flag */
        public const int FLAG_INIT_FIND = 0x01;    //抽選回数０で開放
        public const int FLAG_RARE = 0x02;    //法則性を外す
        public const int FLAG_FREE = 0x04;    //無料

        /* ratios */
        public const int RATIO_CAR = 0;
        public const int RATIO_PARTS = 1;
        public const int RATIO_ITEM = 2;

        /* category */
        public const int CATEGORY_CAR = 0;
        public const int CATEGORY_PREMIUM = 1;
        public const int CATEGORY_ETC = 2;
        /// <summary>
        /// CATEGORY_END, 3, comes after the last category value.
        /// </summary>
        public const int CATEGORY_END = 3;

        public bool free_; //無料対象として存在しているか……

        public LotData(String src)
        {
            
            // Each construction assigns the static apdat_, shared by all LotData instances.
            apdat_ = AppData.GetInstance();
            Load(src);
        }
        /**
         * ロード
         */
        public void Load(String src)
        {
            int i = 0;
            // Nine tab fields are read by position; missing ones throw IndexOutOfRangeException.
            String[] ss = StringUtil.Split(src, "\t");

            id_ = java.lang.JInteger.ParseInt(ss[i++]);
            name_ = ss[i++];
            category_ = java.lang.JInteger.ParseInt(ss[i++]);
            coin_ = java.lang.JInteger.ParseInt(ss[i++]);
            num_ = java.lang.JInteger.ParseInt(ss[i++]);
            ticket_ = java.lang.JInteger.ParseInt(ss[i++]);
            ratios_ = Util.GetIntArray(ss[i++]);
            explain_ = ss[i++];
            flag_ = java.lang.JInteger.ParseInt(ss[i++]);
        }

        /**
         * cloneに依存しないお
         */
        public override void NewGame()
        {
            // free_ starts from the table flag but is saved and restored on its own, so a loaded
            // game can hold a value that differs from FLAG_FREE.
            free_ = Check(FLAG_FREE);
        }

        //-------------------------------

        /**
         * データをシリアライズする
         */
        public override void Serialize(java.io.OutputStream os)
        {
            StreamUtil.WriteBoolean(os, free_);
        }

        /**
         * 現在のゲームデータを取り出す
         */
        public override void Deserialize(java.io.InputStream stream)
        {
            free_ = StreamUtil.ReadBoolean(stream);
        }

        //--------------------------------

        /**
         * フリーの回数券を返す
         */
        public ItemData GetFreeTicket()
        {
            // ticket_ -1 means no ticket: this returns null and GetFreeTicketsNum returns 0; any
            // other value must index itemData_.
            if (ticket_ != -1)
                return apdat_.itemData_[ticket_];
            return null;
        }
        /**
         * フリーの回数券の所持数を返す
         */
        public int GetFreeTicketsNum()
        {
            if (ticket_ != -1)
                return apdat_.itemData_[ticket_].GetStock();
            return 0;
        }
    }
}
