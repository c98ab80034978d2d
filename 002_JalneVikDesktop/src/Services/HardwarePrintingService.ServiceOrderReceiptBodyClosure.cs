/*
 * Lays out the body of a printed order receipt into a QuestPDF column. Items are stacked top to
 * bottom in a fixed order: logo and header lines, delivery and turn-number blocks, a rule, people
 * and asset details, a money section, notes and closing blocks. ComposeReceiptBody is the entry
 * point, and the other methods are callbacks it passes to Column and Row. All of them read shared
 * state through ruj, ruj.rto and the size fields rue, ruc, ruf and rui, where rue picks the larger
 * value of each size pair. The money section takes one of three shapes, chosen first by ruj.B and
 * then by rto.IsDelivered.
 */
using Avalonia.Media;
using Avalonia.Media.Imaging;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using JalneVik.Application.Interfaces;
using JalneVik.Desktop.ViewModels;
using System.Globalization;
using System.IO;
using Barcoder.Qr;
using Avalonia.Layout;
using Material.Icons;
using QuestPDF.Drawing;
using SkiaSharp;
using JalneVik.Application.DTOs;
using JalneVik.Application.Services;
using JalneVik.Core.Localization;
using JalneVik.Desktop.Localization;
using JalneVik.Desktop.ViewModels.Controls;

