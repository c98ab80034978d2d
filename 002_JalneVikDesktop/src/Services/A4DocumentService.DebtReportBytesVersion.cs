/*
 * Builds three A4 PDF documents with QuestPDF and returns each one as a byte array: a statement of
 * one supplier's purchase orders, a debt list covering many suppliers, and one customer's debt
 * history. Each method reads the language and company name from settings and describes a single
 * page template with the same size, margin, font, logo header and "page X of Y" footer. QuestPDF
 * repeats that template over as many physical pages as the content needs. Labels come from T with
 * the language and a key, and the language is also passed to ApplyDirection and ApplyItemDirection
 * for the header and content. The methods keep no shared state, so they can be called in any
 * order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Common;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;

namespace JalneVik.Desktop.Services;

public partial class A4DocumentService : IA4DocumentService
{
    /// <summary>
    /// Lays out a supplier block with contact, fiscal and bank details, then one table row per
    /// order in list order, then a total row. An order counts as paid when PaidAmount &gt;= Total.
    /// With Total 1000, a PaidAmount of 1000 or 1200 prints paid, and 999.99 prints unpaid.
    /// </summary>
    public byte[] GenerateSupplierStatement(Settings settings, Supplier supplier, List<PurchaseOrder> orders)
    {
        string lang = settings.Language;
        // Only a null name falls back to "JalneVik", because ?? does not replace an empty string.
        string company = settings.CompanyName ?? "JalneVik";

        // Document.Create only records the layout callbacks, and GeneratePdf at the end runs them
        // and renders the bytes. Any exception from the data or the helpers therefore surfaces
        // inside GeneratePdf.
        return Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Size(PageSizes.A4);
                page.Margin(1, Unit.Centimetre);
                page.DefaultTextStyle(x => x.FontFamily("Arial").FontSize(10));

                ApplyDirection(page.Header(), lang).Row(row =>
                {
                    // The logo is added only when the path is non-empty and the file exists at
                    // generation time. Otherwise the row holds just the company text, so a missing
                    // logo file does not fail the document.
                    if (!string.IsNullOrEmpty(settings.LogoPath) && File.Exists(settings.LogoPath))
                        ApplyItemDirection(row.AutoItem(), lang).Width(2.5f, Unit.Centimetre).Image(settings.LogoPath);
                    row.RelativeItem().Column(column =>
                    {
                        column.Item().Text(company).FontSize(24).ExtraBold();
                    });
                });

                ApplyDirection(page.Content().PaddingVertical(1, Unit.Centimetre), lang).Column(content =>
                {
                    content.Item().Column(column =>
                    {
                        column.Item().Text(T(lang, "document.supplier_statement.supplier")).Bold().FontSize(11).FontColor(Colors.Blue.Medium);
                        column.Item().Text(T(lang, "document.label.name") + supplier.Name).Bold().FontSize(12);
                        if (!string.IsNullOrEmpty(supplier.Phone)) column.Item().Text(T(lang, "document.supplier_statement.phone") + PrintedPhone.Of(supplier.Phone));
                        if (!string.IsNullOrEmpty(supplier.Address)) column.Item().Text(T(lang, "document.label.address") + supplier.Address);
                        // The fiscal identifiers are collected first so that the thin separator
                        // line is drawn only when at least one of them is present.
                        var fiscalParts = new List<string>();
                        if (!string.IsNullOrEmpty(supplier.Rc)) fiscalParts.Add(T(lang, "document.fiscal.label.rc") + supplier.Rc);
                        if (!string.IsNullOrEmpty(supplier.Nif)) fiscalParts.Add(T(lang, "document.fiscal.label.nif") + supplier.Nif);
                        if (!string.IsNullOrEmpty(supplier.Nis)) fiscalParts.Add(T(lang, "document.fiscal.label.nis") + supplier.Nis);
                        if (!string.IsNullOrEmpty(supplier.Art)) fiscalParts.Add(T(lang, "document.fiscal.label.art") + supplier.Art);
                        if (fiscalParts.Any())
                        {
                            column.Item().PaddingTop(4).LineHorizontal(0.5f).LineColor(Colors.Grey.Lighten3);
                            foreach (var _fp in fiscalParts)
                                column.Item().Text(_fp).FontSize(9).FontColor(Colors.Black);
                        }
                        if (!string.IsNullOrEmpty(supplier.Activity))
                            column.Item().Text(T(lang, "document.fiscal.label.activity") + supplier.Activity).FontSize(9).FontColor(Colors.Black);
                        // Bank lines get no separator of their own. The RIB label is a fixed
                        // literal rather than a T lookup.
                        var bankInfoParts = new List<string>();
                        if (!string.IsNullOrEmpty(supplier.BankName)) bankInfoParts.Add(T(lang, "document.label.bank") + supplier.BankName);
                        if (!string.IsNullOrEmpty(supplier.BankAccountNumber)) bankInfoParts.Add(T(lang, "document.label.account") + supplier.BankAccountNumber);
                        if (!string.IsNullOrEmpty(supplier.BankIban)) bankInfoParts.Add("RIB : " + supplier.BankIban);
                        if (bankInfoParts.Any())
                            foreach (var _bp in bankInfoParts)
                                column.Item().Text(_bp).FontSize(9).FontColor(Colors.Black);

                        // The highlighted figure is supplier.TotalDebt as stored. The table's
                        // total row below sums Total over every order, paid ones included, so the
                        // two numbers are computed independently.
                        column.Item().PaddingTop(6).BorderTop(0.5f).BorderColor(Colors.Grey.Lighten3).PaddingTop(6).Row(r =>
                        {
                            r.RelativeItem().Text(T(lang, "document.total_current_debt")).Bold();
                            ApplyDirection(r.ConstantItem(4.5f, Unit.Centimetre), lang, true).Text(supplier.TotalDebt.ToString("N2") + " " + T(lang, "document.currency")).FontColor(Colors.Red.Medium).Bold();
                        });
                    });

                    content.Item().PaddingTop(10).Table(table =>
                    {
                        // The ratios 2:3:2:2 split the width into ninths, so the order number
                        // column gets 3/9. Cells fill left to right, so every row must add exactly
                        // four cells or later cells shift into the wrong columns.
                        table.ColumnsDefinition(columns =>
                        {
                            columns.RelativeColumn(2);
                            columns.RelativeColumn(3);
                            columns.RelativeColumn(2);
                            columns.RelativeColumn(2);
                        });

                        // A QuestPDF table header repeats at the top of each page the table
                        // continues onto.
                        table.Header(header =>
                        {
                            header.Cell().Element(HeaderCellStyle).Text(T(lang, "document.table.date"));
                            header.Cell().Element(HeaderCellStyle).Text(T(lang, "document.table.order_number"));
                            header.Cell().Element(HeaderCellStyle).AlignCenter().Text(T(lang, "document.table.total"));
                            header.Cell().Element(HeaderCellStyle).AlignCenter().Text(T(lang, "document.table.status"));
                        });

                        foreach (var order in orders)
                        {
                            // The invariant culture fixes the output as day/month/year with
                            // slashes on any machine. The N2 amounts below still use the current
                            // culture's separators, so 1234.5 prints as "1,234.50" under en-US.
                            table.Cell().Element(CellStyle).Text(order.OrderDate.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture));
                            table.Cell().Element(CellStyle).Text(order.OrderNumber);
                            table.Cell().Element(CellStyle).AlignCenter().Text(order.Total.ToString("N2"));
                            table.Cell().Element(CellStyle).AlignCenter().Text(order.PaidAmount >= order.Total ? T(lang, "document.status.paid") : T(lang, "document.status.unpaid"));
                        }

                        // The two empty cells keep the total amount under the Total column and
                        // leave the status column blank.
                        table.Cell().Element(TotalCellStyle).Text(T(lang, "document.label.total"));
                        table.Cell().Element(TotalCellStyle).Text("");
                        // With an empty order list, Sum returns 0 and the row prints "0.00" plus
                        // the currency label.
                        table.Cell().Element(TotalCellStyle).AlignCenter().Text(orders.Sum(o => o.Total).ToString("N2") + " " + T(lang, "document.currency")).Bold();
                        table.Cell().Element(TotalCellStyle).Text("");
                    });
                });

                // The page number and page count are filled in by QuestPDF at render time, and the
                // T labels supply the surrounding words.
                page.Footer().AlignCenter().Text(x =>
                {
                    x.Span(T(lang, "document.page"));
                    x.CurrentPageNumber();
                    x.Span(T(lang, "document.page_of"));
                    x.TotalPages();
                });
            });
        })
        .GeneratePdf();
    }

    /// <summary>
    /// Produces one table row per supplier in the order given, numbered from 1, followed by a row
    /// with the sum of all debts.
    /// </summary>
    public byte[] GenerateSuppliersDebtReport(Settings settings, List<Supplier> suppliers)
    {
        string lang = settings.Language;
        string company = settings.CompanyName ?? "JalneVik";
        
        return Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Size(PageSizes.A4);
                page.Margin(1, Unit.Centimetre);
                page.DefaultTextStyle(x => x.FontFamily("Arial").FontSize(10));

                ApplyDirection(page.Header(), lang).Row(row =>
                {
                    if (!string.IsNullOrEmpty(settings.LogoPath) && File.Exists(settings.LogoPath))
                        ApplyItemDirection(row.AutoItem(), lang).Width(2.5f, Unit.Centimetre).Image(settings.LogoPath);
                    row.RelativeItem().Column(column =>
                    {
                        column.Item().Text(company).FontSize(24).ExtraBold();
                        column.Item().Text(T(lang, "document.supplier_debts")).FontSize(16).Bold();
                    });
                });

                // Here the table is the whole content, with no column wrapper, so it starts
                // directly under the header padding.
                ApplyDirection(page.Content().PaddingVertical(1, Unit.Centimetre), lang).Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        columns.RelativeColumn(4);
                        columns.RelativeColumn(2);
                        columns.RelativeColumn(2);
                        columns.RelativeColumn(2);
                    });

                    table.Header(header =>
                    {
                        var sdc = T(lang, "document.supplier");
                        var sdphC = T(lang, "document.label.phone");
                        var sddC = T(lang, "document.label.total_debt_ttc");

                        header.Cell().Element(HeaderCellStyle).AlignCenter().Text("#");
                        header.Cell().Element(HeaderCellStyle).Text(sdc);
                        header.Cell().Element(HeaderCellStyle).Text(sdphC);
                        header.Cell().Element(HeaderCellStyle).AlignCenter().Text(sddC);
                    });

                    // The post-increment prints the current value before advancing it, so the
                    // first supplier shows 1 and the second shows 2.
                    int rowCount = 1;
                    foreach (var supplier in suppliers)
                    {
                        table.Cell().Element(CellStyle).AlignCenter().Text((rowCount++).ToString());
                        table.Cell().Element(CellStyle).Text(supplier.Name);
                        // Only a null phone prints the literal "n_a". An empty string is still
                        // passed to PrintedPhone.Of.
                        table.Cell().Element(CellStyle).Text(supplier.Phone == null ? "n_a" : PrintedPhone.Of(supplier.Phone));
                        // A debt is red only when it is strictly positive. Zero and negative debts
                        // stay black.
                        table.Cell().Element(CellStyle).AlignCenter().Text(supplier.TotalDebt.ToString("N2")).FontColor(supplier.TotalDebt > 0 ? Colors.Red.Medium : Colors.Black);
                    }

                    table.Cell().Element(TotalCellStyle).Text("");
                    table.Cell().Element(TotalCellStyle).Text(T(lang, "document.total_debts"));
                    table.Cell().Element(TotalCellStyle).Text("");
                    // The total adds every TotalDebt, so negative balances reduce it. For example,
                    // 500, -100 and 0 give "400.00".
                    table.Cell().Element(TotalCellStyle).AlignCenter().Text(suppliers.Sum(c => c.TotalDebt).ToString("N2") + " " + T(lang, "document.currency")).Bold().FontColor(Colors.Red.Medium);
                });
                
                page.Footer().AlignCenter().Text(x =>
                {
                    x.Span(T(lang, "document.page"));
                    x.CurrentPageNumber();
                    x.Span(T(lang, "document.page_of"));
                    x.TotalPages();
                });
            });
        })
        .GeneratePdf();
    }

    /// <summary>
    /// Prints the customer header and the generation time, then one row per history item in the
    /// order given, then a boxed current debt figure.
    /// </summary>
    public byte[] GenerateCustomerDebtReport(Settings settings, Customer customer, List<DebtHistoryItemDto> debtHistory)
    {
        string lang = settings.Language;
        string company = settings.CompanyName ?? "JalneVik";
        
        return Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Size(PageSizes.A4);
                page.Margin(1, Unit.Centimetre);
                page.DefaultTextStyle(x => x.FontFamily("Arial").FontSize(10));

                ApplyDirection(page.Header(), lang).Row(row =>
                {
                    if (!string.IsNullOrEmpty(settings.LogoPath) && File.Exists(settings.LogoPath))
                        ApplyItemDirection(row.AutoItem(), lang).Width(2.5f, Unit.Centimetre).Image(settings.LogoPath);
                    row.RelativeItem().Column(column =>
                    {
                        column.Item().Text(company).FontSize(16).SemiBold().FontColor(Colors.Blue.Medium);
                        var ndCompFiscalParts = new List<string>();
                        // Only the non-empty identifiers are joined with " | ". Both present gives
                        // "NIF : a | ART : b", one gives no separator, and none omits the line.
                        if (!string.IsNullOrEmpty(settings.CompanyNif)) ndCompFiscalParts.Add($"NIF : {settings.CompanyNif}");
                        if (!string.IsNullOrEmpty(settings.CompanyArt)) ndCompFiscalParts.Add($"ART : {settings.CompanyArt}");
                        if (ndCompFiscalParts.Any())
                            column.Item().Text(string.Join(" | ", ndCompFiscalParts)).FontColor(Colors.Red.Medium);
                        // ToUpperInvariant makes the uppercase title independent of the machine
                        // culture.
                        column.Item().Text(T(lang, "document.customer_debt_statement").ToUpperInvariant()).FontSize(20).ExtraBold();
                        column.Item().Text(customer.Name).FontSize(14).SemiBold().FontColor(Colors.Blue.Darken2);
                    });
                });

                ApplyDirection(page.Content().PaddingVertical(1, Unit.Centimetre), lang).Column(column =>
                {
                    // The timestamp is the local clock at generation time, not a date taken from
                    // the data.
                    column.Item().Text($"{T(lang, "document.date")} {DateTime.Now:dd/MM/yyyy} {T(lang, "document.at")} {DateTime.Now:HH:mm}").FontColor(Colors.Grey.Medium);
                    
                    column.Item().PaddingTop(10).Table(table =>
                    {
                        table.ColumnsDefinition(columns =>
                        {
                        // The first column is fixed at 105 points for the date and time. The
                        // remaining width is split 5:2 between description and amount.
                        columns.ConstantColumn(105);
                            columns.RelativeColumn(5);
                            columns.RelativeColumn(2);
                        });

                        table.Header(header =>
                        {
                            var ddDate = T(lang, "document.debt_report.date_op");
                            var ddOp = T(lang, "document.debt_report.operation");
                            var ddAmt = T(lang, "document.debt_report.amount");

                            header.Cell().Element(HeaderCellStyle).Text(ddDate);
                            header.Cell().Element(HeaderCellStyle).Text(ddOp);
                            header.Cell().Element(HeaderCellStyle).AlignCenter().Text(ddAmt);
                        });

                        foreach (var item in debtHistory)
                        {
                            // Only these two types count as adding debt and get a plus sign in
                            // red. Every other type is shown as a payment received, with a minus
                            // sign in green, whatever the sign of its Amount.
                            bool isCredit = item.Type == DebtHistoryTypeKeys.InvoiceCreated || item.Type == DebtHistoryTypeKeys.BlSettlementPayment;
                            var verb = isCredit ? T(lang, "document.debt_report.credit_sales") : T(lang, "document.debt_report.payment_received");
                            var signeSymbolPrefix = isCredit ? T(lang, "document.debt_report.sign_plus") : T(lang, "document.debt_report.sign_minus");
                            var amountColor = isCredit ? Colors.Red.Medium : Colors.Green.Medium;
                            
                            // This format has no culture argument, so '/' and ':' become the
                            // current culture's separators. The order table above fixes slashes
                            // with the invariant culture.
                            table.Cell().Element(CellStyle).Text(item.Date.ToString("dd/MM/yyyy HH:mm"));
                            table.Cell().Element(CellStyle).Text($"{verb} : {item.Description}");
                            // By default, decimal.Round uses banker's rounding, so 2.345 becomes
                            // 2.34 and 150.456 becomes 150.46 before N2 adds group separators.
                            table.Cell().Element(CellStyle).AlignCenter().Text(signeSymbolPrefix + decimal.Round(item.Amount, 2).ToString("N2")).FontColor(amountColor);
                        }
                    });
                    
                    // The box shows customer.TotalDebt as stored, not a sum of the history rows
                    // above, so the rows need not add up to it.
                    column.Item().PaddingTop(15).AlignRight().Width(8, Unit.Centimetre).Background(Colors.Red.Lighten4).Border(1).BorderColor(Colors.Red.Medium).Padding(8).Column(c =>
                    {
                        c.Item().Text($"{T(lang, "document.total_current_debt")} :   {customer.TotalDebt.ToString("N2")} {T(lang, "document.currency")}").FontSize(16).ExtraBold().FontColor(Colors.Red.Darken3);
                    });
                });
                
                // This is the same footer as the other two documents, with page number and page
                // count filled in at render time.
                page.Footer().AlignCenter().Text(x =>
                {
                    x.Span(T(lang, "document.page"));
                    x.CurrentPageNumber();
                    x.Span(T(lang, "document.page_of"));
                    x.TotalPages();
                });
            });
        })
        .GeneratePdf();
    }
}
