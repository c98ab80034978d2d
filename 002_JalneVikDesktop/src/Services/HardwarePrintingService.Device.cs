using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Globalization;
using System.Net;
using JalneVik.Application.Helpers;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Stations;
using JalneVik.Core.Constants;
using JalneVik.Core.Entities;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using Serilog;

namespace JalneVik.Desktop.Services;

/// <summary>
/// The constructor, the shared state and the jobs the screens call: receipts, service orders,
/// station tests, A4 pages and the spooler and network routes they end in.
/// </summary>
public partial class HardwarePrintingService
{
    private readonly ISettingsService _settings;
    private readonly ILocalizationService _localizer;

    private bool _autoPrintEnabled;

    // What a receipt shows beside the invoice itself; set before the receipt is composed.
    private ReceiptHeader _receiptHeader = new(string.Empty, string.Empty, null);

    private sealed record ReceiptHeader(string StoreName, string Language, string? LoyaltySummary);

    public HardwarePrintingService(ISettingsService settings, ILocalizationService localizer)
    {
        _settings = settings;
        _localizer = localizer;
    }

    public bool IsAutoPrintEnabled => _autoPrintEnabled;

    public async Task RefreshTemplatesAsync()
    {
        _autoPrintEnabled = await _settings.GetSettingAsync<bool>(SettingsKeys.LabelAutoPrint, false);
    }

    /// <summary>
    /// Prints a sale's receipt on the receipt printer: a spooler name, or a network address
    /// (host or host:port) for a printer on port 9100. Nothing is printed when none is set.
    /// </summary>
    public async Task PrintReceiptAsync(Invoice invoice, string? loyaltySummary = null)
    {
        var printerName = await _settings.GetSettingAsync(SettingsKeys.InvoicePrinterName);
        if (string.IsNullOrWhiteSpace(printerName))
        {
            Log.Warning("Receipt not printed: no receipt printer configured.");
            return;
        }

        var language = await ResolvePrintLanguageAsync(PrintTarget.Receipt, null);
        var storeName = await _settings.GetSettingAsync(SettingsKeys.CompanyName) ?? string.Empty;
        double paperWidthMm = await _settings.GetSettingAsync<double>(SettingsKeys.Print_ThermalWidthMm, 80);
        // Auto-cut, on by default, needs no feed margin. Without it the paper is fed by the
        // configured margin, 20 mm by default.
        double feedMm = await _settings.GetSettingAsync<bool>(SettingsKeys.Print_AutoCut, true)
            ? 0
            : await _settings.GetSettingAsync<double>(SettingsKeys.Print_FeedMarginMm, 20);
        var layoutMode = await _settings.GetSettingAsync(SettingsKeys.Print_ReceiptLayout);

        _receiptHeader = new ReceiptHeader(storeName, language, loyaltySummary);
        bool isNetwork = IsNetworkAddress(printerName);
        await Task.Run(() => PrintInvoiceCore(invoice, printerName, isNetwork, paperWidthMm, string.Empty, string.Empty,
            layoutMode ?? string.Empty, CompactReceiptItemCount, string.Empty, feedMm, printerName.Trim()));
    }

    // Receipts with this many lines or more use the compact layout.
    private const int CompactReceiptItemCount = 15;

    /// <summary>
    /// The receipt body: store, number and date, one block per line, the totals and the loyalty
    /// note.
    /// </summary>
    private void ComposeInvoiceContent(ColumnDescriptor column, Invoice invoice, bool wide, bool compact, float mediumFont, float smallFont)
    {
        var header = _receiptHeader;
        var language = header.Language;

        if (!string.IsNullOrWhiteSpace(header.StoreName))
            column.Item().AlignCenter().PaddingBottom(2).Text(header.StoreName).FontSize(wide ? 14 : 12).Bold();
        column.Item().AlignCenter().Text(_localizer.Get("Print.InvoiceNoPrefix", language) + invoice.InvoiceNumber).FontSize(mediumFont);
        column.Item().AlignCenter().Text(PrintedDate.Local(invoice.Date).ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture)).FontSize(smallFont);
        if (!string.IsNullOrWhiteSpace(invoice.User?.FullName))
            column.Item().AlignCenter().Text(_localizer.Get("Print.UserPrefix", language) + invoice.User.FullName).FontSize(smallFont);
        if (!string.IsNullOrWhiteSpace(invoice.Customer?.Name))
            column.Item().AlignCenter().Text(_localizer.Get("Print.CustomerPrefix", language) + invoice.Customer.Name).FontSize(smallFont);
        column.Item().PaddingVertical(3).LineHorizontal(0.75f);

