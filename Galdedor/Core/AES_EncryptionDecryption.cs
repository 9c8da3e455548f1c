#region REFERENCES

using System;
using System.Security.Cryptography;
using System.Text;

#endregion

namespace Galdedor.Core
{
    /// <summary>
    /// AES-256-CBC (PKCS7 padding) of the API credentials stored in the desktop configuration.
    /// </summary>
    public static class AES_EncryptionDecryption
    {
        #region globals

        // 32 bytes, hex 47616c6465646f724465736b746f7041706943726564656e7469616c73323536
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("GaldedorDesktopApiCredentials256");
        // 16 bytes, hex 47616c6465646f724465736b746f7031
        private static readonly byte[] IV = Encoding.ASCII.GetBytes("GaldedorDesktop1");

        #endregion

        #region decryption

        /// <summary>
        /// Decrypts base64 text to UTF-8 text. Text that is not base64 or not encrypted with
        /// this key throws.
        /// </summary>
        public static string decrypt(string cipherText)
        {
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            using (Aes aes = Aes.Create())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(Key, IV))
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length));
            }
        }

        #endregion
    }
}
