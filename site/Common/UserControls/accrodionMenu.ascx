<%@ Control Language="C#" AutoEventWireup="true" Inherits="Common_UserControls_accrodionMenu" %>
<%@ Register Assembly="Erp" Namespace="BaseClass.WebControls" TagPrefix="bc" %>
<bc:Accordion ID="accordion1" runat="server" />
<%= SetJQueryTreeScript() %>
