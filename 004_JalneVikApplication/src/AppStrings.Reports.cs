namespace JalneVik.Application;

/// <summary>
/// Text keys of the application layer; each key's value is its own name until translations ship.
/// </summary>
public static partial class AppStrings
{
    public const string Unknown = "Unknown";
}
