using FluentValidation;

namespace JalneVik.Application.Services;

public static partial class UserErrors
{
    // Validation failures carry their own texts from the registered validators: the distinct
    // non-empty messages, one a line. Any other exception shows its Message.
    public static string Text(Exception exception) =>
        exception is ValidationException ve && ve.Errors.Any(f => !string.IsNullOrWhiteSpace(f.ErrorMessage))
            ? string.Join(Environment.NewLine, ve.Errors
                .Select(f => f.ErrorMessage)
                .Where(m => !string.IsNullOrWhiteSpace(m))
                .Distinct())
            : exception.Message;
}
