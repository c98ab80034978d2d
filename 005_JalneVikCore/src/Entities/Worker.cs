/*
 * Worker record that can link to a user account, carries a commission rule as a type plus value,
 * and has IsActive and IsDeleted flags.
 */
using JalneVik.Core.Enums;

namespace JalneVik.Core.Entities;

public class Worker
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Phone { get; set; }
    public int? UserId { get; set; }
    public bool IsActive { get; set; } = true;
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    public CommissionType CommissionType { get; set; }
    public decimal CommissionValue { get; set; }
    public bool IsDeleted { get; set; } = false;
}
