/*
 * Builds debt statements for a customer or a supplier. Each one has a header with the company name
 * and print time, a three-part summary strip for the party, then a ledger table of dated debit,
 * credit and running-balance rows, and a page-number footer. Both builders read the settings on
 * every call and define a local FormatMoney that puts the currency symbol before or after the
 * amount. Ledger rows print in the order given, and their balances are printed as supplied, not
 * recomputed. GetLocalizedReference builds the description text for both tables. Print methods log
 * and rethrow printing failures; export methods write to a path.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using JalneVik.Core.Entities;
using JalneVik.Application.DTOs;
using JalneVik.Application.Helpers;

namespace JalneVik.Desktop.Services
{
    public partial class A4DocumentService
    {
        #region A4 Debt Statements

        /// <summary>
        /// Customer statement layout. The default text size is 10 points here, against 11 in the
        /// list documents. The table has a 130-point date column, three 80-point amount columns,
        /// and a description column that takes the rest of the width.
        /// </summary>
        private async Task<IDocument> CreateCustomerDebtStatementDocument(Customer customer, List<DebtHistoryItemDto> ledger)
        {
            var settings = await _settingsService.GetSettingsAsync();
            var company = settings.CompanyInfo;
            bool isRtl = settings.Language.Equals("Ar", StringComparison.OrdinalIgnoreCase);
            bool position = settings.CurrencyPosition == "Before";

            // A local function that captures the settings, so every amount on one statement uses
            // the same symbol placement. Example: 250 with symbol "$" and the position not
            // "Before" gives "250.00 $".
            string FormatMoney(decimal amount) => position ? $"{settings.CurrencySymbol} {amount:N2}" : $"{amount:N2} {settings.CurrencySymbol}";

            return Document.Create(container =>
            {
                container.Page(page =>
                {
                    page.Size(PageSizes.A4);
                    page.Margin(2, Unit.Centimetre);
                    page.PageColor(Colors.White);
                    page.DefaultTextStyle(x => x.FontSize(10));
                    if (isRtl) page.ContentFromRightToLeft();

                    page.Header().Column(column =>
                    {
                        column.Item().Row(row =>
                        {
                            row.RelativeItem().Column(col =>
                            {
                                // Unlike the list documents, the header leads with the company
                                // name, and the document type goes on the line below.
                                col.Item().Text(company.Name).FontSize(16).SemiBold().FontColor(Colors.Blue.Medium);
                                col.Item().Text(_localizationService.Get("Common/CustomerDebt", settings.Language)).FontSize(14).SemiBold();
                                // The timestamp includes hours and minutes from the local clock at
                                // build time.
                                col.Item().Text($"{_localizationService.Get("Common/Date", settings.Language)}: {DateTime.Now:yyyy-MM-dd HH:mm}").Italic();
                            });

                            row.ConstantItem(80).Image(company.Logo ?? "Assets/Images/logo.png");
                        });
                    });

                    page.Content().PaddingVertical(0.5f, Unit.Centimetre).Column(col =>
                    {
                        col.Item().Row(row =>
                        {
                            // The three summary blocks share the row width equally, and each has a
                            // dark top border that acts as its divider.
                            row.RelativeItem().BorderTop(1).BorderColor(Colors.Grey.Darken2).PaddingTop(5).Column(c =>
                            {
                                c.Item().Text(_localizationService.Get("Common/Name", settings.Language)).SemiBold();
                                c.Item().Text(customer.Name).FontSize(12);
                            });

                            row.RelativeItem().BorderTop(1).BorderColor(Colors.Grey.Darken2).PaddingTop(5).Column(c =>
                            {
                                c.Item().Text(_localizationService.Get("Common/Phone", settings.Language)).SemiBold();
                                c.Item().Text(customer.PhoneNumber ?? "-");
                            });

                            row.RelativeItem().BorderTop(1).BorderColor(Colors.Grey.Darken2).PaddingTop(5).Column(c =>
                            {
                                c.Item().Text(_localizationService.Get("Common/Balance", settings.Language)).SemiBold();
                                // A balance above zero prints in red; zero or below prints in
                                // green. For example, 150 is red, and 0 and -20 are green.
                                c.Item().Text(FormatMoney(customer.CurrentBalance)).FontSize(12).Bold().FontColor(customer.CurrentBalance > 0 ? Colors.Red.Darken1 : Colors.Green.Darken1);
                            });
                        });

                        // An empty padded item used only as vertical space between the summary
                        // strip and the ledger table.
                        col.Item().PaddingTop(0.5f, Unit.Centimetre);
                        col.Item().Table(table =>
                        {
                            table.ColumnsDefinition(columns =>
                            {
                                columns.ConstantColumn(130); // Date
                                columns.RelativeColumn();    // Description
                                columns.ConstantColumn(80);  // Debit
                                columns.ConstantColumn(80);  // Credit
                                columns.ConstantColumn(80);  // Balance
                            });

                            // Header
                            table.Header(header =>
                            {
                                header.Cell().Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("Common/Date", settings.Language)).SemiBold();
                                header.Cell().Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("Common/Type", settings.Language)).SemiBold();
                                header.Cell().AlignRight().Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("Common/Debit", settings.Language)).SemiBold();
                                header.Cell().AlignRight().Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("Common/Credit", settings.Language)).SemiBold();
                                header.Cell().AlignRight().Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("Common/Balance", settings.Language)).SemiBold();
                                // The header rule spans all five ledger columns.
                                header.Cell().ColumnSpan(5).LineHorizontal(1);
                            });

                            // Each ledger entry adds exactly five cells, one per column, so the
                            // rows stay aligned.
                            foreach (var row in ledger)
                            {
                                // The date format has minutes, so it needs the wider 130-point
                                // column.
                                table.Cell().Element(c => c.PaddingVertical(5)).Text(row.Date.ToString("yyyy-MM-dd HH:mm"));
                                // The description cell is built by GetLocalizedReference, not
                                // taken straight from Reference.
                                table.Cell().Element(c => c.PaddingVertical(5)).Text(GetLocalizedReference(row, settings.Language));
                                // The debit shows only when it is positive; zero or a negative
                                // value prints as "-". The credit cell below follows the same
                                // rule.
                                table.Cell().AlignRight().Element(c => c.PaddingVertical(5)).Text(row.Debit > 0 ? FormatMoney(row.Debit) : "-");
                                table.Cell().AlignRight().Element(c => c.PaddingVertical(5)).Text(row.Credit > 0 ? FormatMoney(row.Credit) : "-");
                                // The running balance always prints, in bold, even when it is zero
                                // or negative.
                                table.Cell().AlignRight().Element(c => c.PaddingVertical(5)).Text(FormatMoney(row.Balance)).Bold();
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
        /// Builds the description by appending to Reference: first the localized settlement status
        /// when its key is non-empty, then Settles when it is not null or empty, each after a
        /// space. Example: Reference "R1", a status key that localizes to "S" and Settles "R0" give
        /// "R1 S R0". With an empty key and empty Settles, the result is Reference alone.
        /// </summary>
        private string GetLocalizedReference(DebtHistoryItemDto row, string language)
        {
            string refStr = row.Reference;

            // The status word is added only when LedgerText.Key returns a non-empty key for the
            // row's SettlementStatus.
            string statusKey = LedgerText.Key(row.SettlementStatus);
            if (statusKey.Length > 0)
            {
                refStr += " " + _localizationService.Get(statusKey, language);
            }

            if (!string.IsNullOrEmpty(row.Settles))
            {
                refStr += $" {row.Settles}";
            }

            return refStr;
        }

        /// <summary>
        /// Builds the customer statement, renders it to bytes and prints it. Only printing failures
        /// are logged before they are rethrown.
        /// </summary>
        public async Task PrintCustomerDebtStatementAsync(Customer customer, List<DebtHistoryItemDto> ledger)
        {
            var document = await CreateCustomerDebtStatementDocument(customer, ledger);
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

        /// <summary>
        /// Writes the customer statement to filePath instead of printing it.
        /// </summary>
        public async Task ExportCustomerDebtStatementToPdfAsync(Customer customer, List<DebtHistoryItemDto> ledger, string filePath)
        {
            var document = await CreateCustomerDebtStatementDocument(customer, ledger);
            await document.GeneratePdfAsync(filePath);
        }

        /// <summary>
        /// Supplier statement layout. It matches the customer statement except for the summary
        /// fields, the amount column labels and the debt colour.
        /// </summary>
        private async Task<IDocument> CreateSupplierDebtStatementDocument(Supplier supplier, List<DebtHistoryItemDto> ledger)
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
                    page.DefaultTextStyle(x => x.FontSize(10));
                    if (isRtl) page.ContentFromRightToLeft();

                    page.Header().Column(column =>
                    {
                        column.Item().Row(row =>
                        {
                            row.RelativeItem().Column(col =>
                            {
                                col.Item().Text(company.Name).FontSize(16).SemiBold().FontColor(Colors.Blue.Medium);
                                col.Item().Text(_localizationService.Get("Common/SupplierDebt", settings.Language)).FontSize(14).SemiBold();
                                col.Item().Text($"{_localizationService.Get("Common/Date", settings.Language)}: {DateTime.Now:yyyy-MM-dd HH:mm}").Italic();
                            });

                            row.ConstantItem(80).Image(company.Logo ?? "Assets/Images/logo.png");
                        });
                    });

                    page.Content().PaddingVertical(0.5f, Unit.Centimetre).Column(col =>
                    {
                        col.Item().Row(row =>
                        {
                            // The summary shows the company name, contact person and current debt,
                            // not the customer's name, phone and balance.
                            row.RelativeItem().BorderTop(1).BorderColor(Colors.Grey.Darken2).PaddingTop(5).Column(c =>
                            {
                                c.Item().Text(_localizationService.Get("Common/CompanyName", settings.Language)).SemiBold();
                                c.Item().Text(supplier.CompanyName).FontSize(12);
                            });

                            row.RelativeItem().BorderTop(1).BorderColor(Colors.Grey.Darken2).PaddingTop(5).Column(c =>
                            {
                                c.Item().Text(_localizationService.Get("Supplier/ContactPerson", settings.Language)).SemiBold();
                                // A null contact person prints as "-".
                                c.Item().Text(supplier.ContactPerson ?? "-");
                            });

                            row.RelativeItem().BorderTop(1).BorderColor(Colors.Grey.Darken2).PaddingTop(5).Column(c =>
                            {
                                c.Item().Text(_localizationService.Get("Supplier/CurrentDebt", settings.Language)).SemiBold();
                                // The debt always prints in red, whatever its sign. The customer
                                // statement instead picks the colour from the sign of the balance.
                                c.Item().Text(FormatMoney(supplier.CurrentDebt)).FontSize(12).Bold().FontColor(Colors.Red.Darken1);
                            });
                        });

                        col.Item().PaddingTop(0.5f, Unit.Centimetre);
                        col.Item().Table(table =>
                        {
                            table.ColumnsDefinition(columns =>
                            {
                                columns.ConstantColumn(130); // Date
                                columns.RelativeColumn();    // Description
                                columns.ConstantColumn(80);  // Debit
                                columns.ConstantColumn(80);  // Credit
                                columns.ConstantColumn(80);  // Debt
                            });

                            // Header
                            table.Header(header =>
                            {
                                header.Cell().Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("Common/Date", settings.Language)).SemiBold();
                                header.Cell().Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("Common/Type", settings.Language)).SemiBold();
                                // Only the labels differ from the customer statement; the debit
                                // and credit cells below are filled by the same positive-or-dash
                                // rule.
                                header.Cell().AlignRight().Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("Supplier/DebitPaymentOrDispose", settings.Language)).SemiBold();
                                header.Cell().AlignRight().Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("Supplier/CreditPickupOrPurchase", settings.Language)).SemiBold();
                                header.Cell().AlignRight().Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("Common/Debt", settings.Language)).SemiBold();
                                header.Cell().ColumnSpan(5).LineHorizontal(1);
                            });

                            foreach (var row in ledger)
                            {
                                table.Cell().Element(c => c.PaddingVertical(5)).Text(row.Date.ToString("yyyy-MM-dd HH:mm"));
                                // Uses the same reference builder as the customer ledger, so
                                // settlement wording is identical in both statements.
                                table.Cell().Element(c => c.PaddingVertical(5)).Text(GetLocalizedReference(row, settings.Language));
                                table.Cell().AlignRight().Element(c => c.PaddingVertical(5)).Text(row.Debit > 0 ? FormatMoney(row.Debit) : "-");
                                table.Cell().AlignRight().Element(c => c.PaddingVertical(5)).Text(row.Credit > 0 ? FormatMoney(row.Credit) : "-");
                                // The balance column is headed as debt, but it prints each row's
                                // Balance value unchanged.
                                table.Cell().AlignRight().Element(c => c.PaddingVertical(5)).Text(FormatMoney(row.Balance)).Bold();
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
        /// Prints the supplier statement. Printing failures are logged to the console and rethrown.
        /// </summary>
        public async Task PrintSupplierDebtStatementAsync(Supplier supplier, List<DebtHistoryItemDto> ledger)
        {
            var document = await CreateSupplierDebtStatementDocument(supplier, ledger);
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

        /// <summary>
        /// Writes the supplier statement to filePath.
        /// </summary>
        public async Task ExportSupplierDebtStatementToPdfAsync(Supplier supplier, List<DebtHistoryItemDto> ledger, string filePath)
        {
            var document = await CreateSupplierDebtStatementDocument(supplier, ledger);
            await document.GeneratePdfAsync(filePath);
        }

        #endregion
    }
}
