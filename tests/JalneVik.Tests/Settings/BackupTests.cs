using JalneVik.Application.Interfaces;
using JalneVik.Tests.Application;
using JalneVik.Tests.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace JalneVik.Tests.Settings;

[Collection(DataFolderCollection.Name)]
public class BackupTests
{
    [Fact]
    public async Task A_backup_restored_over_changed_data_brings_the_old_data_back()
    {
        await using var sp = await ApplicationContainer.CreateAsync();
        var folder = Environment.GetEnvironmentVariable("XDG_DATA_HOME")!;
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
        var auth = sp.GetRequiredService<IAuthService>();
        var admin = await auth.CreateUserAsync("1234", "Admin", "Manager", isAdmin: true);
        await auth.LoginAsync(admin.Id, "1234");
        using var scope = sp.CreateScope();
        var settings = scope.ServiceProvider.GetRequiredService<ISettingsService>();
        var backup = scope.ServiceProvider.GetRequiredService<IBackupService>();
        var file = Path.Combine(folder, "shop.slbak");

        await settings.SetSettingAsync("CompanyName", "Before");
        Assert.True(await backup.BackupDatabaseAsync(file));
        await settings.SetSettingAsync("CompanyName", "After");
        Assert.True(await backup.RestoreDatabaseAsync(file));

        using var next = sp.CreateScope();
        Assert.Equal("Before", await next.ServiceProvider.GetRequiredService<ISettingsService>().GetSettingAsync("CompanyName"));
    }
}
