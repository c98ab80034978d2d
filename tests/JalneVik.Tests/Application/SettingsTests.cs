/*
 * Checks that settings round-trip with their type across separate scopes, and that a non-admin
 * holding the settings permission is still refused the tax rate.
 */
using JalneVik.Core.Constants;

namespace JalneVik.Tests.Application;

[Collection(DataFolderCollection.Name)]
public class SettingsTests
{
    [Fact]
    public async Task A_setting_is_saved_and_read_back_typed()
    {
        await using var sp = await ApplicationContainer.CreateAsync();
        await sp.SignInAdminAsync();

        using (var scope = sp.CreateScope())
            await scope.ServiceProvider.GetRequiredService<ISettingsService>().SetSettingAsync("Tax_Rate", 15m);

        using var next = sp.CreateScope();
        var settings = next.ServiceProvider.GetRequiredService<ISettingsService>();
        // Read in a second scope, so the value comes back from storage rather than from the scope
        // that wrote it; a key never saved returns the given default, 7.
        Assert.Equal(15m, await settings.GetSettingAsync<decimal>("Tax_Rate", 0m));
        Assert.Equal(7, await settings.GetSettingAsync("Missing_Key", 7));
    }

    [Fact]
    public async Task A_cashier_is_refused_a_tax_setting()
    {
        await using var sp = await ApplicationContainer.CreateAsync();
        await sp.SignInAdminAsync();
        var auth = sp.GetRequiredService<IAuthService>();
        var cashier = await auth.CreateUserAsync("5678", "Cashier", "Cashier", false,
            new Dictionary<string, bool> { [PermissionKeys.SettingsManage] = true });
        // The admin sign-in above is what lets the cashier be created; logging in as the cashier
        // then makes it the user the settings service checks.
        await auth.LoginAsync(cashier.Id, "5678");
        var settings = sp.CreateScope().ServiceProvider.GetRequiredService<ISettingsService>();

        await Assert.ThrowsAsync<UnauthorizedAccessException>(() => settings.SetSettingAsync("Tax_Rate", "20"));
    }
}
