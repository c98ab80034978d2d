/*
 * Tests for the report rules that change where profit lands: the credit-profit mode (sale day or
 * payment day), the return-profit mode (at cost, or the whole amount before an update date), the
 * ABC classes, and how variant and sold-product lines are named. Each test builds data through the
 * services or SeedAsync, sometimes rewrites dates straight in the database, then reads
 * IReportingService results. Where a mode is compared, the report is read once with the default
 * settings, then again after SetSettingAsync changes the mode, so one data set shows both rules.
 */
using JalneVik.Application.Helpers;
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

namespace JalneVik.Tests.Reports;

/// <summary>The rules of the analytics report: the credit-profit rule (CreditProfit, GetPeriodRowsAsync), the return-profit rule (ReturnProfit) and the ABC classes.</summary>
[Collection(DataFolderCollection.Name)]
public class ReportRulesTests
{
    [Fact]
    public async Task A_credit_sales_profit_moves_to_the_day_of_its_payment_when_counted_when_collected()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        // day1 is four days ago and day3 two days later; both reports query day1..day3, so both
        // days fall inside the range.
        var day1 = DateTime.Today.AddDays(-4);
        var day3 = day1.AddDays(2);
        var customer = new Customer { Name = "Amina", TotalDebt = 100m };
        var invoice = new Invoice
        {
            InvoiceNumber = "INV-CREDIT", Customer = customer, UserId = admin.Id, PaymentType = PaymentType.Debt, Status = InvoiceStatus.Completed,
            Total = 100m, SubTotal = 100m, Date = day1.AddHours(10).ToUniversalTime(),
            Items = { new InvoiceItem { ProductName = "Radio", Quantity = 1, UnitPrice = 100m, CostPrice = 60m, Total = 100m, ConversionFactor = 1m } },
        };
        await sp.SeedAsync(invoice);
        // The payment is tied to this invoice, and then every DebtPayment row (only this one
        // exists) is moved to day3 at 10:00 local, stored as UTC, so the payment day differs from
        // the sale day.
        await sp.GetRequiredService<IDebtService>().RecordPaymentAsync(customer.Id, 100m, "paid", admin.Id, invoiceIds: new[] { invoice.Id });
        await using (var db = await sp.GetRequiredService<IDbContextFactory<JalneVikDbContext>>().CreateDbContextAsync())
            await db.DebtPayments.ExecuteUpdateAsync(p => p.SetProperty(x => x.PaymentDate, day3.AddHours(10).ToUniversalTime()));
        var reports = sp.GetRequiredService<IReportingService>();

        // No mode is set yet, so profit counts at the sale: 100 − 60 = 40 on day1, with no point
        // for day3.
        var atSale = (await reports.GetAnalyticsDataAsync(day1, day3)).SalesTrend;
        // After switching to WhenCollected, the same 40 moves to day3, the payment day, and day1
        // keeps a point with 0 profit.
        await sp.GetRequiredService<ISettingsService>().SetSettingAsync(CreditProfit.ModeKey, CreditProfit.WhenCollected);
        var whenCollected = (await reports.GetAnalyticsDataAsync(day1, day3)).SalesTrend;

