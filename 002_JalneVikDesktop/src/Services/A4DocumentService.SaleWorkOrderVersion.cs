/*
 * Builds two A4 PDFs with QuestPDF and returns each as a byte array: a sale invoice and a
 * work-order sheet. Each method first resolves an optional logo file from the settings. It then
 * describes one page layout (header with logo and title, content, footer) through nested fluent
 * lambdas, which QuestPDF runs when GeneratePdf is called. Visible text comes from the
 * localization service by language code, and layout direction goes through the class's direction
 * helpers. The invoice's figures come from the sale's stored totals, its manual discount and its
 * item prices.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Models;

namespace JalneVik.Desktop.Services;

public partial class A4DocumentService : IA4DocumentService
{
    /// <summary>
    /// Generates an A4 invoice PDF.
    /// </summary>
    public byte[] GenerateA4Invoice(Sale sale, Customer? customer, AppSettings settings, string language)
    {
        // isArabic only switches the wording and styling of the grand-total row; every other
        // direction choice is made by passing the language to the helpers.
        bool isArabic = language == "ar";

        decimal netTotal = sale.TotalAmount;
        // Adds the manual discount back to get the amount before discount and tax: TotalAmount
        // 115, TotalTax 15 and ManualDiscount 10 give 115 - 15 + 10 = 110.
        decimal pretaxSubtotal = netTotal - sale.TotalTax + sale.ManualDiscount;
        decimal totalTax = sale.TotalTax;
        string title = _localizationService.Get("new_sale", language);

        // The items total is summed from the line items, not read from the sale. With item prices
        // summing to 110 and a discount of 10, discountedSubtotal is 100. An empty Items list
        // gives 0, and the discounted subtotal becomes minus the discount.
        decimal itemsTotal = sale.Items.Sum(item => item.TotalPrice);
        decimal discountAmount = sale.ManualDiscount;
        decimal discountedSubtotal = itemsTotal - discountAmount;
        decimal taxAmount = sale.TotalTax;
        decimal amountsTotal = sale.TotalAmount;
        // With the numbers above the taxable amount is 115 - 15 = 100; taxDue and totalWithTax
        // reuse the stored values, so the tax section agrees with the summary box.
        decimal taxableAmount = netTotal - sale.TotalTax;
        decimal taxDue = sale.TotalTax;
        decimal totalWithTax = netTotal;

        // The logo path stays null unless one of the two file checks below succeeds, and the
        // header skips the image in that case.
        string logoPath = null!;
        if (!string.IsNullOrEmpty(settings.LogoUrl))
        {
            // Leading slashes are trimmed so that a web-style value such as "/images/logo.png"
            // becomes relative; a rooted second argument would make Path.Combine ignore the
            // wwwroot base.
            string relativePath = settings.LogoUrl.TrimStart('/', '\\');
            string basePath = AppDomain.CurrentDomain.BaseDirectory;
            string fullPath = Path.Combine(basePath, "wwwroot", relativePath);
            // The first fallback uses LogoUrl exactly as stored, either as an absolute path or
            // relative to the current directory.
            if (File.Exists(fullPath)) logoPath = fullPath;
            else if (File.Exists(settings.LogoUrl)) logoPath = settings.LogoUrl;
        }

        // The layout lambdas are not run here; GeneratePdf runs them and renders the whole
        // document into memory.
        return QuestPDF.Fluent.Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Size(PageSizes.A4);
                page.Margin(1, Unit.Centimetre);
                // Inter is listed first and Noto Sans Arabic second, so Arabic glyphs that Inter
                // lacks fall back to the second family.
                page.DefaultTextStyle(x => x.FontSize(10).FontFamily("Inter", "Noto Sans Arabic"));

                ApplyDirection(page.Header(), language).Row(row =>
                {
                    // The file is checked again at render time, so a logo removed after resolution
                    // is skipped rather than handed to Image.
                    if (!string.IsNullOrEmpty(logoPath) && File.Exists(logoPath))
                        ApplyItemDirection(row.AutoItem(), language).Width(2.5f, Unit.Centimetre).Image(logoPath);

                    row.RelativeItem().Column(column =>
                    {
                        column.Item().Text(title).ExtraBold().FontSize(24);
                        column.Item().Text(_localizationService.Get("invoice_number", language)).Bold().FontSize(16);
                        // The timestamp is the moment of generation, not the sale's date, and
                        // invariant culture keeps the same digits and format in every language.
                        column.Item().Text(_localizationService.Get("date_label", language) + DateTime.Now.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture)).FontSize(10).FontColor(Colors.Grey.Medium);
                    });
                });

                ApplyDirection(page.Content().PaddingVertical(1, Unit.Centimetre), language).Column(column =>
                {
                    column.Item().Border(1).BorderColor(Colors.Grey.Lighten2).Background(Colors.Grey.Lighten5).Padding(15).Column(col =>
                    {
                        col.Item().Row(row =>
                        {
                            row.RelativeItem().Text(_localizationService.Get("net_total_label", language)).Bold();
                            // A fixed 4.5 cm value column keeps the amounts aligned from row to
                            // row. The "0.00" format rounds to two decimals and uses the current
                            // culture's decimal separator.
                            ApplyDirection(row.ConstantItem(4.5f, Unit.Centimetre), language, true).Text($"{pretaxSubtotal:0.00} " + _localizationService.Get("currency_iqd", language)).Bold();
                        });
                        col.Item().PaddingTop(6).LineHorizontal(0.5f).LineColor(Colors.Grey.Lighten3);
                        col.Item().PaddingTop(6).Row(row =>
                        {
                            row.RelativeItem().Text(_localizationService.Get("tax_total_label", language)).Bold();
                            ApplyDirection(row.ConstantItem(4.5f, Unit.Centimetre), language, true).Text($"{totalTax:0.00} " + _localizationService.Get("currency_iqd", language)).Bold();
                        });
                        // Padding on both sides of the top border puts the rule 8 points below the
                        // tax row and the grand total 8 points below the rule.
                        col.Item().PaddingTop(8).BorderTop(1).BorderColor(Colors.Black).PaddingTop(8).Row(row =>
                        {
                            // Arabic uses the grand_total_label text, black at 13 points, with a
                            // wider 6 cm value column. Other languages use grand_total_invoice in
                            // green at 14 points.
                            if (isArabic)
                            {
                                row.RelativeItem().Text(_localizationService.Get("grand_total_label", language)).Bold().FontSize(13).FontColor(Colors.Black);
                                ApplyDirection(row.ConstantItem(6, Unit.Centimetre), language, true).Text($"{netTotal:0.00} " + _localizationService.Get("currency_iqd", language)).FontSize(12).Bold().FontColor(Colors.Grey.Darken1);
                            }
                            else
                            {
                                row.RelativeItem().Text(_localizationService.Get("grand_total_invoice", language)).FontSize(14).Bold().FontColor(Colors.Green.Medium);
                                ApplyDirection(row.ConstantItem(4.5f, Unit.Centimetre), language, true).Text($"{netTotal:0.00} " + _localizationService.Get("currency_iqd", language)).FontSize(14).Bold().FontColor(Colors.Green.Medium);
                            }
                        });
                    });

                    column.Item().PaddingTop(25).Text(_localizationService.Get("customer_info", language)).Bold().FontSize(12);

                    // The two relative columns share the width equally. The header row repeats if
                    // the table runs onto another page.
                    column.Item().PaddingTop(10).Table(table =>
                    {
                        table.ColumnsDefinition(columns =>
                        {
                            columns.RelativeColumn();
                            columns.RelativeColumn();
                        });

                        table.Header(header =>
                        {
                            header.Cell().Element(HeaderCellStyle).Text(_localizationService.Get("description_header", language));
                            header.Cell().Element(HeaderCellStyle).AlignCenter().Text(_localizationService.Get("amount_header", language));
                        });

                        // Table cells fill left to right, so each label must be followed directly
                        // by its value. Section titles span both columns so that the pairing stays
                        // in step.
                        table.Cell().ColumnSpan(2).Element(SectionCellStyle).Text(_localizationService.Get("amounts_section", language)).Bold().FontColor(Colors.Blue.Medium);
                        table.Cell().Element(CellStyle).Text(_localizationService.Get("items_total_label", language));
                        table.Cell().Element(CellStyle).AlignCenter().Text($"{itemsTotal:0.00}");
                        table.Cell().Element(CellStyle).Text(_localizationService.Get("discount_label", language));
                        table.Cell().Element(CellStyle).AlignCenter().Text($"{discountAmount:0.00}");
                        table.Cell().Element(CellStyle).Text(_localizationService.Get("subtotal_label", language));
                        table.Cell().Element(CellStyle).AlignCenter().Text($"{discountedSubtotal:0.00}");
                        table.Cell().Element(CellStyle).Text(_localizationService.Get("tax_label", language));
                        table.Cell().Element(CellStyle).AlignCenter().Text($"{taxAmount:0.00}");
                        // The total row uses TotalCellStyle for both cells to set it apart from
                        // the rows above; its amount equals the sale's stored TotalAmount.
                        table.Cell().Element(TotalCellStyle).Text(_localizationService.Get("total_label", language));
                        table.Cell().Element(TotalCellStyle).AlignCenter().Text($"{amountsTotal:0.00}").Bold();

                        // The tax section restates the split of the same total: 100 taxable plus
                        // 15 tax gives 115 in the running example.
                        table.Cell().ColumnSpan(2).Element(SectionCellStyle).Text(_localizationService.Get("tax_section", language)).Bold().FontColor(Colors.Red.Medium);
                        table.Cell().Element(CellStyle).Text(_localizationService.Get("taxable_amount_label", language));
                        table.Cell().Element(CellStyle).AlignCenter().Text($"{taxableAmount:0.00}");
                        table.Cell().Element(CellStyle).Text(_localizationService.Get("tax_amount_label", language));
                        table.Cell().Element(CellStyle).AlignCenter().Text($"{taxDue:0.00}");
                        table.Cell().Element(TotalCellStyle).Text(_localizationService.Get("total_with_tax_label", language));
                        table.Cell().Element(TotalCellStyle).AlignCenter().Text($"{totalWithTax:0.00}").Bold().FontColor(Colors.Red.Medium);
                    });

                    // The notes box repeats the bordered, light-grey styling of the summary box.
                    // Its three lines are fixed localization keys, not data from the sale.
                    column.Item().PaddingTop(30).Border(1).BorderColor(Colors.Grey.Lighten2).Background(Colors.Grey.Lighten5).Padding(10).Column(col =>
                    {
                        col.Item().Text(_localizationService.Get("notes_title", language)).Bold().FontSize(10).FontColor(Colors.Black);
                        col.Item().Text(_localizationService.Get("notes_line_1", language)).FontSize(9).FontColor(Colors.Black);
                        col.Item().Text(_localizationService.Get("notes_line_2", language)).FontSize(9).FontColor(Colors.Black);
                        col.Item().Text(_localizationService.Get("notes_line_3", language)).FontSize(9).FontColor(Colors.Black);
                    });
                });

                // QuestPDF fills in CurrentPageNumber and TotalPages at layout time, producing
                // text such as a label, 1, a separator and 2.
                page.Footer().AlignCenter().Text(text =>
                {
                    text.Span(_localizationService.Get("page_label", language));
                    text.CurrentPageNumber();
                    text.Span(_localizationService.Get("page_of_label", language));
                    text.TotalPages();
                });
            });
        }).GeneratePdf();
    }

    public byte[] GenerateWorkOrderPdf(Ticket ticket, Customer? customer, AppSettings settings, IReadOnlyCollection<ShortcutAction> colorActions, IReadOnlyCollection<ShortcutAction> finishingActions, string language, string printCopyType)
    {
        // A blank or whitespace-only company name falls back to the localized work-order title;
        // otherwise the company name is the heading.
        string title = string.IsNullOrWhiteSpace(settings.CompanyName) ? _localizationService.Get("work_order_title", language) : settings.CompanyName!;

        string logoPath = null!;
        if (!string.IsNullOrEmpty(settings.LogoUrl))
        {
            string basePath = AppDomain.CurrentDomain.BaseDirectory;
            // Resolves the logo the same way as the invoice: wwwroot under the application base
            // directory first, then LogoUrl as stored.
            string fullPath = Path.Combine(basePath, "wwwroot", settings.LogoUrl.TrimStart('/', '\\'));
            if (File.Exists(fullPath)) logoPath = fullPath;
            else if (File.Exists(settings.LogoUrl)) logoPath = settings.LogoUrl;
        }

        return Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Size(PageSizes.A4);
                page.Margin(1, Unit.Centimetre);
                page.DefaultTextStyle(x => x.FontSize(10).FontFamily("Inter", "Noto Sans Arabic"));

                ApplyDirection(page.Header(), language).Row(row =>
                {
                    if (!string.IsNullOrEmpty(logoPath) && File.Exists(logoPath))
                        ApplyItemDirection(row.AutoItem(), language).Width(2.5f, Unit.Centimetre).Image(logoPath);

                    row.RelativeItem().Column(column =>
                    {
                        column.Item().Text(title).ExtraBold().FontSize(24);
                        column.Item().Text(_localizationService.Get("invoice_number", language)).Bold().FontSize(16);
                    });
                });

                ApplyDirection(page.Content().PaddingVertical(1, Unit.Centimetre), language).Column(column =>
                {
                    // The heading is built from a single span so the bold 12-point style applies
                    // to that span. The 20-point bottom padding separates it from whatever follows
                    // in the column.
                    column.Item().PaddingBottom(20).Text(prev => prev.Span(_localizationService.Get("customer_info", language)).Bold().FontSize(12));
                });

                // The footer text is a literal written directly here rather than taken from the
                // localization service, and it uses no page-number placeholders.
                page.Footer().AlignCenter().Text(text => text.Span("Page 1"));
            });
        }).GeneratePdf();
    }
}
