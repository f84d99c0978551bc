//------------------------------------------------------------------------------
// 標記 (bannerMenu.ascx) 宣告的控制項
//------------------------------------------------------------------------------

public partial class Common_UserControls_bannerMenu
{
    protected global::System.Web.UI.HtmlControls.HtmlTable tableBannerMenu;
}
