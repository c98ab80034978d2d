using JalneVik.Application.DTOs;
using JalneVik.Application.Stations;
using JalneVik.Core.Entities;
using QuestPDF.Infrastructure;

namespace JalneVik.Desktop.Services;

/// <summary>
/// Receipts, labels, station tickets, the cash drawer and A4 pages on the shop's printers.
/// </summary>
public interface IHardwarePrintingService
{
    /// <summary>Whether a saved product with a new price gets its label printed at once.</summary>
    bool IsAutoPrintEnabled { get; }

    /// <summary>Reads the label settings again after they were changed.</summary>
    Task RefreshTemplatesAsync();

    Task PrintReceiptAsync(Invoice invoice, string? loyaltySummary = null);
    Task OpenCashDrawerAsync();

    Task PrintPdfAsync(byte[] pdf, string? printerName = null);
    Task PrintA4DocumentAsync(IDocument document, string? printerName = null, bool isReprint = false);
    Task PrintHardwarePdfAsync(string printerName, object pdfDocument, bool isThermal);

    Task PrintProductLabelAsync(Product product, string? barcode = null, int copies = 1, decimal? priceOverride = null, string? priceTypeOverride = null);

    Task PrintServiceOrderReceiptAsync(ServiceOrderReceiptDto receipt);
    Task<bool> PrintServiceOrderLabelAsync(ServiceOrderReceiptDto receipt);

    Task<bool> PrintStationTicketAsync(Station station, StationTicketKind kind, IReadOnlyList<TicketLine> lines, IReadOnlyList<TicketLine> previousLines, int? ticketNumber, string? waiterName, string? tableName, string? note);
    Task<bool> PrintStationTestAsync(string printerIp, int paperWidthMm, string stationName, string? languageCode);

    Task PrintTestPageAsync(string printerName);
    Task PrintSampleReceiptAsync(string printerName);
    Task PrintReceiptAccordingToSettingsAsync(IEnumerable<byte[]> images, bool useDriver, int copies, string printerName, (double Width, double Height)? paperSize, double margin, bool isReceipt);
}
