using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace JalneVik.Core.Entities;

/// <summary>
/// A node of the category tree; ParentCategoryId null marks a top-level category.
/// </summary>
public class Category
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public int? ParentCategoryId { get; set; }
    public string? ImagePath { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public DateTime? UpdatedAt { get; set; }
    public bool IsDeleted { get; set; }

    /// <summary>Full path ("Drinks > Hot"), filled by the category service for lists.</summary>
    [NotMapped]
    public string PathDisplay { get; set; } = string.Empty;
    [NotMapped]
    public int Depth { get; set; }
    [NotMapped]
    public bool HasChildren { get; set; }
    [NotMapped]
    public bool HasLinkedProducts { get; set; }
}
