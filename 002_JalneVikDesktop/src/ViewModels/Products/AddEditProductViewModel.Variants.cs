/*
 * Backs the variant part of the product editor, where each row is a size and colour combination.
 * It loads a stored product into backing fields, builds size pickers for each row from the size
 * groups, and stops new rows from repeating an existing combination. Rows are created with
 * OnVariantChanged, RemoveVariant and DuplicateVariant handed to them, so row edits come back
 * here. After each edit this code runs duplicate syncing, rebuilds the summary and re-evaluates
 * Save. Change detection compares a text snapshot with _savedVariantsSnapshot, and
 * ValidateVariants gives the first blocking problem before saving.
 */
using Avalonia.Threading;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Services;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace JalneVik.Desktop.ViewModels.Products;

public partial class AddEditProductViewModel : ViewModelBase
{
    /// <summary>
    /// Read from the global feature flags on every access and never cached, so the bound views
    /// follow the current setting.
    /// </summary>
    public bool UsesVariants => BusinessFeatures.Instance.UsesVariants;

    // Single product only — variant garments use per-variant barcodes.
    // Hidden when variants are active; shown by default (wearing app, feature off).
    public bool ShowProductBarcodes => BusinessFeatures.Instance.UsesBarcode && !UsesVariants;

    public bool UsesWholesalePrices => BusinessFeatures.Instance.UsesWholesale;

    // Per-variant price columns follow the product-level active flags.
    public bool ShowVariantRetail => IsRetailActive;
    /// <summary>
    /// The wholesale column needs both the business feature and the product's own wholesale flag.
    /// </summary>
    public bool ShowVariantWholesale => UsesWholesalePrices && IsWholesaleActive;

    public ObservableCollection<VariantRowViewModel> Variants => _variants;

    public ObservableCollection<ProductColor> ColorOptions => _colorOptions;

    public ObservableCollection<Brand> BrandOptions => _brandOptions;

    public ObservableCollection<string> BrandSuggestions => _brandSuggestions;

    /// <summary>
    /// Because of the `!= false` test, a null IsBrandReady counts as ready, and only an explicit
    /// false hides the box.
    /// </summary>
    public double BrandBoxOpacity => IsBrandReady != false ? 1 : 0;

    /// <summary>
    /// True once a batch print has used up its queue, for example when the index is 3 and the queue
    /// holds 3 items.
    /// </summary>
    private bool PrintFinished => _isBatchPrinting && !(_printQueueIndex < _printQueue.Count);

    /// <summary>
    /// Assigns backing fields rather than properties, so the property setters do not run for these
    /// values.
    /// </summary>
    private void LoadProductData(Product p)
    {
        _name = p.Name;
        // The default barcode is the first one marked IsDefault, or an empty string when none is
        // marked.
        _barcode = p.Barcodes.FirstOrDefault(pb => pb.IsDefault)?.Barcode ?? string.Empty;
        _imagePath = p.ImagePath;
        _purchasePrice = p.PurchasePrice;
        _retailPrice = p.RetailPrice;
        _wholesalePrice = p.WholesalePrice;
        _quantity = p.Quantity;
        _minStockLevel = p.MinStockLevel;
        // Falls back to the first base unit option when the product has none, so BaseUnitOptions
        // must not be empty.
        _baseUnitName = p.BaseUnitName ?? BaseUnitOptions[0];
        _isSoldByWeight = p.IsSoldByWeight;
        _isBreakableBulk = p.IsBreakableBulk;

        // Convert grams to kg for display if in kg mode
        if (App.WeightUnitDisplay == "kg")
        {
            // In kg mode, 2500 g shows as 2.5 and a price of 0.02 per gram shows as 20 per kg.
            _weightInGrams = p.WeightInGrams.HasValue ? p.WeightInGrams.Value / 1000m : null;
            _pricePerGram = p.PricePerGram.HasValue ? p.PricePerGram.Value * 1000m : null;
            _wholesalePricePerGram = p.WholesalePricePerGram.HasValue ? p.WholesalePricePerGram.Value * 1000m : null;
        }
        else
        {
            _weightInGrams = p.WeightInGrams;
            _pricePerGram = p.PricePerGram;
            _wholesalePricePerGram = p.WholesalePricePerGram;
        }

        _unitsText = string.Join(", ", p.Units.Select(u => u.UnitName));

        // Load units from Product.Units
        Units.Clear();
        foreach (var u in p.Units)
        {
            var vm = new ProductUnitViewModel(u);
            // Prices are recalculated before the handler is attached, so OnUnitPropertyChanged
            // does not see this first recalculation.
            RecalculateAllPricesInTerms(vm);
            vm.PropertyChanged += OnUnitPropertyChanged;
            Units.Add(vm);
        }

        // Load additional barcodes
        var additional = p.Barcodes.Where(pb => !pb.IsDefault).Select(pb => new BarcodeItemViewModel(pb.Barcode)).ToList();
        // The summary text is sorted, but the collection keeps the product's barcode order.
        _additionalBarcodesText = string.Join(", ", additional.Select(b => b.Value).OrderBy(b => b));

        // Attach additional barcodes
        AdditionalBarcodes.Clear();
        foreach (var ab in additional)
        {
            ab.PropertyChanged += OnBarcodePropertyChanged;
            AdditionalBarcodes.Add(ab);
        }

        // Refresh button state (for Update button dimming)
        SaveCommand.NotifyCanExecuteChanged();
    }

