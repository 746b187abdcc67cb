/*
 * Tests the map web service and the employee map pages against one dataset shared by every test in
 * the class. The first instance seeds three employees (a, b, c), four stores, tasks, check-ins and
 * photos, and keeps their ids in static fields. Rows of a are dated in March 2020 for the
 * date-range methods; rows of b and c are dated relative to t0 for the methods about recent or
 * today's activity. Most methods return their JSON as a string inside "d", which Json parses a
 * second time.
 */
using System.Text.Json;
using Xunit;

namespace EasyTracker.Tests;

[Collection("site")]
public class EmployeeMapTests
{
    private const string Map = "MapWebService.asmx";
    /// <summary>
    /// xUnit builds a new instance for each test, so the lock and the a == 0 check make Seed run
    /// once per run.
    /// </summary>
    private static readonly object Gate = new();
    /// <summary>
    /// These stay zero until Seed runs, and a doubles as the "already seeded" flag.
    /// </summary>
    private static int a, b, c, s1, s3, s4;
    private static DateTime t0;
    private readonly Site site;

    public EmployeeMapTests(Site site)
    {
        this.site = site;
        lock (Gate) if (a == 0) Seed();
    }

    /// <summary>
    /// Values bind to $0, $1 and so on in the order given.
    /// </summary>
    private object Q(string sql, params object[] v) => site.Sql(sql, v.Select((x, i) => ("$" + i, x)).ToArray());

    /// <summary>
    /// Every seeded employee has surname '地图', so full names come out as 地图甲, 地图乙 and 地图丙.
    /// </summary>
    private int User(string name) => Convert.ToInt32(Q("INSERT INTO Users (LastName, FirstName, UserName) VALUES ('地图', $0, $1) RETURNING UserId", name, "map." + name));

    private int Store(string name, double lat, double lng) => Convert.ToInt32(Q("INSERT INTO Stores (StoreName, ChainStoreId, Latitude, Longitude) VALUES ($0, 1, $1, $2) RETURNING StoreId", "地图店" + name, lat, lng));

    private int Task(int user, int store) => Convert.ToInt32(Q("INSERT INTO Tasks (UserId, StoreId) VALUES ($0, $1) RETURNING TaskId", user, store));

    /// <summary>
    /// The check-in latitude depends on the store: 39.1 for s1, 39.15 with no store, 39.2
    /// otherwise, and longitude is latitude plus 78, so s1's check-ins land on 39.1,117.1, the
    /// store's own coordinates.
    /// </summary>
    private void CheckIn(int user, int? store, int task, int type, DateTime at, string notes = null) =>
        Q("INSERT INTO CheckIns (UserId, StoreId, TaskId, CheckInType, Latitude, Longitude, Notes, CreatedAt) VALUES ($0, $1, $2, $3, $4, $4 + 78, $5, $6)",
            user, store, task, type, store == s1 ? 39.1 : store == null ? 39.15 : 39.2, notes, at.ToString("yyyy-MM-dd HH:mm:ss"));

    private void Photo(int user, int store, string file, DateTime at) =>
        Q("INSERT INTO Photos (UserId, StoreId, FileName, CreatedAt) VALUES ($0, $1, $2, $3)", user, store, file, at.ToString("yyyy-MM-dd HH:mm:ss"));

    /// <summary>
    /// Each call signs in a fresh admin browser, so no session state carries over between calls.
    /// </summary>
    private JsonElement Call(string method, object args = null) => site.Admin().Call(Map, method, args);

    private JsonElement Json(string method, object args) => JsonDocument.Parse(Call(method, args).GetString()).RootElement;

