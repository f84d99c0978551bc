/*
 * Reads site settings from web.config: ODBC connection strings named after DsnKinds values, a
 * debug flag and the encryption key from appSettings, plus the chosen system from the current
 * UserInfo. ResoveURL turns site-relative paths into absolute URLs.
 */
using System;
using System.Configuration;

namespace Common
{
    public static class ProjSettings
    {
        public enum DsnKinds { System, N_Debas, CSS }

        /// <summary>
        /// web.config connectionStrings 中該資料來源的 ODBC 連線字串
        /// </summary>
        public static string GetOdbcConnSettings(DsnKinds kind)
        {
            // The entry name must equal the enum name, such as N_Debas; when the entry is missing
            // the indexer returns null and reading ConnectionString throws.
            return ConfigurationManager.ConnectionStrings[kind.ToString()].ConnectionString;
        }

        /// <summary>
        /// 登入者選擇的系統 (只有一個系統時即為該系統)
        /// </summary>
        public static string SystemKind
        {
            get
            {
                UserInfo user = UserInfo.GetCurrent();
                return user == null ? "" : user.SystemKind;
            }
        }

        public static bool ClientDebugMode
        {
            get { return string.Equals(ConfigurationManager.AppSettings["ClientDebugMode"], "true", StringComparison.OrdinalIgnoreCase); }
        }

        public static string SystemEncryptkey
        {
            get { return ConfigurationManager.AppSettings["SystemEncryptkey"]; }
        }

        /// <summary>
        /// 站台內的相對網址轉為絕對網址 (http://host:port/應用程式/url)，已是 http 開頭者不變
        /// </summary>
        public static string ResoveURL(string url, System.Web.UI.Page page)
        {
            // Any url starting with http, which includes https, is returned unchanged.
            if (url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                return url;
            return page.Request.Url.GetLeftPart(UriPartial.Authority) + page.Request.ApplicationPath.TrimEnd('/') + "/" + url;
        }
    }
}
