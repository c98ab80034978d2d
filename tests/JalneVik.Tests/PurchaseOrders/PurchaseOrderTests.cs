/*
 * Tests purchase orders and supplier debts through the services of the program's container.
 * OpenShopAsync builds the shared starting point: an admin logged in on a scope, 5 Flour, the
 * supplier Mill with an optional opening debt, and a drawer shift of 500. CreateOrderAsync adds a
 * pending order of 10 at 8, 80 in all. Shop's helpers read stock through a new database context,
 * debt through the supplier debt service and the drawer's expected balance through the cash drawer
 * service. The tests receive and void orders, record, void and link payments, and follow stock,
 * debt and drawer. Disposing a Shop disposes its root provider and everything it built.
 */
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

namespace JalneVik.Tests.PurchaseOrders;

/// <summary>
/// Purchase orders and supplier debts through the services of the program's container: an admin
/// logged in, a product with 5 in stock, a supplier, and an open drawer shift of 500.
/// </summary>
[Collection(DataFolderCollection.Name)]
public class PurchaseOrderTests
{
    /// <summary>
    /// The record disposes the root provider that owns Scope and Factory, so nothing built from
    /// them may be used once it is disposed.
    /// </summary>
    internal sealed record Shop(ServiceProvider Services, IServiceProvider Scope, User Admin, Product Product,
        Supplier Supplier, CashDrawerSession Session, IDbContextFactory<JalneVikDbContext> Factory) : IAsyncDisposable
    {
        public T Get<T>() where T : notnull => Scope.GetRequiredService<T>();
        /// <summary>
        /// A new context each call reads the stored quantity, not an entity already tracked from an
        /// earlier read.
        /// </summary>
        public async Task<decimal> StockAsync() { await using var db = await Factory.CreateDbContextAsync(); return (await db.Products.FindAsync(Product.Id))!.Quantity; }
        public Task<decimal> DebtAsync() => Get<ISupplierDebtService>().GetCurrentBalanceAsync(Supplier.Id);
        /// <summary>
        /// The expected balance is the 500 opening amount plus or minus each cash movement of the
        /// session; the session is assumed to exist.
        /// </summary>
        public async Task<decimal> DrawerAsync() => (await Get<ICashDrawerService>().GetSessionSummaryAsync(Session.Id))!.ExpectedBalance;
        public ValueTask DisposeAsync() => Services.DisposeAsync();
    }

    internal static async Task<Shop> OpenShopAsync(decimal openingDebt = 0m)
    {
        var sp = await ApplicationContainer.CreateAsync();
        var (scope, admin) = await sp.LoggedInAsync();
        var product = new Product { Name = "Flour", Quantity = 5 };
        await scope.SeedAsync(product);
        var supplier = await scope.GetRequiredService<ISupplierService>()
            .CreateAsync(new Supplier { Name = "Mill", Phone = "0555 123 456", TotalDebt = openingDebt });
        var session = await scope.OpenShiftAsync(500m, admin.Id);
        return new Shop(sp, scope, admin, product, supplier, session, scope.GetRequiredService<IDbContextFactory<JalneVikDbContext>>());
    }

    /// <summary>10 of the product at 8 each, saved as pending.</summary>
    private static Task<PurchaseOrder> CreateOrderAsync(Shop shop) =>
        shop.Get<IPurchaseOrderService>().CreateAsync(new PurchaseOrder
        {
            SupplierId = shop.Supplier.Id,
            UserId = shop.Admin.Id,
            Items = { new PurchaseOrderItem { ProductId = shop.Product.Id, Quantity = 10, UnitCost = 8, Total = 80 } },
            Total = 80
        });

