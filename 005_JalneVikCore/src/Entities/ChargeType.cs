using System;

namespace JalneVik.Core.Entities;

/// <summary>
/// A charge the till can add to an invoice (service, delivery...). Value is an amount or a
/// percentage as Mode says.
/// </summary>
public class ChargeType
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public ChargeAmountMode Mode { get; set; }
    public decimal Value { get; set; }
    public ChargeProfitEffect ProfitEffect { get; set; }
    public int DisplayOrder { get; set; }
    public bool IsActive { get; set; } = true;
    public bool IsDeleted { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
}
