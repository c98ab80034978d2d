namespace JalneVik.Tests.Core;

public class ProductPromotionTests
{
    [Fact]
    public void EffectiveRetailPrice_takes_an_active_percentage_promotion_and_rounds_to_even()
    {
        var product = new Product { RetailPrice = 1250m, WholesalePrice = 1000m };
        product.Promotions.Add(new Promotion
        {
            DiscountType = PromotionType.Percentage, DiscountValue = 15m, AppliesTo = PromotionTarget.Retail,
            StartDate = DateTime.UtcNow.AddDays(-1), IsActive = true,
        });

        Assert.Equal(1062m, product.EffectiveRetailPrice);
        Assert.Equal(1000m, product.EffectiveWholesalePrice);
        Assert.True(product.IsRetailDiscountPermanent);
    }
}
