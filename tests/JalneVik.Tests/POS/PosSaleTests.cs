/*
 * Drives the sale screen's PosViewModel end to end. It covers scanning and searching, cash, card
 * and on-account payment, discounts, loyalty, parked sales, charges, variants, sold-out tiles,
 * weight from sacks and stock checks at checkout. Results are read back through the services or a
 * DbContext. OpenShopAsync builds the shop every test starts from. InRestaurantAsync and
 * InClothingShopAsync switch the stored business profile, attach it to BusinessFeatures.Instance
 * and set the supermarket back in finally. Parts of the screen read the static App.Services, so
 * tests call App.BuildServices after seeding and reload the screen where it caches data.
 */
using JalneVik.Desktop;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels;
using JalneVik.Desktop.ViewModels.POS;

namespace JalneVik.Tests.POS;

/// <summary>
/// The sale screen as the container builds it, on a fresh data folder with a cashier, two
/// products and an open shift.
/// </summary>
[Collection(DataFolderCollection.Name)]
public class PosSaleTests
{
    /// <summary>
    /// Bundles what a test needs: the container, the loaded sale screen, the signed-in admin used
    /// as cashier, and the open shift.
    /// </summary>
    internal sealed record Shop(IServiceProvider Services, PosViewModel Pos, User Cashier, CashDrawerSession Shift);

    /// <summary>
    /// The replace callback lets a test swap registrations, such as the dialog service, before the
    /// container is built.
    /// </summary>
    internal static async Task<Shop> OpenShopAsync(Action<IServiceCollection>? replace = null)
    {
        var services = await ApplicationContainer.CreateAsync(replace);
        var cashier = await services.SignInAdminAsync();

        var products = services.GetRequiredService<IProductService>();
        // Tea, code 1001 at 5, and Sugar, code 1002 at 3, each with 10 in stock.
        await products.CreateAsync(new Product { Name = "Tea", RetailPrice = 5m, Quantity = 10, Barcodes = { new ProductBarcode { Barcode = "1001", IsDefault = true } } });
        await products.CreateAsync(new Product { Name = "Sugar", RetailPrice = 3m, Quantity = 10, Barcodes = { new ProductBarcode { Barcode = "1002", IsDefault = true } } });

        // Opening float of 100, so a cash sale of 13 leaves an expected balance of 113.
        var shift = await services.OpenShiftAsync(100m, cashier.Id);

        var pos = services.GetRequiredService<PosViewModel>();
        // The screen loads its data once here; tests that add buttons or charges later load it
        // again.
        await pos.LoadScreenDataAsync();
        return new Shop(services, pos, cashier, shift);
    }

    /// <summary>
    /// Runs a test on the shop as a restaurant (the profile stored as the first run does), with a floor
    /// "Hall" of the given tables, the sale screen loaded afresh; the shop is a supermarket again after.
    /// </summary>
    internal static async Task InRestaurantAsync(int tables, Func<Shop, Task> test)
    {
        var shop = await OpenShopAsync();
        var profile = shop.Services.GetRequiredService<IBusinessProfileService>();
        await profile.SetAsync(BusinessType.Restaurant);
        // Attach ties the static feature switches to this container's profile service.
        BusinessFeatures.Instance.Attach(profile);
        try
        {
            var floors = shop.Services.GetRequiredService<IFloorService>();
            // With tables at 0, no floor is made.
            if (tables > 0) await floors.AddTablesAsync((await floors.SaveFloorAsync(new Floor { Name = "Hall" })).Id, 1, tables);
            // The sale screen takes the station service from App.Services (static) when it loads:
            // built first on this data folder, so no container of an earlier test is left there.
            App.BuildServices();
            await shop.Pos.LoadScreenDataAsync();
            await test(shop);
        }
        finally
        {
            // The supermarket profile is set back even when the test throws.
            await profile.SetAsync(BusinessType.Supermarket);
        }
    }

    /// <summary>
    /// Puts the text in the input and runs the same command as a scan. Later tests also send names
    /// and unknown codes through it.
    /// </summary>
    internal static async Task ScanAsync(PosViewModel pos, string barcode)
    {
        pos.BarcodeInput = barcode;
        await pos.HandleBarcodeInputCommand.ExecuteAsync(null);
    }

    [Fact]
    public async Task A_cash_sale_found_by_barcode_and_by_name_is_saved_moves_stock_and_the_drawer()
    {
        var shop = await OpenShopAsync();
        var pos = shop.Pos;

        await ScanAsync(pos, "1001");
        // Two Tea at 5 make a line of 10.
        pos.InvoiceItems.Single().Quantity = 2;
        pos.BarcodeInput = "Sugar";
        // Typing a name starts a background search, so the loop waits until SearchResultsQuery
        // reports that query.
        for (var i = 0; i < 50 && pos.SearchResultsQuery != "Sugar"; i++) await Task.Delay(50);
        pos.SelectedSearchResult = pos.SearchResults.Single();
        // Selecting a result adds the line asynchronously, so the loop waits for the second line.
        for (var i = 0; i < 50 && pos.InvoiceItems.Count < 2; i++) await Task.Delay(50);

        // 2 × 5 + 3 = 13.
        Assert.Equal(13m, pos.Total);
        await pos.PayCashCommand.ExecuteAsync(null);

        var invoice = Assert.Single(await shop.Services.GetRequiredService<IInvoiceService>().GetTodayInvoicesAsync());
        Assert.Equal(13m, invoice.Total);
        Assert.Empty(pos.InvoiceItems);
        var products = shop.Services.GetRequiredService<IProductService>();
        // Stock falls from 10 to 8 for Tea and from 10 to 9 for Sugar.
        Assert.Equal(8m, (await products.GetByBarcodeAsync("1001"))!.Quantity);
        Assert.Equal(9m, (await products.GetByBarcodeAsync("1002"))!.Quantity);
        var summary = await shop.Services.GetRequiredService<ICashDrawerService>().GetSessionSummaryAsync(shop.Shift.Id);
        // 100 float + 13 cash = 113.
        Assert.Equal(113m, summary!.ExpectedBalance);
    }

