using System;
using System.Collections.Generic;

namespace JalneVik.Core.Entities;

/// <summary>
/// A kind of item brought in for service (phone, car...) and the fields asked for it.
/// </summary>
public class AssetType
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public int SortOrder { get; set; }
    public bool IsActive { get; set; } = true;
    public bool IsDeleted { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;

    public ICollection<AssetField> Fields { get; set; } = new List<AssetField>();
}
