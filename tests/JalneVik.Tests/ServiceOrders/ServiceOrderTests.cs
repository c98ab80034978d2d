/*
 * Exercises the service order service directly: saving orders, deposits, status changes, finishing
 * into invoices, reworks, and the drawer entries and worker earnings these produce. SetUpAsync
 * builds a container with one product holding 5 in stock, a worker on 10 percent commission, a 200
 * service that lists that product as a resource, and three statuses, of which one deducts stock
 * and one closes orders. NewOrder makes an unsaved order of that service at 200 with the product
 * as its own material, at price 0. Tests pass such an order through SaveOrderAsync, then
 * AddDepositAsync or ChangeStatusAsync, then FinishOrderAsync, and read the results through the
 * services or a fresh database context.
 */
using JalneVik.Application.DTOs;
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

namespace JalneVik.Tests.ServiceOrders;

[Collection(DataFolderCollection.Name)]
public class ServiceOrderTests
{
    /// <summary>
    /// Bundles the container with the fixture entities, so each test can dispose the container with
    /// await using and reach the statuses by role.
    /// </summary>
    private sealed record Setup(ServiceProvider Services, IServiceOrderService Orders, User Admin, Worker Worker, ServiceItem Service,
        ServiceOrderStatus Open, ServiceOrderStatus InWork, ServiceOrderStatus Done);

    private static async Task<Setup> SetUpAsync()
    {
        var sp = await ApplicationContainer.CreateAsync();
        var admin = await sp.SignInAdminAsync();
        // Seeded first so it is product id 1, the id the service's resource and the order
        // materials refer to; its stock of 5 and purchase price of 50 are the baselines the stock
        // and cost checks use.
        await sp.SeedAsync(new Product { Name = "Screen", RetailPrice = 80m, PurchasePrice = 50m, Quantity = 5m });
        var catalog = sp.GetRequiredService<IServicesCatalogService>();
        var worker = await catalog.SaveWorkerAsync(new Worker { Name = "Sami", CommissionType = CommissionType.Percentage, CommissionValue = 10m });
        var service = await catalog.SaveServiceAsync(new ServiceItem { Name = "Screen repair", Price = 200m, Resources = { new ServiceResource { ProductId = 1 } } });
        // The first status saved is the one new orders are expected to start in.
        var open = await catalog.SaveOrderStatusAsync(new ServiceOrderStatus { Name = "Received" });
        var inWork = await catalog.SaveOrderStatusAsync(new ServiceOrderStatus { Name = "Parts fitted", DeductsStock = true });
        var done = await catalog.SaveOrderStatusAsync(new ServiceOrderStatus { Name = "Delivered", IsClosed = true });
        return new Setup(sp, sp.GetRequiredService<IServiceOrderService>(), admin, worker!, service!, open!, inWork!, done!);
    }

    /// <summary>
    /// MaterialsSet with a material of its own makes the line's materials stand in place of the
    /// service's resource, so stock moves by this one unit.
    /// </summary>
    private static ServiceOrder NewOrder(Setup s) => new()
    {
        WorkerId = s.Worker.Id,
        Lines = { new ServiceOrderLine { ServiceItemId = s.Service.Id, Name = s.Service.Name, Quantity = 1, UnitPrice = 200m, MaterialsSet = true,
            Materials = { new ServiceOrderMaterial { ProductId = 1, Quantity = 1, UnitPrice = 0m } } } }
    };

    /// <summary>An order for the customer Omar (id 1), finished with nothing paid: an invoice left on account.</summary>
    private static async Task<ServiceOrder> FinishedOnAccountAsync(Setup s)
    {
        // The customer is the first in the database, so the draft below refers to it as id 1.
        await s.Services.SeedAsync(new Customer { Name = "Omar" });
        var draft = NewOrder(s);
        draft.CustomerId = 1;
        var order = await s.Orders.SaveOrderAsync(draft, s.Admin.Id, "Admin");
        // With no PaidNow, nothing is paid at the finish and the whole 200 is left owing on the
        // invoice.
        return await s.Orders.FinishOrderAsync(new FinishOrderRequest { OrderId = order.Id, StatusId = s.Done.Id }, s.Admin.Id, "Admin");
    }

