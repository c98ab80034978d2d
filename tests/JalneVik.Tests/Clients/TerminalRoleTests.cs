/*
 * Runs desktop view models and services inside a container built for a terminal role (price
 * checker or client) and checks that they read and write through the running host from
 * HostFixture. InRoleAsync saves a network config naming the role, host address and API key,
 * builds the app's services, runs the test body on them, and then always saves a default config
 * and rebuilds the container. Most tests seed data through the host's own services, sign the admin
 * in through the client container, drive a screen, and compare the result with what the host
 * holds. TypedKeyByKeyAsync shares the sign-in and screen setup for the search tests, which type
 * growing prefixes back to back and expect each match once. The class sits in the data-folder
 * collection, so xUnit runs its tests one at a time with the other tests of that collection.
 */
using System.Reflection;
using JalneVik.Desktop;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels;
using JalneVik.Desktop.ViewModels.POS;
using JalneVik.Desktop.ViewModels.PriceChecker;
using JalneVik.Desktop.ViewModels.Shared;

namespace JalneVik.Tests.Clients;

/// <summary>
/// The program's container in a terminal role (network_config.json as the role choice saves it)
/// against a running host.
/// </summary>
[Collection(DataFolderCollection.Name)]
public class TerminalRoleTests(HostFixture host) : IClassFixture<HostFixture>
{
    /// <summary>
    /// The config is saved before App.BuildServices, so the container handed to run is built after
    /// the role, address and key are written. hostAddress defaults to the fixture's address; a test
    /// passes its own to point the client somewhere else.
    /// </summary>
    private async Task<T> InRoleAsync<T>(MachineRole role, Func<IServiceProvider, Task<T>> run, string? hostAddress = null)
    {
        var config = new NetworkConfigService();
        // The fixture's API key is saved with the role, so the client's requests carry the key
        // that the host is set up with.
        config.Save(new NetworkConfig { Role = role, HostAddress = hostAddress ?? host.HostAddress, ApiKey = HostFixture.ApiKey });
        // run gets the freshly built container and its result is passed back to the test; the
        // finally below runs whether run returns or throws.
        try { return await run(App.BuildServices()); }
        // App.Services goes back to a standalone container, so the screens of later tests don't call the host.
        finally { config.Save(new NetworkConfig()); App.BuildServices(); }
    }

    /// <summary>
    /// No sign-in happens in the price-checker role: the checker resolves and scans on its own.
    /// </summary>
    [Fact]
    public async Task The_price_checker_shows_the_retail_price_and_the_wholesale_one_for_the_marker_without_a_sign_in()
    {
        // The product is written on the host's services, so the checker can only find it by asking
        // the host.
        await host.HostServices.GetRequiredService<IProductService>().CreateAsync(new Product
        {
            Name = "Coffee", RetailPrice = 5m, WholesalePrice = 4m, Barcodes = { new ProductBarcode { Barcode = "7001", IsDefault = true } }
        });

        var prices = await InRoleAsync(MachineRole.PriceChecker, async services =>
        {
            var checker = services.GetRequiredService<PriceCheckerViewModel>();
            var shown = new List<string>();
            // The same barcode is scanned twice, the second time with the wholesale marker
            // appended; both scans must resolve to the same product, and only the shown price
            // changes.
            foreach (var scan in new[] { "7001", "7001" + PriceSuffix.Wholesale })
            {
                checker.ScanInput = scan;
                await checker.SubmitScanCommand.ExecuteAsync(null);
                Assert.Equal("Coffee", checker.ProductName);
                // PriceText is collected per scan, so the list holds the retail text first and the
                // wholesale text second.
                shown.Add(checker.PriceText);
            }
            return shown;
        });

        // A piece product's price carries no per-kilogram unit.
        Assert.Equal([5m.ToString("F2"), 4m.ToString("F2")], prices);
    }

