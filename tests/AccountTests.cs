/*
 * Drives the account pages and the home page through a scriptless Browser against the shared Site
 * fixture, then checks the final URL, the page text and, where needed, rows read back with
 * site.Sql. Roles and feed rows are written straight into the database because registration
 * through the pages leaves an account with no role. The tests share one database, so each one uses
 * its own user name, and the mail test picks its messages out of the shared mail folder by
 * recipient.
 */
using System.Text;
using Xunit;

namespace EasyTracker.Tests;

/// <summary>
/// Every test class in the "site" collection shares one Site fixture, and xUnit runs tests of one
/// collection one after another, so they see each other's rows.
/// </summary>
[Collection("site")]
public class AccountTests(Site site)
{
    /// <summary>
    /// Registers through the pages, which also signs the new account in, then sets the role by SQL
    /// because a freshly registered account has none. The returned browser is still signed in with
    /// password "secret1", so the caller can use it as that role.
    /// </summary>
    private Browser NewUser(string name, string role)
    {
        var browser = new Browser(site).Register(name, "secret1");
        site.Sql("UPDATE Users SET Role = $role WHERE UserName = $name", ("$role", role), ("$name", name));
        return browser;
    }

    [Fact]
    public void BrowserThatReturnsNoCookieIsToldSo()
    {
        // Going straight to the check page, instead of through "/" as SignInTests does, arrives
        // without the test cookie, so the site redirects to the login page with AcceptsCookies=no.
        var browser = new Browser(site).Get("/Test-Cookies.aspx");
        Assert.EndsWith("/Account/Login.aspx?AcceptsCookies=no", browser.Url);
        Assert.Contains("该浏览器不支持cookie", browser.Text);
        // The message depends on that query flag: the plain login page must not show it.
        Assert.DoesNotContain("该浏览器不支持cookie", new Browser(site).Get("/Account/Login.aspx").Text);
    }

    [Fact]
    public void SignOutSendsLaterRequestsToSignIn()
    {
        var browser = site.Admin().Get("/Account/Logout.aspx");
        Assert.Contains("/Account/Login.aspx", browser.Url);
        // Even a page outside Account redirects to login afterwards, which shows the sign-out
        // ended the session and not just the one page.
        Assert.Contains("/Account/Login.aspx", browser.Get("/Help.aspx").Url);
    }

    [Fact]
    public void RegisterCreatesAndSignsInTheAccountAndRefusesATakenName()
    {
        // The ReturnUrl points at Help, but the new account has no role, so landing on
        // AccessDenied rather than the login page shows that registering also signed it in.
        var browser = new Browser(site).Get("/Account/Register.aspx?ReturnUrl=%2fHelp.aspx");
        browser.Post(new() { ["$UserName"] = "reg@example.com", ["$Password"] = "secret1", ["$ConfirmPassword"] = "secret1", ["$Email"] = "reg@example.com" }, "StepNextButtonButton");
        Assert.EndsWith("/AccessDenied.aspx", browser.Url);
        // site.Sql returns SQLite integers as long, hence 1L rather than 1.
        Assert.Equal(1L, site.Sql("SELECT COUNT(*) FROM Users WHERE UserName = 'reg@example.com'"));

        Assert.Contains("该用户名已被使用", new Browser(site).Register("reg@example.com", "other12").Text);
    }

    [Fact]
    public void ChangePasswordRefusesAWrongCurrentPasswordAndChangesWithTheRightOne()
    {
        var browser = NewUser("change@example.com", "StoreManager");
        // A wrong current password must leave the old one in force, which the fresh sign-in with
        // "secret1" then confirms.
        browser.Get("/Account/ChangePassword.aspx").Post(new() { ["$CurrentPassword"] = "wrong1", ["$NewPassword"] = "newpass1", ["$ConfirmNewPassword"] = "newpass1" }, "$ChangePasswordPushButton");
        Assert.Contains("Password incorrect", browser.Text);
        Assert.EndsWith("/Default.aspx", new Browser(site).SignIn("change@example.com", "secret1").Url);

        browser.Get("/Account/ChangePassword.aspx").Post(new() { ["$CurrentPassword"] = "secret1", ["$NewPassword"] = "newpass1", ["$ConfirmNewPassword"] = "newpass1" }, "$ChangePasswordPushButton");
        Assert.EndsWith("/Account/ChangePasswordSuccess.aspx", browser.Url);
        Assert.EndsWith("/Default.aspx", new Browser(site).SignIn("change@example.com", "newpass1").Url);
    }

