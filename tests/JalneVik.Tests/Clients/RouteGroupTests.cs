/*
 * Runs one theory case per route group, plus a fact for a sale's return and undo, each through the
 * HTTP clients of a terminal signed in as admin on the shared host. Most cases create an entity
 * with a run-unique name and read it back through the same client, so finding it proves the write
 * and the read both crossed the route. The return test traces the product's stock through a sale,
 * a restocking return and its undo.
 */
using System.Net.Http.Json;

namespace JalneVik.Tests.Clients;

/// <summary>
/// One call per route group through the *ServiceHttp client the Client role registers, for the
/// groups whose services the host's container registers, and a return and its undo.
/// </summary>
[Collection(DataFolderCollection.Name)]
public class RouteGroupTests(HostFixture host) : IClassFixture<HostFixture>
{
    /// <summary>
    /// xUnit runs the theory once for each entry, and each string selects a case of the switch
    /// below.
    /// </summary>
    public static TheoryData<string> Groups => new()
    {
        "charge-types", "suppliers", "inventory", "cash-drawer", "expenses", "invoices", "loyalty",
        "worker-earnings", "product-variants", "products", "customers", "debts", "supplier-debts",
        "purchase-orders", "services-catalog", "images",
    };

    [Theory]
    [MemberData(nameof(Groups))]
    public async Task The_client_reaches_its_route_group(string group)
    {
        // Each case signs in a terminal of its own, and the user id is passed to the services that
        // record who acted.
        var t = await host.SignedInTerminalAsync();
        var userId = t.GetRequiredService<IUserSession>().CurrentUser!.Id;
        // "G" plus eight hex characters keeps names unique across runs on the same database, so
        // the searches below find this run's entity.
        var name = "G" + Guid.NewGuid().ToString("N")[..8];
        switch (group)
        {
            case "charge-types":
                var charges = t.GetRequiredService<IChargeTypeService>();
                var charge = await charges.CreateAsync(new ChargeType { Name = name });
                Assert.Equal(name, (await charges.GetByIdAsync(charge.Id))!.Name);
                break;
            case "suppliers":
                var suppliers = t.GetRequiredService<ISupplierService>();
                var supplier = await suppliers.CreateAsync(new Supplier { Name = name, Phone = "0100000000" });
                Assert.Contains(await suppliers.SearchAsync(name), s => s.Id == supplier.Id);
                break;
            case "inventory":
                // Only a non-null answer is checked, which shows the route responded whatever the
                // stock holds.
                Assert.NotNull(await t.GetRequiredService<IInventoryService>().GetLowStockProductsAsync());
                break;
            case "cash-drawer":
                var drawer = t.GetRequiredService<ICashDrawerService>();
                // The drawer is off until a setting turns it on; posted as SettingsServiceHttp
                // does (that client is not in the build yet).
                (await t.GetRequiredService<HttpClient>().PostAsJsonAsync("api/settings", new { Key = "CashDrawer.IsEnabled", Value = "true" })).EnsureSuccessStatusCode();
                var session = await drawer.StartSessionAsync(50m, userId);
                // The open session the host reports for this user must be the one just started
                // with an opening amount of 50.
                Assert.Equal(session.Id, (await drawer.GetCurrentSessionAsync(userId))!.Id);
                break;
            case "expenses":
                var expenses = t.GetRequiredService<IExpenseService>();
                await expenses.AddExpenseAsync(12.5m, DateTime.Today, name, "Light bulbs");
                // The expense's category is given by name, and finding a category with that name
                // shows the host created it.
                Assert.Contains(await expenses.GetCategoriesAsync(), c => c.Name == name);
                break;
            case "invoices":
                // A cash sale made on the terminal: the host keeps the invoice and lowers its stock.
                var tea = await t.GetRequiredService<IProductService>().CreateAsync(new Product { Name = name, RetailPrice = 2m, Quantity = 10 });
                var invoices = t.GetRequiredService<IInvoiceService>();
                var sale = await invoices.ProcessInvoiceAsync(new Invoice
                {
                    InvoiceNumber = await invoices.GenerateInvoiceNumberAsync(), UserId = userId, PaymentType = PaymentType.Cash,
                    AffectsCashDrawer = false, SubTotal = 6m, Total = 6m,
                    Items = { new InvoiceItem { ProductId = tea.Id, ProductName = name, Quantity = 3, UnitPrice = 2m, Total = 6m } }
                });
                Assert.Contains(await invoices.GetByDateRangeAsync(DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1)), i => i.Id == sale.Id);
                // The 10 units in stock less the 3 sold leave 7.
                Assert.Equal(7, (await t.GetRequiredService<IProductService>().GetByIdAsync(tea.Id))!.Quantity);
                break;
            case "loyalty":
                var loyalty = t.GetRequiredService<ILoyaltyService>();
                await loyalty.SaveSettingsAsync(new LoyaltySettings { IsEnabled = true, RequiredInvoiceCount = 5 });
                Assert.Equal(5, (await loyalty.GetSettingsAsync())!.RequiredInvoiceCount);
                break;
            case "worker-earnings":
                Assert.NotNull(await t.GetRequiredService<IWorkerEarningsService>().GetEarningsAsync(DateTime.Today.AddDays(-7), DateTime.Today));
                break;
            case "products":
                var products = t.GetRequiredService<IProductService>();
                // The unique name also serves as the default barcode, so the lookup below goes by
                // barcode alone.
                var product = await products.CreateAsync(new Product { Name = name, RetailPrice = 5m, Quantity = 10, Barcodes = { new ProductBarcode { Barcode = name, IsDefault = true } } });
                Assert.Equal(product.Id, (await products.GetByBarcodeAsync(name))!.Id);
                break;
            case "customers":
                var customers = t.GetRequiredService<ICustomerService>();
                var customer = await customers.CreateAsync(new Customer { Name = name });
                Assert.Contains(await customers.SearchAsync(name), c => c.Id == customer.Id);
                break;
            case "debts":
                var debtor = await t.GetRequiredService<ICustomerService>().CreateAsync(new Customer { Name = name });
                var debts = t.GetRequiredService<IDebtService>();
                await debts.AddManualDebtAsync(debtor.Id, 30m, "Old tab", userId);
                // One manual debt of 30 on a new customer makes the balance exactly 30.
                Assert.Equal(30m, await debts.GetCurrentBalanceAsync(debtor.Id));
                // The pay-out route reaches the service, which refuses more than the credit.
                var refused = await Assert.ThrowsAnyAsync<Exception>(() => debts.PayOutCreditAsync(debtor.Id, 5m, null));
                // The service's message key comes back unchanged as the exception's Message
                // through the client.
                Assert.Equal("debt.exceedsBalance", refused.Message);
                break;
            case "supplier-debts":
                var owed = await t.GetRequiredService<ISupplierService>().CreateAsync(new Supplier { Name = name, Phone = "0100000000" });
                var supplierDebts = t.GetRequiredService<ISupplierDebtService>();
                await supplierDebts.AddManualDebtAsync(owed.Id, 40m, "Old invoice", userId);
                // As with customers, one manual debt of 40 on a new supplier makes its balance 40.
                Assert.Equal(40m, await supplierDebts.GetCurrentBalanceAsync(owed.Id));
                break;
            case "purchase-orders":
                var from = await t.GetRequiredService<ISupplierService>().CreateAsync(new Supplier { Name = name, Phone = "0100000000" });
                var flour = await t.GetRequiredService<IProductService>().CreateAsync(new Product { Name = name, RetailPrice = 2m, Quantity = 5 });
                var orders = t.GetRequiredService<IPurchaseOrderService>();
                var order = await orders.CreateAsync(new PurchaseOrder
                {
                    SupplierId = from.Id,
                    UserId = userId,
                    Items = { new PurchaseOrderItem { ProductId = flour.Id, Quantity = 10, UnitCost = 8, Total = 80 } },
                    Total = 80,
                });
                // A new order is expected among the pending ones.
                Assert.Contains(await orders.GetPendingAsync(), o => o.Id == order.Id);
                break;
            case "services-catalog":
                var catalog = t.GetRequiredService<IServicesCatalogService>();
                await catalog.SaveWorkerAsync(new Worker { Name = name });
                Assert.Contains(await catalog.GetWorkersAsync(), w => w.Name == name);
                break;
            case "images":
                var images = t.GetRequiredService<JalneVik.Desktop.Services.IImageCacheService>();
                var picture = Path.Combine(Directory.CreateTempSubdirectory("jv-image-").FullName, "tea.png");
                // A three-byte file in a new temporary folder is enough to compare content after
                // the round trip.
                await File.WriteAllBytesAsync(picture, [1, 2, 3]);
                var cached = await images.UploadAsync(picture);
                // Deleting the cached copy makes ResolveAndCacheAsync fetch the image from the
                // host again, and the bytes must match those uploaded.
                File.Delete(cached!);
                Assert.Equal([1, 2, 3], await File.ReadAllBytesAsync((await images.ResolveAndCacheAsync(cached!))!));
                break;
            case "product-variants":
                Assert.NotNull(await t.GetRequiredService<IProductVariantService>().GetLastReceivedOrderLinesAsync());
                break;
        }
    }

    [Fact]
    public async Task A_return_and_its_undo_go_through_the_host()
    {
        var t = await host.SignedInTerminalAsync();
        var products = t.GetRequiredService<IProductService>();
        var invoices = t.GetRequiredService<IInvoiceService>();
        var name = "R" + Guid.NewGuid().ToString("N")[..8];
        // Starts with 10 units so each later step can be read from the stock count.
        var tea = await products.CreateAsync(new Product { Name = name, RetailPrice = 2m, Quantity = 10 });
        var sale = await invoices.ProcessInvoiceAsync(new Invoice
        {
            InvoiceNumber = await invoices.GenerateInvoiceNumberAsync(), UserId = t.GetRequiredService<IUserSession>().CurrentUser!.Id,
            PaymentType = PaymentType.Cash, AffectsCashDrawer = false, SubTotal = 6m, Total = 6m,
            Items = { new InvoiceItem { ProductId = tea.Id, ProductName = name, Quantity = 3, UnitPrice = 2m, Total = 6m } }
        });
        // The sale is read back to get the host's id for its single line, which the return needs.
        var itemId = (await invoices.GetByIdAsync(sale.Id))!.Items.Single().Id;

        Assert.True((await invoices.ReturnItemAsync(itemId, 1, restock: true, "Too sweet", null)).Success);
        // 10 minus the 3 sold is 7, and restocking the 1 returned unit gives 8.
        Assert.Equal(8, (await products.GetByIdAsync(tea.Id))!.Quantity);

        var ret = Assert.Single((await invoices.GetInvoiceReturnsAsync(sale.Id)).Returns);
        Assert.Equal(1, (await invoices.UndoReturnAsync(ret.Id, null)).Quantity);
        // Undoing the return takes the restocked unit out again, back to 7.
        Assert.Equal(7, (await products.GetByIdAsync(tea.Id))!.Quantity);
        // The undone return stays on the invoice, marked as voided rather than removed.
        Assert.True(Assert.Single((await invoices.GetInvoiceReturnsAsync(sale.Id)).Returns).IsVoided);
    }
}