    [Fact]
    public async Task An_unknown_code_after_a_promoted_product_shows_no_struck_price()
    {
        // The promotion has been active since a day ago and applies to both prices, so the first
        // scan must show a struck price.
        await host.HostServices.GetRequiredService<IProductService>().CreateAsync(new Product
        {
            Name = "Soap", RetailPrice = 10m, Barcodes = { new ProductBarcode { Barcode = "7101", IsDefault = true } },
            Promotions = { new Promotion { IsActive = true, AppliesTo = PromotionTarget.Both, DiscountValue = 20m, StartDate = DateTime.UtcNow.AddDays(-1) } }
        });

        var struck = await InRoleAsync(MachineRole.PriceChecker, async services =>
        {
            var checker = services.GetRequiredService<PriceCheckerViewModel>();
            checker.ScanInput = "7101";
            await checker.SubmitScanCommand.ExecuteAsync(null);
            // The flag is confirmed true before the unknown code, so the final false shows it was
            // reset by the failed lookup rather than never set.
            Assert.True(checker.HasPromotion);
            checker.ScanInput = "7199";
            await checker.SubmitScanCommand.ExecuteAsync(null);
            // IsNotFound proves the second scan really missed, so the HasPromotion read next
            // belongs to the not-found state.
            Assert.True(checker.IsNotFound);
            return checker.HasPromotion;
        });

        Assert.False(struck);
    }

    [Fact]
    public async Task The_role_confirmation_keeps_the_role_and_saves_the_host_trimmed_and_the_key_upper_cased()
    {
        var saved = await InRoleAsync(MachineRole.PriceChecker, async services =>
        {
            var confirm = services.GetRequiredService<PriceCheckerRoleConfirmViewModel>();
            // The address is padded with spaces and the key is lower-cased, so the saved config
            // shows whether confirmation trims the one and upper-cases the other.
            confirm.HostAddress = " " + host.HostAddress + " ";
            confirm.ApiKey = HostFixture.ApiKey.ToLowerInvariant();
            confirm.ContinueCommand.Execute(null);
            // WaitAsync gives the confirmation five seconds; if Result hasn't completed by then it
            // throws a TimeoutException and the test fails instead of hanging.
            await confirm.Result.WaitAsync(TimeSpan.FromSeconds(5));
            // The config is read back through INetworkConfigService, so the assertion checks what
            // was written to storage, not the view model's fields.
            return services.GetRequiredService<INetworkConfigService>().Load();
        });

        Assert.Equal((MachineRole.PriceChecker, host.HostAddress, HostFixture.ApiKey), (saved.Role, saved.HostAddress, saved.ApiKey));
    }

    [Fact]
    public async Task A_client_whose_host_cannot_be_reached_starts_on_the_connection_dialog()
    {
        // The environment variable is set for the whole process and this test doesn't clear it.
        Environment.SetEnvironmentVariable(NetworkDiscoveryService.AddressesSetting, "127.0.0.1");

        // The client role is used with its own host address, a loopback address on port 1, instead
        // of the fixture's host.
        var view = await InRoleAsync(MachineRole.Client, async services =>
        {
            var shell = services.GetRequiredService<MainWindowViewModel>();
            await shell.StartAsync();
            return shell.CurrentView;
        }, "127.0.0.1:1");

        // StartAsync must land on the connection-lost dialog, not on the login screen, when the
        // saved host can't be reached.
        Assert.IsType<ConnectionLostDialogViewModel>(view);
    }

    [Fact]
    public async Task A_client_saves_and_reads_a_setting_through_the_host()
    {
        await host.SignedInTerminalAsync();
        // The admin is looked up on the host, and its id and the fixture's password are used to
        // sign in through the client's IAuthService.
        var admin = (await host.HostServices.GetRequiredService<IAuthService>().GetActiveUsersAsync()).First(u => u.IsAdmin);

        var read = await InRoleAsync(MachineRole.Client, async services =>
        {
            Assert.NotNull(await services.GetRequiredService<IAuthService>().LoginAsync(admin.Id, HostFixture.AdminPassword));
            var settings = services.GetRequiredService<ISettingsService>();
            // The setting is written through the client's ISettingsService, which in the client
            // role sends it to the host.
            await settings.SetSettingAsync("Receipt_Footer", "Thank you");
            return await settings.GetSettingAsync("Receipt_Footer");
        });

        Assert.Equal("Thank you", read);
        // Reading the same key on the host's own services shows that the write reached the host
        // and not only the client.
        Assert.Equal("Thank you", await host.HostServices.GetRequiredService<ISettingsService>().GetSettingAsync("Receipt_Footer"));
    }

