/*
 * Drives the restaurant sale screen through PosSaleTests.InRestaurantAsync, scanning barcode
 * "1001". It checks kitchen tickets, reserved order numbers and line notes through parking,
 * resuming and cash payment. Printed tickets go to a PrintingTests.FakePrinter whose address is
 * the station's PrinterIp, and JobAsync returns what it received. One test calls
 * StationTicketPlanner.Plan directly, with no services. It tells a first ticket from an addition
 * by what each station has already been sent.
 */
using JalneVik.Application.Stations;
using JalneVik.Tests.Printing;

namespace JalneVik.Tests.POS;

/// <summary>
/// An order with a line note goes to the kitchen station under a reserved order number, which the
/// paid invoice keeps. Restaurant mode comes from the business profile, stored as the first run does.
/// </summary>
[Collection(DataFolderCollection.Name)]
public class StationTicketTests
{
    [Fact]
    public Task A_kitchen_ticket_reserves_the_order_number_that_a_parked_and_the_paid_invoice_keep() =>
        PosSaleTests.InRestaurantAsync(0, async shop =>
        {
            using var kitchen = new PrintingTests.FakePrinter();
            await shop.Services.GetRequiredService<IStationService>().CreateAsync(new Station { Name = "Grill", IncludeAllItems = true, PrinterIp = kitchen.Address });

            await PosSaleTests.ScanAsync(shop.Pos, "1001");
            shop.Pos.InvoiceItems.Single().Notes = "no sugar";
            // Sending to stations is what reserves order number 1, before any payment.
            await shop.Pos.PrintToStationsCommand.ExecuteAsync(null);

            Assert.NotEmpty(await kitchen.JobAsync());
            Assert.Equal(1, shop.Pos.ReservedOrderNumber);
            // Parked and taken up again, the order keeps its number and what the kitchen already has.
            await shop.Pos.SuspendInvoiceCommand.ExecuteAsync(null);
            // The parked order is resumed through its summary's Invoice.
            await shop.Pos.RestoreSuspendedInvoiceCommand.ExecuteAsync(Assert.Single(shop.Pos.SuspendedInvoiceSummaries).Invoice);
            Assert.Equal(1, shop.Pos.ReservedOrderNumber);
            // SentQuantity 1 is the part already on the kitchen ticket.
            Assert.Equal(1, shop.Pos.InvoiceItems.Single().SentQuantity);
            await shop.Pos.PayCashCommand.ExecuteAsync(null);
            var invoice = Assert.Single(await shop.Services.GetRequiredService<IInvoiceService>().GetTodayInvoicesAsync());
            // The invoice paid in cash carries the number reserved at the kitchen send.
            Assert.Equal(1, invoice.OrderNumber);
        });

    [Fact]
    public void An_order_sent_first_is_a_new_ticket_and_a_later_addition_is_not()
    {
        var grill = new Station { Id = 1, Name = "Grill", IncludeAllItems = true };
        var tea = new TicketLine(1, "Tea", 1, null, "DineIn", null);
        var none = new Dictionary<int, IReadOnlyList<TicketLine>>();
        // With nothing sent to any station yet, the one planned ticket is New.
        var first = Assert.Single(StationTicketPlanner.Plan([grill], new Dictionary<int, int?>(), [tea], none));
        Assert.Equal(StationTicketKind.New, first.Kind);

        // Sent lines are keyed by station id, 1 here as for the grill.
        var sent = new Dictionary<int, IReadOnlyList<TicketLine>> { [1] = [tea] };
        // Tea raised to quantity 2 against the 1 already sent plans a ticket that is not New.
        var more = Assert.Single(StationTicketPlanner.Plan([grill], new Dictionary<int, int?>(), [tea with { Quantity = 2 }], sent));
        Assert.NotEqual(StationTicketKind.New, more.Kind);
    }

