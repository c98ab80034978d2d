using JalneVik.Core.Interfaces;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.Services.Http;
using JalneVik.Server;
using JalneVik.Tests.Server;

namespace JalneVik.Tests.Clients;

/// <summary>
/// A host on 127.0.0.1 on a free port, over a fresh database in a data folder of its own, and a
/// terminal's services built as the Client role builds them, pointed at that host.
/// </summary>
public sealed class HostFixture : IAsyncLifetime
{
    public const string ApiKey = "C0FFEE12";
    public const string AdminPassword = "Admin-1234";

    public int Port { get; private set; }
    public string HostAddress => $"127.0.0.1:{Port}";
    public IServiceProvider HostServices { get; private set; } = null!;

    public async Task InitializeAsync()
    {
        // The services as the program registers them (the Application tests' container), with
        // the notifier a Host registers.
        var services = await ApplicationContainer.CreateServicesAsync();
        services.AddSingleton<INetworkChangeNotifier, NetworkChangeNotifier>();
        HostServices = services.BuildServiceProvider();

        Port = await HostOnLoopback.StartAsync(HostServices, ApiKey);
    }

    public Task DisposeAsync() => JalneVikServerHost.StopAsync();

    /// <summary>A terminal's container: its own session, the *ServiceHttp clients against the host.</summary>
    public IServiceProvider Terminal(string apiKey = ApiKey)
    {
        var services = new ServiceCollection();
        services.AddSingleton<IStringLocalizer, LocalizationService>();
        services.AddServiceHttpClients(new NetworkConfig { Role = MachineRole.Client, HostAddress = HostAddress, ApiKey = apiKey });
        return services.BuildServiceProvider();
    }

    /// <summary>A terminal signed in as the first admin (created through the terminal when there is none).</summary>
    public async Task<IServiceProvider> SignedInTerminalAsync()
    {
        var terminal = Terminal();
        var auth = terminal.GetRequiredService<IAuthService>();
        var admin = await auth.HasAnyUserAsync()
            ? (await auth.GetActiveUsersAsync()).First(u => u.IsAdmin)
            : await auth.CreateUserAsync(AdminPassword, "Admin", isAdmin: true);
        Assert.NotNull(await auth.LoginAsync(admin.Id, AdminPassword));
        return terminal;
    }
}
