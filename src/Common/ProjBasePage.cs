/*
 * Page base that checks for a login before any page event runs. It also gives pages helpers for
 * typed query string values, error logging, reading another program's address from the system
 * database, and building a quoted group list for SQL in clauses.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using BaseClass.Data;

namespace Common
{
    /// <summary>
    /// 網站頁面的基底：未登入時導向 Login.aspx?from=本頁網址
    /// </summary>
    public class ProjBasePage : Page
    {
        protected virtual bool IsCheckLogin
        {
            get { return true; }
        }

        protected override void OnPreInit(EventArgs e)
        {
            // Running in PreInit means the redirect happens before the page builds its controls;
            // the full current URL is encoded into from so login can return here, and pages
            // override IsCheckLogin to false to skip the check.
            if (IsCheckLogin && ProjMasterPage.GetLoginUser() == null)
                Response.Redirect(ProjSettings.ResoveURL("Login.aspx?from=" + UrlEncode(Request.Url.ToString()), this));
            base.OnPreInit(e);
        }

        /// <summary>
        /// 取得 QueryString 值並轉為 T，沒有時傳回 defaultValue；bSecure 時先經 SecureText
        /// </summary>
        public T GetQueryString<T>(string sName, T defaultValue, bool bSecure)
        {
            string sValue = Request.QueryString[sName];
            if (sValue == null)
                return defaultValue;
            // A conversion failure also gives defaultValue, so ?id=abc with an int default returns
            // that default.
            return BaseClass.Convert.ChangeType(bSecure ? BaseClass.Text.SecureText(sValue) : sValue, defaultValue);
        }

        public string UrlEncode(string sText)
        {
            return HttpUtility.UrlEncode(sText);
        }

        public void WriteErrorLog(Exception ex)
        {
            UserInfo.WriteDailyLog("ErrorLog", Request.Url + "\t" + ex);
        }

        /// <summary>
        /// 其他程式 (SYS_PGM) 的絕對網址
        /// </summary>
        public string GetOtherProgramUrl(string sPgmId)
        {
            DB db = DB.CreateDB(ProjSettings.GetOdbcConnSettings(ProjSettings.DsnKinds.System));
            DBParams dbp = new DBParams { new DBParam("@PGM_ID", sPgmId) };
            // An unknown id gives an empty string, which ResoveURL turns into the application root
            // address.
            return ProjSettings.ResoveURL(db.QueryFld("select PGM_URL from SYS_PGM where PGM_ID=?", dbp.ToArray(), ""), this);
        }

        /// <summary>
        /// 登入者的群組，以引號括住供 SQL in (…) 使用；沒有群組時為括住的 sDefault
        /// </summary>
        public static string GetAuthorityQueryString(string sDefault)
        {
            UserInfo user = UserInfo.GetCurrent();
            // A GroupId of "G1,G2" becomes 'G1','G2', and any quote inside a group is doubled.
            string[] groups = user == null || user.GroupId == "" ? new[] { sDefault } : user.GroupId.Split(',');
            return string.Join(",", groups.Select(g => "'" + g.Replace("'", "''") + "'"));
        }
    }
}