    [Fact]
    public async Task An_unset_drawer_switch_reads_off_on_a_client_as_on_the_host()
    {
        await host.SignedInTerminalAsync();
        var admin = (await host.HostServices.GetRequiredService<IAuthService>().GetActiveUsersAsync()).First(u => u.IsAdmin);

        var read = await InRoleAsync(MachineRole.Client, async services =>
        {
            Assert.NotNull(await services.GetRequiredService<IAuthService>().LoginAsync(admin.Id, HostFixture.AdminPassword));
            // True is passed as the default, so a false result shows the value came from the host
            // and not from the caller's default.
            return await services.GetRequiredService<ISettingsService>().GetSettingAsync("CashDrawer.IsEnabled", true);
        });

        // The client's value must equal the host's value for the same key and default.
        Assert.Equal(await host.HostServices.GetRequiredService<ISettingsService>().GetSettingAsync("CashDrawer.IsEnabled", true), read);
        Assert.False(read);
    }

    [Fact]
    public async Task A_clients_settings_screen_opens_on_the_hosts_business_profile()
    {
        await host.SignedInTerminalAsync();
        var admin = (await host.HostServices.GetRequiredService<IAuthService>().GetActiveUsersAsync()).First(u => u.IsAdmin);

        var name = await InRoleAsync(MachineRole.Client, async services =>
        {
            Assert.NotNull(await services.GetRequiredService<IAuthService>().LoginAsync(admin.Id, HostFixture.AdminPassword));
            // The company name is written through the client, so both screens below must pick it
            // up from the host.
            await services.GetRequiredService<ISettingsService>().SetSettingAsync(JalneVik.Core.Constants.SettingsKeys.CompanyName, "Corner Shop");
            var screen = services.GetRequiredService<JalneVik.Desktop.ViewModels.Settings.GeneralSettingsViewModel>();
            await screen.LoadAsync();
            // The price checker's header shows the same business name.
            var checker = services.GetRequiredService<PriceCheckerViewModel>();
            // The checker's store name arrives on its own; this polls up to 100 times at 50 ms,
            // about five seconds, until it matches the settings screen's name.
            for (var i = 0; i < 100 && checker.StoreName != screen.CompanyName; i++) await Task.Delay(50);
            return (screen.CompanyName, checker.StoreName);
        });

        Assert.Equal(("Corner Shop", "Corner Shop"), name);
    }

    [Fact]
    public async Task A_clients_settings_screen_exports_the_hosts_products_to_excel()
    {
        await host.SignedInTerminalAsync();
        await host.HostServices.GetRequiredService<IProductService>().CreateAsync(new Product { Name = "Rice", RetailPrice = 3m });
        var admin = (await host.HostServices.GetRequiredService<IAuthService>().GetActiveUsersAsync()).First(u => u.IsAdmin);
        // A Guid in "N" format, 32 hex digits without hyphens, makes the temp file name unique per
        // run.
        var file = Path.Combine(Path.GetTempPath(), $"jv-export-{Guid.NewGuid():N}.xlsx");

        var error = await InRoleAsync(MachineRole.Client, async services =>
        {
            Assert.NotNull(await services.GetRequiredService<IAuthService>().LoginAsync(admin.Id, HostFixture.AdminPassword));
            var screen = services.GetRequiredService<JalneVik.Desktop.ViewModels.Settings.GeneralSettingsViewModel>();
            // OpenExcelExportCommand puts the export panel into ExcelPanel, which must be an
            // ExcelExportViewModel for the test to go on.
            await screen.OpenExcelExportCommand.ExecuteAsync(null);
            var export = Assert.IsType<JalneVik.Desktop.ViewModels.Settings.ExcelExportViewModel>(screen.ExcelPanel);
            export.FilePath = file;
            await export.ExportCommand.ExecuteAsync(null);
            // A null ErrorMessage after the export counts as success; the file's existence is
            // checked after the container is gone.
            return export.ErrorMessage;
        });

        Assert.Null(error);
        Assert.True(File.Exists(file));
        // The exported file is removed so temp files don't pile up between runs.
        File.Delete(file);
    }

