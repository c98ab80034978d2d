using System.Collections.ObjectModel;
using System.Globalization;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.ViewModels.Products;

/// <summary>
/// One editable row in the Colors & Sizes grid. The parent supplies the changed/remove/duplicate
/// callbacks through the constructor.
/// </summary>
public partial class VariantRowViewModel : ObservableObject
{
    /// <summary>
    /// The callbacks are invoked with no null check, so all three constructor arguments must be
    /// non-null.
    /// </summary>
    private readonly Action lst;
    private readonly Action<VariantRowViewModel> lsu;
    private readonly Action<VariantRowViewModel> lsv;

    public VariantRowViewModel(Action changed, Action<VariantRowViewModel> remove, Action<VariantRowViewModel> duplicate)
    {
        lst = changed;
        lsu = remove;
        lsv = duplicate;
    }

    // ---- Internal flags (no UI) ------------------------------------------------------
    internal bool AutoDeactivated { get; set; }
    /// <summary>
    /// While this is set, IsActive changes keep AutoDeactivated as it is.
    /// </summary>
    internal bool SyncingActive { get; set; }
    internal bool JustCreated { get; set; }

    /// <summary>Editing the code clears the previous barcode error and notifies the parent.</summary>
    partial void OnBarcodeTextChanged(string value)
    {
        // Clearing the error fires OnBarcodeErrorChanged, so the parent can be notified twice for
        // one edit.
        BarcodeError = null;
        lst();
    }

    /// <summary>A new barcode error notifies the parent.</summary>
    partial void OnBarcodeErrorChanged(string? value)
    {
        lst();
    }

    /// <summary>The identity of the combination (size(s) + color).</summary>
    public string ComboKey => BuildComboKey(ChosenSizes, SelectedColor);

    /// <summary>The identity of the chosen sizes alone.</summary>
    public string SizesKey => VariantText.SizeKey(ChosenSizes.Select(size => (int?)size.Id).ToArray());

    /// <summary>The identity of a size combination with a colour, for rows not built yet.</summary>
    public static string BuildComboKey(IEnumerable<ProductSize> sizes, ProductColor? color) =>
        $"{VariantText.SizeKey(sizes.Select(size => (int?)size.Id).ToArray())}|{color?.Id}";

    /// <summary>A size or a colour is chosen.</summary>
    public bool IsAnySelected => ChosenSizes.Count > 0 || HasColor;

    /// <summary>The stock text does not read as a number of zero or more.</summary>
    public bool HasQuantityError => !IsValidNumber(QuantityText) || !IsValidNumber(MinStockText);

    /// <summary>A price text does not read as a number of zero or more.</summary>
    public bool HasPriceError => !IsValidNumber(RetailText) || !IsValidNumber(WholesaleText) || !IsValidNumber(PurchaseText);

    private static bool IsValidNumber(string? field) =>
        string.IsNullOrWhiteSpace(field) || (ParseOrNull(field) is { } number && number >= 0);

    [RelayCommand]
    private void Duplicate()
    {
        lsv(this);
    }

    [ObservableProperty]
    private bool isManualBarcode;

    /// <summary>
    /// The Id of the variant as it is in the database (0 = new, it does not exist yet)
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// No database ID -> saving will create it.
    /// </summary>
    public bool IsNew => Id == 0;

    private string lta = string.Empty;

    /// <summary>
    /// Barcode: auto-generated (read-only) or entered manually (if "manual barcode" is active).
    /// </summary>
    public string Barcode
    {
        get => lta;
        set
        {
            // A null barcode is stored as empty, so HasBarcode is false for it.
            lta = value ?? string.Empty;
            OnPropertyChanged(nameof(Barcode));
            OnPropertyChanged(nameof(HasBarcode));
            // Assigning Barcode also sets BarcodeText, which clears BarcodeError and notifies the
            // parent. Set any barcode error after the barcode, or it is wiped at once.
            BarcodeText = lta; // keeps the manual text box in sync with the stored barcode
        }
    }

