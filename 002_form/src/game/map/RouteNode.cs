namespace game.map
{
    /// <summary>
    /// 経路探索のノード: one map cell of a RouteMap. cost_ is the cost from the start, hcost_ the
    /// cost plus the estimate to the goal, fromX_/fromY_ the cell it was reached from, and flag_
    /// the search bits (1 reached, 2 queued, 4 goal, 8 on the route).
    /// </summary>
    public class RouteNode
    {
        public int x_;
        public int y_;
        public int cost_;
        public int hcost_;
        public int flag_;
        public int fromX_;
        public int fromY_;

        public RouteNode(int x, int y)
        {
            x_ = x;
            y_ = y;
            fromX_ = -1;
            fromY_ = -1;
        }
    }
}
