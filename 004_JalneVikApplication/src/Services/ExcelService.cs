/*
 * Moves products between Excel sheets and the product store in both directions, with a restaurant
 * layout chosen whenever the business profile uses order details. Import reads each sheet with its
 * first row as headers, maps cells to product fields by header text, and parses numbers and yes/no
 * words leniently. It then creates products, or in the restaurant layout updates matching ones,
 * through the product service. Export builds one dictionary per product keyed by localized headers
 * and saves the list. Every import and export ends with one audit entry whose text is formatted
 * from the English resource.
 */
using MiniExcelLibs;
using System.Globalization;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using Serilog;
using JalneVik.Application.Common;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;

namespace JalneVik.Application.Services;

/// <summary>
/// Keeps no state between calls besides the injected services; each import builds its own lookup
/// tables.
/// </summary>
public class ExcelService : IExcelService
{
    private readonly IStringLocalizer _localizer;
    private readonly IProductService _productService;
    private readonly IAuditService _auditService;
    private readonly ICategoryService _categoryService;
    private readonly IBusinessProfileService _businessProfile;
    /// <summary>
    /// Joins category names from the root down in the restaurant export, as in "Drinks / Hot".
    /// </summary>
    private const string _categorySeparator = " / ";

    public ExcelService(IProductService productService, IAuditService auditService, IStringLocalizer localizer, ICategoryService categoryService, IBusinessProfileService businessProfile)
    {
        _localizer = localizer;
        _productService = productService;
        _auditService = auditService;
        _categoryService = categoryService;
        _businessProfile = businessProfile;
    }

    /// <summary>
    /// Evaluated on every access, so each import or export follows the profile's value at the
    /// moment it starts.
    /// </summary>
    private bool IsRestaurant => _businessProfile.UsesOrderDetails;

    /// <summary>
    /// Collects the Arabic, English and French text for one header key, so a sheet written in any
    /// of these languages reads back. Blank translations are dropped, each kept text is trimmed,
    /// and entries equal apart from case collapse into one.
    /// </summary>
    private string[] GetHeaderSynonyms(string key)
    {
        var ar = _localizer.Get(key, "ar");
        var en = _localizer.Get(key, "en");
        var fr = _localizer.Get(key, "fr");
        
        return new[] { ar, en, fr }
            .Where(s => !string.IsNullOrWhiteSpace(s))
            .Select(s => s.Trim())
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToArray();
    }

    /// <summary>
    /// Returns the first column whose trimmed header equals any synonym, ignoring case, or null
    /// when none matches. Invariant conversion turns a numeric cell 12.5 into "12.5" on any machine
    /// culture, and a null cell becomes an empty string rather than null.
    /// </summary>
    private static string? GetRowValue(IDictionary<string, object?> row, string[] synonyms)
    {
        foreach (var kvp in row)
        {
            var key = kvp.Key?.Trim();
            if (key != null && synonyms.Any(s => string.Equals(s, key, StringComparison.OrdinalIgnoreCase)))
            {
                return Convert.ToString(kvp.Value, CultureInfo.InvariantCulture)?.Trim();
            }
        }
        return null;
    }

    /// <summary>
    /// Separates "column absent" from "cell empty". An update writes a price only when its column
    /// exists, so a blank cell under an existing price column stores 0, while a sheet without that
    /// column keeps the stored price.
    /// </summary>
    private static bool HasHeader(IDictionary<string, object?> row, string[] synonyms)
    {
        return row.Keys.Any(k => synonyms.Any(s => string.Equals(s, k?.Trim(), StringComparison.OrdinalIgnoreCase)));
    }

