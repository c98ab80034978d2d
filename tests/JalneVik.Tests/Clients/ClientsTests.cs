/*
 * Tests a terminal's HTTP and hub clients against a host started once per class by HostFixture,
 * where each test builds its own terminal container from that fixture. The tests cover the
 * connection check with right and wrong keys, refusals for a wrong key, no session, an unknown
 * token and a missing permission, and round trips of catalog, floor, preference and audit data.
 * Tests also cover a full desktop start as a Client with no local database, preference
 * notifications over the hub, restarting a closed hub connection, and discovery on loopback.
 * Several tests read and reset private static fields by reflection, so they depend on those field
 * names.
 */
using System.Reflection;
using CommunityToolkit.Mvvm.Messaging;
using JalneVik.Core.Constants;
using JalneVik.Desktop;
using JalneVik.Desktop.Messages;
using JalneVik.Desktop.ViewModels;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.Services.Http;
using JalneVik.Server;
using Microsoft.AspNetCore.SignalR.Client;

namespace JalneVik.Tests.Clients;

/// <summary>
/// The terminal's side against a running host: the connection test, the clients' headers and
/// error reading, the hub's notifications and discovery.
/// </summary>
[Collection(DataFolderCollection.Name)]
public class ClientsTests(HostFixture host) : IClassFixture<HostFixture>
{
    [Fact]
    public async Task The_connection_test_passes_with_the_key_and_reports_a_wrong_one()
    {
        // The wrong key is tried first and the right one right after, so the test also shows that
        // one failed try does not stop the right key from passing.
        Assert.Equal(HostConnectionTestResult.WrongKey,
            await NetworkConfigService.TestHostConnectionAsync(host.HostAddress, "BADBAD00"));
        Assert.Equal(HostConnectionTestResult.Success,
            await NetworkConfigService.TestHostConnectionAsync(host.HostAddress, HostFixture.ApiKey));
    }

    [Fact]
    public async Task A_terminal_with_a_wrong_key_is_refused()
    {
        var categories = host.Terminal("BADBAD00").GetRequiredService<ICategoryService>();

        var refused = await Assert.ThrowsAsync<ServerBusinessException>(() => categories.CreateAsync(new() { Name = "Tea" }));
        // The client surfaces the HTTP status of the refusal in the exception text, so only the
        // status code is matched here.
        Assert.Contains("401", refused.Message);
        // The right key clears the address's count of wrong ones.
        Assert.Equal(HostConnectionTestResult.Success,
            await NetworkConfigService.TestHostConnectionAsync(host.HostAddress, HostFixture.ApiKey));
    }

    [Fact]
    public async Task Without_a_session_the_host_refuses_with_its_error_text()
    {
        var categories = host.Terminal().GetRequiredService<ICategoryService>();

        var refused = await Assert.ThrowsAsync<ServerBusinessException>(() => categories.CreateAsync(new() { Name = "Tea" }));

        // Compared with the host's own localized text, so the client passes the host's error
        // message through unchanged rather than writing its own.
        Assert.Equal(host.HostServices.GetRequiredService<JalneVik.Core.Interfaces.IStringLocalizer>().Get("Network_SignInAgain"),
            refused.Message);
    }

    [Fact]
    public async Task A_till_whose_session_the_host_no_longer_knows_is_told_to_sign_in_again_on_a_scan()
    {
        var till = host.Terminal();
        // As after the host restarted: the till still sends the token of its earlier sign-in.
        till.GetRequiredService<IUserSession>().SessionToken = "stale-token";

        var refused = await Assert.ThrowsAsync<ServerBusinessException>(
            () => till.GetRequiredService<IProductService>().GetByBarcodeAsync("6130000000001"));

        Assert.Equal(host.HostServices.GetRequiredService<JalneVik.Core.Interfaces.IStringLocalizer>().Get("Network_SignInAgain"),
            refused.Message);
    }

    [Fact]
    public async Task Signing_in_gives_the_terminal_a_session_the_host_accepts()
    {
        var terminal = await host.SignedInTerminalAsync();

        Assert.False(string.IsNullOrEmpty(terminal.GetRequiredService<IUserSession>().SessionToken));
        // Listing users goes out with the new token, so getting the admin back shows the host
        // accepted that session.
        Assert.Contains(await terminal.GetRequiredService<IAuthService>().GetAllUsersAsync(), u => u.IsAdmin);
    }

