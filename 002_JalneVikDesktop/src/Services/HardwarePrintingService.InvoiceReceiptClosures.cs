/*
 * Builds the customer, payment, item, notes, totals and barcode parts of a receipt PDF with
 * QuestPDF, appending items to the column and row descriptors it is given. Methods on L read
 * everything through rwo: the sale in rvp, label lookups through rvu.roq.Get keyed by rwo.C, and
 * the boolean fields that decide which lines appear. The small row classes carry preformatted
 * values plus a Parent link back to the same L instance, so they share its sale and settings
 * instead of copying them. Money amounts print with no decimals when whole and with two decimals
 * otherwise. A failure while drawing the barcode is logged and that part is left out, so the rest
 * of the page is still composed.
 */
using Barcoder.Qr;
using Serilog;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Shared.Localization;
using QuestPDF.Drawing;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;

namespace JalneVik.Desktop.Services;

public partial class HardwarePrintingService : IHardwarePrintingService
{
    private sealed partial class L
    {
        /// <summary>
        /// Adds the optional customer block and then the optional payment line. Each is gated by
        /// its own flag (rwb, rwc), so either, both or neither may appear.
        /// </summary>
        internal void ComposeCustomerSection(ColumnDescriptor column)
        {
            if (rwo.rwb)
            {
                var customerRow = new CustomerNameRow();
                customerRow.Parent = this;
                // Falls back to the direct-sale label when there is no customer or the name is
                // null or whitespace, so the client line always has text after its label.
                customerRow.CustomerName =
                    rwo.rvp.Customer != null && !string.IsNullOrWhiteSpace(rwo.rvp.Customer.Name)
                    ? rwo.rvp.Customer.Name
                    : rwo.rvu.roq.Get(TranslationKeys.LblDirectSale, rwo.C);
                column.Item().Row(customerRow.Compose);

                // Details below need a real customer. A direct sale with rwb set prints only the
                // fallback name line.
                if (rwo.rvp.Customer != null)
                {
                    // Each detail line needs both its flag and a non-blank value. A phone of "   "
                    // prints nothing even when rwd is set.
                    if (rwo.rwd && !string.IsNullOrWhiteSpace(rwo.rvp.Customer.Phone))
                        column.Item().Text(
                            rwo.rvu.roq.Get(TranslationKeys.LblPhoneShort, rwo.C)
                            + PrintedPhone.Of(rwo.rvp.Customer.Phone)).FontSize(b);

                    if (rwo.e && !string.IsNullOrWhiteSpace(rwo.rvp.Customer.Address))
                        column.Item().Text(
                            rwo.rvu.roq.Get(TranslationKeys.LblAddress, rwo.C)
                            + rwo.rvp.Customer.Address.Trim()).FontSize(b);

                    // The four identifier lines share the F flag but are tested one by one. Values
                    // are trimmed before printing, and blank ones are skipped without leaving an
                    // empty line.
                    if (rwo.F)
                    {
                        if (!string.IsNullOrWhiteSpace(rwo.rvp.Customer.Rc))
                            column.Item().Text(string.Format(
                                rwo.rvu.roq.Get(TranslationKeys.FmtInvRc, rwo.C), rwo.rvp.Customer.Rc.Trim()))
                                .FontSize(b);
                        if (!string.IsNullOrWhiteSpace(rwo.rvp.Customer.Nif))
                            column.Item().Text(string.Format(
                                rwo.rvu.roq.Get(TranslationKeys.FmtInvNif, rwo.C), rwo.rvp.Customer.Nif.Trim()))
                                .FontSize(b);
                        if (!string.IsNullOrWhiteSpace(rwo.rvp.Customer.Nis))
                            column.Item().Text(string.Format(
                                rwo.rvu.roq.Get(TranslationKeys.FmtInvNis, rwo.C), rwo.rvp.Customer.Nis.Trim()))
                                .FontSize(b);
                        // Unlike the three lines above, this one uses a fixed prefix rather than a
                        // format string looked up through roq.
                        if (!string.IsNullOrWhiteSpace(rwo.rvp.Customer.Art))
                            column.Item().Text("ART: " + rwo.rvp.Customer.Art.Trim()).FontSize(b);
                    }
                }
            }

            if (rwo.rwc)
            {
                var paymentRow = new PaymentRow();
                paymentRow.Parent = this;
                // Any PaymentType other than Cash gets the credit-sale label.
                paymentRow.PaymentTypeLabel = rwo.rvp.PaymentType == PaymentType.Cash
                    ? rwo.rvu.roq.Get(TranslationKeys.LblCashSale, rwo.C)
                    : rwo.rvu.roq.Get(TranslationKeys.LblCreditSale, rwo.C);
                // Any PaymentMethod other than Cash gets the card label.
                paymentRow.PaymentMethodLabel = rwo.rvp.PaymentMethod == PaymentMethod.Cash
                    ? "Espèces"
                    : rwo.rvu.roq.Get(TranslationKeys.LblPaymentCard, rwo.C);
                column.Item().Row(paymentRow.Compose);
            }
        }

