/*
 * Converts products to and from spreadsheet rows whose column headers are localized strings, so
 * export and import must run under the same localization for the headers to match. Export builds
 * one dictionary per product, with optional columns set by ExcelOptions, writes the list with
 * MiniExcel and then records an audit entry. Import reads the header row, turns each row's cells
 * back into a Product, passes each one to the product service, counts the successes and audits
 * that count. Weight scaling, the barcode format and zero-as-absent values are mirrored between
 * the two paths so that an exported file can be imported again.
 */
using JalneVik.Application.Common;
using JalneVik.Core.Entities;
using JalneVik.Core.Interfaces;
using JalneVik.Core.Enums;
using MiniExcelLibs;
using Serilog;
using JalneVik.Application.Interfaces;

namespace JalneVik.Application.Services;

/// <summary>
/// Holds no state of its own beyond the three injected services, which both methods share.
/// </summary>
public class ExcelService : IExcelService
{
    private readonly JalneVik.Core.Interfaces.IStringLocalizer _localizer;
    private readonly IProductService _productService;
    private readonly IAuditService _auditService;

    public ExcelService(IProductService productService, IAuditService auditService, JalneVik.Core.Interfaces.IStringLocalizer localizer)
    {
        _localizer = localizer;
        _productService = productService;
        _auditService = auditService;
    }

    /// <summary>
    /// Every localized header is resolved again for each product. Boolean flags are written as one
    /// of two localized words, and missing nullable prices are written as 0, which import reads
    /// back as null.
    /// </summary>
    public async Task ExportProductsAsync(string filePath, IEnumerable<Product> products, ExcelOptions options)
    {
        var data = new List<Dictionary<string, object>>();
        foreach (var p in products)
        {
            var rowData = new Dictionary<string, object>
            {
                [_localizer.Get("Excel_Legacy_016")] = p.Name,
                [_localizer.Get("Excel_Legacy_054")] = p.PurchasePrice,
                [_localizer.Get("Excel_Legacy_055")] = p.RetailPrice,
                [_localizer.Get("Excel_Legacy_056")] = p.WholesalePrice ?? 0,
                [_localizer.Get("Excel_Legacy_023")] = p.Quantity,
                [_localizer.Get("Excel_Legacy_057")] = p.MinStockLevel,
                [_localizer.Get("Excel_Legacy_058")] = p.IsSoldByWeight ? _localizer.Get("Excel_Legacy_012") : _localizer.Get("Excel_Legacy_018"),
                [_localizer.Get("Excel_Legacy_059")] = p.IsBreakableBulk ? _localizer.Get("Excel_Legacy_012") : _localizer.Get("Excel_Legacy_018"),
                [_localizer.Get("Excel_Legacy_060")] = p.PricePerGram ?? 0,
                [_localizer.Get("Excel_Legacy_061")] = p.WholesalePricePerGram ?? 0
            };

            // When the unit option matches that localized value, grams are divided by 1000, so
            // 2500 becomes 2.5. Import multiplies by 1000 under the same option, which restores
            // the original value.
            if (p.WeightInGrams.HasValue)
            {
                if (options.DefaultWeightUnit == _localizer.Get("Excel_Legacy_038"))
                {
                    rowData[_localizer.Get("Excel_Legacy_031")] = p.WeightInGrams.Value / 1000m;
                }
                else
                {
                    rowData[_localizer.Get("Excel_Legacy_031")] = p.WeightInGrams.Value;
                }
            }
            else
            {
                rowData[_localizer.Get("Excel_Legacy_031")] = 0;
            }

            if (options.SupportMultipleBarcodes)
            {
                // Writes every barcode joined by commas, which is the format import splits on. A
                // product with no barcodes gets an empty cell.
                var allBarcodes = string.Join(",", p.Barcodes.Select(b => b.Barcode));
                rowData[_localizer.Get("Excel_Legacy_032")] = allBarcodes;
            }
            else
            {
                // Only the first barcode marked as default is written. If none is marked, the cell
                // is an empty string.
                rowData[_localizer.Get("Excel_Legacy_032")] = p.Barcodes.FirstOrDefault(b => b.IsDefault)?.Barcode ?? "";
            }

            // Adds the packaging column only when the option is set. A missing unit name falls
            // back to a localized default.
            if (options.IncludePackaging)
            {
                rowData[_localizer.Get("Excel_Legacy_062")] = p.BaseUnitName ?? _localizer.Get("Excel_Legacy_002");
            }

            data.Add(rowData);
        }

        // Saves on a pool thread so the synchronous MiniExcel write does not block the caller. The
        // audit entry is written only after the save returns.
        await Task.Run(() => MiniExcel.SaveAs(filePath, data));

        // The audit text comes from the "en" localization, so its wording does not depend on the
        // current UI language.
        await _auditService.LogAsync(AuditActionType.ExcelExport, "ExcelExport", "Export", string.Format(_localizer.Get("Excel_Legacy_185","en"), data.Count, Path.GetFileName(filePath)));
    }

