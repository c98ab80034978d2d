/*
 * Treats a scanned barcode as a scale label when that mode is enabled: it parses the code, looks
 * up the product and checks that it is sold by weight or is breakable bulk. It then commits any
 * item already staged, stages this product and fills in either the label's total price or its
 * weight before adding the line. A return of false means the caller should handle the barcode
 * another way; true means the scan was consumed, even when only an error toast was shown.
 */
using Avalonia.Media;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Application.DTOs;
using JalneVik.Application.Scale;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Avalonia.Threading;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.Products;
using JalneVik.Desktop.ViewModels.QuickButtons;
using JalneVik.Desktop.Messages;
using CommunityToolkit.Mvvm.Messaging;
using JalneVik.Core;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Exceptions;
using System.Text.Json;

namespace JalneVik.Desktop.ViewModels.POS
{
    public partial class PosViewModel : ViewModelBase
    {
        private async Task<bool> TryHandleScaleBarcodeAsync(string barcode)
        {
            var config = ScaleBarcodeSettings.Instance.Current;
            if (!config.Enabled)
                return false;

            // A parse failure is not reported here, so a plain product barcode can fall through to
            // normal lookup.
            var outcome = ScaleBarcodeParser.Parse(barcode, config);
            if (!outcome.Success)
                return false;

            var parsed = outcome.Result!;
            var scaleProduct = await ScaleBarcodeSettings.FindProductAsync(_productService, parsed);

            if (scaleProduct == null)
            {
                StatusMessage = string.Format(L(LocalizationClass.AppLanguage.ScaleProductNotFound_Format_key), parsed.Code);
                _dialogService.ShowToast(L(LocalizationClass.AppLanguage.notFoundTitle_key), StatusMessage, NotificationType.Error);
                return true;
            }

            if (!scaleProduct.IsSoldByWeight && !scaleProduct.IsBreakableBulk)
            {
                StatusMessage = string.Format(L(LocalizationClass.AppLanguage.ScaleProductNotWeighted_Format_key), scaleProduct.Name);
                _dialogService.ShowToast(L(LocalizationClass.AppLanguage.notFoundTitle_key), StatusMessage, NotificationType.Error);
                return true;
            }

            // Commits the previously staged item first. If it is still staged afterwards, the add
            // did not go through, so the new product is not staged over it.
            if (HasStagedItem)
                await AddItemAsync();

            if (HasStagedItem)
                return true;

            StageProduct(scaleProduct, null, null, PriceType.Retail);

            // Breakable bulk on a scale label is loose weight, never a whole sack.
            if (scaleProduct.IsBreakableBulk)
            {
                StagedUnitType = UnitType.Weight;
                CanSellByBox = false;
            }

            decimal? pieceQuantity = null;
            if (parsed.WeightKg is decimal weight)
            {
                // Breakable bulk shown in a unit other than kilograms takes its quantity in grams.
                // For example, 0.4567 kg becomes 456.70, otherwise 0.457.
                pieceQuantity = scaleProduct.IsBreakableBulk && App.WeightUnitDisplay != LocalizationClass.AppLanguage.weightKgKey
                    ? Math.Round(weight * 1000m, 2)
                    : Math.Round(weight, 3);
            }

            // The label price is used when the product has a positive unit price, unless the mode
            // ignores code prices and a weight is available.
            if (parsed.Price.HasValue && StagedUnitPrice > 0m && (config.PriceMode != ScalePriceMode.IgnoreCodePrice || !pieceQuantity.HasValue))
            {
                if (config.PriceMode == ScalePriceMode.UseCodePriceWithWarning && pieceQuantity.HasValue)
                {
                    // For example, 1.25 × 8.00 gives 10.00. A label price of 11.00 differs by more
                    // than 0.5, so a warning is shown, yet the label price is still used.
                    decimal derived = Math.Round(pieceQuantity.Value * StagedUnitPrice, 2);
                    if (Math.Abs(derived - parsed.Price.Value) > 0.5m)
                    {
                        _dialogService.ShowToast(L(LocalizationClass.AppLanguage.warningTitle_key),
                            string.Format(L(LocalizationClass.AppLanguage.ScalePriceMismatch_Format_key), scaleProduct.Name, parsed.Price.Value, derived),
                            NotificationType.Warning);
                    }
                }

                StagedTotalInputText = parsed.Price.Value.ToString(LocalizationClass.AppLanguage.CurrencyInputFormat, System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (pieceQuantity.HasValue)
            {
                StagedQuantityText = pieceQuantity.Value.ToString(LocalizationClass.AppLanguage.NumericQuantityFormat, System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                // With neither a price nor a weight there is nothing to sell, so the staging is
                // undone.
                ResetStagedProductVariantState();
                StatusMessage = string.Format(L(LocalizationClass.AppLanguage.ScaleWeightNotFound_Format_key), scaleProduct.Name);
                _dialogService.ShowToast(L(LocalizationClass.AppLanguage.notFoundTitle_key), StatusMessage, NotificationType.Error);
                return true;
            }

            await AddItemAsync();
            return true;
        }
    }
}