        /// <summary>
        /// Uses the same 6:2:3 relative widths and padding rule as
        /// ItemRow.ComposeNameQuantityAmount, so the headings sit over the columns of those item
        /// rows. Changing one ratio without the other misaligns them.
        /// </summary>
        internal void ComposeItemsHeader(RowDescriptor row)
        {
            row.RelativeItem(6f)
                .PaddingRight(rwm ? 6 : 3, Unit.Point)
                .Text(rwo.rvu.roq.Get(TranslationKeys.LblItems, rwo.C))
                .FontSize(C)
                .Bold()
                .FontColor(Colors.Grey.Darken3);

            // The quantity heading is picked by comparing rwo.C with French and Arabic, and any
            // other value falls through to the English constant.
            row.RelativeItem(2f)
                .AlignCenter()
                .Text(rwo.C == KnownLocales.Fr
                      ? TranslationKeys.LblQty
                      : rwo.C == KnownLocales.Ar
                      ? TranslationKeys.LblQtyArabic
                      : TranslationKeys.LblQtyEnglish)
                .FontSize(C)
                .Bold()
                .FontColor(Colors.Grey.Darken3);

            // TrimEnd strips trailing colons from the total label, e.g. "Total:" becomes "Total",
            // since a column heading needs no separator.
            rwo.rvu.A(row.RelativeItem(3f), rwo.C, true)
                .Text(rwo.rvu.roq.Get(TranslationKeys.LblTotal, rwo.C).TrimEnd(':'))
                .FontSize(C)
                .Bold()
                .FontColor(Colors.Grey.Darken3);
        }

        /// <summary>
        /// The notes label is followed directly by the sale's notes after
        /// ServiceSystemText.Translate has run on them with the same lookup and rwo.C.
        /// </summary>
        internal void ComposeNotes(RowDescriptor row)
        {
            row.RelativeItem(1f)
                .Text(rwo.rvu.roq.Get(TranslationKeys.LblNotes, rwo.C)
                      + ServiceSystemText.Translate(rwo.rvp.Notes, rwo.rvu.roq, rwo.C))
                .FontSize(C)
                .FontColor(Colors.Black);
        }

        internal void ComposeBarcode(ColumnDescriptor column)
        {
            // Any exception from encoding or drawing is caught below, so a bad invoice number
            // costs only the barcode and its caption, not the document.
            try
            {
                // K chooses a QR code at error-correction level M, 30 or 25 mm tall depending on
                // rwm. Otherwise a Code 128 barcode of 14 or 12 mm is drawn.
                if (rwo.K)
                {
                    var qrCodeData = QrEncoder.Encode(rwo.rvp.InvoiceNumber, ErrorCorrectionLevel.M, Barcoder.Qr.Encoding.Auto);
                    column.Item()
                        .Height(rwm ? 30 : 25, Unit.Millimetre)
                        .AlignCenter()
                        .Barcode(qrCodeData, null);
                }
                else
                {
                    column.Item()
                        .Height(rwm ? 14 : 12, Unit.Millimetre)
                        .AlignCenter()
                        .BarcodeCode128(rwo.rvp.InvoiceNumber, true, false, new BarcodeRenderOptions
                        {
                            IncludeContentAsText = false
                        });
                }

                // The invoice number is printed as a caption under either symbol. It is skipped if
                // the barcode step above throws, because the exception leaves the try block first.
                column.Item().AlignCenter().Text(rwo.rvp.InvoiceNumber).FontSize(C).FontColor(Colors.Black);
            }
            catch (Exception ex1)
            {
                Log.Warning(ex1, "Erreur lors de la génération du code-barres du reçu PDF");
            }
        }
    }

    /// <summary>
    /// Draws the label/amount rows of the totals block. FontSize, AmountWidth, TotalFontSize and
    /// Parent must be assigned before any Compose method runs, since every method reads them.
    /// </summary>
    private sealed class TotalRows
    {
        public float FontSize;
        public float AmountWidth;
        public float TotalFontSize;
        public L Parent;

