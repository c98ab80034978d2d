/*
 * Renders two A4 PDF documents with QuestPDF and returns each one as a byte array: a purchase
 * order form for a supplier, and an end-of-day cash drawer report for one session. Each method
 * builds a single page description inside Document.Create and fills its header, content and footer
 * slots. Every visible label goes through Get, so the language argument chooses the wording. Table
 * rows come straight from the order's Items or the given transaction list, in their given order.
 * The totals shown are read from stored fields on the order and session, not summed here. The
 * caller gets only the returned bytes.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using Barcoder.Qr;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using Serilog;
using System.Globalization;

namespace JalneVik.Desktop.Services;

public partial class A4DocumentService : IA4DocumentService
{
    /// <summary>
    /// Builds the purchase order form and returns the PDF bytes from GeneratePdf. The order's
    /// Supplier and each item's Product may be null; in those cases the code prints N/A, the
    /// Unknown label or an empty barcode instead of failing.
    /// </summary>
    public byte[] GeneratePurchaseOrderDocument(PurchaseOrder order, string? logoPath, string language)
{
    return Document.Create(container =>
    {
        container.Page(page =>
        {
            page.Size(PageSizes.A4);
            // The 1 cm margin leaves about 538.6 points of usable width on the 21 cm A4 sheet, and
            // the item table below divides that width.
            page.Margin(1, Unit.Centimetre);
            page.DefaultTextStyle(x => x.FontSize(10));

            page.Header().Row(row =>
            {
                // The logo is drawn only when a path is given and the file exists at render time.
                // A missing file just drops the image, and the title column takes the width.
                if (!string.IsNullOrEmpty(logoPath) && System.IO.File.Exists(logoPath))
                {
                    row.AutoItem().Width(2.5f, Unit.Centimetre).Image(logoPath);
                }
                
                row.RelativeItem().Column(col =>
                {
                    // The title is chosen by comparing language with "tr" directly, not through
                    // Get, so any other language code gets the English title.
                    col.Item().Text(language == "tr" ? "UYGULAMA DIŞI MAL ALIM FORMU" : "OFF-APP PURCHASE ORDER FORM").ExtraBold().FontSize(24);
                    col.Item().Text(Get("Supplier", language) + " " + (order.Supplier?.Name ?? "N/A")).Bold().FontSize(16);
                    col.Item().PaddingTop(5).Column(c => 
                    {
                        c.Item().Text(Get("OrderNo", language) + order.OrderNumber).FontSize(12);
                        // The invariant culture keeps the date as digits in year-month-day order
                        // whatever the machine's culture is.
                        c.Item().Text(Get("OrderDate", language) + order.OrderDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)).FontSize(11);
                        // Each of the four known statuses maps to its localized label. Any other
                        // enum value falls back to its enum name, so a status without a key still
                        // renders.
                        c.Item().Text(Get("Status", language) + (order.Status == PurchaseOrderStatus.Pending ? Get("Pending", language) : order.Status == PurchaseOrderStatus.Processing ? Get("Processing", language) : order.Status == PurchaseOrderStatus.Completed ? Get("Completed", language) : order.Status == PurchaseOrderStatus.Cancelled ? Get("Cancelled", language) : order.Status.ToString())).FontSize(11);
                    });
                });

                // A fixed 2 cm column at the right of the header holds the QR code of the order
                // number.
                row.ConstantItem(2f, Unit.Centimetre).Width(2f, Unit.Centimetre).Column(col =>
                {
                    // QR encoding can throw on input the encoder rejects. The exception is logged
                    // as a warning and the column stays empty, so the rest of the document still
                    // renders.
                    try
                    {
                        var barcode = Barcoder.Qr.QrEncoder.Encode(order.OrderNumber, Barcoder.Qr.ErrorCorrectionLevel.M, Barcoder.Qr.Encoding.Auto);
                        col.Item().Height(2f, Unit.Centimetre).Barcode(barcode);
                    }
                    catch (Exception ex)
                    {
                        Log.Warning(ex, "QR code could not be generated");
                    }
                });
            });

            page.Content().PaddingVertical(1, Unit.Centimetre).Column(col =>
            {
                col.Item().PaddingVertical(10).Text(Get("OrderPurchaseList", language)).ExtraBold().FontSize(14);

                col.Item().Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        // The row number column is fixed at 30 points, and the rest of the width
                        // is split 3:2:1:1:1. With the 538.6 points above, about 508.6 points
                        // remain, so the product name gets 3/8 of that, roughly 190.7 points.
                        columns.ConstantColumn(30, Unit.Point);
                        columns.RelativeColumn(3);
                        columns.RelativeColumn(2);
                        columns.RelativeColumn(1);
                        columns.RelativeColumn(1);
                        columns.RelativeColumn(1);
                    });

                    table.Header(header =>
                    {
                        header.Cell().Element(CellStyle).Text("#");
                        header.Cell().Element(CellStyle).Text(Get("ProductName", language));
                        header.Cell().Element(CellStyle).Text(Get("Barcode", language));
                        header.Cell().Element(CellStyle).AlignCenter().Text(Get("Quantity", language));
                        header.Cell().Element(CellStyle).AlignCenter().Text(Get("CostPrice", language));
                        header.Cell().Element(CellStyle).AlignRight().Text(Get("Total", language));

                        // The header, the rows and the footer each declare their own static
                        // CellStyle. Each call resolves to the one in its own scope, so changing
                        // one style leaves the others alone.
                        static IContainer CellStyle(IContainer container)
                        {
                            return container.DefaultTextStyle(x => x.SemiBold()).PaddingVertical(5).BorderBottom(1).BorderColor(Colors.Black);
                        }
                    });

                    // The counter starts at 1 and is post-incremented, so rows are numbered 1, 2,
                    // 3 in the order Items enumerates.
                    int i = 1;
                    foreach (var item in order.Items)
                    {
                        table.Cell().Element(CellStyle).AlignCenter().Text((i++).ToString());
                        table.Cell().Element(CellStyle).Text(item.Product?.Name ?? Get("Unknown", language));
                        table.Cell().Element(CellStyle).Text(item.Product?.Barcode ?? "");
                        table.Cell().Element(CellStyle).AlignCenter().Text(item.Quantity.ToString());
                        // Prices are formatted with two decimals in the current culture, so the
                        // decimal separator follows the machine settings.
                        table.Cell().Element(CellStyle).AlignCenter().Text($"{item.PurchasePrice:F2}");
                        table.Cell().Element(CellStyle).AlignRight().Text($"{item.TotalPrice:F2}");

                        static IContainer CellStyle(IContainer container)
                        {
                            return container.BorderBottom(1).BorderColor(Colors.Grey.Lighten2).PaddingVertical(5);
                        }
                    }

                    table.Footer(footer =>
                    {
                        // Four blank cells fill the first four columns, so the label and the
                        // amount land under the CostPrice and Total columns.
                        footer.Cell().Element(CellStyle).Text("");
                        footer.Cell().Element(CellStyle).Text("");
                        footer.Cell().Element(CellStyle).Text("");
                        footer.Cell().Element(CellStyle).Text("");
                        footer.Cell().Element(CellStyle).AlignCenter().Text(Get("Total", language)).Bold();
                        // The grand total is order.TotalAmount as stored, not a sum of the printed
                        // line totals. The currency sign is fixed text and does not change with
                        // the language.
                        footer.Cell().Element(CellStyle).AlignRight().Text($"{order.TotalAmount:F2} ₺").Bold().FontColor(Colors.Blue.Darken3);

                        static IContainer CellStyle(IContainer container)
                        {
                            return container.PaddingVertical(10);
                        }
                    });
                });

                // The signature area has three blocks weighted 2:1:2. In each, a bottom border
                // draws a line above the caption.
                col.Item().PaddingTop(30).Row(row =>
                {
                    row.RelativeItem(2).Column(c =>
                    {
                        c.Item().Width(150).BorderBottom(1).BorderColor(Colors.Black);
                        c.Item().Text(Get("Supplier", language)).Bold();
                    });
                    row.RelativeItem(1).AlignCenter().Column(c =>
                    {
                        c.Item().BorderBottom(1).BorderColor(Colors.Black);
                        // The date printed here is the moment of generation, not the order date.
                        c.Item().PaddingTop(5).Text(Get("Date", language) + " " + DateTime.Now.ToString("yyyy-MM-dd")).FontSize(10);
                    });
                    row.RelativeItem(2).AlignRight().Column(c =>
                    {
                        c.Item().BorderBottom(1).BorderColor(Colors.Black);
                        c.Item().PaddingTop(5).Text(Get("Authorized", language)).Bold();
                    });
                });
            });
        });
    }).GeneratePdf();
}
/// <summary>
/// Every label in both documents goes through this helper, so all lookups share one call by key and
/// language.
/// </summary>
private string Get(string key, string language) => Localization.Get(key, language);

    /// <summary>
    /// Generates A4 End-of-Day Cash Drawer Report
    /// </summary>
    public byte[] GenerateCashDrawerReportDocument(CashDrawerSession session, List<CashDrawerTransaction> transactions,
        string language)
    {
        // Builds the end-of-day report for one session. The transactions are passed in separately
        // and printed in list order; this method does not filter them by session.
        var doc = Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Size(PageSizes.A4);
                // With 2 cm margins the usable width is 17 cm, about 481.9 points, shared by the
                // summary rows and the transaction table.
                page.Margin(2, Unit.Centimetre);
                page.PageColor(Colors.White);
                page.DefaultTextStyle(x => x.FontFamily("Arial").FontSize(11));

                // Header
                page.Header()
                    .Row(row =>
                    {
                        row.RelativeItem().Column(col =>
                        {
                            col.Item().Text(Get("EndOfDayReport", language)).FontSize(20).Bold().FontColor(Colors.Blue.Darken2);
                            col.Item().Text(Get("CashDrawerSummary", language)).FontSize(10).FontColor(Colors.Grey.Medium);
                            col.Item().Text(x =>
                            {
                                x.Span(Get("Cashier", language)).FontSize(11);
                                // When the session's User or its FullName is null, the Unknown
                                // label is shown in its place.
                                x.Span(session.User?.FullName ?? Get("Unknown", language)).FontSize(11).Bold();
                            });
                        });

                        row.ConstantItem(100).AlignRight().Column(col =>
                        {
                            col.Item().AlignCenter().Text($"Page {""}");
                            // PageNumberWithTotal renders the current page and the page count in
                            // the header slot, which repeats on every page.
                            col.Item().PageNumberWithTotal();
                        });
                    });

                // Footer
                page.Footer()
                    .AlignCenter()
                    .Text(x =>
                    {
                        // The footer spans are joined without added spaces, so any spacing must
                        // come from the localized ConfidentialReport and PageOf strings.
                        x.Span(Get("ConfidentialReport", language));
                        x.CurrentPageNumber();
                        x.Span(Get("PageOf", language));
                        x.TotalPages();
                    });

                // Content
                page.Content().Column(col =>
                {
                    // Summary Section
                    col.Item().Border(1).BorderColor(Colors.Grey.Lighten2).Padding(15).Column(summaryCol =>
                    {
                        // Section title
                        summaryCol.Item().Text(Get("SessionOverview", language)).FontSize(12).Bold();
                        
                        // Content row
                        summaryCol.Item().PaddingTop(10).Row(row =>
                        {
                            row.RelativeItem().Column(c =>
                            {
                                c.Item().Text(Get("Status", language)).SemiBold().FontSize(10).FontColor(Colors.Grey.Medium);
                                // The status comes only from IsOpen and is shown as the localized
                                // Open or Closed label.
                                c.Item().Text(session.IsOpen ? Get("Open", language) : Get("Closed", language)).Bold();
                            });
                            row.RelativeItem().Column(c =>
                            {
                                c.Item().Text(Get("Opened", language)).SemiBold().FontSize(10).FontColor(Colors.Grey.Medium);
                                // OpenedAt goes through ToLocalTime, so the printed time depends
                                // on the machine's time zone. The invariant culture fixes the
                                // digit layout.
                                c.Item().Text(session.OpenedAt.ToLocalTime().ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture)).Bold();
                            });
                            row.RelativeItem().Column(c =>
                            {
                                c.Item().Text(Get("Closed", language)).SemiBold().FontSize(10).FontColor(Colors.Grey.Medium);
                                // A null ClosedAt, as for a session that is still open, prints
                                // "--".
                                c.Item().Text($"{session.ClosedAt?.ToLocalTime().ToString("yyyy-MM-dd HH:mm") ?? "--"}").Bold();
                            });
                        });

                        // Financial Section
                        summaryCol.Item().PaddingTop(20).BorderTop(1).BorderColor(Colors.Grey.Lighten3);
                        summaryCol.Item().PaddingTop(10).Row(row =>
                        {
                            row.RelativeItem().Column(c =>
                            {
                                c.Item().Text(Get("OpeningBalance", language)).SemiBold();
                                // Balances are shown with two decimals, followed by the localized
                                // currency label from the TL key.
                                c.Item().Text($"{session.OpeningBalance:F2} {Get("TL", language)}").FontSize(14);
                            });

                            row.RelativeItem().Column(c =>
                            {
                                c.Item().Text(Get("ExpectedBalance", language)).SemiBold();
                                // ExpectedBalance and ActualBalance are read from the session as
                                // stored; no arithmetic is done here.
                                c.Item().Text($"{session.ExpectedBalance:F2} {Get("TL", language)}").FontSize(14).FontColor(Colors.Blue.Medium);
                            });

                            row.RelativeItem().Column(c =>
                            {
                                c.Item().Text(Get("ActualBalance", language)).SemiBold();
                                // A null ActualBalance prints "--" before the currency label.
                                c.Item().Text($"{session.ActualBalance?.ToString("F2") ?? "--"} {Get("TL", language)}").FontSize(14).FontColor(Colors.Green.Medium);
                            });
                        });

                        // Variance
                        summaryCol.Item().Row(row =>
                        {
                            row.RelativeItem().Text(Get("Variance", language)).SemiBold();
                            // When Variance is null, its text part is empty, and the lifted
                            // comparison null < 0 is false, so it is coloured green. Only a
                            // negative value is red; zero is green. For example, a variance of
                            // -12.5 prints with two decimals, directly followed by the TL label
                            // with no space, in red.
                            row.RelativeItem().Text($"{session.Variance?.ToString("F2")}{Get("TL", language)}")
                                .Bold()
                                .FontColor(session.Variance < 0 ? Colors.Red.Medium : Colors.Green.Medium);
                        });
                    });

                    // Transactions Table
                    col.Item().PaddingTop(20).Text(Get("TransactionHistory", language)).Bold().FontSize(12);
                    
                    col.Item().Table(table =>
                    {
                        table.ColumnsDefinition(columns =>
                        {
                            // The relative widths sum to 8, so the row number gets 0.5/8 of the
                            // width, about 30.1 of the 481.9 points.
                            columns.RelativeColumn(0.5f);
                            columns.RelativeColumn(2f);
                            columns.RelativeColumn(1.5f);
                            columns.RelativeColumn(2f);
                            columns.RelativeColumn(2f);
                        });

                        // The header cells use HeaderStyle, and as a table header they repeat on
                        // each page the table spans.
                        table.Header(header =>
                        {
                            header.Cell().Element(HeaderStyle).AlignCenter().Text("#");
                            header.Cell().Element(HeaderStyle).Text(Get("DateTime", language));
                            header.Cell().Element(HeaderStyle).Text(Get("Type", language));
                            header.Cell().Element(HeaderStyle).Text(Get("Reason", language));
                            header.Cell().Element(HeaderStyle).AlignCenter().Text(Get("Amount", language));
                        });

                        int count = 1;
                        foreach (var txn in transactions)
                        {
                            table.Cell().Element(ContentStyle).AlignCenter().Text((count++).ToString());
                            table.Cell().Element(ContentStyle).Text($"{txn.Date.ToLocalTime():yyyy-MM-dd HH:mm}");
                            // CashIn and CashOut reuse the Deposit and Withdrawal labels, and
                            // PurchaseOrderPayment reads the RestockPayment key. Enum values not
                            // listed fall back to their enum name.
                            string txnType = txn.Type switch
                            {
                                CashDrawerTransactionType.OpeningBalance => Get("OpeningBalance", language),
                                CashDrawerTransactionType.Sale => Get("SaleTransactions", language),
                                CashDrawerTransactionType.Expense => Get("Expense", language),
                                CashDrawerTransactionType.Deposit => Get("Deposit", language),
                                CashDrawerTransactionType.Withdrawal => Get("Withdrawal", language),
                                CashDrawerTransactionType.Return => Get("Return", language),
                                CashDrawerTransactionType.Adjustment => Get("Adjustment", language),
                                CashDrawerTransactionType.CashIn => Get("Deposit", language),
                                CashDrawerTransactionType.CashOut => Get("Withdrawal", language),
                                CashDrawerTransactionType.SupplierPayment => Get("SupplierPayment", language),
                                CashDrawerTransactionType.PurchaseOrderPayment => Get("RestockPayment", language),
                                CashDrawerTransactionType.Other => Get("Other", language),
                                _ => txn.Type.ToString()
                            };
                            table.Cell().Element(ContentStyle).Text(txnType);
                            // A null Reason prints "--". Otherwise the text passes through
                            // ServiceSystemText.Translate with the Localization member and the
                            // language.
                            table.Cell().Element(ContentStyle).Text(txn.Reason == null ? "--" : ServiceSystemText.Translate(txn.Reason, Localization, language));
                            // Negative amounts are red; zero and positive amounts are green.
                            table.Cell().Element(ContentStyle).AlignCenter().Text($"{txn.Amount:F2} {Get("TL", language)}").FontColor(txn.Amount < 0 ? Colors.Red.Medium : Colors.Green.Medium);
                        }

                        // These static local functions are declared after their use inside the
                        // lambda, which C# allows. HeaderStyle also centers its content.
                        static IContainer HeaderStyle(IContainer container) => container
                            .BorderBottom(1)
                            .BorderColor(Colors.Grey.Lighten2)
                            .PaddingVertical(5)
                            .AlignCenter();

                        static IContainer ContentStyle(IContainer container) => container
                            .BorderBottom(1)
                            .BorderColor(Colors.Grey.Lighten3)
                            .PaddingVertical(5);
                    });

                    // Notes Section
                    if (!string.IsNullOrWhiteSpace(session.Notes))
                    {
                        // The notes block is added only when Notes has non-whitespace text, so an
                        // empty or blank note leaves no heading.
                        col.Item().PaddingTop(20).Column(notesCol =>
                        {
                            notesCol.Item().Text(Get("Notes", language)).SemiBold();
                            notesCol.Item().Text(session.Notes).FontSize(10).Italic();
                        });
                    }
                });
            });
        });

        // GeneratePdf lays out all pages and returns the finished PDF as a byte array.
        return doc.GeneratePdf();
    }
}
