/*
 * Loads the product preview image and handles several edit-form actions: applying the selected
 * category's variant rule, resolving or creating a brand, offering a quick button, and printing
 * labels. The label printing runs as a step-by-step queue. The first call to PrintLabelAsync
 * builds the queue and fixes its order. Each later call prints one entry, and
 * ReprintLastLabelAsync repeats the most recent success. Both print paths share IsPrintingBatch as
 * a busy flag, so a second print cannot start while one is running.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Text.Json;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Desktop.Helpers;
using JalneVik.Desktop.Services;
using JalneVik.Application.Common.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.ViewModels.Products;

public partial class AddEditProductViewModel
{
    private async Task UpdateProductImageAsync()
    {
        try
        {
            // A missing path clears the preview. Otherwise the path goes through the image cache
            // service when one is registered, or through PathResolver when none is.
            if (string.IsNullOrEmpty(ImagePath))
            {
                ProductImage = null;
                return;
            }

            var imageResolver = App.Services?.GetService(typeof(Services.IImageCacheService)) as Services.IImageCacheService;
            var absolutePath = imageResolver != null
                ? await imageResolver.ResolveAndCacheAsync(ImagePath)
                : JalneVik.Application.Helpers.PathResolver.Resolve(ImagePath);

            if (absolutePath != null && System.IO.File.Exists(absolutePath))
            {
                await using var stream = System.IO.File.OpenRead(absolutePath);
                ProductImage = new Bitmap(stream);
            }
            else
            {
                ProductImage = null;
            }
        }
        catch
        {
            ProductImage = null;
        }
    }

    [RelayCommand]
    private async Task ApplyHeaderCategoryRulesAsync()
    {
        if (!UsesVariants || _productService is null)
        {
            return;
        }

        // Each call takes a new version number. A slower, older call that finishes later sees a
        // mismatch in the UI-thread callback and discards its result.
        var version = ++_headerCategoryRulesVersion;

        try
        {
            var selectedCategoryName = (CategoryText ?? string.Empty).Trim();
            // A category matches by exact name, ignoring case, or by its flattened hierarchical
            // name. This lets a typed path match a stored one.
            var selectedCategory = string.IsNullOrEmpty(selectedCategoryName)
                ? null
                : HeaderCategories.FirstOrDefault(category =>
                    string.Equals(category.Name, selectedCategoryName, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(FlattenHierarchicalName(category.Name), FlattenHierarchicalName(selectedCategoryName), StringComparison.OrdinalIgnoreCase));

            var sizeGroups = selectedCategory == null
                ? new List<SizeGroup>()
                : await _productService.GetSizeGroupsForCategoryAsync(selectedCategory.Id);

            await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
            {
                if (version != _headerCategoryRulesVersion)
                {
                    return;
                }

                // This only runs while UsesVariants is true, so a category with no size groups
                // switches variants off, and an unmatched category gives an empty list and does
                // the same.
                UsesVariants = sizeGroups.Any();
            });
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Error applying header category rules");
        }
    }

    private async Task<int?> ResolveBrandIdAsync()
    {
        var brandName = (BrandText ?? string.Empty).Trim();
        if (brandName.Length == 0 || _productService is null)
        {
            return null;
        }

        // Brand names are compared ignoring case, so "acme" reuses an existing "Acme" instead of
        // creating a duplicate.
        var existingBrand = (await _productService.GetBrandsAsync(true)).FirstOrDefault(brand =>
            string.Equals(brand.Name, brandName, StringComparison.OrdinalIgnoreCase));
        if (existingBrand != null)
        {
            return existingBrand.Id;
        }

        // An unknown name creates a new active brand on the spot, and its id is returned.
        var createdBrand = await _productService.SaveBrandAsync(new JalneVik.Core.Entities.Brand
        {
            Name = brandName,
            IsActive = true
        });

        return createdBrand.Id;
    }

    private async Task TryPromptAndCreateQuickButtonAsync(Product product)
    {
        // Variant products never get the prompt, and neither do products when the prompt setting
        // is off.
        if (!IsQuickButtonPromptEnabled || UsesVariants)
        {
            return;
        }

        try
        {
            var confirmed = await _dialogService.ShowConfirmationAsync(
                L(JalneVik.Desktop.Helpers.Strings.Products_QuickButtonPromptTitle),
                L(JalneVik.Desktop.Helpers.Strings.Products_QuickButtonPromptMessage));

            if (!confirmed)
            {
                return;
            }

            await _quickButtonService.CreateAsync(new JalneVik.Core.Entities.QuickButton
            {
                Name = product.Name,
                Label = product.Name,
                RetailPrice = product.RetailPrice,
                WholesalePrice = product.WholesalePrice ?? 0m,
                ProductId = product.Id
            });
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Error creating quick button from product");
        }
    }

    private async Task PrintLabelAsync()
    {
        if (ProductBarcode is null || IsPrintingBatch)
        {
            return;
        }

        // The queue is built once, keeping only items with quantity above zero. For example,
        // quantities 2, 0 and 3 give a two-entry queue, and the two calls that follow print 2
        // labels and then 3.
        if (!_isPrintCompletionEventSubscribed)
        {
            _printQueue = PrintItems.Where(item => item.Quantity > 0).ToList();
            _printQueueIndex = 0;
            _isPrintCompletionEventSubscribed = true;
        }

        // PrintFinished is checked before the queue is indexed. After the last entry, a further
        // call shows the completion message instead of printing.
        if (PrintFinished)
        {
            await ShowPrintCompletedAsync();
            return;
        }

        var nextItem = _printQueue[_printQueueIndex];
        IsPrintingBatch = true;
        try
        {
            await _printLabelDialogService.PrintLabelAsync(ProductBarcode, nextItem.Quantity, nextItem.Price, GetLabelTemplate(), currency: null, barcode: nextItem.Barcode, overrideInfo: nextItem.Info);
            _lastPrintedItem = nextItem;
            // The index advances only after a successful print, so a failed entry is retried on
            // the next call.
            _printQueueIndex++;
            LastPrintedText = string.Format(L(JalneVik.Desktop.Helpers.Strings.Products_LastPrintedFormat), nextItem.Quantity, nextItem.Description);
            HasLastPrinted = true;
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Error printing label");
            _dialogService.ShowToast(L(JalneVik.Desktop.Helpers.Strings.Common_Error), L(JalneVik.Desktop.Helpers.Strings.Products_PrintFailed), NotificationType.Error);
        }
        finally
        {
            IsPrintingBatch = false;
            // Runs on success and on failure so the print button state reflects the new queue
            // position.
            UpdateCanPrint();
        }
    }

    private async Task ReprintLastLabelAsync()
    {
        if (ProductBarcode is null || _lastPrintedItem is null || IsPrintingBatch)
        {
            return;
        }

        IsPrintingBatch = true;
        try
        {
            await _printLabelDialogService.PrintLabelAsync(ProductBarcode, _lastPrintedItem.Quantity, _lastPrintedItem.Price, GetLabelTemplate(), currency: null, barcode: _lastPrintedItem.Barcode, overrideInfo: _lastPrintedItem.Info);
            // A reprint does not move the queue index, so the next normal print continues where
            // the queue left off.
            LastPrintedText = string.Format(L(JalneVik.Desktop.Helpers.Strings.Products_LastPrintedReprintFormat), _lastPrintedItem.Quantity, _lastPrintedItem.Description);
        }
        catch (Exception ex)
        {
            Serilog.Log.Error(ex, "Error reprinting label");
            _dialogService.ShowToast(L(JalneVik.Desktop.Helpers.Strings.Common_Error), L(JalneVik.Desktop.Helpers.Strings.Products_PrintFailed), NotificationType.Error);
        }
        finally
        {
            IsPrintingBatch = false;
        }
    }
}