    [Fact]
    public async Task An_order_received_with_a_transport_expense_and_a_part_payment_moves_stock_debt_and_drawer()
    {
        await using var shop = await OpenShopAsync();
        var orders = shop.Get<IPurchaseOrderService>();
        var order = await CreateOrderAsync(shop);
        Assert.Equal(5m, await shop.StockAsync());

        await orders.ReceiveOrderAsync(order.Id, paidAmount: 30m, cashDrawerSessionId: shop.Session.Id,
            expenses: new List<PurchaseOrderExpense> { new() { Description = "Transport", Amount = 20m, IsCashPayment = true } });

        // 5 in stock plus the 10 received.
        Assert.Equal(15m, await shop.StockAsync());
        var received = (await orders.GetByIdAsync(order.Id))!;
        Assert.Equal(PurchaseOrderStatus.Received, received.Status);
        // The order total becomes the 80 goods plus the 20 transport.
        Assert.Equal(100m, received.Total);
        // The goods (80) less the part payment (30); the transport was paid in cash.
        Assert.Equal(50m, await shop.DebtAsync());
        // Rebuilding the balance from the ledger gives the same 50, so the stored balance and the
        // ledger agree.
        await shop.Get<ISupplierDebtService>().RecalculateDebtAsync(shop.Supplier.Id);
        Assert.Equal(50m, await shop.DebtAsync());
        // 500 less the 30 payment and the 20 transport paid in cash.
        Assert.Equal(450m, await shop.DrawerAsync());
    }

    [Fact]
    public async Task A_card_payment_on_receipt_leaves_the_drawer()
    {
        await using var shop = await OpenShopAsync();
        var orders = shop.Get<IPurchaseOrderService>();
        var order = await CreateOrderAsync(shop);

        await orders.ReceiveOrderAsync(order.Id, paidAmount: 30m, cashDrawerSessionId: shop.Session.Id,
            paymentMethod: PaymentMethod.Card, affectsCashDrawer: true);

        // The card payment still lowers the debt: 80 less 30.
        Assert.Equal(50m, await shop.DebtAsync());
        // The drawer stays at 500 even though affectsCashDrawer is true, since the payment was by
        // card.
        Assert.Equal(500m, await shop.DrawerAsync());
    }

    [Fact]
    public async Task A_supplier_payment_lowers_a_manual_debt_and_takes_cash_from_the_drawer()
    {
        await using var shop = await OpenShopAsync();
        var debts = shop.Get<ISupplierDebtService>();
        await debts.AddManualDebtAsync(shop.Supplier.Id, 200m, "Old invoice", shop.Admin.Id);

        // No session id is passed, yet the drawer falls to 450 below, so the payment is taken from
        // the open shift.
        await debts.RecordPaymentAsync(shop.Supplier.Id, 50m, "part", shop.Admin.Id);

        Assert.Equal(150m, await shop.DebtAsync());
        Assert.Equal(450m, await shop.DrawerAsync());
        // The single ledger row with a negative amount is the payment; it names the debt it
        // settles.
        var payment = Assert.Single(await debts.GetDebtStatementLedgerAsync(shop.Supplier.Id), r => r.Amount < 0);
        Assert.Equal("Old invoice", payment.Settles);
    }

    [Fact]
    public async Task Voiding_a_received_order_reverses_stock_debt_and_drawer()
    {
        await using var shop = await OpenShopAsync();
        var orders = shop.Get<IPurchaseOrderService>();
        var order = await CreateOrderAsync(shop);
        // After receipt: stock 15, debt 50 and drawer 470, all undone by the void.
        await orders.ReceiveOrderAsync(order.Id, paidAmount: 30m, cashDrawerSessionId: shop.Session.Id);

        await orders.VoidOrderAsync(order.Id, shop.Admin.Id, "wrong supplier");

        Assert.Equal(5m, await shop.StockAsync());
        Assert.Equal(PurchaseOrderStatus.Cancelled, (await orders.GetByIdAsync(order.Id))!.Status);
        Assert.Equal(500m, await shop.DrawerAsync());
        Assert.Equal(0m, await shop.DebtAsync());
        // The payment made on receipt goes with the order: the ledger finds no credit left.
        await shop.Get<ISupplierDebtService>().RecalculateDebtAsync(shop.Supplier.Id);
        Assert.Equal(0m, await shop.DebtAsync());
    }

