using System;
using System.Security.Cryptography;
using System.Text;

namespace AlsaVik
{
    /// <summary>
    /// Class to contain functions to assist with encryption and decryption of strings
    /// </summary>
    public class xCryptogram
    {
        #region Constant

        /// <summary>
        /// The size of an IV
        /// </summary>
        public const byte SIZE_IV = 16;

        /// <summary>
        /// The size of a key
        /// </summary>
        public const byte SIZE_KEY = 32;

        #endregion

        #region Data Encryption

        /// <summary>
        /// The ASCII overloads use one byte per character, so a 16-character IV and a 32-character
        /// key give the sizes in SIZE_IV and SIZE_KEY. Non-ASCII characters become '?'.
        /// </summary>
        public static string EncryptString(string data, string iv, string key)
        {
            return EncryptString(data, Encoding.ASCII.GetBytes(iv), Encoding.ASCII.GetBytes(key));
        }

        /// <summary>
        /// Encrypts a string with Rijndael encryption
        /// </summary>
        /// <param name="data">the string to encrypt</param>
        /// <param name="iv">the Initial Vector used in encrypting the string</param>
        /// <param name="key">the Key used in encrypting the string</param>
        /// <returns>the encrypted string in Base64 format</returns>
        public static string EncryptString(string data, byte[] iv, byte[] key)
        {
            // UTF-8 here must match the UTF-8 decoding in DecryptString, so that non-ASCII text
            // survives a round trip.
            byte[] pbData = Encrypt(Encoding.UTF8.GetBytes(data), iv, key);
            if (pbData == null)
                return null;

            return System.Convert.ToBase64String(pbData);
        }

        public static byte[] Encrypt(byte[] data, string iv, string key, int DataSize = 0, int DataOffset = 0)
        {
            return Encrypt(data, Encoding.ASCII.GetBytes(iv), Encoding.ASCII.GetBytes(key), DataSize, DataOffset);
        }

        /// <summary>
        /// Encrypts a byte array with Rijndael encryption
        /// </summary>
        /// <param name="data">the source byte array</param>
        /// <param name="iv">the Initial Vector used in encrypting the data</param>
        /// <param name="key">the Key used in encrypting the data</param>
        /// <returns>the encrypted data as a byte[]</returns>
        public static byte[] Encrypt(byte[] data, byte[] iv, byte[] key, int DataSize = 0, int DataOffset = 0)
        {
            // Cryptography Version
            if (DataSize == 0) DataSize = data.Length - DataOffset;
            // Any failure, such as a wrong key or IV length, returns null and does not throw.
            // Callers must check for null.
            try
            {
                using (RijndaelManaged cryptoProvider = new System.Security.Cryptography.RijndaelManaged())
                {
                    cryptoProvider.Key = key;
                    cryptoProvider.IV = iv;

                    using ICryptoTransform encryptor = cryptoProvider.CreateEncryptor(cryptoProvider.Key, cryptoProvider.IV);

                    // RijndaelManaged defaults to CBC mode with PKCS7 padding, so the output is
                    // rounded up to the next 16-byte block. For example, 20 bytes in gives 32
                    // bytes out.
                    return encryptor.TransformFinalBlock(data, DataOffset, DataSize);
                }
            }
            catch
            {
                return null;
            }
        }

        #endregion

        #region Data Decryption

        public static string DecryptString(string data, string iv, string key)
        {
            // Base64 is decoded outside the try, so malformed text throws FormatException instead
            // of returning null.
            byte[] pbData = System.Convert.FromBase64String(data);
            return DecryptString(pbData, iv, key);
        }

        /// <summary>
        /// Decrypts a string with Rijndael encryption
        /// </summary>
        /// <param name="data">the string to decrypt</param>
        /// <param name="iv">the Initial Vector used in decrypting the string</param>
        /// <param name="key">the Key used in decrypting the string</param>
        /// <returns>the decrypted string in UTF-8</returns>
        public static string DecryptString(byte[] data, string iv, string key, int DataSize = 0, int DataOffset = 0)
        {
            byte[] pbData = Decrypt(data, Encoding.ASCII.GetBytes(iv), Encoding.ASCII.GetBytes(key), DataSize, DataOffset);
            if (pbData == null) return null;

            return System.Text.Encoding.UTF8.GetString(pbData);
        }

        public static byte[] Decrypt(byte[] data, string iv, string key, int DataSize = 0, int DataOffset = 0)
        {
            return Decrypt(data, Encoding.ASCII.GetBytes(iv), Encoding.ASCII.GetBytes(key), DataSize, DataOffset);
        }

        /// <summary>
        /// Decrypts a byte array with Rijndael encryption
        /// </summary>
        /// <param name="data">the data to decrypt</param>
        /// <param name="iv">the Initial Vector used in decrypting the data</param>
        /// <param name="key">the Key used in decrypting the data</param>
        /// <returns>the decrypted data as a byte[]</returns>
        public static byte[] Decrypt(byte[] data, byte[] iv, byte[] key, int DataSize = 0, int DataOffset = 0)
        {
            if (DataSize == 0) DataSize = data.Length - DataOffset;
            // Cryptography Version
            try
            {
                using (RijndaelManaged cryptoProvider = new System.Security.Cryptography.RijndaelManaged())
                {
                    cryptoProvider.Key = key;
                    cryptoProvider.IV = iv;

                    using ICryptoTransform decryptor = cryptoProvider.CreateDecryptor(cryptoProvider.Key, cryptoProvider.IV);

                    // A wrong key or IV usually fails padding removal and returns null here; it
                    // can also return garbage bytes without failing.
                    return decryptor.TransformFinalBlock(data, DataOffset, DataSize);
                }
            }
            catch
            {
                return null;
            }
        }

        #endregion
    }
}
