/*
 * Reuses the point-of-sale test setup to open a shop, then rebuilds the desktop service container
 * and uses its stations view model. A row added and saved there is checked against the shop's own
 * station service and against a newly resolved screen.
 */
using JalneVik.Desktop;
using JalneVik.Desktop.ViewModels.Stations;
using JalneVik.Tests.POS;

namespace JalneVik.Tests.Stations;

/// <summary>The stations screen saves a new station, and a fresh screen lists it.</summary>
[Collection(DataFolderCollection.Name)]
public class StationsScreenTests
{
    [Fact]
    public async Task A_station_added_and_saved_on_the_screen_is_listed_again()
    {
        var shop = await PosSaleTests.OpenShopAsync();
        // The desktop container is rebuilt after the shop opens, and App.Services is read from it
        // below.
        App.BuildServices();
        var screen = App.Services.GetRequiredService<StationsViewModel>();
        await screen.LoadAsync();

        screen.AddCommand.Execute(null);
        var row = screen.Items.Last();
        row.Name = "Grill";
        row.PrinterIp = "127.0.0.1";
        await row.SaveCommand.ExecuteAsync(null);

        // Reading through the shop's services, not App.Services, checks that the saved row is
        // stored where the shop sees it, and that it is the only one.
        Assert.Equal("Grill", Assert.Single(await shop.Services.GetRequiredService<IStationService>().GetAllAsync(true)).Name);
        var again = App.Services.GetRequiredService<StationsViewModel>();
        await again.LoadAsync();
        Assert.Equal("127.0.0.1", Assert.Single(again.Items).PrinterIp);
    }
}
