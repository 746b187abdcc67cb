/*
 * Checks sign-in: a new visitor is led through the cookie check to the login page, the admin then
 * reaches the home page and its latest check-in, a signed-in account without a role is refused,
 * and a wrong password is rejected.
 */
using Xunit;

namespace EasyTracker.Tests;

[Collection("site")]
public class SignInTests(Site site)
{
    [Fact]
    public void AdminSignsInThroughTheCookieTestAndSeesTheLatestCheckIn()
    {
        // Seeds one check-in so the home page has a latest entry to show after sign-in.
        site.Sql("INSERT INTO Users (FirstName, LastName, UserName) VALUES ('晓东', '赵', 'zhao.xd')");
        site.Sql("INSERT INTO Stores (StoreName, ChainStoreId) VALUES ('首页测试店', 1)");
        site.Sql("INSERT INTO CheckIns (UserId, StoreId, CheckInType) SELECT u.UserId, s.StoreId, 1 FROM Users u, Stores s WHERE u.UserName = 'zhao.xd' AND s.StoreName = '首页测试店'");
        var browser = new Browser(site).Get("/");
        // From "/" the visitor passes the cookie check and lands on login with AcceptsCookies=yes.
        Assert.EndsWith("/Account/Login.aspx?AcceptsCookies=yes", browser.Url);

        browser.Post(new() { ["$UserName"] = Site.AdminName, ["$Password"] = Site.AdminPassword }, "$LoginButton");

        Assert.EndsWith("/Default.aspx", browser.Url);
        Assert.Contains("赵晓东 在 首页测试店 踩点", browser.Text);
    }

    [Fact]
    public void SignedInUserWithNeitherRoleIsSentToAccessDenied()
    {
        var browser = new Browser(site).Register("norole@example.com", "secret1");
        Assert.EndsWith("/AccessDenied.aspx", browser.Get("/Default.aspx").Url);
    }

    [Fact]
    public void WrongPasswordIsRefused()
    {
        var browser = new Browser(site).SignIn(Site.AdminName, "not-the-password");
        Assert.Contains("用户名或密码错误", browser.Text);
        // The refused sign-in leaves no session, so the home page still redirects to login.
        Assert.Contains("/Account/Login.aspx", browser.Get("/Default.aspx").Url);
    }
}
