/*
 * Turns strings into "[ENCRYPTED]" plus Base64 using AES-128 in CBC mode with PKCS7 padding. The
 * key and IV are built from fixed constants, and Decrypt reverses the process.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Text;

namespace Garvaren.Library
{
    public class Crypt
    {
        /// <summary>
        /// Both strings must encode to exactly 16 UTF-8 bytes to fit the 128-bit key and block size
        /// set below.
        /// </summary>
        private const string AesIV = @"AES_IV__16_BYTES";
        private const string AesKey = @"AES_KEY_16_BYTES";

        public static string Encrypt(string text)
        {
        	// AES暗号の文字列を変換する
        	RijndaelManaged aes = new RijndaelManaged();
        	aes.BlockSize = 128;
        	aes.KeySize = 128;
        	aes.Padding = PaddingMode.PKCS7;
        	aes.Mode = CipherMode.CBC;
	        aes.Key = Encoding.UTF8.GetBytes(AesKey);
	        aes.IV = Encoding.UTF8.GetBytes(AesIV);

        	ICryptoTransform encrypt = aes.CreateEncryptor();

	        MemoryStream memStream = new MemoryStream();
	        CryptoStream encryptStream = new CryptoStream(memStream, encrypt, CryptoStreamMode.Write);
	        byte[] bytes = Encoding.UTF8.GetBytes(text);
    		encryptStream.Write(bytes, 0, bytes.Length);
	        encryptStream.FlushFinalBlock();
	        byte[] encrypted = memStream.ToArray();

        	return "[ENCRYPTED]" + Convert.ToBase64String(encrypted);
        }

        public static string Decrypt(string cryptText)
        {
        	// Regex.Replace removes every occurrence of the marker, not only the leading one;
        	// unmarked text is decoded as plain Base64.
        	if( cryptText.StartsWith("[ENCRYPTED]" ) ) cryptText = Regex.Replace(cryptText, @"\[ENCRYPTED\]", "");
        	// AES暗号の文字列を変換する
        	RijndaelManaged aes = new RijndaelManaged();
        	aes.BlockSize = 128;
        	aes.KeySize = 128;
        	aes.Padding = PaddingMode.PKCS7;
        	aes.Mode = CipherMode.CBC;
	        aes.Key = Encoding.UTF8.GetBytes(AesKey);
	        aes.IV = Encoding.UTF8.GetBytes(AesIV);

        	ICryptoTransform decrypt = aes.CreateDecryptor();
            try
            {
    	        byte[] encrypted = Convert.FromBase64String(cryptText);

	            // Plaintext is never longer than its PKCS7-padded ciphertext, so this buffer is
	            // large enough; len gives the real byte count.
	            byte[] bytes = new byte[encrypted.Length];
	            CryptoStream decryptStream = new CryptoStream(new MemoryStream(encrypted), decrypt, CryptoStreamMode.Read);
                int len = decryptStream.ReadAtLeast(bytes, bytes.Length, false);

	            string decryptText = Encoding.UTF8.GetString(bytes, 0, len);
	            return decryptText;
            }
            catch
            {
                // Any failure, such as bad Base64 or wrong padding, returns an empty string
                // instead of throwing.
                return "";
            }
	    }
    }
}
