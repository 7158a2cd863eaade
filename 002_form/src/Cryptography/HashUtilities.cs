using System;
using System.Security.Cryptography;
using System.Text;

namespace Cryptography
{
    /// <summary>
    /// Hashing helpers for the SRP login. A hash runs over the brokers' bytes one after another;
    /// a string gives its UTF-8 bytes, a BigInteger its big-endian bytes (BigInteger.getBytes).
    /// </summary>
    public static class HashUtilities
    {
        public class HashDataBroker
        {
            internal readonly byte[] RawData;

            public HashDataBroker(byte[] data)
            {
                RawData = data;
            }

            public static implicit operator HashDataBroker(byte[] data)
            {
                return new HashDataBroker(data);
            }

            public static implicit operator HashDataBroker(string text)
            {
                return new HashDataBroker(Encoding.UTF8.GetBytes(text));
            }

            public static implicit operator HashDataBroker(BigInteger integer)
            {
                return new HashDataBroker(integer.getBytes());
            }
        }

        public static BigInteger HashToBigInteger(HashAlgorithm algorithm, params HashDataBroker[] brokers)
        {
            int length = 0;
            foreach (HashDataBroker broker in brokers)
            {
                length += broker.RawData.Length;
            }
            byte[] data = new byte[length];
            int offset = 0;
            foreach (HashDataBroker broker in brokers)
            {
                Buffer.BlockCopy(broker.RawData, 0, data, offset, broker.RawData.Length);
                offset += broker.RawData.Length;
            }
            lock (algorithm)
            {
                return new BigInteger(algorithm.ComputeHash(data));
            }
        }

        /// <summary>MD5 of the UTF-8 text, as 32 upper-case hex digits.</summary>
        public static string CalculateMD5Hash(string input)
        {
            using (MD5 md5 = MD5.Create())
            {
                return ArrayToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input)));
            }
        }

        /// <summary>The bytes as upper-case hex digits, two a byte.</summary>
        public static string ArrayToString(byte[] data)
        {
            StringBuilder builder = new StringBuilder(data.Length * 2);
            foreach (byte b in data)
            {
                builder.Append(b.ToString("X2"));
            }
            return builder.ToString();
        }

        /// <summary>Puts a zero byte in front, so the big-endian value reads as positive.</summary>
        public static byte[] AddZeroFirst(byte[] data)
        {
            byte[] result = new byte[data.Length + 1];
            Buffer.BlockCopy(data, 0, result, 1, data.Length);
            return result;
        }
    }
}
