/*
 * Stores key/value settings in the database and reads them back either as strings or converted to
 * a requested type. Writes run inside a transaction and are audited after the commit. Some keys
 * are also mirrored to a startup.json file under local application data, so they can be read
 * without the database. A few keys may be written with no signed-in user; every other key needs
 * one, and tax, org, VAT and currency keys need an admin. A logo upload writes the image file,
 * then records its path through the same setter.
 */
using JalneVik.Core.Interfaces;
using System;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using JalneVik.Application.Helpers;
using Serilog;

namespace JalneVik.Application.Services;

public class SettingsService : ISettingsService
{
    private readonly IStringLocalizer _localizer;
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
    private readonly IAuditService _auditService;
    private readonly IAuthService _authService;

    public SettingsService(IDbContextFactory<JalneVikDbContext> contextFactory, IAuditService auditService, IAuthService authService, IStringLocalizer localizer)
    {
        _localizer = localizer;
        _contextFactory = contextFactory;
        _auditService = auditService;
        _authService = authService;
    }


    public async Task<string?> GetSettingAsync(string key)
    {
        using var context = await _contextFactory.CreateDbContextAsync();
        // A missing key yields null, which the typed overload turns into its default.
        var setting = await context.Settings.FirstOrDefaultAsync(s => s.Key == key);
        
        string? value = setting?.Value;
        // For this key alone, the stored value goes through PathResolver before it is returned.
        if (key == "Company_Logo_Path")
        {
            value = PathResolver.Resolve(value);
        }
        
        return value;
    }

    public async Task<T?> GetSettingAsync<T>(string key, T? defaultValue = default)
    {
        var value = await GetSettingAsync(key);
        // Null and empty both count as absent, so GetSettingAsync<bool>("X", true) with no row
        // returns true.
        if (string.IsNullOrEmpty(value)) 
        {
            // CashDrawer.IsEnabled defaults to false, not the given fallback
            if (key == "CashDrawer.IsEnabled") return (T)(object)false;
            return defaultValue;
        }
        try
        {
            var type = typeof(T);
            // Nullable targets are unwrapped, so bool? converts like bool; stored "True" becomes
            // true, and text that cannot convert falls to the catch.
            var underlyingType = Nullable.GetUnderlyingType(type) ?? type;
            return (T)Convert.ChangeType(value, underlyingType);
        }
        catch
        {
            // A conversion failure gets the same fallback as a missing value.
            if (key == "CashDrawer.IsEnabled") return (T)(object)false;
            return defaultValue;
        }
    }

    public async Task SetSettingAsync<T>(string key, T value)
    {
        // Null is stored as an empty string, which the typed getter then reads as absent; true is
        // stored as "True", which it reads back.
        await SetSettingAsync(key, value?.ToString() ?? string.Empty);
    }

