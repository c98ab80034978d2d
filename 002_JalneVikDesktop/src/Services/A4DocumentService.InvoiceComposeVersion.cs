/*
 * Lays out A4 documents with QuestPDF: the line-item table, totals block and footer of an invoice,
 * and a complete products report page. The invoice methods fill a table or column descriptor that
 * the caller has already created, and each call shapes one region of the invoice. The compact flag
 * shrinks padding and font sizes, and in the footer it drops the rule and the page numbers. Labels
 * come from _localization by key and lang. Direction and alignment come from the class's
 * ApplyTextAlignment, ApplyContentDirection and ApplyItemDirection helpers.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using System;
using System.Linq;

namespace JalneVik.Desktop.Services
{
    public partial class A4DocumentService : IA4DocumentService
    {
        /// <summary>
        /// Column widths are relative, 1:5:2:2:2, out of 12 parts, so the product column gets 5/12
        /// of the table width and each numeric column gets 2/12.
        /// </summary>
        private void ComposeInvoiceTable(TableDescriptor table, Invoice invoice, string lang, bool compact)
        {
            table.ColumnsDefinition(c =>
            {
                c.RelativeColumn(1);
                c.RelativeColumn(5);
                c.RelativeColumn(2);
                c.RelativeColumn(2);
                c.RelativeColumn(2);
            });

            // Header cells get a 2-point bottom border, heavier than the 1-point border on body
            // cells, which marks where the header ends.
            IContainer HeaderCell(IContainer container) => container
                .DefaultTextStyle(HeaderTextStyle)
                .BorderBottom(2)
                .BorderColor(Colors.Black)
                .PaddingVertical(compact ? 2.5f : 6f);

            // QuestPDF repeats a table's header on each page the table spans.
            table.Header(header =>
            {
                header.Cell().Element(HeaderCell).AlignCenter()
                      .Text(_localization.Get("COL_SERIAL", lang));
                header.Cell().Element(HeaderCell)
                      .Text(_localization.Get("COL_PRODUCT", lang));
                header.Cell().Element(HeaderCell).AlignCenter()
                      .Text(_localization.Get("COL_QTY", lang));
                header.Cell().Element(HeaderCell).AlignCenter()
                      .Text(_localization.Get("COL_UNIT_PRICE", lang));
                header.Cell().Element(HeaderCell).AlignCenter()
                      .Text(_localization.Get("COL_TOTAL", lang));
            });

            IContainer Cell(IContainer container) => container
                .BorderBottom(1)
                .BorderColor(Colors.Black)
                .PaddingVertical(compact ? 2.5f : 6f);

            // Numbering follows the sorted order below, not the order of invoice.Items.
            int index = 1;
            // Sorting on a bool key puts false before true, so goods come first and service items
            // go last. OrderBy is stable, so items within each group keep their original order.
            foreach (var item in invoice.Items.OrderBy(x => x.BaseUnitName == ServiceSystemText.ServiceUnit()))
            {
                table.Cell().Element(Cell).AlignCenter().Text(index++.ToString());
                // The product cell is one rich-text block: the item name, an optional grey
                // conversion span, then an optional note on a new line.
                table.Cell().Element(Cell).Text(span =>
                {
                    span.Span(ServiceSystemText.ItemName(item, _localization, lang));
                    // Conversion text appears only for non-service items that have a unit and a
                    // non-blank DisplayName. Only DisplayName passes through FixForPdf here.
                    if (item.BaseUnitName != ServiceSystemText.ServiceUnit() && !ServiceSystemText.HasNoUnit(item) && !string.IsNullOrWhiteSpace(item.DisplayName))
                    {
                        span.Span(ServiceSystemText.ConversionOpen() + FixForPdf(item.DisplayName, lang) + ServiceSystemText.ConversionClose())
                            .FontSize(compact ? 8 : 10)
                            .FontColor(Colors.Grey.Medium);
                    }
                    // Notes are suppressed for service items even when NotesDisplay is set.
                    if (item.BaseUnitName != ServiceSystemText.ServiceUnit() && !string.IsNullOrWhiteSpace(item.NotesDisplay))
                    {
                        // Ends the current line so the note starts on a line of its own.
                        span.Line(string.Empty);
                        span.Span(ServiceSystemText.NoteOpen() + item.NotesDisplay).FontSize(compact ? 8 : 9).Italic().FontColor(Colors.Grey.Darken2);
                    }
                });
                // Service rows show "-" in place of quantity and unit price. The "0.##" format
                // drops trailing zeros, so 2.50 prints as "2.5" and 3 prints as "3". The total is
                // always printed with two decimals.
                table.Cell().Element(Cell).AlignCenter().Text(item.BaseUnitName == ServiceSystemText.ServiceUnit() ? "-" : item.Quantity.ToString("0.##"));
                table.Cell().Element(Cell).AlignCenter().Text(item.BaseUnitName == ServiceSystemText.ServiceUnit() ? "-" : item.UnitPrice.ToString("0.00"));
                table.Cell().Element(Cell).AlignCenter().Text(item.Total.ToString("0.00"));
            }
        }

        /// <summary>
        /// Each row puts the label in the remaining width and the amount in a fixed 4.5 cm cell.
        /// The amount is built from the value, the currency text and the A4_ITEMS_TOTAL suffix.
        /// </summary>
        private void ComposeInvoiceTotals(ColumnDescriptor totalsCol, Invoice invoice, string lang, bool compact)
        {
            totalsCol.Item().Row(row =>
            {
                row.RelativeItem().Text(_localization.Get("A4_TOTAL_BEFORE_EXTRAS", lang)).SemiBold();
                ApplyTextAlignment(row.ConstantItem(4.5f, Unit.Centimetre), lang, true).Text($"{invoice.SubTotal:0.00}{ServiceSystemText.Currency()}{_localization.Get("A4_ITEMS_TOTAL", lang)}").SemiBold();
            });

            // The discount row is shown only for a positive amount; zero or negative discounts are
            // left out.
            if (invoice.DiscountAmount > 0)
            {
                totalsCol.Item().PaddingTop(4).Row(row =>
                {
                    row.RelativeItem().Text(_localization.Get("A4_DISCOUNT", lang)).SemiBold();
                    ApplyTextAlignment(row.ConstantItem(4.5f, Unit.Centimetre), lang, true).Text($"{invoice.DiscountAmount:0.00}{ServiceSystemText.Currency()}{_localization.Get("A4_ITEMS_TOTAL", lang)}").SemiBold();
                });
            }

            // The Charges list wins when any of its entries is positive, and only positive entries
            // are kept. Otherwise the single ExtraChargeLabel and ExtraChargeAmount pair is used,
            // with a null label becoming empty. For example, Charges of [0, 15] gives one row of
            // 15. Charges of [0] with ExtraChargeAmount 10 falls back to one row of 10.
            var summaryCharges = invoice.Charges != null && invoice.Charges.Any(x => x.Amount > 0)
                ? invoice.Charges.Where(x => x.Amount > 0).Select(x => (x.Label, x.Amount)).ToList()
                : invoice.ExtraChargeAmount > 0
                    ? new System.Collections.Generic.List<(string Label, decimal Amount)> { (invoice.ExtraChargeLabel ?? string.Empty, invoice.ExtraChargeAmount) }
                    : new System.Collections.Generic.List<(string Label, decimal Amount)>();

            // Each charge amount is prefixed with the Plus text to show it adds to the total.
            foreach (var charge in summaryCharges)
            {
                totalsCol.Item().PaddingTop(4).Row(row =>
                {
                    row.RelativeItem().Text(charge.Label).SemiBold();
                    ApplyTextAlignment(row.ConstantItem(4.5f, Unit.Centimetre), lang, true).Text($"{ServiceSystemText.Plus()}{charge.Amount:0.00}{ServiceSystemText.Currency()}{_localization.Get("A4_ITEMS_TOTAL", lang)}").SemiBold();
                });
            }

            // The final row is set off by a top rule with padding above and below it. It prints
            // invoice.Total as stored and does not recompute it from the rows above.
            totalsCol.Item().PaddingTop(6).BorderTop(1)
                .BorderColor(Colors.Black)
                .PaddingTop(6)
                .Row(row =>
                {
                    row.RelativeItem().Text(_localization.Get("A4_FINAL_TOTAL", lang)).Bold().FontSize(compact ? 11 : 13);
                    ApplyTextAlignment(row.ConstantItem(4.5f, Unit.Centimetre), lang, true).Text($"{invoice.Total:0.00}{ServiceSystemText.Currency()}{_localization.Get("A4_ITEMS_TOTAL", lang)}")
                       .Bold()
                       .FontSize(compact ? 11 : 13);
                });
        }

        /// <summary>
        /// In compact mode, only the footer text is printed, with 1 point of top padding instead of
        /// 5.
        /// </summary>
        private void ComposeInvoiceFooter(ColumnDescriptor footer, string footerText, string lang, bool compact)
        {
            if (!compact)
            {
                footer.Item().LineHorizontal(1);
            }
            footer.Item().PaddingTop(compact ? 1 : 5).Text(footerText).FontSize(compact ? 8 : 10);

            if (!compact)
            {
                // The page counter is assembled from the prefix, the current page, the middle text
                // and the total page count, so localized word order lives in the two label keys.
                footer.Item().Text(text =>
                {
                    text.Span(_localization.Get("A4_PAGE_OF_PREFIX", lang));
                    text.CurrentPageNumber();
                    text.Span(_localization.Get("A4_PAGE_OF_MIDDLE", lang));
                    text.TotalPages();
                });
            }
        }

        /// <summary>
        /// Adds one A4 page to the container. The counts and stock value come in as arguments and
        /// are not derived here from products.
        /// </summary>
        private void ComposeProductsReport(IDocumentContainer container, string lang, string logoPath, string storeName, int totalCount, int availableCount, int unavailableCount, double stockValue, System.Collections.Generic.List<Product> products)
        {
            container.Page(page =>
            {
                page.Size(PageSizes.A4);
                page.Margin(1, Unit.Centimetre);
                // A font list is given so glyphs missing from Tajawal can be drawn from DejaVu
                // Sans.
                page.DefaultTextStyle(x => x.FontFamily("Tajawal, DejaVu Sans"));

                ApplyContentDirection(page.Header(), lang).Row(row =>
                {
                    // The logo is drawn only when the path is non-empty and the file exists;
                    // otherwise the header holds only the text column.
                    if (!string.IsNullOrEmpty(logoPath) && System.IO.File.Exists(logoPath))
                        ApplyItemDirection(row.AutoItem(), lang).Width(2.5f, Unit.Centimetre).Image(logoPath);
                    row.RelativeItem().Column(col =>
                    {
                        col.Item().Text(storeName).FontSize(24).ExtraBold();
                        col.Item().Text(_localization.Get("A4_PRODUCTS_REPORT_TITLE", lang)).FontSize(16).Bold();
                        // Uses local time with invariant-culture formatting, so the digits and
                        // separators do not depend on the machine's culture.
                        col.Item().Text(_localization.Get("A4_DATE_LABEL", lang) +
                            DateTime.Now.ToString("yyyy/MM/dd HH:mm", System.Globalization.CultureInfo.InvariantCulture));
                    });
                });

                ApplyContentDirection(page.Content().PaddingVertical(1, Unit.Centimetre), lang).Column(col =>
                {
                    // Four cards share the row width equally, separated by 10-point constant
                    // spacers.
                    col.Item().PaddingBottom(15).Row(row =>
                    {
                        row.RelativeItem().Element(ApplyCardStyle).Column(inner =>
                        {
                            inner.Item().Text(_localization.Get("A4_PRODUCTS_COUNT_LABEL", lang))
                                 .FontSize(8)
                                 .FontColor(Colors.Grey.Darken1);
                            inner.Item().Text(totalCount.ToString())
                                 .FontSize(14)
                                 .Bold();
                        });

                        row.ConstantItem(10);

                        row.RelativeItem().Element(ApplyCardStyle).Column(inner =>
                        {
                            inner.Item().Text(_localization.Get("A4_IN_STOCK_LABEL", lang))
                                 .FontSize(8)
                                 .FontColor(Colors.Grey.Darken1);
                            inner.Item().Text(availableCount.ToString())
                                 .FontSize(14)
                                 .Bold()
                                 .FontColor(Colors.Green.Medium);
                        });

                        row.ConstantItem(10);

                        row.RelativeItem().Element(ApplyCardStyle).Column(inner =>
                        {
                            inner.Item().Text(_localization.Get("A4_OUT_OF_STOCK_LABEL", lang))
                                 .FontSize(8)
                                 .FontColor(Colors.Grey.Darken1);
                            inner.Item().Text(unavailableCount.ToString())
                                 .FontSize(14)
                                 .Bold()
                                 .FontColor(Colors.Red.Medium);
                        });

                        row.ConstantItem(10);

                        // The stock value card's content comes from ComposeStockValueCard, which
                        // receives the raw double.
                        row.RelativeItem().Element(ApplyCardStyle).Column(inner => ComposeStockValueCard(inner, stockValue, lang));
                    });

                    // ComposeProductsTable fills the table below the cards with one entry per
                    // product.
                    col.Item().Table(table => ComposeProductsTable(table, products, lang));
                });

                // ComposeReportPageNumbers writes the centred page numbering into the footer text.
                page.Footer().AlignCenter().Text(text => ComposeReportPageNumbers(text, lang));
            });
        }
    }
}
