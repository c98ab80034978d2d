/*
 * Declares the asynchronous contract for products: lookups by id or barcode (including archived
 * ones), filtered and paged search, create, update, delete and restore, barcode checks and
 * generation, promotions, low-stock listing and stock changes such as adjustments, bulk breaking
 * and weight-unit conversion.
 */
using JalneVik.Core.Entities;

namespace JalneVik.Application.Interfaces;

public interface IProductService
{
    Task<List<Product>> GetAllAsync();
    Task<Product?> GetByIdAsync(int id);
    Task<Product?> GetByBarcodeAsync(string barcode);
    Task<Product?> GetArchivedByBarcodeAsync(string barcode);
    /// <summary>
    /// All three filters are optional and false when omitted, so a bare call passes only the search
    /// term.
    /// </summary>
    Task<List<Product>> SearchAsync(string term, bool onlyDiscounted = false, bool includeInactive = false, bool includeDeleted = false);
    Task<(List<Product> Products, int TotalCount)> GetPagedProductsAsync(string search, int page, int pageSize);
    Task<Product> CreateAsync(Product product);
    Task<Product> UpdateAsync(Product product);
    Task<JalneVik.Core.Enums.ProductDeletionMode> GetDeletionModeAsync(int id);
    Task<bool> DeleteAsync(int id);
    Task<Product> RestoreAsync(int id);
    /// <summary>
    /// excludeProductId is optional and null when omitted.
    /// </summary>
    Task<bool> BarcodeExistsAsync(string barcode, int? excludeProductId = null);
    Task<string> GenerateBarcodeAsync();
    Task<Promotion> AddPromotionAsync(Promotion promotion);
    Task<List<Product>> GetProductsWithActivePromotionsAsync();
    Task<List<Promotion>> GetActivePromotionsForProductAsync(int productId);
    Task<List<Product>> GetLowStockAsync();
    Task DeactivatePromotionsAsync(int productId, JalneVik.Core.Enums.PromotionTarget target);
    Task BreakBulkAsync(int productId, int userId);
    Task AdjustStockAsync(int productId, decimal amount, string reason, int userId, string? reference = null);
    Task ConvertProductWeightsAsync(string oldUnit, string newUnit);
}
