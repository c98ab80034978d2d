/*
 * Lays out a kitchen or bar ticket as a single QuestPDF page, using the station, its ticket
 * options and two lists of lines. ComposeStationTicket picks the page size from the paper width
 * and the line count, then writes the header items that the options enable. It follows them with
 * the current lines and, when there are any, the taken-off lines under a cancelled header.
 * ComposeTicketLine draws each line as a quantity-and-name row, with its note and order type below
 * it when the options allow.
 */
using System.Globalization;
using JalneVik.Application.Stations;
using JalneVik.Core.Entities;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace JalneVik.Desktop.Services;

public partial class HardwarePrintingService
{
    /// <summary>
    /// A kitchen or bar ticket: station, kind, order number, table, time and waiter as the
    /// options say, then the lines, then the lines taken off.
    /// </summary>
    private void ComposeStationTicket(IDocumentContainer container, Station station, int? ticketNumber, string? tableName, string? waiterName, string? note,
        StationTicketKind kind, IReadOnlyList<TicketLine> lines, IReadOnlyList<TicketLine> previousLines, string language, string title,
        StationTicketOptions options, bool isAmendment, DateTime printedAt)
    {
        // Paper 70 mm or wider gets the 72 mm page and larger fonts; narrower paper gets the 48 mm
        // layout.
        bool wide = station.PaperWidthMm >= 70;
        // Height grows 12 mm per line across both lists and is clamped to 80–2500 mm. Example: 3
        // lines and 2 taken off give 70 + 5*12 = 130 mm.
        float heightMm = Math.Min(2500f, Math.Max(80f, 70f + (lines.Count + previousLines.Count) * 12f));

        container.Page(page =>
        {
            page.Size(wide ? 72 : 48, heightMm, Unit.Millimetre);
            page.Margin(0);
            page.PageColor(Colors.White);
            page.DefaultTextStyle(x => x.FontSize(wide ? 11 : 9).FontColor(Colors.Black));

            page.Content().Column(column =>
            {
                if (options.ShowStationName)
                    column.Item().AlignCenter().PaddingTop(2).Text(station.Name).FontSize(15).Bold();
                // An amendment always shows its kind, even when the setting hides it.
                if (options.ShowTicketKind || isAmendment)
                    column.Item().AlignCenter().PaddingVertical(3).Border(1.5f).PaddingHorizontal(8).PaddingVertical(2).Text(title).Bold().FontSize(14);
                // The number prints only when a value exists, even with the option on.
                if (options.ShowOrderNumber && ticketNumber.HasValue)
                    column.Item().AlignCenter().Text(_localizer.Get("Receipt.Title", language) + " #" + ticketNumber.Value).Bold().FontSize(wide ? 24 : 17);
                if (options.ShowTable && !string.IsNullOrWhiteSpace(tableName))
                    column.Item().AlignCenter().PaddingVertical(1).Border(1.5f).PaddingHorizontal(10).PaddingVertical(1)
                        .Text(_localizer.Get("Common.Table.Label", language) + " #" + tableName).Bold().FontSize(wide ? 22 : 16);
                // The caller's single printedAt is used, so the ticket shows the time taken before
                // composing.
                if (options.ShowDateTime)
                    column.Item().AlignCenter().Text(printedAt.ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture)).FontSize(9);
                if (options.ShowCashier && !string.IsNullOrWhiteSpace(waiterName))
                    column.Item().AlignCenter().Text(_localizer.Get("Common.Cashier", language) + waiterName).FontSize(9);
                column.Item().PaddingVertical(4).LineHorizontal(0.75f);

                foreach (var line in lines)
                    ComposeTicketLine(column, line, options, string.Empty);
                // The divider and cancelled header appear only when there are taken-off lines;
                // those lines get a "-" prefix.
                if (previousLines.Count > 0)
                {
                    column.Item().PaddingVertical(4).LineHorizontal(0.5f);
                    column.Item().PaddingBottom(2).Text(_localizer.Get("Stations.CancelledHeader", language)).Bold().FontSize(12);
                    foreach (var line in previousLines)
                        ComposeTicketLine(column, line, options, "-");
                }

                if (!string.IsNullOrWhiteSpace(note))
                    column.Item().PaddingTop(4).Text(note).Italic().FontSize(11);
                column.Item().PaddingBottom(3);
            });
        });
    }

    private static void ComposeTicketLine(ColumnDescriptor column, TicketLine line, StationTicketOptions options, string prefix)
    {
        column.Item().Row(row =>
        {
            // "0.##" drops trailing zeros: 2 prints "2x", 1.5 prints "1.5x", 0.333 prints "0.33x",
            // and with the "-" prefix 2 prints "-2x".
            row.AutoItem().PaddingHorizontal(4).Text(prefix + line.Quantity.ToString("0.##", CultureInfo.InvariantCulture) + "x").Bold().FontSize(14);
            row.RelativeItem().Text(line.Name).Bold().FontSize(14);
        });
        // The note and order type rows each need both their option on and non-blank text.
        if (options.ShowNotes && !string.IsNullOrWhiteSpace(line.Note))
            column.Item().PaddingHorizontal(8).Text("  # " + line.Note).FontSize(11).Italic();
        if (options.ShowOrderType && !string.IsNullOrWhiteSpace(line.OrderType))
            column.Item().PaddingHorizontal(8).Text("  - " + line.OrderType).FontSize(10);
    }
}
