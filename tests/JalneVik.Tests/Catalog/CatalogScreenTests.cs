/*
 * Drives the catalog screens' view models on a fresh database. Each test starts a container
 * through StartAsync, which also signs in an admin, then resolves a screen, acts through its
 * commands, and checks the result on the screen or as stored through the services or a DbContext.
 * Screens that load in the background are awaited either through a command's ExecutionTask or by
 * polling a flag every 50 ms, up to 100 times. InClothingAsync runs a body with the business
 * profile switched to Clothing and sets Supermarket back afterwards. MenAndShirtsAsync prepares a
 * two-level category tree for the category tests.
 */
using JalneVik.Application.DTOs;
using JalneVik.Desktop.Converters;
using JalneVik.Desktop.Models;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.Catalog;
using JalneVik.Desktop.ViewModels.Charges;
using JalneVik.Desktop.ViewModels.ItemNotes;
using JalneVik.Desktop.ViewModels.Categories;
using JalneVik.Desktop.ViewModels.Products;
using JalneVik.Desktop.ViewModels.QuickButtons;
using System.Globalization;

namespace JalneVik.Tests.Catalog;

/// <summary>
/// The catalog screens through their view models as the program's container builds them, on a
/// database of their own.
/// </summary>
[Collection(DataFolderCollection.Name)]
public class CatalogScreenTests
{
    /// <summary>A fresh data folder and database, the container as at start, an admin signed in.
    /// withDialogs answers the screen's questions as a person would (AgreeingDialogs in place of
    /// the program's DialogService, which waits for one; that container is not App.Services).</summary>
    private static async Task<IServiceProvider> StartAsync(bool withDialogs = false)
    {
        // CreateAsync registers AgreeingDialogs as the IDialogService singleton of the container
        // it builds, so view models resolved from it get agreeing answers. BuildAppAsync builds
        // the container without that registration.
        var services = withDialogs
            ? await ApplicationContainer.CreateAsync(s => s.AddSingleton<IDialogService, AgreeingDialogs>())
            : await ApplicationContainer.BuildAppAsync();
        // The admin is signed in before any screen is resolved. The viewer test later logs in its
        // own user on top of this.
        await services.SignInAdminAsync();
        return services;
    }

    /// <summary>The form reads its lists in the background when it is made; saving waits for that.</summary>
    private static async Task LoadedAsync(AddEditProductViewModel form)
    {
        // The loop polls up to 100 times at 50 ms, about five seconds in all, and then asserts. A
        // load that never finishes therefore fails here instead of hanging the test.
        for (var i = 0; i < 100 && !form.IsCategoryDataLoaded; i++) await Task.Delay(50);
        Assert.True(form.IsCategoryDataLoaded);
    }

    /// <summary>Runs the body in a Clothing business (the form's variants follow it), then sets the profile back.</summary>
    private static async Task InClothingAsync(Func<IServiceProvider, Task> body)
    {
        var services = await StartAsync();
        var profile = services.GetRequiredService<IBusinessProfileService>();
        // The profile is switched before the body resolves the form, so the form's variant
        // features see Clothing from the start.
        await profile.SetAsync(BusinessType.Clothing);
        // Attach ties the process-wide BusinessFeatures instance to this container's profile
        // service.
        BusinessFeatures.Instance.Attach(profile);
        try
        {
            await body(services);
        }
        finally
        {
            // This runs even when an assertion in the body throws, so later tests in the
            // collection start from Supermarket.
            await profile.SetAsync(BusinessType.Supermarket);
        }
    }

    /// <summary>The form stores the barcode as typed, so it is found by the whole 13-digit code.</summary>
    [Fact]
    public async Task A_product_with_two_units_and_a_barcode_is_added_and_its_price_edited()
    {
        var services = await StartAsync();
        var form = services.GetRequiredService<AddEditProductViewModel>();
        await LoadedAsync(form);
        form.Name = "Mineral water";
        form.Barcode = "6001234500017";
        form.PurchasePrice = 1m;
        form.RetailPrice = 2m;
        // The stock must be entered (zero allowed) before the product can be saved.
        Assert.False(form.SaveCommand.CanExecute(null));
        form.Quantity = 48m;
        // Each AddUnitCommand appends a row at the end of Units, so indexes 0 and 1 are the two
        // units just added.
        form.AddUnitCommand.Execute(null);
        form.Units[0].UnitName = "Pack";
        form.Units[0].ConversionFactor = 6m;
        form.AddUnitCommand.Execute(null);
        form.Units[1].UnitName = "Carton";
        form.Units[1].ConversionFactor = 24m;
        await form.SaveCommand.ExecuteAsync(null);

        var list = services.GetRequiredService<ProductListViewModel>();
        // ActivateCommand starts the list's first load. Awaiting its ExecutionTask waits for that
        // load, so Products is filled before the assertion.
        await list.ActivateCommand.ExecutionTask!;
        var row = Assert.Single(list.Products);

        // EditCommand opens the row in the list's Editor, a separate form that must also finish
        // loading its lists before saving.
        await list.EditCommand.ExecuteAsync(row);
        var editor = list.Editor!;
        await LoadedAsync(editor);
        editor.RetailPrice = 2.5m;
        // A unit added while editing keeps the sale switches the form shows for it.
        editor.AddUnitCommand.Execute(null);
        // The index is 2 because the edited product already holds the two saved units, Pack and
        // Carton.
        editor.Units[2].UnitName = "Box";
        editor.Units[2].ConversionFactor = 12m;
        editor.Units[2].IsWholesaleActive = false;
        await editor.SaveCommand.ExecuteAsync(null);

        // The product is resolved from a new scope, so it is read back through a separate service
        // instance.
        var stored = await services.CreateScope().ServiceProvider.GetRequiredService<IProductService>().GetByBarcodeAsync("6001234500017");
        Assert.Equal(2.5m, stored!.RetailPrice);
        Assert.Equal(3, stored.Units.Count);
        // A new product starts sold at retail, and a unit added in the form is sold as the product is.
        Assert.True(stored.IsRetailActive);
        // Each unit is compared as a tuple. Pack and Carton must give (true, true), and Box gives
        // (true, false) because its wholesale switch was turned off before saving.
        Assert.All(stored.Units, u => Assert.Equal((true, u.UnitName != "Box"), (u.IsRetailActive, u.IsWholesaleActive)));
    }

