/*
 * Helpers on the shared game state for several jobs: drawing map chips with corner colours taken
 * from a light map, ordering game objects by their depth key, drawing numbers from sprite frames,
 * and keeping humans registered in several lists at once. The rest covers rectangle union and
 * clipping, weighted random choice, keeping vehicle images loaded only while in use, finding the
 * opaque bounds of course charts, drawing segmented meters and starting a car's development.
 * Several methods write their result into a shared buffer and return it, so the caller must copy
 * it before calling again. LoadChartMapInfo must run before LoadChart, which reads and fills the
 * table it builds.
 */
using form;
using java.lang;
using java.util;
using bririlin.common.cfg;
using bririlin.unity.io;
using bririlin.unity.m3d4;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.math;
using bririlin.unity.ui;
using bririlin.unity.util;
using main;
using System;
using System.Collections.Generic;
using UnityEngine;
using Graphics = bririlin.unity.ui.Graphics;

namespace main
{
    public partial class AppData : SaveRecorder
    {
        /// <summary>
        /// With no chip this draws the plain sprite frame. A layer of -1 draws each layer in turn
        /// by recursing with that layer index.
        /// </summary>
        public void DrawMapChip(Graphics g, int x, int y, game.map.MapChip mc, Seb seb, Image[] imgs, int frame, int layer = -1)
        {
            if (mc == null)
            {
                seb.DrawFrame(g, x, y, imgs, frame, layer);
                return;
            }
            if (layer == -1)
            {
                for (int a = 0; a < seb.GetLayersNum(); a++)
                {
                    DrawMapChip(g, x, y, mc, seb, imgs, frame, a);
                }
                return;
            }
            // The sprite record holds: [1] the image index (negative means nothing to draw),
            // [2]/[3] the texture origin, [4]/[5] the size, [6]/[7] the draw offset, and [8]/[9]
            // the horizontal and vertical flip flags.
            int[] b = seb.GetSprite(frame, layer);
            if (b[1] < 0)
            {
                return;
            }
            // The race map's light map is used when one exists; otherwise the factory map's light
            // map is used.
            Color[][] c = null;
            if (mapRace_ != null)
            {
                c = mapRace_.lightMap_;
            }
            else
            {
                c = mapFactory_.lightMap_;
            }
            // Vertices use a stride of three, and only the x and y slots are written. Corners go
            // top-left, top-right, bottom-right, bottom-left, which is the order the texture
            // coordinates and colours below follow.
            float[] d = DrawMapChip_vertices;
            d[0] = x + b[6];
            d[1] = y + b[7];
            d[3] = x + b[6] + b[4];
            d[4] = y + b[7];
            d[6] = x + b[6] + b[4];
            d[7] = y + b[7] + b[5];
            d[9] = x + b[6];
            d[10] = y + b[7] + b[5];
            float[] e = DrawMapChip_texCoords;
            // A set flip flag swaps the left and right u values, so the image is mirrored without
            // changing the vertex order.
            if (b[8] == 0)
            {
                e[0] = b[2];
                e[2] = b[2] + b[4];
                e[4] = b[2] + b[4];
                e[6] = b[2];
            }
            else
            {
                e[0] = b[2] + b[4];
                e[2] = b[2];
                e[4] = b[2];
                e[6] = b[2] + b[4];
            }
            if (b[9] == 0)
            {
                e[1] = b[3];
                e[3] = b[3];
                e[5] = b[3] + b[5];
                e[7] = b[3] + b[5];
            }
            else
            {
                e[1] = b[3] + b[5];
                e[3] = b[3] + b[5];
                e[5] = b[3];
                e[7] = b[3];
            }
            int[] f = DrawMapChip_colors;
            int[] h = DrawMapChip_indicies;
            int[][] i = DrawMapChip_chips;
            // Each corner starts with the chip's own light cell. Only when that cell's red channel
            // is above zero is the neighbour at offset DrawMapChip_chips[j] used, and only if it
            // lies inside the grid. For example, a chip at x 5, y 3 with offset (1,0) reads
            // c[3][6].
            for (int j = 0; j < f.Length; j++)
            {
                Color k = c[mc.GetYi()][mc.GetXi()];
                if (k.r > 0f)
                {
                    int l = mc.GetXi() + i[j][0];
                    int m = mc.GetYi() + i[j][1];
                    if (0 <= m && m < c.Length && 0 <= l && l < c[m].Length)
                    {
                        k = c[m][l];
                    }
                }
                f[j] = Graphics.ColorToArgb(k);
            }
            // All four arrays are shared scratch buffers that the next call overwrites.
            g.DrawPolygons(imgs[b[1]], d, e, f, h, null);
        }
        /// <summary>
        /// Sorts the first gameObjectSize_[zlist] entries by ascending key [2] with a bubble pass,
        /// leaving entries past that count untouched. Swaps happen only on a strictly smaller key,
        /// so equal keys keep their order: keys 5,2,2 become 2,2,5 with the two 2s not reordered.
        /// </summary>
        public void Zsort(int zlist)
        {
            if (gameObjectSize_[zlist] <= 0)
            {
                return;
            }
            int[][] a = gameObjects_[zlist];
            int b = gameObjectSize_[zlist];
            for (int c = 0; c < b - 1; c++)
            {
                for (int d = b - 1; d > c; d--)
                {
                    if (a[d][2] < a[d - 1][2])
                    {
                        int[] e = a[d];
                        a[d] = a[d - 1];
                        a[d - 1] = e;
                    }
                }
            }
        }
        /// <summary>
        /// Sorts a[i..j] inclusive by key [2]. Recursion ends at a single element or when Pivot
        /// reports that all keys in the range are equal.
        /// </summary>
        private void QuickSort(int[][] a, int i, int j)
        {
            if (i == j)
            {
                return;
            }
            int b = Pivot(a, i, j);
            if (b != -1)
            {
                int c = Partition(a, i, j, a[b][2]);
                QuickSort(a, i, c - 1);
                QuickSort(a, c, j);
            }
        }
        /// <summary>
        /// Scans from i+1 for the first key that differs from a[i][2] and returns whichever of the
        /// two holds the larger key. Keys 3,3,7 give index 2, so the pivot value is 7; keys that
        /// are all equal give -1.
        /// </summary>
        private int Pivot(int[][] a, int i, int j)
        {
            int b = i + 1;
            while (b <= j && a[i][2] == a[b][2])
            {
                b++;
            }
            if (b > j)
            {
                return -1;
            }
            if (a[i][2] >= a[b][2])
            {
                return i;
            }
            return b;
        }
        /// <summary>
        /// Moves keys below x to the left and keys at or above x to the right, then returns the
        /// first index of the right part. Because x is the larger of two distinct keys, both parts
        /// are non-empty. For keys 3,3,7 with x 7 this returns 2, splitting into [0..1] and [2..2].
        /// </summary>
        private int Partition(int[][] a, int i, int j, int x)
        {
            int b = i;
            int c = j;
            while (b <= c)
            {
                while (b <= j && a[b][2] < x)
                {
                    b++;
                }
                while (c >= i && a[c][2] >= x)
                {
                    c--;
                }
                if (b > c)
                {
                    break;
                }
                int[] d = a[b];
                a[b] = a[c];
                a[c] = d;

                b++;
                c--;
            }
            return b;
        }
        /// <summary>
        /// Returns the argument unchanged, including null.
        /// </summary>
        public data.ChipModel ConvertRotateModel(data.ChipModel model)
        {
            if (model == null)
            {
                return null;
            }
            return model;
        }
        /// <summary>
        /// Clips rectangle 2 to rectangle 1, and width or height drop to zero when they do not
        /// overlap. For example, r1 (0,0,10,10) and r2 (8,-2,5,5) give right min(13,10)=10, bottom
        /// min(3,10)=3 and origin (8,0), so the result is (8,0,2,3). The result is the shared
        /// getContainRect_tmp buffer.
        /// </summary>
        public int[] GetContainRect(int x1, int y1, int w1, int h1, int x2, int y2, int w2, int h2)
        {
            int num = x2 + w2;
            if (num > x1 + w1)
            {
                num = x1 + w1;
            }
            int num2 = y2 + h2;
            if (num2 > y1 + h1)
            {
                num2 = y1 + h1;
            }
            if (x2 < x1)
            {
                x2 = x1;
            }
            if (y2 < y1)
            {
                y2 = y1;
            }
            w2 = num - x2;
            h2 = num2 - y2;
            if (w2 < 0)
            {
                w2 = 0;
            }
            if (h2 < 0)
            {
                h2 = 0;
            }
            getContainRect_tmp[0] = x2;
            getContainRect_tmp[1] = y2;
            getContainRect_tmp[2] = w2;
            getContainRect_tmp[3] = h2;
            return getContainRect_tmp;
        }
        public int GetQualityLevel()
        {
            // The quality level lives in save slot 9.
            return save_.ints[9];
        }
        public void DrawNumImage(Graphics g, int seb, long value, float x, float y, int padding = 0, int anchor = 0)
        {
            DrawNumImage(g, seb, string.Empty, value, string.Empty, x, y, padding, anchor);
        }
        /// <summary>
        /// The cell width c and height d come from frame 0 of the sprite. Digits are drawn as
        /// frames 0 to 9. Header and footer characters use frame (char - 48), and a space draws
        /// nothing but still advances one cell.
        /// </summary>
        public void DrawNumImage(Graphics g, int seb, string header, long value, string footer, float x, float y, float padding = 0f, int anchor = 0)
        {
            Matrix a = g.GetLocalMatrix(null);
            int[] b = resCom_.seb[seb].GetSprite(0, 0);
            float c = b[4];
            float d = b[5];
            bool e = value < 0;
            if (value < 0)
            {
                value *= -1;
            }
            long f = 1;
            long h = 1;
            long i = value;
            // Counts the digits f and the top place value h. For 305, i goes 305 to 30 to 3, so f
            // = 3 and h = 100.
            while (i / 10 > 0)
            {
                i /= 10;
                h *= 10;
                f += 1;
            }
            long j = f + StringEx.Length(header) + StringEx.Length(footer);
            if (e)
            {
                j += 1;
            }
            // Width equals cells times (c + padding) minus one padding, and the 0.1 guards
            // truncation against float error. Three cells with c 8 and padding 1 give 26.
            j = (long)(j * (c + padding) - padding + 0.1f);
            float k = x;
            float l = y;
            x = y = 0f;
            // Anchor bit 2 centres and bit 4 right-aligns horizontally; bit 32 centres and bit 64
            // bottom-aligns vertically. Horizontal centring uses long integer division.
            if ((anchor & 2) != 0)
            {
                x = -(j / 2);
            }
            else if ((anchor & 4) != 0)
            {
                x = -j;
            }
            if ((anchor & 32) != 0)
            {
                y = -d / 2f;
            }
            else if ((anchor & 64) != 0)
            {
                y = -d;
            }
            // The caller's origin (k,l) goes to every DrawFrame call, and each glyph's offset goes
            // in through the translate matrix. The push and pop restore the caller's matrix.
            g.PushMatrix(null);
            for (int m = 0; m < StringEx.Length(header); m++)
            {
                char n = StringEx.CharAt(header, m);
                if (n != ' ')
                {
                    g.SetMatrix(Matrix.Translate(x, y));
                    resCom_.seb[seb].DrawFrame(g, k, l, resCom_.img, n - 48, -1);
                }
                x += c + padding;
            }
            if (e)
            {
                // Frame 45 is used for the sign when the sprite has more than 45 frames. Otherwise
                // a text "-" is drawn in black over a white copy shifted one pixel right and down.
                if (45 < resCom_.seb[seb].GetMaxFrame())
                {
                    g.SetMatrix(Matrix.Translate(x, y));
                    resCom_.seb[seb].DrawFrame(g, k, l, resCom_.img, 45, -1);
                }
                else
                {
                    g.SetMatrix(Matrix.Translate(x + 1f, y + 1f));
                    g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
                    g.DrawString("-", k + 1f, l + 1f);
                    g.SetMatrix(Matrix.Translate(x, y));
                    g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
                    g.DrawString("-", k, l);
                }
                x += c + padding;
            }
            i = value;
            // Takes the leading digit and drops it each step. For 305: 305/100=3, then 5/10=0,
            // then 5/1=5.
            for (int o = 0; o < f; o++)
            {
                g.SetMatrix(Matrix.Translate(x, y));
                resCom_.seb[seb].DrawFrame(g, k, l, resCom_.img, (int)(i / h), -1);
                i %= h;
                h /= 10;
                x += c + padding;
            }
            for (int p = 0; p < StringEx.Length(footer); p++)
            {
                char q = StringEx.CharAt(footer, p);
                if (q != ' ')
                {
                    g.SetMatrix(Matrix.Translate(x, y));
                    resCom_.seb[seb].DrawFrame(g, k, l, resCom_.img, q - 48, -1);
                }
                x += c + padding;
            }
            g.PopMatrix();
        }
        public int DrawNumImage(Graphics g, int seb, string value, float x, float y, float padding = 0f, int anchor = 0)
        {
            return DrawNumImage(g, resCom_.seb[seb], value, x, y, padding, anchor);
        }
        /// <summary>
        /// Characters map to frame (char - 48) with the same anchor rules as above. The method
        /// returns the total width, truncated to int.
        /// </summary>
        public int DrawNumImage(Graphics g, Seb seb, string value, float x, float y, float padding = 0f, int anchor = 0)
        {
            g.PushMatrix(null);
            int[] a = seb.GetSprite(0, 0);
            int b = a[4];
            int c = a[5];
            float d = (StringEx.Length(value) * (b + padding)) - padding;
            float e = x;
            float f = y;
            x = y = 0f;
            if ((anchor & 2) != 0)
            {
                x -= d / 2f;
            }
            else if ((anchor & 4) != 0)
            {
                x -= d;
            }
            if ((anchor & 32) != 0)
            {
                y -= c / 2;
            }
            else if ((anchor & 64) != 0)
            {
                y -= c;
            }
            ResourceManager h = seb.GetManager();
            for (int i = 0; i < StringEx.Length(value); i++)
            {
                char j = StringEx.CharAt(value, i);
                if (j != ' ')
                {
                    g.SetMatrix(Matrix.Translate(x, y));
                    seb.DrawFrame(g, e, f, h.img, j - 48, -1);
                }
                x += b + padding;
            }
            g.PopMatrix();
            return (int)d;
        }
        /// <summary>
        /// Registers the new human in allHumans_, in the list for its type and, when the game form
        /// has one, in bspHuman_. RemoveHuman undoes all three.
        /// </summary>
        public game.Human CreateHuman(int type, int charaIndex)
        {
            game.Human human = new game.Human(type, charaIndex);
            allHumans_.AddElement(human);
            humans_[type].AddElement(human);
            if (frmGame_.bspHuman_ != null)
            {
                frmGame_.bspHuman_.Add(human);
            }
            return human;
        }
        /// <summary>
        /// Rebuilds live humans from the saved copies and then empties the list, so a second call
        /// adds nothing.
        /// </summary>
        public void RollbackChindons()
        {
            for (int a = 0; a < keepChindons_.Count; a++)
            {
                game.Human src = keepChindons_[a];
                game.Human src1 = CreateHuman(src.type_, src.characterIndex_);
                src1.Copy(src);
            }
            keepChindons_.Clear();
        }
        /// <summary>
        /// Clears the race focus if it points at this human, unregisters it everywhere and disposes
        /// it. Any exception is swallowed and logged only when Config.PRINT is set, so steps after
        /// the failing one are skipped.
        /// </summary>
        public void RemoveHuman(game.Human human)
        {
            if (human == null)
            {
                return;
            }
            try
            {
                if (frmRace_.focus_ == human)
                {
                    frmRace_.focus_ = null;
                }
                if (frmGame_.bspHuman_ != null)
                {
                    frmGame_.bspHuman_.Remove(human);
                }
                allHumans_.RemoveElement(human);
                humans_[human.type_].RemoveElement(human);
                human.Dispose();
            }
            catch (System.Exception e)
            {
                if (Config.PRINT)
                {
                    Log.Info(e);
                }
            }
        }
        public void RemoveAllHumans(bool isKeepChindons = false)
        {
            // Stores copies, not the live type-4 humans, since those are disposed below. The
            // copies are dropped when the first one has chindonCmEnd_ set. If there are no type-4
            // humans, keepChindons_ keeps its earlier contents.
            if (isKeepChindons)
            {
                List<game.Human> a = new List<game.Human>();
                for (int b = 0; b < humans_[4].Size(); b++)
                {
                    game.Human c = new game.Human();
                    c.Copy((game.Human)humans_[4].ElementAt(b));
                    a.Add(c);
                }
                if (a.Count > 0)
                {
                    keepChindons_ = a;
                    if (keepChindons_[0].chindonCmEnd_)
                    {
                        keepChindons_.Clear();
                    }
                }
            }
            // Snapshots the list first because RemoveHuman edits allHumans_ while this loop runs.
            game.Human[] d = new game.Human[allHumans_.Size()];
            for (int e = 0; e < allHumans_.Size(); e++)
            {
                d[e] = (game.Human)allHumans_.ElementAt(e);
            }
            for (int f = 0; f < d.Length; f++)
            {
                RemoveHuman(d[f]);
            }
            // Clears every list again in case a RemoveHuman call threw before its removal steps
            // ran.
            allHumans_.RemoveAllElements();
            if (humans_ != null)
            {
                for (int g = 0; g < humans_.Length; g++)
                {
                    humans_[g].RemoveAllElements();
                }
            }
        }
        /// <summary>
        /// Returns the bounding box of both rectangles. A null side returns the other array itself,
        /// not a copy. For example, (0,0,4,4) and (2,3,5,5) give right 7 and bottom 8, so the
        /// result is (0,0,7,8) in the shared compositeRect_ buffer.
        /// </summary>
        public int[] CompositeRect(int[] rc1, int[] rc2)
        {
            if (rc1 == null)
            {
                return rc2;
            }
            if (rc2 == null)
            {
                return rc1;
            }
            return CompositeRect(rc1[0], rc1[1], rc1[2], rc1[3], rc2[0], rc2[1], rc2[2], rc2[3]);
        }
        public int[] CompositeRect(int x1, int y1, int w1, int h1, int x2, int y2, int w2, int h2)
        {
            int a = x1;
            int b = y1;
            int c = x1 + w1;
            int d = y1 + h1;
            if (x2 < a)
            {
                a = x2;
            }
            if (y2 < b)
            {
                b = y2;
            }
            if (c < x2 + w2)
            {
                c = x2 + w2;
            }
            if (d < y2 + h2)
            {
                d = y2 + h2;
            }
            compositeRect_[0] = a;
            compositeRect_[1] = b;
            compositeRect_[2] = c - a;
            compositeRect_[3] = d - b;
            return compositeRect_;
        }
        public short[] CompositeRect(short[] rc1, short[] rc2)
        {
            if (rc1 == null)
            {
                return rc2;
            }
            if (rc2 == null)
            {
                return rc1;
            }
            return CompositeRect(rc1[0], rc1[1], rc1[2], rc1[3], rc2[0], rc2[1], rc2[2], rc2[3]);
        }
        /// <summary>
        /// Computes in int and casts back, so results outside the short range wrap. The result is
        /// the shared compositeRectShort_ buffer.
        /// </summary>
        public short[] CompositeRect(short x1, short y1, short w1, short h1, short x2, short y2, short w2, short h2)
        {
            int a = x1;
            int b = y1;
            int c = x1 + w1;
            int d = y1 + h1;
            if (x2 < a)
            {
                a = x2;
            }
            if (y2 < b)
            {
                b = y2;
            }
            if (c < x2 + w2)
            {
                c = x2 + w2;
            }
            if (d < y2 + h2)
            {
                d = y2 + h2;
            }
            compositeRectShort_[0] = (short)a;
            compositeRectShort_[1] = (short)b;
            compositeRectShort_[2] = (short)(c - a);
            compositeRectShort_[3] = (short)(d - b);
            return compositeRectShort_;
        }
        /// <summary>
        /// Scales the sine by scale and rounds half away from zero, in the same way as RoundFloat.
        /// </summary>
        public int RotaryMotion(int angle, int scale)
        {
            float a = FastMath.Sin(angle) * scale;
            if (a == 0f)
            {
                return 0;
            }
            float b = FastMath.Abs(a);
            int num = a >= 0f ? 1 : -1;
            return (int)(b + 0.5f) * num;
        }
        /// <summary>
        /// Rounds half away from zero: 2.5 gives 3, -2.5 gives -3 and 2.4 gives 2.
        /// </summary>
        public static int RoundFloat(float value)
        {
            float num = value;
            int num2 = 1;
            if (num < 0f)
            {
                num = -num;
                num2 = -1;
            }
            return (int)(num + 0.5f) * num2;
        }
        public int RandomChoice(int[] ratio)
        {
            if (ratio == null || ratio.Length == 0)
            {
                return -1;
            }
            int num = 0;
            for (int i = 0; i < ratio.Length; i++)
            {
                num += ratio[i];
            }
            return RandomChoice(ratio, num);
        }
        /// <summary>
        /// Draws r from Util.Random(ratioTotal) and returns the first index whose running sum
        /// exceeds r. With {1,3}, r 0 gives 0 and r 2 gives 1. A draw at or past the sum of the
        /// ratios gives -1, as does a zero total or an empty array.
        /// </summary>
        public int RandomChoice(int[] ratio, int ratioTotal)
        {
            if (ratio == null || ratio.Length == 0 || ratioTotal == 0)
            {
                return -1;
            }
            int num = Util.Random(ratioTotal);
            int num2 = 0;
            for (int i = 0; i < ratio.Length; i++)
            {
                num2 += ratio[i];
                if (num < num2)
                {
                    return i;
                }
            }
            return -1;
        }
        public bool IsTimeEffectEnable()
        {
            return false;
        }
        /// <summary>
        /// A null parameter yields an empty string rather than the bare query.
        /// </summary>
        public static string MakeQuery(string query, string param)
        {
            if (param == null)
            {
                return string.Empty;
            }
            return query + param;
        }
        public string Replace(string text, string args)
        {
            // The args are substituted before the <name> and <call> placeholders are filled in.
            text = StringUtil.Replace(text, args);
            text = StringUtil.Replace(text, "<name>", GetTeamName());
            text = StringUtil.Replace(text, "<call>", owner_.GetCareer().call_);
            return text;
        }
        /// <summary>
        /// These three pass static result buffers, so every call shares and overwrites the returned
        /// array.
        /// </summary>
        public static float[] GetInscribedCircle(float ax, float ay, float bx, float by, float cx, float cy)
        {
            return BririlinMath.GetInscribedCircle(ax, ay, bx, by, cx, cy, getInscribedCircle_result);
        }
        public static float[] GetCircumscribedCircle(float ax, float ay, float bx, float by, float cx, float cy)
        {
            return BririlinMath.GetCircumscribedCircle(ax, ay, bx, by, cx, cy, getCircumscribedCircle_result);
        }
        public static float[] GetEscribedCircle(float ax, float ay, float bx, float by, float cx, float cy, int side)
        {
            return BririlinMath.GetEscribedCircle(ax, ay, bx, by, cx, cy, side, getEscribedCircle_result);
        }
        /// <summary>
        /// Adds, in order: one type-1 human per non-null carData_ slot, with index 1000 plus the
        /// slot; one per garage car, keyed by its base; the car of every type-9 kit; and finally
        /// one type-0 human with index 20. UpdateResource strips the 1000 offset back with % 1000.
        /// </summary>
        public void AddRoomDefaultResource(Vector cars)
        {
            for (int i = 0; i < carData_.Length; i++)
            {
                if (carData_[i] != null)
                {
                    game.Human human = new game.Human(1, 1000 + i);
                    human.color_ = teamData_[0].color_;
                    cars.AddElement(human);
                }
            }
            for (int i = 0; i < garage_.Count; i++)
            {
                game.Human human = new game.Human(1, 1000 + garage_[i].base_);
                human.color_ = garage_[i].color_;
                cars.AddElement(human);
            }
            foreach (game.DataPack dataPack in store_.kits_)
            {
                if (dataPack.type_ == 9)
                {
                    cars.AddElement(dataPack.Get<game.CarKit>().GetCar());
                }
            }
            game.Human human2 = new game.Human(0, 20);
            human2.color_ = teamData_[0].color_;
            cars.AddElement(human2);
        }
        /// <summary>
        /// First marks every vehicle image as expiring. It then collects the images the given list
        /// needs; a type-1 human with no car uses its colour variant from carData_. Finally it
        /// releases images that are not needed and keeps the needed ones in use without expiry.
        /// </summary>
        public void UpdateResource(Vector humans)
        {
            updateResourceHumans_ = new Vector();
            for (int i = 0; i < humans.Size(); i++)
            {
                updateResourceHumans_.AddElement(humans.ElementAt(i));
            }
            for (int i = 0; i < imgVehicle_.Length; i++)
            {
                for (int j = 0; j < imgVehicle_[i].Length; j++)
                {
                    for (int k = 0; k < imgVehicle_[i][j].Length; k++)
                    {
                        if (imgVehicle_[i][j][k] != null)
                        {
                            imgVehicle_[i][j][k].SetExpiration(true, -1);
                        }
                    }
                }
            }
            Dictionary<Image, bool> dictionary = new Dictionary<Image, bool>();
            for (int i = 0; i < humans.Size(); i++)
            {
                object o = humans.ElementAt(i);
                if (o is game.Human)
                {
                    game.Human human = (game.Human)o;
                    int color = ClampMin(human.color_, 0);
                    if (human.type_ == 1)
                    {
                        if (human.car_ != null)
                        {
                            dictionary[human.car_.GetImage()] = true;
                        }
                        else
                        {
                            data.CarData carData = carData_[human.characterIndex_ % 1000];
                            dictionary[carData.GetImage(human.color_, 0, false)] = true;
                        }
                    }
                }
                else if (o is game.Car)
                {
                    game.Car car = (game.Car)o;
                    dictionary[car.GetImage()] = true;
                }
            }
            for (int i = 0; i < imgVehicle_.Length; i++)
            {
                for (int j = 0; j < imgVehicle_[i].Length; j++)
                {
                    for (int k = 0; k < imgVehicle_[i][j].Length; k++)
                    {
                        if (imgVehicle_[i][j][k] != null)
                        {
                            if (!dictionary.ContainsKey(imgVehicle_[i][j][k]))
                            {
                                imgVehicle_[i][j][k].Unuse();
                            }
                            else
                            {
                                imgVehicle_[i][j][k].Use();
                                imgVehicle_[i][j][k].SetExpiration(false, -1);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Skips the first line and reads each remaining non-blank line as course, stage and value.
        /// The value goes into slot 0 of a fresh five-slot entry, whose slots 1 to 4 LoadChart
        /// fills later. The table is 100 courses by 5 stages, so larger indices throw.
        /// </summary>
        public void LoadChartMapInfo(string src)
        {
            string[] array = StringUtil.Split(src, "\n");
            mapInfo_ = new int[100][][];
            for (int i = 0; i < mapInfo_.Length; i++)
            {
                mapInfo_[i] = new int[5][];
            }
            for (int i = 1; i < array.Length; i++)
            {
                array[i] = array[i].Trim();
                if (StringEx.Length(array[i]) == 0)
                {
                    continue;
                }
                int[] array2 = GetIntArray(array[i]);
                int num = array2[0];
                int num2 = array2[1];
                int num3 = array2[2];
                mapInfo_[num][num2] = new int[5];
                mapInfo_[num][num2][0] = num3;
            }
        }
        /// <summary>
        /// Reads the course image from the "map" archive; course 3 stage 1 becomes
        /// "course03_1.png". The archive and record store are closed in finally even when reading
        /// throws. A missing file returns null.
        /// </summary>
        public Image LoadChart(data.CircuitData circuit)
        {
            RecordStore recordStore = null;
            JarInflater jarInflater = null;
            byte[] array = null;
            try
            {
                recordStore = RecordStore.OpenRecordStore(1);
                jarInflater = new JarInflater("map");
                string fileName = "course" + StringUtil.FormatString(JString.ValueOf(circuit.course_), 2, '0') + "_" + circuit.stage_ + ".png";
                if (jarInflater.Exist(fileName))
                {
                    array = jarInflater.GetData(fileName);
                }
            }
            finally
            {
                if (jarInflater != null)
                {
                    jarInflater.Close();
                }
                jarInflater = null;
                if (recordStore != null)
                {
                    recordStore.CloseRecordStore();
                }
                recordStore = null;
            }
            if (array == null)
            {
                return null;
            }
            Image image = ResourceManager.LoadImage(array, Image.Format.Default, Image.Filter.Default);
            // Pixels are row-major and indexed as row * width + column. The scans below store [2]
            // top and [4] height from rows, and [1] left and [3] width from columns, counting only
            // pixels with alpha above zero.
            Color[] array2 = image.GetPixels(0, 0, image.GetWidth(), image.GetHeight(), null, 0);
            int[] array3 = mapInfo_[circuit.course_][circuit.stage_];
            if (array3 == null)
            {
                return image;
            }
            for (int i = 0; i < image.GetHeight(); i++)
            {
                bool flag = true;
                for (int j = 0; j < image.GetWidth(); j++)
                {
                    if (array2[i * image.GetWidth() + j].a > 0f)
                    {
                        flag = false;
                    }
                }
                if (!flag)
                {
                    array3[2] = i;
                    break;
                }
            }
            for (int i = image.GetHeight() - 1; i >= 0; i--)
            {
                bool flag = true;
                for (int j = 0; j < image.GetWidth(); j++)
                {
                    if (array2[i * image.GetWidth() + j].a > 0f)
                    {
                        flag = false;
                    }
                }
                if (!flag)
                {
                    // Height counts both end rows: opaque rows 4 to 9 give 9 - 4 + 1 = 6. A fully
                    // transparent image leaves slots 1 to 4 unchanged.
                    array3[4] = i - array3[2] + 1;
                    break;
                }
            }
            for (int i = 0; i < image.GetWidth(); i++)
            {
                bool flag = true;
                for (int j = 0; j < image.GetHeight(); j++)
                {
                    if (array2[j * image.GetWidth() + i].a > 0f)
                    {
                        flag = false;
                    }
                }
                if (!flag)
                {
                    array3[1] = i;
                    break;
                }
            }
            for (int i = image.GetWidth() - 1; i >= 0; i--)
            {
                bool flag = true;
                for (int j = 0; j < image.GetHeight(); j++)
                {
                    if (array2[j * image.GetWidth() + i].a > 0f)
                    {
                        flag = false;
                    }
                }
                if (!flag)
                {
                    array3[3] = i - array3[1] + 1;
                    break;
                }
            }
            return image;
        }

        public void DrawMeter(Graphics g, int x, int y, int value, int max, int scaleNum, bool reverse, int anchor)
        {
            // Uses a default height of 12.
            DrawMeter(g, x, y, value, max, scaleNum, reverse, anchor, 12);
        }
        /// <summary>
        /// Draws a frame scaleNum*2+3 wide with one 1-pixel column per scale step, two pixels
        /// apart. Each column shows the value left over for its bucket of max/scaleNum, clamped to
        /// the bar height. Reverse fills from the right.
        /// </summary>
        public void DrawMeter(Graphics g, int x, int y, int value, int max, int scaleNum, bool reverse, int anchor, int height)
        {
            y -= 2;
            if ((anchor & 4) != 0)
            {
                x -= scaleNum * 2 + 3;
            }
            else if ((anchor & 2) != 0)
            {
                x -= (scaleNum * 2 + 3) / 2;
            }

            g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
            g.FillRect(x, y + 2, scaleNum * 2 + 3, height - 4);
            // Heights of 8 or less skip the inner panel and grow by 2, so barMax stays positive.
            if (height > 8)
            {
                g.SetColor(Graphics.GetColorOfRGB(64, 64, 64));
                g.FillRect(x + 1, y + 3, scaleNum * 2 + 1, height - 6);
            }
            else
            {
                y--;
                height += 2;
            }

            int i = 0;
            int to = scaleNum;
            int plus = 1;
            if (reverse)
            {
                i = scaleNum - 1;
                to = -1;
                plus = -1;
            }
            int scaleValue = max / scaleNum;
            while (i != to)
            {
                int barMax = height - 8;
                g.SetColor(Graphics.GetColorOfRGB(32, 32, 32));
                g.FillRect(x + 2 + i * 2, y + 4, 1f, barMax);
                // For example, with max 100, scaleNum 10, height 12 and value 25, scaleValue is 10
                // and barMax is 4. The columns get min(10,4)=4, then min(6,4)=4, then 2, then
                // nothing once value turns negative.
                int barValue = ClampMax(value * barMax / scaleValue, barMax);
                if (barValue > 0)
                {
                    g.SetColor(Graphics.GetColorOfRGB(64, AppData.EVENT_FIRST_RACE_CHAMP, 128));
                    g.FillRect(x + 2 + i * 2, y + 4 + barMax - barValue, 1f, barValue);
                }
                value -= scaleValue;
                i += plus;
            }
        }

        public static string Format(int v, int len, char pad)
        {
            return StringUtil.FormatString(JString.ValueOf(v), len, pad);
        }
        /// <summary>
        /// Slows the frame counter by the per-sprite divisor, then wraps it. With divisor 4 and 6
        /// frames, frame 30 gives 7 % 6 = 1.
        /// </summary>
        public int GetBodyFrame(int seb, int frame)
        {
            return frame / BODY_PARAMS[seb][1] % resBody_.seb[seb].GetMaxFrame();
        }
        public game.Car StartDevelopCar(int group, int carBody, int drive, game.CarKit kit)
        {
            game.Group group2 = groups_[group];
            data.CarData carData = carData_[carBody];
            // Makes this body tunable and flags it as new the first time it is developed.
            if (!carData.tunePossible_)
            {
                carData.tuneNew_ = true;
                carData.tunePossible_ = true;
            }
            game.Car car = new game.Car(0, save_.ints[19], carBody, drive);
            car.color_ = ((kit != null) ? kit.color_ : teamData_[0].color_);
            car.developTime_ = carData.GetDevelopTime(drive);
            car.devKit_ = kit;
            // Time is multiplied by 1.5 when any model-226 building is idle, then by 1.2 for model
            // 227, then divided by 432, all in integer math. For example, 10000 becomes 15000,
            // then 18000, then 41.
            foreach (game.map.Building building in mapFactory_.modelBuildings_[226])
            {
                if (!building.isConstruct_ && !building.isUpgrade_)
                {
                    car.developTime_ = car.developTime_ * 150 / 100;
                    break;
                }
            }
            foreach (game.map.Building building2 in mapFactory_.modelBuildings_[227])
            {
                if (!building2.isConstruct_ && !building2.isUpgrade_)
                {
                    car.developTime_ = car.developTime_ * 120 / 100;
                    break;
                }
            }
            car.developTime_ /= 432;
            // A kit carries over its level, grade and experience, and its durability ratio scales
            // the base durability. Without a kit, durability is the full base value.
            if (kit != null)
            {
                car.SetLevel(kit.level_);
                car.SetGrade(kit.grade_);
                car.ResetSpeck(false);
                car.durability_ = car.GetSpeck(0, true, true) * kit.duraRatio_ / 100;
                car.exp_ = kit.exp_;
            }
            else
            {
                car.ResetSpeck(false);
                car.durability_ = car.GetSpeck(0, true, true);
            }
            if (kit != null && kit.realName_ != null)
            {
                car.name_ = kit.realName_;
                car.name_ = game.Car.ChangeDriveName(car.name_, driveData_[drive].name_);
            }
            else
            {
                // Generated names add the body's running development count, with no space before
                // the drive name in Japanese.
                carData.devcnt_++;
                if (Language.Japanese())
                {
                    car.name_ = carData.GetOmitName(0) + driveData_[drive].name_ + carData.devcnt_;
                }
                else
                {
                    car.name_ = carData.GetOmitName(0) + " " + driveData_[drive].name_ + carData.devcnt_;
                }
            }
            // Hands the car to the group as a mechanic job lasting developTime_. Slot 19 is the
            // serial for the next car and wraps at int.MaxValue.
            car.ChangeState(1);
            car.GetData().UpdateAcquireDate(car.grade_);
            group2.SetCar(car);
            group2.SetMechanicWork(1, car.developTime_, true);
            ResetRoomObjects(group2.id_);
            group2.CreateCarDevelopTask(kit);
            save_.ints[19] = (save_.ints[19] + 1) % int.MaxValue;
            garage_.Add(car);
            // The event fires once the development count across all bodies reaches 3.
            if (!CheckAlreadyEvent(EVENT_FIRST_DEVELOP_3RD))
            {
                int num2 = 0;
                for (int i = 0; i < carData_.Length; i++)
                {
                    if (carData_[i] != null)
                    {
                        num2 += carData_[i].devcnt_;
                    }
                }
                if (num2 >= 3)
                {
                    ExecEvent(EVENT_FIRST_DEVELOP_3RD, null, null);
                }
            }
            // Slots 88 and 89 are written only while still -1, so they keep the values from the
            // first development.
            if (save_.ints[88] == -1)
            {
                save_.ints[88] = group2.GetDevelopmentPower(null, -1);
            }
            if (save_.ints[89] == -1)
            {
                save_.ints[89] = carData.id_;
            }
            return car;
        }
        public void ResetRoomObjects(int group)
        {
            // Passes true for the second argument.
            ResetRoomObjects(group, true);
        }
    }
}
