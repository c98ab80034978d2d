/*
 * Builds and prints two kinds of label with QuestPDF: product price tags and station labels. For a
 * price tag, settings read through _configService choose the thermal or standard printer, the
 * raster resolution, the layout sizes, the visible parts, and the price with its gross or net
 * wording. ComposePriceTag then lays out the page, which is rasterized to images and sent to
 * ExecuteRawPrintImagesAsync. A station label is composed by ComposeStationLabel and handed to
 * PrintInternalAsync. Both methods resolve a locale through GetPrintLocaleAsync first, and that
 * locale is passed to every localization lookup made here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Desktop.Converters;
using QuestPDF.Fluent;
using QuestPDF.Infrastructure;
using Serilog;

namespace JalneVik.Desktop.Services
{
    /// <summary>
    /// Desktop implementation of IHardwarePrintingService.
    /// </summary>
    public partial class HardwarePrintingService : IHardwarePrintingService
    {
        /// <summary>
        /// Generates a price tag PDF using QuestPDF and prints it to the configured printer.
        /// </summary>
        public async Task PrintPriceTagAsync(Product product, string? barcodeOverride, int copies, LabelVariantInfo? variant, decimal? overridePrice, string? priceLabelOverride, string? unitName)
        {
            var localeCodePriceTag = await GetPrintLocaleAsync(PrintTarget.ShelfTag, null);

            var displayOrientation = await _configService.GetSettingAsync(SettingsKeys.LabelPrinterOrientation) ?? "Vertical";

            // A missing orientation setting counts as "Vertical"; only an exact, case-sensitive
            // match with OrientationModes.Thermal selects the thermal path.
            var isThermal = displayOrientation == OrientationModes.Thermal;

            var printer = await _configService.GetSettingAsync(SettingsKeys.LabelPrinterName);
            var thermalPrinter = await _configService.GetSettingAsync(SettingsKeys.ThermalPrinterName);
            
            // Read physical printer DPI (defaults to 80.0 if unconfigured to comfortably fit stock thermal receipt paper)
            double configuredDpi = await _configService.GetSettingAsync(SettingsKeys.LabelPrinterDpi, 80.0);

            // Only the printer for the chosen mode must be set. A missing one logs a warning and
            // returns without throwing, so the caller gets a completed task either way. The
            // thermal name is tested with IsNullOrWhiteSpace, the standard one with IsNullOrEmpty.
            if (isThermal)
            {
                if (string.IsNullOrWhiteSpace(thermalPrinter))
                {
                    Log.Warning("No thermal label printer configured. Price tag printing skipped.");
                    return;
                }
            }
            else if (string.IsNullOrEmpty(printer))
            {
                Log.Warning("No label printer configured. Price tag printing skipped.");
                return;
            }

            // A null value falls through to the next source, but an empty barcodeOverride is kept
            // as is, and the barcode suffix step below then skips it.
            var codeValue = barcodeOverride ?? product.DefaultBarcode ?? product.Id.ToString();

            Log.Information("Generating production price tag '{ProductName}' ({Copies} copies) targeting printer '{Printer}'",
                product.Name, copies, isThermal ? thermalPrinter : printer);
            
            // Resolve native printer hardware resolution (DPI) directly from driver so vector lines stay paper-thin
            int targetRasterDpi = 203;
            // Both targetRasterDpi and physDpi keep these starting values whenever the driver
            // lookup below finds no printer or throws.
            float physDpi = 72f;
            if (isThermal)
            {
                // A configured value of 70 or more, including the default 80, gives 72; anything
                // lower gives 48.
                physDpi = configuredDpi >= 70.0 ? 72f : 48f;
                Log.Debug("QuestPDF Native Vector Rendering (Thermal Hardware): Dynamic sizing mapping -> {PhysicalDpi} DPI, Rasterizing at {Dpi} DPI", physDpi, targetRasterDpi);
            }
            else
            {
                try
                {
                    var printerSettings = new System.Drawing.Printing.PrinterSettings { PrinterName = printer ?? string.Empty };
                    if (printerSettings.IsValid)
                    {
                        int maxHardwareDpiY = 0;
                        // Keeps the largest vertical resolution the driver lists; entries with
                        // zero or negative Y never exceed the starting 0, so they are ignored.
                        foreach (System.Drawing.Printing.PrinterResolution res in printerSettings.PrinterResolutions)
                        {
                            if (res.Y > maxHardwareDpiY)
                                maxHardwareDpiY = res.Y;
                        }
                        
                        if (maxHardwareDpiY > 0)
                        {
                            targetRasterDpi = maxHardwareDpiY;
                        }
                        else
                        {
                            // This is reached only when no positive resolution was listed. A zero
                            // or negative default is raised to 203 by the clamp below.
                            targetRasterDpi = printerSettings.DefaultPageSettings.PrinterResolution.Y;
                        }
                        
                        // Keeps the raster resolution between 203 and 600, so 1200 becomes 600 and
                        // 150 becomes 203.
                        targetRasterDpi = Math.Clamp(targetRasterDpi, 203, 600);
                        
                        var physArea = printerSettings.DefaultPageSettings.PrintableArea;
                        // PrintableArea is in hundredths of an inch. A width of 283 gives 2.83 in
                        // × 25.4 ≈ 71.9 mm, and that millimetre figure replaces physDpi when it is
                        // above 10.
                        float physWidthMm = physArea.Width / 100f * 25.4f;
                        if (physWidthMm > 10f)
                        {
                            physDpi = physWidthMm;
                        }
                    }
                    else
                    {
                        Log.Warning("Printer '{Printer}' not found for hardware vector scaling sizing. Falling back to 203 DPI.", printer);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Failed to evaluate printer hardware vector resolution. Falling back to 203 DPI.");
                }
            }

            Log.Information("Dynamic Label Page Configured: Platform Dpi={PhysicalDpi}, Rasterize Dpi={RasteringDpi}", physDpi, targetRasterDpi);

            // When no brand setting is stored, the localized Browse text is used instead.
            var showBrand = await _configService.GetSettingAsync(SettingsKeys.LabelPrinterBrand) ?? _locService.Get(LocalizationKeys.Browse, localeCodePriceTag);
            var productNameFallback = await _configService.GetSettingAsync(SettingsKeys.LabelPrinterProductName);

            var boldLabel = await _configService.GetSettingAsync(SettingsKeys.LabelBoldText, false);
            var showProductName = await _configService.GetSettingAsync(SettingsKeys.LabelShowProductName, true);
            var showPrice = await _configService.GetSettingAsync(SettingsKeys.LabelShowPrice, true);
            var showPriceLabel = await _configService.GetSettingAsync(SettingsKeys.LabelShowPriceLabel, true);
            var showBarcode = await _configService.GetSettingAsync(SettingsKeys.LabelShowBarcode, true);
            var showUnit = await _configService.GetSettingAsync(SettingsKeys.LabelShowUnit, true);
            var showBarcodeText = await _configService.GetSettingAsync(SettingsKeys.LabelShowBarcodeText, true);
            var showBorder = await _configService.GetSettingAsync(SettingsKeys.LabelShowBorder, true);

            var priceMode = await _configService.GetSettingAsync<string?>(SettingsKeys.LabelPriceMode, null) ?? PriceModes.Gross;
            
            var suffixItems = new List<string>();
            if (variant != null)
            {
                var showSuffixBrand = await _configService.GetSettingAsync(SettingsKeys.LabelShowBrand, true);
                var showSuffixSize = await _configService.GetSettingAsync(SettingsKeys.LabelShowSize, true);
                var showSuffixColor = await _configService.GetSettingAsync(SettingsKeys.LabelShowColor, true);

                // Suffix items are added in the order brand, size, colour; each needs its setting
                // turned on and a non-blank value.
                if (showSuffixBrand && !string.IsNullOrWhiteSpace(variant.Brand)) suffixItems.Add(variant.Brand);
                if (showSuffixSize && !string.IsNullOrWhiteSpace(variant.Size)) suffixItems.Add(variant.Size!);
                if (showSuffixColor && !string.IsNullOrWhiteSpace(variant.Color)) suffixItems.Add(variant.Color!);
            }
            // Each suffix item adds 4.5 to the row height: no variant gives 55, and all three
            // items give 55 + 13.5 = 68.5.
            float dynamicRowPt = 55f + (suffixItems.Count * 4.5f);

            // An override price wins. Otherwise any mode other than Net uses the retail price, and
            // Net uses the wholesale price, or the retail price when wholesale is null.
            var price = overridePrice.HasValue
                ? overridePrice.Value
                : (priceMode != PriceModes.Net ? product.RetailPrice : (product.WholesalePrice ?? product.RetailPrice));

            string? priceLabel;
            if (!string.IsNullOrEmpty(priceLabelOverride))
            {
                // Override text is trimmed and lowercased before the alias lookup. A recognised
                // gross or net alias is replaced by the localized text, while any other override
                // is printed exactly as given.
                var normalizedLabel = priceLabelOverride.Trim().ToLowerInvariant();
                if (PriceTagTexts.GrossAliases.Contains(normalizedLabel))
                {
                    priceLabel = _locService.Get(LocalizationKeys.LabelPriceGross, localeCodePriceTag);
                }
                else if (PriceTagTexts.NetAliases.Contains(normalizedLabel))
                {
                    priceLabel = _locService.Get(LocalizationKeys.LabelPriceNet, localeCodePriceTag);
                }
                else
                {
                    priceLabel = priceLabelOverride;
                }
            }
            else
            {
                priceLabel = priceMode == PriceModes.Net
                    ? _locService.Get(LocalizationKeys.LabelPriceNet, localeCodePriceTag)
                    : _locService.Get(LocalizationKeys.LabelPriceGross, localeCodePriceTag);
            }

            // A supplied unitName is shown even when showUnit is off. Only when unitName is null
            // does showUnit choose between the product's localized base unit and UnitFallback.
            var dynamicSuffix = unitName != null
                ? SmartUnitConverter.LocalizeDisplayName(unitName, _locService, localeCodePriceTag)
                : (showUnit ? SmartUnitConverter.LocalizeUnitName(product.BaseUnitName, _locService, localeCodePriceTag) : PriceTagTexts.UnitFallback);

            // The tag counts as net when the trimmed label equals the net alias or abbreviation,
            // or matches the localized net text or the Net mode name ignoring case. It also counts
            // as net when the mode is Net and no label override was given. With a null label, only
            // that last test can make it true.
            var isNetLabel = priceLabel?.Trim() == PriceTagTexts.NetAlias
                || priceLabel?.Trim() == PriceTagTexts.NetAbbreviation
                || (priceLabel?.Trim().Equals(_locService.Get(LocalizationKeys.LabelPriceNet, localeCodePriceTag)!.Trim(), StringComparison.OrdinalIgnoreCase) ?? false)
                || (priceLabel?.Trim().Equals(PriceModes.Net, StringComparison.OrdinalIgnoreCase) ?? false)
                || ((priceMode?.Trim().Equals(PriceModes.Net, StringComparison.OrdinalIgnoreCase) ?? false) && string.IsNullOrEmpty(priceLabelOverride));

            Log.Information("Price tag label resolved: Label={PriceLabel}, Mode={PriceMode}, Override={PriceLabelOverride}, IsNet={IsNet}",
                priceLabel, priceMode, priceLabelOverride, isNetLabel);

            // The suffix makes a net tag's barcode differ from the gross tag of the same product;
            // an empty code gets no suffix.
            if (!string.IsNullOrEmpty(codeValue))
            {
                codeValue = codeValue + (isNetLabel ? PriceTagTexts.NetBarcodeSuffix : PriceTagTexts.GrossBarcodeSuffix);
                Log.Information("Price tag barcode value: {CodeValue}", codeValue);
            }

            var useDefaultMargin = await _configService.GetSettingAsync(SettingsKeys.LabelUseDefaultMargin, true);
            var customMargin = await _configService.GetSettingAsync(SettingsKeys.LabelMargin, 4.0);
            // The margin is 4 unless the default margin is turned off; then the stored margin is
            // used, which is itself 4.0 when unset.
            float labelMargin = useDefaultMargin ? 4f : (float)customMargin;

            // codeValue here already carries its net or gross suffix, and priceLabel may be null
            // if a lookup returned null.
            var doc = Document.Create(page => ComposePriceTag(
                page,
                product,
                productNameFallback,
                showBrand,
                suffixItems,
                dynamicSuffix,
                priceLabel,
                price,
                codeValue,
                physDpi,
                dynamicRowPt,
                labelMargin,
                localeCodePriceTag,
                boldLabel,
                showProductName,
                showPrice,
                showPriceLabel,
                showBarcode,
                showUnit,
                showBarcodeText,
                showBorder));

            // All pages are rendered at targetRasterDpi and collected with ToList before the print
            // call. Any failure in rendering or printing is logged and rethrown to the caller,
            // unlike a missing printer, which returns quietly.
            try
            {
                // Render PDF page to a raster BMP buffer using QuestPDF Native Image generation
                var images = doc.GenerateImages(new ImageGenerationSettings
                {
                    RasterDpi = targetRasterDpi
                }).ToList();

                // Send raster buffer directly to the physical printer driver interface
                await ExecuteRawPrintImagesAsync(images, isThermal ? thermalPrinter : printer, copies, true, false, null, 0d);
                images = null;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "QuestPDF native generation or modular wrapper failed for '{ProductName}' on '{Printer}' at {Dpi} DPI", product.Name, printer, physDpi);
                throw;
            }
        }

        /// <summary>
        /// The result of PrintInternalAsync is returned. The label goes to the printerName argument
        /// rather than a configured printer. languageOverride is passed on to GetPrintLocaleAsync,
        /// whereas price tags always pass null.
        /// </summary>
        public async Task<bool> PrintStationLabelAsync(int stationNumber, string stationName, string printerName, string? languageOverride)
        {
            var localeCode = await GetPrintLocaleAsync(PrintTarget.Station, languageOverride);

            var doc = Document.Create(page => ComposeStationLabel(page, stationNumber, stationName, printerName, localeCode));

            return await PrintInternalAsync(printerName, doc, "JalneVik Station Label");
        }
    }
}
