/*
 * Saves the add/edit product form: it validates the input, checks the entered barcodes against
 * other products and against archived ones, then copies the form fields onto a product entity and
 * either creates or updates it. When the form creates a product it may then offer barcode label
 * printing or reset the form for the next entry. When it edits one it re-applies the saved product
 * to the form. Every path clears IsSaving in the finally block, and validation and other failures
 * are reported as toasts rather than thrown to the caller. The shared field _productBeingEdited
 * decides between create and update, and it is also read by later saves.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Core.Entities;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces.Business;
using JalneVik.Application.Interfaces.UseCases;
using JalneVik.Desktop;
using JalneVik.Desktop.Messages;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels;
using JalneVik.Application.Common.Exceptions;

namespace JalneVik.Desktop.ViewModels.Products
{
    public partial class AddEditProductViewModel : ViewModelBase
    {
        /// <summary>
        /// Runs as the generated save command. Property validation and the custom rules run before
        /// IsSaving is set, so an invalid form returns without entering the busy state.
        /// </summary>
        [RelayCommand]
        private async Task SaveAsync()
        {
            ValidateAllProperties();
            ValidateCustomRules();
            if (HasErrors)
                return;

            IsSaving = true;
            try
            {
                // With variants and manual barcode entry, missing SKUs are marked before the
                // barcode check, so that check sees the marked state.
                if (UsesVariants && IsManualBarcodeMode)
                {
                    await MarkMissingSkusAsync();
                }

                // ValidateBarcodeSave returns a message to show, or null when the barcodes pass.
                var barcodeError = ValidateBarcodeSave();
                if (barcodeError != null)
                {
                    _notificationService.ShowToast(L(eaa.fkk.adi()), barcodeError, NotificationType.Warning);
                    IsSaving = false;
                    return;
                }

                // Gathers the main, additional and unit barcodes, drops blank ones, trims them and
                // removes exact duplicates. For example, " 123", "123" and "" become the single
                // entry "123".
                var allBarcodes = new[] { Barcode }
                    .Concat(AdditionalBarcodes.Select(x => x.Value))
                    .Concat(Units.Select(x => x.Barcode))
                    .Where(x => !string.IsNullOrWhiteSpace(x))
                    .Select(x => x.Trim())
                    .Distinct(StringComparer.Ordinal)
                    .ToList();

                foreach (var code in allBarcodes)
                {
                    // While editing, codes the edited product already owns through _barcodeForFix
                    // or its units are not looked up, so they never count as conflicts with
                    // itself.
                    if (_productBeingEdited != null && (code == _barcodeForFix || _productBeingEdited.Units.Any(u => u.Barcode == code))) continue;

                    var conflict = await _productService.GetByBarcodeAsync(code);
                    // Any other product holding the code blocks the save. A match whose Id equals
                    // the edited product's Id is allowed.
                    if (conflict != null && (_productBeingEdited == null || conflict.Id != _productBeingEdited.Id))
                    {
                        _notificationService.ShowToast(L(eaa.fkk.bVb()), string.Format(L(eaa.fkk.CDX()), conflict.Name), NotificationType.Warning);
                        IsSaving = false;
                        return;
                    }
                }
                if (_productBeingEdited == null)
                {
                    // Only a new product is checked against archived products, using the same
                    // trimmed and distinct barcode list. The loop stops at the first archived
                    // match.
                    var toCheck = new[] { Barcode }
                        .Concat(AdditionalBarcodes.Select(x => x.Value))
                        .Concat(Units.Select(x => x.Barcode))
                        .Where(x => !string.IsNullOrWhiteSpace(x))
                        .Select(x => x.Trim())
                        .Distinct(StringComparer.Ordinal)
                        .ToList();

                    Product? archived = null;
                    foreach (var code in toCheck)
                    {
                        archived = await _productService.GetArchivedByBarcodeAsync(code);
                        if (archived != null) break;
                    }

                    // Finding an archived match always ends the save here, so the new product is
                    // never created. The user either sees a warning or is offered a restore.
                    if (archived != null)
                    {
                        var currentUser = _authService.CurrentUser;
                        // A missing user or a missing permission gets a warning only. Restoring
                        // needs both a signed-in user and that permission.
                        if (currentUser == null || !_authService.HasPermission(currentUser, eaa.fkk.dSl()))
                        {
                            _notificationService.ShowToast(L(eaa.fkk.CDV()), string.Format(L(eaa.fkk.CDU()), archived.Name), NotificationType.Warning);
                        }
                        else
                        {
                            var confirm = await _notificationService.ShowConfirmationAsync(L(eaa.fkk.CDV()), string.Format(L(eaa.fkk.CDW()), archived.Name));
                            if (confirm)
                            {
                                // The restored product is reloaded by Id before it is applied to
                                // the form. A null reload leaves the form as it was, but the
                                // update message and the success toast are still sent.
                                var restored = await _productService.RestoreAsync(archived.Id);
                                var updatedRestored = await _productService.GetByIdAsync(restored.Id);
                                if (updatedRestored != null) ApplyProduct(updatedRestored);

                                WeakReferenceMessenger.Default.Send(new ProductUpdatedMessage(restored.Id));
                                _notificationService.ShowToast(L(eaa.fkk.bGH()), string.Format(L(eaa.fkk.CDY()), restored.Name), NotificationType.Success);
                            }
                        }
                        return;
                    }
                }
                // Declining this confirmation returns before any entity is built, so nothing is
                // saved. IsSaving is still reset by the finally block.
                var createAnother = await _notificationService.ShowConfirmationAsync(L(eaa.fkk.bfn()), L(eaa.fkk.bfm()));
                if (!createAnother) return;
                // Edits mutate the loaded entity in place. New products start from a fresh
                // Product.
                var catalogProduct = _productBeingEdited ?? new Product();
                catalogProduct.Name = Name;
                catalogProduct.ImagePath = ImagePath;
                catalogProduct.Reference = string.IsNullOrWhiteSpace(Reference) ? null : Reference.Trim();
                // With scale barcodes disabled, the stored _scaleCodePlaceholder is written
                // instead of the form's ScaleCode. Either value is dropped to null unless the
                // product is sold by weight.
                var scaleSaved = ScaleBarcodeSettings.Instance.Current.Enabled ? ScaleCode : _scaleCodePlaceholder;
                catalogProduct.ScaleCode = string.IsNullOrWhiteSpace(scaleSaved) || !IsSoldByWeight
                    ? null
                    : scaleSaved.Trim();
                if (string.IsNullOrWhiteSpace(CategoryText))
                {
                    catalogProduct.CategoryId = null;
                }
                else
                {
                    // A non-blank category path is resolved or created through the category
                    // service, and only its Id is kept on the product.
                    var category = await _categoryService.GetOrCreateByPathAsync(CategoryText.Trim());
                    catalogProduct.CategoryId = category.Id;
                }
                catalogProduct.PurchasePrice = PurchasePrice ?? 0;
                catalogProduct.RetailPrice = RetailPrice ?? 0;
                catalogProduct.WholesalePrice = WholesalePrice;
                // TrackStock is forced on whenever OrderDetailsBusiness is false.
                catalogProduct.TrackStock = !OrderDetailsBusiness || IsStockTracked;
                // An existing product that does not track stock keeps its stored Quantity and
                // MinStockLevel. A new product always gets them, set to 0 when untracked.
                if (catalogProduct.TrackStock || _productBeingEdited == null)
                {
                    catalogProduct.Quantity = !catalogProduct.TrackStock ? 0m : (Quantity ?? 0);
                    catalogProduct.MinStockLevel = !catalogProduct.TrackStock ? 0m : (MinStockLevel ?? 0);
                }
                // Availability is written only when the form value differs from the entity's
                // IsSoldOutToday. Because of this, UnavailableSince keeps its original UTC time
                // across saves that leave the flag unchanged.
                if (IsSoldOutToday != catalogProduct.IsSoldOutToday)
                {
                    catalogProduct.IsUnavailable = IsSoldOutToday;
                    catalogProduct.UnavailableSince = IsSoldOutToday ? (DateTime?)DateTime.UtcNow : null;
                }
                catalogProduct.IsRetailActive = IsRetailActive;
                catalogProduct.IsWholesaleActive = IsWholesaleActive;
                // Without wholesale, the flags just copied are overridden: retail on, wholesale
                // off, and no wholesale price.
                if (!UsesWholesale)
                {
                    catalogProduct.IsRetailActive = true;
                    catalogProduct.IsWholesaleActive = false;
                    catalogProduct.WholesalePrice = null;
                }
                catalogProduct.BaseUnitName = BaseUnitName;
                if (UsesVariants)
                {
                    // Variant products get a brand Id from EnsureBrandIdAsync. A new variant
                    // product's quantity is reset to 0, overriding the value set above.
                    catalogProduct.BrandId = await EnsureBrandIdAsync();
                    if (_productBeingEdited == null)
                        catalogProduct.Quantity = 0;
                }
                catalogProduct.IsSoldByWeight = IsSoldByWeight;
                catalogProduct.IsBreakableBulk = IsBreakableBulk;
                // For weight-sold, non-bulk items, both display branches divide the entered price
                // by 1000. A retail price of 12.50 gives a PricePerGram of 0.0125.
                if (IsSoldByWeight && !IsBreakableBulk)
                {
                    catalogProduct.WeightInGrams = null;
                    if (App.WeightUnitDisplay == eaa.fkk.amK())
                    {
                        catalogProduct.PricePerGram = RetailPrice == null ? null : RetailPrice.Value / 1000m;
                        catalogProduct.WholesalePricePerGram = WholesalePrice == null ? null : WholesalePrice.Value / 1000m;
                    }
                    else
                    {
                        catalogProduct.PricePerGram = RetailPrice == null ? null : RetailPrice.Value / 1000m;
                        catalogProduct.WholesalePricePerGram = WholesalePrice == null ? null : WholesalePrice.Value / 1000m;
                    }
                }
                else if (IsSoldByWeight && IsBreakableBulk)
                {
                    // Breakable bulk converts only when the display setting equals the compared
                    // constant. In that case prices are divided by 1000 and the weight is
                    // multiplied by 1000, so a weight of 2.5 is stored as 2500. Otherwise the
                    // values are stored as entered.
                    if (App.WeightUnitDisplay == eaa.fkk.amK())
                    {
                        catalogProduct.PricePerGram = PricePerGram == null ? null : PricePerGram.Value / 1000m;
                        catalogProduct.WholesalePricePerGram = WholesalePricePerGram == null ? null : WholesalePricePerGram.Value / 1000m;
                    }
                    else
                    {
                        catalogProduct.PricePerGram = PricePerGram;
                        catalogProduct.WholesalePricePerGram = WholesalePricePerGram;
                    }

                    if (App.WeightUnitDisplay == eaa.fkk.amK())
                        catalogProduct.WeightInGrams = WeightInGrams == null ? null : WeightInGrams.Value * 1000m;
                    else
                        catalogProduct.WeightInGrams = WeightInGrams;
                }
                else
                {
                    // Products not sold by weight have all weight pricing cleared.
                    catalogProduct.WeightInGrams = null;
                    catalogProduct.PricePerGram = null;
                    catalogProduct.WholesalePricePerGram = null;
                }
                // Units and barcodes are rebuilt from the form on every save. Units with blank
                // names are skipped, and only the main barcode is marked as the default.
                catalogProduct.Units.Clear();
                foreach (var unit in Units)
                    if (!string.IsNullOrWhiteSpace(unit.UnitName))
                        catalogProduct.Units.Add(unit.ToEntity());

                catalogProduct.Barcodes.Clear();
                if (!string.IsNullOrWhiteSpace(Barcode))
                    catalogProduct.Barcodes.Add(new ProductBarcode { Barcode = Barcode, IsDefault = true });
                foreach (var extra in AdditionalBarcodes.Where(t => !string.IsNullOrWhiteSpace(t.Value)))
                    catalogProduct.Barcodes.Add(new ProductBarcode { Barcode = extra.Value, IsDefault = false });
                if (_productBeingEdited == null)
                {
                    // The product is created before its variants are generated, so variant
                    // generation needs the created entity.
                    var created = await _productService.CreateAsync(catalogProduct);
                    List<ProductVariant>? createdVariants = null;
                    if (UsesVariants)
                        try
                        {
                            createdVariants = await GenerateOrUpdateVariantsAsync(created);
                        }
                        catch
                        {
                            // If variant generation fails, the already created product becomes
                            // _productBeingEdited, so the next save takes the update branch
                            // instead of creating it again. The exception is rethrown to the
                            // handlers below.
                            _productBeingEdited = created;
                            OnPropertyChanged(eaa.fkk.ku());
                            OnPropertyChanged(eaa.fkk.azO());
                            throw;
                        }
                    WeakReferenceMessenger.Default.Send(new ProductUpdatedMessage(created.Id));
                    _notificationService.ShowToast(L(eaa.fkk.bGH()), L(eaa.fkk.bfo()), NotificationType.Success);
                    // A registered callback receives the created product and ends the save. This
                    // skips label printing and the form reset.
                    if (_productAddedCallback != null) {
                        _productAddedCallback.Invoke(created);
                        return;
                    }
                    // Variant label printing needs the print question enabled and a configured
                    // label printer. The price type setting falls back to a default when it is
                    // missing, and only a match with the wholesale constant selects wholesale
                    // pricing.
                    if (UsesVariants && createdVariants != null && IsPrintQuestionEnabled && IsLabelPrinterConfigured)
                    {
                        var priceTypeEntity = await _settingsService.GetSettingAsync<string>(eaa.fkk.dRl());
                        var priceTypeRaw = priceTypeEntity ?? eaa.fkk.XK();
                        var useWholesale = priceTypeRaw == eaa.fkk.XL();
                        PrintPriceType = priceTypeRaw;
                        PrintPriceTypeName = useWholesale ? L(eaa.fkk.adX()) : L(eaa.fkk.adW());
                        // The created product is kept in _lastSavedCreated for use after the print
                        // dialog closes.
                        _lastSavedCreated = created;
                        PrintItems.Clear();
                        foreach (var v in createdVariants.Where(x => !string.IsNullOrWhiteSpace(x.Barcode)))
                        {
                            // Each variant with a barcode gets as many labels as its rounded
                            // quantity, and variants below one are skipped. A quantity of 2.6
                            // gives 3 labels, while 0.4 gives none.
                            var q = (int)Math.Round(v.Quantity);
                            if (q < 1) continue;
                            // The wholesale list price is used only if the product is
                            // wholesale-active, the wholesale price type is selected and that
                            // price is positive. Otherwise the variant's retail list price is
                            // printed.
                            var retailP = created.IsWholesaleActive
                                ? VariantPricing.ListWholesale(created, v)
                                : 0m;
                            var price = (decimal?)(useWholesale && retailP > 0m ? retailP : VariantPricing.ListRetail(created, v));
                            PrintItems.Add(new ProductBarcodePrintItemViewModel
                            {
                                Barcode = v.Barcode,
                                Description = string.IsNullOrEmpty(v.DisplayName) ? created.Name : v.DisplayName,
                                Price = price,
                                UnitName = null,
                                Info = new LabelVariantInfo(BrandText, v.SizeName, v.ColorName),
                                Quantity = q
                            });
                        }
                        // With labels to print, the preview is rebuilt and the dialog opened, and
                        // the form is not reset here. With none, the form resets as it would
                        // without printing.
                        if (PrintItems.Count > 0)
                        {
                            RebuildPrintPreview();
                            IsPrintLabelsDialogOpen = true;
                        }
                        else
                        {
                            await ResetFormAfterSaveAsync(created);
                            NotifyProductFormStateChanged();
                            WeakReferenceMessenger.Default.Send(new ProductFormResetMessage());
                        }
                        return;
                    }
                    // The non-variant path prints labels for the main barcode, the extra barcodes
                    // and the unit barcodes.
                    if (IsPrintQuestionEnabled && IsLabelPrinterConfigured && !UsesVariants)
                    {
                        var priceType = await _settingsService.GetSettingAsync<string>(eaa.fkk.dRl()) ?? eaa.fkk.XK();
                        var useWholesale2 = priceType == eaa.fkk.XL();
                        PrintPriceType = priceType;
                        PrintPriceTypeName = useWholesale2 ? L(eaa.fkk.adX()) : L(eaa.fkk.adW());
                        _lastSavedCreated = created;
                        PrintItems.Clear();
                        if (!string.IsNullOrWhiteSpace(Barcode))
                        {
                            // The main barcode's label count comes from the rounded quantity, with
                            // a minimum of 1. A null Quantity or a quantity of 0.3 both print one
                            // label.
                            var qty = Quantity.HasValue ? (int)Math.Round(Quantity.Value) : 1;
                            if (qty < 1)
                                qty = 1;
                            // When wholesale is selected, a missing wholesale price falls back to
                            // the retail price.
                            var price = useWholesale2 ? (WholesalePrice ?? RetailPrice) : RetailPrice;
                            PrintItems.Add(new ProductBarcodePrintItemViewModel
                            {
                                Barcode = Barcode,
                                Description = L(eaa.fkk.BmQ()),
                                Price = price,
                                UnitName = BaseUnitName,
                                Quantity = qty
                            });
                        }

                        foreach (var extra in AdditionalBarcodes.Where(t => !string.IsNullOrWhiteSpace(t.Value)))
                        {
                            var price = useWholesale2 ? (WholesalePrice ?? RetailPrice) : RetailPrice;
                            PrintItems.Add(new ProductBarcodePrintItemViewModel
                            {
                                Barcode = extra.Value,
                                Description = L(eaa.fkk.BmR()),
                                Price = price,
                                UnitName = BaseUnitName,
                                Quantity = 1
                            });
                        }
                        foreach (var unit in Units.Where(u => !string.IsNullOrWhiteSpace(u.Barcode)))
                        {
                            // Unit prices fall back from the unit's own price to the product's
                            // price. The wholesale chain also tries the unit's retail price before
                            // the product-level prices.
                            var unitPrice = useWholesale2
                                ? (unit.WholesalePrice ?? unit.RetailPrice ?? WholesalePrice ?? RetailPrice)
                                : (unit.RetailPrice ?? RetailPrice);
                            PrintItems.Add(new ProductBarcodePrintItemViewModel
                            {
                                Barcode = unit.Barcode ?? string.Empty,
                                Description = string.Format(L(eaa.fkk.BmS()), unit.UnitName),
                                Price = unitPrice,
                                UnitName = unit.UnitName,
                                Quantity = 1
                            });
                        }
                        // This path opens the dialog without calling RebuildPrintPreview, unlike
                        // the variant path.
                        if (PrintItems.Count > 0)
                        {
                            IsPrintLabelsDialogOpen = true;
                        }
                        else
                        {
                            await ResetFormAfterSaveAsync(created);
                            NotifyProductFormStateChanged();
                            WeakReferenceMessenger.Default.Send(new ProductFormResetMessage());
                        }
                        return;
                    }
                    // With no print prompt, the form is reset for a new entry and listeners are
                    // notified through the reset message.
                    await ResetFormAfterSaveAsync(created);
                    NotifyProductFormStateChanged();
                    WeakReferenceMessenger.Default.Send(new ProductFormResetMessage());
                }
                else
                {
                    // Updates save the product before regenerating variants, so the variants are
                    // built against the stored entity.
                    await _productService.UpdateAsync(catalogProduct);
                    if (UsesVariants)
                        await GenerateOrUpdateVariantsAsync(catalogProduct);
                    WeakReferenceMessenger.Default.Send(new ProductUpdatedMessage(catalogProduct.Id));
                    _notificationService.ShowToast(L(eaa.fkk.bGH()), L(eaa.fkk.bfp()), NotificationType.Success);
                    // After an update the form stays on the saved product instead of resetting.
                    ApplySavedProduct(catalogProduct);
                }
            }
            catch (ValidationException ex)
            {
                // Application validation errors are flattened from all keys into one message. Text
                // replacements are applied to each error, and the result is shown as a warning.
                var message = string.Join(eaa.fkk.mz(), ex.Errors.SelectMany(kvp => kvp.Value).Select(v => v.Replace(eaa.fkk.CDZ(), eaa.fkk.CEa()).Replace(eaa.fkk.CEb(), eaa.fkk.CEc())));
                _notificationService.ShowToast(L(eaa.fkk.bVb()), message, NotificationType.Warning);
            }
            catch (FluentValidation.ValidationException ex)
            {
                // FluentValidation errors are joined with the same separator and shown with the
                // same title.
                var message = string.Join(eaa.fkk.mz(), ex.Errors.Select(v => v.ErrorMessage));
                _notificationService.ShowToast(L(eaa.fkk.bVb()), message, NotificationType.Warning);
            }
            catch (Exception ex)
            {
                // Any other failure, including a rethrown variant generation error, is shown as an
                // error toast with a message from the resource service.
                _notificationService.ShowToast(L(eaa.fkk.bGG()), _resourceService.GetFriendlyMessage(ex), NotificationType.Error);
            }
            finally
            {
                // Runs on every exit, including the early returns that already cleared the flag,
                // so the busy state never remains set.
                IsSaving = false;
            }
        }
    }
}
