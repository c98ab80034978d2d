/*
 * Declares the product catalogue contract: lookups by id, barcode and scale code, filtered and
 * paged listing, create, update, delete and restore, promotion management, stock adjustment and
 * unit conversion. Every member is asynchronous and returns Core entities or Application DTOs, so
 * callers depend only on this abstraction.
 */
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Application.DTOs;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace JalneVik.Application.Interfaces
{
    /// <summary>
    /// Product CRUD, search, barcode lookup, promotions, stock adjustments
    /// and bulk (container) breaking.
    /// </summary>
    public interface IProductService
    {
        Task<List<Product>> GetAllAsync();
        Task<Product?> GetByIdAsync(int id);
        /// <summary>
        /// Barcode, archived-barcode and scale-code lookups return a nullable Product, so callers
        /// must handle a miss.
        /// </summary>
        Task<Product?> GetByBarcodeAsync(string barcode);
        Task<Product?> GetArchivedByBarcodeAsync(string barcode);
        Task<Product?> GetByScaleCodeAsync(string scaleCode);
        Task<bool> ScaleCodeExistsAsync(string scaleCode, int? excludeProductId = null);
        /// <summary>
        /// All filter flags default to false and take defaults to null, so a bare call passes just
        /// the term with every filter at its default.
        /// </summary>
        Task<List<Product>> SearchAsync(
            string term,
            bool onlyDiscounted = false,
            bool includeInactive = false,
            bool includeDeleted = false,
            int? take = null);
        Task<ProductListPage> QueryProductsAsync(ProductListQuery query);
        /// <summary>
        /// Returns the page's items together with the total count so callers can work out the page
        /// count; search may be null.
        /// </summary>
        Task<(List<Product> Items, int TotalCount)> GetPagedProductsAsync(string? search, int page, int pageSize);
        Task<Product> CreateAsync(Product product);
        Task<Product> UpdateAsync(Product product);
        /// <summary>
        /// Returns a ProductDeletionMode for the id and can be queried separately from DeleteAsync,
        /// which reports only a bool.
        /// </summary>
        Task<ProductDeletionMode> GetDeletionModeAsync(int id);
        Task<bool> DeleteAsync(int id);
        Task<Product> RestoreAsync(int id);
        Task<bool> BarcodeExistsAsync(string barcode, int? excludeProductId = null);
        Task<string> GenerateBarcodeAsync();

        // Promotions
        Task<Promotion> AddPromotionAsync(Promotion promotion);
        Task<List<Product>> GetProductsWithActivePromotionsAsync();
        Task<List<Promotion>> GetActivePromotionsForProductAsync(int productId);
        Task<List<Product>> GetLowStockAsync();
        Task DeactivatePromotionsAsync(int productId, PromotionTarget target, int? variantId = null);
        Task SetPromotionHiddenFromDisplayAsync(int promotionId, bool hidden);
        Task SetSoldOutTodayAsync(int productId, bool soldOut);

        // Bulk breaking
        Task BreakBulkAsync(int productId, int userId);

        /// <summary>
        /// amount is a decimal, so fractional quantities fit; reference is optional and defaults to
        /// null.
        /// </summary>
        Task AdjustStockAsync(int productId, decimal amount, string reason, int userId, string? reference = null);
        Task ConvertProductWeightsAsync(string oldUnit, string newUnit);
    }
}
