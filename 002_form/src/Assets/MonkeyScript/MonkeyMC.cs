/*
 * Builds and checks byte-level patches that turn an old byte array into a new one. DoPatchFile
 * walks both arrays in step. At each run of differing bytes it uses CompareNum, GetLeftFixNextData
 * and GetRightFixNextData to record a replacement in PatchNodeList, an insertion in ExtNodeList or
 * a deletion in RemoveNodeList, each tied to an index in the old data. It then rebuilds the new
 * data from the old array and the three lists, and returns true only if the result equals NewData
 * byte for byte. DoCheckFile performs just that rebuild and comparison on lists supplied by the
 * caller, and ReadLoadData copies data blocks into GameLastDataBins behind a four-byte length
 * prefix.
 */
using System.Collections.Generic;

namespace Assets.MonkeyScript
{
    public class MonkeyMC
    {
        /// <summary>
        /// Both scanners accept a window of WordLen bytes with fewer than WordLen / 20 mismatches;
        /// with 22 that is 22 / 20 = 1, so a window must match exactly, while a value of 40 would
        /// allow one differing byte.
        /// </summary>
        public static int WordLen = 22; //修改包的最小匹配长度，这个越长压缩后的包越小，匹配失败的可能性越大
        public static bool B_GameUpdateWaiting = false;
        public static float F_GameUpdateWaitTime = 0;
        public static float F_GameUpdateWaitLimitTime = 4.5f;
        public static int I_GameUpdateNoNetTime = 0;
        public static byte[] LastSystemData;
        public static byte[] LastGameData;
        public static byte[][] GameLastDataBins;
        public static BinPatchNode[] GameUpdateDataBinNode;
        public static byte[] B_GamePatchLastData;
        public static int I_GameEndIndex;
        public static int I_GameStartIndex;
        public static int I_GameLastEndIndex;
        public static int I_GameLastStartIndex;
        /// <summary>
        /// One edit: index is a position in the old data, len a byte count and bytesPatch the new
        /// bytes, or null for a deletion.
        /// </summary>
        public class PatchNode
        {
            public int index;
            public int len;
            public byte[] bytesPatch;
            /// <summary>
            /// Returns -1 when the lengths differ, otherwise the number of positions whose bytes
            /// differ, so 0 means equal contents; bytesPatch must be non-null on both nodes when
            /// len is above 0.
            /// </summary>
            public int compare(PatchNode pn)
            {
                int num = 0;
                if (this.len != pn.len)
                {
                    return -1;
                }
                for (int i = 0; i < this.len; i++)
                {
                    if (this.bytesPatch[i] != pn.bytesPatch[i])
                    {
                        num++;
                    }
                }
                return num;
            }
        }
        /// <summary>
        /// Holds the three edit lists for one data block together with its index bounds and a
        /// success flag that starts false.
        /// </summary>
        public class BinPatchNode
        {
            public List<PatchNode> PatchNodeList = new List<PatchNode>();
            public List<PatchNode> ExtNodeList = new List<PatchNode>();
            public List<PatchNode> RemoveNodeList = new List<PatchNode>();
            public int LastIndex;
            public int StartIndex;
            public int len;
            public bool isOK = false;
        }



        /// <summary>
        /// Prefixes each of the first len blocks with the four bytes EncodeUtil.IntToByteAry gives
        /// for its length, so a 10-byte block becomes 14 bytes. GameLastDataBins must already be
        /// allocated with at least len slots, and each bins entry must be non-null.
        /// </summary>
        public static void ReadLoadData(byte[][] bins, int len)
        {
            for (int i = 0; i < len; i++)
            {
                byte[] bytes = bririlin.unity.util.EncodeUtil.IntToByteAry(bins[i].Length, true);
                GameLastDataBins[i] = new byte[bins[i].Length + 4];
                for (int index = 0; index < 4; index++)
                {
                    GameLastDataBins[i][index] = bytes[index];
                }
                for (int j = 0; j < bins[i].Length; j++)
                {
                    GameLastDataBins[i][j + 4] = bins[i][j];
                }
            }
        }

        /// <summary>
        /// Counts how many bytes in a row differ from OldData[index] and NewData[index2] on,
        /// stopping at the first equal pair or the end of either array. For old A B C and new A X C
        /// from positions 1 and 1 it returns 1; it returns 0 when the first pair already matches.
        /// </summary>
        public static int CompareNum(int index, int index2, byte[] OldData, byte[] NewData)
        {
            int num = 0;
            int num2 = index;
            int num3 = index2;
            while (num2 < OldData.Length && num3 < NewData.Length)
            {
                if (OldData[num2] == NewData[num3])
                {
                    break;
                }
                num++;
                num2++;
                num3++;
            }
            return num;
        }

