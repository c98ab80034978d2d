/*
 * Stores one reserved order number and when it was reserved.
 */
using System;

namespace JalneVik.Core.Entities;

public class OrderNumberReservation
{
    public int Id { get; set; }
    public int Number { get; set; }
    public DateTime ReservedAt { get; set; } = DateTime.UtcNow;
}
