using System.Collections.ObjectModel;
using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Avalonia.Media.Imaging;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using Microsoft.Extensions.DependencyInjection;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using JalneVik.Application.Common;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Helpers;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Constants;
using System.Drawing.Imaging;
using JalneVik.Desktop.ViewModels.Products;

namespace JalneVik.Desktop.ViewModels.POS;

public partial class PosViewModel : ViewModelBase
{
    /// <summary>True if there is at least one waiter station configured. Controls Station button visibility.</summary>
    [ObservableProperty]
    private bool _hasStations;

    /// <summary>Reserved order number for the footer button text.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ReservedOrderNumberText))]
    [NotifyPropertyChangedFor(nameof(ReservedOrderNumberInlineText))]
    private int? _reservedOrderNumber;

    /// <summary>The currently selected waiter station table ID, or null for Walk-in.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsHoldMode))]
    [NotifyPropertyChangedFor(nameof(SelectedTableDisplayName))]
    private int? _selectedTableId;

    /// <summary>The name of the currently selected station table for display.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(SelectedTableDisplayName))]
    private string? _selectedTableName;

    /// <summary>Whether there are any active tables loaded for the current mode.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowTableButton))]
    private bool _hasTables;

    /// <summary>Whether the custom table picker modal is visible.</summary>
    [ObservableProperty]
    private bool _isTablePickerOpen;

    /// <summary>Floor tabs shown in the table picker.</summary>
    [ObservableProperty]
    private ObservableCollection<PickerFloor> _pickerFloors;

    /// <summary>Flat picker table card collection for the Kitchen gallery/list view.</summary>
    [ObservableProperty]
    private ObservableCollection<PickerTable> _pickerTables;

    /// <summary>Currently selected picker floor tab (Floor A/B/C) in the Kitchen gallery view. Null until first tables load.</summary>
    [ObservableProperty]
    private PickerFloor? _selectedPickerFloor;

    /// <summary>Effective width of the picker map canvas, derived from PickerTables dimensions after each load.</summary>
    [ObservableProperty]
    private double _pickerMapWidth;

    /// <summary>Effective height of the picker map canvas.</summary>
    [ObservableProperty]
    private double _pickerMapHeight;

    /// <summary>Maximum width of the picker map canvas (design canvas width), used to cap single-floor layouts.</summary>
    [ObservableProperty]
    private double _pickerMaxWidth;

    /// <summary>Maximum height of the picker map canvas (design canvas height), used to cap single-floor layouts.</summary>
    [ObservableProperty]
    private double _pickerMaxHeight;

    /// <summary>Text input for the manual table number (fallback when no tables are configured).</summary>
    [ObservableProperty]
    private string _tableNumberText;

    /// <summary>Whether the custom variant picker modal is visible.</summary>
    [ObservableProperty]
    private bool _isVariantPickerOpen;

    /// <summary>Title shown in the variant picker header (product name with optional code suffix).</summary>
    [ObservableProperty]
    private string _variantPickerTitle;

    [ObservableProperty]
    private bool _variantPickerHasCards;

    partial void OnSelectedChargeChoiceChanged(ChargeChoice? value)
    {
        // An ExtraForEach charge shows no preview amount, and a null choice clears the preview.
        if (value == null || value.Type.Mode == ChargeAmountMode.Ask)
        {
            NewChargeAmountText = null;
        }
        else
        {
            // The current charge is subtracted first so the preview is computed on the pre-charge
            // base. For example, a total of 110 that includes a 10 charge gives a base of 100.
            var newTotal = Total - ChargeAmount;
            var newAmount = ChargeCalculator.Amount(value.Type, newTotal, 0m, _roundToWholeNumbers);
            NewChargeAmountText = FormatMoney(newAmount);
        }
    }

    partial void OnStagedQuantityTextChanged(string value)
    {
        // Quantity edits re-derive the price, except when the quantity itself was derived from a
        // typed total.
        if (!_suppressWeightUpdate)
            RecomputeStagedPriceFromQuantity();
    }

