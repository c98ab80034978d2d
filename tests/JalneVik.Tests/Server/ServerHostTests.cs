/*
 * Exercises the running host end to end over HTTP, SignalR and UDP on loopback, using the
 * fixture's port, network key and admin session. Each request goes through the fixture's Client,
 * which adds the X-Api-Key header and, when given, the X-Session-Token. The tests check the status
 * code and, for refusals, the "error" code in the JSON body. Tests in one class share a single
 * host and database, so the users, settings and notes one test creates stay visible to the others.
 */
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using JalneVik.Infrastructure.Data;
using JalneVik.Server;
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.SignalR.Client;

namespace JalneVik.Tests.Server;

/// <summary>
/// Both classes sit in one xUnit collection, so their tests never run in parallel; each class still
/// gets its own HostOnLoopback through IClassFixture.
/// </summary>
[Collection(DataFolderCollection.Name)]
public class ServerHostTests(HostOnLoopback host) : IClassFixture<HostOnLoopback>
{
    [Fact]
    public async Task Health_answers_without_a_key()
    {
        // With key set to null no X-Api-Key header is sent, and /health still answers.
        using var http = host.Client(key: null);
        var health = await http.GetFromJsonAsync<JsonElement>("/health");
        Assert.Equal("ok", health.GetProperty("status").GetString());
    }

    [Fact]
    public async Task A_wrong_key_is_refused()
    {
        // This key has the real key's length but not its value, and it is refused with 401.
        using var http = host.Client(key: "WRONG000");
        var reply = await http.GetAsync("/api/categories");
        Assert.Equal(HttpStatusCode.Unauthorized, reply.StatusCode);
    }

