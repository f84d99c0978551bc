/*
 * Checks the form controls on Default.aspx after a login: the department drop-down, the resident
 * lookup, and the file picker for personal and public libraries. Each test logs in through Site
 * and matches the rendered markup and script by exact text, so any change to client ids, attribute
 * order or dialog sizes makes them fail.
 */
using Xunit;

namespace Erp.Tests;

public class FormControlTests
{
    /// <summary>
    /// Client id prefix expected in front of each control's id.
    /// </summary>
    private const string Prefix = "ctl00_cphMain_";

    [Fact]
    public async Task DepartmentsAreListedWithThePresetSelected()
    {
        string page = await new Site().LogIn("nurse01", "care01");
        string select = Site.Between(page, "<select", "</select>");
        Assert.Contains("id=\"" + Prefix + "ddlDept1_ddlControl\" cName=\"部門\" chkEmpty=\"true\" sType=\"ddl\">", select);
        // No option has an empty value, so the department list offers no blank choice.
        Assert.DoesNotContain("value=\"\"", select);
        Assert.Contains("<option value=\"A01\">A01─護理部</option>", select);
        Assert.Contains("<option selected=\"selected\" value=\"B01\">B01─社工部</option>", select);
        Assert.Contains("<option value=\"C01\">C01─行政部</option>", select);
    }

    [Fact]
    public async Task ResidentLookupOpensTheLookupDialog()
    {
        string page = await new Site().LogIn("nurse01", "care01");
        string id = Prefix + "selectLiver1_";
        Assert.Contains("<img src=\"" + Site.Root + "Data/Images/16/magnifier.png\" id=\"" + id + "imgBrowseLiver\"", page);
        Assert.Contains("$('#" + id + "txtLiver').attr('cName','住民');", page);
        Assert.Contains("$('#" + id + "txtLiver').attr('chkEmpty','true');", page);
        string dialog = Site.Between(page, "newPageDialog(\"searchLiverDialog\",\"尋找住民\",\"", "\",\"400\" ,\"435\" );");
        // The dialog address carries the target page escaped after ?url=, so it is unescaped
        // before it is compared.
        string url = Uri.UnescapeDataString(dialog.Split("?url=")[1]);
        Assert.Equal(Site.Root + "Modules/Main/dw/SelectLiver.aspx?elementid=" + id + "txtLiver&scroll=no", url);
    }

    [Fact]
    public async Task FilesAttachFromThePersonalLibrary()
    {
        string page = await new Site().LogIn("nurse01", "care01");
        Assert.Contains("<link type=\"text/css\" rel=\"stylesheet\" href=\"Common/Css/JQueryUploadify/uploadify.css\" />", page);
        Assert.Contains("<img src=\"" + Site.Root + "Data/Images/16/file_manager.png\" id=\"" + Prefix + "selectFiles1_imgBrowseFiles\"", page);
        string dialog = Site.Between(page, "newPageDialog('fileDialog',\"", "\",\"890\"");
        // The title names the user and the limits, and the target asks for at most three pdf files
        // and names the divFileList and hidFileSn controls that receive the result.
        Assert.StartsWith("nurse01 個人檔案庫(可夾帶3個副檔名為pdf的檔案)\",\"" + Site.Root + "Modules/Main/ShowModalDialog.aspx?url=", dialog);
        Assert.Equal(Site.Root + "Modules/System/mnt/System_mnt_00_00_04_detail.aspx?action=SelectFiles&specialid=&selectnum=3&selecttype=pdf&div="
            + Prefix + "selectFiles1_divFileList&hidden=" + Prefix + "selectFiles1_hidFileSn&scroll=no", Uri.UnescapeDataString(dialog.Split("?url=")[1]));
        Assert.Contains("$.post('" + Site.Root + "Modules/System/mnt/System_mnt_00_00_04_detail.aspx', { action: 'AttachFiles'", page);
    }

    [Theory]
    [InlineData("S0", "機構公用 公用檔案庫", true)]
    [InlineData("ZZ", "未有系統公用檔案庫", false)]
    public async Task FilesAttachFromThePublicLibraryNamedInSysInfo(string specialId, string shown, bool browse)
    {
        var site = new Site();
        await site.LogIn("nurse01", "care01");
        // specialid picks the public library: S0 shows its name together with the browse image,
        // while ZZ shows the no-library text and no browse image.
        string page = await site.Text("Default.aspx?specialid=" + specialId);
        Assert.Contains(shown, page);
        Assert.Equal(browse, page.Contains("id=\"" + Prefix + "selectFiles1_imgBrowseFiles\""));
    }
}
