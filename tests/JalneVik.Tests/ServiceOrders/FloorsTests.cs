/*
 * Lays out floors and tables through IFloorService and TablesViewModel, each test using a
 * container of its own with a fresh floor. The tests read the saved floors back through the
 * service to check that the screen's edits reached storage.
 */
using JalneVik.Desktop.ViewModels.Tables;

namespace JalneVik.Tests.ServiceOrders;

[Collection(DataFolderCollection.Name)]
public class FloorsTests
{
    [Fact]
    public async Task A_floor_laid_out_with_three_tables_keeps_a_dragged_table_where_it_was_put()
    {
        var services = await ApplicationContainer.BuildAppAsync();
        var floors = services.GetRequiredService<IFloorService>();
        await floors.SaveFloorAsync(new Floor { Name = "Hall" });

        var screen = services.GetRequiredService<TablesViewModel>();
        await screen.LoadAsync();
        // The range panel takes its bounds as text; "1" to "3" adds tables named 1, 2 and 3.
        screen.OpenRangePanelCommand.Execute(null);
        screen.RangeFromText = "1";
        screen.RangeToText = "3";
        await screen.AddRangeCommand.ExecuteAsync(null);
        var two = screen.Tables.Single(t => t.Name == "2");
        two.X = 300; two.Y = 120;
        // Only the moved table is saved, and the read-back shows it at (300, 120) with all three
        // tables kept.
        await screen.SaveMovedTableAsync(two);

        var saved = Assert.Single(await floors.GetAllAsync());
        Assert.Equal(3, saved.Tables.Count);
        Assert.Equal((300d, 120d), saved.Tables.Where(t => t.Name == "2").Select(t => (t.PosX, t.PosY)).Single());
    }

    [Fact]
    public async Task A_new_floor_first_shown_keeps_the_size_of_its_map()
    {
        var services = await ApplicationContainer.BuildAppAsync();
        var floors = services.GetRequiredService<IFloorService>();
        await floors.SaveFloorAsync(new Floor { Name = "Hall" });

        var screen = services.GetRequiredService<TablesViewModel>();
        await screen.LoadAsync();
        // SetViewport is not awaited, so the map size may be stored later.
        screen.SetViewport(900, 600);

        // Polls up to 50 times, 20 ms apart (about one second), until the stored width reaches
        // 900.
        for (var i = 0; i < 50 && (await floors.GetAllAsync()).Single().MapWidth is not 900d; i++) await Task.Delay(20);
        Assert.Equal((900d, 600d), (await floors.GetAllAsync()).Select(f => (f.MapWidth, f.MapHeight)).Single());
    }

    [Fact]
    public async Task A_table_number_used_on_another_floor_is_skipped_when_adding_a_range()
    {
        await using var sp = await ApplicationContainer.CreateAsync();
        var floors = sp.GetRequiredService<IFloorService>();
        var hall = await floors.SaveFloorAsync(new Floor { Name = "Hall" });
        var terrace = await floors.SaveFloorAsync(new Floor { Name = "Terrace" });
        await floors.AddTablesAsync(hall.Id, 1, 2);

        // The hall already holds tables 1 and 2, so the range 2 to 4 on the terrace skips 2 and
        // adds only "3" and "4": a number counts as taken on any floor.
        var added = await floors.AddTablesAsync(terrace.Id, 2, 4);

        Assert.Equal(new[] { "3", "4" }, added.Select(t => t.Name));
    }
}
