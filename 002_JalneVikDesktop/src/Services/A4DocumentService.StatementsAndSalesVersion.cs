/*
 * Builds four A4 PDF reports with QuestPDF: a customer debt statement, a supplier debt statement,
 * a sales-and-profit report over a date range, and a top-products report. Each method sets the
 * QuestPDF license, composes one page definition (header, content, footer), and opens the result
 * with ShowInPreviewer instead of returning or saving bytes. The methods share the injected
 * localization service for every label, built from a key plus the caller's language string.
 * Content flows from the caller's DTO lists straight into table rows in list order, so any sorting
 * or filtering happens before these methods are called. Totals come from entity fields (TotalDebt)
 * or from LINQ sums over the passed list.
 */
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace JalneVik.Desktop.Services;

public partial class A4DocumentService : IA4DocumentService
{
    /// <summary>
    /// Supplies every translated label in the reports; each call to Get passes the same language
    /// string the report method received.
    /// </summary>
    private readonly ILocalizationService _loc;

    /// <summary>
    /// The localization service is the only dependency, so all four reports depend on its keys
    /// (such as "Bhd", "PdfDate", "PdfPageNumber") being defined for the requested language.
    /// </summary>
    public A4DocumentService(ILocalizationService loc) => _loc = loc;

    /// <summary>
    /// Renders one customer's debt history as a table plus balance boxes; history rows appear in
    /// the order given, and the balance shown comes from customer.TotalDebt rather than from
    /// summing history.
    /// </summary>
    public void GenerateCustomerStatement(Customer customer, List<DebtHistoryItemDto> history, string language, string? storeName = null, string? logoPath = null)
    {
        // QuestPDF needs a license type configured before a document is generated; setting it here
        // on every call keeps each method usable on its own, whatever order they are called in.
        QuestPDF.Settings.License = LicenseType.Community;

        string title = "كشف حساب عميل";
        // Falls back to the localized system title when storeName is null or empty, so the second
        // header line always has a name before the dash.
        string sName = string.IsNullOrEmpty(storeName) ? _loc.Get("SystemTitle", language) : storeName;

        // The whole layout is built inside this lambda and only rendered when ShowInPreviewer runs
        // at the end.
        Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Size(PageSizes.A4);
                page.Margin(1, Unit.Centimetre);
                page.DefaultTextStyle(x => x.FontSize(11));

                // ==========================================
                // 1. رأس الصفحة الاحترافي (Header)
                // ==========================================
                page.Header().Row(row =>
                {
                    // الشعار في الأقصى اليسار (ليتحول لليمين في التصميم RTL)
                    if (!string.IsNullOrEmpty(logoPath) && File.Exists(logoPath))
                    {
                        // The logo is only added when the path is non-empty and the file exists,
                        // so a missing file leaves the header with just the text column filling
                        // the row instead of handing a bad path to Image.
                        row.AutoItem().Width(2.5f, Unit.Centimetre).Image(logoPath);
                    }

                    // العنوان واسم المحل والتاريخ في الجهة اليمنى
                    row.RelativeItem().Column(col =>
                    {
                        col.Item().Text(title).FontSize(24).ExtraBold().FontColor(Colors.Blue.Medium);
                        col.Item().Text($"{sName} - {_loc.Get("DbHistoryTitle", language)}").FontSize(16).Bold();
                        // Print time uses the invariant culture so the date format stays
                        // yyyy-MM-dd HH:mm regardless of the machine's regional settings.
                        col.Item().Text($"{_loc.Get("PdfCustomer", language)} {customer.Name}{Environment.NewLine}{_loc.Get("PdfPrintDate", language)} {DateTime.Now.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture)}");
                    });
                });

                // ==========================================
                // 2. المحتوى (Content)
                // ==========================================
                page.Content().PaddingVertical(1, Unit.Centimetre).Column(col =>
                {
                    // Summary box above the table; the two RelativeItem parts split the row width
                    // equally between label and amount.
                    col.Item().Background(Colors.Blue.Lighten4).Padding(10).Row(row =>
                    {
                        row.RelativeItem().Text(text =>
                        {
                            text.Span(_loc.Get("TotalDebtBalance", language));
                        });
                        row.RelativeItem().AlignLeft().Text(text =>
                        {
                            // N3 uses the current culture with three decimals, e.g. 1234.5 prints
                            // as 1,234.500 under an English culture.
                            text.Span(customer.TotalDebt.ToString("N3")).Bold().FontSize(16).FontColor(Colors.Red.Medium);
                            text.Span($" {_loc.Get("Bhd", language)}");
                        });
                    });

                    // Relative widths 3:2:2:3 sum to 10, so the date and balance columns each get
                    // 30% of the width and type and amount 20% each.
                    col.Item().PaddingTop(20).Table(table =>
                    {
                        table.ColumnsDefinition(columns =>
                        {
                            columns.RelativeColumn(3); // الوقت
                            columns.RelativeColumn(2); // النوع
                            columns.RelativeColumn(2); // المبلغ
                            columns.RelativeColumn(3); // الرصيد
                        });

                        // Header cells are repeated by QuestPDF at the top of each page when the
                        // table breaks across pages.
                        table.Header(header =>
                        {
                            header.Cell().Element(HeaderStyle).Text(_loc.Get("PdfDate", language));
                            header.Cell().Element(HeaderStyle).Text(_loc.Get("Type", language));
                            header.Cell().Element(HeaderStyle).AlignCenter().Text(_loc.Get("PdfAmount", language));
                            header.Cell().Element(HeaderStyle).Text(_loc.Get("PdfBalanceHeader", language));

                            // Static local function, so it captures nothing; the same shape is
                            // repeated in each report rather than shared.
                            static IContainer HeaderStyle(IContainer container) => container.Background(Colors.Grey.Lighten2).Padding(5).BorderBottom(1).BorderColor(Colors.Black);
                        });

                        // QuestPDF places cells left to right and wraps after the column count, so
                        // each iteration must add exactly four cells or every following row shifts
                        // by a column.
                        foreach (var item in history)
                        {
                            table.Cell().Element(CellStyle).Text(item.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                            table.Cell().Element(CellStyle).Text(item.Type);
                            // Negative amounts are shown in green and all others in grey, so the
                            // sign of Amount alone decides the colour.
                            table.Cell().Element(CellStyle).AlignCenter().Text($"{item.Amount.ToString("N3")}").FontColor(item.Amount < 0 ? Colors.Green.Medium : Colors.Grey.Medium);
                            // The balance cell joins the item's DateFlow text for this language
                            // with BalanceAfter formatted to three decimals and the currency
                            // label.
                            table.Cell().Element(CellStyle).Text($"{item.DateFlow(language)} {item.BalanceAfter.ToString("N3")} {_loc.Get("Bhd", language)}");

                            static IContainer CellStyle(IContainer container) => container.BorderBottom(1).BorderColor(Colors.Grey.Lighten2).PaddingVertical(5);
                        }
                        // Totals row adds four cells to match the four columns; both amount cells
                        // print customer.TotalDebt, concatenated with the currency label without a
                        // space.
                        table.Cell().Element(TotalStyle).Text(_loc.Get("PdfTotalBalanceLabel", language));
                        table.Cell().Element(TotalStyle).AlignCenter().Text(customer.TotalDebt.ToString("N3") + _loc.Get("Bhd", language)).Bold();
                        table.Cell().Element(TotalStyle).AlignCenter().Text(_loc.Get("PdfCurrentBalanceAuto", language));
                        table.Cell().Element(TotalStyle).AlignCenter().Text(customer.TotalDebt.ToString("N3") + _loc.Get("Bhd", language)).Bold().FontColor(Colors.Red.Medium);

                        static IContainer TotalStyle(IContainer container) => container.Background(Colors.Grey.Lighten3).Padding(10);
                    });
                });

                // ==========================================
                // 3. التذييل (Footer)
                // ==========================================
                page.Footer().AlignCenter().Text(text =>
                {
                    text.Span(_loc.Get("PdfPageNumber", language));
                    text.CurrentPageNumber();
                    text.Span(_loc.Get("PdfOfPages", language));
                    text.TotalPages();
                });
            });
        }).ShowInPreviewer();
    }

    /// <summary>
    /// Same page structure as the customer statement, but the third column holds a description per
    /// history item and the totals row fills only the last column.
    /// </summary>
    public void GenerateSupplierStatement(Supplier supplier, List<DebtHistoryItemDto> history, string language, string? storeName = null, string? logoPath = null)
    {
        QuestPDF.Settings.License = LicenseType.Community;

        // The title is fixed text rather than a localized key, so it is the same for every
        // language value.
        string title = "كشف حساب مورد";
        string sName = string.IsNullOrEmpty(storeName) ? _loc.Get("SystemTitle", language) : storeName;

        Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Size(PageSizes.A4);
                page.Margin(1, Unit.Centimetre);
                page.DefaultTextStyle(x => x.FontSize(11));

                // ==========================================
                // 1. رأس الصفحة الاحترافي (Header)
                // ==========================================
                page.Header().Row(row =>
                {
                    // الشعار في الأقصى اليسار (ليتحول لليمين في التصميم RTL)
                    if (!string.IsNullOrEmpty(logoPath) && File.Exists(logoPath))
                    {
                        row.AutoItem().Width(2.5f, Unit.Centimetre).Image(logoPath);
                    }

                    // العنوان واسم المحل والتاريخ في الجهة اليمنى
                    row.RelativeItem().Column(col =>
                    {
                        col.Item().Text(title).FontSize(24).ExtraBold().FontColor(Colors.Blue.Medium);
                        col.Item().Text($"{sName} - {_loc.Get("DbHistoryTitle", language)}").FontSize(16).Bold();
                        col.Item().Text($"{_loc.Get("PdfSupplier", language)} {supplier.Name}\n{_loc.Get("PdfPrintDate", language)} {DateTime.Now.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture)}");
                    });
                });

                page.Content().PaddingVertical(1, Unit.Centimetre).Column(col =>
                {
                    // Summary box uses a larger amount font (24) than the customer version; the
                    // two halves again share the row width equally.
                    col.Item().Background(Colors.Blue.Lighten4).Padding(10).Row(row =>
                    {
                        row.RelativeItem().Text(text =>
                        {
                            text.Span(_loc.Get("TotalDebtBalance", language)).Bold().FontSize(14);
                        });
                        row.RelativeItem().AlignLeft().Text(text =>
                        {
                            text.Span(supplier.TotalDebt.ToString("N3")).Bold().FontSize(24).FontColor(Colors.Red.Medium);
                            text.Span($" {_loc.Get("Bhd", language)}");
                        });
                    });

                    // Widths 3:2:2:3 give date and amount 30% each, type and description 20% each.
                    col.Item().PaddingTop(20).Table(table =>
                    {
                        table.ColumnsDefinition(columns =>
                        {
                            columns.RelativeColumn(3); // الوقت
                            columns.RelativeColumn(2); // النوع
                            columns.RelativeColumn(2); // البيان
                            columns.RelativeColumn(3); // المبلغ
                        });

                        table.Header(header =>
                        {
                            header.Cell().Element(HeaderStyle).Text(_loc.Get("PdfDate", language));
                            header.Cell().Element(HeaderStyle).Text(_loc.Get("Type", language));
                            // An empty header text keeps the header at four cells so it lines up
                            // with the four body columns.
                            header.Cell().Element(HeaderStyle).Text("");
                            header.Cell().Element(HeaderStyle).AlignCenter().Text(_loc.Get("PdfAmount", language));

                            static IContainer HeaderStyle(IContainer container) => container.Background(Colors.Grey.Lighten2).Padding(5).BorderBottom(1).BorderColor(Colors.Black);
                        });

                        foreach (var item in history)
                        {
                            table.Cell().Element(CellStyle).Text(item.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                            table.Cell().Element(CellStyle).Text(item.Type);
                            // The description text comes from GetHistoryDescription, which
                            // receives both the item and the language.
                            table.Cell().Element(CellStyle).Text(GetHistoryDescription(item, language));
                            // Unlike the customer statement, non-negative amounts are red here;
                            // negatives stay green.
                            table.Cell().Element(CellStyle).AlignCenter().Text(item.Amount.ToString("N3")).FontColor(item.Amount < 0 ? Colors.Green.Medium : Colors.Red.Medium);

                            static IContainer CellStyle(IContainer container) => container.BorderBottom(1).BorderColor(Colors.Grey.Lighten2).PaddingVertical(5);
                        }
                        // Two empty cells pad the totals row so the label sits in the first column
                        // and the supplier's TotalDebt lands under the amount column.
                        table.Cell().Element(TotalStyle).Text(_loc.Get("PdfTotalBalanceLabel", language));
                        table.Cell().Element(TotalStyle).Text("");
                        table.Cell().Element(TotalStyle).Text("");
                        table.Cell().Element(TotalStyle).AlignCenter().Text(supplier.TotalDebt.ToString("N3") + " " + _loc.Get("Bhd", language)).Bold();

                        static IContainer TotalStyle(IContainer container) => container.Background(Colors.Grey.Lighten3).Padding(10);
                    });
                });

                // ==========================================
                // 3. التذييل (Footer)
                // ==========================================
                page.Footer().AlignCenter().Text(text =>
                {
                    text.Span(_loc.Get("PdfPageNumber", language));
                    text.CurrentPageNumber();
                    text.Span(_loc.Get("PdfOfPages", language));
                    text.TotalPages();
                });
            });
        }).ShowInPreviewer();
    }

    /// <summary>
    /// Reports daily sales and profit between two dates; from and to are only printed in the
    /// header, and the rows come entirely from trendData, which is not filtered by the dates here.
    /// </summary>
    public void GenerateSalesStatementReport(DateTime from, DateTime to, List<SalesTrendPointDto> trendData, string language, string? storeName = null, string? logoPath = null)
    {
        QuestPDF.Settings.License = LicenseType.Community;

        string title = _loc.Get("PdfSalesReportTitle", language);
        // Summed once for the summary box; an empty list gives 0, which then renders green because
        // the colour test is netProfit >= 0.
        decimal netProfit = trendData.Sum(x => x.Profit);

        Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Size(PageSizes.A4);
                page.Margin(1, Unit.Centimetre);
                page.DefaultTextStyle(x => x.FontSize(11));

                // Header and content containers pass through ApplyDirection with the language, and
                // the logo through AlignLogo, so their alignment depends on those helpers rather
                // than on fixed settings as in the debt statements.
                ApplyDirection(page.Header(), language).Row(row =>
                {
                    if (!string.IsNullOrEmpty(logoPath) && File.Exists(logoPath))
                    {
                        AlignLogo(row.AutoItem(), language).Width(2.5f, Unit.Centimetre).Image(logoPath);
                    }
                    row.RelativeItem().Column(col =>
                    {
                        col.Item().Text(title).FontSize(24).ExtraBold();
                        col.Item().Text(_loc.Get("PdfSalesReportSubtitle", language)).FontSize(16).Bold();
                        // Labels and dates are concatenated with no added spaces, so any spacing
                        // between the period label, the dates and the "to" word must come from the
                        // localized strings themselves.
                        col.Item().Text(_loc.Get("PdfPeriod", language) + from.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + _loc.Get("PdfTo", language) + to.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                    });
                });

                // The summary box and the table live in one column, so the table starts 20 points
                // below the box.
                ApplyDirection(page.Content().PaddingVertical(1, Unit.Centimetre), language).Column(col =>
                {
                    col.Item().Padding(10).Background(Colors.Grey.Lighten4).Row(row =>
                    {
                        row.RelativeItem().Text(_loc.Get("PdfNetProfit", language)).Bold().FontSize(14);
                        // The amount half of the row goes through AlignForLanguage with true as
                        // its third argument; colour switches from green to red only when
                        // netProfit is below zero.
                        AlignForLanguage(row.RelativeItem(), language, true).Text(netProfit.ToString("N3") + " " + _loc.Get("Bhd", language)).Bold().FontSize(14).FontColor(netProfit >= 0 ? Colors.Green.Medium : Colors.Red.Medium);
                    });

                    col.Item().PaddingTop(20).Table(table =>
                    {
                        // Widths 3:1:1 give the date column 60% and sales and profit 20% each;
                        // each row below adds exactly three cells.
                        table.ColumnsDefinition(columns =>
                        {
                            columns.RelativeColumn(3);
                            columns.RelativeColumn(1);
                            columns.RelativeColumn(1);
                        });

                        table.Header(header =>
                        {
                            header.Cell().Element(HeaderStyle).Text(_loc.Get("PdfDate", language));
                            header.Cell().Element(HeaderStyle).AlignCenter().Text(_loc.Get("PdfSalesDay", language));
                            header.Cell().Element(HeaderStyle).AlignCenter().Text(_loc.Get("PdfProfitCost", language));

                            static IContainer HeaderStyle(IContainer container) => container.Background(Colors.Grey.Lighten2).Padding(5).BorderBottom(1).BorderColor(Colors.Black);
                        });

                        // One row per trend point in list order; each profit cell is coloured on
                        // its own sign, so a negative day can appear red while the net total is
                        // green.
                        foreach (var item in trendData)
                        {
                            table.Cell().Element(CellStyle).Text(item.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                            table.Cell().Element(CellStyle).AlignCenter().Text(item.Sales.ToString("N3"));
                            table.Cell().Element(CellStyle).AlignCenter().Text(item.Profit.ToString("N3")).FontColor(item.Profit >= 0 ? Colors.Green.Medium : Colors.Red.Medium);

                            static IContainer CellStyle(IContainer container) => container.BorderBottom(1).BorderColor(Colors.Grey.Lighten2).PaddingVertical(5);
                        }
                        // Totals row: sales sum and profit sum over the same list, e.g. profits
                        // 10, -4 and 6 total 12.000 and render green.
                        table.Cell().Element(TotalStyle).Text(_loc.Get("PdfNetCashFlow", language));
                        table.Cell().Element(TotalStyle).AlignCenter().Text(trendData.Sum(x => x.Sales).ToString("N3") + " " + _loc.Get("Bhd", language)).Bold();
                        // This recomputes the same profit sum as netProfit twice, for the text and
                        // for the colour, so it always matches the summary box.
                        table.Cell().Element(TotalStyle).AlignCenter().Text(trendData.Sum(x => x.Profit).ToString("N3") + " " + _loc.Get("Bhd", language)).Bold().FontColor(trendData.Sum(x => x.Profit) >= 0 ? Colors.Green.Medium : Colors.Red.Medium);

                        static IContainer TotalStyle(IContainer container) => container.Background(Colors.Grey.Lighten3).Padding(10);
                    });
                });

                page.Footer().AlignCenter().Text(text =>
                {
                    text.Span(_loc.Get("PdfPageNumber", language));
                    text.CurrentPageNumber();
                    text.Span(_loc.Get("PdfOfPages", language));
                    text.TotalPages();
                });
            });
        }).ShowInPreviewer();
    }

    /// <summary>
    /// Lists products with quantity and revenue for a period; rows follow the order of topProducts,
    /// and the totals are sums over exactly those rows.
    /// </summary>
    public void GenerateTopProductsReport(DateTime from, DateTime to, List<SoldProductDto> topProducts, string language, string? storeName = null, string? logoPath = null)
    {
        QuestPDF.Settings.License = LicenseType.Community;

        string title = _loc.Get("PdfTopProductsTitle", language);

        Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Size(PageSizes.A4);
                page.Margin(1, Unit.Centimetre);
                page.DefaultTextStyle(x => x.FontSize(11));

                ApplyDirection(page.Header(), language).Row(row =>
                {
                    if (!string.IsNullOrEmpty(logoPath) && File.Exists(logoPath))
                    {
                        AlignLogo(row.AutoItem(), language).Width(2.5f, Unit.Centimetre).Image(logoPath);
                    }
                    row.RelativeItem().Column(col =>
                    {
                        col.Item().Text(title).FontSize(24).ExtraBold();
                        col.Item().Text(_loc.Get("PdfBestSelling", language)).FontSize(16).Bold();
                        col.Item().Text(_loc.Get("PdfPeriod", language) + from.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + _loc.Get("PdfTo", language) + to.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                    });
                });

                // The table is placed directly in the content area, with no summary box above it
                // as in the other reports.
                ApplyDirection(page.Content().PaddingVertical(1, Unit.Centimetre), language).Table(table =>
                {
                    table.ColumnsDefinition(columns =>
                    {
                        columns.RelativeColumn(3);
                        columns.RelativeColumn(1);
                        columns.RelativeColumn(1);
                    });

                    // Labels are looked up once per layout pass outside the header and row lambdas
                    // and then reused.
                    string thProduct = _loc.Get("PdfProductHeader", language);
                    string thQty = _loc.Get("PdfSoldQty", language);
                    string thRev = _loc.Get("PdfRevenue", language);
                    string labelTotal = _loc.Get("PdfTotal", language);

                    table.Header(header =>
                    {
                        header.Cell().Element(HeaderStyle).Text(thProduct);
                        header.Cell().Element(HeaderStyle).AlignCenter().Text(thQty);
                        header.Cell().Element(HeaderStyle).AlignCenter().Text(thRev);

                        static IContainer HeaderStyle(IContainer container) => container.Background(Colors.Grey.Lighten2).Padding(5).BorderBottom(1).BorderColor(Colors.Black);
                    });

                    foreach (var item in topProducts)
                    {
                        // Picks a localized product name: "Kurdish" uses ProductName_KU and
                        // "Arabic" uses ProductName_AR when that field is non-empty; any other
                        // language, or an empty localized name, falls back to ProductName, e.g.
                        // Kurdish with an empty KU name shows ProductName, not the Arabic one.
                        string pName = language == "Kurdish" && !string.IsNullOrEmpty(item.ProductName_KU) ? item.ProductName_KU :
                                       language == "Arabic" && !string.IsNullOrEmpty(item.ProductName_AR) ? item.ProductName_AR : item.ProductName;

                        table.Cell().Element(CellStyle).Text(pName);
                        // Quantity prints with two decimals while revenue uses three, so
                        // fractional quantities such as 1.5 show as 1.50.
                        table.Cell().Element(CellStyle).AlignCenter().Text($"{item.Quantity:N2}");
                        table.Cell().Element(CellStyle).AlignCenter().Text($"{item.Revenue:N3} {_loc.Get("Bhd", language)}").Bold().FontColor(Colors.Green.Medium);

                        static IContainer CellStyle(IContainer container) => container.BorderBottom(1).BorderColor(Colors.Grey.Lighten2).PaddingVertical(5);
                    }

                    // صف الإجمالي
                    table.Cell().Element(TotalStyle).Text(labelTotal);
                    // The totals row sums quantities and revenues over the same list, giving 0.00
                    // and 0.000 when topProducts is empty.
                    table.Cell().Element(TotalStyle).AlignCenter().Text(topProducts.Sum(x => x.Quantity).ToString("N2"));
                    table.Cell().Element(TotalStyle).AlignCenter().Text($"{topProducts.Sum(x => x.Revenue):N3} {_loc.Get("Bhd", language)}").Bold().FontColor(Colors.Green.Medium);

                    static IContainer TotalStyle(IContainer container) => container.Background(Colors.Grey.Lighten3).Padding(10);
                });

                // Footer text is built from two localized spans around the page number and total
                // page count, which QuestPDF fills in when it lays out the pages.
                page.Footer().AlignCenter().Text(text =>
                {
                    text.Span(_loc.Get("PdfPageNumber", language));
                    text.CurrentPageNumber();
                    text.Span(_loc.Get("PdfOfPages", language));
                    text.TotalPages();
                });
            });
        }).ShowInPreviewer();
    }
}
