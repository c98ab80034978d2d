/*
 * Exercises the restaurant sale screen's table picker. BrowseTablesCommand opens it with
 * PickerTables filled, and SelectTableCommand closes it and sets SelectedTableId. Parking the cart
 * with SuspendInvoiceCommand clears the selection while the table stays held. A held table shows
 * IsOccupied, also on a second PosViewModel, and picking it brings the parked order back unless a
 * cart is open and the cashier declines. ShowTableButton is followed through PropertyChanged to
 * check that the binding is told when tables load and when a line or a resumed cart needs a table.
 */
using JalneVik.Desktop.ViewModels.POS;

namespace JalneVik.Tests.POS;

/// <summary>In a restaurant the sale screen's table picker lists the floor's tables; picking one puts the order on it.</summary>
[Collection(DataFolderCollection.Name)]
public class TablePickerTests
{
    [Fact]
    public Task Picking_a_table_in_the_picker_puts_the_order_on_that_table_and_a_parked_order_keeps_it() =>
        PosSaleTests.InRestaurantAsync(3, async shop =>
        {
            var pos = shop.Pos;

            await pos.BrowseTablesCommand.ExecuteAsync(null);
            Assert.True(pos.IsTablePickerOpen);
            var table = pos.PickerTables.Single(t => t.Name == "2");
            await pos.SelectTableCommand.ExecuteAsync(table);

            Assert.False(pos.IsTablePickerOpen);
            Assert.Equal(table.Id, pos.SelectedTableId);
            await PosSaleTests.ScanAsync(pos, "1001");
            await pos.SuspendInvoiceCommand.ExecuteAsync(null);
            // Parking clears the selection, but the parked order keeps the table.
            Assert.Null(pos.SelectedTableId);

            // The parked order holds its table: the picker shows it taken, and picking it brings the order back.
            await pos.BrowseTablesCommand.ExecuteAsync(null);
            var held = pos.PickerTables.Single(t => t.Name == "2");
            Assert.True(held.IsOccupied);
            // Picking the held table resumes its parked order with its one line.
            await pos.SelectTableCommand.ExecuteAsync(held);
            Assert.Equal(table.Id, pos.SelectedTableId);
            Assert.Single(pos.InvoiceItems);
            await pos.PayCashCommand.ExecuteAsync(null);
            var invoice = Assert.Single(await shop.Services.GetRequiredService<IInvoiceService>().GetTodayInvoicesAsync());
            // The paid invoice keeps the table's name.
            Assert.Equal("2", invoice.TableName);
        });

    [Fact]
    public Task A_table_parked_on_another_till_shows_taken_in_this_tills_picker() =>
        PosSaleTests.InRestaurantAsync(2, async shop =>
        {
            // Two tills on the same data; the second one's sale screen is already loaded.
            var other = shop.Services.GetRequiredService<PosViewModel>();
            await other.LoadScreenDataAsync();
            var pos = shop.Pos;
            await pos.BrowseTablesCommand.ExecuteAsync(null);
            await pos.SelectTableCommand.ExecuteAsync(pos.PickerTables.Single(t => t.Name == "2"));
            await PosSaleTests.ScanAsync(pos, "1001");
            await pos.SuspendInvoiceCommand.ExecuteAsync(null);

            await other.BrowseTablesCommand.ExecuteAsync(null);
            // The other till, loaded before the order was parked, shows the table taken on a fresh
            // browse.
            Assert.True(other.PickerTables.Single(t => t.Name == "2").IsOccupied);
        });

    [Fact]
    public Task Picking_a_held_table_over_an_open_cart_keeps_the_cart_unless_the_cashier_agrees() =>
        PosSaleTests.InRestaurantAsync(2, async shop =>
        {
            var pos = shop.Pos;
            await pos.BrowseTablesCommand.ExecuteAsync(null);
            await pos.SelectTableCommand.ExecuteAsync(pos.PickerTables.Single(t => t.Name == "2"));
            await PosSaleTests.ScanAsync(pos, "1001");
            await pos.SuspendInvoiceCommand.ExecuteAsync(null);
            // A new cart with barcode "1002" is open when the held table is picked.
            await PosSaleTests.ScanAsync(pos, "1002");

            // No window here, so the question is answered no (DialogService without a shell).
            await pos.BrowseTablesCommand.ExecuteAsync(null);
            await pos.SelectTableCommand.ExecuteAsync(pos.PickerTables.Single(t => t.Name == "2"));
            // The open cart stays as it was, and the parked order stays parked.
            Assert.Equal("Sugar", Assert.Single(pos.InvoiceItems).ProductName);
            Assert.Single(pos.SuspendedInvoiceSummaries);
        });

    [Fact]
    public Task The_table_row_shows_once_the_tables_have_loaded() =>
        PosSaleTests.InRestaurantAsync(0, async shop =>
        {
            var pos = shop.Pos;
            var floors = shop.Services.GetRequiredService<IFloorService>();
            // Tables are added only after InRestaurantAsync has started, so LoadScreenDataAsync is
            // what brings them in.
            await floors.AddTablesAsync((await floors.SaveFloorAsync(new Floor { Name = "Hall" })).Id, 1, 2);

            // The row's binding hears of the tables when they arrive after the screen showed (a terminal's load).
            var raised = new List<string?>();
            // Records each property name raised during the load.
            pos.PropertyChanged += (_, e) => raised.Add(e.PropertyName);
            await pos.LoadScreenDataAsync();
            Assert.True(pos.ShowTableButton);
            Assert.Contains(nameof(pos.ShowTableButton), raised);
        });

    [Fact]
    public Task The_table_row_shows_when_a_take_away_line_turns_dine_in_and_when_such_a_parked_cart_is_resumed() =>
        PosSaleTests.InRestaurantAsync(1, async shop =>
        {
            var pos = shop.Pos;
            // What the row's binding reads each time it hears ShowTableButton changed.
            var shown = new List<bool>();
            pos.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(pos.ShowTableButton)) shown.Add(pos.ShowTableButton); };

            pos.ChangeDefaultOrderTypeCommand.Execute(JalneVik.Core.Constants.OrderTypes.Takeaway);
            await PosSaleTests.ScanAsync(pos, "1001");
            // Two cycles take the take-away line to dine-in, which needs a table.
            pos.CycleItemOrderTypeCommand.Execute(pos.InvoiceItems.Single());
            pos.CycleItemOrderTypeCommand.Execute(pos.InvoiceItems.Single());
            Assert.True(shown.Last());

            await pos.BrowseTablesCommand.ExecuteAsync(null);
            // The floor's only table is picked, then the cart is parked and resumed.
            await pos.SelectTableCommand.ExecuteAsync(pos.PickerTables.Single());
            await pos.SuspendInvoiceCommand.ExecuteAsync(null);
            await pos.RestoreSuspendedInvoiceCommand.ExecuteAsync(Assert.Single(pos.SuspendedInvoiceSummaries).Invoice);
            Assert.True(shown.Last());
            // The resumed cart shows its table's name again.
            Assert.Equal("1", pos.SelectedTableDisplayName);
        });
}
