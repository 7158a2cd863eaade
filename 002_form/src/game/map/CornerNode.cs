/*
 * Describes a corner piece of the course: a CourseNode tagged TYPE_CORNER whose angles, clipping,
 * line counts and best-circle values are set from outside. CheckReverse joins the corner's own
 * turn sign with the map's reverse-course flag, so it reads the Map given to the constructor.
 */
using bririlin.unity.m3d4.util3d;

namespace game.map
{
    /// <summary>
    /// コーナーコースノード
    /// </summary>
    public class CornerNode : CourseNode
    {
        public int inAngle_;
        public int outAngle_;

        //透視変換用クリッピング
        public Vector3D clipVec_;
        public int rotate_;

        public Vector3D innerPoint_;
        public Vector3D outerPoint_;

        public int inLine_;

        public int clipLine_; //!< コーナーで使うクリップ用の直線ライン数
        public int outLine_; //!< コーナーの終わり消失点へまっすぐ伸びる部分のライン数

        public float bestCircleX_;
        public float bestCircleY_;
        public float bestCircleRad_;

        public int roadType_; //ロードの種類　0・・・緩、1・・・普通、2・・・きつい
        
        //----------------------------------------------
        // メソッド
        //----------------------------------------------
        public CornerNode(Map map)
            : base(map)
        {
            innerPoint_ = new Vector3D();
            outerPoint_ = new Vector3D();

            // 0x55 is 85 lines for both the approach and exit stretches, while clipLine_ starts at
            // 10.
            inLine_ = 0x55;
            clipLine_ = 10;
            outLine_ = 0x55;

            // -1 lies outside the 0 to 2 range noted on the field.
            roadType_ = -1;
        }
        public override int GetNodeType()
        {
            return TYPE_CORNER;
        }

        /// <summary>
        /// カーブ＆マップ境界を考慮したカーブ方向(リバース対応)
        /// </summary>
        public bool CheckReverse()
        {
            // Example: rotate_ = -1 gives true, and a reversed course flips it to false; rotate_
            // of 0 or 1 gives false unless the course is reversed.
            bool ret = (rotate_ < 0);
            if (map_.CheckReverseCourse())
            {
                ret = !ret;
            }
            return ret;
        }
    }
}
