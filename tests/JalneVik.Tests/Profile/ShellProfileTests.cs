using JalneVik.Application.Interfaces;
using JalneVik.Core.Constants;
using JalneVik.Core.Enums;
using JalneVik.Desktop;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels;
using JalneVik.Infrastructure.Data;
using JalneVik.Tests.Infrastructure;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace JalneVik.Tests.Profile;

[Collection(DataFolderCollection.Name)]
public class ShellProfileTests
{
    [Theory]
    [InlineData(BusinessType.Restaurant, true)]
    [InlineData(BusinessType.Supermarket, false)]
    public async Task The_shell_offers_the_tables_screen_to_a_restaurant_data_folder_only(BusinessType type, bool tables)
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("jv-profile-").FullName);
        // As the first run leaves the data folder: the type's database, the type stored before the admin exists.
        DatabaseWorkspace.SetActiveForNextStart(type);
        var firstRun = App.BuildServices();
        await using (var context = await firstRun.GetRequiredService<IDbContextFactory<JalneVikDbContext>>().CreateDbContextAsync())
            await DatabaseUpgrade.MigrateAsync(context);
        await firstRun.GetRequiredService<IBusinessProfileService>().SetAsync(type);
        await firstRun.GetRequiredService<IAuthService>().CreateUserAsync("Secret#123", "Admin", isAdmin: true);

        var shell = App.BuildServices().GetRequiredService<MainWindowViewModel>();
        try
        {
            await shell.StartAsync();
            var login = Assert.IsType<LoginViewModel>(shell.CurrentView);
            login.Password = "Secret#123";
            await login.LoginCommand.ExecuteAsync(null);
            for (var i = 0; i < 100 && shell.NavigationItems.Count == 0; i++) await Task.Delay(50);

            Assert.Equal(tables, shell.NavigationItems.Any(i => i.Key == "Tables"));
            Assert.Equal(tables, BusinessFeatures.Instance.UsesOrderDetails);
        }
        finally
        {
            await App.Services.GetRequiredService<IBusinessProfileService>().SetAsync(BusinessType.Supermarket);
        }
    }
}
