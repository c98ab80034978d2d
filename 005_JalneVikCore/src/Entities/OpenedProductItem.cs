/*
 * Tracks an opened package of a product: its starting weight and the weight still left.
 */
using System;

namespace JalneVik.Core.Entities;

public class OpenedProductItem
{
    public int Id { get; set; }
    public int ProductId { get; set; }
    public decimal InitialWeight { get; set; }
    public decimal RemainingWeight { get; set; }
    public DateTime OpenedAt { get; set; } = DateTime.UtcNow;
    public Product Product { get; set; } = null!;
}