    [RelayCommand]
    private void CancelScan()
    {
        // A caller-supplied back action takes precedence over going to the products list.
        if (NavigateBackAction != null)
        {
            NavigateBackAction();
        }
        else
        {
            _navigationService.NavigateTo("Products", null); // go back to the products list
        }
    }

    [RelayCommand]
    private void OpenVariantsDialog()
    {
        if (!CanEditVariants)
            return;

        // Placeholders are refreshed first so the rows show the current product-level prices.
        RefreshVariantPlaceholders();
        IsVariantsDialogOpen = true;
    }

    [RelayCommand]
    private void CloseVariantsDialog()
    {
        IsVariantsDialogOpen = false;
    }

    /// <summary>
    /// New rows that repeat an existing size/colour combination are switched off;
    /// they are switched back on once the combination is unique again.
    /// </summary>
    private void SyncDuplicateVariants()
    {
        // Re-entry guard that stops a nested pass if row changes made below trigger this method
        // again.
        if (_isSyncingVariants)
            return;

        _isSyncingVariants = true;
        try
        {
            // Saved rows seed the set, so only new rows can be flagged. Among new rows the
            // earliest one keeps a combination: with saved "M/Red" and new rows "M/Red" and
            // "L/Red", only the first new row is a duplicate.
            var seen = Variants.Where(v => !v.IsNew).Select(v => v.ComboKey).ToHashSet();
            foreach (var row in Variants)
            {
                bool isDuplicate = !seen.Add(row.ComboKey);
                if (row.IsNew)
                {
                    if (isDuplicate && row.IsActive)
                    {
                        // The warning is shown once per row, and never for a fresh copy from
                        // DuplicateVariant, which starts out as a duplicate. JustCreated is
                        // cleared so that a later duplication by the user does warn.
                        bool notify = !row.AutoDeactivated && !row.JustCreated;
                        row.AutoDeactivated = true;
                        row.JustCreated = false;
                        if (notify)
                            _dialogService.ShowToast(Localize("Warning"), Localize("DuplicateVariant"), NotificationType.Warning);

                        // Deactivation is posted to the UI dispatcher, so it runs after this pass
                        // and after the guard is released. Reactivation below happens at once.
                        Dispatcher.UIThread.Post(() =>
                        {
                            row.SyncingActive = true;
                            row.IsActive = false;
                            row.SyncingActive = false;
                        });
                    }
                    else if (!isDuplicate && row.AutoDeactivated)
                    {
                        row.SyncingActive = true;
                        row.IsActive = true;
                        row.SyncingActive = false;
                        row.AutoDeactivated = false;
                    }
                }
            }
        }
        finally
        {
            _isSyncingVariants = false;
        }
    }

    /// <summary>
    /// Callback given to rows and size pickers; it runs after any of their edits.
    /// </summary>
    private void OnVariantChanged()
    {
        SyncDuplicateVariants();
        UpdateVariantsSummary();
        SaveCommand.NotifyCanExecuteChanged();
    }

    private void UpdateVariantsSummary()
    {
        if (Variants.Count == 0)
        {
            VariantsSummary = string.Empty;
            return;
        }

        // Quantities that are missing or do not parse count as 0. Rows of 2, 1.5 and 0 give "3"
        // rows and "3.5".
        decimal total = Variants.Sum(v => VariantQuantity(v));
        VariantsSummary = string.Format(Localize("VariantsSummary"), Variants.Count, total.ToString("0.###", CultureInfo.InvariantCulture));
    }

