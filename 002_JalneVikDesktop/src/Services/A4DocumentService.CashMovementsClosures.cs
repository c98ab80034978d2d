/*
 * Builds A4 PDF report pages with QuestPDF: a sales table composer, a cash-movements report and a
 * cash-drawer report header. Each document class keeps its inputs in fields that must be set
 * before Compose runs. Compose registers one page, and QuestPDF then calls the class's own
 * methods, passed as callbacks, to fill the header, content and footer. All labels come from the
 * service's localizer in the chosen language. ApplyDirection wraps the header and content
 * containers so their layout follows that language.
 */
namespace JalneVik.Desktop.Services;

using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Localization;
using JalneVik.Desktop.Utilities;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

/// <summary>
/// خدمة إنشاء مستندات PDF للتقارير باستخدام QuestPDF.
/// </summary>
public partial class A4DocumentService : IA4DocumentService
{
    private sealed partial class fgx
    {
        /// <summary>
        /// Adds five cells per product, in the same order as the five header cells. QuestPDF places
        /// cells in sequence, so adding or moving a column means changing the header, the body
        /// cells, the totals row and the column definition together.
        /// </summary>
        internal void ComposeTable(TableDescriptor table)
        {
            table.ColumnsDefinition(SalesColumns);
            table.Header(ComposeHeader);

            foreach (var product in qta)
            {
                // Computed once per product. An empty breakdown skips the grey second line under
                // the quantity.
                var breakdown = SoldProductText.Breakdown(product, qsw._localizer, qsx);

                table.Cell().Element(SalesBodyCell).Column(column =>
                {
                    column.Item().Text(product.Name);
                    // The category line appears only when the category has visible text, so
                    // products without a category stay one line tall.
                    if (!string.IsNullOrWhiteSpace(product.CategoryName))
                    {
                        column.Item().Text(product.CategoryName).FontSize(8).FontColor(Colors.Grey.Darken1);
                    }
                });

                table.Cell().Element(SalesBodyCell).AlignCenter().Column(column =>
                {
                    column.Item().AlignCenter().Text(SoldProductText.Quantity(product, qsw._localizer, qsx));
                    if (breakdown.Length > 0)
                    {
                        column.Item().AlignCenter().Text(breakdown).FontSize(8).FontColor(Colors.Grey.Darken1);
                    }
                });

                // Body amounts show only the formatted number. The totals row below adds suffix
                // text after each figure.
                table.Cell().Element(SalesBodyCell).AlignCenter().Text(product.Revenue.ToString(eaa.fkk.aNB()));
                table.Cell().Element(SalesBodyCell).AlignCenter().Text(product.Cost.ToString(eaa.fkk.aNB()));
                // Zero profit counts as non-negative and is shown in green.
                table.Cell().Element(SalesBodyCell).AlignCenter().Text(product.Profit.ToString(eaa.fkk.aNB()))
                    .FontColor(product.Profit >= 0 ? Colors.Green.Medium : Colors.Red.Medium);
            }

            // Total profit is derived as revenue minus cost, not by summing product.Profit. For
            // example, revenues 100 and 30 with costs 60 and 50 give 130 − 110 = 20, shown in
            // green. With no products all three totals are 0.
            var totalRevenue = qta.Sum(p => p.Revenue);
            var totalCost = qta.Sum(p => p.Cost);
            var totalProfit = totalRevenue - totalCost;

            table.Cell().Element(SalesTotalCell).Text(qsw._localizer.Get(eaa.fkk.bdW(), qsx)).Bold();
            // The second totals cell holds the number of product rows, not a sum of sold
            // quantities.
            table.Cell().Element(SalesTotalCell).AlignCenter().Text(qta.Count.ToString()).Bold();
            table.Cell().Element(SalesTotalCell).AlignCenter().Text(totalRevenue.ToString(eaa.fkk.aNB()) + eaa.fkk.aGe() + b).Bold();
            table.Cell().Element(SalesTotalCell).AlignCenter().Text(totalCost.ToString(eaa.fkk.aNB()) + eaa.fkk.aGe() + b).Bold();
            table.Cell().Element(SalesTotalCell).AlignCenter().Text(totalProfit.ToString(eaa.fkk.aNB()) + eaa.fkk.aGe() + b).Bold()
                .FontColor(totalProfit >= 0 ? Colors.Green.Medium : Colors.Red.Medium);
        }

