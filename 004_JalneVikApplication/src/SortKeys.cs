namespace JalneVik.Application;

/// <summary>The keys the variant stock list sorts by, each the key's own name.</summary>
public static class SortKeys
{
    public const string Size = "Size";
    public const string Color = "Color";
    public const string Quantity = "Quantity";
}
