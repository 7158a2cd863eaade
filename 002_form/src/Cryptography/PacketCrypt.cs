namespace Cryptography
{
    /// <summary>
    /// Ciphers the packet headers once the game server is entered: one ARC4 stream for what the
    /// client sends and one for what it receives, both keyed with the SRP session key.
    /// </summary>
    public class PacketCrypt
    {
        private readonly ARC4 encryptor;
        private readonly ARC4 decryptor;

        public PacketCrypt(byte[] sessionKey)
        {
            encryptor = new ARC4(sessionKey);
            decryptor = new ARC4(sessionKey);
        }

        public void Encrypt(byte[] data, int start, int count)
        {
            encryptor.Process(data, start, count);
        }

        public void Decrypt(byte[] data, int start, int count)
        {
            decryptor.Process(data, start, count);
        }
    }
}