        /// <summary>
        /// Header captions must stay in the same order as the body cells written in ComposeTable.
        /// </summary>
        internal void ComposeHeader(TableCellDescriptor header)
        {
            header.Cell().Element(SalesHeaderCell).Text(qsw._localizer.Get(eaa.fkk.bDl(), qsx));
            header.Cell().Element(SalesHeaderCell).AlignCenter().Text(qsw._localizer.Get(eaa.fkk.bcr(), qsx));
            header.Cell().Element(SalesHeaderCell).AlignCenter().Text(qsw._localizer.Get(eaa.fkk.bEf(), qsx));
            header.Cell().Element(SalesHeaderCell).AlignCenter().Text(qsw._localizer.Get(eaa.fkk.CHY(), qsx));
            header.Cell().Element(SalesHeaderCell).AlignCenter().Text(qsw._localizer.Get(eaa.fkk.bEG(), qsx));
        }

        /// <summary>
        /// Writes localized text around the current page number and the total page count, which
        /// QuestPDF fills in for each page.
        /// </summary>
        internal void ComposeFooter(TextDescriptor text)
        {
            text.Span(qsw._localizer.Get(eaa.fkk.bCO(), qsx));
            text.CurrentPageNumber();
            text.Span(qsw._localizer.Get(eaa.fkk.bCN(), qsx));
            text.TotalPages();
        }
    }

    /// <summary>
    /// Before Compose runs, the caller must fill every field. Transactions must not be null,
    /// because ComposeContent sums it and ComposeTable iterates it.
    /// </summary>
    private sealed class CashMovementsDocument
    {
        public A4DocumentService Service;
        public string Language;
        public string LogoPath;
        public string StoreName;
        public DateTime From;
        public DateTime To;
        public List<CashDrawerTransaction> Transactions;

        internal void Compose(IDocumentContainer container)
        {
            container.Page(ComposePage);
        }

        internal void ComposePage(PageDescriptor page)
        {
            page.Size(PageSizes.A4);
            page.Margin(1, Unit.Centimetre);
            page.DefaultTextStyle(CashMovementsTextStyle);
            // The header and content use ApplyDirection for the report language. The footer is
            // only centered, so it is not wrapped.
            Service.ApplyDirection(page.Header(), Language).Row(ComposeHeader);
            Service.ApplyDirection(page.Content().PaddingVertical(1, Unit.Centimetre), Language).Column(ComposeContent);
            page.Footer().AlignCenter().Text(ComposeFooter);
        }

        internal void ComposeHeader(RowDescriptor row)
        {
            // The logo is drawn only when a path is given and the file exists at render time.
            // Otherwise the title column takes the whole header row.
            if (!string.IsNullOrEmpty(LogoPath) && File.Exists(LogoPath))
            {
                Service.ApplyLogoSpacing(row.AutoItem(), Language).Width(2.5f, Unit.Centimetre).Image(LogoPath);
            }
            row.RelativeItem().Column(ComposeTitle);
        }

        internal void ComposeTitle(ColumnDescriptor column)
        {
            column.Item().Text(StoreName).FontSize(24).ExtraBold();

            column.Item().Text(Service._localizer.Get(eaa.fkk.bEH(), Language)).FontSize(16).Bold();

            // Both dates use the invariant culture, so their digits and separators do not change
            // with the machine's culture. Only the labels between them are localized.
            column.Item().Text(Service._localizer.Get(eaa.fkk.bEc(), Language)
                + From.ToString(eaa.fkk.aRz(), CultureInfo.InvariantCulture)
                + Service._localizer.Get(eaa.fkk.bEd(), Language)
                + To.ToString(eaa.fkk.aRz(), CultureInfo.InvariantCulture));
        }

        internal void ComposeContent(ColumnDescriptor column)
        {
            // The total is a plain sum of signed amounts, so 50 and −20 give 30. The figure is
            // always drawn in red, whatever its sign.
            var total = Transactions.Sum(t => t.Amount);

            column.Item().Padding(10).Background(Colors.Grey.Lighten4).Row(row =>
            {
                row.RelativeItem().Text(Service._localizer.Get(eaa.fkk.bEI(), Language)).Bold();

                // The amount cell passes an extra true argument to ApplyDirection, which the label
                // cell does not.
                Service.ApplyDirection(row.RelativeItem(), Language, true)
                    .Text(total.ToString(eaa.fkk.aNB()) + eaa.fkk.aGe() + Service._localizer.Get(eaa.fkk.bCP(), Language))
                    .Bold().FontColor(Colors.Red.Medium);
            });
            column.Item().PaddingTop(15).Table(ComposeTable);
        }

