/*
 * Builds four A4 PDF documents with QuestPDF: an invoice, a customer statement, a supplier
 * statement and a stock report. Each public method first awaits the active language and the
 * company settings, then returns a document with one page definition that uses 40-point margins
 * and Arial as the default font. The same language value goes to every localized lookup and
 * compose helper, so one document uses one language throughout. Invoice and statement bodies, and
 * most footers, come from the Compose helpers of this partial class. The stock report builds its
 * summary, table and page-numbered footer inline.
 */
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using System.Linq;

namespace JalneVik.Desktop.Services;

/// <summary>
/// A4 PDF belge üretim servisi — QuestPDF kullanarak PDF belgeler.
/// </summary>
public partial class A4DocumentService : IA4DocumentService
{
    /// <summary>
    /// Header, content and footer are each handed to a helper of this class. The settings and
    /// language are awaited before Document.Create, so the layout lambdas only use values already
    /// in hand.
    /// </summary>
    public async Task<IDocument> GenerateInvoiceDocumentAsync(Invoice invoice)
    {
        var ln = await GetActiveLanguageAsync();
        // When the name setting is null, the header shows "JalneVik". The address and phone may be
        // null, and their lines are then left out.
        var companyName = await _settings.GetSettingAsync(SettingsKeys.CompanyName) ?? "JalneVik";
        var companyAddress = await _settings.GetSettingAsync(SettingsKeys.CompanyAddress);
        var companyPhone = await _settings.GetSettingAsync(SettingsKeys.CompanyPhone);

        return Document.Create(doc =>
        {
            doc.Page(page =>
            {
                page.Size(PageSizes.A4);
                page.Margin(40);
                page.DefaultTextStyle(x => x.FontFamily(Fonts.Arial));

                page.Header().Element(c => ComposeInvoiceHeader(c, companyName, companyAddress, companyPhone, ln));
                page.Content().Element(c => ComposeInvoiceContent(c, invoice, ln));
                page.Footer().Element(c => ComposeFooter(c, ln));
            });
        });
    }

    /// <summary>
    /// The header is built inline as a row. The left part shows the company name and, when set, the
    /// address. The right part shows the title, the customer name and today's date. No phone
    /// setting is read here, unlike the supplier statement.
    /// </summary>
    public async Task<IDocument> GenerateCustomerStatementDocumentAsync(Customer customer, List<DebtHistoryItemDto> history)
    {
        var ln = await GetActiveLanguageAsync();
        var companyName = await _settings.GetSettingAsync(SettingsKeys.CompanyName) ?? "JalneVik";
        var companyAddress = await _settings.GetSettingAsync(SettingsKeys.CompanyAddress);

        return Document.Create(doc =>
        {
            doc.Page(page =>
            {
                page.Size(PageSizes.A4);
                page.Margin(40);
                page.DefaultTextStyle(x => x.FontFamily(Fonts.Arial));

                page.Header().Row(row =>
                {
                    row.RelativeItem().Column(col =>
                    {
                        col.Item().Text(companyName).FontSize(16).Bold().FontColor(Colors.Blue.Medium);
                        if (companyAddress != null)
                            col.Item().Text(companyAddress).FontSize(8).FontColor(Colors.Grey.Darken1);
                    });
                    // ConstantItem(120) fixes the right block at 120 points wide, and the
                    // RelativeItem before it takes the remaining width.
                    row.ConstantItem(120).AlignRight().Column(col =>
                    {
                        col.Item().Text(_localization.Get(LocalizationKeys.PdfCustomerStatement, ln)).FontSize(14).Bold().FontColor(Colors.Blue.Medium);
                        col.Item().Text($"{customer.Name}").FontSize(12).FontColor(Colors.Blue.Medium);
                        // DateTime.Now is local time, formatted with UiStr.DateFormat.
                        col.Item().Text(DateTime.Now.ToString(UiStr.DateFormat)).FontSize(9).FontColor(Colors.Grey.Darken1);
                    });
                });

                page.Content().Element(c => ComposeCustomerStatement(c, customer, history, ln));
                page.Footer().Element(c => ComposeFooter(c, ln));
            });
        });
    }

