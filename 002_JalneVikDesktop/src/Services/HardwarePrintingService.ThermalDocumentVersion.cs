/*
 * Builds one QuestPDF page for a thermal receipt, adding column items from top to bottom: logo and
 * issuer details, order, table and type headings, one block per invoice item, totals and charges,
 * then notes, an optional footer box and an optional signature area. First it scans the composed
 * item rows to see whether their child order headers differ. That flag (`showDuplicateStrip`)
 * draws a double divider and switches regular items to a compact layout. Most sizes branch on
 * paper width: exactly 55 mm gets one set of values, and any other width is laid out as 80 mm.
 * Labels come from `_localizer` in the current `ServiceSystemText` language.
 */
using SkiaSharp;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;
using QuestPDF.Helpers;
using System.Collections.Generic;
using System.IO;
using System;
using System.Linq;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Application.Interfaces; // For IHardwarePrintingService
using JalneVik.Desktop.Converters; // For SmartUnitConverter
using JalneVik.Resources;
using JalneVik.Desktop.ViewModels.Shared;
using JalneVik.Utilities;

namespace JalneVik.Desktop.Services
{
    public partial class HardwarePrintingService : IHardwarePrintingService
    {
        /// <summary>
        /// Writes the whole receipt into `container` and returns nothing. `s` controls which
        /// sections appear, and `sizeBoost` is added to the item and detail font sizes. `logoPath`
        /// takes priority over the default logo. `itemRows` is only used to decide the compact
        /// layout.
        /// </summary>
        private void ComposeThermalDocument(IDocumentContainer container, ThermalPrintSettings s, Invoice invoice, string bodyFontFamily, float sizeBoost, bool suppressDefaultLogo, string logoPath, List<ServiceSystemText.ComposedItemRow> itemRows)
        {
            // Whole amounts print with no decimals and other amounts with at most one decimal
            // digit, so 12.00 gives "12" and 12.50 gives "12.5".
            string FmtMoney(decimal value) => value % 1 == 0 ? value.ToString("0") : value.ToString("0.#");
            var language = ServiceSystemText.CurrentLanguage;
            // The weight unit comes from a single call, not from each item, so every weight item
            // on the receipt gets the same kilogram or gram label.
            string weightUnit = ServiceSystemText.UnitKilogramOrGramByQuantity();
            // 55 mm paper gets an 8.5 pt base and every other width gets 8 pt. With a `sizeBoost`
            // of 1 on 80 mm, item and detail text is 9 pt and meta text is 7.5 pt.
            float baseFontSize = s.PaperWidthMm == 55 ? 8.5f : 8f;
            float itemNameFontSize = baseFontSize + sizeBoost;
            float detailsFontSize = baseFontSize + sizeBoost;
            float metaTextSize = baseFontSize - 0.5f;
            // When a table name exists, the separate table-id line further down is suppressed so
            // the table is not printed twice.
            bool hasTableName = !string.IsNullOrWhiteSpace(invoice.TableName);
            bool showDuplicateStrip = false;
            string mergeChildHeader = null;
            // The first row's header becomes the reference, and any later row with a different
            // header sets the flag. For example, headers A, A, B give true, while a null or empty
            // list gives false. While the reference is still empty, each row replaces it instead
            // of being compared with it.
            foreach (var row in (itemRows ?? new List<ServiceSystemText.ComposedItemRow>()))
            {
                if (!string.IsNullOrEmpty(mergeChildHeader))
                {
                    string childHeaderDisplay = ServiceSystemText.BuildComposedHeaderDisplay(row.ChildOrderLabel, invoice.DisplayNumberYearTextRtl, invoice.OrderNumber);
                    if (childHeaderDisplay != mergeChildHeader) showDuplicateStrip = true;
                }
                else
                {
                    mergeChildHeader = ServiceSystemText.BuildComposedHeaderDisplay(row.ChildOrderLabel, invoice.DisplayNumberYearTextRtl, invoice.OrderNumber);
                }
            }

            container.Page(page =>
            {
                // Only a width of exactly 55 gives a 55 mm page; any other value gives 80 mm. The
                // height is fixed at 297 mm.
                page.Size(s.PaperWidthMm == 55 ? 55 : 80, 297, Unit.Millimetre);
                page.Margin(2, Unit.Millimetre);
                page.PageColor(Colors.White);
                page.DefaultTextStyle(x => x.FontFamily(bodyFontFamily).FontSize(baseFontSize).FontColor(Colors.Black));

                page.Content().Column(x =>
                {
                    // A custom logo is used only if its file exists. Otherwise the default logo
                    // path is used, unless `suppressDefaultLogo` is set, in which case no logo is
                    // used.
                    string effectiveLogoPath = !string.IsNullOrEmpty(logoPath) && File.Exists(logoPath)
                        ? logoPath
                        : (suppressDefaultLogo ? null : DefaultLogoProvider.GetDefaultLogoFilePath());
                    // The file is checked again here, so a default path that does not exist on
                    // disk prints no logo and does not fail.
                    if (s.ShowLogo && !string.IsNullOrEmpty(effectiveLogoPath) && File.Exists(effectiveLogoPath))
                    {
                        // The logo is wider on 55 mm paper (35 mm) than on 80 mm paper (25 mm).
                        x.Item().AlignCenter().Width(s.PaperWidthMm == 55 ? 35 : 25, Unit.Millimetre).Image(effectiveLogoPath);
                        // This empty padded item only adds spacing below the logo.
                        x.Item().PaddingTop(2);
                    }

                    // The issuer name needs both the `ShowIssuerName` setting and a non-empty
                    // name; the address and phone lines below depend only on having a value.
                    if (s.ShowIssuerName && !string.IsNullOrEmpty(s.IssuerDisplayName))
                        x.Item().AlignCenter().PaddingBottom(6).Text(s.IssuerDisplayName).Bold().FontSize(s.PaperWidthMm == 55 ? 14 : 12);

                    if (!string.IsNullOrEmpty(s.IssuerAddress))
                        x.Item().AlignCenter().PaddingBottom(2).Text(_localizer.Get("Print.AddressPrefix", language) + s.IssuerAddress).FontSize(s.PaperWidthMm == 55 ? 10f : 8.5f);

                    if (!string.IsNullOrEmpty(s.IssuerPhone))
                        x.Item().AlignCenter().PaddingBottom(2).Text(_localizer.Get("Print.PhonePrefix", language) + PrintedPhone.Of(s.IssuerPhone)).FontSize(s.PaperWidthMm == 55 ? 10f : 8.5f);

                    // Each extra line becomes its own centered item, in list order.
                    foreach (var line in s.ExtraTextLines)
                        x.Item().AlignCenter().PaddingBottom(1).Text(line).FontSize(s.PaperWidthMm == 55 ? 9.5f : 8f);

                    // The order number is the largest text on the receipt, 26 pt on 55 mm and 22
                    // pt on 80 mm.
                    if (invoice.OrderNumber.HasValue)
                    {
                        x.Item().AlignCenter().Text(_localizer.Get("Print.OrderPrefix", language) + $"#{invoice.OrderNumber}")
                            .Bold().FontSize(s.PaperWidthMm == 55 ? 26 : 22);
                    }
                    // The invoice-number prefix test is ordinal and case-sensitive. The same test
                    // later hides the signature block for cash invoices.
                    if (invoice.InvoiceNumber.StartsWith(ServiceSystemText.CashInvoicePrefix(), StringComparison.Ordinal))
                    {
                        x.Item().PaddingVertical(2).Border(1).AlignCenter().PaddingHorizontal(6).PaddingVertical(2)
                            .Text(_localizer.Get("Print.CashInvoiceKitchenBreakdown", language))
                            .Bold().FontSize(s.PaperWidthMm == 55 ? 13 : 11);
                    }
                    // The table name is printed after the table prefix and a "#".
                    if (!string.IsNullOrWhiteSpace(invoice.TableName))
                        x.Item().AlignCenter().Text(_localizer.Get("Print.TablePrefix", language) + "#" + invoice.TableName).Bold().FontSize(s.PaperWidthMm == 55 ? 18 : 15);
                    // Only the Delivery, Takeaway and DineIn order types produce a line; any other
                    // value leaves the list empty and nothing is printed.
                    var orderTypeParts = new List<string>();
                    if (invoice.OrderType == OrderTypes.Delivery) orderTypeParts.Add(_localizer.Get("Print.OrderTypeDelivery", language));
                    else if (invoice.OrderType == OrderTypes.Takeaway) orderTypeParts.Add(_localizer.Get("Print.OrderTypeTakeaway", language));
                    else if (invoice.OrderType == OrderTypes.DineIn) orderTypeParts.Add(_localizer.Get("Print.OrderTypeDineIn", language));
                    if (orderTypeParts.Count > 0)
                        x.Item().AlignCenter().Text(string.Join(ServiceSystemText.Separator(" - "), orderTypeParts)).Bold().FontSize(s.PaperWidthMm == 55 ? 14 : 12);

                    x.Item().PaddingVertical(4).Row(row => row.RelativeItem().LineHorizontal(0.75f));

                    // Date and time use the item-name font size, so they grow with `sizeBoost`.
                    if (s.ShowDateTime) x.Item().AlignCenter().Text(PrintedDate.Day(invoice.Date) + " " + PrintedDate.Time(invoice.Date)).FontSize(itemNameFontSize);

                    string userName = invoice.User?.FullName;
                    // The user's name also depends on `ShowIssuerName`, so turning that setting
                    // off hides both the issuer name and the user name.
                    if (s.ShowIssuerName && !string.IsNullOrWhiteSpace(userName))
                        x.Item().AlignCenter().Text(_localizer.Get("Print.UserPrefix", language) + userName)
                            .FontSize(detailsFontSize).FontColor(Colors.Black);

                    if (s.ShowTableNo || s.ShowInvoiceNo)
                    {
                        x.Item().PaddingTop(2).Column(extra =>
                        {
                            // The numeric table id is a fallback. It prints only when the table
                            // exists, its id is positive and no table name was printed above.
                            if (s.ShowTableNo && invoice.Table != null && invoice.Table.Id > 0 && !hasTableName)
                                extra.Item().AlignCenter().Text(_localizer.Get("Print.TablePrefix", language) + invoice.Table.Id).FontSize(detailsFontSize);
                            // The invoice number is printed at 90 % of the detail size, for
                            // example 8.1 pt when details are 9 pt.
                            if (s.ShowInvoiceNo) extra.Item().AlignCenter().Text(_localizer.Get("Print.InvoiceNoPrefix", language) + invoice.InvoiceNumber).FontSize(detailsFontSize * 0.9f);
                        });
                    }

                    x.Item().PaddingVertical(5).Row(row => row.RelativeItem().LineHorizontal(0.75f));

                    // The double rule marks receipts whose composed rows come from more than one
                    // child order.
                    if (showDuplicateStrip)
                    {
                        x.Item().PaddingBottom(2).Row(row => row.RelativeItem().LineHorizontal(0.75f));
                        x.Item().PaddingBottom(2).Row(row => row.RelativeItem().LineHorizontal(0.75f));
                    }

                    // True when the items carry more than one distinct non-empty order type. Only
                    // then are per-group headings printed.
                    bool hasMultipleOrders = invoice.Items.Select(i => i.OrderType).Where(t => !string.IsNullOrEmpty(t)).Distinct().Count() > 1;
                    string? lastOrderType = null;

                    // Sorting by a boolean puts false before true, so regular items come first and
                    // extras last; ties are broken by `Id`.
                    var orderedItems = invoice.Items.OrderBy(i => i.BaseUnitName == ServiceSystemText.ExtrasCategoryTag()).ThenBy(i => i.Id);
                    foreach (var item in orderedItems)
                    {
                        // A heading is printed each time the order type changes between
                        // consecutive regular items, and extras never start a group. Because items
                        // are sorted by `Id` and not by type, Ids 1 Delivery, 2 Takeaway, 3
                        // Delivery print three headings.
                        if (hasMultipleOrders && item.BaseUnitName != ServiceSystemText.ExtrasCategoryTag() && item.OrderType != lastOrderType)
                        {
                            lastOrderType = item.OrderType;
                            // Delivery uses a fixed key, while every other type builds its key by
                            // appending the type text to "Print.OrderHeaderPrefix".
                            string orderHeader = item.OrderType == OrderTypes.Delivery ? _localizer.Get("Print.OrderTypeDelivery", language) : _localizer.Get("Print.OrderHeaderPrefix" + item.OrderType, language);
                            x.Item().PaddingTop(4).AlignCenter().Text("[" + orderHeader + "]").Bold().FontSize(itemNameFontSize);
                        }

                        string itemName = ServiceSystemText.ItemName(item, _localizer, language);
                        // Items flagged as having no unit get the empty text, so they skip the
                        // display-name branch of the unit lookup below.
                        string originalUnit = ServiceSystemText.HasNoUnit(item) ? ServiceSystemText.EmptyText() : item.DisplayName;
                        bool isExtraItem = item.PriceType == PriceType.Extra;
                        bool hasDiscount = item.DiscountValue > 0;

                        // Both branches format with up to two decimals, so 2 gives "2" and 1.25
                        // gives "1.25".
                        string qtyStr = item.Total % 1 == 0 ? item.Total.ToString("0.##") : item.Total.ToString("0.##");

                        // Extras print as one row. The quantity, the name with optional note, and
                        // the unit price share widths in a 2 : 8 : 25 ratio on 55 mm or 2 : 8 : 23
                        // on 80 mm.
                        if (item.BaseUnitName == ServiceSystemText.ExtrasCategoryTag())
                        {
                            x.Item().PaddingVertical(showDuplicateStrip ? 1 : 2).Row(row =>
                            {
                                row.RelativeItem(2).AlignLeft().Text(qtyStr).FontSize(itemNameFontSize).WrapAnywhere(false);
                                row.RelativeItem(8).PaddingHorizontal(2).Column(col =>
                                {
                                    col.Item().Text(itemName).FontSize(itemNameFontSize).FontColor(Colors.Black);
                                    if (s.ShowIndividualNotes && !string.IsNullOrWhiteSpace(item.Notes)) 
                                        col.Item().Text("[" + item.Notes).FontSize(detailsFontSize).Italic();
                                });
                                float orderColWidth = s.PaperWidthMm == 55 ? 25 : 23;
                                row.RelativeItem(orderColWidth).AlignRight().Text(FmtMoney(item.UnitPrice)).FontSize(itemNameFontSize).WrapAnywhere(false);
                            });
                        }
                        else if (showDuplicateStrip)
                        {
                            x.Item().PaddingVertical(1).Row(row =>
                            {
                                row.RelativeItem(2).AlignLeft().Text(qtyStr).FontSize(itemNameFontSize).WrapAnywhere(false);
                                row.RelativeItem(8).PaddingHorizontal(2).Text(itemName).Bold().FontSize(itemNameFontSize);
                            });
                            if (s.ShowIndividualNotes && !string.IsNullOrWhiteSpace(item.Notes))
                                x.Item().PaddingRight(s.PaperWidthMm == 55 ? 6 : 3).Text("[" + item.Notes).FontSize(detailsFontSize).Italic();
                        }
                        else
                        {
                            // Names longer than 22 characters on 55 mm, or 14 on 80 mm, use the
                            // detail size. A null name gives a false comparison. `ScaleToFit` then
                            // shrinks the text to one fitting line.
                            bool shouldAbbreviate = itemName?.Length > (s.PaperWidthMm == 55 ? 22 : 14);
                            float nameSize = shouldAbbreviate ? detailsFontSize : itemNameFontSize;
                            x.Item().PaddingTop(4).ScaleToFit().Text(itemName).Bold().FontSize(nameSize);
                            if (s.ShowIndividualNotes && !string.IsNullOrWhiteSpace(item.Notes))
                                x.Item().PaddingRight(s.PaperWidthMm == 55 ? 6 : 3).Text("[" + item.Notes).FontSize(detailsFontSize).Italic();

                            // The unit line needs the `ShowIndividualQty` setting and an item that
                            // has a unit.
                            if (s.ShowIndividualQty && !ServiceSystemText.HasNoUnit(item))
                            {
                                string unitName;
                                // Weight items compare the shared weight unit with the kilogram
                                // string to choose between the kilogram and gram labels. Other
                                // items use their localized display name, and items without one
                                // fall back to the piece label.
                                if (item.UnitType == UnitType.Weight)
                                    unitName = weightUnit == AppStrings.Get("Qty.UnitKilogram", language)
                                        ? _localizer.Get("Print.UnitValueKilogram", language)
                                        : _localizer.Get("Print.UnitValueGram", language);
                                else if (!string.IsNullOrWhiteSpace(originalUnit))
                                    unitName = SmartUnitConverter.LocalizeDisplayName(originalUnit, _localizer, language);
                                else if (item.UnitType == UnitType.Piece)
                                    unitName = _localizer.Get("Print.UnitValuePiece", language);
                                else
                                    unitName = _localizer.Get("Print.UnitValuePiece", language);

                                string unitText = _localizer.Get("Print.UnitPrefix", language) + unitName;
                                // A manual-price suffix is added for Extra price types, and the
                                // auto-price suffix for all other price types.
                                unitText += isExtraItem ? _localizer.Get("Print.ManualPrice", language) : _localizer.Get("Print.AutoPriceNoDiscount", language);

                                x.Item().PaddingRight(s.PaperWidthMm == 55 ? 6 : 3).Text(unitText).FontSize(detailsFontSize).FontColor(Colors.Black);
                            }

                            if (s.ShowDiscountPercentage && hasDiscount)
                            {
                                // The discount value is printed with up to two decimals, so 5
                                // gives "5" and 2.5 gives "2.5".
                                string discountStr = item.DiscountValue % 1 == 0 ? item.DiscountValue.ToString("0.##") : item.DiscountValue.ToString("0.##");
                                // The percentage is added only for percentage discounts that have
                                // a value, so 10 gives " (10%)"; otherwise just the label is used.
                                string discountLabel = item.IsPercentageDiscount && item.DiscountPercentage.HasValue
                                    ? _localizer.Get("Print.AutoPriceWithDiscountPercent", language) + $" ({item.DiscountPercentage.Value:0.##}%)"
                                    : _localizer.Get("Print.AutoPriceWithDiscountPercent", language);
                                x.Item().PaddingRight(s.PaperWidthMm == 55 ? 6 : 3).ScaleToFit().Text(discountLabel + "#" + discountStr).FontSize(detailsFontSize).FontColor(Colors.Black);
                            }

                            // The closing row holds the quantity on the left, an empty spacer, and
                            // the unit price (not a line total) on the right, using the same
                            // ratios as the extras row.
                            x.Item().PaddingBottom(2).Row(row =>
                            {
                                row.RelativeItem(2).AlignLeft().Text(qtyStr).FontSize(itemNameFontSize).WrapAnywhere(false);
                                row.RelativeItem(8);
                                float orderColWidth = s.PaperWidthMm == 55 ? 25 : 23;
                                row.RelativeItem(orderColWidth).AlignRight().Text(FmtMoney(item.UnitPrice)).FontSize(itemNameFontSize).WrapAnywhere(false);
                            });
                            // This empty padded item separates one regular item block from the
                            // next.
                            x.Item().PaddingBottom(4);
                        }
                    }

                    x.Item().PaddingVertical(5).Row(row => row.RelativeItem().LineHorizontal(0.75f));

                    // Totals sizes follow the paper width, and `valueColWidth` is relative to the
                    // label column's 30, so values get 85 : 30 of the row on 55 mm.
                    float totalLabelSize = s.PaperWidthMm == 55 ? 10 : 9;
                    float netLabelSize = s.PaperWidthMm == 55 ? 12 : 11;
                    float valueColWidth = s.PaperWidthMm == 55 ? 85 : 65;

                    x.Item().PaddingTop(3).Row(row =>
                    {
                        row.RelativeItem(30).AlignLeft().Text(_localizer.Get("Print.TotalLabel", language)).Bold().FontSize(totalLabelSize);
                        row.RelativeItem(valueColWidth).AlignRight().Text(FmtMoney(invoice.TotalAmount)).Bold().FontSize(s.PaperWidthMm == 55 ? 12 : 11).WrapAnywhere(false);
                    });

                    // Discount and loyalty rows appear only when their amounts are positive. The
                    // loyalty amount is printed with a leading minus sign and the discount amount
                    // without one.
                    if (invoice.DiscountAmount > 0)
                        x.Item().Row(row =>
                        {
                            row.RelativeItem(30).AlignLeft().Text(_localizer.Get("Print.AutoDiscountLabel", language)).FontSize(metaTextSize);
                            row.RelativeItem(valueColWidth).AlignRight().Text(FmtMoney(invoice.DiscountAmount)).FontSize(metaTextSize).WrapAnywhere(false);
                        });

                    if (invoice.LoyaltyDiscount > 0)
                        x.Item().Row(row =>
                        {
                            row.RelativeItem(30).AlignLeft().Text(_localizer.Get("Print.LoyaltyPointsLabel", language)).FontSize(metaTextSize).FontColor(Colors.Blue.Medium);
                            row.RelativeItem(valueColWidth).AlignRight().Text("-" + FmtMoney(invoice.LoyaltyDiscount)).FontSize(metaTextSize).FontColor(Colors.Blue.Medium).WrapAnywhere(false);
                        });

                    if (invoice.ExtraChargeAmount > 0)
                    {
                        // When a charge list exists, each charge not flagged as kitchen-only gets
                        // its own row. If every charge is flagged, no charge rows print. Without a
                        // list, a single row uses the label and total from the invoice.
                        var chargeRows = (invoice.Charges != null && invoice.Charges.Count > 0)
                            ? invoice.Charges.Where(ch => !ch.IsForeKitchen).Select(ch => (ch.Name ?? string.Empty, ch.Amount)).ToList()
                            : new List<(string, decimal)> { (invoice.ExtraChargeLabel ?? string.Empty, invoice.ExtraChargeAmount) };
                        foreach (var (chargeName, chargeAmount) in chargeRows)
                        {
                            x.Item().Row(row =>
                            {
                                // Charges with a blank name are printed under the default
                                // extra-charge label.
                                row.RelativeItem(30).AlignLeft().Text(
                                    string.IsNullOrWhiteSpace(chargeName) ? _localizer.Get("Print.ExtraChargeDefault", language) : chargeName
                                ).FontSize(metaTextSize).FontColor(Colors.Orange.Medium);
                                row.RelativeItem(valueColWidth).AlignRight().Text(FmtMoney(chargeAmount)).FontSize(metaTextSize).FontColor(Colors.Orange.Medium).WrapAnywhere(false);
                            });
                        }
                    }

                    x.Item().PaddingTop(2);
                    x.Item().PaddingBottom(6).Row(row =>
                    {
                        row.RelativeItem(30).AlignLeft().Text(_localizer.Get("Print.NetAmountLabel", language)).Bold().FontSize(netLabelSize);
                        // The net amount is the only amount printed with the currency label.
                        row.RelativeItem(valueColWidth).AlignRight().Text($"{FmtMoney(invoice.NetAmount)} {s.CurrencyLabel}").Bold().FontSize(s.PaperWidthMm == 55 ? 14 : 13).WrapAnywhere(false);
                    });

                    // The notes prefix and the notes text are two italic spans in one text block,
                    // so they wrap together.
                    if (s.ShowNotes && !string.IsNullOrWhiteSpace(invoice.Notes))
                        x.Item().PaddingTop(2).Row(row => row.RelativeItem().Text(txt =>
                        {
                            txt.Span(_localizer.Get("Print.OrderNotesPrefix", language)).Italic().FontSize(metaTextSize);
                            txt.Span(invoice.Notes).Italic().FontSize(metaTextSize);
                        }));

                    // The footer text is sorted by the marker strings it contains, in the order
                    // quote, missing, deleted. The first matching group decides which display
                    // setting applies, and text matching no group is always shown.
                    if (!string.IsNullOrWhiteSpace(s.ReceiptFooterMessageOverride))
                    {
                        bool showFooter = false;
                        if (s.ReceiptFooterMessageOverride.Contains(ServiceSystemText.InvoiceQuotePrefix1()) ||
                            s.ReceiptFooterMessageOverride.Contains(ServiceSystemText.InvoiceQuotePrefix1En()) ||
                            s.ReceiptFooterMessageOverride.Contains(ServiceSystemText.InvoiceQuotePrefix2()) ||
                            s.ReceiptFooterMessageOverride.Contains(ServiceSystemText.InvoiceQuotePrefix2En()) ||
                            s.ReceiptFooterMessageOverride.Contains(ServiceSystemText.InvoiceQuoteSuffix()))
                        {
                            showFooter = s.ShowFooterInCashInvoice;
                        }
                        else if (s.ReceiptFooterMessageOverride.Contains(ServiceSystemText.InvoiceMissingPrefix1()) ||
                                 s.ReceiptFooterMessageOverride.Contains(ServiceSystemText.InvoiceMissingPrefix1En()) ||
                                 s.ReceiptFooterMessageOverride.Contains(ServiceSystemText.InvoiceMissingPrefix2()) ||
                                 s.ReceiptFooterMessageOverride.Contains(ServiceSystemText.InvoiceMissingPrefix2En()) ||
                                 s.ReceiptFooterMessageOverride.Contains(ServiceSystemText.InvoiceMissingSuffix()))
                        {
                            showFooter = s.ShowFooterInTableInvoice;
                        }
                        else if (s.ReceiptFooterMessageOverride.Contains(ServiceSystemText.InvoiceDeletedPrefix1()) ||
                                 s.ReceiptFooterMessageOverride.Contains(ServiceSystemText.InvoiceDeletedPrefix1En()) ||
                                 s.ReceiptFooterMessageOverride.Contains(ServiceSystemText.InvoiceDeletedPrefix2()) ||
                                 s.ReceiptFooterMessageOverride.Contains(ServiceSystemText.InvoiceDeletedPrefix2En()) ||
                                 s.ReceiptFooterMessageOverride.Contains(ServiceSystemText.InvoiceDeletedSuffix()))
                        {
                            showFooter = s.ShowFooterInDeletedInvoice;
                        }
                        else
                        {
                            showFooter = true;
                        }
                        
                        if (showFooter)
                        {
                            x.Item().PaddingTop(4)
                                .Border(0.75f)
                                .Padding(4)
                                .AlignCenter()
                                .Text(s.ReceiptFooterMessageOverride)
                                .Bold()
                                .FontSize(detailsFontSize)
                                .FontColor(Colors.Black);
                        }
                    }

                    // Both barcode settings must be on, and the invoice number is then printed as
                    // bold text.
                    if (s.ShowReceiptBarcodeAtBottom && s.ShowBarcodeImage)
                    {
                        x.Item().PaddingTop(4).AlignCenter().Text(invoice.InvoiceNumber).Bold().FontSize(itemNameFontSize);
                    }

                    // The signature area is limited to a narrow centered column and appears only
                    // for invoices without the cash prefix.
                    if (s.ShowIssuerReceiptSignatureRow && !invoice.InvoiceNumber.StartsWith(ServiceSystemText.CashInvoicePrefix(), StringComparison.Ordinal))
                    {
                        x.Item().PaddingTop(4).AlignCenter().Width(s.PaperWidthMm == 55 ? 30 : 25, Unit.Millimetre).Column(col =>
                        {
                            col.Item()
                                .PaddingBottom(3)
                                .AlignCenter()
                                .Text(_localizer.Get("Print.RecipientLabel", language))
                                .FontSize(baseFontSize)
                                .FontColor(Colors.Black);

                            // This empty 18 pt box with a bottom border is the line to sign on.
                            col.Item()
                                .Height(18.0f)
                                .BorderBottom(0.75f);

                            col.Item()
                                .PaddingTop(5)
                                .AlignCenter()
                                .Text(_localizer.Get("Print.DateScanIDLabel", language))
                                .FontSize(baseFontSize - 1)
                                .FontColor(Colors.Black);
                        });
                    }

                    // Trailing padding leaves space at the end of the printed content.
                    x.Item().PaddingBottom(3);
                });
            });
        }
    }
}
