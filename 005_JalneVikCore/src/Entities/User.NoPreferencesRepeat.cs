/*
 * User account with a password hash, admin flag and a permissions string defaulting to "{}". Two
 * display properties localize the job title and last-login text. On every read they locate the
 * desktop localization service by type name through reflection and fall back to fixed English text
 * when that type is absent.
 */
using JalneVik.Core.Enums;

namespace JalneVik.Core.Entities;

public class User
{
    public int Id { get; set; }
    public string PasswordHash { get; set; } = string.Empty;
    public string FullName { get; set; } = string.Empty;
    public string? Phone { get; set; }
    public string? JobTitle { get; set; }
    public bool IsAdmin { get; set; }
    public string Permissions { get; set; } = "{}";
    public bool IsActive { get; set; } = true;
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public DateTime? LastLoginAt { get; set; }

    public string LocalizedJobTitle
    {
        get
        {
            // Nothing is cached, so each read repeats the reflection lookups.
            var services = (IServiceProvider?)Type.GetType("JalneVik.Desktop.App, JalneVik.Desktop")?.GetProperty("Services")?.GetValue(null);
            var locType = Type.GetType("JalneVik.Desktop.Services.ILocalizationService, JalneVik.Desktop");

            if (locType == null)
            {
                // Without the localization type, the stored JobTitle is returned as is; user Id 1
                // gets the English fallback only when JobTitle is null.
                return JobTitle ?? (Id == 1 ? "System administrator" : string.Empty);
            }

            var locService = services?.GetService(locType);
            var getMethod = locService?.GetType().GetMethod("Get", new[] { typeof(string) });

            // An unresolved key comes back as the key text itself; unlike PurchaseOrderItem,
            // exceptions from Invoke are not caught here.
            Func<string, string> Get = (key) => (string?)getMethod?.Invoke(locService, new object[] { key }) ?? key;

            // Once localization is available, user Id 1 always gets this key's text, whatever
            // JobTitle holds.
            if (Id == 1)
            {
                return Get("FirstRun_Legacy_251");
            }

            if (!string.IsNullOrWhiteSpace(JobTitle))
            {
                // Trimmed, lower-cased matching lets " Admin " hit the same key; a title that
                // matches none is returned untrimmed as stored.
                string title = JobTitle.Trim().ToLowerInvariant();
                if (title is "system administrator" or "administrateur du système" or "admin" or "system manager")
                {
                    return Get("FirstRun_Legacy_251");
                }

                return JobTitle;
            }

            return string.Empty;
        }
    }

    public string LocalizedLastLogin
    {
        get
        {
            // Without a login time, returns the localized "User_NeverLoggedIn" text, or "Never
            // logged in" when the type or result is missing.
            if (LastLoginAt == null)
            {
                var services = (IServiceProvider?)Type.GetType("JalneVik.Desktop.App, JalneVik.Desktop")?.GetProperty("Services")?.GetValue(null);
                var locType = Type.GetType("JalneVik.Desktop.Services.ILocalizationService, JalneVik.Desktop");

                if (locType == null)
                {
                    return "Never logged in";
                }

                var locService = services?.GetService(locType);
                var getMethod = locService?.GetType().GetMethod("Get", new[] { typeof(string) });
                return (string?)getMethod?.Invoke(locService, new object[] { "User_NeverLoggedIn" }) ?? "Never logged in";
            }

            // The slashes in a custom format are replaced by the current culture's date separator,
            // and the hours use a 24-hour clock.
            return LastLoginAt.Value.ToLocalTime().ToString("yyyy/MM/dd HH:mm");
        }
    }

    // Navigation
    public ICollection<Invoice> Invoices { get; set; } = new List<Invoice>();
    public ICollection<CashDrawerSession> CashDrawerSessions { get; set; } = new List<CashDrawerSession>();
    public ICollection<StockMovement> StockMovements { get; set; } = new List<StockMovement>();
}