    // Employees and stores are cached in application state: the cache reads the rows put in here again once the site writes a user and a store.
    private void Seed()
    {
        // Runs before any row is inserted, so the cache described above is already built when the
        // seed rows go in.
        Call("GetLatestUpdates");
        a = User("甲"); b = User("乙"); c = User("丙");
        // s2 and s3 share coordinates 39.2,117.2; only s1, s3 and s4 are kept for the tests.
        s1 = Store("一", 39.1, 117.1); var s2 = Store("二", 39.2, 117.2); s3 = Store("三", 39.2, 117.2); s4 = Store("四", 39.4, 117.4);
        // Only a and c get tasks; b's check-ins all carry task 0.
        int t1 = Task(a, s1), t2 = Task(a, s2);
        Task(c, s4);
        var d = new DateTime(2020, 3, 2, 9, 0, 0);
        // a's task check-ins: s1 at 09:00 and 09:03 and s2 at 10:00 on 2020-03-02, then s1 at
        // 09:00 on 2020-03-03.
        foreach (var (store, task, at) in new[] { (s1, t1, d), (s1, t1, d.AddMinutes(3)), (s2, t2, d.AddHours(1)), (s1, t1, d.AddDays(1)) }) CheckIn(a, store, task, 1, at);
        // A storeless type-3 check-in at 12:00 on 2020-03-04, so it falls in some ranges below and
        // not in others.
        CheckIn(a, null, 0, 3, d.AddDays(2).AddHours(3));
        Photo(a, s1, "a.jpg", d.AddMinutes(5));
        Photo(a, s1, "b.jpg", d.AddDays(1).AddMinutes(5));
        // t0 is taken before b's and c's rows; r, one minute earlier, is the time most of them
        // share.
        t0 = DateTime.Now;
        var r = t0.AddMinutes(-1);
        foreach (var type in new[] { 1, 1, 3 }) CheckIn(b, s3, 0, type, r);
        CheckIn(b, s3, 0, 1, t0.AddHours(-2));
        CheckIn(b, s3, 0, 4, t0.AddSeconds(-30));
        // Photos one to four minutes old, so p1 is the newest.
        for (var i = 1; i <= 4; i++) Photo(b, s3, $"p{i}.jpg", t0.AddMinutes(-i));
        // Three check-ins for c at r, two of them with notes, plus one a day earlier that also has
        // notes.
        foreach (var notes in new[] { "a", "b", null }) CheckIn(c, s4, 0, 1, r, notes);
        CheckIn(c, s4, 0, 1, t0.AddDays(-1), "c");
        Photo(c, s4, "c1.jpg", r); Photo(c, s4, "c2.jpg", d);
        // These site writes come last, so the cache is read again only after every seeded row
        // exists.
        new Browser(site).Register("map.refresh@example.com", "secret1");
        site.Admin().Call("Manage.asmx", "InsertStore", new { storeName = "地图店刷新", alias = "", street1 = "", street2 = "", district = "", city = "", provience = "", latitude = 0, longitude = 0, phoneNumber = "", importanceLevel = 0, chainStoreId = 1, managerId = 0 });
    }

    [Fact]
    public void GetLastestStoreUpdatesGivesTheStoresLastThreeCheckInsAndPhotos()
    {
        var updates = Json("GetLastestStoreUpdates", new { storeId = s3 });
        // All three listed check-ins show r's minute, so neither b's row two hours back nor the
        // type-4 row at t0 minus 30 seconds is among them.
        Assert.All(updates.GetProperty("CheckIns").EnumerateArray(), i => Assert.Equal($"地图乙 {t0.AddMinutes(-1):HH:mm yyyy-MM-dd}", i.GetProperty("name").GetString() + " " + i.GetProperty("time").GetString()));
        Assert.Equal(3, updates.GetProperty("CheckIns").GetArrayLength());
        // The three newest photos, newest first; p4 is dropped.
        Assert.Equal(["Public/Images/p1.jpg", "Public/Images/p2.jpg", "Public/Images/p3.jpg"], updates.GetProperty("Photos").EnumerateArray().Select(i => i.GetProperty("message").GetString()));
    }

    [Fact]
    public void GetLatestUpdatesCountsTodayInOneSessionUntilSomethingNew()
    {
        var browser = site.Admin();
        // Builds "check-ins/photos/notes" for employee c and then for store s4, reading both from
        // the same answer.
        string Counts() => JsonDocument.Parse(browser.Call(Map, "GetLatestUpdates", null).GetString()).RootElement is var all
            ? string.Join(" ", all.GetProperty("EmployeeLocation").EnumerateArray().Where(i => i.GetProperty("EmployeeId").GetInt32() == c)
                .Concat(all.GetProperty("StoreLocation").EnumerateArray().Where(i => i.GetProperty("StoreId").GetInt32() == s4))
                .Select(i => $"{i.GetProperty("CheckInCount")}/{i.GetProperty("PhotoCount")}/{i.GetProperty("NotesCount")}")) : null;
        // The same browser is used throughout, so every call in this test shares one session.
        var json = browser.Call(Map, "GetLatestUpdates", null).GetString();
        Assert.Contains($"\"EmployeeId\":{c},\"FullName\":\"地图丙\",\"ImagePath\":\"1\",\"Stores\":[{s4}]", json);
        Assert.Contains($"\"Mangers\":[{{\"Id\":{c},\"Name\":\"地图丙\"}}]", json);
        // Store coordinates come back as strings.
        Assert.Contains("\"LatLng\":[\"39.4\",\"117.4\"]", json);
        // Three of c's four check-ins fall today and two of those have notes; the expected photo
        // count is 2.
        Assert.Equal("3/2/2 3/2/2", Counts());
        // A second call with nothing new returns the same counts.
        Assert.Equal("3/2/2 3/2/2", Counts());
        CheckIn(c, s4, 0, 1, DateTime.Now.AddSeconds(-1), "d");
        // One new check-in with notes raises the check-in and note counts by one each.
        Assert.Equal("4/2/3 4/2/3", Counts());
    }

