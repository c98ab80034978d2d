/*
 * Validates manually entered variant barcodes against the card's own variants and against the
 * database, generates new barcodes, renders the barcode preview bitmap, and prints product labels.
 * ValidateBarcodesAsync runs ValidateBarcodeAsync on the given row first, then on every other
 * changed manual row, so sibling errors are refreshed after an edit. PrintSelectedLabelsAsync
 * reads _labelProduct and PrintItems, then closes the dialog, resets the form and sends
 * ProductFormResetMessage.
 */
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Localization;
using System.Linq;
using System.Threading.Tasks;
using JalneVik.Desktop.Messages;
using Serilog;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.Products;

public partial class AddEditProductViewModel : ViewModelBase
{
    // НУЖНО для ValidateBarcodeAsync: проверка кода на совпадение с уже занятым
    // (другим товаром И другим вариантом любого товара).
    private async Task<bool> ValidateBarcodeAsync(VariantRowViewModel row)
    {
        var value = row.BarcodeToSave;
        // Only manual, non-empty barcodes that differ from the stored Barcode are checked. An
        // unchanged or blank value returns true and clears any earlier error.
        if (!row.IsManualBarcode || value.Length == 0 || value == row.Barcode)
        {
            row.BarcodeError = null;
            return true; // пусто или не трогалось — проверку не делаем
        }

        string? error = null;
        // Checks run in this order: length over 64, scale-code format, duplicate inside this card,
        // then owner in the database. The first failing check sets the error.
        if (value.Length > 64)
            error = string.Format(T("Err_Barcode_TooLong"), 64);
        else if (ScaleBarcodeSettings.Instance.LooksLikeScaleCode(value))
            error = T("Err_Barcode_ScaleFormat");
        else
        {
            // 1) дубликат внутри СВОЕЙ карточки.
            var localMatch = Variants.FirstOrDefault(x => x != row && x.BarcodeToSave == value);
            if (localMatch != null)
                error = string.Format(T("Err_Barcode_OwnDuplicate"), VariantLabel(localMatch));
            // 2) занят другим вариантом или другим товаром в базе.
            else if (_productVariantService != null)
            {
                try
                {
                    // A row with Id 0 passes null instead of its Id.
                    var owner = await _productVariantService.FindBarcodeOwnerAsync(value, row.Id != 0 ? row.Id : null);
                    if (owner != null)
                        error = string.Format(T("Err_Barcode_Duplicate"), owner.Describe());
                }
                catch (Exception ex)
                {
                    // Сбой сети/БД не должен ронять сохранение.
                    Log.Warning(ex, "Err_BarcodeCheckFailed", value);
                }
            }
        }

        // The user may edit the field while the lookup is awaited. The error is written only if
        // BarcodeToSave still equals the checked value, so a stale result never marks a newer
        // entry, while the return value still reflects the checked value.
        if (row.BarcodeToSave == value) row.BarcodeError = error;
        return error == null;
    }

    // Проверяет переданный вариант, затем по очереди перепроверяет остальные
    // варианты карточки с ручными штрихкодами. Результат — по переданному варианту.
    private async Task<bool> ValidateBarcodesAsync(VariantRowViewModel row)
    {
        bool isValid = await ValidateBarcodeAsync(row);
        // Uses the same filter as the early return in ValidateBarcodeAsync. ToList snapshots the
        // rows before the awaits, and the other rows' results only update their BarcodeError.
        var rows = Variants
            .Where(x => x != row
                && x.IsManualBarcode
                && x.BarcodeToSave.Length > 0
                && x.BarcodeToSave != x.Barcode)
            .ToList();
        foreach (var other in rows)
            await ValidateBarcodeAsync(other);
        return isValid;
    }

    #region --- Barcodes and Pricing ---

    [RelayCommand]
    private async Task GenerateBarcodeAsync()
    {
        Barcode = await _barcodeGenerator.GenerateBarcodeAsync();
    }

    private async Task UpdateBarcodeImageAsync()
    {
        if (string.IsNullOrWhiteSpace(Barcode)) { BarcodeImage = null; return; }
        try
        {
            // The preview is rendered at 300 by 100. Position is rewound so Bitmap reads the
            // stream from the start, and any rendering failure clears the image.
            using var stream = await _barcodeRenderer.GenerateBarcodeImageAsync(Barcode, 300, 100);
            stream.Position = 0;
            BarcodeImage = new Bitmap(stream);
        }
        catch (Exception)
        {
            BarcodeImage = null;
        }
    }

    private async Task GenerateNewVariantBarcodeAsync(ProductUnitViewModel? unit)
    {
        if (unit == null) return;
        unit.Barcode = await _barcodeGenerator.GenerateBarcodeAsync();
        // The unit's barcode changed, so SaveCommand re-evaluates whether it can run.
        SaveCommand.NotifyCanExecuteChanged();
    }

    #endregion

    #region --- Actions ---

    [RelayCommand]
    private async Task PrintSelectedLabelsAsync()
    {
        // With no product selected, nothing is printed and the dialog just closes and resets.
        if (_labelProduct == null)
        {
            IsPrintLabelsDialogOpen = false;
            ResetForm();
            WeakReferenceMessenger.Default.Send(new ProductFormResetMessage());
            return;
        }

        bool printed = false;
        try
        {
            try
            {
                // Items with quantity 0 are skipped. The success toast appears only if at least
                // one label printed and no call threw.
                foreach (var item in PrintItems.Where(x => x.Quantity > 0))
                {
                    // Any PrintPriceType other than "Wholesale" prints the retail price label.
                    var priceType = PrintPriceType == "Wholesale" ? T("Label_WholesalePrice") : T("Label_RetailPrice");
                    await _labelPrinter.PrintLabelAsync(_labelProduct, item.Quantity, item.Price, priceType, item.UnitName, item.Barcode, item.Info);
                    printed = true;
                }

                if (printed)
                    _notifications.ShowToast(T("T_Success"), string.Format(T("Msg_LabelsPrinted"), _labelProduct.Name), NotificationType.Success);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Label printing failed");
                _notifications.ShowToast(T("T_Error"), T("Err_Server"), NotificationType.Error);
            }
        }
        finally
        {
            // The product is captured before _labelProduct is cleared, so it is still reloaded
            // after a failed print.
            var product = _labelProduct;
            IsPrintLabelsDialogOpen = false;
            _labelProduct = null;
            PrintItems.Clear();
            if (product != null)
                await ReloadProductAsync(product);
            ResetForm();
            WeakReferenceMessenger.Default.Send(new ProductFormResetMessage());
        }
    }

    #endregion
}
