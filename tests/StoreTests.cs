/*
 * Exercises the store pages of the shared site end to end. Data is made the way the pages make it,
 * through Manage.asmx calls signed in as Admin, or written straight into the database with
 * Site.Sql. Checks then read the returned HTML, the page text, the downloaded .xlsx bytes or the
 * database. Every store and user name starts with s5 and a test-specific word, so a search
 * isolates each test's rows even though all tests share one database. Most grid actions post back
 * to row 0, which a narrow search makes the test's own store.
 */
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace EasyTracker.Tests;

[Collection("site")]
public class StoreTests(Site site)
{
    private const string Grid = "ctl00$MainContent$gv_Store";

    /// <summary>
    /// Fixed Chinese address fields make the exported address predictable: provience, city,
    /// district and street1 join to 省市区街. Ids arrive as boxed longs from Sql, so Convert.ToInt32
    /// fits them to the service's int parameters; chain defaults to 1 and manager to 0.
    /// </summary>
    private System.Text.Json.JsonElement Insert(Browser b, string name, object chain = null, object manager = null) => b.Call("Manage.asmx", "InsertStore", new
    {
        storeName = name, alias = "别名", street1 = "街", street2 = "", district = "区", city = "市", provience = "省", latitude = 39.1, longitude = 117.2,
        phoneNumber = "1", importanceLevel = 0, chainStoreId = Convert.ToInt32(chain ?? 1), managerId = Convert.ToInt32(manager ?? 0)
    });

    private long NewStore(string name, object chain = null, object manager = null)
    {
        Insert(site.Admin(), name, chain, manager);
        // The store id is read back by name, so store names must be unique within a run.
        return (long)site.Sql("SELECT StoreId FROM Stores WHERE StoreName = $n", ("$n", name));
    }

    private object NewUser(string name)
    {
        // The full name is "s5" plus the user name, so NewUser("查看员工") shows as s5查看员工 on the
        // pages.
        site.Admin().Call("Manage.asmx", "Insert", new { fullName = "s5" + name, deviceId = "", phoneNumber = "", userName = name });
        return site.Sql("SELECT UserId FROM Users WHERE UserName = $n", ("$n", name));
    }

    /// <summary>
    /// OR IGNORE lets a second call skip the insert when a constraint rejects it; the SELECT then
    /// returns the existing row's id either way.
    /// </summary>
    private object Chain() => site.Sql("INSERT OR IGNORE INTO ChainStores (ChainStoreName) VALUES ('s5连锁'); SELECT ChainStoreId FROM ChainStores WHERE ChainStoreName = 's5连锁'");

    private Browser Search(string keyword) => site.Admin().Get("/Manage-Store.aspx").Post(new() { ["$tb_SearchStore"] = keyword }, "$btn_SearchStore");

    private object Sql(string sql, object id) => site.Sql(sql, ("$i", id));

    /// <summary>
    /// Finds the anchor whose text is exactly text and returns the &amp;#39;-quoted arguments of
    /// its __doPostBack call. For example
    /// __doPostBack(&amp;#39;ctl00$x&amp;#39;,&amp;#39;Update&amp;#39;) gives ["ctl00$x",
    /// "Update"], that is the event target and then the argument.
    /// </summary>
    private static string[] Link(Browser b, string text) =>
        Regex.Matches(Regex.Match(b.Html, "__doPostBack\\(([^)]*)\\)\"[^>]*>" + text + "<").Groups[1].Value, "&#39;(.*?)&#39;").Select(m => m.Groups[1].Value).ToArray();

    [Fact]
    public void ListPagesSearchesAndResets()
    {
        // Eleven stores, one more than the default page of 10; D2 keeps every name matching s5分页\d
        // exactly once.
        for (var i = 0; i < 11; i++) NewStore($"s5分页{i:D2}");
        var b = Search("s5分页");
        Assert.Equal(10, Regex.Matches(b.Text, "s5分页\\d").Count);
        // Raising the page size to 20 fits all 11 rows on one page.
        b.Post(new() { ["$ddl_ChangePageCount"] = "20" }, target: "ctl00$MainContent$ddl_ChangePageCount");
        Assert.Equal(11, Regex.Matches(b.Text, "s5分页\\d").Count);
        Assert.Contains("<span>1</span>", b.Html);
        Assert.Contains("$tb_SearchStore\"", b.Post(button: "$btn_SearchStoreReset").Html);
    }