    /// <summary>A unit removed in the form stays stored (marked deleted); it is not listed when the product is edited again, nor found by its barcode.</summary>
    [Fact]
    public async Task A_unit_removed_in_the_form_is_not_listed_again_nor_found_by_its_barcode()
    {
        var services = await StartAsync();
        // The product is created through the service, not the form, so the test starts with two
        // stored units, and only Tray carries barcode 2024.
        await services.GetRequiredService<IProductService>().CreateAsync(new Product { Name = "Bread", RetailPrice = 1m,
            Units = { new ProductUnit { UnitName = "Pack", ConversionFactor = 6m }, new ProductUnit { UnitName = "Tray", ConversionFactor = 24m, Barcode = "2024" } } });
        var list = services.GetRequiredService<ProductListViewModel>();
        await list.ActivateCommand.ExecutionTask!;
        var row = Assert.Single(list.Products);

        await list.EditCommand.ExecuteAsync(row);
        await LoadedAsync(list.Editor!);
        // RemoveUnitCommand takes the unit row as its parameter. Tray is chosen by name so the
        // test does not depend on row order.
        list.Editor!.RemoveUnitCommand.Execute(list.Editor.Units.Single(u => u.UnitName == "Tray"));
        await list.Editor.SaveCommand.ExecuteAsync(null);

        // The product is opened again from the same row, so the form reads it as saved.
        await list.EditCommand.ExecuteAsync(row);
        await LoadedAsync(list.Editor!);
        Assert.Equal(["Pack"], list.Editor!.Units.Select(u => u.UnitName));
        // The removed unit's barcode no longer resolves to any product.
        Assert.Null(await services.GetRequiredService<IProductService>().GetByBarcodeAsync("2024"));
    }

    /// <summary>A barcode row added with Add barcode starts empty, so one left blank stores no barcode.</summary>
    [Fact]
    public async Task A_barcode_row_added_and_left_blank_stores_no_barcode()
    {
        var services = await StartAsync();
        var form = services.GetRequiredService<AddEditProductViewModel>();
        await LoadedAsync(form);
        form.Name = "Yoghurt";
        form.Barcode = "6001234500031";
        form.PurchasePrice = 1m;
        form.RetailPrice = 2m;
        form.Quantity = 10m;
        // This adds an extra barcode row and leaves it empty. Saving must drop the row instead of
        // storing an empty barcode.
        form.AddBarcodeCommand.Execute(null);
        await form.SaveCommand.ExecuteAsync(null);

        var stored = await services.GetRequiredService<IProductService>().GetByBarcodeAsync("6001234500031");
        // Only the code typed into Barcode is stored. A saved blank row would appear here as a
        // second entry.
        Assert.Equal(new[] { "6001234500031" }, stored!.Barcodes.Select(b => b.Barcode));
    }

    /// <summary>With kilograms (the unit read at sign-in), the product list shows a weighed product's stock in kilograms.</summary>
    [Fact]
    public async Task The_product_list_shows_a_weighed_products_stock_in_the_signed_in_weight_unit()
    {
        var services = await StartAsync();
        // A weighed product with Quantity 2.5 is shown by the list in the weight unit read at
        // sign-in.
        await services.GetRequiredService<IProductService>().CreateAsync(new Product { Name = "Cheese", RetailPrice = 4m, Quantity = 2.5m, IsSoldByWeight = true });
        var list = services.GetRequiredService<ProductListViewModel>();
        await list.ActivateCommand.ExecutionTask!;

        // The text key stands unresolved in the display, so this checks the number 2.5 and the
        // kilogram abbreviation key together.
        Assert.Equal("2.5 Common.UnitKilogramAbbr", Assert.Single(list.Products).TotalStockSummary);
    }

    /// <summary>The Low stock and Out of stock filters list only products whose stock is counted, as the dashboard counts them.</summary>
    [Fact]
    public async Task The_low_stock_and_out_of_stock_filters_leave_out_a_product_whose_stock_is_not_tracked()
    {
        var services = await StartAsync();
        var products = services.GetRequiredService<IProductService>();
        // Quantity 0 against a minimum of 10 makes Milk both low and out of stock, so this one
        // product serves both filters.
        await products.CreateAsync(new Product { Name = "Milk", RetailPrice = 1.5m, Quantity = 0m, MinStockLevel = 10m });
        // The bag has stock tracking turned off, so it must appear under neither filter.
        await products.CreateAsync(new Product { Name = "Carrier bag", RetailPrice = 0.1m, TrackStock = false });
        var list = services.GetRequiredService<ProductListViewModel>();
        await list.ActivateCommand.ExecutionTask!;

        list.LowStockOnly = true;
        // The load is run and awaited after each flag change, so the assertion sees the filtered
        // result.
        await list.LoadCommand.ExecuteAsync(null);
        Assert.Equal("Milk", Assert.Single(list.Products).Product.Name);
        // Low stock is cleared first, so the second check tests Out of stock on its own.
        list.LowStockOnly = false;
        list.OutOfStockOnly = true;
        await list.LoadCommand.ExecuteAsync(null);
        Assert.Equal("Milk", Assert.Single(list.Products).Product.Name);
    }

    /// <summary>Break bulk on a 25 kg sack opens one: one fewer sealed, an opened sack of 25000 g, shown in the list's stock.</summary>
    [Fact]
    public async Task Break_bulk_from_the_product_list_opens_one_sealed_sack()
    {
        var services = await StartAsync();
        // There are two sealed sacks of 25000 g each. Breaking one should leave 1 sealed sack and
        // an opened item of 25000 g.
        var flour = await services.GetRequiredService<IProductService>().CreateAsync(new Product { Name = "Flour sack 25kg", RetailPrice = 75m, Quantity = 2,
            IsSoldByWeight = true, IsBreakableBulk = true, WeightInGrams = 25000m });
        var list = services.GetRequiredService<ProductListViewModel>();
        await list.ActivateCommand.ExecutionTask!;

        await list.BreakBulkCommand.ExecuteAsync(Assert.Single(list.Products));

        // A fresh DbContext from the factory reads the stored rows directly, without going through
        // the services.
        await using var db = await services.GetRequiredService<Microsoft.EntityFrameworkCore.IDbContextFactory<JalneVik.Infrastructure.Data.JalneVikDbContext>>().CreateDbContextAsync();
        Assert.Equal(1m, db.Products.Single(p => p.Id == flour.Id).Quantity);
        Assert.Equal(25000m, db.OpenedProductItems.Single(o => o.ProductId == flour.Id).RemainingWeight);
        // The display ends with the opened weight in kilograms: 25000 g divided by 1000 gives
        // 25.0, placed after the sealed count.
        Assert.EndsWith(" + 25.0 Common.UnitKilogramAbbr", Assert.Single(list.Products).SearchQuantityDisplay);
    }

