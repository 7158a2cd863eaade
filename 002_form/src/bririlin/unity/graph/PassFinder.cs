/*
 * Finds a grid route, in the manner of A*, from a start cell to the cheapest reachable cell of a
 * goal set. The map comes from Init: a negative cell is impassable and any other value scales the
 * step cost. Every Search overload reduces to a list of goal cells. Per-cell PassNode records live
 * in route_ and are reused between searches, while open nodes wait in a 256-slot ring buffer kept
 * sorted by estimated total cost. The route is read back through From links from the best goal
 * node.
 */
using System;
using System.Collections.Generic;

using bririlin.unity.type;

namespace bririlin.unity.graph {
  public class PassFinder {
    private int[][] graph_;
    private int routeQueueIndex_;
    private int routeQueueSize_;
    private const int ONE_STEP_COST = 10;

    // 作業用
    PassNode[][] route_;
    /// <summary>
    /// Ring buffer of open nodes, read from routeQueueIndex_ for routeQueueSize_ entries in
    /// ascending Hcost order.
    /// </summary>
    PassNode[] routeQueue_ = new PassNode[256];

    public PassFinder() {
    }

    public void Init(int[][] map) {
      graph_ = map;
    }

    public Location[] Search(int xi1, int yi1, int xi2, int yi2, int priorityDir = -1)
    {
      return Search(xi1, yi1, new Rect(xi2, yi2, 1, 1), priorityDir);
    }

    public Location[] Search(Location start, Location goal, int priorityDir = -1)
    {
      return Search(start.Xi, start.Yi, new Rect(goal.Xi, goal.Yi, 1, 1), priorityDir);
    }

    public Location[] Search(
      int xi, int yi, Rect goal, int priorityDir = -1)
    {
      Location start = new Location(xi, yi, 0);
      return Search(start, goal, priorityDir);
    }

    /// <summary>
    /// Every cell of the rectangle becomes a goal. Each must lie inside the map, because goals
    /// index route_ directly.
    /// </summary>
    public Location[] Search(
      Location start, Rect goal, int priorityDir = -1) {
      List<Location> goals = new List<Location>();
      for (int yi = 0; yi < goal.Height; ++yi) {
        for (int xi = 0; xi < goal.Width; ++xi) {
          goals.Add(new Location(goal.X + xi, goal.Y + yi, 0));
        }
      }
      return Search(start, goals, priorityDir);
    }

