/*
 * Signs a user in with a two-step handshake. A request carrying an ID and password gets a
 * plain-text answer from AjaxCallBack: a change-password link, a system picker, or a one-time
 * confirm code tied to a chosen system. A second request then brings the ID, that code and a
 * return address. doLogIn checks the code against SYS_CONFIRM, deletes it, completes the login and
 * redirects. The two steps share no in-memory state; they are linked only by the row written to
 * SYS_CONFIRM.
 */
using System;
using System.Data;
using System.Linq;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Common;

using System.ServiceProcess;

using System.Text;

using System.IO;
public partial class Common_UserControls_loginModule : Common.ProjBasePage
{
    /// <summary>
    /// Request values, all filled by GetRequestValue at the start of Page_Load; an absent value
    /// becomes an empty string.
    /// </summary>
    string m_KeyId;
    string m_KeyPwd;
    string m_KeySelect;
    string m_KeyCode;
    string m_KeyFrom;

    private void GetRequestValue()
    {
        m_KeyId = this.GetQueryString<string>("txtid", "", false);
        m_KeyPwd = Request.Form["txtpwd"] ?? "";   //密碼只由 POST 內容傳入，不放在網址
        m_KeySelect = this.GetQueryString<string>("select", "", false);
        m_KeyCode = this.GetQueryString<string>("code", "", false);
        m_KeyFrom = this.GetQueryString<string>("from", "", true);
    }
    /// <summary>
    /// Returns false, because users reach this page before they are logged in.
    /// </summary>
    protected override bool IsCheckLogin
    {
        get
        {
            return false;
        }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        GetRequestValue();

        // Two modes on a first request. ID plus password returns the AJAX answer, and Response.End
        // stops the request, so the second check never runs in that case. ID plus code plus return
        // address runs the confirm-code login.
        if (!IsPostBack)
        {
            if (m_KeyId != "" && m_KeyPwd != "")
            {
                Response.Clear();
                Response.Write(AjaxCallBack(m_KeyId, m_KeyPwd, m_KeySelect));
                Response.End();
            }
            if (m_KeyId != "" && m_KeyCode != "" && m_KeyFrom != "")
            {
                doLogIn(m_KeyId, m_KeyCode, m_KeyFrom, m_KeySelect);
            }
        }
    }





    #region FUN

