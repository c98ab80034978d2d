namespace JalneVik.Core.Constants;

/// <summary>
/// Fixed parts of log and trace lines.
/// </summary>
public static class LogMessages
{
    public static class Diagnostics
    {
        /// <summary>Between the time stamp and the text of a trace line.</summary>
        public const string TraceDelimiter = " | ";
    }
}