        internal void ComposeTable(TableDescriptor table)
        {
            table.ColumnsDefinition(CashMovementsColumns);
            table.Header(ComposeTableHeader);
            foreach (var transaction in Transactions)
            {
                // Uses the invariant culture, so each row's date looks the same on every machine,
                // like the period in the title.
                table.Cell().Element(CashBodyCell).Text(transaction.Date.ToString(eaa.fkk.aNP(), CultureInfo.InvariantCulture));
                // A transaction with no reason shows a fixed fallback text. Any other reason is
                // passed through ServiceSystemText.Translate in the report language.
                table.Cell().Element(CashBodyCell).Text(transaction.Reason == null ? eaa.fkk.mT() : ServiceSystemText.Translate(transaction.Reason, Service._localizer, Language));
                table.Cell().Element(CashBodyCell).AlignCenter().Text(transaction.Amount.ToString(eaa.fkk.aNB()));
            }
        }

        /// <summary>
        /// Three captions, matching the three cells written for each transaction row.
        /// </summary>
        internal void ComposeTableHeader(TableCellDescriptor header)
        {
            header.Cell().Element(CashHeaderCell).Text(Service._localizer.Get(eaa.fkk.bDw(), Language));
            header.Cell().Element(CashHeaderCell).Text(Service._localizer.Get(eaa.fkk.bEJ(), Language));
            header.Cell().Element(CashHeaderCell).AlignCenter().Text(Service._localizer.Get(eaa.fkk.bDx(), Language));
        }

        internal void ComposeFooter(TextDescriptor text)
        {
            text.Span(Service._localizer.Get(eaa.fkk.bCO(), Language));
            text.CurrentPageNumber();
            text.Span(Service._localizer.Get(eaa.fkk.bCN(), Language));
            text.TotalPages();
        }
    }

    private sealed partial class fhc
    {
        /// <summary>
        /// Holds the service, the language passed to the localizer and ApplyDirection, the logo
        /// path and the title text. All are set before Compose is called.
        /// </summary>
        public A4DocumentService qub;
        public string quc;
        public string qud;
        public string que;
        public CashDrawerSession quf;
        public List<CashDrawerTransaction> qug;

        internal void Compose(IDocumentContainer container)
        {
            container.Page(ComposePage);
        }

        internal void ComposePage(PageDescriptor page)
        {
            page.Size(PageSizes.A4);
            page.Margin(1, Unit.Centimetre);
            // The page setup matches the cash-movements report except for the text style. Content
            // and footer are filled by other members of this class.
            page.DefaultTextStyle(CashDrawersTextStyle);
            qub.ApplyDirection(page.Header(), quc).Row(ComposeHeader);
            qub.ApplyDirection(page.Content().PaddingVertical(1, Unit.Centimetre), quc).Column(a);
            page.Footer().AlignCenter().Text(a);
        }

        internal void ComposeHeader(RowDescriptor row)
        {
            // The same logo rule applies as in the cash-movements header: the logo is drawn only
            // when the path is given and the file exists.
            if (!string.IsNullOrEmpty(qud) && File.Exists(qud))
            {
                qub.ApplyLogoSpacing(row.AutoItem(), quc).Width(2.5f, Unit.Centimetre).Image(qud);
            }
            row.RelativeItem().Column(ComposeTitle);
        }

        internal void ComposeTitle(ColumnDescriptor column)
        {
            column.Item().Text(que).FontSize(24).ExtraBold();

            column.Item().Text(qub._localizer.Get(eaa.fkk.bEK(), quc)).FontSize(16).Bold();

            // Puts the period row under the report title, 5 points below it.
            column.Item().PaddingTop(5).Row(ComposePeriodRow);
        }

        internal void ComposePeriodRow(RowDescriptor row)
        {
            row.RelativeItem().Text(A);
        }
    }
}
