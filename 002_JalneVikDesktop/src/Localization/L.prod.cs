namespace JalneVik.Desktop.Localization;

/// <summary>Text keys of the discount badges (DiscountedProductItem), each the key's own name.</summary>
public static partial class L
{
    public const string PctOff = "PctOff";
    public const string ZMOff = "ZMOff";
}