    [Fact]
    public void GetLatestUpdatesCountCountsNewCheckInsAndPhotos()
    {
        var before = Call("GetLatestUpdatesCount", new { elasp = 20000 }).GetInt32();
        var at = DateTime.Now.AddSeconds(-2);
        // Three check-ins and a photo are added two seconds back, and the expected rise is three.
        foreach (var type in new[] { 1, 3, 4 }) CheckIn(a, s1, 0, type, at);
        Photo(a, s1, "new.jpg", at);
        Assert.Equal(before + 3, Call("GetLatestUpdatesCount", new { elasp = 20000 }).GetInt32());
    }

    [Fact]
    public void GetTaskStatsGivesTheStoreOfEachCheckInWithItsOwnCountsAndLeavesOutStorelessOnes()
    {
        var rows = Json("GetTaskStats", new { employeeId = a, from = "2020-03-02", to = "2020-03-05" }).EnumerateArray().ToList();
        Assert.Equal(6, rows.Count);
        // The service returns one row per record, repeating its store's fields, so Distinct leaves
        // one line per store: s1 with three records and s2 with one; the storeless check-in gives
        // none.
        Assert.Equal(["地图店一 39.1 2 3 3 地图甲", "地图店二 39.2 0 1 1 地图甲"], rows.Select(i => $"{i.GetProperty("StoreName")} {i.GetProperty("Latitude")} {i.GetProperty("PhotosCount")} {i.GetProperty("CheckInCount")} {i.GetProperty("Records").GetArrayLength()} {i.GetProperty("Records")[0].GetProperty("managerName")}").Distinct());
    }

    [Fact]
    public void GetCheckInStatsCountsEachStoresPhotosAndCheckIns()
    {
        var stats = Json("GetCheckInStats", new { employeeId = a, from = "2020-03-02", to = "2020-03-04" }).EnumerateArray()
            .Select(i => $"{i.GetProperty("StoreName")} {i.GetProperty("Latitude")},{i.GetProperty("Longitude")} {i.GetProperty("PhotoCount")} {i.GetProperty("StoreCheckInCount")} {string.Join(",", i.GetProperty("PhotoUrls").EnumerateArray())}");
        // Photos of s1 come newest first, and the storeless check-in of 2020-03-04 is not listed
        // under any store.
        Assert.Equal(["地图店一 39.1,117.1 2 3 Public/Images/b.jpg,Public/Images/a.jpg", "地图店二 39.2,117.2 0 1 "], stats);
    }

    [Fact]
    public void GetTrackingUpdateAndGetStoreUpdateCountTheRecentCheckIns()
    {
        // Both use the same window; b has five check-ins in all, and s3 is the store of every one
        // of them.
        Assert.Equal(4, Call("GetTrackingUpdate", new { employeeId = b, elasp = 600000 }).GetInt32());
        Assert.Equal(2, Call("GetStoreUpdate", new { storeId = s3, elasp = 600000 }).GetInt32());
    }

