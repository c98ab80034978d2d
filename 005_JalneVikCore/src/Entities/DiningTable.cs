using System;

namespace JalneVik.Core.Entities;

/// <summary>
/// A table on a floor; PosX and PosY place it on the floor's map.
/// </summary>
public class DiningTable
{
    public int Id { get; set; }
    public int FloorId { get; set; }
    public string Name { get; set; } = string.Empty;
    public double PosX { get; set; }
    public double PosY { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public bool IsDeleted { get; set; }
}
