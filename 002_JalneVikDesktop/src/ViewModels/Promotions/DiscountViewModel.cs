using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace JalneVik.Desktop.ViewModels.Promotions
{
    /// <summary>
    /// Display model for an active promotion.
    /// </summary>
    public class OfferDisplayModel
    {
        public string ProductName { get; set; } = "";
        public string ProductImage { get; set; }
        public decimal OriginalPrice { get; set; }
        public decimal CurrentPrice { get; set; }
        public DateTime? EndDate { get; set; }
        public string BadgeText { get; set; } = "";
        public string BadgeColor { get; set; } = "#f59e0b";
        public string BadgeForeground { get; set; } = "#ffffff";
    }

    public partial class DiscountViewModel : ViewModelBase
    {
        private readonly IProductService _productService;
        private readonly IProductVariantService _variantService;
        private readonly JalneVik.Desktop.Services.ILocalizationService _localizationService;
        private readonly JalneVik.Desktop.Services.IErrorTranslationService _errorTranslationService;
        private readonly Product _product;

        public event Action? RequestClose;

        [ObservableProperty]
        private string _productName;

        // Two editors - one per (product, scope, target). Switching the scope
        // re-loads both editors against the relevant existing promotions.
        public PromotionEditorViewModel Retail { get; }
        public PromotionEditorViewModel Wholesale { get; }

        [ObservableProperty]
        private bool _hasScopes;

        [ObservableProperty]
        private DiscountScopeOption? _selectedScope;

        public ObservableCollection<DiscountScopeOption> Scopes { get; } = new();

        private List<Promotion> _existingPromotions = new();

        public DiscountViewModel(
            Product product,
            IProductService productService,
            IAuthService authService,
            JalneVik.Desktop.Services.ILocalizationService localizationService,
            JalneVik.Desktop.Services.IErrorTranslationService errorTranslationService,
            JalneVik.Desktop.Services.IDialogService? dialogService = null,
            Promotion? existingPromotion = null,
            IProductVariantService? variantService = null)
        {
            _product = product;
            _productService = productService;
            // May be null; LoadAsync then builds no scopes and only product-level promotions are
            // shown.
            _variantService = variantService!;
            _localizationService = localizationService;
            _errorTranslationService = errorTranslationService;
            ProductName = product.Name;

            Retail = new PromotionEditorViewModel(product, productService, authService, PromotionTarget.Retail, localizationService, errorTranslationService, dialogService);
            Wholesale = new PromotionEditorViewModel(product, productService, authService, PromotionTarget.Wholesale, localizationService, errorTranslationService, dialogService);
            // Not awaited; RescheduleAsync catches its own exceptions.
            Retail.Changed += () => _ = RescheduleAsync();
            Wholesale.Changed += () => _ = RescheduleAsync();

            // The constructor cannot await, and LoadAsync catches its own exceptions.
            _ = LoadAsync();
        }

        /// <summary>
        /// Loads the product-level scopes (one per variant + product base) and
        /// the active promotions for the product, then seeds the editors with
        /// the first scope's existing promotion (if any).
        /// </summary>
        private async Task LoadAsync()
        {
            try
            {
                if (_product.HasVariants && _variantService != null)
                {
                    var variants = await _variantService.GetByProductAsync(_product.Id);
                    // The base entry has a null variant and always sits first, so Scopes[0] is the
                    // product itself and HasScopes is true only when at least one active variant
                    // exists.
                    Scopes.Add(new DiscountScopeOption(null, _localizationService.Get("discount.scope.product_base")));
                    foreach (var variant in variants.Where(v => v.IsActive && !v.IsDeleted))
                        Scopes.Add(new DiscountScopeOption(variant, variant.DisplayName));

                    HasScopes = Scopes.Count > 1;
                    // Setting this fires OnSelectedScopeChanged, which loads the editors before
                    // any promotions are fetched, so both editors get null here and are filled
                    // again by RescheduleAsync below.
                    SelectedScope = Scopes[0];
                }
            }
            catch (Exception ex) { _errorTranslationService.GetFriendlyMessage(ex); }

            // Runs even when the variant load fails or the product has no variants, so
            // product-level promotions still reach the editors.
            await RescheduleAsync();
        }

        /// <summary>
        /// Refresh the editors against the currently-selected scope. Loads
        /// active promotions for the product (cached so re-applies after a
        /// save still see the new state) and surfaces the relevant target.
        /// </summary>
        private async Task RescheduleAsync()
        {
            try
            {
                // Fetched again after every editor change so badges and editors reflect a save.
                _existingPromotions = await _productService.GetActivePromotionsForProductAsync(_product.Id);

                // The base entry has no variant id, so it matches product-level promotions.
                foreach (var scope in Scopes)
                {
                    scope.HasDiscount = _existingPromotions.Any(p => p.ProductVariantId == scope.Variant?.Id);
                }

                LoadEditorsForSelectedScope();
            }
            catch (Exception ex) { _errorTranslationService.GetFriendlyMessage(ex); }
        }

        /// <summary>
        /// Push the selected scope onto both editors and load whatever
        /// promotion (if any) exists for the (scope, target) pair.
        /// </summary>
        private void LoadEditorsForSelectedScope()
        {
            var variant = SelectedScope?.Variant;

            Retail.SetScope(variant);
            Wholesale.SetScope(variant);

            // With no variant selected, variant?.Id is null and this keeps only promotions with no
            // ProductVariantId, i.e. product-level ones.
            var scopedPromotions = _existingPromotions.Where(p => p.ProductVariantId == variant?.Id).ToList();

            // A promotion targeting Both fills both editors. If several match, the first in the
            // fetched order wins.
            var retail = scopedPromotions.FirstOrDefault(p =>
                p.AppliesTo == PromotionTarget.Retail || p.AppliesTo == PromotionTarget.Both);
            var wholesale = scopedPromotions.FirstOrDefault(p =>
                p.AppliesTo == PromotionTarget.Wholesale || p.AppliesTo == PromotionTarget.Both);

            Retail.LoadPromotion(retail);
            Wholesale.LoadPromotion(wholesale);
        }

        /// <summary>
        /// Uses the cached list without refetching.
        /// </summary>
        partial void OnSelectedScopeChanged(DiscountScopeOption? value) => LoadEditorsForSelectedScope();

        [RelayCommand]
        private void Close() => RequestClose?.Invoke();
    }
}