    [Fact]
    public Task A_parked_and_resumed_order_keeps_its_lines_note_details_on_the_paid_invoice() =>
        PosSaleTests.InRestaurantAsync(0, async shop =>
        {
            await shop.Services.GetRequiredService<IItemNoteService>().CreateAsync(new ItemNote { Text = "Extra cheese", Price = 1.5m, IncludeAllItems = true });
            await PosSaleTests.ScanAsync(shop.Pos, "1001");
            await shop.Pos.EditItemNoteCommand.ExecuteAsync(shop.Pos.InvoiceItems.Single());
            // Selects the one note choice and adds free text; ConfirmNotes puts both on the line.
            shop.Pos.NoteChoices.Single().IsSelected = true;
            shop.Pos.FreeNoteText = "well done";
            shop.Pos.ConfirmNotesCommand.Execute(null);

            await shop.Pos.SuspendInvoiceCommand.ExecuteAsync(null);
            await shop.Pos.RestoreSuspendedInvoiceCommand.ExecuteAsync(Assert.Single(shop.Pos.SuspendedInvoiceSummaries).Invoice);
            await shop.Pos.PayCashCommand.ExecuteAsync(null);

            var item = Assert.Single(Assert.Single(await shop.Services.GetRequiredService<IInvoiceService>().GetTodayInvoicesAsync()).Items);
            // The details keep the chosen note ahead of the free text.
            Assert.Equal(new[] { "Extra cheese", "well done" }, NoteDetail.FromJson(item.NoteDetailsJson).Select(d => d.Text));
        });

    [Fact]
    public Task A_priced_note_keeps_its_cost_in_the_paid_lines_note_details() =>
        PosSaleTests.InRestaurantAsync(0, async shop =>
        {
            await shop.Services.GetRequiredService<IItemNoteService>().CreateAsync(new ItemNote { Text = "Extra cheese", Price = 2m, Cost = 0.5m, IncludeAllItems = true });
            await PosSaleTests.ScanAsync(shop.Pos, "1001");
            await shop.Pos.EditItemNoteCommand.ExecuteAsync(shop.Pos.InvoiceItems.Single());
            shop.Pos.NoteChoices.Single().IsSelected = true;
            shop.Pos.ConfirmNotesCommand.Execute(null);
            await shop.Pos.PayCashCommand.ExecuteAsync(null);

            var item = Assert.Single(Assert.Single(await shop.Services.GetRequiredService<IInvoiceService>().GetTodayInvoicesAsync()).Items);
            // The line's NotesCost must equal the Cost of its one note detail.
            Assert.Equal(item.NotesCost, Assert.Single(NoteDetail.FromJson(item.NoteDetailsJson)).Cost);
        });

    [Fact]
    public Task A_take_away_order_goes_to_the_kitchen_with_no_table_picked() =>
        PosSaleTests.InRestaurantAsync(2, async shop =>
        {
            using var kitchen = new PrintingTests.FakePrinter();
            await shop.Services.GetRequiredService<IStationService>().CreateAsync(new Station { Name = "Grill", IncludeAllItems = true, PrinterIp = kitchen.Address });

            // Take-away is set before the scan and no table is picked, yet the ticket prints and
            // takes order number 1.
            shop.Pos.ChangeDefaultOrderTypeCommand.Execute(JalneVik.Core.Constants.OrderTypes.Takeaway);
            await PosSaleTests.ScanAsync(shop.Pos, "1001");
            await shop.Pos.PrintToStationsCommand.ExecuteAsync(null);

            Assert.NotEmpty(await kitchen.JobAsync());
            Assert.Equal(1, shop.Pos.ReservedOrderNumber);
        });

    [Fact]
    public Task The_same_product_taken_away_after_a_dine_in_one_is_a_line_of_its_own() =>
        PosSaleTests.InRestaurantAsync(0, async shop =>
        {
            await PosSaleTests.ScanAsync(shop.Pos, "1001");
            shop.Pos.ChangeDefaultOrderTypeCommand.Execute(JalneVik.Core.Constants.OrderTypes.Takeaway);
            await PosSaleTests.ScanAsync(shop.Pos, "1001");

            // The second scan does not add to the dine-in line; each order type keeps its own
            // line, in scan order.
            Assert.Equal(new[] { JalneVik.Core.Constants.OrderTypes.DineIn, JalneVik.Core.Constants.OrderTypes.Takeaway },
                shop.Pos.InvoiceItems.Select(item => item.OrderType));
        });
}
