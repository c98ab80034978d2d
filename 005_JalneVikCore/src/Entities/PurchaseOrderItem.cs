/*
 * One purchase order line: product, optional variant and unit, quantities ordered and received,
 * cost, and name snapshots. DisplayName builds a unit label that shows the base unit when the
 * recorded unit looks generic and appends the conversion factor. To recognise localized generic
 * names, it looks up the desktop localization service by type name at runtime. If that lookup
 * fails, only the fixed-string checks remain.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace JalneVik.Core.Entities;

public class PurchaseOrderItem
{
    public int Id { get; set; }
    public int PurchaseOrderId { get; set; }
    public int ProductId { get; set; }
    public int? ProductVariantId { get; set; }
    public string? VariantSizeName { get; set; }
    public string? VariantColorName { get; set; }
    public int? ProductUnitId { get; set; }
    public string? UnitName { get; set; }
    public decimal Quantity { get; set; }
    public decimal ReceivedQuantity { get; set; }
    public decimal UnitCost { get; set; }
    public decimal Total { get; set; }
    /// <summary>
    /// Defaults to 1; DisplayName appends the factor only when it is above 1.
    /// </summary>
    public decimal ConversionFactor { get; set; } = 1;

    // Snapshot of the base unit name at the time of this order (prevents drift if product changes later)
    public string? BaseUnitName { get; set; }

    // Display name with fallback to snapshot BaseUnitName
    [NotMapped]
    public string DisplayName
    {
        get
        {
            // The fallback chain is the snapshot, then the product's current base unit, then
            // "Piece"; the null-conditional covers a Product that was never loaded.
            string safeBase = BaseUnitName ?? Product?.BaseUnitName ?? "Piece";

            // Resolve localized piece terms to check if unit name is the generic default
            string? pieceTerm = null;
            string? legacyTerm = null;
            // Reads the static Services property of the desktop App type and calls the
            // localization service's Get(key, "ar") by reflection. Any failure is swallowed and
            // leaves both terms null.
            try
            {
                var type = Type.GetType("JalneVik.Desktop.App, JalneVik.Desktop");
                var servicesProp = type?.GetProperty("Services");
                var provider = (IServiceProvider?)servicesProp?.GetValue(null);

                var locType = Type.GetType("JalneVik.Desktop.Services.ILocalizationService, JalneVik.Desktop");
                if (locType != null && provider != null)
                {
                    var service = provider.GetService(locType);
                    var getMethod = service?.GetType().GetMethod("Get", new[] { typeof(string), typeof(string) });
                    pieceTerm = (string?)getMethod?.Invoke(service, new object[] { "Print_UnitPiece", "ar" });
                    legacyTerm = (string?)getMethod?.Invoke(service, new object[] { "PurchaseOrderItem_Legacy_039", "ar" });
                }
            }
            catch { }

            // A unit counts as generic if it is blank, if it contains a default-piece marker, or
            // if it equals "Base" exactly. It also counts as generic if it contains the localized
            // piece term or its one-letter variant, matches the legacy term, or contains one of
            // the two fixed Arabic fragments. All comparisons are case-sensitive.
            bool isDefaultGenericUnit =
                string.IsNullOrWhiteSpace(UnitName) ||
                UnitName.Contains("Default Piece") ||
                UnitName.Contains("DefaultPiece") ||
                UnitName == "Base" ||
                (pieceTerm != null && (UnitName.Contains(pieceTerm) || UnitName.Contains(pieceTerm.Replace("ة", "ه")))) ||
                (legacyTerm != null && (UnitName == legacyTerm || UnitName.Contains(legacyTerm))) ||
                UnitName.Contains("حبة/") ||
                UnitName.Contains("قطعة");

            // Generic units show the base unit name; any other recorded unit name is shown as
            // stored.
            string name = isDefaultGenericUnit
                ? safeBase
                : (UnitName ?? "Piece");

            // Example: "Box" with factor 12 gives "Box (x12)", factor 1.333 gives "Box (x1.33)",
            // and factor 1 gives "Box".
            return ConversionFactor > 1 ? $"{name} (x{ConversionFactor:0.##})" : name;
        }
    }

    // Navigation
    public PurchaseOrder PurchaseOrder { get; set; } = null!;
    public Product Product { get; set; } = null!;
    public ProductUnit? ProductUnit { get; set; }
    public ProductVariant? ProductVariant { get; set; }
}