    [Fact]
    public void EditInTheGridSavesDropdownsAndPosition()
    {
        var chain = Chain();
        var id = NewStore("s5网格", chain);
        // The search leaves one row, so Edit$0 opens the new store for editing.
        var b = Search("s5网格").Post(target: Grid, argument: "Edit$0");
        Assert.Contains("initMap('input[id$=tb_Latitude]:eq(0)'", b.Html);
        Assert.Contains($"selected=\"selected\" value=\"{chain}\">s5连锁", b.Html);
        b.Post(new() { ["$tb_Latitude"] = "40.5", ["$tb_Longitude"] = "116.5", ["$ddl_ImportanceLevel"] = "1", ["$ddl_ChainStoreName"] = "1" }, target: Grid, argument: "Update$0");
        // SQLite's || turns the four stored values into one string to compare at once.
        Assert.Equal("40.5|116.5|1|1", Sql("SELECT Latitude || '|' || Longitude || '|' || ImportanceLevel || '|' || ChainStoreId FROM Stores WHERE StoreId = $i", id));
        // Edit then Cancel must return the row to read mode, where no chain dropdown is rendered.
        Assert.DoesNotContain("ddl_ChainStoreName", b.Post(target: Grid, argument: "Edit$0").Post(target: Grid, argument: "Cancel$0").Html);
    }

    [Fact]
    public void DeleteRefusesAStoreWithTasksHardDeleteRemovesIt()
    {
        var busy = NewStore("s5删除忙");
        NewStore("s5删除闲");
        // A task pointing at the busy store is what the soft delete refuses on.
        Sql("INSERT INTO Tasks (UserId, StoreId) VALUES (1, $i)", busy);
        Assert.Contains("不能删除该店铺", Search("s5删除忙").Post(target: Grid, argument: "Delete$0").Text);
        Assert.Contains("删除成功！", Search("s5删除闲").Post(target: Grid, argument: "Delete$0").Text);
        var b = Search("s5删除");
        // The hard-delete link asks for confirmation in the browser; posting its target directly
        // skips that dialog.
        Assert.Contains("confirm(", b.Html);
        Assert.DoesNotContain("s5删除", b.Post(target: Link(b, "彻底删除")[0]).Text);
        // Zero here means the hard delete removed both the store and the task that referenced it.
        Assert.Equal(0L, Sql("SELECT (SELECT COUNT(*) FROM Stores WHERE StoreId = $i) + (SELECT COUNT(*) FROM Tasks WHERE StoreId = $i)", busy));
    }

    [Fact]
    public void ExportWritesTheListing()
    {
        NewStore("s5导出");
        var file = Search("s5导出").Post(button: "$btn_ExportStores").Bytes;
        var rows = Xlsx.Rows(file);
        Assert.Equal("店铺资料 门店系统 门店编码 门店组号 门店 地址 GPS点 电话 业务经理 一级经理 二级经理 三级经理", Xlsx.SheetName(file) + " " + string.Join(" ", rows[0]));
        // Column 3 holds the store name, so every data row must belong to this search.
        Assert.All(rows.Skip(1), r => Assert.StartsWith("s5导出", r[3]));
        // Rows omit trailing empty cells, so the length check keeps short rows from throwing.
        var row = rows.Single(r => r.Length > 3 && r[3] == "s5导出");
        // 物美 is the name of chain 1; the code cell is empty and the address joins province, city,
        // district and street.
        Assert.Equal(["物美", "", "别名", "s5导出", "省市区街"], row.Take(5));
        // Latitude 39.1 leads the GPS cell.
        Assert.StartsWith("39.", row[5]);
    }

