/*
 * Implements the RC4 stream cipher: the constructor runs the key schedule over a 256-byte
 * permutation, and each Process call XORs bytes in place with the next keystream bytes. Encrypting
 * and decrypting are therefore the same call, and the keystream carries on across calls, so their
 * order matters.
 */
using UnityEngine;

namespace Cryptography
{
    public class ARC4
    {

        /// <summary>
        /// RC4 permutation of 0..255; x and y are its two running indices, kept between Process
        /// calls.
        /// </summary>
        private readonly byte[] state;
        private byte x;
        private byte y;

        public ARC4(byte[] key)
        {
            this.state = new byte[0x100];
            this.x = this.y = 0;
            this.KeySetup(key);
        }

        public int Process(byte[] buffer, int start, int count)
        {
            // Output overwrites the input at the same offsets, and the return value is always
            // count.
            return InternalTransformBlock(buffer, start, count, buffer, start);
        }

        private void KeySetup(byte[] key)
        {
            byte index1 = 0;
            byte index2 = 0;
            for (int counter = 0; counter < 256; counter++)
                state[counter] = (byte)counter;
            x = 0;
            y = 0;
            for (int counter = 0; counter < 256; counter++)
            {
                // An empty key throws at this first key read; all index arithmetic wraps mod 256
                // through the byte casts.
                index2 = (byte)(key[index1] + state[counter] + index2);
                byte tmp = state[counter];
                state[counter] = state[index2];
                state[index2] = tmp;
                index1 = (byte)((index1 + 1) % key.Length);
            }
        }

        private int InternalTransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            for (int counter = 0; counter < inputCount; ++counter)
            {
                x = (byte)(x + 1);
                y = (byte)(state[x] + y);

                byte tmp = state[x];
                state[x] = state[y];
                state[y] = tmp;

                byte xorIndex = (byte)(state[x] + state[y]);
                outputBuffer[outputOffset + counter] = (byte)(inputBuffer[inputOffset + counter] ^ state[xorIndex]);
            }
            return inputCount;
        }
    }
}