    /// <summary>The form looks a typed barcode up a moment after it changes.</summary>
    [Fact]
    public async Task A_barcode_another_product_has_blocks_saving_and_a_free_one_allows_it()
    {
        var services = await StartAsync();
        // Tea holds the 13-digit code as its default barcode, so the form's lookup of that code
        // finds another product.
        await services.GetRequiredService<IProductService>().CreateAsync(new Product { Name = "Tea 500g", RetailPrice = 5m, Barcodes = { new ProductBarcode { Barcode = "6001234500017", IsDefault = true } } });
        var form = services.GetRequiredService<AddEditProductViewModel>();
        await LoadedAsync(form);
        form.Name = "Rice 1kg";
        form.PurchasePrice = 1m;
        form.RetailPrice = 2m;
        form.Quantity = 10m;
        // This polls HasBarcodeError up to 100 times at 50 ms, because the lookup runs a moment
        // after Barcode changes. It returns without asserting and leaves the check to the
        // CanExecute assertions that follow.
        async Task Checked(bool error) { for (var i = 0; i < 100 && form.HasBarcodeError != error; i++) await Task.Delay(50); }

        form.Barcode = "6001234500017";
        await Checked(true);
        Assert.False(form.SaveCommand.CanExecute(null));
        // A 12-digit code that no product holds should clear the error and let Save run.
        form.Barcode = "600123450002";
        await Checked(false);
        Assert.True(form.SaveCommand.CanExecute(null));
    }

    /// <summary>In kilogram display (the default) the form's per-kilogram price is stored per gram.</summary>
    [Fact]
    public async Task A_product_sold_by_weight_stores_its_kilogram_price_per_gram()
    {
        var services = await StartAsync();
        var form = services.GetRequiredService<AddEditProductViewModel>();
        await LoadedAsync(form);
        form.Name = "Cheese";
        form.Barcode = "3001";
        form.PurchasePrice = 500m;
        form.RetailPrice = 800m;
        form.Quantity = 5m;
        form.IsSoldByWeight = true;
        // With weighing on, the price is typed per kilogram, so 800 per kg divided by 1000 g gives
        // the 0.8 per gram that is stored.
        form.PricePerGram = 800m;
        await form.SaveCommand.ExecuteAsync(null);

        var stored = await services.GetRequiredService<IProductService>().GetByBarcodeAsync("3001");
        Assert.Equal(0.8m, stored!.PricePerGram);
    }

    [Fact]
    public async Task A_user_who_may_only_view_products_can_neither_add_edit_nor_delete_one_from_the_list()
    {
        var services = await StartAsync();
        await services.GetRequiredService<IProductService>().CreateAsync(new Product { Name = "Tea", RetailPrice = 5m });
        var auth = services.GetRequiredService<IAuthService>();
        // The viewer's permissions hold only ProductView, so the list's write actions must be
        // refused.
        var viewer = await auth.CreateUserAsync("Secret#123", "Viewer", permissions: new Dictionary<string, bool> { [JalneVik.Core.Constants.PermissionKeys.ProductView] = true });
        // Logging in as the viewer takes the place of the admin from StartAsync before the list is
        // resolved.
        await auth.LoginAsync(viewer.Id, "Secret#123");
        var list = services.GetRequiredService<ProductListViewModel>();
        await list.ActivateCommand.ExecutionTask!;

        var row = Assert.Single(list.Products);
        // Only CanExecute is checked, so nothing is written. Edit, Archive and Add must each be
        // disabled.
        Assert.False(list.EditCommand.CanExecute(row));
        Assert.False(list.ArchiveCommand.CanExecute(row));
        Assert.False(list.AddCommand.CanExecute(null));
    }

    [Fact]
    public async Task A_product_with_stock_history_is_archived_and_restored_an_unused_one_removed()
    {
        // Agreeing dialogs answer Archive's confirmation with yes.
        var services = await StartAsync(withDialogs: true);
        var products = services.GetRequiredService<IProductService>();
        var tea = await products.CreateAsync(new Product { Name = "Tea", RetailPrice = 5m, Barcodes = { new ProductBarcode { Barcode = "1001", IsDefault = true } } });
        // The stock adjustment gives Tea a history, which is what keeps its deletion mode at
        // Archive.
        await products.AdjustStockAsync(tea.Id, 10m, "count", services.GetRequiredService<IAuthService>().CurrentUser!.Id);
        var list = services.GetRequiredService<ProductListViewModel>();
        await list.ActivateCommand.ExecutionTask!;

        await list.ArchiveCommand.ExecuteAsync(Assert.Single(list.Products));
        // An archived product is not in the default list.
        Assert.Empty(list.Products);
        list.ShowArchived = true;
        // Setting ShowArchived reloads the list on its own. The loop waits, up to about five
        // seconds, until loading has ended and a row is back.
        for (var i = 0; i < 100 && (list.IsLoading || list.Products.Count == 0); i++) await Task.Delay(50);
        await list.RestoreCommand.ExecuteAsync(Assert.Single(list.Products));

        Assert.False((await products.GetByIdAsync(tea.Id))!.IsDeleted);
        // After the restore the mode is still Archive, because the stock history is still there.
        Assert.Equal(ProductDeletionMode.Archive, await products.GetDeletionModeAsync(tea.Id));

        // A product nothing refers to is removed, with its barcode and unit.
        var unused = await products.CreateAsync(new Product { Name = "Mint", RetailPrice = 3m, Barcodes = { new ProductBarcode { Barcode = "1002" } }, Units = { new ProductUnit { UnitName = "Box", ConversionFactor = 10m } } });
        Assert.Equal(ProductDeletionMode.Permanent, await products.GetDeletionModeAsync(unused.Id));
        // DeleteAsync reports the removal with true. Afterwards neither the product nor, checked
        // through BarcodeExistsAsync, its barcode can be found.
        Assert.True(await products.DeleteAsync(unused.Id));
        Assert.Null(await products.GetByIdAsync(unused.Id));
        Assert.False(await products.BarcodeExistsAsync("1002"));
    }