    /// <summary>A code typed in Arabic-Indic digits is read as the same Western digits: ١٠٠٢ finds Sugar (1002), ٤٥٦٧٨٩ finds Rice (456789).</summary>
    [Fact]
    public async Task A_barcode_typed_in_arabic_digits_finds_its_product()
    {
        var shop = await OpenShopAsync();
        // Rice gets a six-digit code, so the test covers a longer code than the shop's four-digit
        // ones.
        await shop.Services.GetRequiredService<IProductService>().CreateAsync(new Product { Name = "Rice", RetailPrice = 4m, Quantity = 10, Barcodes = { new ProductBarcode { Barcode = "456789", IsDefault = true } } });

        await ScanAsync(shop.Pos, "١٠٠٢");
        await ScanAsync(shop.Pos, "٤٥٦٧٨٩");

        Assert.Equal(new[] { "Sugar", "Rice" }, shop.Pos.InvoiceItems.Select(i => i.ProductName));
    }

    /// <summary>Runs the body in a clothing shop that sells a Shirt variant (barcode 7001, 5 in stock, bought at 6), then sets the profile back.</summary>
    private static async Task InClothingShopAsync(Func<Shop, ProductVariant, Task> body)
    {
        var shop = await OpenShopAsync();
        var profile = shop.Services.GetRequiredService<IBusinessProfileService>();
        await profile.SetAsync(BusinessType.Clothing);
        BusinessFeatures.Instance.Attach(profile);
        try
        {
            // The variant and its product are seeded together: 5 in stock, cost 6, its own code
            // 7001.
            var large = new ProductVariant { Product = new Product { Name = "Shirt", RetailPrice = 10m, HasVariants = true }, Quantity = 5, PurchasePrice = 6m, Barcode = "7001" };
            await shop.Services.SeedAsync(large);
            await body(shop, large);
        }
        finally
        {
            await profile.SetAsync(BusinessType.Supermarket);
        }
    }

    /// <summary>In a clothing shop a variant's own barcode, or the variant picked after a search by name, puts that variant on the invoice.</summary>
    [Fact]
    public async Task A_variant_scanned_by_its_barcode_or_picked_after_a_name_search_is_sold_as_that_variant()
    {
        await InClothingShopAsync(async (shop, large) =>
        {
            // The sale screen reads variants through App.Services, built here on this data folder.
            App.BuildServices();

            // The scan adds one unit of the variant. The name search then finds the Shirt product,
            // whose single variant is picked from the picker.
            await ScanAsync(shop.Pos, "7001");
            shop.Pos.BarcodeInput = "Shirt";
            for (var i = 0; i < 50 && shop.Pos.SearchResultsQuery != "Shirt"; i++) await Task.Delay(50);
            shop.Pos.SelectedSearchResult = shop.Pos.SearchResults.Single();
            for (var i = 0; i < 50 && !shop.Pos.IsVariantPickerOpen; i++) await Task.Delay(50);
            await shop.Pos.AddVariantCardCommand.ExecuteAsync(Assert.Single(shop.Pos.VariantCards));
            await shop.Pos.PayCashCommand.ExecuteAsync(null);

            var invoice = Assert.Single(await shop.Services.GetRequiredService<IInvoiceService>().GetTodayInvoicesAsync());
            var items = (await shop.Services.GetRequiredService<IInvoiceService>().GetByIdAsync(invoice.Id))!.Items;
            Assert.All(items, i => Assert.Equal(large.Id, i.ProductVariantId));
            // Both units sold are the same variant, 2 in all, whether they share one line or not.
            Assert.Equal(2m, items.Sum(i => i.Quantity));
        });
    }

    /// <summary>In a clothing shop the quick button of a product sold in variants opens the variant picker, and the picked variant is sold.</summary>
    [Fact]
    public async Task A_quick_button_of_a_variant_product_opens_the_variant_picker()
    {
        await InClothingShopAsync(async (shop, large) =>
        {
            // A quick button tied to the variant product. The services are rebuilt and the screen
            // reloaded so the button shows in QuickButtons.
            await shop.Services.GetRequiredService<IQuickButtonService>().CreateAsync(new QuickButton { Name = "Shirt", Label = "Shirt", ProductId = large.ProductId });
            App.BuildServices();
            await shop.Pos.LoadScreenDataAsync();

            await shop.Pos.TapButtonCommand.ExecuteAsync(shop.Pos.QuickButtons.OfType<PosButtonItem>().Single(b => b.ButtonVm.Name == "Shirt").ButtonVm);
            Assert.True(shop.Pos.IsVariantPickerOpen);
            // The tap opens the picker and adds nothing until a variant card is chosen.
            Assert.Empty(shop.Pos.InvoiceItems);
            await shop.Pos.AddVariantCardCommand.ExecuteAsync(Assert.Single(shop.Pos.VariantCards));
            await shop.Pos.PayCashCommand.ExecuteAsync(null);

            var invoice = Assert.Single(await shop.Services.GetRequiredService<IInvoiceService>().GetTodayInvoicesAsync());
            Assert.Equal(large.Id, Assert.Single((await shop.Services.GetRequiredService<IInvoiceService>().GetByIdAsync(invoice.Id))!.Items).ProductVariantId);
        });
    }

