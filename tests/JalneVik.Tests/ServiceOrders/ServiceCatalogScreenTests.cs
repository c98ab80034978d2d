/*
 * Drives the worker, service and order-status screens through the view models a freshly built
 * container gives, after the admin signs in. Each test reads its result back through
 * IServicesCatalogService rather than through the screens. The last two tests go straight to the
 * services, first to show how a worker's commission reaches an order line, then to check that a
 * view-only right blocks a delete.
 */
using JalneVik.Application.Services;
using JalneVik.Core.Constants;
using JalneVik.Desktop.ViewModels.ServiceCatalog;

namespace JalneVik.Tests.ServiceOrders;

/// <summary>The service catalog screens through their view models as the program's container builds them.</summary>
[Collection(DataFolderCollection.Name)]
public class ServiceCatalogScreenTests
{
    [Fact]
    public async Task A_worker_with_a_commission_a_service_with_a_part_and_a_stock_status_are_defined()
    {
        var services = await ApplicationContainer.BuildAppAsync();
        // The seeded product is the part that the service's resource line refers to below, by
        // product id 1.
        await services.SeedAsync(new Product { Name = "Screen", RetailPrice = 80m, Quantity = 5m });
        await services.SignInAdminAsync();

        var workers = services.GetRequiredService<WorkersViewModel>();
        workers.AddCommand.Execute(null);
        workers.Form!.Name = "Sami";
        // The later assertion shows that type index 1 saves as CommissionType.Percentage.
        workers.Form.Commission.TypeIndex = 1;
        // A percent above 100 is refused by the form, which stays open.
        workers.Form.Commission.ValueText = "150";
        await workers.SaveFormCommand.ExecuteAsync(null);
        // While the form is refused, the dialog stays open and no worker reaches the catalog.
        Assert.True(workers.IsDialogOpen);
        Assert.Empty(await services.GetRequiredService<IServicesCatalogService>().GetWorkersAsync());
        // The same open form is corrected and saved again, so the worker is stored once with 10.
        workers.Form.Commission.ValueText = "10";
        await workers.SaveFormCommand.ExecuteAsync(null);

        var catalog = services.GetRequiredService<ServicesViewModel>();
        catalog.AddCommand.Execute(null);
        catalog.Form!.Name = "Screen repair";
        catalog.Form.PriceText = "200";
        // The resource is added by product id and name directly on the form; the assertion expects
        // product id 1.
        catalog.Form.AddResource(1, "Screen");
        await catalog.SaveFormCommand.ExecuteAsync(null);

        var statuses = services.GetRequiredService<OrderStatusesViewModel>();
        statuses.AddCommand.Execute(null);
        statuses.Form!.Name = "Parts fitted";
        statuses.Form.DeductsStock = true;
        await statuses.SaveFormCommand.ExecuteAsync(null);

        var saved = services.GetRequiredService<IServicesCatalogService>();
        var worker = Assert.Single(await saved.GetWorkersAsync());
        Assert.Equal((CommissionType.Percentage, 10m), (worker.CommissionType, worker.CommissionValue));
        var service = Assert.Single(await saved.GetServicesAsync());
        Assert.Equal((200m, 1), (service.Price, Assert.Single(service.Resources).ProductId));
        Assert.Contains(await saved.GetOrderStatusesAsync(), s => s.Name == "Parts fitted" && s.DeductsStock);
    }

    [Fact]
    public async Task A_service_option_keeps_the_price_typed_with_a_decimal_point()
    {
        var services = await ApplicationContainer.BuildAppAsync();
        await services.SignInAdminAsync();

        var catalog = services.GetRequiredService<ServicesViewModel>();
        catalog.AddCommand.Execute(null);
        catalog.Form!.Name = "Diagnostics";
        catalog.Form.PriceText = "50";
        catalog.Form.AddOptionCommand.Execute(null);
        catalog.Form.Options[0].Name = "Express";
        // "12.50" typed with a decimal point is saved as 12.5.
        catalog.Form.Options[0].PriceText = "12.50";
        await catalog.SaveFormCommand.ExecuteAsync(null);

        var service = Assert.Single(await services.GetRequiredService<IServicesCatalogService>().GetServicesAsync());
        Assert.Equal(12.5m, Assert.Single(service.Options).Price);
    }

    [Fact]
    public async Task A_service_added_without_a_commission_leaves_the_workers_rate_on_its_orders()
    {
        var services = await ApplicationContainer.BuildAppAsync();
        var admin = await services.SignInAdminAsync();
        var worker = await services.GetRequiredService<IServicesCatalogService>().SaveWorkerAsync(
            new Worker { Name = "Sami", CommissionType = CommissionType.Percentage, CommissionValue = 10m });

        var catalog = services.GetRequiredService<ServicesViewModel>();
        catalog.AddCommand.Execute(null);
        catalog.Form!.Name = "Screen repair";
        catalog.Form.PriceText = "200";
        await catalog.SaveFormCommand.ExecuteAsync(null);

        var service = Assert.Single(await services.GetRequiredService<IServicesCatalogService>().GetServicesAsync());
        // The order names the worker but the service carries no commission of its own, so the
        // line's commission comes from the worker's 10 percent.
        var order = await services.GetRequiredService<IServiceOrderService>().SaveOrderAsync(new ServiceOrder
        {
            WorkerId = worker!.Id,
            Lines = { new ServiceOrderLine { ServiceItemId = service.Id, Name = service.Name, Quantity = 1, UnitPrice = 200m } }
        }, admin.Id, "Admin");
        // 10 percent of 1 × 200 gives 20.
        Assert.Equal(20m, Assert.Single(order.Lines).CommissionAmount);
    }

    [Fact]
    public async Task A_user_who_may_only_view_the_catalog_cannot_delete_a_worker()
    {
        var services = await ApplicationContainer.BuildAppAsync();
        await services.SignInAdminAsync();
        var catalog = services.GetRequiredService<IServicesCatalogService>();
        var worker = await catalog.SaveWorkerAsync(new Worker { Name = "Sami" });
        var auth = services.GetRequiredService<IAuthService>();
        // The clerk holds only the right to view the catalog.
        var clerk = await auth.CreateUserAsync("5678", "Clerk", permissions: new Dictionary<string, bool> { [PermissionKeys.ServicesCatalogView] = true });
        // Signing in as the clerk changes the user the earlier resolved catalog service acts for,
        // in the same container.
        await auth.LoginAsync(clerk.Id, "5678");

        // The delete throws PermissionDeniedException and the worker is still there afterwards.
        await Assert.ThrowsAsync<PermissionDeniedException>(() => catalog.DeleteWorkerAsync(worker.Id));
        Assert.Single(await catalog.GetWorkersAsync());
    }
}