    [Fact]
    public async Task A_user_without_the_permission_is_refused_through_the_client()
    {
        var admin = await host.SignedInTerminalAsync();
        // The random six-character suffix gives each run a new user name on the shared database,
        // and the clerk is created without admin rights.
        var clerk = await admin.GetRequiredService<IAuthService>().CreateUserAsync("Clerk-1234", "Clerk " + Guid.NewGuid().ToString("N")[..6]);
        var till = host.Terminal();
        // The clerk signs in on a separate terminal, so the refusal below comes from the clerk's
        // session and not the admin's.
        Assert.NotNull(await till.GetRequiredService<IAuthService>().LoginAsync(clerk.Id, "Clerk-1234"));

        var refused = await Assert.ThrowsAsync<ServerBusinessException>(
            () => till.GetRequiredService<ICategoryService>().CreateAsync(new() { Name = "Tea" }));

        Assert.Equal(host.HostServices.GetRequiredService<JalneVik.Core.Interfaces.IStringLocalizer>().Get("Permission_Denied"),
            refused.Message);
    }

    [Fact]
    public async Task Categories_and_brands_are_created_and_read_on_the_host()
    {
        var terminal = await host.SignedInTerminalAsync();
        var categories = terminal.GetRequiredService<ICategoryService>();
        var catalog = terminal.GetRequiredService<IClothingCatalogService>();

        // The path is split on the slash and the returned category is the leaf, which is why its
        // name reads back as "Hot".
        var hot = await categories.GetOrCreateByPathAsync("Drinks/Hot");
        var brand = await catalog.SaveBrandAsync(new Brand { Name = "Nile" });

        Assert.Equal("Hot", (await categories.GetByIdAsync(hot.Id))!.Name);
        Assert.Contains(await catalog.GetBrandsAsync(), b => b.Id == brand.Id);
    }

    [Fact]
    public async Task Floors_tables_stations_and_item_notes_are_kept_on_the_host()
    {
        var terminal = await host.SignedInTerminalAsync();
        var floors = terminal.GetRequiredService<IFloorService>();

        var floor = await floors.SaveFloorAsync(new Floor { Name = "Terrace" });
        // The count check below expects this call to leave exactly three tables on the new floor.
        await floors.AddTablesAsync(floor.Id, 1, 3);
        await terminal.GetRequiredService<IStationService>().CreateAsync(new Station { Name = "Kitchen" });
        await terminal.GetRequiredService<IItemNoteService>().CreateAsync(new ItemNote { Text = "No sugar" });

        Assert.Equal(3, (await floors.GetAllAsync()).Single(f => f.Id == floor.Id).Tables.Count);
        Assert.Contains(await terminal.GetRequiredService<IStationService>().GetAllAsync(), s => s.Name == "Kitchen");
        Assert.Contains(await terminal.GetRequiredService<IItemNoteService>().GetAllAsync(), n => n.Text == "No sugar");
    }

    [Fact]
    public async Task Preferences_audit_entries_and_diagnostics_reach_the_host()
    {
        var terminal = await host.SignedInTerminalAsync();
        var preferences = terminal.GetRequiredService<IUserPreferencesService>();
        var audit = terminal.GetRequiredService<IAuditService>();

        await preferences.SetPreferenceAsync("Pos_GridColumns", "6");
        await audit.LogAsync(AuditActionType.Update, "Terminal", "1", "From a till");
        await terminal.GetRequiredService<IPosDiagnosticService>().LogAsync(new PosDiagnosticLog { Action = "Add", ProductName = "Tea" });

        // The value was saved as the string "6" and is read back typed through the default
        // argument, so a number is expected here.
        Assert.Equal(6, await preferences.GetPreferenceAsync("Pos_GridColumns", 0));
        Assert.Contains(await audit.GetAuditLogsAsync(), l => l.EntityName == "Terminal");
    }

    [Fact]
    public async Task A_terminal_starts_without_a_database_and_its_user_logs_in_against_the_host()
    {
        // Makes sure the host has an admin with AdminPassword, created on a first run, so the
        // login screen below has one to pick.
        await host.SignedInTerminalAsync();
        // The terminal's own data folder (the host's database stays where the host opened it).
        var hostFolder = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        // Pointing the variable at a new temporary folder gives the terminal an empty data folder,
        // and the finally block puts the host's value back.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("jv-terminal-").FullName);
        var config = new NetworkConfigService();
        config.Save(new NetworkConfig { Role = MachineRole.Client, HostAddress = host.HostAddress, ApiKey = HostFixture.ApiKey });
        try
        {
            // The container is built only after the Client configuration is saved, so the shell
            // starts as a terminal of this host.
            var shell = App.BuildServices().GetRequiredService<MainWindowViewModel>();

            await shell.StartAsync();
            var login = Assert.IsType<LoginViewModel>(shell.CurrentView);
            login.SelectedUser = login.Users.First(u => u.IsAdmin);
            login.Password = HostFixture.AdminPassword;
            var loggedIn = new TaskCompletionSource();
            // Subscribed before the command runs so a change raised during it is not missed, and
            // TrySetResult ignores any later raises.
            shell.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(shell.IsLoggedIn)) loggedIn.TrySetResult(); };
            await login.LoginCommand.ExecuteAsync(null);

