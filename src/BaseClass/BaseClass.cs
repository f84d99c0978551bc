/*
 * Small shared helpers: removing certain characters from input text, decrypting Base64 AES text
 * with a key and IV both derived from one passphrase, today's date as a Republic of China (Minguo)
 * year string, and a type conversion that returns a fallback instead of throwing.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace BaseClass
{
    public static class Text
    {
        /// <summary>
        /// 去除使用者輸入中可結束 SQL 字串值或開始標記的字元 (' " &lt; &gt; ;)，並去除前後空白
        /// </summary>
        public static string SecureText(string sText)
        {
            if (sText == null)
                return "";
            // Each of the five characters is removed wherever it occurs, and trimming comes after,
            // so " a;b " becomes "ab".
            foreach (char c in "'\"<>;")
                sText = sText.Replace(c.ToString(), "");
            return sText.Trim();
        }

        public static class Encryption
        {
            /// <summary>
            /// AES-256-CBC 解密 Base64 文字；金鑰為 sKey 的 SHA-256，IV 為 sKey 的 MD5 (UTF-8)
            /// </summary>
            public static string AESDecode(string sCipherText, string sKey)
            {
                byte[] cipher = System.Convert.FromBase64String(sCipherText);
                byte[] key = Encoding.UTF8.GetBytes(sKey);
                // The 32-byte key and the 16-byte IV are both hashed from the same UTF-8 bytes of
                // sKey, so one passphrase always gives the same pair; the Aes defaults for mode
                // and padding apply, and nothing here catches an exception from FromBase64String
                // or TransformFinalBlock.
                using (Aes aes = Aes.Create())
                using (SHA256 sha = SHA256.Create())
                using (MD5 md5 = MD5.Create())
                using (ICryptoTransform decryptor = aes.CreateDecryptor(sha.ComputeHash(key), md5.ComputeHash(key)))
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
                }
            }
        }
    }

    public static class Date
    {
        /// <summary>
        /// 今天的民國日期 yyyMMdd，例：2026-12-13 為 1151213
        /// </summary>
        public static string GetCurrentRocDate()
        {
            DateTime today = DateTime.Today;
            // Padding to three digits keeps the result seven characters long for early years as
            // well, so 1912 gives 001 and 2011 gives 100.
            return (today.Year - 1911).ToString("000") + today.ToString("MMdd");
        }
    }

    public static class Convert
    {
        /// <summary>
        /// 將 value 轉為 defaultValue 的型別，無法轉換時傳回 defaultValue
        /// </summary>
        public static T ChangeType<T>(object value, T defaultValue)
        {
            try
            {
                // Any failure returns defaultValue, including null for a value type, a format
                // mismatch or an overflow; InvariantCulture makes "1.5" convert the same way
                // whatever the server locale is.
                return (T)System.Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }
}