    [Fact]
    public async Task A_client_shell_lists_the_screens_of_the_hosts_business_type()
    {
        await host.SignedInTerminalAsync();
        // The host's business type is switched to restaurant; the finally block sets it back to
        // supermarket so later tests see that type.
        await host.HostServices.GetRequiredService<IBusinessProfileService>().SetAsync(BusinessType.Restaurant);
        try
        {
            var screens = await InRoleAsync(MachineRole.Client, async services =>
            {
                var shell = services.GetRequiredService<MainWindowViewModel>();
                await shell.StartAsync();
                // StartAsync against a reachable host must show the login screen first.
                var login = Assert.IsType<LoginViewModel>(shell.CurrentView);
                login.Password = HostFixture.AdminPassword;
                await login.LoginCommand.ExecuteAsync(null);
                // The navigation list fills after the sign-in; this polls up to 100 times at 50 ms
                // until it has items.
                for (var i = 0; i < 100 && shell.NavigationItems.Count == 0; i++) await Task.Delay(50);
                return shell.NavigationItems.Select(i => i.Key).ToList();
            });

            // Tables must be offered for a restaurant, while Brands and ServiceOrders must be
            // absent.
            Assert.Contains("Tables", screens);
            Assert.DoesNotContain("Brands", screens);
            Assert.DoesNotContain("ServiceOrders", screens);
        }
        finally
        {
            await host.HostServices.GetRequiredService<IBusinessProfileService>().SetAsync(BusinessType.Supermarket);
            // The shell's sign-in joined this host's hub; the hub client lives for the process, so it
            // is closed for the next test's host.
            var hub = typeof(NetworkHubClientService).GetField("_connection", BindingFlags.NonPublic | BindingFlags.Static)!;
            // The connection is disposed only if one is stored and it is IAsyncDisposable; a null
            // field skips this step.
            if (hub.GetValue(null) is IAsyncDisposable connection) await connection.DisposeAsync();
            // The field is cleared so it no longer holds the disposed connection when the next
            // test starts.
            hub.SetValue(null, null);
        }
    }

    [Fact]
    public async Task A_client_sale_screen_offers_the_hosts_charges()
    {
        await host.SignedInTerminalAsync();
        // One charge type is created on the host, so the client's sale screen must list exactly
        // one.
        await host.HostServices.GetRequiredService<IChargeTypeService>().CreateAsync(new ChargeType { Name = "Delivery", Value = 50m });
        var admin = (await host.HostServices.GetRequiredService<IAuthService>().GetActiveUsersAsync()).First(u => u.IsAdmin);

        var charges = await InRoleAsync(MachineRole.Client, async services =>
        {
            Assert.NotNull(await services.GetRequiredService<IAuthService>().LoginAsync(admin.Id, HostFixture.AdminPassword));
            var pos = services.GetRequiredService<PosViewModel>();
            // LoadScreenDataAsync loads the sale screen's data through the host, including the
            // charge choices.
            await pos.LoadScreenDataAsync();
            return (pos.ChargeChoices.Count, pos.StatusMessage);
        });

        // The quick buttons' hidden route is answered 404, which is no lost connection.
        Assert.Equal((1, ""), charges);
    }

    [Fact]
    public async Task A_clients_users_screen_keeps_the_signed_in_users_theme_on_the_host()
    {
        await host.SignedInTerminalAsync();
        var admin = (await host.HostServices.GetRequiredService<IAuthService>().GetActiveUsersAsync()).First(u => u.IsAdmin);

        var error = await InRoleAsync(MachineRole.Client, async services =>
        {
            Assert.NotNull(await services.GetRequiredService<IAuthService>().LoginAsync(admin.Id, HostFixture.AdminPassword));
            var screen = services.GetRequiredService<JalneVik.Desktop.ViewModels.Users.UsersViewModel>();
            // The dark theme is chosen on the client's users screen and saved for the signed-in
            // admin.
            screen.SelectedThemeMode = "dark";
            await screen.SavePreferencesCommand.ExecuteAsync(null);
            return screen.ErrorMessage;
        });

        Assert.Null(error);
        // The host's stored Preferences must contain the raw JSON text "ThemeMode":"dark", with no
        // space after the colon.
        Assert.Contains("\"ThemeMode\":\"dark\"", (await host.HostServices.GetRequiredService<IAuthService>().GetUserByIdAsync(admin.Id))!.Preferences);
    }

    [Fact]
    public async Task A_clients_analytics_screen_is_made_with_its_date_range_check()
    {
        // GetService is used rather than GetRequiredService, so an unregistered screen gives null
        // and fails the NotNull check; no sign-in is needed just to build it.
        var screen = await InRoleAsync(MachineRole.Client,
            services => Task.FromResult(services.GetService<JalneVik.Desktop.ViewModels.Analytics.AnalyticsViewModel>()));

        Assert.NotNull(screen);
    }