    [Fact]
    public void GetUserLocationsAllFoldsNearbyRepeatsAndGroupsByDay()
    {
        // LocationResponse is itself a JSON string and is parsed again.
        var response = Call("GetUserLocationsAll", new { employeeId = a, from = "2020-03-02", to = "2020-03-05" });
        var days = JsonDocument.Parse(response.GetProperty("LocationResponse").GetString()).RootElement.EnumerateArray().Select(day =>
            $"{day.GetProperty("Date")} {day.GetProperty("CheckInTask")}/{day.GetProperty("CheckInBreak")}/{day.GetProperty("CheckInPhoto")}: " + string.Join("; ", day.GetProperty("Coordinates").EnumerateArray().Select(i =>
                $"{i.GetProperty("Coordinate").GetProperty("Latitude")} {i.GetProperty("TimeDescription")} {i.GetProperty("TheCheckInType")} {string.Join(",", i.GetProperty("Stores").EnumerateArray().Select(s => s.GetProperty("StoreName")))}")));
        // Days come newest first. Each gives the date and its task/break/photo counts, then each
        // place with latitude, time text, type and store names; the storeless break has none.
        Assert.Equal(["2020-03-04 0/1/0: 39.15 12:00 3 ", "2020-03-03 1/0/1: 39.1 09:00 1 地图店一", "2020-03-02 2/0/1: 39.2 09:03 - 10:00 1 地图店二; 39.1 09:03 1 地图店一"], days);
    }

    [Fact]
    public void GetUserLocationsGroupsTheCheckInsByDayAndPlace()
    {
        // The from argument of this method is named fromDate.
        var group = Assert.Single(Json("GetUserLocations", new { employeeId = a, fromDate = "2020-03-02", to = "2020-03-03" }).EnumerateArray());
        Assert.Equal("2020-03-02 1", $"{group.GetProperty("Date")} {group.GetProperty("CheckInType")}");
        // Both s1 check-ins of 2020-03-02 share one coordinate, so their times are joined.
        Assert.Equal(["39.2 10:00", "39.1 09:00 , 09:03"], group.GetProperty("Coordinates").EnumerateArray().Select(i => $"{i.GetProperty("Coordinate").GetProperty("Latitude")} {i.GetProperty("TimeDescription")}"));
        Assert.Equal(["地图店一 True", "地图店一 True", "地图店二 False"], group.GetProperty("PhotoTakenTasks").EnumerateArray().Select(i => $"{i.GetProperty("StoreName")} {i.GetProperty("PhotoTaken")}"));
    }

    [Fact]
    public void ViewEmployeeShowsTheChosenEmployeesTasksAndSearches()
    {
        var page = site.Admin().Get($"/View-Employee.aspx?EmployeeId={a}");
        // The EmployeeId in the query preselects that employee, and the page script clicks search
        // on load.
        Assert.Contains($"selected=\"selected\" value=\"{a}\">地图甲", page.Html);
        Assert.Contains("$('#btnSearch').click();", page.Html);
        Assert.Contains("地图店一 物美 地图店二 物美", page.Text);
        // The service's generated script proxy must offer GetUserLocations, which the page calls.
        Assert.Contains("GetUserLocations", page.Get("/MapWebService.asmx/js").Html);
    }

    [Fact]
    public void ViewEmployeeLeafletListsTheRangesTaskCheckInsAndDownloadsTheReport()
    {
        var page = site.Admin().Get($"/View_Employee_Leaflet.aspx?EmployeeId={a}");
        // Posting with the dropdown as __EVENTTARGET does what its autopostback would; the hidden
        // fields set the date range.
        page.Post(new() { ["$hf_txtDateFrom"] = "2020-03-02", ["$hf_txtDateTo"] = "2020-03-03" }, target: page.Name("$ddl_Employee"));
        // Check-ins in the range are listed newest first; the 2020-03-04 break is outside it.
        Assert.Contains("店铺 2020-03-03 09:00:00 地图店一 2020-03-02 10:00:00 地图店二 2020-03-02 09:03:00 地图店一 2020-03-02 09:00:00 地图店一 ", page.Text);

        // The download link sits in the same naming container as the dropdown, so its postback
        // target is the dropdown's full name with the id replaced.
        page.Post(target: page.Name("$ddl_Employee").Replace("ddl_Employee", "lnk_DownloadReport"));
        Assert.Equal("员工踩点统计", Xlsx.SheetName(page.Bytes));
        var rows = Xlsx.Rows(page.Bytes);
        Assert.Equal("员工 地图甲 ： 2020-03-02 至 2020-03-03 工作统计报表 ", rows[0][0]);
        Assert.Equal(["店铺名称", "所属连锁", "照片数", "踩点数", "任务数"], rows[1]);
        Assert.Equal(["地图店一", "物美", "2", "3", "3"], rows[2]);
        Assert.Equal(["地图店二", "物美", "0", "1", "1"], rows[3]);
    }
}
