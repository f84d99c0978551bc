/*
 * Fills a department drop-down list on the first request only, from SYS_DEPT rows ordered by
 * department code, each shown as the code, a separator and the name, with the code as the value.
 * The SelectedValue and Enabled setters only store values that Page_Load applies on that first
 * request, so a host must set them before the control loads, while their getters read the live
 * list. Page_Load then tags the list with the cName, chkEmpty and sType attributes.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Profile;
using BaseClass.Data;
using Common;


public partial class Common_UserControls_ddlDept : System.Web.UI.UserControl
{
    private bool _bFirstEmptyItem = true;
    private string _sSelect;
    private bool _bEnable = true;
    private string _cName = "";
    private bool _bChkEmpty;

    public bool FirstEmptyItem
    {
        get { return _bFirstEmptyItem; }
        set { _bFirstEmptyItem = value; }
    }

    public string SelectedValue
    {
        get
        {
            return ddlControl.SelectedValue;
        }
        // The stored value is only matched against the list items in Page_Load, and the getter
        // reads the list itself, so the two can differ.
        set
        {
            _sSelect = value;
        }
    }

    public bool Enabled
    {
        get
        {
            return ddlControl.Enabled;
        }
        set
        {
            // Like SelectedValue, this is copied onto the list only during the first-request
            // Page_Load.
            _bEnable = value;
        }
    }

    public string ddlControlID
    {
        get { return ddlControl.ClientID; }
    }

    public string cName
    {
        set
        {
            _cName = value;
        }
    }

    public bool chkEmpty
    {
        set
        {
            _bChkEmpty = value;
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            ddlControl.Items.Clear();
            // The blank item with value "" is added by hand and the rows are appended after it;
            // the else branch binds the rows with no blank item.
            if (_bFirstEmptyItem)
            {
                ddlControl.Items.Add(new ListItem("", ""));
                DataTable DT = GetDataSource();

                foreach (DataRow DR in DT.Rows)
                {
                    ddlControl.Items.Add(new ListItem(DR["text"].ToString(), DR["value"].ToString()));
                }
            }
            else
            {
                ddlControl.DataSource = GetDataSource();
                ddlControl.DataValueField = "value";
                ddlControl.DataTextField = "text";
            }

            ddlControl.Enabled = _bEnable;
            ddlControl.DataBind();

            // After DataBind this loop sees the items of either branch, so a preset value is
            // matched whether or not FirstEmptyItem is true.
            for (int i = 0; i < ddlControl.Items.Count; i++)
            {
                // Only the first item whose value matches is selected; with no value set or no
                // match, the list keeps its default selection.
                if (ddlControl.Items[i].Value == _sSelect)
                {
                    ddlControl.SelectedValue = _sSelect;
                    break;
                }
            }

            if (_cName != "")
            {
                ddlControl.Attributes["cName"] = _cName;
            }
            if (_bChkEmpty)
            {
                ddlControl.Attributes["chkEmpty"] = "true";
            }
            // This attribute is written on every first load, unlike cName and chkEmpty, which are
            // written only when they are set.
            ddlControl.Attributes["sType"] = "ddl";
        }
    }

    private DataTable GetDataSource()
    {
        DataTable DT = new DataTable();
        DT.Columns.Add("value");
        DT.Columns.Add("text");

        DB DB = DB.CreateDB(ProjSettings.GetOdbcConnSettings(ProjSettings.DsnKinds.CSS));

        DataTable DT1 = new DataTable();
        string sSql = "";

        sSql += " select ";
        sSql += " DPT_DEPTCODE as CODE,DPT_DEPTNAME as NAME";
        sSql += " from SYS_DEPT ";
        sSql += " order by DPT_DEPTCODE";

        // If the query fails, the table keeps its two columns but has no rows, so the list ends up
        // empty or holds only the blank item.
        if (DB.Query(ref DT1, sSql))
        {
            foreach (DataRow DR in DT1.Rows)
            {
                // For example, a row with CODE "D01" and NAME "Admin" becomes value "D01" and text
                // "D01─Admin".
                DT.Rows.Add(DR["CODE"].ToString(),DR["CODE"].ToString() + "─" + DR["NAME"].ToString());
            }
        }

        return DT;
    }
}
