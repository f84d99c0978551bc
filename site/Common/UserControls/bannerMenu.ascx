<%@ Control Language="C#" AutoEventWireup="true" Inherits="Common_UserControls_bannerMenu" %>
<table id="tableBannerMenu" runat="server" class="BannerMenuTable"></table>
<%= SetJQueryMenuScript() %>
