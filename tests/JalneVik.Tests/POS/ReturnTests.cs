/*
 * Checks returns, exchanges and their undo through IInvoiceService, each test in its own
 * ApplicationContainer that is disposed when the test ends. A test logs in, opens a shift when the
 * drawer matters, seeds products and processes a sale. It then reads the stored sale's single line
 * id and returns or exchanges units of that line. Its asserts cover stored stock, the drawer's
 * expected balance, the customer's debt, the profit summary, the audit log or the permission
 * check. Stock is read through a fresh DbContext from the factory each time, so the values are the
 * saved ones. The DataFolderCollection attribute makes xUnit run these tests one after another
 * with the other classes in that collection.
 */
using JalneVik.Core.Constants;
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

namespace JalneVik.Tests.POS;

/// <summary>Return, exchange and undo of a cash sale, in an open shift.</summary>
[Collection(DataFolderCollection.Name)]
public class ReturnTests
{
    /// <summary>
    /// A cash sale of 2 shirts at 10 in a shift opened with 100, then one unit returned and one
    /// exchanged for the large variant at 12. The plain return is undone, and a second undo of it
    /// must throw.
    /// </summary>
    [Fact]
    public async Task A_return_and_an_exchange_move_stock_and_drawer_and_the_return_is_undone_once()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        // The opening amount of 100 is where the expected balance asserted at the end starts.
        var shift = await sp.OpenShiftAsync(100m, admin.Id);
        var shirt = new Product { Name = "Shirt", RetailPrice = 10m, PurchasePrice = 4m, Quantity = 10 };
        // Only the variant is seeded; the shirt is stored through the variant's Product reference,
        // since shirt.Id is used on the sale line below.
        var large = new ProductVariant { Product = shirt, Quantity = 5, RetailPrice = 12m, Barcode = "L" };
        await sp.SeedAsync(large);
        var invoices = sp.GetRequiredService<IInvoiceService>();
        var sale = await invoices.ProcessInvoiceAsync(new Invoice
        {
            InvoiceNumber = await invoices.GenerateInvoiceNumberAsync(), UserId = admin.Id, PaymentType = PaymentType.Cash,
            SubTotal = 20m, Total = 20m,
            Items = { new InvoiceItem { ProductId = shirt.Id, ProductName = "Shirt", Quantity = 2, UnitPrice = 10m, Total = 20m } }
        }, shift.Id);
        // The id is read back from the stored invoice; with one line on the sale, Single holds.
        var line = (await invoices.GetByIdAsync(sale.Id))!.Items.Single().Id;

        // Returns 1 of the 2 units with the flag set to true and a reason, booked to the shift;
        // the result must report Success.
        Assert.True((await invoices.ReturnItemAsync(line, 1, true, "too small", shift.Id)).Success);
        await invoices.ExchangeItemAsync(line, large.Id, 1, shift.Id);
        var returns = await invoices.GetInvoiceReturnsAsync(sale.Id);
        Assert.Equal(10m, returns.Refunded);
        // The test relies on Returns being in the order the operations were made: index 0 is the
        // plain return, index 1 the exchange.
        Assert.True(returns.Returns[1].IsExchange);

        // Undoing an already undone return throws InvalidOperationException, so a return can be
        // undone once only.
        await invoices.UndoReturnAsync(returns.Returns[0].Id, shift.Id);
        await Assert.ThrowsAsync<InvalidOperationException>(() => invoices.UndoReturnAsync(returns.Returns[0].Id, shift.Id));

