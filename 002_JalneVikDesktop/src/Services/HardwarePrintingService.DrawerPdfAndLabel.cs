/*
 * Handles three hardware jobs: opening the cash drawer, sending a QuestPDF document to a printer,
 * and printing product price labels. Each method reads its printer choices from `_settings` on
 * every call. When a required printer is missing, it logs and returns instead of throwing. The
 * label path probes the printer driver for resolution and printable area, then works out the price
 * and the price-type suffix. It renders the label to raster images at the chosen DPI, which are
 * then saved as a snapshot and printed.
 */
using System;
using System.Drawing.Printing;
using System.Linq;
using System.Threading.Tasks;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Constants;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.Services
{
    public partial class HardwarePrintingService : IHardwarePrintingService
    {
        /// <summary>
        /// Opens the drawer either with a raw ESC/POS pulse over the network or through the Windows
        /// spooler, depending on the saved connection type; failures are only logged, never thrown.
        /// </summary>
        public async Task OpenCashDrawerAsync()
        {
            // A missing connection-type setting falls back to the printer (spooler) route.
            var connectionType = await _settings.GetSettingAsync(SettingsKeys.CashDrawerConnectionType) ?? CashDrawerConnectionTypes.Printer;
            // Only the exact Network value selects the raw socket route; any other stored value
            // takes the spooler route below.
            var useNetwork = connectionType == CashDrawerConnectionTypes.Network;
            var drawerPrinter = await _settings.GetSettingAsync(SettingsKeys.CashDrawerPrinterName);
            var targetHost = await _settings.GetSettingAsync(SettingsKeys.CashDrawerIpAddress);
            if (useNetwork)
            {
                if (string.IsNullOrWhiteSpace(targetHost))
                {
                    Serilog.Log.Warning("Port 9100 selected but no printer IP saved in Settings.");
                }
                else
                {
                    // ESC p 0: drawer pulse on pin 2.
                    var kick = new byte[] { 0x1B, 0x70, 0x00, 0x19, 0xFA };
                    Serilog.Log.Information("Sending ESC/POS cut command to {Target}:{Port}", targetHost, NetworkPrinterDiscoveryService.RawPrintPort);
                    var ok = await NetworkRawPrinterHelper.SendRawAsync(targetHost, NetworkPrinterDiscoveryService.RawPrintPort, kick);
                    if (ok)
                        Serilog.Log.Information("Cut command sent to {Target}:{Port}.", targetHost, NetworkPrinterDiscoveryService.RawPrintPort);
                    else
                        Serilog.Log.Warning("Cut command failed to reach {Target}:{Port}.", targetHost, NetworkPrinterDiscoveryService.RawPrintPort);
                }

                // The network route ends here whether or not the send succeeded, so it never falls
                // through to the spooler.
                return;
            }

            if (string.IsNullOrEmpty(drawerPrinter))
            {
                Serilog.Log.Information("Printing skipped: No printer configured in settings.");
                Serilog.Log.Warning("Generating receipt but no printer selected.");
                return;
            }
            var printTargetName = drawerPrinter;

            var receiptPrinter = await _settings.GetSettingAsync(SettingsKeys.InvoicePrinterName);
            var kickMode = await _settings.GetSettingAsync(SettingsKeys.CashDrawerKickMode);
            // If the helper reports that the drawer on this printer is opened by the receipt job
            // itself, no separate kick is sent.
            if (IsDrawerKickedByReceiptPrinter(printTargetName, receiptPrinter, kickMode))
            {
                Serilog.Log.Information("Cash drawer on {Printer} is opened by the receipt print job.", drawerPrinter);
                return;
            }

            // The spooler kick runs on a thread-pool thread so the awaiting caller is not blocked
            // by it.
            await Task.Run(() => KickCashDrawerViaSpooler(drawerPrinter));
        }

        public async Task PrintHardwarePdfAsync(string printerName, object pdfDocument, bool isThermal)
        {
            // The parameter is typed as object, so anything other than a QuestPDF IDocument is
            // logged and ignored.
            if (pdfDocument is not IDocument document)
            {
                Serilog.Log.Error("PrintHardwarePdfAsync: Provided object is not an IDocument.");
                return;
            }

            // An empty printer name falls back to the invoice printer; the emptiness check is
            // repeated after this fallback.
            if (string.IsNullOrEmpty(printerName))
            {
                printerName = await _settings.GetSettingAsync(SettingsKeys.InvoicePrinterName);
            }

            // Printing the PDF as an image is on by default when the setting is absent.
            var printPdfAsImage = await _settings.GetSettingAsync<bool>(SettingsKeys.PrintPdfAsImage, true);

            if (string.IsNullOrEmpty(printerName))
            {
                Serilog.Log.Warning("PrintHardwarePdfAsync: No printer configured.");
                return;
            }

            var targetPrinter = printerName;
            await Task.Run(() => PrintPdfDocument(targetPrinter, document, isThermal, printPdfAsImage));
        }

        public async Task PrintProductLabelAsync(Product product, string? barcode = null, int copies = 1, decimal? priceOverride = null, string? priceTypeOverride = null)
        {
            // Labels always use the language resolved for the Jewelry print target.
            var language = await ResolveLanguageForTargetAsync(PrintTarget.Jewelry, null);

            var printer = await _settings.GetSettingAsync(SettingsKeys.LabelPrinterName);
            if (string.IsNullOrEmpty(printer))
            {
                Serilog.Log.Warning("Printing skipped: No label printer configured.");
                return;
            }

            // Only a null barcode triggers the fallbacks; an explicitly empty string stays empty
            // and later gets no price-type suffix.
            string labelBarcode = barcode ?? product.DefaultBarcode ?? product.Id.ToString();

            Serilog.Log.Information("Printing label for {Name} ({Copies} copies) to {Printer}", product.Name, copies, printer);

            // Label dimensions
            int dpi = 203; // Default for Zebra
            // These 60 x 10 mm defaults stay in effect if the printer is invalid, reports tiny
            // sizes, or probing throws.
            float widthMm = 60;
            float heightMm = 10;

            // Try to get actual dimensions and DPI from printer
            try
            {
                var ps = new PrinterSettings { PrinterName = printer };
                if (ps.IsValid)
                {
                    // Resolution: Probe all supported resolutions and use the highest one.
                    int maxY = 0;
                    // Takes the highest vertical resolution, e.g. 203 and 300 give 300; if none is
                    // positive, the default page resolution is used, and the clamp then keeps the
                    // result within 203..600, so 1200 becomes 600.
                    foreach (PrinterResolution res in ps.PrinterResolutions)
                    {
                        if (res.Y > maxY) maxY = res.Y;
                    }

                    if (maxY > 0)
                    {
                        dpi = maxY;
                    }
                    else
                    {
                        dpi = ps.DefaultPageSettings.PrinterResolution.Y;
                    }

                    // Enforce a minimum of 203dpi for legibility
                    dpi = Math.Clamp(dpi, 203, 600);

                    var bounds = ps.DefaultPageSettings.PrintableArea;
                    // PrintableArea is in hundredths of an inch, so a width of 236 gives 236 / 100
                    // * 25.4 ≈ 59.9 mm; values of 10 mm or less are ignored.
                    float w = bounds.Width / 100f * 25.4f;
                    if (w > 10) widthMm = w;

                    bounds = ps.DefaultPageSettings.PrintableArea;
                    float h = bounds.Height / 100f * 25.4f;
                    // Heights of 3 mm or less are ignored and the 10 mm default is kept.
                    if (h > 3) heightMm = h; // Use printable area directly
                }
                else
                {
                    Serilog.Log.Warning("Printer {Printer} is not valid. Using defaults.", printer);
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Error probing label printer. Using defaults.");
            }

            Serilog.Log.Information("Label area {W}x{H}mm at {Dpi} dpi", widthMm, heightMm, dpi);

            var priceModeGold = await _settings.GetSettingAsync<string>(SettingsKeys.EstimatedPriceType, null) ?? "retail";
            // An explicit override wins; otherwise wholesale mode uses WholesalePrice and falls
            // back to RetailPrice when it is null.
            decimal p = priceOverride ?? (priceModeGold == "wholesale" ? (product.WholesalePrice ?? product.RetailPrice) : product.RetailPrice);

            string? pt;
            // A known retail or wholesale alias is replaced by the localized label, and any other
            // override text is shown as given.
            if (!string.IsNullOrEmpty(priceTypeOverride))
            {
                var normalized = priceTypeOverride.Trim().ToLowerInvariant();
                if (PriceTypes.RetailAliases.Contains(normalized))
                    pt = _localizer.Get(LocalizationKeys.RetailPrice, language);
                else if (PriceTypes.WholesaleAliases.Contains(normalized))
                    pt = _localizer.Get(LocalizationKeys.WholesalePrice, language);
                else
                    pt = priceTypeOverride;
            }
            else
            {
                pt = priceModeGold == "wholesale"
                    ? _localizer.Get(LocalizationKeys.WholesalePrice, language)
                    : _localizer.Get(LocalizationKeys.RetailPrice, language);
            }

            // The label counts as wholesale if the price type matches any wholesale spelling or
            // localized label, or if wholesale mode is set and no override was passed; for
            // example, an override of "Special" in wholesale mode counts as retail.
            bool isWholesale =
                pt?.Trim() == PriceTypes.Wholesale
                || pt?.Trim() == PriceTypes.WholesaleLabel
                || pt?.Trim().Equals(_localizer.Get(LocalizationKeys.WholesalePrice, language).Trim(), StringComparison.OrdinalIgnoreCase) == true
                || pt?.Trim().Equals("wholesale", StringComparison.OrdinalIgnoreCase) == true
                || (priceModeGold?.Trim().Equals("wholesale", StringComparison.OrdinalIgnoreCase) == true && string.IsNullOrEmpty(priceTypeOverride));

            if (!string.IsNullOrEmpty(labelBarcode))
            {
                labelBarcode = string.Concat(labelBarcode, isWholesale ? LabelBarcodeSuffixes.Wholesale : LabelBarcodeSuffixes.Retail);
            }

            float topPaddingMm = 0.6f;
            float bottomPaddingMm = 0.6f;
            // 0.6 mm is taken from top and bottom with a 4 mm floor, so the default 10 mm gives
            // 8.8 mm and a 4 mm label gives 4 mm.
            float contentHeightMm = Math.Max(4f, heightMm - topPaddingMm - bottomPaddingMm);

            // Read with a default of 0 and passed unchanged to raster printing.
            var dpiMultiplier = await _settings.GetSettingAsync<double>(SettingsKeys.PrinterDpiMultiplier, 0d);

            var document = Document.Create(container => ComposeProductLabel(container, widthMm, heightMm, labelBarcode, language, p, topPaddingMm, bottomPaddingMm, contentHeightMm));

            try
            {
                // Rendering at the probed DPI; the snapshot is saved before printing, and any
                // failure is logged and rethrown to the caller, unlike the earlier skip paths.
                var images = document.GenerateImages(new ImageGenerationSettings { RasterDpi = dpi }).ToList();
                await SaveLabelSnapshotAsync(images, $"Label {product.Name} - {DateTime.Now:yyyyMMdd_HHmmss}");
                await PrintRasterImagesAsync(images, printer, copies, false, true, (widthMm, heightMm), dpiMultiplier);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Label print failed for {Name} on {Printer} (width {WidthMm}mm)", product.Name, printer, widthMm);
                throw;
            }
        }
    }
}