    /// <summary>The retail or wholesale price chosen on such a button's menu also goes through the variant picker.</summary>
    [Fact]
    public async Task A_price_chosen_on_a_variant_products_quick_button_sells_the_picked_variant()
    {
        await InClothingShopAsync(async (shop, large) =>
        {
            await shop.Services.GetRequiredService<IQuickButtonService>().CreateAsync(new QuickButton { Name = "Shirt", Label = "Shirt", ProductId = large.ProductId });
            App.BuildServices();
            await shop.Pos.LoadScreenDataAsync();

            // The long-press retail price goes through the same picker as a plain tap.
            await shop.Pos.TapLongPressRetailCommand.ExecuteAsync(shop.Pos.QuickButtons.OfType<PosButtonItem>().Single(b => b.ButtonVm.Name == "Shirt").ButtonVm);
            Assert.True(shop.Pos.IsVariantPickerOpen);
            await shop.Pos.AddVariantCardCommand.ExecuteAsync(Assert.Single(shop.Pos.VariantCards));
            Assert.Equal(large.Id, Assert.Single(shop.Pos.InvoiceItems).ProductVariantId);
        });
    }

    /// <summary>In a clothing shop a promotion on one variant sells that variant at the promotional price.</summary>
    [Fact]
    public async Task A_variants_promotion_gives_its_line_the_promotional_price()
    {
        await InClothingShopAsync(async (shop, large) =>
        {
            // A promotion on this variant only, started a minute ago so it is active now.
            await shop.Services.GetRequiredService<IProductService>().AddPromotionAsync(new Promotion { ProductId = large.ProductId, ProductVariantId = large.Id, DiscountValue = 20m, StartDate = DateTime.UtcNow.AddMinutes(-1), IsActive = true });
            App.BuildServices();

            await ScanAsync(shop.Pos, "7001");
            await shop.Pos.PayCashCommand.ExecuteAsync(null);

            var invoice = Assert.Single(await shop.Services.GetRequiredService<IInvoiceService>().GetTodayInvoicesAsync());
            // The retail price of 10 less 20 percent gives the asserted 8.
            Assert.Equal(8m, Assert.Single((await shop.Services.GetRequiredService<IInvoiceService>().GetByIdAsync(invoice.Id))!.Items).UnitPrice);
        });
    }

    /// <summary>In a clothing shop a variant with its own purchase price is sold at that cost, not the product's.</summary>
    [Fact]
    public async Task A_variant_is_sold_at_its_own_purchase_price()
    {
        await InClothingShopAsync(async (shop, large) =>
        {
            App.BuildServices();

            await ScanAsync(shop.Pos, "7001");
            await shop.Pos.PayCashCommand.ExecuteAsync(null);

            var invoice = Assert.Single(await shop.Services.GetRequiredService<IInvoiceService>().GetTodayInvoicesAsync());
            // The line's cost is the variant's 6, the only purchase price seeded.
            Assert.Equal(6m, Assert.Single((await shop.Services.GetRequiredService<IInvoiceService>().GetByIdAsync(invoice.Id))!.Items).CostPrice);
        });
    }

    [Fact]
    public async Task A_sale_on_account_raises_the_customers_debt()
    {
        var shop = await OpenShopAsync();
        var customers = shop.Services.GetRequiredService<ICustomerService>();
        var customer = await customers.CreateAsync(new Customer { Name = "Amal" });

        // The customer is chosen before the scan, so the on-account payment charges that customer
        // 5.
        await shop.Pos.SelectCustomerFromSearchCommand.ExecuteAsync(customer);
        await ScanAsync(shop.Pos, "1001");
        await shop.Pos.PayOnAccountCommand.ExecuteAsync(null);

        Assert.Equal(5m, (await customers.GetByIdAsync(customer.Id))!.TotalDebt);
    }

    [Fact]
    public async Task A_loyalty_amount_given_when_the_customer_is_chosen_first_comes_off_the_sale_and_above_it_is_saved_as_what_came_off()
    {
        var shop = await OpenShopAsync();
        // A loyalty amount of 8, above the 5 sale.
        await shop.Services.GetRequiredService<ILoyaltyService>().SaveSettingsAsync(new LoyaltySettings { IsEnabled = true, DiscountAmount = 8m });
        var customer = await shop.Services.GetRequiredService<ICustomerService>().CreateAsync(new Customer { Name = "Amal" });

        await shop.Pos.SelectCustomerFromSearchCommand.ExecuteAsync(customer);
        await ScanAsync(shop.Pos, "1001");
        await shop.Pos.PayCashCommand.ExecuteAsync(null);

        var invoice = Assert.Single(await shop.Services.GetRequiredService<IInvoiceService>().GetTodayInvoicesAsync());
        // Only 5 can come off a 5 sale, so the total is 0 and the invoice records 5.
        Assert.Equal((0m, 5m), (invoice.Total, invoice.LoyaltyDiscount));
        // The redemption history also records the 5 that came off, not the 8 offered.
        Assert.Equal(5m, Assert.Single(await shop.Services.GetRequiredService<ILoyaltyService>().GetRedemptionHistoryAsync(customer.Id)).DiscountApplied);
    }

