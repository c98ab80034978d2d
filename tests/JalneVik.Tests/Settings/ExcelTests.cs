/*
 * Round-trips products through Excel files, exporting from one container and importing into a
 * fresh one through the export and import view models or the Excel service directly. Each test
 * writes to a random file name under a jalnevik-tests folder in the temp path. One test writes a
 * sheet by hand with MiniExcel, using header keys as column names, and checks that prices and
 * quantities given as text are read to the same numbers by both ImportItemsAsync and
 * ImportProductsAsync.
 */
using JalneVik.Application.Common;
using JalneVik.Desktop.ViewModels.Settings;

namespace JalneVik.Tests.Settings;

[Collection(DataFolderCollection.Name)]
public class ExcelTests
{
    [Fact]
    public async Task Products_exported_to_xlsx_are_imported_into_a_fresh_database()
    {
        var file = Path.Combine(Path.GetTempPath(), "jalnevik-tests", $"{Guid.NewGuid():N}.xlsx");
        // The exporting container is disposed before the fresh one is created.
        await using (var shop = await ApplicationContainer.CreateAsync())
        {
            await shop.SignInAdminAsync();
            await shop.GetRequiredService<IProductService>().CreateAsync(new Product
            {
                Name = "Tea", RetailPrice = 5m, PurchasePrice = 3m, Quantity = 10,
                Barcodes = { new ProductBarcode { Barcode = "1001", IsDefault = true } }
            });
            var export = shop.GetRequiredService<ExcelExportViewModel>();
            export.FilePath = file;
            await export.ExportCommand.ExecuteAsync(null);
            Assert.Null(export.ErrorMessage);
        }

        // The fresh container has no products, so Single checks that the import made exactly one.
        await using var fresh = await ApplicationContainer.CreateAsync();
        await fresh.SignInAdminAsync();
        var import = fresh.GetRequiredService<ExcelImportViewModel>();
        import.FilePath = file;
        await import.ImportCommand.ExecuteAsync(null);

        Assert.Null(import.ErrorMessage);
        var tea = Assert.Single(await fresh.GetRequiredService<IProductService>().GetAllAsync());
        Assert.Equal(("Tea", 5m, 3m, 10m), (tea.Name, tea.RetailPrice, tea.PurchasePrice, tea.Quantity));
        // The default barcode comes through the import, so the product is found by it.
        Assert.Equal("Tea", (await fresh.GetRequiredService<IProductService>().GetByBarcodeAsync("1001"))?.Name);
    }

    [Fact]
    public async Task A_restaurant_export_imported_back_keeps_track_stock_on()
    {
        var file = Path.Combine(Path.GetTempPath(), "jalnevik-tests", $"{Guid.NewGuid():N}.xlsx");
        await using var shop = await ApplicationContainer.CreateAsync();
        var (sp, _) = await shop.LoggedInAsync();
        // The business type is set to Restaurant before the product is created and exported.
        await sp.GetRequiredService<IBusinessProfileService>().SetAsync(BusinessType.Restaurant);
        var products = sp.GetRequiredService<IProductService>();
        await products.CreateAsync(new Product { Name = "Tea", RetailPrice = 5m, TrackStock = true, Quantity = 10 });
        var excel = sp.GetRequiredService<IExcelService>();
        await excel.ExportProductsAsync(file, await products.GetAllAsync(), new ExcelOptions());

        // The import goes into the same database that still holds Tea; a single product afterwards
        // with TrackStock still true is what is checked.
        await excel.ImportProductsAsync(file, new ExcelOptions());

        Assert.True(Assert.Single(await products.GetAllAsync()).TrackStock);
    }

    [Fact]
    public async Task Prices_written_as_text_are_read_with_their_thousands_groups_and_decimal_commas_by_both_imports()
    {
        var file = Path.Combine(Path.GetTempPath(), "jalnevik-tests", $"{Guid.NewGuid():N}.xlsx");
        // The folder is created first because SaveAs writes straight to the given path.
        Directory.CreateDirectory(Path.GetDirectoryName(file)!);
        MiniExcelLibs.MiniExcel.SaveAs(file, new[]
        {
            new Dictionary<string, object>
            {
                // Expected readings: "1٬234.50" → 1234.50, "2,5" → 2.5 and "1,000" → 1000.
                ["ExcelHeaders.ProductName"] = "Tea", ["ExcelHeaders.RetailPrice"] = "1٬234.50", ["ExcelHeaders.PurchasePrice"] = "2,5",
                ["ExcelHeaders.Quantity"] = "1,000"
            }
        });

        // Each import method runs against its own fresh container, so each starts with no
        // products.
        foreach (var import in new Func<IExcelService, Task>[]
        {
            excel => excel.ImportItemsAsync(file, new ExcelOptions()), excel => excel.ImportProductsAsync(file, new ExcelOptions())
        })
        {
            await using var shop = await ApplicationContainer.CreateAsync();
            var (sp, _) = await shop.LoggedInAsync();

            await import(sp.GetRequiredService<IExcelService>());

            var tea = Assert.Single(await sp.GetRequiredService<IProductService>().GetAllAsync());
            Assert.Equal((1234.50m, 2.5m, 1000m), (tea.RetailPrice, tea.PurchasePrice, tea.Quantity));
        }
    }

    [Fact]
    public async Task All_barcodes_exported_in_one_cell_are_imported_as_separate_barcodes()
    {
        var file = Path.Combine(Path.GetTempPath(), "jalnevik-tests", $"{Guid.NewGuid():N}.xlsx");
        await using (var shop = await ApplicationContainer.CreateAsync())
        {
            await shop.SignInAdminAsync();
            await shop.GetRequiredService<IProductService>().CreateAsync(new Product
            {
                Name = "Tea", RetailPrice = 5m,
                Barcodes = { new ProductBarcode { Barcode = "1001", IsDefault = true }, new ProductBarcode { Barcode = "1002" } }
            });
            var export = shop.GetRequiredService<ExcelExportViewModel>();
            (export.FilePath, export.SupportMultipleBarcodes) = (file, true);
            await export.ExportCommand.ExecuteAsync(null);
        }

        await using var fresh = await ApplicationContainer.CreateAsync();
        await fresh.SignInAdminAsync();
        var import = fresh.GetRequiredService<ExcelImportViewModel>();
        (import.FilePath, import.SupportMultipleBarcodes) = (file, true);
        await import.ImportCommand.ExecuteAsync(null);

        // The import splits that cell, so the product is found by the second barcode as well as by
        // the first.
        Assert.Equal("Tea", (await fresh.GetRequiredService<IProductService>().GetByBarcodeAsync("1002"))?.Name);
    }
}