    /// <summary>
    /// Returns only the number of products that CreateAsync accepted. Skipped rows and rows whose
    /// save failed are logged but not counted.
    /// </summary>
    public async Task<int> ImportProductsAsync(string filePath, ExcelOptions options)
    {
        Log.Information("Starting Excel import for file: {FilePath}", filePath);
        string expectedNameHeader = _localizer.Get("Excel_Legacy_016");
        Log.Information("Expected product name header: '{ExpectedHeader}'", expectedNameHeader);

        // With the header row turned on, each row is keyed by its header text. The whole sheet is
        // loaded into memory before any product is created.
        var rows = await Task.Run(() => MiniExcel.Query(filePath, true).ToList());
        Log.Information("Excel file parsed. Total rows found: {RowCount}", rows.Count);
        
        int importedCount = 0;

        foreach (var row in rows)
        {
            // A row that is not a string-keyed dictionary cannot be read by header, so it is
            // skipped.
            var rowData = row as IDictionary<string, object>;
            if (rowData == null)
            {
                Log.Warning("Skipping Excel row because it is not a valid dictionary structure: {Row}", row);
                continue;
            }

            // A missing column and an empty cell both give null, so optional columns may be absent
            // from the file.
            string? name = rowData.ContainsKey(expectedNameHeader) ? rowData[expectedNameHeader]?.ToString() : null;
            string? barcode = rowData.ContainsKey(_localizer.Get("Excel_Legacy_032")) ? rowData[_localizer.Get("Excel_Legacy_032")]?.ToString() : null;
            string? purchaseStr = rowData.ContainsKey(_localizer.Get("Excel_Legacy_054")) ? rowData[_localizer.Get("Excel_Legacy_054")]?.ToString() : null;
            string? retailStr = rowData.ContainsKey(_localizer.Get("Excel_Legacy_055")) ? rowData[_localizer.Get("Excel_Legacy_055")]?.ToString() : null;
            string? wholesaleStr = rowData.ContainsKey(_localizer.Get("Excel_Legacy_056")) ? rowData[_localizer.Get("Excel_Legacy_056")]?.ToString() : null;
            string? qtyStr = rowData.ContainsKey(_localizer.Get("Excel_Legacy_023")) ? rowData[_localizer.Get("Excel_Legacy_023")]?.ToString() : null;
            string? minStockStr = rowData.ContainsKey(_localizer.Get("Excel_Legacy_057")) ? rowData[_localizer.Get("Excel_Legacy_057")]?.ToString() : null;
            string? packagingStr = rowData.ContainsKey(_localizer.Get("Excel_Legacy_062")) ? rowData[_localizer.Get("Excel_Legacy_062")]?.ToString() : null;
            string? soldByWeightStr = rowData.ContainsKey(_localizer.Get("Excel_Legacy_058")) ? rowData[_localizer.Get("Excel_Legacy_058")]?.ToString() : null;
            string? breakableStr = rowData.ContainsKey(_localizer.Get("Excel_Legacy_059")) ? rowData[_localizer.Get("Excel_Legacy_059")]?.ToString() : null;
            string? weightInGramsStr = rowData.ContainsKey(_localizer.Get("Excel_Legacy_031")) ? rowData[_localizer.Get("Excel_Legacy_031")]?.ToString() : null;
            string? pricePerGramStr = rowData.ContainsKey(_localizer.Get("Excel_Legacy_060")) ? rowData[_localizer.Get("Excel_Legacy_060")]?.ToString() : null;
            string? wholesalePricePerGramStr = rowData.ContainsKey(_localizer.Get("Excel_Legacy_061")) ? rowData[_localizer.Get("Excel_Legacy_061")]?.ToString() : null;

            // Name is the only required value. Logging the row's headers helps diagnose a file
            // exported under a different localization.
            if (string.IsNullOrWhiteSpace(name))
            {
                var headers = string.Join(", ", rowData.Keys);
                Log.Warning("Skipping Excel row because the product name '{NameHeader}' column is empty or missing. Available columns in this row: [{Keys}].", expectedNameHeader, headers);
                continue;
            }

            // A failed parse is ignored and leaves 0, so a text cell or an empty cell becomes
            // zero. Parsing uses the current culture's number format.
            decimal.TryParse(purchaseStr, out var purchase);
            decimal.TryParse(retailStr, out var retail);
            decimal.TryParse(wholesaleStr, out var wholesale);
            decimal.TryParse(qtyStr, out var qty);
            decimal.TryParse(minStockStr, out var minStock);
            
            // Exact, case-sensitive match against the localized "true" word. Any other text, or a
            // missing column, gives false.
            bool isSoldByWeight = soldByWeightStr == _localizer.Get("Excel_Legacy_012");
            bool isBreakable = breakableStr == _localizer.Get("Excel_Legacy_012");

            decimal.TryParse(weightInGramsStr, out var weightInGrams);
            decimal.TryParse(pricePerGramStr, out var pricePerGram);
            decimal.TryParse(wholesalePricePerGramStr, out var wholesalePricePerGram);

            // Multiplies by 1000 only under the matching unit option. A weight of 0 or less is
            // treated as absent further down.
            if (options.DefaultWeightUnit == _localizer.Get("Excel_Legacy_038"))
            {
                weightInGrams *= 1000m;
            }
            
            // Optional values that parsed to 0 or less are stored as null, the reverse of export
            // writing null as 0.
            var product = new Product
            {
                Name = name,
                PurchasePrice = purchase,
                RetailPrice = retail,
                WholesalePrice = wholesale > 0 ? wholesale : null,
                Quantity = qty,
                MinStockLevel = minStock,
                BaseUnitName = packagingStr ?? _localizer.Get("Excel_Legacy_002"),
                IsSoldByWeight = isSoldByWeight,
                IsBreakableBulk = isBreakable,
                WeightInGrams = weightInGrams > 0 ? weightInGrams : null,
                PricePerGram = pricePerGram > 0 ? pricePerGram : null,
                WholesalePricePerGram = wholesalePricePerGram > 0 ? wholesalePricePerGram : null
            };

            if (!string.IsNullOrWhiteSpace(barcode))
            {
                // A single barcode, or any barcode when the multiple-barcode option is off, is
                // stored whole. That includes any commas it contains.
                if (options.SupportMultipleBarcodes && barcode.Contains(","))
                {
                    var splitBarcodes = barcode.Split(',', StringSplitOptions.RemoveEmptyEntries);
                    bool firstAdded = false;
                    foreach (var b in splitBarcodes)
                    {
                        // Only the first split entry becomes the default. For "111, 222" the
                        // result is 111 as the default and 222 as not default.
                        product.Barcodes.Add(new ProductBarcode { Barcode = b.Trim(), IsDefault = !firstAdded });
                        firstAdded = true;
                    }
                }
                else
                {
                    product.Barcodes.Add(new ProductBarcode { Barcode = barcode.Trim(), IsDefault = true });
                }
            }

            // A failure is logged per product, so one bad row does not stop the rest of the
            // import.
            try
            {
                await _productService.CreateAsync(product);
                importedCount++;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to import product: {ProductName}", product.Name);
            }
        }

        // The audit is written even when no product was imported, with a count of 0.
        await _auditService.LogAsync(AuditActionType.ExcelImport, "ExcelImport", "Import", string.Format(_localizer.Get("Excel_Legacy_186","en"), importedCount, Path.GetFileName(filePath)));
        return importedCount;
    }
}