    [Fact]
    public async Task A_percentage_discount_is_saved_as_the_money_it_takes_off()
    {
        var shop = await OpenShopAsync();
        await ScanAsync(shop.Pos, "1001");
        // Four Tea at 5 make 20; ten percent is 2, leaving 18.
        shop.Pos.InvoiceItems.Single().Quantity = 4;
        shop.Pos.DiscountPercentageText = "10";
        await shop.Pos.PayCashCommand.ExecuteAsync(null);

        var invoice = Assert.Single(await shop.Services.GetRequiredService<IInvoiceService>().GetTodayInvoicesAsync());
        Assert.Equal(18m, invoice.Total);
        Assert.Equal(2m, invoice.DiscountAmount);
    }

    [Fact]
    public async Task A_card_sale_is_saved_as_card_and_the_next_cash_sale_as_cash()
    {
        var shop = await OpenShopAsync();
        await ScanAsync(shop.Pos, "1001");
        await shop.Pos.PayCardCommand.ExecuteAsync(null);
        await ScanAsync(shop.Pos, "1002");
        await shop.Pos.PayCashCommand.ExecuteAsync(null);

        // Ordering by Id puts the card sale first, as it was saved first.
        var invoices = (await shop.Services.GetRequiredService<IInvoiceService>().GetTodayInvoicesAsync()).OrderBy(i => i.Id).ToList();
        Assert.Equal(new[] { PaymentMethod.Card, PaymentMethod.Cash }, invoices.Select(i => i.PaymentMethod));
    }

    [Fact]
    public async Task A_card_sale_leaves_the_shifts_expected_cash_as_it_was()
    {
        var shop = await OpenShopAsync();
        await ScanAsync(shop.Pos, "1001");
        await shop.Pos.PayCardCommand.ExecuteAsync(null);

        var summary = await shop.Services.GetRequiredService<ICashDrawerService>().GetSessionSummaryAsync(shop.Shift.Id);
        // A card sale adds nothing to cash sales, so the expected balance stays at the 100 float.
        Assert.Equal((0m, 100m), (summary.CashSales, summary.ExpectedBalance));
    }

    [Fact]
    public async Task A_parked_sale_is_listed_and_resumed()
    {
        var shop = await OpenShopAsync();
        var pos = shop.Pos;
        await ScanAsync(pos, "1002");

        // Parking empties the cart and adds the sale to the suspended list.
        await pos.SuspendInvoiceCommand.ExecuteAsync(null);
        Assert.Empty(pos.InvoiceItems);
        var parked = Assert.Single(pos.SuspendedInvoiceSummaries);

        // Restoring puts Sugar back in the cart and removes the sale from the list.
        await pos.RestoreSuspendedInvoiceCommand.ExecuteAsync(parked.Invoice);
        Assert.Equal("Sugar", Assert.Single(pos.InvoiceItems).ProductName);
        Assert.Empty(pos.SuspendedInvoiceSummaries);
    }

    [Fact]
    public async Task The_open_cart_waits_while_another_screen_is_shown()
    {
        // Uses the full shell so the test goes through navigation rather than a single screen.
        var services = await ApplicationContainer.BuildAppAsync();
        JalneVik.Core.Constants.DatabaseWorkspace.SetActiveForNextStart(BusinessType.Supermarket);
        await services.SignInAdminAsync();
        await services.GetRequiredService<IProductService>().CreateAsync(new Product { Name = "Tea", RetailPrice = 5m, Quantity = 10, Barcodes = { new ProductBarcode { Barcode = "1001", IsDefault = true } } });
        var shell = services.GetRequiredService<MainWindowViewModel>();
        await shell.StartAsync();
        var login = Assert.IsType<LoginViewModel>(shell.CurrentView);
        login.Password = ApplicationContainer.AdminPassword;
        await login.LoginCommand.ExecuteAsync(null);
        // Login completes in the background, so the loop waits for IsLoggedIn.
        for (var i = 0; i < 100 && !shell.IsLoggedIn; i++) await Task.Delay(50);

        shell.NavigateTo("POS");
        await ScanAsync(Assert.IsType<PosViewModel>(shell.CurrentView), "1001");
        // Leaving for Products and coming back must not clear the cart.
        shell.NavigateTo("Products");
        shell.NavigateTo("POS");
        Assert.Equal("Tea", Assert.Single(Assert.IsType<PosViewModel>(shell.CurrentView).InvoiceItems).ProductName);
    }

    [Fact]
    public async Task A_parked_sale_with_a_discount_is_listed_at_the_amount_due()
    {
        var shop = await OpenShopAsync();
        await ScanAsync(shop.Pos, "1001");
        shop.Pos.InvoiceItems.Single().Quantity = 4;
        shop.Pos.DiscountPercentageText = "10";

        await shop.Pos.SuspendInvoiceCommand.ExecuteAsync(null);
        // The listed total is the amount due: 4 × 5 = 20 less ten percent = 18.
        Assert.Equal(18m, Assert.Single(shop.Pos.SuspendedInvoiceSummaries).Total);
    }

    [Fact]
    public async Task A_parked_sale_taken_by_another_till_leaves_the_list_when_resumed()
    {
        var shop = await OpenShopAsync();
        await ScanAsync(shop.Pos, "1002");
        await shop.Pos.SuspendInvoiceCommand.ExecuteAsync(null);
        var parked = Assert.Single(shop.Pos.SuspendedInvoiceSummaries).Invoice;
        // Another till (the host, a terminal) resumes and pays it first.
        await shop.Services.GetRequiredService<IInvoiceService>().DeleteSuspendedInvoiceAsync(parked.Id);

        // The parked sale was already deleted, so restoring it adds nothing and drops it from the
        // list.
        await shop.Pos.RestoreSuspendedInvoiceCommand.ExecuteAsync(parked);
        Assert.Empty(shop.Pos.InvoiceItems);
        Assert.Empty(shop.Pos.SuspendedInvoiceSummaries);
    }