        /// <summary>
        /// True while both positions are inside their arrays; the scanners use it to stop a
        /// comparison window at either end.
        /// </summary>
        public static bool NotBigThenData(int index, int index2, byte[] OldData, byte[] NewData)
        {
            return index < OldData.Length && index2 < NewData.Length;
        }

        /// <summary>
        /// Looks for inserted bytes: OldData stays at index while the start in NewData slides
        /// forward from index2, and the first start whose next WordLen bytes match within the
        /// allowance is returned, or -1. A window cut short by an array end is rejected because
        /// num2 must reach WordLen. If 5 bytes were inserted before matching data, the result is
        /// index2 + 5.
        /// </summary>
        public static int GetLeftFixNextData(int index, int index2, byte[] OldData, byte[] NewData)
        {
            int num4 = index;
            for (int i = index2; i < NewData.Length; i++)
            {
                int num = 0;
                int num2 = 0;
                int num3 = num4;
                int j = i;
                while (num3 < (num4 + WordLen) && NotBigThenData(num3, j, OldData, NewData))
                {
                    num2++;
                    if (OldData[num3] != NewData[j])
                    {
                        num++;
                    }
                    num3++;
                    j++;
                }
                if (num < (WordLen / 20) && num2 >= WordLen)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// Looks for deleted bytes, the mirror of GetLeftFixNextData: NewData stays at index2 while
        /// the start in OldData moves forward from index, and the first old position whose WordLen
        /// bytes match is returned, or -1. With 4 bytes dropped from the old data, the result is
        /// index + 4.
        /// </summary>
        public static int GetRightFixNextData(int index, int index2, byte[] OldData, byte[] NewData)
        {
            int num = index;
            int num2 = index2;
            while (num < OldData.Length)
            {
                int num3 = 0;
                int num4 = 0;
                int j = num;
                for (int i = num2; i < (num2 + WordLen) && NotBigThenData(j, i, OldData, NewData); i++)
                {
                    num4++;
                    if (OldData[j] != NewData[i])
                    {
                        num3++;
                    }

                    j++;
                }
                if (num3 < (WordLen / 20) && num4 >= WordLen)
                {
                    return num;
                }
                num++;
            }
            return -1;
        }
        /// <summary>
        /// Clears the three lists first, so callers may reuse them; on return they hold the edits
        /// even when the result is false. The walk only moves forward, so each list comes out
        /// sorted by old index, which the rebuild relies on.
        /// </summary>
        public static bool DoPatchFile(byte[] OldData, byte[] NewData, List<PatchNode> PatchNodeList, List<PatchNode> ExtNodeList, List<PatchNode> RemoveNodeList)
        {
            PatchNodeList.Clear();
            ExtNodeList.Clear();
            RemoveNodeList.Clear();
            int num3 = 0;
            int num4 = 0;
            int i = 0;
            // j indexes OldData and i indexes NewData; each branch leaves them one before the next
            // position because the loop increments both.
            for (int j = 0; j < OldData.Length && i < NewData.Length; i++, j++)
            {
                int num = CompareNum(j, i, OldData, NewData);
                if (num != 0)
                {
                    // Runs of one or two bytes become an in-place replacement with no search for a
                    // shift, e.g. old A B C and new A X C give a node at index 1 with bytes {X}.
                    if (num < 3)
                    {
                        PatchNode item = new PatchNode();
                        item.index = j;
                        item.len = num;
                        item.bytesPatch = new byte[item.len];

                        int num8 = j;
                        int num9 = i;
                        for (int k = 0; k < num; k++)
                        {
                            item.bytesPatch[k] = NewData[num9];
                            num8++;
                            num9++;
                        }
                        j = (j + num) - 1;
                        i = (i + num) - 1;
                        PatchNodeList.Add(item);
                    }
                    else
                    {
                        // A longer run may be an insertion: if the old data at j reappears later
                        // in NewData, the skipped new bytes become an insertion node. A result
                        // equal to i means no shift was found.
                        int num2 = GetLeftFixNextData(j, i, OldData, NewData);
                        if (num2 == -1 || num2 == i)
                        {
                            // Otherwise it may be a deletion, found when NewData at i reappears
                            // later in OldData.
                            int num6 = GetRightFixNextData(j, i, OldData, NewData);
                            if (num6 == -1 || num6 == j)
                            {
                                // No shift either way, so the whole differing run is replaced byte
                                // for byte.
                                PatchNode node2 = new PatchNode();
                                node2.index = j;
                                node2.len = num;
                                node2.bytesPatch = new byte[node2.len];

                                int num10 = j;
                                int num11 = i;
                                for (int m = 0; m < num; m++)
                                {
                                    node2.bytesPatch[m] = NewData[num11];
                                    num10++;
                                    num11++;
                                }
                                j = (j + num) - 1;
                                i = (i + num) - 1;
                                PatchNodeList.Add(node2);
                            }
                            else
                            {
                                // A deletion node carries no bytes; j jumps to num6 while i--
                                // cancels the loop increment, so i stays where the new data
                                // resumes.
                                PatchNode node3 = new PatchNode();
                                node3.index = j;
                                node3.len = num6 - j;
                                node3.bytesPatch = null;
                                RemoveNodeList.Add(node3);
                                j = num6 - 1;
                                i--;
                            }
                        }
                        else
                        {
                            // An insertion node at old index j holds NewData from i up to num2;
                            // j-- keeps the old position, so OldData[j] is compared next with
                            // NewData[num2].
                            PatchNode node4 = new PatchNode();
                            node4.index = j;
                            node4.len = num2 - i;
                            node4.bytesPatch = new byte[node4.len];

                            int num12 = i;
                            int num13 = 0;
                            while (num12 < num2)
                            {
                                node4.bytesPatch[num13] = NewData[num12];
                                num12++;
                                num13++;
                            }
                            ExtNodeList.Add(node4);
                            j--;
                            i = num2 - 1;
                        }
                    }
                }
                // num3 and num4 remember the last positions handled, so after the loop and the
                // increments below they point to where each array was left.
                num3 = j;
                num4 = i;
            }
            num3++;
            num4++;
            // Leftover old bytes become a trailing deletion, and leftover new bytes become an
            // insertion at old index num3, which the rebuild appends after the old data. If both
            // arrays ended together, no node is added.
            if ((num3 < OldData.Length) && (num4 >= NewData.Length))
            {
                PatchNode node5 = new PatchNode();
                node5.index = num3;
                node5.len = OldData.Length - num3;
                node5.bytesPatch = null;
                RemoveNodeList.Add(node5);
            }
            else if ((num3 >= OldData.Length) && (num4 < NewData.Length))
            {
                PatchNode node6 = new PatchNode();
                node6.index = num3;
                node6.len = NewData.Length - num4;
                node6.bytesPatch = new byte[node6.len];

                int num14 = num4;
                int num15 = 0;
                while (num14 < NewData.Length)
                {
                    node6.bytesPatch[num15] = NewData[num14];
                    num14++;
                    num15++;
                }
                ExtNodeList.Add(node6);
            }
            else if ((num3 >= OldData.Length) && (num4 >= NewData.Length))
            {
                num3 = 0;
                num4 = 0;
            }
            else
            {
                num3 = 0;
                num4 = 0;
            }
            // Expected output length is the old length plus the inserted bytes minus the deleted
            // ones.
            int length = OldData.Length;
            int num5 = 0;
            for (int n = 0; n < PatchNodeList.Count; n++)
            {
                num5 += 8;
                num5 += PatchNodeList[n].len;
            }
            for (int num17 = 0; num17 < ExtNodeList.Count; num17++)
            {
                num5 += 8;
                num5 += ExtNodeList[num17].len;
                length += ExtNodeList[num17].len;
            }
            int num18 = length;
            for (int num19 = 0; num19 < RemoveNodeList.Count; num19++)
            {
                num5 += 8;
                length -= RemoveNodeList[num19].len;
            }
            // If the lengths do not add up, the lists cannot produce NewData, so it fails before
            // allocating the buffer.
            if (length != NewData.Length)
            {
                return false;
            }
            byte[] buffer = new byte[length];
            int num20 = 0;
            int num21 = 0;
            int num22 = 0;
            int num23 = 0;
            // Replays the edits over OldData; num20, num21 and num22 are cursors into the insert,
            // remove and replace lists, which must be sorted by index.
            for (int num24 = 0; num24 < OldData.Length; num24++)
            {
                // Inserted bytes are written before the old byte at that index, and that byte is
                // then still copied or replaced, because the replace test below is a separate if.
                if (ExtNodeList.Count > num20 && num24 == ExtNodeList[num20].index)
                {
                    for (int num25 = 0; num25 < ExtNodeList[num20].len; num25++)
                    {
                        buffer[num23] = ExtNodeList[num20].bytesPatch[num25];
                        num23++;
                    }
                    num20++;
                }
                else if (RemoveNodeList.Count > num21 && num24 == RemoveNodeList[num21].index)
                {
                    // A deletion skips len old bytes; the byte it lands on goes to the
                    // replace-or-copy step below, and the loop ends if the skip runs past the
                    // data.
                    num24 += RemoveNodeList[num21].len;
                    num21++;
                    if (num24 >= OldData.Length)
                    {
                        break;
                    }
                }
                // A replacement writes its bytes and moves past as many old bytes, the -1
                // offsetting the loop increment.
                if (PatchNodeList.Count > num22 && num24 == PatchNodeList[num22].index)
                {
                    for (int num26 = 0; num26 < PatchNodeList[num22].len; num26++)
                    {
                        buffer[num23] = PatchNodeList[num22].bytesPatch[num26];
                        num23++;
                    }
                    num24 = (num24 + PatchNodeList[num22].len) - 1;
                    num22++;
                }
                else
                {
                    buffer[num23] = OldData[num24];
                    num23++;
                }
            }
            // An insertion whose index equals OldData.Length is never reached inside the loop, so
            // it is appended here.
            if ((num23 < length) && (ExtNodeList.Count > num20) && (OldData.Length == ExtNodeList[num20].index))
            {
                for (int num27 = 0; num27 < ExtNodeList[num20].len; num27++)
                {
                    buffer[num23] = ExtNodeList[num20].bytesPatch[num27];
                    num23++;
                }
                num20++;
            }
            // Every rebuilt byte must equal NewData, so true shows the lists reproduce it exactly.
            for (int num28 = 0; num28 < NewData.Length; num28++)
            {
                if (buffer[num28] != NewData[num28])
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Runs only the rebuild-and-compare half of DoPatchFile on lists the caller provides. It
        /// returns false when their lengths do not add up to NewData.Length or when any rebuilt
        /// byte differs. The lists must be sorted by index, as DoPatchFile leaves them, and
        /// insertion and replacement nodes need non-null bytesPatch.
        /// </summary>
        public static bool DoCheckFile(byte[] OldData, byte[] NewData, List<PatchNode> PatchNodeList, List<PatchNode> ExtNodeList, List<PatchNode> RemoveNodeList)
        {
            int length = OldData.Length;
            int num5 = 0;
            for (int n = 0; n < PatchNodeList.Count; n++)
            {
                num5 += 8;
                num5 += PatchNodeList[n].len;
            }
            for (int num17 = 0; num17 < ExtNodeList.Count; num17++)
            {
                num5 += 8;
                num5 += ExtNodeList[num17].len;
                length += ExtNodeList[num17].len;
            }
            int num18 = length;
            for (int num19 = 0; num19 < RemoveNodeList.Count; num19++)
            {
                num5 += 8;
                length -= RemoveNodeList[num19].len;
            }
            if (length != NewData.Length)
            {
                return false;
            }
            byte[] buffer = new byte[length];
            int num20 = 0;
            int num21 = 0;
            int num22 = 0;
            int num23 = 0;
            for (int num24 = 0; num24 < OldData.Length; num24++)
            {
                if (ExtNodeList.Count > num20 && num24 == ExtNodeList[num20].index)
                {
                    for (int num25 = 0; num25 < ExtNodeList[num20].len; num25++)
                    {
                        buffer[num23] = ExtNodeList[num20].bytesPatch[num25];
                        num23++;
                    }
                    num20++;
                }
                else if (RemoveNodeList.Count > num21 && num24 == RemoveNodeList[num21].index)
                {
                    num24 += RemoveNodeList[num21].len;
                    num21++;
                    if (num24 >= OldData.Length)
                    {
                        break;
                    }
                }
                if (PatchNodeList.Count > num22 && num24 == PatchNodeList[num22].index)
                {
                    for (int num26 = 0; num26 < PatchNodeList[num22].len; num26++)
                    {
                        buffer[num23] = PatchNodeList[num22].bytesPatch[num26];
                        num23++;
                    }
                    num24 = (num24 + PatchNodeList[num22].len) - 1;
                    num22++;
                }
                else
                {
                    buffer[num23] = OldData[num24];
                    num23++;
                }
            }
            if ((num23 < length) && (ExtNodeList.Count > num20) && (OldData.Length == ExtNodeList[num20].index))
            {
                for (int num27 = 0; num27 < ExtNodeList[num20].len; num27++)
                {
                    buffer[num23] = ExtNodeList[num20].bytesPatch[num27];
                    num23++;
                }
                num20++;
            }
            for (int num28 = 0; num28 < NewData.Length; num28++)
            {
                if (buffer[num28] != NewData[num28])
                {
                    return false;
                }
            }
            return true;
        }

    }
}