        foreach (var item in invoice.Items)
        {
            if (compact)
            {
                column.Item().Row(row =>
                {
                    row.RelativeItem().Text($"{item.Quantity:0.##} x {item.ProductName}").FontSize(mediumFont);
                    row.AutoItem().Text(FormatMoney(item.Total)).FontSize(mediumFont);
                });
                if (!string.IsNullOrWhiteSpace(item.Notes))
                    column.Item().Text("[" + item.Notes).FontSize(smallFont).Italic();
                continue;
            }

            column.Item().PaddingTop(2).Text(item.ProductName).FontSize(mediumFont).Bold();
            if (!string.IsNullOrWhiteSpace(item.Notes))
                column.Item().Text("[" + item.Notes).FontSize(smallFont).Italic();
            // A line's Total holds its notes' price per piece (NotesExtra) beside the UnitPrice.
            var unitPriceText = item.NotesExtra != 0 ? $"({FormatMoney(item.UnitPrice)} + {FormatMoney(item.NotesExtra)})" : FormatMoney(item.UnitPrice);
            column.Item().Row(row =>
            {
                row.RelativeItem().Text($"{item.Quantity:0.##} x {unitPriceText}").FontSize(smallFont);
                row.AutoItem().Text(FormatMoney(item.Total)).FontSize(mediumFont);
            });
        }

        column.Item().PaddingVertical(3).LineHorizontal(0.75f);
        if (invoice.DiscountAmount > 0 || invoice.ExtraChargeAmount > 0 || invoice.LoyaltyDiscount > 0)
            AddAmountRow(column, _localizer.Get("Print.SubTotalLabel", language), invoice.SubTotal, smallFont, false);
        if (invoice.DiscountAmount > 0)
            AddAmountRow(column, _localizer.Get("Print.AutoDiscountLabel", language), -invoice.DiscountAmount, smallFont, false);
        if (invoice.LoyaltyDiscount > 0)
            AddAmountRow(column, _localizer.Get("Print.LoyaltyPointsLabel", language), -invoice.LoyaltyDiscount, smallFont, false);
        foreach (var charge in invoice.Charges)
            AddAmountRow(column, string.IsNullOrWhiteSpace(charge.Label) ? _localizer.Get("Print.ExtraChargeDefault", language) : charge.Label, charge.Amount, smallFont, false);
        if (invoice.Charges.Count == 0 && invoice.ExtraChargeAmount > 0)
            AddAmountRow(column, invoice.ExtraChargeLabel ?? _localizer.Get("Print.ExtraChargeDefault", language), invoice.ExtraChargeAmount, smallFont, false);
        AddAmountRow(column, _localizer.Get("Print.TotalLabel", language), invoice.Total, wide ? 13 : 11, true);
        if (invoice.PaidAmount > 0 && invoice.PaidAmount != invoice.Total)
            AddAmountRow(column, _localizer.Get("Print.PaidLabel", language), invoice.PaidAmount, smallFont, false);