    private void BuildSizePicks(VariantRowViewModel row)
    {
        // Reuses the current selections once picks exist; otherwise it uses PendingSizes, which
        // DuplicateVariant sets before the first build. PendingSizes is emptied afterwards so it
        // is used only once.
        var previous = row.SizePicks.Count > 0 ? row.ChosenSizes : row.PendingSizes.ToList();
        row.PendingSizes = new List<ProductSize>();
        row.SizePicks.Clear();

        foreach (var group in _sizeGroups)
        {
            var options = group.Sizes.Where(s => s.IsActive).ToList();
            var current = previous.FirstOrDefault(s => s.SizeGroupId == group.Id);

            // Keep a size that was chosen before even if it is no longer offered
            if (current != null && options.All(o => o.Id != current.Id))
                options.Add(current);

            var pick = new SizePickViewModel(group.Name, options, row.IsNew, OnVariantChanged);
            row.SizePicks.Add(pick);
            if (current != null)
                pick.SelectedSize = pick.Options.First(o => o.Id == current.Id);
        }

        // Sizes whose group no longer exists get a pick of their own
        foreach (var size in previous.Where(s => _sizeGroups.All(g => g.Id != s.SizeGroupId)))
        {
            // An orphaned size gets a single-option pick under the localized "OtherSize" label and
            // is always selected.
            var pick = new SizePickViewModel(Localize("OtherSize"), new[] { size }, false, OnVariantChanged);
            row.SizePicks.Add(pick);
            pick.SelectedSize = pick.Options[0];
        }
    }

    private void RebuildAllSizePicks()
    {
        foreach (var row in Variants)
            BuildSizePicks(row);

        UpdateVariantsSummary();
    }

    /// <summary>Selects the first size combination that no other row uses yet.</summary>
    private void SelectFirstFreeCombination(VariantRowViewModel row)
    {
        // Picks with no options are skipped, and chosen[i] lines up with picks[i] by index.
        var picks = row.SizePicks.Where(p => p.Options.Count > 0).ToList();
        if (picks.Count == 0)
            return;

        var taken = Variants.Where(v => v != row).Select(v => v.ComboKey).ToHashSet();

        // Builds the cartesian product starting from one empty list. Sizes S, M × 38, 40 give
        // [S,38], [S,40], [M,38], [M,40] in that order. The first combination not taken with the
        // row's colour is chosen, or the first overall if all are taken.
        IEnumerable<List<ProductSize>> combinations = new[] { new List<ProductSize>() };
        foreach (var pick in picks)
            combinations = combinations.SelectMany(c => pick.Options, (c, size) => new List<ProductSize>(c) { size });

        var all = combinations.ToList();
        var chosen = all.FirstOrDefault(c => !taken.Contains(VariantRowViewModel.BuildComboKey(c, row.SelectedColor))) ?? all[0];
        for (var i = 0; i < picks.Count; i++)
            picks[i].SelectedSize = chosen[i];
    }

    private bool HasVariantChanges()
    {
        // Always false when the variants feature is off.
        return UsesVariants && BuildVariantsSnapshot() != _savedVariantsSnapshot;
    }

    private string BuildVariantsSnapshot()
    {
        // The trimmed brand text is part of the snapshot, so a brand edit alone counts as a
        // change.
        return string.Join(", ", Variants.Select(v => v.Snapshot())) + "#" + (BrandText ?? string.Empty).Trim();
    }

    private void RemoveDiscardedVariants()
    {
        // ToList copies the matches first, because the collection cannot be changed while it is
        // being enumerated.
        foreach (var row in Variants.Where(v => v.IsNew && !v.IsActive).ToList())
            Variants.Remove(row);

        HasVariants = Variants.Count > 0;
        UpdateVariantsSummary();
        SaveCommand.NotifyCanExecuteChanged();
    }

    private VariantRowViewModel CreateVariantRow()
    {
        return new VariantRowViewModel(OnVariantChanged, RemoveVariant, DuplicateVariant)
        {
            IsManualBarcode = IsManualBarcodeMode
        };
    }

    private string BuildVariantLabel(VariantRowViewModel row)
    {
        // Sizes are joined by spaces and combined with the colour name; a row with neither falls
        // back to its 1-based position, such as "#3".
        var label = VariantText.Join(string.Join(" ", row.ChosenSizes.Select(s => s.Name)), row.SelectedColor?.Name);
        if (!string.IsNullOrWhiteSpace(label))
            return label;

        return $"#{Variants.IndexOf(row) + 1}";
    }

