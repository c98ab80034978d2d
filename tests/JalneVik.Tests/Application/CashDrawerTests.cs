/*
 * Drives the cash-drawer service directly with a signed-in admin: a shift opened and closed with
 * its stored balances, and a movement recorded with the drawer off and stored without a shift.
 */
namespace JalneVik.Tests.Application;

/// <summary>
/// xUnit runs the tests of one collection one after another, so no two of these tests, each
/// starting from a fresh database, run at once.
/// </summary>
[Collection(DataFolderCollection.Name)]
public class CashDrawerTests
{
    [Fact]
    public async Task A_drawer_shift_is_opened_and_closed_with_its_variance()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, admin) = await root.LoggedInAsync();
        var drawer = sp.GetRequiredService<ICashDrawerService>();

        var session = await sp.OpenShiftAsync(100m, admin.Id);
        await Assert.ThrowsAsync<InvalidOperationException>(() => drawer.StartSessionAsync(50m, admin.Id));
        await drawer.EndSessionAsync(session.Id, 90m);

        Assert.False(await drawer.HasOpenSessionAsync(admin.Id));
        var closed = Assert.Single(await drawer.GetSessionHistoryAsync(admin.Id));
        // No movements were recorded, so the expected balance is the opening 100, and counting 90
        // gives 90 - 100 = -10.
        Assert.Equal(100m, closed.ExpectedBalance);
        Assert.Equal(-10m, closed.Variance);
    }

    [Fact]
    public async Task With_the_drawer_off_a_movement_without_a_shift_is_recorded()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (sp, _) = await root.LoggedInAsync();
        await sp.GetRequiredService<ISettingsService>().SetSettingAsync("CashDrawer.IsEnabled", false);

        // No shift is open, so session id 0 is passed; the stored movement's shift id comes back
        // null.
        await sp.GetRequiredService<ICashDrawerService>().RecordTransactionAsync(0, 5m, CashDrawerTransactionType.ManualIn, "float");

        await using var db = await sp.GetRequiredService<Microsoft.EntityFrameworkCore.IDbContextFactory<JalneVik.Infrastructure.Data.JalneVikDbContext>>().CreateDbContextAsync();
        Assert.Null(Assert.Single(db.CashDrawerTransactions).CashDrawerSessionId);
    }
}
