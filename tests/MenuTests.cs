/*
 * Checks the two menus the master page builds for the logged-in user: the banner's nested links
 * and the accordion's panels. The tests expect only programs of the user's groups in the chosen
 * system, a fixed order of top entries, certain entries kept out, and different menus for the
 * administrator and for a second system.
 */
using Xunit;

namespace Erp.Tests;

public class MenuTests
{
    /// <summary>
    /// Each helper cuts out one menu's markup, so an assertion cannot match text from the other
    /// menu.
    /// </summary>
    private static string Banner(string page) => Site.Between(page, "class=\"BannerMenuTable\"", "</table>");
    private static string Accordion(string page) => Site.Between(page, "<table class=\"AccrodionTable\">", "</table>");

    [Fact]
    public async Task UserMenusHoldTheGroupsProgramsOfTheChosenSystem()
    {
        string page = await new Site().LogIn("nurse01", "care01");
        string banner = Banner(page), accordion = Accordion(page);

        Assert.Contains("<li><a href=\"javascript: void(0);\">住民管理</a><ul><li><a href=\"" + Site.Root
            + "Modules/Care/Care_01_01.aspx?sitemap=1\" target=\"_top\">住民資料</a><ul><li><a href=\"" + Site.Root
            + "Modules/Care/Care_01_01_01.aspx?sitemap=1\" target=\"_top\">住民照片</a></li></ul></li>", banner);
        Assert.Contains("<li><a href=\"" + Site.Root + "Modules/Main/News.aspx\">公告</a></li>", banner);
        // The banner's top entries must appear in this order.
        Assert.True(banner.IndexOf("住民管理") < banner.IndexOf("照護紀錄") && banner.IndexOf("照護紀錄") < banner.IndexOf("公告"));
        foreach (string hidden in new[] { "空目錄", "測試中程式", "未授權程式", "系統管理", "人事作業" })
            Assert.DoesNotContain(hidden, banner);

        Assert.Contains("<h3>住民管理</h3><div class=\"Accrodion\"><ul class=\"tree\"><li style=\"margin-left:16px;\"><a title=\"住民資料\" href=\""
            + Site.Root + "Modules/Care/Care_01_01.aspx\" target=\"_top\">住民資料</a>", accordion);
        Assert.Contains("href=\"" + Site.Root + "Modules/Care/Care_01_02.aspx\" target=\"_blank\">衛教資料</a>", accordion);
        // Entries without usable programs still get an accordion panel with the no-directory
        // message, while the banner leaves the empty one out.
        Assert.Contains("<h3>公告</h3><div class=\"Accrodion\"><span>查無可使用之目錄</span></div>", accordion);
        Assert.Contains("<h3>空目錄</h3><div class=\"Accrodion\"><span>查無可使用之目錄</span></div>", accordion);
        foreach (string hidden in new[] { "測試中程式", "未授權程式", "系統管理", "人事作業" })
            Assert.DoesNotContain(hidden, accordion);
    }

    [Fact]
    public async Task SelfParentedRootShowsItsChildrenOnce()
    {
        string page = await new Site().LogIn("nurse01", "care01");
        Assert.Contains("<a href=\"javascript: void(0);\">照護紀錄</a><ul><li><a href=\"" + Site.Root
            + "Modules/Care/Care_02_01.aspx?sitemap=1\" target=\"_top\">每日紀錄</a></li></ul>", Banner(page));
        // The root that is its own parent appears once in each menu and is not repeated as its own
        // child; matching >照護紀錄< counts only link and heading text.
        Assert.Equal(1, Site.Count(Banner(page), "照護紀錄"));
        Assert.Contains("<h3>照護紀錄</h3><div class=\"Accrodion\"><ul class=\"tree\"><li style=\"margin-left:16px;\"><a title=\"每日紀錄\"", Accordion(page));
        Assert.Equal(1, Site.Count(Accordion(page), ">照護紀錄<"));
    }

    [Fact]
    public async Task AdministratorBannerHoldsTheOtherKindAndAccordionTheGroupsPrograms()
    {
        // For the administrator the banner holds system administration programs while the
        // accordion holds the group's programs, and neither shows a file library.
        string page = await new Site().LogIn("admin", "admin99");
        string banner = Banner(page), accordion = Accordion(page);
        Assert.Contains("<a href=\"javascript: void(0);\">系統管理</a><ul><li><a href=\"" + Site.Root
            + "Modules/System/mnt/System_mnt_09_01.aspx?sitemap=1\" target=\"_top\">使用者管理</a></li></ul>", banner);
        Assert.DoesNotContain("住民管理", banner);
        Assert.Contains("<h3>住民管理</h3>", accordion);
        Assert.Contains("<h3>系統管理</h3>", accordion);
        Assert.DoesNotContain("照護紀錄", accordion);
        Assert.DoesNotContain("檔案庫", banner + accordion);
    }

    [Fact]
    public async Task SecondSystemShowsItsOwnMenus()
    {
        // Choosing HR at login replaces the care menus with the HR ones.
        string page = await new Site().LogIn("nurse02", "care02", "HR");
        Assert.Contains("人事作業", Banner(page));
        Assert.Contains("出勤查詢", Accordion(page));
        Assert.DoesNotContain("住民管理", Banner(page) + Accordion(page));
    }
}
