namespace JalneVik.Tests.Application;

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
        Assert.Equal(100m, closed.ExpectedBalance);
        Assert.Equal(-10m, closed.Variance);
    }
}