    public bool HasBarcode => !string.IsNullOrEmpty(Barcode);

    /// <summary>A barcode error is known (manually taken, or generation failed).</summary>
    public bool HasBarcodeError => !string.IsNullOrEmpty(BarcodeError);

    /// <summary>The barcode to submit on save (if the checkbox is not ticked = auto → empty, the server generates it).</summary>
    public string BarcodeToSave => IsManualBarcode ? (BarcodeText ?? string.Empty).Trim() : string.Empty;

    [ObservableProperty]
    private string barcodeText = string.Empty;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasBarcodeError))]
    private string? barcodeError;

    public ObservableCollection<SizePickViewModel> SizePicks { get; } = new();

    public bool HasSizePicks => SizePicks.Count > 0;

    /// <summary>Sizes to set once the sizes have loaded (while editing an existing one).</summary>
    public List<ProductSize> PendingSizes { get; set; } = new();

    /// <summary>The chosen sizes, in order (empty slots excluded).</summary>
    public List<ProductSize> ChosenSizes =>
        SizePicks.Select(pick => pick.SelectedSize).Where(size => size is not null).Select(size => size!).ToList();

    // ---- Color -----------------------------------------------------------------------
    [ObservableProperty]
    private ProductColor? selectedColor;

    partial void OnSelectedColorChanged(ProductColor? value)
    {
        OnPropertyChanged(nameof(ColorBrush));
        OnPropertyChanged(nameof(HasColor));
        lst();
    }

    /// <summary>
    /// HexValue must be a colour string Color.Parse accepts, as it throws otherwise. A new brush is
    /// built on every read.
    /// </summary>
    public IBrush? ColorBrush => SelectedColor is not null ? new SolidColorBrush(Color.Parse(SelectedColor.HexValue)) : null;

    public bool HasColor => SelectedColor is not null;

    // ---- Numeric inputs (text); ParseOrNull for validation ----------------------------
    [ObservableProperty]
    private string quantityText = string.Empty;

    partial void OnQuantityTextChanged(string value)
    {
        lst();
    }

    [ObservableProperty]
    private string minStockText = string.Empty;

    partial void OnMinStockTextChanged(string value)
    {
        lst();
    }

    [ObservableProperty]
    private string retailText = string.Empty;

    partial void OnRetailTextChanged(string value)
    {
        lst();
    }

    [ObservableProperty]
    private string wholesaleText = string.Empty;

    partial void OnWholesaleTextChanged(string value)
    {
        lst();
    }

    [ObservableProperty]
    private string purchaseText = string.Empty;

    partial void OnPurchaseTextChanged(string value)
    {
        lst();
    }

    /// <summary>The default prices, copied into the row when it stops using the defaults with empty price fields.</summary>
    public string DefaultRetailText { get; set; } = string.Empty;
    public string DefaultWholesaleText { get; set; } = string.Empty;
    public string DefaultPurchaseText { get; set; } = string.Empty;

    /// <summary>A change of the active state notifies the parent.</summary>
    partial void OnIsActiveChanged(bool value)
    {
        // A manual change (not a sync) clears the auto-deactivation flag.
        if (!SyncingActive)
        {
            AutoDeactivated = false;
        }

        lst();
    }

    internal void ApplyPricing(bool retailOn, bool wholesaleOn)
    {
        // Blank defaults are dropped, and purchase is included whatever the flags say. Retail
        // "10", wholesale "8" off and purchase "5" gives "10 · 5".
        DefaultPricesSummary = string.Join(" · ", new[]
        {
            retailOn ? DefaultRetailText : string.Empty,
            wholesaleOn ? DefaultWholesaleText : string.Empty,
            DefaultPurchaseText
        }.Where(text => text.Length > 0));
    }

    /// <summary>on:true -> clear the price fields; on:false with empty fields -> defaults.</summary>
    partial void OnUseDefaultPricesChanged(bool value)
    {
        if (value)
        {
            // Each assignment fires its own changed handler, so the parent is notified once per
            // field plus once more below.
            RetailText = string.Empty;
            WholesaleText = string.Empty;
            PurchaseText = string.Empty;
        }
        else if (string.IsNullOrWhiteSpace(RetailText) && string.IsNullOrWhiteSpace(WholesaleText) && string.IsNullOrWhiteSpace(PurchaseText))
        {
            RetailText = DefaultRetailText;
            WholesaleText = DefaultWholesaleText;
            PurchaseText = DefaultPurchaseText;
        }

        lst();
    }

    [ObservableProperty]
    private bool isActive = true;

    [RelayCommand]
    private void Remove()
    {
        lsu(this);
    }

    // ---- Placeholders ----------------------------------------
    [ObservableProperty]
    private string retailPlaceholder = string.Empty;

    [ObservableProperty]
    private string wholesalePlaceholder = string.Empty;

    [ObservableProperty]
    private string purchasePlaceholder = string.Empty;

    [ObservableProperty]
    private bool useDefaultPrices = true;

    [ObservableProperty]
    private string defaultPricesSummary = string.Empty;

    /// <summary>
    /// Parses a decimal: empty or unparsable text → null.
    /// </summary>
    internal static decimal? ParseOrNull(string? text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return null;
        }

        // Commas become dots before invariant parsing, so "12,50" gives 12.50 and "1,234" gives
        // 1.234, not 1234. "1.234,5" becomes "1.234.5", fails to parse and yields null.
        return decimal.TryParse(text.Replace(',', '.').Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out var value)
            ? value
            : null;
    }

    /// <summary>
    /// A blank field counts as valid. Any other field must parse and be zero or more, so "-1" or
    /// "abc" makes the row invalid.
    /// </summary>
    public bool HasValidNumbers => new[] { QuantityText, MinStockText, RetailText, WholesaleText, PurchaseText }.All(@field =>
        string.IsNullOrWhiteSpace(@field) || (ParseOrNull(@field) is { } number && number >= 0));

    // ---- ToEntity / Snapshot ---------------------------------------------------------
    /// <summary>Creates the entity to save.</summary>
    public ProductVariant ToEntity()
    {
        var sizes = ChosenSizes;
        // Only the first three chosen sizes are stored, and missing slots are null. Quantity is
        // sent only for new rows; existing rows always send 0, and a blank quantity on a new row
        // becomes 0.
        return new ProductVariant
        {
            Id = Id,
            SizeId = sizes.ElementAtOrDefault(0)?.Id,
            Size2Id = sizes.ElementAtOrDefault(1)?.Id,
            Size3Id = sizes.ElementAtOrDefault(2)?.Id,
            ColorId = SelectedColor?.Id,
            Quantity = IsNew ? ParseOrNull(QuantityText) ?? 0 : 0m,
            MinStockLevel = ParseOrNull(MinStockText) ?? 0,
            RetailPrice = ParseOrNull(RetailText),
            WholesalePrice = ParseOrNull(WholesaleText),
            PurchasePrice = ParseOrNull(PurchaseText),
            IsActive = IsActive,
            Barcode = BarcodeToSave
        };
    }

    public string Snapshot()
    {
        // The manual barcode enters the snapshot only when it is non-empty and differs from the
        // stored Barcode. Re-entering the same code, or auto mode, leaves the snapshot unchanged.
        var barcodeMark = BarcodeToSave.Length > 0 && BarcodeToSave != Barcode ? "|" + BarcodeToSave : string.Empty;
        // Quantity text is part of the snapshot only for new rows, matching ToEntity, so editing
        // it on an existing row is not tracked as a change.
        return $"{Id}|{VariantText.SizeKey(ChosenSizes.Select(size => (int?)size.Id).ToArray())}|{SelectedColor?.Id}|{(IsNew ? QuantityText : string.Empty)}|{MinStockText}|{RetailText}|{WholesaleText}|{PurchaseText}|{IsActive}{barcodeMark}";
    }
}
