/*
 * Sends kitchen station tickets and receipt images to printers, and prints test and sample pages
 * through the Windows print spooler. Station tickets are laid out as a QuestPDF document and sent
 * to the station's network address. Receipt images are merged into one bitmap, then go one of
 * three ways: to the printer driver, as raw bytes to a network printer set in the settings, or as
 * raw bytes to a named local printer. If the local raw send fails, the image falls back to driver
 * printing.
 */
using Serilog;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Application.Stations;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;

namespace JalneVik.Desktop.Services;

public partial class HardwarePrintingService : IHardwarePrintingService
{
    public async Task<bool> PrintStationTicketAsync(Station station, StationTicketKind kind, IReadOnlyList<TicketLine> lines, IReadOnlyList<TicketLine> previousLines, int? ticketNumber, string? waiterName, string? tableName, string? note)
    {
        // A station with no printer address is reported as failed, and nothing is composed.
        if (string.IsNullOrWhiteSpace(station.PrinterIp))
        {
            return false;
        }

        string language = await ResolvePrintLanguageAsync(PrintTarget.Station, station.PrintLanguage);
        // The localizer key is a fixed prefix plus the kind's enum name, so each ticket kind looks
        // up its own title.
        string title = _localizer.Get("ZGU=" + kind.ToString(), language);

        // Stations with a custom ticket parse their own JSON options; every other station parses
        // the shared options stored in the settings.
        StationTicketOptions options = station.UseCustomTicket
            ? StationTicketOptions.FromJson(station.TicketOptionsJson)
            : StationTicketOptions.FromJson(await _settings.GetSettingAsync("8J+Xgg=="));

        // Every kind except New counts as a change to an already printed order.
        bool isAmendment = kind != StationTicketKind.New;
        // A Moved ticket only reports a table change, so when tables are hidden it would carry
        // nothing useful. It is skipped but still reported as success.
        if (kind == StationTicketKind.Moved && !options.ShowTable)
        {
            return true;
        }

        // The time is read once and passed into the layout, so the whole ticket shows a single
        // timestamp.
        DateTime printedAt = DateTime.Now;
        Document document = Document.Create(container => ComposeStationTicket(container, station, ticketNumber, tableName, waiterName, note, kind, lines, previousLines, language, title, options, isAmendment, printedAt));
        return await PrintDocumentToNetworkAsync(station.PrinterIp.Trim(), document, "PRINT ZPL.." + station.Id.ToString());
    }

    public async Task PrintTestPageAsync(string printerName)
    {
        using PrintDocument printDocument = new PrintDocument();
        // Print runs synchronously, so this method finishes only after the page has been spooled.
        // The awaited completed task adds no real asynchrony.
        printDocument.PrinterSettings.PrinterName = printerName;
        printDocument.PrintPage += DrawTestPage;
        printDocument.Print();
        await Task.CompletedTask;
    }

    public async Task PrintSampleReceiptAsync(string printerName)
    {
        // The language is resolved before printing starts and captured by the page handler.
        string language = await ResolvePrintLanguageAsync(PrintTarget.Receipt, null);
        using PrintDocument printDocument = new PrintDocument();
        printDocument.PrinterSettings.PrinterName = printerName;
        printDocument.PrintPage += (sender, e) => DrawSampleReceipt(e, language);
        printDocument.Print();
        await Task.CompletedTask;
    }

