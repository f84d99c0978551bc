/*
 * Pairs a text box with a browse image for picking a resident. On the first request it points the
 * image at an icon and, if Enabled was set to false, disables the box and hides the image.
 * SetSelectLiverScript builds a jQuery ready block that tags the box with the cName and chkEmpty
 * attributes and makes an image click open a dialog page, passing the box's client ID so the
 * chosen value can be written back.
 */
using System;
using System.Web;
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using BaseClass.Data;
using Common;

public partial class Common_UserControls_selectLiver : System.Web.UI.UserControl
{
    private bool _chkEmpty;
    private bool _bEnable = true;
    private string _cName = "";

    public string cName
    {
        get { return _cName; }
        set { _cName = value; }
    }
    public bool chkEmpty
    {
        get { return _chkEmpty; }
        set { _chkEmpty = value; }
    }

    public string Value
    {
        get { return txtLiver.Text; }
        // Unlike Enabled, this reads and writes the text box directly.
        set { txtLiver.Text = value; }
    }

    public bool Enabled
    {
        get { return txtLiver.Enabled; }
        // The stored flag is applied only on the first request; the getter reports the text box's
        // real state.
        set { _bEnable = value; }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            imgBrowseLiver.Src = ProjSettings.ResoveURL("Data/Images/16/magnifier.png", Page);

            if (!_bEnable)
            {
                txtLiver.Enabled = false;
                imgBrowseLiver.Visible = false;
            }
        }
    }

    protected string SetSelectLiverScript()
    {
        // The host page must derive from ProjBasePage, because PP is used below without a null
        // check.
        ProjBasePage PP = this.Page as ProjBasePage;

        // The box's client ID is encoded into the SelectLiver query, that whole URL is encoded
        // again as the url parameter of ShowModalDialog, and scroll=no goes on the outer URL.
        string url = ProjSettings.ResoveURL("Modules/Main/ShowModalDialog.aspx?url=" + PP.UrlEncode(ProjSettings.ResoveURL(string.Format("Modules/Main/dw/SelectLiver.aspx?elementid={0}", PP.UrlEncode(txtLiver.ClientID)), Page))
          + "&scroll=no", Page);
        /*end ShowModal url*/

        System.Text.StringBuilder sb = new System.Text.StringBuilder(512);
        sb.AppendLine("<script type='text/javascript'>");
        sb.AppendLine("    $(document).ready(function() {");
        if (_cName != "")
            sb.AppendLine("    \t\t$('#" + txtLiver.ClientID + "').attr('cName','" + _cName + "');");
        if (_chkEmpty)
            sb.AppendLine("    \t\t$('#" + txtLiver.ClientID + "').attr('chkEmpty','" + _chkEmpty.ToString().ToLower() + "');");

        sb.AppendLine("    \t\t$('#" + imgBrowseLiver.ClientID + "').click(function(){");
        sb.AppendLine("    \t\t    newPageDialog(\"searchLiverDialog\",\"尋找住民\",\"" + url + "\",\"400\" ,\"435\" );");
        sb.AppendLine("    \t\t});");
        sb.AppendLine("    });");
        sb.AppendLine("</script>");
        return sb.ToString();
    }
}
