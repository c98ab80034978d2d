/*
 * Held invoice for one user, kept as a single string in Data with its UTC suspension time and
 * optional notes.
 */
namespace JalneVik.Core.Entities;

public class SuspendedInvoice
{
    public int Id { get; set; }
    public int UserId { get; set; }
    public string Data { get; set; } = string.Empty;
    public DateTime SuspendedAt { get; set; } = DateTime.UtcNow;
    public string? Notes { get; set; }

    // Navigation
    public User User { get; set; } = null!;
}
