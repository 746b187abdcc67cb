/*
 * Runs one throwaway copy of the web site for the tests. It copies src/ to a temp folder without
 * obj or App_Data, so the site starts with no data, and runs host/serve.sh on a free loopback
 * port. It then polls until a page answers, registers the admin account through the site and
 * promotes it with SQL. Sql and Admin serve the tests while the server runs, and Dispose kills the
 * server before deleting the copy.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using Xunit;

namespace EasyTracker.Tests;

/// <summary>
/// A copy of the built web root (src/) with a fresh database, served by host/serve.sh on a free
/// loopback port for the whole test run; the first Admin is registered as the README says.
/// </summary>
public sealed class Site : IDisposable
{
    public const string AdminName = "admin@example.com";
    public const string AdminPassword = "secret1";

    public readonly string Root;
    public readonly string Url;
    private readonly Process server;

    public Site()
    {
        var repo = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(repo, "EasyTracker.slnx"))) repo = Path.GetDirectoryName(repo);
        Root = Path.Combine(Path.GetTempPath(), "easytracker-" + Guid.NewGuid().ToString("N"));
        Copy(Path.Combine(repo, "src"), Root);

        // Binding to port 0 lets the OS pick a free port; the listener stops at once so serve.sh
        // can take that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Url = $"http://127.0.0.1:{port}";
        server = Process.Start(new ProcessStartInfo("bash", [Path.Combine(repo, "host", "serve.sh"), Root, port.ToString()]) { RedirectStandardOutput = true });

        // Retries every 500 ms while requests fail; once 90 seconds pass the filter is false and
        // the HttpRequestException leaves the constructor.
        var until = DateTime.Now.AddSeconds(90);
        while (true)
        {
            try { new Browser(this).Get("/Test-Cookies.aspx"); break; }
            catch (HttpRequestException) when (DateTime.Now < until) { Thread.Sleep(500); }
        }

        var admin = new Browser(this);
        admin.Register(AdminName, AdminPassword);
        // Registering makes an ordinary user; this update gives the account the Admin role that
        // Admin() signs in with.
        Sql("UPDATE Users SET Role = 'Admin' WHERE UserName = $name", ("$name", AdminName));
    }

    public string MailFolder => Path.Combine(Root, "App_Data", "Mail");

    /// <summary>Runs SQL on the site's database, as the Android client's rows get there; returns the first value.</summary>
    public object Sql(string sql, params (string Name, object Value)[] args)
    {
        // Pooling=False closes the file with each connection, so nothing holds the database open
        // when Dispose deletes Root.
        using var connection = new SqliteConnection("Data Source=" + Path.Combine(Root, "App_Data", "EasyTracker.db") + ";Pooling=False");
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        foreach (var (name, value) in args) command.Parameters.AddWithValue(name, value ?? DBNull.Value);
        return command.ExecuteScalar();
    }

    /// <summary>A signed-in Admin.</summary>
    public Browser Admin()
    {
        var browser = new Browser(this);
        browser.SignIn(AdminName, AdminPassword);
        return browser;
    }

    public void Dispose()
    {
        // Kill(true) ends the whole process tree, so anything the bash script started stops too.
        server.Kill(true);
        server.WaitForExit();
        Directory.Delete(Root, true);
    }

    private static void Copy(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (var file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        foreach (var dir in Directory.GetDirectories(from))
            if (!Regex.IsMatch(Path.GetFileName(dir), "^(obj|App_Data)$")) Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
    }
}

/// <summary>
/// Gives every class tagged [Collection("site")] the same Site, and xUnit runs those classes one
/// after another.
/// </summary>
[CollectionDefinition("site")]
public class SiteCollection : ICollectionFixture<Site> { }
