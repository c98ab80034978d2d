/*
 * Holds the bindable state of the point-of-sale screen: the staged product, barcode search,
 * invoice totals and discount, payment and customer choice, and a quick-add customer form. Each
 * property is a partial property marked ObservableProperty, so the MVVM toolkit's source generator
 * writes its body and raises change notifications that the view's bindings follow. The defaults
 * set the screen's starting state: quantity one, cash payment by the cash method that affects the
 * drawer, and discount entered as a percentage.
 */
using System.Collections.ObjectModel;
using System.Text.Json;
using System.Text.RegularExpressions;
using Avalonia.Platform.Storage;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Constants;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Desktop.Helpers;
using JalneVik.Desktop.ViewModels.Products;
using CustomerEntity = JalneVik.Core.Entities.Customer;
using Path = System.IO.Path;

namespace JalneVik.Desktop.ViewModels.POS;

public partial class PosViewModel : ViewModelBase
{
    [ObservableProperty]
    public partial int PosDividerWidth { get; set; } = PosDividerWidthConstants.Minimum;
    [ObservableProperty]
    public partial bool IsReceiptPrinterConfigured { get; set; }
    [ObservableProperty] public partial bool CanSellByBox { get; set; }

    // ── Staged product — fields ───────────────────────────────────────────
    [ObservableProperty] public partial Avalonia.Media.Imaging.Bitmap? StagedThumbnail { get; set; }
    /// <summary>
    /// Kept as text so the bound box can hold partial input while typing; it starts at "1.00".
    /// </summary>
    [ObservableProperty] public partial string StagedTotalInputText { get; set; } = "1.00";
    [ObservableProperty] public partial ObservableCollection<PosUnitOption> StagedUnitOptions { get; set; } = new();

    // ── Barcode input ─────────────────────────────────────────────────────
    [ObservableProperty] public partial string BarcodeInput { get; set; } = string.Empty;
    /// <summary>
    /// These five fields together describe one barcode search: whether it is running, its results,
    /// whether the result list is shown, and any error message.
    /// </summary>
    [ObservableProperty] public partial bool IsSearching { get; set; }
    [ObservableProperty] public partial ObservableCollection<ProductListItemViewModel> SearchResults { get; set; } = new();
    [ObservableProperty] public partial bool ShowSearchResults { get; set; }
    [ObservableProperty] public partial string? SearchErrorMessage { get; set; }

    /// <summary>
    /// Track the selected product from search, the one cliked and stagged already in the staging panel
    /// </summary>
    [ObservableProperty]
    public partial ProductListItemViewModel? SelectedSearchResult { get; set; }

    // ── Invoice ───────────────────────────────────────────────────────────
    [ObservableProperty] public partial ObservableCollection<InvoiceItemViewModel> InvoiceItems { get; set; } = new();
    /// <summary>
    /// SubTotal, DiscountValue and Total are decimals, while the discount inputs are strings
    /// holding raw user text; they start at "0.00" and "0".
    /// </summary>
    [ObservableProperty]
    public partial decimal SubTotal { get; set; }

    [ObservableProperty]
    public partial string DiscountAmountText { get; set; } = "0.00";
    [ObservableProperty]
    public partial string DiscountPercentageText { get; set; } = "0";
    [ObservableProperty]
    public partial decimal DiscountValue { get; set; }
    [ObservableProperty]
    public partial decimal Total { get; set; }
    
    /// <summary>
    /// Starts with the percentage constant, matching the percentage box being the enabled one at
    /// start.
    /// </summary>
    [ObservableProperty]
    public partial string DiscountLabelText { get; set; } = MeasureConstants.Pecentage;

    // UI Logic
    [ObservableProperty]
    public partial bool IsDiscountAmountEnabled { get; set; } = false;
    /// <summary>
    /// Set opposite to IsDiscountAmountEnabled at start, so only the percentage box is editable at
    /// first.
    /// </summary>
    [ObservableProperty]
    public partial bool IsDiscountPercentageEnabled { get; set; } = true;
    