    public async Task PrintReceiptAccordingToSettingsAsync(IEnumerable<byte[]> images, bool useDriver, int copies, string printerName, (double Width, double Height)? paperSize, double margin, bool isReceipt)
    {
        using Bitmap? mergedLabel = MergeImages(images.ToList());

        // The driver path ignores isReceipt and the print-mode settings. When no image could be
        // merged, it prints nothing and returns.
        if (useDriver)
        {
            Log.Information("PRINT RAW RECEIPT...", copies, printerName);
            if (mergedLabel != null)
            {
                PrintBitmapWithDriver(mergedLabel, printerName, copies, paperSize, margin, null);
            }
            return;
        }

        string printMode = await _settings.GetSettingAsync("UHJpbnRlck5hbWU=") ?? "";
        // The network path is used only for receipts, and only when the print-mode setting equals
        // one exact value. Other label kinds always go to the named local printer.
        bool useNetwork = isReceipt && printMode == "0YfQqNGA0LHQpNC/0LE=";
        string? printerNameTrimmed = useNetwork ? await _settings.GetSettingAsync("UPJQRk9QUklOVEVSX05BTUU=") : null;

        double resizeWidth = 0d;
        if (isReceipt)
        {
            string receiptPrinterName = await _settings.GetSettingAsync("dis/0asjU9HFqHs=");
            // The resize width is read from the settings only for network receipts or when
            // printerName matches the configured receipt printer (case-insensitive). Otherwise it
            // stays 0. If the boolean setting is true, the width is also 0.
            if (useNetwork || (!string.IsNullOrEmpty(receiptPrinterName) && string.Equals(receiptPrinterName, printerName, StringComparison.OrdinalIgnoreCase)))
            {
                resizeWidth = await _settings.GetSettingAsync<bool>("SU5URUdSQUw=", true)
                    ? 0d
                    : await _settings.GetSettingAsync<double>("0YTQqNC/0LE=", 20d);
            }
        }

        if (useNetwork)
        {
            // A network mode with no printer name configured logs a warning and prints nothing.
            if (string.IsNullOrWhiteSpace(printerNameTrimmed))
            {
                Log.Warning("PRINT RECEIPT SKIPPED");
                return;
            }

            byte[] init = new byte[2] { 27, 64 };
            // Each copy is sent as its own job: two init bytes, the raster, then two line feeds
            // (byte 10). Receipts add a further four-byte command after the line feeds.
            byte[] cmds = isReceipt ? new byte[6] { 10, 10, 29, 86, 66, 0 } : new byte[2] { 10, 10 };
            for (int i = 0; i < copies; i++)
            {
                Bitmap? preparedLabel = null;
                try
                {
                    if (mergedLabel != null)
                    {
                        using Bitmap scaledImage = ScaleImage(mergedLabel, resizeWidth);
                        using Bitmap scaledLabel = new Bitmap((scaledImage.Width + 7) / 8 * 8, scaledImage.Height, PixelFormat.Format32bppArgb);
                        using (Graphics gPre = Graphics.FromImage(scaledLabel))
                        {
                            gPre.Clear(System.Drawing.Color.White);
                            gPre.DrawImage(scaledImage, 0, 0);
                        }
                        preparedLabel = ConvertToBlackAndWhite(scaledLabel);
                    }
                    // After the first failed send, the loop stops, so the remaining copies are not
                    // attempted.
                    if (!await NetworkRawPrinterHelper.SendReceiptAsync(printerNameTrimmed, NetworkPrinterDiscoveryService.RawPrintPort, init, preparedLabel, cmds))
                    {
                        Log.Warning("PRINT RECEIPT/KITCHEN [{0}]", i + 1, copies, printerNameTrimmed, NetworkPrinterDiscoveryService.RawPrintPort);
                        break;
                    }
                }
                finally
                {
                    // The label is rebuilt for every copy, so each one is disposed here even when
                    // the send throws.
                    preparedLabel?.Dispose();
                }
            }
            return;
        }

        // The local path puts all copies into one buffer after a single init and sends it in one
        // call.
        List<byte> buffer = new List<byte>();
        try
        {
            buffer.AddRange(new byte[2] { 27, 64 });
            for (int i = 0; i < copies; i++)
            {
                if (mergedLabel != null)
                {
                    using Bitmap scaledImage = ScaleImage(mergedLabel, resizeWidth);
                    using Bitmap scaledLabel = new Bitmap((scaledImage.Width + 7) / 8 * 8, scaledImage.Height, PixelFormat.Format32bppArgb);
                    using (Graphics gPre = Graphics.FromImage(scaledLabel))
                    {
                        gPre.Clear(System.Drawing.Color.White);
                        gPre.DrawImage(scaledImage, 0, 0);
                    }
                    using Bitmap monochromeLabel = ConvertToBlackAndWhite(scaledLabel);
                    buffer.AddRange(ConvertToEscPosRaster(monochromeLabel));
                }
                buffer.AddRange(new byte[2] { 10, 10 });
                if (isReceipt)
                {
                    buffer.AddRange(new byte[4] { 29, 86, 66, 0 });
                }
            }
            // A failed send is turned into an exception, so it takes the same driver fallback as
            // any error thrown while converting the image.
            if (!RawPrinterHelper.SendBytesToPrinter(printerName, buffer.ToArray()))
            {
                throw new Exception("PRINT REPORT");
            }
        }
        catch (Exception ex)
        {
            Log.Warning(ex, "PRINT REPORT SKIPPED...");
            if (mergedLabel != null)
            {
                // The fallback prints with no paper size and zero margin, not the values passed
                // in.
                PrintBitmapWithDriver(mergedLabel, printerName, copies, null, 0d, null);
            }
        }
    }

    private async Task<bool> PrintDocumentToNetworkAsync(string printerIp, Document document, string jobName)
    {
        // Task.Run moves the document rendering and sending off the caller's thread.
        return await Task.Run(() => SendRawToNetworkPrinterAsync(document, printerIp, jobName));
    }
}