    /// <summary>Ticking "Sold out today" alone can be saved, and the product then reads as sold out today.</summary>
    [Fact]
    public async Task A_product_ticked_sold_out_today_in_the_form_is_sold_out_today()
    {
        var services = await StartAsync();
        var products = services.GetRequiredService<IProductService>();
        var tea = await products.CreateAsync(new Product { Name = "Tea", RetailPrice = 5m, Quantity = 10m });
        var list = services.GetRequiredService<ProductListViewModel>();
        await list.ActivateCommand.ExecutionTask!;
        await list.EditCommand.ExecuteAsync(Assert.Single(list.Products));
        var editor = list.Editor!;
        await LoadedAsync(editor);

        // Only the sold-out switch changes, so this checks that the switch alone counts as a
        // change the form can save.
        editor.IsSoldOutToday = true;
        Assert.True(editor.SaveCommand.CanExecute(null));
        await editor.SaveCommand.ExecuteAsync(null);

        Assert.True((await products.GetByIdAsync(tea.Id))!.IsSoldOutToday);
    }

    [Fact]
    public async Task A_quick_button_is_added_for_a_ticked_product()
    {
        var services = await StartAsync();
        var tea = await services.GetRequiredService<IProductService>().CreateAsync(new Product { Name = "Tea", RetailPrice = 5m });
        var screen = services.GetRequiredService<QuickButtonListViewModel>();
        // Bulk mode makes the screen read the products in the background. The loop waits for them
        // to arrive.
        screen.IsBulkMode = true;
        for (var i = 0; i < 100 && screen.Products.Count == 0; i++) await Task.Delay(50);

        screen.Products.Single().IsSelected = true;
        await screen.AddSelectedCommand.ExecuteAsync(null);

        // The one button created must point at Tea by its Id.
        Assert.Equal(tea.Id, Assert.Single(screen.Buttons).ProductId);
    }

    /// <summary>A product that already has a button starts ticked; the Add button counts only the new ones.</summary>
    [Fact]
    public async Task The_add_count_leaves_out_ticked_products_that_already_have_a_button()
    {
        var services = await StartAsync();
        var products = services.GetRequiredService<IProductService>();
        var tea = await products.CreateAsync(new Product { Name = "Tea", RetailPrice = 5m });
        await products.CreateAsync(new Product { Name = "Coffee", RetailPrice = 6m });
        // Tea gets a button beforehand, so it starts ticked once bulk mode lists the products.
        await services.GetRequiredService<IQuickButtonService>().CreateAsync(new QuickButton { Name = "Tea", Label = "Tea", ProductId = tea.Id });
        var screen = services.GetRequiredService<QuickButtonListViewModel>();
        // The screen's own load of buttons is awaited before bulk mode is switched on, so the
        // ticks can be set from those buttons.
        for (var i = 0; i < 100 && screen.Buttons.Count == 0; i++) await Task.Delay(50);
        screen.IsBulkMode = true;
        for (var i = 0; i < 100 && screen.Products.Count < 2; i++) await Task.Delay(50);

        screen.Products.Single(p => p.Name == "Coffee").IsSelected = true;

        // Tea is ticked but already has a button, and Coffee is ticked and new, so the count is 1,
        // not 2.
        Assert.Equal(1, screen.SelectedCount);
    }

    [Fact]
    public async Task The_label_screen_lists_an_added_product_and_prints_its_label()
    {
        var services = await StartAsync();
        await services.GetRequiredService<IProductService>().CreateAsync(new Product { Name = "Tea", RetailPrice = 5m });
        var screen = services.GetRequiredService<LabelPrintingViewModel>();
        // The screen hands its results to the UI thread; this thread runs those jobs.
        for (var i = 0; i < 100 && screen.Products.Count == 0; i++) { Avalonia.Threading.Dispatcher.UIThread.RunJobs(); Thread.Sleep(50); }

        Assert.Equal("Tea", Assert.Single(screen.Products).Product.Name);
        using var printer = new JalneVik.Tests.Printing.PrintingTests.FakePrinter();
        // The label printer setting is pointed at the test printer's Address, so the job sent is
        // captured there.
        await services.GetRequiredService<ISettingsService>().SetSettingAsync(JalneVik.Core.Constants.SettingsKeys.LabelPrinterName, printer.Address);
        await screen.Products[0].PrintCommand.ExecuteAsync(null);
        // Any non-empty job passes. The label's contents are not checked in this test.
        Assert.NotEmpty(await printer.JobAsync());
    }

    /// <summary>A variant's label from the variant list carries the variant's own price, the price it sells at.</summary>
    [Fact]
    public async Task A_variant_label_carries_the_variants_own_price()
    {
        var services = await StartAsync();
        var shirt = new Product { Name = "Shirt", RetailPrice = 25m, HasVariants = true };
        // Seeding the variant also stores the Shirt it refers to. The variant is priced 30, above
        // the product's 25.
        await services.SeedAsync(new ProductVariant { Product = shirt, RetailPrice = 30m, Quantity = 1, Barcode = "5000001" });
        var settings = services.GetRequiredService<ISettingsService>();
        using var expected = new JalneVik.Tests.Printing.PrintingTests.FakePrinter();
        await settings.SetSettingAsync(JalneVik.Core.Constants.SettingsKeys.LabelPrinterName, expected.Address);
        // The expected job is printed first, by calling the printing service directly with a
        // product at 30 and the variant's barcode. The variant list must reproduce this job.
        await services.GetRequiredService<IHardwarePrintingService>().PrintProductLabelAsync(new Product { Name = "Shirt", RetailPrice = 30m }, "5000001");

        // The variant rows as the label screen opens them on a product row's click.
        var variants = new VariantPrintViewModel(services.GetRequiredService<IHardwarePrintingService>(), services.GetRequiredService<IDialogService>(), services.GetService<ILocalizationService>());
        var lines = await services.GetRequiredService<IProductVariantService>().GetLabelLinesAsync(shirt.Id);
        variants.Open(shirt.Name, lines.Select(l => new VariantPrintRow(shirt, l)), ProductListPriceOptions.Suffix);
        // Assert.Single also returns the row, so one label is asked for here.
        Assert.Single(variants.Rows).Quantity = 1;
        using var printer = new JalneVik.Tests.Printing.PrintingTests.FakePrinter();
        // A second printer takes the setting, so the two jobs are captured separately.
        await settings.SetSettingAsync(JalneVik.Core.Constants.SettingsKeys.LabelPrinterName, printer.Address);
        await variants.PrintCommand.ExecuteAsync(null);

        // Equal jobs show that the variant row printed at the variant's 30, not the product's 25.
        Assert.Equal(await expected.JobAsync(), await printer.JobAsync());
    }

