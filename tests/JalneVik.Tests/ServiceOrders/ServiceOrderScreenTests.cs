/*
 * Drives the service orders screen and the worker earnings screen through view models taken from
 * the full application container, checking what a user sees after taking, searching, reopening and
 * paying out orders. Each test builds its own app, signs in the admin, seeds catalog entries or
 * rows, then acts through view model commands and reads back both view model state and service
 * results. A screen's LoadAsync runs before the commands that use its lists of services, workers
 * or statuses. Where parsing depends on culture, the current culture is swapped around that step
 * and put back in a finally block, so later tests in the collection run under the culture they
 * started with.
 */
using JalneVik.Desktop.ViewModels.ServiceOrders;

namespace JalneVik.Tests.ServiceOrders;

/// <summary>The service orders and worker earnings screens through their view models as the container builds them.</summary>
[Collection(DataFolderCollection.Name)]
public class ServiceOrderScreenTests
{
    [Fact]
    public async Task An_order_taken_on_the_screen_with_a_deposit_is_finished_and_shows_in_the_worker_earnings()
    {
        var services = await ApplicationContainer.BuildAppAsync();
        var admin = await services.SignInAdminAsync();
        await services.OpenShiftAsync(0m, admin.Id);
        var catalog = services.GetRequiredService<IServicesCatalogService>();
        // A 10 percent commission on the 200 service is what gives the worker the balance of 20
        // checked at the end: 200 × 10% = 20.
        var worker = await catalog.SaveWorkerAsync(new Worker { Name = "Sami", CommissionType = CommissionType.Percentage, CommissionValue = 10m });
        await catalog.SaveServiceAsync(new ServiceItem { Name = "Screen repair", Price = 200m });

        var screen = services.GetRequiredService<ServiceOrdersViewModel>();
        await screen.LoadAsync();
        await screen.NewOrderCommand.ExecuteAsync(null);
        var editor = screen.Editor!;
        // Picking a service starts an asynchronous add that is awaited through ServiceAdding, so
        // the line is in place before the worker and deposit are set and the order is saved.
        editor.PickedService = editor.Services.Single();
        await editor.ServiceAdding;
        editor.WorkerId = worker!.Id;
        // Typed with a decimal comma, under a culture whose comma groups thousands.
        editor.DepositText = "50,0";
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // Under en-US grouping, "50,0" would read as 500, which is more than the 200 order; the
        // payment sum check below expects 50, so the editor must read the comma as a decimal mark.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("en-US");
        try { await screen.SaveCommand.ExecuteAsync(null); }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }

        var row = Assert.Single(screen.Items);
        var order = (await services.GetRequiredService<IServiceOrderService>().GetOrderAsync(row.Id))!;
        // The deposit entered on the editor is stored as a payment on the order, so the payments
        // of the saved order add up to it.
        Assert.Equal(50m, order.Payments.Sum(p => p.Amount));
        // The first status marked IsClosed is used to finish the order; which closed status it is
        // does not matter here.
        var closed = (await catalog.GetOrderStatusesAsync()).First(s => s.IsClosed);
        // Paying 150 at the finish on top of the 50 deposit covers the whole 200.
        await services.GetRequiredService<IServiceOrderService>().FinishOrderAsync(
            new JalneVik.Application.DTOs.FinishOrderRequest { OrderId = order.Id, StatusId = closed.Id, PaidNow = 150m }, admin.Id, "Admin");

