/*
 * Lists every product promotion that is running right now, one row per promotion, and lets users
 * with product-edit rights hide or show a promotion on the display. Loading starts from the
 * constructor and goes through the product service. It fills DiscountedProducts sorted by product
 * name, then by promotion target. A toggle saves the new hidden state through the service, then
 * updates the row and its promotion, then broadcasts a ProductUpdatedMessage so other windows can
 * refresh. Failures in either step are caught and shown as an error toast.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Desktop.Messages;
using JalneVik.Desktop.Services;
using JalneVik;

namespace JalneVik.Desktop.ViewModels.Promotions;

public partial class ActivePromotionsViewModel : ViewModelBase
{
    private readonly IProductService _productService;
    private readonly IDialogService _dialogService;
    private readonly IErrorTranslationService _errorTranslationService;
    private readonly ILocalizationService _localizationService;
    private readonly IAuthService _authService;
    /// <summary>
    /// Worked out once in the constructor, so permission changes made later are not reflected in
    /// this view.
    /// </summary>
    private readonly bool _canEdit;

    public bool CanEdit => _canEdit;

    private string T(string key) => _localizationService.Get(key);

    [ObservableProperty]
    private ObservableCollection<DiscountedProductItem> _discountedProducts = [];

    [ObservableProperty]
    private bool _isLoading;

    public event Action? RequestClose;

    public ActivePromotionsViewModel(
        IProductService productService,
        IDialogService dialogService,
        IErrorTranslationService errorTranslationService,
        ILocalizationService localizationService,
        IAuthService authService)
    {
        _authService = authService;
        
        var currentUser = authService.CurrentUser;
        // A missing user gives false without asking for the permission.
        _canEdit = currentUser is not null && authService.HasPermission(currentUser, JalneVik.Core.Constants.PermissionKeys.ProductEdit);
        
        _productService = productService;
        _dialogService = dialogService;
        _errorTranslationService = errorTranslationService;
        _localizationService = localizationService;

        // Loading starts as the view model is created and is not awaited, so the constructor
        // returns while the load is still running.
        LoadPromotionsCommand.ExecuteAsync(null);
    }

    [RelayCommand]
    private async Task LoadPromotionsAsync()
    {
        IsLoading = true;
        try
        {
            var allProducts = await _productService.GetProductsWithActivePromotionsAsync();

            // The list is cleared only after the fetch succeeds, so a failed fetch keeps the rows
            // that were already shown.
            DiscountedProducts.Clear();
            // Taken once, in UTC, so every promotion is compared against the same instant.
            var now = DateTime.UtcNow;

            foreach (var product in allProducts.OrderBy(p => p.Name))
            {
                // The results are filtered again here, so only active promotions that have started
                // and not ended become rows. A null EndDate means the promotion has no end, and an
                // EndDate equal to now still counts. A product with two valid promotions gives two
                // rows.
                var activePromotions = product.Promotions
                    .Where(p => p.IsActive && p.StartDate <= now && (p.EndDate == null || p.EndDate >= now))
                    .OrderBy(p => p.AppliesTo)
                    .ToList();

                foreach (var promo in activePromotions)
                {
                    var targetName = GetTargetName(promo.AppliesTo);

                    // These localized strings are fetched for every row and passed into each item.
                    string save = T(LocalizationKeys.PROMOTION_SAVE);
                    string prefix = T(LocalizationKeys.PROMOTION_PREFIX);
                    DiscountedProducts.Add(new DiscountedProductItem(product, promo, targetName, 
                        save,
                        prefix));
                }
            }
        }
        catch (Exception ex)
        {
            _dialogService.ShowToast(T(LocalizationKeys.ERROR_GENERAL), 
                _errorTranslationService.GetFriendlyMessage(ex), 
                NotificationType.Error);
        }
        finally
        {
            IsLoading = false;
        }
    }

    /// <summary>
    /// Every target other than Both (all) and Retail (cash) is labelled as terminal.
    /// </summary>
    private string GetTargetName(PromotionTarget target) => target switch
    {
        PromotionTarget.Both => T(LocalizationKeys.PROMOTION_TARGET_ALL),
        PromotionTarget.Retail => T(LocalizationKeys.PROMOTION_TARGET_CASH),
        _ => T(LocalizationKeys.PROMOTION_TARGET_TERMINAL)
    };

    [RelayCommand]
    private async Task ToggleDisplayAsync(DiscountedProductItem? item)
    {
        // Nothing happens if there is no item or the user may not edit.
        if (item is null || !CanEdit) return;

        var newState = !item.IsHiddenFromDisplay;

        try
        {
            // The row changes only after the save succeeds, so a failed call leaves the row
            // showing its old state.
            await _productService.SetPromotionHiddenFromDisplayAsync(item.Promotion.Id, newState);

            // Update local state
            item.IsHiddenFromDisplay = newState;
            // Both the row and its underlying promotion entity get the new value, so they stay
            // consistent.
            item.Promotion.IsHiddenFromDisplay = newState;

            // Notify other windows
            WeakReferenceMessenger.Default.Send(new ProductUpdatedMessage(item.Product.Id));
        }
        catch (Exception ex)
        {
            _dialogService.ShowToast(T(LocalizationKeys.ERROR_GENERAL), 
                _errorTranslationService.GetFriendlyMessage(ex), 
                NotificationType.Error);
        }
    }

    /// <summary>
    /// Only raises RequestClose; whoever subscribed is the one that closes the window.
    /// </summary>
    [RelayCommand]
    private void Close() => RequestClose?.Invoke();
}