    [Fact]
    public async Task An_order_with_a_deposit_is_moved_through_statuses_finished_and_pays_its_worker()
    {
        var s = await SetUpAsync();
        await using var _ = s.Services;
        // The shift opens with 100 in the drawer, which the expected balance below includes.
        var shift = await s.Services.OpenShiftAsync(100m, s.Admin.Id);

        var order = await s.Orders.SaveOrderAsync(NewOrder(s), s.Admin.Id, "Admin");
        Assert.Equal(s.Open.Id, order.StatusId);
        Assert.Equal(200m, order.Total);
        order = await s.Orders.AddDepositAsync(order.Id, 50m, null, s.Admin.Id, "Admin");
        // Moving into the status that deducts stock takes the material out at that point: 5 − 1 =
        // 4.
        order = await s.Orders.ChangeStatusAsync(order.Id, s.InWork.Id, null, s.Admin.Id, "Admin");
        Assert.Equal(s.InWork.Id, order.StatusId);
        await using (var db = await s.Services.GetRequiredService<IDbContextFactory<JalneVikDbContext>>().CreateDbContextAsync())
            Assert.Equal(4m, (await db.Products.SingleAsync()).Quantity); // the line's material, set in place of the service's own resource
        // The 150 paid here with the 50 deposit covers the 200 total.
        order = await s.Orders.FinishOrderAsync(new FinishOrderRequest { OrderId = order.Id, StatusId = s.Done.Id, PaidNow = 150m }, s.Admin.Id, "Admin");

        Assert.NotNull(order.ClosedAt);
        Assert.NotNull(order.InvoiceId);
        var receipt = await s.Orders.GetReceiptAsync(order.Id);
        Assert.Equal(200m, receipt.PaidTotal);
        // The deposit (50) and the rest paid at the finish (150) are both in the drawer, and the
        // shift's movements add up to them.
        Assert.Equal(300m, (await s.Services.GetRequiredService<ICashDrawerService>().GetSessionSummaryAsync(shift.Id))!.ExpectedBalance);
        // The expected balance of 300 is the opening 100 plus 50 and 150; the transactions sum of
        // 200 leaves the opening amount out.
        Assert.Equal(200m, (await s.Services.GetRequiredService<ICashDrawerService>().GetSessionDetailsAsync(shift.Id))!.Transactions.Sum(t => t.Amount));
        var line = Assert.Single(await s.Services.GetRequiredService<IWorkerEarningsService>().GetLinesAsync(s.Worker.Id, DateTime.Today, DateTime.Today));
        // The commission is 10 percent of the 200 line.
        Assert.Equal(20m, line.Commission);
    }

    [Fact]
    public async Task A_deposit_that_pays_the_whole_order_is_counted_once_in_the_drawer()
    {
        var s = await SetUpAsync();
        await using var _ = s.Services;
        var shift = await s.Services.OpenShiftAsync(100m, s.Admin.Id);
        var order = await s.Orders.SaveOrderAsync(NewOrder(s), s.Admin.Id, "Admin");
        // The deposit pays the whole 200, so the finish has nothing left to take.
        await s.Orders.AddDepositAsync(order.Id, 200m, null, s.Admin.Id, "Admin");

        await s.Orders.FinishOrderAsync(new FinishOrderRequest { OrderId = order.Id, StatusId = s.Done.Id }, s.Admin.Id, "Admin");

        // 300 = 100 opening + 200 deposit; had the deposit been booked again at the finish, the
        // balance would be 500.
        Assert.Equal(300m, (await s.Services.GetRequiredService<ICashDrawerService>().GetSessionSummaryAsync(shift.Id))!.ExpectedBalance);
        Assert.Equal(200m, (await s.Services.GetRequiredService<ICashDrawerService>().GetSessionDetailsAsync(shift.Id))!.Transactions.Sum(t => t.Amount));
    }

