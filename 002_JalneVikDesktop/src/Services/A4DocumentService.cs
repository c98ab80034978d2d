/*
 * Holds the three services that every document builder in this partial class reads from: settings,
 * printing and localization. It also provides the A4 invoice print and export entry points, and a
 * helper that localizes a unit name while keeping a trailing bracketed suffix unchanged.
 */
using System;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Converters;
using System.Threading.Tasks;

namespace JalneVik.Desktop.Services
{
    public partial class A4DocumentService : IA4DocumentService
    {
        private readonly ISettingsService _settingsService;
        private readonly IHardwarePrintingService _printingService;
        private readonly ILocalizationService _localizationService;

        public A4DocumentService(ISettingsService settingsService, IHardwarePrintingService printingService, ILocalizationService localizationService)
        {
            _settingsService = settingsService;
            _printingService = printingService;
            _localizationService = localizationService;
        }

        /// <summary>
        /// printerName is passed to the printing service unchanged, so null leaves the choice of
        /// printer to that service. Printing failures are logged and then rethrown.
        /// </summary>
        public async Task PrintA4InvoiceAsync(Invoice invoice, bool isProforma = false, string? printerName = null)
        {
            var document = await CreateA4InvoiceDocument(invoice, isProforma, true);
            var file = await document.GeneratePdfAsync();

            try
            {
                await _printingService.PrintPdfAsync(file, printerName);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine($"A4 PDF generation or printing failed: {ex}");
                throw;
            }
        }

        /// <summary>
        /// Builds the same invoice document as the print path and writes it to filePath.
        /// </summary>
        public async Task ExportA4InvoiceToPdfAsync(Invoice invoice, string filePath, bool isProforma = false)
        {
            var document = await CreateA4InvoiceDocument(invoice, isProforma, true);
            await document.GeneratePdfAsync(filePath);
        }

        /// <summary>
        /// The suffix from the last colon onward is kept only when the colon is not the first
        /// character and the string ends with "]". Example: "Box [lot:7]" localizes "Box [lot" and
        /// then appends ":7]". A string without a colon, or not ending in "]", is localized whole.
        /// </summary>
        private string FormatSerializedUnit(string unitStr, string lang)
        {
            string expiryPart = string.Empty;
            int expiryIdx = unitStr.LastIndexOf(":", StringComparison.Ordinal);
            
            if (expiryIdx > 0 && unitStr.EndsWith("]"))
            {
                expiryPart = unitStr.Substring(expiryIdx);
                unitStr = unitStr.Substring(0, expiryIdx);
            }

            return SmartUnitConverter.LocalizeUnitName(unitStr, _localizationService, lang) + expiryPart;
        }
    }
}
