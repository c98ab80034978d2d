/*
 * Prints A4 reports and documents by building a QuestPDF document and handing it to the print
 * service, with one public method per report. Most methods delegate building to a matching
 * Create...DocumentAsync helper, so the printed output is whatever that helper produces. The
 * customer invoices and cash transactions reports are built inline instead: the logo path,
 * business name and address are awaited first, then captured by the Document.Create callback that
 * calls the compose method. Each method finishes building before it prints, so an exception from
 * either step reaches the caller.
 */
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace JalneVik.Desktop.Services;

public partial class A4DocumentService : IA4DocumentService
{
    public async Task PrintCustomerDebtHistoryAsync(Customer customer, List<DebtHistoryItemDto> history)
    {
        var document = await CreateCustomerDebtHistoryDocumentAsync(customer, history);
        await _printService.PrintA4DocumentAsync(document);
    }

    public async Task PrintCustomerInvoicesReportAsync(Customer customer, List<Invoice> invoices)
    {
        var logoPath = await GetLogoPathAsync();
        // The business name falls back to a fixed default when the setting is null, while the
        // address has no fallback and is passed on as returned, possibly null.
        var businessName = await _systemSettingsService.GetSettingAsync(SettingKeys.BusinessName) ?? "JalneVik Technologies";
        var address = await _systemSettingsService.GetSettingAsync(SettingKeys.BusinessAddress);

        // All settings are awaited before Document.Create because its callback is a plain
        // synchronous lambda and can only use values already in hand.
        var document = Document.Create(container =>
            ComposeCustomerInvoicesReport(container, logoPath, businessName, address, customer, invoices));

        await _printService.PrintA4DocumentAsync(document);
    }

    /// <summary>
    /// The start and end dates are only forwarded to the compose method alongside the list; no
    /// filtering of transactions by date happens here.
    /// </summary>
    public async Task PrintCashTransactionsReportAsync(DateTime startDate, DateTime endDate, List<CashDrawerTransaction> transactions)
    {
        var logoPath = await GetLogoPathAsync();
        var businessName = await _systemSettingsService.GetSettingAsync(SettingKeys.BusinessName) ?? "JalneVik Technologies";
        var address = await _systemSettingsService.GetSettingAsync(SettingKeys.BusinessAddress);

        var document = Document.Create(container =>
            ComposeCashTransactionsReport(container, logoPath, businessName, address, startDate, endDate, transactions));

        await _printService.PrintA4DocumentAsync(document);
    }

    public async Task PrintStockLevelsReportAsync(List<Product> products)
    {
        var document = await CreateStockLevelsDocumentAsync(products);
        await _printService.PrintA4DocumentAsync(document);
    }

    public async Task PrintLowStockReportAsync(List<Product> products)
    {
        var document = await CreateLowStockDocumentAsync(products);
        await _printService.PrintA4DocumentAsync(document);
    }

    public async Task PrintInventoryValuationReportAsync(List<Product> products)
    {
        var document = await CreateInventoryValuationDocumentAsync(products);
        await _printService.PrintA4DocumentAsync(document);
    }

    /// <summary>
    /// The total revenue comes from the caller rather than being summed from the points here, and
    /// is passed through unchanged.
    /// </summary>
    public async Task PrintSalesTrendsReportAsync(DateTime startDate, DateTime endDate, List<SalesTrendPointDto> points, decimal totalRevenue)
    {
        var document = await CreateSalesTrendsDocumentAsync(startDate, endDate, points, totalRevenue);
        await _printService.PrintA4DocumentAsync(document);
    }

    public async Task PrintPurchaseOrderAsync(PurchaseOrder po)
    {
        var document = await CreatePurchaseOrderDocumentAsync(po);
        await _printService.PrintA4DocumentAsync(document);
    }

    public async Task PrintCashDrawerReportAsync(CashDrawerSession session, List<CashDrawerTransaction> transactions)
    {
        var document = await CreateCashDrawerReportDocumentAsync(session, transactions);
        await _printService.PrintA4DocumentAsync(document);
    }

    public async Task PrintShortcutsReportAsync(List<ShortcutAction> actions)
    {
        var document = await CreateShortcutsReportDocumentAsync(actions);
        await _printService.PrintA4DocumentAsync(document);
    }
}