    [Fact]
    public async Task A_call_without_a_session_is_refused_with_the_codes_message()
    {
        // This request has the right key but no session token, so the refusal is a 403 with
        // "Network_SignInAgain" rather than the 401 a wrong key gets.
        using var http = host.Client();
        var reply = await http.GetAsync("/api/categories");
        Assert.Equal(HttpStatusCode.Forbidden, reply.StatusCode);
        Assert.Equal("Network_SignInAgain", (await reply.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("error").GetString());
    }

    [Fact]
    public async Task Login_with_a_wrong_password_gives_no_session()
    {
        using var http = host.Client();
        var login = await http.PostAsJsonAsync("/api/auth/login", new { UserId = host.AdminId, Password = "not-it" });
        // A wrong password is answered with 404, not 401 or 403, and the reply carries no session
        // header.
        Assert.Equal(HttpStatusCode.NotFound, login.StatusCode);
        Assert.False(login.Headers.Contains("X-Session-Token"));
    }

    [Fact]
    public async Task A_money_write_from_a_till_without_the_ledger_header_is_asked_to_update()
    {
        // The admin has every right, so the 426 reply comes from the missing ledger header and not
        // from permissions.
        using var http = host.Client(host.AdminToken);
        var reply = await http.PostAsync("/api/invoices/reserve-order-number", null);
        Assert.Equal(HttpStatusCode.UpgradeRequired, reply.StatusCode);
    }

    [Fact]
    public async Task A_user_without_the_right_is_refused_a_write_the_route_rules_close()
    {
        using var admin = host.Client(host.AdminToken);
        // The clerk is not an admin and gets null permissions, so it holds no right to write item
        // notes.
        var clerk = await admin.PostAsJsonAsync("/api/auth/create-user",
            new { Password = "Clerk1234", FullName = "Clerk", JobTitle = (string?)null, IsAdmin = false, Permissions = (object?)null });
        Assert.True(clerk.IsSuccessStatusCode, await clerk.Content.ReadAsStringAsync());
        var token = await host.LoginAsync((await clerk.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("id").GetInt32(), "Clerk1234");

        using var http = host.Client(token);
        var reply = await http.PostAsJsonAsync("/api/item-notes", new { Text = "Spicy" });
        // The same write succeeds for the admin in the item-note test below, so this 403 comes
        // from the clerk's rights alone.
        Assert.Equal(HttpStatusCode.Forbidden, reply.StatusCode);
        Assert.Equal("Permission_Denied", (await reply.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("error").GetString());
    }

    [Fact]
    public async Task A_cashier_reads_a_movement_of_his_own_shift_but_not_one_of_another_users_shift()
    {
        using var admin = host.Client(host.AdminToken);
        (await admin.PostAsJsonAsync("/api/settings", new { Key = "CashDrawer.IsEnabled", Value = "true" })).EnsureSuccessStatusCode();
        var created = await admin.PostAsJsonAsync("/api/auth/create-user",
            new { Password = "Till1234", FullName = "Till", JobTitle = (string?)null, IsAdmin = false,
                  Permissions = new Dictionary<string, bool> { ["CashDrawer.Access"] = true, ["Pos.ManualTransaction"] = true } });
        var cashierId = (await created.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("id").GetInt32();
        using var cashier = host.Client(await host.LoginAsync(cashierId, "Till1234"));

        // Opens a drawer session with 50 for the given user, then records one manual cash-in of
        // 10. The reply to the recording is not read, so the movement's id is taken from the
        // database. SingleAsync fails the test unless that session holds exactly one transaction.
        async Task<int> CashInAsync(HttpClient http, int userId)
        {
            var opened = await http.PostAsJsonAsync("/api/cash-drawer/start-session", new { OpeningBalance = 50m, UserId = userId, Notes = (string?)null });
            var sessionId = (await opened.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("id").GetInt32();
            (await http.PostAsJsonAsync("/api/cash-drawer/record-transaction",
                new { SessionId = sessionId, Amount = 10m, Type = CashDrawerTransactionType.ManualIn, Reason = "Change" })).EnsureSuccessStatusCode();
            // The context comes from the fixture's service provider and is disposed when the local
            // function returns.
            await using var db = await host.Services.GetRequiredService<IDbContextFactory<JalneVikDbContext>>().CreateDbContextAsync();
            return await db.CashDrawerTransactions.Where(t => t.CashDrawerSessionId == sessionId).Select(t => t.Id).SingleAsync();
        }
        var adminsMovement = await CashInAsync(admin, host.AdminId);
        var ownMovement = await CashInAsync(cashier, cashierId);

        // The cashier may read a movement from his own session but gets 403 for the admin's, even
        // though he holds CashDrawer.Access.
        Assert.Equal(HttpStatusCode.OK, (await cashier.GetAsync($"/api/cash-drawer/transaction-details/{ownMovement}?type=CashDrawerTransaction")).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await cashier.GetAsync($"/api/cash-drawer/transaction-details/{adminsMovement}?type=CashDrawerTransaction")).StatusCode);
    }

    /// <summary>One call per route group whose services the container registers, as the admin.</summary>
    [Theory]
    [InlineData("/api/network/status")]
    [InlineData("/api/auth/all-users")]
    [InlineData("/api/item-notes?includeInactive=false")]
    [InlineData("/api/quick-buttons")]
    [InlineData("/api/audit?page=1&pageSize=20&ascending=false")]
    [InlineData("/api/audit")]
    public async Task Each_route_group_answers_a_read(string path)
    {
        using var http = host.Client(host.AdminToken);
        var reply = await http.GetAsync(path);
        // The failure message carries the path, the numeric status and the body, so a failing case
        // shows which route group broke.
        Assert.True(reply.IsSuccessStatusCode, $"{path}: {(int)reply.StatusCode} {await reply.Content.ReadAsStringAsync()}");
    }

    [Fact]
    public async Task An_item_note_written_through_the_host_is_read_back()
    {
        using var http = host.Client(host.AdminToken);
        var created = await http.PostAsJsonAsync("/api/item-notes", new { Text = "No onions" });
        Assert.True(created.IsSuccessStatusCode, await created.Content.ReadAsStringAsync());
        // With includeInactive=true every note is listed, and the JSON property is named "text" in
        // camelCase.
        var notes = await http.GetFromJsonAsync<JsonElement>("/api/item-notes?includeInactive=true");
        Assert.Contains(notes.EnumerateArray(), n => n.GetProperty("text").GetString() == "No onions");
    }

    [Fact]
    public async Task A_setting_that_stays_on_each_device_is_refused_by_the_host()
    {
        using var http = host.Client(host.AdminToken);
        // The trailing slash on the path is deliberate; the host still refuses a device-only key
        // with "NetErr_DeviceSetting".
        var reply = await http.PostAsJsonAsync("/api/settings/", new { Key = "App_Language", Value = "fr" });
        Assert.Equal(HttpStatusCode.Forbidden, reply.StatusCode);
        Assert.Equal("NetErr_DeviceSetting", (await reply.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("error").GetString());
    }

    [Fact]
    public async Task A_setting_change_reaches_a_till_connected_to_the_hub_with_the_key()
    {
        await using var hub = new HubConnectionBuilder()
            .WithUrl($"http://127.0.0.1:{host.Port}/hub/network", o => o.Headers["X-Api-Key"] = HostOnLoopback.Key)
            .Build();
        var received = new TaskCompletionSource<(string, string)>();
        // TrySetResult keeps a second SettingChanged message from throwing once the first has
        // completed the task.
        hub.On<string, string>("SettingChanged", (key, value) => received.TrySetResult((key, value)));
        await hub.StartAsync();

        // The notifier is newly constructed rather than taken from the fixture's services, and the
        // message still reaches the connected hub client.
        await new NetworkChangeNotifier().NotifySettingChangedAsync("App_Language", "fr");
        // WaitAsync fails the test with a timeout after five seconds instead of hanging.
        Assert.Equal(("App_Language", "fr"), await received.Task.WaitAsync(TimeSpan.FromSeconds(5)));
    }

    [Fact]
    public async Task Discovery_answers_a_probe_on_the_listen_address_with_a_name_and_http_port()
    {
        // The responder is given the host's HTTP port and the loopback address it answers on.
        NetworkDiscoveryResponder.Start(host.Port, "127.0.0.1");
        // Port 0 binds the client to a free local port on loopback, where the reply arrives.
        using var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        var probe = Encoding.UTF8.GetBytes("JALNEVIK_DISCOVER_V1");
        await udp.SendAsync(probe, probe.Length, new IPEndPoint(IPAddress.Loopback, NetworkDiscoveryResponder.DiscoveryPort));
        var reply = await udp.ReceiveAsync().WaitAsync(TimeSpan.FromSeconds(5));
        // Another test run on this machine may hold the discovery port and answer with its own port.
        var answer = JsonDocument.Parse(reply.Buffer).RootElement;
        // The name in the answer is checked against this machine's name.
        Assert.Equal(Environment.MachineName, answer.GetProperty("Name").GetString());
        Assert.True(answer.GetProperty("HttpPort").GetInt32() > 0);
    }
}

/// <summary>Its own host: the address it blocks stays blocked for this host's life.</summary>
[Collection(DataFolderCollection.Name)]
public class ServerKeyLimitTests(HostOnLoopback host) : IClassFixture<HostOnLoopback>
{
    [Fact]
    public async Task An_address_that_keeps_sending_wrong_keys_is_blocked_even_with_the_right_key()
    {
        using var wrong = host.Client(key: "WRONG000");
        // Each of the ten wrong-key calls still gets a plain 401 before the block shows.
        for (var i = 0; i < 10; i++)
            Assert.Equal(HttpStatusCode.Unauthorized, (await wrong.GetAsync("/api/network/status")).StatusCode);

        using var right = host.Client(host.AdminToken);
        var reply = await right.GetAsync("/api/network/status");
        // From the same address, the right key and a valid admin session now get 429 with
        // "Network_TooManyWrongKeys".
        Assert.Equal(HttpStatusCode.TooManyRequests, reply.StatusCode);
        Assert.Equal("Network_TooManyWrongKeys", (await reply.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("error").GetString());
    }
}
