using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Tests.Application;
using JalneVik.Tests.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace JalneVik.Tests.ServiceOrders;

[Collection(DataFolderCollection.Name)]
public class FloorsTests
{
    [Fact]
    public async Task A_floor_with_three_tables_keeps_its_layout_and_map_size()
    {
        await using var sp = await ApplicationContainer.CreateAsync();
        var auth = sp.GetRequiredService<IAuthService>();
        var admin = await auth.CreateUserAsync("1234", "Admin", "Manager", isAdmin: true);
        await auth.LoginAsync(admin.Id, "1234");
        var floors = sp.GetRequiredService<IFloorService>();

        var floor = await floors.SaveFloorAsync(new Floor { Name = "Hall" });
        var tables = await floors.AddTablesAsync(floor.Id, 1, 3);
        tables[1].PosX = 300; tables[1].PosY = -5;
        await floors.SaveLayoutAsync(tables);
        await floors.SaveMapSizeAsync(floor.Id, 1200.4, 800);

        var saved = Assert.Single(await floors.GetAllAsync());
        Assert.Equal(3, saved.Tables.Count);
        var two = saved.Tables.Single(t => t.Name == "2");
        Assert.Equal((300d, 0d), (two.PosX, two.PosY));
        Assert.Equal((1200d, 800d), (saved.MapWidth, saved.MapHeight));
    }

    [Fact]
    public async Task A_table_number_used_on_another_floor_is_skipped_when_adding_a_range()
    {
        await using var sp = await ApplicationContainer.CreateAsync();
        var floors = sp.GetRequiredService<IFloorService>();
        var hall = await floors.SaveFloorAsync(new Floor { Name = "Hall" });
        var terrace = await floors.SaveFloorAsync(new Floor { Name = "Terrace" });
        await floors.AddTablesAsync(hall.Id, 1, 2);

        var added = await floors.AddTablesAsync(terrace.Id, 2, 4);

        Assert.Equal(new[] { "3", "4" }, added.Select(t => t.Name));
    }
}
