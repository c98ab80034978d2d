/*
 * Checks that the shell offers only the screens of the business type stored in the data folder. It
 * rebuilds the data folder as a first run leaves it, then builds a second, separate service
 * provider as the next start would and logs in through the shell's login view. Only the keys in
 * TypeScreens are compared, in order, so screens shared by all types do not matter. The finally
 * block resets the shared weight unit display and business profile so later tests in the
 * collection start as Supermarket in kg.
 */
using JalneVik.Core.Constants;
using JalneVik.Desktop;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels;

namespace JalneVik.Tests.Profile;

[Collection(DataFolderCollection.Name)]
public class ShellProfileTests
{
    /// <summary>The screens the shell shows for one business type only.</summary>
    private static readonly string[] TypeScreens =
        ["Tables", "Stations", "Brands", "Colors", "Sizes", "ServiceOrders", "Services", "AssetTypes", "OrderStatuses", "Workers", "WorkerEarnings", "ServiceReport"];

    /// <summary>
    /// Each string lists the expected keys in navigation order; Supermarket's empty string splits
    /// into no entries because of RemoveEmptyEntries.
    /// </summary>
    [Theory]
    [InlineData(BusinessType.Supermarket, "")]
    [InlineData(BusinessType.Restaurant, "Tables,Stations")]
    [InlineData(BusinessType.Clothing, "Brands,Colors,Sizes")]
    [InlineData(BusinessType.Services, "ServiceOrders,Services,AssetTypes,OrderStatuses,Workers,WorkerEarnings,ServiceReport")]
    public async Task The_shell_lists_the_screens_of_the_data_folders_business_type(BusinessType type, string screens)
    {
        // As the first run leaves the data folder: the type's database, the type stored before the admin exists.
        await FreshDatabase.CreateAsync();
        DatabaseWorkspace.SetActiveForNextStart(type);
        // This first provider only writes the first-run state; the shell comes from a second
        // BuildServices call, so it reads what was stored.
        var firstRun = App.BuildServices();
        await firstRun.GetRequiredService<IBusinessProfileService>().SetAsync(type);
        await firstRun.GetRequiredService<IAuthService>().CreateUserAsync("Secret#123", "Admin", isAdmin: true);
        // A stored "Grams" weight unit is expected to show as "gram" after login.
        await firstRun.SeedAsync(new Setting { Key = JalneVik.Application.Helpers.WeightUnit.SettingKey, Value = "Grams" });

        var shell = App.BuildServices().GetRequiredService<MainWindowViewModel>();
        try
        {
            await shell.StartAsync();
            var login = Assert.IsType<LoginViewModel>(shell.CurrentView);
            login.Password = "Secret#123";
            await login.LoginCommand.ExecuteAsync(null);
            // Navigation items fill in after login; this polls every 50 ms, for up to 5 seconds,
            // until there is at least one.
            for (var i = 0; i < 100 && shell.NavigationItems.Count == 0; i++) await Task.Delay(50);

            // The filter keeps the shell's order, so the expected keys must be listed in that same
            // order.
            Assert.Equal(screens.Split(',', StringSplitOptions.RemoveEmptyEntries),
                shell.NavigationItems.Select(i => i.Key).Where(TypeScreens.Contains));
            Assert.Equal(type == BusinessType.Restaurant, BusinessFeatures.Instance.UsesOrderDetails);
            Assert.Equal("gram", App.WeightUnitDisplay);
        }
        finally
        {
            // App.WeightUnitDisplay and the business profile outlive this test, so both are set
            // back to their defaults.
            App.WeightUnitDisplay = "kg";
            await App.Services.GetRequiredService<IBusinessProfileService>().SetAsync(BusinessType.Supermarket);
        }
    }
}