namespace JalneVik.Desktop.Services
{
    public partial class HardwarePrintingService : IHardwarePrintingService
    {
        private sealed partial class ReceiptBodyScope
        {
            /// <summary>
            /// Each block is added only when its flag or value is present, so an empty field leaves
            /// no gap. The order of the column.Item calls is the printed order.
            /// </summary>
            internal void ComposeReceiptBody(ColumnDescriptor column)
            {
                // A path that is set but missing on disk skips the logo instead of reaching Image.
                // With rue set, the logo is 35 mm wide; otherwise it is 25 mm.
                if (ruj.C && !string.IsNullOrEmpty(rud) && File.Exists(rud))
                {
                    column.Item().AlignCenter().Width(rue ? 35 : 25, Unit.Millimetre).Image(rud);
                    // An empty item whose only purpose is the padding, leaving a 2-point gap below
                    // the logo.
                    column.Item().PaddingTop(2);
                }

                if (ruj.c)
                {
                    column.Item().AlignCenter().PaddingBottom(4)
                        .Text(ruj.rtt)
                        .FontSize(rue ? 14 : 12)
                        .Bold();
                }

                if (!string.IsNullOrEmpty(ruj.rtu))
                {
                    // The label returned by ruj.rtr.roq.Get for the key and ruj.rts is prefixed to
                    // the raw value. The same Get pattern produces every label below.
                    column.Item().AlignCenter().PaddingBottom(2)
                        .Text(ruj.rtr.roq.Get(eaa.fkk.bce(), ruj.rts) + ruj.rtu)
                        .FontSize(rue ? 10f : 8.5f);
                }

                if (!string.IsNullOrEmpty(ruj.rtv))
                {
                    // The value passes through PrintedPhone.Of before printing, as the customer
                    // phone does further down.
                    column.Item().AlignCenter().PaddingBottom(2)
                        .Text(ruj.rtr.roq.Get(eaa.fkk.bcf(), ruj.rts) + PrintedPhone.Of(ruj.rtv))
                        .FontSize(rue ? 10f : 8.5f);
                }

                if (ruj.rto.IsDelivered)
                {
                    column.Item().PaddingTop(4).AlignCenter()
                        .Text(ruj.rtr.roq.Get(eaa.fkk.Ckt(), ruj.rts))
                        .FontSize(ruf)
                        .Bold();
                }

                // The number is formatted with InvariantCulture, so 7 prints as "7" whatever the
                // current culture is. It then goes through HardwarePrintingService.A after the
                // label and the eaa.fkk.aGe separator.
                if (ruj.rtp is int turnNumber)
                {
                    column.Item().PaddingTop(4).AlignCenter()
                        .Text(ruj.rtr.roq.Get(eaa.fkk.CkO(), ruj.rts) + eaa.fkk.aGe()
                              + HardwarePrintingService.A(turnNumber.ToString(CultureInfo.InvariantCulture)))
                        .FontSize(rue ? 26 : 22)
                        .ExtraBold();
                }

                // This block and the ruj.D block near the end exclude each other, so exactly one
                // of rug and the b column is printed.
                if (!ruj.D)
                {
                    // The CkO label is printed here only when no turn number exists. Otherwise it
                    // already appeared beside the number above, so it is never printed twice.
                    if (!ruj.rtp.HasValue)
                    {
                        column.Item().AlignCenter()
                            .Text(ruj.rtr.roq.Get(eaa.fkk.CkO(), ruj.rts))
                            .FontSize(ruf)
                            .Bold();
                    }

                    // Example: with a turn number, rug uses the smaller ruc size. Without one, it
                    // becomes the headline at 22 (rue) or 17.
                    column.Item().AlignCenter()
                        .Text(HardwarePrintingService.A(rug))
                        .FontSize(ruj.rtp.HasValue ? ruc : rue ? 22 : 17)
                        .ExtraBold();
                }

                if (ruj.d)
                {
                    // The top padding is dropped when a delivered banner or the rug block sits
                    // directly above, and kept at 4 otherwise. ContentFromLeftToRight keeps the
                    // formatted ruh value in left-to-right order.
                    column.Item().AlignCenter()
                        .PaddingTop(ruj.rto.IsDelivered || !ruj.D ? 0 : 4)
                        .PaddingBottom(4)
                        .ContentFromLeftToRight()
                        .Text(ruh.ToString(eaa.fkk.aNP(), CultureInfo.InvariantCulture))
                        .FontSize(ruf);
                }

                // Separates the header blocks from the people, asset and money details.
                column.Item().LineHorizontal(0.75f);

                if (ruj.E && !string.IsNullOrWhiteSpace(ruj.rto.CashierName))
                {
                    column.Item().PaddingTop(3)
                        .Text(ruj.rtr.roq.Get(eaa.fkk.bFs(), ruj.rts) + ruj.rto.CashierName)
                        .FontSize(ruf);
                }

                // The customer phone is nested inside this check, so it prints only when a
                // customer name prints too.
                if (ruj.e && !string.IsNullOrWhiteSpace(ruj.rto.CustomerName))
                {
                    column.Item().PaddingTop(2)
                        .Text(ruj.rtr.roq.Get(eaa.fkk.bFt(), ruj.rts) + ruj.rto.CustomerName)
                        .FontSize(ruc)
                        .Bold();

                    if (!string.IsNullOrWhiteSpace(ruj.rto.CustomerPhone))
                    {
                        column.Item()
                            .Text(ruj.rtr.roq.Get(eaa.fkk.bcf(), ruj.rts) + PrintedPhone.Of(ruj.rto.CustomerPhone))
                            .FontSize(ruf);
                    }
                }

                if (!string.IsNullOrWhiteSpace(ruj.rto.WorkerName))
                {
                    column.Item().PaddingTop(2)
                        .Text(ruj.rtr.roq.Get(eaa.fkk.Cko(), ruj.rts) + ruj.rto.WorkerName)
                        .FontSize(ruf);
                }

                // The box is drawn when either a type name or at least one field exists, so fields
                // without a type name still get a bordered box.
                if (!string.IsNullOrWhiteSpace(ruj.rto.AssetTypeName) || ruj.rto.AssetFields.Count > 0)
                {
                    column.Item().PaddingTop(4).Border(0.75f).Padding(3).Column(ComposeAssetDetails);
                }

                // First shape: item lines, an adjustment when it is non-zero (negative values
                // included), the total, paid only when above zero, and remaining in every case.
                if (ruj.B)
                {
                    ComposeLines(column);

                    if (ruj.rto.Adjustment != 0m)
                    {
                        column.Item().PaddingTop(3).Row(ComposeAdjustmentRow);
                        column.Item().PaddingTop(3).LineHorizontal(0.5f);
                    }

                    column.Item().PaddingTop(3).Row(ComposeTotalRow);

                    if (ruj.rto.Paid > 0m)
                        column.Item().Row(ComposePaidRow);

                    column.Item().Row(ComposeRemainingRow);
                }
                else if (!ruj.rto.IsDelivered)
                {
                    if (ruj.rto.Paid > 0m)
                    {
                        column.Item().PaddingTop(5).LineHorizontal(0.5f);
                        column.Item().PaddingTop(3).Row(ComposePaidSummaryRow);
                    }

                    column.Item().PaddingTop(4).AlignCenter()
                        .Text(ruj.rtr.roq.Get(eaa.fkk.Ckv(), ruj.rts))
                        .FontSize(ruf);
                }
                else
                {
                    ComposeLines(column);

                    if (ruj.rto.Adjustment > 0m)
                    {
                        column.Item().PaddingTop(3).Row(ComposeDeliveredAdjustmentRow);
                        column.Item().PaddingTop(3).LineHorizontal(0.5f);
                    }

                    if (ruj.rto.Discount > 0m)
                    {
                        column.Item().PaddingTop(3).Row(ComposeSubtotalRow);
                        column.Item().Row(ComposeDiscountRow);
                    }

                    column.Item().PaddingTop(3).Row(ComposeFinalTotalRow);
                    // Rows e and F are passed the same way as the named row callbacks. F is added
                    // only when Unpaid is above zero.
                    column.Item().Row(e);

                    if (ruj.rto.Unpaid > 0m)
                        column.Item().Row(F);

                    if (!string.IsNullOrWhiteSpace(ruj.rto.InvoiceNumber))
                    {
                        column.Item().PaddingTop(2).AlignCenter()
                            .Text(HardwarePrintingService.A(ruj.rto.InvoiceNumber))
                            .FontSize(rui);
                    }
                }

                // The notes text is printed as stored, without a label.
                if (ruj.F && !string.IsNullOrWhiteSpace(ruj.rto.Notes))
                {
                    column.Item().PaddingTop(4)
                        .Text(ruj.rto.Notes)
                        .FontSize(ruf);
                }

                // Shown for every order not yet delivered, whichever money shape was used.
                if (!ruj.rto.IsDelivered)
                {
                    column.Item().PaddingTop(6).Border(0.75f).Padding(3).AlignCenter()
                        .Text(ruj.rtr.roq.Get(eaa.fkk.Ckr(), ruj.rts))
                        .FontSize(rui)
                        .Bold();
                }

                if (ruj.f && !string.IsNullOrWhiteSpace(ruj.rtx))
                {
                    column.Item().PaddingTop(4).AlignCenter()
                        .Text(ruj.rtx)
                        .FontSize(ruf)
                        .Bold();
                }

                if (ruj.D)
                {
                    column.Item().PaddingTop(5).AlignCenter()
                        .Width(rue ? 30 : 25, Unit.Millimetre)
                        .Column(b);
                }

                // A trailing padded item leaves 3 points of space after the last block.
                column.Item().PaddingBottom(3);
            }

