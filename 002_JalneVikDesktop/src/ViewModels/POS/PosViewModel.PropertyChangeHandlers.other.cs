/*
 * Handles property changes and commands for staged pricing, customer selection, catalog filtering,
 * order type and the quick-add customer form on the point-of-sale screen. Two flags,
 * _suppressPriceUpdate and _suppressWeightUpdate, are shared by these handlers so that setting one
 * staged field from another does not start an endless round of updates. The customer commands
 * change the invoice through _billing, then commit the customer to the invoice and recalculate
 * totals, in that order.
 */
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
    // Moved out of PosViewModel.PropertyChangeHandlers.cs: these handlers and commands belong to another version
    // of the screen (SelectedReturnedCustomer, _billing/Invoice, kitchen sections, quick-add form
    // fields NewCustomer*, StagedPrice/StagedPriceText); see the README.
    partial void OnStagedPriceChanged(decimal value)
    {
        RecomputeStagedPriceFromQuantity();
    }

    partial void OnStagedPriceTextChanged(string value)
    {
        // The flag is raised only while StagedPriceEditText is mirrored, and the finally block
        // lowers it even if the setter throws.
        _suppressPriceUpdate = true;
        try
        {
            StagedPriceEditText = value;
        }
        finally
        {
            _suppressPriceUpdate = false;
        }

        // When the weight derivation below is what caused this change, returning here stops the
        // quantity and price handlers from feeding each other forever.
        if (_suppressWeightUpdate)
            return;

        // The invariant culture with NumberStyles.Any treats a comma as a group separator. For
        // example, "1,250" parses as 1250, and "12.50" at a unit price of 5 gives a quantity of
        // 2.5.
        if (IsWeightUnitSelected
            && decimal.TryParse(value, System.Globalization.NumberStyles.Any,
                System.Globalization.CultureInfo.InvariantCulture, out var typedTotal)
            && StagedSaleUnitPrice > 0m)
        {
            // The flag is raised before the quantity text is set, so the recompute it triggers is
            // not read back as a newly typed total. The "0.###" format rounds to three places, so
            // 10 / 3 becomes "3.333".
            _suppressWeightUpdate = true;
            var derivedQty = typedTotal / StagedSaleUnitPrice;
            StagedQuantityText = derivedQty.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture);
            RecomputeStagedPriceFromQuantity();
            _suppressWeightUpdate = false;
        }
    }

    /// <summary>
    /// A cleared customer resets the return totals and loyalty state. Otherwise, the history loads
    /// directly when the selection panel is closed, or SelectCustomerAsync runs when it is open.
    /// </summary>
    partial void OnSelectedReturnedCustomerChanged(Customer? value)
    {
        if (value == null)
        {
            _returnWorkingSubtotal = 0m;
            _returnWorkingTotal = 0m;
            IsLoyaltyDiscountApplied = false;
            LoyaltyMessage = null;
            RecalculateTotals();
        }
        else if (!IsCustomerSelectionOpen)
        {
            // This call is started without being awaited, so the handler returns before the
            // history has loaded.
            _ = LoadCustomerProductHistoryAsync(value.Id);
        }
        else
        {
            _ = SelectCustomerAsync(value);
        }
    }

    partial void OnIsCashCheckQueryChanged(string value) => ApplyCheckQueryFilter(value);

    partial void OnSelectedCategoryChanged(int? value)
    {
        OnPropertyChanged(nameof(IsQuickButtonCategorySelected));

        // When section tabs are in use, the selection is passed to the section-header handler and
        // the chips are not rebuilt.
        if (UseSectionTabs)
        {
            OnSelectedSectionHeaderIdChanged(value);
            return;
        }

        // The chips are rebuilt in Order sequence, and each one is given the selected id to
        // compare against.
        CategoryChips = new ObservableCollection<PosSectionHeaderItem>(
            _kitchenSections.OrderBy(s => s.Order).Select(s => new PosSectionHeaderItem(s, value)));

        if (value != null)
            LoadSectionGrid(value.Value);
        else
            ShowAllGrid(_quickButtons);
    }

    /// <summary>Refreshes the category chips and section tab bar visibility.</summary>
    partial void OnIsIncomingModeChanged(bool value)
    {
        OnPropertyChanged(nameof(IsCategoryChipsVisible));
        OnPropertyChanged(nameof(IsSectionTabBarVisible));
    }

    partial void OnPaymentStatusChanged(string value)
    {
        ApplyPaymentFilters();
    }

    partial void OnInvoiceOrderTypeChanged(string value)
    {
        // Read-only lines keep their order type. Pricing is refreshed only after the editable
        // lines have been updated.
        foreach (var line in InvoiceItems.Where(line => !line.IsReadOnly))
            line.OrderType = value;
        RefreshOrderTypePricing();
    }

    [RelayCommand]
    private async Task SelectCustomerAsync(Customer customer)
    {
        // Invoice is assumed to be non-null here.
        await _billing.SelectCustomerAsync(Invoice!, customer);
        CommitCustomerToInvoice();
        PosLog.Info($"Customer set to {customer.Name ?? "Walk-in"} on invoice {Invoice!.Id}.");
        RecalculateTotals();

        CustomerSearchQuery = string.Empty;
        ApplyCustomerSearch();

        // Product history loads only when the customer was picked outside the selection panel.
        // Picking inside the panel just closes it.
        if (IsCustomerSelectionOpen)
        {
            IsCustomerSelectionOpen = false;
        }
        else
        {
            await LoadCustomerProductHistoryAsync(customer.Id);
        }
    }

    [RelayCommand]
    private void ClearSelectedCustomer()
    {
        _billing.ClearCustomer(Invoice!);
        CommitCustomerToInvoice();
        RecalculateTotals();
    }

    [RelayCommand]
    private void OpenQuickAddCustomer()
    {
        IsQuickAddCustomerFormVisible = true;
        NewCustomerName = string.Empty;
        NewCustomerMobile = string.Empty;
        NewCustomerPhone = string.Empty;
        // AreDetailsCollapsed is raised explicitly because the form's visibility has just changed.
        OnPropertyChanged(nameof(AreDetailsCollapsed));
    }

    [RelayCommand]
    private void CloseQuickAddCustomer()
    {
        IsQuickAddCustomerFormVisible = false;
        OnPropertyChanged(nameof(AreDetailsCollapsed));
    }

    [RelayCommand(CanExecute = nameof(CanSaveQuickCustomer))]
    private async Task SaveQuickCustomer()
    {
        var customer = new Customer
        {
            // Name is optional now; use the provided name or fall back to the English placeholder.
            Name = string.IsNullOrWhiteSpace(NewCustomerName) ? StorageConstants.WalkInCustomerNameEn : NewCustomerName.Trim(),
            Mobile = NewCustomerMobile?.Trim(),
            Phone = NewCustomerPhone?.Trim()
        };

        // The change notification uses customer.Id after the add. The customer list is reloaded
        // before SelectCustomerAsync runs.
        await _customerService.AddCustomerAsync(customer);
        await _realtimeNotifier.NotifyEntityChangedAsync(KnownEntityTypes.Customer, customer.Id, SyncOperation.Add);
        await LoadCustomersAsync();
        await SelectCustomerAsync(customer);
        // The form is hidden only after every awaited step succeeds, so any failure leaves it
        // open.
        IsQuickAddCustomerFormVisible = false;
    }
}
