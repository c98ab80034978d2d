/*
 * Rasterises a product label into page images and either returns the first page as a preview or
 * publishes and prints all pages. RenderLabelToImageAsync works in a fixed order. It first probes
 * the configured printer for DPI and printable size. It then reads label settings into instance
 * fields such as _barcodeToPrint, _unitPrice, _unitOrBoxText and the size values. ComposeLabel
 * reads those fields when Document.Create builds the QuestPDF document, so every field must be set
 * before that call. On the print path, PublishDrawnPagesAsync hands the images to the
 * DrawnPagesForTests callback before PrintPagesAsync sends them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Avalonia.Media.Imaging;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Converters;
using Serilog;
using System.Collections.Concurrent;
using JalneVik.Application.DTOs;

namespace JalneVik.Desktop.Services;

/// <summary>
/// Hardware thermal printer service: renders labels with QuestPDF and sends the pages to the printer.
/// </summary>
public partial class HardwarePrintingService : IHardwarePrintingService
{
    /// <summary>
    /// Returns the first rendered page's bytes when renderOnly is true, and null after printing
    /// otherwise. It also returns null early when no printer is configured and renderOnly is false.
    /// Failures while probing the printer are logged and the default size and DPI are kept.
    /// Failures while rendering or printing are logged and rethrown.
    /// </summary>
    public async Task<byte[]?> RenderLabelToImageAsync(
        Product product,
        int quantity = 1,
        string? printingMethodKey = null,
        bool renderOnly = true,
        decimal? price = null,
        LabelVariantInfo? variantInfo = null,
        string? saleUnitName = null,
        string? stockUnitName = null)
    {
        // The product and resolved language are kept in fields because ComposeLabel reads them
        // later instead of receiving them as arguments.
        _labelProduct = product;
        _resolvedLanguage = await ResolvePrintLanguageAsync(PrintTarget.Label, null);

        // ─── STEP A: RESOLVE PRINTER & DPI ───────────────────────────────────
        var destinationKey = await _operationalSettingsService.GetSettingAsync(nameof(OperationalSettings.DefaultPrinter));
        // A missing printer only stops the print path. A preview continues with an empty printer
        // name, which normally fails the IsValid check below and keeps the default DPI and size.
        if (string.IsNullOrEmpty(destinationKey))
        {
            // If we are strictly generating an image (e.g. for preview or tests),
            // we still render so callers/tests get visual feedback even without a printer configured.
            if (!renderOnly)
            {
                Log.Warning(LocalizationKeys.WARNING_NO_PRINTER_CONFIGURED);
                return null;
            }
            destinationKey = string.Empty;
        }
        // The barcode source falls back in order: the explicit key, then the product's default
        // barcode, then the product Id as text.
        _barcodeToPrint = printingMethodKey ?? product.DefaultBarcode ?? product.Id.ToString();

        Log.Information(LocalizationKeys.HARDWARE_PRINTING_STARTED, product.Name, quantity, destinationKey);

        // Resolve printer DPI
        int labelDpi = 203;
        // These 50 x 30 mm defaults, together with 203 dpi, stay in effect when the printer is
        // invalid or the probe throws.
        _labelWidthMm = 50f;
        _labelHeightMm = 30f;

        try
        {
            var ps = new PrinterSettings { PrinterName = destinationKey ?? string.Empty };
            if (ps.IsValid)
            {
                var maxDpiY = 0;
                // The highest listed vertical resolution wins. For example, a printer listing 300
                // and 600 gives 600. When no entry is positive, the default page resolution is
                // used instead.
                foreach (PrinterResolution pr in ps.PrinterResolutions)
                {
                    if (pr.Y > maxDpiY)
                        maxDpiY = pr.Y;
                }
                if (maxDpiY > 0)
                    labelDpi = maxDpiY;
                else
                    labelDpi = ps.DefaultPageSettings.PrinterResolution.Y;
                // Clamping keeps the raster DPI between 203 and 600, so a reported 150 becomes 203
                // and 1200 becomes 600.
                labelDpi = Math.Clamp(labelDpi, 203, 600);
                // PrintableArea is in hundredths of an inch, so dividing by 100 and multiplying by
                // 25.4 gives millimetres; a width of 197 becomes about 50.04 mm. Sizes of 10 mm or
                // less are ignored so the defaults remain.
                var pageArea = ps.DefaultPageSettings.PrintableArea;
                float wMm = pageArea.Width / 100f * 25.4f;
                if (wMm > 10) _labelWidthMm = wMm;
                float hMm = pageArea.Height / 100f * 25.4f;
                if (hMm > 10) _labelHeightMm = hMm;
            }
            else
            {
                Log.Warning(LocalizationKeys.PRINTER_NOT_VALID_USING_DEFAULT_DPI, destinationKey);
            }
        }
        catch (Exception ex)
        {
            Log.Error(ex, LocalizationKeys.ERROR_DETECTING_PRINTER_DPI);
        }
        Log.Information(LocalizationKeys.LABEL_DIMENSIONS_DETERMINED, _labelWidthMm, _labelHeightMm, labelDpi);

        // Global DPI Calibration Factor
        _globalDpiScale = Math.Min(_labelWidthMm / 50f, _labelHeightMm / 30f);
        if (_globalDpiScale < 0.7f) _globalDpiScale = 0.7f; // Safety floor
        if (_globalDpiScale > 1.2f) _globalDpiScale = 1.2f; // Safety ceiling

        // ─── STEP B: READ SETTINGS & PREPARE TEXT CONFIGURATIONS ──────────────

        // Read settings using standard async pattern.
        string? storeName = await _operationalSettingsService.GetSettingAsync(nameof(OperationalSettings.StoreName));
        // A null store name setting falls back to the localized default store name.
        _resolvedStoreName = storeName ?? _localizationService.Get(LocalizationKeys.DEFAULT_STORE_NAME, _resolvedLanguage);

        await _operationalSettingsService.GetSettingAsync(nameof(OperationalSettings.PageTitle));

        await _operationalSettingsService.GetSettingAsync(nameof(OperationalSettings.ShowStoreNameInLabel), true);

        // These visibility flags are stored in fields so ComposeLabel can decide which text blocks
        // to draw.
        _showEnglishName = await _operationalSettingsService.GetSettingAsync(nameof(OperationalSettings.ShowEnglishProductNameOnLabel), false);
        _showArabicName = await _operationalSettingsService.GetSettingAsync(nameof(OperationalSettings.ShowArabicProductNameOnLabel), true);
        _showVariantInfo = await _operationalSettingsService.GetSettingAsync(nameof(OperationalSettings.LabelShowVariant), true);
        _showUnitName = await _operationalSettingsService.GetSettingAsync(nameof(OperationalSettings.LabelShowUnit), true);
        _showPriceValue = await _operationalSettingsService.GetSettingAsync(nameof(OperationalSettings.LabelShowStorePrice), true);
        bool showBrand = await _operationalSettingsService.GetSettingAsync(nameof(OperationalSettings.LabelShowBrand), false);
        bool showSize = await _operationalSettingsService.GetSettingAsync(nameof(OperationalSettings.LabelShowSize), false);
        bool showColor = await _operationalSettingsService.GetSettingAsync(nameof(OperationalSettings.LabelShowColor), false);

        // Variant text includes only parts that are enabled in settings and not blank, joined with
        // LocalizationConstants.OR. It is an empty string when variantInfo is null or nothing
        // qualifies.
        var variantParts = new List<string>();
        if (variantInfo != null)
        {
            if (showBrand && !string.IsNullOrWhiteSpace(variantInfo.Brand)) variantParts.Add(variantInfo.Brand);
            if (showSize && !string.IsNullOrWhiteSpace(variantInfo.Size)) variantParts.Add(variantInfo.Size);
            if (showColor && !string.IsNullOrWhiteSpace(variantInfo.Color)) variantParts.Add(variantInfo.Color);
        }
        _variantText = string.Join(LocalizationConstants.OR, variantParts);
        string? priceMode = await _operationalSettingsService.GetSettingAsync<string?>(nameof(OperationalSettings.DefaultPriceMode), null);
        priceMode = priceMode ?? LocalizationKeys.PRICE_MODE_RETAIL;
        // An explicit price always wins. Otherwise wholesale mode uses WholesalePrice, falling
        // back to RetailPrice when that is null, and any other mode uses RetailPrice.
        _unitPrice = price ?? (priceMode == LocalizationKeys.PRICE_MODE_WHOLESALE ? (product.WholesalePrice ?? product.RetailPrice) : (product.RetailPrice));

        // Use the sale unit name parameter first, then fall back to the price mode.
        if (!string.IsNullOrEmpty(saleUnitName))
        {
            // Trimming and lowercasing make the comparison ignore surrounding spaces and case. A
            // name that matches neither the piece nor the box spellings is printed exactly as the
            // caller passed it.
            var normalizedSale = saleUnitName.Trim().ToLowerInvariant();
            if (normalizedSale == LocalizationConstants.UNIT_PIECE_EN ||
                normalizedSale == LocalizationConstants.UNIT_PIECE_AR ||
                normalizedSale == LocalizationConstants.UNIT_PIECE_PLURAL_EN ||
                normalizedSale == LocalizationConstants.UNIT_PIECE_PLURAL_AR ||
                normalizedSale == LocalizationConstants.PIECE_PLURAL_EN ||
                normalizedSale == LocalizationConstants.PIECE_PLURAL_AR_CORRECT ||
                normalizedSale == LocalizationConstants.PIECE_PLURAL_AR_LEGACY)
                _unitOrBoxText = _localizationService.Get(LocalizationKeys.UNIT_PIECE_EN, _resolvedLanguage);
            else if (normalizedSale == LocalizationConstants.UNIT_BOX_EN ||
                     normalizedSale == LocalizationConstants.UNIT_BOX_AR ||
                     normalizedSale == LocalizationConstants.BOX_PLURAL_EN ||
                     normalizedSale == LocalizationConstants.BOX_PLURAL_AR_CORRECT ||
                     normalizedSale == LocalizationConstants.BOX_PLURAL_AR_LEGACY ||
                     normalizedSale == LocalizationConstants.BOX_PLURAL_AR_SHORT ||
                     normalizedSale == LocalizationConstants.BOX_PLURAL_AR_SHORT_LEGACY ||
                     normalizedSale == LocalizationConstants.UNIT_BOX_PLURAL_EN)
                _unitOrBoxText = _localizationService.Get(LocalizationKeys.UNIT_BOX_EN, _resolvedLanguage);
            else
                _unitOrBoxText = saleUnitName;
        }
        else
        {
            // With no sale unit given, wholesale mode shows the localized box text and every other
            // mode shows the localized piece text.
            _unitOrBoxText = (priceMode == LocalizationKeys.PRICE_MODE_WHOLESALE) 
                ? _localizationService.Get(LocalizationKeys.UNIT_BOX_EN, _resolvedLanguage) 
                : _localizationService.Get(LocalizationKeys.UNIT_PIECE_EN, _resolvedLanguage);
        }

        // Resolve stock unit text for the card's second column (smart-decomposed from BaseUnitName).
        _stockUnitText = (stockUnitName != null)
            ? SmartUnitConverter.LocalizeDisplayName(stockUnitName, _localizationService, _resolvedLanguage)
            : (_showUnitName
                ? SmartUnitConverter.LocalizeUnitName(product.BaseUnitName, _localizationService, _resolvedLanguage)
                : LocalizationKeys.DEFAULT_UNIT_PIECE_1);

        // Classify the actual kind (Box / Piece) of the resolved sale unit text.
        var finalSaleText = _unitOrBoxText;
        // The text counts as a box if it matches either Arabic box constant, the localized box
        // text (ignoring case) or the wholesale key. It also counts when wholesale mode applies
        // and no sale unit was passed. A null _unitOrBoxText makes each text check false.
        bool isBoxKind = (finalSaleText?.Trim() == LocalizationConstants.UNIT_BOX_AR) ||
                         (finalSaleText?.Trim() == LocalizationConstants.UNIT_BOX_AR_Plural) ||
                         (finalSaleText?.Trim().Equals(_localizationService.Get(LocalizationKeys.UNIT_BOX_EN, _resolvedLanguage).Trim(), StringComparison.OrdinalIgnoreCase) ?? false) ||
                         (finalSaleText?.Trim().Equals(LocalizationKeys.PRICE_MODE_WHOLESALE, StringComparison.OrdinalIgnoreCase) ?? false) ||
                         (priceMode?.Trim().Equals(LocalizationKeys.PRICE_MODE_WHOLESALE, StringComparison.OrdinalIgnoreCase) == true && string.IsNullOrEmpty(saleUnitName));

        Log.Information(LocalizationKeys.LABEL_UNIT_DECISION_LOG, _unitOrBoxText, priceMode, saleUnitName, isBoxKind);

        // Append smart box / piece hints to the processed barcode string so it stays short and scannable.
        if (!string.IsNullOrEmpty(_barcodeToPrint))
        {
            // The box or piece suffix is appended only after classification, so it becomes part of
            // the encoded barcode data.
            _barcodeToPrint += isBoxKind ? LocalizationConstants.BOX_HINT_SUFFIX : LocalizationConstants.PIECE_HINT_SUFFIX;
            Log.Information(LocalizationKeys.LABEL_BARCODE_WITH_HINT, _barcodeToPrint);
        }

        bool autoBarcodeHeight = await _operationalSettingsService.GetSettingAsync(nameof(OperationalSettings.LabelAutoBarcodeHeight), true);
        double barcodeHeightSetting = await _operationalSettingsService.GetSettingAsync(nameof(OperationalSettings.LabelBarcodeHeightMm), 2.5);
        // Auto height is 5% of the label height, clamped to 1–2.5 mm; 30 mm gives 1.5 mm and 60 mm
        // gives 2.5 mm. The manual setting is used unclamped.
        _barcodeHeightMm = autoBarcodeHeight ? Math.Clamp(_labelHeightMm * 0.05f, 1f, 2.5f) : (float)barcodeHeightSetting;
        _barcodeGapMm = 1f;
        // Content height is whatever remains after the barcode and the 1 mm gap, but never less
        // than 4 mm. For example, 30 − 1.5 − 1 gives 27.5 mm.
        _contentHeightMm = Math.Max(4f, _labelHeightMm - _barcodeHeightMm - _barcodeGapMm);

        // ─── STEP C: RENDER LABEL IMAGE ─────────────────────────────────────────────────────
        var document = Document.Create(ComposeLabel);

        try
        {
            // Pages are rasterised at the probed DPI and materialised once, so the same list
            // serves the preview return, the callback and the printer.
            var pages = document.GenerateImages(new ImageGenerationSettings { RasterDpi = labelDpi }).ToList();

            if (renderOnly)
            {
                // FirstOrDefault yields null if the document produced no pages.
                return pages.FirstOrDefault();
            }

            string productName = product.Name;
            var productPreviewText = $"{LocalizationConstants.LABEL_PREVIEW_PREFIX}{productName}{LocalizationConstants.LABEL_PREVIEW_DATE_AT}{DateTime.Now.ToString(LocalizationConstants.DATE_FORMAT_HUMAN)}";

            // Publishing happens before printing, so the callback receives the pages even when the
            // print call throws.
            await PublishDrawnPagesAsync(pages, productPreviewText);
            await PrintPagesAsync(pages, destinationKey, quantity, false, true, null, 0d);
            return null;
        }
        catch (Exception ex)
        {
            Log.Error(ex, LocalizationKeys.ERROR_RENDERING_LABEL, product.Name, destinationKey, _labelWidthMm);
            // A bare throw keeps the original stack trace after logging.
            throw;
        }
    }

    private async Task PublishDrawnPagesAsync(IEnumerable<byte[]> pages, string description)
    {
        // A sequence that is already a read-only list is passed through without copying; anything
        // else is materialised first. Nothing happens when no handler is attached. The await on a
        // completed task only satisfies the async signature, so the method finishes synchronously.
        DrawnPagesForTests?.Invoke(description, pages as IReadOnlyList<byte[]> ?? pages.ToList());
        await Task.CompletedTask;
    }
}
