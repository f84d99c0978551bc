/*
 * Builds a collapsible menu: add appends each title and its content box as a pair of child
 * controls, and Render wraps every pair in a one-cell table around a div whose id comes from
 * ClientID, so client script can find the div.
 */
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace BaseClass.WebControls
{
    /// <summary>
    /// jQuery UI 折疊面板：table.AccrodionTable 內的 divAccordion，每個面板為 h3 標題與 div.Accrodion 內容
    /// </summary>
    public class Accordion : Control
    {
        public void add(string sTitle, Control content)
        {
            HtmlGenericControl header = new HtmlGenericControl("h3");
            header.InnerText = sTitle;
            HtmlGenericControl panel = new HtmlGenericControl("div");
            panel.Attributes["class"] = "Accrodion";
            panel.Controls.Add(content);
            Controls.Add(header);
            Controls.Add(panel);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Example: a ClientID of ctl00_menu gives the div id ctl00_menu_divAccordion.
            writer.Write("<table class=\"AccrodionTable\"><tr><td><div id=\"" + ClientID + "_divAccordion\">");
            RenderChildren(writer);
            writer.Write("</div></td></tr></table>");
        }
    }
}
