/*
 * Tests the customer offers view model over a shop opened by PosSaleTests.OpenShopAsync. Products
 * and promotions are created through the product service, each starting a day back so that it is
 * active now. The view model is then built directly from the product service and the error
 * translation service, and LoadOffersAsync fills ActivePromotions and CurrentOffer. The tests
 * check which offers appear and the name and prices on the current offer. Each ends by calling
 * Cleanup.
 */
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.Promotions;
using JalneVik.Tests.POS;

namespace JalneVik.Tests.Promotions;

/// <summary>The customer offers window shows the active offers, as the sale screen builds it; hidden ones stay off.</summary>
[Collection(DataFolderCollection.Name)]
public class CustomerOffersTests
{
    [Fact]
    public async Task The_offers_window_shows_an_active_offer_with_its_prices_and_skips_a_hidden_one()
    {
        var shop = await PosSaleTests.OpenShopAsync();
        var products = shop.Services.GetRequiredService<IProductService>();
        var cheese = await products.CreateAsync(new Product { Name = "Cheese", RetailPrice = 20m, Quantity = 5 });
        // 25 percent off the retail price of 20 gives the 15 asserted below.
        await products.AddPromotionAsync(new Promotion { ProductId = cheese.Id, DiscountType = PromotionType.Percentage, DiscountValue = 25m, AppliesTo = PromotionTarget.Retail, StartDate = DateTime.UtcNow.AddDays(-1) });
        var milk = await products.CreateAsync(new Product { Name = "Milk", RetailPrice = 8m, Quantity = 5 });
        var hidden = await products.AddPromotionAsync(new Promotion { ProductId = milk.Id, DiscountType = PromotionType.Percentage, DiscountValue = 10m, AppliesTo = PromotionTarget.Retail, StartDate = DateTime.UtcNow.AddDays(-1) });
        // Milk's promotion stays active but is marked hidden, so it must not appear among the
        // offers.
        await products.SetPromotionHiddenFromDisplayAsync(hidden.Id, true);

        var offers = new CustomerOffersViewModel(products, shop.Services.GetRequiredService<IErrorTranslationService>());
        await offers.LoadOffersAsync();

        // Assert.Single fails if milk's hidden offer shows up next to cheese.
        Assert.Equal(cheese.Id, Assert.Single(offers.ActivePromotions).ProductId);
        Assert.Equal(20m, offers.CurrentOffer.OriginalPrice);
        Assert.Equal(15m, offers.CurrentOffer.CurrentPrice);
        offers.Cleanup();
    }

    [Fact]
    public async Task An_offer_on_one_variant_shows_that_variants_name_and_prices()
    {
        var shop = await PosSaleTests.OpenShopAsync();
        var products = shop.Services.GetRequiredService<IProductService>();
        var size = new ProductSize { Name = "L" };
        var large = new ProductVariant { Product = new Product { Name = "Shirt", RetailPrice = 10m, HasVariants = true }, Size = size, RetailPrice = 18m, Quantity = 5 };
        // Seeding the variant also stores its new product; the size is seeded inside a size group,
        // and the seed fills in the ids the promotion uses.
        await shop.Services.SeedAsync(new SizeGroup { Name = "Letters", Sizes = { size } }, large);
        // The promotion names both the product and the variant, so it applies to the L variant
        // only.
        await products.AddPromotionAsync(new Promotion { ProductId = large.ProductId, ProductVariantId = large.Id, DiscountValue = 20m, StartDate = DateTime.UtcNow.AddDays(-1) });

        var offers = new CustomerOffersViewModel(products, shop.Services.GetRequiredService<IErrorTranslationService>());
        await offers.LoadOffersAsync();

        // The name joins the product name with the size name in parentheses.
        Assert.Equal("Shirt (L)", offers.CurrentOffer.ProductName);
        // The original price is the variant's 18, not the product's 10.
        Assert.Equal(18m, offers.CurrentOffer.OriginalPrice);
        Assert.Equal(14m, offers.CurrentOffer.CurrentPrice);
        offers.Cleanup();
    }
}
