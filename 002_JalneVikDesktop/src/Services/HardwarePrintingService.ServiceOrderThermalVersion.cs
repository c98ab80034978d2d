/*
 * Builds a small label for a service order and sends it to the configured label printer. It reads
 * the printer name from the configuration repository, probes that printer's resolution and
 * printable area to size the page, then lays out an image from GenerateBarcodePng, the client's
 * name and the order number with QuestPDF. The page is rasterized at the probed resolution, and
 * the same images go to PrintPagesAsync twice, the second time with the printer name and isPdf
 * set. It returns false only when no label printer name is configured, and it rethrows rendering
 * or printing failures after logging them.
 */
using System;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Barcoder.Qr;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;

#nullable enable

namespace JalneVik.Desktop.Services
{
    /// <summary>
    /// Provides hardware-level thermal printing and PDF generation for service orders.
    /// </summary>
    public partial class HardwarePrintingService : IHardwarePrintingService
    {
        #region Public Methods

        public async Task<bool> PrintServiceOrderReceiptThermal(ServiceOrderReceiptDto receipt)
        {
            var resolvedPrinter = await ResolveAvailablePrinter(PrintTarget.Label);
            string preferredPrinter = await _printerConfigRepository.GetSettingAsync(PrinterConfigurationKeys.LabelPrinterName);
            
            // Only the configured name is checked here; an empty setting stops before any layout
            // and reports false to the caller.
            if (string.IsNullOrEmpty(preferredPrinter))
            {
                Serilog.Log.Warning(Translations.WindowsPrintError_No_Default);
                return false;
            }

            // Detect DPI and Printable Area (minimum border)
            int dpi = 203;
            // These sizes and the 203 dpi are used when the printer settings are invalid, report
            // nothing usable, or throw while being probed.
            float docWidthMm = 50f;
            float docHeightMm = 30f;

            try
            {
                var pSettings = new PrinterSettings { PrinterName = preferredPrinter };
                if (pSettings.IsValid)
                {
                    int maxDpi = 0;
                    // Keeps the highest vertical resolution the driver lists; if none is positive,
                    // the default page resolution is used instead.
                    foreach (PrinterResolution res in pSettings.PrinterResolutions)
                    {
                        if (res.Y > maxDpi) maxDpi = res.Y;
                    }
                    dpi = maxDpi > 0 ? maxDpi : pSettings.DefaultPageSettings.PrinterResolution.Y;

                    // PrintableArea gives the minimum border (usually ~3-5mm per side)
                    float printableWidthMm = (pSettings.DefaultPageSettings.PrintableArea.Width / 100f) * 25.4f;
                    // PrintableArea is in hundredths of an inch, so a width of 197 gives 1.97 ×
                    // 25.4 ≈ 50.0 mm. Values outside 10–120 mm are ignored and the default is
                    // kept.
                    if (printableWidthMm > 10f && printableWidthMm <= 120f)
                    {
                        docWidthMm = printableWidthMm;
                    }
                    float printableHeightMm = (pSettings.DefaultPageSettings.PrintableArea.Height / 100f) * 25.4f;
                    // The same bounds apply to the height.
                    if (printableHeightMm > 10f && printableHeightMm <= 120f)
                    {
                        docHeightMm = printableHeightMm;
                    }
                }
            }
            catch (Exception ex)
            {
                // Values assigned before the failure stay, the rest keep their defaults, and the
                // label is still printed.
                Serilog.Log.Error(ex, Translations.LabelPrinter_Fallback_DPI);
            }

            // Build label string
            string labelNumber = receipt.OrderNumber.ToString();

            // Dynamic elements sizing (Aspect Ratio = width / height)
            float barcodeH = Math.Clamp(docHeightMm * 0.05f, 1f, 2.5f);
            // With the 50 × 30 mm defaults, barcodeH = clamp(1.5, 1, 2.5) = 1.5 mm, textH = max(4,
            // 30 − 1.5 − 1) = 27.5 mm and barcodeW = min(19, 26.1) = 19 mm.
            float textH = Math.Max(4f, docHeightMm - barcodeH - 1f);
            float barcodeW = Math.Min(docWidthMm * 0.38f, textH * 0.95f);

            var document = Document.Create(container =>
            {
                container.Page(page =>
                {
                    // The page matches the probed label size, so each label is one page.
                    page.Size(docWidthMm, docHeightMm, Unit.Millimetre);
                    page.Margin(0.1f, Unit.Millimetre);
                    page.DefaultTextStyle(x => x.FontFamily("Inter").Bold().FontSize(6));

                    page.Content().Column(column =>
                    {
                        column.Spacing(0);

                        column.Item().Height(barcodeH, Unit.Millimetre).Row(row =>
                        {
                            row.RelativeItem().AlignLeft().Width(barcodeW, Unit.Millimetre)
                               .Image(GenerateBarcodePng(labelNumber, (int)(dpi / 8f)));
                            row.RelativeItem(); // Empty space to push barcode to the left bottom
                        });

                        column.Item().Height(textH, Unit.Millimetre).Row(row =>
                        {
                            // AutoItem takes only the width of the longer text line, and the fixed
                            // 10 mm column holds the order number.
                            row.AutoItem().Column(col =>
                            {
                                col.Spacing(-5.0f); // Negative spacing to squish text lines very tightly
                                col.Item().Text($"{receipt.Client.FirstName} {receipt.Client.LastName}".Trim().ToUpper()).FontSize(5.5f);
                                col.Item().Text("0200000000").FontSize(5.5f);
                            });

                            // Middle: Label number (always 1cm from the right)
                            row.ConstantItem(10, Unit.Millimetre)
                               .AlignCenter()
                               .Text(labelNumber)
                               .FontSize(12);
                        });
                    });
                });
            });

            try
            {
                int imageDpi = (int)dpi;
                // ToList rasterizes once so both print calls reuse the same images, drawn at the
                // printer's own DPI so one image pixel maps to one printer dot.
                var images = document.GenerateImages(new ImageGenerationSettings { RasterDpi = imageDpi }).ToList();
                
                await PrintPagesAsync(images, $"Label-OT-{receipt.OrderNumber}-{DateTime.Now:yyyyMMdd-HHmmss}");
                
                await PrintPagesAsync(images, preferredPrinter, isPdf: true);
                
                return true;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, Translations.LabelPrinter_Error, receipt.OrderNumber);
                // Rethrowing rather than returning false lets callers tell a failed print apart
                // from a missing printer configuration.
                throw;
            }
        }

        #endregion
    }
}