    partial void OnStagedTotalInputTextChanged(string value)
    {
        // A total given for a weighed item (a scale label's price) gives its quantity: a total of
        // 15 at 6 per unit gives 2.5, kept to three decimals.
        if (_suppressWeightUpdate || !IsWeightUnitSelected || StagedSaleUnitPrice <= 0m
            || !decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out var typedTotal))
            return;
        _suppressWeightUpdate = true;
        StagedQuantityText = (typedTotal / StagedSaleUnitPrice).ToString("0.###", CultureInfo.InvariantCulture);
        RecomputeStagedPriceFromQuantity();
        _suppressWeightUpdate = false;
    }

    partial void OnStagedPriceTypeChanged(PriceType value)
    {
        // The price type is clamped before the recompute, so the price is always derived from the
        // clamped type.
        ClampStagedPriceTypeToWholesale();
        RecomputeStagedPriceFromQuantity();
    }

    partial void OnStagedUnitTypeChanged(UnitType value)
    {
        ClampStagedPriceTypeToWholesale();
        RecomputeStagedPriceFromQuantity();
    }

    // ─────────── Staging modal ───────────

    partial void OnShowStagingModalChanged(bool value)
    {
        // Any running countdown is cancelled first, so at most one countdown is active. Each time
        // the modal opens, it gets a fresh token source.
        _stagingCountdownCts?.Cancel();
        if (!value)
        {
            ShowStagingModal = false;
            return;
        }

        var cts = new CancellationTokenSource();
        _stagingCountdownCts = cts;
        _ = RunStagingCountdownAsync(cts.Token);
    }

    partial void OnBarcodeInputChanged(string? value)
    {
        // Empty input cancels a pending search; non-empty values are re-scheduled below.
        if (string.IsNullOrEmpty(value))
        {
            CancelPendingSearch();
            // Clearing the search state is posted to the UI thread rather than run inline.
            Dispatcher.UIThread.Post(ClearSearchState);
            return;
        }

        var original = value;
        var normalized = value;

        if (IsArabicContext(value))
        {
            normalized = value
                .Replace(ToWesternChar(LocalizationConstants.ArabicDigit0), LocalizationConstants.WesternDigit0)
                .Replace(ToWesternChar(LocalizationConstants.ArabicDigit1), LocalizationConstants.WesternDigit1)
                .Replace(ToWesternChar(LocalizationConstants.ArabicDigit2), LocalizationConstants.WesternDigit2)
                .Replace(ToWesternChar(LocalizationConstants.ArabicDigit3), LocalizationConstants.WesternDigit3)
                .Replace(ToWesternChar(LocalizationConstants.ArabicDigit4), LocalizationConstants.WesternDigit4)
                .Replace(ToWesternChar(LocalizationConstants.ArabicDigit5), LocalizationConstants.WesternDigit5)
                .Replace(ToWesternChar(LocalizationConstants.ArabicDigit6), LocalizationConstants.WesternDigit6)
                .Replace(ToWesternChar(LocalizationConstants.ArabicDigit7), LocalizationConstants.WesternDigit7)
                .Replace(ToWesternChar(LocalizationConstants.ArabicDigit8), LocalizationConstants.WesternDigit8)
                .Replace(ToWesternChar(LocalizationConstants.ArabicDigit9), LocalizationConstants.WesternDigit9)
                .Replace(ToWesternChar(LocalizationConstants.ArabicDecimalSeparator), LocalizationConstants.WesternDot)
                .Replace(ToWesternChar(LocalizationConstants.ArabicDecimalSeparator2), LocalizationConstants.WesternDot);
        }

        // Arabic and Western commas both become dots, so typed decimals use a single separator.
        normalized = normalized.Replace(LocalizationConstants.ArabicComma, LocalizationConstants.WesternDot)
                               .Replace(LocalizationConstants.WesternComma, LocalizationConstants.WesternDot);

        // Writing the normalized text back re-enters this handler with a value that no longer
        // changes. The search is scheduled on that pass. Returning here avoids scheduling it
        // twice.
        if (normalized != original)
        {
            BarcodeInput = normalized;
            return;
        }

        ScheduleDebouncedSearch(normalized);
    }

    partial void OnSelectedSearchResultChanged(ProductListItemViewModel? value)
    {
        if (value != null)
            _ = SelectSearchResultAsync(value);
    }

    partial void OnDiscountAmountTextChanged(string? value)
    {
        if (_suppressDiscountUpdate)
            return;

        if (string.IsNullOrEmpty(value))
        {
            ApplyDiscountInputs();
            RecalculateTotals();
            return;
        }

        // A fixed amount and a percentage are mutually exclusive, so any value other than "0"
        // clears the percentage. The suppress flag keeps that clear from running the percentage
        // handler.
        if (value != "0")
        {
            _suppressDiscountUpdate = true;
            DiscountPercentageText = null;
            _suppressDiscountUpdate = false;
        }

        var sanitized = SanitizeDecimalInput(value);
        var changed = sanitized != value;
        if (decimal.TryParse(sanitized, NumberStyles.Any, CultureInfo.InvariantCulture, out var amount))
        {
            // The cap is the subtotal rounded to cents, away from zero. For example, 12.345 caps
            // at 12.35. A loyalty amount is kept whole: the customer may be chosen before the
            // cart fills, and the totals take no more than the subtotal off.
            var maxAmount = Math.Round(SubTotal, 2, MidpointRounding.AwayFromZero);
            if (amount > maxAmount && !_isApplyingLoyaltyDiscount)
            {
                sanitized = maxAmount.ToString(CultureInfo.InvariantCulture);
                changed = true;
            }

            // Amounts below one cent are blanked, such as "0" or "0.004". An already empty string
            // is left alone so the text does not count as changed.
            if (amount < 0.01m && sanitized != string.Empty)
            {
                sanitized = string.Empty;
                changed = true;
            }
        }

        // Replacing the text re-enters this handler with the corrected value, which is then
        // applied. Returning here avoids applying the discount twice.
        if (changed)
        {
            ReplaceInputText(nameof(DiscountAmountText), sanitized);
            return;
        }

        ApplyDiscountInputs();
        RecalculateTotals();
    }

    partial void OnDiscountPercentageTextChanged(string? value)
    {
        if (_suppressDiscountUpdate)
            return;

        if (string.IsNullOrEmpty(value))
        {
            ApplyDiscountInputs();
            RecalculateTotals();
            return;
        }

        // A value other than "0" clears the fixed amount, with the same suppression as in the
        // amount handler.
        if (value != "0")
        {
            _suppressDiscountUpdate = true;
            DiscountAmountText = null;
            _suppressDiscountUpdate = false;
        }

        var sanitized = SanitizeDecimalInput(value);
        var changed = sanitized != value;
        if (decimal.TryParse(sanitized, NumberStyles.Any, CultureInfo.InvariantCulture, out var percent))
        {
            if (percent > 100m)
            {
                sanitized = "100";
                changed = true;
            }

            // With whole-number rounding the smallest percentage is 1, otherwise 0.01. For
            // example, 0.5 is cleared when rounding is on.
            var minPercent = _roundToWholeNumbers ? 1m : 0.01m;
            if (percent < minPercent && sanitized != string.Empty)
            {
                sanitized = string.Empty;
                changed = true;
            }
        }

        if (changed)
        {
            ReplaceInputText(nameof(DiscountPercentageText), sanitized);
            return;
        }

        ApplyDiscountInputs();
        RecalculateTotals();
    }

    partial void OnSelectedCustomerResultChanged(Customer? value)
    {
        if (value != null)
        {
            _ = SelectCustomerFromSearchAsync(value);
            // The selection is reset so the same customer can be picked again. The resulting null
            // change does nothing here.
            SelectedCustomerResult = null;
        }
    }

    /// <summary>Prepares the UI to take a cash payment.</summary>
    partial void OnIsCashSelectedChanged(bool value)
    {
        if (value)
        {
            // Cash and debt exclude each other. Turning the other flag off re-enters its handler
            // with false, which changes nothing.
            IsDebtSelected = false;
            SelectedPaymentType = PaymentType.Cash;
        }
    }

    /// <summary>Prepares the UI to take a debt payment.</summary>
    partial void OnIsDebtSelectedChanged(bool value)
    {
        if (value)
        {
            IsCashSelected = false;
            SelectedPaymentType = PaymentType.Debt;
        }
    }

    /// <summary>Prepares the UI to take a cash payment.</summary>
    partial void OnIsPaymentMethodCashSelectedChanged(bool value)
    {
        if (value)
        {
            // Cash and the other payment method exclude each other in the same way.
            IsPaymentMethodCheckSelected = false;
            SelectedPaymentMethod = PaymentMethod.Cash;
        }
    }

    /// <summary>Prepares the UI to take a cheque payment.</summary>
    partial void OnIsPaymentMethodCheckSelectedChanged(bool value)
    {
        if (value)
        {
            IsPaymentMethodCashSelected = false;
            SelectedPaymentMethod = PaymentMethod.Card;
        }
    }

    partial void OnStagedPriceEditTextChanged(string value)
    {
        if (!_suppressPriceUpdate)
            ApplyStagedPriceEditText(value);
    }

    [RelayCommand(CanExecute = nameof(CanToggleStagedEntryMode))]
    private void ToggleStagedEntryMode()
    {
        // Manual (price) entry mode is the staged entry toggle.
        IsStagedPriceEntryMode = !IsStagedPriceEntryMode;
    }

    [RelayCommand]
    private void OpenCustomerSelection()
    {
        IsCustomerSelectionOpen = true;
        CustomerSearchInput = string.Empty;
        ApplyCustomerSearch();
        OnPropertyChanged(nameof(AreDetailsCollapsed));
    }

    [RelayCommand]
    private void CloseCustomerSelection()
    {
        IsCustomerSelectionOpen = false;
        CustomerSearchInput = string.Empty;
        ApplyCustomerSearch();
        OnPropertyChanged(nameof(AreDetailsCollapsed));
    }

}
