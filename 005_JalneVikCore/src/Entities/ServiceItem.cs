using System;
using System.Collections.Generic;
using JalneVik.Core.Enums;

namespace JalneVik.Core.Entities;

/// <summary>
/// A service of the catalog, with the products it consumes (Resources), its priced options and
/// the worker's commission on it.
/// </summary>
public class ServiceItem
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public int? CategoryId { get; set; }
    public decimal Price { get; set; }
    public CommissionType CommissionType { get; set; }
    public decimal CommissionValue { get; set; }
    public int? DurationMinutes { get; set; }
    public int SortOrder { get; set; }
    public bool IsActive { get; set; } = true;
    public bool IsDeleted { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;

    public ICollection<ServiceResource> Resources { get; set; } = new List<ServiceResource>();
    public ICollection<ServiceOption> Options { get; set; } = new List<ServiceOption>();
}