            internal void ComposeAssetDetails(ColumnDescriptor column)
            {
                if (!string.IsNullOrWhiteSpace(ruj.rto.AssetTypeName))
                {
                    column.Item()
                        .Text(ruj.rto.AssetTypeName)
                        .FontSize(ruc)
                        .Bold();
                }

                foreach (var field in ruj.rto.AssetFields)
                {
                    // Each field prints as its name, the eaa.fkk.arM separator, and the value
                    // passed through HardwarePrintingService.a, one line per field in list order.
                    column.Item()
                        .Text(field.Name + eaa.fkk.arM() + HardwarePrintingService.a(field.Value))
                        .FontSize(ruf);
                }
            }

            internal void ComposeLines(ColumnDescriptor column)
            {
                // With no lines, both separator rules are skipped as well, so the money rows
                // follow directly.
                if (ruj.rto.Lines.Count == 0)
                    return;

                column.Item().PaddingTop(5).LineHorizontal(0.5f);

                foreach (var line in ruj.rto.Lines)
                {
                    // A new J instance is created for each line so that the lineScope.A row
                    // callback reads this line and this scope. A single shared instance would
                    // leave every row reading whatever line it held when QuestPDF invoked the
                    // callback.
                    var lineScope = new HardwarePrintingService.J();
                    lineScope.rvb = this;
                    lineScope.rva = line;

                    column.Item().PaddingTop(3)
                        .Text(lineScope.rva.Name)
                        .FontSize(ruc)
                        .Bold();
                    // Each item's name prints bold on its own row, followed by the row drawn by
                    // lineScope.A.
                    column.Item().Row(lineScope.A);
                }

                column.Item().PaddingTop(4).LineHorizontal(0.5f);
            }

            internal void ComposeAdjustmentRow(RowDescriptor row)
            {
                row.RelativeItem()
                    .Text(ruj.rtr.roq.Get(eaa.fkk.arS(), ruj.rts))
                    .FontSize(ruc)
                    .Bold();
                // Unlike the totals, this amount uses the eaa.fkk.dUw format, goes through
                // HardwarePrintingService.A, and has no ruj.rtw appended.
                row.AutoItem()
                    .Text(HardwarePrintingService.A(ruj.rto.Adjustment.ToString(eaa.fkk.dUw())))
                    .FontSize(ruc);
            }

