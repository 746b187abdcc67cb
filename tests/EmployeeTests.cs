/*
 * Covers employee management: the paged and searchable grid on Manage-Employee, inline edit and
 * delete, Excel export and import, adding through the Manage.asmx Insert method, the sample files,
 * the Edit-Employee page and the text upload page. Employees are added through the web method
 * rather than by SQL, and each test uses its own names; searching for those names narrows the grid
 * to its rows even with other tests' employees present. Results are checked in page text, the raw
 * HTML and direct SQL reads.
 */
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace EasyTracker.Tests;

[Collection("site")]
public class EmployeeTests(Site site)
{
    private Browser Add(Browser browser, string fullName, string userName)
    {
        // The Insert answer carries a Status flag, which must be true for every employee added
        // here.
        Assert.True(browser.Call("Manage.asmx", "Insert", new { fullName, deviceId = "D-" + userName, phoneNumber = "139", userName }).GetProperty("Status").GetBoolean());
        return browser;
    }

    /// <summary>
    /// Each search starts from a freshly signed-in admin on a new load of the page.
    /// </summary>
    private Browser Search(string keyword) =>
        site.Admin().Get("/Manage-Employee.aspx").Post(new() { ["$tb_SearchEmployeeName"] = keyword }, "$btn_SearchEmployee");

    /// <summary>
    /// The pattern is appended inside the capture group and has to close it itself: with
    /// "btn_HardDeleteUser)" the captured target ends in that id. &amp;#39; is how the page encodes
    /// the quote around the arguments.
    /// </summary>
    private static string Target(Browser browser, string pattern) =>
        Regex.Match(browser.Html, @"__doPostBack\(&#39;([^&]*" + pattern).Groups[1].Value;

    [Fact]
    public void ListIsPagedAndItemsPerPageChangesThePageSize()
    {
        var browser = site.Admin();
        // Eleven employees guarantee more rows than the ten a page shows by default.
        for (var i = 0; i < 11; i++) Add(browser, $"员列{i:00}", $"list{i}");
        browser.Get("/Manage-Employee.aspx");
        // Each grid row carries an Edit$n postback argument, so counting them counts the rows
        // shown.
        Assert.Equal(10, Regex.Matches(browser.Html, @"Edit\$\d").Count);
        Assert.Contains("Page$2", browser.Html);

        browser.Post(new() { ["$ddl_ItemsPerPage"] = "50" }, target: browser.Name("$ddl_ItemsPerPage"));
        // At 50 per page the eleventh added employee is no longer pushed to page two.
        Assert.Contains("员列10", browser.Text);
    }

    [Fact]
    public void SearchShowsMatchesEvenAfterPagingPostbacksAndResetListsAll()
    {
        var browser = Add(site.Admin(), "员搜一", "search1");
        Add(browser, "员搜二", "search2");
        // Changing the page size is itself a postback; the results must stay limited to the
        // search.
        browser = Search("员搜").Post(new() { ["$ddl_ItemsPerPage"] = "20" }, target: "ctl00$MainContent$ddl_ItemsPerPage");
        Assert.Contains("员搜一", browser.Text);
        Assert.Contains("员搜二", browser.Text);
        Assert.Equal(2, Regex.Matches(browser.Html, @"Edit\$\d").Count);

        browser.Post(button: "$btn_SearchEmployeeReset");
        Assert.True(Regex.Matches(browser.Html, @"Edit\$\d").Count > 2);
        // After the reset the search button is on the page again.
        Assert.Contains("btn_SearchEmployee\"", browser.Html);
    }

    [Fact]
    public void EditInGridChangesStatusAndName()
    {
        Add(site.Admin(), "员编辑", "gridedit");
        var browser = Search("员编辑");
        // Edit$0 opens the first row, the only one left by the search.
        browser.Post(target: "ctl00$MainContent$gv_Employee", argument: "Edit$0");
        // The update link's postback target is found by the link text that follows it.
        browser.Post(new() { ["$tb_LastName"] = "员", ["$tb_FirstName"] = "编辑改", ["$ddl_UserStatus"] = "0" }, target: Target(browser, @")&#39;,&#39;&#39;\)"">更新"));

        // Status 0 is shown with its text label in the grid.
        Assert.Contains("员编辑改 gridedit 139 D-gridedit 离职", browser.Text);
        Assert.Equal(0L, site.Sql("SELECT UserStatusId FROM Users WHERE UserName = 'gridedit'"));
    }

