/*
 * Lays out a sale as an A4 QuestPDF document with a header (title, number, date, company contacts,
 * customer), a five-column item table, a totals block, optional notes and a page-numbered footer.
 * CreateA4InvoiceDocument awaits the settings once, and every layout lambda reads that snapshot
 * for language, currency symbol, symbol position and text direction. RenderHeaderWithImage draws
 * the optional company name and logo block above the title. The returned IDocument only describes
 * the pages, and generating the output is left to the caller.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.Services
{
    public partial class A4DocumentService
    {
        #region A4 Invoice

        /// <summary>
        /// The sale as an A4 invoice (or a pro forma): company and customer blocks, one row per
        /// line, the totals, and page numbers. showHeader leaves the company block out when false.
        /// </summary>
        private async Task<IDocument> CreateA4InvoiceDocument(Invoice invoice, bool isProforma, bool showHeader)
        {
            // Settings are awaited before Document.Create because the layout callbacks it runs are
            // synchronous and can only read values captured here.
            var settings = await _settingsService.GetSettingsAsync();
            var company = settings.CompanyInfo;
            // Any casing of "Ar" turns the page right-to-left, and every other language code stays
            // left-to-right.
            bool isRtl = settings.Language.Equals("Ar", StringComparison.OrdinalIgnoreCase);
            // The comparison is case-sensitive, so only exactly "Before" puts the symbol first.
            bool position = settings.CurrencyPosition == "Before";

            // With symbol "$" and 1234.5 this gives "$ 1,234.50" when position is true, else
            // "1,234.50 $". N2 takes its separators from the current culture.
            string FormatMoney(decimal amount) => position ? $"{settings.CurrencySymbol} {amount:N2}" : $"{amount:N2} {settings.CurrencySymbol}";
            string title = _localizationService.Get(isProforma ? "Invoice/ProformaTitle" : "Invoice/Title", settings.Language);

            return Document.Create(container =>
            {
                container.Page(page =>
                {
                    page.Size(PageSizes.A4);
                    page.Margin(2, Unit.Centimetre);
                    page.PageColor(Colors.White);
                    page.DefaultTextStyle(x => x.FontSize(10).FontFamily("Arial"));
                    if (isRtl) page.ContentFromRightToLeft();

                    page.Header().Column(column =>
                    {
                        // With showHeader false the company name and logo are skipped and the page
                        // starts at the title row.
                        if (showHeader)
                            column.Item().Element(c => RenderHeaderWithImage(c, company.Logo, settings.Language, company.Name ?? string.Empty));
                        column.Item().PaddingTop(5).Row(row =>
                        {
                            row.RelativeItem().Column(col =>
                            {
                                col.Item().Text(title).FontSize(16).Bold().FontColor(Colors.Blue.Darken2);
                                col.Item().Text($"{_localizationService.Get("Invoice/Number", settings.Language)}: {invoice.InvoiceNumber}");
                                col.Item().Text($"{_localizationService.Get("Common/Date", settings.Language)}: {PrintedDate.Local(invoice.Date):yyyy-MM-dd HH:mm}");
                            });
                            row.RelativeItem().AlignRight().Column(col =>
                            {
                                // A blank phone or tax number prints no line, so no empty label
                                // appears.
                                if (!string.IsNullOrWhiteSpace(company.Phone))
                                    col.Item().Text(company.Phone);
                                if (!string.IsNullOrWhiteSpace(company.TaxNumber))
                                    col.Item().Text($"{_localizationService.Get("Invoice/TaxNumber", settings.Language)}: {company.TaxNumber}");
                                // A sale without a customer gets no customer lines.
                                if (invoice.Customer != null)
                                {
                                    col.Item().Text($"{_localizationService.Get("Invoice/Customer", settings.Language)}: {invoice.Customer.Name}").SemiBold();
                                    if (!string.IsNullOrWhiteSpace(invoice.Customer.Phone))
                                        col.Item().Text(invoice.Customer.Phone);
                                }
                            });
                        });
                    });

                    page.Content().PaddingVertical(10).Column(column =>
                    {
                        column.Item().Table(table =>
                        {
                            table.ColumnsDefinition(columns =>
                            {
                                // A fixed 30 pt number column, then 4:1:2:2 of the rest. A4 with 2
                                // cm margins leaves about 481.9 pt, so 451.9 / 9 ≈ 50.2 pt per
                                // part: product ≈ 200.8 pt, quantity ≈ 50.2 pt, unit price and
                                // total ≈ 100.4 pt each.
                                columns.ConstantColumn(30);
                                columns.RelativeColumn(4);
                                columns.RelativeColumn();
                                columns.RelativeColumn(2);
                                columns.RelativeColumn(2);
                            });

                            // QuestPDF repeats a table header on every page the table spans.
                            table.Header(header =>
                            {
                                header.Cell().Background(Colors.Grey.Lighten3).Padding(5).Text("#").SemiBold();
                                header.Cell().Background(Colors.Grey.Lighten3).Padding(5).Text(_localizationService.Get("History/Product", settings.Language)).SemiBold();
                                header.Cell().Background(Colors.Grey.Lighten3).Padding(5).AlignRight().Text(_localizationService.Get("History/Quantity", settings.Language)).SemiBold();
                                header.Cell().Background(Colors.Grey.Lighten3).Padding(5).AlignRight().Text(_localizationService.Get("History/UnitPrice", settings.Language)).SemiBold();
                                header.Cell().Background(Colors.Grey.Lighten3).Padding(5).AlignRight().Text(_localizationService.Get("History/Total", settings.Language)).SemiBold();
                            });

                            int index = 1;
                            foreach (var item in invoice.Items)
                            {
                                // Each item adds five cells that fill the five columns in order. A
                                // column added to ColumnsDefinition needs a matching cell here and
                                // in the header.
                                table.Cell().BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).Padding(5).Text((index++).ToString());
                                table.Cell().BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).Padding(5).Text(item.ProductName);
                                // The format 0.## drops trailing zeros: 2 prints "2", 1.5 prints
                                // "1.5" and 0.333 prints "0.33".
                                table.Cell().BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).Padding(5).AlignRight().Text($"{item.Quantity:0.##}");
                                table.Cell().BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).Padding(5).AlignRight().Text(FormatMoney(item.UnitPrice));
                                // The stored line total is printed, not recomputed from quantity
                                // and unit price.
                                table.Cell().BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).Padding(5).AlignRight().Text(FormatMoney(item.Total));
                            }
                        });

                        column.Item().PaddingTop(15).Row(row =>
                        {
                            // The empty relative item takes the spare width, pushing the 220 pt
                            // totals column to the far end.
                            row.RelativeItem();
                            row.ConstantItem(220).Column(totals =>
                            {
                                void AddTotal(string key, decimal amount, bool bold = false)
                                {
                                    totals.Item().Row(r =>
                                    {
                                        var label = r.RelativeItem().Text(_localizationService.Get(key, settings.Language));
                                        var value = r.RelativeItem().AlignRight().Text(FormatMoney(amount));
                                        if (bold) { label.Bold(); value.Bold(); }
                                    });
                                }

                                AddTotal("Invoice/SubTotal", invoice.SubTotal);
                                // Discounts are passed negated so they print with a minus sign,
                                // e.g. a discount of 5 prints -5.00. Zero amounts leave their rows
                                // out.
                                if (invoice.DiscountAmount > 0) AddTotal("Invoice/Discount", -invoice.DiscountAmount);
                                if (invoice.LoyaltyDiscount > 0) AddTotal("Invoice/LoyaltyDiscount", -invoice.LoyaltyDiscount);
                                if (invoice.ExtraChargeAmount > 0) AddTotal("Invoice/Charges", invoice.ExtraChargeAmount);
                                // The grand total is the stored invoice.Total, not a sum of the
                                // rows above.
                                AddTotal("Invoice/Total", invoice.Total, true);
                                // Pro forma documents leave out the Paid row, and real invoices
                                // show it even when the amount is 0.
                                if (!isProforma) AddTotal("Invoice/Paid", invoice.PaidAmount);
                            });
                        });

                        if (!string.IsNullOrWhiteSpace(invoice.Notes))
                            column.Item().PaddingTop(10).Text(invoice.Notes).Italic();
                    });

                    page.Footer().AlignCenter().Text(text =>
                    {
                        // The spans join into "label - 2 / 3", with the page numbers filled in by
                        // QuestPDF at render time.
                        text.Span($"{_localizationService.Get("Invoice/PrintedByPage", settings.Language)} - ").FontSize(9).FontColor(Colors.Grey.Darken1);
                        text.CurrentPageNumber().FontSize(9);
                        text.Span(" / ").FontSize(9);
                        text.TotalPages().FontSize(9);
                    });
                });
            });
        }

        /// <summary>
        /// The title beside the logo, with a rule under both. No logo file: the title alone.
        /// </summary>
        private static void RenderHeaderWithImage(IContainer container, string? logoPath, string language, string title)
        {
            container.Column(column =>
            {
                column.Item().Row(row =>
                {
                    row.RelativeItem().AlignMiddle().Text(title).FontSize(18).Bold().FontColor(Colors.Blue.Darken2);
                    // The logo is added only when the path is non-blank and the file exists, so a
                    // missing file drops the image and the title fills the row.
                    if (!string.IsNullOrWhiteSpace(logoPath) && System.IO.File.Exists(logoPath))
                        row.ConstantItem(80).Image(logoPath);
                });
                column.Item().PaddingVertical(5).LineHorizontal(1).LineColor(Colors.Grey.Lighten2);
            });
        }

        #endregion
    }
}
