/*
 * Splits one string on a separator (a tab unless another is given) and reads the pieces in order
 * through a single cursor. Each Get method takes the next piece and moves the cursor forward, so
 * values must be read in the same order they were written. Array readers first read a count: a
 * negative count gives null, and each element then comes from the matching scalar reader. Close
 * drops the pieces, after which IsRead reports false.
 */
using System;
using bririlin.common.cfg;
using bririlin.unity.util;
using java.lang;

namespace ext.util
{
    public class StringArrayStream
    {
        public StringArrayStream(String str)
        {
            Init(str, DEF_SPLIT);
        }

        public StringArrayStream(String str, String split)
        {
            Init(str, split);
        }

        /// <summary>
        /// Replaces any earlier content and moves the cursor back to the first piece, so one
        /// instance can be reused for a new string.
        /// </summary>
        public void Init(String str, String split)
        {
            stream_ = StringUtil.Split(str, split);
            pos_ = 0;
        }

        public void Close()
        {
            stream_ = null;
            pos_ = 0;
        }
        
        /// <summary>
        /// Reports whether at least one unread piece remains; it is false both after Close and once
        /// every piece has been read.
        /// </summary>
        public bool IsRead()
        {
            if (stream_ == null)
            {
                return false;
            }

            return pos_ < stream_.Length;
        }


        public void Show()
        {
            // Logging happens only in debug builds, and only while the stream still holds its
            // pieces.
            if (!Config.DEBUG)
            {
                return;
            }
            
            if (stream_ == null)
            {
                return;
            }
            
            Log.Info("size=" + stream_.Length + ":");
            for (int i = 0; i < stream_.Length; i++)
            {
                Log.Info(i + " [ " + stream_[i] + " ]");
            }
        }

        public StringArrayStream GetStringArrayStream() { return GetStringArrayStream(DEF_SPLIT); }

        /// <summary>
        /// Takes the next piece as a whole and splits it again with the given separator, so a
        /// nested record can be read by its own cursor; the outer cursor moves past it by one
        /// piece.
        /// </summary>
        public StringArrayStream GetStringArrayStream(String split)
        {
            return new StringArrayStream(GetString(), split);
        }

        /** 文字データを読み込みます */
        public String GetString()
        {
            // The cursor moves even though the index check comes after it, and reading past the
            // last piece throws instead of returning null.
            return stream_[pos_++];
        }
        
        /** バイトデータを読み込みます */
        public sbyte GetByte()
        {
            // The piece is trimmed and parsed as an int, then narrowed to sbyte.
            return (sbyte)JInteger.ParseInt(stream_[pos_++].Trim());
        }

        /** 整数データを読み込みます */
        public int GetInt()
        {
            return JInteger.ParseInt(stream_[pos_++].Trim());
        }
        
        /** 短整数データを読み込みます */
        public short GetShort()
        {
            return JShort.ParseShort(stream_[pos_++].Trim());
        }

        /** バイトデータ配列を受信するメソッドです
         * @return データが見つからなかった場合 null */
        public sbyte[] GetByteArray()
        {
            // The first piece is the element count, and exactly that many following pieces are
            // read. A count of 0 gives an empty array, and any negative count gives null without
            // reading further.
            int len = GetInt();

            if (len < 0)
            {
                return null;
            }

            sbyte[] buf = new sbyte[len];
            for (int i = 0; i < buf.Length; i++)
            {
                buf[i] = GetByte();
            }
            return buf;
        }

        /** バイトデータ2次元配列を受信するメソッドです
         * @return データが見つからなかった場合 null */
        public sbyte[][] GetByteDoubleArray()
        {
            // Layout is an outer count followed, for each row, by that row's own count and its
            // values. For example, pieces 2,1,5,2,6,7 give the rows [5] and [6,7].
            int len = GetInt();

            if (len < 0)
            {
                return null;
            }

            sbyte[][] buf = new sbyte[len][];
            for (int i = 0; i < buf.Length; i++)
            {
                buf[i] = new sbyte[GetInt()];
                for (int j = 0; j < buf[i].Length; j++)
                {
                    buf[i][j] = GetByte();
                }
            }
            return buf;
        }

        /** 整数2次元配列を受信するメソッドです
         * @return データが見つからなかった場合 null */
        public int[][] GetDoubleArray()
        {
            int len = GetInt();

            if (len < 0)
            {
                return null;
            }

            int[][] buf = new int[len][];
            for (int i = 0; i < buf.Length; i++)
            {
                buf[i] = new int[GetInt()];
                for (int j = 0; j < buf[i].Length; j++)
                {
                    buf[i][j] = GetInt();
                }
            }
            return buf;
        }

        /** 整数配列を受信するメソッドです
         * @return データが見つからなかった場合 null */
        public int[] GetIntArray()
        {
            int len = GetInt();

            if (len < 0)
            {
                return null;
            }

            int[] buf = new int[len];
            for (int i = 0; i < buf.Length; i++)
            {
                buf[i] =  GetInt();
            }
            return buf;
        }

        /** 文字列配列を受信するメソッドです
         * @return データが見つからなかった場合 null */
        public String[] GetStringArray()
        {
            int len = GetInt();
            
            if (len < 0)
            {
                return null;
            }

            String[] buf = new String[len];
            for (int i = 0; i < buf.Length; i++)
            {
                buf[i] =  GetString();
            }
            return buf;
        }
        
        
        public short[] GetShortArray()
        {
            int len = GetInt();

            if (len < 0)
            {
                return null;
            }

            short[] buf = new short[len];
            for (int i = 0; i < buf.Length; i++)
            {
                buf[i] =  GetShort();
            }
            return buf;
        }

        /** 整数2次元配列を受信するメソッドです
         * @return データが見つからなかった場合 null */
        public short[][] GetShortDoubleArray()
        {
            int len = GetInt();

            if (len < 0)
            {
                return null;
            }

            short[][] buf = new short[len][];
            for (int i = 0; i < buf.Length; i++)
            {
                buf[i] = new short[GetInt()];
                for (int j = 0; j < buf[i].Length; j++)
                {
                    buf[i][j] = GetShort();
                }
            }
            return buf;
        }
        
        /// <summary>
        /// Pieces from the last Init and the index of the next one to read; both are shared by
        /// every Get method.
        /// </summary>
        private String[] stream_;
        private int pos_;
        private const String DEF_SPLIT = "\t";
    }
}
