// Stand-in for the macro portal's sign-in and subscription service, not the real server: accounts
// live in memory and every one starts unpaid. Only a test's own in-process call can change that.
using System.Net;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace RLMacroStudio.Stubs;

public class Portal
{
    class Account { public string Password = ""; public int DaysLeft; public string? Device; }
    readonly Dictionary<string, Account> accounts = new();
    readonly Dictionary<string, (string Email, string Device)> tokens = new();
    readonly HttpListener listener = new();
    public Version MinVersion { get; set; } = new(0, 0);

    /// <param name="logins">"email:password" each.</param>
    public Portal(IEnumerable<string> logins)
    {
        foreach (var l in logins) { var p = l.Split(':', 2); accounts[p[0]] = new Account { Password = p[1] }; }
    }

    public void SetDaysLeft(string email, int days) => accounts[email].DaysLeft = days;
    public void Start(string prefix) { listener.Prefixes.Add(prefix); listener.Start(); _ = Serve(); }
    public void Stop() => listener.Close();

    public static async Task Main(string[] args)
    {
        new Portal(args).Start("http://localhost:5080/");
        Console.WriteLine("Stand-in portal on http://localhost:5080/");
        await Task.Delay(-1);
    }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            var ctx = await listener.GetContextAsync();
            var (status, body) = Answer(ctx.Request.Url!.AbsolutePath, JsonNode.Parse(ctx.Request.InputStream));
            ctx.Response.StatusCode = status;
            await JsonSerializer.SerializeAsync(ctx.Response.OutputStream, body);
            ctx.Response.Close();
        }
    }

    (int, object) Answer(string path, JsonNode? q)
    {
        string Get(string key) => (string?)q?[key] ?? "";
        if (!Version.TryParse(Get("version"), out var v) || v < MinVersion) return Error(426, "update_required", "A new version is required.");
        string token = Get("token");
        Account? a;
        if (path == "/api/login")
        {
            if (!accounts.TryGetValue(Get("email"), out a) || a.Password != Get("password")) return Error(401, "bad_login", "Wrong email or password.");
            token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
            tokens[token] = (Get("email"), a.Device = Get("device"));
        }
        else if (path != "/api/heartbeat") return Error(404, "not_found", "No such route.");
        else if (!tokens.TryGetValue(token, out var t)) return Error(401, "signed_out", "Please log in again.");
        else if ((a = accounts[t.Email]).Device != t.Device) return Error(401, "device_unlinked", "This device was unlinked from your account.");
        return (200, new { token, email = tokens[token].Email, active = a.DaysLeft > 0, daysLeft = a.DaysLeft, deviceBound = true });
    }

    static (int, object) Error(int status, string code, string message) => (status, new { code, message });
}
