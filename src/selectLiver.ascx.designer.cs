//------------------------------------------------------------------------------
// 標記 (selectLiver.ascx) 宣告的控制項
//------------------------------------------------------------------------------

public partial class Common_UserControls_selectLiver
{
    protected global::System.Web.UI.WebControls.TextBox txtLiver;
    protected global::System.Web.UI.HtmlControls.HtmlImage imgBrowseLiver;
}
