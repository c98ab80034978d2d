/*
 * Exports several reports to PDF files and sends invoices and customer or supplier lists to a
 * printer. Each PDF method sets the shared OutputChannel to Pdf, builds a QuestPDF document
 * through a BuildDocument overload or a named builder, and then writes it with GeneratePdf. The
 * print methods build the same way but pass the document to _printer and do not assign
 * OutputChannel. ResolveLabelAsync maps the current OutputChannel value to a language channel.
 */
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Core.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace JalneVik.Desktop.Services;

public partial class A4DocumentService : IA4DocumentService
{
    /// <summary>
    /// Resolves through <see cref="PrintLanguages"/>, picking between the Print
    /// and Pdf channels based on <see cref="OutputChannel"/>.
    /// </summary>
    private async Task<string> ResolveLabelAsync()
    {
        // Only Pdf maps to PdfExportEnglishAr. Every other value, including a print target or the
        // value left by an earlier call, falls through to PrintEnglishAr.
        var channel = OutputChannel.Value == PrintTarget.Pdf
            ? PrintTarget.PdfExportEnglishAr
            : PrintTarget.PrintEnglishAr;
        // The final argument is passed as null. The resolved string is returned unchanged.
        return await PrintLanguages.ResolveAsync(_settings, _shaper, channel, null);
    }

    public async Task PurchaseOrderPdf(PurchaseOrder order, string filePath)
    {
        // This is assigned before the build so that any channel-dependent lookup during the build,
        // such as ResolveLabelAsync, sees the Pdf target. The same assign-build-save order repeats
        // in every export method below.
        OutputChannel.Value = PrintTarget.Pdf;
        var document = await BuildDocument(order);
        // The file is written only after the document has been fully built. A failing build throws
        // before anything reaches filePath.
        document.GeneratePdf(filePath);
    }

    public async Task A4Pdf(List<Product> products, string filePath)
    {
        OutputChannel.Value = PrintTarget.Pdf;
        var document = await BuildInventoryDocument(products);
        document.GeneratePdf(filePath);
    }

    public async Task A4A4Pdf(List<Product> expring, string filePath)
    {
        OutputChannel.Value = PrintTarget.Pdf;
        var document = await BuildExpiryDocument(expring);
        document.GeneratePdf(filePath);
    }

    public async Task AnalysicPdf(DateTime startDate, DateTime endDate, 
        List<SalesTrendPointDto> trend, decimal totalSales, string filePath)
    {
        OutputChannel.Value = PrintTarget.Pdf;
        var document = await BuildDocument(startDate, endDate, trend, totalSales);
        document.GeneratePdf(filePath);
    }

    public async Task CashDrawerPdf (CashDrawerSession session, List<CashDrawerTransaction> transactions, string filePath)
    {
        OutputChannel.Value = PrintTarget.Pdf;
        var document = await BuildDocument(session, transactions);
        document.GeneratePdf(filePath);
    }

    public async Task ShortcutsPdf(List<ShortcutAction> firstShortcuts, List<ShortcutAction> secondShortcuts, string filePath)
    {
        OutputChannel.Value = PrintTarget.Pdf;
        var document = await BuildDocument(firstShortcuts, secondShortcuts);
        document.GeneratePdf(filePath);
    }

    public async Task SoldProductsPdf(DateTime startDate, DateTime endDate, List<SoldProductDto> products, string filePath)
    {
        OutputChannel.Value = PrintTarget.Pdf;
        var document = await BuildDocument(startDate, endDate, products);
        document.GeneratePdf(filePath);
    }

    public async Task SupplierDebtPdf(Supplier supplier, List<DebtHistoryItemDto> history, string filePath)
    {
        OutputChannel.Value = PrintTarget.Pdf;
        var document = await BuildDocument(supplier, history);
        document.GeneratePdf(filePath);
    }

    public async Task SummaryPdf(decimal amount1, decimal amount2, decimal amount3,
        decimal amount4, decimal amount5, decimal amount6,
        decimal amount7, decimal amount8, decimal amount9,
        bool showDetails, string filePath)
    {
        OutputChannel.Value = PrintTarget.Pdf;
        // The nine amounts and showDetails are forwarded positionally, so their order must match
        // the BuildDocument overload.
        var document = await BuildDocument(amount1, amount2, amount3, amount4, amount5,
            amount6, amount7, amount8, amount9, showDetails);
        document.GeneratePdf(filePath);
    }

    public async Task PrintInvoiceA4(Invoice invoice, bool isReprint, string printerName)
    {
        // The boolean setting defaults to false and is used twice: once when building the document
        // and once by the printer.
        var printSetting = await _settings.GetSettingAsync<bool>("", false);
        var document = await BuildDocument(invoice, isReprint, printSetting);
        // The invoice goes to the named printer, while the customer and supplier lists below pass
        // null as the printer name and false in place of the setting.
        await _printer.PrintA4DocumentAsync(document, printerName, printSetting);
    }

    public async Task PrintCustomersA4(List<Customer> customers)
    {
        var document = await BuildDocument(customers);
        await _printer.PrintA4DocumentAsync(document, null, false);
    }

    public async Task PrintSuppliersA4(List<Supplier> suppliers)
    {
        var document = await BuildDocument(suppliers);
        await _printer.PrintA4DocumentAsync(document, null, false);
    }
}
