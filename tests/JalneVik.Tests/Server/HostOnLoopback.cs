using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json;
using JalneVik.Desktop.Services;
using JalneVik.Infrastructure;
using JalneVik.Server;

namespace JalneVik.Tests.Server;

/// <summary>
/// The embedded host on 127.0.0.1 on a free port, over the program's services on a fresh database
/// in a data folder of its own, with the first user (an admin) created and signed in.
/// </summary>
public sealed class HostOnLoopback : IAsyncLifetime
{
    public const string Key = "AB12CD34";
    public const string AdminPassword = "Admin1234";

    public IServiceProvider Services { get; private set; } = null!;
    public int Port { get; private set; }
    public int AdminId { get; private set; }
    public string AdminToken { get; private set; } = "";

    public async Task InitializeAsync()
    {
        // Scopes are validated, so a scoped service resolved outside a request's scope fails.
        Services = (await ApplicationContainer.CreateServicesAsync())
            .BuildServiceProvider(new ServiceProviderOptions { ValidateScopes = true });

        Port = await StartAsync(Services, Key);

        using var http = Client();
        var created = await http.PostAsJsonAsync("/api/auth/create-user",
            new { Password = AdminPassword, FullName = "Owner", JobTitle = (string?)null, IsAdmin = true, Permissions = (object?)null });
        Assert.True(created.IsSuccessStatusCode, await created.Content.ReadAsStringAsync());
        AdminId = (await created.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("id").GetInt32();
        AdminToken = await LoginAsync(AdminId, AdminPassword);
    }

    public async Task DisposeAsync() => await JalneVikServerHost.StopAsync();

    /// <summary>Starts the host over the services on a free port of 127.0.0.1 and gives the port.</summary>
    internal static async Task<int> StartAsync(IServiceProvider services, string key)
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        await JalneVikServerHost.StartAsync(services, port, key, "127.0.0.1");
        return port;
    }

    /// <summary>A client that sends the network key, and the session token when one is given.</summary>
    public HttpClient Client(string? token = null, string? key = Key)
    {
        var http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{Port}") };
        if (key is not null) http.DefaultRequestHeaders.Add("X-Api-Key", key);
        if (token is not null) http.DefaultRequestHeaders.Add("X-Session-Token", token);
        return http;
    }

    public async Task<string> LoginAsync(int userId, string password)
    {
        using var http = Client();
        var login = await http.PostAsJsonAsync("/api/auth/login", new { UserId = userId, Password = password });
        Assert.True(login.IsSuccessStatusCode, await login.Content.ReadAsStringAsync());
        return login.Headers.GetValues("X-Session-Token").Single();
    }
}
