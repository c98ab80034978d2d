namespace JalneVik.Desktop;

/// <summary>Keys read by the desktop's shared screens.</summary>
public static partial class Constants
{
    /// <summary>The store's branding settings the connection-lost dialog shows (the keys the settings screen saves).</summary>
    public static class SettingKeys
    {
        public const string STORE_NAME = JalneVik.Core.Constants.SettingsKeys.CompanyName;
        public const string STORE_LOGO_PATH = JalneVik.Core.Constants.SettingsKeys.LogoPath;
    }
}