    [Fact]
    public async Task A_percentage_charge_type_is_saved_and_read_back()
    {
        // StartAsync still runs for its fresh database and signed-in admin. Its container is not
        // used, because the screen is made with new.
        await StartAsync();
        var screen = new ChargesViewModel();
        screen.AddCommand.Execute(null);
        var row = screen.Items.Single();
        row.Name = "Service";
        row.Mode = ChargeAmountMode.Percentage;
        // The value is typed with a decimal comma and is expected back as 12.5 with a point.
        row.ValueText = "12,5";
        await row.SaveCommand.ExecuteAsync(null);

        // The screen reads its rows when it is made.
        var reopened = new ChargesViewModel();
        // HasItems turns true once the background read has filled Items.
        for (var i = 0; i < 100 && !reopened.HasItems; i++) await Task.Delay(50);
        var stored = Assert.Single(reopened.Items);
        Assert.Equal(("Service", ChargeAmountMode.Percentage, "12.5"), (stored.Name, stored.Mode, stored.ValueText));
    }

    [Fact]
    public async Task A_retail_discount_set_from_the_list_lowers_the_sale_price_and_is_listed_as_active()
    {
        // Agreeing dialogs answer any question that saving the discount raises.
        var services = await StartAsync(withDialogs: true);
        var products = services.GetRequiredService<IProductService>();
        var tea = await products.CreateAsync(new Product { Name = "Tea", RetailPrice = 50m });
        var list = services.GetRequiredService<ProductListViewModel>();
        await list.ActivateCommand.ExecutionTask!;

        // OpenDiscountCommand fills list.Discount for the row. Its Retail part edits the retail
        // discount.
        await list.OpenDiscountCommand.ExecuteAsync(Assert.Single(list.Products));
        var retail = list.Discount!.Retail;
        retail.StartCreateCommand.Execute(null);
        retail.DiscountValue = 10m;
        await retail.SaveCommand.ExecuteAsync(null);

        // 50 less 10 percent gives 45, which shows that a value of 10 is applied as a percentage.
        Assert.Equal(45m, (await products.GetByIdAsync(tea.Id))!.EffectiveRetailPrice);

        // The active promotions list shows it; hiding it from the customer display is stored.
        list.OpenActivePromotionsCommand.Execute(null);
        // Opening the promotions view starts its load. ExecutionTask is awaited, so
        // DiscountedProducts is filled.
        await list.ActivePromotions!.LoadPromotionsCommand.ExecutionTask!;
        await list.ActivePromotions.ToggleDisplayCommand.ExecuteAsync(Assert.Single(list.ActivePromotions.DiscountedProducts));
        // The hidden flag is read from Tea's active promotion as stored.
        Assert.True((await products.GetByIdAsync(tea.Id))!.Promotions.Single(p => p.IsActive).IsHiddenFromDisplay);
    }

    [Fact]
    public async Task The_discount_dialog_shows_the_price_of_the_variant_picked()
    {
        var services = await StartAsync();
        // The product is priced 10 and the variant 18, so the dialog's price shows which of the
        // two it reflects.
        await services.SeedAsync(new ProductVariant { Product = new Product { Name = "Shirt", RetailPrice = 10m, HasVariants = true }, RetailPrice = 18m });
        var list = services.GetRequiredService<ProductListViewModel>();
        await list.ActivateCommand.ExecutionTask!;
        await list.OpenDiscountCommand.ExecuteAsync(Assert.Single(list.Products));
        var discount = list.Discount!;
        // The scopes are read in the background, and HasScopes turns true once they are in.
        for (var i = 0; i < 100 && !discount.HasScopes; i++) await Task.Delay(50);

        var raised = new List<string?>();
        discount.Retail.PropertyChanged += (_, e) => raised.Add(e.PropertyName);
        // Index 1 is the variant's scope, as the expected 18 shows.
        discount.SelectedScope = discount.Scopes[1];

        // The OriginalPrice change notification must be raised, not only the value changed, so
        // that a bound view refreshes.
        Assert.Contains(nameof(discount.Retail.OriginalPrice), raised);
        Assert.Equal(18m, discount.Retail.OriginalPrice);
    }

    [Fact]
    public async Task A_clothing_product_with_two_variants_is_found_by_size()
    {
        // Every service below is taken from one scope, so the scoped services share it.
        var services = (await StartAsync()).CreateScope().ServiceProvider;
        var catalog = services.GetRequiredService<IClothingCatalogService>();
        var group = await catalog.SaveSizeGroupAsync(new SizeGroup { Name = "Shirts", Sizes = { new ProductSize { Name = "M" }, new ProductSize { Name = "L" } } });
        var red = await catalog.SaveColorAsync(new ProductColor { Name = "Red" });
        var products = services.GetRequiredService<IProductService>();
        var shirt = await products.CreateAsync(new Product { Name = "Shirt", RetailPrice = 20m, HasVariants = true });
        // Scarf has no variants and must not match the size and colour filter.
        await products.CreateAsync(new Product { Name = "Scarf", RetailPrice = 9m });
        // Sorted by name, L comes before M, so sizes[0] is L.
        var sizes = group.Sizes.OrderBy(z => z.Name).ToList();
        // One red variant is saved for each size, two in all.
        await services.GetRequiredService<IProductVariantService>().SaveVariantsAsync(shirt.Id, sizes
            .Select(z => new ProductVariant { SizeId = z.Id, ColorId = red.Id, Quantity = 3 }).ToList());

        // Filtering by L and red must find Shirt once, even though the product has two variants.
        var page = await products.QueryProductsAsync(new ProductListQuery { SizeIds = { sizes[0].Id }, ColorId = red.Id });

        Assert.Equal("Shirt", Assert.Single(page.Items).Name);
        Assert.Equal(2, (await services.GetRequiredService<IProductVariantService>().GetByProductAsync(shirt.Id)).Count);
    }

