namespace JalneVik.Application.Common;

/// <summary>
/// Text keys of the refusals the services raise (the program shows the key until translations ship).
/// </summary>
public static partial class AppTextCatalog
{
    public const string AmountGreaterThan0 = "AmountGreaterThan0";
}
