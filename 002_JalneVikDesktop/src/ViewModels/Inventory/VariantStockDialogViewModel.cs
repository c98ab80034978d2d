/*
 * Backs a dialog that lists one product's variants with their stock, filters them by size value,
 * color and search text, sorts them by stackable keys, and adjusts the stock of a single variant.
 * LoadAsync fetches the variants and size groups, builds one row per variant, then rebuilds the
 * size and color filters while keeping earlier selections. ApplyFilter turns the full row list
 * into the visible Rows and updates the totals. It runs after every filter, search or sort change
 * unless _suppressFilters is set during bulk updates. StartAdjust fills the adjustment panel from
 * a row; SaveAdjustAsync validates, confirms, writes the movement, reloads and calls the optional
 * change callback.
 */
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Desktop.Models;
using JalneVik.Desktop.Services;
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace JalneVik.Desktop.ViewModels.Inventory;

public partial class VariantStockDialogViewModel : ViewModelBase
{
    /// <summary>Localized string via the app LocalizationService.</summary>
    private static string L(string key) =>
        (App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService)?.Get(key) ?? key;
    private readonly IProductVariantService _variantService;
    private readonly IInventoryService _inventoryService;
    private readonly IDialogService _dialogService;
    private readonly Func<Task>? _onChanged;
    /// <summary>
    /// Holds every loaded row in load order; a row's index here is the final tiebreak in
    /// ApplyFilter and the key used by the Size sort.
    /// </summary>
    private List<VariantStockRowViewModel> _allRows = new();
    private readonly ObservableCollection<VariantStockRowViewModel> _rows = new();
    private readonly ObservableCollection<SizeFilterViewModel> _sizeFilters = new();
    private readonly ObservableCollection<string> _sizeHeaders = new();
    /// <summary>
    /// Distinct size group ids used by any variant, ordered by the catalog's group order; position
    /// i here matches SizeHeaders[i], the filter with Index i and each row's SizeCells[i].
    /// </summary>
    private List<int> _usedSizeGroupIds = new();
    private readonly ObservableCollection<ColorFilterItem> _colorFilters = new();
    /// <summary>
    /// Display names are resolved once, when the instance is created.
    /// </summary>
    private readonly ObservableCollection<SortOption> _availableSortOptions =
        new()
        {
            new SortOption { Key = JalneVik.Application.SortKeys.Size, DisplayName = L("Inventory.VariantStock.Sort.Size") },
            new SortOption { Key = JalneVik.Application.SortKeys.Color, DisplayName = L("Inventory.VariantStock.Sort.Color") },
            new SortOption { Key = JalneVik.Application.SortKeys.Quantity, DisplayName = L("Inventory.VariantStock.Sort.Quantity") }
        };
    private readonly Product _product;
    private readonly bool _canAdjust;
    private readonly string _productName;
    private IRelayCommand? _closeCommand;
    private readonly List<StockAdjustmentViewModel.MovementOption> _movementOptions;
    /// <summary>
    /// Row whose stock is being edited; null while the panel is closed, and SaveAdjustAsync does
    /// nothing in that case.
    /// </summary>
    private VariantStockRowViewModel? _adjustingRow;

    public VariantStockDialogViewModel(
        Product product,
        IProductVariantService variantService,
        IInventoryService inventoryService,
        IDialogService dialogService,
        bool canAdjust,
        Func<Task>? onChanged)
    {
        _product = product;
        _variantService = variantService;
        _inventoryService = inventoryService;
        _dialogService = dialogService;
        _onChanged = onChanged;
        _canAdjust = canAdjust;
        _movementOptions =
        [
            new StockAdjustmentViewModel.MovementOption(MovementType.Sale, L("Inventory.VariantStock.Movement.Option.SaleAdjustment")),
            new StockAdjustmentViewModel.MovementOption(MovementType.Purchase, L("Inventory.VariantStock.Movement.Option.Purchase")),
            new StockAdjustmentViewModel.MovementOption(MovementType.Adjustment, L("Inventory.VariantStock.Movement.Option.Adjustment")),
            new StockAdjustmentViewModel.MovementOption(MovementType.Damage, L("Inventory.VariantStock.Movement.Option.Damage")),
            new StockAdjustmentViewModel.MovementOption(MovementType.Return, L("Inventory.VariantStock.Movement.Option.Return"))
        ];
        // Index 2 is the Adjustment option, the default movement; StartAdjust resets to the same
        // entry.
        SelectedMovement = _movementOptions[2];
        _productName = product.Name;
    }

