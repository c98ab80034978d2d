/*
 * Checks a product's effective prices under an active 15% retail-only promotion.
 */
namespace JalneVik.Tests.Core;

public class ProductPromotionTests
{
    [Fact]
    public void An_active_percentage_promotion_rounds_a_price_to_even_and_keeps_a_price_per_gram()
    {
        var product = new Product { RetailPrice = 1250m, WholesalePrice = 1000m, PricePerGram = 0.005m };
        product.Promotions.Add(new Promotion
        {
            DiscountType = PromotionType.Percentage, DiscountValue = 15m, AppliesTo = PromotionTarget.Retail,
            StartDate = DateTime.UtcNow.AddDays(-1), IsActive = true,
        });

        // 15% off 1250 is 1062.5, which rounds to the even 1062; wholesale stays 1000; 0.005 ×
        // 0.85 keeps 0.00425 without rounding.
        Assert.Equal(1062m, product.EffectiveRetailPrice);
        Assert.Equal(1000m, product.EffectiveWholesalePrice);
        Assert.Equal(0.00425m, product.EffectivePricePerGram);
        Assert.True(product.IsRetailDiscountPermanent);
    }
}
