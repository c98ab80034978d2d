/*
 * Each test builds the application container, signs in the admin and drives view models or the
 * auth service the way the screens do, then checks the result through a second view model or a
 * fresh login. The users screen is driven through the auth service to build a restricted cashier.
 * The general settings screen saves a business profile that another instance loads back. A failed
 * own-password change leaves the theme preference saved just before it in place.
 */
using JalneVik.Core.Constants;
using JalneVik.Desktop.ViewModels.Settings;
using JalneVik.Desktop.ViewModels.Users;

namespace JalneVik.Tests.Settings;

[Collection(DataFolderCollection.Name)]
public class SettingsScreenTests
{
    [Fact]
    public async Task An_admin_creates_a_cashier_without_the_discount_permission_on_the_users_screen()
    {
        await using var sp = await ApplicationContainer.CreateAsync();
        await sp.SignInAdminAsync();
        var auth = sp.GetRequiredService<IAuthService>();
        var users = sp.GetRequiredService<UsersViewModel>();
        await users.LoadAsync();

        // With no user selected, the create command below makes a new account, and the new
        // account's Id is then read from SelectedUser.
        users.SelectedUser = null;
        // Single requires exactly one group to hold the POS access key, and ticking that whole
        // group grants it.
        users.PermissionGroups.Single(g => g.Permissions.Any(p => p.Key == PermissionKeys.PosAccess)).IsSelected = true;
        // The discount permission is cleared after its group is ticked, so it ends unchecked
        // whatever ticking the group did to its members.
        users.PermissionGroups.SelectMany(g => g.Permissions).Single(p => p.Key == PermissionKeys.PosDiscount).IsSelected = false;
        users.NewFullName = "Cashier";
        users.NewPassword = "5678";
        await users.CreateUserCommand.ExecuteAsync(null);

        Assert.Null(users.ErrorMessage);
        // Logging in with the chosen password proves the password was stored, and the returned
        // user is what the permission checks run against.
        var cashier = await auth.LoginAsync(users.SelectedUser!.Id, "5678");
        Assert.True(auth.HasPermission(cashier, PermissionKeys.PosAccess));
        Assert.False(auth.HasPermission(cashier, PermissionKeys.PosDiscount));
    }

    [Fact]
    public async Task A_business_profile_saved_on_the_settings_screen_is_read_back_by_a_new_screen()
    {
        await using var sp = await ApplicationContainer.CreateAsync();
        await sp.SignInAdminAsync();

        var screen = sp.GetRequiredService<GeneralSettingsViewModel>();
        await screen.LoadAsync();
        screen.CompanyName = "Corner shop";
        screen.CompanyNif = "NIF-42";
        screen.IsWeightInKilograms = true;
        await screen.SaveCommand.ExecuteAsync(null);

        // Resolving and loading again means the assertions read what LoadAsync returns, not the
        // properties set above.
        var again = sp.GetRequiredService<GeneralSettingsViewModel>();
        await again.LoadAsync();
        Assert.Equal("Corner shop", again.CompanyName);
        Assert.Equal("NIF-42", again.CompanyNif);
        Assert.True(again.IsWeightInKilograms);
    }

    [Fact]
    public async Task A_theme_preference_is_kept_for_the_user_and_a_bad_own_password_change_is_refused()
    {
        await using var sp = await ApplicationContainer.CreateAsync();
        var admin = await sp.SignInAdminAsync();
        var auth = sp.GetRequiredService<IAuthService>();
        var screen = sp.CreateScope().ServiceProvider.GetRequiredService<UsersViewModel>();

        screen.SelectedThemeMode = "dark";
        await screen.SavePreferencesCommand.ExecuteAsync(null);
        // The admin's password is 1234, so this current password is wrong and the change must be
        // refused.
        screen.CurrentPassword = "0000";
        screen.OwnNewPassword = "4321";
        await screen.ChangeOwnPasswordCommand.ExecuteAsync(null);

        Assert.NotNull(screen.ErrorMessage);
        // The old password still working shows the refused change wrote nothing.
        Assert.NotNull(await auth.LoginAsync(admin.Id, "1234"));
        // A new scope with a fresh load shows the dark theme was saved before the failed password
        // change.
        var again = sp.CreateScope().ServiceProvider.GetRequiredService<UsersViewModel>();
        await again.LoadPreferencesAsync();
        Assert.Equal("dark", again.SelectedThemeMode);
    }
}