        var earnings = services.GetRequiredService<WorkerEarningsViewModel>();
        await earnings.LoadAsync();
        Assert.Equal("Sami", Assert.Single(earnings.Items).Name);
        // The balance is the commission of 20 with nothing paid out yet; TotalsText is matched as
        // text, so this check also depends on how the totals are formatted.
        Assert.Equal(20m, earnings.Items[0].Balance);
        Assert.Contains("20.00", earnings.TotalsText);
    }

    [Fact]
    public async Task The_order_list_finds_a_customer_typed_in_another_letter_case()
    {
        var services = await ApplicationContainer.BuildAppAsync();
        var admin = await services.SignInAdminAsync();
        // The customer is the first row in this app's database, and the order below refers to it
        // as CustomerId 1.
        await services.SeedAsync(new Customer { Name = "Ali" });
        var screen = services.GetRequiredService<ServiceOrdersViewModel>();
        // The screen is loaded before the order exists, so the refresh below has to fetch it.
        await screen.LoadAsync();
        await services.GetRequiredService<IServiceOrderService>().SaveOrderAsync(new ServiceOrder
        {
            CustomerId = 1, Lines = { new ServiceOrderLine { Name = "Fix", Quantity = 1, UnitPrice = 10m } }
        }, admin.Id, "Admin");

        // The query is lower case while the stored name is "Ali", so the list must match without
        // regard to letter case.
        screen.SearchQuery = "ali";
        await screen.RefreshCommand.ExecuteAsync(null);

        Assert.Equal("Ali", Assert.Single(screen.Items).Customer);
    }

    [Fact]
    public async Task An_order_opened_after_its_worker_was_deactivated_still_offers_that_worker()
    {
        var services = await ApplicationContainer.BuildAppAsync();
        var admin = await services.SignInAdminAsync();
        var catalog = services.GetRequiredService<IServicesCatalogService>();
        var worker = (await catalog.SaveWorkerAsync(new Worker { Name = "Sami" }))!;
        var screen = services.GetRequiredService<ServiceOrdersViewModel>();
        await screen.LoadAsync();
        await services.GetRequiredService<IServiceOrderService>().SaveOrderAsync(new ServiceOrder
        {
            WorkerId = worker.Id, Lines = { new ServiceOrderLine { Name = "Fix", Quantity = 1, UnitPrice = 10m } }
        }, admin.Id, "Admin");
        // The worker is deactivated only after the order is saved with it; the editor must still
        // list that worker so the order keeps its WorkerId when opened.
        worker.IsActive = false;
        await catalog.SaveWorkerAsync(worker);

        await screen.RefreshCommand.ExecuteAsync(null);
        await screen.OpenOrderCommand.ExecuteAsync(Assert.Single(screen.Items));

        Assert.Contains(screen.Editor!.Workers, w => w.Id == worker.Id);
        Assert.Equal(worker.Id, screen.Editor.WorkerId);
    }

    [Fact]
    public async Task An_order_opened_after_its_status_was_deactivated_still_shows_that_status()
    {
        var services = await ApplicationContainer.BuildAppAsync();
        var admin = await services.SignInAdminAsync();
        var catalog = services.GetRequiredService<IServicesCatalogService>();
        var screen = services.GetRequiredService<ServiceOrdersViewModel>();
        await screen.LoadAsync();
        var status = (await catalog.SaveOrderStatusAsync(new ServiceOrderStatus { Name = "Waiting parts", SortOrder = 3 }))!;
        await services.GetRequiredService<IServiceOrderService>().SaveOrderAsync(new ServiceOrder
        {
            StatusId = status.Id, Lines = { new ServiceOrderLine { Name = "Fix", Quantity = 1, UnitPrice = 10m } }
        }, admin.Id, "Admin");
        status.IsActive = false;
        await catalog.SaveOrderStatusAsync(status);

        // Loading again picks up the order saved after the first load.
        await screen.LoadAsync();
        await screen.OpenOrderCommand.ExecuteAsync(Assert.Single(screen.Items));

        // The deactivated status is still resolved for the order, so the editor shows its name.
        Assert.Equal("Waiting parts", screen.Editor!.CurrentStatus?.Name);
    }

    [Fact]
    public void A_part_row_under_a_decimal_comma_culture_totals_its_quantity_and_price()
    {
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // fr-FR writes decimals with a comma, which is what the row's text field is tested
        // against.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
        try
        {
            // Quantity 1.5 at price 2.5 gives a total of 3.75; the two callbacks are no-ops for
            // this test.
            var row = new OrderMaterialRowViewModel(_ => { }, 1, "Screw", 1.5m, 2.5m, () => { });
            Assert.Equal(3.75m, row.Total);
            // Under fr-FR "2,5" is read as 2.5, so the total becomes 2.5 × 2.5 = 6.25.
            row.QuantityText = "2,5";
            Assert.Equal(6.25m, row.Total);
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public async Task A_worker_is_paid_his_balance_from_the_worker_earnings_screen()
    {
        var services = await ApplicationContainer.BuildAppAsync();
        var admin = await services.SignInAdminAsync();
        var worker = new Worker { Name = "Omar" };
        // The invoice is seeded with the worker so its id exists before the order below refers to
        // it.
        var invoice = new Invoice { InvoiceNumber = "SO-1", UserId = admin.Id };
        await services.SeedAsync(worker, invoice);
        // The order is seeded already closed and invoiced, with a commission of 12 set on its
        // line, without going through the order service.
        await services.SeedAsync(new ServiceOrder
        {
            OrderNumber = 1, ClosedAt = DateTime.UtcNow, InvoiceId = invoice.Id, Status = new ServiceOrderStatus { Name = "Done" },
            Lines = { new ServiceOrderLine { Name = "Fix", LineTotal = 100m, CommissionAmount = 12m, CommissionWorkerId = worker.Id } }
        });

        var earnings = services.GetRequiredService<WorkerEarningsViewModel>();
        await earnings.LoadAsync();
        earnings.OpenPayCommand.Execute(Assert.Single(earnings.Items));
        // Opening the pay form fills in the whole balance, written as "12" with no decimals.
        Assert.Equal("12", earnings.PayAmountText);
        await earnings.ConfirmPayCommand.ExecuteAsync(null);

        // Paying the full balance leaves it at zero on the row.
        Assert.StartsWith("0.00", Assert.Single(earnings.Items).BalanceDisplay);
        // The payout is recorded today, so a query over today alone returns exactly the one payout
        // of 12.
        Assert.Equal(12m, Assert.Single(await services.GetRequiredService<IWorkerEarningsService>().GetPayoutsAsync(worker.Id, DateTime.Today, DateTime.Today)).Amount);
    }
}
