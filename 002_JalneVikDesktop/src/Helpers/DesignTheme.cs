namespace JalneVik.Desktop.Helpers;

/// <summary>
/// The theme's accent colours as hex, for view-model values bound as brushes.
/// </summary>
internal static class DesignTheme
{
    public const string PrimaryHex = "#2563EB";
    public const string PrimarySoftHex = "#DBEAFE";
    public const string SuccessHex = "#059669";
    public const string SuccessSoftHex = "#D1FAE5";
    public const string WarningHex = "#D97706";
    public const string WarningSoftHex = "#FEF3C7";
}
