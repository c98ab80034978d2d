using Keys = JalneVik.Core.L;

namespace JalneVik.Desktop.Services;

/// <summary>
/// Turns an exception into one user-facing line: localised, and kind (a connection problem, a conflict, a missing record, a validation failure) instead of an exception type and a stack trace.
/// The full exception -- stack trace included -- still goes straight to the log via Serilog, so nothing is lost for diagnosis.
/// </summary>
public static class ErrorMessages
{
    /// <summary>Resolves <paramref name="ex"/> to its user-facing text, logging it as it goes.</summary>
    public static string Translate(Exception ex)
    {
        // Database errors the application layer recognises come back as text; anything else gives
        // null and falls through.
        var sqlite = JalneVik.Application.Services.UserErrors.Translate(ex, LocalText.Resolve);
        if (sqlite is not null)
        {
            // A warning rather than an error, since the user was told something specific.
            Serilog.Log.Warning(ex, "A database error was shown to the user");
            return sqlite;
        }

        if (App.Services?.GetService(typeof(IErrorTranslationService)) is IErrorTranslationService translator)
            return translator.GetFriendlyMessage(ex);

        // With no translator in reach there is no way to say what went wrong, so the hidden
        // exception is logged and the user sees the generic line.
        Serilog.Log.Error(ex, "Could not shape the error for display; showing the generic message");
        // Resolve returns the key itself when no localisation is available.
        return LocalText.Resolve(Keys.Errors.Generic);
    }
}