    [Fact]
    public async Task A_parked_sale_keeps_its_charge_when_resumed_and_clearing_the_cart_takes_it_off()
    {
        // The dialog service is replaced with Catalog.AgreeingDialogs for the clear-cart step at
        // the end.
        var shop = await OpenShopAsync(s => s.AddSingleton<IDialogService, Catalog.AgreeingDialogs>());
        // A ten percent charge type, which the screen reads through App.Services.
        await shop.Services.GetRequiredService<IChargeTypeService>().CreateAsync(new ChargeType { Name = "Service", Mode = ChargeAmountMode.Percentage, Value = 10m });
        // The sale screen reads the charge types through App.Services, built here on this data folder.
        App.BuildServices();
        await shop.Pos.LoadScreenDataAsync();
        await ScanAsync(shop.Pos, "1001");
        shop.Pos.SelectedChargeChoice = Assert.Single(shop.Pos.ChargeChoices);
        shop.Pos.AddSelectedChargeCommand.Execute(null);
        // Tea at 5 plus ten percent service makes 5.5.
        Assert.Equal(5.5m, shop.Pos.Total);

        await shop.Pos.SuspendInvoiceCommand.ExecuteAsync(null);
        await shop.Pos.RestoreSuspendedInvoiceCommand.ExecuteAsync(Assert.Single(shop.Pos.SuspendedInvoiceSummaries).Invoice);

        Assert.Equal("Service", Assert.Single(shop.Pos.AppliedCharges).Type.Name);
        // The charge comes back with the restored sale, so the total is 5.5 again.
        Assert.Equal(5.5m, shop.Pos.Total);

        await shop.Pos.ClearCartCommand.ExecuteAsync(null);
        // Clearing the cart removes the charge as well as the lines.
        Assert.Empty(shop.Pos.AppliedCharges);
        Assert.Equal(0m, shop.Pos.Total);
    }

    [Fact]
    public async Task A_parked_sales_loyalty_discount_is_paid_as_loyalty_when_resumed()
    {
        var shop = await OpenShopAsync();
        // A loyalty amount of 2 on a sale of 5, chosen before the sale is parked.
        await shop.Services.GetRequiredService<ILoyaltyService>().SaveSettingsAsync(new LoyaltySettings { IsEnabled = true, DiscountAmount = 2m });
        var customer = await shop.Services.GetRequiredService<ICustomerService>().CreateAsync(new Customer { Name = "Amal" });
        await shop.Pos.SelectCustomerFromSearchCommand.ExecuteAsync(customer);
        await ScanAsync(shop.Pos, "1001");

        await shop.Pos.SuspendInvoiceCommand.ExecuteAsync(null);
        await shop.Pos.RestoreSuspendedInvoiceCommand.ExecuteAsync(Assert.Single(shop.Pos.SuspendedInvoiceSummaries).Invoice);
        await shop.Pos.PayCashCommand.ExecuteAsync(null);

        var invoice = Assert.Single(await shop.Services.GetRequiredService<IInvoiceService>().GetTodayInvoicesAsync());
        // After restoring, the 2 is saved as a loyalty discount and not as a plain discount.
        Assert.Equal(2m, invoice.LoyaltyDiscount);
        Assert.Equal(0m, invoice.DiscountAmount);
    }

    [Fact]
    public async Task A_resumed_parked_sale_is_saved_with_the_base_unit_of_its_lines()
    {
        var shop = await OpenShopAsync();
        await shop.Services.GetRequiredService<IProductService>().CreateAsync(new Product { Name = "Water", RetailPrice = 1m, Quantity = 10, BaseUnitName = "Bottle", Barcodes = { new ProductBarcode { Barcode = "1003", IsDefault = true } } });
        await ScanAsync(shop.Pos, "1003");
        await shop.Pos.SuspendInvoiceCommand.ExecuteAsync(null);
        await shop.Pos.RestoreSuspendedInvoiceCommand.ExecuteAsync(Assert.Single(shop.Pos.SuspendedInvoiceSummaries).Invoice);
        await shop.Pos.PayCashCommand.ExecuteAsync(null);

        var invoices = shop.Services.GetRequiredService<IInvoiceService>();
        var invoice = Assert.Single(await invoices.GetTodayInvoicesAsync());
        // The line's base unit name survives parking and restoring and is saved on the invoice
        // item.
        Assert.Equal("Bottle", Assert.Single((await invoices.GetByIdAsync(invoice.Id))!.Items).BaseUnitName);
    }

    [Fact]
    public async Task The_not_found_message_goes_when_the_next_search_finds_products()
    {
        var shop = await OpenShopAsync();
        // No product has code 9999, so a not-found message is set.
        await ScanAsync(shop.Pos, "9999");
        Assert.NotEmpty(shop.Pos.StatusMessage);

        shop.Pos.BarcodeInput = "Sugar";
        for (var i = 0; i < 50 && shop.Pos.SearchResultsQuery != "Sugar"; i++) await Task.Delay(50);

        Assert.Single(shop.Pos.SearchResults);
        // A search that finds Sugar clears the earlier message.
        Assert.Empty(shop.Pos.StatusMessage);
    }

