using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalneVik.Application.Stations;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.Products;

namespace JalneVik.Desktop.ViewModels.POS;

// Moved out of PosViewModel.StationSending.cs: no piece calls these, and they are written against another
// version (PriceType.Cash/Regular, ProductBarcode.BarcodeString, a display-type grid).
public partial class PosViewModel : ViewModelBase
{
    /// <summary>
    /// Add a product chosen in the search picker. Anything still staged is added first.
    /// </summary>
    private async Task AddFromCatalogAsync(ProductListItemViewModel? item)
    {
        if (item?.Product is not { } product)
        {
            return;
        }

        if (HasStagedItem)
        {
            await AddToInvoiceAsync();
            // The staged line did not go through; leave it there rather than stage over it.
            if (HasStagedItem)
            {
                return;
            }
        }

        ProductUnit? unit = null;
        var priceType = SaleMode;

        if (!string.IsNullOrWhiteSpace(BarcodeInput))
        {
            var raw = BarcodeInput.Trim();

            // Same per-line price suffix convention as the barcode box.
            if (!MatchesIdentifier(product, raw))
            {
                if (raw.EndsWith(PriceTypeSuffix.Card, StringComparison.OrdinalIgnoreCase))
                {
                    priceType = PriceType.Cash;
                    raw = raw[..^1];
                }
                else if (raw.EndsWith(PriceTypeSuffix.Cash, StringComparison.OrdinalIgnoreCase))
                {
                    priceType = PriceType.Regular;
                    raw = raw[..^1];
                }
            }

            unit = product.Units?.FirstOrDefault(u => string.Equals(u.UnitName, raw, StringComparison.OrdinalIgnoreCase));
            if (unit is null)
            {
                // An attribute barcode (e.g. an EAN on a box item): scanning that code charges that packing's price.
                var barcode = product.Barcodes?.FirstOrDefault(b => string.Equals(b.BarcodeString, raw, StringComparison.OrdinalIgnoreCase));
                // A null or zero unit id means the barcode is not tied to a packing, so the
                // default unit is used.
                if (barcode?.ProductUnitId is > 0)
                {
                    unit = product.Units?.FirstOrDefault(u => u.Id == barcode.ProductUnitId);
                }
            }
        }

        StageProduct(product, item.Thumbnail, unit, priceType);
        // Cleared only after the lookup above, so the scanned code is not reused for the next
        // pick.
        BarcodeInput = string.Empty;
        SelectedSearchResult = null;
        StatusMessage = string.Format(L(PosStrings.Added), product.Name);
        await AddToInvoiceAsync();
    }

    private async Task ShowHelpAsync() => await _dialogService.ShowHelpAsync(L(PosStrings.HelpGuideTitle), L(PosStrings.HelpGuideMessage) + HelpCommands.Separator + L(HelpCommands.HelpGuideSuffix));

    private async Task ShowStationHelpAsync() => await _dialogService.ShowHelpAsync(L(PosStrings.HelpStationsTitle), L(PosStrings.HelpStationsMessage) + HelpCommands.Separator + L(HelpCommands.HelpStationsSuffix));

    private async Task ShowTableHelpAsync() => await _dialogService.ShowHelpAsync(L(PosStrings.HelpTablesTitle), L(PosStrings.HelpTablesMessage) + HelpCommands.Separator + L(HelpCommands.HelpTablesSuffix));

    private async Task UpdateGridAsync(int? displayType)
    {
        if (displayType == -1)
        {
            SetQuickButtons(BuildMainMenuGridItems());
        }
        else if (displayType is null)
        {
            // The back button uses -1, the value that selects the main menu above.
            var items = new List<PosGridItemBase> { CreateNavigationItem(-1, L(PosStrings.BackToMenu)) };
            items.AddRange(_currentGroupItems);
            SetQuickButtons(items);
        }
        else
        {
            await ShowProductGridAsync(displayType.Value);
            // Returns before the HasQuickButtons update below.
            return;
        }

        HasQuickButtons = QuickButtons.Any();
    }
}
