/*
 * Contract for importing items and products from an Excel file and exporting products to one, each
 * call under one ExcelOptions.
 */
using JalneVik.Application.Common;
using JalneVik.Core.Entities;

namespace JalneVik.Application.Interfaces;

public interface IExcelService
{
    Task<ExcelImportSummary> ImportItemsAsync(string filePath, ExcelOptions options);
    Task ExportProductsAsync(string filePath, IEnumerable<Product> products, ExcelOptions options);
    Task<int> ImportProductsAsync(string filePath, ExcelOptions options);
}
