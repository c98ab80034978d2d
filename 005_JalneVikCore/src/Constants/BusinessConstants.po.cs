namespace JalneVik.Core.Constants;

/// <summary>
/// Fixed values of the business rules.
/// </summary>
public static partial class BusinessConstants
{
    /// <summary>Time stamps written into notes the user reads (void notes of supplier payments).</summary>
    public const string UiTimestampFormat = "yyyy-MM-dd HH:mm";
}
