using bririlin.unity.m3d4.util3d;

namespace game.map
{
    /// <summary>
    /// 直線コースノード: the stretch of road between two corners, with its inside and outside
    /// edges, width, direction (one of 8 octants), normal and length.
    /// </summary>
    public class StraightNode : CourseNode
    {
        public Vector3D[] inside_;
        public Vector3D[] outside_;
        public int width_;
        public int rotate_;
        public Vector3D normal_;
        public int length_;

        public StraightNode(Map map)
            : base(map)
        {
            // Map.cs sets the normal in place, so it exists from the start.
            normal_ = new Vector3D();
        }

        public override int GetNodeType()
        {
            return TYPE_STRAIGHT;
        }
    }
}