    [Fact]
    public void ImportReadsAnExportAgain()
    {
        var manager = NewUser("导入经理");
        NewStore("s5导入", manager: manager);
        var rows = Xlsx.Rows(Search("s5导入").Post(button: "$btn_ExportStores").Bytes);
        var b = Search("s5导入");
        // Removes the exported store so the upload below creates it anew instead of failing as
        // already present.
        b.Post(target: Link(b, "彻底删除")[0]);
        var upload = Xlsx.Build("店铺资料", rows[0], rows.Single(r => r.Length > 3 && r[3] == "s5导入"));
        Assert.Contains("s5导入 successful", b.Post(button: "$btn_UploadStoreFromExcel", files: new() { ["$fu_UploadStore"] = ("s.xlsx", upload) }).Html);
        // "1|1" means chain 1 and exactly one task whose user is the manager named in the row,
        // while the store's ManagerId is also that user.
        Assert.Equal("1|1", Sql("SELECT ChainStoreId || '|' || COUNT(*) FROM Stores JOIN Tasks t USING (StoreId) WHERE StoreName = 's5导入' AND t.UserId = $i AND ManagerId = $i", manager));
    }

    [Fact]
    public void ImportLeavesAnExistingStoreAndGoesOnPastABadRow()
    {
        var manager = NewUser("已有经理");
        NewStore("s5已有");
        // The header row comes from the site's sample file, so the upload uses the columns the
        // importer expects.
        var header = Xlsx.Rows(site.Admin().Get("/Download_Sample.aspx?type=store").Bytes)[0];
        // Three cases: a name already in the database, a GPS cell with one number and no comma,
        // and a null code cell that Build leaves out.
        var upload = Xlsx.Build("店铺资料", header, ["物美", "1", "新别名", "s5已有", "路", "39,117", "", "s5已有经理"],
            ["物美", "2", "A", "s5无坐标", "路", "39", "", ""], ["物美", "3", null, "s5无组号", "路", "39,117", "", ""]);
        var html = site.Admin().Get("/Manage-Store.aspx").Post(button: "$btn_UploadStoreFromExcel", files: new() { ["$fu_UploadStore"] = ("s.xlsx", upload) }).Html;
        // Results are reported in row order; the bad rows fail without stopping the later ones.
        Assert.Contains("s5已有 failed. Already exists.s5无坐标 failed. ", html);
        Assert.Contains("s5无组号 successful", html);
        // "别名|0|" means the existing alias is unchanged, its manager got no task, and the new
        // store's missing alias is stored as an empty string, since a NULL would make the whole ||
        // expression NULL.
        Assert.Equal("别名|0|", site.Sql("SELECT Alias || '|' || (SELECT COUNT(*) FROM Tasks WHERE UserId = $m) || '|' || (SELECT Alias FROM Stores WHERE StoreName = 's5无组号') FROM Stores WHERE StoreName = 's5已有'", ("$m", manager)));
    }

    [Fact]
    public void AddCallsInsertStoreThenPostsBack()
    {
        // Page size 50 is set first so the later postback lists up to 50 rows.
        var b = site.Admin().Get("/Manage-Store.aspx").Post(new() { ["$ddl_ChangePageCount"] = "50" }, target: "ctl00$MainContent$ddl_ChangePageCount");
        var id = NewStore("s5新增");
        // Inserting a name that already exists returns a message instead of a second row.
        Assert.Equal("店铺名称已存在", Insert(b, "s5新增").GetProperty("Message").GetString());
        // Posting with event target InsertStore reloads the grid; each row carries one
        // HardDeleteStore link, so their count is the row count capped by the page size.
        Assert.Equal(Math.Min(50, (long)site.Sql("SELECT COUNT(*) FROM Stores")), Regex.Matches(b.Post(target: "InsertStore").Html, "HardDeleteStore\"").Count);
        Assert.Contains("和平区", b.Call("Manage.asmx", "GetDistricts", new { name_startsWith = "h", maxRows = 9 }).GetString());
        Assert.Equal($"[{{\"Label\":\"s5新增\",\"Value\":{id}}}]", b.Call("Manage.asmx", "GetStoreName", new { name_startsWith = "s5新增", maxRows = 10 }).GetString());
    }

