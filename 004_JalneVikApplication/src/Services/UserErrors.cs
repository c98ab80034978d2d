/*
 * Attaches a text key and format arguments to an exception before it is thrown, then turns that
 * exception back into display text. The display text is the localized template when the key
 * resolves, otherwise the exception's Message, and validation failures show their joined rule
 * messages.
 */
using FluentValidation;
using PB = Localization.Messages;

namespace JalneVik.Application.Services;

// User-facing errors carry a localization key plus format args in the
// exception's Data dictionary; the .Message remains the fallback text.
public static class UserErrors
{
    private const string KeyData = "JalneVik.TextKey";
    private const string ArgsData = "JalneVik.TextArgs";

    // Attaches a key (and positional format args) to the exception to be thrown.
    // Returns the exception so the call site stays a single `throw X.WithText(...)`.
    public static T WithText<T>(this T exception, string key, params object[] args)
        where T : Exception
    {
        // Translate reads these same two Data entries, so the keys written here and read there
        // must match; a second call on the same exception overwrites both.
        exception.Data[PB.bn()] = key;
        exception.Data[PB.bO()] = args;
        return exception;
    }

    // Renders the display text for an exception: null when no key is attached,
    // the localized template when the key resolves, else the exception's own Message.
    public static string? Translate(Exception exception, Func<string, string> localize)
    {
        if (exception.Data[PB.bn()] is not string key)
        {
            return null;
        }

        var template = localize(key);
        // A localizer that hands back the key itself means no translation exists, so the Message
        // is shown rather than the raw key.
        if (string.IsNullOrEmpty(template) || template == key)
        {
            return exception.Message;
        }

        // Example: template "Item {0} not found" with args [42] gives "Item 42 not found"; an
        // absent entry falls back to no args.
        var args = exception.Data[PB.bO()] as object[] ?? [];
        return string.Format(template, args);
    }

    // Validation failures carry their own texts from the registered validators.
    // Join the distinct non-empty messages so a specific rule keeps its detail
    // instead of collapsing into one generic line; a duplicate is shown once.
    public static string Text(Exception exception) =>
        exception is ValidationException ve && ve.Errors.Any(f => !string.IsNullOrWhiteSpace(f.ErrorMessage))
            ? string.Join(PB.bo(), ve.Errors
                .Select(f => f.ErrorMessage)
                .Where(m => !string.IsNullOrWhiteSpace(m))
                .Distinct())
            : exception.Message;
}
