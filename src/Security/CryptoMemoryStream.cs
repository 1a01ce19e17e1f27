/*
 * Decrypts password values inside connection strings. getConnectString finds each Password= or
 * Pwd= entry with a case-insensitive regex and passes its trimmed value to Decrypt. Decrypt
 * Base64-decodes the text, runs DataTools.Decompression with the class key and reads the bytes as
 * UTF-16 text.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using PELDERIX.POST.Utility.Tools;

namespace PELDERIX.POST.Security
{
    /// <summary>
    /// 連線字串解密：設定檔中的值為以本類別Key經DataTools.Encrypt加密Unicode位元組後的Base64字串
    /// </summary>
    public static class CryptoMemoryStream
    {
        /// <summary>
        /// 加密Key
        /// </summary>
        private const string Key = "PELDERIX.POST.Security";

        /// <summary>
        /// 解密Base64加密字串，無法解密時丟出例外
        /// </summary>
        /// <param name="EncryptText">Base64加密字串</param>
        /// <returns>原始字串</returns>
        public static string Decrypt(string EncryptText)
        {
            byte[] SourceData;
            // A false return, as with a wrong key, becomes a CryptographicException, so an
            // undecryptable value stops the connection string from being built.
            if (!DataTools.Decompression(Convert.FromBase64String(EncryptText), Key, out SourceData))
                throw new CryptographicException("無法解密");

            return Encoding.Unicode.GetString(SourceData);
        }

        /// <summary>
        /// 將連線字串中Password或Pwd的值解密，沒有時原樣回傳
        /// </summary>
        /// <param name="ConnectString">連線字串</param>
        /// <returns>解密後的連線字串</returns>
        public static string getConnectString(string ConnectString)
        {
            // The key group keeps the name, the separator and the spaces, and the value runs up to
            // the next semicolon. For example, "Driver=x; PWD= abc ;Y=1" becomes "Driver=x; PWD="
            // plus the result of Decrypt("abc"), followed by ";Y=1".
            return Regex.Replace(ConnectString, @"(?<key>(^|;)\s*(Password|Pwd)\s*=\s*)(?<value>[^;]*)",
                m => m.Groups["key"].Value + Decrypt(m.Groups["value"].Value.Trim()), RegexOptions.IgnoreCase);
        }
    }
}