    public Location[] Search(
      Location start, List<Location> goals, int priorityDir = -1)
    {
      if (graph_ == null) {
        throw new Exception("グラフが設定されていません");
      }

      int xSize = graph_[0].Length;
      int ySize = graph_.Length;

      // 配列の取得（毎回 new しないのはパフォーマンス最重視のため）
      if (route_ == null || route_.Length < ySize || route_[0].Length < xSize) {
        // Rebuilt only when smaller than the map. A larger grid is reused, and only its top-left
        // ySize × xSize part is reset below.
        route_ = new PassNode[ySize][];
        for (int ii = 0; ii < route_.Length; ++ii) {
          route_[ii] = new PassNode[xSize];
          for (int jj = 0; jj < route_[ii].Length; ++jj) {
            route_[ii][jj] = new PassNode(jj, ii);
          }
        }
      }

      // 群の初期化
      for (int ey = 0; ey < ySize; ++ey) {
        for (int ex = 0; ex < xSize; ++ex) {
          PassNode pn = route_[ey][ex];
          pn.From = null;
          pn.Cost = Int32.MaxValue;
          pn.Hcost = Int32.MaxValue;
          pn.Flag = 0;
          pn.Dist = 0;
        }
      }

      foreach (Location ll in goals) {
        route_[ll.Yi][ll.Xi].Flag |= PassNode.FLAG_GOAL;
      }

      // スタート地点のスタンバイ
      route_[start.Yi][start.Xi].Cost = 0;
      // Cost is the path cost g from the start, and Hcost holds g plus the distance estimate. Both
      // start at 0 here, so the start is taken first.
      route_[start.Yi][start.Xi].Hcost = 0;
      routeQueueIndex_ = 0;
      routeQueue_[routeQueueIndex_] = route_[start.Yi][start.Xi];
      routeQueueSize_ = 1;

      PassNode nearGoalNode = null;

      // 経路探索
      while (routeQueueSize_ > 0) {
        // １ループで routeQueueSize_ 件の評価を行って、それ以外は後回し
        for (int count = routeQueueSize_, step = 0; step < count; ++step) {
          // The count is fixed at the start of a pass, but each step dequeues whatever is now at
          // the front, including nodes inserted ahead of it during the pass.
          PassNode ln = routeQueue_[routeQueueIndex_];
          routeQueueIndex_ = (routeQueueIndex_ + 1) % routeQueue_.Length;
          --routeQueueSize_;

          ln.Flag &= ~PassNode.FLAG_QUEUE;
          ln.Flag |= PassNode.FLAG_FIX;

          if (ln.Cost == Int32.MaxValue) {
            break;
          }
          // Among the goal cells dequeued, the one with the least path cost is kept. Once one is
          // known, a node whose Hcost is not below that goal's Hcost is not expanded, which lets
          // the queue drain and ends the search.
          if (ln.IsGoal) {
            if (nearGoalNode == null || ln.Cost < nearGoalNode.Cost) {
              nearGoalNode = ln;
            }
          }
          if (nearGoalNode != null && nearGoalNode.Hcost <= ln.Hcost) {
            continue;
          }

          // 周囲を見る
          for (int deg = 0; deg < Dir.END; ++deg) {
            int nxi = ln.Xi + Dir.CELL_OFFSET[deg][0];
            int nyi = ln.Yi + Dir.CELL_OFFSET[deg][1];

            // 配列範囲チェック
            if (nyi < 0 || ySize <= nyi || nxi < 0 || xSize <= nxi) {
              continue;
            }

            // マップ上が通行可能かチェック
            int nodeCost = graph_[nyi][nxi];
            if (nodeCost < 0) {
              continue;
            }
            // The cell value is multiplied by ONE_STEP_COST here and again below, with the turn
            // penalty added in between. A cell of 1 entered straight costs (10 + 0)·10 = 100, and
            // after a turn (10 + 1)·10 = 110.
            nodeCost *= ONE_STEP_COST;

            PassNode node = route_[nyi][nxi];

            // 方向転換にはコストを加算する
            if (ln.From != null) {
              // A move whose offset differs from the move into ln counts as a turn.
              if (nxi - ln.Xi != ln.Xi - ln.From.Xi || nyi - ln.Yi != ln.Yi - ln.From.Yi) {
                nodeCost += 1;
              }
            } else {
              // Only first moves out of the start are affected. For these, a move other than
              // priorityDir costs 2 extra when deg has the same parity as priorityDir and 1
              // otherwise, so priorityDir 0 gives deg 2 a penalty of 2 and deg 1 a penalty of 1.
              if (priorityDir != -1 && deg != priorityDir) {
                if (deg % 2 == priorityDir % 2) {
                  nodeCost += 2;
                } else {
                  nodeCost += 1;
                }
              }
            }

            nodeCost *= ONE_STEP_COST;

            int nCost = ln.Cost + nodeCost;
            int nHcost = 0;

            //ゴールまでコストの計算
            int dis = Int32.MaxValue;
            // The estimate is the Manhattan distance to the nearest goal times ONE_STEP_COST, so a
            // cell 3 away gets 30.
            foreach (Location ll in goals) {
              int dis2 = Math.Abs(nxi - ll.Xi) + Math.Abs(nyi - ll.Yi);
              if (dis2 < dis) {
                dis = dis2;
              }
            }
            nHcost = dis * ONE_STEP_COST;

            // コスト比較（より少ないコストで辿り着けるか）
            if (nCost + nHcost <= node.Hcost) {
              // ノードを更新する
              node.From = ln;
              // The node is updated when g plus the estimate does not exceed its stored Hcost.
              // This can queue again a node already taken off, since only the queue flag is
              // checked.
              node.Cost = nCost;
              node.Hcost = nCost + nHcost;
              node.Dist = (short)(ln.Dist + 1);

              // 初めてのノードなら追加して、毎回ソートする
              if (!node.IsQueue) {
                // Insertion sort from the back: larger entries shift one slot toward the tail, and
                // the node lands after the last entry whose Hcost is not above its own, so ties
                // keep arrival order.
                int ii  = routeQueueSize_ - 1;
                for (; ii >= 0; --ii) {
                  PassNode targetNode =
                    routeQueue_[(routeQueueIndex_ + ii) % routeQueue_.Length];
                  if (node.Hcost >= targetNode.Hcost) {
                    break;
                  }
                  routeQueue_[(routeQueueIndex_ + ii + 1) % routeQueue_.Length] = targetNode;
                }
                routeQueue_[(routeQueueIndex_ + ii + 1) % routeQueue_.Length] = node;
                ++routeQueueSize_;

                node.Flag |= PassNode.FLAG_QUEUE;
              }
              // キューにあるノードは並べ替える
              else {
                // A queued node whose Hcost dropped moves forward. ii is the first slot whose
                // Hcost is not below it and jj is its current slot. Entries ii..jj-1 shift back by
                // one, and the node takes slot ii.
                int ii = 0;
                // 挿入位置を探す
                for (; ii < routeQueueSize_; ++ii) {
                  PassNode targetNode = routeQueue_[(routeQueueIndex_ + ii) % routeQueue_.Length];
                  if (node.Hcost <= targetNode.Hcost) {
                    break;
                  }
                }

                int jj = ii;
                for (; jj < routeQueueSize_; ++jj) {
                  PassNode targetNode = routeQueue_[(routeQueueIndex_ + jj) % routeQueue_.Length];
                  if (node == targetNode) {
                    break;
                  }
                }
                for (int kk = jj - 1; kk >= ii; --kk) {
                  routeQueue_[(routeQueueIndex_ + kk + 1) % routeQueue_.Length] =
                    routeQueue_[(routeQueueIndex_ + kk) % routeQueue_.Length];
                }
                routeQueue_[(routeQueueIndex_ + ii) % routeQueue_.Length] = node;
              }
            }
          }
        }
      }

      if (nearGoalNode == null) {
        return null;
      }

      List<Location> locs = new List<Location>();

      // ゴールから逆向きに経路を作成
      if (nearGoalNode != null) {
        // Following From links from the goal and inserting at the front yields the route from
        // start to goal, both ends included; null above means no goal was reached.
        for (; nearGoalNode != null; nearGoalNode = nearGoalNode.From) {
          locs.Insert(0, new Location(nearGoalNode.Xi, nearGoalNode.Yi, 0));
        }
      }
      return locs.ToArray();
    }
  }

