/*
 * Sets the drawer's connection to a network address served by a fake printer. It then runs the
 * sale screen's open-drawer command on a shop from PosSaleTests.OpenShopAsync and compares the
 * bytes the fake received with the expected five.
 */
using JalneVik.Core.Constants;
using JalneVik.Desktop.Services;
using JalneVik.Tests.Printing;

namespace JalneVik.Tests.POS;

/// <summary>The sale screen's drawer command kicks the drawer at its network address.</summary>
[Collection(DataFolderCollection.Name)]
public class CashDrawerButtonTests
{
    [Fact]
    public async Task The_drawer_command_kicks_the_drawer()
    {
        var shop = await PosSaleTests.OpenShopAsync();
        // The fake is disposed at the end of the test through using.
        using var drawer = new PrintingTests.FakePrinter();
        var settings = shop.Services.GetRequiredService<ISettingsService>();
        await settings.SetSettingAsync(SettingsKeys.CashDrawerConnectionType, CashDrawerConnectionTypes.Network);
        await settings.SetSettingAsync(SettingsKeys.CashDrawerIpAddress, drawer.Address);

        // The command reads the two settings just saved, so they must be stored before it runs.
        await shop.Pos.OpenCashDrawerCommand.ExecuteAsync(null);

        // JobAsync returns the bytes the fake received from the command.
        Assert.Equal(new byte[] { 0x1B, 0x70, 0x00, 0x19, 0xFA }, await drawer.JobAsync());
    }
}
