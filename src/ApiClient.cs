using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace RLMacroStudio;

/// <summary>
/// The signed-in account, filled from the server's last answer.
/// </summary>
public static class Session
{
    public static string? Token, Email;
    public static bool Active, DeviceBound;
    public static int DaysLeft;
}

public class ApiException(string code, string message, int status) : Exception(message)
{
    public string Code => code;
    public bool UpdateRequired => code == "update_required";
    public bool SignedOut => status == 401;
}

public static class ApiClient
{
    static readonly HttpClient http = new();
    static readonly string device = Environment.MachineName, version = typeof(ApiClient).Assembly.GetName().Version!.ToString();
    // Read on each call, so that MACRO_PORTAL_URL can point at a local stand-in.
    static Uri Base => new(Environment.GetEnvironmentVariable("MACRO_PORTAL_URL") ?? "https://macro-portal.example/");

    public static Task LoginAsync(string email, string password) => Post("api/login", new { email, password, device, version });

    /// <summary>
    /// Returns Session.Active, so a remembered token passes only the check that a manual login does.
    /// </summary>
    public static async Task<bool> HeartbeatAsync()
    {
        await Post("api/heartbeat", new { token = Session.Token, device, version });
        return Session.Active;
    }

    static async Task Post(string path, object body)
    {
        using var res = await http.PostAsJsonAsync(new Uri(Base, path), body);
        var a = (await res.Content.ReadFromJsonAsync<Answer>())!;
        if (!res.IsSuccessStatusCode) throw new ApiException(a.Code ?? "", a.Message ?? "", (int)res.StatusCode);
        Session.Token = a.Token; Session.Email = a.Email; Session.Active = a.Active; Session.DaysLeft = a.DaysLeft; Session.DeviceBound = a.DeviceBound;
    }

    record Answer(string? Token, string? Email, bool Active, int DaysLeft, bool DeviceBound, string? Code, string? Message);
}
