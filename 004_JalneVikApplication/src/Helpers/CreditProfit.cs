using System.Globalization;
using Ar = JalneVik.Core.Resources.ArabicText;

namespace JalneVik.Application.Helpers;

/// <summary>
/// Decides when credit-sale profit is counted.
///
/// The saved rule is either "at sale" (whole profit at once) or "when
/// collected" (each collection carries its own share of the profit). The rule
/// can be changed later, and an invoice is judged by the rule in force when it
/// was written - the change record (<see cref="HistoryKey"/>) keeps that.
/// </summary>
public static class CreditProfit
{
    public const string ModeKey = "Reports_CreditProfitMode";
    public const string HistoryKey = "Reports_CreditProfitHistory";
    public const string AtSale = "AtSale";
    public const string WhenCollected = "WhenCollected";

    /// <summary>
    /// Anything except exactly "WhenCollected" counts as AtSale, including null, empty or
    /// differently cased text.
    /// </summary>
    public static string Normalize(string? mode) => mode == WhenCollected ? WhenCollected : AtSale;

    /// <summary>The saved changes, oldest first: each line is the rule that was left and the moment.</summary>
    public static List<(string Mode, DateTime Since)> ParseHistory(string? history)
    {
        var list = new List<(string Mode, DateTime Since)>();
        if (string.IsNullOrWhiteSpace(history))
            return list;

        foreach (var part in history.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
        {
            var at = part.IndexOf('@');
            // Entries with no '@', or with nothing before it, are dropped.
            if (at <= 0) continue;
            // The moment is read as UTC and stored with Unspecified kind, so it compares directly
            // with sale moments kept the same way.
            if (!DateTime.TryParse(part[(at + 1)..], CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var moment))
                continue;
            list.Add((Normalize(part[..at]), DateTime.SpecifyKind(moment, DateTimeKind.Unspecified)));
        }

        // Sorting oldest first lets CollectedFor stop at the first change after a sale.
        return list.OrderBy(p => p.Since).ToList();
    }

    /// <summary>Adds the change now: the rule that was in force, and the moment (never overwrites).</summary>
    public static string AppendChange(string? history, string modeBefore, DateTime nowUtc)
    {
        // Each entry stores the rule being left, not the new one, and it must stay in a form
        // ParseHistory can read back.
        var entry = Normalize(modeBefore) + Ar.At + DateTime.SpecifyKind(nowUtc, DateTimeKind.Utc).ToString(Ar.PreciseDateFormat, CultureInfo.InvariantCulture);
        // The new entry is appended after the earlier entries, which are kept.
        return string.IsNullOrWhiteSpace(history) ? entry : history.Trim().TrimEnd(';') + Ar.EntrySeparator + entry;
    }

    /// <summary>The saved rule together with its change record.</summary>
    public sealed class Rule
    {
        private readonly string _latest;
        private readonly List<(string Mode, DateTime Since)> _history;

        public Rule(string? mode, string? history)
        {
            _latest = Normalize(mode);
            _history = ParseHistory(history);
        }

        /// <summary>Does this position collect, at some point? (If not, the profit stays at sale.)</summary>
        public bool AnyCollected => _latest == WhenCollected || _history.Any(h => h.Mode == WhenCollected);

        /// <summary>Does a sale at this moment collect? The change that was then in force decides.</summary>
        public bool CollectedFor(DateTime saleUtc)
        {
            // Each entry held until its moment. Suppose the history holds AtSale at moment T and
            // the current rule is WhenCollected: a sale before T counts at sale, and a sale after
            // T counts when collected.
            foreach (var (mode, since) in _history)
            {
                if (saleUtc < since)
                    return mode == WhenCollected;
            }
            // A sale after every recorded change, or with no history at all, follows the current
            // rule.
            return _latest == WhenCollected;
        }
    }

    /// <summary>The share of the profit one collected amount carries.</summary>
    public static decimal ShareOf(decimal paid, decimal netProfit, decimal due)
        => due <= 0 ? 0 : Math.Round(netProfit * Math.Min(paid, due) / due, 2);
}
