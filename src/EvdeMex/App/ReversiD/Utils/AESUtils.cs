/*
 * Turns a string, in place, into hex text of its encrypted UTF-8 bytes after lzip compression at
 * level 9, and reverses that. Compression is optional on both sides. Encoding falls back to
 * encrypting the raw bytes, and decoding falls back to the decrypted bytes when decompression
 * fails, so either form decodes.
 */
using System;
using EvdeMex.App.ReversiD.Services;

namespace EvdeMex.App.ReversiD.Utils
{
    public class AESUtils
    {
        /// <summary>
        /// The key is read once, at type initialization, from the REVERSID_AES_KEY environment
        /// variable, with a built-in default otherwise. Encoding and decoding must use the same
        /// key.
        /// </summary>
        private static readonly string AESKEY = Environment.GetEnvironmentVariable("REVERSID_AES_KEY") ?? "YOUR_AES_KEY";

        public AESUtils() {
        }

        public static void ToZipAndEncode(ref String data)
        {
            var bytes = System.Text.Encoding.UTF8.GetBytes(data);
            var compressedBytes = new byte[0];

            var result = lzip.compressBuffer(bytes, ref compressedBytes, 9);
            if (!result)
            {//圧縮に失敗したら 非圧縮バイト列を使う
                var encryptedBytes = AES.EncryptBytesToBytes(AESKEY, bytes);
                data = AES.ToHexString(encryptedBytes);
                return;
            }
            var encryptedBytes2 = AES.EncryptBytesToBytes(AESKEY, compressedBytes);
            data = AES.ToHexString(encryptedBytes2);
        }

        public static void ToDecodeAndUnzip(ref String data)
        {
            var encryptedBytes = Services.AES.FromHexString(data);
            var compressedBytes = Services.AES.DecryptBytesFromBytes(AESKEY, encryptedBytes);
            var outBuffer = new byte[0];

            var result = lzip.decompressBuffer(compressedBytes, ref outBuffer);
            if (!result) {
                // 解凍失敗したら 非圧縮バイト列を使う
                outBuffer = compressedBytes ?? new byte[0];
            }

            // A null decryption result ends up as an empty string here.
            data = System.Text.Encoding.UTF8.GetString(outBuffer);
        }

    }
}
