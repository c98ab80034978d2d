namespace JalneVik.Desktop.ViewModels.Promotions;

/// <summary>Text keys of the customer offers window, each its own name.</summary>
internal static class SLKey
{
    public const string Loading = "Loading";
    public const string NoOffersAvailableCurrentlyExclam = "NoOffersAvailableCurrentlyExclam";
    public const string BundleDeal = "BundleDeal";
    public const string Retail = "Retail";
    public const string Wholesale = "Wholesale";
    public const string Special = "Special";
}

/// <summary>The badge colours of the customer offers window.</summary>
internal static class SystemColors
{
    internal static class Entry
    {
        public const string SaleBadgeColor = "#F59E0B";
        public const string Background = "#FFFFFF";
        /// <summary>Which of <see cref="Inset.And"/> the special badge takes.</summary>
        public const int SaleBadgeUsageCount = 0;
    }

    internal static class Click
    {
        public const string BtnActive = "#2563EB";
        public const string Btn = "#FFFFFF";
    }

    internal static class Inset
    {
        public static readonly string[] And = { "#7C3AED" };
    }

    internal static class Text
    {
        public const string BtnCancel = "#FFFFFF";
    }
}
