/*
 * Builds two A4 documents: a printable reference of keyboard shortcuts and a zakat summary. The
 * shortcut page shows two grids of cards, one for point-of-sale actions and one for product
 * actions. The zakat summary takes figures that are already computed and lays out an assets table,
 * a liabilities table and a result box. The box's colours and notice depend on the isBelowNisab
 * flag. Unlike the other parts of this class, these methods render with the synchronous
 * GeneratePdf. The zakat print passes the default printer from the settings, and the zakat export
 * writes the bytes to disk itself.
 */
using System;
using System.Threading.Tasks;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace JalneVik.Desktop.Services
{
    public partial class A4DocumentService
    {
        #region A4 Shortcuts

        /// <summary>
        /// Lays out a title, then a section heading and a card grid for each of the two lists, in
        /// list order. This page has no footer.
        /// </summary>
        private async Task<IDocument> CreateShortcutsDocument(System.Collections.Generic.List<JalneVik.Core.Models.ShortcutAction> posShortcuts, System.Collections.Generic.List<JalneVik.Core.Models.ShortcutAction> productShortcuts)
        {
            var settings = await _settingsService.GetSettingsAsync();
            var company = settings.CompanyInfo;
            bool isRtl = settings.Language.Equals("Ar", StringComparison.OrdinalIgnoreCase);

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
                                col.Item().Text(_localizationService.Get("Shortcuts/Title", settings.Language)).FontSize(20).SemiBold().FontColor(Colors.Blue.Medium);
                                col.Item().Text($"{_localizationService.Get("Common/Date", settings.Language)}: {DateTime.Now:yyyy-MM-dd HH:mm}").FontSize(11);
                            });

                            row.ConstantItem(100).Image(company.Logo ?? "Assets/Images/logo.png");
                        });
                    });

                    page.Content().PaddingVertical(0.5f, Unit.Centimetre).Column(col =>
                    {
                        // POS Shortcuts
                        col.Item().Padding(10).Text(_localizationService.Get("Shortcuts/PosShortcuts", settings.Language)).SemiBold().FontSize(14).FontColor(Colors.Grey.Darken3);
                        // Three columns with 10-point gaps, so the cards wrap onto a new row after
                        // every third shortcut.
                        col.Item().Grid(grid =>
                        {
                            grid.VerticalSpacing(10);
                            grid.HorizontalSpacing(10);
                            grid.Columns(3);
                            
                            foreach (var act in posShortcuts)
                            {
                                grid.Item().Background(Colors.Grey.Lighten4).Border(1).BorderColor(Colors.Grey.Lighten2).Padding(10).Column(c => {
                                    c.Item().Text(act.Name).SemiBold().FontSize(9);
                                    // The action key is printed as stored, under the name, in a
                                    // smaller grey text.
                                    c.Item().Text(act.ActionKey).FontSize(8).FontColor(Colors.Grey.Darken1);
                                    c.Item().PaddingTop(5).BorderTop(1).BorderColor(Colors.Grey.Lighten3).Row(r => {
                                        r.RelativeItem().Text(_localizationService.Get("Shortcuts/Key", settings.Language)).FontSize(8).Bold();
                                        // A shortcut without a key combination shows the localized
                                        // "no key" text instead.
                                        r.RelativeItem().AlignRight().Text(act.KeyCombination ?? _localizationService.Get("Shortcuts/NoKey", settings.Language)).FontSize(9).Bold().FontColor(Colors.Blue.Medium);
                                    });
                                });
                            }
                        });

                        // Product Shortcuts
                        col.Item().Padding(10).Text(_localizationService.Get("Shortcuts/ProductShortcuts", settings.Language)).SemiBold().FontSize(14).FontColor(Colors.Grey.Darken3);
                        // The product shortcuts use the same card layout as the point-of-sale grid
                        // above.
                        col.Item().Grid(grid =>
                        {
                            grid.VerticalSpacing(10);
                            grid.HorizontalSpacing(10);
                            grid.Columns(3);
                            
                            foreach (var act in productShortcuts)
                            {
                                grid.Item().Background(Colors.Grey.Lighten4).Border(1).BorderColor(Colors.Grey.Lighten2).Padding(10).Column(c => {
                                    c.Item().Text(act.Name).SemiBold().FontSize(9);
                                    c.Item().Text(act.ActionKey).FontSize(8).FontColor(Colors.Grey.Darken1);
                                    c.Item().PaddingTop(5).BorderTop(1).BorderColor(Colors.Grey.Lighten3).Row(r => {
                                        r.RelativeItem().Text(_localizationService.Get("Shortcuts/Key", settings.Language)).FontSize(8).Bold();
                                        r.RelativeItem().AlignRight().Text(act.KeyCombination ?? _localizationService.Get("Shortcuts/NoKey", settings.Language)).FontSize(9).Bold().FontColor(Colors.Blue.Medium);
                                    });
                                });
                            }
                        });
                    });
                });
            });
        }

        /// <summary>
        /// GeneratePdf renders synchronously, so the calling thread does the rendering before the
        /// print call is awaited.
        /// </summary>
        public async Task PrintShortcutsAsync(System.Collections.Generic.List<JalneVik.Core.Models.ShortcutAction> posShortcuts, System.Collections.Generic.List<JalneVik.Core.Models.ShortcutAction> productShortcuts)
        {
            var document = await CreateShortcutsDocument(posShortcuts, productShortcuts);
            var pdf = document.GeneratePdf();
            await _printingService.PrintPdfAsync(pdf);
        }

        /// <summary>
        /// The file is written synchronously by GeneratePdf; only the document building is awaited.
        /// </summary>
        public async Task ExportShortcutsToPdfAsync(System.Collections.Generic.List<JalneVik.Core.Models.ShortcutAction> posShortcuts, System.Collections.Generic.List<JalneVik.Core.Models.ShortcutAction> productShortcuts, string filePath)
        {
            var document = await CreateShortcutsDocument(posShortcuts, productShortcuts);
            document.GeneratePdf(filePath);
        }

        /// <summary>
        /// Every figure is printed as passed in. Nothing here adds up the assets or liabilities, or
        /// checks zakatBase, zakatDue or nisab against them or against isBelowNisab.
        /// </summary>
        private async Task<IDocument> CreateZakatSummaryDocument(
            decimal inventoryValue,
            decimal cashDrawers,
            decimal cashInBank,
            decimal receivables,
            decimal payables,
            decimal otherLiabilities,
            decimal zakatBase,
            decimal zakatDue,
            decimal nisab,
            bool isBelowNisab)
        {
            var settings = await _settingsService.GetSettingsAsync();
            var company = settings.CompanyInfo;
            bool isRtl = settings.Language.Equals("Ar", StringComparison.OrdinalIgnoreCase);
            bool position = settings.CurrencyPosition == "Before";

            string FormatMoney(decimal amount) => position ? $"{settings.CurrencySymbol} {amount:N2}" : $"{amount:N2} {settings.CurrencySymbol}";

            // Three fixed colours, reused below for the section titles and the result box.
            var primaryBlue = QuestPDF.Infrastructure.Color.FromHex("#1D4ED8");
            var grayDark = QuestPDF.Infrastructure.Color.FromHex("#0F172A");
            var redAlert = QuestPDF.Infrastructure.Color.FromHex("#DC2626");

            return Document.Create(container =>
            {
                container.Page(page =>
                {
                    page.Size(PageSizes.A4);
                    // A 20 mm margin, the same as the 2 cm margin on the other documents.
                    page.Margin(20, Unit.Millimetre);
                    page.PageColor(Colors.White);
                    page.DefaultTextStyle(x => x.FontFamily("Noto Sans"));

                    if (isRtl) page.ContentFromRightToLeft();

                    // The header is drawn by RenderHeaderWithImage, which gets the logo, the
                    // language and the localized zakat title.
                    page.Header().Element(c => RenderHeaderWithImage(c, company.Logo, settings.Language, _localizationService.Get("Zakat/Header", settings.Language)));

                    page.Content().PaddingVertical(1, Unit.Millimetre).Column(column =>
                    {
                        column.Item().PaddingBottom(5).Text(_localizationService.Get("Zakat/AssetsTitle", settings.Language)).FontSize(12).Bold().FontColor(primaryBlue);
                        column.Item().Table(table =>
                        {
                            table.ColumnsDefinition(columns =>
                            {
                                columns.RelativeColumn(3);
                                columns.ConstantColumn(150);
                            });

                            table.Header(header =>
                            {
                                header.Cell().Background(Colors.Grey.Lighten3).Padding(5).BorderBottom(1).BorderColor(Colors.Grey.Medium).Text(_localizationService.Get("Zakat/AssetDescription", settings.Language)).SemiBold().FontColor(grayDark);
                                header.Cell().Background(Colors.Grey.Lighten3).Padding(5).BorderBottom(1).BorderColor(Colors.Grey.Medium).AlignRight().Text(_localizationService.Get("Common/Amount", settings.Language)).SemiBold().FontColor(grayDark);
                            });

                            // Label and amount pairs in a fixed order; Item1 is the label and
                            // Item2 the amount in the loop below.
                            var rows = new[] {
                                (_localizationService.Get("Zakat/InventoryValue", settings.Language), inventoryValue),
                                (_localizationService.Get("Zakat/CashInDrawers", settings.Language), cashDrawers),
                                (_localizationService.Get("Zakat/CashInBankEwallets", settings.Language), cashInBank),
                                (_localizationService.Get("Zakat/CustomerReceivables", settings.Language), receivables)
                            };

                            foreach(var r in rows)
                            {
                                table.Cell().Padding(5).BorderBottom(1).BorderColor(Colors.Grey.Lighten2).Text(r.Item1);
                                table.Cell().Padding(5).BorderBottom(1).BorderColor(Colors.Grey.Lighten2).AlignRight().Text(FormatMoney(r.Item2));
                            }
                        });

                        column.Item().PaddingTop(15).PaddingBottom(5).Text(_localizationService.Get("Zakat/LiabilitiesTitle", settings.Language)).FontSize(12).Bold().FontColor(redAlert);
                        column.Item().Table(table =>
                        {
                            table.ColumnsDefinition(columns =>
                            {
                                columns.RelativeColumn(3);
                                columns.ConstantColumn(150);
                            });

                            table.Header(header =>
                            {
                                header.Cell().Background(Colors.Grey.Lighten3).Padding(5).BorderBottom(1).BorderColor(Colors.Grey.Medium).Text(_localizationService.Get("Zakat/LiabilityDescription", settings.Language)).SemiBold().FontColor(grayDark);
                                header.Cell().Background(Colors.Grey.Lighten3).Padding(5).BorderBottom(1).BorderColor(Colors.Grey.Medium).AlignRight().Text(_localizationService.Get("Common/Amount", settings.Language)).SemiBold().FontColor(grayDark);
                            });

                            // Two liability rows, built as the same label and amount pairs as the
                            // assets.
                            var rows = new[] {
                                (_localizationService.Get("Zakat/SupplierDebts", settings.Language), payables),
                                (_localizationService.Get("Zakat/OtherLiabilities", settings.Language), otherLiabilities)
                            };

                            foreach(var r in rows)
                            {
                                table.Cell().Padding(5).BorderBottom(1).BorderColor(Colors.Grey.Lighten2).Text(r.Item1);
                                // Liabilities print inside parentheses to show they reduce the
                                // base. Example: 500 with the symbol after gives "(500.00 $)".
                                table.Cell().Padding(5).BorderBottom(1).BorderColor(Colors.Grey.Lighten2).AlignRight().Text($"({FormatMoney(r.Item2)})");
                            }
                        });

                        // isBelowNisab switches the result box between an orange and a blue
                        // palette. The text colours, the divider and the notice below follow the
                        // same flag.
                        column.Item().PaddingVertical(20).Background(isBelowNisab ? Colors.Orange.Lighten4 : Colors.Blue.Lighten5).Border(1).BorderColor(isBelowNisab ? Colors.Orange.Medium : Colors.Blue.Medium).Padding(15).Column(col =>
                        {
                            col.Item().Row(row =>
                            {
                                row.RelativeItem().Text(_localizationService.Get("Zakat/NetZakatableAssets", settings.Language)).FontSize(12).SemiBold();
                                row.ConstantItem(150).AlignRight().Text(FormatMoney(zakatBase)).FontSize(12).Bold();
                            });

                            // The nisab threshold row prints the nisab value passed in, under a
                            // grey divider.
                            col.Item().PaddingTop(5).BorderTop(1).BorderColor(Colors.Grey.Lighten1).PaddingTop(5).Row(row =>
                            {
                                row.RelativeItem().Text(_localizationService.Get("Zakat/NisabThreshold", settings.Language)).FontSize(12).SemiBold().FontColor(Colors.Grey.Darken2);
                                row.ConstantItem(150).AlignRight().Text(FormatMoney(nisab)).FontSize(12).Bold().FontColor(Colors.Grey.Darken2);
                            });

                            col.Item().PaddingTop(15).BorderTop(2).BorderColor(isBelowNisab ? Colors.Orange.Darken2 : primaryBlue).PaddingTop(10).Row(row =>
                            {
                                row.RelativeItem().Text(_localizationService.Get("Zakat/FinalZakatDue", settings.Language)).FontSize(16).Bold().FontColor(isBelowNisab ? Colors.Orange.Darken3 : primaryBlue);
                                row.ConstantItem(200).AlignRight().Text(FormatMoney(zakatDue)).FontSize(16).Bold().FontColor(isBelowNisab ? Colors.Orange.Darken3 : primaryBlue);
                            });

                            col.Item().PaddingTop(5).Row(row =>
                            {
                                // Chooses the below-nisab or above-nisab notice from the flag, not
                                // from comparing zakatBase with nisab.
                                string msg = isBelowNisab ? _localizationService.Get("Zakat/Notice_BelowNisab", settings.Language) : _localizationService.Get("Zakat/Notice_AboveNisab", settings.Language);
                                row.RelativeItem().Text(msg).FontSize(9).Italic().FontColor(Colors.Grey.Darken3);
                            });
                        });
                    });

                    page.Footer().Column(column =>
                    {
                        column.Item().PaddingVertical(5).LineHorizontal(1).LineColor(Colors.Grey.Lighten2);
                        column.Item().Row(row =>
                        {
                            // The page numbers are aligned to the end of the row, unlike the
                            // centred footers elsewhere, and sit under a light grey rule.
                            row.RelativeItem().AlignRight().Text(text =>
                            {
                                text.Span($"{_localizationService.Get("Invoice/PrintedByPage", settings.Language)} - ").FontSize(9).FontColor(Colors.Grey.Darken1);
                                text.CurrentPageNumber().FontSize(9);
                                text.Span(" / ").FontSize(9);
                                text.TotalPages().FontSize(9);
                            });
                        });
                    });
                });
            });
        }

        public async Task PrintZakatSummaryAsync(
            decimal inventoryValue,
            decimal cashDrawers,
            decimal cashInBank,
            decimal receivables,
            decimal payables,
            decimal otherLiabilities,
            decimal zakatBase,
            decimal zakatDue,
            decimal nisab,
            bool isBelowNisab)
        {
            // Without a printing service the method returns without building or printing anything.
            if (_printingService == null) return;

            var doc = await CreateZakatSummaryDocument(
                inventoryValue, cashDrawers, cashInBank, receivables, payables,
                otherLiabilities, zakatBase, zakatDue, nisab, isBelowNisab);

            // The settings are read again here, after building, to get the default printer name
            // for the print call.
            var settings = await _settingsService.GetSettingsAsync();
            byte[] contentPdf = doc.GeneratePdf();
            await _printingService.PrintPdfAsync(contentPdf, settings.DefaultPrinter);
        }

        public async Task ExportZakatSummaryToPdfAsync(
            decimal inventoryValue,
            decimal cashDrawers,
            decimal cashInBank,
            decimal receivables,
            decimal payables,
            decimal otherLiabilities,
            decimal zakatBase,
            decimal zakatDue,
            decimal nisab,
            bool isBelowNisab,
            string filePath)
        {
            var doc = await CreateZakatSummaryDocument(
                inventoryValue, cashDrawers, cashInBank, receivables, payables,
                otherLiabilities, zakatBase, zakatDue, nisab, isBelowNisab);

            // Rendered synchronously to bytes, then written with File.WriteAllBytesAsync, which
            // creates the file or replaces an existing one.
            byte[] contentPdf = doc.GeneratePdf();
            await System.IO.File.WriteAllBytesAsync(filePath, contentPdf);
        }

        #endregion
    }
}
