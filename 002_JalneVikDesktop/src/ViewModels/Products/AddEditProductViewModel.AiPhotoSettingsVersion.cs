/*
 * Loads a product's variants into editable rows, saves the AI photo flags to local settings
 * without letting save failures reach the form, applies a confirmed stock adjustment, resets the
 * form, and checks every variant barcode. Loading variants rebuilds the rows, then refreshes the
 * labels and length checks, and records a fresh length-validation snapshot. The stock adjustment
 * updates the shown quantity only after the service call succeeds. The reset closes any open
 * print-labels dialog before clearing the fields.
 */
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Material.Icons;
using Serilog;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Messages;
using JalneVik.Desktop.Services;
using System.Globalization;

namespace JalneVik.Desktop.ViewModels.Products;

public partial class AddEditProductViewModel : ViewModelBase
{
    /// <summary>
    /// Replaces every existing row with one new row per variant, so calling it twice does not
    /// duplicate rows.
    /// </summary>
    private void ApplyVariants(List<ProductVariant> variants)
    {
        Variants.Clear();
        foreach (var v in variants)
        {
            var vm = NewVariantRow();
            vm.Id = v.Id;
            vm.Barcode = v.Barcode;
            // Keeps up to three sizes in order and drops nulls, so Size "M", Size2 null and Size3
            // "L" give ["M", "L"].
            vm.PendingSizes = new[] { v.Size, v.Size2, v.Size3 }
                .Where(s => s != null)
                .Select(s => s!)
                .ToList();
            // Uses the matching entry from ColorOptions by ColorId when one exists. Otherwise it
            // falls back to the variant's own Color object, and it uses null when the variant has
            // no color.
            vm.SelectedColor = v.Color is not null
                ? ColorOptions.FirstOrDefault(c => c.Id == v.ColorId) ?? v.Color
                : null;
            vm.QuantityText = v.Quantity.ToString(InputFormats.Quantity, CultureInfo.InvariantCulture);
            // A minimum stock level of 0 is shown as an empty box rather than "0".
            vm.MinStockText = v.MinStockLevel == 0 ? string.Empty : v.MinStockLevel.ToString(InputFormats.Quantity, CultureInfo.InvariantCulture);
            vm.RetailText = v.RetailPrice?.ToString(InputFormats.Currency, CultureInfo.InvariantCulture) ?? string.Empty;
            vm.WholesaleText = v.WholesalePrice?.ToString(InputFormats.Currency, CultureInfo.InvariantCulture) ?? string.Empty;
            vm.PurchaseText = v.PurchasePrice?.ToString(InputFormats.Currency, CultureInfo.InvariantCulture) ?? string.Empty;
            // The row uses default prices only when all three price boxes are empty; a single
            // stored price turns this off.
            vm.UseDefaultPrices = string.IsNullOrWhiteSpace(vm.RetailText)
                   && string.IsNullOrWhiteSpace(vm.WholesaleText)
                   && string.IsNullOrWhiteSpace(vm.PurchaseText);
            vm.IsActive = v.IsActive;
            Variants.Add(vm);
        }

        HasVariants = Variants.Count > 0;
        RebuildLabels();
        RecalculateAndValidateAllLengths();
        // The snapshot is taken after the lengths are recalculated, so it matches the state just
        // loaded.
        _lengthValidationSnapshot = BuildLengthValidationSnapshot();
    }

    private async Task PersistAiAutoDetailsSettingAsync(bool enabled)
    {
        try
        {
            await _settingsService.SetSettingAsync(SettingKeys.AiProductPhotoAutoDetailsEnabled, enabled);
        }
        catch
        {
            // Do not block product form behavior when local settings persistence fails.
        }
    }

    private async Task PersistAiRememberSettingAsync(bool enabled)
    {
        try
        {
            await _settingsService.SetSettingAsync(SettingKeys.AiImageRemoveBackgroundRememberSetting, enabled);
        }
        catch
        {
            // Do not block product form behavior when local settings persistence fails.
        }
    }

    private async Task PersistAiRemoveBackgroundSettingsAsync(bool removeBackground, bool rememberSetting)
    {
        try
        {
            // The two keys are written one after the other, so if the first write throws, the
            // second is never attempted.
            await _settingsService.SetSettingAsync(SettingKeys.AiImageRemoveBackground, removeBackground);
            await _settingsService.SetSettingAsync(SettingKeys.AiImageRemoveBackgroundRememberSetting, rememberSetting);
        }
        catch
        {
            // Do not block product form behavior when local settings persistence fails.
        }
    }

    private async Task ApplyAdjustmentAsync()
    {
        // Needs an existing product, a nonzero amount and a reason; a new, unsaved product cannot
        // be adjusted.
        if (_editingProduct == null || AdjustmentAmount == null || AdjustmentAmount == 0 || string.IsNullOrWhiteSpace(AdjustmentReason))
        {
            _dialogs.ShowToast(T("Dialogs.Validation"), T("Dialogs.Validation.AdjustmentRequired"), NotificationType.Warning);
            return;
        }

        var delta = AdjustmentAmount.Value;
        var dir = delta > 0 ? T("Products.Adjustment.DirIncrease") : T("Products.Adjustment.DirDecrease");
        var confirm = await _dialogs.ShowConfirmationAsync(
            T("Products.Adjustment.Confirm"),
            string.Format(
                T("Products.Adjustment.ConfirmMessage"),
                dir, Math.Abs(AdjustmentAmount.Value), AdjustmentReason));

        if (!confirm) return;

        // The flag stays on for the whole service call and is cleared in finally, whether the call
        // succeeds or fails.
        IsApplyingAdjustment = true;
        try
        {
            await _productService.AdjustStockAsync(
                _editingProduct.Id,
                AdjustmentAmount.Value,
                AdjustmentReason,
                _app.CurrentUser?.Id ?? 0);

            // Treats a null quantity as 0, so null plus -3 gives -3; the initial quantity then
            // takes the new value.
            Quantity = (Quantity ?? 0) + AdjustmentAmount.Value;
            _initialQuantity = Quantity;
            _dialogs.ShowToast(T("Products.AdjustmentApplied"), T("Products.StockUpdated"), NotificationType.Success);
            IsAdjustmentVisible = false;
        }
        catch (Exception ex)
        {
            _dialogs.ShowToast(T("Products.AdjustmentFailed"), _errors.GetFriendlyMessage(ex), NotificationType.Error);
        }
        finally
        {
            IsApplyingAdjustment = false;
        }
    }

    private async Task ResetForm()
    {
        // The product is captured before its field is cleared, so the close handler still receives
        // it.
        var product = _printLabelsProduct;
        IsPrintLabelsDialogOpen = false;
        IsVariantPrintMode = false;
        _printingEditProduct = false;
        _printLabelsProduct = null;
        PrintItems.Clear();

        if (product is not null)
            await HandlePrintLabelsClosedAsync(product);

        ClearForm();
        // Broadcast reset so the list deselects the current product.
        WeakReferenceMessenger.Default.Send(new ProductFormResetMessage());
    }

    private async Task<bool> ValidateAllVariantBarcodesAsync()
    {
        var allValid = true;
        // Works on a copy of the rows, and &= does not short-circuit, so every row is validated
        // even after one fails.
        foreach (var row in Variants.ToList())
            allValid &= await ValidateVariantBarcodeAsync(row);
        return allValid;
    }
}
