//------------------------------------------------------------------------------
// 標記 (selectFiles.ascx) 宣告的控制項
//------------------------------------------------------------------------------

public partial class Common_UserControls_selectFiles
{
    protected global::System.Web.UI.HtmlControls.HtmlImage imgBrowseFiles;
    protected global::System.Web.UI.WebControls.HiddenField hidFileSn;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divFileList;
}
