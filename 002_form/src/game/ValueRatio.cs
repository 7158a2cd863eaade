/*
 * Converts a level value into a ratio by calling Graph.Easing with nine steps, starting at value -
 * 1; Item and Car set their own max, step and offset, and Parts keep the defaults 100, 10 and 0.
 */
namespace game {
    using bririlin.unity.graph;

    public class ValueRatio {
        public enum Type {
            Item, Parts, Car
        }

        public static int GetRatio(Type type, int value, bool lottery = false) {
            var max = 100;
            var step = 10;
            var offs = 0;

            if (type == Type.Item) {
                max = 1000;
                step = 10;
                offs = 40;
            }

            if (type == Type.Car) {
                max = 100;
                step = 5;
                offs = 0;
            }

            return Graph.Easing(max, step, 9, value - 1, offs);
        }
    }
}
