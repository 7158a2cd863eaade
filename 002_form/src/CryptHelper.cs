/*
 * Encrypts and decrypts strings with Rijndael, using a key taken from the UTF-8 bytes of Key and
 * an IV taken from _key1. Ciphertext travels as Base64. AESDecrypt only reverses AESEncrypt when
 * both use the same Key and IV.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;

public class CryptHelper
{
private static byte[] _key1 = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
	

     private static string Key
     {
        get{
			return "PLACEHOLDER_KEY_";
		}
     }
 
    public static string AESEncrypt(string plainText)
    {
        SymmetricAlgorithm sa = Rijndael.Create();
        byte[] inputByteArray = Encoding.UTF8.GetBytes(plainText);
        // Key's UTF-8 byte length must be a valid Rijndael key size (16, 24 or 32 bytes), or
        // setting sa.Key throws.
        sa.Key = Encoding.UTF8.GetBytes(Key);
		sa.IV = _key1;
        byte[] resultArray;
        using (MemoryStream ms = new MemoryStream())
        {
            using (CryptoStream cs = new CryptoStream(ms, sa.CreateEncryptor(), CryptoStreamMode.Write))
            {
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                // FlushFinalBlock writes the padded last block, so ToArray must come after it or
                // the final block would be missing.
                cs.FlushFinalBlock();
                resultArray = ms.ToArray();
                cs.Close();
                ms.Close();
            }
        }
        return Convert.ToBase64String(resultArray);
    }

    public static string AESDecrypt(string showText)
    {
        byte[] inputByteArray = Convert.FromBase64String(showText);
        SymmetricAlgorithm sa = Rijndael.Create();
        sa.Key = Encoding.UTF8.GetBytes(Key);
		sa.IV = _key1;
        byte[] resultArray = new byte[inputByteArray.Length];
        using (MemoryStream ms = new MemoryStream(inputByteArray))
        {
            using (CryptoStream cs = new CryptoStream(ms, sa.CreateDecryptor(), CryptoStreamMode.Read))
            {
                // The buffer is sized to the ciphertext, which is never shorter than the
                // plaintext, so unfilled trailing bytes stay zero. The Replace below strips them,
                // along with any NUL characters in the text itself.
                cs.Read(resultArray, 0, resultArray.Length);
                cs.Close();
                ms.Close();
            }
        }
        return Encoding.UTF8.GetString(resultArray).Replace("\0", string.Empty);
    }
 }
