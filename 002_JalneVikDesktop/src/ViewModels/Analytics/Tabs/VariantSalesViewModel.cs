using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Desktop.ViewModels.Products;
using JalneVik.Desktop.ViewModels.Reports;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.Analytics.Tabs;

/// <summary>
/// مبيعات المتغيّرات مجمّعة حسب المتغيّر أو المقاس أو اللون أو العلامة أو الفئة:
/// صفوف المتغيّر واللون تحمل معاينة <see cref="IBrush"/> جاهزة، والمفاتيح الفارغة
/// تُعرض باسم مقروء بدل أن تبقى فارغة.
/// </summary>
public partial class VariantSalesViewModel : ViewModelBase
{
    private List<VariantSalesLineDto> _all = new();
    private IReportingService? _reporting;
    private IDialogService? _dialog;   // load errors surface as a toast.
    private IErrorTranslationService? _errors;

    [ObservableProperty] private ObservableCollection<VariantSalesRow> _rows = new();
    [ObservableProperty] private int _groupIndex;
    [ObservableProperty] private int _sortIndex;                  // 0 الكمية · 1 الإيراد · 2 الربح · 3 الاسم
    [ObservableProperty] private string _searchText = string.Empty;
    [ObservableProperty] private bool _hasData;
    [ObservableProperty] private bool _isLoading;

    // الإجماليات المعروضة (بعد الفلترة).
    [ObservableProperty] private decimal _totalQuantity;
    [ObservableProperty] private decimal _totalRevenue;
    [ObservableProperty] private decimal _totalCost;
    [ObservableProperty] private decimal _totalProfit;
    [ObservableProperty] private int _groupCount;
    [ObservableProperty] private string _firstColumnTitle = string.Empty;

    public void Initialize(
        IReportingService reporting,
        IDialogService dialogs,
        IErrorTranslationService errors)
    {
        _reporting = reporting;
        _dialog = dialogs;
        _errors = errors;
    }