    public string ProductName => _productName;
    public bool CanAdjust => _canAdjust;
    public IRelayCommand? CloseCommand { get => _closeCommand; set => _closeCommand = value; }
    public List<StockAdjustmentViewModel.MovementOption> MovementOptions => _movementOptions;
    public ObservableCollection<VariantStockRowViewModel> Rows => _rows;
    public ObservableCollection<SizeFilterViewModel> SizeFilters => _sizeFilters;
    public ObservableCollection<string> SizeHeaders => _sizeHeaders;
    public ObservableCollection<ColorFilterItem> ColorFilters => _colorFilters;
    public ObservableCollection<SortOption> AvailableSortOptions => _availableSortOptions;

    public bool HasSizeFilters => SizeFilters.Count > 0;
    /// <summary>
    /// Counts active size filters plus one for a specific color; search text and sorts are not
    /// counted. Two active size filters and color "Red" give 3. This is computed, so ApplyFilter
    /// and LoadAsync raise its change notification explicitly.
    /// </summary>
    public int ActiveFilterCount => SizeFilters.Count(x => x.IsActive) + (SelectedColorFilter is {IsAll: false} ? 1 : 0);

    [ObservableProperty]
    private string _searchQuery = string.Empty;

    [ObservableProperty]
    private ObservableCollection<ActiveSort> _activeSorts = new();

    [RelayCommand]
    private void AddSort(SortOption sortOption)
    {
        // Each sort key may appear only once in the sort chain.
        if (ActiveSorts.Any(s => s.SortOption.Key == sortOption.Key))
        {
            return;
        }

        // New sorts start ascending and are appended, so they rank below existing sorts when
        // ApplyFilter chains them in collection order.
        ActiveSorts.Add(new ActiveSort(sortOption, SortDirection.Ascending));
        ApplyFilter();
    }

    [RelayCommand]
    private void RemoveSort(ActiveSort activeSort)
    {
        ActiveSorts.Remove(activeSort);
        ApplyFilter();
    }

    [RelayCommand]
    private void ToggleSort(ActiveSort activeSort)
    {
        // Flipping the direction alone does not reorder rows, so the filter is reapplied.
        activeSort.ToggleDirection();
        ApplyFilter();
    }

    [ObservableProperty]
    private ColorFilterItem? _selectedColorFilter;

    [ObservableProperty]
    private string _totalText = "0";

    [ObservableProperty]
    private string _shownText = string.Empty;

    [ObservableProperty]
    private bool _hasRows;

    [ObservableProperty]
    private bool _isLoading = true;

    [ObservableProperty]
    private bool _isAdjusting;

