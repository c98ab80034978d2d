/*
 * Holds the observable form state behind the product add/edit screen: label-printing options,
 * product fields with localized validation rules, stock adjustment inputs and weight or bulk
 * settings. Most product fields are marked so that any change makes SaveCommand re-check whether
 * it can run. The label print batch works through a queue of print items; ResetPrintSession
 * returns it to its start, and UpdateBatchHeader picks the header and button text for one of three
 * states: not started, finished, or printing the item at the current queue index. ClearVariants
 * empties the variant list and rebuilds the variant attributes.
 */
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Core.Enums;
using JalneVik.Desktop.Attributes;
using JalneVik.Desktop.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace JalneVik.Desktop.ViewModels.Products;

/// <summary>
/// Handles product creation and editing with barcode generation,
/// pricing configuration, and category assignment.
/// </summary>
public partial class AddEditProductViewModel : ViewModelBase
{
    #region Print Labels

    [ObservableProperty]
    private bool _isPrintQuestionEnabled;
    [ObservableProperty]
    private bool _isQuickButtonPromptEnabled;
    [ObservableProperty]
    private bool _isReferenceFieldVisible;

    /// <summary>
    /// Changing the category text, or whether category data has loaded, makes SaveCommand re-check
    /// whether it can run.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private string _categoryText = null!;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private bool _isCategoryDataLoaded;

    [ObservableProperty]
    private bool _isLabelPrinterConfigured;

    [ObservableProperty]
    private bool _isPrintLabelsDialogOpen;

    [ObservableProperty]
    private ObservableCollection<ProductBarcodePrintItemViewModel> _printItems = [];

    [ObservableProperty]
    private string _printPriceTypeName = null!;

    [ObservableProperty]
    private string _printPriceType = null!;

    [ObservableProperty]
    private string _title = null!;

    [ObservableProperty]
    private string _priceWarning = null!;


    /// <summary>
    /// Name is the only field here marked with NotifyDataErrorInfo, so it is validated each time it
    /// is set rather than only when the whole form is validated.
    /// </summary>
    [LocalizedRequired("AddEditProduct_Legacy_530")]
    [ObservableProperty]
    [NotifyDataErrorInfo]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private string _name = null!;

    [LocalizedRequired("AddEditProduct_Legacy_531")]
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private string _baseUnitName = null!;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private string _barcode = null!;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private string _imagePath = null!;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private bool _hasBarcodeError;

    [ObservableProperty]
    private string _barcodeValidationError = null;

    [ObservableProperty]
    private Bitmap _barcodeImage = null!;

    [ObservableProperty]
    private Bitmap _productImage = null!;

    /// <summary>
    /// The range rule accepts zero and any positive price and rejects negatives; a null value is
    /// left to the required rule above it.
    /// </summary>
    [LocalizedRequiredUnlessRestaurant("AddEditProduct_Legacy_532")]
    [LocalizedRange(0, double.MaxValue, "AddEditProduct_Legacy_121")]
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private decimal? _purchasePrice;

    [LocalizedRequired("AddEditProduct_Legacy_533")]
    [LocalizedRange(0, double.MaxValue, "AddEditProduct_Legacy_121")]
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private decimal? _retailPrice;

    [LocalizedRequired(nameof(UiStrings.AddEditProduct_WholesalePriceRequired))]
    [LocalizedRange(0, double.MaxValue, "AddEditProduct_Legacy_534")]
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private decimal? _wholesalePrice;

    [LocalizedRequired("AddEditProduct_Legacy_535")]
    [LocalizedRange(0, double.MaxValue, "AddEditProduct_Legacy_536")]
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private decimal? _quantity;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private decimal? _minStockLevel;
    
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private bool _isRetailActive;

    /// <summary>
    /// Also raises a change for ShowVariantWholesale, so the variant wholesale column follows this
    /// switch.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    [NotifyPropertyChangedFor(nameof(ShowVariantWholesale))]
    private bool _isWholesaleActive;
    #endregion
 
    #region State & Validation

    [ObservableProperty]
    private bool _isSaving;

    [ObservableProperty]
    private bool _hasImage;

    #endregion

    #region Stock Adjustment

    [ObservableProperty]
    private bool _isAdjustmentVisible;

    [ObservableProperty]
    private decimal? _adjustmentAmount;

    [ObservableProperty]
    private string _adjustmentReason = null!;

    [ObservableProperty]
    private bool _isApplyingAdjustment;

    #endregion


    #region Weight-based & Bulk

    /// <summary>
    /// Toggling sale by weight refreshes three dependent properties: the weight group, unit
    /// visibility and whether manual pricing is enabled.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    [NotifyPropertyChangedFor(nameof(IsWeightGroupVisible), nameof(IsUnitVisible), nameof(IsManualPriceEnabled))]
    private bool _isSoldByWeight;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private bool _isBreakableBulk;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveCommand))]
    private string _scaleCode = string.Empty;

    #endregion

    #region Print Batch

    /// <summary>
    /// Clears the batch state before the header is rebuilt: the queue is empty, the index is zero
    /// and no item is current.
    /// </summary>
    private void ResetPrintSession()
    {
        _printQueue = new List<ProductBarcodePrintItemViewModel>();
        _printQueueIndex = 0;
        _currentPrintItem = null;
        _isBatchPrinting = false;
        LastPrintedText = string.Empty;
        HasLastPrinted = false;
        IsVariantPrintMode = true;
        // Runs last so that it sees _isBatchPrinting as false and shows the ready state.
        UpdateBatchHeader();
    }

    private void UpdateBatchHeader()
    {
        if (!_isBatchPrinting)
        {
            // Counts only items with a positive quantity; with quantities 2, 0 and 5 the ready
            // count is 2.
            var readyCount = PrintItems.Count(p => p.Quantity > 0);
            BatchHeader = string.Format(Localize("AddEditProduct_PrintBatchReady"), readyCount);
            NextButtonText = Localize("AddEditProduct_PrintBatchStart");
            return;
        }

        // This is checked before the queue is indexed, so the progress branch below reads the
        // queue only while the batch is not finished.
        if (PrintFinished)
        {
            BatchHeader = Localize("AddEditProduct_PrintBatchFinished");
            NextButtonText = Localize("AddEditProduct_PrintBatchClose");
            return;
        }

        var printItem = _printQueue[_printQueueIndex];
        // The position is shown counting from one: with index 0 in a queue of 4, the header reads
        // item 1 of 4, followed by that item's description and quantity.
        BatchHeader = string.Format(
            Localize("AddEditProduct_PrintBatchProgress"),
            _printQueueIndex + 1,
            _printQueue.Count,
            printItem.Description,
            printItem.Quantity);
        NextButtonText = Localize("AddEditProduct_PrintBatchNext");
    }

    private string GetPrintPriceTypeLabel()
    {
        // The comparison is exact and case-sensitive, so null, empty or any other value gives the
        // retail label.
        if (PrintPriceType != "Wholesale")
        {
            return Localize("AddEditProduct_PrintPriceRetail");
        }

        return Localize("AddEditProduct_PrintPriceWholesale");
    }

    #endregion

    #region Variants

    private void ClearVariants()
    {
        Variants.Clear();
        HasVariants = false;
        BrandText = string.Empty;
        // The attributes are rebuilt from scratch rather than kept, so old attribute selections do
        // not carry over after clearing.
        _variantAttributes = CreateVariantAttributes();
        // Quantity and minimum stock are zeroed only when UsesVariants is true; otherwise the
        // values the user entered are kept.
        if (UsesVariants)
        {
            Quantity = 0m;
            MinStockLevel = 0m;
        }
    }

    #endregion

}
