/*
 * A user control that lets a page attach files from a personal or public file library, or only
 * view them, keeping the chosen file serial numbers as a comma-separated list in a hidden field.
 * Page_Load picks the library: a non-empty specialID selects a public library named by
 * GetSubSysName, otherwise the current user's name is used. SetSelectFilesScript builds a jQuery
 * ready block from bPublic, m_KeyLOGINNAME and Mode, which Page_Load sets, so it must run after
 * Page_Load. On the client, the block posts the hidden serials to the file program's detail page
 * and renders the reply as the file list.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using BaseClass.WebControls;
using System.Text;
public partial class Common_UserControls_selectFiles : System.Web.UI.UserControl
{
    #region Properties

    /// <summary>
    /// Defaults to 1 and is passed to the dialog as selectnum and shown in the dialog title.
    /// </summary>
    int _iSelectNum = 1;
    
    /// <summary>
    /// An empty string means no extension filter, so the dialog title then leaves out the extension
    /// phrase.
    /// </summary>
    public string selectType ///可選擇檔案類型
    {
        set { _sSelectType = value; }
        get { return _sSelectType; }
    }

    /// <summary>
    /// 可夾帶檔案數量
    /// </summary>
    public int selectNum
    {
        get { return _iSelectNum; }
        set { _iSelectNum = value; }
    }

    /// <summary>
    /// 用來取得檔案sn，會儲存到DataBase，需用逗號隔開。
    /// </summary>
    public string Value
    {
        // The getter reads the hidden field, so it returns what the browser posted back. The
        // setter only stores _sValue, which Page_Load copies into the hidden field on the first
        // request only.
        get { return this.hidFileSn.Value; }
        set { _sValue = value; }
    }
    /// <summary>
    /// specialId屬性：指定特殊檔案路徑識別碼。 若指定檔案路徑識別碼記錄於SYS_FILES資料表
    /// 設定SpecialID值需註冊於SYS_PROMPTMSG("METHOD","S0","0000","00-00-04")
    /// </summary>
    public string specialID
    {
        get { return _sSpecialID; }
        set { _sSpecialID = value; }
    }

    public enum SelectMode
    {
        SelectFiles,        //選擇檔案
        ViewFiles           //只能查看
    }
    /// <summary>
    /// 模式，選擇檔案或查看檔案
    /// </summary>
    public SelectMode Mode
    {
        get { return _mode; }
        set { _mode = value; }
    }
    private string _sSelectType = "", _sValue, _sSpecialID,m_KeyLOGINNAME;
    /// <summary>
    /// Defaults to SelectFiles, the first enum member, when Mode is never set.
    /// </summary>
    private SelectMode _mode;
    #endregion

    protected void Page_Load(object sender, EventArgs e)
    {
        // The stylesheet link is appended on every load, postbacks included, and needs a
        // server-side page header.
        string sCssDomain = "~/Common/Css/JQueryUploadify/uploadify.css";
        
        HtmlLink myCssLink;
        myCssLink = new HtmlLink();
        myCssLink.Attributes.Add("type", "text/css");
        myCssLink.Attributes.Add("rel", "stylesheet");
        myCssLink.Attributes.Add("href", sCssDomain);
        this.Page.Header.Controls.AddAt(this.Page.Header.Controls.Count, myCssLink);

        // A null or empty specialID means the personal library of the logged-in user.
        bPublic = _sSpecialID == "" || _sSpecialID == null ? false : true;
        if (bPublic)
        {
            m_KeyLOGINNAME = GetSubSysName(_sSpecialID);
            // When no library name is found, the early return also skips the first-request block,
            // so the hidden field is not seeded. The script then shows only the no-library
            // message.
            if (m_KeyLOGINNAME == "")
            {
                imgBrowseFiles.Visible = false;
                return;
            }
          
        }
        else
            m_KeyLOGINNAME = Common.UserInfo.GetCurrent().UserName;
        // Image source, mode visibility and the initial serials are set only on the first request.
        // On postback the hidden field keeps the posted value.
        if (!IsPostBack)
        {
            imgBrowseFiles.Src = Common.ProjSettings.ResoveURL("Data/Images/16/file_manager.png", this.Page);
            if (_mode == SelectMode.ViewFiles)
                imgBrowseFiles.Visible = false;
            hidFileSn.Value = _sValue;
        }
    }
    bool bPublic;
    /// <summary>
    /// 設定選擇檔案的相關js
    /// </summary>
    protected string SetSelectFilesScript()
    {
        // The hosting page must derive from Common.ProjBasePage, or page is null here and the next
        // call fails.
        var page = this.Page as Common.ProjBasePage;
        string sPage, sParameter;
        sPage = "Modules/Main/ShowModalDialog.aspx?url={0}&scroll=no";
        // The query string carries the selection limits and the client ids of the list div and
        // hidden field, so the dialog can write its choice back. It is URL-encoded whole because
        // it becomes the url argument of ShowModalDialog.aspx. For example, selectNum 3 and
        // selectType "pdf" add "&selectnum=3&selecttype=pdf".
        sParameter = page.UrlEncode(page.GetOtherProgramUrl("00-00-04").Replace(".aspx", "_detail.aspx")
           + "?action=SelectFiles&specialid=" + _sSpecialID + "&selectnum=" + _iSelectNum +
           "&selecttype=" + _sSelectType + "&div=" + this.divFileList.ClientID + "&hidden=" + this.hidFileSn.ClientID);

        string sUrl = Common.ProjSettings.ResoveURL(string.Format(sPage, sParameter), this.Page);

        StringBuilder builder = new StringBuilder(512);

        builder.AppendLine("<script type='text/javascript'>");
        builder.AppendLine("    $(document).ready(function() {");
        // This branch emits only the message and binds no handlers, which matches the hidden
        // browse image.
        if (bPublic && m_KeyLOGINNAME== "")
            builder.AppendLine("    		$('#" + divFileList.ClientID + "').text('未有系統公用檔案庫');" +
            "$('#" + divFileList.ClientID + "').show();");
        else if (_mode == SelectMode.SelectFiles)
        {
            builder.AppendLine("    		if($('#" + hidFileSn.ClientID + "').val()==''){");
            builder.AppendLine("    		    $('#" + divFileList.ClientID + "').text('請從檔案庫夾帶檔案');" +
                 "$('#" + divFileList.ClientID + "').show();");
            builder.AppendLine("    		}");
            builder.AppendLine("    		else{");
            // The reply is expected as "listHtml||serials". The first part fills the list and the
            // second replaces the hidden field. An empty reply resets both. Names longer than 15
            // by countLength are cut to 15 plus "...". The page must define countLength, subStr
            // and setFrameSize.
            builder.AppendLine("    		    $.post('" + Common.ProjSettings.ResoveURL(page.GetOtherProgramUrl("00-00-04"), this.Page).Replace(".aspx", "_detail.aspx")
                + "', { action: 'AttachFiles', filesn: encodeURI($('#" + hidFileSn.ClientID + "').val()) }, function(data) {"    //action: 'AttachFiles'
                + "if(data!=''){ $('#" + divFileList.ClientID + "').html(data.split('||')[0]);"
                + "$('#" + hidFileSn.ClientID + "').val(data.split('||')[1]);setFrameSize();}"
                + "else{$('#" + divFileList.ClientID + "').html('請從檔案庫夾帶檔案');"
                + "$('#" + hidFileSn.ClientID + "').val('');}; $('#" + divFileList.ClientID + "').find('span.spanFileName').each(function() {"
                + " if (countLength($(this).attr('filename')) > 15) {"
                + " $(this).text(subStr($(this).attr('filename'), 15) + '...');"
                + " } else {"
                + " $(this).text($(this).attr('filename')); } });"
                + "$('#" + divFileList.ClientID + "').show();});");

            builder.AppendLine("    		}");
            builder.AppendLine("    		$('#" + imgBrowseFiles.ClientID + "').click(function(){");
            // The title joins the library name, 個人 or 公用, and the limits. For example, selectNum 2
            // with no type gives "…檔案庫(可夾帶2個檔案)". The dialog is 890 by 508.
            builder.AppendLine("    		    newPageDialog('fileDialog',\"" + m_KeyLOGINNAME + "" + (!bPublic ? " 個人" : " 公用")
                + "檔案庫(可夾帶" + _iSelectNum + "個" + (_sSelectType == "" ? "" : "副檔名為" + _sSelectType + "的") + "檔案)\",\""
                + sUrl + "\",\"890\" ,\"508\" );");
            builder.AppendLine("    \t\t});");
            // live() also covers rows inserted later by the post reply. After a row is removed,
            // the hidden field is rebuilt from the remaining .viewsn values. For example, deleting
            // 8 from rows 5, 8, 9 leaves "5,9".
            builder.AppendLine("    		$('#" + divFileList.ClientID + "').find('.imgDelete').live('click',function(){");
            builder.AppendLine("    		    $(this).parents('.trListSelectItem:first').remove();");
            builder.AppendLine("    		    var sMultifilesn = '';$('#" + divFileList.ClientID + "').find('.viewsn').each(function() {"
                + " if (sMultifilesn == '') { sMultifilesn += $(this).val(); }"
                + " else { sMultifilesn += ',' + $(this).val(); } });");
            builder.AppendLine("    		    $('#" + hidFileSn.ClientID + "').val(sMultifilesn);");
            builder.AppendLine("    		    if($('#" + hidFileSn.ClientID + "').val()==''){$('#" + divFileList.ClientID + "').text('請從檔案庫夾帶檔案');}");
            builder.AppendLine("    \t\t});");
            // Hover highlighting uses the ui-selecting class, bound live like the delete handler.
            builder.AppendLine("    \t\t$('#" + divFileList.ClientID + "').find('.trListSelectItem').live('mouseover mouseout', ");
            builder.AppendLine("    \t\t    function(event) {if (event.type == 'mouseover') {$(this).addClass('ui-selecting');} else {$(this).removeClass('ui-selecting');}");
            builder.AppendLine("    \t\t});");
            
        }
        else if (_mode == SelectMode.ViewFiles)
        {
            builder.AppendLine("    		if($('#" + hidFileSn.ClientID + "').val()==''){");
            builder.AppendLine("    		    $('#" + divFileList.ClientID + "').text('無檔案可下載');" +
                 "$('#" + divFileList.ClientID + "').show();");
            builder.AppendLine("    		}");
            builder.AppendLine("    		else{");
            // This is the same request as in select mode. Afterwards the download icons are shown
            // and the delete icons hidden, so the list is read-only.
            builder.AppendLine("    		    $.post('" + Common.ProjSettings.ResoveURL(page.GetOtherProgramUrl("00-00-04"), this.Page).Replace(".aspx", "_detail.aspx") + "', { action: 'AttachFiles', filesn: encodeURI($('#" + hidFileSn.ClientID + "').val()) }, function(data) { "
                        + "if(data!=''){$('#" + divFileList.ClientID + "').html(data.split('||')[0]); $('#" + hidFileSn.ClientID + "').val(data.split('||')[1]);setFrameSize();}"
                        + "else{$('#" + divFileList.ClientID + "').html('無檔案可下載');"
                        + "$('#" + hidFileSn.ClientID + "').val('');}; $('#" + divFileList.ClientID + "').find('span.spanFileName').each(function() {"
                        + " if (countLength($(this).attr('filename')) > 15) {"
                        + " $(this).html(subStr($(this).attr('filename'), 15) + '...&nbsp;');"
                        + " } else {"
                        + " $(this).html($(this).attr('filename')+'&nbsp;'); } });"
                        + "$('#" + divFileList.ClientID + "').find('img.imgDownload').show();$('#" + divFileList.ClientID
                        + "').find('img.imgDelete').hide();" + "$('#" + divFileList.ClientID + "').show();}); ");

            builder.AppendLine("    		}");
            builder.AppendLine("    		$('#" + divFileList.ClientID + "').find('.imgDownload').live('click',function(){");
            // The serial of the clicked row is passed to the page's doDownload function.
            builder.AppendLine("    		    doDownload($(this).parents('.trListSelectItem:first').find('.viewsn').val());");
            builder.AppendLine("    \t\t});");
            builder.AppendLine("    \t\t$('#" + divFileList.ClientID + "').find('.trListSelectItem').live('mouseover mouseout', ");
            builder.AppendLine("    \t\t    function(event) {if (event.type == 'mouseover') {$(this).addClass('ui-selecting');} else {$(this).removeClass('ui-selecting');}");
            builder.AppendLine("    \t\t});");
        }

        builder.AppendLine("    });");
        builder.AppendLine("</script>");

        return builder.ToString();
    }
    public string GetSubSysName(string strSysCode)
    {
        string strOutput = "";
        // The lookup goes to the N_Debas ODBC data source.
        BaseClass.Data.DB dbOdbcDB = BaseClass.Data.DB.CreateDB(Common.ProjSettings.GetOdbcConnSettings(Common.ProjSettings.DsnKinds.N_Debas));
        string sql;
        sql = "";
        // The code is bound to the single ? placeholder through the one parameter. The last
        // QueryFld argument is "", and Page_Load reads an empty result as no public library.
        sql += " select SI_NAME from SYS_SYSINFO where (SI_CODE=?)";
        BaseClass.Data.DBParams dbp = new BaseClass.Data.DBParams();
        dbp.Add(new BaseClass.Data.DBParam("@SI_CODE", strSysCode));
        strOutput = dbOdbcDB.QueryFld(sql, dbp.ToArray(), "");
        return strOutput;
    }
}
