/*
 * Turns strings into Base64 ciphertext and back, using a 256-entry permutation built once from a
 * key string. The constructor builds keyCodes. encode runs the UTF-8 bytes through Crypt and
 * Base64-encodes the result. decode removes the Base64 and runs the same Crypt again, because XOR
 * with the same byte stream undoes itself. Each Crypt call starts from its own copy of keyCodes,
 * so calls never affect one another.
 */
using System;
using System.Collections;
using System.Text;
 
namespace EvvoVex {
    /// <summary>
    /// 暗号処理
    /// </summary>
    public class LUNetCrypt {
        /// <summary>
        /// Holds a permutation of 0..255 as boxed ints; it is set once in MakeKeyCode and only read
        /// after that.
        /// </summary>
        private ArrayList keyCodes;

        private static int KEYLENGTH = 256;

        public LUNetCrypt(string key) {
            MakeKeyCode(key);
        }
     
        public string encode(string plain) {
            byte[] data = Encoding.UTF8.GetBytes(plain);
            byte[] bin =Crypt(data);
            return System.Convert.ToBase64String(bin);
        }

        public string decode(string crypt) {
            byte[] data = System.Convert.FromBase64String(crypt);
            byte[] plain = Crypt(data);
            return Encoding.UTF8.GetString(plain);
        }
     
        private void MakeKeyCode(string key) {
            string keyStr = key;

            ArrayList keycodes = new ArrayList();
            ArrayList temp = new ArrayList();

            // The key needs at least one character, because an empty key makes a % keyLength
            // divide by zero and throw. Each char is used by its int value, so a key of "ab" gives
            // 97, 98, 97, 98 and so on.
            int keyLength = keyStr.Length;
            int a;
            for (a = 0; a < KEYLENGTH; ++a) {
                temp.Add((int) keyStr[a % keyLength]);
                keycodes.Add(a);
            }

            int b;
            // Mixes the identity table with the repeated key. For the key "ab", step 0 gives b =
            // (0 + 0 + 97) % 256 = 97 and swaps entries 0 and 97.
            for (a = b = 0; a < KEYLENGTH; ++a) {
                int keycode = (int) keycodes[a];
                int td = (int) temp[a];
                b = (b + keycode + td) % KEYLENGTH;
                keycodes[a] = keycodes[b];
                keycodes[b] = keycode;
            }
            keyCodes = keycodes;
        }
     
        private byte[] Crypt(byte[] data)
        {
            // Copies the table so that the swaps below never change keyCodes; without the copy, a
            // second call would draw a different stream and decode would not restore encode's
            // input.
            ArrayList key = new ArrayList(keyCodes);
            int dataLength = data.Length;
            byte[] inData = new byte[dataLength];
            data.CopyTo(inData, 0);
            byte[] outData = new byte[dataLength];
            int a, b;
            for (int j = a = b = 0; j < dataLength; ++j) {
                // a advances by one and b by the current entry, both wrapping at 256, and the two
                // entries are swapped before each output byte.
                a = (a + 1) % KEYLENGTH;
                b = (b + (int) key[a]) % KEYLENGTH;
                object o = key[a];
                key[a] = key[b];
                key[b] = o;
                int K =
                    ((int) key[a] +
                     (int) key[b]) % KEYLENGTH;
                // Each output byte is the input byte XORed with key[K]; the output has the same
                // length as the input, and an empty input gives an empty array.
                outData[j] = (byte) ((int) inData[j] ^ (int) key[K]);
            }
            return outData;
        }
    }
}
