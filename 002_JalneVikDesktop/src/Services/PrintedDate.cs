using System.Globalization;

namespace JalneVik.Desktop.Services;

/// <summary>Dates shown on printed papers use local time and the invariant culture so EN/FR/NL match.</summary>
public static class PrintedDate
{
    /// <summary>
    /// A date of Unspecified kind is read as UTC before converting. A Local date is returned
    /// unchanged, so it is never shifted twice.
    /// </summary>
    public static DateTime Local(DateTime date) => date.Kind == DateTimeKind.Local
        ? date
        : DateTime.SpecifyKind(date, DateTimeKind.Utc).ToLocalTime();

    /// <summary>Local calendar day.</summary>
    public static string Day(DateTime date) => Local(date).ToString(eaa.fkk.aRz(), CultureInfo.InvariantCulture);

    /// <summary>Local time so EN/FR/NL show the same thing.</summary>
    public static string Time(DateTime date) => Local(date).ToString(eaa.fkk.arA(), CultureInfo.InvariantCulture);
}
