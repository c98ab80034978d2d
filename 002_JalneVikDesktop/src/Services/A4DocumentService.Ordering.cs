/*
 * Builds the ordering and stock documents: a purchase order, a stock list, a stock valuation and a
 * low-stock report. Each has a private builder that reads the settings and lays out one A4 page
 * template, shared by a print method and an export method. Print methods render to bytes and hand
 * them to the printing service; export methods write to a file path. The three stock documents
 * carry a Code128 barcode in the header made from the current clock ticks, so every render prints
 * a different code. The valuation figures are computed here from each product's stock quantity,
 * cost price and selling price.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.Services
{
    public partial class A4DocumentService
    {
        #region A4 Ordering & Purchase Orders

        /// <summary>
        /// Lays out the order header, a supplier block and a status block, then one table row per
        /// line item, then a small totals table aligned to the end of the row.
        /// </summary>
        private async Task<IDocument> CreatePurchaseOrderDocument(PurchaseOrder order)
        {
            var settings = await _settingsService.GetSettingsAsync();
            var company = settings.CompanyInfo;
            bool isRtl = settings.Language.Equals("Ar", StringComparison.OrdinalIgnoreCase);
            bool position = settings.CurrencyPosition == "Before";

            // Example: symbol "$" with position "Before" turns 12.5 into "$ 12.50".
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
                                // The title joins the localized label with "#" and the order
                                // number.
                                col.Item().Text($"{_localizationService.Get("UnifiedOrdering/SalesOrder", settings.Language)} #{order.OrderNumber}").FontSize(20).SemiBold().FontColor(Colors.Blue.Medium);
                                // The date comes from OrderDate, not from the print time.
                                col.Item().Text($"{_localizationService.Get("Common/Date", settings.Language)}: {order.OrderDate:yyyy-MM-dd}").FontSize(11);
                            });

                            row.ConstantItem(100).Image(company.Logo ?? "Assets/Images/logo.png");
                        });
                    });

                    page.Content().PaddingVertical(1, Unit.Centimetre).Column(col =>
                    {
                        col.Item().Row(row =>
                        {
                            row.RelativeItem().BorderTop(1).BorderColor(Colors.Grey.Darken2).PaddingTop(5).Column(c =>
                            {
                                c.Item().Text(_localizationService.Get("Purchases/Supplier", settings.Language)).SemiBold();
                                // When the supplier is not loaded, the company name line prints
                                // the localized "not available" text and the phone and email lines
                                // print empty.
                                c.Item().Text(order.Supplier?.CompanyName ?? _localizationService.Get("Common/NA", settings.Language));
                                c.Item().Text(order.Supplier?.PhoneNumber ?? "");
                                c.Item().Text(order.Supplier?.Email ?? "");
                            });

                            row.RelativeItem().BorderTop(1).BorderColor(Colors.Grey.Darken2).PaddingTop(5).Column(c =>
                            {
                                c.Item().Text(_localizationService.Get("Common/Status", settings.Language)).SemiBold();
                                // A null status prints the literal word "Pending", which is not
                                // localized; otherwise the status value's ToString is printed.
                                c.Item().Text(order.Status?.ToString() ?? "Pending");
                                // The expected-delivery line appears only when the order has that
                                // date.
                                if(order.ExpectedDeliveryDate.HasValue)
                                {
                                    c.Item().Text($"{_localizationService.Get("Purchases/ETA", settings.Language)}: {order.ExpectedDeliveryDate.Value:yyyy-MM-dd}");
                                }
                            });
                        });

                        // An empty padded item used only to add vertical space before the items
                        // table.
                        col.Item().PaddingTop(1, Unit.Centimetre);
                        col.Item().Table(table =>
                        {
                            table.ColumnsDefinition(columns =>
                            {
                                // The product column has weight 3 against 1 each for quantity and
                                // cost, and the total column is fixed at 80 points.
                                columns.RelativeColumn(3); // Product
                                columns.RelativeColumn();  // Qty
                                columns.RelativeColumn();  // Cost
                                columns.ConstantColumn(80); // Total
                            });

                            table.Header(header =>
                            {
                                header.Cell().Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("History/Product", settings.Language)).SemiBold();
                                header.Cell().AlignRight().Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("History/Quantity", settings.Language)).SemiBold();
                                header.Cell().AlignRight().Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("Purchases/UnitCost", settings.Language)).SemiBold();
                                header.Cell().AlignRight().Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("Common/Total", settings.Language)).SemiBold();
                                header.Cell().ColumnSpan(4).LineHorizontal(1);
                            });

                            // foreach needs order.Items to be non-null. Each item adds exactly
                            // four cells, so rows stay aligned with the four columns.
                            foreach (var item in order.Items)
                            {
                                // When the Product navigation is null, the row prints the
                                // localized "unknown" text.
                                table.Cell().Element(c => c.PaddingVertical(5)).Text(item.Product?.Name ?? _localizationService.Get("Common/Unknown", settings.Language));
                                table.Cell().AlignRight().Element(c => c.PaddingVertical(5)).Text($"{item.OrderedQuantity}");
                                table.Cell().AlignRight().Element(c => c.PaddingVertical(5)).Text(FormatMoney(item.UnitCost));
                                // Line totals come from each item's TotalCost; they are not
                                // recomputed from quantity times unit cost.
                                table.Cell().AlignRight().Element(c => c.PaddingVertical(5)).Text(FormatMoney(item.TotalCost));
                            }
                        });

                        // The totals table is 6 cm wide, aligned to the end of the row. Its cells
                        // fill in label-value pairs across its two columns.
                        col.Item().PaddingVertical(0.5f, Unit.Centimetre).AlignRight().Width(6, Unit.Centimetre).Table(table =>
                        {
                            table.ColumnsDefinition(columns =>
                            {
                                columns.RelativeColumn();
                                columns.RelativeColumn();
                            });

                            table.Cell().Element(c => c.PaddingVertical(2)).AlignRight().Text($"{_localizationService.Get("Common/Subtotal", settings.Language)}:");
                            // The subtotal and grand total both print order.TotalCost; no other
                            // lines are added between them here.
                            table.Cell().Element(c => c.PaddingVertical(2)).AlignRight().Text(FormatMoney(order.TotalCost));

                            table.Cell().BorderTop(1).BorderColor(Colors.Grey.Darken2).PaddingVertical(5).AlignRight().Text($"{_localizationService.Get("Common/GrandTotal", settings.Language)}:").FontSize(13).Bold();
                            table.Cell().BorderTop(1).BorderColor(Colors.Grey.Darken2).PaddingVertical(5).AlignRight().Text(FormatMoney(order.TotalCost)).FontSize(13).Bold().FontColor(Colors.Blue.Medium);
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
        /// Builds the purchase order, renders it to bytes and prints it.
        /// </summary>
        public async Task PrintPurchaseOrderAsync(PurchaseOrder order)
        {
            var document = await CreatePurchaseOrderDocument(order);
            var file = await document.GeneratePdfAsync();
            await _printingService.PrintPdfAsync(file);
        }

        /// <summary>
        /// Writes the purchase order to filePath.
        /// </summary>
        public async Task ExportPurchaseOrderToPdfAsync(PurchaseOrder order, string filePath)
        {
            var document = await CreatePurchaseOrderDocument(order);
            await document.GeneratePdfAsync(filePath);
        }

        /// <summary>
        /// Lays out a stock list with one bordered row per product, in the order given. The header
        /// carries the title, the print time and a barcode box.
        /// </summary>
        private async Task<IDocument> CreateInventoryListDocument(System.Collections.Generic.List<JalneVik.Core.Entities.Product> products)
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
                                col.Item().Text(_localizationService.Get("ProfessionalServices/WarehouseList", settings.Language)).FontSize(20).SemiBold().FontColor(Colors.Blue.Medium);
                                col.Item().Text($"{_localizationService.Get("Common/Date", settings.Language)}: {DateTime.Now:yyyy-MM-dd HH:mm}").FontSize(11);
                                // The manager line prints company.Phone after the label.
                                col.Item().Text($"{_localizationService.Get("ProfessionalServices/WarehouseManager", settings.Language)}: {company.Phone}").FontSize(10);
                            });

                            // A fixed 100 × 100 point grey box holds the barcode.
                            row.ConstantItem(100).Height(100).Background(Colors.Grey.Lighten4).Column(c => {
                                // The barcode encodes DateTime.Now.Ticks as text, so two renders
                                // almost never print the same code. The two RGB colours set the
                                // bars and the background, and the last argument is passed to
                                // Code128Writer.Generate as given.
                                var code = Barcoder.Code128.Code128Writer.Generate(DateTime.Now.Ticks.ToString(), QuestPDF.Infrastructure.Color.FromRGB(13, 71, 161), QuestPDF.Infrastructure.Color.FromRGB(227, 242, 253), 12);
                                // FitArea scales the image to fit the padded box while keeping its
                                // proportions.
                                c.Item().Padding(5).Image(code).FitArea();
                            });
                        });
                    });

                    page.Content().PaddingVertical(0.5f, Unit.Centimetre).Column(col =>
                    {
                        col.Item().Border(1).BorderColor(Colors.Grey.Lighten1).Table(table =>
                        {
                            table.ColumnsDefinition(columns =>
                            {
                                // The weights add up to 9 (1.5 + 3 + 1.5 + 1.5 + 1.5), so the
                                // product column gets a third of the width and each of the others
                                // a sixth.
                                columns.RelativeColumn(1.5f); // Barcode/SKU
                                columns.RelativeColumn(3);    // Product
                                columns.RelativeColumn(1.5f); // Stock
                                columns.RelativeColumn(1.5f); // Cost
                                columns.RelativeColumn(1.5f); // Price
                            });

                            table.Header(header =>
                            {
                                header.Cell().Background(Colors.Blue.Lighten4).Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("ProfessionalServices/ItemCode", settings.Language)).SemiBold().FontColor(Colors.Blue.Darken4);
                                header.Cell().Background(Colors.Blue.Lighten4).Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("ProfessionalServices/WarehouseList", settings.Language)).SemiBold().FontColor(Colors.Blue.Darken4);
                                header.Cell().Background(Colors.Blue.Lighten4).BorderLeft(1).BorderColor(Colors.Grey.Lighten1).AlignRight().Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("ProfessionalServices/QuantityInStock", settings.Language)).SemiBold().FontColor(Colors.Blue.Darken4);
                                header.Cell().Background(Colors.Blue.Lighten4).BorderLeft(1).BorderColor(Colors.Grey.Lighten1).AlignRight().Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("Purchases/UnitCost", settings.Language)).SemiBold().FontColor(Colors.Blue.Darken4);
                                header.Cell().Background(Colors.Blue.Lighten4).BorderLeft(1).BorderColor(Colors.Grey.Lighten1).AlignRight().Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("Products/Price", settings.Language)).SemiBold().FontColor(Colors.Blue.Darken4);
                            });

                            foreach (var p in products)
                            {
                                // A null SKU prints as "-"; the name has no fallback.
                                table.Cell().Border(0.5f).BorderColor(Colors.Grey.Lighten3).Element(c => c.PaddingVertical(8)).Text(p.Sku ?? "-");
                                table.Cell().Border(0.5f).BorderColor(Colors.Grey.Lighten3).Element(c => c.PaddingVertical(8)).Text(p.Name);
                                // Stock quantity prints through its own ToString, with no number
                                // format.
                                table.Cell().Border(0.5f).BorderColor(Colors.Grey.Lighten3).AlignRight().Element(c => c.PaddingVertical(8)).Text(p.StockQuantity.ToString());
                                table.Cell().Border(0.5f).BorderColor(Colors.Grey.Lighten3).AlignRight().Element(c => c.PaddingVertical(8)).Text(FormatMoney(p.CostPrice));
                                table.Cell().Border(0.5f).BorderColor(Colors.Grey.Lighten3).AlignRight().Element(c => c.PaddingVertical(8)).Text(FormatMoney(p.SellingPrice));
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
        /// Builds the stock list and prints it.
        /// </summary>
        public async Task PrintInventoryListAsync(System.Collections.Generic.List<JalneVik.Core.Entities.Product> products)
        {
            var document = await CreateInventoryListDocument(products);
            var file = await document.GeneratePdfAsync();
            await _printingService.PrintPdfAsync(file);
        }

        /// <summary>
        /// Writes the stock list to filePath.
        /// </summary>
        public async Task ExportInventoryListToPdfAsync(System.Collections.Generic.List<JalneVik.Core.Entities.Product> products, string filePath)
        {
            var document = await CreateInventoryListDocument(products);
            await document.GeneratePdfAsync(filePath);
        }

        /// <summary>
        /// Lays out a valuation page with a summary band of three totals over all products, then a
        /// table with the per-product values those totals are built from.
        /// </summary>
        private async Task<IDocument> CreateInventoryValuationDocument(System.Collections.Generic.List<JalneVik.Core.Entities.Product> products)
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
                                col.Item().Text(_localizationService.Get("ProfessionalServices/AssetValuationReport", settings.Language)).FontSize(20).SemiBold().FontColor(Colors.Blue.Medium);
                                col.Item().Text($"{_localizationService.Get("Common/Date", settings.Language)}: {DateTime.Now:yyyy-MM-dd HH:mm}").FontSize(11);
                                // Prints the company tax number, or the literal "N/A" when it is
                                // null.
                                col.Item().Text(company.TaxNumber ?? "N/A").FontSize(10);
                            });

                            row.ConstantItem(100).Height(100).Background(Colors.Grey.Lighten4).Column(c => {
                                var code = Barcoder.Code128.Code128Writer.Generate(DateTime.Now.Ticks.ToString(), QuestPDF.Infrastructure.Color.FromRGB(13, 71, 161), QuestPDF.Infrastructure.Color.FromRGB(227, 242, 253), 12);
                                c.Item().Padding(5).Image(code).FitArea();
                            });
                        });
                    });

                    page.Content().PaddingVertical(0.5f, Unit.Centimetre).Column(col =>
                    {
                        col.Item().Background(Colors.Blue.Lighten5).Padding(15).Row(row => {
                            row.RelativeItem().Column(c => {
                                c.Item().Text(_localizationService.Get("ProfessionalServices/TotalCostValue", settings.Language)).FontSize(9).SemiBold().FontColor(Colors.Blue.Darken2);
                                // Total cost value is the sum of stock quantity times cost price.
                                // Example: 10 units at cost 3 add 30.
                                c.Item().Text(FormatMoney(products.Sum(p => p.StockQuantity * p.CostPrice))).FontSize(14).Bold().FontColor(Colors.Blue.Darken4);
                            });
                            row.RelativeItem().Column(c => {
                                c.Item().Text(_localizationService.Get("ProfessionalServices/PotentialRetailValue", settings.Language)).FontSize(9).SemiBold().FontColor(Colors.Blue.Darken2);
                                // Retail value is the sum of stock quantity times selling price.
                                // The same 10 units at price 5 add 50.
                                c.Item().Text(FormatMoney(products.Sum(p => p.StockQuantity * p.SellingPrice))).FontSize(14).Bold().FontColor(Colors.Blue.Darken4);
                            });
                            row.ConstantItem(120).AlignRight().Column(c => {
                                c.Item().Text(_localizationService.Get("ProfessionalServices/ExpectedProfit", settings.Language)).FontSize(9).SemiBold().FontColor(Colors.Blue.Medium);
                                // Expected profit is the sum of quantity times (price minus cost).
                                // For the example it adds 20, and it goes negative for any product
                                // priced below cost.
                                c.Item().Text(FormatMoney(products.Sum(p => p.StockQuantity * (p.SellingPrice - p.CostPrice)))).FontSize(16).Bold().FontColor(Colors.Green.Darken3);
                            });
                        });

                        col.Item().PaddingTop(0.5f, Unit.Centimetre).Table(table =>
                        {
                            table.ColumnsDefinition(columns =>
                            {
                                // The weights add up to 10, so the product column gets 30% of the
                                // width and the quantity column 10%.
                                columns.RelativeColumn(1.5f); // Barcode/SKU
                                columns.RelativeColumn(3);    // Product
                                columns.RelativeColumn();  // Qty
                                columns.RelativeColumn(1.5f);  // Cost
                                columns.RelativeColumn(1.5f);  // Goods Value
                                columns.RelativeColumn(1.5f);  // Retail Value
                            });

                            table.Header(header =>
                            {
                                header.Cell().Background(Colors.Blue.Medium).Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("ProfessionalServices/ItemCode", settings.Language)).SemiBold().FontColor(Colors.White);
                                header.Cell().Background(Colors.Blue.Medium).Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("ProfessionalServices/WarehouseList", settings.Language)).SemiBold().FontColor(Colors.White);
                                header.Cell().Background(Colors.Blue.Medium).BorderLeft(1).BorderColor(Colors.Grey.Lighten2).AlignRight().Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("History/Quantity", settings.Language)).SemiBold().FontColor(Colors.White);
                                header.Cell().Background(Colors.Blue.Medium).BorderLeft(1).BorderColor(Colors.Grey.Lighten2).AlignRight().Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("Purchases/UnitCost", settings.Language)).SemiBold().FontColor(Colors.White);
                                header.Cell().Background(Colors.Blue.Medium).BorderLeft(1).BorderColor(Colors.Grey.Lighten2).AlignRight().Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("ProfessionalServices/TotalCOGS", settings.Language)).SemiBold().FontColor(Colors.White);
                                header.Cell().Background(Colors.Blue.Medium).BorderLeft(1).BorderColor(Colors.Grey.Lighten2).AlignRight().Element(c => c.PaddingVertical(5)).Text(_localizationService.Get("ProfessionalServices/Revenue", settings.Language)).SemiBold().FontColor(Colors.White);
                            });

                            foreach (var p in products)
                            {
                                table.Cell().Border(0.5f).BorderColor(Colors.Grey.Lighten3).Element(c => c.PaddingVertical(8)).Text(p.Sku ?? "-");
                                table.Cell().Border(0.5f).BorderColor(Colors.Grey.Lighten3).Element(c => c.PaddingVertical(8)).Text(p.Name);
                                table.Cell().Border(0.5f).BorderColor(Colors.Grey.Lighten3).AlignRight().Element(c => c.PaddingVertical(8)).Text(p.StockQuantity.ToString());
                                table.Cell().Border(0.5f).BorderColor(Colors.Grey.Lighten3).AlignRight().Element(c => c.PaddingVertical(8)).Text(FormatMoney(p.CostPrice));
                                // These two cells use the same products as the summary band, so
                                // summing the columns gives the total cost value and the retail
                                // value above.
                                table.Cell().Border(0.5f).BorderColor(Colors.Grey.Lighten3).AlignRight().Element(c => c.PaddingVertical(8)).Text(FormatMoney(p.StockQuantity * p.CostPrice)).Bold();
                                table.Cell().Border(0.5f).BorderColor(Colors.Grey.Lighten3).AlignRight().Element(c => c.PaddingVertical(8)).Text(FormatMoney(p.StockQuantity * p.SellingPrice)).Bold();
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
        /// Builds the valuation report and prints it.
        /// </summary>
        public async Task PrintInventoryValuationAsync(System.Collections.Generic.List<JalneVik.Core.Entities.Product> products)
        {
            var document = await CreateInventoryValuationDocument(products);
            var file = await document.GeneratePdfAsync();
            await _printingService.PrintPdfAsync(file);
        }

        /// <summary>
        /// Writes the valuation report to filePath.
        /// </summary>
        public async Task ExportInventoryValuationToPdfAsync(System.Collections.Generic.List<JalneVik.Core.Entities.Product> products, string filePath)
        {
            var document = await CreateInventoryValuationDocument(products);
            await document.GeneratePdfAsync(filePath);
        }

        /// <summary>
        /// Lays out the low-stock report. There is no FormatMoney here because the report has no
        /// amounts. The list is printed as given; nothing here compares stock with MinStockLevel to
        /// choose which products appear.
        /// </summary>
        private async Task<IDocument> CreateLowStockReportDocument(System.Collections.Generic.List<JalneVik.Core.Entities.Product> products)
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
                                col.Item().Text(_localizationService.Get("ProfessionalServices/ProcurementAudit", settings.Language)).FontSize(20).SemiBold().FontColor(Colors.Red.Medium);
                                col.Item().Text($"{_localizationService.Get("Common/Date", settings.Language)}: {DateTime.Now:yyyy-MM-dd HH:mm}").FontSize(11);
                                // The header count is the number of products passed in.
                                col.Item().Text($"{_localizationService.Get("Reports/LowStock", settings.Language)}: {products.Count}").FontSize(10).Bold().FontColor(Colors.Red.Darken2);
                            });

                            row.ConstantItem(100).Height(100).Background(Colors.Red.Lighten5).Column(c => {
                                // The same clock-based barcode as the other stock documents, in a
                                // red colour pair to match the report.
                                var code = Barcoder.Code128.Code128Writer.Generate(DateTime.Now.Ticks.ToString(), QuestPDF.Infrastructure.Color.FromRGB(198, 40, 40), QuestPDF.Infrastructure.Color.FromRGB(255, 235, 238), 12);
                                c.Item().Padding(5).Image(code).FitArea();
                            });
                        });
                    });

                    page.Content().PaddingVertical(0.5f, Unit.Centimetre).Column(col =>
                    {
                        col.Item().Border(1).BorderColor(Colors.Red.Lighten3).Table(table =>
                        {
                            table.ColumnsDefinition(columns =>
                            {
                                // The weights add up to 10, so the product column gets 40% of the
                                // width and the two number columns 10% each.
                                columns.RelativeColumn(2);   // Barcode/SKU
                                columns.RelativeColumn(4);   // Product
                                columns.RelativeColumn();    // Stock
                                columns.RelativeColumn();    // Min
                                columns.RelativeColumn(2);   // Status
                            });

                            table.Header(header =>
                            {
                                header.Cell().Background(Colors.Red.Lighten4).BorderBottom(2).BorderColor(Colors.Red.Medium).Element(c => c.PaddingVertical(8)).Text(_localizationService.Get("ProfessionalServices/ItemCode", settings.Language)).SemiBold().FontColor(Colors.Red.Darken4);
                                header.Cell().Background(Colors.Red.Lighten4).BorderBottom(2).BorderColor(Colors.Red.Medium).Element(c => c.PaddingVertical(8)).Text(_localizationService.Get("ProfessionalServices/WarehouseList", settings.Language)).SemiBold().FontColor(Colors.Red.Darken4);
                                header.Cell().Background(Colors.Red.Lighten4).BorderBottom(2).BorderColor(Colors.Red.Medium).BorderLeft(1).BorderColor(Colors.Grey.Lighten1).Element(c => c.PaddingVertical(8)).AlignRight().Text(_localizationService.Get("ProfessionalServices/DeficitInventory", settings.Language)).SemiBold().FontColor(Colors.Red.Darken4);
                                header.Cell().Background(Colors.Red.Lighten4).BorderBottom(2).BorderColor(Colors.Red.Medium).BorderLeft(1).BorderColor(Colors.Grey.Lighten1).Element(c => c.PaddingVertical(8)).AlignRight().Text(_localizationService.Get("ProfessionalServices/WarningLevel", settings.Language)).SemiBold().FontColor(Colors.Red.Darken4);
                                header.Cell().Background(Colors.Red.Lighten4).BorderBottom(2).BorderColor(Colors.Red.Medium).BorderLeft(1).BorderColor(Colors.Grey.Lighten1).Element(c => c.PaddingVertical(8)).AlignCenter().Text(_localizationService.Get("ProfessionalServices/GapAnalysis", settings.Language)).SemiBold().FontColor(Colors.Red.Darken4);
                            });

                            foreach (var p in products)
                            {
                                table.Cell().Border(0.5f).BorderColor(Colors.Grey.Lighten3).Element(c => c.PaddingVertical(8)).Text(p.Sku ?? "-");
                                table.Cell().Border(0.5f).BorderColor(Colors.Grey.Lighten3).Element(c => c.PaddingVertical(8)).Text(p.Name);
                                // A stock of exactly 0 prints in red. Any other value, negative
                                // ones included, prints in orange.
                                table.Cell().Border(0.5f).BorderColor(Colors.Grey.Lighten3).AlignRight().Element(c => c.PaddingVertical(8)).Text(p.StockQuantity.ToString()).Bold().FontColor(p.StockQuantity == 0 ? Colors.Red.Medium : Colors.Orange.Darken2);
                                table.Cell().Border(0.5f).BorderColor(Colors.Grey.Lighten3).AlignRight().Element(c => c.PaddingVertical(8)).Text(p.MinStockLevel.ToString());
                                // The status label follows the same test: exactly 0 gives the
                                // out-of-stock text, anything else the low-stock text.
                                table.Cell().Border(0.5f).BorderColor(Colors.Grey.Lighten3).Element(c => c.PaddingVertical(8)).AlignCenter().Text(p.StockQuantity == 0 ? _localizationService.Get("ProfessionalServices/StatusOutOfStock", settings.Language) : _localizationService.Get("ProfessionalServices/StatusLow", settings.Language)).FontSize(8).Bold().FontColor(p.StockQuantity == 0 ? Colors.Red.Medium : Colors.Orange.Darken2);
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
        /// Builds the low-stock report and prints it.
        /// </summary>
        public async Task PrintLowStockReportAsync(System.Collections.Generic.List<JalneVik.Core.Entities.Product> products)
        {
            var document = await CreateLowStockReportDocument(products);
            var file = await document.GeneratePdfAsync();
            await _printingService.PrintPdfAsync(file);
        }

        /// <summary>
        /// Writes the low-stock report to filePath.
        /// </summary>
        public async Task ExportLowStockReportToPdfAsync(System.Collections.Generic.List<JalneVik.Core.Entities.Product> products, string filePath)
        {
            var document = await CreateLowStockReportDocument(products);
            await document.GeneratePdfAsync(filePath);
        }

        #endregion
    }
}