        // Of the 2 units sold, the exchange still holds 1 while the undone return no longer
        // counts, leaving 1 returnable.
        Assert.Equal(1m, (await invoices.GetReturnableInfoAsync(line))!.ReturnableQuantity);
        await using (var db = await sp.GetRequiredService<IDbContextFactory<JalneVikDbContext>>().CreateDbContextAsync())
        {
            // Shirt stock is expected at 8, as after the sale alone, and the large variant at 4,
            // one below its seeded 5.
            Assert.Equal(8m, (await db.Products.FindAsync(shirt.Id))!.Quantity);
            Assert.Equal(4m, (await db.ProductVariants.FindAsync(large.Id))!.Quantity);
        }
        // 100 + 20 sold - 10 and 10 refunded + 12 for the large shirt + 10 given back on the undo.
        Assert.Equal(122m, (await sp.GetRequiredService<ICashDrawerService>().GetSessionSummaryAsync(shift.Id))!.ExpectedBalance);
    }

    /// <summary>
    /// Card payment with AffectsCashDrawer false: returning one of two units worth 10 must leave
    /// the drawer's expected balance at the opening 100.
    /// </summary>
    [Fact]
    public async Task A_return_of_a_card_sale_pays_nothing_out_of_the_drawer()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        var shift = await sp.OpenShiftAsync(100m, admin.Id);
        var invoices = sp.GetRequiredService<IInvoiceService>();
        // The line sets no ProductId, so the test follows only the money and not stock.
        var sale = await invoices.ProcessInvoiceAsync(new Invoice
        {
            InvoiceNumber = await invoices.GenerateInvoiceNumberAsync(), UserId = admin.Id, PaymentType = PaymentType.Cash,
            PaymentMethod = PaymentMethod.Card, AffectsCashDrawer = false, SubTotal = 20m, Total = 20m,
            Items = { new InvoiceItem { ProductName = "Service", Quantity = 2, UnitPrice = 10m, Total = 20m } }
        }, shift.Id);

        await invoices.ReturnItemAsync((await invoices.GetByIdAsync(sale.Id))!.Items.Single().Id, 1, false, "not needed", shift.Id);

        // The card's 20 never came into the drawer, so its refund of 10 goes back on the card.
        Assert.Equal(100m, (await sp.GetRequiredService<ICashDrawerService>().GetSessionSummaryAsync(shift.Id))!.ExpectedBalance);
    }

    /// <summary>
    /// A breakable bulk product sold by weight: 1500 g from 25000 g sacks at 0.002 per gram makes
    /// 3. It is sold with no shift id and with AffectsCashDrawer false.
    /// </summary>
    [Fact]
    public async Task Loose_weight_returned_goes_back_into_the_opened_sack_and_its_undo_takes_it_out_again()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        var rice = new Product { Name = "Rice", RetailPrice = 2m, Quantity = 4, IsSoldByWeight = true, IsBreakableBulk = true, WeightInGrams = 25000m };
        await sp.SeedAsync(rice);
        var invoices = sp.GetRequiredService<IInvoiceService>();
        var sale = await invoices.ProcessInvoiceAsync(new Invoice
        {
            InvoiceNumber = await invoices.GenerateInvoiceNumberAsync(), UserId = admin.Id, PaymentType = PaymentType.Cash,
            AffectsCashDrawer = false, SubTotal = 3m, Total = 3m,
            Items = { new InvoiceItem { ProductId = rice.Id, ProductName = "Rice", UnitType = UnitType.Weight, Quantity = 1500m, UnitPrice = 0.002m, Total = 3m } }
        });
        var factory = sp.GetRequiredService<IDbContextFactory<JalneVikDbContext>>();
        // Reads the sack count and the remaining weight of the product's one opened item from a
        // fresh context; Single fails if there is none or more than one.
        async Task<(decimal Sacks, decimal Opened)> StockAsync()
        {
            await using var db = await factory.CreateDbContextAsync();
            return ((await db.Products.FindAsync(rice.Id))!.Quantity, db.OpenedProductItems.Single(o => o.ProductId == rice.Id).RemainingWeight);
        }

        // Returning 1000 g puts it into the opened sack: 25000 − 1500 + 1000 = 24500. The sack
        // count stays at 3, one below the seeded 4.
        await invoices.ReturnItemAsync((await invoices.GetByIdAsync(sale.Id))!.Items.Single().Id, 1000m, true, "too much", null);
        Assert.Equal((3m, 24500m), await StockAsync());

        // The undo takes the 1000 g out again: 24500 − 1000 = 23500, the weight left after the
        // sale.
        await invoices.UndoReturnAsync((await invoices.GetInvoiceReturnsAsync(sale.Id)).Returns.Single().Id, null);
        Assert.Equal((3m, 23500m), await StockAsync());
    }

    /// <summary>
    /// An on-account sale of 3 units at 10 leaves the customer owing 30. Returning 1 must cut that
    /// to 20, and the undo must put it back to 30.
    /// </summary>
    [Fact]
    public async Task A_return_on_an_on_account_sale_lowers_the_customers_debt_and_its_undo_raises_it_again()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        var customers = sp.GetRequiredService<ICustomerService>();
        var customer = await customers.CreateAsync(new Customer { Name = "Amal" });
        var invoices = sp.GetRequiredService<IInvoiceService>();
        var sale = await invoices.ProcessInvoiceAsync(new Invoice
        {
            InvoiceNumber = await invoices.GenerateInvoiceNumberAsync(), UserId = admin.Id, PaymentType = PaymentType.Debt,
            CustomerId = customer.Id, AffectsCashDrawer = false, SubTotal = 30m, Total = 30m,
            Items = { new InvoiceItem { ProductName = "Service", Quantity = 3, UnitPrice = 10m, Total = 30m } }
        });
        var line = (await invoices.GetByIdAsync(sale.Id))!.Items.Single().Id;

        // The line names no product, so only the customer's debt is checked, with no shift id.
        await invoices.ReturnItemAsync(line, 1, false, "not needed", null);
        Assert.Equal(20m, (await customers.GetByIdAsync(customer.Id))!.TotalDebt);

        await invoices.UndoReturnAsync((await invoices.GetInvoiceReturnsAsync(sale.Id)).Returns.Single().Id, null);
        Assert.Equal(30m, (await customers.GetByIdAsync(customer.Id))!.TotalDebt);
    }

    /// <summary>
    /// The exchange swaps one large shirt for a medium one on a sale charged to the customer; the
    /// undo must bring the debt back to the full 50.
    /// </summary>
    [Fact]
    public async Task An_exchange_on_an_on_account_sale_charges_the_replacement_to_the_customer_and_its_undo_takes_it_off()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        var customers = sp.GetRequiredService<ICustomerService>();
        var customer = await customers.CreateAsync(new Customer { Name = "Amal" });
        var shirt = new Product { Name = "Shirt", RetailPrice = 25m, Quantity = 10, HasVariants = true };
        var large = new ProductVariant { Product = shirt, Quantity = 5, Barcode = "L" };
        var medium = new ProductVariant { Product = shirt, Quantity = 5, RetailPrice = 20m, Barcode = "M" };
        await sp.SeedAsync(large, medium);
        var invoices = sp.GetRequiredService<IInvoiceService>();
        var sale = await invoices.ProcessInvoiceAsync(new Invoice
        {
            InvoiceNumber = await invoices.GenerateInvoiceNumberAsync(), UserId = admin.Id, PaymentType = PaymentType.Debt,
            CustomerId = customer.Id, AffectsCashDrawer = false, SubTotal = 50m, Total = 50m,
            Items = { new InvoiceItem { ProductId = shirt.Id, ProductVariantId = large.Id, ProductName = "Shirt", Quantity = 2, UnitPrice = 25m, Total = 50m } }
        });

        // One of the two units is exchanged for the medium variant, with no shift id.
        await invoices.ExchangeItemAsync((await invoices.GetByIdAsync(sale.Id))!.Items.Single().Id, medium.Id, 1, null);
        // 50 less the large shirt's 25 plus the medium's 20.
        Assert.Equal(45m, (await customers.GetByIdAsync(customer.Id))!.TotalDebt);

        // The exchange is the invoice's only return record, so undoing it reverses the exchange.
        await invoices.UndoReturnAsync((await invoices.GetInvoiceReturnsAsync(sale.Id)).Returns.Single().Id, null);
        Assert.Equal(50m, (await customers.GetByIdAsync(customer.Id))!.TotalDebt);
    }

    /// <summary>
    /// No return is made here, so ProfitAfterReturns equals the invoice's profit. It counts the
    /// Total after the discount of 1, since the line's 10 would give 4 instead of 3.
    /// </summary>
    [Fact]
    public async Task The_return_summary_counts_the_invoices_profit_for_a_box_sold_with_a_discount()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        var socks = new Product { Name = "Socks", RetailPrice = 2m, PurchasePrice = 1m, Quantity = 60 };
        // ConversionFactor 6 makes one box 6 pieces, which at PurchasePrice 1 cost 6.
        var box = new ProductUnit { Product = socks, UnitName = "Box", ConversionFactor = 6m };
        await sp.SeedAsync(box);
        var invoices = sp.GetRequiredService<IInvoiceService>();
        var sale = await invoices.ProcessInvoiceAsync(new Invoice
        {
            InvoiceNumber = await invoices.GenerateInvoiceNumberAsync(), UserId = admin.Id, PaymentType = PaymentType.Cash,
            AffectsCashDrawer = false, SubTotal = 10m, DiscountAmount = 1m, Total = 9m,
            Items = { new InvoiceItem { ProductId = socks.Id, ProductUnitId = box.Id, ConversionFactor = 6m, ProductName = "Socks", Quantity = 1, UnitPrice = 10m, Total = 10m } }
        });

        // 9 paid less the box's 6 pieces at 1.
        Assert.Equal(3m, (await invoices.GetInvoiceReturnsAsync(sale.Id)).ProfitAfterReturns);
    }

    /// <summary>
    /// The sale line names the small variant, so its 5 in stock drop to 3. Returning 1 brings it to
    /// 4, and the undo takes it back to 3.
    /// </summary>
    [Fact]
    public async Task A_sold_variant_leaves_its_own_stock_comes_back_on_a_return_and_leaves_again_on_the_undo()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        var shirt = new Product { Name = "Shirt", RetailPrice = 10m, Quantity = 5, HasVariants = true };
        var small = new ProductVariant { Product = shirt, Quantity = 5, Barcode = "S" };
        await sp.SeedAsync(small);
        var invoices = sp.GetRequiredService<IInvoiceService>();
        var sale = await invoices.ProcessInvoiceAsync(new Invoice
        {
            InvoiceNumber = await invoices.GenerateInvoiceNumberAsync(), UserId = admin.Id, PaymentType = PaymentType.Cash,
            SubTotal = 20m, Total = 20m,
            Items = { new InvoiceItem { ProductId = shirt.Id, ProductVariantId = small.Id, ProductName = "Shirt", Quantity = 2, UnitPrice = 10m, Total = 20m } }
        });
        var factory = sp.GetRequiredService<IDbContextFactory<JalneVikDbContext>>();
        // Reads the variant's stored quantity from a fresh context on each call.
        async Task<decimal> StockAsync() { await using var db = await factory.CreateDbContextAsync(); return (await db.ProductVariants.FindAsync(small.Id))!.Quantity; }
        Assert.Equal(3m, await StockAsync());

        await invoices.ReturnItemAsync((await invoices.GetByIdAsync(sale.Id))!.Items.Single().Id, 1, true, "too small", null);
        Assert.Equal(4m, await StockAsync());

        await invoices.UndoReturnAsync((await invoices.GetInvoiceReturnsAsync(sale.Id)).Returns.Single().Id, null);
        Assert.Equal(3m, await StockAsync());
    }

    /// <summary>
    /// The sale comes from the shared ReportsTests.SellTeaAsync helper, and exactly one
    /// ItemReturned entry must follow the return.
    /// </summary>
    [Fact]
    public async Task A_return_is_written_to_the_audit_log()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, sale) = await JalneVik.Tests.Reports.ReportsTests.SellTeaAsync(root);

        Assert.True((await sp.GetRequiredService<IInvoiceService>().ReturnItemAsync(sale.Items.Single().Id, 1, true, "back", null)).Success);

        var entry = Assert.Single(await sp.GetRequiredService<IAuditService>().GetAuditLogsAsync(type: AuditActionType.ItemReturned));
        // The entry's EntityId is the invoice id as text, not the id of the returned line.
        Assert.Equal(sale.Id.ToString(), entry.EntityId);
    }

    /// <summary>
    /// A user with only PosAccess in its permission map takes the admin's place, and the return
    /// must throw UnauthorizedAccessException.
    /// </summary>
    [Fact]
    public async Task A_user_without_the_return_permission_cannot_return_an_item()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, sale) = await JalneVik.Tests.Reports.ReportsTests.SellTeaAsync(root);
        var auth = sp.GetRequiredService<IAuthService>();
        var cashier = await auth.CreateUserAsync("5678", "Cashier", "Cashier", false,
            new Dictionary<string, bool> { [PermissionKeys.PosAccess] = true });
        // Logging out first ends the admin's session, so the check runs against the cashier alone.
        await auth.Logout();
        await auth.LoginAsync(cashier.Id, "5678");

        await Assert.ThrowsAsync<UnauthorizedAccessException>(() =>
            sp.GetRequiredService<IInvoiceService>().ReturnItemAsync(sale.Items.Single().Id, 1, true, "back", null));
    }
}
