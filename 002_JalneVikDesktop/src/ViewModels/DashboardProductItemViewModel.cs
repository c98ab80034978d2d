/*
 * Wraps a Product for a dashboard list, exposing its name, stock, a stock-versus-minimum
 * percentage and text forms of stock and sold amounts. Both display properties follow one path:
 * weight-sold products are shown divided by 1000 or unchanged depending on App.WeightUnitDisplay,
 * and other products use their localized base unit name.
 */
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.ViewModels;

public class DashboardProductItemViewModel
{
    private readonly Product _product;
    private decimal _totalSold;
    private double _salesProgress;

    /// <summary>
    /// Falls back to the key itself when there is no service provider, no localization service, or
    /// a null translation.
    /// </summary>
    private static string Loc(string key) =>
        (App.Services?.GetService(typeof(Services.ILocalizationService)) as Services.ILocalizationService)?.Get(key) ?? key;

    public Product Product => _product;
    public string Name => Product.Name;
    public decimal Quantity => Product.Quantity;
    /// <summary>
    /// Quantity over MinStockLevel, clamped to 0–100: 5 of a minimum 20 gives 25, and 40 of 20
    /// gives 100. A minimum of zero or less yields 0, which avoids dividing by zero.
    /// </summary>
    public double StockProgress => Product.MinStockLevel > 0
        ? Math.Max(0, Math.Min(100, (double)(Product.Quantity / Product.MinStockLevel) * 100))
        : 0;

    public string StockDisplay
    {
        get
        {
            var localizedUnit = Converters.SmartUnitConverter.LocalizeUnitName(Product.BaseUnitName, App.Services?.GetService(typeof(Services.ILocalizationService)) as Services.ILocalizationService);
            if (Product.IsSoldByWeight)
            {
                // When the setting matches kRxbOF(), 2500 is shown as 2.5; G29 drops trailing
                // zeros.
                if (App.WeightUnitDisplay == _PJ.GJlJYf.kRxbOF())
                    return $"{Product.Quantity / 1000m:G29} {Loc(_PJ.GJlJYf.wlUOLG())}";
                return $"{Product.Quantity:G29} {Loc(_PJ.GJlJYf.UFrCet())}";
            }
            return $"{Product.Quantity:G29} {localizedUnit}";
        }
    }

    public decimal TotalSold
    {
        get => _totalSold;
        set => _totalSold = value;
    }

    public double SalesProgress
    {
        get => _salesProgress;
        set => _salesProgress = value;
    }
    public string TotalSoldDisplay
    {
        get
        {
            var localizedUnit = Converters.SmartUnitConverter.LocalizeUnitName(Product.BaseUnitName, App.Services?.GetService(typeof(Services.ILocalizationService)) as Services.ILocalizationService);
            if (Product.IsSoldByWeight)
            {
                if (App.WeightUnitDisplay == _PJ.GJlJYf.kRxbOF())
                    return $"{TotalSold / 1000m:G29} {Loc(_PJ.GJlJYf.wlUOLG())}";
                return $"{TotalSold:G29} {Loc(_PJ.GJlJYf.UFrCet())}";
            }
            return $"{TotalSold:G29} {localizedUnit}";
        }
    }

    /// <summary>
    /// SalesProgress starts at 0 until a caller sets it.
    /// </summary>
    public DashboardProductItemViewModel(Product product, decimal totalSold = 0)
    {
        _product = product;
        _totalSold = totalSold;
    }
}
