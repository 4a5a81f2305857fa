/*
 * Two kinds of post are possible, a button press or a list's change event, and both go to Url, the
 * address the last response came from. The form is built anew from Html each time, so tests must
 * Get or SignIn before their first Post. Html and Url change only in Load, after every request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

// Drives the started site as a browser does: one cookie jar, and each post sends the form as the page
// rendered it (hidden fields, chosen options, ticked boxes) with the test's changes.
public class Browser
{
    /// <summary>
    /// A single handler and cookie container for the whole Browser, so the session cookie set at
    /// sign-in goes with every later request.
    /// </summary>
    readonly HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() })
    {
        BaseAddress = new Uri(Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8080/")
    };

    public string Html { get; private set; }
    public Uri Url { get; private set; }

    /// <summary>
    /// Default.aspx sends a visitor with no session to the sign-in page, and the login post with
    /// employee code E1 comes back to Default.aspx, because the handler follows redirects.
    /// </summary>
    public static async Task<Browser> SignIn()
    {
        var browser = new Browser();
        await browser.Get("Default.aspx");
        await browser.Post("btnLogin", ("txtEmpCode", "E1"));
        return browser;
    }

    public async Task Get(string path) => await Load(await http.GetAsync(path));

    // Presses the button target, or fires the AutoPostBack of the list target.
    public async Task Post(string target, params (string Id, string Value)[] changes)
    {
        var form = new Dictionary<string, string>();
        foreach (Match input in Regex.Matches(Html, "<input ([^>]*)>"))
        {
            string type = Attribute(input.Value, "type");
            // && binds tighter than ||, so only checkboxes need the checked mark; a checked box
            // with no value attribute is sent as "on", as browsers send it.
            if (type == "hidden" || type == "text" || type == "checkbox" && input.Value.Contains("checked=\"checked\""))
                form[Attribute(input.Value, "name")] = Attribute(input.Value, "value") ?? "on";
        }
        // Every rendered list is sent with its selected option, or its first option when none is
        // marked.
        foreach (Match select in Regex.Matches(Html, "<select name=\"([^\"]+)\""))
            form[select.Groups[1].Value] = Selected(select.Groups[1].Value);
        foreach (var (id, value) in changes)
            form[Name(id)] = value;
        string name = Name(target);
        // A submit button's name must be in the form for WebForms to raise its click; any other
        // target goes in __EVENTTARGET, which raises the list's change event.
        if (Html.Contains("type=\"submit\" name=\"" + name + "\""))
            form[name] = "pressed";
        else
            form["__EVENTTARGET"] = name;
        await Load(await http.PostAsync(Url, new FormUrlEncodedContent(form)));
    }

    // The values of a list's options, in order.
    public string[] Options(string id) => OptionTags(id).Select(o => Attribute(o, "value")).ToArray();

    public string Selected(string id)
    {
        string[] options = OptionTags(id);
        // An empty list gives an IndexOutOfRangeException from options[0].
        return Attribute(options.FirstOrDefault(o => o.Contains("selected=\"selected\"")) ?? options[0], "value");
    }

    string[] OptionTags(string id)
    {
        string list = Regex.Match(Html, "<select name=\"" + Regex.Escape(Name(id)) + "\".*?</select>", RegexOptions.Singleline).Value;
        return Regex.Matches(list, "<option[^>]*>").Select(m => m.Value).ToArray();
    }

    /// <summary>
    /// Maps a control id to its rendered name, which may carry naming-container prefixes such as
    /// "ctl00$Main$ddlSemester"; it gives an empty string when no name ends in the id.
    /// </summary>
    string Name(string id) => Regex.Match(Html, "name=\"((?:\\w+\\$)*" + Regex.Escape(id) + ")\"").Groups[1].Value;

    static string Attribute(string tag, string name)
    {
        Match m = Regex.Match(tag, "\\b" + name + "=\"([^\"]*)\"");
        return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
    }

    async Task Load(HttpResponseMessage response)
    {
        Html = await response.Content.ReadAsStringAsync();
        // This is the final address after any redirect, so Post goes back to the page that was
        // actually shown.
        Url = response.RequestMessage.RequestUri;
    }
}
