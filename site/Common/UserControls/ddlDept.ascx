<%@ Control Language="C#" AutoEventWireup="true" Inherits="Common_UserControls_ddlDept" %>
<asp:DropDownList ID="ddlControl" runat="server" />
