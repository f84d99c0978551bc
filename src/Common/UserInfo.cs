/*
 * Keeps the logged-in user's record in Session. UserLogin reads the user row from SYS_USERBASE and
 * stores a new UserInfo, and GetCurrent reads it back for pages and menus. WriteDailyLog appends
 * tab-separated lines to one file per day under App_Data; it is used for login records and for
 * page errors.
 */
using System;
using System.Data;
using System.IO;
using System.Web;
using BaseClass.Data;

namespace Common
{
    /// <summary>
    /// 登入者資料，存於 Session
    /// </summary>
    [Serializable]
    public class UserInfo
    {
        /// <summary>登入帳號</summary>
        public string UserName;
        /// <summary>可使用的系統，以逗號分隔</summary>
        public string login_SysType;
        /// <summary>群組 (UB_GRPID)</summary>
        public string GroupId;
        /// <summary>登入的系統</summary>
        public string SystemKind;

        /// <summary>
        /// 讀取 SYS_USERBASE 的使用者資料存入 Session；sSelect 為選擇的系統，空白時為使用者的系統
        /// </summary>
        public static void UserLogin(string userId, string sSelect)
        {
            DB db = DB.CreateDB(ProjSettings.GetOdbcConnSettings(ProjSettings.DsnKinds.N_Debas));
            DataRow dr = null;
            DBParams dbp = new DBParams { new DBParam("@UB_USERID", userId) };
            // If the query fails or no row matches, Session is left as it was, so any earlier
            // UserInfo stays in place.
            if (!db.Query(ref dr, "select UB_USERID, UB_SYSTYPE, UB_GRPID from SYS_USERBASE where UB_USERID=?", dbp.ToArray()))
                return;
            UserInfo user = new UserInfo();
            user.UserName = dr["UB_USERID"].ToString();
            user.login_SysType = dr["UB_SYSTYPE"].ToString();
            user.GroupId = dr["UB_GRPID"].ToString();
            // An empty selection falls back to the whole UB_SYSTYPE value, which can list several
            // systems separated by commas.
            user.SystemKind = sSelect != "" ? sSelect : user.login_SysType;
            HttpContext.Current.Session["UserInfo"] = user;
        }

        public static UserInfo GetCurrent()
        {
            return HttpContext.Current.Session["UserInfo"] as UserInfo;
        }

        /// <summary>
        /// 記錄登入 (時間、帳號、系統、來源位址) 於 App_Data/LoginLog 的每日記錄檔
        /// </summary>
        public static void WriteLog()
        {
            UserInfo user = GetCurrent();
            // This needs a UserInfo in Session, so it has to be called after UserLogin.
            WriteDailyLog("LoginLog", user.UserName + "\t" + user.SystemKind + "\t" + HttpContext.Current.Request.UserHostAddress);
        }

        internal static void WriteDailyLog(string sFolder, string sText)
        {
            string sDir = HttpContext.Current.Server.MapPath("~/App_Data/" + sFolder);
            // CreateDirectory does nothing if the folder already exists, and the file name comes
            // from the current date, so each day gets its own yyyyMMdd.log file.
            Directory.CreateDirectory(sDir);
            File.AppendAllText(Path.Combine(sDir, DateTime.Now.ToString("yyyyMMdd") + ".log"),
                DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + "\t" + sText + Environment.NewLine);
        }
    }
}