    /// <summary>A removed size added again gets back its barcode; a later row typing that barcode is refused with the variant list's message.</summary>
    [Fact]
    public async Task A_size_added_again_keeps_its_barcode_for_itself()
    {
        var services = (await StartAsync()).CreateScope().ServiceProvider;
        var catalog = services.GetRequiredService<IClothingCatalogService>();
        var group = await catalog.SaveSizeGroupAsync(new SizeGroup { Name = "Shirts", Sizes = { new ProductSize { Name = "M" }, new ProductSize { Name = "L" } } });
        var red = await catalog.SaveColorAsync(new ProductColor { Name = "Red" });
        var shirt = await services.GetRequiredService<IProductService>().CreateAsync(new Product { Name = "Shirt", RetailPrice = 20m, HasVariants = true });
        // As above, sizes[0] is L and sizes[1] is M.
        var sizes = group.Sizes.OrderBy(z => z.Name).ToList();
        // A deleted red M variant already holds barcode 5000001.
        await services.SeedAsync(new ProductVariant { ProductId = shirt.Id, SizeId = sizes[1].Id, ColorId = red.Id, Barcode = "5000001", IsDeleted = true });
        var variants = services.GetRequiredService<IProductVariantService>();

        // M is saved again and gets back 5000001, while an L row types the same code. The save
        // must throw an ArgumentException or a type derived from it.
        await Assert.ThrowsAnyAsync<ArgumentException>(() => variants.SaveVariantsAsync(shirt.Id, new List<ProductVariant>
        {
            new() { SizeId = sizes[1].Id, ColorId = red.Id },
            new() { SizeId = sizes[0].Id, ColorId = red.Id, Barcode = "5000001" },
        }));
    }

    /// <summary>A variant row of a new clothing product offers the sizes of the category typed in.</summary>
    [Fact]
    public async Task A_new_clothing_product_offers_the_sizes_of_the_category_chosen()
    {
        await InClothingAsync(async services =>
        {
            var catalog = services.GetRequiredService<IClothingCatalogService>();
            var group = await catalog.SaveSizeGroupAsync(new SizeGroup { Name = "Shirts", Sizes = { new ProductSize { Name = "M" } } });
            var tops = await services.GetRequiredService<ICategoryService>().CreateAsync(new Category { Name = "Tops" });
            // Tops is bound to the Shirts size group, whose only size is M.
            await catalog.SetCategorySizeGroupsAsync(tops.Id, new[] { group.Id });
            var form = services.GetRequiredService<AddEditProductViewModel>();
            await LoadedAsync(form);
            // The variant row exists before the category is typed, so the row must pick up the
            // sizes when CategoryText changes.
            form.AddVariantCommand.Execute(null);

            form.CategoryText = "Tops";

            // The size choices arrive in the background after the category text is matched.
            for (var i = 0; i < 100 && form.Variants[0].SizePicks.Count == 0; i++) await Task.Delay(50);
            Assert.Equal("M", Assert.Single(Assert.Single(form.Variants).SizePicks).Options.Single().Name);
        });
    }

    /// <summary>Removing a saved variant without stock is a change of the form, so it can be saved.</summary>
    [Fact]
    public async Task A_saved_variant_without_stock_is_removed_from_the_product_form()
    {
        await InClothingAsync(async services =>
        {
            // Shirt's stock of 3 sits with the White variant. Black has none, so Black is the
            // variant that can be removed.
            var shirt = new Product { Name = "Shirt", RetailPrice = 10m, Quantity = 3, HasVariants = true, Category = new Category { Name = "Tops" } };
            await services.SeedAsync(new ProductVariant { Product = shirt, Quantity = 3, Barcode = "S1", Color = new ProductColor { Name = "White" } },
                new ProductVariant { Product = shirt, Barcode = "S2", Color = new ProductColor { Name = "Black" } });
            var list = services.GetRequiredService<ProductListViewModel>();
            await list.ActivateCommand.ExecutionTask!;
            await list.EditCommand.ExecuteAsync(Assert.Single(list.Products));
            var editor = list.Editor!;
            await LoadedAsync(editor);
            // The variants load after the form's lists, so the loop waits for both rows.
            for (var i = 0; i < 100 && editor.Variants.Count < 2; i++) await Task.Delay(50);
            // Nothing has changed yet, so Save is disabled.
            Assert.False(editor.SaveCommand.CanExecute(null));

            // Index 1 is the Black row without stock.
            editor.Variants[1].RemoveCommand.Execute(null);
            Assert.True(editor.SaveCommand.CanExecute(null));
            await editor.SaveCommand.ExecuteAsync(null);
            // Exactly one variant must remain stored for Shirt.
            Assert.Single(await services.GetRequiredService<IProductVariantService>().GetByProductAsync(shirt.Id, true));
        });
    }

    /// <summary>A duplicate variant row stops the save before the product is written; without it the product is saved once.</summary>
    [Fact]
    public async Task A_new_clothing_product_with_a_duplicate_variant_is_saved_only_once_the_duplicate_is_removed()
    {
        await InClothingAsync(async services =>
        {
            // Only one colour exists, so ColorOptions holds a single entry and both rows get it.
            await services.GetRequiredService<IClothingCatalogService>().SaveColorAsync(new ProductColor { Name = "Red" });
            var form = services.GetRequiredService<AddEditProductViewModel>();
            await LoadedAsync(form);
            form.Name = "Shirt";
            form.PurchasePrice = 5m;
            form.RetailPrice = 10m;
            form.AddVariantCommand.Execute(null);
            form.AddVariantCommand.Execute(null);
            // Both rows share the colour and have no size set, which makes them duplicates.
            foreach (var row in form.Variants) row.SelectedColor = form.ColorOptions.Single();
            var products = services.GetRequiredService<IProductService>();

            await form.SaveCommand.ExecuteAsync(null);
            // The refused save wrote no product at all.
            Assert.Empty(await products.GetAllAsync());

            form.Variants[1].RemoveCommand.Execute(null);
            // With one row left, the save goes through and stores one product with one variant.
            await form.SaveCommand.ExecuteAsync(null);
            var shirt = Assert.Single(await products.GetAllAsync());
            Assert.Single(await services.GetRequiredService<IProductVariantService>().GetByProductAsync(shirt.Id, true));
        });
    }