    /// <summary>
    /// Failure text written by SignOn(userId, password) and read by both callers. It is not reset
    /// between calls, and an exception path leaves it unchanged.
    /// </summary>
    string sError = "";
    /// <summary>
    /// Returns one of four answers: "changePWD,&lt;url&gt;", a &lt;select&gt; of systems,
    /// "true_&lt;code&gt;_&lt;systype&gt;", or the sign-on error text. Each branch below tests
    /// strOKMsg == "", so only the first branch that matches contributes.
    /// </summary>
    private string AjaxCallBack(string userId, string password, string sSelect)
    {
        string strOKMsg = "";

        string sCheck = SignOn(BaseClass.Text.SecureText(userId), BaseClass.Text.SecureText(password));
        switch (sCheck)
        {
            case "true":
                Common.UserInfo.UserLogin(BaseClass.Text.SecureText(userId), sSelect);   //記錄登入記錄
                // An ID equal to the password, ignoring case, sends the user to the
                // change-password dialog instead of issuing a code.
                if (strOKMsg == "" && userId.ToUpper() == password.ToUpper())
                {
                    //帳號一樣，轉至變更密碼
                    string surl = Common.ProjSettings.ResoveURL(String.Format("Modules/Main/ShowModalDialog.aspx?url={0}",
                        this.UrlEncode(Common.ProjSettings.ResoveURL(String.Format("Modules/Main/dw/ChangePwd.aspx?st_no={0}",
                        this.UrlEncode(BaseClass.Text.SecureText(userId))), this.Page))), this.Page);
                    strOKMsg += "changePWD," + surl;
                }
                // A comma in login_SysType means the user may use several systems. With no
                // selection yet, the answer is a dropdown.
                if (strOKMsg == "" && Common.UserInfo.GetCurrent().login_SysType.Contains(',') && sSelect == "")
                {
                    strOKMsg += "<select  id='ddlSystype'><option value=''></option>";
                    BaseClass.Data.DB dbOdbcDB = BaseClass.Data.DB.CreateDB(Common.ProjSettings.GetOdbcConnSettings(Common.ProjSettings.DsnKinds.N_Debas));
                    string sql;
                    sql = "";
                    sql += " select ";
                    sql += " INI_SYSTYPE ,INI_SYSNAME";
                    sql += " from SYS_INI ";
                    sql += " order by INI_SYSTYPE ";
                    DataTable BCData = new DataTable();
                    if (dbOdbcDB.Query(ref BCData, sql))
                    {
                        foreach (System.Data.DataRow dr in BCData.Rows)
                        {
                            // Keeps only SYS_INI rows whose INI_SYSTYPE exactly matches one of the
                            // user's comma-separated types. For example, "A,C" yields options A
                            // and C, ordered by INI_SYSTYPE.
                            foreach (string sType in Common.UserInfo.GetCurrent().login_SysType.Split(','))
                            {
                                if (sType == dr["INI_SYSTYPE"].ToString())
                                {
                                    strOKMsg += "<option value='" + dr["INI_SYSTYPE"].ToString() + "'>" + dr["INI_SYSNAME"].ToString() + "</option>";
                                }
                            }                            
                        }
                    }
                    strOKMsg += "</select>";
                }
                if (strOKMsg == "" && Common.UserInfo.GetCurrent().login_SysType.Contains(',')  && sSelect != "")
                {
                    strOKMsg += "true_" + GiveConfirmCode(userId) + "_" + sSelect;
                }
                // With a single system type, the code is issued directly for that type.
                if (strOKMsg == "" && !Common.UserInfo.GetCurrent().login_SysType.Contains(','))
                {
                    strOKMsg += "true_" + GiveConfirmCode(userId) + "_" + UserInfo.GetCurrent().login_SysType;
                }
                break;
            case "break":
                strOKMsg = sError;
                break;
            default:
                break;
        }
        // Runs on every outcome. The lasting login is made later by doLogIn when the caller
        // returns with the confirm code.
        Session.Clear();
        return strOKMsg;

    }
    /// <summary>
    /// 登入作業
    /// 驗證失敗時會將原因存於sError
    /// </summary>
    /// <returns>true 成功 / break 失敗</returns>
    private string SignOn(string userId, string password)
    {
        try
        {
            BaseClass.Data.DB dbOdbcDB = BaseClass.Data.DB.CreateDB(Common.ProjSettings.GetOdbcConnSettings(Common.ProjSettings.DsnKinds.N_Debas));
            string sql;
            BaseClass.Data.DBParams dbp;
            DataRow drCustom = null;

            sql = "";            
            sql += " select ";
            sql += " UB_PWD as PASSWORD,UB_STARTDATE as STARTDATE, UB_ENDDATE as ENDDATE";
            sql += " from SYS_USERBASE";
            sql += " where UB_USERID collate Chinese_Taiwan_Stroke_CS_AS=? ";
            dbp = new BaseClass.Data.DBParams();
            dbp.Add(new BaseClass.Data.DBParam("@UB_USERID", userId));
            
            if (!dbOdbcDB.Query(ref drCustom, sql, dbp.ToArray()))
            {
                if (dbOdbcDB.Exception != null)
                {
                    throw new Exception(dbOdbcDB.Exception.Message);
                }
                else
                {
                    sError = "查無此帳號！";
                    return "break";
                }
            }

            // The stored password is AES-decoded with the system key and compared exactly with the
            // supplied password.
            if (BaseClass.Text.Encryption.AESDecode(drCustom["PASSWORD"].ToString(), Common.ProjSettings.SystemEncryptkey) != password)
            {
                sError = "密碼錯誤！";
                return "break";
            }

            // The current date and STARTDATE are compared as integers. A STARTDATE of 0, or one
            // that cannot be converted and so falls back to 0, always counts as not yet enabled.
            if (Convert.ToInt32(BaseClass.Date.GetCurrentRocDate()) < BaseClass.Convert.ChangeType(drCustom["STARTDATE"].ToString(), 0) || BaseClass.Convert.ChangeType(drCustom["STARTDATE"].ToString(), 0) == 0)
            {
                sError = "您的帳號尚未啟用！";
                return "break";
            }
            if (Convert.ToInt32(BaseClass.Date.GetCurrentRocDate()) > BaseClass.Convert.ChangeType(drCustom["ENDDATE"].ToString(), 0))
            {
                sError = "您的帳號已超過有效期限！";
                return "break";
            }
            return "true";
        }
        catch (Exception ex)
        {
            this.WriteErrorLog(ex);
            return "break";
        }
    }
    /// <summary>
    /// Stores a fresh 20-character code for the user in SYS_CONFIRM and returns it. doLogIn later
    /// looks it up and then deletes every code for that user.
    /// </summary>
    private string GiveConfirmCode(string userId)
    {
        string _strRandom = GetRandomString(20);

        BaseClass.Data.DBParams _dbp;
        BaseClass.Data.DB _dbOdbcDB = BaseClass.Data.DB.CreateDB(ProjSettings.GetOdbcConnSettings(ProjSettings.DsnKinds.N_Debas));
        string _sql = "";
        _sql += " insert into SYS_CONFIRM ( CF_USERID, CF_RADOM  ) values (?,?)";
        _dbp = new BaseClass.Data.DBParams();
        _dbp.Add(new BaseClass.Data.DBParam("@CF_USERID",userId));
        _dbp.Add(new BaseClass.Data.DBParam("@CF_RADOM",_strRandom));
        _dbOdbcDB.ExecuteSQL(_sql, _dbp.ToArray(), true);


        return _strRandom;
    }
    /// <summary>
    /// Builds each character by first drawing a class from 0 to 2: a digit 0–9, an uppercase letter
    /// (65–90), or a lowercase letter (97–122). A length of 20 gives exactly 20 characters.
    /// </summary>
    private static string GetRandomString(int length)
    {
        using (System.Security.Cryptography.RandomNumberGenerator _random = System.Security.Cryptography.RandomNumberGenerator.Create())
        {
            string _strRandom = "";

            for (int i = 0; i < length; i++)
            {
                switch (NextRandom(_random, 0, 3))
                {
                    case 0:
                        _strRandom += NextRandom(_random, 0, 10);
                        break;
                    case 1:
                        _strRandom += (char)NextRandom(_random, 65, 91);
                        break;
                    case 2:
                        _strRandom += (char)NextRandom(_random, 97, 123);
                        break;
                }
            }

            return _strRandom;
        }
    }
    /// <summary>
    /// Turns four random bytes into a uint and maps it into [minValue, maxValue) by remainder. For
    /// example, with 65 and 91 the range is 26, and a value of 100 gives 65 + 22 = 87, which is
    /// 'W'.
    /// </summary>
    private static int NextRandom(System.Security.Cryptography.RandomNumberGenerator random, int minValue, int maxValue)
    {
        byte[] _bytes = new byte[4];
        random.GetBytes(_bytes);
        uint _value = BitConverter.ToUInt32(_bytes, 0);
        return minValue + (int)(_value % (uint)(maxValue - minValue));
    }
    private void doLogIn(string userId, string code, string url, string sSelect)
    {
        string sRedirect = "";
        string sSource = Request.Url.ToString();
        Uri target;
        if (Uri.TryCreate(url, UriKind.Absolute, out target)
            && (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps)
            && string.Equals(target.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase)
            && url.Split('/').Length > 3
            && sSource.Split('/')[3] == url.Split('/')[3])
        {
            // A return address pointing at login.aspx goes to default.htm. Any other address gets
            // first=true, appended with "&" or "?" unless it is already present.
            sRedirect = url.ToLower().Contains("login.aspx") ? ProjSettings.ResoveURL("default.htm", this.Page) : (url.Contains("first=true") ? url : url + (url.Contains("?") ? "&" : "?") + "first=true");
        }
        else
        {
            sRedirect = ProjSettings.ResoveURL("default.htm", this.Page);
        }
        BaseClass.Data.DB dbOdbcDB = BaseClass.Data.DB.CreateDB(ProjSettings.GetOdbcConnSettings(ProjSettings.DsnKinds.N_Debas));
        string sql;
        sql = "";        
        sql += " select CF_USERID from SYS_CONFIRM where CF_USERID=? and CF_RADOM=?";        
        BaseClass.Data.DBParams dbp = new BaseClass.Data.DBParams();
        dbp.Add(new BaseClass.Data.DBParam("@CF_USERID", userId));
        dbp.Add(new BaseClass.Data.DBParam("@CF_RADOM", code));
        // No matching user and code pair sends the user to the error page. Response.Redirect ends
        // the request there, so the later steps do not run.
        if (!dbOdbcDB.Query(sql, dbp.ToArray()))
        {
            Response.Redirect(ProjSettings.ResoveURL("Modules/Main/Error.aspx?msg=", this.Page) + this.UrlEncode("驗證失敗<br/>請重新登入系統"));
        }
        sql = "";        
        // Deletes every code for this user, so each code works once and earlier unused codes die
        // with it.
        sql += " delete from SYS_CONFIRM where CF_USERID=? ";        
        dbp = new BaseClass.Data.DBParams();
        dbp.Add(new BaseClass.Data.DBParam("@CF_USERID", userId));
        dbOdbcDB.ExecuteSQL(sql, dbp.ToArray(), true);

        // The password was already checked when the code was issued, so only the account's
        // existence is checked again here.
        string sCheck = SignOn(BaseClass.Text.SecureText(userId));
        switch (sCheck)
        {
            case "true":
                Common.UserInfo.UserLogin(BaseClass.Text.SecureText(userId), sSelect);   //記錄登入記錄
                Common.UserInfo.WriteLog();
                Common.ProjMasterPage.SetLoginSystem(BaseClass.Text.SecureText(userId));
                // The login is recorded, logged and bound to the master page before the redirect,
                // because the redirect ends the request.
                Response.Redirect(sRedirect);
                break;
            case "break":
                Response.Redirect(ProjSettings.ResoveURL("Modules/Main/Error.aspx?msg=",this.Page) + this.UrlEncode(sError));
                break;
            // The "false" result for a vanished account lands here and issues no redirect.
            default:
                break;
        }
    }
    /// <summary>
    /// Returns "true" when the user ID exists and "false" when no row matched. A database exception
    /// is logged and returns "break" without setting sError.
    /// </summary>
    private string SignOn(string userId)
    {
        try
        {
            BaseClass.Data.DBParams dbp;
            BaseClass.Data.DB dbOdbcDB = BaseClass.Data.DB.CreateDB(Common.ProjSettings.GetOdbcConnSettings(Common.ProjSettings.DsnKinds.N_Debas));
            string sql;            
            
            sql = "";
            sql += " select ";
            sql += " UB_USERID";
            sql += " from SYS_USERBASE";
            sql += " where UB_USERID collate Chinese_Taiwan_Stroke_CS_AS=? ";
            dbp = new BaseClass.Data.DBParams();
            dbp.Add(new BaseClass.Data.DBParam("@UB_USERID", userId));

            if (!dbOdbcDB.Query(sql, dbp.ToArray()))
            {
                if (dbOdbcDB.Exception != null)
                {
                    throw new Exception(dbOdbcDB.Exception.Message);
                }
                else
                {
                    return "false";
                }
            }  
             
            return "true";     
        }
        catch (Exception ex)
        {
            this.WriteErrorLog(ex);
            return "break";
        }
    }
    #endregion

}
