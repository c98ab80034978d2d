namespace JalneVik.Desktop.ViewModels.Shared;

/// <summary>Keys the connection-lost dialog reads (it names them <c>Constants.SettingKeys</c>).</summary>
internal static class Constants
{
    /// <summary>The store's branding as the settings screen saves it.</summary>
    internal static class SettingKeys
    {
        public const string STORE_NAME = JalneVik.Core.Constants.SettingsKeys.CompanyName;
        public const string STORE_LOGO_PATH = JalneVik.Core.Constants.SettingsKeys.LogoPath;
    }
}
