/*
 * Renders PDF documents with QuestPDF: a shortcut report, a single sales invoice or receipt, and a
 * batch of invoices in one file. Each method builds the whole document in one Document.Create call
 * and writes it to outputPath through GeneratePdf, taking every label from _localizationService
 * for the given languageCode. The two invoice methods follow the same steps. The paperSize
 * "A5_2UP" switches to half-height pages with smaller fonts and fewer table columns, a logo path
 * is resolved from print preferences before drawing, and rendering errors are logged and rethrown.
 * The single-invoice layout takes seller details from the invoice, while the batch layout takes
 * them from the resolved settings block.
 */
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Models;
using JalneVik.Application.Interfaces;
using Barcoder.Qr;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace JalneVik.Desktop.Services
{
    public partial class A4DocumentService : IA4DocumentService
    {
        /// <summary>
        /// Writes a PDF that lists each action's description and key text. Function-key actions go
        /// in one section and every other action goes in a second section after it. One page
        /// template is declared, and QuestPDF repeats its header and footer on each page as the
        /// tables overflow. actions must not be null, because the Where calls below would throw
        /// ArgumentNullException. An empty list still produces a document with only the header and
        /// footer, because each empty section is skipped.
        /// </summary>
        public void GenerateReport(string outputPath, string title, List<ShortcutAction> actions, string languageCode = null)
        {
            // Document.Create runs the composition lambda, and the trailing GeneratePdf lays out
            // and writes the file. Unlike the invoice methods, this method does not catch layout
            // or write exceptions, so they reach the caller unlogged.
            Document.Create(container =>
            {
                container.Page(page =>
                {
                    page.Size(PageSizes.A4);
                    // The margin is 1 cm on all four sides. The default text style set next
                    // applies to any text that does not override it, such as the 12-point body
                    // cells.
                    page.Margin(1, Unit.Centimetre);
                    page.PageColor(Colors.White);
                    page.DefaultTextStyle(x => x.FontSize(12).FontFamily("Segoe UI"));

                    // Header
                    page.Header().Row(row =>
                    {
                        row.RelativeItem().Column(col =>
                        {
                            // The red, extra-bold localized report heading is printed above the
                            // caller's title.
                            col.Item().Text(_localizationService.Get("lbl_report_title", languageCode)).FontSize(22).ExtraBold().FontColor("#C62828");
                            col.Item().Text(title).FontSize(18).SemiBold();
                            // The stamp uses the machine's local clock at render time rather than
                            // any value from the actions, so two runs over the same data print
                            // different times.
                            col.Item().Text($"Generated: {DateTime.Now:yyyy-MM-dd HH:mm}").FontSize(10).FontColor("#666666");
                        });
                    });

                    // Content: Tables
                    page.Content().PaddingVertical(10).Column(col =>
                    {
                        // This local function closes over col, so each call appends its title and
                        // table to the content column in call order. The order of the calls below
                        // therefore fixes the order of the sections on the page.
                        void RenderSection(string sectionTitle, List<ShortcutAction> items)
                        {
                            // Skipping empty sections leaves no stray title or empty table header.
                            // A null list is treated the same as an empty one.
                            if (items == null || items.Count == 0) return;
                            
                            col.Item().PaddingTop(10).PaddingBottom(6).Text(sectionTitle).Bold().FontSize(13).FontColor(Colors.Blue.Medium);
                            
                            col.Item().Table(table =>
                            {
                                // The two relative columns share the width in a 3:1 ratio. On an
                                // A4 page with 1 cm margins the content is 19 cm wide, so the
                                // description gets 14.25 cm and the key 4.75 cm.
                                table.ColumnsDefinition(columns =>
                                {
                                    columns.RelativeColumn(3);
                                    columns.RelativeColumn(1);
                                });

                                // Header cells go into the table's header section, which QuestPDF
                                // repeats at the top of each page the table spans.
                                table.Header(header =>
                                {
                                    header.Cell().Element(HeaderCellStyle).Text(_localizationService.Get("lbl_action_description", languageCode));
                                    header.Cell().Element(HeaderCellStyle).AlignCenter().Text(_localizationService.Get("lbl_shortcut_key", languageCode));
                                });

                                // Cells fill the two columns left to right, so each action must
                                // add exactly two cells. Adding or removing a cell here would
                                // shift every later row.
                                foreach (var item in items)
                                {
                                    table.Cell().Element(BodyCellStyle).Text(item.Description);
                                    // The key text uses a monospaced font so that key combinations
                                    // line up in the centred column.
                                    table.Cell().Element(BodyCellStyle).AlignCenter().Text(item.KeyDisplay).FontFamily("Consolas");
                                }
                            });
                        }

                        // The two predicates are complements, so every action lands in exactly one
                        // section. Function keys print first because this call runs first.
                        RenderSection(_localizationService.Get("lbl_function_keys", languageCode), actions.Where(a => a.IsFunctionKey).ToList());
                        RenderSection(_localizationService.Get("lbl_function_keys_ctrl", languageCode), actions.Where(a => !a.IsFunctionKey).ToList());
                    });

                    // Footer
                    page.Footer().AlignCenter().Text(text =>
                    {
                        // The footer is four consecutive spans on one line: the footer label, the
                        // current page number, the page-of label and the total page count. Page 2
                        // of 3, for example, prints the footer label, 2, the page-of label and 3.
                        // Any spacing between them comes only from the labels themselves.
                        text.Span(_localizationService.Get("report_footer", languageCode));
                        text.CurrentPageNumber();
                        text.Span(_localizationService.Get("report_page_of", languageCode));
                        text.TotalPages();
                    });
                });
            })
            .GeneratePdf(outputPath);
        }

        /// <summary>
        /// Renders one invoice, or a receipt when isReceipt is true, to outputPath. The logo path
        /// and business name are resolved once before layout. A single page template then lays out
        /// a header (logo, business block and QR code), a content column (title, seller and
        /// customer boxes, line table, amount in words and notes) and a paged footer. A null
        /// invoice is logged, and the method returns without writing a file or throwing. Failures
        /// during rendering are logged and rethrown.
        /// </summary>
        public void GenerateSalesInvoice(string outputPath, Invoice invoice, bool isReceipt = false, string paperSize = "A4", string? documentTitle = null, string settingsBlock = "Default", string languageCode = null)
        {
            // Only the exact string "A5_2UP" selects the compact layout. Any other value,
            // including "A5" or a different casing, falls back to full A4.
            bool isHalf = paperSize == "A5_2UP";
            // This line is logged before the null check, so the invoice number is read with ?. to
            // get past a null invoice.
            Log.Information("Desktop A4DocumentService.GenerateSalesInvoice START: Output={Output}, Invoice={Invoice}, PaperSize={PaperSize}",
                outputPath, invoice?.InvoiceNumber, paperSize);

            if (invoice == null)
            {
                Log.Error("Desktop A4DocumentService.GenerateSalesInvoice ERROR: Invoice is null");
                return;
            }

            // Logo precedence: a non-empty preference override wins. Otherwise, for "Block 2", the
            // invoice's own logo path is used if it is non-empty. Otherwise the logo configured
            // for sales invoices in the resolved settings block is used.
            string? logoPath = _printPreferences.LogoPathOverride;
            if (string.IsNullOrEmpty(logoPath))
            {
                // A failure while resolving costs only the logo: the warning is logged, logoPath
                // keeps its empty value, and the header is drawn without an image.
                try {
                    if (settingsBlock == "Block 2" && !string.IsNullOrEmpty(invoice.LogoPath))
                        logoPath = invoice.LogoPath;
                    else
                        logoPath = PrintPreferencesResolver.ResolveForDocumentType(_settings.Printing, _settings.Printing2, settingsBlock, DocumentKind.SalesInvoice).LogoPathOverride;
                } catch (Exception ex) {
                    Log.Warning(ex, _localizationService.Get("log_failed_resolve_logo", languageCode));
                }
            }

            // A non-blank documentTitle wins. Otherwise isReceipt picks either the receipt title
            // label or the sale title label.
            string title = !string.IsNullOrWhiteSpace(documentTitle) ? documentTitle! : (isReceipt ? _localizationService.Get("lbl_receipt_title", languageCode) : _localizationService.Get("doc_title_vente", languageCode));
            Log.Information("Using Document Title: {Title} ({Mode}) for language {Language}", title, paperSize, languageCode);

            // The key is built from the block name exactly as given. "Default" gives
            // "sets_business_Default" and "Block 2" gives "sets_business_Block 2" with its space,
            // so the localization resources need a key for each block name that callers pass.
            string businessName = _localizationService.Get($"sets_business_{settingsBlock}", languageCode);

            // The try covers layout and writing. Logging and then rethrowing lets the caller learn
            // that generation failed.
            try
            {
                Document.Create(container =>
                {
                    container.Page(page =>
                    {
                        // Half mode keeps the A4 width and halves its height, giving a page 21 cm
                        // wide and 14.85 cm tall. The margin and default font shrink with it.
                        page.Size(isHalf ? new PageSize(PageSizes.A4.Width, PageSizes.A4.Height / 2) : PageSizes.A4);
                        page.Margin(isHalf ? 0.6f : 1, Unit.Centimetre);
                        page.PageColor(Colors.White);
                        // This is the default style for the whole page: Arial in black at 9 or 11
                        // points. Individual texts below override only the size or weight.
                        page.DefaultTextStyle(x => x.FontSize(isHalf ? 9 : 11).FontFamily("Arial").FontColor(Colors.Black));

                        // The header and content containers pass through ApplyDirection with
                        // languageCode before their rows and columns are added. Whatever that call
                        // configures therefore wraps everything drawn inside them.
                        ApplyDirection(page.Header(), languageCode).Row(row =>
                        {
                            // The logo is drawn only when a path was resolved and the file exists
                            // at render time. A missing file is skipped without failing the
                            // document.
                            if (!string.IsNullOrEmpty(logoPath) && File.Exists(logoPath))
                            {
                                // An AutoItem with a fixed width keeps the logo at 1.6 cm or 2.5
                                // cm, and the relative business column takes the rest of the row.
                                ApplyItemDirection(row.AutoItem(), languageCode).Width(isHalf ? 1.6f : 2.5f, Unit.Centimetre).Image(logoPath);
                            }

                            row.RelativeItem().Column(col =>
                            {
                                // This prints the business name resolved before layout. The seller
                                // box below repeats the same value.
                                col.Item().Text(businessName).FontSize(isHalf ? 17 : 24).ExtraBold();
                                // "Block 2" reads its own address key, and every other block name
                                // shares the default address key.
                                string addressKey = settingsBlock == "Block 2" ? "sets_add2_address" : "sets_add_address";
                                col.Item().Text(_localizationService.Get(addressKey, languageCode)).FontSize(isHalf ? 12 : 16).Bold();
                                col.Item().PaddingTop(5).Column(c =>
                                {
                                    // The label and value are concatenated directly, so any
                                    // separator such as a colon or space must be part of the
                                    // localized label. The same holds for every label-plus-value
                                    // line below.
                                    c.Item().Text(_localizationService.Get("lbl_invoice_number", languageCode) + invoice.InvoiceNumber).FontSize(isHalf ? 10 : 12);
                                    c.Item().Row(dateRow =>
                                    {
                                        dateRow.RelativeItem().Text(text =>
                                        {
                                            text.Span(_localizationService.Get("lbl_date", languageCode)).FontSize(isHalf ? 9 : 11);
                                            // The day part is bold and is followed by a space and
                                            // the time. Both parts are formatted by PrintedDate
                                            // from the same invoice date.
                                            text.Span(PrintedDate.Day(invoice.Date)).FontSize(isHalf ? 9 : 11).Bold();
                                            text.Span(" " + PrintedDate.Time(invoice.Date)).FontSize(isHalf ? 9 : 11);
                                        });
                                    });
                                    // Only PaymentType.Cash prints the cash label. Every other
                                    // payment type prints the credit label.
                                    c.Item().Text(_localizationService.Get("lbl_payment_method", languageCode) + (invoice.PaymentType == PaymentType.Cash ? _localizationService.Get("lbl_payment_cash", languageCode) : _localizationService.Get("lbl_payment_credit", languageCode))).FontSize(isHalf ? 9 : 11);
                                });
                            });

                            // The QR column sits at the right of the header, and its width equals
                            // the code's height (1.6 cm or 2 cm), so the square code fills it.
                            ApplyDirection(row.AutoItem(), languageCode, true).Width(isHalf ? 1.6f : 2f, Unit.Centimetre).Column(barcodeCol =>
                            {
                                try
                                {
                                    // The QR payload is just the invoice number, encoded with
                                    // medium error correction and automatic character encoding.
                                    var qrCode = QrEncoder.Encode(invoice.InvoiceNumber, ErrorCorrectionLevel.M, Encoding.Auto);
                                    barcodeCol.Item().Height(isHalf ? 1.6f : 2f, Unit.Centimetre).Barcode(qrCode);
                                }
                                catch (Exception ex)
                                {
                                    // Any encoding or drawing failure is logged and leaves this
                                    // column empty, so a bad payload does not abort the whole PDF.
                                    Log.Warning(ex, "Failed to render invoice QR code");
                                }
                            });
                        });

                        ApplyDirection(page.Content().PaddingVertical(isHalf ? 0.3f : 1, Unit.Centimetre), languageCode).Column(col =>
                        {
                            var currentTitle = invoice.Title;
                            // A stored title equal to the localized "ast_invoice_titles" text is
                            // treated as a placeholder and replaced with the receipt or sale
                            // title. Any other stored title prints unchanged.
                            if (currentTitle == _localizationService.Get("ast_invoice_titles", languageCode)) {
                                if (isReceipt) currentTitle = _localizationService.Get("lbl_receipt_title", languageCode);
                                else currentTitle = _localizationService.Get("doc_title_vente", languageCode);
                            }
                            col.Item().Text(currentTitle).FontSize(isHalf ? 12 : 16).Bold();

                            // The bottom border under the parties row separates it from the line
                            // table, and the 10-point padding keeps that border clear of the two
                            // boxes.
                            col.Item().PaddingTop(isHalf ? 4 : 10).BorderBottom(1).PaddingBottom(10).Row(partiesRow =>
                            {
                                // The seller box is headed by businessName from the settings
                                // block, and the lines under it come from the invoice's own Seller
                                // fields.
                                partiesRow.RelativeItem().Border(1).BorderColor(Colors.Grey.Lighten2).Background(Colors.Grey.Lighten5).Padding(isHalf ? 5 : 8).Column(cust =>
                                {
                                    cust.Item().Text(_localizationService.Get("lbl_bill_from", languageCode)).FontSize(isHalf ? 9 : 11).Bold().FontColor(Colors.Blue.Medium);
                                    cust.Item().Text(businessName).FontSize(isHalf ? 10 : 12).Bold();
                                    
                                    // Each seller line prints only when its field is non-empty, so
                                    // an absent field leaves no bare label behind.
                                    if (!string.IsNullOrEmpty(invoice.SellerAddress))
                                        cust.Item().Text(_localizationService.Get("lbl_address", languageCode) + invoice.SellerAddress).FontSize(isHalf ? 8 : 10);
                                    // Phone numbers go through PrintedPhone.Of for display, both
                                    // here and in the customer box.
                                    if (!string.IsNullOrEmpty(invoice.SellerPhone))
                                        cust.Item().Text(_localizationService.Get("lbl_phone", languageCode) + PrintedPhone.Of(invoice.SellerPhone)).FontSize(isHalf ? 8 : 10);

                                    // References are collected in the fixed order RC, NIF, NIS,
                                    // ART, and only non-empty ones are kept. The separator line
                                    // below appears only when at least one exists.
                                    var sellerRefs = new List<string>();
                                    if (!string.IsNullOrEmpty(invoice.SellerRc)) sellerRefs.Add(_localizationService.Get("lbl_rc", languageCode) + invoice.SellerRc);
                                    if (!string.IsNullOrEmpty(invoice.SellerNif)) sellerRefs.Add(_localizationService.Get("lbl_nif", languageCode) + invoice.SellerNif);
                                    if (!string.IsNullOrEmpty(invoice.SellerNis)) sellerRefs.Add(_localizationService.Get("lbl_nis", languageCode) + invoice.SellerNis);
                                    if (!string.IsNullOrEmpty(invoice.SellerArt)) sellerRefs.Add(_localizationService.Get("lbl_art", languageCode) + invoice.SellerArt);
                                    
                                    // Half pages join the references on one line, so two entries
                                    // print as "first | second". Full pages print one reference
                                    // per line at 9 points.
                                    if (sellerRefs.Any()) {
                                        cust.Item().PaddingTop(4).LineHorizontal(0.5f).LineColor(Colors.Grey.Lighten3);
                                        if (isHalf) {
                                            cust.Item().Text(string.Join(" | ", sellerRefs)).FontSize(8).FontColor(Colors.Black);
                                        } else {
                                            foreach (var ref_ in sellerRefs) cust.Item().Text(ref_).FontSize(isHalf ? 8 : 9).FontColor(Colors.Black);
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(invoice.SellerActivity))
                                        cust.Item().Text(_localizationService.Get("lbl_activity", languageCode) + invoice.SellerActivity).FontSize(isHalf ? 8 : 9).FontColor(Colors.Black);
                                });

                                // A fixed 15-point gap separates the two boxes, which share the
                                // rest of the row equally as relative items.
                                partiesRow.ConstantItem(15);

                                partiesRow.RelativeItem().Border(1).BorderColor(Colors.Grey.Lighten2).Background(Colors.Grey.Lighten5).Padding(isHalf ? 5 : 8).Column(cust =>
                                {
                                    cust.Item().Text(_localizationService.Get("lbl_bill_to", languageCode)).FontSize(isHalf ? 9 : 11).Bold().FontColor(Colors.Blue.Medium);
                                    // Without a customer, the box shows the unknown and
                                    // not-provided labels instead of details, so the layout keeps
                                    // both boxes.
                                    if (invoice.Customer != null)
                                    {
                                        cust.Item().Text(invoice.Customer.Name).FontSize(isHalf ? 10 : 12).Bold();
                                        if (!string.IsNullOrEmpty(invoice.Customer.Address)) cust.Item().Text(_localizationService.Get("lbl_address", languageCode) + invoice.Customer.Address).FontSize(isHalf ? 8 : 10);
                                        if (!string.IsNullOrEmpty(invoice.Customer.Phone)) cust.Item().Text(_localizationService.Get("lbl_phone", languageCode) + PrintedPhone.Of(invoice.Customer.Phone)).FontSize(isHalf ? 8 : 10);
                                        
                                        // The customer's fields follow the same reference order
                                        // and the same one-line or per-line layout as the seller
                                        // box.
                                        var refs = new List<string>();
                                        if (!string.IsNullOrEmpty(invoice.Customer.Rc)) refs.Add(_localizationService.Get("lbl_rc", languageCode) + invoice.Customer.Rc);
                                        if (!string.IsNullOrEmpty(invoice.Customer.Nif)) refs.Add(_localizationService.Get("lbl_nif", languageCode) + invoice.Customer.Nif);
                                        if (!string.IsNullOrEmpty(invoice.Customer.Nis)) refs.Add(_localizationService.Get("lbl_nis", languageCode) + invoice.Customer.Nis);
                                        if (!string.IsNullOrEmpty(invoice.Customer.Art)) refs.Add(_localizationService.Get("lbl_art", languageCode) + invoice.Customer.Art);
                                        
                                        if (refs.Any()) {
                                            cust.Item().PaddingTop(4).LineHorizontal(0.5f).LineColor(Colors.Grey.Lighten3);
                                            if (isHalf) {
                                                cust.Item().Text(string.Join(" | ", refs)).FontSize(8).FontColor(Colors.Black);
                                            } else {
                                                foreach (var ref_ in refs) cust.Item().Text(ref_).FontSize(isHalf ? 8 : 9).FontColor(Colors.Black);
                                            }
                                        }
                                        if (!string.IsNullOrEmpty(invoice.Customer.Activity))
                                            cust.Item().Text(_localizationService.Get("lbl_activity", languageCode) + invoice.Customer.Activity).FontSize(isHalf ? 8 : 9).FontColor(Colors.Black);
                                    }
                                    else
                                    {
                                        cust.Item().Text(_localizationService.Get("lbl_customer_unknown", languageCode)).FontSize(isHalf ? 10 : 12).Bold();
                                        cust.Item().Text(_localizationService.Get("lbl_customer_not_provided", languageCode)).FontSize(isHalf ? 8 : 10).Italic().FontColor(Colors.Grey.Medium);
                                    }
                                });
                            });

                            col.Item().PaddingTop(isHalf ? 4 : 10).Table(table =>
                            {
                                // The column count depends on the mode and must match the header
                                // and body cells below, because QuestPDF places cells row by row.
                                // Half pages drop both discount columns and get 5 columns, full
                                // pages get 7, and a receipt adds one more. On a full non-receipt
                                // page the relative widths sum to 11, so the designation column
                                // gets 3/11 of the table width.
                                table.ColumnsDefinition(columns =>
                                {
                                    columns.RelativeColumn(3); // Designation
                                    columns.RelativeColumn(1); // Quantity
                                    columns.RelativeColumn(1.5f); // Unit Price
                                    if (!isHalf) {
                                        columns.RelativeColumn(1); // Discount %
                                        columns.RelativeColumn(1.5f); // Discount value
                                    }
                                    columns.RelativeColumn(1); // TVA%
                                    columns.RelativeColumn(2); // Total HT
                                    // At half a unit, the receipt column is narrower than any
                                    // other column.
                                    if (isReceipt) columns.RelativeColumn(0.5f); // Remove button
                                });

                                table.Header(header =>
                                {
                                    // Every header cell uses the same grey background, padding and
                                    // bottom rule. Only the alignment differs: left for the
                                    // designation and right for the numeric columns.
                                    header.Cell().Element(c => c.Background(Colors.Grey.Lighten3).Padding(isHalf ? 4 : 8).BorderBottom(1)).Text(_localizationService.Get("report_col_description_item", languageCode)).Bold().FontSize(isHalf ? 9 : 11);
                                    // Colons are stripped from the quantity label, so a label that
                                    // ends in a colon for inline use still reads as a column
                                    // heading.
                                    header.Cell().Element(c => c.Background(Colors.Grey.Lighten3).Padding(isHalf ? 4 : 8).BorderBottom(1).AlignRight()).Text(_localizationService.Get("th_qty", languageCode).Replace(":", "")).Bold().FontSize(isHalf ? 9 : 11);
                                    header.Cell().Element(c => c.Background(Colors.Grey.Lighten3).Padding(isHalf ? 4 : 8).BorderBottom(1).AlignRight()).Text(_localizationService.Get("report_col_unit_price", languageCode)).Bold().FontSize(isHalf ? 9 : 11);
                                    // This condition mirrors the column definition. Changing one
                                    // without the other would misalign every column after the unit
                                    // price.
                                    if (!isHalf) {
                                        header.Cell().Element(c => c.Background(Colors.Grey.Lighten3).Padding(isHalf ? 4 : 8).BorderBottom(1).AlignRight()).Text(_localizationService.Get("report_col_discount", languageCode)).Bold().FontSize(11);
                                        header.Cell().Element(c => c.Background(Colors.Grey.Lighten3).Padding(isHalf ? 4 : 8).BorderBottom(1).AlignRight()).Text(_localizationService.Get("report_col_discount_val", languageCode)).Bold().FontSize(11);
                                    }
                                    header.Cell().Element(c => c.Background(Colors.Grey.Lighten3).Padding(isHalf ? 4 : 8).BorderBottom(1).AlignRight()).Text(_localizationService.Get("report_col_tva_percent", languageCode)).Bold().FontSize(isHalf ? 9 : 11);
                                    header.Cell().Element(c => c.Background(Colors.Grey.Lighten3).Padding(isHalf ? 4 : 8).BorderBottom(1).AlignRight()).Text(_localizationService.Get("report_col_total_ht", languageCode)).Bold().FontSize(isHalf ? 9 : 11);
                                    
                                    // This header cell matches the extra narrow column that the
                                    // column definition adds for receipts.
                                    if (isReceipt) {
                                        header.Cell().Element(c => c.Background(Colors.Grey.Lighten3).Padding(isHalf ? 4 : 8).BorderBottom(1).AlignCenter()).Text(_localizationService.Get("th_action", languageCode)).Bold().FontSize(isHalf ? 9 : 11);
                                    }
                                });

                                // Each invoice line produces one body row, with cells added in the
                                // same order and under the same conditions as the header.
                                foreach (var line in invoice.Lines)
                                {
                                    // The article code is appended in parentheses only when it is
                                    // present, so designation "Bolt" with code "B12" becomes "Bolt
                                    // (B12)". A line without an article uses the fallback label
                                    // and gets no code.
                                    string codeSuffix = !string.IsNullOrEmpty(line.Article?.Code) ? $" ({line.Article.Code})" : "";
                                    
                                    // The whole designation string, code included, goes through
                                    // ServiceSystemText.Translate before it is printed.
                                    table.Cell().Padding(isHalf ? 4 : 6).BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).Text(ServiceSystemText.Translate((line.Article?.Designation ?? _localizationService.Get("report_item_fallback", languageCode)) + codeSuffix, _localizationService, languageCode)).FontSize(isHalf ? 9 : 10);
                                    // Numbers use fixed-point formats under the current culture:
                                    // two decimals for quantity, price, discount amount and total,
                                    // one for the discount percent and none for the VAT rate. For
                                    // example, quantity 2.5 prints "2.50" and VAT rate 19 prints
                                    // "19".
                                    table.Cell().Padding(isHalf ? 4 : 6).BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).AlignRight().Text($"{line.Quantity:F2}").FontSize(isHalf ? 9 : 10);
                                    table.Cell().Padding(isHalf ? 4 : 6).BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).AlignRight().Text($"{line.UnitPriceHT:F2}").FontSize(isHalf ? 9 : 10);
                                    if (!isHalf) {
                                        table.Cell().Padding(isHalf ? 4 : 6).BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).AlignRight().Text($"{line.DiscountPercent:F1}").FontSize(10);
                                        table.Cell().Padding(isHalf ? 4 : 6).BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).AlignRight().Text($"{line.DiscountAmount:F2}").FontSize(10);
                                    }
                                    table.Cell().Padding(isHalf ? 4 : 6).BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).AlignRight().Text($"{line.VATRate:F0}").FontSize(isHalf ? 9 : 10);
                                    table.Cell().Padding(isHalf ? 4 : 6).BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).AlignRight().Text($"{line.GrossTotalHT:F2}").FontSize(isHalf ? 9 : 10);
                                    
                                    if (isReceipt) {
                                        // On receipts, every line gets a red ✕ glyph in the extra
                                        // column.
                                        table.Cell().Padding(4).BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).AlignCenter().Text("✕").FontSize(10).FontColor(Colors.Red.Medium);
                                    }
                                }
                            });

                            // NumberToWordsConverter spells out the invoice total. A null
                            // languageCode falls back to the service's current language here,
                            // while the label lookups receive the null unchanged.
                            col.Item().PaddingTop(isHalf ? 3 : 15).Text(_localizationService.Get("report_stopped_amount", languageCode) + JalneVik.Desktop.Utilities.NumberToWordsConverter.Convert(invoice.Total, languageCode ?? _localizationService.CurrentLanguage)).Bold().Italic().FontSize(isHalf ? 8 : 10);
                            
                            // Notes print only when they contain non-whitespace text, and they are
                            // translated the same way as the designations.
                            if (!string.IsNullOrWhiteSpace(invoice.Notes))
                            {
                                col.Item().PaddingTop(isHalf ? 3 : 20).Text(_localizationService.Get("lbl_notes_print", languageCode) + ServiceSystemText.Translate(invoice.Notes, _localizationService, languageCode)).FontSize(isHalf ? 8 : 10);
                            }
                        });

                        // This is the same four-span page counter as the report, in 8-point grey
                        // set by the text block's default style.
                        page.Footer().AlignCenter().Text(text =>
                        {
                            text.DefaultTextStyle(x => x.FontSize(8).FontColor(Colors.Grey.Medium));
                            text.Span(_localizationService.Get("report_footer", languageCode));
                            text.CurrentPageNumber();
                            text.Span(_localizationService.Get("report_page_of", languageCode));
                            text.TotalPages();
                        });
                    });
                })
                .GeneratePdf(outputPath);

                // This line is logged only after GeneratePdf returns, so a success entry means the
                // write completed.
                Log.Information("Desktop A4DocumentService.GenerateSalesInvoice SUCCESS: Output={Output}", outputPath);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Desktop A4DocumentService.GenerateSalesInvoice FAILED: Output={Output}, Invoice={Invoice}",
                    outputPath, invoice?.InvoiceNumber);
                // A bare throw keeps the original stack trace for the caller after logging.
                throw;
            }
        }

        /// <summary>
        /// Writes every non-null invoice into one PDF, each starting on its own page, sharing one
        /// logo and the seller details resolved from settingsBlock. Unlike GenerateSalesInvoice,
        /// seller fields come from PrintPreferencesResolver rather than the invoice, and the code
        /// drawn by GenerateBarcode moves from the header into the content. The table also never
        /// has a receipt column, and no footer is drawn. isReceipt only affects placeholder titles.
        /// In the parameter list, settingsBlock comes before documentTitle, the reverse of the
        /// single-invoice method.
        /// </summary>
        public void GenerateSalesInvoices(string outputPath, IEnumerable<Invoice> invoices, bool isReceipt = false, string paperSize = "A4", string settingsBlock = "Default", string? documentTitle = null, string? languageCode = null)
        {
            // Null entries are dropped and a null sequence becomes an empty list, so the count
            // logged next is the number of invoices that will be rendered.
            var list = invoices?.Where(i => i != null).ToList() ?? new List<Invoice>();

            Log.Information("Desktop A4DocumentService.GenerateSalesInvoices START: Output={Output}, Count={Count}, PaperSize={PaperSize}",
                outputPath, list.Count, paperSize);

            // With nothing to render, the method warns and returns without creating a file.
            if (list.Count == 0)
            {
                Log.Warning("Desktop A4DocumentService.GenerateSalesInvoices ABORT: no invoices provided");
                return;
            }

            // This is the same "A5_2UP" test as the single invoice, applied to every page of the
            // batch.
            bool isHalf = paperSize == "A5_2UP";
            // The logo follows the same precedence as the single invoice, except that the "Block
            // 2" case reads only the first invoice's logo, which is then used for every invoice in
            // the batch.
            string? logoPath = _printPreferences.LogoPathOverride;
            if (string.IsNullOrEmpty(logoPath))
            {
                try {
                    if (settingsBlock == "Block 2" && list.Count > 0 && !string.IsNullOrEmpty(list[0].LogoPath))
                        logoPath = list[0].LogoPath;
                    else
                        logoPath = PrintPreferencesResolver.ResolveForDocumentType(_settings.Printing, _settings.Printing2, settingsBlock, DocumentKind.SalesInvoice).LogoPathOverride;
                } catch (Exception ex) {
                    Log.Warning(ex, _localizationService.Get("log_failed_resolve_logo_batch", languageCode));
                }
            }

            string title = !string.IsNullOrWhiteSpace(documentTitle) ? documentTitle! : (isReceipt ? _localizationService.Get("lbl_receipt_title", languageCode) : _localizationService.Get("doc_title_vente", languageCode));

            try
            {
                Document.Create(container =>
                {
                    // Each container.Page call declares a separate page set, so every invoice
                    // starts on a fresh page and runs onto further pages only if its content
                    // overflows.
                    foreach (var invoice in list)
                    {
                        container.Page(page =>
                        {
                            // Page size, margin and default font match the single-invoice layout
                            // for the same paperSize.
                            page.Size(isHalf ? new PageSize(PageSizes.A4.Width, PageSizes.A4.Height / 2) : PageSizes.A4);
                            page.Margin(isHalf ? 0.6f : 1, Unit.Centimetre);
                            page.PageColor(Colors.White);
                            page.DefaultTextStyle(x => x.FontSize(isHalf ? 9 : 11).FontFamily("Arial").FontColor(Colors.Black));

                            // This is resolved inside the page lambda, once per invoice, from the
                            // same settings and block, so every invoice in the batch shows the
                            // same seller details.
                            var bizInfo = PrintPreferencesResolver.ResolveForDocumentType(_settings.Printing, _settings.Printing2, settingsBlock, DocumentKind.SalesInvoice);
                            
                            // This header does not pass through ApplyDirection and holds no QR
                            // code, so the only image is the shared logo.
                            page.Header().Row(row =>
                            {
                                if (!string.IsNullOrEmpty(logoPath) && File.Exists(logoPath))
                                {
                                    row.AutoItem().Width(isHalf ? 1.6f : 2.5f, Unit.Centimetre).Image(logoPath);
                                }

                                row.RelativeItem().Column(col =>
                                {
                                    // This uses the same block-specific business-name key as
                                    // GenerateSalesInvoice, looked up once per invoice page.
                                    col.Item().Text(_localizationService.Get($"sets_business_{settingsBlock}", languageCode)).FontSize(isHalf ? 17 : 24).ExtraBold();
                                    string addressKey = settingsBlock == "Block 2" ? "sets_add2_address" : "sets_add_address";
                                    col.Item().Text(_localizationService.Get(addressKey, languageCode)).FontSize(isHalf ? 12 : 16).Bold();
                                    col.Item().PaddingTop(5).Column(c => { /* Phone is now at the bottom */ });
                                });
                            });

                            page.Content().PaddingVertical(isHalf ? 0.3f : 1, Unit.Centimetre).Column(col =>
                            {
                                // In this layout the invoice number and date sit at the top of the
                                // content column rather than in the header.
                                col.Item().Text(_localizationService.Get("lbl_invoice_number", languageCode) + invoice.InvoiceNumber).FontSize(isHalf ? 10 : 12);
                                col.Item().Row(row =>
                                {
                                    // Cash invoices print PrintedDate.Both, and any other payment
                                    // type prints PrintedDate.DayMonthYear. The batch layout
                                    // prints no payment-method line.
                                    row.RelativeItem().Text(_localizationService.Get("lbl_date", languageCode) + (invoice.PaymentType == PaymentType.Cash ? PrintedDate.Both(invoice.Date) : PrintedDate.DayMonthYear(invoice.Date))).FontSize(isHalf ? 9 : 11);
                                });

                                // The same placeholder-title replacement applies as in the single
                                // invoice.
                                var currentTitle = invoice.Title;
                                if (currentTitle == _localizationService.Get("ast_invoice_titles", languageCode)) {
                                    if (isReceipt) currentTitle = _localizationService.Get("lbl_receipt_title", languageCode);
                                    else currentTitle = _localizationService.Get("doc_title_vente", languageCode);
                                }
                                col.Item().Text(currentTitle).FontSize(isHalf ? 12 : 16).Bold();

                                // Barcode section
                                GenerateBarcode(col, invoice.InvoiceNumber, isHalf);

                                col.Item().PaddingTop(isHalf ? 4 : 10).BorderBottom(1).PaddingBottom(10).Row(partiesRow =>
                                {
                                    // MinWidth of 1.6 cm or 2 cm keeps each party box from
                                    // shrinking below that width, and the two boxes still share
                                    // the row equally.
                                    partiesRow.RelativeItem().MinWidth(isHalf ? 1.6f : 2f, Unit.Centimetre).Column(cust =>
                                    {
                                        cust.Item().Text(_localizationService.Get("lbl_bill_from", languageCode)).FontSize(isHalf ? 9 : 11).Bold().FontColor(Colors.Blue.Medium);
                                        // Hiding phone number here, keeping only the name (which is set to the trade name)
                                        cust.Item().Text(bizInfo.TradeName).FontSize(isHalf ? 10 : 12).Bold();
                                        
                                        // Bullet point style for business details
                                        cust.Item().Column(col => {
                                            // The address prints as a bullet row, with an 8-point
                                            // column for the bullet and the rest of the width for
                                            // the label and address.
                                            if (!string.IsNullOrEmpty(bizInfo.Address))
                                                col.Item().Column(c => {
                                                    c.Spacing(0);
                                                    c.Item().Row(r => { r.ConstantItem(8).Text("•"); r.RelativeItem().Text(_localizationService.Get("lbl_address", languageCode) + bizInfo.Address); });
                                                });
                                        });

                                        // SellerName is the only seller value this layout takes
                                        // from the invoice, printed under the represented-by
                                        // label.
                                        if (!string.IsNullOrEmpty(invoice.SellerName))
                                            cust.Item().Text(_localizationService.Get("lbl_represented_by", languageCode) + invoice.SellerName).FontSize(isHalf ? 8 : 9).Bold();

                                        // Seller references come from the resolved settings, in
                                        // the same RC, NIF, NIS, ART order and with the same
                                        // one-line or per-line layout as the customer box.
                                        var sellerRefs = new List<string>();
                                        if (!string.IsNullOrEmpty(bizInfo.Rc)) sellerRefs.Add(_localizationService.Get("lbl_rc", languageCode) + bizInfo.Rc);
                                        if (!string.IsNullOrEmpty(bizInfo.Nif)) sellerRefs.Add(_localizationService.Get("lbl_nif", languageCode) + bizInfo.Nif);
                                        if (!string.IsNullOrEmpty(bizInfo.Nis)) sellerRefs.Add(_localizationService.Get("lbl_nis", languageCode) + bizInfo.Nis);
                                        if (!string.IsNullOrEmpty(bizInfo.Art)) sellerRefs.Add(_localizationService.Get("lbl_art", languageCode) + bizInfo.Art);
                                        
                                        if (sellerRefs.Any()) {
                                            cust.Item().PaddingTop(4).LineHorizontal(0.5f).LineColor(Colors.Grey.Lighten3);
                                            if (isHalf) {
                                                cust.Item().Text(string.Join(" | ", sellerRefs)).FontSize(8).FontColor(Colors.Black);
                                            } else {
                                                foreach (var ref_ in sellerRefs) cust.Item().Text(ref_).FontSize(9).FontColor(Colors.Black);
                                            }
                                        }
                                        if (!string.IsNullOrEmpty(bizInfo.Activity))
                                            cust.Item().Text(_localizationService.Get("lbl_activity", languageCode) + bizInfo.Activity).FontSize(isHalf ? 8 : 9).FontColor(Colors.Black);
                                    });

                                    partiesRow.ConstantItem(15);

                                    partiesRow.RelativeItem().MinWidth(isHalf ? 1.6f : 2f, Unit.Centimetre).Column(cust =>
                                    {
                                        cust.Item().Text(_localizationService.Get("lbl_bill_to", languageCode)).FontSize(isHalf ? 9 : 11).Bold().FontColor(Colors.Blue.Medium);
                                        if (invoice.Customer != null)
                                        {
                                            cust.Item().Text(invoice.Customer.Name).FontSize(isHalf ? 10 : 12).Bold();
                                            if (!string.IsNullOrEmpty(invoice.Customer.Address)) cust.Item().Text(_localizationService.Get("lbl_address", languageCode) + invoice.Customer.Address).FontSize(isHalf ? 8 : 10);
                                            if (!string.IsNullOrEmpty(invoice.Customer.Phone)) cust.Item().Text(_localizationService.Get("lbl_phone", languageCode) + PrintedPhone.Of(invoice.Customer.Phone)).FontSize(isHalf ? 8 : 10);
                                            
                                            var refs = new List<string>();
                                            if (!string.IsNullOrEmpty(invoice.Customer.Rc)) refs.Add(_localizationService.Get("lbl_rc", languageCode) + invoice.Customer.Rc);
                                            if (!string.IsNullOrEmpty(invoice.Customer.Nif)) refs.Add(_localizationService.Get("lbl_nif", languageCode) + invoice.Customer.Nif);
                                            if (!string.IsNullOrEmpty(invoice.Customer.Nis)) refs.Add(_localizationService.Get("lbl_nis", languageCode) + invoice.Customer.Nis);
                                            if (!string.IsNullOrEmpty(invoice.Customer.Art)) refs.Add(_localizationService.Get("lbl_art", languageCode) + invoice.Customer.Art);
                                            
                                            if (refs.Any()) {
                                                cust.Item().PaddingTop(4).LineHorizontal(0.5f).LineColor(Colors.Grey.Lighten3);
                                                if (isHalf) {
                                                    cust.Item().Text(string.Join(" | ", refs)).FontSize(8).FontColor(Colors.Black);
                                                } else {
                                                    foreach (var ref_ in refs) cust.Item().Text(ref_).FontSize(9).FontColor(Colors.Black);
                                                }
                                            }
                                            if (!string.IsNullOrEmpty(invoice.Customer.Activity))
                                                cust.Item().Text(_localizationService.Get("lbl_activity", languageCode) + invoice.Customer.Activity).FontSize(isHalf ? 8 : 9).FontColor(Colors.Black);
                                        }
                                        else
                                        {
                                            // The same placeholder labels as in the single invoice
                                            // replace the details when no customer is attached.
                                            cust.Item().Text(_localizationService.Get("lbl_customer_unknown", languageCode)).FontSize(isHalf ? 10 : 12).Bold();
                                            cust.Item().Text(_localizationService.Get("lbl_customer_not_provided", languageCode)).FontSize(isHalf ? 8 : 10).Italic().FontColor(Colors.Grey.Medium);
                                        }
                                    });
                                });

                                col.Item().PaddingTop(isHalf ? 4 : 10).Table(table =>
                                {
                                    // Half pages get five columns and full pages get seven. There
                                    // is no receipt column here, so the header and body below must
                                    // omit it too.
                                    table.ColumnsDefinition(columns =>
                                    {
                                        columns.RelativeColumn(3);
                                        columns.RelativeColumn(1);
                                        columns.RelativeColumn(1.5f);
                                        if (!isHalf)
                                        {
                                            columns.RelativeColumn(1);
                                            columns.RelativeColumn(1.5f);
                                        }
                                        columns.RelativeColumn(1);
                                        columns.RelativeColumn(2);
                                    });

                                    table.Header(header =>
                                    {
                                        header.Cell().Element(c => c.Background(Colors.Grey.Lighten3).Padding(isHalf ? 4 : 8).BorderBottom(1)).Text(_localizationService.Get("report_col_description_item", languageCode)).Bold().FontSize(isHalf ? 9 : 11);
                                        header.Cell().Element(c => c.Background(Colors.Grey.Lighten3).Padding(isHalf ? 4 : 8).BorderBottom(1).AlignRight()).Text(_localizationService.Get("th_qty", languageCode).Replace(":", "")).Bold().FontSize(isHalf ? 9 : 11);
                                        header.Cell().Element(c => c.Background(Colors.Grey.Lighten3).Padding(isHalf ? 4 : 8).BorderBottom(1).AlignRight()).Text(_localizationService.Get("report_col_unit_price", languageCode)).Bold().FontSize(isHalf ? 9 : 11);
                                        if (!isHalf)
                                        {
                                            header.Cell().Element(c => c.Background(Colors.Grey.Lighten3).Padding(isHalf ? 4 : 8).BorderBottom(1).AlignRight()).Text(_localizationService.Get("report_col_discount", languageCode)).Bold().FontSize(isHalf ? 9 : 11);
                                            header.Cell().Element(c => c.Background(Colors.Grey.Lighten3).Padding(isHalf ? 4 : 8).BorderBottom(1).AlignRight()).Text(_localizationService.Get("report_col_discount_val", languageCode)).Bold().FontSize(isHalf ? 9 : 11);
                                        }
                                        header.Cell().Element(c => c.Background(Colors.Grey.Lighten3).Padding(isHalf ? 4 : 8).BorderBottom(1).AlignRight()).Text(_localizationService.Get("report_col_tva_percent", languageCode)).Bold().FontSize(isHalf ? 9 : 11);
                                        header.Cell().Element(c => c.Background(Colors.Grey.Lighten3).Padding(isHalf ? 4 : 8).BorderBottom(1).AlignRight()).Text(_localizationService.Get("report_col_total_ht", languageCode)).Bold().FontSize(isHalf ? 9 : 11);
                                    });

                                    // Body cells follow the same conditions as the header. The
                                    // discount cells use a fixed 6-point padding and 10-point text
                                    // because they appear only on full pages.
                                    foreach (var line in invoice.Lines)
                                    {
                                        string codeSuffix = !string.IsNullOrEmpty(line.Article?.Code) ? $" ({line.Article.Code})" : "";
                                        
                                        table.Cell().Padding(isHalf ? 4 : 6).BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).Text(ServiceSystemText.Translate((line.Article?.Designation ?? _localizationService.Get("report_item_fallback", languageCode)) + codeSuffix, _localizationService, languageCode)).FontSize(isHalf ? 9 : 10);
                                        table.Cell().Padding(isHalf ? 4 : 6).BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).AlignRight().Text($"{line.Quantity:F2}").FontSize(isHalf ? 9 : 10);
                                        table.Cell().Padding(isHalf ? 4 : 6).BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).AlignRight().Text($"{line.UnitPriceHT:F2}").FontSize(isHalf ? 9 : 10);
                                        if (!isHalf)
                                        {
                                            table.Cell().Padding(6).BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).AlignRight().Text($"{line.DiscountPercent:F1}").FontSize(10);
                                            table.Cell().Padding(6).BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).AlignRight().Text($"{line.DiscountAmount:F2}").FontSize(10);
                                        }
                                        table.Cell().Padding(isHalf ? 4 : 6).BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).AlignRight().Text($"{line.VATRate:F0}").FontSize(isHalf ? 9 : 10);
                                        table.Cell().Padding(isHalf ? 4 : 6).BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).AlignRight().Text($"{line.GrossTotalHT:F2}").FontSize(isHalf ? 9 : 10);
                                    }
                                });

                                // The amount in words comes from NumberToWordsCache.GetOrConvert
                                // with _numberToWordsService, using the same language fallback as
                                // the single invoice.
                                col.Item().PaddingTop(isHalf ? 3 : 15).Text(_localizationService.Get("report_stopped_amount", languageCode) + (NumberToWordsCache.GetOrConvert(_numberToWordsService, invoice.Total, languageCode ?? _localizationService.CurrentLanguage))).Bold().Italic().FontSize(isHalf ? 8 : 10);
                                
                                if (!string.IsNullOrWhiteSpace(invoice.Notes))
                                {
                                    col.Item().PaddingTop(isHalf ? 3 : 20).Text(_localizationService.Get("lbl_notes_print", languageCode) + ServiceSystemText.Translate(invoice.Notes, _localizationService, languageCode)).FontSize(isHalf ? 8 : 10);
                                }
                            });
                        });
                    }
                })
                .GeneratePdf(outputPath);

                // This is logged once, after all invoices have been written to the single output
                // file.
                Log.Information("Desktop A4DocumentService.GenerateSalesInvoices SUCCESS: Output={Output}",
                    outputPath);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Desktop A4DocumentService.GenerateSalesInvoices FAILED: Output={Output}, Count={Count}",
                    outputPath, list.Count);
                // A bare throw after logging lets the caller see the failure with its original
                // stack trace.
                throw;
            }
        }
    }
}