  /// <summary>
  /// Per-cell search state: Cost is path cost from the start, Hcost is that cost plus the estimate,
  /// Dist is the step count, From is the previous node, and flag_ is a bit set of the FLAG_ values.
  /// </summary>
  class PassNode {
    public int Cost;
    public int Hcost;
    public short Xi;
    public short Yi;
    public short Dist;
    public PassNode From;
    sbyte flag_;

    PassNode() {
    }

    public PassNode(int xi, int yi) {
      Cost = Int32.MaxValue;
      Hcost = Int32.MaxValue;
      Xi = (short)xi;
      Yi = (short)yi;
      Dist = 0;
      From = null;
      flag_ = 0x0;
    }

    internal const sbyte FLAG_FIX = 0x1;
    internal const sbyte FLAG_QUEUE = 0x2;
    internal const sbyte FLAG_GOAL = 0x4;
    internal const sbyte FLAG_GOAL_GROUP = 0x8;

    internal sbyte Flag {
      get { return flag_; }
      set { flag_ = value; }
    }

    public bool IsFix {
      get { return (flag_ & FLAG_FIX) != 0; }
    }

    public bool IsGoal {
      get { return (flag_ & FLAG_GOAL) != 0; }
    }

    public bool IsGoalGroup {
      get { return (flag_ & FLAG_GOAL_GROUP) != 0; }
    }

    internal bool IsQueue {
      get { return (flag_ & FLAG_QUEUE) != 0; }
    }

    /// <summary>
    /// Field-wise copy; From refers to the same node and is not cloned.
    /// </summary>
    public PassNode Clone() {
      PassNode pn = new PassNode();
      pn.Cost = Cost;
      pn.Hcost = Hcost;
      pn.Xi = Xi;
      pn.Yi = Yi;
      pn.Dist = Dist;
      pn.From = From;
      pn.Flag = flag_;
      return pn;
    }
  }
}
