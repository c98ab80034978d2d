/*
 * Request and result shapes for a product list, covering search, status, stock, category, brand,
 * size and colour filters, a list of sort keys, paging and an opt-in totals flag. ProductListPage
 * returns the page of Product entities, the total count and an optional ProductListTotals.
 */
using System.Collections.Generic;

namespace JalneVik.Application.DTOs
{
    public class ProductSort
    {
        /// <summary>
        /// A new ProductSort orders by the expirationDate key, ascending, until either value is
        /// changed.
        /// </summary>
        public string Key { get; set; } = "expirationDate";
        public bool Descending { get; set; } = false;
    }

    public class ProductListQuery
    {
        public string? Search { get; set; }
        /// <summary>
        /// Unlike the other nullable filters, Status starts with a value, "Active", rather than
        /// null.
        /// </summary>
        public string? Status { get; set; } = "Active";
        
        public bool TrackedStockOnly { get; set; } = false;
        public bool LowStockOnly { get; set; } = false;
        public bool OutOfStockOnly { get; set; } = false;
        
        public int? CategoryId { get; set; } = null;
        public bool UncategorizedOnly { get; set; } = false;
        
        public int? BrandId { get; set; } = null;
        public bool NoBrandOnly { get; set; } = false;
        
        public List<int> SizeIds { get; set; } = new();
        public int? ColorId { get; set; } = null;
        
        public bool WholesaleCalculation { get; set; } = false;
        
        /// <summary>
        /// Sorts starts empty; each entry carries its own key and direction.
        /// </summary>
        public List<ProductSort> Sorts { get; set; } = new();

        public int Page { get; set; } = 1;
        public int PageSize { get; set; } = 25;

        public bool IncludeTotals { get; set; } = false;
    }

    public class ProductListTotals
    {
        public decimal TotalInvestment { get; set; }
        public decimal TotalSalesValue { get; set; }
        public decimal NetProfit { get; set; }
        public int LowStockCount { get; set; }
        public decimal WeightRemnantsKg { get; set; }
    }

    public class ProductListPage
    {
        public List<JalneVik.Core.Entities.Product> Items { get; set; } = new();
        public int TotalCount { get; set; }
        /// <summary>
        /// Totals is nullable, and IncludeTotals on the query defaults to false.
        /// </summary>
        public ProductListTotals? Totals { get; set; }
    }
}