    [Fact]
    public async Task An_item_note_limited_to_one_section_is_saved_from_the_screen()
    {
        var services = await StartAsync();
        var pizza = await services.GetRequiredService<ICategoryService>().CreateAsync(new Category { Name = "Pizza" });
        await services.GetRequiredService<ICategoryService>().CreateAsync(new Category { Name = "Drinks" });
        // The screen reads the notes and the sections when it is made.
        var screen = services.GetRequiredService<ItemNotesViewModel>();
        // The loop waits for the sections to be read, judged by Pizza's Id resolving to its name.
        for (var i = 0; i < 100 && screen.Scope.SectionName(pizza.Id) != "Pizza"; i++) await Task.Delay(50);
        screen.AddCommand.Execute(null);
        var row = screen.Items.Single();
        row.Text = "No onions";
        row.PriceText = "0.5";
        // With all items excluded, the note applies only to the sections picked below.
        row.IncludeAllItems = false;
        row.EditScopeCommand.Execute(null);
        // The scope picker is open for this row. Pizza is toggled on, and closing the picker hands
        // the pick back to the row.
        screen.Scope.VisibleNodes.Single(n => n.Name == "Pizza").ToggleCommand.Execute(null);
        screen.Scope.CloseCommand.Execute(null);
        await row.SaveCommand.ExecuteAsync(null);

        var note = Assert.Single(await services.GetRequiredService<IItemNoteService>().GetAllAsync());
        Assert.Equal(("No onions", 0.5m), (note.Text, note.Price));
        var section = Assert.Single(note.Sections);
        // Pizza is stored as an included section. Drinks was not toggled and is absent.
        Assert.Equal((pizza.Id, false), (section.CategoryId, section.IsExcluded));
    }

    [Fact]
    public async Task An_empty_product_name_is_refused_with_the_validator_message()
    {
        var services = await StartAsync();
        var form = services.GetRequiredService<AddEditProductViewModel>();
        await LoadedAsync(form);
        form.PurchasePrice = 1m;
        form.RetailPrice = 2m;
        form.Quantity = 1m;
        form.Name = "Tea";

        // The name is set and then emptied, so the error comes from validating the change to an
        // empty name.
        form.Name = "";

        Assert.False(form.SaveCommand.CanExecute(null));
        // The error message is compared to the text key itself.
        Assert.Contains(form.GetErrors(nameof(AddEditProductViewModel.Name)), e => e.ErrorMessage == "AddEditProduct_Legacy_530");
    }

    [Fact]
    public async Task A_category_is_added_under_another_and_both_are_deleted_child_first()
    {
        var services = await StartAsync(withDialogs: true);
        var screen = services.GetRequiredService<CategoriesViewModel>();
        // AddCommand opens the form, and SaveCommand stores FormName under SelectedParent. Drinks
        // has none.
        await screen.AddCommand.ExecuteAsync(null);
        screen.FormName = "Drinks";
        await screen.SaveCommand.ExecuteAsync(null);
        await screen.AddCommand.ExecuteAsync(null);
        screen.FormName = "Juice";
        // The parent is picked from ParentOptions, which now holds the saved Drinks.
        screen.SelectedParent = screen.ParentOptions.Single(c => c.Name == "Drinks");
        await screen.SaveCommand.ExecuteAsync(null);

        var drinks = screen.Categories.Single(c => c.Name == "Drinks");
        Assert.Equal(drinks.Id, screen.Categories.Single(c => c.Name == "Juice").ParentCategoryId);

        // A parent is refused while it holds a child; the refusal shows until a delete goes through.
        await screen.DeleteCommand.ExecuteAsync(drinks);
        // LastError holds the refusal. Drinks is still listed.
        Assert.NotNull(screen.LastError);

        // A deleted category leaves the list and no longer holds its parent back.
        await screen.DeleteCommand.ExecuteAsync(screen.Categories.Single(c => c.Name == "Juice"));
        Assert.Null(screen.LastError);
        await screen.DeleteCommand.ExecuteAsync(drinks);
        // With Juice gone, Drinks can be deleted and the list is empty.
        Assert.Empty(screen.Categories);
    }

    /// <summary>The categories screen with "Men" and "Shirts" under it.</summary>
    private static async Task<CategoriesViewModel> MenAndShirtsAsync(bool withDialogs = false)
    {
        // withDialogs is passed through, so the rename test can use agreeing dialogs.
        var services = await StartAsync(withDialogs: withDialogs);
        var screen = services.GetRequiredService<CategoriesViewModel>();
        await screen.AddCommand.ExecuteAsync(null);
        screen.FormName = "Men";
        await screen.SaveCommand.ExecuteAsync(null);
        await screen.AddCommand.ExecuteAsync(null);
        screen.FormName = "Shirts";
        screen.SelectedParent = screen.ParentOptions.Single(c => c.Name == "Men");
        await screen.SaveCommand.ExecuteAsync(null);
        return screen;
    }

    [Fact]
    public async Task A_category_is_not_offered_to_move_under_its_own_subcategory()
    {
        var screen = await MenAndShirtsAsync();

        await screen.EditCommand.ExecuteAsync(screen.Categories.Single(c => c.Name == "Men"));
        // The only other category is Men's own child Shirts. With that child excluded, nothing is
        // offered as a parent.
        Assert.Empty(screen.ParentOptions);
    }

    /// <summary>A top-level "Men (Big)" sorts after "Men" and its subtree, as the service orders them.</summary>
    [Fact]
    public async Task A_category_is_listed_right_after_its_parent_before_a_root_of_a_longer_name()
    {
        var screen = await MenAndShirtsAsync();
        await screen.AddCommand.ExecuteAsync(null);
        screen.FormName = "Men (Big)";
        await screen.SaveCommand.ExecuteAsync(null);

        // PathDisplay joins parent and child with " / ". An ordinal sort of paths would place "Men
        // (Big)" before "Men / Shirts", since "(" sorts before "/", but the service keeps Men's
        // subtree together.
        Assert.Equal(new[] { "Men", "Men / Shirts", "Men (Big)" }, screen.Categories.Select(c => c.PathDisplay));
    }

    [Fact]
    public async Task A_refused_rename_leaves_the_category_as_stored_when_it_is_edited_again()
    {
        var screen = await MenAndShirtsAsync(withDialogs: true);

        // Moved to the top level under the name "Men" has: refused, and the form is closed.
        await screen.EditCommand.ExecuteAsync(screen.Categories.Single(c => c.Name == "Shirts"));
        // "men" differs from "Men" only in case. Once the parent is cleared, it clashes with the
        // top-level Men.
        screen.FormName = "men";
        screen.ClearParentCommand.Execute(null);
        await screen.SaveCommand.ExecuteAsync(null);
        Assert.NotNull(screen.LastError);
        // Closing the form drops the edited name and parent.
        screen.CloseFormCommand.Execute(null);

        // Shirts is found by its path, which shows it still stands under Men.
        await screen.EditCommand.ExecuteAsync(screen.Categories.Single(c => c.PathDisplay == "Men / Shirts"));
        Assert.Equal(("Shirts", "Men"), (screen.FormName, screen.SelectedParent?.Name));
    }