        internal void ComposeSubTotal(RowDescriptor row)
        {
            var sale = Parent.rwo.rvp;

            // The label cell is fixed at FontSize + 3 points tall and ScaleToFit shrinks long text
            // into it. With FontSize 8 the cell is 11 points high, so a long translated label
            // cannot push the amount onto another line.
            row.RelativeItem(1f)
                .Height(FontSize + 3f, Unit.Point)
                .ScaleToFit()
                .Text(Parent.rwo.rvu.roq.Get(TranslationKeys.LblSubTotal, Parent.rwo.C))
                .FontSize(FontSize);

            // Whole amounts drop decimals: 1500 prints as "1,500" and 12.5 as "12.50", with
            // separators taken from the current culture. The fixed-width cell keeps amounts in one
            // column across all total rows.
            Parent.rwo.rvu.A(row.ConstantItem(AmountWidth, Unit.Point), Parent.rwo.C, true)
                .Text(sale.SubTotal % 1 == 0 ? sale.SubTotal.ToString("N0") : sale.SubTotal.ToString("N2"))
                .FontSize(FontSize);
        }

        internal void ComposeDiscount(RowDescriptor row)
        {
            var sale = Parent.rwo.rvp;

            string ldFirdtRow;
            // Only percentage discounts show the rate, rounded to a whole number, e.g. 10 gives
            // "Discount (10%)". The amount cell still shows DiscountAmount.
            if (sale.DiscountType != DiscountType.Percentage)
            {
                ldFirdtRow = Parent.rwo.rvu.roq.Get(TranslationKeys.LblDiscount, Parent.rwo.C);
            }
            else
            {
                ldFirdtRow = Parent.rwo.rvu.roq.Get(TranslationKeys.LblDiscount, Parent.rwo.C)
                    + $" ({sale.DiscountPercentage:N0}%)";
            }

            row.RelativeItem(1f)
                .Height(FontSize + 3f, Unit.Point)
                .ScaleToFit()
                .Text(ldFirdtRow)
                .FontSize(FontSize);

            Parent.rwo.rvu.A(row.ConstantItem(AmountWidth, Unit.Point), Parent.rwo.C, true)
                .Text(sale.DiscountAmount % 1 == 0 ? sale.DiscountAmount.ToString("N0") : sale.DiscountAmount.ToString("N2"))
                .FontSize(FontSize);
        }

        internal void ComposeLoyaltyDiscount(RowDescriptor row)
        {
            var sale = Parent.rwo.rvp;

            // The row carries the loyalty label, as the printed receipt's loyalty row does; the
            // discount percentage belongs to the regular discount row. The amount shown is always
            // LoyaltyDiscount.
            string ldFidelityDiscountRow = Parent.rwo.rvu.roq.Get("Print.LoyaltyPointsLabel", Parent.rwo.C);

            row.RelativeItem(1f)
                .Height(FontSize + 3f, Unit.Point)
                .ScaleToFit()
                .Text(ldFidelityDiscountRow)
                .FontSize(FontSize);

            Parent.rwo.rvu.A(row.ConstantItem(AmountWidth, Unit.Point), Parent.rwo.C, true)
                .Text(sale.LoyaltyDiscount % 1 == 0 ? sale.LoyaltyDiscount.ToString("N0") : sale.LoyaltyDiscount.ToString("N2"))
                .FontSize(FontSize);
        }

        internal void ComposeTotal(RowDescriptor row)
        {
            var sale = Parent.rwo.rvp;

            row.RelativeItem(1f)
                .Text(Parent.rwo.rvu.roq.Get(TranslationKeys.LblTotal, Parent.rwo.C))
                .Bold()
                .FontSize(TotalFontSize);

            // The grand total cell is 15 points wider than the other amount cells because it also
            // holds the currency label. ScaleToFit shrinks the result, e.g. "1,500 " plus the
            // currency text, rather than letting it wrap.
            Parent.rwo.rvu.A(row.ConstantItem(AmountWidth + 15f, Unit.Point), Parent.rwo.C, true)
                .ScaleToFit()
                .Text(string.Concat(
                    sale.Total % 1 == 0 ? sale.Total.ToString("N0") : sale.Total.ToString("N2"),
                    " ",
                    Parent.rwo.rvu.roq.Get(TranslationKeys.LblCurrency, Parent.rwo.C)))
                .Bold()
                .FontSize(TotalFontSize);
        }
    }

    /// <summary>
    /// Holds the already chosen customer name. Compose prefixes it with the client label at font
    /// size Parent.b.
    /// </summary>
    private sealed class CustomerNameRow
    {
        public string CustomerName;
        public L Parent;

        internal void Compose(RowDescriptor row)
        {
            row.RelativeItem(1f)
                .Text(Parent.rwo.rvu.roq.Get(TranslationKeys.LblClient, Parent.rwo.C) + CustomerName)
                .FontSize(Parent.b);
        }
    }

    /// <summary>
    /// Compose joins the payment label, type label and method label with nothing between them, so
    /// any spacing must come from the label texts themselves.
    /// </summary>
    private sealed class PaymentRow
    {
        public string PaymentTypeLabel;
        public string PaymentMethodLabel;
        public L Parent;

