/*
 * Encrypts and decrypts strings with DES in the provider's default CBC mode with PKCS7 padding,
 * turning UTF-8 text into Base64 ciphertext and back. Both directions build the key from the first
 * 8 characters of mKey and reuse those same bytes as the IV. A value therefore round-trips only
 * through an instance whose key has the same first 8 characters.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

namespace CyroZa
{
    /// <summary>  
    /// DES加密/解密类。
    /// </summary>  
    public sealed class DESEncrypt
    {
        private string mKey;
        private DESCryptoServiceProvider mProvider;
        public DESEncrypt(string key = "YOUR_DES_KEY_HERE")
        {
            mKey = key;
            mProvider = new DESCryptoServiceProvider();
        }

        /// <summary>  
        /// 密钥,至少8位,只取前8位. 
        /// </summary>  
        public String Key
        {
            get { return mKey; }
            set { mKey = value; }
        }

        /// <summary>  
        /// DES加密字符串  
        /// </summary>  
        /// <param name="encryptString">待加密的字符串</param>  
        /// <returns>加密后的字符串</returns>  
        public string Encrypt(string encryptString)
        {
            // Substring throws if the key has fewer than 8 characters. DES also needs exactly 8
            // key bytes, so each of those characters must encode to one UTF-8 byte, as ASCII
            // characters do.
            byte[] keyBytes = Encoding.UTF8.GetBytes(mKey.Substring(0, 8));
            byte[] rgbIV = keyBytes;
            byte[] inputByteArray = Encoding.UTF8.GetBytes(encryptString);
            MemoryStream mStream = new MemoryStream();
            CryptoStream cStream = new CryptoStream(mStream, mProvider.CreateEncryptor(keyBytes, rgbIV), CryptoStreamMode.Write);
            cStream.Write(inputByteArray, 0, inputByteArray.Length);
            // FlushFinalBlock writes the padded last block, without which mStream would lack the
            // trailing partial block. For example, 5 input bytes become one 8-byte block, which is
            // 12 Base64 characters.
            cStream.FlushFinalBlock();
            return Convert.ToBase64String(mStream.ToArray());
        }

        /// <summary>  
        /// DES解密字符串  
        /// </summary>  
        /// <param name="decryptString">待解密的字符串</param>  
        /// <returns>解密后的字符串</returns>  
        public string Decrypt(string decryptString)
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(mKey.Substring(0, 8));
            byte[] rgbIV = keyBytes;
            byte[] inputByteArray = Convert.FromBase64String(decryptString);
            MemoryStream mStream = new MemoryStream();
            CryptoStream cStream = new CryptoStream(mStream, mProvider.CreateDecryptor(keyBytes, rgbIV), CryptoStreamMode.Write);

            cStream.Write(inputByteArray, 0, inputByteArray.Length);
            // A wrong key or corrupted ciphertext usually surfaces here as a
            // CryptographicException from the padding check, while malformed Base64 has already
            // thrown at FromBase64String.
            cStream.FlushFinalBlock();
            return Encoding.UTF8.GetString(mStream.ToArray());
        }
    }
}
