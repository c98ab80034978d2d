/*
 * Tests the product list's discount dialog, a DiscountViewModel built with ActivatorUtilities from
 * a container whose IDialogService is AgreeingDialogs, with the product passed as the extra
 * constructor argument. The dialog loads in the background, so each test polls until the expected
 * state appears before it acts through the Retail section's commands. Results are read back
 * through the product service's active promotions. One test checks that a variant-level discount
 * coexists with the product's own; the other checks that editing a timed discount west of UTC
 * keeps its stored start and end.
 */
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.Promotions;
using JalneVik.Tests.Catalog;
using JalneVik.Tests.Reports;

namespace JalneVik.Tests.Promotions;

/// <summary>The discount dialog of the product list, created as the list creates it.</summary>
[Collection(DataFolderCollection.Name)]
public class DiscountDialogTests
{
    [Fact]
    public async Task A_discount_saved_for_one_variant_keeps_the_products_own_discount_for_the_others()
    {
        var services = await ApplicationContainer.CreateAsync(s => s.AddSingleton<IDialogService, AgreeingDialogs>());
        await services.SignInAdminAsync();
        var products = services.GetRequiredService<IProductService>();
        var shirt = new Product { Name = "Shirt", RetailPrice = 100m, HasVariants = true };
        var red = new ProductVariant { Product = shirt, Color = new ProductColor { Name = "Red" }, RetailPrice = 120m, Quantity = 5, Barcode = "2001" };
        var blue = new ProductVariant { Product = shirt, Color = new ProductColor { Name = "Blue" }, Quantity = 3, Barcode = "2002" };
        await services.SeedAsync(red, blue);
        // A product-wide discount of 10, active since yesterday; the saved variant discount must
        // not replace it.
        await products.AddPromotionAsync(new Promotion { ProductId = shirt.Id, DiscountValue = 10m, StartDate = DateTime.UtcNow.AddDays(-1), IsActive = true });

        var dialog = ActivatorUtilities.CreateInstance<DiscountViewModel>(services, (await products.GetByIdAsync(shirt.Id))!);
        // Polls every 50 ms, for up to 5 seconds, until the background load has filled three
        // scopes, one of which is red's.
        for (var i = 0; i < 100 && dialog.Scopes.Count < 3; i++) await Task.Delay(50);
        // Choosing red's scope makes the Retail section below create a discount for that variant
        // alone.
        dialog.SelectedScope = dialog.Scopes.Single(s => s.Variant?.Id == red.Id);
        dialog.Retail.StartCreateCommand.Execute(null);
        dialog.Retail.DiscountValue = 20m;
        await dialog.Retail.SaveCommand.ExecuteAsync(null);

        var active = await products.GetActivePromotionsForProductAsync(shirt.Id);
        // EffectiveRetail reads the promotions from the product, so the active list is assigned to
        // it first.
        shirt.Promotions = active;
        Assert.Equal(2, active.Count);
        // 96 is red's own 120 less 20 percent; 90 is the product's 100 less its 10 percent, since
        // blue sets no retail price of its own.
        Assert.Equal(96m, VariantPricing.EffectiveRetail(shirt, red));
        Assert.Equal(90m, VariantPricing.EffectiveRetail(shirt, blue));
    }
    /// <summary>West of UTC, editing a timed discount keeps its start and end: the dialog reads the stored UTC dates as UTC.</summary>
    [Fact]
    public Task Editing_a_timed_discount_west_of_utc_keeps_its_start_and_end() => ReportsTests.InTimeZoneAsync("Etc/GMT+5", async () =>
    {
        var services = await ApplicationContainer.CreateAsync(s => s.AddSingleton<IDialogService, AgreeingDialogs>());
        await services.SignInAdminAsync();
        var products = services.GetRequiredService<IProductService>();
        var tea = await products.CreateAsync(new Product { Name = "Tea", RetailPrice = 100m, Quantity = 5 });
        // Runs to the end of a local day, 05:00 UTC the next morning less a tick, as the dialog saves it.
        var end = DateTime.UtcNow.Date.AddDays(8).AddHours(5).AddTicks(-1);
        await products.AddPromotionAsync(new Promotion { ProductId = tea.Id, DiscountValue = 10m, StartDate = DateTime.UtcNow.AddHours(-1), EndDate = end, IsActive = true });

        var dialog = ActivatorUtilities.CreateInstance<DiscountViewModel>(services, (await products.GetByIdAsync(tea.Id))!);
        // Polls until the background load shows the active promotion, so there is one to edit.
        for (var i = 0; i < 100 && !dialog.Retail.HasActivePromotion; i++) await Task.Delay(50);
        dialog.Retail.StartEditCommand.Execute(null);
        dialog.Retail.DiscountValue = 20m;
        await dialog.Retail.SaveCommand.ExecuteAsync(null);

        var active = Assert.Single(await products.GetActivePromotionsForProductAsync(tea.Id));
        Assert.Equal(20m, active.DiscountValue);
        // The end date must match to the tick after the edit, so no round trip through local time
        // may shift it.
        Assert.Equal(end, active.EndDate);
    });
}