    [Fact]
    public async Task A_brand_and_a_colour_are_added()
    {
        var services = await StartAsync();
        var brands = services.GetRequiredService<BrandsViewModel>();
        // AddCommand opens Form for a new entry. SaveFormCommand stores it, and the list then
        // includes it.
        brands.AddCommand.Execute(null);
        brands.Form!.Name = "Northwind";
        await brands.SaveFormCommand.ExecuteAsync(null);
        var colors = services.GetRequiredService<ColorsViewModel>();
        colors.AddCommand.Execute(null);
        colors.Form!.Name = "Sea blue";
        await colors.SaveFormCommand.ExecuteAsync(null);

        Assert.Contains(brands.Items, b => b.Name == "Northwind");
        Assert.Contains(colors.Items, c => c.Name == "Sea blue");
    }

    [Fact]
    public async Task A_disabled_brand_is_listed_under_show_disabled_only()
    {
        var services = await StartAsync();
        await services.GetRequiredService<IClothingCatalogService>().SaveBrandAsync(new Brand { Name = "Oldwind", IsActive = false });
        var brands = services.GetRequiredService<BrandsViewModel>();
        // The brands are read before the flag is set. The assertion follows the flag with no wait.
        await brands.LoadAsync();
        brands.ShowDisabledOnly = true;

        // Other items may be present, but exactly one of them must be Oldwind.
        Assert.Single(brands.Items, b => b.Name == "Oldwind");
    }

    [Fact]
    public async Task A_size_group_is_added_with_its_sizes()
    {
        var services = await StartAsync();
        var sizes = services.GetRequiredService<SizesViewModel>();
        sizes.AddCommand.Execute(null);
        sizes.Form!.Name = "Shoes";
        // The sizes are typed as one comma-separated text and stored as 40 and 41.
        sizes.Form.NewSizesText = "40, 41";
        await sizes.SaveFormCommand.ExecuteAsync(null);

        var shoes = Assert.Single(await services.GetRequiredService<IClothingCatalogService>().GetSizeGroupsAsync(), g => g.Name == "Shoes");
        // The names are sorted before comparing, because their order is not under test.
        Assert.Equal(new[] { "40", "41" }, shoes.Sizes.Select(z => z.Name).OrderBy(n => n));
    }

    /// <summary>The size groups the program brings (their names are the text keys here): the
    /// children's sizes are ages in years, the baby sizes ranges of months.</summary>
    [Fact]
    public async Task The_brought_child_sizes_are_years_and_the_baby_sizes_months()
    {
        var catalog = (await StartAsync()).GetRequiredService<IClothingCatalogService>();
        // EnsureDefaultsAsync adds the groups the program brings. They are found below by their
        // key names.
        await catalog.EnsureDefaultsAsync();
        var groups = await catalog.GetSizeGroupsAsync();

        Assert.DoesNotContain(groups.Single(g => g.Name == "SizeGroupNumbersOneSizeSpan").Sizes, z => z.Name.Contains("Month"));
        Assert.DoesNotContain(groups.Single(g => g.Name == "SizeGroupNumbersBabyAges").Sizes, z => z.Name.Contains("Year"));
    }

    /// <summary>The sort the filter-and-sort bar adds (among the size groups the program brings):
    /// by name, then turned to descending; the bar hides an option once it is active.</summary>
    [Fact]
    public async Task The_size_groups_sort_by_name_both_ways()
    {
        var services = await StartAsync();
        var sizes = services.GetRequiredService<SizesViewModel>();
        // Only the added names are picked from Items with Where, so the groups the program brings
        // do not affect the order checked.
        var added = new[] { "Shoes", "Belts", "Hats" };
        foreach (var name in added)
        {
            sizes.AddCommand.Execute(null);
            sizes.Form!.Name = name;
            sizes.Form.NewSizesText = "1";
            await sizes.SaveFormCommand.ExecuteAsync(null);
        }
        var byName = sizes.AvailableSortOptions.Single(o => o.Key == SortOption.SortKeys.NameAlphabetical);

        sizes.AddSortCommand.Execute(byName);
        Assert.Equal(new[] { "Belts", "Hats", "Shoes" }, sizes.Items.Select(r => r.Name).Where(added.Contains));
        // The converter returns false for the sort now active, which is how the bar hides it.
        Assert.Equal(false, SortOptionVisibilityConverter.Instance.Convert(new object?[] { byName, sizes.ActiveSorts }, typeof(bool), null, CultureInfo.InvariantCulture));

        // Toggling the active sort turns it to descending, reversing the three names.
        sizes.ToggleSortCommand.Execute(sizes.ActiveSorts[0]);
        Assert.Equal(new[] { "Shoes", "Hats", "Belts" }, sizes.Items.Select(r => r.Name).Where(added.Contains));
    }

    /// <summary>The brands are read in name order; the date-created sort lists them as they were
    /// added (oldest first), and turned to descending newest first.</summary>
    [Fact]
    public async Task The_brands_sort_by_date_created_both_ways()
    {
        var services = await StartAsync();
        var brands = services.GetRequiredService<BrandsViewModel>();
        var added = new[] { "Oak", "Birch", "Maple" };
        foreach (var name in added)
        {
            brands.AddCommand.Execute(null);
            brands.Form!.Name = name;
            await brands.SaveFormCommand.ExecuteAsync(null);
        }

        brands.AddSortCommand.Execute(brands.AvailableSortOptions.Single(o => o.Key == SortOption.SortKeys.DateCreated));
        // The date order equals the order added (Oak, Birch, Maple), unlike the name order Birch,
        // Maple, Oak in which the brands are read.
        Assert.Equal(added, brands.Items.Select(r => r.Name).Where(added.Contains));

        brands.ToggleSortCommand.Execute(brands.ActiveSorts[0]);
        // Descending by date puts the newest first: Maple, Birch, Oak.
        Assert.Equal(new[] { "Maple", "Birch", "Oak" }, brands.Items.Select(r => r.Name).Where(added.Contains));
    }
}
