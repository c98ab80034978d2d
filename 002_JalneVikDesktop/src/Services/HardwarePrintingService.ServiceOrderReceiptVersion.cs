/*
 * Reads the receipt print settings for a service order, works out the values that depend on them,
 * and passes everything to PrintReceiptCore. Each setting is awaited in turn before any rendering
 * starts. The Minimal template sends the receipt to the thermal printer, and any other template
 * sends it to the regular receipt printer.
 */
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform.Storage;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Enums;
using System.Net.Sockets;
using System.Text.Json;

using PdfColors = QuestPDF.Helpers.Colors;
using JalneVik.Application.UseCases;
using JalneVik.Core.Entities;
using System;
using System.Threading.Tasks;

namespace JalneVik.Desktop.Services
{
    public partial class HardwarePrintingService : IHardwarePrintingService
    {
        public async Task PrintReceiptAsync(ServiceOrderReceiptDto order)
        {
            string storeName = await ResolveStoreNameAsync(PrintTarget.Receipt, null);
            // When no template is stored, the default is Modern, so compact is true only when the
            // stored value equals Minimal.
            string template = await _settings.GetSettingAsync(SettingsKeys.Print_ReceiptTemplate) ?? PrintTemplates.Modern;
            bool compact = template == PrintTemplates.Minimal;
            string printerName = await _settings.GetSettingAsync(SettingsKeys.Printer_Receipt);
            string thermalPrinterName = await _settings.GetSettingAsync(SettingsKeys.Printer_ThermalReceipt);
            double thermalWidth = await _settings.GetSettingAsync<double>(SettingsKeys.Print_ThermalWidthMm, 80);

            // Returns without printing when the printer for the chosen path is not set. The
            // thermal name is checked with IsNullOrWhiteSpace and the regular name with
            // IsNullOrEmpty, so a whitespace-only regular printer name still gets past this check.
            if (compact ? string.IsNullOrWhiteSpace(thermalPrinterName) : string.IsNullOrEmpty(printerName))
                return;

            // When no variant setting is stored, this falls back to the report header text
            // formatted with the store name.
            string reportedBuildTriple = await _settings.GetSettingAsync(SettingsKeys.Store_ReportVariant) ?? _report.Get(ReportTextKeys.Receipt_Header, storeName);
            string reportClaveLine = await _settings.GetSettingAsync(SettingsKeys.Store_ReportClaveLine);
            bool printShowSuppliesBreakdown = await _settings.GetSettingAsync<bool>(SettingsKeys.Print_ShowSuppliesBreakdown, false);
            string receiptTitle = await _settings.GetSettingAsync(SettingsKeys.Print_ReceiptTitle) ?? _report.Get(ReportTextKeys.Receipt_StoreName, storeName);
            bool printReportedBuild = await _settings.GetSettingAsync<bool>(SettingsKeys.Print_ReportedBuild, true);
            bool printShowPartialPayments = await _settings.GetSettingAsync<bool>(SettingsKeys.Print_ShowPartialPayments, true);
            bool printCustomNote = await _settings.GetSettingAsync<bool>(SettingsKeys.Print_ShowCustomNote, false);
            bool printNotesFooter = await _settings.GetSettingAsync<bool>(SettingsKeys.Print_ShowNotesFooter, false);
            bool printShowImportantNotes = await _settings.GetSettingAsync<bool>(SettingsKeys.Print_ShowImportantNotes, true);
            bool printShowCodes128 = await _settings.GetSettingAsync<bool>(SettingsKeys.Print_ShowCodes128, true);
            bool printLegalFooter = await _settings.GetSettingAsync<bool>(SettingsKeys.Print_LegalFooter, true);
            bool printShowDeviceDetails = await _settings.GetSettingAsync<bool>(SettingsKeys.Print_ShowDeviceDetails, true);
            bool printShowSignatureLine = await _settings.GetSettingAsync<bool>(SettingsKeys.Print_ShowSignatureLine, true);
            bool printShowTerms = await _settings.GetSettingAsync<bool>(SettingsKeys.Print_ShowTerms, true);
            bool printShowStoreContact = await _settings.GetSettingAsync<bool>(SettingsKeys.Print_ShowStoreContact, true);

            // The daily number is passed only for undelivered orders with the delivery-info
            // setting on. Because && short-circuits, the setting is not even read for delivered
            // orders.
            int? brotherDelivNumber = !order.IsDelivered && await _settings.GetSettingAsync<bool>(SettingsKeys.Print_DeliveryInfo, false)
                ? order.DailyNumber
                : null;

            // This needs an undelivered order, the setting turned on, and either at least one line
            // or a positive total. For example, an undelivered order with no lines and a zero
            // total prints no pending balance.
            bool printPendingBalance = !order.IsDelivered && await _settings.GetSettingAsync<bool>(SettingsKeys.Print_ShowPendingBalance, false)
                && (order.Lines.Count > 0 || order.Total > 0m);

            // With auto-cut on, which is the default, the feed margin is 0. Otherwise the
            // configured margin is used, with a default of 20 mm.
            double feedMargin = await _settings.GetSettingAsync<bool>(SettingsKeys.Print_AutoCut, true)
                ? 0
                : await _settings.GetSettingAsync<double>(SettingsKeys.Print_FeedMarginMm, 20);

            // This is null when the flag is off or the setting is missing, and otherwise the
            // stored text trimmed.
            string notesFooterText = printNotesFooter ? (await _settings.GetSettingAsync(SettingsKeys.Print_NotesFooterText))?.Trim() : null;
            string customNoteText = printCustomNote ? (await _settings.GetSettingAsync(SettingsKeys.Print_CustomNoteText))?.Trim() : null;
            string thanksText = _report.Get(ReportTextKeys.Receipt_Thanks, storeName);
            // Printing to a file is considered only on the non-compact path, because the thermal
            // path never checks this.
            bool printToFile = !compact && IsFilePrinter(printerName);

            // Task.Run moves the synchronous layout and printing off the calling thread. Awaiting
            // it passes any exception back to the caller.
            await Task.Run(() => PrintReceiptCore(order, storeName, compact, printerName, thermalPrinterName, thermalWidth,
                reportedBuildTriple, reportClaveLine, printShowSuppliesBreakdown, receiptTitle,
                printReportedBuild, printShowPartialPayments, printShowImportantNotes, printShowCodes128, printLegalFooter,
                printShowDeviceDetails, printShowSignatureLine, printShowTerms, printShowStoreContact,
                brotherDelivNumber, printPendingBalance, feedMargin, notesFooterText, customNoteText, thanksText, printToFile));
        }
    }
}
