/*
 * Drives a price-history chart and summary figures for one product, or for the overall history
 * handed in by the analytics screen. Typing in the search box runs a product search merged with
 * matching service-catalog entries. Picking a result builds that product's unit list and loads its
 * price history from the reporting service for the date range last given to LoadData. Initialize
 * must supply both services first, or search and loading return early. _isInitializing mutes the
 * search and product change handlers while SelectProduct writes those properties, and
 * _searchVersion drops results from searches that were overtaken.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.Kernel;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Avalonia;
using Serilog;
using SkiaSharp;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Utilities;
using System;
using JalneVik.Desktop.ViewModels.Analytics;

namespace JalneVik.Desktop.ViewModels.Analytics.Tabs;

public partial class PriceFluctuationViewModel : ViewModelBase
{
    /// <summary>
    /// Both stay null until Initialize runs; every method that needs one checks for null and
    /// returns early.
    /// </summary>
    private IProductService? _productService;
    private IReportingService? _reportingService;

    [ObservableProperty]
    private ObservableCollection<ISeries> _priceHistorySeries = new();

    [ObservableProperty]
    private Axis[] _xAxesPriceHistory = System.Array.Empty<Axis>();

    [ObservableProperty]
    private Axis[] _yAxesPriceHistory = System.Array.Empty<Axis>();

    [ObservableProperty]
    private ObservableCollection<RectangularSection> _chartSections = new();

    /// <summary>
    /// Each summary starts at the same localized placeholder that UpdatePriceHistoryUI writes back
    /// whenever there is no usable data.
    /// </summary>
    [ObservableProperty] private string _highestPrice = AppResources.Localization.Translations.DAT_0159_ECARD;
    [ObservableProperty] private string _lowestPrice = AppResources.Localization.Translations.DAT_0159_ECARD;
    [ObservableProperty] private string _averagePrice = AppResources.Localization.Translations.DAT_0159_ECARD;
    [ObservableProperty] private string _averageProfit = AppResources.Localization.Translations.DAT_0159_ECARD;
    [ObservableProperty] private string _averageProfitPct = AppResources.Localization.Translations.DAT_0159_ECARD;
    [ObservableProperty]
    private string _searchText = string.Empty;

    [ObservableProperty]
    private ObservableCollection<Product> _searchResults = new();

    [ObservableProperty]
    private Product? _selectedProduct;

    [ObservableProperty]
    private ObservableCollection<ProductUnit> _units = new();

    [ObservableProperty]
    private ProductUnit? _selectedUnit;

    [ObservableProperty]
    private bool _isSearching;

    [ObservableProperty]
    private bool _hasResults;

    [ObservableProperty]
    private bool _hasTrendData;

    /// <summary>
    /// Set only by LoadData and reused both by LoadPriceHistoryAsync and by the aggregation
    /// grouping; until LoadData runs they hold default DateTime values.
    /// </summary>
    private DateTime _startDate;
    private DateTime _endDate;
    /// <summary>
    /// True while SelectProduct writes SearchText and SelectedProduct, so their change handlers
    /// neither start a new search nor re-enter SelectProduct.
    /// </summary>
    private bool _isInitializing;
    /// <summary>
    /// Incremented by each search and by clearing the text; a search keeps the number it took and
    /// publishes results only if that number is still current.
    /// </summary>
    private int _searchVersion;

    /// <summary>
    /// Resolves the localization service on each call and falls back to the key itself when the
    /// service or the translation is missing.
    /// </summary>
    private string T(string key)
    {
        return (App.Services?.GetService(typeof(JalneVik.Desktop.Services.ILocalizationService)) as JalneVik.Desktop.Services.ILocalizationService)?.Get(key) ?? key;
    }

    public void Initialize(IProductService productService, IReportingService reportingService)
    {
        _productService = productService;
        _reportingService = reportingService;
    }

    /// <summary>
    /// With a product selected, the passed data is ignored and that product's history is reloaded
    /// for the new range without awaiting; otherwise the overall PriceHistory from the DTO is
    /// charted.
    /// </summary>
    public void LoadData(AnalyticsDataDto data, DateTime start, DateTime end)
    {
        _startDate = start;
        _endDate = end;

        if (SelectedProduct != null)
        {
            _ = LoadPriceHistoryAsync();
            return;
        }

        Log.Information(AppResources.Localization.Translations.DAT_0160_Mv7);
        UpdatePriceHistoryUI(data.PriceHistory);
    }

    partial void OnSearchTextChanged(string value)
    {
        if (_isInitializing) return;
        if (string.IsNullOrWhiteSpace(value) || value.Length < 1)
        {
            // A search still running for the erased text must not fill the list again.
            _searchVersion++;
            IsSearching = false;
            SearchResults.Clear();
            HasResults = false;
            return;
        }

        // The term is trimmed and upper-cased invariantly, so " milk " is searched as "MILK"; the
        // search runs without being awaited.
        var term = value.Trim().ToUpperInvariant();
        _ = SearchProductsAsync(term);
    }

    partial void OnSelectedProductChanged(Product? value)
    {
        if (_isInitializing) return;
        // Clearing the selection (null) loads nothing, so the previous chart stays.
        if (value != null) _ = SelectProduct(value);
    }

    partial void OnSelectedUnitChanged(ProductUnit? value)
    {
        // Unlike the other handlers this is not muted by _isInitializing, so the SelectedUnit
        // assignment inside SelectProduct also starts a load.
        if (value != null) _ = LoadPriceHistoryAsync();
    }

    private async Task SearchProductsAsync(string term)
    {
        if (_productService == null) return;
        // The version is claimed before any await. If "A" takes 1 and "AB" then takes 2, results
        // for "A" arrive with 1 ≠ 2 and are dropped.
        var version = ++_searchVersion;
        IsSearching = true;
        try
        {
            // Products are searched with the term returned by PriceSuffix.SearchTermAsync, while
            // services are matched against the original term.
            var termEn = await Services.PriceSuffix.SearchTermAsync(_productService, term);
            var results = await _productService.SearchAsync(termEn);
            // Results hold at most 10 products followed by at most 5 services, so no more than 15
            // rows.
            var qProducts = results.Take(10);

            var services = await GetMatchingServicesAsync(term);
            // Checked after both awaits, since a newer search may have started during either one.
            if (version != _searchVersion) return;

            SearchResults = new ObservableCollection<Product>(qProducts.Concat(services));
            HasResults = SearchResults.Any();
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Product search failed for {Term}", term);
        }
        finally
        {
            // Resets the busy flag for the latest search, even when a search call throws.
            if (version == _searchVersion) IsSearching = false;
        }
    }

    /// <summary>
    /// Wraps services from the catalog, inactive ones included, as Product rows with a negated Id,
    /// so service 7 appears as Id -7. Matching is a case-insensitive substring test, so the
    /// upper-cased term still matches. A missing catalog or a failed call yields an empty list, and
    /// the product results are still shown.
    /// </summary>
    private static async Task<List<Product>> GetMatchingServicesAsync(string term)
    {
        var servicesCatalog = App.Services?.GetService(typeof(JalneVik.Application.Interfaces.IServicesCatalogService)) as JalneVik.Application.Interfaces.IServicesCatalogService;
        if (servicesCatalog == null) return new List<Product>();
        try
        {
            var allServices = await servicesCatalog.GetServicesAsync(includeInactive: true);
            return allServices.Where(s => s.Name.Contains(term, StringComparison.OrdinalIgnoreCase))
                .Take(5)
                .Select(s => new Product
                {
                    Id = -s.Id,
                    Name = s.Name,
                    BaseUnitName = "",
                    RetailPrice = s.Price
                }).ToList();
        }
        catch (Exception ex)
        {
            Serilog.Log.Warning(ex, JalneVik.Core.CoreResources.DAT_3402_j9f);
            return new List<Product>();
        }
    }

    [RelayCommand]
    public async Task SelectProduct(Product product)
    {
        // Raised before any property write so the change handlers skip; the finally clears it even
        // if a later step throws.
        _isInitializing = true;
        try
        {
            SelectedProduct = product;
            // Written only when different, so an unchanged text raises no change notification.
            if (SearchText != product.Name) SearchText = product.Name;
            HasResults = false;

            // Build unit list: base unit + additional units
            var units = new List<ProductUnit>();
            var loc = App.Services?.GetService(typeof(JalneVik.Desktop.Services.ILocalizationService)) as JalneVik.Desktop.Services.ILocalizationService;
            var baseUnitLocalized = JalneVik.Desktop.Converters.SmartUnitConverter.LocalizeUnitName(product.BaseUnitName, loc);
            // The base unit has no row of its own, so one is synthesized with Id 0, conversion
            // factor 1 and the product's own prices; both name fields get the same localized name.
            units.Add(new ProductUnit
            {
                Id = 0,
                UnitName = baseUnitLocalized,
                UnitNameAr = baseUnitLocalized,
                RetailPrice = product.RetailPrice,
                PurchasePrice = product.PurchasePrice,
                Product = product,
                ProductId = product.Id,
                ConversionFactor = 1m
            });

            // Add non-deleted additional units
            if (product.Units != null)
            {
                // Soft-deleted units are left out of the picker.
                units.AddRange(product.Units.Where(u => !u.IsDeleted));
            }

            Units = new ObservableCollection<ProductUnit>(units);
            // The base unit is always first, so it is the default selection.
            SelectedUnit = Units.FirstOrDefault();

            await LoadPriceHistoryAsync();
        }
        finally
        {
            _isInitializing = false;
        }
    }

    private async Task LoadPriceHistoryAsync()
    {
        // Returns silently until Initialize has run and a product is selected.
        if (_reportingService == null || SelectedProduct == null) return;
        try
        {
            // A unit Id of 0 (the synthesized base unit) and a null unit are both sent as null, so
            // the request carries no unit filter.
            var history = await _reportingService.GetProductPriceHistoryAsync(
                SelectedProduct.Id,
                SelectedUnit?.Id == 0 ? null : SelectedUnit?.Id,
                _startDate, _endDate);
            UpdatePriceHistoryUI(history);
        }
        catch (Exception ex)
        {
            // Failures are only logged with the product Id, and the chart keeps its previous
            // contents.
            Log.Error(ex, AppResources.Localization.Translations.DAT_0161_PriceHistoryFai, SelectedProduct.Id);
        }
    }

    private void UpdatePriceHistoryUI(List<PricePointDto> history)
    {
        // Null or empty history clears the series and X axis and resets the summaries; the Y axis
        // and sections are left as they were.
        HasTrendData = history != null && history.Any();

        if (!HasTrendData)
        {
            PriceHistorySeries = new ObservableCollection<ISeries>();
            XAxesPriceHistory = System.Array.Empty<Axis>();
            HighestPrice = AppResources.Localization.Translations.DAT_0159_ECARD;
            LowestPrice = AppResources.Localization.Translations.DAT_0159_ECARD;
            AveragePrice = AppResources.Localization.Translations.DAT_0159_ECARD;
            AverageProfit = AppResources.Localization.Translations.DAT_0159_ECARD;
            AverageProfitPct = AppResources.Localization.Translations.DAT_0159_ECARD;
            return;
        }

        // Aggregate by appropriate grouping for long ranges
        var grouping = TimeAggregationHelper.GetBestGrouping(_startDate, _endDate);
        var aggregatedHistory = TimeAggregationHelper.AggregatePriceHistory(history!, grouping);

        // Span analytics from AGGREGATED data for consistent labels
        var buyPrices = aggregatedHistory.Select(p => (double)p.BuyPrice).ToList();
        var sellPrices = aggregatedHistory.Select(p => (double)p.SellPrice).ToList();
        var profits = aggregatedHistory.Select(p => (double)(p.SellPrice - p.BuyPrice)).ToList();

        var labels = aggregatedHistory.Select(p => TimeAggregationHelper.GetLabel(p.Date, grouping)).ToArray();

        // Summary stats from raw data for accuracy
        var trendPrices = history!.Where(p => p.SellPrice > 0).Select(p => p.SellPrice).ToList();
        if (trendPrices.Any())
        {
            HighestPrice = trendPrices.Max().ToString("N2") + T(AppResources.Localization.Translations.DAT_0162_LE);
            LowestPrice = trendPrices.Min().ToString("N2") + T(AppResources.Localization.Translations.DAT_0162_LE);
            AveragePrice = trendPrices.Average().ToString("N2") + T(AppResources.Localization.Translations.DAT_0162_LE);

            // Profit needs both prices above zero. The percentage is average profit over average
            // buy price: rows (buy 8, sell 10) and (buy 12, sell 15) give 2.5 / 10 × 100 = 25.0.
            var validProfitRows = history.Where(p => p.SellPrice > 0 && p.BuyPrice > 0).ToList();
            if (validProfitRows.Any())
            {
                var avgProfit = validProfitRows.Average(p => p.SellPrice - p.BuyPrice);
                var avgProfitPct = (avgProfit / validProfitRows.Average(p => p.BuyPrice)) * 100;
                AverageProfit = avgProfit.ToString("N2") + T(AppResources.Localization.Translations.DAT_0162_LE);
                AverageProfitPct = avgProfitPct.ToString("N1") + AppResources.AppResources.DAT_B9E1_;
            }
            else
            {
                AverageProfit = AppResources.Localization.Translations.DAT_0159_ECARD;
                AverageProfitPct = AppResources.Localization.Translations.DAT_0159_ECARD;
            }
        }
        else
        {
            HighestPrice = AppResources.Localization.Translations.DAT_0159_ECARD;
            LowestPrice = AppResources.Localization.Translations.DAT_0159_ECARD;
            AveragePrice = AppResources.Localization.Translations.DAT_0159_ECARD;
            AverageProfit = AppResources.Localization.Translations.DAT_0159_ECARD;
            AverageProfitPct = AppResources.Localization.Translations.DAT_0159_ECARD;
        }

        // The Y span runs from the lowest aggregated profit (or 0) up to the highest sell, buy or
        // profit value (or 100 when all are empty).
        double minProfit = profits.Any() ? profits.Min() : 0;
        double maxPrice = 100;
        var maxValues = new List<double>();
        if (sellPrices.Any()) maxValues.Add(sellPrices.Max());
        if (buyPrices.Any()) maxValues.Add(buyPrices.Max());
        if (profits.Any()) maxValues.Add(profits.Max());
        if (maxValues.Any()) maxPrice = maxValues.Max();

        // Each side is padded by 20% of the span: a lowest profit of -5 and a maximum of 45 give a
        // span of 50 and limits of -15 to 55. A span of zero or less becomes 100, so all-zero data
        // shows -20 to 20.
        var range = maxPrice - minProfit;
        if (range <= 0) range = 100;
        var padding = range * 0.2;
        var topMax = maxPrice + padding;
        var bottomMin = minProfit - padding;

        YAxesPriceHistory = new[]
        {
            new Axis
            {
                // The localized title passes through the axis helper, and one resource string in
                // it is then replaced by another.
                Name = ArabicTextHelper.FixAxisTitle(T(AppResources.Localization.Translations.DAT_0165_Price)).Replace(AppResources.AppResources.DAT_8953_EG, AppResources.AppResources.DAT_6814_),
                NamePaint = AnalyticsChartTheme.AxisLabelsPaint,
                Labeler = value => value.ToString("N2"),
                LabelsPaint = AnalyticsChartTheme.AxisLabelsPaint,
                SeparatorsPaint = AnalyticsChartTheme.AxisSeparatorsPaint,
                MinLimit = bottomMin,
                MaxLimit = topMax
            }
        };

        // Profits are split across a profit line and a deficit line. Each index gets its value on
        // one line and a null on the other, so each line breaks where the other takes over.
        var buyPositive = new List<ObservablePoint>();
        var buyNegative = new List<ObservablePoint>();
        for (int i = 0; i < profits.Count; i++)
        {
            var b = profits[i];
            if (b > 0)
            {
                buyPositive.Add(new ObservablePoint(i, b));
                buyNegative.Add(new ObservablePoint(i, null));
            }
            else if (b < 0)
            {
                buyPositive.Add(new ObservablePoint(i, null));
                buyNegative.Add(new ObservablePoint(i, b));
            }
            else
            {
                // A zero profit is drawn on the profit line. When a neighbour is negative, the
                // deficit line gets zero points 0.0001 to either side, so it reaches the axis
                // before breaking at the null.
                buyPositive.Add(new ObservablePoint(i, 0));
                if (i > 0 && profits[i - 1] < 0) buyNegative.Add(new ObservablePoint(i - 0.0001, 0));
                buyNegative.Add(new ObservablePoint(i, null));
                if (i < profits.Count - 1 && profits[i + 1] < 0) buyNegative.Add(new ObservablePoint(i + 0.0001, 0));
            }

            // On a sign change between neighbours, the crossing is found by linear interpolation.
            // For profit 4 at i=2 and -2 at i=3, diff = -6 and zeroIdx = 2 - 4/(-6) ≈ 2.667. Both
            // lines get a zero point there, and because it lies between i and i+1 the points stay
            // in ascending X order.
            if (i < profits.Count - 1)
            {
                var nextB = profits[i + 1];
                if ((b > 0 && nextB < 0) || (b < 0 && nextB > 0))
                {
                    double diff = nextB - b;
                    double zeroIdx = i - b / diff;
                    buyPositive.Add(new ObservablePoint(zeroIdx, 0));
                    buyNegative.Add(new ObservablePoint(zeroIdx, 0));
                }
            }
        }

        // Sell and buy are plain doubles placed at index positions, while profit and deficit use
        // X/Y points so their fractional crossing points fall on the same index scale. The deficit
        // tooltip shows the absolute value.
        var chartSeries = new ObservableCollection<ISeries>
        {
            new LineSeries<double>
            {
                Values = sellPrices,
                Name = ArabicTextHelper.Fix(T(AppResources.Localization.Translations.DAT_0166_SellPrice)),
                YToolTipLabelFormatter = p => p.Coordinate.PrimaryValue.ToString("N2"),
                Stroke = AnalyticsChartTheme.PrimaryStroke(2),
                Fill = null,
                GeometrySize = 8,
                GeometryStroke = AnalyticsChartTheme.PrimaryStroke(2),
                GeometryFill = AnalyticsChartTheme.WhiteFill,
                LineSmoothness = 0.5
            },
            new LineSeries<double>
            {
                Values = buyPrices,
                Name = ArabicTextHelper.Fix(T(AppResources.Localization.Translations.DAT_0167_BuyPrice)),
                YToolTipLabelFormatter = p => p.Coordinate.PrimaryValue.ToString("N2"),
                Stroke = AnalyticsChartTheme.WarningStroke(2),
                Fill = null,
                GeometrySize = 8,
                GeometryStroke = AnalyticsChartTheme.WarningStroke(2),
                GeometryFill = AnalyticsChartTheme.WhiteFill,
                LineSmoothness = 0.5
            },
            new LineSeries<ObservablePoint>
            {
                Values = buyPositive,
                Name = ArabicTextHelper.Fix(T(AppResources.Localization.Translations.DAT_0168_ProfitOnSale)),
                YToolTipLabelFormatter = p => p.Coordinate.PrimaryValue.ToString("N2"),
                Stroke = AnalyticsChartTheme.SuccessStroke(2.5f),
                Fill = null,
                GeometrySize = 10,
                GeometryFill = AnalyticsChartTheme.WhiteFill,
                GeometryStroke = AnalyticsChartTheme.SuccessStroke(2.5f),
                LineSmoothness = 0.5
            },
            new LineSeries<ObservablePoint>
            {
                Values = buyNegative,
                Name = ArabicTextHelper.Fix(T(AppResources.Localization.Translations.DAT_0169_Deficit)),
                YToolTipLabelFormatter = p => Math.Abs(p.Coordinate.PrimaryValue).ToString("N2"),
                Stroke = AnalyticsChartTheme.DangerStroke(2.5f),
                Fill = null,
                GeometrySize = 10,
                GeometryFill = AnalyticsChartTheme.WhiteFill,
                GeometryStroke = AnalyticsChartTheme.DangerStroke(2.5f),
                LineSmoothness = 0.5
            }
        };

        PriceHistorySeries = chartSeries;

        // Labels come from the aggregated dates, so label i names point i of every series.
        XAxesPriceHistory = new[]
        {
            new Axis
            {
                Labels = labels,
                LabelsPaint = AnalyticsChartTheme.AxisLabelsPaint,
                SeparatorsPaint = AnalyticsChartTheme.AxisSeparatorsPaint
            }
        };

        // Sections are reset to an empty collection on every update that has data.
        ChartSections = new ObservableCollection<RectangularSection>();
    }
}
