// Stand-in for the LZMA SDK coder (SevenZip.Compression.LZMA Encoder/Decoder) that
// CompressioManager calls: a thin adapter that hands the work on to SharpCompress.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip
{
    public enum CoderPropID
    {
        DefaultProp = 0, DictionarySize, UsedMemorySize, Order, BlockSize, PosStateBits, LitContextBits,
        LitPosBits, NumFastBytes, MatchFinder, MatchFinderCycles, NumPasses, Algorithm, NumThreads, EndMarker
    }
}

namespace SevenZip.Compression.LZMA
{
    /// <summary>Encodes with SharpCompress's LZMA encoder; pb, lc and lp stay at its 2, 3, 0.</summary>
    public class Encoder : ISetCoderProperties, IWriteCoderProperties
    {
        int dictionarySize = 1 << 22, numFastBytes = 32;
        bool endMarker;

        LzmaEncoderProperties Properties => new LzmaEncoderProperties(endMarker, dictionarySize, numFastBytes);

        /// <summary>
        /// Only the dictionary size, fast-byte count and end-marker flag are kept, and every other
        /// ID, including PosStateBits, LitContextBits and LitPosBits, is silently ignored, whereas
        /// the LZMA SDK encoder applies those settings.
        /// </summary>
        public void SetCoderProperties(CoderPropID[] propIDs, object[] properties)
        {
            for (int i = 0; i < propIDs.Length; i++)
                switch (propIDs[i])
                {
                    case CoderPropID.DictionarySize: dictionarySize = (int)properties[i]; break;
                    case CoderPropID.NumFastBytes: numFastBytes = (int)properties[i]; break;
                    case CoderPropID.EndMarker: endMarker = (bool)properties[i]; break;
                }
        }

        public void WriteCoderProperties(Stream outStream)
        {
            byte[] props = new LzmaStream(Properties, false, Stream.Null).Properties;
            outStream.Write(props, 0, props.Length);
        }

        /// <summary>
        /// The progress argument is never called here, while the LZMA SDK encoder reports its
        /// progress through it.
        /// </summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            using (var lzma = new LzmaStream(Properties, false, new KeepOpen(outStream)))
            {
                byte[] buffer = new byte[1 << 16];
                long left = inSize < 0 ? long.MaxValue : inSize;
                int n;
                while (left > 0 && (n = inStream.Read(buffer, 0, (int)Math.Min(buffer.Length, left))) > 0)
                {
                    lzma.Write(buffer, 0, n);
                    left -= n;
                }
            }
        }

        sealed class KeepOpen : Stream
        {
            readonly Stream inner;
            public KeepOpen(Stream inner) { this.inner = inner; }
            public override bool CanRead => false;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => inner.Length;
            public override long Position { get => inner.Position; set => inner.Position = value; }
            public override void Flush() => inner.Flush();
            public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
            public override void Write(byte[] buffer, int offset, int count) => inner.Write(buffer, offset, count);
        }
    }

    public class Decoder : ISetDecoderProperties
    {
        readonly SharpCompress.Compressors.LZMA.Decoder decoder = new SharpCompress.Compressors.LZMA.Decoder();

        public void SetDecoderProperties(byte[] properties) => decoder.SetDecoderProperties(properties);

        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
            => decoder.Code(inStream, outStream, inSize, outSize, null);
    }
}
