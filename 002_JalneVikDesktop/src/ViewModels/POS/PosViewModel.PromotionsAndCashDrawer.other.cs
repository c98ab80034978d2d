/*
 * Restores a suspended invoice into the current POS session, records diagnostic snapshots of the
 * invoice, and opens the add-product dialog for a scanned barcode. Restoring checks permission and
 * view-only mode, then either asks before replacing existing items or deletes the current invoice.
 * It then rebuilds order type, charges and item rows from the stored JSON and restores customer,
 * discount and context before recalculating. Optionally it deletes the stored record and reloads
 * the suspended list from the service. Diagnostic logging catches its own exceptions, so a logging
 * failure never interrupts the sale flow.
 */
using System.Reflection;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using eaa;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.DTOs.POS;
using JalneVik.Application.Interfaces;
using JalneVik.Application.UseCases;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Desktop.Messages;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.Promotions;
using JalneVik.Desktop.ViewModels.Branches;
using JalneVik.Desktop.ViewModels.Products;
using JalneVik.Desktop.ViewModels.Reports;
using JalneVik.Desktop.Views.Products;
using JalneVik.Desktop.Views.Promotions;
using JalneVik.Desktop.Views.POS;
using JalneVik.Desktop.ViewModels.Barcode;
using JalneVik.Desktop.Views.Barcode;
using JalneVik.Desktop.ViewModels.Shifts;
using JalneVik.Infrastructure.Debug;
using System.Text.Json;
using System.Collections.ObjectModel;
using WindowClasses = JalneVik.Desktop.Views;
using JalneVik.Desktop.ViewModels.Reservations;
using JalneVik.Server.Services;

namespace JalneVik.Desktop.ViewModels.POS;

