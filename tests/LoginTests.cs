/*
 * Tests the two-step login of loginModule.aspx. The check step answers with a reason, a system
 * list, a change-password dialog, or true_code_system; the completion step trades the code for a
 * logged-in session and a redirect. The tests also cover where completion lands and that a code
 * works only once.
 */
using System.Net;
using Xunit;

namespace Erp.Tests;

public class LoginTests
{
    [Theory]
    [InlineData("nurse01", "wrong", "密碼錯誤！")]
    [InlineData("nobody", "care01", "查無此帳號！")]
    [InlineData("start04", "care04", "您的帳號尚未啟用！")]
    [InlineData("expire05", "care05", "您的帳號已超過有效期限！")]
    public async Task CheckRefusesWithTheReason(string id, string password, string answer)
    {
        Assert.Equal(answer, await new Site().Check(id, password));
    }

    [Fact]
    public async Task CheckTakesNoPasswordFromTheAddress()
    {
        // A password sent in the query string instead of the form body must not produce a success
        // answer.
        Assert.DoesNotContain("true_", await new Site().Text("Common/UserControls/loginModule.aspx?txtid=nurse01&txtpwd=care01"));
    }

    [Fact]
    public async Task CheckSendsAUserWhoseIdIsThePasswordToChangeIt()
    {
        // A password equal to the id is answered with changePWD and a dialog address, which is
        // split at ?url= so the escaped target can be checked.
        string[] answer = (await new Site().Check("staff03", "staff03")).Split("?url=");
        Assert.Equal("changePWD," + Site.Root + "Modules/Main/ShowModalDialog.aspx", answer[0]);
        Assert.Equal(Site.Root + "Modules/Main/dw/ChangePwd.aspx?st_no=staff03", Uri.UnescapeDataString(answer[1]));
    }

    [Fact]
    public async Task CheckOffersOnlyTheUsersSystemsAndTakesTheChoice()
    {
        var site = new Site();
        string select = await site.Check("nurse02", "care02");
        // nurse02 has two systems and gets a select list that starts with an empty option; once HR
        // is chosen, or for nurse01 who has one system, the answer is true, a 20-character code
        // and the system.
        Assert.StartsWith("<select  id='ddlSystype'><option value=''></option>", select);
        Assert.Contains("<option value='HR'>人事系統</option>", select);
        Assert.Contains("<option value='LTC'>長照系統</option>", select);
        Assert.DoesNotContain("NUR", select);
        Assert.Matches("^true_[0-9A-Za-z]{20}_HR$", await site.Check("nurse02", "care02", "HR"));
        Assert.Matches("^true_[0-9A-Za-z]{20}_LTC$", await site.Check("nurse01", "care01"));
    }

    [Fact]
    public async Task CompletionLogsInAndReturnsToTheAskingPage()
    {
        var site = new Site();
        HttpResponseMessage before = await site.Get("Default.aspx");
        // Without a login the page redirects to Login.aspx with its full address encoded in from;
        // case is ignored so hex digits in either case are accepted.
        Assert.Equal(HttpStatusCode.Found, before.StatusCode);
        Assert.Equal(Site.Root + "Login.aspx?from=" + WebUtility.UrlEncode(Site.Root + "Default.aspx"),
            before.Headers.Location!.ToString(), ignoreCase: true);

        string code = (await site.Check("nurse01", "care01")).Split('_')[1];
        HttpResponseMessage done = await site.Complete("nurse01", code, Site.Root + "Default.aspx", "LTC");
        // A successful completion redirects back to from with first=true added.
        Assert.Equal(Site.Root + "Default.aspx?first=true", done.Headers.Location!.ToString());
        Assert.Contains("住民管理", await site.Text("Default.aspx"));
    }

    [Theory]
    [InlineData("Login.aspx")]
    [InlineData("http://elsewhere.invalid/erp/Default.aspx")]
    public async Task CompletionFromTheLoginPageOrAnotherSiteLandsOnTheHomePage(string from)
    {
        var site = new Site();
        string code = (await site.Check("nurse01", "care01")).Split('_')[1];
        HttpResponseMessage done = await site.Complete("nurse01", code, from.StartsWith("http") ? from : Site.Root + from, "LTC");
        // A from address that points to the login page or to another host is not followed;
        // completion goes to default.htm.
        Assert.Equal(Site.Root + "default.htm", done.Headers.Location!.ToString());
    }

    [Fact]
    public async Task UsedCodeIsRefused()
    {
        var site = new Site();
        string code = (await site.Check("nurse01", "care01")).Split('_')[1];
        await site.Complete("nurse01", code, Site.Root + "Default.aspx", "LTC");
        // A new session that reuses a spent code is redirected to Error.aspx with a message.
        HttpResponseMessage again = await new Site().Complete("nurse01", code, Site.Root + "Default.aspx", "LTC");
        string error = again.Headers.Location!.ToString();
        Assert.StartsWith(Site.Root + "Modules/Main/Error.aspx?msg=", error);
        Assert.Contains("驗證失敗<br/>請重新登入系統", await new Site().Text(error));
    }
}