    /// <summary>A category tile filters the grid to its products' buttons and adds no line; a second tap shows every button.</summary>
    [Fact]
    public async Task A_category_tile_shows_its_products_and_a_second_tap_every_button()
    {
        var shop = await OpenShopAsync();
        var drinks = await shop.Services.GetRequiredService<ICategoryService>().CreateAsync(new Category { Name = "Drinks" });
        var juice = await shop.Services.GetRequiredService<IProductService>().CreateAsync(new Product { Name = "Juice", RetailPrice = 4m, Quantity = 10, CategoryId = drinks.Id });
        var buttons = shop.Services.GetRequiredService<IQuickButtonService>();
        await buttons.CreateAsync(new QuickButton { Name = "Juice", Label = "Juice", ProductId = juice.Id });
        await buttons.CreateAsync(new QuickButton { Name = "Bread", Label = "Bread", RetailPrice = 2m });
        // A category tile for Drinks, added after the products and buttons it filters.
        await buttons.CreateCategoryButtonAsync(drinks.Id, "Drinks", null);
        await shop.Pos.LoadScreenDataAsync();
        // Reads the tiles again on every call, since tapping a category rebuilds QuickButtons.
        var tiles = () => shop.Pos.QuickButtons.OfType<PosButtonItem>().Select(b => b.ButtonVm).ToList();

        await shop.Pos.TapButtonCommand.ExecuteAsync(tiles().Single(b => b.Name == "Drinks"));
        Assert.Empty(shop.Pos.InvoiceItems);
        // After the Drinks tap only its own tile and the Juice button show, and no line is added.
        Assert.Equal(new[] { "Drinks", "Juice" }, tiles().Select(b => b.Name));
        await shop.Pos.TapButtonCommand.ExecuteAsync(tiles().Single(b => b.Name == "Juice"));
        await shop.Pos.TapButtonCommand.ExecuteAsync(tiles().Single(b => b.Name == "Drinks"));
        // A second Drinks tap shows every button again, Bread included.
        Assert.Equal(new[] { "Drinks", "Juice", "Bread" }, tiles().Select(b => b.Name));
        await shop.Pos.PayCashCommand.ExecuteAsync(null);

        // Only Juice was added, so the sale totals 4.
        Assert.Equal(4m, Assert.Single(await shop.Services.GetRequiredService<IInvoiceService>().GetTodayInvoicesAsync()).Total);
    }

    /// <summary>In a restaurant the tile of a product sold out today is refused at the tap, so the next tile still adds its product.</summary>
    [Fact]
    public Task A_sold_out_tile_is_refused_and_the_next_tile_adds_its_product() =>
        InRestaurantAsync(0, async shop =>
        {
            var products = shop.Services.GetRequiredService<IProductService>();
            var buttons = shop.Services.GetRequiredService<IQuickButtonService>();
            // Each product gets a quick button named after it.
            foreach (var product in await products.GetAllAsync())
                await buttons.CreateAsync(new QuickButton { Name = product.Name, Label = product.Name, ProductId = product.Id });
            await products.SetSoldOutTodayAsync((await products.GetByBarcodeAsync("1001"))!.Id, true);
            // The screen reloads so the tiles and the sold-out mark are current.
            await shop.Pos.LoadScreenDataAsync();
            var tile = (string name) => shop.Pos.QuickButtons.OfType<PosButtonItem>().Single(b => b.ButtonVm.Name == name).ButtonVm;

            await shop.Pos.TapButtonCommand.ExecuteAsync(tile("Tea"));
            // The sold-out tile is refused, so nothing is staged for Sugar's tap to run into.
            Assert.False(shop.Pos.HasStagedItem);
            await shop.Pos.TapButtonCommand.ExecuteAsync(tile("Sugar"));

            Assert.Equal("Sugar", Assert.Single(shop.Pos.InvoiceItems).ProductName);
        });

    /// <summary>In a restaurant a product sold out today picked from the search results is refused there, so the next scan adds its product.</summary>
    [Fact]
    public Task A_sold_out_search_pick_is_refused_and_the_next_scan_adds_its_product() =>
        InRestaurantAsync(0, async shop =>
        {
            var products = shop.Services.GetRequiredService<IProductService>();
            await products.SetSoldOutTodayAsync((await products.GetByBarcodeAsync("1001"))!.Id, true);
            shop.Pos.BarcodeInput = "Tea";
            for (var i = 0; i < 50 && shop.Pos.SearchResultsQuery != "Tea"; i++) await Task.Delay(50);

            shop.Pos.SelectedSearchResult = shop.Pos.SearchResults.Single();
            // Picking the sold-out Tea stages nothing.
            Assert.False(shop.Pos.HasStagedItem);
            await ScanAsync(shop.Pos, "1002");

            Assert.Equal("Sugar", Assert.Single(shop.Pos.InvoiceItems).ProductName);
        });

    /// <summary>Yes to the manual-entry question after an unknown code adds the product of that name; an unknown name adds nothing.</summary>
    [Fact]
    public async Task Yes_after_an_unknown_code_adds_the_product_of_that_name()
    {
        var shop = await OpenShopAsync(s => s.AddSingleton<IDialogService, Catalog.AgreeingDialogs>());
        // "tea" matches no code; the agreeing dialog confirms manual entry, and Tea is added at 5
        // by name.
        await ScanAsync(shop.Pos, "tea");
        // "xyz" matches neither code nor name, so nothing is added and a message stays.
        await ScanAsync(shop.Pos, "xyz");

        Assert.Equal(5m, Assert.Single(shop.Pos.InvoiceItems).Total);
        Assert.NotEmpty(shop.Pos.StatusMessage);
    }

