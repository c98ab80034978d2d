using System;
using System.Collections.Generic;

namespace JalneVik.Core.Entities;

/// <summary>
/// A named set of sizes (letters, shoe sizes...) that clothing variants pick from.
/// </summary>
public class SizeGroup
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public int SortOrder { get; set; }
    public bool IsActive { get; set; } = true;
    public bool IsDeleted { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;

    public ICollection<ProductSize> Sizes { get; set; } = new List<ProductSize>();
}