        internal void Compose(RowDescriptor row)
        {
            row.RelativeItem(1f)
                .Text(Parent.rwo.rvu.roq.Get(TranslationKeys.LblPayment, Parent.rwo.C) + PaymentTypeLabel + PaymentMethodLabel)
                .FontSize(Parent.C)
                .FontColor(Colors.Black);
        }
    }

    /// <summary>
    /// Item, Name, Amount and Totals are read by the compose methods, and Totals.Parent supplies
    /// the shared settings. Name and Amount are printed as given, so they must be formatted before
    /// a row is composed.
    /// </summary>
    private sealed class ItemRow
    {
        public InvoiceItem Item;
        public string Name;
        public string Amount;
        public TotalRows Totals;

        internal void ComposeNameAndAmount(RowDescriptor row)
        {
            var lvl = Totals.Parent;

            // When rwn is set, name and amount share an 8:3 split at font C with padding after the
            // name. Otherwise the split is 3:2 at font b with no padding.
            if (lvl.rwn)
            {
                row.RelativeItem(8f)
                    .PaddingRight(lvl.rwm ? 6 : 3, Unit.Point)
                    .ScaleToFit()
                    .Text(Name)
                    .FontSize(lvl.C)
                    .Bold();

                lvl.rwo.rvu.A(row.RelativeItem(3f), lvl.rwo.C, true)
                    .Text(Amount)
                    .FontSize(lvl.C)
                    .Bold();
                return;
            }

            row.RelativeItem(3f)
                .ScaleToFit()
                .Text(Name)
                .FontSize(lvl.b)
                .Bold();

            lvl.rwo.rvu.A(row.RelativeItem(2f), lvl.rwo.C, true)
                .Text(Amount)
                .FontSize(lvl.b)
                .Bold();
        }

        internal void ComposeNameQuantityAmount(RowDescriptor row)
        {
            var lvl = Totals.Parent;
            // The "0.##" format hides zero decimals and keeps at most two, e.g. 3 prints as "3"
            // and 1.5 as "1.5".
            var quantity = Item.Quantity.ToString("0.##");

            row.RelativeItem(6f)
                .PaddingRight(lvl.rwm ? 6 : 3, Unit.Point)
                .ScaleToFit()
                .Text(Name)
                .FontSize(lvl.C);

            row.RelativeItem(2f)
                .AlignCenter()
                .Text(quantity)
                .FontSize(lvl.C)
                .FontColor(Colors.Black);

            lvl.rwo.rvu.A(row.RelativeItem(3f), lvl.rwo.C, true)
                .Text(Amount)
                .FontSize(lvl.C);
        }

        internal void ComposeQuantityTimesPrice(RowDescriptor row)
        {
            var lvl = Totals.Parent;
            var quantity = Item.Quantity.ToString("0.##");
            var unitPrice = Item.UnitPrice % 1 == 0
                ? Item.UnitPrice.ToString("N0")
                : Item.UnitPrice.ToString("N2");
            // Long amounts switch the whole row to C, e.g. "1,234,567" has 9 characters and keeps
            // b, while "12,345,678" has 10 and uses C. The quantity line and the amount always
            // share one size.
            var fontSize = Amount.Length > 9 ? lvl.C : lvl.b;

            row.RelativeItem(3f)
                .PaddingRight(lvl.rwm ? 6 : 3, Unit.Point)
                .Text(string.Concat(quantity, " x ", unitPrice))
                .FontSize(fontSize)
                .FontColor(Colors.Black);

            lvl.rwo.rvu.A(row.RelativeItem(2f), lvl.rwo.C, true)
                .Text(Amount)
                .FontSize(fontSize);
        }
    }

    /// <summary>
    /// Prints a label with the amount negated by a leading minus sign, so Amount is expected as a
    /// positive value. For example, 250 prints as "-250" and 12.5 as "-12.50".
    /// </summary>
    private sealed class AdjustmentRow
    {
        public string Label;
        public decimal Amount;
        public TotalRows Totals;

        internal void Compose(RowDescriptor row)
        {
            row.RelativeItem(1f)
                .Height(Totals.FontSize + 3f, Unit.Point)
                .ScaleToFit()
                .Text(Label)
                .FontSize(Totals.FontSize);

            // Reuses the amount width and font size of the TotalRows it points to, so adjustment
            // lines align with the subtotal and discount rows.
            Totals.Parent.rwo.rvu.A(row.ConstantItem(Totals.AmountWidth, Unit.Point), Totals.Parent.rwo.C, true)
                .Text(string.Concat("-", Amount % 1 == 0 ? Amount.ToString("N0") : Amount.ToString("N2")))
                .FontSize(Totals.FontSize);
        }
    }
}
