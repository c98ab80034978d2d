/*
 * Builds A4 PDF lists of customers and suppliers, and sends customer and supplier detail sheets to
 * the printer. Every public method follows the same path: a private builder reads the current
 * settings and lays out a QuestPDF document, then the caller either renders it to bytes for the
 * printing service or writes it to a file path. The two list builders share the page rules used
 * across this partial class. The settings language picks the reading direction, the currency
 * position decides which side of the amount the symbol goes on, and the company logo falls back to
 * a bundled image path.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.Services
{
    public partial class A4DocumentService
    {
        /// <summary>
        /// The layout comes from CreateCustomerDetailsDocument; this method only renders it to
        /// bytes and prints them. Exceptions raised while building or rendering reach the caller
        /// directly. Exceptions from the print call are written to the console first and then
        /// rethrown.
        /// </summary>
        public async Task PrintCustomerDetailsAsync(Customer customer, List<Invoice> history)
        {
            var document = await CreateCustomerDetailsDocument(customer, history);
            var file = await document.GeneratePdfAsync();

            try
            {
                await _printingService.PrintPdfAsync(file);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"A4 PDF generation or printing failed: {ex}");
                // A bare throw rethrows the same exception with its original stack trace, so
                // callers still see the printing failure after it has been logged.
                throw;
            }
        }

        /// <summary>
        /// Lays out one table row per customer, in list order, under a header row that repeats on
        /// each page. An empty list gives a page with only the title, the header row and the
        /// footer. Settings are read once here, so every row uses the same language and currency
        /// rule.
        /// </summary>
        private async Task<IDocument> CreateAllCustomersListDocument(List<Customer> customers)
        {
            var settings = await _settingsService.GetSettingsAsync();
            var company = settings.CompanyInfo;
            // The comparison ignores case, so "ar" and "AR" also switch the page to right-to-left.
            // Any other language keeps left-to-right.
            bool isRtl = settings.Language.Equals("Ar", StringComparison.OrdinalIgnoreCase);
            // This is an exact, case-sensitive match. Any other value puts the currency symbol
            // after the amount.
            bool position = settings.CurrencyPosition == "Before";

            return Document.Create(container =>
            {
                container.Page(page =>
                {
                    page.Size(PageSizes.A4);
                    page.Margin(2, Unit.Centimetre);
                    page.PageColor(Colors.White);
                    page.DefaultTextStyle(x => x.FontSize(11));
                    // Only Arabic reverses the content direction; header, table and footer are all
                    // laid out inside this page, so they all follow it.
                    if (isRtl) page.ContentFromRightToLeft();

                    page.Header().Column(column =>
                    {
                        column.Item().Row(row =>
                        {
                            row.RelativeItem().Column(col =>
                            {
                                col.Item().Text(_localizationService.Get("CustomerManagement/Title", settings.Language)).FontSize(20).SemiBold().FontColor(Colors.Blue.Medium);
                                // DateTime.Now is the local clock at build time, so the printed
                                // date is the day of printing, not a date taken from the data.
                                col.Item().Text($"{_localizationService.Get("Common/Date", settings.Language)}: {DateTime.Now:yyyy-MM-dd}").FontSize(11);
                            });

                            // The logo sits in a fixed 100-point column. When the company has no
                            // logo set, the bundled image path is used instead.
                            row.ConstantItem(100).Image(company.Logo ?? "Assets/Images/logo.png");
                        });
                    });

                    page.Content().PaddingVertical(1, Unit.Centimetre).Column(col =>
                    {
                        col.Item().Table(table =>
                        {
                            table.ColumnsDefinition(columns =>
                            {
                                columns.RelativeColumn(); // Name
                                columns.RelativeColumn(); // Phone
                                columns.RelativeColumn(); // Email
                                // The balance column is fixed at 90 points, and the other three
                                // columns share the remaining width equally.
                                columns.ConstantColumn(90); // Balance
                            });

                            // Header
                            table.Header(header =>
                            {
                                header.Cell().Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("Common/Name", settings.Language)).SemiBold();
                                header.Cell().Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("Common/Phone", settings.Language)).SemiBold();
                                header.Cell().Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("Common/Email", settings.Language)).SemiBold();
                                // Right-aligned so the header lines up with the right-aligned
                                // amounts below it.
                                header.Cell().AlignRight().Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("Common/Balance", settings.Language)).SemiBold();
                                // The rule spans all four columns. If a column is added, this span
                                // and the number of cells per row must change with it.
                                header.Cell().ColumnSpan(4).LineHorizontal(1);
                            });

                            // Cells fill the table left to right, row by row, so each customer
                            // must add exactly four cells. A missing or extra cell would shift
                            // every later row.
                            foreach (var c in customers)
                            {
                                table.Cell().Element(c => c.PaddingVertical(8)).Text(c.Name);
                                // A null phone number or email prints as "-". The name has no
                                // fallback.
                                table.Cell().Element(c => c.PaddingVertical(8)).Text(c.PhoneNumber ?? "-");
                                table.Cell().Element(c => c.PaddingVertical(8)).Text(c.Email ?? "-");
                                
                                // Example: with symbol "$", a balance of 1234.5 and position
                                // "Before", this gives "$ 1,234.50"; otherwise it gives "1,234.50
                                // $". N2 always shows two decimals, with the current culture's
                                // separators.
                                string balanceStr = position ? $"{settings.CurrencySymbol} {c.CurrentBalance:N2}" : $"{c.CurrentBalance:N2} {settings.CurrencySymbol}";
                                table.Cell().AlignRight().Element(c => c.PaddingVertical(8)).Text(balanceStr).Bold();
                            }
                        });
                    });

                    page.Footer().Row(row =>
                    {
                        row.RelativeItem().AlignCenter().Text(text =>
                        {
                            // The footer reads as the localized label, then the current and total
                            // page numbers, for example "… - 2 / 5".
                            text.Span($"{_localizationService.Get("Invoice/PrintedByPage", settings.Language)} - ");
                            text.CurrentPageNumber();
                            text.Span(" / ");
                            text.TotalPages();
                        });
                    });
                });
            });
        }

        /// <summary>
        /// Builds the customer list, renders it to bytes and prints it. Failures are not logged
        /// here; they reach the caller as they are.
        /// </summary>
        public async Task PrintAllCustomersAsync(List<Customer> customers)
        {
            var document = await CreateAllCustomersListDocument(customers);
            var file = await document.GeneratePdfAsync();
            await _printingService.PrintPdfAsync(file);
        }

        /// <summary>
        /// Writes the same customer list document straight to filePath; nothing is sent to the
        /// printer.
        /// </summary>
        public async Task ExportAllCustomersToPdfAsync(List<Customer> customers, string filePath)
        {
            var document = await CreateAllCustomersListDocument(customers);
            await document.GeneratePdfAsync(filePath);
        }

        /// <summary>
        /// Supplier counterpart of the customer list. The columns are company name, contact person,
        /// phone and current debt, with the same page, header and footer rules.
        /// </summary>
        private async Task<IDocument> CreateAllSuppliersListDocument(List<Supplier> suppliers)
        {
            var settings = await _settingsService.GetSettingsAsync();
            var company = settings.CompanyInfo;
            bool isRtl = settings.Language.Equals("Ar", StringComparison.OrdinalIgnoreCase);
            bool position = settings.CurrencyPosition == "Before";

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
                                col.Item().Text(_localizationService.Get("SupplierManagement/Title", settings.Language)).FontSize(20).SemiBold().FontColor(Colors.Blue.Medium);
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
                                columns.RelativeColumn(); // Name
                                columns.RelativeColumn(); // Contact Person
                                columns.RelativeColumn(); // Phone
                                // The debt column is fixed at 90 points, like the balance column
                                // in the customer list.
                                columns.ConstantColumn(90); // Debt
                            });

                            // Header
                            table.Header(header =>
                            {
                                header.Cell().Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("Common/Name", settings.Language)).SemiBold();
                                header.Cell().Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("Supplier/ContactPerson", settings.Language)).SemiBold();
                                header.Cell().Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("Common/Phone", settings.Language)).SemiBold();
                                header.Cell().AlignRight().Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("Supplier/CurrentDebt", settings.Language)).SemiBold();
                                header.Cell().ColumnSpan(4).LineHorizontal(1);
                            });

                            foreach (var s in suppliers)
                            {
                                // CompanyName is printed as it is; only the contact person and
                                // phone fall back to "-" when null.
                                table.Cell().Element(c => c.PaddingVertical(8)).Text(s.CompanyName);
                                table.Cell().Element(c => c.PaddingVertical(8)).Text(s.ContactPerson ?? "-");
                                table.Cell().Element(c => c.PaddingVertical(8)).Text(s.PhoneNumber ?? "-");
                                
                                // Same currency placement as the customer balance, applied to
                                // CurrentDebt. For example, a debt of 80 prints as "80.00 $" when
                                // the position is not "Before".
                                string debtStr = position ? $"{settings.CurrencySymbol} {s.CurrentDebt:N2}" : $"{s.CurrentDebt:N2} {settings.CurrencySymbol}";
                                table.Cell().AlignRight().Element(c => c.PaddingVertical(8)).Text(debtStr).Bold();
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

        /// <summary>
        /// Renders the supplier list to bytes and prints it, with no logging around the print call.
        /// </summary>
        public async Task PrintAllSuppliersAsync(List<Supplier> suppliers)
        {
            var document = await CreateAllSuppliersListDocument(suppliers);
            var file = await document.GeneratePdfAsync();
            await _printingService.PrintPdfAsync(file);
        }

        /// <summary>
        /// Writes the supplier list to filePath instead of printing it.
        /// </summary>
        public async Task ExportAllSuppliersToPdfAsync(List<Supplier> suppliers, string filePath)
        {
            var document = await CreateAllSuppliersListDocument(suppliers);
            await document.GeneratePdfAsync(filePath);
        }

        /// <summary>
        /// The layout comes from CreateSupplierDetailsDocument. As with customer details, only the
        /// print call is logged before its exception is rethrown.
        /// </summary>
        public async Task PrintSupplierDetailsAsync(Supplier supplier, List<PurchaseOrder> history)
        {
            var document = await CreateSupplierDetailsDocument(supplier, history);
            var file = await document.GeneratePdfAsync();

            try
            {
                await _printingService.PrintPdfAsync(file);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"A4 PDF generation or printing failed: {ex}");
                throw;
            }
        }
    }
}
