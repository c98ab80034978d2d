/*
 * Handles the point-of-sale screen's commands: opening categories, deleting suspended invoices,
 * scanning barcodes, preparing a product line, switching unit and sale types, quick buttons,
 * editing cart lines and notes, order types, kitchen station printing and table picking. Each
 * command checks its input, then hands off to helpers elsewhere in the partial class, to
 * `mainHost` for modals, text prompts and table selection, or to `WeakReferenceMessenger` for
 * overlays and staging. `mainHost` may be null, so most commands that need it guard for that.
 * `EmbeddedInvoiceItems`, `LastAddedItemId` and `_noteEditSourceItem` are shared across commands.
 * Note editing depends on call order: `EditItemNoteAsync` records the source item and seeds the
 * pending fields, and `SaveNote` copies them back before `CloseNoteView` resets them.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Avalonia.Controls;
using Avalonia.Threading;
using Microsoft.Extensions.DependencyInjection;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using SkiaSharp;
using JalneVik.Application.DTOs;
using JalneVik.Core.Entities;
using JalneVik.Core.Interfaces;
using JalneVik.Desktop.Messages;
using JalneVik.Desktop.Services.Print;
using JalneVik.Desktop.ViewModels.Base;
using JalneVik.Desktop.ViewModels.Checkout;
using JalneVik.Desktop.ViewModels.Reports;
using JalneVik.Desktop.Helpers;
using JalneVik.Desktop.ViewModels.QuickButtons;
using JalneVik.Desktop.ViewModels.SaleTypes;
using JalneVik.Infrastructure.Localization;
using JalneVik.Infrastructure.Validation;
using JalneVik.Infrastructure.Data;
using JalneVik.Infrastructure.Hardware;
using System.Diagnostics;
using System.Linq;
using System.Text.Json;

namespace JalneVik.Desktop.ViewModels.POS;

public partial class PosViewModel : ViewModelBase
{
    [RelayCommand]
    private static void LoadNextGridPage()
    {
    }

    [RelayCommand]
    private async void OpenSection(PosSectionTileItem section)
    {
        // Add-on parts for the section load before the availability check, so they are loaded even
        // when the category is then refused.
        await LoadAddonPartsFromSectionAsync(section);
        // When the category can't be used in the cart, an error modal appears only if `mainHost`
        // exists; otherwise the command just returns.
        if (!CanUseCategoryInCart(section.Id))
        {
            if (mainHost is not null)
            {
                await mainHost.ShowInlineModalAsync(new InlineModalRequestDto(
                    Kind: InlineModalKindDto.Error,
                    Title: "الصنف غير متاح",
                    Description: "هذا الصنف غير متوفر داخل العرض المختار حالياً.",
                    AccentHex: "#D94F57"));
            }

            return;
        }

        // The counter is bumped on every accepted category action, including a repeat of the same
        // category, so each switch gets a distinct value before the grid reloads.
        CategorySwitchRequestId++;
        LoadGridPage();
    }

    [RelayCommand]
    private async void CategoryHeaderClick(PosSectionHeaderItem section)
    {
        // Same flow as `OpenSection`, except a refused category returns silently with no modal.
        await LoadAddonPartsFromSectionAsync(section);
        if (!CanUseCategoryInCart(section.Id))
        {
            return;
        }

        CategorySwitchRequestId++;

        if (section.IsReset)
        {
            LoadGridPage();
            return;
        }

        LoadGridPage();
    }

    [RelayCommand]
    private void ClearCategoryFilter()
    {
        // Clearing the filter bumps the same counter as a category switch before the grid reloads.
        CategorySwitchRequestId++;
        LoadGridPage();
    }

    [RelayCommand]
    private async Task DeleteSuspendedInvoiceFromListWithConfirmAsync(SuspendedInvoice suspendedInvoice)
    {
        if (suspendedInvoice is null)
        {
            return;
        }

        // The prompt shows the invoice id and the customer name, or a fixed general-customer label
        // when the name is null; the delete runs only when the user confirms.
        if (!await AppAlert.ConfirmAsync(
                "حذف فاتورة معلقة",
                $"هل تريد حذف الفاتورة المعلقة رقم {suspendedInvoice.Id}؟\nالعميل: {suspendedInvoice.CustomerName ?? "عام"}"))
        {
            return;
        }

        await DeleteSuspendedInvoiceFromListAsync(suspendedInvoice);
    }

    [RelayCommand]
    private async Task OpenCustomerScreenAsync()
    {
        Debug.WriteLine("OpenCustomerScreenCommand: clicked");

        // The customer screen finishes opening before `OpenCustomerDescriptionMessage` is sent, so
        // receivers run after the screen is shown.
        await OpenGlobalCustomerScreenAsync();
        WeakReferenceMessenger.Default.Send(new OpenCustomerDescriptionMessage());
    }

    [RelayCommand]
    private async Task ScanBarcodeAsync()
    {
        // Without `mainHost` there is nowhere to show the scanner, so an error alert appears
        // instead.
        if (mainHost is null)
        {
            await AppAlert.ErrorAsync(AppStrings.MissingFeatures, AppStrings.BarcodeScanNavigationUnavailable);
            return;
        }

        await mainHost.ShowBarcodeScannerFromCheckoutAsync();
    }

    [RelayCommand]
    private async Task AddToInvoiceAsync()
    {
        // Checks run in order: product, price type, unit value, quantity. Each failure sets both
        // the validation error and the status text, then stops.
        if (SelectedProduct is null)
        {
            ValidationError = AppStrings.ChooseProduct;
            AddToInvoiceStatusText = AppStrings.ChooseProductToAdd;
            return;
        }

        if (SelectedPriceType is null)
        {
            ValidationError = AppStrings.ChooseSalePrice;
            AddToInvoiceStatusText = AppStrings.ChooseSalePriceFirst;
            return;
        }

        if (!TryParseUnitValue(out var unitValue))
        {
            ValidationError = "عدد الوحدة غير صالح.";
            AddToInvoiceStatusText = "تحقق من عدد الوحدة المطلوب.";
            return;
        }

        var quantity = ParseQuantityInput();
        // Zero and negative quantities are rejected here, before any unit lookup.
        if (quantity <= 0)
        {
            ValidationError = AppStrings.InvalidProductQuantity;
            AddToInvoiceStatusText = AppStrings.EnterValidQuantityToAdd;
            return;
        }

        var selectedUnitOption = ResolveSelectedUnitOption();
        // An explicitly chosen unit option decides the unit type; without one, the view-level
        // `SelectedUnitType` is used.
        var unitType = selectedUnitOption?.UnitType ?? SelectedUnitType;
        var unitLabel = ResolveUnitLabel(selectedUnitOption);
        var nextId = EmbeddedInvoiceItems.Count + 1;
        // Both lookups put units with a master barcode first and those without one last
        // (`int.MaxValue`), then sort by `UnitValue`. Pass one matches the option's `UnitId`, or,
        // when the option has no id and the type is piece, a base unit of value 1 without a master
        // barcode. Pass two matches the rounded unit value. `Math.Round` rounds halves to even, so
        // 2.5 gives 2 and 11.6 gives 12.
        var productUnit = SelectedProduct.ProductUnits?
            .OrderBy(unit => unit.MasterBarcodeId ?? int.MaxValue)
            .ThenBy(unit => unit.UnitValue)
            .FirstOrDefault(unit =>
                (selectedUnitOption?.UnitId is int optionUnitId && unit.Id == optionUnitId)
                || (selectedUnitOption?.UnitId is null
                    && unitType == ProductUnitType.Piece
                    && unit.UnitValue == 1
                    && !unit.MasterBarcodeId.HasValue))
            ?? SelectedProduct.ProductUnits?
                .OrderBy(unit => unit.MasterBarcodeId ?? int.MaxValue)
                .ThenBy(unit => unit.UnitValue)
                .FirstOrDefault(unit =>
                    unitType == ProductUnitType.Piece
                        ? !unit.MasterBarcodeId.HasValue && unit.UnitValue == Math.Round(unitValue)
                        : unit.UnitType == unitType && unit.UnitValue == Math.Round(unitValue));
        // The piece-specific handling applies only when a matching unit was found; every other
        // case falls through to plain multiplication.
        if (unitType == ProductUnitType.Piece && productUnit is not null)
        {
            // Carton sale: one UnitValue < 1 (e.g. 0.5) → use the per-unit quantity directly.
            // Box sale: multiple UnitValues formed by multiplying chain (e.g. 4 boxes × 12 = 48 pieces).
            var multiUnitQty = SelectedProduct.ProductUnits!.Count(u =>
                !u.MasterBarcodeId.HasValue && u.UnitValue != 1);
            // With exactly one such unit, the entered quantity is dropped. For example, an entry
            // of 3 with a lone 0.5 unit becomes quantity 1 and unit value 0.5.
            if (multiUnitQty == 1)
            {
                quantity = 1;
                unitValue = productUnit.UnitValue;
            }
            else
            {
                // With several such units, the quantity is scaled by the unit value and rounded to
                // three decimals, e.g. 6 × 2.5 = 15.000, and then the matched unit's value is
                // used.
                quantity = Math.Round(unitValue * quantity, decimals: 3);
                unitValue = productUnit.UnitValue;
            }
        }
        else
        {
            // For non-piece types, or when no unit matched, the quantity is scaled the same way;
            // e.g. 1 × 0.3333 gives 0.333.
            quantity = Math.Round(unitValue * quantity, decimals: 3);
        }
        var (discountPercentage, wasDiscountCapped, appliedDiscountRule) = ResolveDiscountForCurrentItem();
        var selectedRatePercents = BuildSelectedTaxRatePercents();
        var (priceIncludesAdditionalTax, additionalTaxRatePercent) = ResolveAdditionalTaxForCurrentItem();
        var additionalTaxIds = BuildAdditionalTaxIds();

        // The values are copied into locals so the posted lambda uses them as they are now, even
        // if `SelectedProduct` or `SelectedPriceType` change before the UI thread runs it.
        var productId = SelectedProduct.Id;
        var productName = SelectedProduct.Name;
        var unitPrice = SelectedPriceType.Value;
        var rateLabel = BuildTaxRateLabel(selectedRatePercents);
        // `Post` queues the animation without awaiting it, so the command returns before the
        // animation plays; the tax amount is always passed as 0.
        Dispatcher.UIThread.Post(async () =>
        {
            await TriggerDisplayAnimationAsync(
                productName: productName,
                unitPrice: unitPrice,
                quantity: quantity,
                taxAmount: 0,
                rateLabel: rateLabel);
        });
    }

    [RelayCommand]
    private static void ClearStaging() { }

    [RelayCommand]
    private async Task RestageLastItemAsync()
    {
        // Nothing happens unless a last-added id exists and that line is still in the invoice.
        if (!LastAddedItemId.HasValue)
        {
            return;
        }

        var item = EmbeddedInvoiceItems.FirstOrDefault(x => x.Id == LastAddedItemId.Value);
        if (item is null)
        {
            return;
        }

        // Rebuilds a selection message from the stored line, passing 0 for the fifth value, and
        // sends it synchronously; the awaited completed task keeps the method asynchronous.
        var payload = new InvoiceItemSelectedMessage(item.ProductId, item.PriceTypeId, item.UnitType, item.Quantity, 0, item.IsOffer);
        WeakReferenceMessenger.Default.Send(payload);
        await Task.CompletedTask;
    }

    [RelayCommand]
    private async Task RestageInvoiceItemAsync(InvoiceItemViewModel? item)
    {
        if (item is null)
        {
            return;
        }

        // Add-on parts for the product load first. The message then carries the line's full
        // pricing, tax, discount, note and station state, so a receiver can restage the line
        // exactly.
        await LoadAddonPartsFromSectionAsync(item.ProductId);
        WeakReferenceMessenger.Default.Send(new StageInvoiceItemMessage(
            item.Id,
            item.ProductId,
            item.PriceTypeId,
            item.UnitType,
            item.Quantity,
            item.UnitValue,
            item.UnitLabel,
            item.PriceIncludesTax,
            item.TaxAmount,
            item.TaxRatePercent,
            item.TaxRatePercentsJson,
            item.UnitPrice,
            item.Discount,
            item.DiscountPercentage,
            item.AppliedDiscountRule,
            item.ItemNote,
            item.KitchenNote,
            item.ExclusiveKitchenStationId,
            item.ExclusiveKitchenStationName,
            item.PriceIncludesAdditionalTax,
            item.AdditionalTaxRatePercent,
            item.AdditionalTaxIdsJson));
    }

    [RelayCommand]
    private static void SetRetailPrice()
    {
    }

    [RelayCommand]
    private void SetWholesalePrice()
    {
        // When there are no wholesale unit types, a smart price-dimension request with a wholesale
        // override is issued instead of switching the sale type.
        if (WholesaleUnitTypes.Count == 0)
        {
            RequestPriceDimensionAction(PriceDimensionActionMode.Smart, PriceOverrideMode.Wholesale);
            return;
        }

        ActivateWholesaleSaleType(preferredPriceTypes: null);
        LoadGridPage();
    }

    [RelayCommand]
    private void SetUnitTypePiece()
    {
        // The preferred unit is set before activation so it takes part in the choice. Sale types
        // are then tried in the order wholesale, retail, packaging.
        PreferredUnitType = ProductUnitType.Piece;
        ActivateSaleTypeByPriority(
            SaleTypeKeys.Wholesale,
            SaleTypeKeys.Retail,
            SaleTypeKeys.Packaging);
    }

    [RelayCommand]
    private void SetUnitTypeKilogram()
    {
        // Same flow as `SetUnitTypePiece`, with kilograms as the preferred unit.
        PreferredUnitType = ProductUnitType.Kilogram;
        ActivateSaleTypeByPriority(
            SaleTypeKeys.Wholesale,
            SaleTypeKeys.Retail,
            SaleTypeKeys.Packaging);
    }

    [RelayCommand]
    private void SetUnitTypeBox()
    {
        // The box command maps to the packaging unit type; the sale-type priority order is
        // unchanged.
        PreferredUnitType = ProductUnitType.Packaging;
        ActivateSaleTypeByPriority(
            SaleTypeKeys.Wholesale,
            SaleTypeKeys.Retail,
            SaleTypeKeys.Packaging);
    }

    [RelayCommand]
    private void SetSpecificUnit(ProductUnit? unit)
    {
        if (unit is null)
        {
            return;
        }

        PreferredUnitType = unit.UnitType;
        var exactOption = PosUnitOption.From(unit);
        // Only a value strictly between 0 and 1 is passed on; anything else becomes 1. For
        // example, 0.5 stays 0.5, while 12 and 0 both become 1.
        var exactOptions = GetSelectableSaleTypes(unit.UnitValue <= 0 || unit.UnitValue >= 1 ? 1m : unit.UnitValue);
        // The exact unit wins when it is among the selectable options; otherwise the usual
        // priority fallback applies.
        if (exactOptions.Any(option => PosUnitOption.Matches(option, exactOption)))
        {
            ActivateSaleTypeWithPreferredUnit(exactOption);
            return;
        }

        ActivateSaleTypeByPriority(
            SaleTypeKeys.Wholesale,
            SaleTypeKeys.Retail,
            SaleTypeKeys.Packaging);
    }

    [RelayCommand]
    private void SelectUnitOption(PosUnitOption? option)
    {
        if (option is null)
        {
            return;
        }

        ActivateSaleTypeWithPreferredUnit(option);
    }

    [RelayCommand]
    private async Task QuickButtonClickAsync(QuickButtonViewModel button)
    {
        if (button is null)
        {
            return;
        }

        // `SelectedProduct` becomes null when the button's product isn't in `PriceableProducts`.
        SelectedProduct = PriceableProducts.FirstOrDefault(p => p.Id == button.ProductId);
        // Set explicit unit before TryAddSelectedProductToInvoiceAsync so the manual
        // selection wins over SmartResolveOnProductChange's piece default.
        SelectUnitOption(PosUnitOption.From(button));
        await TryAddSelectedProductToInvoiceAsync(
            forcedPriceType: button.DefaultPriceType,
            explicitQuantity: null);
    }

    [RelayCommand]
    private async Task QuickButtonRetailClickAsync(QuickButtonViewModel button)
    {
        if (button is null)
        {
            return;
        }

        SelectedProduct = PriceableProducts.FirstOrDefault(p => p.Id == button.ProductId);
        // The retail code sets `SelectedPriceType` (null if no retail type exists), while the add
        // call still receives the button's default price type.
        SelectedPriceType = PriceTypes.FirstOrDefault(p => p.Code == "RETAIL");
        await TryAddSelectedProductToInvoiceAsync(
            forcedPriceType: button.DefaultPriceType,
            explicitQuantity: null);
    }

    [RelayCommand]
    private async Task QuickButtonWholesaleClickAsync(QuickButtonViewModel button)
    {
        if (button is null)
        {
            return;
        }

        SelectedProduct = PriceableProducts.FirstOrDefault(p => p.Id == button.ProductId);

        // The wholesale sale type is activated with the button's own unit option before the add,
        // so that unit is preferred.
        ActivateWholesaleSaleType(
            preferredPriceTypeCode: "WHOLESALE",
            preferredPriceTypeId: null,
            preferredUnitOption: PosUnitOption.From(button));

        await TryAddSelectedProductToInvoiceAsync(
            forcedPriceType: button.DefaultPriceType,
            explicitQuantity: null);
    }

    [RelayCommand]
    private void RemoveItem(InvoiceItemViewModel? item)
    {
        if (item is null)
        {
            return;
        }

        // Draft ids are matched by ordinal prefix "{Id}::". For item 7, "7::a" is removed, but
        // "17::a" is not.
        EmbeddedInvoiceItems.Remove(item);
        var removedFromDraft = suppressedDraftItemIds.RemoveWhere(itemId => itemId.StartsWith($"{item.Id}::", StringComparison.Ordinal));
        // A suspended invoice is persisted only when draft ids were actually removed; in every
        // other case the draft-change hook runs instead. The persist call is not awaited.
        if (removedFromDraft > 0 && activeSuspendedInvoiceId.HasValue)
        {
            _ = PersistSuspendedInvoiceState(activeSuspendedInvoiceId.Value);
        }
        else
        {
            OnDraftInvoiceChanged();
        }
        // Totals are re-raised after the list and draft state are updated, so bound values reflect
        // the removal.
        RaiseInvoiceComputedPropertiesChanged();

        // The last-added snapshot is dropped when it points to the removed line, which also
        // refreshes the add button state.
        if (LastAddedItemId == item.Id)
        {
            ClearLastAddedItemSnapshot();
            UpdateAddToInvoiceState();
        }

        // When the last line is removed, the selection chain and add-on view reset and the screen
        // switches back to its non-cash-print view without awaiting.
        if (EmbeddedInvoiceItems.Count == 0)
        {
            ClearSelectionChainFromPriceType();
            AddonPartsView.CurrentItem = null;
            UpdateAvailableAddonParts();
            _ = SwitchPosViewAsync(isCashPrint: false);
        }
    }

    [RelayCommand]
    private async Task IncreaseQuantityAsync(InvoiceItemViewModel? item)
    {
        // Offer lines and null lines are ignored.
        if (item is null || item.IsOffer)
        {
            return;
        }

        var incomingMessage = new InvoiceItemSelectedMessage(
            ProductId: item.ProductId,
            PriceTypeId: item.PriceTypeId,
            UnitType: item.UnitType,
            Quantity: item.UnitValue,
            Discount: item.DiscountRate,
            IsOffer: item.IsOffer,
            UnitValue: item.UnitValue,
            UnitLabel: item.UnitLabel,
            PriceIncludesTax: item.PriceIncludesTax,
            TaxAmount: item.TaxAmount,
            TaxRatePercent: item.TaxRatePercent,
            PriceIncludesAdditionalTax: item.PriceIncludesAdditionalTax,
            AdditionalTaxRatePercent: item.AdditionalTaxRatePercent,
            ExtraUnits: item.ExtraUnits,
            DiscountPercentage: item.DiscountPercentage);

        var editablePayload = await BuildRestagePayloadFromInvoiceItemAsync(item);
        // The new quantity is the editable quantity clamped at zero, plus one: 3 becomes 4, and -2
        // becomes 1.
        var mergedPayload = incomingMessage with
        {
            Quantity = Math.Max(0, editablePayload.Quantity) + 1,
        };

        await ProcessMergedInvoicePayload(mergedPayload);
    }

    [RelayCommand]
    private async void DecreaseQuantity(InvoiceItemViewModel? item)
    {
        if (item is null || item.IsOffer)
        {
            return;
        }

        // The quantity isn't changed directly. The line becomes the add-on view's current item,
        // its add-ons refresh without syncing the combo draft, and an actions modal opens.
        AddonPartsView.CurrentItem = item;
        UpdateAvailableAddonParts(syncComboDraft: false);
        await LoadAddonPartsFromSectionAsync(item.ProductId);
        if (mainHost is not null)
        {
            // Decreasing is allowed when the quantity is above 1, or when the cart holds more than
            // one entry with this id. A single line of 1 or 0.5 disables it.
            bool canDecreaseQuantity = item.Quantity > 1 || mainHost.CartItems.Count(ci => ci.Id == item.Id) > 1;
            // `N3` with the invariant culture adds group separators and three decimals: 2.5
            // becomes "2.500", and 1234 becomes "1,234.000".
            await mainHost.ShowInlineModalAsync(new InlineModalRequestDto(
                Kind: InlineModalKindDto.ItemActions,
                Title: "تعديل كمية الصنف",
                Description: "اختر التعديل المطلوب للصنف الحالي.",
                AccentHex: "#244B7A",
                PrimaryActionHex: "#17375E",
                QuantityEditorValue: item.Quantity.ToString("N3", System.Globalization.CultureInfo.InvariantCulture),
                SecondaryActionEnabled: canDecreaseQuantity,
                SecondaryActionLabel: "تقليل الكمية بمقدار 1",
                DestructiveActionLabel: "حذف الصنف",
                ActionBandTitle: AppStrings.QuantityEditorTitle,
                ActionBandSubtitle: "اضبط الكمية العشرية أو احذف الصنف"));
        }
    }

    [RelayCommand]
    private async Task EditItemNoteAsync(InvoiceItemViewModel? item)
    {
        if (item is null)
        {
            return;
        }

        // For offers, the overlay is filled from a rebuilt snapshot, while notes, station and
        // additional tax come from the line. `_noteEditSourceItem` isn't set, so `SaveNote` won't
        // write back to an offer.
        if (item.IsOffer)
        {
            var snapshot = await BuildRestagePayloadFromInvoiceItemAsync(item);
            WeakReferenceMessenger.Default.Send(new OpenSecondaryActionsOverlayMessage(
                ProductId: snapshot.ProductId,
                ProductName: snapshot.ProductName ?? item.ProductName,
                ProductPrices: snapshot.ProductPrices,
                ProductUnits: snapshot.ProductUnits,
                ProductAddonParts: snapshot.ProductAddonParts,
                ProductImageUrl: snapshot.ProductImageUrl,
                PriceTypeId: snapshot.PriceTypeId,
                UnitType: snapshot.UnitType,
                Quantity: snapshot.Quantity,
                UnitValue: snapshot.UnitValue,
                UnitLabel: snapshot.UnitLabel,
                PriceIncludesTax: snapshot.PriceIncludesTax,
                TaxAmount: snapshot.TaxAmount,
                TaxRatePercent: snapshot.TaxRatePercent,
                TaxRatePercentsJson: snapshot.TaxRatePercentsJson,
                UnitPrice: snapshot.UnitPrice,
                Discount: snapshot.Discount,
                DiscountPercentage: snapshot.DiscountPercentage,
                AppliedDiscountRule: snapshot.AppliedDiscountRule,
                ItemNote: item.ItemNote,
                KitchenNote: item.KitchenNote,
                ExclusiveKitchenStationId: item.ExclusiveKitchenStationId,
                ExclusiveKitchenStationName: item.ExclusiveKitchenStationName,
                PriceIncludesAdditionalTax: item.PriceIncludesAdditionalTax,
                AdditionalTaxRatePercent: item.AdditionalTaxRatePercent,
                AdditionalTaxIdsJson: item.AdditionalTaxIdsJson));
            return;
        }

        // Recording the source item is what lets `SaveNote` copy the pending values back. A blank
        // station name shows as the all-stations label.
        _noteEditSourceItem = item;
        await LoadAddonPartsFromSectionAsync(item.ProductId);
        AddonPartsView.CurrentItem = item;
        NoteEditConfirmed = false;
        NoteSearchQuery = string.Empty;
        PendingItemNote = item.ItemNote ?? string.Empty;
        PendingKitchenNote = item.KitchenNote ?? string.Empty;
        PendingExclusiveKitchenStationId = item.ExclusiveKitchenStationId;
        PendingExclusiveKitchenStationName = string.IsNullOrWhiteSpace(item.ExclusiveKitchenStationName)
            ? AppStrings.AllStations
            : item.ExclusiveKitchenStationName;

        // All price types are offered. The units come from the matching priceable product and are
        // null when that product isn't listed.
        WeakReferenceMessenger.Default.Send(new OpenSecondaryActionsOverlayMessage(
            ProductId: item.ProductId,
            ProductName: item.ProductName,
            ProductPrices: PriceTypes.ToList(),
            ProductUnits: PriceableProducts.FirstOrDefault(product => product.Id == item.ProductId)?.ProductUnits,
            ProductAddonParts: item.AddonParts,
            ProductImageUrl: item.ProductImageUrl,
            PriceTypeId: item.PriceTypeId,
            UnitType: item.UnitType,
            Quantity: item.Quantity,
            UnitValue: item.UnitValue,
            UnitLabel: item.UnitLabel,
            PriceIncludesTax: item.PriceIncludesTax,
            TaxAmount: item.TaxAmount,
            TaxRatePercent: item.TaxRatePercent,
            TaxRatePercentsJson: item.TaxRatePercentsJson,
            UnitPrice: item.UnitPrice,
            Discount: item.Discount,
            DiscountPercentage: item.DiscountPercentage,
            AppliedDiscountRule: item.AppliedDiscountRule,
            PriceIncludesAdditionalTax: item.PriceIncludesAdditionalTax,
            AdditionalTaxRatePercent: item.AdditionalTaxRatePercent,
            AdditionalTaxIdsJson: item.AdditionalTaxIdsJson));
    }

    [RelayCommand]
    private void ToggleNote(NoteChoice choice)
    {
        // No-op: selection is visual only; actual note text lives in PendingItemNote / PendingKitchenNote
    }

    [RelayCommand]
    private void SaveNote()
    {
        // Whitespace-only notes are stored as null. The station id and name are copied as they
        // are, including the all-stations label.
        var source = _noteEditSourceItem;
        if (source is not null)
        {
            source.ItemNote = string.IsNullOrWhiteSpace(PendingItemNote) ? null : PendingItemNote;
            source.KitchenNote = string.IsNullOrWhiteSpace(PendingKitchenNote) ? null : PendingKitchenNote;
            source.ExclusiveKitchenStationId = PendingExclusiveKitchenStationId;
            source.ExclusiveKitchenStationName = PendingExclusiveKitchenStationName;
        }

        // Pending values must be copied before this point, because `CloseNoteView` clears them,
        // along with resetting `NoteEditConfirmed` back to false.
        _noteEditSourceItem = null;
        NoteEditConfirmed = true;
        NoteOverlayVisible = false;
        CloseNoteViewCommand.Execute(null);
    }

    [RelayCommand]
    private void CloseNoteWindow()
    {
        // Closing the window discards the pending edits without writing them to the item.
        _noteEditSourceItem = null;
        NoteOverlayVisible = false;
        CloseNoteViewCommand.Execute(null);
    }

    [RelayCommand]
    private void ShowItemNote(InvoiceItemViewModel? item)
    {
        if (item is null) return;

        // Lines appear in the order: item note, kitchen note, station. When all are blank, or
        // `mainHost` is null, nothing is shown; the modal isn't awaited.
        var lines = new List<string>();
        if (!string.IsNullOrWhiteSpace(item.ItemNote))
            lines.Add(item.ItemNote);
        if (!string.IsNullOrWhiteSpace(item.KitchenNote))
            lines.Add($"[{AppStrings.Kitchen}] {item.KitchenNote}");
        if (!string.IsNullOrWhiteSpace(item.ExclusiveKitchenStationName))
            lines.Add($"[{AppStrings.KitchenStation}] {item.ExclusiveKitchenStationName}");

        if (lines.Count == 0) return;

        _ = mainHost?.ShowInlineModalAsync(new InlineModalRequestDto(
            Kind: InlineModalKindDto.Information,
            Title: AppStrings.PerItemNote,
            Description: string.Join("\n", lines),
            PrimaryActionLabel: AppStrings.OK,
            AccentHex: "#244B7A"));
    }

    [RelayCommand]
    private void CloseNoteView()
    {
        // Resets every note-edit field and rebuilds the filtered list from all choices, with each
        // one deselected, which also undoes any search filter.
        _noteEditSourceItem = null;
        NoteEditMode = false;
        NoteEditConfirmed = false;
        NoteSearchQuery = string.Empty;
        PendingItemNote = string.Empty;
        PendingKitchenNote = string.Empty;
        PendingExclusiveKitchenStationId = null;
        PendingExclusiveKitchenStationName = AppStrings.AllStations;

        NoteFilteredChoices.Clear();
        foreach (var choice in AllNoteChoices)
        {
            choice.IsSelected = false;
            NoteFilteredChoices.Add(choice);
        }

    }

    /// <summary>
    /// Sets the current invoice's order type.
    /// </summary>
    [RelayCommand]
    private void SetDefaultOrderType(string orderType)
    {
        // Only the three listed keys are accepted, compared case-sensitively; any other value is
        // ignored silently.
        if (orderType != SaleTypeKeys.Retail
            && orderType != SaleTypeKeys.Sky
            && orderType != SaleTypeKeys.Posbox)
        {
            return;
        }

        var previousKey = _currentOrderTypeKey;
        DefaultOrderType = orderType;
        _currentOrderTypeKey = orderType;
        // Constraints are re-applied without awaiting, even for an unchanged key. The draft and
        // tax updates run only when the key actually changed, ignoring case.
        _ = ApplyOrderTypeConstraintsAsync();
        if (string.Equals(previousKey, orderType, StringComparison.OrdinalIgnoreCase))
        {
            return;
        }

        OnDraftInvoiceChanged();
        ReevaluateInvoiceTaxState();
    }

    [RelayCommand]
    private void CycleItemOrderType(InvoiceItemViewModel? item)
    {
        if (item is null)
        {
            return;
        }

        // The line cycles its own order type; totals are then re-raised and listeners are notified
        // through the messenger.
        item.CycleOrderType();
        RaiseInvoiceComputedPropertiesChanged();

        _ = WeakReferenceMessenger.Default.Send(new InvoiceOrderTypeChangedMessage());
    }

    [RelayCommand]
    private async Task PrintToStationsAsync()
    {
        if (mainHost is null || EmbeddedInvoiceItems.Count == 0) return;

        // Staged items are synced first, so the draft being printed includes them.
        await SyncStagedItemsToDraftAsync();

        // If no KDS printers are configured at all, fall back to regular print
        var hasAnyEnabledPrinter = await _printerService.GetEnabledPrintersAsync();
        // The list holds enabled printers; only those of kitchen station type count toward station
        // printing.
        var hasKdsPrinters = hasAnyEnabledPrinter.Any(p => p.StationType == PrinterStationType.Kitchen);
        if (!hasKdsPrinters)
        {
            // The fallback print runs only when a main window instance exists; either way the
            // command ends here.
            if (JalneVik.Desktop.MainWindow.Instance is { } ownerWindow)
                await ownerWindow.PrintFromTopToolbarAsync();
            return;
        }

        var parkingName = await mainHost.RequestTextInputAsync(
            title: AppStrings.KitchenStationsPrint,
            description: AppStrings.EnterParkingOrReservationName,
            primaryActionLabel: AppStrings.Print);

        // A null result means the prompt was cancelled; an empty name still prints.
        if (parkingName is null) return;

        // Resolve the invoice ID to print for — prefer the active draft, then the last
        // cashed-out receipt, then finally save a new one as a last resort.
        int invoiceId;
        if (DraftInvoiceId.HasValue)
        {
            invoiceId = DraftInvoiceId.Value;
        }
        else if (lastCheckoutInvoiceId.HasValue)
        {
            invoiceId = lastCheckoutInvoiceId.Value;
        }
        else
        {
            // A draft proforma is saved without an invoice stream. A failed save (null) aborts the
            // print.
            var savedInvoice = await SaveProformaAsync(isDraft: true, createInvoiceStream: false);
            if (savedInvoice is null) return;
            invoiceId = savedInvoice.SaleInvoiceId;
        }

        // Always reload from the database — guarantees a valid, tracked entity with a saved id.
        var fullInvoice = await _saleInvoiceRepository.GetWithDetailsAsync(invoiceId);
        if (fullInvoice is null) return;

        // Each detail's `PriceType` is cleared before the invoice is handed to the printer
        // service.
        foreach (var detail in fullInvoice.SalesInvoiceDetails)
            detail.PriceType = null;

        await _printerService.PrintToStationsAsync(fullInvoice, parkingName);
    }

    [RelayCommand]
    private async Task OpenTablePickerAsync()
    {
        if (mainHost is null)
        {
            return;
        }

        // Tables are refreshed first. The current floor, or null when there is none, is then
        // reselected before the picker opens.
        await mainHost.RefreshAvailableTablesAsync();
        mainHost.SelectPickerFloorCommand.Execute(mainHost.CurrentPickerFloor?.Floor);
        mainHost.OpenTablePickerCommand.Execute(null);
    }

    [RelayCommand]
    private void CloseTablePicker() => mainHost?.CloseTablePickerCommand.Execute(null);

    [RelayCommand]
    private void SelectPickerFloor(PickerFloor floor)
    {
        if (mainHost is null)
        {
            return;
        }

        mainHost.CurrentPickerFloor = floor;
    }

    [RelayCommand]
    private async Task ChooseTableAsync(PickerTable? table)
    {
        if (mainHost is null || table is null)
        {
            return;
        }

        // Selection happens only when the host command reports it can run; otherwise a
        // load-failure alert appears.
        if (mainHost.SelectTableCommand.CanExecute(table))
        {
            mainHost.SelectTableCommand.Execute(table);
            return;
        }

        await AppAlert.ErrorAsync(AppStrings.LoadTablesFailedTitle, AppStrings.LoadTablesFailedMessage);
    }

    [RelayCommand]
    private async Task ChooseTableByNumberAsync()
    {
        if (mainHost is null)
        {
            return;
        }

        var input = await mainHost.RequestTextInputAsync(
            title: AppStrings.TableByNumber,
            description: AppStrings.EnterTableNumber,
            primaryActionLabel: AppStrings.OK);

        // A cancelled prompt (null), non-numeric text or an unknown number all end in the same
        // not-found alert.
        if (int.TryParse(input, out var tableNumber)
            && mainHost.TrySelectTableByNumber(tableNumber))
        {
            return;
        }

        await AppAlert.ErrorAsync(AppStrings.TableByNumber, AppStrings.TableNumberNotFound);
    }
}