    [Fact]
    public void ForgotPasswordMailsANewPasswordThatSignsIn()
    {
        NewUser("forgot@example.com", "Admin");
        var browser = new Browser(site).Get("/Account/ForgotPassword.aspx");
        browser.Post(new() { ["$tb_Email"] = "nobody@example.com" }, "$btn_SendPassword");
        Assert.Contains("该用户不存在", browser.Text);

        browser.Post(new() { ["$tb_Email"] = "forgot@example.com" }, "$btn_SendPassword");
        Assert.Contains("新密码已发送", browser.Text);
        // The site writes each mail as a file in MailFolder. Other tests write there too, so the
        // message is picked by its To header, and Single fails if this address got more than one.
        var mail = Directory.GetFiles(site.MailFolder).Select(File.ReadAllText).Single(m => m.Contains("To: forgot@example.com"));
        Assert.Contains("From: support@easytracker.local", mail);
        // The body starts after the first blank line that ends the headers. Its base64 lines are
        // joined and decoded as UTF-8; for example "AbCd\r\nEf==" becomes "AbCdEf==" before
        // decoding.
        var body = Encoding.UTF8.GetString(Convert.FromBase64String(string.Concat(mail[(mail.IndexOf("\r\n\r\n") + 4)..].Split("\r\n"))));
        // Takes the eight characters that follow the marker text, so this only works while
        // generated passwords are eight characters long.
        var password = body.Split("新密码是：")[1][..8];
        Assert.EndsWith("/Default.aspx", new Browser(site).SignIn("forgot@example.com", password).Url);

        // The resend button posts the same page again, so the count for this address goes from one
        // to two.
        browser.Post(button: "$btn_ResendEmail");
        Assert.Equal(2, Directory.GetFiles(site.MailFolder).Count(f => File.ReadAllText(f).Contains("To: forgot@example.com")));
    }

    [Fact]
    public void StoreManagerGetsInAndAnUnknownUrlShowsCustom404()
    {
        var browser = NewUser("manager@example.com", "StoreManager");
        Assert.EndsWith("/Default.aspx", browser.Get("/Default.aspx").Url);
        Assert.Contains("/Custom404.aspx", browser.Get("/no-such-page.txt").Url);
        Assert.Contains("页面不存在", browser.Text);
    }

    [Fact]
    public void SiteFrameShowsTheMenuAndTheSignedInUser()
    {
        var text = site.Admin().Get("/Help.aspx").Text;
        // Assert.Matches treats the text as a pattern; the single spaces line up because Text
        // collapses whitespace.
        Assert.Matches("首页 员工 店铺 管理 员工管理", text);
        Assert.Contains($"欢迎 {Site.AdminName} | 修改密码 | 退出", text);
        Assert.Contains("帮助", text);
    }

    [Fact]
    public void HomeListsTheLatestEightCheckInsAndPhotosNewestFirst()
    {
        site.Sql("INSERT INTO Users (FirstName, LastName, UserName) VALUES ('小红', '钱', 'home.qian')");
        site.Sql("INSERT INTO Stores (StoreName) VALUES ('首页照片店')");
        // The eight check-ins are dated one to eight minutes in the future and the photo ten, so
        // these rows are the newest whatever other tests have inserted.
        for (var i = 1; i <= 8; i++)
            site.Sql($"INSERT INTO CheckIns (UserId, StoreId, CheckInType, CreatedAt) SELECT u.UserId, s.StoreId, 2, datetime('now', 'localtime', '+{i} minutes') FROM Users u, Stores s WHERE u.UserName = 'home.qian' AND s.StoreName = '首页照片店'");
        site.Sql("INSERT INTO Photos (UserId, StoreId, FileName, CreatedAt) SELECT u.UserId, s.StoreId, 'home.jpg', datetime('now', 'localtime', '+10 minutes') FROM Users u, Stores s WHERE u.UserName = 'home.qian' AND s.StoreName = '首页照片店'");

        var browser = site.Admin();
        // Compared against the raw HTML with line breaks turned into spaces and double spaces
        // removed, so the markup of the photo line matches across lines.
        Assert.Contains("<i class='icon-camera'></i> 钱小红 上传了 首页照片店 的照片", browser.Html.Replace("\n", " ").Replace("  ", ""));
        // Splitting on the time marker gives one more piece than there are entries. Nine rows were
        // seeded, but only eight entries may show.
        Assert.Equal(8, browser.Html.Split("class=\"time\"").Length - 1);
        // The photo, dated latest, must come before the check-ins.
        Assert.True(browser.Text.IndexOf("的照片") < browser.Text.IndexOf("钱小红 在 首页照片店 踩点"));
    }

    [Fact]
    public void AndroidClientDownloadsFromHomeAndItsOwnPage()
    {
        // The expected bytes are the file the site serves from its Resources folder.
        var apk = File.ReadAllBytes(Path.Combine(site.Root, "Resources", "LocationTrackerV2.apk"));
        foreach (var (page, button) in new[] { ("/Default.aspx", "$btn_download"), ("/Download_Android_Client.aspx", "$downloadAndroidClient") })
        {
            var browser = site.Admin().Get(page).Post(button: button);
            // The header is read from the content headers and, if absent there, from the response
            // headers; only the disposition type is compared.
            Assert.Equal("attachment", browser.Response.Content.Headers.ContentDisposition?.DispositionType ?? browser.Response.Headers.GetValues("Content-Disposition").First().Split(';')[0]);
            Assert.Equal(apk, browser.Bytes);
        }
    }
}
