using JalneVik.Application.DTOs;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.Services;

/// <summary>A4 documents: printed on the A4 printer or exported as PDF files.</summary>
public interface IA4DocumentService
{
    Task PrintA4InvoiceAsync(Invoice invoice, bool isProforma = false, string? printerName = null);
    Task ExportA4InvoiceToPdfAsync(Invoice invoice, string filePath, bool isProforma = false);

    Task PrintZakatSummaryAsync(decimal inventoryValue, decimal cashDrawers, decimal cashInBank, decimal receivables, decimal payables,
        decimal otherLiabilities, decimal zakatBase, decimal zakatDue, decimal nisab, bool isBelowNisab);
    Task ExportZakatSummaryToPdfAsync(decimal inventoryValue, decimal cashDrawers, decimal cashInBank, decimal receivables, decimal payables,
        decimal otherLiabilities, decimal zakatBase, decimal zakatDue, decimal nisab, bool isBelowNisab, string filePath);

    Task PrintSoldProductsReportAsync(DateTime start, DateTime end, List<SoldProductDto> items);
    Task ExportSoldProductsReportToPdfAsync(DateTime start, DateTime end, List<SoldProductDto> items, string filePath);
}