    /// <summary>In kilograms, 1.5 sold of an opened 25 kg sack takes 1500 g out of it, as a void puts 1500 g back.</summary>
    [Fact]
    public async Task Loose_weight_sold_from_a_sack_leaves_the_opened_sack_in_grams()
    {
        var shop = await OpenShopAsync();
        // Weight display is set to kilograms through the settings service before the product is
        // made.
        await shop.Services.GetRequiredService<ISettingsService>().SetSettingAsync("Weight_Unit_Display", "Weight_Unit_Kg");
        var rice = await shop.Services.GetRequiredService<IProductService>().CreateAsync(new Product { Name = "Rice", RetailPrice = 2m, Quantity = 4,
            IsSoldByWeight = true, IsBreakableBulk = true, WeightInGrams = 25000m, Barcodes = { new ProductBarcode { Barcode = "2001", IsDefault = true } } });

        // Four sealed 25 kg sacks of rice at 2 a kilogram; AddItemCommand adds the staged scan to
        // the cart.
        await ScanAsync(shop.Pos, "2001");
        await shop.Pos.AddItemCommand.ExecuteAsync(null);
        // 1.5 kg is 1500 g.
        shop.Pos.InvoiceItems.Single().Quantity = 1.5m;
        await shop.Pos.PayCashCommand.ExecuteAsync(null);

        await using var db = await shop.Services.GetRequiredService<Microsoft.EntityFrameworkCore.IDbContextFactory<JalneVik.Infrastructure.Data.JalneVikDbContext>>().CreateDbContextAsync();
        // One sack is opened for the sale: 25000 − 1500 = 23500 g left, and the sealed count goes
        // from 4 to 3.
        Assert.Equal(23500m, db.OpenedProductItems.Single(o => o.ProductId == rice.Id).RemainingWeight);
        Assert.Equal(3m, db.Products.Single(p => p.Id == rice.Id).Quantity);
    }

    /// <summary>In kilograms, a sack staged at the till sells whole at its price from the sealed count, or loose at the price per kilogram from an opened sack,
    /// a kilogram costing its share of the sack (50 for 25 kg: 2).</summary>
    [Fact]
    public async Task A_sack_sells_whole_at_its_price_and_loose_weight_at_the_price_per_kilogram()
    {
        var shop = await OpenShopAsync();
        var general = shop.Services.GetRequiredService<JalneVik.Desktop.ViewModels.Settings.GeneralSettingsViewModel>();
        await general.LoadAsync();
        // Kilogram display is saved through the settings screen.
        general.IsWeightInKilograms = true;
        await general.SaveCommand.ExecuteAsync(null);
        // Flour sells at 75 a sack and 0.0035 a gram, costs 50 a sack, 4 sealed.
        var flour = await shop.Services.GetRequiredService<IProductService>().CreateAsync(new Product { Name = "Flour", RetailPrice = 75m, PurchasePrice = 50m, PricePerGram = 0.0035m, Quantity = 4,
            IsSoldByWeight = true, IsBreakableBulk = true, WeightInGrams = 25000m, Barcodes = { new ProductBarcode { Barcode = "2001", IsDefault = true } } });

        await ScanAsync(shop.Pos, "2001");
        // Staging by box sells a whole sack at 75.
        shop.Pos.IsStagedByBox = true;
        await shop.Pos.AddItemCommand.ExecuteAsync(null);
        await ScanAsync(shop.Pos, "2001");
        // 1.5 kg loose is 1500 g × 0.0035 = 5.25.
        shop.Pos.StagedQuantityText = "1.5";
        await shop.Pos.AddItemCommand.ExecuteAsync(null);
        Assert.Equal(new[] { 75m, 5.25m }, shop.Pos.InvoiceItems.Select(i => i.Total));
        await shop.Pos.PayCashCommand.ExecuteAsync(null);

        await using var db = await shop.Services.GetRequiredService<Microsoft.EntityFrameworkCore.IDbContextFactory<JalneVik.Infrastructure.Data.JalneVikDbContext>>().CreateDbContextAsync();
        Assert.Equal(23500m, db.OpenedProductItems.Single(o => o.ProductId == flour.Id).RemainingWeight);
        // One sack sold whole and one opened for the loose 1.5 kg leave 4 − 2 = 2 sealed, with
        // 23500 g in the opened sack.
        Assert.Equal(2m, db.Products.Single(p => p.Id == flour.Id).Quantity);
        // The whole sack costs 50; the loose line's cost is per kilogram, 50 ÷ 25 kg = 2.
        Assert.Equal(new[] { 50m, 2m }, db.InvoiceItems.OrderBy(i => i.Id).Select(i => i.CostPrice).ToArray());
    }

    /// <summary>In kilograms, loose weight of a sack is checked against the sealed sacks and the opened one: with oversell refused,
    /// 2 kg is added from 1 sealed 25 kg sack and 23.5 kg opened, 60 kg is not.</summary>
    [Fact]
    public async Task Loose_weight_of_a_sack_is_checked_against_the_sealed_and_opened_weight()
    {
        var shop = await OpenShopAsync();
        var general = shop.Services.GetRequiredService<JalneVik.Desktop.ViewModels.Settings.GeneralSettingsViewModel>();
        await general.LoadAsync();
        general.IsWeightInKilograms = true;
        await general.SaveCommand.ExecuteAsync(null);
        // Two sealed 25 kg sacks of flour.
        await shop.Services.GetRequiredService<IProductService>().CreateAsync(new Product { Name = "Flour", RetailPrice = 75m, PricePerGram = 0.0035m, Quantity = 2,
            IsSoldByWeight = true, IsBreakableBulk = true, WeightInGrams = 25000m, Barcodes = { new ProductBarcode { Barcode = "2001", IsDefault = true } } });
        await ScanAsync(shop.Pos, "2001");
        shop.Pos.StagedQuantityText = "1.5";
        await shop.Pos.AddItemCommand.ExecuteAsync(null);
        // Selling 1.5 kg opens one sack, leaving 1 sealed sack and 23.5 kg opened: 48.5 kg in all.
        await shop.Pos.PayCashCommand.ExecuteAsync(null);
        await shop.Services.GetRequiredService<ISettingsService>().SetSettingAsync("AllowOversellWithWarning", true);

        // 2 kg fits in 48.5 kg and is added; 60 kg does not, so it is not added.
        foreach (var kilograms in new[] { "2", "60" })
        {
            await ScanAsync(shop.Pos, "2001");
            shop.Pos.StagedQuantityText = kilograms;
            await shop.Pos.AddItemCommand.ExecuteAsync(null);
        }

        Assert.Equal(2m, Assert.Single(shop.Pos.InvoiceItems).Quantity);
        // With negative stock refused, the checkout checks the same weight.
        await shop.Services.GetRequiredService<ISettingsService>().SetSettingAsync("AllowNegativeStock", false);
        // The checkout check also passes for 2 kg, so the sale is saved and the cart emptied.
        await shop.Pos.PayCashCommand.ExecuteAsync(null);
        Assert.Empty(shop.Pos.InvoiceItems);
    }

