namespace JalneVik.Desktop.Helpers;

/// <summary>Patterns the forms check typed values against.</summary>
internal static class ValidationPatterns
{
    /// <summary>Digits with an optional leading +, spaces and dashes; 6 to 20 characters.</summary>
    public const string Phone = @"^\+?[0-9][0-9 \-]{5,19}$";
}
