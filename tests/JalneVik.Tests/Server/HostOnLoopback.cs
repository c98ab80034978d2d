using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json;
using JalneVik.Core.Interfaces;
using JalneVik.Desktop.Services;
using JalneVik.Infrastructure;
using JalneVik.Server;
using JalneVik.Tests.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace JalneVik.Tests.Server;

/// <summary>
/// The embedded host on 127.0.0.1 on a free port, over a fresh database in a data folder of its
/// own.
/// </summary>
public sealed class HostOnLoopback : IAsyncLifetime
{
    public const string Key = "AB12CD34";

    public IServiceProvider Services { get; private set; } = null!;
    public int Port { get; private set; }

    public async Task InitializeAsync()
    {
        await FreshDatabase.CreateAsync();
        var services = new ServiceCollection().AddJalneVikInfrastructure();
        services.AddSingleton<IStringLocalizer, LocalizationService>();
        Services = services.BuildServiceProvider();

        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        await JalneVikServerHost.StartAsync(Services, Port, Key, "127.0.0.1");
    }

    public async Task DisposeAsync() => await JalneVikServerHost.StopAsync();

    /// <summary>A client that sends the network key, and the session token when one is given.</summary>
    public HttpClient Client(string? token = null, string? key = Key)
    {
        var http = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{Port}") };
        if (key is not null) http.DefaultRequestHeaders.Add("X-Api-Key", key);
        if (token is not null) http.DefaultRequestHeaders.Add("X-Session-Token", token);
        return http;
    }
}