    /// <summary>With negative stock refused, a product's lines are checked together: a pack of 6 and 5 pieces are 11 of 10.</summary>
    [Fact]
    public async Task A_products_lines_are_checked_together_against_its_stock()
    {
        var shop = await OpenShopAsync();
        // Water has 10 pieces and a pack unit of 6 with its own code 2006.
        await shop.Services.GetRequiredService<IProductService>().CreateAsync(new Product { Name = "Water", RetailPrice = 1m, Quantity = 10,
            Barcodes = { new ProductBarcode { Barcode = "2001", IsDefault = true } },
            Units = { new ProductUnit { UnitName = "Pack", ConversionFactor = 6, RetailPrice = 5m, IsRetailActive = true, Barcode = "2006" } } });
        await shop.Services.GetRequiredService<ISettingsService>().SetSettingAsync("AllowNegativeStock", false);
        await ScanAsync(shop.Pos, "2006");
        await ScanAsync(shop.Pos, "2001");
        // The piece line is the one without a unit, set to 5: 6 + 5 = 11 of 10.
        shop.Pos.InvoiceItems.Single(i => i.ProductUnitId == null).Quantity = 5;

        await shop.Pos.PayCashCommand.ExecuteAsync(null);

        // The checkout is refused, so both lines stay in the cart.
        Assert.Equal(2, shop.Pos.InvoiceItems.Count);
    }

    /// <summary>With negative stock refused, a variant's line is checked against that variant's stock, not its product's.</summary>
    [Fact]
    public async Task A_variant_out_of_stock_is_refused_at_checkout_though_its_product_has_stock()
    {
        await InClothingShopAsync(async (shop, large) =>
        {
            // Polo has 3 in stock in all, but its variant 7102 has none.
            await shop.Services.SeedAsync(new Product { Name = "Polo", RetailPrice = 20m, HasVariants = true, Quantity = 3,
                Variants = { new ProductVariant { Quantity = 3, Barcode = "7101" }, new ProductVariant { Quantity = 0, Barcode = "7102" } } });
            await shop.Services.GetRequiredService<ISettingsService>().SetSettingAsync("AllowNegativeStock", false);
            App.BuildServices();

            await ScanAsync(shop.Pos, "7102");
            await shop.Pos.PayCashCommand.ExecuteAsync(null);

            // The variant's line stays in the cart because checkout was refused.
            Assert.Single(shop.Pos.InvoiceItems);
        });
    }

    /// <summary>With weights in grams (no unit saved), a void gives the opened sack back the grams the sale took.</summary>
    [Fact]
    public async Task A_voided_loose_weight_sale_gives_the_sack_back_the_grams_it_took()
    {
        var shop = await OpenShopAsync();
        // No weight unit is saved, so quantities are grams: 500 g at 0.002 a gram is 1.
        var rice = await shop.Services.GetRequiredService<IProductService>().CreateAsync(new Product { Name = "Rice", RetailPrice = 0.002m, Quantity = 4,
            IsSoldByWeight = true, IsBreakableBulk = true, WeightInGrams = 25000m, Barcodes = { new ProductBarcode { Barcode = "2001", IsDefault = true } } });
        await ScanAsync(shop.Pos, "2001");
        await shop.Pos.AddItemCommand.ExecuteAsync(null);
        shop.Pos.InvoiceItems.Single().Quantity = 500m;
        await shop.Pos.PayCashCommand.ExecuteAsync(null);
        var invoices = shop.Services.GetRequiredService<IInvoiceService>();

        // The void names the cashier, a reason and the shift it is taken in.
        await invoices.VoidInvoiceAsync(Assert.Single(await invoices.GetTodayInvoicesAsync()).Id, shop.Cashier.Id, "wrong item", shop.Shift.Id);

        await using var db = await shop.Services.GetRequiredService<Microsoft.EntityFrameworkCore.IDbContextFactory<JalneVik.Infrastructure.Data.JalneVikDbContext>>().CreateDbContextAsync();
        // The opened sack goes back from 24500 to its full 25000 g.
        Assert.Equal(25000m, db.OpenedProductItems.Single(o => o.ProductId == rice.Id).RemainingWeight);
    }

    [Fact]
    public async Task An_empty_cart_is_refused()
    {
        var shop = await OpenShopAsync();

        // Paying with an empty cart must save no invoice.
        await shop.Pos.PayCashCommand.ExecuteAsync(null);

        Assert.Empty(await shop.Services.GetRequiredService<IInvoiceService>().GetTodayInvoicesAsync());
    }
}
