/*
 * Encrypts and decrypts with AES through RijndaelManaged, using its default CBC mode, PKCS7
 * padding and 128-bit block. The key is the UTF-8 bytes of a string, so it must encode to 16, 24
 * or 32 bytes. Each encryption makes a fresh IV and puts it before the ciphertext, and the decrypt
 * methods split those 16 bytes off again. The string pair carries this as hex text, the byte pair
 * as raw bytes.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using EvdeMex.App.ReversiD.Utils;

/// <summary>
/// Cf.) http://msdn.microsoft.com/ja-jp/library/system.security.cryptography.rijndaelmanaged.aspx
/// </summary>
namespace EvdeMex.App.ReversiD.Services
{
  public static class AES
  {
    public static byte[] FromHexString(string str)
    {
      // Reads two hex digits per byte, so "0aff" gives 10 and 255. An odd trailing character is
      // ignored, and a non-hex pair throws FormatException.
      var length = str.Length / 2;
      var result = new byte[length];
      for (var i = 0; i < length; ++i)
      {
        result[i] = Convert.ToByte(str.Substring(i * 2, 2), 16);
      }
      return result;
    }

    public static string ToHexString(byte[] bytes)
    {
      var sb = new StringBuilder();
      var max = bytes.Length;
      for (var i = 0; i < max; ++i)
      {
        // Each byte value indexes a lookup table of strings. FromHexString and
        // DecryptStringFromBytes read the result back at two characters per byte.
        sb.Append( CharUtils.ByteToString[ bytes[i] ] );
      }
      return sb.ToString();
    }
    

    //================================================
    // AES Encryption by string
    //================================================
    public static string EncryptStringToBytes(string key, string plainText)
    {
      // An empty string is rejected the same way as null.
      if (plainText == null || plainText.Length <= 0)
      {
        throw new ArgumentNullException("plainText");
      }
      
      string hex;
      using (var myRijndael = new RijndaelManaged())
      {
        myRijndael.Key = Encoding.UTF8.GetBytes(key);
        // A new IV on each call means the same plaintext encrypts differently each time.
        myRijndael.GenerateIV();

        byte[] encrypted;
        using (var encryptor = myRijndael.CreateEncryptor(myRijndael.Key, myRijndael.IV))
        {
          using (var msEncrypt = new MemoryStream())
          {
            using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
            {
              // Disposing the writer closes the CryptoStream, which writes the final padded block.
              // That is why ToArray comes after this block; it still works on the closed
              // MemoryStream.
              using (var swEncrypt = new StreamWriter(csEncrypt))
              {
                swEncrypt.Write(plainText);
              }
              encrypted = msEncrypt.ToArray();
            }
          }
        }
        // The output is 32 hex characters of IV followed by the ciphertext. For example, 5
        // plaintext bytes pad to one 16-byte block, giving 64 characters in all.
        hex = ToHexString(myRijndael.IV) + ToHexString(encrypted);
      }
      return hex;
    }

    public static string DecryptStringFromBytes(string key, string cText)
    {
      // The first 32 characters are the 16-byte IV. A wrong key or damaged text typically throws
      // CryptographicException when the padding check fails.
      var iv = FromHexString(cText.Substring(0, 32));
      var encrypted = FromHexString(cText.Substring(32));
      
      string plaintext;
      using (var myRijndael = new RijndaelManaged())
      {
        myRijndael.Key = Encoding.UTF8.GetBytes(key);
        myRijndael.IV = iv;
        
        using (var decryptor = myRijndael.CreateDecryptor(myRijndael.Key, myRijndael.IV))
        {
          using (var msDecrypt = new MemoryStream(encrypted))
          {
            using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
            {
              using (var srDecrypt = new StreamReader(csDecrypt))
              {
                plaintext = srDecrypt.ReadToEnd();
              }
            }
          }
        }
      }
      return plaintext;
    }
    
    
    //================================================
    // AES Encryption by bytes
    //================================================
    public static byte[] DecryptBytesFromBytes(string key, byte[] cOriginal)
    {
      var iv = new byte[16];
      // Input shorter than 16 bytes makes this copy throw ArgumentException.
      Array.Copy(cOriginal, iv, 16);  // cOriginal[0] ~ cOriginal[15] をAESのivの元に
      var encrypted = new byte[cOriginal.Length - 16];
      Array.Copy(cOriginal, 16, encrypted, 0, cOriginal.Length - 16);  // cOriginal[16] ~ cOriginal[last] をencryptedへ

      // Before each read, plain always has at least 1024 free bytes past copyIndex, because it
      // grows by 1024 after every read, including the final empty one.
      var plain = new byte[1024];
      int copyIndex = 0;

      using (var myRijndael = new RijndaelManaged())
      {
        myRijndael.Key = Encoding.UTF8.GetBytes(key);
        myRijndael.IV = iv;

        using (var decryptor = myRijndael.CreateDecryptor(myRijndael.Key, myRijndael.IV))
        {
          using (var msDecrypt = new MemoryStream(encrypted))
          {
            using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
            {
              using (var brDecrypt = new BinaryReader(csDecrypt))
              {
                var buffer = brDecrypt.ReadBytes(1024);
                Array.Copy(buffer, 0, plain, copyIndex, buffer.Length);
                
                var newbuffer = new byte[plain.Length + 1024];
                Array.Copy(plain, newbuffer, plain.Length);
                plain = newbuffer;
                copyIndex += buffer.Length;

                // ReadBytes returns fewer than 1024 bytes only at the end of the stream, and an
                // empty array ends the loop. Example: 1500 plaintext bytes are read as 1024, 476
                // and 0, leaving copyIndex at 1500 in a 4096-byte buffer.
                while (buffer.Length > 0)
                {
                  buffer = brDecrypt.ReadBytes(1024);
                  Array.Copy(buffer, 0, plain, copyIndex, buffer.Length);
                  
                  newbuffer = new byte[plain.Length + 1024];
                  Array.Copy(plain, newbuffer, plain.Length);
                  plain = newbuffer;
                  copyIndex += buffer.Length;
                }
              }
            }
          }
        }
      }
      // Trims the spare capacity so the result holds exactly the decrypted bytes.
      Array.Resize(ref plain, copyIndex);
      return plain;
    }


    public static byte[] EncryptBytesToBytes(string key, byte[] original)
    {
      if (original == null || original.Length <= 0)
      {
        throw new ArgumentNullException("no original byte-data");
      }
      
      byte[] encrypted;
      byte[] result;
      using (var myRijndael = new RijndaelManaged())
      {
        myRijndael.Key = Encoding.UTF8.GetBytes(key);
        myRijndael.GenerateIV();  // 省略されないならcOriginal[0] ~ cOriginal[15] をAESのivの元に

        using (var encryptor = myRijndael.CreateEncryptor(myRijndael.Key, myRijndael.IV))
        {
          using (var msEncrypt = new MemoryStream())
          {
            using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
            {
              using (var brEncrypt = new BinaryWriter(csEncrypt))
              {
                // BinaryWriter writes the array as raw bytes with no length prefix, so decryption
                // returns exactly these bytes.
                brEncrypt.Write(original);
              }
              encrypted = msEncrypt.ToArray();
            }
          }
        }

        // The result is the 16-byte IV followed by the ciphertext, which is the layout
        // DecryptBytesFromBytes expects.
        result = new byte[myRijndael.IV.Length + encrypted.Length];
        Array.Copy(myRijndael.IV, result, myRijndael.IV.Length);
        Array.Copy(encrypted, 0, result, myRijndael.IV.Length, encrypted.Length);
      }
      return result;
    }
  }
}