    /// <summary>
    /// Drops the Arabic thousands sign and turns the Arabic decimal sign into '.'. Commas are
    /// dropped as grouping when a '.' is present or they form whole groups of three, as in
    /// "1,000"; otherwise a comma becomes '.', so "12,5" and "12٫5" both give 12.5. On any
    /// failure the result is 0 and the method returns false.
    /// </summary>
    private static bool TryParseDecimal(string? value, out decimal result)
    {
        result = default;
        if (string.IsNullOrWhiteSpace(value)) return false;
        // Handle commas as decimal separators if needed
        var normalized = value.Trim().Replace("٬", string.Empty).Replace('٫', '.');
        // "1,234,567" matches the grouping pattern and gives 1234567, and "1,234.5" has a '.' and
        // gives 1234.5. "1,5" and "0,500" fail the pattern, since it needs a leading 1–9 and full
        // groups of three, so they become 1.5 and 0.5. Note that "1,234" reads as 1234, not 1.234.
        if (normalized.Contains('.') || Regex.IsMatch(normalized, @"^[+-]?[1-9]\d{0,2}(,\d{3})+$"))
            normalized = normalized.Replace(",", string.Empty);
        else
            normalized = normalized.Replace(',', '.');
        // NumberStyles.Any also admits whitespace, signs, parentheses and exponents, so "(5)"
        // gives -5 and "1e3" gives 1000.
        return decimal.TryParse(normalized, NumberStyles.Any, CultureInfo.InvariantCulture, out result);
    }

    /// <summary>
    /// A blank cell returns the default. Any other text not in this Arabic, English or French list,
    /// nor the localizer's yes word the restaurant export writes, gives false, so an unrecognised
    /// word counts as "no", not as the default.
    /// </summary>
    private bool ParseBool(string? value, bool defaultValue)
    {
        if (string.IsNullOrWhiteSpace(value)) return defaultValue;
        var normalized = value.Trim().ToLowerInvariant();
        // The localizer's yes word is looked up in the current language on each call, and both
        // sides are lowercased before comparing.
        return normalized is "1" or "y" or "o" or "ن" or "yes" or "oui" or "نعم" or "true" || normalized == _localizer.Get(LocalizationKeys.Status.Yes).ToLowerInvariant();
    }

