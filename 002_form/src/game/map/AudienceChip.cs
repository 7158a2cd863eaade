
/*
 * Places an audience marker on one map cell of a map chip so it can be stored in a BSP structure.
 * The constructor reads the chip model to choose stand or single-spot behaviour, the level range,
 * the viewing direction and the cell-center position, and builds one or two AudienceSpot objects
 * offset from that center. GetBspRect and the key accessors let the BSP container locate and track
 * the chip.
 */
namespace game.map {
    using data;

    using dalviren;
    using dalviren.bsp;

    using main;

    // 観客チップ
    public class AudienceChip : IBspObject {
        public static readonly int[][] STAND_SPOTS = {
            new[] {
                0, 0, 0, 0
            },
            new[] {
                0, 1, 1, 0
            },
            new[] {
                0, 1, 0, 1
            },
            new[] {
                1, 1, 1, 1
            },
            new[] {
                1, 1, 1, 1
            },
            new[] {
                1, 2, 1, 2
            },
            new[] {
                2, 1, 2, 1
            },
            new[] {
                2, 2, 2, 2
            },
            new[] {
                2, 2, 2, 2
            },
            new[] {
                2, 3, 2, 3
            },
            new[] {
                3, 2, 3, 2
            },
        };

        // 設置しているマップチップ
        private MapChip Chip;

        public int Xi;
        public int Yi;

        // 観客のレベル
        public int Level;

        // 視線の方向
        public int SightLine;

        public int X;
        public int Y;

        public bool IsStand;

        public bool IsChild;
        public AudienceChip Child;

        public AudienceSpot[] Spots;

        // 表示する歓声のレベルの上下限
        public int LevelMin;
        public int LevelMax;

        // 表示の優先順位
        public int Priority;

        private BspKey bspKey_;

        public AudienceChip(MapChip mc, int xi, int yi, int level) {
            var app = AppData.GetInstance();

            var model = mc.GetModel();

            this.Chip = mc;

            this.Xi = xi;
            this.Yi = yi;
            this.Level = level;

            // Stand models cover levels 1 to 5 and get two spots; other models use only their own
            // level and one spot.
            this.IsStand = model.Check(0x20000000);
            if (this.IsStand) {
                this.LevelMin = 1;
                this.LevelMax = 5;
            } else {
                this.LevelMin = this.Level;
                this.LevelMax = this.Level;
            }

            this.Priority = 100;

            var xy = app.GetCellCenter(xi, yi);
            this.X = xy[0];
            this.Y = xy[1];
            this.SightLine = model.GetSightLine(mc.GetFrame());

            // True when this cell is not the map chip's origin cell, meaning the chip spans more
            // than one cell.
            this.IsChild = mc.GetXi() != this.Xi || mc.GetYi() != this.Yi;

            var n = 1;
            if (this.IsStand) {
                n = 2;
            }

            this.Spots = new AudienceSpot[n];
            for (var i = 0; i < this.Spots.Length; i++) {
                this.Spots[i] = new AudienceSpot(this, this.X, this.Y);
                if (this.IsStand) {
                    // The sign f flips the horizontal offsets when the model's height count is
                    // above 1. With f = 1, spot 0 sits at x - 4 and spot 1 at x + 16, y - 10, h +
                    // 10.
                    var f = model.GetHeightNum() > 1 ? -1 : 1;
                    this.Spots[i].x_ += -4 * f;
                    if (i == 1) {
                        this.Spots[i].x_ += 20 * f;
                        this.Spots[i].y_ -= 10;
                        this.Spots[i].h_ += 10;
                    }
                }
            }
        }

        public MapChip GetChip() {
            return this.Chip;
        }

        public ChipModel GetModel() {
            return this.GetChip().GetModel();
        }

        public void SetBspKey(BspKey key) {
            this.bspKey_ = key;
        }

        public BspKey GetBspKey() {
            return this.bspKey_;
        }

        // The cell the chip stands on: 60 by 30 pixels around its center (AppData.GetCellCenter).
        public bool GetBspRect(out UnityEngine.Rect rect) {
            rect = new UnityEngine.Rect(this.X - 30, this.Y - 15, 60, 30);
            return true;
        }
    }
}
