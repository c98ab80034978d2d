namespace JalneVik.Core.Constants;

/// <summary>
/// Names of the cash drawer settings (the names the services read).
/// </summary>
public static partial class SettingsKeys
{
    public const string CashDrawerEnabled = "CashDrawer.IsEnabled";
    public const string CashDrawerIsShared = "CashDrawer.IsShared";
    public const string CashDrawerDefaultOpeningBalance = "CashDrawer.DefaultOpeningBalance";
}
