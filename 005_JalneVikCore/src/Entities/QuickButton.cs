/*
 * Configurable sale-screen button with per-language names, colour, prices and display order,
 * pointing at a product or a category. Its type is inferred only from CategoryId.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace JalneVik.Core.Entities;

public class QuickButton
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? NameAr { get; set; }
    public string? NameFr { get; set; }
    public string Label { get; set; } = string.Empty;
    public string? ImagePath { get; set; }
    public string Color { get; set; } = "#2563eb";
    public decimal RetailPrice { get; set; }
    public decimal WholesalePrice { get; set; }
    public int DisplayOrder { get; set; }
    public int? ProductId { get; set; }
    public int? CategoryId { get; set; }
    /// <summary>
    /// A button with both ProductId and CategoryId set still counts as a category button.
    /// </summary>
    [NotMapped]
    public bool IsCategoryButton => CategoryId.HasValue;
    public int? ShortcutSlot { get; set; }
    public bool IsActive { get; set; } = true;

    // Navigation
    public Product? Product { get; set; }
    public Category? Category { get; set; }
}
