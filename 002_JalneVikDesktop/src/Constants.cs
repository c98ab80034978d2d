namespace JalneVik.Desktop;

/// <summary>
/// The text keys of the customer analytics tab and the keys the connection-lost dialog reads (not
/// in the first commit; written from their callers): each the key's own name, but for the axis-title
/// separator and the settings keys.
/// </summary>
public static class Constants
{
    public static class AnalyticsUI
    {
        public const string G = "G";
        public const string H = "H";
        public const string I = "I";
        public const string J = "J";
        public const string K = "K";
        public const string L = "L";
        public const string M = "M";
        public const string P = "P";
        public const string Y = "Y";
    }

    /// <summary>The classification keys the analytics data counts customers under.</summary>
    public static class CustomerTypes
    {
        public const string Loyal = "Loyal";
        public const string Regular = "Regular";
    }

    public static class Operations
    {
        public const string C = "C";
        public const string H = "H";
        public const string I = "I";
        public const string L = "L";
        public const string M = "M";
        public const string N = "N";
        public const string O = "O";
        public const string P = "P";
        public const string Q = "Q";
        /// <summary>Takes the place of the spaces in a vertical axis title: one word a line.</summary>
        public const string S = "\n";
    }

    public static class States
    {
        public const string C = "C";
    }

    /// <summary>The store's branding as the settings screen saves it (the connection-lost dialog).</summary>
    public static class SettingKeys
    {
        public const string STORE_NAME = JalneVik.Core.Constants.SettingsKeys.CompanyName;
        public const string STORE_LOGO_PATH = JalneVik.Core.Constants.SettingsKeys.LogoPath;
    }
}