    /// <summary>
    /// Reads the whole sheet and indexes the existing products first, then handles the rows in file
    /// order. Each row is counted exactly once: as created, as updated, or as skipped, whether it
    /// is not a dictionary, has no name, names a match that loads as null, or throws.
    /// </summary>
    public async Task<ExcelImportSummary> ImportItemsAsync(string filePath, ExcelOptions options)
    {
        Log.Information("Starting professional import for file: {FilePath}", filePath);

        // 1. Identify header synonyms for mapping
        var nameSynonyms = GetHeaderSynonyms(LocalizationKeys.ExcelHeaders.ProductName);
        var priceSynonyms = GetHeaderSynonyms(LocalizationKeys.ExcelHeaders.RetailPrice);
        var costSynonyms = GetHeaderSynonyms(LocalizationKeys.ExcelHeaders.PurchasePrice);
        var trackStockSynonyms = GetHeaderSynonyms(LocalizationKeys.ExcelHeaders.TrackStock);
        var quantitySynonyms = GetHeaderSynonyms(LocalizationKeys.ExcelHeaders.Quantity);
        var minStockSynonyms = GetHeaderSynonyms(LocalizationKeys.ExcelHeaders.MinStockLevel);
        var categorySynonyms = GetHeaderSynonyms(LocalizationKeys.ExcelHeaders.Category);

        // Each row comes back as a dictionary keyed by header text. Task.Run keeps the file read
        // off the caller's thread, and ToList materialises the rows so they can be counted.
        var rows = await Task.Run(() => MiniExcel.Query(filePath, useHeaderRow: true).ToList());
        Log.Information("Read {Count} rows from Excel file", rows.Count);
        // Keys are the trimmed, lowercased name plus the category id, with 0 for none. "Tea "
        // without a category matches "tea" without one, but not "tea" in category 5. Deleted and
        // OrderDetail products are left out, so they are never updated, and TryAdd keeps the first
        // product when two share a key.
        var productsForIndexing = new Dictionary<(string Name, int CategoryId), Product>();
        foreach (var existingProduct in await _productService.GetAllAsync())
        {
            if (existingProduct.IsDeleted || existingProduct.BaseUnitName == BaseUnitType.OrderDetail)
                continue;

            productsForIndexing.TryAdd((existingProduct.Name.Trim().ToLowerInvariant(), existingProduct.CategoryId ?? 0), existingProduct);
        }

        // Caches resolved ids by the raw category text, ignoring case, so each distinct text calls
        // the category service once per import.
        var resolvedCategories = new Dictionary<string, int?>(StringComparer.OrdinalIgnoreCase);
        int created = 0, updated = 0, skippedCount = 0;

        foreach (var rowObj in rows)
        {
            // Rows that are not dictionaries cannot be read by header, so they are counted as
            // skipped.
            if (rowObj is not IDictionary<string, object?> row)
            {
                skippedCount++;
                continue;
            }

            var name = GetRowValue(row, nameSynonyms);
            if (string.IsNullOrWhiteSpace(name)) 
            {
                skippedCount++;
                continue;
            }

            try
            {
                var category = GetRowValue(row, categorySynonyms) ?? string.Empty;
                int? categoryId = null;
                if (!string.IsNullOrWhiteSpace(category))
                {
                    if (!resolvedCategories.TryGetValue(category, out categoryId))
                    {
                        // Turns "Drinks > Hot" into "Drinks / Hot" for the service. The cache
                        // keeps the original text as its key, so the two spellings resolve
                        // separately but reach the same path.
                        var cleanedStr = category.Replace('>', '/');
                        var catEntity = await _categoryService.GetOrCreateByPathAsync(cleanedStr);
                        categoryId = catEntity.Id;
                        resolvedCategories[category] = categoryId;
                    }
                }

                bool hasPrice = HasHeader(row, priceSynonyms);
                bool hasCost = HasHeader(row, costSynonyms);
                TryParseDecimal(GetRowValue(row, priceSynonyms), out decimal retailPrice);
                TryParseDecimal(GetRowValue(row, costSynonyms), out decimal purchasePrice);
                // A missing or blank track-stock cell means true for new products; an existing
                // product changes only when the column is present.
                bool trackStock = ParseBool(GetRowValue(row, trackStockSynonyms), true);
                TryParseDecimal(GetRowValue(row, quantitySynonyms), out decimal quantity);
                TryParseDecimal(GetRowValue(row, minStockSynonyms), out decimal minStock);

                // Built like the index keys, so a row without a category matches only products
                // without one.
                var productKey = (name.Trim().ToLowerInvariant(), categoryId ?? 0);

                if (productsForIndexing.TryGetValue(productKey, out var existing))
                {
                    // The product is reloaded by id before editing instead of changing the indexed
                    // instance; a null result counts the row as skipped.
                    var product = await _productService.GetByIdAsync(existing.Id);
                    if (product == null)
                    {
                        skippedCount++;
                        continue;
                    }

                    // Only the columns present in the row are written, and name, category and
                    // quantity never change on update. The minimum is checked after tracking is
                    // applied, so a row that turns tracking off keeps the old minimum.
                    if (hasPrice) product.RetailPrice = retailPrice;
                    if (hasCost) product.PurchasePrice = purchasePrice;
                    if (HasHeader(row, trackStockSynonyms)) product.TrackStock = trackStock;
                    if (product.TrackStock && HasHeader(row, minStockSynonyms)) product.MinStockLevel = minStock;

                    await _productService.UpdateAsync(product);
                    updated++;
                }
                else
                {
                    // Missing numbers come in as 0. Quantity and minimum are forced to 0 when
                    // stock is not tracked, and every new product is retail-active and not
                    // wholesale-active.
                    var newProduct = new Product
                    {
                        Name = name.Trim(),
                        CategoryId = categoryId,
                        RetailPrice = retailPrice,
                        PurchasePrice = purchasePrice,
                        IsRetailActive = true,
                        IsWholesaleActive = false,
                        TrackStock = trackStock,
                        Quantity = trackStock ? quantity : 0,
                        MinStockLevel = trackStock ? minStock : 0,
                        BaseUnitName = _localizer.Get(LocalizationKeys.BaseUnitType.Unit)
                    };
                    var savedProduct = await _productService.CreateAsync(newProduct);
                    // Indexing the saved product makes a later row with the same name and category
                    // update it. Two "Tea" rows under Drinks give one creation and one update.
                    productsForIndexing[productKey] = savedProduct;
                    created++;
                }
            }
            catch (Exception ex)
            {
                // The row's name fills the message template held by the localization key.
                Log.Error(ex, LocalizationKeys.Log.ImportRowError, name);
                skippedCount++;
            }
        }

        // Reports created plus updated; skipped rows are absent from the audit text.
        await _auditService.LogAsync(AuditActionType.Create, LocalizationKeys.Log.ImportProducts, LocalizationKeys.Audit.DataImported, 
            string.Format(_localizer.Get(LocalizationKeys.Status.ImportSummary, "en"), created + updated, Path.GetFileName(filePath)));

        return new ExcelImportSummary(created, updated, skippedCount);
    }