    // ── Expanded Payment & Settlement fields ──
    [ObservableProperty]
    public partial CustomerEntity? SelectedCustomerResult { get; set; } // Track the selected result from the dropdown
    /// <summary>
    /// Kept apart from SelectedCustomerResult, so a search pick and the invoice's customer are two
    /// separate values.
    /// </summary>
    [ObservableProperty]
    public partial CustomerEntity? SelectedCustomer { get; set; }
    [ObservableProperty]
    public partial PaymentType SelectedPaymentType { get; set; }
    [ObservableProperty]
    public partial PaymentMethod SelectedPaymentMethod { get; set; }
    
    // Radio Group Display Toggles
    [ObservableProperty]
    public partial bool IsCashSelected { get; set; } = true;
    /// <summary>
    /// IsCashSelected starts true and this one false, so the radio group opens on cash.
    /// </summary>
    [ObservableProperty]
    public partial bool IsDebtSelected { get; set; }

    // Payment Options Flags
    [ObservableProperty]
    public partial bool IsPaymentMethodCashSelected { get; set; } = true;
    /// <summary>
    /// IsPaymentMethodCashSelected starts true and this one false, so the method radio group opens
    /// on cash.
    /// </summary>
    [ObservableProperty]
    public partial bool IsPaymentMethodCheckSelected { get; set; }

    // Register logic toggle
    [ObservableProperty]
    public partial bool AffectsCashDrawer { get; set; } = true;


    // ── Customer Selection Popup State ──
    [ObservableProperty]
    public partial bool IsCustomerSelectionOpen { get; set; }

    /// <summary>
    /// CustomerSearchInput and CustomerSearchResults back the customer selection popup opened by
    /// IsCustomerSelectionOpen.
    /// </summary>
    [ObservableProperty]
    public partial string CustomerSearchInput { get; set; } = string.Empty;

    [ObservableProperty]
    public partial ObservableCollection<CustomerEntity> CustomerSearchResults { get; set; } = new();

    /// <summary>
    /// IsLoyaltyDiscountApplied starts false and LoyaltyMessage starts empty.
    /// </summary>
    [ObservableProperty]
    public partial bool IsLoyaltyDiscountApplied { get; set; }

    [ObservableProperty]
    public partial string LoyaltyMessage { get; set; } = string.Empty;

    // ── Quick Add Customer Form State ──
    [ObservableProperty]
    public partial bool IsQuickAddCustomerOpen { get; set; }

    /// <summary>
    /// Each change to the name raises CanExecuteChanged on SaveQuickCustomerCommand, so the save
    /// button's enabled state is checked again.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveQuickCustomerCommand))]
    public partial string QuickCustomerName { get; set; } = string.Empty;

    /// <summary>
    /// The phone does the same. The other quick-add fields lack this attribute, so editing them
    /// alone triggers no re-check.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(SaveQuickCustomerCommand))]
    public partial string QuickCustomerPhone { get; set; } = string.Empty;

    /// <summary>
    /// The remaining quick-add text fields start empty.
    /// </summary>
    [ObservableProperty]
    public partial string QuickCustomerAddress { get; set; } = string.Empty;

    [ObservableProperty]
    public partial string QuickCustomerEmail { get; set; } = string.Empty;

    [ObservableProperty]
    public partial string QuickCustomerPostalCode { get; set; } = string.Empty;

    [ObservableProperty]
    public partial string QuickCustomerRc { get; set; } = string.Empty;

    [ObservableProperty]
    public partial string QuickCustomerNif { get; set; } = string.Empty;

    [ObservableProperty]
    public partial string QuickCustomerNis { get; set; } = string.Empty;

    [ObservableProperty]
    public partial string QuickCustomerArt { get; set; } = string.Empty;

    [ObservableProperty]
    public partial string QuickCustomerActivity { get; set; } = string.Empty;

    /// <summary>
    /// Has no initializer, so it starts at the enum's default value.
    /// </summary>
    [ObservableProperty]
    public partial Gender QuickCustomerGender { get; set; }
}
