// The game's server stand-in: the server's side of the SRP-6 login of the client's
// Cryptography/SecureRemotePassword.cs, built on the client's own BigInteger and hash helpers so
// that both sides compute the same numbers.
using System;
using Cryptography;

namespace GameServer
{
    public class SrpServer
    {
        static readonly SecureRemotePassword P = new SecureRemotePassword();

        BigInteger v;
        BigInteger b;
        public BigInteger Salt;
        public BigInteger B;
        public byte[] SessionKey;
        public byte[] M2;

        /// <summary>The account's password, as the client derives it from its device id.</summary>
        public static string Password(string device)
        {
            return HashUtilities.CalculateMD5Hash(device + "SALT_PLACEHOLDER" + device.Substring(1, 3));
        }

        /// <summary>A new salt and the verifier v = g^x of the password, both as hex.</summary>
        public static void MakeVerifier(string password, out string salt, out string verifier)
        {
            SecureRemotePassword srp = new SecureRemotePassword("", password);
            srp.Salt = SecureRemotePassword.RandomNumber();
            salt = Convert.ToHexString(srp.Salt.getBytes());
            verifier = Convert.ToHexString(P.Generator.modPow(srp.CredentialsHash, P.Modulus).getBytes());
        }

        static BigInteger Read(byte[] bytes)
        {
            return new BigInteger(HashUtilities.AddZeroFirst(bytes));
        }

        /// <summary>B = kv + g^b; left unreduced so that B - kv is g^b on the client's side.</summary>
        public SrpServer(string salt, string verifier)
        {
            Salt = Read(Convert.FromHexString(salt));
            v = Read(Convert.FromHexString(verifier));
            b = SecureRemotePassword.RandomNumber();
            B = P.Multiplier * v + P.Generator.modPow(b, P.Modulus);
        }

        /// <summary>Checks the client's M1 = H(A, B, S); on success sets the session key S and
        /// the answer M2 = H(A, M1, S).</summary>
        public bool Verify(byte[] a, byte[] m1)
        {
            BigInteger A = Read(a);
            BigInteger u = P.Hash(A, B);
            BigInteger S = (A * v.modPow(u, P.Modulus)).modPow(b, P.Modulus);
            BigInteger M = P.Hash(A, B, S);
            if (Convert.ToHexString(M.getBytes()) != Convert.ToHexString(Read(m1).getBytes()))
            {
                return false;
            }
            SessionKey = S.getBytes();
            M2 = P.Hash(A, M, S).getBytes();
            return true;
        }
    }
}
