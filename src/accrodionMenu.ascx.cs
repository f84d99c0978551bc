/*
 * Builds an accordion of program menus from the SYS_PGM table and emits the jQuery script that
 * turns each panel's nested lists into a collapsible tree. Page_Load reads the top-level rows with
 * GetRootTable and makes one accordion1 panel for each. It then asks GetTreeTable for that root's
 * children, and MakeTree and GetRecursiveChild keep querying downward until a node has no
 * children. All queries share the same visibility filters, which depend on _sGroup, so sGroup must
 * be set before Page_Load runs. Query failures are turned into null results, and their message is
 * left in _sError for the panel text.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text;
using BaseClass;
using BaseClass.Data;
using Common;

public partial class Common_UserControls_accrodionMenu : System.Web.UI.UserControl
{
    /// <summary>
    /// Holds the message of the latest failed query. GetRootTable and every GetTreeTable call
    /// during the recursion write it, so an error panel shows the most recent failure, not
    /// necessarily the one for its own root.
    /// </summary>
    private string _sError = "";
    private string _sID;
    /// <summary>
    /// Compared with "administrator" in both queries; when it is unset it stays null, which is not
    /// equal to that text, so the stricter non-administrator filter applies.
    /// </summary>
    private string _sGroup;
    /// <summary>
    /// 使用者名稱
    /// </summary>
    public string sID
    {
        set { _sID = value; }
    }
    /// <summary>
    /// 使用者群組
    /// </summary>
    public string sGroup
    {
        // Has to be assigned before Page_Load, because the queries read _sGroup while the menu is
        // being built.
        set { _sGroup = value; }
    }
    /// <summary>
    /// Makes one accordion panel per root row, in the PGM_ORDER order of the root query. Each panel
    /// body is either a tree, a fixed no-entries message or an error message.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        HtmlGenericControl h;
        DataTable dt = GetRootTable();
        if (dt != null)
        {
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Fetches only the direct children of this root; deeper levels are fetched per
                    // node inside MakeTree.
                    DataTable dtTree = GetTreeTable(dr["PGM_ID"].ToString());
                    if (dtTree != null)
                    {
                        if (dtTree.Rows.Count > 0)
                        {
                            HtmlGenericControl ul = new HtmlGenericControl();
                            ul.TagName = "ul";
                            ul.Attributes["class"] = "tree";
                            foreach (DataRow drTree in dtTree.Rows)
                            {
                                // Each child becomes an li in the shared ul, and MakeTree recurses
                                // below it. The ul carries the class "tree", which the emitted
                                // script looks for.
                                MakeTree(drTree["PGM_NAME"].ToString(), drTree["PGM_ID"].ToString(), drTree["PGM_URL"].ToString(), drTree["PGM_OPEN"].ToString(), ul);
                            }
                            // The root's name becomes the panel header, so a root with no visible
                            // children still gets a panel.
                            accordion1.add(dr["PGM_NAME"].ToString(), ul);
                        }
                        else
                        {
                            // The child query succeeded but returned nothing, for example because
                            // every child is disabled or outside the user's groups.
                            h = new HtmlGenericControl();
                            h.TagName = "span";
                            h.InnerText = "查無可使用之目錄";
                            accordion1.add(dr["PGM_NAME"].ToString(), h);
                        }
                    }
                    else
                    {
                        // A null result means GetTreeTable caught an error, so the panel shows the
                        // message it left in _sError.
                        h = new HtmlGenericControl();
                        h.TagName = "span";
                        h.InnerText = _sError;
                        accordion1.add(dr["PGM_NAME"].ToString(), h);
                    }

                }
            }
            else
            {
                // The root query succeeded but found no rows, so _sError holds only what an
                // earlier failure put there. A single panel with the no-entries header is shown.
                h = new HtmlGenericControl();
                h.TagName = "span";
                h.InnerText = _sError;
                accordion1.add("查無可使用之目錄", h);
                return;
            }
        }
        else
        {
            // A null root table comes from a caught exception, or from a false query result
            // without an exception.
            h = new HtmlGenericControl();
            h.TagName = "span";
            h.InnerText = _sError;
            accordion1.add("發生錯誤", h);
        }
   
    }
    /// <summary>
    /// 取得Root目錄
    /// </summary>
    /// <returns></returns>
    private DataTable GetRootTable()
    {
        DataTable dt = new DataTable();
        BaseClass.Data.DB DB = BaseClass.Data.DB.CreateDB(ProjSettings.GetOdbcConnSettings(ProjSettings.DsnKinds.System));
        string SQL;

        SQL = "";
        SQL += " select ";
        SQL += " PGM_ID, PGM_NAME, PGM_URL ";
        SQL += " from SYS_PGM A";
        SQL += " where PGM_SYSTYPE=?";
        // A row counts as a root when its parent is empty or null, or when it names itself as
        // parent. A row with PGM_ID 'A' and PGM_PARENT 'A' is a root here.
        SQL += " and (PGM_PARENT='' or PGM_PARENT is null or PGM_PARENT is NULL or PGM_ID=PGM_PARENT)";
        // Non-administrators only see rows of kind 1; administrators see every kind, but they
        // still pass through the group subquery below.
        if (_sGroup != "administrator")
        {
            SQL += " and PGM_KIND=1  ";
        }
        SQL += " and PGM_INMENU='y'";
        SQL += " and PGM_ENABLED='y'";
        if (!ProjSettings.ClientDebugMode)
        {
            // Rows still under test are hidden unless the client debug mode is on.
            SQL += " and PGM_TESTING='0'";
        }
        // Keeps only programs linked in SYS_PGMGRP to one of the groups in the authority string,
        // which is spliced into the IN list as text.
        SQL += " and PGM_ID in (select PG_PGMID from SYS_PGMGRP where PG_SYSTYPE = ? and PG_GRPID in (" + ProjBasePage.GetAuthorityQueryString("") + "))";
        SQL += " order by PGM_ORDER";

        // The ? placeholders are positional: the system type goes to the outer filter and again to
        // the subquery, so the list order has to follow the order of the ? marks in the text.
        DBParams dbparams = new DBParams
        {
            new DBParam("@PGM_SYSTYPE", ProjSettings.SystemKind),
            new DBParam("@PG_SYSTYPE", ProjSettings.SystemKind)
        };
        try
        {
            // A false result with an exception is rethrown as a new Exception carrying only its
            // message, and the catch below stores that message.
            if (DB.Query(ref dt, SQL, dbparams.ToArray()) == false)
            {
                if (DB.Exception != null)
                {
                    throw new Exception(DB.Exception.Message);
                }
                else
                {
                    // A false result with no exception yields null as well, so Page_Load shows the
                    // error panel with whatever text _sError already holds.
                    return null;
                }
            }
            else
                return dt;
        }
        catch (Exception ex)
        {
            // Any error becomes null, and Page_Load then shows a "發生錯誤" panel whose text is
            // _sError, the message of the error.
            _sError = ex.Message;
            return null;
        }
        finally
        {
        }

    }
    /// <summary>
    /// 取得樹圖目錄
    /// </summary>
    /// <returns></returns>
    private DataTable GetTreeTable(string sRoot)
    {
        DataTable dt = new DataTable();
        BaseClass.Data.DB DB = BaseClass.Data.DB.CreateDB(ProjSettings.GetOdbcConnSettings(ProjSettings.DsnKinds.System));
        string SQL;

        SQL = "";
        SQL += " select ";
        SQL += " PGM_ID, PGM_NAME, PGM_URL,PGM_PARENT,PGM_OPEN ";
        SQL += " from SYS_PGM A";
        SQL += " where PGM_SYSTYPE=?";
        SQL += " and PGM_PARENT=?";
        if (_sGroup != "administrator")
        {
            SQL += " and PGM_KIND=1  ";
        }
        SQL += " and PGM_INMENU='y'";
        SQL += " and PGM_ENABLED='y'";
        if (!ProjSettings.ClientDebugMode)
        {
            SQL += " and PGM_TESTING='0'";
        }
        SQL += " and PGM_ID in (select PG_PGMID from SYS_PGMGRP where PG_SYSTYPE = ? and PG_GRPID in (" + ProjBasePage.GetAuthorityQueryString("") + "))";
        SQL += " order by PGM_ORDER";

        DBParams dbparams = new DBParams
        {
            new DBParam("@PGM_SYSTYPE", ProjSettings.SystemKind),
            new DBParam("@PGM_PARENT", sRoot),
            new DBParam("@PG_SYSTYPE", ProjSettings.SystemKind)
        };
        try
        {
            // Unlike GetRootTable, a false result with no exception is not turned into null: the
            // table goes on to the self-row removal and is returned, usually empty.
            if (DB.Query(ref dt, SQL, dbparams.ToArray()) == false)
            {
                if (DB.Exception != null)
                    throw new Exception(DB.Exception.Message);
            }
            // A self-parented root comes back as its own child; it is left out so the tree ends.
            foreach (DataRow drSelf in dt.Select("[PGM_ID] = '" + sRoot.Replace("'", "''") + "'"))
                dt.Rows.Remove(drSelf);
            return dt;
        }
        catch (Exception ex)
        {
            _sError = ex.Message;
            return null;
        }
        finally
        {
        }
    }
    /// <summary>
    /// 製作Tree
    /// </summary>
    /// <param name="Name"></param>
    /// <param name="ID"></param>
    private void MakeTree(string Name, string ID, string Url, string Open, HtmlGenericControl ul)
    {
        // Builds one tree item: an li holding the link, plus a nested ul for any children that
        // GetRecursiveChild finds.
        HtmlGenericControl _li = new HtmlGenericControl();
        _li.TagName = "li";
        _li.Attributes["style"] = "margin-left:16px;";
        HtmlAnchor anchorTemp = new HtmlAnchor();
        anchorTemp.InnerText = Name;
        anchorTemp.Attributes["title"] = Name;
        anchorTemp.HRef = ProjSettings.ResoveURL(Url, Page);
        // A PGM_OPEN of "1" opens the link in a new window; any other value, including an empty
        // one, replaces the top-level frame.
        anchorTemp.Target = Open == "1" ? "_blank" : "_top";
        _li.Controls.Add(anchorTemp);
        // The child table is queried for this node's ID, and GetRecursiveChild then walks it. When
        // the query fails and returns null, the item simply gets no child list.
        GetRecursiveChild(ID, _li, GetTreeTable(ID));
        ul.Controls.Add(_li);
    }

    /// <summary>
    /// 遞迴至兄弟節點
    /// </summary>
    /// <param name="sNode"></param>
    /// <param name="parentLi"></param>
    /// <param name="dt"></param>
    private void GetRecursiveChild(string sNode, HtmlGenericControl parentLi, DataTable dt)
    {
        if (dt != null)
        {
            // The query already filtered on this parent, so the Select matches the same rows.
            // Single quotes are doubled for the filter syntax, so a node ID of A'B becomes
            // '[PGM_ID]' filter text 'A''B'.
            DataRow[] drow = dt.Select("[PGM_PARENT] = '" + sNode.Replace("'", "''") + "'");
            HtmlGenericControl _ul = new HtmlGenericControl();
            _ul.TagName = "ul";
            for (int i = 0; i < drow.Length; i++)
            {
                HtmlGenericControl _li = new HtmlGenericControl();
                _li.TagName = "li";
                _li.Attributes["style"] = "margin-left:16px;";
                HtmlAnchor anchorTemp = new HtmlAnchor();
                anchorTemp.InnerText = drow[i]["PGM_NAME"].ToString();
                anchorTemp.Attributes["title"] = drow[i]["PGM_NAME"].ToString();
                anchorTemp.HRef = ProjSettings.ResoveURL(drow[i]["PGM_URL"].ToString(), Page);
                anchorTemp.Target = drow[i]["PGM_OPEN"].ToString() == "1" ? "_blank" : "_top";
                _li.Controls.Add(anchorTemp);
                // This runs one query per node.
                GetRecursiveChild(drow[i]["PGM_ID"].ToString(), _li, GetTreeTable(drow[i]["PGM_ID"].ToString()));
                _ul.Controls.Add(_li);

            }
            // The ul is added even when no rows matched, so a leaf item carries an empty ul. The
            // script only gives a toggle icon to items that contain an li, so empty lists get no
            // icon.
            parentLi.Controls.Add(_ul);
        }
    }
    /// <summary>
    /// jQuery樹狀選單所需的Script
    /// </summary>
    /// <returns></returns>
    protected string SetJQueryTreeScript()
    {
        // Returns the client script as a string; it runs on document ready, after the accordion
        // markup and the tree lists exist in the page.
        StringBuilder sbScript = new StringBuilder(1024);
        sbScript.AppendLine("<script type='text/javascript'>");
        sbScript.AppendLine("    $(function() {");
        //抓出啟動狀態的框框顏色
        sbScript.AppendLine("          var activeBordercolor = '';");
        sbScript.AppendLine("          activeBordercolor = $('table.AccrodionTable').find('h3[class*=ui-state-active]').css('border-left-color');");
        // When no header is active, the script adds the active class for a moment to read its
        // border colour, then removes it, so the colour is known without changing which panel is
        // open.
        sbScript.AppendLine("          if ($('table.AccrodionTable').find('h3[class*=ui-state-active]').length == 0) {");
        sbScript.AppendLine("              $('table.AccrodionTable').find('h3[class*=ui-accordion-header][class*=ui-helper-reset][class*=ui-state-default]').addClass('ui-state-active');");
        sbScript.AppendLine("              activeBordercolor = $('table.AccrodionTable').find('h3[class*=ui-state-active]').css('border-left-color');");
        sbScript.AppendLine("              $('table.AccrodionTable').find('h3[class*=ui-accordion-header][class*=ui-helper-reset][class*=ui-state-default]').removeClass('ui-state-active');");
        sbScript.AppendLine("          }");
        sbScript.AppendLine("          $('table.AccrodionTable').find('div[class*=Accrodion][class*=ui-accordion-content][class*=ui-helper-reset][class*=ui-widget-content][class*=ui-corner-bottom]').css('border', '1px solid ' + activeBordercolor);");
        // Each time the accordion changes panels, the content borders are set again to the colour
        // read at load time, unless that colour was undefined.
        sbScript.AppendLine("          $('div[id*=divAccordion]').accordion({ change: function() { if (activeBordercolor != undefined) $('table.AccrodionTable').find('div[class*=Accrodion][class*=ui-accordion-content][class*=ui-helper-reset][class*=ui-widget-content][class*=ui-corner-bottom]').css('border', '1px solid ' + activeBordercolor); } });");
        //設定
        sbScript.AppendLine("          $('.tree').find('li').each(function(){");
        // Only items with nested li entries get the plus icon and have their child list hidden, so
        // leaves stay plain links.
        sbScript.AppendLine("              if($(this).find('li').length>0){");
        sbScript.AppendLine("                  $(this).prepend('<div class=\"ui-state-highlight ui-corner-all \" style=\"float:left;background:none;border:0;margin-left:-16px\"><span  class=\"ui-icon ui-icon-circle-plus\" style=\"cursor: pointer;\" ></span></div>');");
        sbScript.AppendLine("                  $(this).children('ul').hide();");
        sbScript.AppendLine("              }");
        sbScript.AppendLine("           });");
        //Event設置
        sbScript.AppendLine("          $('.tree').find('div').click(function(){");
        // Clicking the icon box shows the sibling child list if it is hidden, or hides it if it is
        // shown, and swaps the plus and minus icons to match.
        sbScript.AppendLine("              if($(this).siblings('ul').css('display')=='none'){");
        sbScript.AppendLine("                  $(this).siblings('ul').show();");
        sbScript.AppendLine("                  $(this).children('span[class*=ui-icon-circle-plus]').removeClass('ui-icon-circle-plus').addClass('ui-icon-circle-minus');");
        sbScript.AppendLine("              }");
        sbScript.AppendLine("              else{");
        sbScript.AppendLine("                  $(this).siblings('ul').hide();");
        sbScript.AppendLine("                  $(this).children('span[class*=ui-icon-circle-minus]').removeClass('ui-icon-circle-minus').addClass('ui-icon-circle-plus');");
        sbScript.AppendLine("              }");
        sbScript.AppendLine("          });");
        // Clicking the link text toggles the list the same way. It reaches the icon through the
        // sibling div, because the link and the icon box are siblings inside the li.
        sbScript.AppendLine("          $('.tree').find('a').click(function(){");
        sbScript.AppendLine("              if($(this).siblings('ul').css('display')=='none'){");
        sbScript.AppendLine("                  $(this).siblings('ul').show();");
        sbScript.AppendLine("                  $(this).siblings('div').children('span[class*=ui-icon-circle-plus]').removeClass('ui-icon-circle-plus').addClass('ui-icon-circle-minus');");
        sbScript.AppendLine("              }");
        sbScript.AppendLine("              else{");
        sbScript.AppendLine("                  $(this).siblings('ul').hide();");
        sbScript.AppendLine("                  $(this).siblings('div').children('span[class*=ui-icon-circle-minus]').removeClass('ui-icon-circle-minus').addClass('ui-icon-circle-plus');");
        sbScript.AppendLine("              }");
        sbScript.AppendLine("          });");

        // Hovering either the box or the link swaps the box between the highlight and default
        // classes, and restores it when the pointer leaves.
        sbScript.AppendLine("          $('.tree').find('div').hover(function(){$(this).removeClass('ui-state-highlight').addClass('ui-state-default');},function(){$(this).removeClass('ui-state-default').addClass('ui-state-highlight');});");
        sbScript.AppendLine("          $('.tree').find('a').hover(function(){$(this).siblings('div').removeClass('ui-state-highlight').addClass('ui-state-default');},function(){$(this).siblings('div').removeClass('ui-state-default').addClass('ui-state-highlight');});");
        //若有樹項目連結目前頁面時，設為動畫
        sbScript.AppendLine("           var NowUrl = document.location.href.replace(document.location.search, '');");
        sbScript.AppendLine("          $('.tree').find('a').each(function(){");
        sbScript.AppendLine("              if ($(this).attr('href')!=undefined){");
        // For the current page, the link gets the flash class, every enclosing list is opened, and
        // the icons above it are switched to minus, so the path to the page is visible.
        sbScript.AppendLine("                  if ($(this).attr('href').toUpperCase() == NowUrl.toUpperCase()) {//本頁時...設定閃碩 開啟父點");
        sbScript.AppendLine("                      $(this).addClass('flash');");
        sbScript.AppendLine("                      $(this).parents('ul').show(); ");
        sbScript.AppendLine("                      $(this).parents('ul').siblings('div').children('span[class*=ui-icon-circle-plus]').removeClass('ui-icon-circle-plus').addClass('ui-icon-circle-minus');");
        sbScript.AppendLine("                  }");
        // Links whose href contains "http" are opened through script in a sized window instead of
        // by normal navigation.
        sbScript.AppendLine("                  if ($(this).attr('href').search('http') > -1) {//若樹點為網址...將其動作改為click且停用herf");
        // The window size is worked out once, at page load: it is the browser size minus 100 and
        // centred on the screen. For a 1200-pixel-wide browser on a 1920 screen, that gives width
        // 1100 and left 410.
        sbScript.AppendLine("                      var option = 'toolbar=1,location=1,directories=1,status=1,scrollbars=1,menubar=1,resizable=1,left=' + ((screen.width - (getBrowserWidth() - 100)) / 2) + ',top=' + ((screen.height - (getBrowserHeight() - 100)) / 2) + ',width=' + (getBrowserWidth() - 100) + ',height=' + (getBrowserHeight() - 100);");
        sbScript.AppendLine("                      $(this).click(function() {");
        sbScript.AppendLine("                          var sUrl = $(this).attr('sHref');");
        sbScript.AppendLine("                          var sTarget = $(this).attr('sTarget');");
        sbScript.AppendLine("                          if (sTarget =='_blank'){//若為連外連結 記入點閱率");
        // The hit-count post is sent only when the title differs from the lastLink stored on the
        // top body, so clicking the same link twice in a row counts once.
        sbScript.AppendLine("                              if (top.$('body').attr('lastLink') != $(this).attr('title')) {");
        sbScript.AppendLine("                                  top.$('body').attr('lastLink', $(this).attr('title'));");
        sbScript.AppendLine("                                  $.post(getSiteName()+'Modules/System/qry/System_qry_05_ajaxcount.aspx', { 'pagename': encodeURI($(this).attr('title')) }, function(data) { });");
        sbScript.AppendLine("                              }");
        sbScript.AppendLine("                          }");
        sbScript.AppendLine("                          top.window.open(sUrl, sTarget, option);");
        sbScript.AppendLine("                      });");
        sbScript.AppendLine("                      //必須使用挪移大法");
        // href and target are copied into sHref and sTarget before they are removed. The click
        // handler reads these copies, so the browser does not also follow the link on its own.
        sbScript.AppendLine("                      $(this).attr('sHref', $(this).attr('href'));");
        sbScript.AppendLine("                      $(this).attr('sTarget', $(this).attr('target'));");
        sbScript.AppendLine("                      $(this).removeAttr('href');");
        sbScript.AppendLine("                      $(this).removeAttr('target');");
        sbScript.AppendLine("                  }");
        sbScript.AppendLine("              }");
        sbScript.AppendLine("          });");
        sbScript.AppendLine("    });");
        sbScript.AppendLine("</script>");
        return sbScript.ToString();
    }
}