    /// <summary>
    /// Builds a one-page-definition stock report: an overall coverage figure, then a table with one
    /// row per product, then a footer showing the current page and the total pages.
    /// </summary>
    public async Task<IDocument> GenerateStockReportDocumentAsync(List<Product> products)
    {
        var ln = await GetActiveLanguageAsync();
        var companyName = await _settings.GetSettingAsync(SettingsKeys.CompanyName) ?? "JalneVik";
        var companyAddress = await _settings.GetSettingAsync(SettingsKeys.CompanyAddress);

        // A null list counts as zero products rather than throwing. With zero products the
        // coverage falls back to 100. Example: 10 products, 3 of them with Quantity 0 or less,
        // gives 7 in stock and 70 percent.
        var totalProducts = products?.Count ?? 0;
        var outOfStockCount = products?.Count(p => p.Quantity <= 0) ?? 0;
        var inStockCount = totalProducts - outOfStockCount;
        // The cast to double keeps the division from truncating, since integer 7 / 10 would give
        // 0.
        var coveragePercent = totalProducts > 0 ? (double)inStockCount / totalProducts * 100 : 100;

        return Document.Create(doc =>
        {
            doc.Page(page =>
            {
                page.Size(PageSizes.A4);
                page.Margin(40);
                page.DefaultTextStyle(x => x.FontFamily(Fonts.Arial));

                page.Header().Element(c => ComposeHeader(c, companyName, companyAddress, ln));
                page.Content().Column(content =>
                {
                    content.Item().Column(col =>
                    {
                        col.Item().Text(_localization.Get(LocalizationKeys.PdfStockCoverage, ln)).FontSize(8).FontColor(Colors.Grey.Darken1);
                        col.Item().Text($"{coveragePercent.ToString(UiStr.CoveragePercentFormat)}{UiStr.PercentSign}").FontSize(14).Bold().FontColor(Colors.Blue.Medium);
                    });

                    content.Item().Table(table =>
                    {
                        // Six equal relative columns match the six header cells and the six cells
                        // added per product. QuestPDF fills cells in order, so a different count
                        // would shift cells onto the wrong rows.
                        table.ColumnsDefinition(columns =>
                        {
                            columns.RelativeColumn();
                            columns.RelativeColumn();
                            columns.RelativeColumn();
                            columns.RelativeColumn();
                            columns.RelativeColumn();
                            columns.RelativeColumn();
                        });

                        // QuestPDF repeats a table's header cells at the top of each page the
                        // table spans.
                        table.Header(header =>
                        {
                            header.Cell().Element(HeaderCellStyle).AlignCenter().Text(UiStr.RowNumberHeader);
                            header.Cell().Element(HeaderCellStyle).Text(_localization.Get(LocalizationKeys.PdfProductName, ln));
                            header.Cell().Element(HeaderCellStyle).Text(_localization.Get(LocalizationKeys.PdfBarcode, ln));
                            header.Cell().Element(HeaderCellStyle).AlignCenter().Text(_localization.Get(LocalizationKeys.PdfQuantity, ln));
                            header.Cell().Element(HeaderCellStyle).AlignCenter().Text(_localization.Get(LocalizationKeys.PdfCoverage, ln));
                            header.Cell().Element(HeaderCellStyle).AlignCenter().Text(_localization.Get(LocalizationKeys.PdfStatus, ln));
                        });

                        // Row numbers start at 1 and advance once per product, in the list's
                        // order.
                        var index = 1;
                        // A null list gives an empty table body instead of an exception.
                        foreach (var product in products ?? new List<Product>())
                        {
                            table.Cell().Element(CellStyle).AlignCenter().Text((index++).ToString());
                            table.Cell().Element(CellStyle).Text(product.Name);
                            table.Cell().Element(CellStyle).Text(product.DefaultBarcode ?? UiStr.NoBarcode);
                            table.Cell().Element(CellStyle).AlignCenter().Text(product.Quantity.ToString(UiStr.QuantityFormat));

                            // Coverage compares stock to the minimum level and is capped at 100.
                            // Example: Quantity 5 with MinStockLevel 20 gives 25, and Quantity 30
                            // with MinStockLevel 20 gives 100. A minimum of zero or less counts as
                            // fully covered, which also avoids dividing by zero.
                            double coverage;
                            if (product.Quantity <= 0)
                                coverage = 0;
                            else if (product.MinStockLevel <= 0)
                                coverage = 100;
                            else
                                coverage = Math.Min(100, (double)product.Quantity / (double)product.MinStockLevel * 100);

                            table.Cell().Element(CellStyle).AlignCenter().Text($"{coverage.ToString(UiStr.PercentFormat)}{UiStr.PercentSign}");

                            // The status thresholds differ from the coverage: a quantity equal to
                            // the minimum is shown as low stock even though its coverage is 100. A
                            // product with positive stock and a minimum of zero or less is in
                            // stock.
                            var status = product.Quantity <= 0
                                ? _localization.Get(LocalizationKeys.PdfOutOfStock, ln)
                                : product.Quantity <= product.MinStockLevel
                                    ? _localization.Get(LocalizationKeys.PdfLowStock, ln)
                                    : _localization.Get(LocalizationKeys.PdfInStock, ln);
                            table.Cell().Element(CellStyle).AlignCenter().Text(status);
                        }
                    });
                });
                // The footer is written inline from localized spans around QuestPDF's current and
                // total page counters, not through ComposeFooter.
                page.Footer().Text(text =>
                {
                    text.Span(_localization.Get(LocalizationKeys.PdfPage, ln));
                    text.CurrentPageNumber();
                    text.Span(_localization.Get(LocalizationKeys.PdfOf, ln));
                    text.TotalPages();
                });
            });
        });
    }

