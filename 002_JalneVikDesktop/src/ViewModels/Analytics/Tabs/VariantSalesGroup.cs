namespace JalneVik.Desktop.ViewModels.Analytics.Tabs;

/// <summary>How the variant sales tab groups its lines (its GroupIndex); any other index groups by variant.</summary>
public enum VariantSalesGroup
{
    Variant,
    Size,
    Color,
    Brand,
    Category
}