    /// <summary>Loads the raw sales lines for the range once; filters/sorts/groups
    /// locally so chips and search stay responsive.</summary>
    public async Task LoadAsync(DateTime start, DateTime end)
    {
        // Does nothing until Initialize has run. A call made while a load is in progress is
        // dropped, not queued.
        if (_reporting is null || IsLoading) return;
        IsLoading = true;
        try
        {
            var lines = await _reporting.GetVariantSalesAsync(start, end);
            // _all is replaced only on success, so after a failed load the previous lines and rows
            // stay as they were.
            _all = lines;
            ApplyFilter();
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "[VariantSales] load failed");
            // Without an error translation service, the raw exception message is shown.
            _dialog?.ShowToast(
                T("reports.insights.load_error"),
                _errors?.GetFriendlyMessage(ex) ?? ex.Message,
                NotificationType.Error);
        }
        finally { IsLoading = false; }
    }

    private static IBrush? Brush(string? hex)
    {
        if (string.IsNullOrWhiteSpace(hex)) return null;
        try { return new SolidColorBrush(Color.Parse(hex)); }
        catch { return null; }   // لون غير صالح → بلا معاينة بدل أن يطيح بالصف.
    }

    /// <summary>Looks up a localized text; the key itself is returned when no
    /// localization service is available.</summary>
    private string T(string key)
        => (App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService)?.Get(key) ?? key;

    /// <summary>Group labels fall back to a readable placeholder when the key is
    /// blank (so names are never blank).</summary>
    private string Named(string value)
        => string.IsNullOrWhiteSpace(value)
            ? T(JalneVik.Desktop.Resources.Strings.Common.Unnamed) : value;

    /// <summary>Filters by the search text, groups by the selected mode (attaching
    /// the colour for the brush on colour rows), sorts, and recomputes the totals
    /// and per-row revenue share for the impact bars.</summary>
    public void ApplyFilter()
    {
        // Any GroupIndex other than Size, Color, Brand or Category falls back to variant grouping,
        // here and in the grouping below.
        FirstColumnTitle = (VariantSalesGroup)GroupIndex switch
        {
            VariantSalesGroup.Size => T(JalneVik.Desktop.Resources.Strings.HeaderMappings.Size),
            VariantSalesGroup.Color => T(JalneVik.Desktop.Resources.Strings.HeaderMappings.Color),
            VariantSalesGroup.Brand => T(JalneVik.Desktop.Resources.Strings.HeaderMappings.Brand),
            VariantSalesGroup.Category => T(JalneVik.Desktop.Resources.Strings.HeaderMappings.Category),
            _ => T(JalneVik.Desktop.Resources.Strings.HeaderMappings.Product_Variant),
        };

        IEnumerable<VariantSalesLineDto> src = _all;
        // A search of only whitespace counts as no search.
        var q = SearchText?.Trim();
        if (!string.IsNullOrEmpty(q))
            src = src.Where(v => v.ProductName.Contains(q, StringComparison.OrdinalIgnoreCase)
                              || v.BrandName.Contains(q, StringComparison.OrdinalIgnoreCase)
                              || v.SizeName.Contains(q, StringComparison.OrdinalIgnoreCase)
                              || v.ColorName.Contains(q, StringComparison.OrdinalIgnoreCase));

        // The per-row share needs the grand total, so we carry the group label +
        // colour + its sales summary until after summing.
        var groups = (VariantSalesGroup)GroupIndex switch
        {
            VariantSalesGroup.Size =>
                src.GroupBy(v => v.SizeName)
                   .Select(g => new Group(Named(g.Key), string.Empty, null, g)),
            VariantSalesGroup.Color =>
                src.GroupBy(v => v.ColorName)
                   .Select(g => new Group(Named(g.Key), string.Empty,
                        g.Select(v => v.ColorHex).FirstOrDefault(s => !string.IsNullOrEmpty(s)), g)),
            VariantSalesGroup.Brand =>
                src.GroupBy(v => v.BrandName)
                   .Select(g => new Group(Named(g.Key), string.Empty, null, g)),
            VariantSalesGroup.Category =>
                src.GroupBy(v => v.CategoryName)
                   .Select(g => new Group(Named(g.Key), string.Empty, null, g)),
            _ =>
                src.GroupBy(v => (v.ProductId, v.SizeName, v.ColorName))
                   .Select(g => new Group(
                        g.First().ProductName,
                        Lv(g.Key.SizeName, g.Key.ColorName),
                        g.Select(v => v.ColorHex).FirstOrDefault(s => !string.IsNullOrEmpty(s)),
                        g)),
        };

        // Variant groups are keyed on product id, size and colour, and take their label from the
        // first line. Two products with the same name therefore stay as separate rows. Colour
        // groups use the first non-empty hex among their lines. ToList runs the grouping once, so
        // the label lookups are not repeated by the sorts and sums below.
        var summarised = groups.Select(g => new
        {
            g.Label,
            g.Sub,
            g.Hex,
            Quantity = g.Lines.Sum(v => v.Quantity),
            Revenue = g.Lines.Sum(v => v.Revenue),
            Cost = g.Lines.Sum(v => v.Cost),
        }).ToList();

        // Any SortIndex outside 1–3 sorts by quantity. The name sort ignores the sub-label, so
        // rows with equal labels keep their grouping order.
        summarised = SortIndex switch
        {
            1 => summarised.OrderByDescending(s => s.Revenue).ToList(),
            2 => summarised.OrderByDescending(s => s.Revenue - s.Cost).ToList(),
            3 => summarised.OrderBy(s => s.Label, StringComparer.CurrentCultureIgnoreCase).ToList(),
            _ => summarised.OrderByDescending(s => s.Quantity).ToList(),
        };

        var totalRevenue = summarised.Sum(s => s.Revenue);

        // Only variant and colour rows get a swatch. An unparsable hex leaves the swatch empty.
        Rows = new ObservableCollection<VariantSalesRow>(summarised.Select(s =>
        {
            // Shares are taken of the visible (filtered) revenue. Groups with 300 and 100 give
            // 0.75 and 0.25, shown as "75.0 %" and "25.0 %". A total of zero or below gives every
            // row 0 instead of dividing. With negative group revenue a share can fall outside 0–1,
            // so the bar width is clamped to 0–100 while the text is not.
            var share = totalRevenue > 0m ? (double)(s.Revenue / totalRevenue) : 0d;
            return new VariantSalesRow
            {
                Label = s.Label,
                SubLabel = s.Sub,
                ColorBrush = ((VariantSalesGroup)GroupIndex == VariantSalesGroup.Variant
                              || (VariantSalesGroup)GroupIndex == VariantSalesGroup.Color)
                             ? Brush(s.Hex) : null,
                Quantity = s.Quantity,
                Revenue = s.Revenue,
                Cost = s.Cost,
                Profit = s.Revenue - s.Cost,
                ShareText = share.ToString("P1", CultureInfo.InvariantCulture),
                ShareWidth = Math.Clamp(share, 0d, 1d) * 100d,
            };
        }));

        GroupCount = summarised.Count;
        TotalQuantity = summarised.Sum(s => s.Quantity);
        TotalRevenue = totalRevenue;
        TotalCost = summarised.Sum(s => s.Cost);
        // Reads the two totals set just above, so it must stay after them.
        TotalProfit = TotalRevenue - TotalCost;
        HasData = summarised.Count > 0;
    }

    private static string Lv(string? size, string? color) => VariantText.Join(size, color);

    /// <summary>
    /// Changing grouping, sort or search regroups the loaded lines in memory. Only LoadAsync
    /// queries the reporting service.
    /// </summary>
    partial void OnGroupIndexChanged(int value) => ApplyFilter();
    partial void OnSortIndexChanged(int value) => ApplyFilter();
    partial void OnSearchTextChanged(string value) => ApplyFilter();

    /// <summary>One resolved report group: display label, optional sub-label
    /// (variant text), colour hex, and its raw sales lines.</summary>
    private sealed record Group(string Label, string Sub, string? Hex, IEnumerable<VariantSalesLineDto> Lines);
}
