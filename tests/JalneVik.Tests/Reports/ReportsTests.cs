/*
 * Tests for the reporting service and the dashboard, sales report, analytics and zakat screens,
 * all built from the program's container. Most tests start from SellTeaAsync: three tea at 2 with
 * cost 1, giving revenue 6 and profit 3. They then check that these numbers hold after voids,
 * returns, undone returns, charges and time-zone shifts. The class also defines shared helpers:
 * SellTeaAsync, which ReportRulesTests uses as well; EastOfUtcAsync and InTimeZoneAsync, which run
 * a test under another TZ value and which AuditLogTests uses as well; and SlowSearch, a proxy
 * IProductService whose search answers only when the test releases it.
 */
using JalneVik.Application.DTOs;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels;
using JalneVik.Desktop.ViewModels.Analytics;
using JalneVik.Desktop.ViewModels.Analytics.Tabs;
using JalneVik.Desktop.ViewModels.Reports;
using JalneVik.Infrastructure.Data;
using JalneVik.Tests.Catalog;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection.Extensions;
using JalneVik.Tests.Printing;

namespace JalneVik.Tests.Reports;

/// <summary>The reports as the program's container builds them, after a sale made through IInvoiceService.</summary>
[Collection(DataFolderCollection.Name)]
public class ReportsTests
{
    [Fact]
    public async Task A_sale_shows_on_the_dashboard_and_in_the_sales_report()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, _) = await SellTeaAsync(root);
        var reports = sp.GetRequiredService<IReportingService>();

        // Revenue is 3 × 2 = 6 and profit 6 − 3 × 1 = 3, and tea is the only product sold, so it
        // is the single top seller.
        var dashboard = await reports.GetDashboardStatsAsync();
        Assert.Equal(6m, dashboard.TodayRevenue);
        Assert.Equal(3m, dashboard.TodayProfit);
        Assert.Equal(1, dashboard.TodayInvoiceCount);
        Assert.Equal("Tea", Assert.Single(dashboard.TopSellingProducts).Product.Name);

        var page = await reports.QuerySalesAsync(new SalesListQuery { StartDate = DateTime.Today, EndDate = DateTime.Today });
        Assert.Equal(6m, page.TotalRevenue);
        Assert.Equal(6m, Assert.Single(page.Items).TotalAmount);
        Assert.Single(await reports.GetSalesByDateRangeAsync(DateTime.Today, DateTime.Today));
    }

    [Fact]
    public async Task Sold_products_export_to_an_a4_pdf_that_names_the_sale()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, _) = await SellTeaAsync(root);
        var sold = await sp.GetRequiredService<IReportingService>().GetSoldProductsAsync(DateTime.Today, DateTime.Today);
        // A fresh Guid in the name keeps each run's PDF from colliding with another file in the
        // temp folder.
        var path = Path.Combine(Path.GetTempPath(), $"jalnevik-sold-{Guid.NewGuid():N}.pdf");

        await sp.GetRequiredService<IA4DocumentService>().ExportSoldProductsReportToPdfAsync(DateTime.Today, DateTime.Today, sold, path);

        // PdfText reads the written PDF back as text; "6.00" is the sale's revenue.
        var text = A4DocumentTests.PdfText(path);
        Assert.Contains("Tea", text);
        Assert.Contains("6.00", text);
        File.Delete(path);
    }

    [Fact]
    public async Task The_sales_report_screen_lists_the_sale_and_refuses_a_range_that_ends_before_it_starts()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, sale) = await SellTeaAsync(root);

        var screen = sp.GetRequiredService<ReportsViewModel>();
        // The screen begins its first page load when it is built; awaiting the command's
        // ExecutionTask waits for that load instead of starting another.
        await screen.LoadNextPageCommand.ExecutionTask!;
        Assert.Equal(sale.InvoiceNumber, Assert.Single(screen.Sales).InvoiceNumber);
        Assert.Equal(6m, screen.TotalRevenue);

        // A start of tomorrow against an end of today is an inverted range, so the reload must set
        // the validation key and leave the list empty.
        screen.StartDate = DateTime.Today.AddDays(1);
        await screen.ReloadCommand.ExecuteAsync(null);
        Assert.Equal("Validation_EndDateAfterStartDate", screen.ErrorMessage);
        Assert.Empty(screen.Sales);
    }

    [Fact]
    public async Task The_sales_report_screen_lists_a_voided_sale_as_cancelled_outside_the_revenue()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, sale) = await SellTeaAsync(root);
        // A voided sale stays in the list with Cancelled status but adds nothing to TotalRevenue.
        await sp.GetRequiredService<IInvoiceService>().VoidInvoiceAsync(sale.Id, sale.UserId, "wrong item");

        var screen = sp.GetRequiredService<ReportsViewModel>();
        await screen.LoadNextPageCommand.ExecutionTask!;

        Assert.Equal(InvoiceStatus.Cancelled, Assert.Single(screen.Sales).Status);
        Assert.Equal(0m, screen.TotalRevenue);
    }

    [Fact]
    public async Task The_analytics_tabs_show_the_sale_by_category_in_customer_accounts_abc_cashiers_and_sold_products()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, sale) = await SellTeaAsync(root);
        Product tea;
        // The category must be saved first so it has an Id, and then the product row is pointed at
        // it directly in the database; tea is kept for SelectProduct below.
        await using (var db = await sp.GetRequiredService<IDbContextFactory<JalneVikDbContext>>().CreateDbContextAsync())
        {
            tea = await db.Products.FirstAsync(p => p.Id == sale.Items.First().ProductId);
            var category = new Category { Name = "Drinks" };
            db.Categories.Add(category);
            await db.SaveChangesAsync();
            await db.Products.Where(p => p.Id == sale.Items.First().ProductId).ExecuteUpdateAsync(p => p.SetProperty(x => x.CategoryId, category.Id));
        }

        var screen = sp.GetRequiredService<AnalyticsViewModel>();
        await screen.LoadCommand.ExecuteAsync(null);

        var row = Assert.Single(screen.CategoryPerformance.Categories);
        Assert.Equal(("Drinks", 6m, 3m), (row.Name, row.TotalRevenue, row.TotalProfit));
        // A cash sale counts as fully collected, so ProfitCollected is the whole profit of 3.
        Assert.Equal((6m, 3m), (screen.CustomerAccounts.Sales, screen.CustomerAccounts.ProfitCollected));
        Assert.Equal("Tea", Assert.Single(screen.AbcAnalysis.TopProducts).Name);
        Assert.Equal(6m, Assert.Single(screen.CashierAnalytics.CashierRows).TotalRevenue);
        Assert.Equal(3m, Assert.Single(screen.SoldProducts.Rows).Profit);
        // Selecting the product is what loads its price history, so HasTrendData is only checked
        // after this call.
        await screen.PriceFluctuation.SelectProduct(tea);
        Assert.True(screen.PriceFluctuation.HasTrendData);
    }

    [Fact]
    public async Task The_price_fluctuation_leaves_out_a_voided_sales_price()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, sale) = await SellTeaAsync(root);
        var invoices = sp.GetRequiredService<IInvoiceService>();
        // A second tea sale at 5 is then voided; if voided lines were counted, the highest price
        // would show 5 instead of 2.
        var wrong = await invoices.CreateInvoiceAsync(new Invoice
        {
            InvoiceNumber = await invoices.GenerateInvoiceNumberAsync(), UserId = sale.UserId, PaymentType = PaymentType.Cash,
            AffectsCashDrawer = false, SubTotal = 5m, Total = 5m,
            Items = { new InvoiceItem { ProductId = sale.Items.Single().ProductId, ProductName = "Tea", Quantity = 1, UnitPrice = 5m, CostPrice = 1m, Total = 5m, ConversionFactor = 1m } }
        });
        await invoices.VoidInvoiceAsync(wrong.Id, sale.UserId, "wrong price");
        var screen = sp.GetRequiredService<AnalyticsViewModel>();
        await screen.LoadCommand.ExecuteAsync(null);

        await screen.PriceFluctuation.SelectProduct((await sp.GetRequiredService<IProductService>().GetByIdAsync(sale.Items.Single().ProductId!.Value))!);

        Assert.StartsWith("2.00", screen.PriceFluctuation.HighestPrice);
    }

    [Fact]
    public Task The_price_fluctuation_labels_a_sale_by_its_local_day() => EastOfUtcAsync(async () =>
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        var tea = new Product { Name = "Tea", RetailPrice = 2m, PurchasePrice = 1m };
        // A minute after local midnight, the day before in UTC.
        await sp.SeedAsync(new Invoice
        {
            InvoiceNumber = "INV-EARLY", UserId = admin.Id, PaymentType = PaymentType.Cash, Status = InvoiceStatus.Completed, Total = 2m, SubTotal = 2m,
            Date = DateTime.Today.AddMinutes(1).ToUniversalTime(),
            Items = { new InvoiceItem { Product = tea, ProductName = "Tea", Quantity = 1, UnitPrice = 2m, CostPrice = 1m, Total = 2m, ConversionFactor = 1m } },
        });
        var screen = sp.GetRequiredService<AnalyticsViewModel>();
        await screen.LoadCommand.ExecuteAsync(null);

        await screen.PriceFluctuation.SelectProduct(tea);

        Assert.Equal(DateTime.Today.ToString("dd MMM"), Assert.Single(screen.PriceFluctuation.XAxesPriceHistory.Single().Labels!));
    });

    [Fact]
    public async Task The_price_fluctuation_search_erased_while_it_runs_shows_no_results()
    {
        // The TaskCompletionSource lets the test decide when the search answers, after the text
        // has already been erased.
        var searchDone = new TaskCompletionSource<List<Product>>();
        var tab = new PriceFluctuationViewModel();
        tab.Initialize(SlowSearch.Create(searchDone.Task), null!);

        // The search starts for "te", then the text is cleared while it is still pending; when the
        // stale result arrives, the tab must drop it. The 200 ms delay leaves time for that result
        // to be handled.
        tab.SearchText = "te";
        tab.SearchText = "";
        searchDone.SetResult([new Product { Name = "Tea" }]);
        await Task.Delay(200);

        Assert.Empty(tab.SearchResults);
        Assert.False(tab.HasResults);
        Assert.False(tab.IsSearching);
    }

    /// <summary>An IProductService whose SearchAsync answers only when the given task does.</summary>
    public class SlowSearch : System.Reflection.DispatchProxy
    {
        /// <summary>
        /// Set by Create right after the proxy is built, so it is never read while still null.
        /// </summary>
        private Task<List<Product>> _answer = null!;

        public static IProductService Create(Task<List<Product>> answer)
        {
            // The proxy comes back typed as the interface, so the cast goes through object to
            // reach the SlowSearch instance and store the task.
            var proxy = Create<IProductService, SlowSearch>();
            ((SlowSearch)(object)proxy)._answer = answer;
            return proxy;
        }

        /// <summary>
        /// SearchAsync returns the same task whatever its arguments, GetByBarcodeAsync answers at
        /// once with null, and any other member throws, so an unexpected call fails the test.
        /// </summary>
        protected override object? Invoke(System.Reflection.MethodInfo? method, object?[]? args) => method!.Name switch
        {
            nameof(IProductService.SearchAsync) => _answer,
            nameof(IProductService.GetByBarcodeAsync) => Task.FromResult<Product?>(null),
            _ => throw new NotSupportedException(method.Name),
        };
    }

    [Fact]
    public async Task The_suppliers_tab_keeps_its_search_when_the_range_is_shown_again()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, _) = await root.LoggedInAsync();
        await sp.SeedAsync(new Supplier { Name = "Mill" }, new Supplier { Name = "Dairy farm" });
        var screen = sp.GetRequiredService<AnalyticsViewModel>();
        await screen.LoadCommand.ExecuteAsync(null);
        // The search text is lower case while the name is "Mill", so the supplier filter must
        // ignore case.
        screen.SupplierAnalytics.SupplierSearchText = "mill";

        // Loading again shows the range anew; the filter typed before must still hold afterwards,
        // leaving only Mill.
        await screen.LoadCommand.ExecuteAsync(null);

        Assert.Equal("Mill", Assert.Single(screen.SupplierAnalytics.SupplierRows).Name);
    }

    [Fact]
    public async Task The_dashboard_screen_shows_the_days_sale_and_its_top_product()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, _) = await SellTeaAsync(root);

        var screen = sp.GetRequiredService<DashboardViewModel>();
        // The screen loads on its own, so this polls up to 100 × 50 ms, about five seconds, for
        // loading to end.
        for (var i = 0; i < 100 && screen.IsLoading; i++) await Task.Delay(50);

        // The screen's values are formatted strings, so revenue is checked only by its leading
        // "6.00".
        Assert.Equal("1", screen.TodayInvoiceCount);
        Assert.StartsWith("6.00", screen.TodayRevenue);
        Assert.Equal("Tea", Assert.Single(screen.TopProducts).Name);
        Assert.True(screen.HasHourlyData);
    }

    [Fact]
    public async Task An_unpaid_credit_invoice_of_45_days_ages_into_the_31_to_60_band_as_its_debtors_oldest()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        await sp.SeedAsync(new Invoice
        {
            InvoiceNumber = "INV-OLD", Customer = new Customer { Name = "Amina", TotalDebt = 100m }, UserId = admin.Id, PaymentType = PaymentType.Debt,
            Status = InvoiceStatus.Completed, Total = 100m, SubTotal = 100m, Date = DateTime.UtcNow.AddDays(-45),
        });

        // The range starts 60 days back, so the invoice from 45 days ago lies inside it.
        var report = await sp.GetRequiredService<IReportingService>().GetCustomerAccountsAsync(DateTime.Today.AddDays(-60), DateTime.Today);

        // Ageing holds every band, including empty ones, so the band with money is picked out;
        // index 1 is the 31–60 day band, and 45 days falls there.
        Assert.Equal(100m, Assert.Single(report.Ageing, a => a.Amount > 0).Amount);
        Assert.Equal(1, Assert.Single(report.Ageing, a => a.Amount > 0).Bucket);
        var debtor = Assert.Single(report.TopDebtors);
        Assert.Equal(("Amina", 45), (debtor.Name, debtor.OldestDays));
    }

    [Fact]
    public async Task A_return_shows_in_the_dashboards_hourly_returns()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, sale) = await SellTeaAsync(root);
        var invoices = sp.GetRequiredService<IInvoiceService>();
        var line = (await invoices.GetByIdAsync(sale.Id))!.Items.Single().Id;
        // Returning one tea at 2 should put 2 into the hourly returns.
        Assert.True((await invoices.ReturnItemAsync(line, 1, true, "damaged", null)).Success);

        var dashboard = await sp.GetRequiredService<IReportingService>().GetDashboardStatsAsync();

        Assert.Equal(2m, dashboard.TodayHourlySales.Sum(h => h.ReturnSales));
    }

    [Fact]
    public async Task A_cash_return_paid_from_the_open_shift_shows_once_in_the_dashboards_hourly_returns()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, sale) = await SellTeaAsync(root);
        var shift = await sp.OpenShiftAsync(100m, sale.UserId);
        await using (var db = await sp.GetRequiredService<IDbContextFactory<JalneVikDbContext>>().CreateDbContextAsync())
            await db.Invoices.Where(i => i.Id == sale.Id).ExecuteUpdateAsync(i => i.SetProperty(x => x.AffectsCashDrawer, true));
        Assert.True((await sp.GetRequiredService<IInvoiceService>().ReturnItemAsync(sale.Items.Single().Id, 1, true, "damaged", shift.Id)).Success);

        var dashboard = await sp.GetRequiredService<IReportingService>().GetDashboardStatsAsync();

        Assert.Equal(2m, dashboard.TodayHourlySales.Sum(h => h.ReturnSales));
    }

    [Fact]
    public async Task An_undone_return_no_longer_counts_on_the_dashboard_or_in_analytics()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, sale) = await SellTeaAsync(root);
        var invoices = sp.GetRequiredService<IInvoiceService>();
        Assert.True((await invoices.ReturnItemAsync(sale.Items.Single().Id, 1, true, "damaged", null)).Success);
        // Undoing the only return must bring profit back to 3 and hourly returns to 0, on the
        // dashboard and in analytics alike.
        await invoices.UndoReturnAsync((await invoices.GetInvoiceReturnsAsync(sale.Id)).Returns.Single().Id, null);
        var reports = sp.GetRequiredService<IReportingService>();

        var dashboard = await reports.GetDashboardStatsAsync();
        Assert.Equal(3m, dashboard.TodayProfit);
        Assert.Equal(0m, dashboard.TodayHourlySales.Sum(h => h.ReturnSales));
        Assert.Equal(3m, (await reports.GetAnalyticsDataAsync(DateTime.Today, DateTime.Today)).TotalProfit);
    }

    [Fact]
    public async Task A_return_nets_into_its_products_sold_row_and_its_category()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, sale) = await SellTeaAsync(root);
        Assert.True((await sp.GetRequiredService<IInvoiceService>().ReturnItemAsync(sale.Items.Single().Id, 1, true, "back", null)).Success);

        var data = await sp.GetRequiredService<IReportingService>().GetAnalyticsDataAsync(DateTime.Today, DateTime.Today);

        var tea = Assert.Single(await sp.GetRequiredService<IReportingService>().GetSoldProductsAsync(DateTime.Today, DateTime.Today));
        // One of three tea returned leaves quantity 2 and revenue 4, and the product row's profit
        // must equal the analytics total.
        Assert.Equal((2m, 4m, data.TotalProfit), (tea.Quantity, tea.Revenue, tea.Profit));
        Assert.Equal(4m, Assert.Single(data.CategoryPerformance).TotalRevenue);
    }

    [Fact]
    public async Task A_charge_counts_only_its_kept_part_as_profit_on_the_dashboard_and_in_analytics()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, sale) = await SellTeaAsync(root);
        var invoices = sp.GetRequiredService<IInvoiceService>();
        // This sale adds a tea profit of 2 − 1 = 1 and a charge of 5 of which only 1 is kept, so
        // today's profit is 3 + 1 + 1 = 5, not 3 + 1 + 5.
        await invoices.CreateInvoiceAsync(new Invoice
        {
            InvoiceNumber = await invoices.GenerateInvoiceNumberAsync(), UserId = sale.UserId, PaymentType = PaymentType.Cash,
            AffectsCashDrawer = false, SubTotal = 2m, Total = 7m, ExtraChargeAmount = 5m, ExtraChargeProfit = 1m,
            Items = { new InvoiceItem { ProductId = sale.Items.Single().ProductId, ProductName = "Tea", Quantity = 1, UnitPrice = 2m, CostPrice = 1m, Total = 2m, ConversionFactor = 1m } }
        });
        var reports = sp.GetRequiredService<IReportingService>();

        Assert.Equal(5m, (await reports.GetDashboardStatsAsync()).TodayProfit);
        Assert.Equal(5m, (await reports.GetAnalyticsDataAsync(DateTime.Today, DateTime.Today)).TotalProfit);
    }

    /// <summary>Runs a test with the process in a time zone three hours east of UTC, then restores the zone.</summary>
    internal static Task EastOfUtcAsync(Func<Task> test) => InTimeZoneAsync("Etc/GMT-3", test);

    /// <summary>Runs a test with the process in the given time zone, then restores the zone.</summary>
    internal static async Task InTimeZoneAsync(string zone, Func<Task> test)
    {
        // The old TZ value may be null; setting the variable back to null removes it again.
        var tz = Environment.GetEnvironmentVariable("TZ");
        Environment.SetEnvironmentVariable("TZ", zone);
        // Clearing the cache makes TimeZoneInfo.Local be worked out again from the new TZ instead
        // of keeping the old zone.
        TimeZoneInfo.ClearCachedData();
        try
        {
            await test();
        }
        finally
        {
            // The finally block restores the zone even when the test throws, so later tests run in
            // the original zone.
            Environment.SetEnvironmentVariable("TZ", tz);
            TimeZoneInfo.ClearCachedData();
        }
    }

    [Fact]
    public Task The_dashboards_hourly_sales_fall_in_the_local_hour_of_the_sale() => EastOfUtcAsync(async () =>
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, _) = await SellTeaAsync(root);

        var dashboard = await sp.GetRequiredService<IReportingService>().GetDashboardStatsAsync();

        // Under UTC+3, the only hourly point must carry the local hour of now, not the UTC hour.
        Assert.Equal(DateTime.Now.Hour, Assert.Single(dashboard.TodayHourlySales).Hour);
    });

    [Fact]
    public async Task The_zakat_screen_reads_stock_at_retail_price_receivables_and_pending_purchases_and_exports_the_result()
    {
        var path = Path.Combine(Path.GetTempPath(), $"jalnevik-zakat-{Guid.NewGuid():N}.pdf");
        await using var root = await ApplicationContainer.CreateAsync(services =>
        {
            // The agreeing dialogs receive the PDF path, and the print step writes the report
            // there, as the PdfText read below checks.
            services.AddSingleton<IDialogService>(new AgreeingDialogs(path));
            // TryAdd registers the translation service only when none is registered already.
            services.TryAddSingleton<IErrorTranslationService, ErrorTranslationService>();
        });
        var (sp, sale) = await SellTeaAsync(root);
        // A receivable of 150 and a pending purchase of 40 join the remaining tea stock.
        await sp.SeedAsync(new Customer { Name = "Amina", TotalDebt = 150m },
            new PurchaseOrder { Supplier = new Supplier { Name = "Mill" }, UserId = sale.UserId, OrderNumber = "PO-1", Total = 40m, Status = PurchaseOrderStatus.Pending });

        var screen = sp.GetRequiredService<ZakatViewModel>();
        await screen.LoadDataCommand.ExecutionTask!;
        // Tea started at 10 and 3 were sold, so 7 × retail 2 = 14.
        Assert.Equal((14m, 150m, 40m), (screen.CalculatedInventoryValue, screen.TotalGoodDebt, screen.CalculatedPayables));
        screen.NisabAmount = 100m;
        while (screen.NextStepCommand.CanExecute(null)) screen.NextStepCommand.Execute(null);
        // The base is 14 + 150 − 40 = 124, above a nisab of 100, and 2.5% of 124 is 3.1.
        Assert.Equal((124m, 3.1m, false), (screen.ZakatBase, screen.ZakatDue, screen.IsBelowNisab));

        await screen.PrintReportCommand.ExecuteAsync(null);
        var text = A4DocumentTests.PdfText(path);
        Assert.Contains("124.00", text);
        Assert.Contains("3.10", text);
        File.Delete(path);
    }

    [Fact]
    public async Task The_zakat_screen_counts_the_cash_held_in_the_open_shift()
    {
        await using var root = await ApplicationContainer.CreateAsync(services =>
        {
            services.AddSingleton<IDialogService>(new AgreeingDialogs(Path.GetTempFileName()));
            services.TryAddSingleton<IErrorTranslationService, ErrorTranslationService>();
        });
        var (sp, admin) = await root.LoggedInAsync();
        // The shift opens with 100, and a manual 25 comes in, so the drawer holds 125.
        var shift = await sp.OpenShiftAsync(100m, admin.Id);
        await sp.GetRequiredService<ICashDrawerService>().RecordTransactionAsync(shift.Id, 25m, CashDrawerTransactionType.ManualIn, "Float");

        var screen = sp.GetRequiredService<ZakatViewModel>();
        await screen.LoadDataCommand.ExecutionTask!;

        Assert.Equal(125m, screen.CashInDrawers);
    }

    [Fact]
    public async Task The_sales_query_finds_a_sale_by_part_of_its_customers_name_and_filters_by_payment()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, sale) = await SellTeaAsync(root);
        await using (var db = await sp.GetRequiredService<IDbContextFactory<JalneVikDbContext>>().CreateDbContextAsync())
        {
            var customer = new Customer { Name = "Amina" };
            db.Customers.Add(customer);
            await db.SaveChangesAsync();
            await db.Invoices.Where(i => i.Id == sale.Id).ExecuteUpdateAsync(i => i.SetProperty(x => x.CustomerId, customer.Id));
        }
        var reports = sp.GetRequiredService<IReportingService>();
        var today = new SalesListQuery { StartDate = DateTime.Today, EndDate = DateTime.Today };

        // "mIn" is mixed case and lies inside "Amina", so the search must match part of the name
        // and ignore case.
        today.Search = "mIn";
        Assert.Equal(sale.Id, Assert.Single((await reports.QuerySalesAsync(today)).Items).InvoiceId);
        // The sale was cash, so a "credit" payment filter must exclude it.
        today.PaymentType = "credit";
        Assert.Empty((await reports.QuerySalesAsync(today)).Items);
    }

    [Fact]
    public async Task The_sales_query_sorts_by_customer_then_by_total()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        var (amina, omar) = (new Customer { Name = "Amina" }, new Customer { Name = "Omar" });
        Invoice Sale(string number, Customer customer, decimal total) => new()
        {
            InvoiceNumber = number, Customer = customer, UserId = admin.Id, PaymentType = PaymentType.Cash, Status = InvoiceStatus.Completed,
            Total = total, SubTotal = total, Date = DateTime.UtcNow,
        };
        // Sorting by customer and then by total, both ascending, gives Amina 5 (S-3), Amina 10
        // (S-1), then Omar 1 (S-2).
        await sp.SeedAsync(Sale("S-1", amina, 10m), Sale("S-2", omar, 1m), Sale("S-3", amina, 5m));

        var page = await sp.GetRequiredService<IReportingService>().QuerySalesAsync(new SalesListQuery
        {
            StartDate = DateTime.Today, EndDate = DateTime.Today,
            Sorts = { new ListSort { Key = SalesSortKeys.Customer }, new ListSort { Key = SalesSortKeys.Total } },
        });

        Assert.Equal(new[] { "S-3", "S-1", "S-2" }, page.Items.Select(i => i.InvoiceNumber));
    }

    [Fact]
    public async Task A_customers_sale_today_is_in_the_customer_trend_ending_today()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        var amina = new Customer { Name = "Amina" };
        await sp.SeedAsync(new Invoice
        {
            InvoiceNumber = "S-1", Customer = amina, UserId = admin.Id, PaymentType = PaymentType.Cash, Status = InvoiceStatus.Completed,
            Total = 7m, SubTotal = 7m, Date = DateTime.UtcNow,
        });

        // A range of today to today must still include a sale made now.
        var trend = await sp.GetRequiredService<IReportingService>().GetCustomerBehaviorAsync(amina.Id, DateTime.Today, DateTime.Today);

        Assert.Equal(7m, Assert.Single(trend).Sales);
    }

    /// <summary>In a scope of the container, logs the admin in and sells 3 tea at 2 (cost 1) for cash.</summary>
    internal static async Task<(IServiceProvider Sp, Invoice Sale)> SellTeaAsync(ServiceProvider root)
    {
        // The product is seeded with 10 in stock, and the sale is kept off the cash drawer; tests
        // that need the drawer change this afterwards.
        var (sp, admin) = await root.LoggedInAsync();
        var product = new Product { Name = "Tea", RetailPrice = 2m, PurchasePrice = 1m, Quantity = 10 };
        await sp.SeedAsync(product);
        var invoices = sp.GetRequiredService<IInvoiceService>();
        return (sp, await invoices.CreateInvoiceAsync(new Invoice
        {
            InvoiceNumber = await invoices.GenerateInvoiceNumberAsync(), UserId = admin.Id, PaymentType = PaymentType.Cash,
            AffectsCashDrawer = false, SubTotal = 6m, Total = 6m,
            Items = { new InvoiceItem { ProductId = product.Id, ProductName = "Tea", Quantity = 3, UnitPrice = 2m, CostPrice = 1m, Total = 6m, ConversionFactor = 1m } }
        }));
    }
}
