/*
 * Contract for reading stock levels and adjusting a product's stock.
 */
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;

namespace JalneVik.Application.Interfaces;

public interface IInventoryService
{
    Task<IEnumerable<Product>> GetInventorySummaryAsync();
    Task<Product?> GetProductInventoryAsync(int productId);
    /// <summary>
    /// threshold defaults to 5.
    /// </summary>
    Task<IEnumerable<Product>> GetLowStockProductsAsync(int threshold = 5);
    /// <summary>
    /// Quantity is a double; the unit, opened item and variant ids are optional.
    /// </summary>
    Task AdjustStockAsync(int productId, double quantity, MovementType type, string? reason, int? productUnitId = null,
        int? openedItemId = null, int? productVariantId = null);
}
