/*
 * A named color with a hex value, black by default, plus an active flag, sort order and deleted
 * flag.
 */
using System;

namespace JalneVik.Core.Entities;

public class ProductColor
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string HexValue { get; set; } = "#000000";
    public bool IsActive { get; set; } = true;
    public int SortOrder { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public bool IsDeleted { get; set; }
}