        if (!string.IsNullOrWhiteSpace(invoice.Notes))
            column.Item().PaddingTop(3).Text(invoice.Notes).FontSize(smallFont).Italic();
        if (!string.IsNullOrWhiteSpace(header.LoyaltySummary))
            column.Item().PaddingTop(3).AlignCenter().Text(header.LoyaltySummary).FontSize(smallFont);
        column.Item().PaddingBottom(3);
    }

    private static void AddAmountRow(ColumnDescriptor column, string label, decimal amount, float fontSize, bool bold)
    {
        column.Item().Row(row =>
        {
            var labelText = row.RelativeItem().Text(label).FontSize(fontSize);
            var amountText = row.AutoItem().Text(FormatMoney(amount)).FontSize(fontSize);
            if (bold)
            {
                labelText.Bold();
                amountText.Bold();
            }
        });
    }

    /// <summary>No watermark layer is drawn; the content goes on the page as it is.</summary>
    private static IContainer ApplyWatermark(IContainer container, string watermarkText) => container;

    private static TextStyle LabelTextStyle(TextStyle style) => style.FontSize(8).FontColor(Colors.Black);

    /// <summary>Trims the text and drops control characters, which no printer font draws.</summary>
    private static string SanitizeText(string? text) =>
        new string((text ?? string.Empty).Where(c => !char.IsControl(c)).ToArray()).Trim();

    /// <summary>
    /// Driver printing is chosen when the printer's driver is named as "Driver"; every other
    /// value prints raw.
    /// </summary>
    private static bool UsesDriverPrinting(string printerName, string printerDriver, string printerPort) =>
        string.Equals(printerDriver, PrinterDrivers.Driver, StringComparison.OrdinalIgnoreCase);

    /// <summary>An empty printer name means the system's default queue.</summary>
    private static bool UsesSystemPrintQueue(string printerName) => string.IsNullOrWhiteSpace(printerName);

    /// <summary>A printer saved as an IP address, with or without :port, is on the network.</summary>
    internal static bool IsNetworkAddress(string? printerName)
    {
        if (string.IsNullOrWhiteSpace(printerName))
            return false;
        var host = printerName.Trim();
        int colon = host.LastIndexOf(':');
        if (colon > 0 && host.IndexOf(':') == colon)
            host = host[..colon];
        return IPAddress.TryParse(host, out _);
    }

    private Task<string> ResolvePrintLanguageAsync(PrintTarget target, string? own) =>
        PrintLanguages.ResolveAsync(_settings, _localizer, target, own);

    private Task<string> ResolveLanguageForTargetAsync(PrintTarget target, string? own) => ResolvePrintLanguageAsync(target, own);

    private static void SaveDebugCaptures(IList<byte[]> images, string jobName) =>
        Log.Debug("Rendered {Count} page image(s) for {Job}", images.Count, jobName);

    private static void SaveDebugImages(IList<byte[]> images, string jobName) => SaveDebugCaptures(images, jobName);

    private static Task SaveLabelSnapshotAsync(IList<byte[]> images, string jobName)
    {
        SaveDebugCaptures(images, jobName);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Page images to a label or receipt printer, through the same raw or driver routes as
    /// receipts.
    /// </summary>
    private Task PrintRasterImagesAsync(IEnumerable<byte[]> images, string printerName, int copies, bool useDriver, bool isReceipt, (double Width, double Height)? paperSize, double margin)
        => PrintReceiptAccordingToSettingsAsync(images, useDriver, copies, printerName, paperSize, margin, isReceipt);

    // ── Cash drawer ─────────────────────────────────────────────────────────────────────────

    /// <summary>
    /// The drawer hangs on the receipt printer and the kick mode says that printer opens it by
    /// itself on every job.
    /// </summary>
    private static bool IsDrawerKickedByReceiptPrinter(string drawerPrinter, string? receiptPrinter, string? kickMode) =>
        kickMode == CashDrawerKickModes.ByReceiptPrinter
        && string.Equals(drawerPrinter?.Trim(), receiptPrinter?.Trim(), StringComparison.OrdinalIgnoreCase);

    /// <summary>ESC p 0 25 250 to the drawer's printer; failures are logged, never thrown.</summary>
    private static void KickCashDrawerViaSpooler(string printerName)
    {
        try
        {
            Log.Information("Sending drawer kick command to printer: {PrinterName}", printerName);
            // ESC p 0 25 250  (m=0, t1=25, t2=250): 50 ms on, 500 ms off.
            byte[] command = { 0x1B, 0x70, 0x00, 0x19, 0xFA };
            if (RawPrinterHelper.SendBytesToPrinter(printerName, command))
                Log.Information("Drawer kick command sent successfully to: {PrinterName}", printerName);
            else
                Log.Warning("Drawer kick command could not be sent. Check USB cable, drawer cable, printer power.");
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Failed to send drawer kick command to printer {PrinterName}", printerName);
        }
    }

    // ── PDF and A4 ──────────────────────────────────────────────────────────────────────────

    /// <summary>
    /// Sends a PDF to the A4 printer (the one named, else the saved one). A failed send throws, so
    /// the document screens can report it.
    /// </summary>
    public async Task PrintPdfAsync(byte[] pdf, string? printerName = null)
    {
        var printer = string.IsNullOrWhiteSpace(printerName)
            ? await _settings.GetSettingAsync(SettingsKeys.A4PrinterName)
            : printerName;
        if (string.IsNullOrWhiteSpace(printer))
            throw new InvalidOperationException(_localizer.Get("Printing.NoA4Printer"));

        bool sent = await Task.Run(() => RawPrinterHelper.SendBytesToPrinter(printer, pdf));
        if (!sent)
            throw new InvalidOperationException(string.Format(_localizer.Get("Printing.PrintFailedFormat"), printer));
    }

    public Task PrintA4DocumentAsync(IDocument document, string? printerName = null, bool isReprint = false)
        => PrintPdfAsync(document.GeneratePdf(), printerName);

    /// <summary>
    /// The route PrintHardwarePdfAsync takes: thermal documents go out as ESC/POS raster, others
    /// as page images through the driver, or as the PDF itself when images are turned off.
    /// </summary>
    private void PrintPdfDocument(string printerName, IDocument document, bool isThermal, bool printPdfAsImage)
    {
        if (isThermal)
        {
            bool isNetwork = IsNetworkAddress(printerName);
            PrintPdfDocument(document, $"Document_{DateTime.Now:yyyyMMdd_HHmmss}", 203, isNetwork, printerName, printerName.Trim(), 0);
            return;
        }

        if (!printPdfAsImage)
        {
            if (!RawPrinterHelper.SendBytesToPrinter(printerName, document.GeneratePdf()))
                Log.Warning("PDF could not be sent to printer {Printer}", printerName);
            return;
        }

        var images = document.GenerateImages(new ImageGenerationSettings { RasterDpi = 300 }).ToList();
        foreach (var image in images)
        {
            using var page = CreateBitmapFromPngBytes(image);
            PrintBitmap(page, printerName, 1);
        }
    }

    // ── Service orders ──────────────────────────────────────────────────────────────────────

    /// <summary>
    /// The service order's receipt on the receipt printer: order code, customer, lines and the
    /// money rows.
    /// </summary>
    public async Task PrintServiceOrderReceiptAsync(ServiceOrderReceiptDto receipt)
    {
        var printerName = await _settings.GetSettingAsync(SettingsKeys.InvoicePrinterName);
        if (string.IsNullOrWhiteSpace(printerName))
        {
            Log.Warning("Service order receipt not printed: no receipt printer configured.");
            return;
        }

        var language = await ResolvePrintLanguageAsync(PrintTarget.Receipt, null);
        var storeName = await _settings.GetSettingAsync(SettingsKeys.CompanyName);
        var currency = await _settings.GetSettingAsync(SettingsKeys.CurrencySymbol) ?? string.Empty;
        bool useQrCode = await _settings.GetSettingAsync<bool>(SettingsKeys.Print_UseQrCode, false);
        double paperWidthMm = await _settings.GetSettingAsync<double>(SettingsKeys.Print_ThermalWidthMm, 80);
        bool wide = paperWidthMm >= 70;
        float largeFont = wide ? 13 : 11, smallFont = wide ? 9 : 8;
        string code = receipt.OrderNumber.ToString(CultureInfo.InvariantCulture);

        var document = Document.Create(container =>
        {
            container.Page(page =>
            {
                page.Size(wide ? 72 : 48, Math.Min(2500f, 160f + receipt.Lines.Count * 14f + receipt.AssetFields.Count * 6f), Unit.Millimetre);
                page.Margin(0);
                page.PageColor(Colors.White);
                page.DefaultTextStyle(x => x.FontSize(wide ? 11 : 9).FontColor(Colors.Black));

                page.Content().Column(column =>
                {
                    if (!string.IsNullOrWhiteSpace(storeName))
                        column.Item().AlignCenter().PaddingBottom(3).Text(storeName).FontSize(wide ? 14 : 12).Bold();
                    ComposeServiceOrderCode(column, code, useQrCode, wide);
                    column.Item().AlignCenter().Text(DateTime.SpecifyKind(receipt.CreatedAt, DateTimeKind.Utc).ToLocalTime()
                        .ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture)).FontSize(smallFont);
                    column.Item().PaddingVertical(3).LineHorizontal(0.75f);

                    if (!string.IsNullOrWhiteSpace(receipt.CustomerName))
                        column.Item().Text(receipt.CustomerName).FontSize(wide ? 11 : 9).Bold();
                    if (!string.IsNullOrWhiteSpace(receipt.CustomerPhone))
                        column.Item().Text(SanitizeText(receipt.CustomerPhone)).FontSize(smallFont);
                    if (!string.IsNullOrWhiteSpace(receipt.CashierName))
                        column.Item().Text(_localizer.Get("Print.UserPrefix", language) + receipt.CashierName).FontSize(smallFont);
                    if (!string.IsNullOrWhiteSpace(receipt.AssetTypeName))
                        column.Item().PaddingTop(2).Text(receipt.AssetTypeName).Bold().FontSize(smallFont);
                    foreach (var field in receipt.AssetFields)
                        column.Item().Text(field.Name + ": " + field.Value).FontSize(smallFont);

                    foreach (var line in receipt.Lines)
                    {
                        column.Item().PaddingTop(3).Text(line.Name).Bold().FontSize(smallFont);
                        column.Item().Row(row => ComposeReceiptLineRow(row, line, smallFont, smallFont));
                    }

                    column.Item().PaddingVertical(3).LineHorizontal(0.5f);
                    if (receipt.IsDelivered)
                    {
                        // The invoice's figures: an agreed total above the lines as its own row, the subtotal and
                        // the discount (an agreed total below the lines included) when there is one, then the total.
                        if (receipt.Adjustment > 0m)
                            AddAmountRow(column, ServiceSystemText.Translate(ReturnRules.PriceAdjustmentName, _localizer, language), receipt.Adjustment, smallFont, false);
                        if (receipt.Discount > 0m)
                        {
                            AddAmountRow(column, _localizer.Get("Print.SubTotalLabel", language), receipt.Total, smallFont, false);
                            AddAmountRow(column, _localizer.Get("Print.AutoDiscountLabel", language), -receipt.Discount, smallFont, false);
                        }
                        AddAmountRow(column, _localizer.Get("Print.TotalLabel", language), receipt.FinalTotal, largeFont, true);
                        column.Item().Row(row => ComposePaidRow(row, receipt, language, currency, smallFont));
                        column.Item().Row(row => ComposeBalanceRow(row, receipt, language, currency, largeFont));
                    }
                    else
                    {
                        // Before delivery any agreed-total adjustment (negative included) and the order's total, then its
                        // own payments and rest (the invoice figures come with delivery).
                        if (receipt.Adjustment != 0m)
                            AddAmountRow(column, ServiceSystemText.Translate(ReturnRules.PriceAdjustmentName, _localizer, language), receipt.Adjustment, smallFont, false);
                        AddAmountRow(column, _localizer.Get("Print.TotalLabel", language), receipt.Total, largeFont, true);
                        AddAmountRow(column, _localizer.Get("Total Pagado:", language), receipt.Paid, smallFont, false);
                        AddAmountRow(column, _localizer.Get("Saldo:", language), receipt.Remaining, largeFont, true);
                    }
                    if (!string.IsNullOrWhiteSpace(receipt.Notes))
                        column.Item().PaddingTop(3).Text(receipt.Notes).FontSize(smallFont).Italic();
                    column.Item().PaddingBottom(3);
                });
            });
        });

        await Task.Run(() => PrintPdfDocument(printerName, document, true, true));
    }

    /// <summary>
    /// The service order's sticker on the label printer: a QR code with the order code, the
    /// customer's name and phone. False when no label printer is set.
    /// </summary>
    public async Task<bool> PrintServiceOrderLabelAsync(ServiceOrderReceiptDto receipt)
    {
        var printer = await _settings.GetSettingAsync(SettingsKeys.LabelPrinterName);
        if (string.IsNullOrWhiteSpace(printer))
        {
            Log.Warning("Service order label not printed: no label printer configured.");
            return false;
        }

        float widthMm = (float)await _settings.GetSettingAsync<double>(SettingsKeys.LabelWidthMm, 50);
        float heightMm = (float)await _settings.GetSettingAsync<double>(SettingsKeys.LabelHeightMm, 30);
        float marginTopMm = 1f;
        float contentHeightMm = Math.Max(4f, heightMm - marginTopMm - 1f);
        float qrSizeMm = Math.Min(contentHeightMm, widthMm * 0.45f);
        string code = receipt.OrderNumber.ToString(CultureInfo.InvariantCulture);

        var document = CreateServiceOrderLabelDocument(receipt, code, string.Empty, widthMm, heightMm, marginTopMm, qrSizeMm, contentHeightMm);
        var images = document.GenerateImages(new ImageGenerationSettings { RasterDpi = 203 }).ToList();
        await PrintRasterImagesAsync(images, printer, 1, false, false, (widthMm, heightMm), 0d);
        return true;
    }

    /// <summary>A QR code as a PNG of sizePx square, black on white.</summary>
    private static byte[] GenerateQrPng(string text, int sizePx)
    {
        var writer = new ZXing.BarcodeWriterPixelData
        {
            Format = ZXing.BarcodeFormat.QR_CODE,
            Options = new ZXing.Common.EncodingOptions { Width = sizePx, Height = sizePx, Margin = 1 }
        };
        var pixels = writer.Write(text);
        using var bitmap = new Bitmap(pixels.Width, pixels.Height, PixelFormat.Format32bppArgb);
        var data = bitmap.LockBits(new Rectangle(0, 0, pixels.Width, pixels.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
        try
        {
            for (int y = 0; y < pixels.Height; y++)
                System.Runtime.InteropServices.Marshal.Copy(pixels.Pixels, y * pixels.Width * 4, data.Scan0 + y * data.Stride, pixels.Width * 4);
        }
        finally
        {
            bitmap.UnlockBits(data);
        }
        using var ms = new MemoryStream();
        bitmap.Save(ms, ImageFormat.Png);
        return ms.ToArray();
    }

    // ── Product labels ──────────────────────────────────────────────────────────────────────

    /// <summary>
    /// One product label: the Code128 of the barcode and the price with its currency, filling
    /// the content height between the paddings.
    /// </summary>
    private void ComposeProductLabel(IDocumentContainer container, float widthMm, float heightMm, string barcode, string language, decimal price,
        float topPaddingMm, float bottomPaddingMm, float contentHeightMm)
    {
        container.Page(page =>
        {
            page.Size(widthMm, heightMm, Unit.Millimetre);
            page.Margin(0);
            page.MarginTop(topPaddingMm, Unit.Millimetre);
            page.MarginBottom(bottomPaddingMm, Unit.Millimetre);
            page.PageColor(Colors.White);
            page.DefaultTextStyle(LabelTextStyle);

            // A label is only a few millimetres tall, so the code takes the full height on the
            // left and the price sits beside it.
            page.Content().Row(row =>
            {
                if (!string.IsNullOrEmpty(barcode))
                {
                    // The code keeps 2 mm of quiet zone on each side so scanners find its edges.
                    row.RelativeItem(3).Height(contentHeightMm, Unit.Millimetre).PaddingHorizontal(2, Unit.Millimetre)
                        .BarcodeCode128(barcode, true, false, new QuestPDF.Drawing.BarcodeRenderOptions { IncludeContentAsText = false });
                }
                row.RelativeItem(2).Height(contentHeightMm, Unit.Millimetre).AlignMiddle().AlignCenter().ScaleToFit()
                    .Text($"{price:F2} {_localizer.Get("Printing.Currency", language)}").Bold();
            });
        });
    }

    // ── Stations ────────────────────────────────────────────────────────────────────────────

    /// <summary>
    /// A short ticket to a station printer's address, to check it prints. False when the
    /// printer could not be reached.
    /// </summary>
    public async Task<bool> PrintStationTestAsync(string printerIp, int paperWidthMm, string stationName, string? languageCode)
    {
        var language = await ResolvePrintLanguageAsync(PrintTarget.Station, languageCode);
        var document = (Document)RenderTestPageDocument(paperWidthMm, language, stationName, printerIp);
        return await SendRawToNetworkPrinterAsync(document, printerIp, "Station test " + stationName);
    }

    // The pieces the first commit's label, test-page and spooler jobs (HardwarePrintingService.LabelTestPageSpooler) name.

    private static byte[] GenerateQrCodePng(string? text, int sizePx) => GenerateQrPng(text ?? string.Empty, sizePx);

    private static void SaveRenderedImages(IList<byte[]> images, string jobName) => SaveDebugCaptures(images, jobName);

    private static Bitmap? CreateBitmapFromPngBytes(IList<byte[]> images) => CombineImagesVertically(images);

    /// <summary>The page image turned by the given angle (0: an unchanged copy).</summary>
    private static Bitmap TransformBitmap(Bitmap source, double rotationDegrees)
    {
        var copy = new Bitmap(source);
        if (rotationDegrees % 360 == 90) copy.RotateFlip(RotateFlipType.Rotate90FlipNone);
        else if (rotationDegrees % 360 == 180) copy.RotateFlip(RotateFlipType.Rotate180FlipNone);
        else if (rotationDegrees % 360 == 270) copy.RotateFlip(RotateFlipType.Rotate270FlipNone);
        return copy;
    }

    private static Bitmap ConvertTo1BitBitmap(Bitmap source) => ConvertToMonochrome(source);

    /// <summary>The printable width of a roll: 72 mm on 80 mm paper, 48 mm on 58 mm paper.</summary>
    private static float GetPageWidthMm(int paperWidthMm) => paperWidthMm >= 70 ? 72 : 48;

    private static TextStyle TestPageTextStyle(TextStyle style) => style.FontSize(10).FontColor(Colors.Black);

    private static int ClampValue(int value, int min, int max) => Math.Clamp(value, min, max);

    private static string FormatResolution(PrinterResolution resolution) => $"{resolution.X}x{resolution.Y}";

    /// <summary>A4 by its kind, or by its size of 827 x 1169 hundredths of an inch.</summary>
    private static bool IsA4PaperSize(PaperSize size) =>
        size.Kind == PaperKind.A4 || (Math.Abs(size.Width - 827) <= 2 && Math.Abs(size.Height - 1169) <= 2);

    /// <summary>Right-to-left content for Arabic, left-to-right for the other languages.</summary>
    private IContainer ApplyTextDirection(IContainer container, string language) =>
        language.StartsWith("ar", StringComparison.OrdinalIgnoreCase) ? container.ContentFromRightToLeft() : container.ContentFromLeftToRight();

    // ── Test pages (driver) ─────────────────────────────────────────────────────────────────

    private void DrawTestPage(object? sender, PrintPageEventArgs e)
    {
        if (e.Graphics == null)
            return;
        using var font = new Font("Arial", 10);
        e.Graphics.DrawString("JalneVik - " + _localizer.Get("Printing.TestPage"), font, Brushes.Black, 10, 10);
        e.Graphics.DrawString(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture), font, Brushes.Black, 10, 30);
        e.HasMorePages = false;
    }

    private void DrawSampleReceipt(PrintPageEventArgs e, string language)
    {
        if (e.Graphics == null)
            return;
        using var font = new Font("Arial", 9);
        using var bold = new Font("Arial", 10, FontStyle.Bold);
        float y = 10;
        e.Graphics.DrawString(_localizer.Get("Printing.SampleReceipt", language), bold, Brushes.Black, 10, y);
        foreach (var (name, amount) in new[] { ("1 x A", 10m), ("2 x B", 7.5m) })
        {
            y += 18;
            e.Graphics.DrawString($"{name}   {FormatMoney(amount)}", font, Brushes.Black, 10, y);
        }
        y += 22;
        e.Graphics.DrawString(_localizer.Get("Print.TotalLabel", language) + " " + FormatMoney(17.5m), bold, Brushes.Black, 10, y);
        e.HasMorePages = false;
    }
}
