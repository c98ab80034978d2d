/*
 * Lays out an invoice, renders it to a bitmap and sends it to a receipt printer, and builds small
 * QuestPDF pieces for service order labels and receipts. PrintInvoiceCore first picks a page width
 * and raster DPI from the printer kind and its settings. It then estimates a page height from the
 * item count, builds a one-page QuestPDF document, renders it to images and joins them with
 * StitchImages into one bitmap. That bitmap goes out through the printer driver, a raw TCP socket,
 * the system print queue or a raw ESC/POS byte stream, and local printers fall back to image
 * printing if the raw path throws. The remaining methods compose the label page, a full-bleed
 * image page, payment rows, a QR or Code 128 code, and item rows.
 */
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;

namespace JalneVik.Desktop.Services;
public partial class HardwarePrintingService : IHardwarePrintingService
{
    /// <summary>
    /// Failures while building or rendering the document are only logged and end the call, even for
    /// network printers. Once the ESC/POS stage is reached, a network failure is thrown to the
    /// caller, while a local failure falls back to image printing.
    /// </summary>
    private void PrintInvoiceCore(
        Invoice invoice,
        string printerName,
        bool isNetwork,
        double paperWidthMm,
        string printerDriver,
        string printerPort,
        string layoutMode,
        int compactItemThreshold,
        string watermarkText,
        double cutterFeedMm,
        string host)
    {
        Serilog.Log.Information("Printing invoice {InvoiceNumber} on printer {Printer}", invoice.InvoiceNumber, printerName);

        // These defaults remain when a local printer's settings are invalid or cannot be read.
        int renderDpi = 203;
        float pageWidthMm = 72f;

        if (isNetwork)
        {
            renderDpi = 203;
            // An 80 mm roll (paperWidthMm 80) gives 72 mm and a 58 mm roll gives 48 mm; any value
            // from 70 upward counts as wide.
            pageWidthMm = paperWidthMm >= 70d ? 72f : 48f;
            Serilog.Log.Debug("Network printer: page width {Width}mm, DPI {Dpi}", pageWidthMm, renderDpi);
        }
        else
        {
            try
            {
                var printerSettings = new System.Drawing.Printing.PrinterSettings
                {
                    PrinterName = printerName ?? string.Empty
                };

                if (printerSettings.IsValid)
                {
                    int maxDpi = 0;
                    // Keeps the highest vertical resolution the driver reports. If none is above
                    // zero, the default page resolution is used, and the result is passed through
                    // ClampDpi with bounds 203 and 600.
                    foreach (System.Drawing.Printing.PrinterResolution res in printerSettings.PrinterResolutions)
                    {
                        if (res.Y > maxDpi)
                        {
                            maxDpi = res.Y;
                        }
                    }
                    if (maxDpi > 0)
                    {
                        renderDpi = maxDpi;
                    }
                    else
                    {
                        renderDpi = printerSettings.DefaultPageSettings.PrinterResolution.Y;
                    }
                    renderDpi = ClampDpi(renderDpi, 203, 600);

                    RectangleF printableArea = printerSettings.DefaultPageSettings.PrintableArea;
                    // PrintableArea is in hundredths of an inch, so 283 becomes 2.83 in, or 71.88
                    // mm. Subtracting 2 mm gives a 69.88 mm page, which is below the 70 mm wide
                    // threshold and selects the small fonts. Widths of 10 mm or less are ignored
                    // and the 72 mm default stays.
                    float printableWidthMm = printableArea.Width / 100f * 25.4f;
                    if (printableWidthMm > 10f)
                    {
                        pageWidthMm = printableWidthMm - 2f;
                    }
                    Serilog.Log.Debug("Local printer: page width {Width}mm, DPI {Dpi}", pageWidthMm, renderDpi);
                }
                else
                {
                    Serilog.Log.Warning("Printer '{Printer}' is not valid or not found on this system.", printerName);
                }
            }
            catch (System.Exception ex)
            {
                Serilog.Log.Error(ex, "Could not read settings of printer {Printer}", printerName);
            }
        }

        // For local printers printed through their driver, this replaces the width and DPI read
        // above: the width follows the same 70 mm roll rule and the DPI is fixed at 300.
        bool useDriverPrinting = !isNetwork && UsesDriverPrinting(printerName, printerDriver, printerPort);
        if (useDriverPrinting)
        {
            pageWidthMm = paperWidthMm >= 70d ? 72f : 48f;
            renderDpi = 300;
            Serilog.Log.Information("Printer {Printer} is printed through its driver, page width {Width}mm", printerName, pageWidthMm);
        }

        // A page of 70 mm or more uses fonts 11/9/8; anything narrower uses 9/8/7.
        bool wide = pageWidthMm >= 70f;
        float baseFont = wide ? 11 : 9;
        float mediumFont = wide ? 9 : 8;
        float smallFont = wide ? 8 : 7;
        Serilog.Log.Information("Invoice page width {Width}mm, render DPI {Dpi}", pageWidthMm, renderDpi);

        // "compact" and "full" force the layout. Any other value, null included, picks compact
        // once the item count reaches the threshold; with a threshold of 10, 12 items are compact
        // and 9 are not.
        bool compact = layoutMode switch
        {
            "compact" => true,
            "full" => false,
            _ => invoice.Items.Count >= compactItemThreshold
        };
        float rowHeightMm = compact ? 12f : 35f;
        // The height is 180 mm plus one row per item, held between 300 and 2500 mm. Five full
        // items give 180 + 175 = 355 mm, three compact items give 216 and become 300, and 80 full
        // items give 2980 and become 2500.
        float estimatedHeightMm = 180f + invoice.Items.Count * rowHeightMm;
        float pageHeightMm = System.Math.Min(2500f, System.Math.Max(300f, estimatedHeightMm));
        Serilog.Log.Information("Invoice page height {Height}mm for {Count} items, compact: {Compact}", pageHeightMm, invoice.Items.Count, compact);

        IDocument document;
        try
        {
            Serilog.Log.Debug("Building QuestPDF Document context...");
            // One page with no margin, whose content column is wrapped by ApplyWatermark before
            // the invoice body is composed into it.
            document = Document.Create(container =>
            {
                container.Page(page =>
                {
                    page.Size(pageWidthMm, pageHeightMm, Unit.Millimetre);
                    page.Margin(0f, Unit.Point);
                    page.PageColor(Colors.White);
                    page.DefaultTextStyle(x => x.FontSize(baseFont).FontFamily("Arial").FontColor(Colors.Black));

                    ApplyWatermark(page.Content(), watermarkText)
                        .Column(column => ComposeInvoiceContent(column, invoice, wide, compact, mediumFont, smallFont));
                });
            });
            Serilog.Log.Debug("QuestPDF Document built.");
        }
        catch (System.Exception ex)
        {
            Serilog.Log.Error(ex, "Failed to build invoice document.");
            return;
        }

        // Declared outside the try blocks so the branches below and the final cleanup can reach
        // and dispose it.
        System.Drawing.Bitmap? stitched = null;
        try
        {
            Serilog.Log.Information("Rendering invoice at {Dpi} DPI, width {Width}mm ({Pixels}px), network: {IsNetwork}",
                renderDpi, pageWidthMm, (int)(pageWidthMm / 25.4f * renderDpi), isNetwork);
            // GenerateImages yields image data for each page; StitchImages joins them into the
            // single bitmap used by every print path below.
            var images = document.GenerateImages(new ImageGenerationSettings { RasterDpi = renderDpi }).ToList();
            Serilog.Log.Information("Generated {Count} images for invoice.", images.Count);

            SaveDebugImages(images, $"factura_{invoice.InvoiceNumber}_{System.DateTime.Now:yyyy-MM-dd_HH-mm-ss}");
            stitched = StitchImages(images);
        }
        catch (System.Exception ex)
        {
            Serilog.Log.Error(ex, "Failed to render invoice images.");
            stitched?.Dispose();
            return;
        }

        // The driver path resizes with a cutter feed of 0 and hands the image to
        // PrintImageInternal. It returns after disposing the bitmap, so no ESC/POS bytes are
        // built.
        if (useDriverPrinting && stitched is not null)
        {
            try
            {
                using var resizedImage = ResizeToWidth(stitched, 0d);
                PrintImageInternal(resizedImage, printerName, 1, null, 0d, pageWidthMm);
            }
            catch (System.Exception ex)
            {
                Serilog.Log.Error(ex, "Failed to print image for printer {Printer}.", printerName);
            }
            finally
            {
                stitched.Dispose();
            }
            return;
        }

        // Collects ESC @ init, the raster image (local printers only) and the cut trailer; only
        // the raw local branch sends this list.
        var bytes = new System.Collections.Generic.List<byte>();
        System.Drawing.Bitmap? stitchedToPrint = null;
        try
        {
            try
            {
                Serilog.Log.Debug("Building ESC/POS command stream...");

                // 1. Initialize ESC @
                byte[] init = new byte[] { 0x1B, 0x40 };
                bytes.AddRange(init);

                // 2. Convert final image scaled with cut offset
                if (stitched is not null)
                {
                    using var finalImage = ResizeToWidth(stitched, cutterFeedMm);
                    if (finalImage.Width > 0 && finalImage.Height > 0)
                    {
                        // Pad width to multiple of 8 to prevent cumulative offset drift in 1-bit raster mode
                        int paddedWidth = ((finalImage.Width + 7) / 8) * 8;
                        // Cleared to white so the added right-hand columns print as blank rather
                        // than as dots.
                        using var paddedImage = new System.Drawing.Bitmap(paddedWidth, finalImage.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                        using (var g = System.Drawing.Graphics.FromImage(paddedImage))
                        {
                            g.Clear(System.Drawing.Color.White);
                            g.DrawImage(finalImage, 0, 0);
                        }

                        using var grayImage = ToGrayscaleBitmap(paddedImage);
                        Serilog.Log.Debug("Padded image {Width}x{Height} to width {PaddedWidth} for ESC/POS alignment", finalImage.Width, finalImage.Height, paddedWidth);

                        // Save grayscale debug image to help diagnose black-on-black with watermarks
                        try
                        {
                            // Written to the application folder and overwritten on each invoice. A
                            // failed save is swallowed so it cannot stop printing.
                            string grayDebugPath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "invoice_debug_grayscale.png");
                            grayImage.Save(grayDebugPath, System.Drawing.Imaging.ImageFormat.Png);
                        }
                        catch { }

                        // The network helper takes a bitmap rather than GS v 0 bytes. grayImage is
                        // cloned because it is disposed when its using scope ends, and the clone
                        // is disposed in the finally block.
                        if (isNetwork)
                        {
                            stitchedToPrint = (System.Drawing.Bitmap)grayImage.Clone();
                        }
                        else
                        {
                            byte[] imageBytes = ConvertImageToEscPosGsV0(grayImage);
                            bytes.AddRange(imageBytes);
                            Serilog.Log.Debug("Appended {Length} bytes of ESC/POS raster image.", imageBytes.Length);
                        }
                    }
                }

                // 3. Cut paper (GS V 66 0)
                byte[] cut = new byte[] { 0x0A, 0x0A, 0x1D, 0x56, 0x42, 0x00 };
                bytes.AddRange(cut);

                if (isNetwork)
                {
                    Serilog.Log.Information("Sending receipt via raw TCP socket to network printer {IP}:{Port}...", host, NetworkPrinterDiscoveryService.RawPrintPort);
                    // Blocks on the async send. A false result becomes an
                    // InvalidOperationException with the localized message, which the catch below
                    // rethrows for network printers.
                    if (NetworkRawPrinterHelper.SendReceiptAsync(host, NetworkPrinterDiscoveryService.RawPrintPort, init, stitchedToPrint, cut).GetAwaiter().GetResult())
                    {
                        Serilog.Log.Information("Network ticket printed successfully via raw TCP to {IP}:{Port}", host, NetworkPrinterDiscoveryService.RawPrintPort);
                    }
                    else
                    {
                        Serilog.Log.Warning("Raw TCP socket printing failed or timed out. Printer {IP}:{Port} may be offline.", host, NetworkPrinterDiscoveryService.RawPrintPort);
                        throw new System.InvalidOperationException(string.Format(_localizer.Get("Printing.PrintFailedFormat"), printerName));
                    }
                }
                else if (UsesSystemPrintQueue(printerName) && stitched is not null)
                {
                    PrintBitmapViaSystemQueue(stitched, renderDpi, $"factura_{invoice.InvoiceNumber}_{System.DateTime.Now:yyyy-MM-dd_HH-mm-ss}");
                }
                else
                {
                    Serilog.Log.Information("Sending {Count} bytes (raster image) to local printer {Printer} using RawPrinterHelper", bytes.Count, printerName);
                    // A false return is only logged; the image fallback below runs only when an
                    // exception is thrown.
                    if (RawPrinterHelper.SendBytesToPrinter(printerName, bytes.ToArray()))
                    {
                        Serilog.Log.Information("Invoice printed successfully via raw port to {Printer}", printerName);
                    }
                    else
                    {
                        Serilog.Log.Warning("Raw printing of the invoice failed.");
                    }
                }
                // Returning here still runs the outer finally, which disposes both bitmaps.
                return;
            }
            catch (System.Exception ex)
            {
                Serilog.Log.Error(ex, "Failed to print invoice via ESC/POS raw printing.");
                // Only local printers get the image fallback. Network failures are thrown on, so the
                // sale screen warns that the receipt was not printed.
                if (isNetwork)
                    throw;
                if (stitched is not null)
                {
                    Serilog.Log.Information("Falling back to image-only printing on local printer...");
                    // The fallback prints the original stitched bitmap without the ESC/POS padding
                    // or grayscale step.
                    PrintImageInternal(stitched, printerName, 1, null, 0d, null);
                }
                return;
            }
        }
        finally
        {
            // Runs on every exit past this point; stitchedToPrint is non-null only on the network
            // path.
            stitched?.Dispose();
            stitchedToPrint?.Dispose();
        }
    }

