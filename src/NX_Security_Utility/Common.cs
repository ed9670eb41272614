/*
 * Holds a user record's name, password and level strings with fixed length limits, and converts
 * strings to and from DES ciphertext. Every Encryption method builds its own provider with the
 * same static key, ECB mode and PKCS7 padding, so no cipher state carries between calls.
 * EncryptToString pairs with Decrypt(string) through Base64 text, and Encrypt pairs with
 * Decrypt(byte[], Int32) through raw bytes.
 */
namespace NX_Security_Utility
{
    using System;
    using System.Security.Cryptography;
    using System.Text;
    using System.Windows.Forms;

    class NxUser
    {
        public string m_username;
        public string m_password;
        public string m_level;

        /// <summary>
        /// Fields start as empty strings rather than null, so they can be read or compared before
        /// being assigned.
        /// </summary>
        public NxUser()
        {
            m_username = m_password = m_level = "";
        }

        /// <summary>
        /// These bounds are constants shared by every user; nothing in this class checks the fields
        /// against them.
        /// </summary>
        public static Int32 m_username_length_min { get { return 1; } }
        public static Int32 m_username_length_max { get { return 20; } }
        public static Int32 m_password_length_min { get { return 1; } }
        public static Int32 m_password_length_max { get { return 16; } }
    };

    public static class Encryption
    {
        /// <summary>
        /// Every method uses this same key, so changing it leaves earlier ciphertext unreadable by
        /// these methods.
        /// </summary>
        private static byte[] DesKeyBlob =
        {
            0x01, 0x23, 0x45, 0x67,
            0x89, 0xAB, 0xCD, 0xEF
        };

        public static string EncryptToString(string input)
        {
            // PKCS7 pads the UTF-8 bytes to a multiple of 8: a 5-byte input becomes one 8-byte
            // block (12 Base64 characters), and an 8-byte input gains a full padding block, giving
            // 16 bytes.
            byte[] inputArray = UTF8Encoding.UTF8.GetBytes(input);
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            des.Key = DesKeyBlob;
            // ECB takes no IV, so equal inputs always give equal output.
            des.Mode = CipherMode.ECB;
            des.Padding = PaddingMode.PKCS7;
            ICryptoTransform cTransform = des.CreateEncryptor();
            byte[] resultArray = 
              cTransform.TransformFinalBlock(inputArray, 0, 
              inputArray.Length);
            des.Clear();
            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        public static byte[] Encrypt(string input)
        {
            byte[] inputArray = UTF8Encoding.UTF8.GetBytes(input);
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            des.Key = DesKeyBlob;
            des.Mode = CipherMode.ECB;
            des.Padding = PaddingMode.PKCS7;
            ICryptoTransform cTransform = des.CreateEncryptor();
            byte[] resultArray =
              cTransform.TransformFinalBlock(inputArray, 0,
              inputArray.Length);
            des.Clear();
            return resultArray;
        }

        /// <summary>
        /// Only the first length bytes are decrypted; a length that is not a multiple of 8, or bad
        /// padding, makes TransformFinalBlock throw a CryptographicException, which reaches the
        /// caller.
        /// </summary>
        public static string Decrypt(byte[] input, Int32 length)
        {
            byte[] resultArray = null;
            try
            {
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                des.Key = DesKeyBlob;
                des.Mode = CipherMode.ECB;
                des.Padding = PaddingMode.PKCS7;
                ICryptoTransform cTransform = des.CreateDecryptor();
                resultArray = cTransform.TransformFinalBlock(input, 0, length);
                des.Clear();
            }
            catch (CryptographicException e)
            {
                throw e;
            }
            return UTF8Encoding.UTF8.GetString(resultArray);
        }

        public static string Decrypt(string input)
        {
            // Invalid Base64 throws a FormatException before any decryption runs.
            byte[] inputArray = Convert.FromBase64String(input);
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            des.Key = DesKeyBlob;
            des.Mode = CipherMode.ECB;
            des.Padding = PaddingMode.PKCS7;
            ICryptoTransform cTransform = des.CreateDecryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(inputArray, 0, inputArray.Length);
            des.Clear();
            return UTF8Encoding.UTF8.GetString(resultArray);
        }
    }
}
