using JalneVik.Core.Entities;

namespace JalneVik.Server;

/// <summary>
/// The price a scanned code sells at: the product's prices together with the barcode and the
/// unit the code names, and the promotions that currently apply to the product.
/// </summary>
internal static class PriceTag
{
    public static object Of(Product product, string? code)
    {
        // The code may be one of the product's barcodes, or the barcode of one of its units;
        // a barcode that points to a unit brings that unit along.
        var barcode = product.Barcodes.FirstOrDefault(b => b.Barcode == code);
        var unit = product.Units.FirstOrDefault(u => u.Barcode == code)
                ?? product.Units.FirstOrDefault(u => u.Id == barcode?.ProductUnitId);
        // A code that names a unit follows that unit's wholesale switch; any other code
        // follows the product's own.
        var wholesale = unit?.IsWholesaleActive ?? product.IsWholesaleActive;
        var now = DateTime.UtcNow;
        return new
        {
            product.Id,
            product.Name,
            product.ImagePath,
            product.BaseUnitName,
            product.IsSoldByWeight,
            product.IsWholesaleActive,
            product.RetailPrice,
            WholesalePrice = wholesale ? product.WholesalePrice : null,
            product.PricePerGram,
            WholesalePricePerGram = wholesale ? product.WholesalePricePerGram : null,
            Barcodes = product.Barcodes.Where(b => b == barcode).Select(b => new { b.Barcode, b.ProductUnitId }).ToArray(),
            Units = product.Units.Where(u => u == unit).Select(u => new
            {
                u.Id, u.UnitName, u.UnitNameAr, u.UnitNameFr, u.Barcode, u.ConversionFactor,
                u.RetailPrice,
                WholesalePrice = u.IsWholesaleActive ? u.WholesalePrice : null,
                u.IsWholesaleActive
            }).ToArray(),
            Promotions = product.Promotions
                .Where(p => p.IsActive && p.ProductVariantId is null
                         && p.StartDate <= now && (p.EndDate is null || p.EndDate >= now))
                .Select(p => new { p.IsActive, p.AppliesTo, p.DiscountType, p.DiscountValue, p.StartDate, p.EndDate }).ToArray()
        };
    }
}
