using System.Net;
using System.Net.Sockets;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Desktop;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.POS;
using JalneVik.Tests.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace JalneVik.Tests.POS;

/// <summary>
/// An order with a line note goes to the kitchen station under a reserved order number, which the
/// paid invoice keeps. Restaurant mode comes from the business profile, whose service is not in the
/// build (its trial strings): a restaurant profile stands in for it here.
/// </summary>
[Collection(DataFolderCollection.Name)]
public class StationTicketTests
{
    private sealed class Profile : IBusinessProfileService
    {
        public bool Restaurant = true;
        public BusinessType Current => default;
        public bool UsesWholesale => true;
        public bool UsesPackaging => true;
        public bool UsesWeight => true;
        public bool UsesProductReference => true;
        public bool UsesPosCategoryTabs => false;
        public bool UsesBarcode => true;
        public bool UsesPrintCenter => true;
        public bool UsesOrderDetails => Restaurant;
        public bool UsesProforma => true;
        public bool UsesPurchaseOrders => true;
        public bool UsesSuppliers => true;
        public bool UsesZakat => true;
        public bool UsesVariants => false;
        public bool UsesServiceOrders => false;
        public IReadOnlyList<BusinessType> AvailableTypes => [];
        public bool IsAvailable(BusinessType type) => true;
        public Task<BusinessType> LoadAsync() => Task.FromResult(Current);
        public Task SetAsync(BusinessType type) => Task.CompletedTask;
        public event EventHandler? Changed;
        public void Close() { Restaurant = false; Changed?.Invoke(this, EventArgs.Empty); }
    }

    [Fact]
    public async Task A_kitchen_ticket_reserves_the_order_number_that_the_paid_invoice_keeps()
    {
        var profile = new Profile();
        BusinessFeatures.Instance.Attach(profile);
        try
        {
            var shop = await PosSaleTests.OpenShopAsync();
            App.BuildServices();
            var kitchen = new TcpListener(IPAddress.Loopback, 0);
            kitchen.Start();
            var job = Task.Run(async () =>
            {
                using var client = await kitchen.AcceptTcpClientAsync();
                using var bytes = new MemoryStream();
                await client.GetStream().CopyToAsync(bytes);
                return bytes.Length;
            });
            await shop.Services.GetRequiredService<IStationService>().CreateAsync(new Station
            {
                Name = "Grill", IncludeAllItems = true, PrinterIp = $"127.0.0.1:{((IPEndPoint)kitchen.LocalEndpoint).Port}"
            });

            await PosSaleTests.ScanAsync(shop.Pos, "1001");
            shop.Pos.InvoiceItems.Single().Notes = "no sugar";
            await shop.Pos.PrintToStationsCommand.ExecuteAsync(null);

            Assert.True(await job.WaitAsync(TimeSpan.FromSeconds(20)) > 0);
            kitchen.Stop();
            Assert.Equal(1, shop.Pos.ReservedOrderNumber);
            await shop.Pos.PayCashCommand.ExecuteAsync(null);
            var invoice = Assert.Single(await shop.Services.GetRequiredService<IInvoiceService>().GetTodayInvoicesAsync());
            Assert.Equal(1, invoice.OrderNumber);
        }
        finally
        {
            profile.Close();
        }
    }
}
