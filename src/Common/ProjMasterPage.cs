/*
 * Master page base that hands the logged-in account and its group to the banner and accordion
 * menus on load, and writes or reads the login mark kept in Session under LoginSystem.
 */
using System;
using System.Web;
using System.Web.UI;

namespace Common
{
    /// <summary>
    /// 網站主版頁面的基底：將登入者帳號與群組交給選單
    /// </summary>
    public class ProjMasterPage : MasterPage
    {
        protected Common_UserControls_bannerMenu bannerMenu1;
        protected Common_UserControls_accrodionMenu accrodionMenu1;

        protected override void OnLoad(EventArgs e)
        {
            // The login mark and the UserInfo object are separate Session entries, and both are
            // read here, so login must have set both of them.
            string sID = GetLoginUser();
            string sGroup = UserInfo.GetCurrent().GroupId;
            bannerMenu1.sID = sID;
            bannerMenu1.sGroup = sGroup;
            accrodionMenu1.sID = sID;
            accrodionMenu1.sGroup = sGroup;
            base.OnLoad(e);
        }

        /// <summary>
        /// 將此 Session 標記為該使用者已登入本系統
        /// </summary>
        public static void SetLoginSystem(string userId)
        {
            HttpContext.Current.Session["LoginSystem"] = userId;
        }

        /// <summary>
        /// 已登入本系統的使用者帳號，未登入時為 null
        /// </summary>
        internal static string GetLoginUser()
        {
            return HttpContext.Current.Session["LoginSystem"] as string;
        }
    }
}