    [Fact]
    public void HardDeleteRemovesTheEmployee()
    {
        Add(site.Admin(), "员删除", "harddelete");
        var browser = Search("员删除");
        // The confirm dialog is in the markup, but Browser runs no script, so the post below goes
        // through without it.
        Assert.Contains("confirm(&#39;确定要删除这个员工吗?&#39;)", browser.Html);
        browser.Post(target: Target(browser, "btn_HardDeleteUser)"));

        Assert.DoesNotContain("员删除", browser.Text);
        Assert.Equal(0L, site.Sql("SELECT COUNT(*) FROM Users WHERE UserName = 'harddelete'"));
    }

    [Fact]
    public void ExportIsTheSearchedListingAsAWorkbookAloneAndImportsAgain()
    {
        Add(site.Admin(), "员导出", "export1");
        // Exporting after a search gives only the rows found.
        var file = Search("员导出").Post(button: "$btn_ExportEmployees").Bytes;
        Assert.Equal("员工资料", Xlsx.SheetName(file));
        Assert.Equal([["设备号", "员工名称", "登录名"], ["D-export1", "员导出", "export1"]], Xlsx.Rows(file));
        // Latin1 maps every byte to one character, so this checks the download carries no page
        // markup after the workbook.
        Assert.DoesNotContain("<html", Encoding.Latin1.GetString(file));

        site.Sql("DELETE FROM Users WHERE UserName = 'export1'");
        var browser = Search("员导出");
        browser.Post(button: "$btn_UploadEmployeeFromExcel", files: new() { ["$fu_UploadEmployee"] = ("e.xlsx", file) });
        // The page starts with one status line per imported row, "name success" or "name failed".
        Assert.StartsWith("员导出 success", browser.Html);
        Assert.Contains("员导出 export1", browser.Text);
        Assert.Equal("D-export1", site.Sql("SELECT DeviceId FROM Users WHERE UserName = 'export1'"));

        // Importing the same file again fails for the now existing employee.
        browser.Post(button: "$btn_UploadEmployeeFromExcel", files: new() { ["$fu_UploadEmployee"] = ("e.xlsx", file) });
        Assert.StartsWith("员导出 failed", browser.Html);
    }

    [Fact]
    public void ExportOfAllLeavesOutSiteAccountsAndImportsTheDeletedBack()
    {
        Add(site.Admin(), "员全导", "exportall");
        var file = site.Admin().Get("/Manage-Employee.aspx").Post(button: "$btn_ExportEmployees").Bytes;
        // The export must not contain the admin account.
        Assert.DoesNotContain(Xlsx.Rows(file), row => row.Contains(Site.AdminName));

        site.Sql("DELETE FROM Users WHERE UserName = 'exportall'");
        site.Admin().Get("/Manage-Employee.aspx").Post(button: "$btn_UploadEmployeeFromExcel", files: new() { ["$fu_UploadEmployee"] = ("e.xlsx", file) });
        Assert.Equal("D-exportall", site.Sql("SELECT DeviceId FROM Users WHERE UserName = 'exportall'"));
    }

    [Fact]
    public void ImportGoesOnPastARowWithoutAName()
    {
        // The first data row has no name; the import must skip it and still handle the next one.
        var file = Xlsx.Build("员工资料", ["设备号", "员工名称", "登录名"], ["D-1", "", "noname"], ["D-2", "员无名后", "afternoname"]);
        var browser = site.Admin().Get("/Manage-Employee.aspx").Post(button: "$btn_UploadEmployeeFromExcel", files: new() { ["$fu_UploadEmployee"] = ("e.xlsx", file) });
        // Only the named row is reported, and the nameless one is not created.
        Assert.StartsWith("员无名后 success<", browser.Html);
        Assert.Equal(0L, site.Sql("SELECT COUNT(*) FROM Users WHERE UserName = 'noname'"));
    }

    [Fact]
    public void AddCallsTheServiceThenPostsBackInsertUserToShowTheEmployee()
    {
        var browser = Search("员新增");
        Assert.Contains("Manage.asmx/js", browser.Html);
        // On the page, script calls the service and then posts back with target InsertUser;
        // Browser runs no script, so the test does both steps itself.
        Assert.Contains("__doPostBack('InsertUser', '')", browser.Html);
        Add(browser, "员新增", "insert1");
        browser.Post(target: "InsertUser");
        Assert.Contains("员新增 insert1 139 D-insert1", browser.Text);

        // A second Insert with the same user name gets an error message instead.
        var again = browser.Call("Manage.asmx", "Insert", new { fullName = "员新增", deviceId = "x", phoneNumber = "1", userName = "insert1" });
        Assert.Equal("用户名（电子邮箱）已存在", again.GetProperty("Message").GetString());
        // The autocomplete answer is a JSON string of Label/Value pairs.
        var names = browser.Call("Manage.asmx", "GetEmployeeName", new { name_startsWith = "员新", maxRows = 10 }).GetString();
        Assert.Contains("{\"Label\":\"员新增\",\"Value\":", names);
    }

