/*
 * Exercises the desktop start-up screens. It covers first-run activation, login on a database set
 * up as the first run leaves it, the menu built from a user's permissions, and applying a saved
 * theme at login. Each test gets its own data folder, through XDG_DATA_HOME, FreshDatabase or
 * ApplicationContainer, before the container reads it. DatabaseWorkspace.SetActiveForNextStart
 * picks the business type before the services or the shell start.
 */
using Avalonia;
using Avalonia.Styling;
using JalneVik.Application.Services;
using JalneVik.Core.Constants;
using JalneVik.Desktop;
using JalneVik.Desktop.ViewModels;

namespace JalneVik.Tests.Desktop;

[Collection(DataFolderCollection.Name)]
public class LoginTests
{
    [Fact]
    public void First_run_asks_for_the_activation_key_and_the_licence_server_refuses_it()
    {
        // The data folder is set to a new empty temp folder before BuildServices, so the container
        // sees a machine that has never run the program.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("jv-firstrun-").FullName);
        var firstRun = App.BuildServices().GetRequiredService<FirstRunViewModel>();

        // Choosing a fresh start moves the view model to the key step.
        firstRun.SelectFreshStartCommand.Execute(null);
        Assert.True(firstRun.IsGenerateKeyStep);

        firstRun.ActivationKey = "AAAA-BBBB-CCCC";
        // The key is refused, so the view model stays on the key step and fills ErrorMessage.
        firstRun.ActivateCommand.Execute(null);
        Assert.True(firstRun.IsGenerateKeyStep);
        Assert.NotEmpty(firstRun.ErrorMessage);
    }

    [Fact]
    public async Task The_admin_of_a_business_set_up_behind_activation_logs_in_and_a_wrong_password_is_refused()
    {
        // The test begins behind the activation step, as the first run leaves a PC: the type chosen,
        // the database made, the first admin created.
        await FreshDatabase.CreateAsync();
        // Must run before BuildServices so the container opens the supermarket database just
        // created.
        DatabaseWorkspace.SetActiveForNextStart(BusinessType.Supermarket);
        var services = App.BuildServices();
        // The first admin is created through the auth service, as the first run would do before
        // login.
        await services.GetRequiredService<IAuthService>().CreateUserAsync("Secret#123", "Admin", isAdmin: true);

        var login = services.GetRequiredService<LoginViewModel>();
        string? loggedIn = null;
        // The handler records the signed-in user's full name; it stays null while a login is
        // refused.
        login.LoggedIn += (_, user) => loggedIn = user.FullName;
        // LoadAsync fills the login screen's users before LoginCommand runs.
        await login.LoadAsync();

        login.Password = "wrong";
        await login.LoginCommand.ExecuteAsync(null);
        Assert.Null(loggedIn);
        Assert.NotEmpty(login.ErrorMessage);

        login.Password = "Secret#123";
        await login.LoginCommand.ExecuteAsync(null);
        Assert.Equal("Admin", loggedIn);
    }

    [Fact]
    public async Task The_menu_lists_only_the_screens_the_signed_in_users_permissions_open()
    {
        var services = await ApplicationContainer.BuildAppAsync();
        DatabaseWorkspace.SetActiveForNextStart(BusinessType.Supermarket);
        await services.SignInAdminAsync();
        await services.GetRequiredService<IAuthService>().CreateUserAsync("Secret#123", "Cashier1",
            permissions: PermissionKeys.Groups.First().Value.ToDictionary(key => key, _ => true));
        var shell = services.GetRequiredService<MainWindowViewModel>();
        await shell.StartAsync();

        // Logs in from the login view as the named user, waits up to 5 s for the menu to fill,
        // reads the item keys, then logs out. Later calls depend on logout returning the shell to
        // a LoginViewModel.
        async Task<List<string>> MenuOf(string name, string password)
        {
            var login = Assert.IsType<LoginViewModel>(shell.CurrentView);
            login.SelectedUser = login.Users.Single(u => u.FullName == name);
            login.Password = password;
            await login.LoginCommand.ExecuteAsync(null);
            for (var i = 0; i < 100 && shell.NavigationItems.Count == 0; i++) await Task.Delay(50);
            var keys = shell.NavigationItems.Select(i => i.Key).ToList();
            await shell.LogoutCommand.ExecuteAsync(null);
            return keys;
        }

        // The POS group opens the sale only: quick buttons, item notes and charges are edited under the host's write keys.
        Assert.Equal(["POS"], await MenuOf("Cashier1", "Secret#123"));
        // The admin has every permission, so every screen is listed, in this order.
        Assert.Equal(["Dashboard", "POS", "Products", "Categories", "Inventory", "LabelPrinting", "PurchaseOrders", "Suppliers", "Customers",
            "CashDrawer", "Expenses", "Reports", "Analytics", "Zakat", "QuickButtons", "ItemNotes", "Charges", "Users", "AuditLog", "Settings"],
            await MenuOf("Admin", ApplicationContainer.AdminPassword));
    }

    [Fact]
    public async Task A_user_who_saved_the_dark_theme_logs_in_to_it()
    {
        var services = await ApplicationContainer.BuildAppAsync();
        DatabaseWorkspace.SetActiveForNextStart(BusinessType.Supermarket);
        var admin = await services.SignInAdminAsync();
        // The dark theme is saved for the admin before the shell starts, so login has a stored
        // preference to apply.
        await services.GetRequiredService<IUserPreferencesService>().SetPreferenceForUserAsync(admin.Id, PreferenceKeys.ThemeMode, ThemeModes.Dark);
        var shell = services.GetRequiredService<MainWindowViewModel>();
        await shell.StartAsync();

        // The program's App as Application.Current, for this test only (the start's AppBuilder binds it
        // through AvaloniaLocator.CurrentMutable, which Avalonia's reference assembly hides).
        dynamic locator = typeof(AvaloniaLocator).GetProperty("CurrentMutable")!.GetValue(null)!;
        // With App bound, Application.Current is the program's App, which the login's theme step
        // sets RequestedThemeVariant on.
        locator.BindToSelf<Avalonia.Application>(new App());
        try
        {
            var login = Assert.IsType<LoginViewModel>(shell.CurrentView);
            login.Password = ApplicationContainer.AdminPassword;
            await login.LoginCommand.ExecuteAsync(null);
            // Login finishes in the background, so the loop waits for IsLoggedIn before the theme
            // is read.
            for (var i = 0; i < 100 && !shell.IsLoggedIn; i++) await Task.Delay(50);
            Assert.Equal(ThemeVariant.Dark, Avalonia.Application.Current!.RequestedThemeVariant);
        }
        finally
        {
            // Unbinding in finally keeps the App from staying Application.Current for later tests,
            // even when an assertion fails.
            locator.BindToSelf<Avalonia.Application>(null);
        }
    }
}
