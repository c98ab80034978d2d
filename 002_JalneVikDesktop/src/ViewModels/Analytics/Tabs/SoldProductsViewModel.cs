/*
 * View model for a sold-products analytics tab. Once Initialize has supplied the services,
 * LoadAsync fetches the products sold in a date range into a private list and rebuilds the
 * category choices. ApplyFilter then derives the visible rows and totals from that list in memory,
 * and it runs again whenever the category, search text or sort index changes, so data is fetched
 * only once per load. Print either sends the shown rows to the configured A4 printer or exports
 * them to a PDF at a path the user picks. Until Initialize runs, LoadAsync does nothing, and Print
 * does nothing while any service it needs is still missing.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.Utilities;
using JalneVik.Desktop.ViewModels;
using Serilog;

namespace JalneVik.Desktop.ViewModels.Analytics.Tabs;

public partial class SoldProductsViewModel : ViewModelBase
{
    /// <summary>
    /// Resolves the localization service from the app's provider on every call, and falls back to
    /// the key itself when no provider, service or translation exists.
    /// </summary>
    private string T(string k) => (App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService)?.Get(k) ?? k;

    // ==========================================
    // 1. SERVICES & STATE
    // ==========================================
    private IReportingService? _reporting;
    private IA4DocumentService? _a4;
    private IDialogService? _dialog;
    private ISettingsService? _settings;
    private ILocalizationService? _loc;
    private IErrorTranslationService? _errors;
    /// <summary>
    /// Unfiltered result of the last successful fetch; ApplyFilter reads it but never changes it.
    /// </summary>
    private List<SoldProductDto> _all = new();
    /// <summary>
    /// Default range is the last 30 days up to today; LoadAsync replaces it, and Print uses it for
    /// the report and the file name.
    /// </summary>
    private DateTime _start = DateTime.Today.AddDays(-30), _end = DateTime.Today;

    // ==========================================
    // 2. OBSERVABLE PROPERTIES
    // ==========================================
    [ObservableProperty] private ObservableCollection<SoldProductRow> _rows = new();
    [ObservableProperty] private ObservableCollection<string> _categories = new();
    [ObservableProperty] private string _selectedCategory = string.Empty;
    [ObservableProperty] private string _searchText = string.Empty;
    [ObservableProperty] private int _sortIndex;

    [ObservableProperty] private bool _hasData;
    [ObservableProperty] private bool _isLoading;
    [ObservableProperty] private bool _isA4PrinterConfigured;
    [ObservableProperty] private bool _isPrinting;

    [ObservableProperty] private decimal _totalRevenue;
    [ObservableProperty] private decimal _totalCost;
    [ObservableProperty] private decimal _totalProfit;
    [ObservableProperty] private int _productCount;

    // ==========================================
    // 3. INITIALIZATION
    // ==========================================
    public void Initialize(IReportingService reporting, IA4DocumentService a4, IDialogService dialog,
        ISettingsService settings, ILocalizationService loc, IErrorTranslationService errors)
    {
        _reporting = reporting; _a4 = a4; _dialog = dialog; _settings = settings; _loc = loc; _errors = errors;
    }

    public async Task LoadAsync(DateTime start, DateTime end)
    {
        // An overlapping call is dropped rather than queued, so a range requested while a load is
        // running is ignored.
        if (_reporting == null || IsLoading) return;
        _start = start; _end = end;
        IsLoading = true;
        try
        {
            if (_settings != null)
            {
                var printer = await _settings.GetSettingAsync(JalneVik.Core.Constants.SettingsKeys.A4PrinterName);
                IsA4PrinterConfigured = !string.IsNullOrEmpty(printer);
            }
            _all = await _reporting.GetSoldProductsAsync(start, end);
            var keep = SelectedCategory;
            // Blank category names are dropped and duplicates merged, so "Drinks", "", "Bread",
            // "Drinks" become "Bread", "Drinks".
            Categories = new ObservableCollection<string>(_all.Select(p => p.CategoryName).Where(s => !string.IsNullOrWhiteSpace(s)).Distinct().OrderBy(s => s));
            // The previous category survives only if the new data still has it; otherwise it
            // resets to empty, meaning all categories. The changed handler fires only when the
            // value really changes, so the explicit ApplyFilter call below is what refreshes the
            // rows when it stays the same.
            SelectedCategory = Categories.Contains(keep) ? keep : string.Empty;
            ApplyFilter();
        }
        catch (Exception ex) { Log.Error(ex, "SoldProducts load failed"); _dialog?.ShowToast(T("Notif.SaveFailed"), _errors?.GetFriendlyMessage(ex) ?? ex.Message, NotificationType.Error); }
        finally { IsLoading = false; }
    }

    partial void OnSelectedCategoryChanged(string value) => ApplyFilter();
    partial void OnSearchTextChanged(string value) => ApplyFilter();
    partial void OnSortIndexChanged(int value) => ApplyFilter();

    public void ApplyFilter()
    {
        IEnumerable<SoldProductDto> q = _all;
        // An empty selection applies no category filter.
        if (!string.IsNullOrWhiteSpace(SelectedCategory)) q = q.Where(p => p.CategoryName == SelectedCategory);
        // Trimming means a whitespace-only search filters nothing; a non-empty one is a
        // case-insensitive substring match on the name.
        var s = SearchText?.Trim();
        if (!string.IsNullOrEmpty(s)) q = q.Where(p => p.Name.Contains(s, StringComparison.OrdinalIgnoreCase));

        // Any index other than Revenue, Profit or Name, including an out-of-range one, falls back
        // to quantity descending.
        q = (SoldProductsSort)SortIndex switch
        {
            SoldProductsSort.Revenue => q.OrderByDescending(p => p.Revenue),
            SoldProductsSort.Profit => q.OrderByDescending(p => p.Profit),
            SoldProductsSort.Name => q.OrderBy(p => p.Name, StringComparer.CurrentCultureIgnoreCase),
            _ => q.OrderByDescending(p => p.Quantity),
        };

        var list = q.ToList();
        // Rows is replaced with a new collection, not mutated. Each row keeps its DTO in Source so
        // Print can reuse it. Without localization, quantity is the plain number and the breakdown
        // is empty.
        Rows = new ObservableCollection<SoldProductRow>(list.Select(p => new SoldProductRow
        {
            Source = p,
            Name = p.Name,
            Category = p.CategoryName,
            QuantityText = _loc != null ? SoldProductText.Quantity(p, _loc) : p.Quantity.ToString(),
            BreakdownText = _loc != null ? SoldProductText.Breakdown(p, _loc) : string.Empty,
            Revenue = p.Revenue,
            Cost = p.Cost,
            Profit = p.Profit,
        }));
        ProductCount = list.Count;
        TotalRevenue = list.Sum(p => p.Revenue);
        TotalCost = list.Sum(p => p.Cost);
        // Profit comes from the two totals; for example, revenue 150 and cost 90 give 60.
        TotalProfit = TotalRevenue - TotalCost;
        HasData = list.Count > 0;
    }

    [RelayCommand]
    private void ClearCategory() => SelectedCategory = string.Empty;

    [RelayCommand]
    private async Task Print()
    {
        // A filter that leaves no rows makes Print do nothing.
        if (_a4 == null || _dialog == null || _settings == null || _loc == null || !HasData) return;
        IsPrinting = true;
        try
        {
            // Only the filtered, sorted rows are printed, not every loaded product.
            var items = Rows.Select(r => r.Source).ToList();
            // This flag reflects the printer setting as read at the last LoadAsync.
            if (IsA4PrinterConfigured)
            {
                await _a4.PrintSoldProductsReportAsync(_start, _end, items);
                _dialog.ShowToast(T("Notif.PrintSent"), T("SoldProducts.PrintSent"), NotificationType.Success);
            }
            else
            {
                var lang = await PrintLanguages.ResolveAsync(_settings, _loc, PrintTarget.Pdf);
                // The name is the report title in the resolved print language, followed by the
                // start and end dates in year-month-day form.
                var fileName = $"{_loc.Get("SoldProducts.ReportName", lang)}_{_start:yyyy-MM-dd}_{_end:yyyy-MM-dd}.pdf";
                var path = await _dialog.SaveFilePickerAsync(T("SoldProducts.SavePdfTitle"), fileName, [".pdf"]);
                // A cancelled picker gives an empty path, so nothing is exported and no toast is
                // shown.
                if (!string.IsNullOrEmpty(path))
                {
                    await _a4.ExportSoldProductsReportToPdfAsync(_start, _end, items, path);
                    _dialog.ShowToast(T("Notif.PrintSent"), T("SoldProducts.PdfSaved"), NotificationType.Success);
                }
            }
        }
        catch (Exception ex) { _dialog.ShowToast(T("Notif.SaveFailed"), _errors?.GetFriendlyMessage(ex) ?? ex.Message, NotificationType.Error); }
        finally { IsPrinting = false; }
    }
}
