using System.Collections.Generic;

namespace JalneVik.Core.Entities;

/// <summary>
/// A priced variant of a service, with the parts it uses.
/// </summary>
public class ServiceOption
{
    public int Id { get; set; }
    public int ServiceItemId { get; set; }
    public string Name { get; set; } = string.Empty;
    public decimal Price { get; set; }
    public int SortOrder { get; set; }

    public ICollection<ServiceOptionPart> Parts { get; set; } = new List<ServiceOptionPart>();
}