    [ObservableProperty]
    private string _adjustTitle = string.Empty;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(AdjustQuantityLabel))]
    [NotifyPropertyChangedFor(nameof(CanSaveAdjust))]
    private StockAdjustmentViewModel.MovementOption? _selectedMovement;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanSaveAdjust))]
    private string _adjustQuantityText = string.Empty;

    [ObservableProperty]
    private string _adjustReason = string.Empty;

    [ObservableProperty]
    private string _adjustVariantName = string.Empty;

    [ObservableProperty]
    private string _adjustBarcode = string.Empty;

    [ObservableProperty]
    private bool _adjustHasColor;

    [ObservableProperty]
    private IBrush? _adjustColorBrush;

    [ObservableProperty]
    private string _adjustPurchaseText = string.Empty;

    [ObservableProperty]
    private string _adjustMinStockText = string.Empty;

    [ObservableProperty]
    private string _adjustCurrentText = string.Empty;

    public string AdjustQuantityLabel
    {
        get
        {
            // Unknown or missing movement falls back to a generic quantity label; the second
            // format argument is deliberately empty.
            string quantityLabel = SelectedMovement?.Value switch
            {
                MovementType.Purchase => L("Inventory.VariantStock.Movement.Label.Purchase"),
                MovementType.Return => L("Inventory.VariantStock.Movement.Label.Return"),
                MovementType.Sale => L("Inventory.VariantStock.Movement.Label.SaleAdjustment"),
                MovementType.Damage => L("Inventory.VariantStock.Movement.Label.Damage"),
                MovementType.Adjustment => L("Inventory.VariantStock.Movement.Label.Adjustment"),
                _ => L("Inventory.VariantStock.Movement.Label.Quantity")
            };

            return string.Format(L("Inventory.VariantStock.OnHandFormat"), quantityLabel, string.Empty);
        }
    }

    public bool CanSaveAdjust
    {
        get
        {
            // Mirrors the checks in SaveAdjustAsync, except the whole-number test. It controls
            // whether saving is offered.
            if (SelectedMovement == null)
            {
                return false;
            }

            // A comma is read as the decimal point, so "2,5" parses as 2.5; negative or unparsable
            // text disables saving.
            if (!decimal.TryParse(
                    (AdjustQuantityText ?? string.Empty).Replace(',', '.').Trim(),
                    NumberStyles.Any,
                    CultureInfo.InvariantCulture,
                    out decimal value) ||
                value < 0m)
            {
                return false;
            }

            // Zero is allowed only for Adjustment, which is sent as a Set movement; other
            // movements need a positive amount.
            return SelectedMovement.Value == MovementType.Adjustment || value > 0m;
        }
    }

    public async Task LoadAsync()
    {
        // Set again because LoadAsync also runs as a reload after a save.
        IsLoading = true;
        try
        {
            List<ProductVariant> variants = await _variantService.GetByProductAsync(_product.Id, true);
            // The clothing catalog service is optional; without it there are no group names and
            // headers fall back to a generic label.
            var clothingService = App.Services?.GetService(typeof(IClothingCatalogService)) as IClothingCatalogService;
            List<SizeGroup> sizeGroups = clothingService != null
                ? await clothingService.GetSizeGroupsAsync(true)
                : new List<SizeGroup>();
            // Each variant has up to three size slots, and every non-null slot contributes its
            // group id.
            _usedSizeGroupIds = variants
                .SelectMany(v => new[] { v.Size, v.Size2, v.Size3 })
                .Where(s => s != null)
                .Select(s => s!.SizeGroupId)
                .Distinct()
                .OrderBy(id =>
                {
                    int index = sizeGroups.FindIndex(g => g.Id == id);
                    // Groups missing from the catalog list sort after all known groups.
                    return index < 0 ? int.MaxValue : index;
                })
                .ToList();

            // Rows are built only after _usedSizeGroupIds is final, because CreateRow hands that
            // list to each row.
            _allRows = variants.Select(CreateRow).ToList();
            // Current selections are captured before the collections are cleared, so a reload
            // keeps the user's filters.
            var selectedSizeValues = SizeFilters.ToDictionary(f => f.GroupId, f => f.Selected);
            var selectedColorFilter = SelectedColorFilter;
            // Setting Selected and SelectedColorFilter below would otherwise trigger ApplyFilter
            // on half-rebuilt filters.
            _suppressFilters = true;
            SizeHeaders.Clear();
            SizeFilters.Clear();
            for (var index = 0; index < _usedSizeGroupIds.Count; index++)
            {
                int groupId = _usedSizeGroupIds[index];
                string header = sizeGroups.FirstOrDefault(g => g.Id == groupId)?.Name ?? L("Inventory.VariantStock.Variant");
                SizeHeaders.Add(header);

                var filter = new SizeFilterViewModel(groupId, index, header, this);
                filter.Options.Add(filter.AllLabel);
                // Options are the distinct cell values in row order, after the "All" entry; "-"
                // cells are not offered.
                foreach (string option in _allRows.Select(r => r.SizeCells[index]).Where(s => s != "-").Distinct())
                {
                    filter.Options.Add(option);
                }

                // A previous selection is restored only if it is still among the options;
                // otherwise the filter resets to All.
                filter.Selected = selectedSizeValues.TryGetValue(groupId, out var selection) &&
                                  selection != null && filter.Options.Contains(selection)
                    ? selection
                    : filter.AllLabel;
                SizeFilters.Add(filter);
            }

            ColorFilters.Clear();
            ColorFilters.Add(new ColorFilterItem(L("Inventory.VariantStock.FilterAll"), null, true));
            // One color filter per distinct non-empty color name, using the brush of the first row
            // with that name.
            foreach (var group in _allRows.Where(r => r.ColorName.Length > 0).GroupBy(r => r.ColorName))
            {
                ColorFilters.Add(new ColorFilterItem(group.Key, group.First().ColorBrush, false));
            }

            // The filter items are new instances, so the old choice is matched by name and IsAll,
            // falling back to the "All" item.
            SelectedColorFilter = selectedColorFilter == null
                ? ColorFilters[0]
                : ColorFilters.FirstOrDefault(f => f.Name == selectedColorFilter.Name && f.IsAll == selectedColorFilter.IsAll)
                  ?? ColorFilters[0];
            OnPropertyChanged(nameof(ActiveFilterCount));
            _suppressFilters = false;
            ApplyFilter();
        }
        catch (Exception ex)
        {
            // The flag is cleared on failure too, so later filter changes still work; Rows keep
            // their previous content.
            _suppressFilters = false;
            Log.Error(ex, "Failed to load Variant Stock");
            _dialogService.ShowToast(L("Inventory.VariantStock.Error.Title"), ex.Message, NotificationType.Error);
        }
        finally
        {
            IsLoading = false;
        }
    }

    private VariantStockRowViewModel CreateRow(ProductVariant variant) => new(this, variant, _product, _usedSizeGroupIds);

    partial void OnSearchQueryChanged(string value) => ApplyFilter();
    partial void OnSelectedColorFilterChanged(ColorFilterItem? value) => ApplyFilter();

    /// <summary>
    /// Builds a lazy query: size, color and search filters are combined with AND, then sorts are
    /// applied in ActiveSorts order.
    /// </summary>
    internal void ApplyFilter()
    {
        if (_suppressFilters)
        {
            return;
        }

        IEnumerable<VariantStockRowViewModel> filtered = _allRows;

        foreach (var sizeFilter in SizeFilters.Where(f => f.IsActive))
        {
            // A foreach variable is fresh on each iteration, so each lambda keeps its own filter
            // even though evaluation happens later at ToList.
            filtered = filtered.Where(r => r.SizeCells[sizeFilter.Index] == sizeFilter.Selected);
        }

        if (SelectedColorFilter is {IsAll: false})
        {
            filtered = filtered.Where(r => r.ColorName == SelectedColorFilter.Name);
        }

        // Search is a case-insensitive substring match on size name, color name or barcode.
        if (!string.IsNullOrWhiteSpace(SearchQuery))
        {
            var query = SearchQuery.Trim();
            filtered = filtered.Where(r =>
                r.SizeName.Contains(query, StringComparison.OrdinalIgnoreCase) ||
                r.ColorName.Contains(query, StringComparison.OrdinalIgnoreCase) ||
                r.Barcode.Contains(query, StringComparison.OrdinalIgnoreCase));
        }

        IOrderedEnumerable<VariantStockRowViewModel>? ordered = null;
        foreach (var activeSort in ActiveSorts)
        {
            var descending = activeSort.Direction == SortDirection.Descending;
            // The Size sort uses load order rather than comparing size text; unknown keys do the
            // same.
            Func<VariantStockRowViewModel, object?> keySelector = activeSort.SortOption.Key switch
            {
                JalneVik.Application.SortKeys.Size => row => _allRows.IndexOf(row),
                JalneVik.Application.SortKeys.Color => row => row.ColorName,
                JalneVik.Application.SortKeys.Quantity => row => row.Quantity,
                _ => row => _allRows.IndexOf(row)
            };
            // Only color names use the culture-aware comparer; indexes and quantities use the
            // default comparer.
            IComparer<object?> comparer = activeSort.SortOption.Key == JalneVik.Application.SortKeys.Color
                ? new LocaleAwareComparer(LocaleAwareComparer.CurrentCulture)
                : Comparer<object?>.Default;
            ordered = ordered is null
                ? (descending ? filtered.OrderByDescending(keySelector, comparer) : filtered.OrderBy(keySelector, comparer))
                : (descending ? ordered.ThenByDescending(keySelector, comparer) : ordered.ThenBy(keySelector, comparer));
        }

        // Load order is the final tiebreak, so rows with equal keys, or all rows when no sort is
        // active, appear in load order.
        filtered = ordered is not null
            ? ordered.ThenBy(r => _allRows.IndexOf(r))
            : filtered.OrderBy(r => _allRows.IndexOf(r));

        // The query is materialized before _rows is cleared, and every statistic below comes from
        // this single list.
        var rows = filtered.ToList();
        _rows.Clear();
        foreach (var row in rows)
        {
            _rows.Add(row);
        }

        HasRows = rows.Count > 0;
        // The total covers only the rows shown, formatted with invariant "G".
        TotalText = rows.Sum(r => r.Quantity).ToString("G", CultureInfo.InvariantCulture);
        // Formats the shown count against the full row count, for example 4 of 12.
        ShownText = string.Format(L("Inventory.VariantStock.Shown"), rows.Count, _allRows.Count);
        OnPropertyChanged(nameof(ActiveFilterCount));
    }

    [RelayCommand]
    private void ClearFilters()
    {
        // Suppression keeps the three resets below from each triggering ApplyFilter; one pass runs
        // at the end. Sorts are kept.
        _suppressFilters = true;
        foreach (SizeFilterViewModel filter in SizeFilters)
        {
            filter.Selected = filter.AllLabel;
        }

        // After a load the first item is the "All" color filter; before any load this is null.
        SelectedColorFilter = ColorFilters.FirstOrDefault();
        SearchQuery = string.Empty;
        _suppressFilters = false;
        ApplyFilter();
    }

    internal void StartAdjust(VariantStockRowViewModel row)
    {
        // Without adjustment permission the call is silently ignored.
        if (!CanAdjust) return;
        _adjustingRow = row;
        // The title captures the quantity at the moment the panel opens.
        AdjustTitle = string.Format(L("Inventory.VariantStock.AdjustTitleFormat"), row.DisplayName, row.QuantityText);
        AdjustVariantName = row.DisplayName;
        AdjustBarcode = row.Barcode;
        AdjustHasColor = row.HasColor;
        AdjustColorBrush = row.ColorBrush;
        AdjustPurchaseText = row.PurchaseText;
        AdjustMinStockText = row.MinStockText;
        AdjustCurrentText = row.QuantityText;
        // Inputs are cleared every time the panel opens, so values from an earlier row never carry
        // over.
        AdjustQuantityText = string.Empty;
        AdjustReason = string.Empty;
        SelectedMovement = _movementOptions[2];
        IsAdjusting = true;
    }

    [RelayCommand]
    private void CancelAdjust()
    {
        IsAdjusting = false;
        _adjustingRow = null;
    }

    [RelayCommand]
    private async Task SaveAdjustAsync()
    {
        if (_adjustingRow is null || SelectedMovement is null)
        {
            return;
        }

        // Same rules as CanSaveAdjust, plus the amount must be a whole number within 0.0001, so
        // 2.5 is rejected with a warning.
        if (!decimal.TryParse(
                (AdjustQuantityText ?? string.Empty).Replace(',', '.').Trim(),
                NumberStyles.Any,
                CultureInfo.InvariantCulture,
                out decimal value) ||
            value < 0m || ((SelectedMovement.Value != MovementType.Adjustment && value == 0m) ||
            Math.Abs(value - Math.Round(value)) > 0.0001m))
        {
            _dialogService.ShowToast(L("Inventory.VariantStock.Error.Title"), L("Inventory.VariantStock.Adjust.InvalidQuantity"), NotificationType.Warning);
            return;
        }

        // Declining the confirmation leaves the panel open with its inputs intact.
        if (!await _dialogService.ShowConfirmationAsync(L("Inventory.VariantStock.Error.Title"),
                string.Format(L("Inventory.VariantStock.Adjust.ConfirmFormat"), _adjustingRow.DisplayName)))
        {
            return;
        }

        try
        {
            // A blank reason falls back to the movement label; the variant name is always appended
            // to the stored text.
            string reason = string.IsNullOrWhiteSpace(AdjustReason)
                ? SelectedMovement.Label
                : AdjustReason.Trim();
            await _inventoryService.AdjustStockAsync(
                _product.Id,
                (double)value,
                SelectedMovement.Value == MovementType.Adjustment ? MovementType.Set : SelectedMovement.Value,
                $"{reason} - {_adjustingRow.DisplayName}",
                productVariantId: _adjustingRow.Id);
            // The panel is closed before the reload, because LoadAsync replaces every row object
            // and _adjustingRow would then point to a stale one.
            IsAdjusting = false;
            _adjustingRow = null;
            await LoadAsync();
            if (_onChanged != null)
            {
                // The callback runs after the dialog's own reload.
                await _onChanged();
            }

            _dialogService.ShowToast(L("Inventory.VariantStock.Error.Title"), L("Inventory.VariantStock.Adjust.Saved"), NotificationType.Success);
        }
        catch (Exception ex)
        {
            // LoadAsync handles its own errors, so this catches only failures from
            // AdjustStockAsync or the callback; the stock may already be written when the callback
            // fails.
            _dialogService.ShowToast(L("Inventory.VariantStock.Error.Title"), ex.Message, NotificationType.Error);
        }
    }

    /// <summary>
    /// True while filters are rebuilt or reset in bulk; ApplyFilter returns immediately while it is
    /// set.
    /// </summary>
    private bool _suppressFilters;
}
