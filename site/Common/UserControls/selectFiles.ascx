<%@ Control Language="C#" AutoEventWireup="true" Inherits="Common_UserControls_selectFiles" %>
<img id="imgBrowseFiles" runat="server" alt="檔案庫" style="cursor:pointer" />
<asp:HiddenField ID="hidFileSn" runat="server" />
<div id="divFileList" runat="server" style="display:none"></div>
<%= SetSelectFilesScript() %>
