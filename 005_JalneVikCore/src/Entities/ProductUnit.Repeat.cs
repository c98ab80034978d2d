using System.ComponentModel.DataAnnotations.Schema;

namespace JalneVik.Core.Entities;

public class ProductUnit
{
    public int Id { get; set; }
    public int ProductId { get; set; }
    
    /// <summary>
    /// The name of the unit (e.g. 'Default Primary Unit' or 'Carton')
    /// </summary>
    public string UnitName { get; set; } = string.Empty;

    /// <summary>
    /// Localized names for the unit (Arabic and French)
    /// </summary>
    public string? UnitNameAr { get; set; }
    public string? UnitNameFr { get; set; }
    
    /// <summary>
    /// The multiplier from the base quantity (e.g. 10 Cartons = 120 Items -> factor = 12)
    /// </summary>
    public decimal ConversionFactor { get; set; } = 1; // How many base units make up this unit
    
    /// <summary>
    /// Selling price for this specific unit.
    /// </summary>
    public decimal? RetailPrice { get; set; }
    
    /// <summary>
    /// Wholesale selling price for this specific unit.
    /// </summary>
    public decimal? WholesalePrice { get; set; }
    
    /// <summary>
    /// Cost price for this specific unit.
    /// </summary>
    public decimal PurchasePrice { get; set; }
    
    public bool IsBaseUnit { get; set; }
    public bool IsRetailActive { get; set; } = true;
    public bool IsWholesaleActive { get; set; } = true;
    
    /// <summary>
    /// Barcode directly attached to this specific size/carton.
    /// </summary>
    public string? Barcode { get; set; }
    
    // Independent physical stock
    public decimal InStock { get; set; }
    
    // Lifecycle
    public bool IsDeleted { get; set; }

    // Navigation
    public Product Product { get; set; } = null!;

    [NotMapped]
    public string DisplayName
    {
        get
        {
            // Blank, "Base" and default-piece sentinel names stand for the base unit.
            var isSentinelName = string.IsNullOrWhiteSpace(UnitName) || UnitName == "Base" || UnitName.Contains("Default Piece") || UnitName.Contains("DefaultPiece");
            // Attempt to resolve localization service to keep it clean
            try
            {
                var type = Type.GetType("JalneVik.Desktop.App, JalneVik.Desktop");
                var servicesProp = type?.GetProperty("Services");
                var provider = (IServiceProvider?)servicesProp?.GetValue(null);
                
                var locType = Type.GetType("JalneVik.Desktop.Services.ILocalizationService, JalneVik.Desktop");
                var converterType = Type.GetType("JalneVik.Desktop.Converters.SmartUnitConverter, JalneVik.Desktop");

                if (provider != null && locType != null && converterType != null)
                {
                    var service = provider.GetService(locType);
                    var localizeMethod = converterType.GetMethod("LocalizeDisplayName", new[] { typeof(string), locType, typeof(string) });
                    
                    if (localizeMethod != null)
                    {
                        var rawVal = ConversionFactor > 1 ? $"{UnitName}x{ConversionFactor:0.##}" : UnitName;
                        if (isSentinelName)
                        {
                            var baseName = Product?.BaseUnitName ?? "Piece";
                            rawVal = ConversionFactor > 1 ? $"{baseName}x{ConversionFactor:0.##}" : baseName;
                        }

                        var localized = (string?)localizeMethod.Invoke(null, new object[] { rawVal, service!, null! });
                        if (localized != null) return localized;
                    }
                }
            }
            catch { }

            var safeBaseName = Product?.BaseUnitName ?? "Piece";
            var name = isSentinelName ? safeBaseName : UnitName;
            return ConversionFactor > 1 ? $"{name}x{ConversionFactor:0.##}" : name;
        }
    }
}