    [Fact]
    public async Task A_finished_order_takes_its_service_part_from_stock_once_and_names_it_on_the_invoice()
    {
        var s = await SetUpAsync();
        await using var _ = s.Services;
        await s.Services.OpenShiftAsync(0m, s.Admin.Id);
        var order = await s.Orders.SaveOrderAsync(NewOrder(s), s.Admin.Id, "Admin");

        // The order goes straight to the closing status without passing the stock status, and
        // stock still drops by one: 5 − 1 = 4.
        order = await s.Orders.FinishOrderAsync(new FinishOrderRequest { OrderId = order.Id, StatusId = s.Done.Id, PaidNow = 200m }, s.Admin.Id, "Admin");

        await using var db = await s.Services.GetRequiredService<IDbContextFactory<JalneVikDbContext>>().CreateDbContextAsync();
        Assert.Equal(4m, (await db.Products.SingleAsync()).Quantity);
        // The material appears on the invoice under the product's name.
        Assert.Contains("Screen", await db.InvoiceItems.Where(i => i.InvoiceId == order.InvoiceId).Select(i => i.ProductName).ToListAsync());
    }

    [Fact]
    public async Task A_part_line_is_invoiced_at_its_products_purchase_price()
    {
        var s = await SetUpAsync();
        await using var _ = s.Services;
        // A part line refers to the product itself and is sold at its retail price of 80.
        var order = await s.Orders.SaveOrderAsync(new ServiceOrder { Lines = { new ServiceOrderLine { ProductId = 1, Name = "Screen", Quantity = 1, UnitPrice = 80m } } }, s.Admin.Id, "Admin");

        order = await s.Orders.FinishOrderAsync(new FinishOrderRequest { OrderId = order.Id, StatusId = s.Done.Id, PaidNow = 80m }, s.Admin.Id, "Admin");

        await using var db = await s.Services.GetRequiredService<IDbContextFactory<JalneVikDbContext>>().CreateDbContextAsync();
        // The cost is the product's purchase price of 50, not the 80 the line sells for.
        Assert.Equal(50m, (await db.InvoiceItems.SingleAsync(i => i.InvoiceId == order.InvoiceId)).CostPrice);
    }

    [Fact]
    public async Task An_agreed_total_below_the_lines_is_invoiced_as_a_discount_and_one_above_as_its_own_item()
    {
        var s = await SetUpAsync();
        await using var _ = s.Services;
        await s.Services.OpenShiftAsync(0m, s.Admin.Id);
        // Both orders have 200 in lines; one is agreed 20 lower and the other 30 higher.
        var below = NewOrder(s); below.Adjustment = -20m;
        var above = NewOrder(s); above.Adjustment = 30m;
        below = await s.Orders.SaveOrderAsync(below, s.Admin.Id, "Admin");
        above = await s.Orders.SaveOrderAsync(above, s.Admin.Id, "Admin");

        below = await s.Orders.FinishOrderAsync(new FinishOrderRequest { OrderId = below.Id, StatusId = s.Done.Id, PaidNow = 180m }, s.Admin.Id, "Admin");
        above = await s.Orders.FinishOrderAsync(new FinishOrderRequest { OrderId = above.Id, StatusId = s.Done.Id, PaidNow = 230m }, s.Admin.Id, "Admin");

        await using var db = await s.Services.GetRequiredService<IDbContextFactory<JalneVikDbContext>>().CreateDbContextAsync();
        var cut = await db.Invoices.SingleAsync(i => i.Id == below.InvoiceId);
        // 200 − 20 = 180, so the cut shows as a discount of 20 on a subtotal of 200.
        Assert.Equal((200m, 20m, 180m), (cut.SubTotal, cut.DiscountAmount, cut.Total));
        var raised = await db.Invoices.Include(i => i.Items).SingleAsync(i => i.Id == above.InvoiceId);
        // The 30 raise is not a discount: the invoice totals 230 and its items add up to 230, so
        // the raise is an item of its own.
        Assert.Equal((230m, 230m), (raised.Total, raised.Items.Sum(i => i.Total)));
    }

