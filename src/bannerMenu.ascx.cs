/*
 * Builds a horizontal drop-down menu from the SYS_PGM table and emits the superfish script that
 * animates it. Page_Load takes the root rows from GetRootTable and turns each one into a top-level
 * li. Roots with visible children get a sub-list built by MakeTree and GetRecursiveChild, which
 * query one level at a time. The finished ul is placed in a single cell of tableBannerMenu.
 * Filtering depends on _sGroup, and any query failure leaves its message in _sError for display.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;
using BaseClass;
using BaseClass.Data;
using Common;

public partial class Common_UserControls_bannerMenu : System.Web.UI.UserControl
{
    /// <summary>
    /// Holds the message of the latest failed query; every tree query writes it, so the text shown
    /// in an error item is the most recent failure.
    /// </summary>
    private string _sError = "";
    private string _sID;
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
        // Must be set before Page_Load. Both queries branch on it, and when it is left null the
        // non-administrator filter is used.
        set { _sGroup = value; }
    }

    /// <summary>
    /// All items go into one ul with the superfish classes, which the script returns by
    /// SetJQueryMenuScript selects by class. The ul is then wrapped in one table row.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        DataTable dt = GetRootTable();
        HtmlGenericControl RootUl = new HtmlGenericControl();
        RootUl.TagName = "ul";
        RootUl.Attributes["class"] = "sf-menu sf-navbar";
        if (dt != null)
        {
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    HtmlGenericControl li = new HtmlGenericControl();
                    li.TagName = "li";

                    // Only the root's direct children are fetched here; deeper levels are fetched
                    // per node during MakeTree.
                    DataTable dtTree = GetTreeTable(dr["PGM_ID"].ToString());
                    if (dtTree != null)
                    {
                        if (dtTree.Rows.Count > 0)
                        {
                            HtmlGenericControl ul = new HtmlGenericControl();
                            ul.TagName = "ul";
                            foreach (DataRow drTree in dtTree.Rows)
                            {
                                // Links below the top level use PGM_SITEMAPURL, while a root
                                // without children links with PGM_URL.
                                MakeTree(drTree["PGM_NAME"].ToString(), drTree["PGM_ID"].ToString(), drTree["PGM_SITEMAPURL"].ToString(), drTree["PGM_OPEN"].ToString(), ul);
                            }
                            HtmlAnchor anchorTemp = new HtmlAnchor();
                            anchorTemp.InnerText = dr["PGM_NAME"].ToString();
                            // A root that has children is only a drop-down header; its void href
                            // does not navigate anywhere.
                            anchorTemp.HRef = "javascript: void(0);";
                            li.Controls.Add(anchorTemp);
                            li.Controls.Add(ul);
                            RootUl.Controls.Add(li);
                        }
                        else
                        {
                            // A root with no visible children becomes a direct link only if it has
                            // a URL; otherwise it is left out of the menu entirely.
                            if (dr["PGM_URL"].ToString() != "")
                            {
                                HtmlAnchor anchorTemp = new HtmlAnchor();
                                anchorTemp.InnerText = dr["PGM_NAME"].ToString();
                                anchorTemp.HRef = ProjSettings.ResoveURL(dr["PGM_URL"].ToString(), Page);
                                li.Controls.Add(anchorTemp);
                                RootUl.Controls.Add(li);
                            }
                        }
                    }
                    else
                    {
                        // A null child table means the query threw, so the item shows the error
                        // message in place of the root name.
                        HtmlAnchor anchorTemp = new HtmlAnchor();
                        anchorTemp.InnerText = _sError;
                        anchorTemp.HRef = "javascript: void(0);";
                        li.Controls.Add(anchorTemp);
                        RootUl.Controls.Add(li);
                    }
                }
            }
            else
            {
                // An empty root list shows one item whose text is whatever _sError already holds,
                // since a successful query does not set it.
                HtmlGenericControl li = new HtmlGenericControl();
                li.TagName = "li";
                HtmlAnchor anchorTemp = new HtmlAnchor();
                anchorTemp.InnerText = _sError;
                anchorTemp.HRef = "javascript: void(0);";
                li.Controls.Add(anchorTemp);
                RootUl.Controls.Add(li);
            }
        }
        else
        {
            HtmlGenericControl li = new HtmlGenericControl();
            li.TagName = "li";
            HtmlAnchor anchorTemp = new HtmlAnchor();
            anchorTemp.InnerText = _sError;
            anchorTemp.HRef = "javascript: void(0);";
            li.Controls.Add(anchorTemp);
            RootUl.Controls.Add(li);
        }

        {
            // Places the menu in a new row and cell of tableBannerMenu; each Page_Load call adds
            // one row.
            HtmlTableRow tr = new HtmlTableRow();
            {
                HtmlTableCell td = new HtmlTableCell();
                td.Controls.Add(RootUl);
                tr.Controls.Add(td);
                tableBannerMenu.Controls.Add(tr);
            }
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
        SQL += " PGM_ID, PGM_NAME, PGM_URL,PGM_SITEMAPURL ";
        SQL += " from SYS_PGM A";
        SQL += " where PGM_SYSTYPE=?";
        // Roots are rows with an empty or null parent, or rows that name themselves as parent.
        SQL += " and (PGM_PARENT='' or PGM_PARENT is null or PGM_PARENT is NULL or PGM_ID=PGM_PARENT)";
        // Non-administrators get kind-1 rows that are in the menu, enabled and linked to their
        // groups, and rows still under test are hidden unless debug mode is on.
        if (_sGroup != "administrator")
        {
            SQL += " and PGM_KIND=1  ";
            //判斷權限略過Administrator
            SQL += " and PGM_INMENU='y'";
            SQL += " and PGM_ENABLED='y'";
            if (!ProjSettings.ClientDebugMode)
            {
                SQL += " and PGM_TESTING='0'";
            }
            SQL += " and PGM_ID in (select PG_PGMID from SYS_PGMGRP where PG_SYSTYPE = ? and PG_GRPID in (" + ProjBasePage.GetAuthorityQueryString("") + "))";
        }
        else
        {
            //判斷權限略過Administrator
            SQL += " and PGM_INMENU='y'";
            // Administrators skip the group subquery and get only rows whose kind is not 1. So a
            // kind-1 program that a normal user can see is hidden from the administrator here.
            SQL += " and PGM_ENABLED='y'";
            SQL += " and PGM_KIND!=1  ";
            if (!ProjSettings.ClientDebugMode)
            {
                SQL += " and PGM_TESTING='0'";
            }
        }
        SQL += " order by PGM_ORDER";

        // The ? marks are positional. The list is in the order the non-administrator text uses
        // them: outer system type first, then the subquery's.
        DBParams dbparams = new DBParams
        {
            new DBParam("@PGM_SYSTYPE", ProjSettings.SystemKind),
            new DBParam("@PG_SYSTYPE", ProjSettings.SystemKind)
        };
   
        try
        {
            if (DB.Query(ref dt, SQL, dbparams.ToArray()) == false)
            {
                if (DB.Exception != null)
                {
                    throw new Exception(DB.Exception.Message);
                }
                else
                {
                    return null;
                }
            }
            else
                return dt;
        }
        catch (Exception ex)
        {
            // Any error becomes null. The caller then renders a single item labelled with _sError,
            // the message of the error.
            _sError = ex.Message;
            return null;
        }
        finally
        {
        }

    }
    /// <summary>
    /// 取得Tree目錄
    /// </summary>
    /// <returns></returns>
    private DataTable GetTreeTable(string sRoot)
    {
        DataTable dt = new DataTable();
        BaseClass.Data.DB DB = BaseClass.Data.DB.CreateDB(ProjSettings.GetOdbcConnSettings(ProjSettings.DsnKinds.System));
        string SQL;

        SQL = "";
        SQL += " select ";
        SQL += " PGM_ID, PGM_NAME, PGM_URL,PGM_PARENT,PGM_OPEN,PGM_SITEMAPURL ";
        SQL += " from SYS_PGM A";
        SQL += " where PGM_SYSTYPE=?";
        SQL += " and PGM_PARENT=?";
        if (_sGroup != "administrator")
        {
            SQL += " and PGM_KIND=1  ";
            //判斷權限略過Administrator
            SQL += " and PGM_INMENU='y'";
            SQL += " and PGM_ENABLED='y'";
            if (!ProjSettings.ClientDebugMode)
            {
                SQL += " and PGM_TESTING='0'";
            }
            SQL += " and PGM_ID in (select PG_PGMID from SYS_PGMGRP where PG_SYSTYPE = ? and PG_GRPID in (" + ProjBasePage.GetAuthorityQueryString("") + "))";
        }
        else
        {
            //判斷權限略過Administrator
            SQL += " and PGM_INMENU='y'";
            SQL += " and PGM_ENABLED='y'";
            SQL += " and PGM_KIND!=1  ";
            if (!ProjSettings.ClientDebugMode)
            {
                SQL += " and PGM_TESTING='0'";
            }
        }
        SQL += " order by PGM_ORDER";

        DBParams dbparams = new DBParams
        {
            new DBParam("@PGM_SYSTYPE", ProjSettings.SystemKind),
            new DBParam("@PGM_PARENT", sRoot),
            new DBParam("@PG_SYSTYPE", ProjSettings.SystemKind)
        };

        try
        {
            // A false result with no exception still goes on to the self-row removal, so the
            // caller gets a table, not null.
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
        HtmlGenericControl _li = new HtmlGenericControl();
        _li.TagName = "li";
        HtmlAnchor anchorTemp = new HtmlAnchor();
        anchorTemp.InnerText = Name;
        // Child links resolve PGM_SITEMAPURL through the same helper the root links use, and a
        // PGM_OPEN of "1" opens the link in a new window.
        anchorTemp.HRef = ProjSettings.ResoveURL(Url, Page);
        anchorTemp.Target = Open == "1" ? "_blank" : "_top";
        _li.Controls.Add(anchorTemp);
        // Recursion stops at a node whose query returns no rows. A null result from a failed query
        // also just leaves the item without a sub-list.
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
            DataRow[] drow = dt.Select("[PGM_PARENT] = '" + sNode.Replace("'", "''") + "'");
            HtmlGenericControl _ul = new HtmlGenericControl();
            _ul.TagName = "ul";
            for (int i = 0; i < drow.Length; i++)
            {
                HtmlGenericControl _li = new HtmlGenericControl();
                _li.TagName = "li";
                HtmlAnchor anchorTemp = new HtmlAnchor();
                anchorTemp.InnerText = drow[i]["PGM_NAME"].ToString();
                anchorTemp.HRef = ProjSettings.ResoveURL(drow[i]["PGM_SITEMAPURL"].ToString(), Page);
                anchorTemp.Target = drow[i]["PGM_OPEN"].ToString() == "1" ? "_blank" : "_top";
                _li.Controls.Add(anchorTemp);
                // This issues one query per node, so the number of database round trips grows with
                // the size of the menu.
                GetRecursiveChild(drow[i]["PGM_ID"].ToString(), _li, GetTreeTable(drow[i]["PGM_ID"].ToString()));
                _ul.Controls.Add(_li);

            }
            // The sub-list is attached only when there are children, so leaf items carry no ul,
            // and superfish does not treat them as drop-down parents.
            if (drow.Length > 0)
                parentLi.Controls.Add(_ul);
        }
    }
    
    /// <summary>
    /// jQuery選單顯示方式的Script
    /// </summary>
    /// <returns></returns>
    protected string SetJQueryMenuScript()
    {
        // Returns the client script as a string, run on document ready in the page holding the
        // menu.
        StringBuilder sbScript = new StringBuilder(1024);
        sbScript.AppendLine("<script type='text/javascript'>");
        sbScript.AppendLine("    $(document).ready(function(){");
        // The background settings are captured only once per top window. The marker input
        // #bgParams stops later frames or loads from repeating the work.
        sbScript.AppendLine("      if(top.$('#bgParams').length==0){");
        sbScript.AppendLine("          top.$('body').append('<input id=\"bgParams\" type=\"hidden\" />');");
        sbScript.AppendLine("          top.$('body').append('<div id=\"tempDiv\" class=\"ui-widget-overlay\"></div>');");
        sbScript.AppendLine("          top.$('#bgParams').attr('bgColor',top.$('#tempDiv').css('backgroundColor'));");
        sbScript.AppendLine("          top.$('#bgParams').attr('bgImage',top.$('#tempDiv').css('backgroundImage'));");
        sbScript.AppendLine("          top.$('#bgParams').attr('bgPositionX',top.$('#tempDiv').css('backgroundPositionX'));");
        sbScript.AppendLine("          top.$('#bgParams').attr('bgPositionY',top.$('#tempDiv').css('backgroundPositionY'));");
        sbScript.AppendLine("          top.$('#bgParams').attr('bgRepeat',top.$('#tempDiv').css('backgroundRepeat'));");
        // Removes the "Alpha(Opacity=" wrapper from the overlay's filter value, so a filter of
        // Alpha(Opacity=30) is stored as "30".
        sbScript.AppendLine("          top.$('#bgParams').attr('bgFilter',top.$('#tempDiv').css('filter').replace('Alpha(Opacity=','').replace(')',''));");
        // A number becomes opacity divided by 100, so "30" gives 0.3. When the filter does not
        // parse as a number, the text '0.5' is stored instead.
        sbScript.AppendLine("          top.$('#bgParams').attr('bgOpacity',parseInt(top.$('#bgParams').attr('bgFilter'))+''=='NaN' ? '0.5' : parseInt(top.$('#bgParams').attr('bgFilter'))*1/100 );");
        sbScript.AppendLine("          top.$('body').find('#tempDiv').remove();");
        sbScript.AppendLine("      }");
        // Submenus open fast after a 1000 ms hover delay, and superfish's own arrows are turned
        // off.
        sbScript.AppendLine("           $('ul.sf-menu').superfish({");
        sbScript.AppendLine("                  speed:'fast',");
        sbScript.AppendLine("                  delay:1000,");
        sbScript.AppendLine("                  autoArrows:false,");
        sbScript.AppendLine("                  onBeforeShow: function(){");
        sbScript.AppendLine("                      $(this).children('ul').hide();");
        // On ie6, each item gets the captured overlay background. Because the else below belongs
        // to the ie8 test, ie6 also gets the general list styling.
        sbScript.AppendLine("                      if(browserType() == 'ie6'){$(this).children('li').css({ backgroundColor:  '#252527',  backgroundImage: top.$('#bgParams').attr('bgImage'), backgroundPositionX: top.$('#bgParams').attr('bgPositionX'), backgroundPositionY: top.$('#bgParams').attr('bgPositionY'), backgroundRepeat:top.$('#bgParams').attr('bgRepeat'),opacity:0.8 });}");
        sbScript.AppendLine("                      if(browserType() == 'ie8'){$(this).css({ backgroundImage: 'url(" + ResolveClientUrl("~/Common/Css/JQueryMenu/shadow1.png") + ")' });}");
        // Every browser except ie8 gets the dark background, the captured position and repeat, and
        // 0.8 opacity. ie8 gets the shadow image, whose URL is resolved on the server when the
        // script is built.
        sbScript.AppendLine("                      else{$(this).css({ backgroundColor: '#252527',  backgroundPositionX: top.$('#bgParams').attr('bgPositionX'), backgroundPositionY: top.$('#bgParams').attr('bgPositionY'), backgroundRepeat:top.$('#bgParams').attr('bgRepeat'),opacity:0.8 });}");
        // Every item is set to the widest item's width plus one. Widths of 80, 120 and 95 all
        // become 121, so the drop-down has an even edge.
        sbScript.AppendLine("                      var iMaxWidth=0;");
        sbScript.AppendLine("                      $(this).find('li').each(function(){  if($(this).width()>iMaxWidth){iMaxWidth=$(this).width();}  });");
        sbScript.AppendLine("                      $(this).find('li').width(iMaxWidth+1);");
        sbScript.AppendLine("                  },");
        sbScript.AppendLine("                  onShow: function(){");
        sbScript.AppendLine("                      $(this).parent().children('ul').slideDown();");
        // On chrome, the body is made tall enough to hold the opened list, and onHide sets it back
        // to 100%.
        sbScript.AppendLine("                      if(browserType()=='chrome')$('body').height($(this).parent().children('ul').height()+$(this).offset().top);");
        sbScript.AppendLine("                  },");
        sbScript.AppendLine("                  onHide: function(){");
        sbScript.AppendLine("                      if(browserType()=='chrome'){$('body').height('100%');}");
        sbScript.AppendLine("                  }");
        // bgIframe is applied to every nested list of the menu after superfish is set up.
        sbScript.AppendLine("          }).find('ul').bgIframe({opacity:true});  ");
        sbScript.AppendLine("    });");
        sbScript.AppendLine("</script>");
        return sbScript.ToString();
    }
}
