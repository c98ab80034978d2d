/*
 * Checks how a scanned scale barcode becomes a sale line on PosViewModel for the product with the
 * matching ScaleCode. The format comes either from a choice on ScaleSettingsViewModel or from one
 * applied directly to ScaleBarcodeSettings.Instance. That instance is shared by the whole process,
 * so the tests that save or apply a format call Apply(null) at their end. The settings screen
 * saves with no explicit call, so tests poll HasChanges and IsSaving in 50 ms steps before going
 * on.
 */
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.POS;
using JalneVik.Desktop.ViewModels.Settings;

namespace JalneVik.Tests.POS;

/// <summary>The scale settings screen saves a format that the sale screen, opened afresh, reads from a scale barcode.</summary>
[Collection(DataFolderCollection.Name)]
public class ScaleBarcodeTests
{
    [Fact]
    public async Task A_scale_barcode_in_the_saved_format_sells_the_weighed_product()
    {
        var shop = await PosSaleTests.OpenShopAsync();
        await shop.Services.GetRequiredService<IProductService>().CreateAsync(
            new Product { Name = "Cheese", RetailPrice = 4m, Quantity = 10, IsSoldByWeight = true, ScaleCode = "42" });

        var settings = shop.Services.GetRequiredService<ScaleSettingsViewModel>();
        // Waits up to 50 rounds of 50 ms for HasChanges to clear before any setting is edited.
        for (var i = 0; i < 50 && settings.HasChanges; i++) await Task.Delay(50);
        settings.IsEnabled = true;
        // Turning IsEnabled on starts a save; up to 100 rounds of 50 ms are allowed for it to
        // finish.
        for (var i = 0; i < 100 && (settings.HasChanges || settings.IsSaving); i++) await Task.Delay(50);
        Assert.False(settings.HasChanges);

        // Clearing the in-memory format before the sale screen is built means the scan can only
        // succeed if the screen reads the saved format.
        ScaleBarcodeSettings.Instance.Apply(null);
        var pos = shop.Services.GetRequiredService<PosViewModel>();
        await pos.LoadScreenDataAsync();
        await PosSaleTests.ScanAsync(pos, "2000042001250" + "0");

        var line = Assert.Single(pos.InvoiceItems);
        Assert.Equal("Cheese", line.ProductName);
        Assert.Equal(1.25m, line.Quantity);
        ScaleBarcodeSettings.Instance.Apply(null);
    }

    [Theory]
    [InlineData("price-ean13-exact")]
    [InlineData("price-scale-body")]
    public async Task A_price_label_in_a_price_preset_chosen_on_the_settings_screen_sells_on_the_sale_screen(string preset)
    {
        var shop = await PosSaleTests.OpenShopAsync();
        await shop.Services.GetRequiredService<IProductService>().CreateAsync(
            new Product { Name = "Cheese", RetailPrice = 4m, Quantity = 10, IsSoldByWeight = true, ScaleCode = "42" });
        var settings = shop.Services.GetRequiredService<ScaleSettingsViewModel>();
        for (var i = 0; i < 50 && settings.HasChanges; i++) await Task.Delay(50);
        settings.SelectedPreset = settings.PresetOptions.First(o => o.Key == preset);
        settings.IsEnabled = true;
        // Same wait as above, now with both the preset and IsEnabled changed.
        for (var i = 0; i < 100 && (settings.HasChanges || settings.IsSaving); i++) await Task.Delay(50);
        try
        {
            await shop.Pos.LoadScreenDataAsync();
            await PosSaleTests.ScanAsync(shop.Pos, "20000420050001");

            // Both presets must sell the label as one line totalling 5.
            Assert.Equal(5m, Assert.Single(shop.Pos.InvoiceItems).Total);
        }
        finally
        {
            ScaleBarcodeSettings.Instance.Apply(null);
        }
    }

    [Fact]
    public async Task Choosing_Custom_keeps_the_format_on_the_settings_screen()
    {
        var shop = await PosSaleTests.OpenShopAsync();
        var settings = shop.Services.GetRequiredService<ScaleSettingsViewModel>();
        for (var i = 0; i < 50 && settings.HasChanges; i++) await Task.Delay(50);
        // Choosing Custom after a preset keeps that preset's template rather than clearing it, and
        // Custom stays listed once.
        settings.SelectedPreset = settings.PresetOptions.First(o => o.Key == "price-scale");
        settings.SelectedPreset = settings.PresetOptions.First(o => o.Key == "custom");

        Assert.Equal("20{PLU:5}{PRICE:5}0{CHECK}", settings.Template);
        Assert.Single(settings.PresetOptions, o => o.Key == "custom");
    }

    [Fact]
    public async Task A_scale_label_that_carries_the_price_sells_the_weight_that_price_buys()
    {
        var shop = await PosSaleTests.OpenShopAsync();
        await shop.Services.GetRequiredService<IProductService>().CreateAsync(
            new Product { Name = "Cheese", RetailPrice = 4m, Quantity = 10, IsSoldByWeight = true, ScaleCode = "42" });
        ScaleBarcodeSettings.Instance.Apply("""{"Enabled":true,"Template":"20{PLU:5}{PRICE:5}0"}""");
        try
        {
            await PosSaleTests.ScanAsync(shop.Pos, "2000042005000");

            var line = Assert.Single(shop.Pos.InvoiceItems);
            // With a price of 5 on the label and a retail price of 4, the line sells 5 / 4 = 1.25
            // units.
            Assert.Equal(1.25m, line.Quantity);
            Assert.Equal(5m, line.Total);
        }
        finally
        {
            ScaleBarcodeSettings.Instance.Apply(null);
        }
    }
}