    private void DuplicateVariant(VariantRowViewModel source)
    {
        var copy = CreateVariantRow();
        // The copy starts at zero stock and is marked JustCreated so that its expected duplicate
        // state does not raise a toast.
        copy.QuantityText = "0";
        copy.JustCreated = true;
        copy.MinStockText = source.MinStockText;
        // Set before BuildSizePicks so the new pickers preselect the source row's sizes.
        copy.PendingSizes = source.ChosenSizes.ToList();
        BuildSizePicks(copy);
        copy.SelectedColor = source.SelectedColor;
        copy.RetailText = source.RetailText;
        copy.WholesaleText = source.WholesaleText;
        copy.PurchaseText = source.PurchaseText;
        copy.UseDefaultPrices = source.UseDefaultPrices;

        Variants.Insert(Variants.IndexOf(source) + 1, copy);
        RefreshVariantPlaceholders();
        HasVariants = true;
        // The copy repeats the source's combination, so this call deactivates it without a
        // warning.
        SyncDuplicateVariants();
        UpdateVariantsSummary();
        SaveCommand.NotifyCanExecuteChanged();
    }

    private void RemoveVariant(VariantRowViewModel row)
    {
        // Saved variants that still hold stock cannot be removed
        if (!row.IsNew && VariantQuantity(row) > 0m)
        {
            _dialogService.ShowToast(Localize("Warning"), Localize("VariantHasStock"), NotificationType.Warning);
            return;
        }

        Variants.Remove(row);
        SyncDuplicateVariants();
        UpdateVariantsSummary();
        HasVariants = Variants.Count > 0;
        SaveCommand.NotifyCanExecuteChanged();
    }

    private static decimal VariantQuantity(VariantRowViewModel row)
    {
        return VariantRowViewModel.ParseOrNull(row.QuantityText).GetValueOrDefault();
    }

    [RelayCommand]
    private void AddVariant()
    {
        var row = CreateVariantRow();
        row.QuantityText = "0";
        BuildSizePicks(row);
        // The row is not in Variants yet, so the free-combination search sees only the other rows.
        SelectFirstFreeCombination(row);
        Variants.Add(row);
        RefreshVariantPlaceholders();
        HasVariants = true;
        UpdateVariantsSummary();
        SaveCommand.NotifyCanExecuteChanged();
    }

    private void RefreshVariantPlaceholders()
    {
        var defaultLabel = Localize("DefaultPrice");

        // Shows the product price with up to two decimals, for example 12.5 as "12.5", or the
        // localized default label when no price is set.
        string Placeholder(decimal? price) =>
            price.HasValue ? price.Value.ToString("0.##", CultureInfo.InvariantCulture) : defaultLabel;

        foreach (var row in Variants)
        {
            row.RetailPlaceholder = Placeholder(RetailPrice);
            row.WholesalePlaceholder = Placeholder(WholesalePrice);
            row.PurchasePlaceholder = Placeholder(PurchasePrice);

            row.DefaultRetailText = RetailPrice?.ToString("0.##", CultureInfo.InvariantCulture) ?? string.Empty;
            row.DefaultWholesaleText = WholesalePrice?.ToString("0.##", CultureInfo.InvariantCulture) ?? string.Empty;
            row.DefaultPurchaseText = PurchasePrice?.ToString("0.##", CultureInfo.InvariantCulture) ?? string.Empty;

            row.ApplyPricing(IsRetailActive, ShowVariantWholesale);
        }
    }

    /// <summary>Returns the first variant problem to show, or null when the variants can be saved.</summary>
    private string ValidateVariants()
    {
        // Checks run in a fixed order and the first failure wins; null means the variants can be
        // saved.
        if (!UsesVariants)
            return null;

        if (Variants.Count == 0)
            return Localize("VariantsRequired");

        if (Variants.Any(v => v.SizePicks.Any(p => p.SelectedSize == null)))
            return Localize("VariantSizeRequired");

        if (Variants.Any(v => v.HasQuantityError))
            return Localize("VariantQuantityInvalid");

        // Every row is counted here, including deactivated new rows, so a switched-off duplicate
        // still fails unless it is removed first.
        var combinations = Variants.Select(v => (v.SizesKey, v.SelectedColor?.Id)).ToList();
        if (combinations.Distinct().Count() != combinations.Count)
            return Localize("DuplicateVariant");

        if (Variants.Any(v => v.HasPriceError))
            return Localize("VariantPriceInvalid");

        return null;
    }
}