    /// <summary>Signs the admin in on a client and types the texts key by key into a screen's search, each key's search still on its way.</summary>
    private async Task<List<string>> TypedKeyByKeyAsync<TScreen>(string[] typed, Action<TScreen, string> type, Func<TScreen, IEnumerable<string>> listed) where TScreen : notnull
    {
        // The admin is found on the host's active users and signed in on the client with the
        // fixture's password.
        var admin = (await host.HostServices.GetRequiredService<IAuthService>().GetActiveUsersAsync()).First(u => u.IsAdmin);
        return await InRoleAsync(MachineRole.Client, async services =>
        {
            Assert.NotNull(await services.GetRequiredService<IAuthService>().LoginAsync(admin.Id, HostFixture.AdminPassword));
            var screen = services.GetRequiredService<TScreen>();
            // The texts are set one after another without awaiting, so each change can start a
            // search while the previous one is still running.
            foreach (var text in typed) type(screen, text);
            // A fixed one-second wait lets the overlapping searches settle before the list is
            // read.
            await Task.Delay(1000);
            // ToList takes a snapshot of the screen's list, so a duplicate row left by an
            // overlapping search shows up as a second entry.
            return listed(screen).ToList();
        });
    }

    [Fact]
    public async Task A_product_typed_into_a_clients_purchase_order_search_is_listed_once()
    {
        await host.SignedInTerminalAsync();
        await host.HostServices.GetRequiredService<IProductService>().CreateAsync(new Product { Name = "Flour", RetailPrice = 2m });

        // Three growing prefixes are typed into the purchase-order product search; exactly one
        // result with the product's name must remain.
        Assert.Equal(["Flour"], await TypedKeyByKeyAsync<JalneVik.Desktop.ViewModels.PurchaseOrders.CreatePurchaseOrderViewModel>(
            ["F", "Fl", "Flo"], (form, text) => form.ProductSearchText = text, form => form.SearchResults.Select(r => r.Product.Name)));
    }

    [Fact]
    public async Task A_name_typed_into_a_clients_customer_search_lists_the_customer_once()
    {
        var terminal = await host.SignedInTerminalAsync();
        // The customer is created through the signed-in terminal's services rather than the
        // host's, and the client must still find it through the host.
        await terminal.GetRequiredService<ICustomerService>().CreateAsync(new Customer { Name = "Yasmine" });

        // Three growing prefixes are typed into the customer search; the list must end with the
        // customer only once.
        Assert.Equal(["Yasmine"], await TypedKeyByKeyAsync<JalneVik.Desktop.ViewModels.Customers.CustomersViewModel>(
            ["Y", "Ya", "Yas"], (screen, text) => screen.SearchText = text, screen => screen.Customers.Select(c => c.Name)));
    }

    [Fact]
    public async Task A_name_typed_into_a_clients_supplier_search_lists_the_supplier_once()
    {
        var terminal = await host.SignedInTerminalAsync();
        // The supplier is created through the signed-in terminal's services, with a phone number
        // set along with the name.
        await terminal.GetRequiredService<ISupplierService>().CreateAsync(new Supplier { Name = "Zephyr Foods", Phone = "0661000000" });

        Assert.Equal(["Zephyr Foods"], await TypedKeyByKeyAsync<JalneVik.Desktop.ViewModels.Suppliers.SuppliersViewModel>(
            ["Z", "Ze", "Zep"], (screen, text) => screen.SearchText = text, screen => screen.Suppliers.Select(s => s.Name)));
    }

    [Fact]
    public async Task A_name_typed_into_a_clients_product_list_search_lists_the_product_once()
    {
        await host.SignedInTerminalAsync();
        await host.HostServices.GetRequiredService<IProductService>().CreateAsync(new Product { Name = "Quince jam", RetailPrice = 3m });

        // Each product list row wraps a product, so names are read through Product.Name; one row
        // must remain after three prefixes.
        Assert.Equal(["Quince jam"], await TypedKeyByKeyAsync<JalneVik.Desktop.ViewModels.Products.ProductListViewModel>(
            ["Q", "Qu", "Qui"], (screen, text) => screen.SearchText = text, screen => screen.Products.Select(p => p.Product.Name)));
    }
}