    [Fact]
    public async Task With_the_drawer_off_a_finish_paid_in_cash_books_the_invoice_without_a_shift()
    {
        var s = await SetUpAsync();
        await using var _ = s.Services;
        // No shift is opened in this test.
        var order = await s.Orders.SaveOrderAsync(NewOrder(s), s.Admin.Id, "Admin");

        order = await s.Orders.FinishOrderAsync(new FinishOrderRequest { OrderId = order.Id, StatusId = s.Done.Id, PaidNow = 200m }, s.Admin.Id, "Admin");

        Assert.NotNull(order.InvoiceId);
        Assert.Equal(200m, (await s.Orders.GetReceiptAsync(order.Id)).PaidTotal);
    }

    [Fact]
    public Task East_of_UTC_a_finish_paid_in_cash_counts_in_the_open_shifts_cash_sales() => JalneVik.Tests.Reports.ReportsTests.EastOfUtcAsync(async () =>
    {
        var s = await SetUpAsync();
        await using var _ = s.Services;
        var shift = await s.Services.OpenShiftAsync(0m, s.Admin.Id);
        var order = await s.Orders.SaveOrderAsync(NewOrder(s), s.Admin.Id, "Admin");

        await s.Orders.FinishOrderAsync(new FinishOrderRequest { OrderId = order.Id, StatusId = s.Done.Id, PaidNow = 200m }, s.Admin.Id, "Admin");

        // The 200 paid in cash at the finish counts in the open shift's cash sales.
        Assert.Equal(200m, (await s.Services.GetRequiredService<ICashDrawerService>().GetSessionSummaryAsync(shift.Id))!.CashSales);
    });

    [Fact]
    public async Task With_a_shared_drawer_a_deposit_taken_by_another_user_goes_into_the_open_shift()
    {
        var s = await SetUpAsync();
        await using var _ = s.Services;
        var settings = s.Services.GetRequiredService<ISettingsService>();
        // The drawer is switched on and shared, so one open shift takes money from any user.
        await settings.SetSettingAsync("CashDrawer.IsEnabled", true);
        await settings.SetSettingAsync("CashDrawer.IsShared", true);
        var drawer = s.Services.GetRequiredService<ICashDrawerService>();
        var shift = await drawer.StartSessionAsync(100m, s.Admin.Id);
        // A second user with no shift of their own takes the order and the deposit.
        var other = await s.Services.GetRequiredService<IAuthService>().CreateUserAsync("5678", "Nadia", isAdmin: true);

        var order = await s.Orders.SaveOrderAsync(NewOrder(s), other.Id, "Nadia");
        await s.Orders.AddDepositAsync(order.Id, 50m, null, other.Id, "Nadia");

        // 100 opening + 50 deposit from the other user = 150 in the admin's shift.
        Assert.Equal(150m, (await drawer.GetSessionSummaryAsync(shift.Id))!.ExpectedBalance);
    }

    [Fact]
    public async Task A_rework_of_an_invoiced_order_links_back_to_it()
    {
        var s = await SetUpAsync();
        await using var _ = s.Services;
        var order = await FinishedOnAccountAsync(s);

        var rework = await s.Orders.CreateReworkAsync(order.Id, null, s.Admin.Id, "Admin");

        Assert.Equal(order.Id, rework.ReworkOfOrderId);
        Assert.Equal(s.Open.Id, rework.StatusId);
        // The rework copies the line at a price of 0.
        Assert.Equal(0m, Assert.Single(rework.Lines).UnitPrice);
        // The order list marks the rework as such.
        Assert.Contains((await s.Orders.GetOrdersAsync(new ServiceOrderFilter())), r => r.Id == rework.Id && r.IsRework);
    }