    [Fact]
    public void EditStorePageSavesAndCancelReturns()
    {
        var manager = NewUser("编辑页经理");
        var id = NewStore("s5编辑页", manager: manager);
        var b = site.Admin().Get($"/Edit-Store.aspx?id={id}");
        Assert.Contains("initMap( 'input[id$=tb_Latitude]', 'input[id$=tb_Longitude]' );", b.Html);
        // The manager dropdown starts on the store's current manager.
        Assert.Contains($"selected=\"selected\" value=\"{manager}\">s5编辑页经理", b.Html);
        var update = Link(b, "保存");
        // Link returns [target, argument] for the save link; manager 0 clears the manager.
        b.Post(new() { ["$tb_Latitude"] = "38", ["$ddl_ManagerName"] = "0", ["$ddl_ImportanceLevel"] = "1" }, target: update[0], argument: update[1]);
        Assert.Contains("已更新", b.Text);
        // Latitude 38 is stored as a real, so it reads back as 38.0.
        Assert.Equal("38.0|0|1", Sql("SELECT Latitude || '|' || ManagerId || '|' || ImportanceLevel FROM Stores WHERE StoreId = $i", id));
        var cancel = Link(b, "取消");
        // The cancel link sends the browser back to the store list.
        Assert.EndsWith("/Manage-Store.aspx", b.Post(target: cancel[0], argument: cancel[1]).Url);
    }

    [Fact]
    public void UploadNewStoresAddsStoresAndVisitorTasks()
    {
        var visitor = NewUser("上传访客");
        NewStore("s5上传旧");
        // The code-pages provider must be registered before GB2312 can be fetched on .NET.
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        // Tab-separated lines: a GPS cell without a comma, a new store naming the visitor, and a
        // store that already exists.
        var text = Encoding.GetEncoding("GB2312").GetBytes("物美\t3\tC\ts5上传无坐标\t路\t39\t类\t\t\t\t\r\n物美\t1\tA\ts5上传新\t路\t39.2,117.1\t类\t无\ts5上传访客\t\t\r\n物美\t2\tB\ts5上传旧\t路\t39,117\t类\t\t\t\t");
        var b = site.Admin().Get("/Upload_New_Stores.aspx").Post(button: "$btn_UploadStore", files: new() { ["$fu_UploadStore"] = ("s.txt", text) });
        // Messages follow the file's line order: first failed, second succeeded, third failed as
        // already present.
        Assert.Contains("s5上传无坐标 faileds5上传新 successfuls5上传旧 failed", b.Text);
        Assert.Contains("s5上传新", b.Call("Manage.asmx", "GetStoreName", new { name_startsWith = "s5上传", maxRows = 10 }).GetString());
        Assert.Equal(1L, Sql("SELECT COUNT(*) FROM Tasks t JOIN Stores s ON s.StoreId = t.StoreId WHERE s.StoreName = 's5上传新' AND t.UserId = $i", visitor));
    }

    [Fact]
    public void ViewStoreShowsDetailsPhotosCheckInsAndNotes()
    {
        var id = NewStore("s5查看");
        var member = NewUser("查看员工");
        for (var i = 0; i < 13; i++) Sql($"INSERT INTO Photos (UserId, StoreId, FileName) VALUES ({member}, $i, 'v{i}.jpg')", id);
        // This photo is dated 2020, outside the default date range, so the first view counts 13
        // photos and not 14.
        Sql($"INSERT INTO Photos (UserId, StoreId, FileName, CreatedAt) VALUES ({member}, $i, 'old.jpg', '2020-01-02')", id);
        Sql($"INSERT INTO CheckIns (UserId, StoreId, CheckInType, Notes) VALUES ({member}, $i, 1, '货架缺货')", id);
        var url = $"/View-Store.aspx?StoreId={id}";
        var b = site.Admin().Get(url);
        // Photos come 12 to a page, so 13 photos give 1-12 here and 13-13 on PageIndex=1.
        Assert.Contains("13 张照片中的第 1-12 张", b.Text);
        Assert.Contains("s5查看员工 货架缺货", b.Text);
        Assert.Contains("13 张照片中的第 13-13 张", b.Get(url + "&PageIndex=1").Text);
        // A January 2020 range matches only old.jpg.
        b.Get(url).Post(new() { ["$hf_txtDateFrom"] = "2020-01-01", ["$hf_txtDateTo"] = "2020-02-01" }, "$btnSearch");
        Assert.Contains("1 张照片中的第 1-1 张", b.Text);
    }

