/*
 * Routes setting reads and writes between a per-device store and the Settings table in the
 * database. Writes take one of three paths: device-only keys go straight to the device store; the
 * backup-frequency, business-type and setup-completed keys are validated, normalized and checked
 * with rules that depend on the value already stored; every other key needs an active user who
 * passes CanModify. Database writes run in their own transaction, and only after commit does the
 * code update the JSON mirror file for some keys, broadcast the change and write an audit entry.
 * SaveLogoAsync writes the image file, then records its path through the general write path.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Constants;
using JalneVik.Core.Enums;
using JalneVik.Core.Entities;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;
using Serilog;

namespace JalneVik.Application.Services;

/// <summary>
/// Reads and writes application settings. Device-local keys are served by the per-device store;
/// shared settings live in the database, are permission-checked, audited and broadcast on change.
/// </summary>
public class SettingsService : ISettingsService
{
    /// <summary>
    /// These are resource keys looked up through the localizer for exception and audit messages,
    /// and SettingAuditEntity is the entity name passed with every audit entry written here.
    /// </summary>
    private const string PermissionMissingKey = "SettingsService_PermissionMissing";
    private const string NotAuthenticatedKey = "SettingsService_NotAuthenticated";
    private const string SettingChangedKey = "SettingsService_SettingChanged";
    private const string SettingAuditEntity = "Setting";

    private readonly IStringLocalizer _localizer;
    /// <summary>
    /// Each call creates and disposes its own context from this factory, so no tracked entities are
    /// shared between calls.
    /// </summary>
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
    private readonly IAuditService _auditService;
    private readonly IAuthService _authService;
    private readonly INetworkChangeNotifier _changeNotifier;
    private readonly IDeviceSettingsService _deviceSettingsService;

    public SettingsService(
        IDbContextFactory<JalneVikDbContext> contextFactory,
        IAuditService auditService,
        IAuthService authService,
        IStringLocalizer localizer,
        INetworkChangeNotifier changeNotifier,
        IDeviceSettingsService deviceSettingsService)
    {
        _localizer = localizer;
        _contextFactory = contextFactory;
        _auditService = auditService;
        _authService = authService;
        _changeNotifier = changeNotifier;
        _deviceSettingsService = deviceSettingsService;
    }

    /// <summary>
    /// A key with no row yields null before the logo resolution step. Reads need no signed-in user
    /// or permission, unlike writes.
    /// </summary>
    public async Task<string?> GetSettingAsync(string key)
    {
        // Device-local keys (IP/port/mode/TLS thumbprint) aren't in SQLite; serve them from the
        // per-device store. Everything else (shared/company settings) still reads SQLite.
        if (DeviceOnlySettingsKeys.Keys.Contains(key))
            return await _deviceSettingsService.GetSettingAsync(key);

        using var context = await _contextFactory.CreateDbContextAsync();
        var setting = await context.Settings.FirstOrDefaultAsync(s => s.Key == key);
        var raw = setting?.Value;
        // The logo path is resolved against the local folder before it is handed out.
        return key == SettingsKeys.LogoPath ? PathResolver.Resolve(raw) : raw;
    }

    /// <summary>
    /// The value is converted with its own ToString, so numbers and dates follow the current
    /// culture. A null value becomes an empty string, which the backup-frequency and business-type
    /// keys reject and SetupCompleted treats as a non-true value needing permission.
    /// </summary>
    public async Task SetSettingAsync<T>(string key, T value)
    {
        await SetSettingAsync(key, value?.ToString() ?? string.Empty);
    }

    public async Task SetSettingAsync(string key, string value)
    {
        // Device-only keys skip authentication, permission checks, the transaction, the change
        // notification and auditing.
        if (DeviceOnlySettingsKeys.Keys.Contains(key))
        {
            await _deviceSettingsService.SetSettingAsync(key, value);
            return;
        }

        // The key is matched ignoring case, but the row is read and written under the constant's
        // own spelling, so a differently cased key never creates a second row.
        if (string.Equals(key, SettingsKeys.ConflictBackupFrequency, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(key, SettingsKeys.BusinessType, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(key, SettingsKeys.SetupCompleted, StringComparison.OrdinalIgnoreCase))
        {
            string canonicalKey;
            string storedValue;
            var mirrorToMobile = false;

            if (string.Equals(key, SettingsKeys.ConflictBackupFrequency, StringComparison.OrdinalIgnoreCase))
            {
                // Here "WEEKLY" passes the case-insensitive set and is stored as "weekly", while
                // an empty or unknown value throws before any database work.
                if (string.IsNullOrWhiteSpace(value) || !ConflictBackupFrequencies.Contains(value))
                    throw new ArgumentException("Invalid conflict backup frequency.", nameof(value));

                canonicalKey = SettingsKeys.ConflictBackupFrequency;
                storedValue = value.ToLowerInvariant();
                // Among these three keys, only the backup frequency is also written to the mobile
                // mirror file.
                mirrorToMobile = true;
            }
            else if (string.Equals(key, SettingsKeys.BusinessType, StringComparison.OrdinalIgnoreCase))
            {
                // Enum.TryParse also accepts numeric strings, so IsDefined is what rejects a
                // number with no matching member. A value that passes is stored as the member's
                // name, whatever casing or number form was supplied.
                if (!Enum.TryParse<BusinessType>(value, true, out var businessType) || !Enum.IsDefined(businessType))
                    throw new ArgumentException("Invalid business type.", nameof(value));

                canonicalKey = SettingsKeys.BusinessType;
                storedValue = businessType.ToString();
            }
            else
            {
                canonicalKey = SettingsKeys.SetupCompleted;
                // Setting the flag to "true" in any casing needs no permission at this step. Any
                // other value, including text that is not a boolean, needs an active admin or a
                // user with settings-modify permission. The text is stored as given, not
                // normalized.
                if (!bool.TryParse(value, out var flag) || !flag)
                {
                    var currentUser = _authService.CurrentUser;
                    if (currentUser == null || !currentUser.IsActive || (!currentUser.IsAdmin && !_authService.HasPermission(currentUser, PermissionKeys.MngSettingsModify)))
                        throw new UnauthorizedAccessException(_localizer.Get(PermissionMissingKey));
                }
                storedValue = value;
            }

            using var guardedContext = await _contextFactory.CreateDbContextAsync();
            using var guardedTransaction = await guardedContext.Database.BeginTransactionAsync();
            var guardedCommitted = false;
            try
            {
                // An existing row is what decides the later permission rules, so this lookup must
                // run inside the transaction before anything is added or changed.
                var existing = await guardedContext.Settings.FirstOrDefaultAsync(s => s.Key == canonicalKey);
                string? previousValue = null;

                // Only replacing a non-empty business type requires an active admin. The first
                // write, with no row or a blank value, needs no signed-in user at all.
                if (canonicalKey == SettingsKeys.BusinessType && existing != null && !string.IsNullOrWhiteSpace(existing.Value))
                {
                    // An equal value, ignoring case, is a no-op: the transaction is rolled back
                    // and the method returns with no notification or audit entry.
                    if (string.Equals(existing.Value, storedValue, StringComparison.OrdinalIgnoreCase))
                    {
                        await guardedTransaction.RollbackAsync();
                        return;
                    }

                    var currentUser = _authService.CurrentUser;
                    if (currentUser == null || !currentUser.IsAdmin || !currentUser.IsActive)
                        throw new UnauthorizedAccessException(_localizer.Get(PermissionMissingKey));
                }
                else if (canonicalKey == SettingsKeys.SetupCompleted && existing != null && !string.IsNullOrWhiteSpace(existing.Value))
                {
                    if (string.Equals(existing.Value, storedValue, StringComparison.OrdinalIgnoreCase))
                    {
                        await guardedTransaction.RollbackAsync();
                        return;
                    }

                    var currentUser = _authService.CurrentUser;
                    if (currentUser == null || !currentUser.IsActive || (!currentUser.IsAdmin && !_authService.HasPermission(currentUser, PermissionKeys.MngSettingsModify)))
                        throw new UnauthorizedAccessException(_localizer.Get(PermissionMissingKey));
                }

                // New rows go into the General category. Existing rows keep their category and
                // only their value changes.
                if (existing == null)
                {
                    existing = new Setting { Key = canonicalKey, Value = storedValue, Category = SettingsCategories.General };
                    guardedContext.Settings.Add(existing);
                }
                else
                {
                    previousValue = existing.Value;
                    existing.Value = storedValue;
                }

                await guardedContext.SaveChangesAsync();
                // The commit comes before the mirror, notification and audit steps. The flag keeps
                // a failure in those steps from trying to roll back a committed transaction, so
                // the exception still propagates while the saved change stays.
                await guardedTransaction.CommitAsync();
                guardedCommitted = true;

                if (mirrorToMobile)
                    SaveMobileMirror(canonicalKey, storedValue);

                await _changeNotifier.NotifySettingChangedAsync(canonicalKey, storedValue);

                // The audit entry is written only when someone is signed in, because a first
                // business type or setup flag can be stored with no user.
                if (_authService.CurrentUser != null)
                {
                    // For a newly created row the old value JSON is null. Both values are wrapped
                    // in SettingAuditValue before serializing.
                    var oldJson = previousValue != null ? System.Text.Json.JsonSerializer.Serialize(new SettingAuditValue<string>(previousValue)) : null;
                    var newJson = System.Text.Json.JsonSerializer.Serialize(new SettingAuditValue<string>(storedValue));
                    await _auditService.LogAsync(
                        AuditActionType.SettingChanged,
                        SettingAuditEntity,
                        canonicalKey,
                        string.Format(_localizer.Get(SettingChangedKey, "Weekly"), canonicalKey),
                        oldJson,
                        newJson,
                        null);
                }
            }
            catch
            {
                if (!guardedCommitted)
                    await guardedTransaction.RollbackAsync();
                throw;
            }
            return;
        }

        // General keys need an active signed-in user. A missing or inactive user gets the
        // not-authenticated message, and a user without permission gets the permission-missing
        // message.
        var user = _authService.CurrentUser;
        if (user == null || !user.IsActive)
            throw new UnauthorizedAccessException(_localizer.Get(NotAuthenticatedKey));

        if (!CanModify(user, key))
            throw new UnauthorizedAccessException(_localizer.Get(PermissionMissingKey));

        using var context = await _contextFactory.CreateDbContextAsync();
        using var transaction = await context.Database.BeginTransactionAsync();
        var committed = false;
        try
        {
            var setting = await context.Settings.FirstOrDefaultAsync(s => s.Key == key);
            string? oldValue = null;

            if (setting == null)
            {
                setting = new Setting { Key = key, Value = value, Category = SettingsCategories.General };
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

            // Brand name and logo path are copied to the mobile mirror file; SaveLogoAsync reaches
            // this line with the new logo path.
            if (key == SettingsKeys.BrandName || key == SettingsKeys.LogoPath)
                SaveMobileMirror(key, value);

            await _changeNotifier.NotifySettingChangedAsync(key, value);

            // The audit entry is unconditional here, since the user was checked non-null above.
            var oldValueJson = oldValue != null ? System.Text.Json.JsonSerializer.Serialize(new SettingAuditValue<string>(oldValue)) : null;
            var newValueJson = System.Text.Json.JsonSerializer.Serialize(new SettingAuditValue<string>(value));
            await _auditService.LogAsync(
                AuditActionType.SettingChanged,
                SettingAuditEntity,
                key,
                string.Format(_localizer.Get(SettingChangedKey, "Weekly"), key),
                oldValueJson,
                newValueJson,
                null);
        }
        catch
        {
            if (!committed)
                await transaction.RollbackAsync();
            throw;
        }
    }

    /// <summary>
    /// The lookup ignores case, which is why the stored value is lowercased separately before
    /// saving.
    /// </summary>
    private static readonly HashSet<string> ConflictBackupFrequencies =
        new(StringComparer.OrdinalIgnoreCase) { "Off", "Daily", "Weekly" };

    /// <summary>
    /// The checks run in order and the first match decides. Admins always pass. For everyone else
    /// the name-fragment deny list comes before the Auth_ and other key groups, so a key such as
    /// one starting with Auth_ that also contains "Key" is refused. Each named group accepts its
    /// domain permission or general settings-modify, and any unlisted key falls back to
    /// settings-modify alone.
    /// </summary>
    private bool CanModify(JalneVik.Core.Entities.User user, string key)
    {
        if (user.IsAdmin) return true;

        // These are substring tests ignoring case, so a fragment anywhere in the key, in any
        // casing, blocks non-admins whatever permissions they hold.
        if (key.Contains("Pwd", StringComparison.OrdinalIgnoreCase) ||
            key.Contains("Password", StringComparison.OrdinalIgnoreCase) ||
            key.Contains("Secret", StringComparison.OrdinalIgnoreCase) ||
            key.Contains("Key", StringComparison.OrdinalIgnoreCase))
            return false;

        if (key.StartsWith("Auth_", StringComparison.OrdinalIgnoreCase))
            return _authService.HasPermission(user, PermissionKeys.MngAccessControlModify) || _authService.HasPermission(user, PermissionKeys.MngSettingsModify);

        if (string.Equals(key, SettingsKeys.AppCurrency, StringComparison.OrdinalIgnoreCase))
            return _authService.HasPermission(user, PermissionKeys.AppCurrencyModify) || _authService.HasPermission(user, PermissionKeys.MngSettingsModify);

        if (string.Equals(key, SettingsKeys.SubRate, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(key, SettingsKeys.EInvoiceMyInvoisSubmissionsJson, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(key, SettingsKeys.EInvoiceFirstSubmission, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(key, SettingsKeys.EInvoicePassingRate, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(key, SettingsKeys.EInvoicePagesRange, StringComparison.OrdinalIgnoreCase))
            return _authService.HasPermission(user, PermissionKeys.ExpExportModify) || _authService.HasPermission(user, PermissionKeys.EInvoiceModify) || _authService.HasPermission(user, PermissionKeys.MngSettingsModify);

        if (string.Equals(key, SettingsKeys.ShowSyntheticRowsInTrialBalance, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(key, SettingsKeys.LedgerColWidthsJson, StringComparison.OrdinalIgnoreCase))
            return _authService.HasPermission(user, PermissionKeys.MngLedgerModify) || _authService.HasPermission(user, PermissionKeys.MngSettingsModify);

        return _authService.HasPermission(user, PermissionKeys.MngSettingsModify);
    }

    public async Task<string?> SaveLogoAsync(byte[] imageBytes, string extension)
    {
        var user = _authService.CurrentUser;
        if (user == null || !user.IsActive || (!user.IsAdmin && !_authService.HasPermission(user, PermissionKeys.MngSettingsModify)))
        {
            throw new UnauthorizedAccessException(_localizer.Get(PermissionMissingKey));
        }

        // An extension of "png" becomes ".png", and ".jpg" is kept as is.
        var safeExtension = extension.StartsWith('.') ? extension : "." + extension;
        var branding = Path.Combine(AppFolders.LocalApplicationData, AppFolders.Branding, AppFolders.Logos);
        Directory.CreateDirectory(branding);
        // The file is always named logo, so a new image with the same extension overwrites the old
        // one, while a different extension leaves the earlier file on disk.
        var fileName = Path.Combine(branding, "logo" + safeExtension);

        // The image is written before the path setting. If the later setting write throws, the
        // file stays on disk but the stored path is unchanged.
        await File.WriteAllBytesAsync(fileName, imageBytes);

        // This goes through the general path, which checks permission again with CanModify,
        // mirrors the path, notifies and audits.
        await SetSettingAsync(SettingsKeys.LogoPath, fileName);
        return fileName;
    }

    /// <summary>
    /// Reads the JSON map, sets one entry and writes the whole file back. Every error is logged
    /// rather than thrown, so a mirror failure never fails the caller, whose database change is
    /// already committed by then.
    /// </summary>
    private void SaveMobileMirror(string key, string value)
    {
        try
        {
            var mobileSettingsPath = Path.Combine(AppFolders.LocalApplicationData, AppFolders.Branding);
            Directory.CreateDirectory(mobileSettingsPath);
            var settingsFile = Path.Combine(mobileSettingsPath, AppFolders.MobileSettingsFile);

            Dictionary<string, string> mobileSettings = new Dictionary<string, string>();
            if (File.Exists(settingsFile))
            {
                try
                {
                    // If the existing file cannot be read as a string map, it is replaced by a map
                    // holding only this entry. Any earlier entries are dropped. A failed read (a
                    // locked file) skips the save instead, so the entries are kept.
                    var existing = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(settingsFile));
                    if (existing != null) mobileSettings = existing;
                }
                catch (System.Text.Json.JsonException) { }
            }
            // An entry with the same key is replaced, and entries for other keys read from the
            // file are kept.
            mobileSettings[key] = value;
            var jsonStr = System.Text.Json.JsonSerializer.Serialize(mobileSettings);
            File.WriteAllText(settingsFile, jsonStr);
        }
        catch (Exception ex) { Serilog.Log.Error(ex, "Mobile settings mirror save failed"); }
    }
}
