/*
 * Follows one cash sale through the invoice service: the saved invoice, the stock it takes, a
 * partial return and a refused second return, then two order numbers reserved in turn.
 */
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

namespace JalneVik.Tests.Application;

[Collection(DataFolderCollection.Name)]
public class SaleTests
{
    [Fact]
    public async Task A_cash_sale_saves_the_invoice_and_lowers_stock_and_a_return_puts_it_back_once()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        var factory = sp.GetRequiredService<IDbContextFactory<JalneVikDbContext>>();
        var product = new Product { Name = "Tea", RetailPrice = 2m, PurchasePrice = 1m, Quantity = 10 };
        await sp.SeedAsync(product);
        var invoices = sp.GetRequiredService<IInvoiceService>();

        // No drawer shift is opened in this test, and the sale is marked as not touching the cash
        // drawer.
        var sale = await invoices.CreateInvoiceAsync(new Invoice
        {
            InvoiceNumber = await invoices.GenerateInvoiceNumberAsync(), UserId = admin.Id, PaymentType = PaymentType.Cash,
            AffectsCashDrawer = false, SubTotal = 6m, Total = 6m,
            Items = { new InvoiceItem { ProductId = product.Id, ProductName = "Tea", Quantity = 3, UnitPrice = 2m, Total = 6m } }
        });

        var saved = await invoices.GetByIdAsync(sale.Id);
        Assert.True(saved!.IsPaid);
        // Each stock check uses a new context, so the quantity is read from the database after the
        // service's save: 10 - 3 = 7.
        await using (var db = await factory.CreateDbContextAsync())
            Assert.Equal(7, (await db.Products.FindAsync(product.Id))!.Quantity);

        var line = saved.Items.Single().Id;
        Assert.True((await invoices.ReturnItemAsync(line, 2, true, "damaged", null)).Success);
        // Of the 3 sold, 2 are returned and 1 is left, so a second return of 2 is refused and
        // stock stays at 7 + 2 = 9.
        Assert.False((await invoices.ReturnItemAsync(line, 2, true, "again", null)).Success);
        await using (var db = await factory.CreateDbContextAsync())
            Assert.Equal(9, (await db.Products.FindAsync(product.Id))!.Quantity);

        // Two orders waiting at their tables get their own numbers.
        var first = await invoices.ReserveOrderNumberAsync();
        Assert.Equal(first + 1, await invoices.ReserveOrderNumberAsync());
    }
}
