<%@ Page Language="C#" AutoEventWireup="true" MasterPageFile="~/Main.master" Inherits="Common.ProjBasePage" %>
<%@ Register Src="~/Common/UserControls/ddlDept.ascx" TagPrefix="uc" TagName="ddlDept" %>
<%@ Register Src="~/Common/UserControls/selectLiver.ascx" TagPrefix="uc" TagName="selectLiver" %>
<%@ Register Src="~/Common/UserControls/selectFiles.ascx" TagPrefix="uc" TagName="selectFiles" %>
<script runat="server">
    // 公用檔案庫：?specialid= 指定檔案庫識別碼
    protected void Page_Init(object sender, EventArgs e)
    {
        selectFiles1.specialID = Request.QueryString["specialid"];
    }
</script>
<asp:Content ContentPlaceHolderID="cphMain" runat="server">
    <table>
        <tr><td>部門</td><td><uc:ddlDept ID="ddlDept1" runat="server" FirstEmptyItem="false" SelectedValue="B01" cName="部門" chkEmpty="true" /></td></tr>
        <tr><td>住民</td><td><uc:selectLiver ID="selectLiver1" runat="server" cName="住民" chkEmpty="true" /></td></tr>
        <tr><td>附件</td><td><uc:selectFiles ID="selectFiles1" runat="server" selectNum="3" selectType="pdf" /></td></tr>
    </table>
</asp:Content>
