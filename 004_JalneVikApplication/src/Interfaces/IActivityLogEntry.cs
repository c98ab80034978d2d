namespace JalneVik.Application.Interfaces;

/// <summary>
/// One entry of an activity log, whatever its source.
/// </summary>
public interface IActivityLogEntry
{
    DateTime ActivityTimestamp { get; }
    string ActivityDescription { get; }
    string ActivityUserName { get; }
    string ActivityIcon { get; }
    string ActivityColorKey { get; }
    string? ActivityNotes { get; }
}
