/*
 * Converts between bytes and Base64 text through static methods; string input is read as UTF-8,
 * and decoding reports bad input as null rather than as an exception.
 */
using System;
namespace bririlin
{
namespace unity
{
namespace util
{
    public class Base64
    {
        private Base64(){}

        /// <summary>
        /// Returns null on malformed input instead of throwing.
        /// </summary>
        public static byte[] Decode(byte[] bytes)
        {
            return Decode(System.Text.Encoding.UTF8.GetString(bytes));
        }
        public static byte[] Decode(string str)
        {
            try{
                return System.Convert.FromBase64String(str);
            }catch(Exception){
                // A null string also ends up here, because FromBase64String throws on null.
                return null;
            }
        }

        public static string Encode(byte[] bytes)
        {
            return Convert.ToBase64String(bytes);
        }

        public static string Encode(string str)
        {
            // The text is turned into UTF-8 bytes before encoding.
            return Encode(System.Text.Encoding.UTF8.GetBytes(str));
        }
    }
}
}
}
