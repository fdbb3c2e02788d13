/*
 * Drives ApiClient login and heartbeat calls against an in-process Portal on a free loopback port.
 * The tests check what lands in the static Session and which ApiException fields each portal error
 * sets. Each test instance starts its own Portal in the constructor and closes it in Dispose.
 */
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using RLMacroStudio;
using RLMacroStudio.Stubs;
using Xunit;

// Through ApiClient against the stand-in portal, on a free loopback port.
public class ApiTests : IDisposable
{
    const string Alice = "alice@example.com";
    readonly Portal portal = new([Alice + ":secret"]);
    readonly string url;

    public ApiTests()
    {
        // Binding to port 0 lets the OS pick a free port, and stopping the listener at once leaves
        // that port for the Portal's HttpListener.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start(); url = $"http://localhost:{((IPEndPoint)l.LocalEndpoint).Port}/"; l.Stop();
        portal.Start(url);
        Environment.SetEnvironmentVariable("MACRO_PORTAL_URL", url);
    }

    public void Dispose() => portal.Stop();

    [Fact]
    public async Task LoginAppliesTheSubscription()
    {
        await ApiClient.LoginAsync(Alice, "secret");
        Assert.NotNull(Session.Token); Assert.Equal(Alice, Session.Email);
        // A new account has DaysLeft 0, so the portal answers active false and the heartbeat gives
        // false.
        Assert.False(Session.Active); Assert.Equal(0, Session.DaysLeft);
        Assert.False(await ApiClient.HeartbeatAsync());
        portal.SetDaysLeft(Alice, 30);
        // Logging in again is what picks up the 30 days set directly on the portal.
        await ApiClient.LoginAsync(Alice, "secret");
        Assert.True(Session.Active); Assert.Equal(30, Session.DaysLeft);
        Assert.True(await ApiClient.HeartbeatAsync()); Assert.True(Session.DeviceBound);
    }

    [Fact]
    public async Task ErrorPaths()
    {
        var ex = await Assert.ThrowsAsync<ApiException>(() => ApiClient.LoginAsync(Alice, "wrong"));
        Assert.Equal("Wrong email or password.", ex.Message);

        await ApiClient.LoginAsync(Alice, "secret");
        // A second login from device other-pc overwrites the account's Device, so the token
        // ApiClient still holds no longer matches it and the heartbeat is refused with
        // device_unlinked.
        var other = await new HttpClient().PostAsJsonAsync(url + "api/login", new { email = Alice, password = "secret", device = "other-pc", version = "1.0" });
        other.EnsureSuccessStatusCode();
        ex = await Assert.ThrowsAsync<ApiException>(ApiClient.HeartbeatAsync);
        Assert.True(ex.SignedOut); Assert.Equal("device_unlinked", ex.Code);

        Session.Token = "unknown";
        ex = await Assert.ThrowsAsync<ApiException>(ApiClient.HeartbeatAsync);
        Assert.True(ex.SignedOut); Assert.Equal("signed_out", ex.Code);

        // Any client version below 99.0 is now answered with status 426.
        portal.MinVersion = new Version(99, 0);
        ex = await Assert.ThrowsAsync<ApiException>(() => ApiClient.LoginAsync(Alice, "secret"));
        Assert.True(ex.UpdateRequired);

        portal.Stop();
        // With the listener closed, the call must still fail, but not with an ApiException.
        var offline = await Record.ExceptionAsync(() => ApiClient.LoginAsync(Alice, "secret"));
        Assert.False(offline is null or ApiException);
    }
}
