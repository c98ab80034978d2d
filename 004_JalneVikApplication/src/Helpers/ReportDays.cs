namespace JalneVik.Application.Helpers;

/// <summary>
/// Which moments belong to a chosen day or range of days.
///
/// Moments are stored in UTC; a report's period is decided in local time. A
/// day maps to UTC from its local midnight up to the next local midnight.
/// </summary>
public static class ReportDays
{
    /// <summary>Converts a local start of a day to UTC, marked unspecified as LINQ expects.</summary>
    public static DateTime StartUtc(DateTime localDay)
    {
        // The time of day is dropped. The conversion uses this machine's time zone rules for that
        // date.
        var local = DateTime.SpecifyKind(localDay.Date, DateTimeKind.Local);
        // Unspecified kind lets the result compare with stored UTC moments in queries.
        return DateTime.SpecifyKind(local.ToUniversalTime(), DateTimeKind.Unspecified);
    }

    /// <summary>The UTC range of a set of local days: from the first's midnight to the last moment of the last day.</summary>
    public static (DateTime From, DateTime To) Range(DateTime first, DateTime last)
    {
        var from = StartUtc(first);
        var to = StartUtc(last.Date.AddDays(1));
        // To is inclusive, one tick before the next local midnight. Both ends are converted
        // separately, so days shortened or lengthened by clock changes still map correctly.
        return (from, to.AddTicks(-1));
    }

    /// <summary>The local day a moment belongs to, for grouping a report by day.</summary>
    public static DateTime LocalDay(DateTime utc) => Local(utc).Date;

    /// <summary>The local hour a moment falls in.</summary>
    public static int LocalHour(DateTime utc) => Local(utc).Hour;

    /// <summary>
    /// The input is treated as UTC whatever its kind.
    /// </summary>
    private static DateTime Local(DateTime utc)
        => DateTime.SpecifyKind(utc, DateTimeKind.Utc).ToLocalTime();
}
