namespace JalneVik.Application.DTOs;

/// <summary>
/// صاحب الباركود في تقرير تعارضات الباركود — إما تعريف المنتج نفسه (الباركود على
/// الإصدار/المنتج مباشرة) أو واحدة في كتالوج الوحدات. Kind يميز النوع،
/// و <see cref="VariantId"/>/<see cref="VariantName"/> يُعبآن فقط عندما يكون الصاحب
/// فئة عرض (<see cref="KindVariant"/>).
/// </summary>
public class BarcodeOwner
{
    /// <summary>
    /// Kind holds one of these three strings and starts as KindProduct when not set.
    /// </summary>
    public const string KindProduct = "Product";
    public const string KindUnit = "Unit";
    public const string KindVariant = "Variant";

    public string Kind { get; set; } = KindProduct;
    public string Barcode { get; set; } = string.Empty;
    public int ProductId { get; set; }
    public string ProductName { get; set; } = string.Empty;
    public int? VariantId { get; set; }
    public string? VariantName { get; set; }
    /// <summary>أرشف أو حُذف.</summary>
    public bool IsInactiveOrRemoved { get; set; }

    /// <summary>النص المعروض لصاحب التعارض.</summary>
    public string Describe()
    {
        // The suffix keys off VariantName, not Kind, so a Variant owner without a name prints only
        // the product name.
        if (!string.IsNullOrEmpty(VariantName))
            return ProductName + " — " + VariantName + " [الفئة]";
        return ProductName;
    }
}
