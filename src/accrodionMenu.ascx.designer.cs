//------------------------------------------------------------------------------
// 標記 (accrodionMenu.ascx) 宣告的控制項
//------------------------------------------------------------------------------

public partial class Common_UserControls_accrodionMenu
{
    protected global::BaseClass.WebControls.Accordion accordion1;
}