    public async Task ExportProductsAsync(string filePath, IEnumerable<Product> products, ExcelOptions options)
    {
        // The restaurant layout takes no options and writes its own column set.
        if (IsRestaurant)
        {
            await ExportRestaurantItemsAsync(filePath, products);
        }
        else
        {
            var rows = new List<Dictionary<string, object?>>();
            foreach (var o in products)
            {
                var row = new Dictionary<string, object?>
                {
                    [_localizer.Get(LocalizationKeys.ExcelHeaders.ProductName)] = o.Name,
                    [_localizer.Get(LocalizationKeys.ExcelHeaders.PurchasePrice)] = o.PurchasePrice,
                    [_localizer.Get(LocalizationKeys.ExcelHeaders.RetailPrice)] = o.RetailPrice,
                    [_localizer.Get(LocalizationKeys.ExcelHeaders.WholesalePrice)] = o.WholesalePrice ?? 0,
                    [_localizer.Get(LocalizationKeys.ExcelHeaders.Quantity)] = o.Quantity,
                    [_localizer.Get(LocalizationKeys.ExcelHeaders.MinStockLevel)] = o.MinStockLevel,
                    [_localizer.Get(LocalizationKeys.ExcelHeaders.IsSoldByWeight)] = o.IsSoldByWeight ? _localizer.Get(LocalizationKeys.Status.YesOrActive) : _localizer.Get(LocalizationKeys.Status.No),
                    [_localizer.Get(LocalizationKeys.ExcelHeaders.IsBreakableBulk)] = o.IsBreakableBulk ? _localizer.Get(LocalizationKeys.Status.YesOrActive) : _localizer.Get(LocalizationKeys.Status.No),
                    [_localizer.Get(LocalizationKeys.ExcelHeaders.PricePerGram)] = o.PricePerGram ?? 0,
                    [_localizer.Get(LocalizationKeys.ExcelHeaders.WholesalePricePerGram)] = o.WholesalePricePerGram ?? 0
                };

                if (o.WeightInGrams.HasValue)
                {
                    // When the default unit is the localized kilograms word, the weight is written
                    // in kilograms under the same header: 1500 g becomes 1.5. The importer
                    // multiplies by 1000 under the same test.
                    if (options.DefaultWeightUnit == _localizer.Get(LocalizationKeys.BaseUnitType.Kilograms))
                    {
                        row[_localizer.Get(LocalizationKeys.ExcelHeaders.WeightInGrams)] = o.WeightInGrams.Value / 1000m;
                    }
                    else
                    {
                        row[_localizer.Get(LocalizationKeys.ExcelHeaders.WeightInGrams)] = o.WeightInGrams.Value;
                    }
                }
                else
                {
                    // A missing weight is written as 0; the importer stores 0 or less as null.
                    row[_localizer.Get(LocalizationKeys.ExcelHeaders.WeightInGrams)] = 0;
                }

                if (options.SupportMultipleBarcodes)
                {
                    // Barcodes are joined in collection order. On re-import with multiple barcodes
                    // enabled, the first one becomes the default.
                    var barcodesStr = string.Join(",", o.Barcodes.Select(b => b.Barcode));
                    row[_localizer.Get(LocalizationKeys.ExcelHeaders.Barcode)] = barcodesStr;
                }
                else
                {
                    // Writes only the barcode flagged as default, or an empty cell when none is
                    // flagged.
                    row[_localizer.Get(LocalizationKeys.ExcelHeaders.Barcode)] = o.Barcodes.FirstOrDefault(b => b.IsDefault)?.Barcode ?? string.Empty;
                }

                if (options.IncludePackaging)
                {
                    // Without this column, the importer falls back to the localized unit word.
                    row[_localizer.Get(LocalizationKeys.ExcelHeaders.Packaging)] = o.BaseUnitName ?? _localizer.Get(LocalizationKeys.BaseUnitType.Unit);
                }

                rows.Add(row);
            }

            // The file is written off the caller's thread before the audit entry records the row
            // count.
            await Task.Run(() => MiniExcel.SaveAs(filePath, rows, printHeader: true));
            await _auditService.LogAsync(AuditActionType.Export, LocalizationKeys.Log.ExportProducts, LocalizationKeys.Audit.DataExported, 
                string.Format(_localizer.Get(LocalizationKeys.Status.ExportProducts, "en"), rows.Count, Path.GetFileName(filePath)));
        }
    }