        Assert.Equal(40m, atSale.Single(p => p.Date == day1).Profit);
        Assert.DoesNotContain(atSale, p => p.Date == day3);
        Assert.Equal(0m, whenCollected.Single(p => p.Date == day1).Profit);
        Assert.Equal(40m, whenCollected.Single(p => p.Date == day3).Profit);
    }

    [Fact]
    public async Task Customer_accounts_count_the_paid_share_of_an_on_account_sales_profit_as_collected()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        var customer = await sp.GetRequiredService<ICustomerService>().CreateAsync(new Customer { Name = "Amina" });
        var invoices = sp.GetRequiredService<IInvoiceService>();
        // The sale is made on account for 100 at cost 70, a profit of 30.
        await invoices.ProcessInvoiceAsync(new Invoice
        {
            InvoiceNumber = await invoices.GenerateInvoiceNumberAsync(), UserId = admin.Id, PaymentType = PaymentType.Debt,
            CustomerId = customer.Id, AffectsCashDrawer = false, SubTotal = 100m, Total = 100m,
            Items = { new InvoiceItem { ProductName = "Radio", Quantity = 1, UnitPrice = 100m, CostPrice = 70m, Total = 100m } }
        });
        // Paying 40 of 100 collects 40% of the profit: 0.4 × 30 = 12 collected, leaving 30 − 12 =
        // 18 owed.
        await sp.GetRequiredService<IDebtService>().RecordPaymentAsync(customer.Id, 40m, "part", admin.Id);

        var report = await sp.GetRequiredService<IReportingService>().GetCustomerAccountsAsync(DateTime.Today, DateTime.Today);

        Assert.Equal((30m, 12m, 18m), (report.ProfitMade, report.ProfitCollected, report.ProfitOwed));
    }

    [Fact]
    public async Task A_return_takes_its_profit_effect_on_its_day_and_its_whole_amount_before_the_return_rules_update_date()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        // SellTeaAsync sells 3 tea at 2 with cost 1, a profit of 3.
        var (s, sale) = await ReportsTests.SellTeaAsync(root);
        var yesterday = DateTime.Today.AddDays(-1);
        // Every invoice row (only the sale exists) moves to yesterday at 10:00, so the sale and
        // today's return land on different days.
        await using (var db = await s.GetRequiredService<IDbContextFactory<JalneVikDbContext>>().CreateDbContextAsync())
            await db.Invoices.ExecuteUpdateAsync(i => i.SetProperty(x => x.Date, yesterday.AddHours(10).ToUniversalTime()));
        // One tea (2, cost 1) back into stock today.
        Assert.True((await s.GetRequiredService<IInvoiceService>().ReturnItemAsync(sale.Items.Single().Id, 1, true, "back", null)).Success);
        var reports = s.GetRequiredService<IReportingService>();

        // In the default at-cost mode, the returned tea takes back only its profit, 2 − 1 = 1, and
        // only on today: the trend is 3 then −1, the total 2.
        var atCost = await reports.GetAnalyticsDataAsync(yesterday, DateTime.Today);
        await s.GetRequiredService<ISettingsService>().SetSettingAsync(ReturnProfit.ModeKey, ReturnProfit.FromUpdate);
        // The update date is an hour ahead, so the return comes before it; in FromUpdate mode it
        // takes its whole amount, 2, off today: −2, and the total is 3 − 2 = 1.
        await s.GetRequiredService<ISettingsService>().SetSettingAsync(ReturnProfit.UpdateDateKey, DateTime.UtcNow.AddHours(1).ToString("O"));
        var fromUpdate = await reports.GetAnalyticsDataAsync(yesterday, DateTime.Today);

        Assert.Equal(new[] { 3m, -1m }, atCost.SalesTrend.Select(p => p.Profit));
        Assert.Equal((2m, -2m, 1m), (atCost.TotalProfit, fromUpdate.SalesTrend.Last().Profit, fromUpdate.TotalProfit));
    }

    [Fact]
    public async Task A_product_sold_after_80_percent_of_the_profit_is_class_B()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        // Radio earns 100 − 20 = 80 and Cable 30 − 10 = 20, 100 in all; Radio alone reaches 80%
        // and is A, and Cable starts after that mark and is B.
        var big = new Product { Name = "Radio", RetailPrice = 100m, PurchasePrice = 20m };
        var small = new Product { Name = "Cable", RetailPrice = 30m, PurchasePrice = 10m };
        await sp.SeedAsync(new Invoice
        {
            InvoiceNumber = "INV-ABC", UserId = admin.Id, PaymentType = PaymentType.Cash, Status = InvoiceStatus.Completed, Total = 130m, SubTotal = 130m, Date = DateTime.UtcNow,
            Items =
            {
                new InvoiceItem { Product = big, ProductName = "Radio", Quantity = 1, UnitPrice = 100m, CostPrice = 20m, Total = 100m, ConversionFactor = 1m },
                new InvoiceItem { Product = small, ProductName = "Cable", Quantity = 1, UnitPrice = 30m, CostPrice = 10m, Total = 30m, ConversionFactor = 1m },
            },
        });

        var abc = (await sp.GetRequiredService<IReportingService>().GetAnalyticsDataAsync(DateTime.Today, DateTime.Today)).AbcProducts;

        Assert.Equal(new[] { ("Radio", "A"), ("Cable", "B") }, abc.Select(p => (p.Name, p.Class)));
    }

    [Fact]
    public async Task Variant_sales_carry_the_colours_hex_for_the_swatch()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        // The colour's hex is stored only on ProductColor, so the variant sales line must read it
        // through the variant.
        var red = new ProductVariant { Product = new Product { Name = "T-shirt", HasVariants = true }, Barcode = "R1", Color = new ProductColor { Name = "Red", HexValue = "#FF0000" } };
        await sp.SeedAsync(new Invoice
        {
            InvoiceNumber = "INV-VAR", UserId = admin.Id, PaymentType = PaymentType.Cash, Status = InvoiceStatus.Completed, Total = 12m, SubTotal = 12m, Date = DateTime.UtcNow,
            Items = { new InvoiceItem { Product = red.Product, ProductVariant = red, ProductName = "T-shirt", VariantColorName = "Red", Quantity = 1, UnitPrice = 12m, CostPrice = 5m, Total = 12m, ConversionFactor = 1m } },
        });

        var line = Assert.Single(await sp.GetRequiredService<IReportingService>().GetVariantSalesAsync(DateTime.Today, DateTime.Today));

        Assert.Equal(("Red", "#FF0000"), (line.ColorName, line.ColorHex));
    }

    [Fact]
    public async Task Sold_products_name_a_product_sold_in_two_variants_as_the_product()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        var polo = new Product { Name = "Polo", HasVariants = true };
        // Two variants of one product, each sold once, must make a single sold-products row under
        // the product's name with quantity 2, not one row per line name.
        var (s, m) = (new ProductVariant { Product = polo, Barcode = "S1" }, new ProductVariant { Product = polo, Barcode = "M1" });
        await sp.SeedAsync(new Invoice
        {
            InvoiceNumber = "INV-VAR", UserId = admin.Id, PaymentType = PaymentType.Cash, Status = InvoiceStatus.Completed, Total = 42m, SubTotal = 42m, Date = DateTime.UtcNow,
            Items =
            {
                new InvoiceItem { Product = polo, ProductVariant = m, ProductName = "Polo (M / Red)", Quantity = 1, UnitPrice = 22m, Total = 22m, ConversionFactor = 1m },
                new InvoiceItem { Product = polo, ProductVariant = s, ProductName = "Polo (S / Red)", Quantity = 1, UnitPrice = 20m, Total = 20m, ConversionFactor = 1m },
            },
        });

        var row = Assert.Single(await sp.GetRequiredService<IReportingService>().GetSoldProductsAsync(DateTime.Today, DateTime.Today));

        Assert.Equal(("Polo", 2m), (row.Name, row.Quantity));
    }
}