public partial class PosViewModel : ViewModelBase
{
    #region Button commands
    /// <summary>
    /// A null invoice means the first suspended one; skipConfirmation replaces current items by
    /// deleting the invoice without asking; removeFromSuspended deletes the stored record, but only
    /// after the whole restore has succeeded.
    /// </summary>
    private async Task RetrieveSuspendedInvoiceAsync(SuspendedInvoice? invoice, bool skipConfirmation, bool removeFromSuspended)
    {
        // Retrieval uses the same permission as suspending; without it an error toast is shown and
        // nothing changes.
        if (!CanSuspend)
        {
            _dialogService.ShowToast(Localize(fkk.bIl()), Localize(fkk.CCK()), NotificationType.Error);
            return;
        }

        if (IsViewOnlyMode()) return;

        // Example: with a null argument and the list [A, B], A is restored; with an empty list the
        // method returns silently.
        var firstInvoice = invoice ?? SuspendedInvoices.FirstOrDefault();
        if (firstInvoice == null) return;

        // On the confirmation path the current invoice is not deleted; its rows are just cleared
        // below. On the skip path, a failed delete aborts before any state changes.
        if (InvoiceItems.Any())
        {
            if (!skipConfirmation)
            {
                var confirm = await _dialogService.ShowConfirmationAsync(Localize(fkk.bhy()), Localize(fkk.bhx()));
                if (!confirm)
                {
                    WeakReferenceMessenger.Default.Send(new FocusSearchBoxMessage());
                    return;
                }
            }
            else
            {
                try
                {
                    await DeleteCurrentInvoiceAsync();
                }
                catch (Exception ex)
                {
                    _dialogService.ShowToast(Localize(fkk.Bfj()), _errorHandler.GetFriendlyMessage(ex), NotificationType.Error);
                    return;
                }
            }
        }

        try
        {
            // The stored Data string is parsed before anything is cleared, so a malformed payload
            // leaves the current items in place and only shows the error toast.
            var data = JsonSerializer.Deserialize<JsonElement>(firstInvoice.Data);

            InvoiceItems.Clear();
            _selectedSuspendedInvoice = null;

            // The order type is restored first because items without their own order type fall
            // back to it; a missing, non-string or null value uses the fixed default.
            DefaultOrderType = data.TryGetProperty(fkk.GA(), out var dot) && dot.ValueKind == JsonValueKind.String
                ? dot.GetString() ?? fkk.aga()
                : fkk.aga();
            AppliedCharges.Clear();
            // Each charge must contain its type id, or GetProperty throws and the restore aborts.
            // A missing or non-numeric percent becomes 0, and charges whose type is not in
            // ChargeChoices are dropped.
            if (data.TryGetProperty(fkk.pD(), out var applied) && applied.ValueKind == JsonValueKind.Array)
            {
                foreach (var c in applied.EnumerateArray())
                {
                    var typeId = c.GetProperty(fkk.EcR()).GetInt32();
                    var percent = c.TryGetProperty(fkk.Ecr(), out var p) && p.ValueKind == JsonValueKind.Number
                        ? p.GetDecimal() : 0m;
                    var typeChoice = ChargeChoices.FirstOrDefault(t => t.Type == typeId);
                    if (typeChoice != null)
                        AppliedCharges.Add(new AppliedChargeRow(typeChoice.Type, percent));
                }
            }

            // Several item fields are required and throw if absent (product id, name, quantity,
            // unit price, price type, total, quick-button flag, retail and wholesale price).
            // Optional fields get defaults: unit type 0, conversion factor 1, sent quantity 0,
            // empty note lists.
            var items = data.GetProperty(fkk.awy()).EnumerateArray();
            foreach (var item in items)
            {
                // FollowsDefaultOrderType is false only when the stored flag is exactly JSON
                // false; an absent flag or true gives true. OrderTypeAssigned is always set, so
                // restored rows keep their order type.
                var invoiceItem = new InvoiceItemViewModel
                {
                    ProductId = item.GetProperty(fkk.eN()).GetInt32(),
                    QuickButtonId = item.TryGetProperty(fkk.es(), out var qb) && qb.ValueKind != JsonValueKind.Null ? qb.GetInt32() : null,
                    ProductName = item.GetProperty(fkk.en()).GetString() ?? fkk.TH(),
                    Quantity = item.GetProperty(fkk.El()).GetDecimal(),
                    UnitPrice = item.GetProperty(fkk.eO()).GetDecimal(),
                    PriceType = (PriceType)item.GetProperty(fkk.eo()).GetInt32(),
                    UnitType = (UnitType)(item.TryGetProperty(fkk.eP(), out var ut) ? ut.GetInt32() : 0),
                    Total = item.GetProperty(fkk.ep()).GetDecimal(),
                    UnitName = item.TryGetProperty(fkk.et(), out var un) ? un.GetString() ?? fkk.TH() : fkk.TH(),
                    ProductUnitId = item.TryGetProperty(fkk.EcS(), out var pid) && pid.ValueKind != JsonValueKind.Null ? pid.GetInt32() : null,
                    ProductVariantId = item.TryGetProperty(fkk.awz(), out var pvid) && pvid.ValueKind == JsonValueKind.Number ? pvid.GetInt32() : null,
                    VariantSizeName = item.TryGetProperty(fkk.eu(), out var vsn) && vsn.ValueKind == JsonValueKind.String ? vsn.GetString() : null,
                    VariantColorName = item.TryGetProperty(fkk.eV(), out var vcn) && vcn.ValueKind == JsonValueKind.String ? vcn.GetString() : null,
                    ConversionFactor = item.TryGetProperty(fkk.Ha(), out var cf) ? cf.GetDecimal() : 1,
                    IsQuickButtonItem = item.GetProperty(fkk.eS()).GetBoolean(),
                    IsOtherItem = item.TryGetProperty(fkk.er(), out var io) && io.GetBoolean(),
                    RetailPrice = item.GetProperty(fkk.GY()).GetDecimal(),
                    WholesalePrice = item.GetProperty(fkk.Gy()).GetDecimal(),
                    Notes = item.TryGetProperty(fkk.Dl(), out var notes) && notes.ValueKind == JsonValueKind.String
                        ? notes.GetString() : null,
                    OrderType = item.TryGetProperty(fkk.eQ(), out var ot) && ot.ValueKind == JsonValueKind.String
                        ? ot.GetString() : DefaultOrderType,
                    FollowsDefaultOrderType = !item.TryGetProperty(fkk.Ecs(), out var pd)
                        || !(pd.ValueKind == JsonValueKind.False),
                    OrderTypeAssigned = true,
                    SentQuantity = item.TryGetProperty(fkk.eq(), out var sq) && sq.ValueKind == JsonValueKind.Number
                        ? sq.GetDecimal() : 0,
                    SentSignature = item.TryGetProperty(fkk.eR(), out var ss) && ss.ValueKind == JsonValueKind.String
                        ? ss.GetString() : null,
                    PresetNoteIds = item.TryGetProperty(fkk.EcT(), out var pnids) && pnids.ValueKind == JsonValueKind.Array
                        ? pnids.EnumerateArray().Where(x => x.ValueKind == JsonValueKind.Number).Select(x => x.GetInt32()).ToList()
                        : new List<int>(),
                    FreeNote = item.TryGetProperty(fkk.Ect(), out var fn) && fn.ValueKind == JsonValueKind.String
                        ? fn.GetString() : null,
                    NotesCost = item.TryGetProperty(fkk.aXe(), out var nc) && nc.ValueKind == JsonValueKind.Number
                        ? nc.GetDecimal() : 0m,
                    NoteDetails = item.TryGetProperty(fkk.EcU(), out var nd) && nd.ValueKind == JsonValueKind.Array
                        ? System.Text.Json.JsonSerializer.Deserialize<List<NoteDetail>>(nd.GetRawText()) ?? new List<NoteDetail>()
                        : new List<NoteDetail>(),
                    NotesExtra = item.TryGetProperty(fkk.ex(), out var ne) && ne.ValueKind == JsonValueKind.Number
                        ? ne.GetDecimal() : 0m,
                };
                // The variant is applied before the price override, so the stored unit price is
                // reapplied last, and only when the override flag is literally JSON true.
                await ApplyVariantToItemAsync(invoiceItem, item);
                if (item.TryGetProperty(fkk.eY(), out var hpo) &&
                    hpo.ValueKind == JsonValueKind.True)
                {
                    invoiceItem.ApplyPriceOverride(
                        item.GetProperty(fkk.eO()).GetDecimal());
                }
                InvoiceItems.Add(invoiceItem);
            }

            // The customer snapshot is restored only when stored as a JSON object; otherwise the
            // customer selection is left unchanged.
            if (data.TryGetProperty(fkk.pF(), out var suspOn) && suspOn.ValueKind == JsonValueKind.Object)
            {
                RestoreCustomerFromSnapshot(suspOn);
            }

            // Discount and invoice context are restored before RecalculateInvoice, so the totals
            // reflect the restored items, charges and discount together.
            recalcDiscountFromSelectedType(data);

            await RestoreInvoiceContextAsync(data);
            RecalculateInvoice();

            // After deleting the record, the list is reloaded from the service rather than edited
            // locally, and the has-items flag and notes-cost cache are refreshed from it.
            if (removeFromSuspended)
            {
                await _invoiceService.DeleteSuspendedInvoiceAsync(firstInvoice.Id);

                var freshList = await _invoiceService.GetSuspendedInvoicesAsync();
                SuspendedInvoices = new ObservableCollection<SuspendedInvoice>(freshList);
                HasSuspendedInvoices = SuspendedInvoices.Any();
                UpdateNotesCostCache();
            }

            IsSuspendedListOpen = false;
            StatusMessage = Localize(fkk.brM());
        }
        catch (Exception ex)
        {
            // Any failure inside the try, including the delete or reload, ends in this toast; rows
            // added before the failure stay.
            _dialogService.ShowToast(Localize(fkk.bIl()), _errorHandler.GetFriendlyMessage(ex), NotificationType.Error);
        }
        finally
        {
            // This runs for every outcome of the try, but the early returns above it skip it; the
            // declined confirmation sends its own focus message.
            WeakReferenceMessenger.Default.Send(new FocusSearchBoxMessage());
        }
    }
    #endregion
    #region Diagnostics

