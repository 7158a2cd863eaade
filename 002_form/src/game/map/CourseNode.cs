/*
 * Base for course pieces: each subclass reports its kind through GetNodeType (CornerNode returns
 * TYPE_CORNER), and every node keeps the Map it was built with.
 */
namespace game.map
{
    /// <summary>
    /// コースノード(どっか直線状の一定の長さ)
    /// </summary>
    public abstract class CourseNode
    {
        //----------------------------------------------
        // メソッド
        //----------------------------------------------
        public abstract int GetNodeType();

        //----------------------------------------------
        // メンバ
        //----------------------------------------------
        public const int TYPE_STRAIGHT = 0;	//!< ストレート
        public const int TYPE_CORNER = 1;	//!< コーナー

        public Map map_;

        public CourseNode(Map map)
        {
            map_ = map;
        }
    }
}
