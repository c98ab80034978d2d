/*
 * Builds management reports: a profit report from a list of sales points, a sold-products report,
 * an expenses report and a shift-closure listing of cash drawer transactions. Totals are derived
 * here from the lists passed in, as sums of sales, invoice counts, revenue, cost, profit and
 * expenses. The profit report's net profit is the exception and comes in as a parameter. The
 * profit and sold-products reports print bare N2 numbers with no currency symbol, while the
 * expenses and shift-closure reports use the currency-position rule. An entry counts as an expense
 * when its type is Expense or its amount is negative. This rule filters the expenses report and
 * colours the shift closure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using JalneVik.Core.Entities;
using JalneVik.Application.DTOs;

namespace JalneVik.Desktop.Services
{
    public partial class A4DocumentService
    {
        #region A4 Executive Reports

        /// <summary>
        /// Lays out a title, a grid of three summary cards, a net-profit band, and a table with one
        /// row per sales point in list order. The table and the cards both come from salesData;
        /// only the net-profit band comes from totalProfit.
        /// </summary>
        private async Task<IDocument> CreateProfitReportDocument(DateTime startDate, DateTime endDate, List<SalesTrendPointDto> salesData, decimal totalProfit)
        {
            var settings = await _settingsService.GetSettingsAsync();
            var company = settings.CompanyInfo;
            bool isRtl = settings.Language.Equals("Ar", StringComparison.OrdinalIgnoreCase);

            // Amounts here have no currency symbol. For example, 1234.5 prints as "1,234.50" under
            // the current culture.
            string FormatMoney(decimal amount) => $"{amount:N2}";
            // Summed over all points, so an empty list gives 0 gross sales and 0 invoices.
            decimal totalGrossSales = salesData.Sum(x => x.Sales);
            int totalOpsVolume = salesData.Sum(x => x.InvoicesCount);
            // Margin is net profit over gross sales, as a percentage. Example: 250 / 1000 × 100
            // prints "25.00%". When gross sales are zero or negative, the text is "0.00%", which
            // also keeps the decimal division from dividing by zero.
            string marginStr = totalGrossSales > 0 ? $"{(totalProfit / totalGrossSales * 100):N2}%" : "0.00%";

            return Document.Create(container =>
            {
                container.Page(page =>
                {
                    page.Size(PageSizes.A4);
                    page.Margin(2.5f, Unit.Centimetre);
                    page.PageColor(Colors.White);
                    // Arial at 10 points is the default for every text in this report unless a
                    // cell sets its own size.
                    page.DefaultTextStyle(x => x.FontSize(10).FontFamily("Arial"));
                    if (isRtl) page.ContentFromRightToLeft();

                    page.Header().Row(row =>
                    {
                        row.RelativeItem().Column(col =>
                        {
                            col.Item().Text(_localizationService.Get("Common/Profit", settings.Language)).FontSize(16).SemiBold().FontColor(Colors.Blue.Medium);
                        });
                        row.ConstantItem(80).Image(company.Logo ?? "Assets/Images/logo.png");
                    });

                    page.Content().PaddingTop(15).Column(col =>
                    {
                        col.Item().Grid(grid =>
                        {
                            // Three columns hold the three cards side by side, with 15 points
                            // between them.
                            grid.Columns(3);
                            grid.Spacing(15);

                            grid.Item().Background(Colors.Blue.Lighten5).Padding(10).Column(c => {
                                c.Item().Text(_localizationService.Get("Reports/TotalRevenue", settings.Language)).SemiBold().FontSize(9).FontColor(Colors.Blue.Darken2);
                                c.Item().Text(FormatMoney(totalGrossSales)).FontSize(14).Bold().FontColor(Colors.Blue.Darken3);
                            });

                            grid.Item().Background(Colors.Orange.Lighten5).Padding(10).Column(c => {
                                c.Item().Text(_localizationService.Get("Reports/OperationVolume", settings.Language)).SemiBold().FontSize(9).FontColor(Colors.Orange.Darken2);
                                // The operation count is a plain integer with no separators or
                                // decimals.
                                c.Item().Text(totalOpsVolume.ToString()).FontSize(14).Bold().FontColor(Colors.Orange.Darken3);
                            });

                            grid.Item().Background(Colors.Green.Lighten5).Padding(10).Column(c => {
                                c.Item().Text(_localizationService.Get("Reports/MarginPercent", settings.Language)).SemiBold().FontSize(9).FontColor(Colors.Green.Darken2);
                                c.Item().Text(marginStr).FontSize(14).Bold().FontColor(Colors.Green.Darken3);
                            });
                        });

                        col.Item().Background(Colors.Blue.Medium).Padding(10).Row(row => {
                            row.RelativeItem().Text(_localizationService.Get("Reports/NetProfit", settings.Language)).FontColor(Colors.White).Bold();
                            // Prints totalProfit as passed in. It is not the sum of the Profit
                            // column below, so the two can differ if the caller passes another
                            // figure.
                            row.RelativeItem().AlignRight().Text(FormatMoney(totalProfit)).FontColor(Colors.White).Bold().FontSize(12);
                        });

                        col.Item().Table(table =>
                        {
                            table.ColumnsDefinition(columns =>
                            {
                                columns.RelativeColumn();
                                columns.RelativeColumn();
                                columns.RelativeColumn();
                                columns.RelativeColumn();
                            });

                            // Four header cells for the four equal-width columns: date, gross
                            // sales, cost of goods and net profit.
                            table.Header(header =>
                            {
                                header.Cell().Background(Colors.Blue.Lighten4).Padding(5).Text(_localizationService.Get("History/DateAndTime", settings.Language)).FontColor(Colors.Blue.Darken3).SemiBold();
                                header.Cell().Background(Colors.Blue.Lighten4).Padding(5).AlignRight().Text(_localizationService.Get("Reports/GrossSales", settings.Language)).FontColor(Colors.Blue.Darken3).SemiBold();
                                header.Cell().Background(Colors.Blue.Lighten4).Padding(5).AlignRight().Text(_localizationService.Get("Reports/COGS", settings.Language)).FontColor(Colors.Blue.Darken3).SemiBold();
                                header.Cell().Background(Colors.Blue.Lighten4).Padding(5).AlignRight().Text(_localizationService.Get("Reports/NetProfit", settings.Language)).FontColor(Colors.Blue.Darken3).SemiBold();
                            });

                            // Rows keep the order of salesData. Each pass adds four cells for the
                            // four columns.
                            foreach (var row in salesData)
                            {
                                // Only the date part is printed, without time.
                                table.Cell().BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).Padding(5).Text(row.Date.ToString("yyyy-MM-dd")).FontSize(10);
                                table.Cell().BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).Padding(5).AlignRight().Text(FormatMoney(row.Sales)).FontSize(10);
                                // Cost of goods is derived per row as Sales minus Profit. Example:
                                // sales 1000 and profit 250 give 750.00.
                                table.Cell().BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).Padding(5).AlignRight().Text(FormatMoney(row.Sales - row.Profit)).FontSize(10);
                                table.Cell().BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).Padding(5).AlignRight().Text(FormatMoney(row.Profit)).Bold().FontSize(10.5f).FontColor(Colors.Green.Darken3);
                            }
                        });
                    });
                });
            });
        }

        /// <summary>
        /// Builds the profit report and prints it. Any failure reaches the caller unlogged.
        /// </summary>
        public async Task PrintProfitReportAsync(DateTime start, DateTime end, List<SalesTrendPointDto> sales, decimal totalProfit)
        {
            var document = await CreateProfitReportDocument(start, end, sales, totalProfit);
            var file = await document.GeneratePdfAsync();
            await _printingService.PrintPdfAsync(file);
        }

        /// <summary>
        /// Writes the profit report to filePath.
        /// </summary>
        public async Task ExportProfitReportToPdfAsync(DateTime start, DateTime end, List<SalesTrendPointDto> sales, decimal totalProfit, string filePath)
        {
            var document = await CreateProfitReportDocument(start, end, sales, totalProfit);
            await document.GeneratePdfAsync(filePath);
        }

        /// <summary>
        /// Lays out one row per sold item, then a grand-totals box below the table. The name column
        /// has weight 2 against 1 for each of the six others, so it gets two eighths of the width.
        /// </summary>
        private async Task<IDocument> CreateSoldProductsReportDocument(DateTime start, DateTime end, List<SoldProductDto> items)
        {
            var settings = await _settingsService.GetSettingsAsync();
            var company = settings.CompanyInfo;
            bool isRtl = settings.Language.Equals("Ar", StringComparison.OrdinalIgnoreCase);

            string FormatMoney(decimal amount) => $"{amount:N2}";
            // The three totals are summed separately from Revenue, Profit and Cost. Nothing here
            // checks that Profit equals Revenue minus Cost.
            decimal totalSales = items.Sum(x => x.Revenue);
            decimal totalProfit = items.Sum(x => x.Profit);
            decimal totalCost = items.Sum(x => x.Cost);

            return Document.Create(container =>
            {
                container.Page(page =>
                {
                    page.Size(PageSizes.A4);
                    page.Margin(2.5f, Unit.Centimetre);
                    page.PageColor(Colors.White);
                    page.DefaultTextStyle(x => x.FontSize(10).FontFamily("Arial"));
                    if (isRtl) page.ContentFromRightToLeft();

                    page.Header().Row(row =>
                    {
                        row.RelativeItem().Column(col =>
                        {
                            col.Item().Text(_localizationService.Get("SoldProducts/Subtitle", settings.Language)).FontSize(16).SemiBold().FontColor(Colors.Blue.Medium);
                        });
                        row.ConstantItem(80).Image(company.Logo ?? "Assets/Images/logo.png");
                    });

                    page.Content().PaddingTop(15).Column(col =>
                    {
                        col.Item().Table(table =>
                        {
                            table.ColumnsDefinition(columns =>
                            {
                                columns.RelativeColumn(2);
                                columns.RelativeColumn();
                                columns.RelativeColumn();
                                columns.RelativeColumn();
                                columns.RelativeColumn();
                                columns.RelativeColumn();
                                columns.RelativeColumn();
                            });

                            table.Header(header =>
                            {
                                header.Cell().Background(Colors.Blue.Lighten4).Padding(5).Text(_localizationService.Get("SoldProducts/ProductName", settings.Language)).FontColor(Colors.Blue.Darken3).SemiBold();
                                header.Cell().Background(Colors.Blue.Lighten4).Padding(5).AlignRight().Text(_localizationService.Get("SoldProducts/Quantity", settings.Language)).FontColor(Colors.Blue.Darken3).SemiBold();
                                header.Cell().Background(Colors.Blue.Lighten4).Padding(5).AlignRight().Text(_localizationService.Get("History/UnitPrice", settings.Language)).FontColor(Colors.Blue.Darken3).SemiBold();
                                header.Cell().Background(Colors.Blue.Lighten4).Padding(5).AlignRight().Text(_localizationService.Get("History/Total", settings.Language)).FontColor(Colors.Blue.Darken3).SemiBold();
                                header.Cell().Background(Colors.Blue.Lighten4).Padding(5).AlignRight().Text(_localizationService.Get("Reports/COGS", settings.Language)).FontColor(Colors.Blue.Darken3).SemiBold();
                                header.Cell().Background(Colors.Blue.Lighten4).Padding(5).AlignRight().Text(_localizationService.Get("Reports/NetProfit", settings.Language)).FontColor(Colors.Blue.Darken3).SemiBold();
                                header.Cell().Background(Colors.Blue.Lighten4).Padding(5).AlignRight().Text(_localizationService.Get("SoldProducts/Margin", settings.Language)).FontColor(Colors.Blue.Darken3).SemiBold();
                            });

                            foreach (var item in items)
                            {
                                table.Cell().BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).Padding(5).Text(item.Name).FontSize(9);
                                // Quantity prints through its own ToString, with no number format.
                                table.Cell().BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).Padding(5).AlignRight().Text(item.Quantity.ToString()).FontSize(9);
                                // Unit price is derived as revenue over quantity. Example: revenue
                                // 90 over quantity 4 gives 22.50. A quantity of 0 prints 0.00
                                // instead of dividing.
                                table.Cell().BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).Padding(5).AlignRight().Text(FormatMoney(item.Quantity == 0 ? 0 : item.Revenue / item.Quantity)).FontSize(9);
                                table.Cell().BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).Padding(5).AlignRight().Text(FormatMoney(item.Revenue)).FontSize(9);
                                table.Cell().BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).Padding(5).AlignRight().Text(FormatMoney(item.Cost)).FontSize(9);
                                table.Cell().BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).Padding(5).AlignRight().Text(FormatMoney(item.Profit)).Bold().FontSize(9).FontColor(Colors.Green.Darken3);
                                // The margin is profit over revenue, in percent; no revenue gives 0%.
                                table.Cell().BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).Padding(5).AlignRight().Text($"{(item.Revenue == 0 ? 0 : item.Profit / item.Revenue * 100):N2}%").FontSize(9);
                            }
                        });

                        // The empty RelativeItem takes up the free space, which pushes the
                        // 160-point totals box to the far end of the row. That is the right edge
                        // in left-to-right pages and the left edge in right-to-left ones.
                        col.Item().PaddingTop(15).Row(row => {
                            row.RelativeItem();
                            row.ConstantItem(160).Background(Colors.Blue.Lighten5).Padding(10).Column(c => {
                                c.Item().Text(_localizationService.Get("SoldProducts/GrandTotals", settings.Language)).Bold().FontSize(9).FontColor(Colors.Blue.Darken3);
                                c.Item().PaddingTop(5).Row(r => {
                                    r.RelativeItem().Text(_localizationService.Get("Reports/GrossSales", settings.Language)).FontSize(8);
                                    // The grand totals reuse the sums computed before layout, so
                                    // they match the table columns only as far as the item values
                                    // add up.
                                    r.RelativeItem().AlignRight().Text(FormatMoney(totalSales)).Bold().FontSize(8);
                                });
                                c.Item().Row(r => {
                                    r.RelativeItem().Text(_localizationService.Get("Reports/COGS", settings.Language)).FontSize(8);
                                    r.RelativeItem().AlignRight().Text(FormatMoney(totalCost)).Bold().FontSize(8);
                                });
                                c.Item().Row(r => {
                                    r.RelativeItem().Text(_localizationService.Get("Reports/NetProfit", settings.Language)).FontSize(8);
                                    r.RelativeItem().AlignRight().Text(FormatMoney(totalProfit)).Bold().FontSize(8).FontColor(Colors.Green.Darken3);
                                });
                            });
                        });
                    });
                });
            });
        }

        /// <summary>
        /// Builds the sold-products report and prints it.
        /// </summary>
        public async Task PrintSoldProductsReportAsync(DateTime start, DateTime end, List<SoldProductDto> items)
        {
            var document = await CreateSoldProductsReportDocument(start, end, items);
            var file = await document.GeneratePdfAsync();
            await _printingService.PrintPdfAsync(file);
        }

        /// <summary>
        /// Writes the sold-products report to filePath.
        /// </summary>
        public async Task ExportSoldProductsReportToPdfAsync(DateTime start, DateTime end, List<SoldProductDto> items, string filePath)
        {
            var document = await CreateSoldProductsReportDocument(start, end, items);
            await document.GeneratePdfAsync(filePath);
        }

        /// <summary>
        /// Builds and prints the expenses report in one method, with no separate builder. The
        /// report has a red total band, then a table of the entries that count as expenses.
        /// </summary>
        public async Task PrintExpensesReportAsync(DateTime start, DateTime end, List<CashDrawerTransaction> transactions)
        {
            var settings = await _settingsService.GetSettingsAsync();
            var company = settings.CompanyInfo;
            bool isRtl = settings.Language.Equals("Ar", StringComparison.OrdinalIgnoreCase);
            bool position = settings.CurrencyPosition == "Before";

            string FormatMoney(decimal amount) => position ? $"{settings.CurrencySymbol} {amount:N2}" : $"{amount:N2} {settings.CurrencySymbol}";
            // An Expense entry adds its Amount with its sign. Any other entry adds its absolute
            // value only when negative, and otherwise adds 0. Example: an Expense of 50, another
            // type at -20 and a deposit of 100 give a total of 70.
            decimal totalExpenses = transactions.Sum(t => t.Type == CashDrawerTransactionType.Expense ? t.Amount : t.Amount < 0 ? Math.Abs(t.Amount) : 0);

            var document = Document.Create(container =>
            {
                container.Page(page =>
                {
                    page.Size(PageSizes.A4);
                    page.Margin(2.5f, Unit.Centimetre);
                    page.PageColor(Colors.White);
                    page.DefaultTextStyle(x => x.FontSize(10).FontFamily("Arial"));
                    if (isRtl) page.ContentFromRightToLeft();

                    page.Header().Row(row =>
                    {
                        row.RelativeItem().Column(col =>
                        {
                            col.Item().Text(_localizationService.Get("Reports/OperationalExpenses", settings.Language)).FontSize(16).SemiBold().FontColor(Colors.Blue.Medium);
                        });
                        row.ConstantItem(80).Image(company.Logo ?? "Assets/Images/logo.png");
                    });

                    page.Content().PaddingTop(15).Column(col =>
                    {
                        col.Item().Background(Colors.Red.Lighten5).Padding(15).Row(r => {
                            r.RelativeItem().Text(_localizationService.Get("Reports/Expenses", settings.Language)).Bold().FontColor(Colors.Red.Darken2);
                            // The total uses the currency-position rule, unlike the profit and
                            // sold-products reports.
                            r.RelativeItem().AlignRight().Text(FormatMoney(totalExpenses)).Bold().FontSize(14).FontColor(Colors.Red.Darken3);
                        });

                        col.Item().Table(table =>
                        {
                            table.ColumnsDefinition(columns =>
                            {
                                // Four columns, with the details column twice as wide as each of
                                // the other three.
                                columns.RelativeColumn();
                                columns.RelativeColumn(2);
                                columns.RelativeColumn();
                                columns.RelativeColumn();
                            });

                            table.Header(header =>
                            {
                                header.Cell().Background(Colors.Red.Lighten4).Padding(5).Text(_localizationService.Get("Reports/Time", settings.Language)).FontColor(Colors.Red.Darken3).SemiBold();
                                header.Cell().Background(Colors.Red.Lighten4).Padding(5).Text(_localizationService.Get("Reports/Details", settings.Language)).FontColor(Colors.Red.Darken3).SemiBold();
                                header.Cell().Background(Colors.Red.Lighten4).Padding(5).Text(_localizationService.Get("Reports/User", settings.Language)).FontColor(Colors.Red.Darken3).SemiBold();
                                header.Cell().Background(Colors.Red.Lighten4).Padding(5).AlignRight().Text(_localizationService.Get("Reports/Amount", settings.Language)).FontColor(Colors.Red.Darken3).SemiBold();
                            });

                            // Rows print in list order. Entries filtered out below add no cells,
                            // so they leave no gap in the table.
                            foreach (var e in transactions)
                            {
                                // The amount is taken as an absolute value, so every printed
                                // amount is non-negative whatever its stored sign.
                                decimal amt = System.Math.Abs(e.Amount);
                                // An entry is skipped when it is not an Expense and its amount is
                                // zero or positive. Expense entries always print.
                                if (e.Type != CashDrawerTransactionType.Expense && e.Amount >= 0)
                                    continue;

                                table.Cell().BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).Padding(5).Text(e.Date.ToString("yyyy-MM-dd HH:mm")).FontSize(10);
                                table.Cell().BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).Padding(5).Text(e.Reason ?? "-").FontSize(10);
                                // Uses the user name when there is one, and the user id otherwise.
                                table.Cell().BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).Padding(5).Text(e.UserName ?? e.UserId).FontSize(10);
                                table.Cell().BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).Padding(5).AlignRight().Text(FormatMoney(amt)).Bold().FontSize(10.5f).FontColor(Colors.Red.Darken2);
                            }
                        });
                    });
                });
            });

            // The document is rendered to bytes here and printed directly; there is no export path
            // for this report.
            var file = await document.GeneratePdfAsync();
            await _printingService.PrintPdfAsync(file);
        }

        /// <summary>
        /// Builds the shift-closure document and prints it.
        /// </summary>
        public async Task PrintShiftClosureAsync(CashDrawerSession session, List<CashDrawerTransaction> transactions)
        {
            var document = await CreateShiftClosureDocument(session, transactions);
            var file = await document.GeneratePdfAsync();
            await _printingService.PrintPdfAsync(file);
        }

        /// <summary>
        /// Writes the shift-closure document to filePath.
        /// </summary>
        public async Task ExportShiftClosureToPdfAsync(CashDrawerSession session, List<CashDrawerTransaction> transactions, string filePath)
        {
            var document = await CreateShiftClosureDocument(session, transactions);
            await document.GeneratePdfAsync(filePath);
        }

        /// <summary>
        /// Lists every transaction passed in, with no filtering, in list order. The columns are a
        /// 130-point date, the type, the notes, and a 100-point amount.
        /// </summary>
        private async Task<IDocument> CreateShiftClosureDocument(CashDrawerSession session, List<CashDrawerTransaction> transactions)
        {
            var settings = await _settingsService.GetSettingsAsync();
            var company = settings.CompanyInfo;
            bool isRtl = settings.Language.Equals("Ar", StringComparison.OrdinalIgnoreCase);
            bool position = settings.CurrencyPosition == "Before";

            string FormatMoney(decimal amount) => position ? $"{settings.CurrencySymbol} {amount:N2}" : $"{amount:N2} {settings.CurrencySymbol}";

            return Document.Create(container =>
            {
                container.Page(page =>
                {
                    page.Size(PageSizes.A4);
                    page.Margin(2, Unit.Centimetre);
                    page.PageColor(Colors.White);
                    page.DefaultTextStyle(x => x.FontSize(11));
                    if (isRtl) page.ContentFromRightToLeft();

                    page.Header().Column(column =>
                    {
                        column.Item().Row(row =>
                        {
                            row.RelativeItem().Column(col =>
                            {
                                col.Item().Text(_localizationService.Get("Reports/OperationalExpenses", settings.Language)).FontSize(20).SemiBold().FontColor(Colors.Blue.Medium);
                                col.Item().Text($"{_localizationService.Get("Common/Date", settings.Language)}: {DateTime.Now:yyyy-MM-dd}").FontSize(11);
                            });

                            row.ConstantItem(100).Image(company.Logo ?? "Assets/Images/logo.png");
                        });
                    });

                    page.Content().PaddingVertical(1, Unit.Centimetre).Column(col =>
                    {
                        col.Item().Table(table =>
                        {
                            table.ColumnsDefinition(columns =>
                            {
                                columns.ConstantColumn(130);
                                columns.RelativeColumn();
                                columns.RelativeColumn();
                                columns.ConstantColumn(100);
                            });

                            // Header
                            table.Header(header =>
                            {
                                header.Cell().Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("Common/Date", settings.Language)).SemiBold();
                                header.Cell().Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("Common/Type", settings.Language)).SemiBold();
                                header.Cell().Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("Common/Notes", settings.Language)).SemiBold();
                                header.Cell().AlignRight().Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("Common/Amount", settings.Language)).SemiBold();
                                // The rule under the header spans all four columns.
                                header.Cell().ColumnSpan(4).LineHorizontal(1);
                            });

                            foreach (var t in transactions)
                            {
                                // Amounts print as absolute values, so only the colour shows
                                // whether money left or entered the drawer.
                                decimal amt = Math.Abs(t.Amount);
                                // The same expense rule as the expenses report: red for Expense
                                // entries or any negative amount, green for everything else.
                                bool isExp = t.Type == CashDrawerTransactionType.Expense || t.Amount < 0;

                                table.Cell().Element(c => c.PaddingVertical(5)).Text(t.Date.ToString("yyyy-MM-dd HH:mm"));
                                // The enum member name is printed as it is; it is not passed
                                // through the localization service.
                                table.Cell().Element(c => c.PaddingVertical(5)).Text(t.Type.ToString());
                                // A null reason prints as "-".
                                table.Cell().Element(c => c.PaddingVertical(5)).Text(t.Reason ?? "-");
                                table.Cell().AlignRight().Element(c => c.PaddingVertical(5)).Text(FormatMoney(amt)).Bold().FontColor(isExp ? Colors.Red.Medium : Colors.Green.Medium);
                            }
                        });
                    });

                    page.Footer().Row(row =>
                    {
                        row.RelativeItem().AlignCenter().Text(text =>
                        {
                            text.Span($"{_localizationService.Get("Invoice/PrintedByPage", settings.Language)} - ");
                            text.CurrentPageNumber();
                            text.Span(" / ");
                            text.TotalPages();
                        });
                    });
                });
            });
        }

        #endregion
    }
}
