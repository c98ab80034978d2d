/*
 * Part of the add/edit product view model that handles three async actions: saving the variant
 * rows through a variants API, picking and uploading a product image, and restarting variant
 * barcode printing. After the save, the rows are rebuilt from the API's response on the UI thread.
 * The print prompt reads the shared print-progress fields and then resets them before it opens the
 * print dialog.
 */
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Application.Features.Products;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace JalneVik.Desktop.ViewModels.Products
{
    /// <summary>
    /// ViewModel for the Add/Edit Product dialog supporting Simple and Variable product types.
    /// </summary>
    public partial class AddEditProductViewModel : ViewModelBase
    {
        private async Task<List<ProductVariant>?> SaveVariantsToApi(Product product)
        {
            // With no variants API, an empty list is returned and Variants stays as it is.
            if (_variantsApi == null)
                return new List<ProductVariant>();

            var returnedVariants = await _variantsApi.SaveVariantsAsync(
                product.Id,
                Variants.Select(r => r.ToDto()).ToList());

            // Variants is cleared and refilled on the UI thread, so the rows show what the API
            // returned rather than what was sent.
            await Dispatcher.UIThread.InvokeAsync(() =>
            {
                Variants.Clear();
                foreach (var returnedVariant in returnedVariants)
                    Variants.Add(VariantRowViewModel.FromDto(returnedVariant));
            });

            return returnedVariants;
        }

        private async Task PickAndUploadImageAsync()
        {
            var path = await _notificationService.OpenFilePickerAsync(
                A("Image"),
                new[] { "*.png", "*.jpg", "*.jpeg", "*.gif", "*.webp" });

            // A cancelled picker gives null or empty, and nothing changes.
            if (string.IsNullOrEmpty(path)) return;

            try
            {
                var imageService = App.Services?.GetService(typeof(IImageCacheService)) as IImageCacheService;
                // If no image service is registered, the local file path itself becomes ImagePath.
                var uploadedUrl = imageService != null
                    ? await imageService.UploadAsync(path)
                    : path;   // fallback: local path

                ImagePath = uploadedUrl;
                HasImage  = !string.IsNullOrEmpty(uploadedUrl);
                // ImagePath and HasImage may change whether saving is allowed, so the command's
                // CanExecute is re-queried.
                SaveCommand.NotifyCanExecuteChanged();
            }
            catch (Exception ex)
            {
                // On an upload failure an error toast is shown and the previous image values are
                // kept.
                _notificationService.ShowToast(A("Error"), _errorHandler.GetFriendlyMessage(ex), NotificationType.Error);
            }
        }

        private async Task PromptPrintVariantsAsync()
        {
            // Only an unfinished run asks first: with 5 items and index 2, it reports 3 remaining,
            // and declining leaves that run untouched.
            if (_isVariantPrintInProgress && !PrintFinished)
            {
                var remainingCount = _variantPrintItems.Count - _currentVariantPrintIndex;
                var shouldContinue = await _notificationService.ShowConfirmationAsync(
                    A("UnfinishedVariantPrintTitle"),
                    string.Format(A("UnfinishedVariantPrintMessage"), remainingCount));
                if (!shouldContinue)
                    return;
            }

            // All print-progress state is reset so the dialog starts a fresh run.
            IsVariantPrintMode = false;
            _variantPrintItems = new List<ProductBarcodePrintItemViewModel>();
            _isVariantPrintInProgress = false;
            _pendingVariantPrintProduct = null;
            await OpenPrintVariantsDialogAsync();
        }
    }
}
