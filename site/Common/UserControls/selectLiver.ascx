<%@ Control Language="C#" AutoEventWireup="true" Inherits="Common_UserControls_selectLiver" %>
<asp:TextBox ID="txtLiver" runat="server" /><img id="imgBrowseLiver" runat="server" alt="尋找住民" style="cursor:pointer" />
<%= SetSelectLiverScript() %>