    /// <summary>
    /// Builds a one-page label with a square QR cell of qrSizeMm on the left, a 1.2 mm gap, and a
    /// text column on the right. The code, name and phone are each capped at 34%, 20% and 16% of
    /// contentHeightMm and shrunk by ScaleToFit; with contentHeightMm 20 the caps are 6.8, 4 and
    /// 3.2 mm. Name and phone are skipped when blank, and a QR failure is logged, leaving the left
    /// cell empty.
    /// </summary>
    private IDocument CreateServiceOrderLabelDocument(
        ServiceOrderReceiptDto receipt,
        string code,
        string watermarkText,
        float widthMm,
        float heightMm,
        float marginTopMm,
        float qrSizeMm,
        float contentHeightMm)
    {
        return Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Size(widthMm, heightMm, Unit.Millimetre);
                page.MarginTop(marginTopMm, Unit.Millimetre);
                page.MarginHorizontal(1.2f, Unit.Millimetre);
                page.MarginBottom(1f, Unit.Millimetre);
                page.PageColor(Colors.White);
                page.DefaultTextStyle(LabelTextStyle);

                ApplyWatermark(page.Content(), watermarkText).Row(row =>
                {
                    row.ConstantItem(qrSizeMm, Unit.Millimetre).AlignMiddle().AlignCenter().Column(col =>
                    {
                        try
                        {
                            byte[] qrImage = GenerateQrPng(code, 400);
                            col.Item().Width(qrSizeMm, Unit.Millimetre).Height(qrSizeMm, Unit.Millimetre).Image(qrImage);
                        }
                        catch (System.Exception ex)
                        {
                            Serilog.Log.Warning(ex, "Failed to render label QR code.");
                        }
                    });

                    row.ConstantItem(1.2f, Unit.Millimetre);

                    row.RelativeItem().AlignMiddle().Column(col =>
                    {
                        col.Item().MaxHeight(contentHeightMm * 0.34f, Unit.Millimetre).ScaleToFit()
                           .Text(SanitizeText(code)).FontSize(18f).ExtraBold();

                        if (!string.IsNullOrWhiteSpace(receipt.CustomerName))
                        {
                            col.Item().MaxHeight(contentHeightMm * 0.2f, Unit.Millimetre).ScaleToFit()
                               .Text(receipt.CustomerName).FontSize(9f).Bold();
                        }
                        if (!string.IsNullOrWhiteSpace(receipt.CustomerPhone))
                        {
                            col.Item().MaxHeight(contentHeightMm * 0.16f, Unit.Millimetre).ScaleToFit()
                               .Text(SanitizeText(receipt.CustomerPhone)).FontSize(8f).SemiBold();
                        }
                    });
                });
            });
        });
    }

    /// <summary>
    /// The page is exactly widthMm by heightMm with no margin, and the image fills its content
    /// area.
    /// </summary>
    private static IDocument CreateImageDocument(byte[] imageBytes, float widthMm, float heightMm)
    {
        return Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Size(widthMm, heightMm, Unit.Millimetre);
                page.Margin(0f, Unit.Point);
                page.PageColor(Colors.White);
                page.Content().Image(imageBytes);
            });
        });
    }

    /// <summary>
    /// Localized label on the left takes the free width, and the paid total, formatted to two
    /// decimals plus the currency, sits on the right at its natural width.
    /// </summary>
    private void ComposePaidRow(RowDescriptor row, ServiceOrderReceiptDto receipt, string language, string currency, float smallFont)
    {
        row.RelativeItem().Text(_localizer.Get("Total Pagado:", language)).FontSize(smallFont);
        row.AutoItem().Text($"{receipt.PaidTotal:N2} {currency}").FontSize(smallFont);
    }

    /// <summary>
    /// Same layout as the paid row, but shows the unpaid amount in bold at the larger font.
    /// </summary>
    private void ComposeBalanceRow(RowDescriptor row, ServiceOrderReceiptDto receipt, string language, string currency, float largeFont)
    {
        row.RelativeItem().Text(_localizer.Get("Saldo:", language)).FontSize(largeFont).Bold();
        row.AutoItem().Text($"{receipt.Unpaid:N2} {currency}").FontSize(largeFont).Bold();
    }

    /// <summary>
    /// Draws a QR code (30 or 25 mm high) or a Code 128 barcode (14 or 12 mm) and then the code as
    /// bold text. If drawing throws, the text line is skipped as well and the receipt is built
    /// without the code.
    /// </summary>
    private static void ComposeServiceOrderCode(ColumnDescriptor column, string code, bool useQrCode, bool wide)
    {
        try
        {
            if (useQrCode)
            {
                Barcoder.IBarcode qrCode = Barcoder.Qr.QrEncoder.Encode(code, Barcoder.Qr.ErrorCorrectionLevel.L, Barcoder.Qr.Encoding.Auto);
                column.Item().Height(wide ? 30 : 25, Unit.Millimetre).AlignCenter().Barcode(qrCode, null);
            }
            else
            {
                column.Item().Height(wide ? 14 : 12, Unit.Millimetre).AlignCenter()
                      .BarcodeCode128(code, true, false, new QuestPDF.Drawing.BarcodeRenderOptions { IncludeContentAsText = false });
            }
            column.Item().AlignCenter().Text(SanitizeText(code)).FontSize(wide ? 11 : 9).Bold();
        }
        catch (System.Exception ex)
        {
            Serilog.Log.Warning(ex, "Failed to render service order barcode.");
        }
    }

    /// <summary>
    /// Quantity times unit price on the left at the small font, and the line total on the right at
    /// its own font size, all to two decimals.
    /// </summary>
    private static void ComposeReceiptLineRow(RowDescriptor row, ServiceOrderReceiptLine line, float smallFont, float totalFont)
    {
        row.RelativeItem().Text(SanitizeText($"{line.Quantity:N2} x {line.UnitPrice:N2}")).FontSize(smallFont);
        row.AutoItem().Text($"{line.Total:N2}").FontSize(totalFont);
    }
}