            internal void ComposeTotalRow(RowDescriptor row)
            {
                row.RelativeItem()
                    .Text(ruj.rtr.roq.Get(eaa.fkk.Ckp(), ruj.rts))
                    .FontSize(rue ? 13 : 11)
                    .Bold();
                // Each money row concatenates the amount formatted with eaa.fkk.aNB, the
                // eaa.fkk.aGe separator and ruj.rtw.
                row.AutoItem()
                    .Text(ruj.rto.Total.ToString(eaa.fkk.aNB()) + eaa.fkk.aGe() + ruj.rtw)
                    .FontSize(rue ? 13 : 11)
                    .Bold();
            }

            internal void ComposePaidRow(RowDescriptor row)
            {
                row.RelativeItem()
                    .Text(ruj.rtr.roq.Get(eaa.fkk.Cku(), ruj.rts))
                    .FontSize(ruf);
                row.AutoItem()
                    .Text(ruj.rto.Paid.ToString(eaa.fkk.aNB()) + eaa.fkk.aGe() + ruj.rtw)
                    .FontSize(ruf);
            }

            internal void ComposeRemainingRow(RowDescriptor row)
            {
                row.RelativeItem()
                    .Text(ruj.rtr.roq.Get(eaa.fkk.CkR(), ruj.rts))
                    .FontSize(ruc)
                    .Bold();
                row.AutoItem()
                    .Text(ruj.rto.Remaining.ToString(eaa.fkk.aNB()) + eaa.fkk.aGe() + ruj.rtw)
                    .FontSize(ruc)
                    .Bold();
            }

            /// <summary>
            /// It has the same label and amount as ComposePaidRow, but uses the larger bold ruc
            /// size because it stands alone in the not-yet-delivered shape.
            /// </summary>
            internal void ComposePaidSummaryRow(RowDescriptor row)
            {
                row.RelativeItem()
                    .Text(ruj.rtr.roq.Get(eaa.fkk.Cku(), ruj.rts))
                    .FontSize(ruc)
                    .Bold();
                row.AutoItem()
                    .Text(ruj.rto.Paid.ToString(eaa.fkk.aNB()) + eaa.fkk.aGe() + ruj.rtw)
                    .FontSize(ruc)
                    .Bold();
            }

            internal void ComposeDeliveredAdjustmentRow(RowDescriptor row)
            {
                row.RelativeItem()
                    .Text(ruj.rtr.roq.Get(eaa.fkk.arS(), ruj.rts))
                    .FontSize(ruc)
                    .Bold();
                // It is formatted with aNB, without the A wrapper and without ruj.rtw, unlike
                // ComposeAdjustmentRow.
                row.AutoItem()
                    .Text(ruj.rto.Adjustment.ToString(eaa.fkk.aNB()))
                    .FontSize(ruc);
            }

            internal void ComposeSubtotalRow(RowDescriptor row)
            {
                row.RelativeItem()
                    .Text(ruj.rtr.roq.Get(eaa.fkk.Ckw(), ruj.rts))
                    .FontSize(ruf);
                // The subtotal shows rto.Total, while ComposeFinalTotalRow shows rto.FinalTotal
                // under the same Ckp-style heading size. Both rows appear only when a discount
                // exists.
                row.AutoItem()
                    .Text(ruj.rto.Total.ToString(eaa.fkk.aNB()) + eaa.fkk.aGe() + ruj.rtw)
                    .FontSize(ruf);
            }

            internal void ComposeDiscountRow(RowDescriptor row)
            {
                row.RelativeItem()
                    .Text(ruj.rtr.roq.Get(eaa.fkk.Ckx(), ruj.rts))
                    .FontSize(ruf);
                // The discount amount is prefixed with the string from eaa.fkk.mT before the usual
                // amount, separator and ruj.rtw.
                row.AutoItem()
                    .Text(eaa.fkk.mT() + ruj.rto.Discount.ToString(eaa.fkk.aNB()) + eaa.fkk.aGe() + ruj.rtw)
                    .FontSize(ruf);
            }

            internal void ComposeFinalTotalRow(RowDescriptor row)
            {
                row.RelativeItem()
                    .Text(ruj.rtr.roq.Get(eaa.fkk.Ckp(), ruj.rts))
                    .FontSize(rue ? 13 : 11)
                    .Bold();
                // In the delivered shape, FinalTotal takes the place of Total from the first
                // shape, at the same size of 13 or 11.
                row.AutoItem()
                    .Text(ruj.rto.FinalTotal.ToString(eaa.fkk.aNB()) + eaa.fkk.aGe() + ruj.rtw)
                    .FontSize(rue ? 13 : 11)
                    .Bold();
            }
        }
    }
}