    [Fact]
    public void SamplesImportCleanly()
    {
        var browser = site.Admin().Get("/Manage-Employee.aspx");
        Assert.Contains("Download_Sample.aspx?type=employee", browser.Html);
        var sample = site.Admin().Get("/Download_Sample.aspx?type=employee").Bytes;
        browser.Post(button: "$btn_UploadEmployeeFromExcel", files: new() { ["$fu_UploadEmployee"] = ("s.xlsx", sample) });
        // The employee sample imports without error and creates its example employee.
        Assert.StartsWith("李某某 success", browser.Html);
        Assert.Equal("1000000000000001", site.Sql("SELECT DeviceId FROM Users WHERE UserName = 'li.moumou'"));

        var store = Xlsx.Rows(browser.Get("/Download_Sample.aspx?type=store").Bytes)[1];
        // The store sample's chain column uses the name of chain 1.
        Assert.Equal(site.Sql("SELECT ChainStoreName FROM ChainStores WHERE ChainStoreId = 1"), store[0]);
        Assert.Equal("1288", store[1]);
    }

    [Fact]
    public void EditEmployeeSplitsTheNameAndLinksBack()
    {
        Add(site.Admin(), "员详细", "detail1");
        var id = site.Sql("SELECT UserId FROM Users WHERE UserName = 'detail1'");
        var browser = site.Admin().Get($"/Edit-Employee.aspx?id={id}");
        var update = Target(browser, @")&#39;,&#39;&#39;\)"">更新");
        // The full name is split after its first character: "欧阳详细" gives last name "欧" and first
        // name "阳详细".
        browser.Post(new() { ["$tb_FullName"] = "欧阳详细", ["$ddl_UserStatus"] = "0" }, target: update);

        Assert.Contains("已更新", browser.Text);
        Assert.Contains("href=\"Manage-Employee.aspx\"", browser.Html);
        Assert.Equal("欧|阳详细|0", site.Sql("SELECT LastName || '|' || FirstName || '|' || UserStatusId FROM Users WHERE UserId = $id", ("$id", id)));
        // Updating with an empty full name leaves the stored name as it was.
        browser.Post(new() { ["$tb_FullName"] = "" }, target: update);
        Assert.Equal("欧阳详细", site.Sql("SELECT LastName || FirstName FROM Users WHERE UserId = $id", ("$id", id)));
        // Cancel on the detail view goes back to the list.
        Assert.EndsWith("/Manage-Employee.aspx", browser.Post(target: "ctl00$MainContent$dv_EditEmployee", argument: "Cancel$0").Url);
    }

    [Fact]
    public void UploadNewEmployeesAddsEachLineAndReportsDuplicates()
    {
        // GB2312 is not available in .NET Core until the code pages provider is registered.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        // Tab-separated lines of code, name and phone; the second line has no name, the fourth no
        // phone.
        var text = Encoding.GetEncoding("GB2312").GetBytes("E1\t员上传\t13900000001\nE4\t\t13900000004\nE2\t员上传\t13900000002\nE3\t员跳过\n");
        var browser = site.Admin().Get("/Upload_New_Employees.aspx");
        browser.Post(button: "$btn_UploadEmployee", files: new() { ["$fu_UploadEmployee"] = ("e.txt", text) });

        // The first 员上传 line is added, the second with the same name is reported as existing, and
        // the other two lines give no message.
        Assert.StartsWith("员上传 success员上传 already exists!<", browser.Html);
        // The phone number becomes the user name.
        Assert.Equal("E1|13900000001", site.Sql("SELECT EmployeeCode || '|' || UserName FROM Users WHERE LastName || FirstName = '员上传'"));
        Assert.Equal(0L, site.Sql("SELECT COUNT(*) FROM Users WHERE LastName || FirstName = '员跳过'"));
        Assert.Contains("员上传", browser.Call("Manage.asmx", "GetEmployeeName", new { name_startsWith = "员上传", maxRows = 10 }).GetString());
    }
}
