using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Tests.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace JalneVik.Tests.Clients;

[Collection(DataFolderCollection.Name)]
public class InvoiceReturnTests : IClassFixture<HostFixture>
{
    private readonly HostFixture _host;

    public InvoiceReturnTests(HostFixture host) => _host = host;

    [Fact]
    public async Task A_return_and_its_undo_go_through_the_host()
    {
        var t = await _host.SignedInTerminalAsync();
        var products = t.GetRequiredService<IProductService>();
        var invoices = t.GetRequiredService<IInvoiceService>();
        var name = "R" + Guid.NewGuid().ToString("N")[..8];
        var tea = await products.CreateAsync(new Product { Name = name, RetailPrice = 2m, Quantity = 10 });
        var sale = await invoices.ProcessInvoiceAsync(new Invoice
        {
            InvoiceNumber = await invoices.GenerateInvoiceNumberAsync(), UserId = t.GetRequiredService<IUserSession>().CurrentUser!.Id,
            PaymentType = PaymentType.Cash, AffectsCashDrawer = false, SubTotal = 6m, Total = 6m,
            Items = { new InvoiceItem { ProductId = tea.Id, ProductName = name, Quantity = 3, UnitPrice = 2m, Total = 6m } }
        });
        var itemId = (await invoices.GetByIdAsync(sale.Id))!.Items.Single().Id;

        Assert.True((await invoices.ReturnItemAsync(itemId, 1, restock: true, "Too sweet", null)).Success);
        Assert.Equal(8, (await products.GetByIdAsync(tea.Id))!.Quantity);

        var ret = Assert.Single((await invoices.GetInvoiceReturnsAsync(sale.Id)).Returns);
        Assert.Equal(1, (await invoices.UndoReturnAsync(ret.Id, null)).Quantity);
        Assert.Equal(7, (await products.GetByIdAsync(tea.Id))!.Quantity);
        Assert.True(Assert.Single((await invoices.GetInvoiceReturnsAsync(sale.Id)).Returns).IsVoided);
    }
}