    [Fact]
    public async Task Voiding_an_order_whose_payment_was_voided_gives_that_cash_back_once()
    {
        await using var shop = await OpenShopAsync();
        var orders = shop.Get<IPurchaseOrderService>();
        var order = await CreateOrderAsync(shop);
        await orders.ReceiveOrderAsync(order.Id, paidAmount: 30m, cashDrawerSessionId: shop.Session.Id);
        await using var db = await shop.Factory.CreateDbContextAsync();
        var payment = await db.SupplierPayments.SingleAsync(p => p.PurchaseOrderId == order.Id);
        // Voiding the payment alone returns its 30 to the drawer, as the next check shows.
        await shop.Get<ISupplierDebtService>().VoidPaymentAsync(payment.Id, shop.Admin.Id, "wrong amount", shop.Session.Id);
        Assert.Equal(500m, await shop.DrawerAsync());

        await orders.VoidOrderAsync(order.Id, shop.Admin.Id, "wrong supplier");

        // The order's void does not return that 30 a second time.
        Assert.Equal(500m, await shop.DrawerAsync());
        Assert.Equal(0m, await shop.DebtAsync());
    }

    /// <summary>The supplier analytics, the price history and the drawer expenses leave out a received order once it is voided.</summary>
    [Fact]
    public async Task Supplier_analytics_price_fluctuation_and_expenses_leave_out_a_voided_order()
    {
        await using var shop = await OpenShopAsync();
        var orders = shop.Get<IPurchaseOrderService>();
        var order = await CreateOrderAsync(shop);
        // No amount is paid, but the 20 transport is cash taken from the drawer.
        await orders.ReceiveOrderAsync(order.Id, cashDrawerSessionId: shop.Session.Id,
            expenses: new List<PurchaseOrderExpense> { new() { Description = "Transport", Amount = 20m, IsCashPayment = true, AffectsCashDrawer = true } });

        await orders.VoidOrderAsync(order.Id, shop.Admin.Id, "wrong supplier");

        var reports = shop.Get<IReportingService>();
        var analytics = await reports.GetAnalyticsDataAsync(DateTime.Today, DateTime.Today);
        var mill = analytics.SupplierAnalytics.Single();
        // Mill stays in the analytics, but with no purchases and no orders.
        Assert.Equal((0m, 0), (mill.TotalPurchases, mill.OrderCount));
        // The void gave the transport back to the drawer: it is no expense of the day.
        Assert.Equal((0m, 0m), (analytics.TotalAdditionalExpenses, (await reports.GetDashboardStatsAsync()).TodayProfit));
        // The voided order leaves no price entry for Flour today.
        Assert.Empty(await reports.GetProductPriceHistoryAsync(shop.Product.Id, null, DateTime.Today, DateTime.Today));
    }

    [Fact]
    public async Task Voiding_a_received_order_paid_by_a_later_payment_leaves_that_payment_as_credit()
    {
        await using var shop = await OpenShopAsync();
        var orders = shop.Get<IPurchaseOrderService>();
        var order = await CreateOrderAsync(shop);
        // Received on credit, the order adds 80 to the debt; the payment below brings it back to
        // 0.
        await orders.ReceiveOrderAsync(order.Id);
        await shop.Get<ISupplierDebtService>().RecordPaymentAsync(shop.Supplier.Id, 80m, "", shop.Admin.Id);

        await orders.VoidOrderAsync(order.Id, shop.Admin.Id, "wrong goods");

        // The 80 paid now settles nothing: the supplier owes it back.
        Assert.Equal(-80m, await shop.DebtAsync());
    }

