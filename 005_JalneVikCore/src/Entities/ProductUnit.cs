using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Reflection;

namespace JalneVik.Core.Entities;

/// <summary>
/// Each product has ONE base unit (where Stock is tracked) plus optional larger packaging units
/// with their own prices and barcodes. Conversion factor relative to base:
///   e.g. Base: Piece | Pack of 6 = 6 | Box of 12 = 12
/// </summary>
public class ProductUnit
{
    public int Id { get; set; }
    public int ProductId { get; set; }
    public string UnitName { get; set; } = string.Empty;     // Sentinel stored in DB for seeding--display names use localization
    /// <summary>
    /// Defaults to 1. Any value above 1 adds "x" and the factor to DisplayName.
    /// </summary>
    public decimal ConversionFactor { get; set; } = 1m;       // how many base units this unit contains
    public string? UnitNameAr { get; set; }                   // Arabic name for this unit
    public string? UnitNameFr { get; set; }                   // French name for this unit
    public decimal? RetailPrice { get; set; }
    public decimal? WholesalePrice { get; set; }
    public decimal PurchasePrice { get; set; }
    public bool IsBaseUnit { get; set; }
    public bool IsRetailActive { get; set; } = true;
    public bool IsWholesaleActive { get; set; } = true;
    public string? Barcode { get; set; }     // each unit can have its own barcode
    public decimal InStock { get; set; }     // packaged/closed stock in this unit

    [NotMapped]
    public string DisplayName
    {
        // The reflection lookups below run again on every read.
        get
        {
            // Blank, "Base" and default-piece sentinel names stand for the base unit.
            var isSentinelName = string.IsNullOrWhiteSpace(UnitName) || UnitName == "Base" || UnitName.Contains("Default Piece") || UnitName.Contains("DefaultPiece");
            // Try to use SmartUnitConverter.LocalizeDisplayName via service locator
            // (avoids adding dependency from JalneVik.Core to JalneVik.Desktop)
            try
            {
                // If the desktop assembly, App.Services, the service or the converter can't be
                // found, a lookup yields null and the plain fallback below runs.
                var appType = System.Type.GetType("JalneVik.Desktop.App, JalneVik.Desktop");
                var svcProvider = appType?.GetProperty("Services")?.GetValue(null) as System.IServiceProvider;
                var locSvcType = System.Type.GetType("JalneVik.Desktop.Services.ILocalizationService, JalneVik.Desktop");
                var converterType = System.Type.GetType("JalneVik.Desktop.Converters.SmartUnitConverter, JalneVik.Desktop");
                
                if (svcProvider != null && locSvcType != null && converterType != null)
                {
                    var locSvc = svcProvider.GetService(locSvcType);
                    // The signature must match (string, ILocalizationService, string) exactly.
                    // Otherwise null comes back and the fallback runs.
                    var miLocalize = converterType.GetMethod("LocalizeDisplayName", 
                        new[] { typeof(string), locSvcType, typeof(string) });
                    if (miLocalize != null)
                    {
                        // A "Pack" unit with factor 6 becomes "Packx6", and a factor of 2.5 gives
                        // "Packx2.5".
                        string rawUnit = ConversionFactor > 1
                            ? $"{UnitName}x{ConversionFactor:0.##}"
                            : UnitName;
                        // Blank, "Base" and default-piece sentinel names show as the product's
                        // base unit name, or "Piece" when Product isn't loaded.
                        if (isSentinelName)
                        {
                            var baseName = Product?.BaseUnitName ?? "Piece";
                            rawUnit = ConversionFactor > 1
                                ? $"{baseName}x{ConversionFactor:0.##}"
                                : baseName;
                        }
                        // A null result drops to the fallback. Exceptions from the converter are
                        // swallowed by the catch and also fall back.
                        var localized = (string?)miLocalize.Invoke(null, new object?[] { rawUnit, locSvc, null });
                        if (localized != null) return localized;
                    }
                }
            }
            catch { }

            // Fallback to simple logic
            var baseNameStr = Product?.BaseUnitName ?? "Piece";
            // Sentinel names map to the base unit name, and no localization is applied here.
            var unitNameStr = isSentinelName
                ? baseNameStr
                : UnitName;

            return ConversionFactor > 1
                ? $"{unitNameStr}x{ConversionFactor:0.##}"
                : unitNameStr;
        }
    }

    public bool IsDeleted { get; set; }

    public Product Product { get; set; } = null!;
}
