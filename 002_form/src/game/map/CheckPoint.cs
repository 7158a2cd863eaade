/*
 * Holds one checkpoint's data in public fields that the empty constructor leaves unset, so callers
 * fill them in; IsCorner looks only at arcPos_.
 */
using bririlin.unity.m3d4.util3d;

namespace game.map
{
    /// <summary>
    /// チェックポイント
    /// </summary>
    public class CheckPoint
    {
        public Vector3D arcPos_;
        public Vector3D arcVec1_;
        public Vector3D arcVec2_;
        public float arcAngle_;
        public Vector3D arcNormal1_;
        public Vector3D arcNormal2_;

        public float dist_;
        public float untilDist_;

        public Vector3D targetPos_;
        public Vector3D targetVec_;

        public int rotate_;	//!< 回転方向(右:1,左:-1)

        public int section_;	//!< どのセクションに属するか

        public CheckPoint()
        {
        }

        // ---------------------------------
        // 判定
        // ---------------------------------
        public bool IsCorner()
        {
            // A new checkpoint has arcPos_ null, so it counts as not a corner until an arc
            // position is assigned.
            return (arcPos_ == null) ? false : true;
        }
    }
}
