/*
 * Looks up a scanned barcode as a product variant, stages it at the given price type and adds it
 * through AddItemAsync, or warns when the barcode belongs to an inactive or removed variant.
 */
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;
using JalneVik.Application.DTOs;
using JalneVik.Core.Enums;
using JalneVik.Desktop.Messages;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.POS;

public partial class PosViewModel
{
    /// <summary>
    /// يبحث عن متغيّر بالباركود ويضيفه للفاتورة. يعيد true إذا عولج الباركود،
    /// ومنه باركود متغيّر موقوف أو محذوف فيُنبَّه البائع.
    /// </summary>
    private async Task<bool> TryAddVariantByBarcodeAsync(string barcode, PriceType priceType)
    {
        // A false result means this method did not handle the barcode.
        if (!BusinessFeatures.Instance.UsesVariants)
            return false;

        var variantService = VariantService;
        if (variantService == null)
            return false;

        var variant = await variantService.GetByBarcodeAsync(barcode);
        if (variant?.Product == null)
        {
            var owner = await variantService.FindBarcodeOwnerAsync(barcode, null);
            // A barcode with no usable variant is reported only when its owner is an inactive or
            // removed variant; any other owner returns false.
            if (owner != null && owner.Kind == BarcodeOwner.KindVariant && owner.IsInactiveOrRemoved)
            {
                StatusMessage = string.Format(L(I18n.VariantBarcodeInactiveFormat), owner.Describe());
                _dialogService.ShowToast(L(I18n.VariantBarcodeInactiveTitle), StatusMessage, NotificationType.Warning);
                WeakReferenceMessenger.Default.Send(new FocusSearchBoxMessage());
                return true;
            }

            return false;
        }

        // Any item already staged is added first; if it is still staged afterwards, the scan stops
        // and the new variant is not staged over it.
        if (HasStagedItem)
        {
            await AddItemAsync();
            if (HasStagedItem)
                return true;
        }

        StageVariant(variant.Product, variant, priceType);
        string priceLabel = priceType == PriceType.Wholesale ? L(I18n.PriceWholesale) : L(I18n.PriceRetail);
        StatusMessage = string.Format(L(I18n.VariantAddedFormat), variant.Product.Name + " · " + variant.DisplayName, priceLabel);
        await AddItemAsync();
        return true;
    }
}
