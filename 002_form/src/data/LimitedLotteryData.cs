/*
 * Holds one limited lottery's table row, including its parsed banners, plus the shown flag, two
 * dates and the NEW flag that go into the save stream. Every constructor makes sure the static
 * AppData reference is set; the string forms parse a tab-separated row through Load, while the
 * id-only form leaves every row field at its default. NewGame clears the save state and, for an
 * untitled lottery, takes its name from the car or item that the first banner and the first
 * content row point to.
 */
using System;
using bririlin;

using bririlin.unity;
using bririlin.unity.util;
using main;

namespace data
{
    /**
     * 限定ガチャDATA
     */
    public class LimitedLotteryData : BaseData
    {
        private static AppData apdat_;

        /** 表示順位 */
        public int sort_;
        /** ガチャの名前 */
        public String name_;
        /** ガチャ出現日数  */
        public int startDay_;
        /** ガチャ消失日数 */
        public int lastDay_;
        /** ガチャによる掛け金指定倍率 A:挑戦した回数による重複排除*/
        public int ratio_;
        /** 最大挑戦回数 */
        public int max_;

        /** ガチャ獲得コンテンツ 0番目固定 */
        public int[][] contents_;
        /** 画面表示バナー 0番目固定 */
        public LimitedLotteryData.Banner[] banner_;
        /** 吹き出し */
        public String fukidashi_;
        /** テキスト */
        public String text_;

        /** 出現中か */
        public bool shown_;
        /** ランキング開始日 **/
        public long startDate_;
        /** ランキング終了日 **/
        public long lastDate_;
        /** NEWフラグ */
        public bool new_;
        /** 既読フラグ */
        public bool read_;

        /** ガチャが出現しないフラグ */
        public const int FLAG_DISABLE = 0x01;
        /** ガチャボタンを常に優先するフラグ */
        public const int FLAG_PRIORITY = 0x02;

        //-------------------------------------

        /**
         * constructor
         */
        public LimitedLotteryData()
        {
            if (apdat_ == null)
                apdat_ = AppData.GetInstance();
        }

        public LimitedLotteryData(String src)
        {
            if (apdat_ == null)
                apdat_ = AppData.GetInstance();

            Load(src);
        }

        public LimitedLotteryData(int no)
        {
            if (apdat_ == null)
                apdat_ = AppData.GetInstance();

            // Only id_ is set here, so NewGame, which reads name_, contents_ and banner_, needs a
            // row loaded first.
            id_ = no;
        }

        public LimitedLotteryData(int no, String src)
        {
            if (apdat_ == null)
                apdat_ = AppData.GetInstance();

            id_ = no;
            Load(src);
        }


        public override void NewGame()
        {
            shown_ = false;
            // -1 marks a date that is not set yet.
            startDate_ = -1L;
            lastDate_ = -1L;

            //無題だったら車に設定
            if (name_.Length <= 0 && contents_.Length > 0)
            {
                // Needs banner_[0]; contents_[0][0] is the car or item index. Banner types other
                // than TYPE_CAR and TYPE_ITEM leave the name empty.
                if (banner_[0].type_ == Banner.TYPE_CAR)
                    name_ = apdat_.carData_[contents_[0][0]].GetName(0);
                if(banner_[0].type_ == Banner.TYPE_ITEM)
                    name_ = apdat_.itemData_[contents_[0][0]].name_;
            }
        }

        /**
         * ロード
         */
        public void Load(String src)
        {
            int i = 0;
            // Eleven tab fields are read by position; the eighth holds the banners.
            String[] ss = StringUtil.Split(src, "\t");

            id_ = java.lang.JInteger.ParseInt(ss[i++]);
            name_ = ss[i++];
            startDay_ = java.lang.JInteger.ParseInt(ss[i++]);
            lastDay_ = java.lang.JInteger.ParseInt(ss[i++]);
            ratio_ = java.lang.JInteger.ParseInt(ss[i++]);
            max_ = java.lang.JInteger.ParseInt(ss[i++]);
            contents_ = Util.GetInt2Array(ss[i++]);

            // Banners are split on '&' and each one on ','; each needs six values: type, contents,
            // chara, x, y, scale. For example "0,12,3,100,200,50" gives a car banner with contents
            // 12 at (100, 200) with scale 50.
            String[] banners = StringUtil.Split(ss[i++], "&");
            banner_ = new Banner[banners.Length];

            for (int n = 0; n < banner_.Length; n++)
            {
                String[] s = banners[n].Split(',');
                banner_[n] = new Banner();

                banner_[n].type_ = int.Parse(s[0]);
                // Car and item banners store contents_ as a boxed int; every other type keeps the
                // raw string, so readers must cast by type.
                if (banner_[n].type_ == Banner.TYPE_CAR)
                {
                    banner_[n].contents_ = int.Parse(s[1]);
                }
                else if (banner_[n].type_ == Banner.TYPE_ITEM)
                {
                    banner_[n].contents_ = int.Parse(s[1]);
                }
                else
                {
                    banner_[n].contents_ = s[1];
                }
                banner_[n].chara_ = int.Parse(s[2]);

                banner_[n].x_ = int.Parse(s[3]);
                banner_[n].y_ = int.Parse(s[4]);
                banner_[n].scale_ = int.Parse(s[5]);
            }

            fukidashi_ = ss[i++];
            text_ = ss[i++];
            flag_ = java.lang.JInteger.ParseInt(ss[i++]);
        }

        /**
         * データをシリアライズする
         */
        public override void Serialize(java.io.OutputStream stream)
        {
            // Saves shown_, both dates and new_ in that order, which Deserialize mirrors; read_ is
            // not saved.
            StreamUtil.WriteBoolean(stream, shown_);
            StreamUtil.WriteLong(stream, startDate_);
            StreamUtil.WriteLong(stream, lastDate_);
            StreamUtil.WriteBoolean(stream, new_);
        }

        /**
         * 現在のゲームデータを取り出す
         */
        public override void Deserialize(java.io.InputStream stream)
        {
            shown_ = StreamUtil.ReadBoolean(stream);
            startDate_ = StreamUtil.ReadLong(stream);
            lastDate_ = StreamUtil.ReadLong(stream);
            new_ = StreamUtil.ReadBoolean(stream);
        }

        //---------------------------------

        /**
         * ガチャなど利用可能パターンのみ存在かを返す。
         */
        public bool IsEnable()
        {
            // A lottery with no content rows counts as disabled even without FLAG_DISABLE.
            return !Check(LimitedLotteryData.FLAG_DISABLE) && this.contents_.Length > 0;
        }

        /**
         * バナーDATA
         */
        public class Banner
        {
            /// <summary>
            /// TYPE_ITEM, 3, is treated like TYPE_CAR in Load and NewGame.
            /// </summary>
            public const int TYPE_CAR = 0;
            public const int TYPE_IMAGE = 1;
            public const int TYPE_FUKIDASHI = 2;
            public const int TYPE_ITEM = 3;

            /** 種類 0=車 1=画像直接 2=吹き出し */
            public int type_;
            /** 内容 車ならid */
            public object contents_;
            /** ベースになるキャラクター */
            public int chara_;
            public int x_;
            public int y_;
            public int scale_;
        }
    }
}
