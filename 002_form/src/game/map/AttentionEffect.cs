/*
 * Plain data holder for an effect with position X, Y, H and velocity Vx, Vy, Vh; the constructor
 * sets these, with velocity optional, and starts Frame at 0, Points at 1 and Size at 0.
 */
namespace game.map {
    public class AttentionEffect {
        public static readonly int[] SIZE_SCALE = {80, 90, 100, 120, 140};
        public float X;
        public float Y;
        public float H;
        public float Vx;
        public float Vy;
        public float Vh;

        public int Frame;

        public Human Car;

        public int Mode;

        public float X1;
        public float Y1;
        public float X2;
        public float Y2;
        public float X3;
        public float Y3;

        public int BFrame;
        public int BLength;
        public int Points;
        public int Size;

        public AttentionEffect(
            float x, float y, float h, float vx = 0, float vy = 0, float vh = 0) {
            this.X = x;
            this.Y = y;
            this.H = h;
            this.Vx = vx;
            this.Vy = vy;
            this.Vh = vh;

            this.Frame = 0;
            this.Points = 1;
            this.Size = 0;
        }
    }
}