    private async Task ExportRestaurantItemsAsync(string filePath, IEnumerable<Product> products)
    {
        // Loads every category once into an id lookup, so building paths needs no further service
        // calls.
        var categories = (await _categoryService.GetAllAsync()).ToDictionary(c => c.Id);
        var yesStr = _localizer.Get(LocalizationKeys.Status.Yes);
        var noStr = _localizer.Get(LocalizationKeys.Status.No);
        
        // Walks the parent links upward, inserting each name at the front so the root comes first.
        // Category "Hot" under "Drinks" gives "Drinks / Hot", and a null or unknown id gives an
        // empty string. The walk stops after 12 levels, so the loop always ends and deeper paths
        // lose their top names.
        string GetFullCategoryPath(int? catId)
        {
            var pathList = new List<string>();
            Category? cat = catId.HasValue && categories.TryGetValue(catId.Value, out var c) ? c : null;
            int safeLoop = 0;
            while (cat != null && safeLoop < 12)
            {
                pathList.Insert(0, cat.Name);
                cat = cat.ParentCategoryId.HasValue && categories.TryGetValue(cat.ParentCategoryId.Value, out var p) ? p : null;
                safeLoop++;
            }
            return string.Join(_categorySeparator, pathList);
        }

        var rows = new List<Dictionary<string, object?>>();
        // Uses the same filter as the import index. Rows are sorted by full path and then by name,
        // so items of one category sit together; the path is rebuilt for sorting and again for
        // each row.
        foreach (var product in products.Where(p => !p.IsDeleted && p.BaseUnitName != BaseUnitType.OrderDetail).OrderBy(p => GetFullCategoryPath(p.CategoryId)).ThenBy(p => p.Name))
        {
            rows.Add(new Dictionary<string, object?>
            {
                [_localizer.Get(LocalizationKeys.ExcelHeaders.ProductName)] = product.Name,
                [_localizer.Get(LocalizationKeys.ExcelHeaders.Category)] = GetFullCategoryPath(product.CategoryId),
                [_localizer.Get(LocalizationKeys.ExcelHeaders.RetailPrice)] = product.RetailPrice,
                [_localizer.Get(LocalizationKeys.ExcelHeaders.PurchasePrice)] = product.PurchasePrice,
                [_localizer.Get(LocalizationKeys.ExcelHeaders.TrackStock)] = product.TrackStock ? yesStr : noStr,
                [_localizer.Get(LocalizationKeys.ExcelHeaders.Quantity)] = product.TrackStock ? product.Quantity : string.Empty,
                [_localizer.Get(LocalizationKeys.ExcelHeaders.MinStockLevel)] = product.TrackStock ? product.MinStockLevel : string.Empty
            });
        }

        await Task.Run(() => MiniExcel.SaveAs(filePath, rows, printHeader: true));
        await _auditService.LogAsync(AuditActionType.Export, LocalizationKeys.Log.ExportProducts, LocalizationKeys.Audit.DataExported, 
            string.Format(_localizer.Get(LocalizationKeys.Status.ExportProducts, "en"), rows.Count, Path.GetFileName(filePath)));
    }

