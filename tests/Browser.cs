/*
 * Acts as a browser without script for the tests. Each instance owns one HttpClient with its own
 * cookie container, so each Browser is a separate signed-in or anonymous session. Get and Post
 * both go through Send, which records the final URL after redirects, the raw bytes and the body as
 * Html. Post rebuilds the form from the current Html, so it has to follow a Get or Post that
 * loaded the page. Call posts JSON straight to a web method and leaves Url and Html as they were.
 */
using System.Net;
using System.Text.RegularExpressions;
using static System.Net.WebUtility;

namespace EasyTracker.Tests;

/// <summary>A browser without script: keeps cookies, follows redirects, posts a page's form back with its hidden fields.</summary>
public class Browser
{
    private readonly Site site;
    private readonly HttpClient client;

    public Browser(Site site)
    {
        this.site = site;
        // HttpClientHandler follows redirects by default, so Url is the page the chain ends on,
        // and the container carries the sign-in cookie from request to request.
        client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
    }

    public string Url { get; private set; }
    public string Html { get; private set; }
    public HttpResponseMessage Response { get; private set; }
    public byte[] Bytes { get; private set; }

    /// <summary>The page's text without tags.</summary>
    public string Text => HtmlDecode(Regex.Replace(Regex.Replace(Html, "<script[^>]*>.*?</script>|<[^>]+>", " ", RegexOptions.Singleline), @"\s+", " "));

    public Browser Get(string path) => Send(new HttpRequestMessage(HttpMethod.Get, Absolute(path)));

    /// <summary>
    /// Posts the page's form. Keys are ends of control names ("$tb_UserName"); button is the end of
    /// the submit button's name; target is the __EVENTTARGET of a __doPostBack.
    /// </summary>
    public Browser Post(Dictionary<string, string> values = null, string button = null, string target = "", string argument = "", Dictionary<string, (string Name, byte[] Data)> files = null)
    {
        // Order matters: the hidden and current fields come first, then the event target and
        // argument overwrite theirs, then the caller's values, then the button.
        var form = Fields();
        form["__EVENTTARGET"] = target;
        form["__EVENTARGUMENT"] = argument;
        // Each key is turned into a full control name by suffix, so an unknown key throws
        // KeyNotFoundException before anything is sent.
        foreach (var (key, value) in values ?? []) form[Name(key)] = value;
        // Submit buttons are left out by Fields, so only this one is posted; a placeholder value
        // is enough to get its name into the form.
        if (button != null) form[Name(button)] = "x";
        // The form's action is usually relative and is resolved against the current Url.
        var action = HtmlDecode(Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value);
        // Multipart is used for every post so the same request can also carry files.
        var content = new MultipartFormDataContent();
        foreach (var (key, value) in form) content.Add(new StringContent(value), key);
        foreach (var (key, file) in files ?? []) content.Add(new ByteArrayContent(file.Data), Name(key), file.Name);
        return Send(new HttpRequestMessage(HttpMethod.Post, new Uri(new Uri(Url), action)) { Content = content });
    }

    /// <summary>Calls a web method of an .asmx with JSON and returns the "d" of its answer.</summary>
    public System.Text.Json.JsonElement Call(string service, string method, object args)
    {
        // A null argument object is sent as "{}".
        var json = System.Text.Json.JsonSerializer.Serialize(args ?? new { });
        var response = client.PostAsync(Absolute($"/{service}/{method}"), new StringContent(json, System.Text.Encoding.UTF8, "application/json")).Result;
        var body = response.Content.ReadAsStringAsync().Result;
        // A failed call throws with the status and body instead of returning, so a test fails
        // where the call was made.
        if (!response.IsSuccessStatusCode) throw new HttpRequestException($"{method}: {(int)response.StatusCode} {body}");
        // Web methods called this way wrap their result in a "d" property.
        return System.Text.Json.JsonDocument.Parse(body).RootElement.GetProperty("d");
    }

    public Browser SignIn(string userName, string password)
    {
        Get("/Account/Login.aspx");
        return Post(new() { ["$UserName"] = userName, ["$Password"] = password }, "$LoginButton");
    }

    public Browser Register(string userName, string password)
    {
        Get("/Account/Register.aspx");
        return Post(new() { ["$UserName"] = userName, ["$Password"] = password, ["$ConfirmPassword"] = password, ["$Email"] = userName }, "StepNextButtonButton");
    }

    /// <summary>The full name of the form control whose name ends with the text.</summary>
    public string Name(string end)
    {
        foreach (Match match in Regex.Matches(Html, "name=\"([^\"]+)\""))
            if (HtmlDecode(match.Groups[1].Value).EndsWith(end)) return HtmlDecode(match.Groups[1].Value);
        throw new KeyNotFoundException($"no control named *{end} on {Url}");
    }

    /// <summary>
    /// Collects what a browser would post by default: inputs, selects and textareas.
    /// </summary>
    private Dictionary<string, string> Fields()
    {
        var form = new Dictionary<string, string>();
        foreach (Match input in Regex.Matches(Html, "<input[^>]*>"))
        {
            string Attr(string name) => input.Value is var tag && Regex.Match(tag, name + "=\"([^\"]*)\"") is { Success: true } m ? HtmlDecode(m.Groups[1].Value) : null;
            var type = Attr("type") ?? "text";
            // Inputs without a name, buttons and file inputs are skipped, as are unchecked
            // checkboxes and radios, which a browser does not send either.
            if (Attr("name") == null || type is "submit" or "button" or "image" or "file" || (type is "checkbox" or "radio" && !input.Value.Contains("checked"))) continue;
            // A checked checkbox without a value posts "on", as a browser does.
            form[Attr("name")] = Attr("value") ?? (type == "checkbox" ? "on" : "");
        }
        foreach (Match select in Regex.Matches(Html, "<select[^>]*name=\"([^\"]+)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
        {
            // The two alternatives cover "selected" before or after the value attribute, filling
            // group 1 or group 2.
            var option = Regex.Match(select.Groups[2].Value, "<option[^>]*selected[^>]*value=\"([^\"]*)\"|<option[^>]*value=\"([^\"]*)\"[^>]*selected");
            // With no selected option the first option with a value is taken, which is what a
            // browser shows.
            if (!option.Success) option = Regex.Match(select.Groups[2].Value, "<option[^>]*value=\"([^\"]*)\"");
            if (option.Success) form[HtmlDecode(select.Groups[1].Value)] = HtmlDecode(option.Groups[1].Success ? option.Groups[1].Value : option.Groups[2].Value);
        }
        foreach (Match area in Regex.Matches(Html, "<textarea[^>]*name=\"([^\"]+)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
            form[HtmlDecode(area.Groups[1].Value)] = HtmlDecode(area.Groups[2].Value);
        return form;
    }

    private Browser Send(HttpRequestMessage request)
    {
        Response = client.Send(request);
        // The response's request message holds the URI after any redirects.
        Url = Response.RequestMessage.RequestUri.ToString();
        Bytes = Response.Content.ReadAsByteArrayAsync().Result;
        // Always decoded as UTF-8, even for files; tests that download read Bytes instead.
        Html = System.Text.Encoding.UTF8.GetString(Bytes);
        // Only 5xx fails here; 4xx and redirects to error pages are left for the test to check.
        if ((int)Response.StatusCode >= 500) throw new HttpRequestException($"{Url}: {(int)Response.StatusCode} {Text}");
        return this;
    }

    /// <summary>
    /// Anything starting with "http" is used as given; everything else is put after the site's base
    /// URL.
    /// </summary>
    private string Absolute(string path) => path.StartsWith("http") ? path : site.Url + path;
}
