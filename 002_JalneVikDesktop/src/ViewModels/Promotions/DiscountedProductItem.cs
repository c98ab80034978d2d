/*
 * Presents one product under one promotion as a bindable row: the name and both prices come from
 * VariantPricing, and the discount label from the promotion's type and value. The hidden flag
 * starts from the promotion, and changing it raises change notices for the row's opacity and
 * tooltip.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.ViewModels.Promotions
{
    public partial class DiscountedProductItem : ObservableObject
    {
        public Product Product { get; }

        public Promotion Promotion { get; }

        public string Name => VariantPricing.PromotionName(Product, Promotion);

        public string TargetText { get; }

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(RowOpacity), nameof(ToggleTip))]
        private bool _isHiddenFromDisplay;

        public double RowOpacity => IsHiddenFromDisplay ? 0.5 : 1.0;

        public string ToggleTip => IsHiddenFromDisplay ? _hiddenTip : _shownTip;

        public decimal OriginalPrice => VariantPricing.PromotionBasePrice(Product, Promotion);

        public decimal NewPrice => VariantPricing.PromotionalPrice(Product, Promotion);

        /// <summary>
        /// Percentage promotions get the percent suffix and any other type gets the other one; F0
        /// drops decimals by rounding, so a value of 15.6 shows as 16.
        /// </summary>
        public string DiscountText => Promotion.DiscountType == Core.Enums.PromotionType.Percentage
            ? $"{Promotion.DiscountValue:F0}{Desktop.Localization.L.PctOff}"
            : $"{Promotion.DiscountValue:F0}{Desktop.Localization.L.ZMOff}";

        public DateTime? EndDate => Promotion.EndDate;

        private readonly string _shownTip;
        private readonly string _hiddenTip;

        public DiscountedProductItem(
            Product product,
            Promotion promotion,
            string targetText,
            string shownTip,
            string hiddenTip)
        {
            Product = product;
            Promotion = promotion;
            TargetText = targetText;
            _shownTip = shownTip;
            _hiddenTip = hiddenTip;
            // Assigned through the generated property, so the row starts in the promotion's hidden
            // state.
            IsHiddenFromDisplay = promotion.IsHiddenFromDisplay;
        }
    }
}
