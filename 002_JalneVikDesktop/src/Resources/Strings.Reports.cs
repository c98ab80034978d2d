namespace JalneVik.Desktop.Resources;

/// <summary>
/// Text keys of the screens; each key's value is its own name until translations ship.
/// </summary>
public static partial class Strings
{
    public static class Common
    {
        public const string Unnamed = "Common.Unnamed";
    }

    public static class HeaderMappings
    {
        public const string Size = "HeaderMappings.Size";
        public const string Color = "HeaderMappings.Color";
        public const string Brand = "HeaderMappings.Brand";
        public const string Category = "HeaderMappings.Category";
        public const string Product_Variant = "HeaderMappings.Product_Variant";
    }
}
