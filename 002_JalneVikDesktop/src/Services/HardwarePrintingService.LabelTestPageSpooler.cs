/*
 * Builds product-label and printer test-page layouts with QuestPDF, rasterizes them to PNG page
 * images, and sends them to a printer in one of two ways. The raw path converts the images to a
 * padded one-bit bitmap and pushes it, framed by initialisation and cut bytes, to a network
 * printer's raw port. The spooler path hands each page image to a Windows PrintDocument, scaled to
 * the printable area. Both printing paths run on the thread pool and log exceptions instead of
 * throwing them; the raw path reports failure by returning false. PrintTest is a minimal text-only
 * spooler print that does not use QuestPDF.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JalneVik.Application.Interfaces;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using Serilog;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.Services;

public partial class HardwarePrintingService : IHardwarePrintingService
{
    /// <summary>
    /// Lays out a single page sized exactly to the label in millimetres, with no margin. Each show
    /// flag adds or omits one section, stacked top to bottom in one column after the top spacing.
    /// </summary>
    private IDocument RenderLabelDocument(
        Product product,
        string language,
        float labelWidthMm,
        float labelHeightMm,
        float topSpacingMm,
        string? logoPath,
        bool hideDefaultLogo,
        bool showLogo,
        bool showStoreName,
        string? storeName,
        bool showProductName,
        List<string> detailLines,
        bool showUnitInfo,
        string? unitValue,
        string? unitLabel,
        bool showPrice,
        decimal price,
        bool showBarcode,
        bool useQrCode,
        string? barcodeValue)
    {
        return Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Size(labelWidthMm, labelHeightMm, Unit.Millimetre);
                page.Margin(0);
                page.PageColor(Colors.White);
                page.DefaultTextStyle(LabelTextStyle);

                ApplyTextDirection(page.Content(), language)
                    .Column(column =>
                    {
                        // An empty fixed-height item shifts all content down; for example,
                        // topSpacingMm = 3 starts the first section 3 mm below the top edge.
                        column.Item().Height(topSpacingMm, Unit.Millimetre);

                        // A custom logo is used only if it exists on disk; otherwise the default
                        // logo is used, unless hideDefaultLogo is set, which gives null. A custom
                        // path that does not exist also falls back to the default.
                        var resolvedLogoPath = !string.IsNullOrEmpty(logoPath) && File.Exists(logoPath)
                            ? logoPath
                            : hideDefaultLogo ? null : DefaultLogoProvider.GetDefaultLogoFilePath();

                        if (showLogo || showStoreName)
                        {
                            column.Item().PaddingHorizontal(6).AlignCenter().Row(row =>
                            {
                                // Existence is checked again because the default path may also
                                // point to a missing file; in that case the row simply has no
                                // logo.
                                if (showLogo && !string.IsNullOrEmpty(resolvedLogoPath) && File.Exists(resolvedLogoPath))
                                {
                                    row.ConstantItem(10, Unit.Millimetre).Image(resolvedLogoPath);
                                }

                                // The 1 mm spacer appears only when both the logo and the store
                                // name are enabled.
                                if (showLogo && showStoreName)
                                {
                                    row.ConstantItem(1, Unit.Millimetre);
                                }

                                if (showStoreName)
                                {
                                    row.AutoItem().AlignMiddle().Text(storeName)
                                        .FontSize(9)
                                        .Bold()
                                        .FontColor(Colors.Grey.Darken3);
                                }
                            });

                            // The divider is drawn whenever either header flag is on, even if no
                            // logo file was found.
                            column.Item().PaddingHorizontal(6).PaddingVertical(0.2f).LineHorizontal(0.5f).LineColor(Colors.Grey.Lighten2);
                        }

                        if (showProductName)
                        {
                            // The name is placed in a fixed 10 mm box and ScaleToFit shrinks a
                            // long name to fit rather than letting it add height.
                            column.Item().PaddingHorizontal(2).Height(10, Unit.Millimetre).AlignCenter().ScaleToFit()
                                .Text(product.Name)
                                .FontSize(12)
                                .Bold();
                        }

                        foreach (var line in detailLines)
                        {
                            // Each detail line is capped at 4.5 mm and scaled down if it would be
                            // taller. An empty list adds no rows.
                            column.Item().PaddingHorizontal(2).MaxHeight(4.5f, Unit.Millimetre).AlignCenter().ScaleToFit()
                                .Text(line)
                                .FontSize(9)
                                .SemiBold()
                                .FontColor(Colors.Grey.Darken3);
                        }

                        // The line is skipped when unitValue is empty. For example, unitValue
                        // "500" with unitLabel "g" prints "500 (g)".
                        if (showUnitInfo && !string.IsNullOrEmpty(unitValue))
                        {
                            column.Item().AlignCenter().Text(unitValue + " (" + unitLabel + ")")
                                .FontSize(9)
                                .FontColor(Colors.Grey.Darken2);
                        }

                        if (showPrice)
                        {
                            // The price uses two decimals in the current culture, so 12.5 prints
                            // as "12.50" (or "12,50" under a comma culture), followed by the
                            // localized currency. The whole row is scaled down to fit 16 mm.
                            column.Item().PaddingHorizontal(2).Height(16, Unit.Millimetre).AlignCenter().ScaleToFit().Row(row =>
                            {
                                row.AutoItem().Text($"{price:F2}").FontSize(32).ExtraBold();
                                row.ConstantItem(2, Unit.Millimetre);
                                row.AutoItem().Text(_localizer.Get("Printing.Currency", language)).FontSize(32).Bold();
                            });
                        }

                        if (showBarcode)
                        {
                            // The barcode width is capped at the label width minus 10 mm; for
                            // example, a 50 mm label allows 40 mm.
                            column.Item().PaddingTop(1).AlignCenter().MaxWidth(labelWidthMm - 10, Unit.Millimetre).Column(barcodeColumn =>
                            {
                                try
                                {
                                    // An exception while generating the QR image or the Code 128
                                    // barcode is caught and logged. The barcode area is then left
                                    // empty instead of failing the whole label.
                                    if (useQrCode)
                                    {
                                        byte[] qrImage = GenerateQrCodePng(barcodeValue, 600);
                                        barcodeColumn.Item().Height(25, Unit.Millimetre).Image(qrImage);
                                    }
                                    else if (!string.IsNullOrEmpty(barcodeValue))
                                    {
                                        // Code 128 is drawn only for a non-empty value, and the
                                        // human-readable text under the bars is turned off.
                                        barcodeColumn.Item().Height(10, Unit.Millimetre).BarcodeCode128(barcodeValue, true, false,
                                            new QuestPDF.Drawing.BarcodeRenderOptions { IncludeContentAsText = false });
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Log.Warning(ex, "Failed to render label barcode");
                                }
                            });
                        }
                    });
            });
        });
    }

    /// <summary>
    /// A compact version of the price row: 14 pt amount, 1 mm gap, 12 pt localized currency,
    /// composed into a row the caller provides.
    /// </summary>
    private void ComposeCompactPriceRow(RowDescriptor row, decimal price, string language)
    {
        row.AutoItem().Text($"{price:F2}").FontSize(14).ExtraBold();
        row.ConstantItem(1, Unit.Millimetre);
        row.AutoItem().Text(_localizer.Get("Printing.Currency", language)).FontSize(12).Bold();
    }

    private Task<bool> SendRawToNetworkPrinterAsync(Document document, string ipAddress, string label)
    {
        return Task.Run(async () =>
        {
            try
            {
                // Pages are rasterized at 203 DPI, and the resulting pixels are passed on to the
                // printer without being resized.
                var images = document.GenerateImages(new ImageGenerationSettings { RasterDpi = 203 }).ToList();

                // The images are saved before any conversion, so what is saved is the unmodified
                // render.
                SaveRenderedImages(images, label);

                // All page images are combined into one bitmap. A null result means nothing can be
                // sent, so the method returns false.
                using var original = CreateBitmapFromPngBytes(images);
                if (original == null)
                    return false;
                using var transformedBitmap = TransformBitmap(original, 0d);
                if (transformedBitmap.Width <= 0 || transformedBitmap.Height <= 0)
                    return false;

                // Rounds the width up to a multiple of 8 so each one-bit row packs into whole
                // bytes. For example, 383 px gives (390/8)*8 = 384, and 384 stays 384.
                int paddedWidth = (transformedBitmap.Width + 7) / 8 * 8;
                using var paddedBitmap = new Bitmap(paddedWidth, transformedBitmap.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                using (var graphics = Graphics.FromImage(paddedBitmap))
                {
                    // The extra padding columns are cleared to white so they print blank.
                    graphics.Clear(System.Drawing.Color.White);
                    graphics.DrawImage(transformedBitmap, 0, 0);
                }

                using var monochromeBitmap = ConvertTo1BitBitmap(paddedBitmap);
                byte[] escInit = new byte[] { 0x1B, 0x40 };
                byte[] escCut = new byte[] { 0x0A, 0x0A, 0x1D, 0x56, 0x42, 0x00 };
                // Sends the escInit bytes, then the bitmap, then the escCut bytes to the discovery
                // service's raw port, and returns the helper's result.
                return await NetworkRawPrinterHelper.SendReceiptAsync(ipAddress, NetworkPrinterDiscoveryService.RawPrintPort, escInit, monochromeBitmap, escCut);
            }
            catch (Exception ex)
            {
                // Any exception during rendering or sending becomes a false result, so callers
                // never see a thrown error from this task.
                Log.Error(ex, "Failed to render/send raw QuestPDF payload to {Ip}", ipAddress);
                return false;
            }
        });
    }

    private IDocument RenderTestPageDocument(int paperWidthMm, string language, string title, string printerAddress)
    {
        return Document.Create(container =>
        {
            container.Page(page =>
            {
                // The page width comes from GetPageWidthMm for the given paper width, while the
                // height is fixed at 100 mm.
                page.Size(GetPageWidthMm(paperWidthMm), 100, Unit.Millimetre);
                page.Margin(0);
                page.PageColor(Colors.White);
                page.DefaultTextStyle(TestPageTextStyle);

                ApplyTextDirection(page.Content(), language)
                    .Column(column =>
                    {
                        column.Item().AlignCenter().PaddingTop(4).Text(title)
                            .FontSize(16)
                            .Bold();

                        column.Item().AlignCenter().Text(_localizer.Get("Printing.TestPage", language))
                            .FontSize(12);

                        column.Item().AlignCenter().Text($"{paperWidthMm} mm - {printerAddress}")
                            .FontSize(10);

                        // The timestamp uses local time and the invariant culture, so its format
                        // does not change with the UI language.
                        column.Item().AlignCenter().Text(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture))
                            .FontSize(10);

                        column.Item().PaddingBottom(3);
                    });
            });
        });
    }

    /// <summary>
    /// The returned task completes even when printing fails; failures are only logged.
    /// </summary>
    private Task PrintViaSystemSpoolerAsync(IDocument document, string printerName, string label, bool allowColor, bool isReceipt)
    {
        return Task.Run(() =>
        {
            try
            {
                Log.Information("Starting standard sys spooler print rendering for {Label}", label);
                using var pd = new PrintDocument();
                pd.PrinterSettings.PrinterName = printerName;

                // dpi starts at 300. It is replaced by the highest vertical resolution the printer
                // reports, or by the default page resolution if none is positive, and then passed
                // through ClampValue with 300 and 600. For example, reported values 300 and 600
                // select 600.
                int dpi = 300;
                try
                {
                    if (pd.PrinterSettings.IsValid)
                    {
                        int maxDpi = 0;
                        foreach (PrinterResolution resolution in pd.PrinterSettings.PrinterResolutions)
                        {
                            if (resolution.Y > maxDpi)
                            {
                                maxDpi = resolution.Y;
                            }
                        }

                        if (maxDpi > 0)
                        {
                            dpi = maxDpi;
                        }
                        else
                        {
                            dpi = pd.DefaultPageSettings.PrinterResolution.Y;
                        }

                        dpi = ClampValue(dpi, 300, 600);
                        Log.Information("Printer resolutions: {Resolutions}, default {DefaultDpi} DPI, using {Dpi} DPI",
                            string.Join(", ", pd.PrinterSettings.PrinterResolutions.Cast<PrinterResolution>().Select(FormatResolution)),
                            pd.DefaultPageSettings.PrinterResolution.Y,
                            dpi);
                    }
                    else
                    {
                        Log.Warning("Printer {Printer} is not valid", printerName);
                    }
                }
                catch (Exception ex)
                {
                    // If reading the resolutions throws, dpi keeps whatever value it held at that
                    // point, which is 300 if it had not yet been reassigned.
                    Log.Warning(ex, "Failed to read printer resolutions");
                }

                bool supportsColor = pd.PrinterSettings.SupportsColor;
                // Color is used only when the printer supports it and the caller allows it.
                bool useColor = supportsColor && allowColor;
                Log.Information("Spooler print at {Dpi} DPI, color supported {SupportsColor}, mode {Mode}", dpi, supportsColor, useColor ? "color" : "grayscale");
                // These are A4 estimates: 8.27 × 11.69 inches, with 96.6763 square inches of area.
                // At 300 DPI this gives 2481×3507 px, about 8.7 MP.
                Log.Information("Page raster at {Dpi} DPI: {Width}x{Height} px, {Megapixels} MP",
                    dpi, (int)(8.27 * dpi), (int)(11.69 * dpi), Math.Round(96.6763 * dpi * dpi / 1e+06, 1));

                var images = document.GenerateImages(new ImageGenerationSettings { RasterDpi = dpi }).ToList();
                Log.Information("Generated {Count} page images at {Dpi} DPI", images.Count, dpi);

                SaveRenderedImages(images, $"A4_{DateTime.Now:HHmmss}");

                // Uses the first paper size that IsA4PaperSize accepts, or else a custom A4 size
                // of 827×1169 hundredths of an inch.
                pd.DefaultPageSettings.PaperSize = pd.PrinterSettings.PaperSizes.Cast<PaperSize>().FirstOrDefault(IsA4PaperSize)
                    ?? new PaperSize("A4", 827, 1169);
                pd.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
                pd.DefaultPageSettings.Color = useColor;

                // The handler captures this index and advances it once per page. The spooler keeps
                // calling PrintPage while HasMorePages is true.
                int currentPageIndex = 0;
                pd.PrintPage += (v, w) =>
                {
                    // If there is no graphics surface or no images are left, the job ends.
                    if (w.Graphics == null || currentPageIndex >= images.Count)
                    {
                        w.HasMorePages = false;
                        return;
                    }

                    using var ms = new MemoryStream(images[currentPageIndex]);
                    using var img = new Bitmap(ms);

                    // Scale to fit maintaining aspect ratio
                    float scaleX = w.PageSettings.PrintableArea.Width / img.Width;
                    float scaleY = w.PageSettings.PrintableArea.Height / img.Height;
                    // Example: a printable area of 800×1100 and an image of 2481×3507 give scaleX
                    // ≈ 0.322 and scaleY ≈ 0.314. The smaller value is used, so the image is drawn
                    // about 778×1100 with offsetX ≈ 11.
                    float scale = Math.Min(scaleX, scaleY);

                    float offsetX = (w.PageSettings.PrintableArea.Width - (img.Width * scale)) / 2f;
                    // Receipts are aligned to the top so their content starts at the top of the
                    // page; other documents are centred vertically.
                    float offsetY = isReceipt ? 0f : (w.PageSettings.PrintableArea.Height - (img.Height * scale)) / 2f;

                    w.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    w.Graphics.DrawImage(img, offsetX, offsetY, img.Width * scale, img.Height * scale);

                    // The index is incremented before the comparison, so the last image sets
                    // HasMorePages to false.
                    w.HasMorePages = ++currentPageIndex < images.Count;
                };

                pd.Print();
                Log.Information("Finished system spooler print rendering");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to apply spooler print rendering");
            }
        });
    }

    private void PrintTest(string printerName, string language)
    {
        try
        {
            using (var pd = new PrintDocument())
            {
                // Draws one localized line at position 10,10 in 10 pt Arial on the printer's
                // default page.
                pd.PrintPage += (y,x) => x.Graphics?.DrawString("Test - " + _localizer.Get("Printing.TestPrint", language), new System.Drawing.Font("Arial", 10), Brushes.Black, 10, 10);
                pd.PrinterSettings.PrinterName = printerName;
                pd.Print();
            }
        }
        catch (Exception ex)
        {
            // Failures are logged and not rethrown, so the caller cannot tell whether the test
            // print succeeded.
            Log.Error(ex, "Failed OS print test");
        }
    }
}