    /// <summary>
    /// Mirrors the customer statement, except the header also reads the company phone and shows it
    /// under the address when set.
    /// </summary>
    public async Task<IDocument> GenerateSupplierStatementDocumentAsync(Supplier supplier, List<DebtHistoryItemDto> history)
    {
        var ln = await GetActiveLanguageAsync();
        var companyName = await _settings.GetSettingAsync(SettingsKeys.CompanyName) ?? "JalneVik";
        var companyAddress = await _settings.GetSettingAsync(SettingsKeys.CompanyAddress);
        var companyPhone = await _settings.GetSettingAsync(SettingsKeys.CompanyPhone);

        return Document.Create(doc =>
        {
            doc.Page(page =>
            {
                page.Size(PageSizes.A4);
                page.Margin(40);
                page.DefaultTextStyle(x => x.FontFamily(Fonts.Arial));

                page.Header().Row(row =>
                {
                    row.RelativeItem().Column(col =>
                    {
                        col.Item().Text(companyName).FontSize(16).Bold().FontColor(Colors.Blue.Medium);
                        if (companyAddress != null)
                            col.Item().Text(companyAddress).FontSize(8).FontColor(Colors.Grey.Darken1);
                        if (companyPhone != null)
                            col.Item().Text(companyPhone).FontSize(8).FontColor(Colors.Grey.Darken1);
                    });
                    row.ConstantItem(120).AlignRight().Column(col =>
                    {
                        col.Item().Text(_localization.Get(LocalizationKeys.PdfSupplierStatement, ln)).FontSize(14).Bold().FontColor(Colors.Blue.Medium);
                        col.Item().Text($"{supplier.Name}").FontSize(12).FontColor(Colors.Blue.Medium);
                        col.Item().Text(DateTime.Now.ToString(UiStr.DateFormat)).FontSize(9).FontColor(Colors.Grey.Darken1);
                    });
                });

                // The body comes from ComposeSupplierStatement, which takes the supplier, its
                // history list and the language.
                page.Content().Element(c => ComposeSupplierStatement(c, supplier, history, ln));
                page.Footer().Element(c => ComposeFooter(c, ln));
            });
        });
    }
}
