/*
 * Plain data carrier; its non-nullable text members default to empty, so they start non-null.
 */
namespace JalneVik.Application.DTOs;

/// <summary>
/// One entry of a drawer session's recent-activity feed.
/// </summary>
public class SessionActivityDto
{
    public DateTime Time { get; set; }
    public string Description { get; set; } = string.Empty;
    public string Type { get; set; } = string.Empty;
    public string Icon { get; set; } = string.Empty;
    public string UserName { get; set; } = string.Empty;
    public string? Notes { get; set; }
    public decimal Amount { get; set; }
    /// <summary>
    /// The id is optional, and RelatedEntityType is a free string, so nothing here checks that the
    /// two agree.
    /// </summary>
    public int? RelatedEntityId { get; set; }
    public string RelatedEntityType { get; set; } = string.Empty;
}