    /// <summary>
    /// In the restaurant layout this delegates to ImportItemsAsync and returns created plus
    /// updated. Otherwise it only creates products, never matching existing ones. Headers are found
    /// by exact text in the current language, with no synonyms or trimming.
    /// </summary>
    public async Task<int> ImportProductsAsync(string filePath, ExcelOptions options)
    {
        if (IsRestaurant)
        {
            var summary = await ImportItemsAsync(filePath, options);
            return summary.Created + summary.Updated;
        }

        Log.Information("Starting ImportProductsAsync with file: {FilePath}", filePath);
        var nameSynonym = _localizer.Get(LocalizationKeys.ExcelHeaders.ProductName);
        Log.Information("Looking for product name header (translated): {NameHeader}", nameSynonym);

        var rows = await Task.Run(() => MiniExcel.Query(filePath, useHeaderRow: true).ToList());
        Log.Information("Read {Count} rows from Excel file", rows.Count);

        int created = 0;

        foreach (var rowObj in rows)
        {
            if (rowObj is not IDictionary<string, object?> row)
            {
                Log.Warning("Skipping row that is not a dictionary: {Row}", rowObj);
                continue;
            }

            // The name is used as read, without trimming.
            var name = row.ContainsKey(nameSynonym) ? row[nameSynonym]?.ToString() : null;
            var barcode = row.ContainsKey(_localizer.Get(LocalizationKeys.ExcelHeaders.Barcode)) ? row[_localizer.Get(LocalizationKeys.ExcelHeaders.Barcode)]?.ToString() : null;
            var purchasePriceStr = row.ContainsKey(_localizer.Get(LocalizationKeys.ExcelHeaders.PurchasePrice)) ? Convert.ToString(row[_localizer.Get(LocalizationKeys.ExcelHeaders.PurchasePrice)], CultureInfo.InvariantCulture) : null;
            var retailPriceStr = row.ContainsKey(_localizer.Get(LocalizationKeys.ExcelHeaders.RetailPrice)) ? Convert.ToString(row[_localizer.Get(LocalizationKeys.ExcelHeaders.RetailPrice)], CultureInfo.InvariantCulture) : null;
            var wholesalePriceStr = row.ContainsKey(_localizer.Get(LocalizationKeys.ExcelHeaders.WholesalePrice)) ? Convert.ToString(row[_localizer.Get(LocalizationKeys.ExcelHeaders.WholesalePrice)], CultureInfo.InvariantCulture) : null;
            var quantityStr = row.ContainsKey(_localizer.Get(LocalizationKeys.ExcelHeaders.Quantity)) ? Convert.ToString(row[_localizer.Get(LocalizationKeys.ExcelHeaders.Quantity)], CultureInfo.InvariantCulture) : null;
            var minStockStr = row.ContainsKey(_localizer.Get(LocalizationKeys.ExcelHeaders.MinStockLevel)) ? Convert.ToString(row[_localizer.Get(LocalizationKeys.ExcelHeaders.MinStockLevel)], CultureInfo.InvariantCulture) : null;
            var unit = row.ContainsKey(_localizer.Get(LocalizationKeys.ExcelHeaders.Packaging)) ? row[_localizer.Get(LocalizationKeys.ExcelHeaders.Packaging)]?.ToString() : null;
            var isSoldByWeightStr = row.ContainsKey(_localizer.Get(LocalizationKeys.ExcelHeaders.IsSoldByWeight)) ? row[_localizer.Get(LocalizationKeys.ExcelHeaders.IsSoldByWeight)]?.ToString() : null;
            var isBreakableBulkStr = row.ContainsKey(_localizer.Get(LocalizationKeys.ExcelHeaders.IsBreakableBulk)) ? row[_localizer.Get(LocalizationKeys.ExcelHeaders.IsBreakableBulk)]?.ToString() : null;
            var weightInGramsStr = row.ContainsKey(_localizer.Get(LocalizationKeys.ExcelHeaders.WeightInGrams)) ? Convert.ToString(row[_localizer.Get(LocalizationKeys.ExcelHeaders.WeightInGrams)], CultureInfo.InvariantCulture) : null;
            var pricePerGramStr = row.ContainsKey(_localizer.Get(LocalizationKeys.ExcelHeaders.PricePerGram)) ? Convert.ToString(row[_localizer.Get(LocalizationKeys.ExcelHeaders.PricePerGram)], CultureInfo.InvariantCulture) : null;
            var wholesalePricePerGramStr = row.ContainsKey(_localizer.Get(LocalizationKeys.ExcelHeaders.WholesalePricePerGram)) ? Convert.ToString(row[_localizer.Get(LocalizationKeys.ExcelHeaders.WholesalePricePerGram)], CultureInfo.InvariantCulture) : null;

            // Rows without a name are logged with their actual headers but not counted; the result
            // counts only created products.
            if (string.IsNullOrWhiteSpace(name))
            {
                var actualKeys = string.Join(", ", row.Keys);
                Log.Warning("Skipping row because product name is missing. Expected header: {Expected}, Actual headers: {Actual}", nameSynonym, actualKeys);
                continue;
            }

            // Parsed by TryParseDecimal, as in ImportItemsAsync. A missing or unparsable cell
            // leaves 0.
            TryParseDecimal(purchasePriceStr, out decimal purchasePrice);
            TryParseDecimal(retailPriceStr, out decimal retailPrice);
            TryParseDecimal(wholesalePriceStr, out decimal wholesalePrice);
            TryParseDecimal(quantityStr, out decimal quantity);
            TryParseDecimal(minStockStr, out decimal minStock);

            // An exact, case-sensitive comparison, so an absent cell or any other word gives
            // false.
            var isSoldByWeight = isSoldByWeightStr == _localizer.Get(LocalizationKeys.Status.YesOrActive);
            var isBreakableBulk = isBreakableBulkStr == _localizer.Get(LocalizationKeys.Status.YesOrActive);
            TryParseDecimal(weightInGramsStr, out var weightInGrams);
            TryParseDecimal(pricePerGramStr, out var pricePerGram);
            TryParseDecimal(wholesalePricePerGramStr, out var wholesalePricePerGram);

            // Mirrors the export: in kilogram mode a cell of 1.5 is stored as 1500 grams.
            if (options.DefaultWeightUnit == _localizer.Get(LocalizationKeys.BaseUnitType.Kilograms))
            {
                weightInGrams *= 1000m;
            }

            var product = new Product
            {
                Name = name,
                PurchasePrice = purchasePrice,
                RetailPrice = retailPrice,
                WholesalePrice = wholesalePrice > 0 ? wholesalePrice : null,
                Quantity = quantity,
                MinStockLevel = minStock,
                BaseUnitName = unit ?? _localizer.Get(LocalizationKeys.BaseUnitType.Unit),
                IsSoldByWeight = isSoldByWeight,
                IsBreakableBulk = isBreakableBulk,
                WeightInGrams = weightInGrams > 0 ? weightInGrams : null,
                PricePerGram = pricePerGram > 0 ? pricePerGram : null,
                WholesalePricePerGram = wholesalePricePerGram > 0 ? wholesalePricePerGram : null
            };

            if (!string.IsNullOrWhiteSpace(barcode))
            {
                // "111, 222" gives a default 111 and a non-default 222 only when multiple barcodes
                // are enabled. Otherwise the whole text, commas included, becomes one default
                // barcode.
                if (options.SupportMultipleBarcodes && barcode.Contains(","))
                {
                    var barcodes = barcode.Split(',', StringSplitOptions.RemoveEmptyEntries);
                    var isFirst = true;
                    foreach (var b in barcodes)
                    {
                        product.Barcodes.Add(new Core.Entities.ProductBarcode { Barcode = b.Trim(), IsDefault = isFirst });
                        isFirst = false;
                    }
                }
                else
                {
                    product.Barcodes.Add(new Core.Entities.ProductBarcode { Barcode = barcode.Trim(), IsDefault = true });
                }
            }

            // A failed creation is logged and the loop goes on; that row is not counted.
            try
            {
                await _productService.CreateAsync(product);
                created++;
            }
            catch (Exception ex)
            {
                Log.Error(ex, LocalizationKeys.Log.ImportRowError, product.Name);
            }
        }

        // The audit text reports only the products created.
        await _auditService.LogAsync(AuditActionType.Create, LocalizationKeys.Log.ImportProducts, LocalizationKeys.Audit.DataImported, 
            string.Format(_localizer.Get(LocalizationKeys.Status.ImportSummary, "en"), created, Path.GetFileName(filePath)));

        return created;
    }
}