    [Fact]
    public async Task The_receipt_of_an_order_left_on_account_counts_a_payment_made_later_from_the_customer_screen()
    {
        var s = await SetUpAsync();
        await using var _ = s.Services;
        var order = await FinishedOnAccountAsync(s);

        // Paying 50 for customer 1 from the debt service, not the order service, still counts on
        // the order's receipt: 50 paid and 200 − 50 = 150 unpaid.
        await s.Services.GetRequiredService<IDebtService>().RecordPaymentAsync(1, 50m, "part", s.Admin.Id);

        var receipt = await s.Orders.GetReceiptAsync(order.Id);
        Assert.Equal((50m, 150m), (receipt.PaidTotal, receipt.Unpaid));
    }

    [Fact]
    public async Task An_order_closed_without_invoice_cannot_be_reworked()
    {
        var s = await SetUpAsync();
        await using var _ = s.Services;
        var order = await s.Orders.SaveOrderAsync(NewOrder(s), s.Admin.Id, "Admin");
        // CreateInvoice false closes the order without an invoice, and a rework of such an order
        // throws ArgumentException.
        order = await s.Orders.FinishOrderAsync(new FinishOrderRequest { OrderId = order.Id, StatusId = s.Done.Id, CreateInvoice = false }, s.Admin.Id, "Admin");

        await Assert.ThrowsAsync<ArgumentException>(() => s.Orders.CreateReworkAsync(order.Id, null, s.Admin.Id, "Admin"));
    }

    [Fact]
    public async Task An_order_closed_without_a_sale_earns_its_worker_no_commission()
    {
        var s = await SetUpAsync();
        await using var _ = s.Services;
        var order = await s.Orders.SaveOrderAsync(NewOrder(s), s.Admin.Id, "Admin");
        await s.Orders.FinishOrderAsync(new FinishOrderRequest { OrderId = order.Id, StatusId = s.Done.Id, CreateInvoice = false }, s.Admin.Id, "Admin");

        // Closed without an invoice, the order yields no earnings lines for its worker today.
        Assert.Empty(await s.Services.GetRequiredService<IWorkerEarningsService>().GetLinesAsync(s.Worker.Id, DateTime.Today, DateTime.Today));
    }

    [Fact]
    public async Task An_order_with_no_lines_is_refused()
    {
        var s = await SetUpAsync();
        await using var _ = s.Services;

        // An order with no lines throws ArgumentException on save.
        await Assert.ThrowsAsync<ArgumentException>(() => s.Orders.SaveOrderAsync(new ServiceOrder(), s.Admin.Id, "Admin"));
    }

    [Fact]
    public async Task An_edit_made_on_an_older_copy_of_the_order_is_refused()
    {
        var s = await SetUpAsync();
        await using var _ = s.Services;
        var order = await s.Orders.SaveOrderAsync(NewOrder(s), s.Admin.Id, "Admin");
        // This copy is read before the second save, so after that save it is out of date and
        // saving it throws ArgumentException.
        var stale = await s.Orders.GetOrderAsync(order.Id);
        await s.Orders.SaveOrderAsync(order, s.Admin.Id, "Admin");

        await Assert.ThrowsAsync<ArgumentException>(() => s.Orders.SaveOrderAsync(stale!, s.Admin.Id, "Admin"));
    }

    [Fact]
    public async Task A_deposit_above_the_order_total_is_refused()
    {
        var s = await SetUpAsync();
        await using var _ = s.Services;
        var order = await s.Orders.SaveOrderAsync(NewOrder(s), s.Admin.Id, "Admin");

        // 250 is above the 200 total, so the deposit throws ArgumentException.
        await Assert.ThrowsAsync<ArgumentException>(() => s.Orders.AddDepositAsync(order.Id, 250m, null, s.Admin.Id, "Admin"));
    }
}
