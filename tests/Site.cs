/*
 * Test client for the running site. Each Site has one HttpClient with its own cookies, so it holds
 * one login session, and redirects are not followed so tests can read Location. Helpers send the
 * login check and the completion and cut text between markers. The assembly setting runs tests one
 * at a time against the shared site and accounts.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Erp.Tests;

/// <summary>A browser session on the running site (ERP_URL).</summary>
public sealed class Site
{
    public static readonly string Root = Environment.GetEnvironmentVariable("ERP_URL") ?? "http://127.0.0.1:8080/erp/";
    /// <summary>
    /// With AllowAutoRedirect off a 302 comes back as it is, and the cookie container holds the
    /// session, so a new Site acts as a new, logged-out browser.
    /// </summary>
    private readonly HttpClient _client = new(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() })
    {
        BaseAddress = new Uri(Root),
    };

    public Task<HttpResponseMessage> Get(string path) => _client.GetAsync(path);

    public async Task<string> Text(string path)
    {
        HttpResponseMessage response = await Get(path);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadAsStringAsync();
    }

    /// <summary>The login check's answer.</summary>
    public async Task<string> Check(string id, string password, string select = "")
    {
        // The password goes in the form body, while the id and the selection go in the query
        // string.
        HttpResponseMessage response = await _client.PostAsync($"Common/UserControls/loginModule.aspx?txtid={id}&select={select}",
            new FormUrlEncodedContent(new Dictionary<string, string> { ["txtpwd"] = password }));
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadAsStringAsync();
    }

    /// <summary>The completion request for a code, as Login.aspx sends it.</summary>
    public Task<HttpResponseMessage> Complete(string id, string code, string from, string select) =>
        Get($"Common/UserControls/loginModule.aspx?txtid={id}&code={code}&select={select}&from={Uri.EscapeDataString(from)}");

    /// <summary>Logs in as Login.aspx does and returns Default.aspx.</summary>
    public async Task<string> LogIn(string id, string password, string select = "")
    {
        // The answer true_code_system splits into three parts, and the system from the answer, not
        // the one asked for, is sent on to completion.
        string[] answer = (await Check(id, password, select)).Split('_');
        Assert.Equal("true", answer[0]);
        HttpResponseMessage response = await Complete(id, answer[1], Root + "Default.aspx", answer[2]);
        Assert.Equal(HttpStatusCode.Found, response.StatusCode);
        return await Text("Default.aspx");
    }

    /// <summary>The part of a page between two markers.</summary>
    public static string Between(string html, string start, string end)
    {
        int from = html.IndexOf(start, StringComparison.Ordinal);
        Assert.True(from >= 0, start);
        from += start.Length;
        // If end does not occur after start, IndexOf returns -1, Substring gets a negative length
        // and throws.
        return html.Substring(from, html.IndexOf(end, from, StringComparison.Ordinal) - from);
    }

    /// <summary>
    /// Escape makes part match as literal text.
    /// </summary>
    public static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;
}