            Assert.Empty(login.ErrorMessage);
            // The ten-second limit makes a missing notification fail the test instead of hanging
            // it.
            await loggedIn.Task.WaitAsync(TimeSpan.FromSeconds(10));
            Assert.Equal("Admin", shell.CurrentUserName);
            // The login worked with no database file at the path the desktop app uses.
            Assert.False(File.Exists(DatabaseWorkspace.DatabasePath));
        }
        finally
        {
            // Overwrites the saved Client configuration with a default one before the variable is
            // restored.
            config.Save(new NetworkConfig());
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", hostFolder);
        }
    }

    [Fact]
    public async Task A_preference_saved_through_one_terminal_reaches_the_terminals_over_the_hub()
    {
        var received = new TaskCompletionSource<UserPreferenceChangedMessage>();
        var recipient = new object();
        // Filtering on the "Theme" key ignores notifications for other preferences that other
        // tests may trigger.
        WeakReferenceMessenger.Default.Register<UserPreferenceChangedMessage>(recipient, (_, m) => { if (m.Key == "Theme") received.TrySetResult(m); });
        // The hub client connects before the preference is saved, so the host's notification has a
        // receiver.
        await NetworkHubClientService.StartAsync("127.0.0.1", host.Port, HostFixture.ApiKey);
        var terminal = await host.SignedInTerminalAsync();

        await terminal.GetRequiredService<IUserPreferencesService>().SetPreferenceAsync("Theme", "Dark");

        var message = await received.Task.WaitAsync(TimeSpan.FromSeconds(10));
        // The two expected fields are compared as one tuple, so one assert checks both the user
        // and the value.
        Assert.Equal((terminal.GetRequiredService<IUserSession>().CurrentUser!.Id, "Dark"), (message.UserId, message.Value));
        WeakReferenceMessenger.Default.UnregisterAll(recipient);
    }

    [Fact]
    public async Task A_hub_connection_that_closed_for_good_starts_again()
    {
        await NetworkHubClientService.StartAsync("127.0.0.1", host.Port, HostFixture.ApiKey);
        // The private static field is read by name, so renaming it breaks this test at the
        // null-forgiving dereference.
        var hub = typeof(NetworkHubClientService).GetField("_connection", BindingFlags.NonPublic | BindingFlags.Static)!;
        var closed = (HubConnection)hub.GetValue(null)!;
        // Closed as when the automatic reconnect gives up.
        await closed.StopAsync();
        // Polls up to 100 times at 50 ms, about five seconds in all, until the field reads null,
        // then moves on either way.
        for (var i = 0; i < 100 && hub.GetValue(null) is not null; i++) await Task.Delay(50);

        await NetworkHubClientService.StartAsync("127.0.0.1", host.Port, HostFixture.ApiKey);

        var started = Assert.IsType<HubConnection>(hub.GetValue(null));
        Assert.NotSame(closed, started);
        // A new connection object that is Connected shows StartAsync built a fresh one rather than
        // reusing the stopped one.
        Assert.Equal(HubConnectionState.Connected, started.State);
    }

    [Fact]
    public async Task Discovery_finds_the_host_on_the_address_of_its_setting()
    {
        // The environment setting limits discovery to loopback, matching the address the responder
        // listens on.
        Environment.SetEnvironmentVariable(NetworkDiscoveryService.AddressesSetting, "127.0.0.1");
        NetworkDiscoveryResponder.Start(host.Port, "127.0.0.1");

        var hosts = await NetworkDiscoveryService.DiscoverHostsAsync(TimeSpan.FromSeconds(2));

        // Client and responder run on the same machine, so the reply carries this process's
        // machine name.
        Assert.Contains(hosts, h => h.IpAddress == "127.0.0.1" && h.MachineName == Environment.MachineName);
        // The responder lives for the process and answers with this host's port; its socket is
        // closed so that another host's test starts a responder of its own.
        var listener = typeof(NetworkDiscoveryResponder).GetField("_listener", BindingFlags.NonPublic | BindingFlags.Static)!;
        ((IDisposable?)listener.GetValue(null))?.Dispose();
        // Clearing the static field as well as disposing the socket lets a later Start create a
        // new listener.
        listener.SetValue(null, null);
    }
}
