using System.Collections.Generic;

namespace JalneVik.Application.DTOs
{
    /// <summary>
    /// One product's sales over a date range, as used in the sales report.
    /// </summary>
    public class SoldProductDto
    {
        public int ProductId { get; set; }
        public string Name { get; set; } = string.Empty;
        public string CategoryName { get; set; } = string.Empty;
        public string BaseUnitName { get; set; } = string.Empty;

        // The base-unit quantity sold across the whole date range.
        public decimal Quantity { get; set; }

        // Quantity broken down per unit actually sold, each carrying its own conversion
        // factor to the base unit.
        public List<SoldUnitDto> Units { get; set; } = new();

        /// <summary>
        /// Profit is derived from these two fields and is not stored, so both must cover the same
        /// date range.
        /// </summary>
        public decimal Revenue { get; set; }

        public decimal Cost { get; set; }

        /// <summary>
        /// <see cref="Revenue"/> minus <see cref="Cost"/>, per product.
        /// </summary>
        public decimal Profit => Revenue - Cost;
    }

    /// <summary>
    /// What was sold in one specific unit of measure: the unit, how many base units one of
    /// it counts for, and how many were sold.
    /// </summary>
    public class SoldUnitDto
    {
        public string UnitName { get; set; } = string.Empty;
        /// <summary>
        /// Defaults to 1, so a unit with no conversion set counts as the base unit. For example, a
        /// box of 12 sold 3 times adds 36 to the base quantity.
        /// </summary>
        public decimal ConversionFactor { get; set; } = 1m;
        public decimal Quantity { get; set; }
    }
}
