/*
 * Exercises the task pages, where an employee is assigned stores. Seed makes a uniquely tagged
 * employee and stores through Manage.asmx, as the pages do, and returns their ids; Assign sets
 * tasks through the same service. StoresOf reads an employee's task stores back from the database
 * as a sorted comma list, which most checks compare against. RowControl picks a control name or
 * postback argument out of the table row that shows given text, so tests can post the same event a
 * click would.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace EasyTracker.Tests;

[Collection("site")]
public class TaskTests(Site site)
{
    private const string Grid = "ctl00$MainContent$gv_UserTaskByUserId";

    /// <summary>An employee "{tag}员工" and stores "{tag}店1".., made through Manage.asmx as the pages do.</summary>
    private (Browser Admin, int User, int[] Stores) Seed(string tag, int stores = 2)
    {
        var admin = site.Admin();
        // The user name ends in @t6 and the full name in 员工, which the pages show and searches
        // match.
        admin.Call("Manage.asmx", "Insert", new { fullName = tag + "员工", deviceId = "", phoneNumber = "", userName = tag + "@t6" });
        var ids = Enumerable.Range(1, stores).Select(i =>
        {
            admin.Call("Manage.asmx", "InsertStore", new { storeName = $"{tag}店{i}", alias = "", street1 = "", street2 = "", district = "", city = "", provience = "", latitude = 0, longitude = 0, phoneNumber = "", importanceLevel = 0, chainStoreId = 1, managerId = 0 });
            // Ids are read back by name, so each tag must be unique across the run.
            return Id($"SELECT StoreId FROM Stores WHERE StoreName = '{tag}店{i}'");
        }).ToArray();
        return (admin, Id($"SELECT UserId FROM Users WHERE UserName = '{tag}@t6'"), ids);
    }

    /// <summary>
    /// Sql returns a boxed long; Convert.ToInt32 fits it to the int ids the services take.
    /// </summary>
    private int Id(string sql) => Convert.ToInt32(site.Sql(sql));

    /// <summary>
    /// Store ids are ordered in the subquery and joined by group_concat, e.g. 5 and 7 give "5,7".
    /// With no tasks the value is DBNull, whose text is empty, so the result is "".
    /// </summary>
    private string StoresOf(int user) => string.Join(",", site.Sql($"SELECT group_concat(StoreId) FROM (SELECT StoreId FROM Tasks WHERE UserId = {user} ORDER BY StoreId)"));

    private Browser Search(Browser admin, string text) => admin.Get("/Manage-Task.aspx").Post(new() { ["$tb_SearchTask"] = text }, "$btn_SearchTask");

    /// <summary>
    /// The stores go as one comma-separated string, e.g. [5, 7] becomes "5,7".
    /// </summary>
    private void Assign(Browser admin, int user, params int[] stores) => admin.Call("Manage.asmx", "InsertUserTask", new { userId = user, storeIdList = string.Join(",", stores), userTaskDescription = "" });

    [Fact]
    public void ListSearchReset()
    {
        var (admin, user, stores) = Seed("列甲");
        var (_, other, otherStores) = Seed("列乙", 1);
        Assign(admin, user, stores);
        Assign(admin, other, otherStores);

        // The first GET must render the postback fields the later posts send back.
        Assert.Contains("name=\"__EVENTTARGET\"", admin.Get("/Manage-Task.aspx").Html);
        Search(admin, "列甲");
        Assert.Contains("列甲员工 列甲店1, 列甲店2", admin.Text);
        Assert.DoesNotContain("列乙员工", admin.Text);
        admin.Post(button: "$btn_SearchTaskReset");
        Assert.Contains("列乙员工 列乙店1", admin.Text);
        // The reset button only appears while a search is active.
        Assert.DoesNotContain("btn_SearchTaskReset", admin.Html);
    }

    [Fact]
    public void EditAnEmployeesStores()
    {
        var (admin, user, s) = Seed("编辑", 3);
        Assign(admin, user, s[0], s[1]);
        // The search leaves one employee, so Edit$0 opens that employee's row.
        Search(admin, "编辑员工").Post(target: Grid, argument: "Edit$0");
        Assert.Contains("initTaskEdit()", admin.Html);
        // Controls of the row being edited are named under ctl02; this takes the postback target
        // of the first of them in the page, the row's update link.
        var update = Regex.Match(admin.Html, @"__doPostBack\(&#39;([^&]*ctl02[^&]*)&#39;").Groups[1].Value;

        // The hidden field carries the employee's whole new store list; updating replaces [s0, s1]
        // with [s1, s2].
        admin.Post(new() { ["ctl02$hf_storeIdAll"] = $"{s[1]},{s[2]}" }, target: update);

        Assert.Equal($"{s[1]},{s[2]}", StoresOf(user));
        Assert.Contains("编辑店2, 编辑店3", admin.Text);
        admin.Post(target: Grid, argument: "Edit$0").Post(target: Grid, argument: "Cancel$0");
        // Cancel leaves edit mode, so the hidden field is gone.
        Assert.DoesNotContain("ctl02$hf_storeIdAll", admin.Html);
        // An empty list removes every task of the employee.
        admin.Post(target: Grid, argument: "Edit$0").Post(new() { ["ctl02$hf_storeIdAll"] = "" }, target: update);
        Assert.Equal("", StoresOf(user));
    }

    [Fact]
    public void DeleteTellsWhetherTheTaskWasDeleted()
    {
        var (admin, user, s) = Seed("删除");
        Assign(admin, user, s);
        // Row 0 of gv_UserTask is the task on the first store, so s[1] is left.
        Search(admin, "删除员工").Post(target: "ctl00$MainContent$gv_UserTask", argument: "Delete$0");
        Assert.Contains("已经将该任务删除", admin.Text);
        Assert.Equal($"{s[1]}", StoresOf(user));

        site.Sql($"DELETE FROM Tasks WHERE UserId = {user}");
        // The same delete is posted again after every task was removed, so it finds nothing to
        // delete and reports failure.
        admin.Post(target: "ctl00$MainContent$gv_UserTask", argument: "Delete$0");
        Assert.Contains("任务删除失败。。。", admin.Text);
    }

    [Fact]
    public void ExportDownloadsTheListingThatImportsAgain()
    {
        var (admin, user, s) = Seed("导出", 1);
        Assign(admin, user, s);
        var file = Search(admin, "导出员工").Post(button: "$btn_ExportTasks").Bytes;

        Assert.Equal("布置任务", Xlsx.SheetName(file));
        // One header row and one data row; the empty last cell is the task description.
        Assert.Equal(new[] { new[] { "员工名称", "门店系统", "门店", "任务" }, ["导出员工", "物美", "导出店1", ""] }, Xlsx.Rows(file));
        site.Sql($"DELETE FROM Tasks WHERE UserId = {user}");
        // Uploading the exported file after the tasks were removed must recreate the same task.
        admin.Get("/Manage-Task.aspx").Post(button: "$btn_UploadTaskFromExcel", files: new() { ["$fu_UploadTask"] = ("t.xlsx", file) });
        Assert.Equal($"{s[0]}", StoresOf(user));
    }

    [Fact]
    public void ImportWritesALinePerRowAndKeepsTheDescription()
    {
        var (admin, user, s) = Seed("导入", 1);
        // One good row with a description, one with an unknown store and one with an unknown
        // employee.
        var file = Xlsx.Build("布置任务", ["员工名称", "门店系统", "门店", "任务"], ["导入员工", "物美", "导入店1", "拍照"],
            ["导入员工", "物美", "导入无此店", ""], ["导入无此人", "物美", "导入店1", ""]);

        admin.Get("/Manage-Task.aspx").Post(button: "$btn_UploadTaskFromExcel", files: new() { ["$fu_UploadTask"] = ("t.xlsx", file) });

        // Each row gets its own message line, whether it was added or could not be found.
        Assert.Contains("导入员工 在 导入店1", admin.Text);
        Assert.Contains("找不到 物美 导入无此店", admin.Text);
        Assert.Contains("找不到 导入无此人", admin.Text);
        // Only the good row made a task, and its description is kept.
        Assert.Equal("拍照", site.Sql($"SELECT Description FROM Tasks WHERE UserId = {user}"));
    }

    [Fact]
    public void AddThroughTheServiceThenPostBack()
    {
        var (admin, user, s) = Seed("添加");
        Assert.Contains($"\"Value\":{user}", admin.Call("Manage.asmx", "GetEmployeeName", new { name_startsWith = "添加员", maxRows = 10 }).GetString());
        Assert.Contains($"\"Value\":{s[1]}", admin.Call("Manage.asmx", "GetStoreName", new { name_startsWith = "添加店2", maxRows = 10 }).GetString());
        // Loads the page so the postback below carries its state.
        admin.Get("/Manage-Task.aspx");

        Assign(admin, user, s);
        // Posting with event target InsertUserTask reloads the listing after the service call, as
        // the page's script does.
        admin.Post(target: "InsertUserTask");

        Assert.Contains("添加员工 添加店1, 添加店2", admin.Text);
        // Here Label holds the store id and Value the store name, the reverse of GetStoreName.
        Assert.Equal($"[{{\"Label\":{s[0]},\"Value\":\"添加店1\"}},{{\"Label\":{s[1]},\"Value\":\"添加店2\"}}]",
            admin.Call("Manage.asmx", "GetTasksByEmployeeId", new { userId = user }).GetString());
    }

    /// <summary>The first group of the pattern in the first table row that holds the text and the pattern.</summary>
    private static string RowControl(Browser page, string rowText, string pattern) =>
        Regex.Matches(page.Html, "<tr>.*?</tr>", RegexOptions.Singleline).Select(row => row.Value.Contains(rowText) ? Regex.Match(row.Value, pattern) : Match.Empty)
            .First(match => match.Success).Groups[1].Value;

    [Fact]
    public void EditTaskAddsCheckedStoresAndRemovesCheckedTasks()
    {
        var (admin, user, s) = Seed("勾选");
        admin.Get($"/Edit-Task.aspx?userId={user}");
        // A checkbox name is unique per row, so it is looked up in the row showing 勾选店2.
        var add = RowControl(admin, "勾选店2", "name=\"([^\"]*cbk_AddToTask)\"");

        // "on" is what a browser posts for a ticked checkbox.
        admin.Post(new() { [add] = "on" }, "$btn_AddToTask");
        Assert.Equal($"{s[1]}", StoresOf(user));
        var remove = RowControl(admin, "勾选店2", "name=\"([^\"]*cbk_RemoveFromTask)\"");
        admin.Post(new() { [remove] = "on" }, "$btn_RemoveFromTask");

        Assert.Equal("", StoresOf(user));
        // With no tasks left there are no remove checkboxes.
        Assert.DoesNotContain("cbk_RemoveFromTask", admin.Html);
    }

    [Fact]
    public void SingleCheckInsOfTwentyDaysAddToTask()
    {
        var (admin, user, s) = Seed("单独", 3);
        // Only the first check-in is type 2 and recent; the second is type 1 and the third is type
        // 2 but 21 days old, so only 单独店1 is listed.
        site.Sql($"INSERT INTO CheckIns (UserId, StoreId, CheckInType, CreatedAt) VALUES ({user}, {s[0]}, 2, datetime('now', 'localtime')), " +
            $"({user}, {s[1]}, 1, datetime('now', 'localtime')), ({user}, {s[2]}, 2, datetime('now', 'localtime', '-21 days'))");
        admin.Get("/SingleCheckIns.aspx");
        Assert.Contains("单独店1 单独员工", admin.Text);
        Assert.DoesNotContain("单独店2", admin.Text);
        Assert.DoesNotContain("单独店3", admin.Text);

        // Gives 单独店2 a type-2 check-in after the page loaded; the click below still adds only the
        // store of the row clicked.
        site.Sql($"INSERT INTO CheckIns (UserId, StoreId, CheckInType, CreatedAt) VALUES ({user}, {s[1]}, 2, datetime('now', 'localtime', '+1 minute'))");
        admin.Post(target: RowControl(admin, "单独店1", @"__doPostBack\(&#39;([^&]*)&#39;"));

        Assert.Equal($"{s[0]}", StoresOf(user));
    }

    [Fact]
    public void ResolveIssuesOfSevenDaysRemovesTheIssue()
    {
        var (admin, user, s) = Seed("问题", 1);
        // The second issue is 8 days old, outside the list.
        site.Sql($"INSERT INTO Issues (UserId, StoreId, IssueDescription, CreatedAt) VALUES ({user}, {s[0]}, '问题货架空', datetime('now', 'localtime')), " +
            $"({user}, {s[0]}, '问题旧的', datetime('now', 'localtime', '-8 days'))");
        admin.Get("/Resolve-Issues.aspx");
        Assert.Contains("问题店1 问题员工", admin.Text);
        Assert.DoesNotContain("问题旧的", admin.Text);

        // The row's delete argument, e.g. Delete$0, is taken from the row showing the issue.
        admin.Post(target: "ctl00$MainContent$gv_Issue", argument: RowControl(admin, "问题货架空", "&#39;(Delete\\$\\d+)&#39;"));

        Assert.DoesNotContain("问题货架空", admin.Text);
        // The issue is removed from the database, not only from the page.
        Assert.Equal(0L, site.Sql($"SELECT count(*) FROM Issues WHERE IssueDescription = '问题货架空'"));
    }
}
