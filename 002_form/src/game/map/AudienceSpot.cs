namespace game.map {
    // 観客の立ち位置: one place of an AudienceChip where a cheering spectator stands, with the
    // speech bubble it shows (fukiId_, -1 for none) and the bubble's frame.
    public class AudienceSpot {
        public AudienceChip Parent;

        public int x_;
        public int y_;
        // 地面からの高さ
        public int h_;

        public int fukiId_ = -1;
        public int fukiFrame_;

        public AudienceSpot(AudienceChip parent, int x, int y) {
            this.Parent = parent;
            this.x_ = x;
            this.y_ = y;
        }
    }
}
