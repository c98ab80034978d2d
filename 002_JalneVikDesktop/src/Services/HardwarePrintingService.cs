/*
 * Renders a document to page images at the given DPI, stacks them into one bitmap, scales it to
 * the requested width, pads the width to whole bytes and converts it to monochrome before
 * printing. A local printer receives a single ESC/POS byte stream. A network printer receives the
 * init command, the image and the feed-and-cut bytes separately. If composing or sending throws, a
 * local printer falls back to a spooler bitmap print.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Net.Sockets;
using Microsoft.Extensions.Http;
using QuestPDF.Drawing;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;
using QuestPDF.Helpers;
using SkiaSharp;
using Serilog;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Constants;

namespace JalneVik.Desktop.Services
{
    public partial class HardwarePrintingService : IHardwarePrintingService
    {
        private void PrintPdfDocument(IDocument pdfDocument, string jobName, int dpi, bool isNetwork, string printerName, string networkIp, double logoWidthMm)
        {
            Bitmap? fullBitmap = null;
            Bitmap? imageBitmap = null;
            try
            {
                var images = pdfDocument.GenerateImages(new ImageGenerationSettings { RasterDpi = dpi });
                var imagesList = images.ToList();

                SaveDebugCaptures(imagesList, jobName);

                fullBitmap = CombineImagesVertically(imagesList);

                var escPosBytes = new List<byte>();
                // ESC @ resets the printer, so each job starts from default settings.
                var initCommand = new byte[] { 0x1B, 0x40 };
                escPosBytes.AddRange(initCommand);

                // Two line feeds, then GS V with mode 66 and a feed amount of zero, which feeds
                // and cuts the paper.
                byte[] feedAndCut = new byte[] { 0x0A, 0x0A, 0x1D, 0x56, 0x42, 0x00 };

                if (fullBitmap != null)
                {
                    using var scaledBitmap = ResizeBitmap(fullBitmap, logoWidthMm);

                    if (scaledBitmap.Width > 0 && scaledBitmap.Height > 0)
                    {
                        // Raster data packs 8 pixels per byte, so the width is rounded up to a
                        // multiple of 8. For example, 383 becomes 384 and 385 becomes 392, and the
                        // added columns stay white.
                        using var pixelAlignedBitmap = new Bitmap((scaledBitmap.Width + 7) / 8 * 8, scaledBitmap.Height, PixelFormat.Format32bppArgb);
                        using (var g = Graphics.FromImage(pixelAlignedBitmap))
                        {
                            g.Clear(System.Drawing.Color.White);
                            g.DrawImage(scaledBitmap, 0, 0);
                        }

                        var monoBitmap = ConvertToMonochrome(pixelAlignedBitmap);

                        try
                        {
                            if (isNetwork)
                            {
                                // The clone is needed because monoBitmap is disposed in the
                                // finally below. The clone lives until the outer finally.
                                imageBitmap = (Bitmap)monoBitmap.Clone();
                            }
                            else
                            {
                                escPosBytes.AddRange(ConvertToEscPosRaster(monoBitmap));
                            }
                        }
                        finally
                        {
                            monoBitmap?.Dispose();
                        }
                    }
                }

                escPosBytes.AddRange(feedAndCut);

                if (isNetwork)
                {
                    // This blocks on the async send, and escPosBytes is not used on this path.
                    bool success = NetworkRawPrinterHelper.SendReceiptAsync(networkIp, NetworkPrinterDiscoveryService.RawPrintPort, initCommand, imageBitmap, feedAndCut).GetAwaiter().GetResult();
                    if (!success)
                    {
                        Log.Warning("[Hardware Agent] Failed to send network print job to {IP}.", networkIp);
                    }
                }
                else
                {
                    bool success = RawPrinterHelper.SendBytesToPrinter(printerName, escPosBytes.ToArray());
                    if (!success) Log.Warning("[Hardware Agent] Failed to send RAW slip job to printer.");
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "[Hardware Agent] Failed to compose and send RAW slip job. Falling back to spooler GDI print.");

                // The fallback runs only for local printers, and only if the page images were
                // combined before the failure.
                if (!isNetwork && fullBitmap != null && printerName != null)
                {
                    PrintBitmap(fullBitmap, printerName, 1);
                }
            }
            finally
            {
                fullBitmap?.Dispose();
                imageBitmap?.Dispose();
            }
        }

        /// <summary>
        /// Always gives two decimal places, so 5 becomes 5.00, without grouping and with the
        /// current culture's decimal separator.
        /// </summary>
        internal static string FormatMoney(decimal v) => v.ToString("0.00");
    }
}
