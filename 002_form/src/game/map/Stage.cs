using System;
using System.Collections.Generic;
using java.io;
using bririlin.unity.util;

namespace game.map
{
    /// <summary>
    /// 分岐コース: one course variant of a map (.mab), read by Map after the shared part. It
    /// holds the road kinds it overrides (-1 keeps the map's), the inside and outside course
    /// lines, the walls with their normals, and the chips it places over the map.
    /// </summary>
    public class Stage
    {
        /// <summary>
        /// A cell of the stage: layers_ holds model id and frame in pairs, bottom first.
        /// </summary>
        public class Chip
        {
            public int xi_;
            public int yi_;
            public int[] layers_;
        }

        public int[] roads_ = new int[3];
        public int[][][] courseLines_;
        public int[][][] wallLines_;
        public float[][][] wallNorms_;
        public List<Chip> chipList_ = new List<Chip>();

        /// <summary>
        /// Layout: 3 road bytes; inside and outside course lines (short count, then int x, int y
        /// per point); a byte count of wall groups, each a short count of walls of four ints
        /// (x1, y1, x2, y2); a short count of chips, each short xi, short yi, byte depth and per
        /// layer a short model id and an unsigned byte frame.
        /// </summary>
        public void Load(InputStream stream)
        {
            for (int i = 0; i < roads_.Length; ++i) {
                roads_[i] = StreamUtil.ReadByte(stream);
            }

            courseLines_ = new int[2][][];
            for (int i = 0; i < courseLines_.Length; ++i) {
                courseLines_[i] = new int[StreamUtil.ReadShort(stream)][];
                for (int j = 0; j < courseLines_[i].Length; ++j) {
                    courseLines_[i][j] = new int[] { StreamUtil.ReadInt(stream), StreamUtil.ReadInt(stream) };
                }
            }

            wallLines_ = new int[StreamUtil.ReadByte(stream)][][];
            wallNorms_ = new float[wallLines_.Length][][];
            for (int i = 0; i < wallLines_.Length; ++i) {
                wallLines_[i] = new int[StreamUtil.ReadShort(stream)][];
                wallNorms_[i] = new float[wallLines_[i].Length][];
                for (int j = 0; j < wallLines_[i].Length; ++j) {
                    int[] w = wallLines_[i][j] = new int[4];
                    for (int k = 0; k < w.Length; ++k) {
                        w[k] = StreamUtil.ReadInt(stream);
                    }
                    // The normal is the wall's direction turned a quarter, of length 1.
                    float nx = w[3] - w[1];
                    float ny = -(w[2] - w[0]);
                    float len = (float)Math.Sqrt(nx * nx + ny * ny);
                    if (len > 0f) {
                        nx /= len;
                        ny /= len;
                    }
                    wallNorms_[i][j] = new float[] { nx, ny };
                }
            }

            int chips = StreamUtil.ReadShort(stream);
            for (int i = 0; i < chips; ++i) {
                Chip chip = new Chip();
                chip.xi_ = StreamUtil.ReadShort(stream);
                chip.yi_ = StreamUtil.ReadShort(stream);
                int depth = StreamUtil.ReadByte(stream);
                chip.layers_ = new int[depth * 2];
                for (int k = 0; k < depth; ++k) {
                    chip.layers_[k * 2] = StreamUtil.ReadShort(stream);
                    chip.layers_[k * 2 + 1] = StreamUtil.ReadUnsignedByte(stream);
                }
                chipList_.Add(chip);
            }
        }
    }
}