    [Fact]
    public async Task Voiding_an_order_gives_back_to_the_drawer_a_payment_whose_notes_name_it()
    {
        await using var shop = await OpenShopAsync();
        var orders = shop.Get<IPurchaseOrderService>();
        var order = await CreateOrderAsync(shop);
        await orders.ReceiveOrderAsync(order.Id);
        // The notes name the order's number, which ties this payment to the order.
        await shop.Get<ISupplierDebtService>().RecordPaymentAsync(shop.Supplier.Id, 80m, $"for {order.OrderNumber}", shop.Admin.Id);

        await orders.VoidOrderAsync(order.Id, shop.Admin.Id, "wrong goods");

        // The payment goes with the order, so its 80 comes back to the drawer.
        Assert.Equal(0m, await shop.DebtAsync());
        // The 80 taken from the drawer by the payment is back, so the drawer reads 500 again.
        Assert.Equal(500m, await shop.DrawerAsync());
    }

    [Fact]
    public async Task An_order_received_on_credit_takes_the_suppliers_free_credit()
    {
        await using var shop = await OpenShopAsync();
        // An advance of 20 leaves the supplier with 20 of credit before any order.
        await shop.Get<ISupplierDebtService>().RecordPaymentAsync(shop.Supplier.Id, 20m, "advance", shop.Admin.Id);
        var orders = shop.Get<IPurchaseOrderService>();
        var order = await CreateOrderAsync(shop);

        await orders.ReceiveOrderAsync(order.Id);

        // The 80 order less the 20 credit leaves 60 owed, and the order records 20 as paid.
        Assert.Equal(60m, await shop.DebtAsync());
        Assert.Equal(20m, (await orders.GetByIdAsync(order.Id))!.PaidAmount);
    }

    [Fact]
    public async Task A_received_variant_line_raises_that_variants_stock_and_a_void_takes_it_back()
    {
        await using var shop = await OpenShopAsync();
        // Product and variant both start with 5 in stock at a cost of 5; the line receives 10 at
        // 6.
        var small = new ProductVariant { Product = new Product { Name = "T-shirt", HasVariants = true, Quantity = 5, PurchasePrice = 5 }, Quantity = 5, PurchasePrice = 5 };
        await shop.Scope.SeedAsync(small);
        var orders = shop.Get<IPurchaseOrderService>();
        var order = await orders.CreateAsync(new PurchaseOrder
        {
            SupplierId = shop.Supplier.Id,
            UserId = shop.Admin.Id,
            Items = { new PurchaseOrderItem { ProductId = small.ProductId, ProductVariantId = small.Id, Quantity = 10, UnitCost = 6, Total = 60 } },
            Total = 60
        });

        await orders.ReceiveOrderAsync(order.Id);

        await using var db = await shop.Factory.CreateDbContextAsync();
        Assert.Equal(15m, (await db.ProductVariants.FindAsync(small.Id))!.Quantity);
        // The product's quantity rises with its variant's.
        Assert.Equal(15m, (await db.Products.FindAsync(small.ProductId))!.Quantity);
        // The new cost is that variant's (what its sales cost); the product's own price stays.
        Assert.Equal(6m, (await db.ProductVariants.FindAsync(small.Id))!.PurchasePrice);
        Assert.Equal(5m, (await db.Products.FindAsync(small.ProductId))!.PurchasePrice);

        // Voided, the received order takes its quantity back from that variant.
        await orders.VoidOrderAsync(order.Id, shop.Admin.Id, "wrong supplier");
        // Clearing the tracker makes FindAsync reload from the database, rather than return the
        // entities read before the void.
        db.ChangeTracker.Clear();
        Assert.Equal(5m, (await db.ProductVariants.FindAsync(small.Id))!.Quantity);
        Assert.Equal(5m, (await db.Products.FindAsync(small.ProductId))!.Quantity);
    }

    [Fact]
    public async Task Voiding_a_pending_order_leaves_the_suppliers_debt()
    {
        // Mill starts out owing 100.
        await using var shop = await OpenShopAsync(openingDebt: 100m);
        var order = await CreateOrderAsync(shop);

        await shop.Get<IPurchaseOrderService>().VoidOrderAsync(order.Id, shop.Admin.Id, "not needed");

        // A pending order never added to debt or stock, so voiding it leaves both unchanged.
        Assert.Equal(100m, await shop.DebtAsync());
        Assert.Equal(5m, await shop.StockAsync());
    }
}
