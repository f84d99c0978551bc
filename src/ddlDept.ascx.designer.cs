//------------------------------------------------------------------------------
// 標記 (ddlDept.ascx) 宣告的控制項
//------------------------------------------------------------------------------

public partial class Common_UserControls_ddlDept
{
    protected global::System.Web.UI.WebControls.DropDownList ddlControl;
}
