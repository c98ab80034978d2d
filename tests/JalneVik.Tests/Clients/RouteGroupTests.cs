using System.Net.Http.Json;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Tests.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace JalneVik.Tests.Clients;

/// <summary>
/// One call per route group through the *ServiceHttp client the Client role registers, for the
/// groups whose services the host's container registers.
/// </summary>
[Collection(DataFolderCollection.Name)]
public class RouteGroupTests : IClassFixture<HostFixture>
{
    private readonly HostFixture _host;

    public RouteGroupTests(HostFixture host) => _host = host;

    public static TheoryData<string> Groups => new()
    {
        "charge-types", "suppliers", "inventory", "cash-drawer", "expenses", "invoices", "loyalty",
        "worker-earnings", "product-variants",
    };

    [Theory]
    [MemberData(nameof(Groups))]
    public async Task The_client_reaches_its_route_group(string group)
    {
        var t = await _host.SignedInTerminalAsync();
        var userId = t.GetRequiredService<IUserSession>().CurrentUser!.Id;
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
                Assert.NotNull(await t.GetRequiredService<IInventoryService>().GetLowStockProductsAsync());
                break;
            case "cash-drawer":
                var drawer = t.GetRequiredService<ICashDrawerService>();
                // The drawer is off until a setting turns it on; posted as SettingsServiceHttp
                // does (that client is not in the build yet).
                (await t.GetRequiredService<HttpClient>().PostAsJsonAsync("api/settings", new { Key = "CashDrawer.IsEnabled", Value = "true" })).EnsureSuccessStatusCode();
                var session = await drawer.StartSessionAsync(50m, userId);
                Assert.Equal(session.Id, (await drawer.GetCurrentSessionAsync(userId))!.Id);
                break;
            case "expenses":
                var expenses = t.GetRequiredService<IExpenseService>();
                await expenses.AddExpenseAsync(12.5m, DateTime.Today, name, "Light bulbs");
                Assert.Contains(await expenses.GetCategoriesAsync(), c => c.Name == name);
                break;
            case "invoices":
                Assert.NotNull(await t.GetRequiredService<IInvoiceService>().GetByDateRangeAsync(DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1)));
                break;
            case "loyalty":
                var loyalty = t.GetRequiredService<ILoyaltyService>();
                await loyalty.SaveSettingsAsync(new LoyaltySettings { IsEnabled = true, RequiredInvoiceCount = 5 });
                Assert.Equal(5, (await loyalty.GetSettingsAsync())!.RequiredInvoiceCount);
                break;
            case "worker-earnings":
                Assert.NotNull(await t.GetRequiredService<IWorkerEarningsService>().GetEarningsAsync(DateTime.Today.AddDays(-7), DateTime.Today));
                break;
            case "product-variants":
                Assert.NotNull(await t.GetRequiredService<IProductVariantService>().GetLastReceivedOrderLinesAsync());
                break;
        }
    }
}