    [Fact]
    public void ViewStoreOpensEmptyOnASiteWithoutStores()
    {
        // A second Site with its own server and empty database; using disposes it when the test
        // ends.
        using var fresh = new Site();
        Assert.Contains("照片 上一页 下一页 踩点 任务备注", fresh.Admin().Get("/View-Store.aspx").Text);
    }

    [Fact]
    public void PhotoLinksDownloadAndRemoveTheFile()
    {
        var id = NewStore("s5照片");
        // The file is named after the store id, so it stays unique within the shared site.
        var file = Path.Combine(site.Root, "Public", "Images", $"ph{id}.jpg");
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, "jpeg");
        Sql($"INSERT INTO Photos (UserId, StoreId, FileName) VALUES (1, $i, 'ph{id}.jpg')", id);
        var b = site.Admin().Get($"/View-Store.aspx?StoreId={id}");
        Assert.Equal("jpeg", Encoding.UTF8.GetString(b.Post(target: Link(b, "下载")[0]).Bytes));
        // The page is loaded again so the delete link comes from a fresh postback state.
        Assert.Contains("该店铺还没有相关照片", b.Get(b.Url).Post(target: Link(b, "删除")[0]).Text);
        Assert.False(File.Exists(file));
    }

    [Fact]
    public void ViewStoreAllCountsTheCheckInsOfTheStoresFoundAndShowsTheFigures()
    {
        var id = NewStore("s5全部", Chain());
        // Two check-ins today and one on 5 March of last year.
        Sql($"INSERT INTO CheckIns (UserId, StoreId, CheckInType, CreatedAt) VALUES (1, $i, 1, datetime('now', 'localtime')), (1, $i, 1, datetime('now', 'localtime')), (1, $i, 1, '{DateTime.Today.Year - 1}-03-05')", id);
        var b = site.Admin().Get("/View-Store-All.aspx").Post(new() { ["$tb_SearchMany"] = "s5全部" }, "$btn_SearchMany");
        Assert.Contains("找到 1 个店铺 店铺 门店系统 重要性 业务经理 纬度 经度 s5全部 s5连锁 普通", b.Text);
        // hf_today holds today's count, 2.
        Assert.Contains("hf_today\" value=\"2\"", b.Html);
        // In last year's monthly series the third value, March, is 1.
        Assert.Contains($"year&quot;: {DateTime.Today.Year - 1}, &quot;value&quot; : &quot;0,0,1,0,", b.Html);
        var page = Path.Combine(site.Root, "figures.html");
        File.WriteAllText(page, b.Html.Replace("\"/Scripts/", "\"Scripts/"));
        var chromium = Process.Start(new ProcessStartInfo("chromium", ["--headless", "--no-sandbox", "--disable-gpu", "--disable-background-networking", "--user-data-dir=" + site.Root + "/chromium", "--dump-dom", "file://" + page]) { RedirectStandardOutput = true });
        // Tags are stripped and whitespace collapsed so the rendered cells read as one spaced
        // string.
        var dom = Regex.Replace(Regex.Replace(chromium.StandardOutput.ReadToEnd(), "<[^>]+>", " "), @"\s+", " ");
        // The period figures: 2 today, 0 yesterday, and 2 for every period that includes today
        // except last week and last month.
        Assert.Contains("今天 昨天 最近7天 本周 上周 最近30天 本月 上月 2 0 2 2 0 2 2 0 年份 1月", dom);
        Assert.Contains($"{DateTime.Today.Year - 1} 0 0 1 0 0 0 0 0 0 0 0 0 {DateTime.Today.Year}", dom);
        // The store belongs to the s5连锁 chain, not chain 1, so this filter finds nothing and
        // today's count drops to 0.
        b.Post(new() { ["$tb_SearchMany"] = "s5全部", ["$ddl_ChainStoreNames"] = "1" }, "$btn_SearchMany");
        Assert.Contains("找到 0 个店铺 ，没有符合条件的店铺。", b.Text);
        Assert.Contains("hf_today\" value=\"0\"", b.Html);
    }
}