    /// <summary>
    /// Builds a log entry from the arguments plus the live SubTotal and Total. RawJson holds the
    /// item count, selected fields of every row and the current discount fields.
    /// </summary>
    private async Task LogDiagnosticAsync(string action, string? productName, decimal quantity, decimal unitPrice, decimal itemTotal, string? details)
    {
        try
        {
            var log = new PosDiagnosticLog
            {
                Action = action,
                ProductName = productName,
                Quantity = quantity,
                UnitPrice = unitPrice,
                ItemTotal = itemTotal,
                SubTotal = SubTotal,
                GrandTotal = Total,
                Details = details,
                RawJson = JsonSerializer.Serialize(new
                {
                    ItemCount = InvoiceItems.Count,
                    Items = InvoiceItems.Select(i => new
                    {
                        i.ProductName,
                        i.Quantity,
                        i.UnitPrice,
                        i.Total,
                        i.UnitType,
                        i.IsOtherItem
                    }),
                    DiscountAmountText,
                    DiscountPercentageText,
                    DiscountValue,
                    IsDiscountPercentage = _isDiscountPercentage,
                    DiscountRate = _discountRate,
                    DiscountReason = _discountReason,
                    DiscountCode = _discountCode
                })
            };
            // Success is also written to the Serilog log with the action name.
            await _diagnosticLogService.LogAsync(log);
            Serilog.Log.Information(fkk.Ecu(), action);
        }
        catch (Exception ex)
        {
            // Errors are logged and swallowed, so callers never see a diagnostic failure.
            Serilog.Log.Error(ex, fkk.EcV());
        }
    }

    #endregion
    #region ProductsMethodes

    // إضافة منتج باستخدام الباركود
    private async Task AddProductAsync(string barcode)    
    {
        // Without add-product permission, an error toast is shown and no dialog opens.
        if (!CanAddProduct)
        {
            _dialogService.ShowToast(Localize(fkk.bIl()), Localize(fkk.CHM()), NotificationType.Error);
            return;
        }
        // A fresh view model is created for each scan; saving goes to OnProductAddedFromPos and
        // cancelling to CloseAddProductDialog, with no employee passed.
        var addProductViewModel = new AddEditProductViewModel(
                    _dataService, _categoryService, _unitService, _dialogService, _stockService, _supplierService, _hardwareService, _barcodeService,
                   _settingsService, _currentUserService, _errorHandler,
                    employee: null,
                    onProductAdded: OnProductAddedFromPos,
                    onCancel: CloseAddProductDialog)
        {
            Barcode = barcode, // Pre-fill with scanned barcode
        };

        AddProductViewModel = addProductViewModel;
        IsAddProductDialogOpen = true;
        // Only keeps the async signature; the method returns once the dialog is open and does not
        // wait for it to close.
        await Task.CompletedTask;
    }

    #endregion
}
