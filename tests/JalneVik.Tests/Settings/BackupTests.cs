/*
 * Checks backup and restore, both through the backup service directly and through the general
 * settings screen. Tests use the data folder named by XDG_DATA_HOME for their files, and three of
 * them point XDG_CONFIG_HOME at that same folder first. A backup is a zip archive with a
 * business_type.txt entry; one test rewrites that entry to show that a backup of another business
 * type is refused. Other tests check that a restore brings back a changed setting and the saved
 * logo, and that a file that is not a backup leaves the data as it was.
 */
using JalneVik.Core.Constants;
using System.IO.Compression;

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
        await sp.SignInAdminAsync();
        // The settings and backup services are resolved from a scope created for them.
        using var scope = sp.CreateScope();
        var settings = scope.ServiceProvider.GetRequiredService<ISettingsService>();
        var backup = scope.ServiceProvider.GetRequiredService<IBackupService>();
        var file = Path.Combine(folder, "shop.slbak");

        await settings.SetSettingAsync("CompanyName", "Before");
        // The backup is taken while the setting holds "Before".
        Assert.True(await backup.BackupDatabaseAsync(file));
        await settings.SetSettingAsync("CompanyName", "After");
        Assert.True(await backup.RestoreDatabaseAsync(file));

        // The setting is read in a new scope after the restore.
        using var next = sp.CreateScope();
        Assert.Equal("Before", await next.ServiceProvider.GetRequiredService<ISettingsService>().GetSettingAsync("CompanyName"));
    }

    [Fact]
    public async Task A_logo_saved_on_the_settings_screen_comes_back_with_its_backup()
    {
        await using var sp = await ApplicationContainer.CreateAsync();
        var folder = Environment.GetEnvironmentVariable("XDG_DATA_HOME")!;
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
        await sp.SignInAdminAsync();
        var screen = sp.GetRequiredService<JalneVik.Desktop.ViewModels.Settings.GeneralSettingsViewModel>();
        screen.LogoFile = Path.Combine(folder, "logo-a.png");
        // The first logo holds three bytes, which the restore must bring back.
        await File.WriteAllBytesAsync(screen.LogoFile, [1, 2, 3]);
        await screen.SaveLogoCommand.ExecuteAsync(null);
        screen.BackupFile = Path.Combine(folder, "shop.slbak");
        await screen.BackupCommand.ExecuteAsync(null);

        screen.LogoFile = Path.Combine(folder, "logo-b.png");
        // A one-byte logo replaces it after the backup, so only a working restore gives back the
        // three bytes.
        await File.WriteAllBytesAsync(screen.LogoFile, [9]);
        await screen.SaveLogoCommand.ExecuteAsync(null);
        await screen.RestoreCommand.ExecuteAsync(null);

        Assert.Null(screen.ErrorMessage);
        var logo = await sp.GetRequiredService<ISettingsService>().GetSettingAsync(SettingsKeys.LogoPath);
        Assert.Equal([1, 2, 3], await File.ReadAllBytesAsync(logo!));
    }

    [Fact]
    public async Task A_backup_of_another_business_type_is_not_restored()
    {
        await using var sp = await ApplicationContainer.CreateAsync();
        var folder = Environment.GetEnvironmentVariable("XDG_DATA_HOME")!;
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
        var backup = sp.CreateScope().ServiceProvider.GetRequiredService<IBackupService>();
        var file = Path.Combine(folder, "shop.slbak");
        Assert.True(await backup.BackupDatabaseAsync(file));
        // The archive is opened for update so the business type entry can be deleted and written
        // again with another type.
        using (var zip = ZipFile.Open(file, ZipArchiveMode.Update))
        {
            zip.GetEntry("business_type.txt")!.Delete();
            using var writer = new StreamWriter(zip.CreateEntry("business_type.txt").Open());
            writer.Write(nameof(BusinessType.Restaurant));
        }

        // The backup service reports the rewritten type, and a restore of that backup returns
        // false.
        Assert.Equal(BusinessType.Restaurant, await backup.GetBackupBusinessTypeAsync(file));
        Assert.False(await backup.RestoreDatabaseAsync(file));
    }

    [Fact]
    public async Task A_file_that_is_no_backup_is_refused_on_the_settings_screen()
    {
        await using var sp = await ApplicationContainer.CreateAsync();
        var folder = Environment.GetEnvironmentVariable("XDG_DATA_HOME")!;
        var admin = await sp.SignInAdminAsync();
        var auth = sp.GetRequiredService<IAuthService>();
        var file = Path.Combine(folder, "notes.txt");
        // A plain text file is offered as the backup file.
        await File.WriteAllTextAsync(file, "not a backup");
        var screen = sp.GetRequiredService<JalneVik.Desktop.ViewModels.Settings.GeneralSettingsViewModel>();

        screen.BackupFile = file;
        await screen.RestoreCommand.ExecuteAsync(null);

        // The screen shows an error and no status, and the admin can still sign in with the same
        // credentials, so the restore did not go ahead.
        Assert.NotNull(screen.ErrorMessage);
        Assert.Null(screen.StatusMessage);
        Assert.NotNull(await auth.LoginAsync(admin.Id, "1234"));
    }
}
