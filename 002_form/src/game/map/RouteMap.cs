namespace game.map
{
    /// <summary>
    /// 経路探索の結果: one RouteNode per map cell, Route[y][x]. NROUTE_DFS and NROUTE_DIJKSTRA
    /// name the two searches; they index MapChipF.neighborRouteCost_.
    /// </summary>
    public class RouteMap
    {
        public readonly int NROUTE_DFS = 0;
        public readonly int NROUTE_DIJKSTRA = 1;

        public RouteNode[][] Route;
        public bool IsCar;

        public RouteMap(int width, int height, bool isCar)
        {
            // The nodes themselves are made by Map on the first search.
            Route = new RouteNode[height][];
            for (int j = 0; j < height; ++j)
            {
                Route[j] = new RouteNode[width];
            }
            IsCar = isCar;
        }
    }
}