    public async Task SetSettingAsync(string key, string value)
    {
        // These may be set before anyone signs in; the first run stores the business type before its admin exists.
        if (key == "App_Language" || key.StartsWith("Printer_") || key == IBusinessProfileService.SettingKey)
        {
            using var ctx = await _contextFactory.CreateDbContextAsync();
            using var tx = await ctx.Database.BeginTransactionAsync();
            // This flag keeps a failure in the startup-file write or the audit, which both run
            // after the commit, from attempting a rollback.
            var txCommitted = false;
            try
            {
                var setting = await ctx.Settings.FirstOrDefaultAsync(s => s.Key == key);
                string? oldValue = null;
                if (setting == null)
                {
                    setting = new Setting { Key = key, Value = value, Category = "General" };
                    ctx.Settings.Add(setting);
                }
                else
                {
                    oldValue = setting.Value;
                    setting.Value = value;
                }
                await ctx.SaveChangesAsync();
                await tx.CommitAsync();
                txCommitted = true;
                // Every key on this path is mirrored to startup.json, whereas the signed-in path
                // mirrors only the company name and logo path.
                WriteStartupConfig(key, value);
                // With nobody signed in, the change is saved but no audit entry is written.
                if (_authService.CurrentUser != null)
                {
                    await _auditService.LogAsync(AuditActionType.SettingsChanged, "Setting", key, string.Format(_localizer.Get("Settings_Legacy_231", "en"), key), oldValue != null ? System.Text.Json.JsonSerializer.Serialize(new { OldValue = oldValue }) : null, System.Text.Json.JsonSerializer.Serialize(new { NewValue = value }));
                }
            }
            catch (Exception) { if (!txCommitted) await tx.RollbackAsync(); throw; }
            // Returning here skips the user and admin checks below.
            return;
        }

        var currentUser = _authService.CurrentUser ?? throw new UnauthorizedAccessException(_localizer.Get("Settings_Legacy_229"));
        
        // Substring matches are case-sensitive, so a key such as "Sales_Tax_Rate" needs an admin
        // while "sales_tax" does not.
        if ((key.Contains("Tax") || key.Contains("Org") || key.Contains("VAT") || key.Contains("Currency")) && !currentUser.IsAdmin)
        {
            throw new UnauthorizedAccessException(_localizer.Get("Settings_Legacy_230"));
        }

        using var context = await _contextFactory.CreateDbContextAsync();
        using var transaction = await context.Database.BeginTransactionAsync();
        
        var committed = false;
        try
        {
            var setting = await context.Settings.FirstOrDefaultAsync(s => s.Key == key);
            string? oldValue = null;

            if (setting == null)
            {
                // A missing key is created with Category "General".
                setting = new Setting { Key = key, Value = value, Category = "General" };
                context.Settings.Add(setting);
            }
            else
            {
                oldValue = setting.Value;
                setting.Value = value;
            }

            await context.SaveChangesAsync();
            await transaction.CommitAsync();
            committed = true;

            // Keep the startup config in sync so these values can be read synchronously at startup
            if (key == "Company_Name" || key == "Company_Logo_Path")
            {
                WriteStartupConfig(key, value);
            }

            // The audit runs after the commit, so if it throws, the saved value stays and only the
            // exception propagates.
            await _auditService.LogAsync(AuditActionType.SettingsChanged, "Setting", key, string.Format(_localizer.Get("Settings_Legacy_231", "en"), key), oldValue != null ? System.Text.Json.JsonSerializer.Serialize(new { OldValue = oldValue }) : null, System.Text.Json.JsonSerializer.Serialize(new { NewValue = value }));
        }
        catch (Exception)
        {
            if (!committed) await transaction.RollbackAsync();
            throw;
        }
    }

    /// <summary>
    /// The file is merged per key: existing entries are read, one key is replaced and the whole map
    /// is rewritten.
    /// </summary>
    private void WriteStartupConfig(string key, string value)
    {
        try
        {
            var configPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "JalneVik", "startup.json");
            Directory.CreateDirectory(Path.GetDirectoryName(configPath)!);

            var config = new System.Collections.Generic.Dictionary<string, string>();
            if (File.Exists(configPath))
            {
                // If the file cannot be read as a string map, the map starts empty, and the
                // rewrite then holds only this key.
                try
                {
                    config = JsonSerializer.Deserialize<System.Collections.Generic.Dictionary<string, string>>(
                        File.ReadAllText(configPath)) ?? new();
                }
                catch { }
            }

            config[key] = value;

            var json = JsonSerializer.Serialize(config);
            File.WriteAllText(configPath, json);
        }
        catch (Exception ex)
        {
            // Failures are logged, never rethrown, so the database save already committed is
            // unaffected.
            Serilog.Log.Error(ex, "SettingsService: Failed to write startup.json config");
        }
    }

    public async Task<string> SaveLogoAsync(byte[] imageBytes, string extension)
    {
        var user = _authService.CurrentUser;
        // The user must be signed in and active, and either an admin or a holder of the
        // settings-manage permission.
        if (user == null || !user.IsActive || (!user.IsAdmin && !_authService.HasPermission(user, JalneVik.Core.Constants.PermissionKeys.SettingsManage)))
        {
            throw new UnauthorizedAccessException(_localizer.Get("SettingsService_PermissionMissing"));
        }

        // "png" becomes ".png"; the base name is always "logo", so a new upload with the same
        // extension overwrites the file.
        var safeExtension = extension.StartsWith('.') ? extension : "." + extension;
        var branding = Path.Combine(JalneVik.Core.Constants.AppFolders.LocalApplicationData, JalneVik.Core.Constants.AppFolders.Branding, JalneVik.Core.Constants.AppFolders.Logos);
        Directory.CreateDirectory(branding);
        var fileName = Path.Combine(branding, "logo" + safeExtension);
        // An existing file of that name is overwritten.
        await File.WriteAllBytesAsync(fileName, imageBytes);

        // This goes through the signed-in path of SetSettingAsync, so the path is saved and
        // audited; the key "StoreLogoPath" is not one of those mirrored to startup.json or
        // resolved on read.
        await SetSettingAsync("StoreLogoPath", fileName);
        return fileName;
    }
}
