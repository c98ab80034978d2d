using System;
using System.Collections.Generic;

namespace JalneVik.Core.Entities;

/// <summary>
/// A restaurant floor (hall) with its tables; MapWidth and MapHeight size its table map.
/// </summary>
public class Floor
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public int DisplayOrder { get; set; }
    public double? MapWidth { get; set; }
    public double? MapHeight { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public bool IsDeleted { get; set; }

    public ICollection<DiningTable> Tables { get; set; } = new List<DiningTable>();
}
