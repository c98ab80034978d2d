using JalneVik.Core.Entities;

namespace JalneVik.Application.Stations;

/// <summary>One merged product line as (re)ordered or as last sent to a station.</summary>
public sealed record TicketLine(int ProductId, string Name, decimal Quantity, string? Note,
    string OrderType, int? CategoryId)
{
    /// <summary>
    /// The identity used to bucket a line for diffing: product, trimmed note and order type. The note is
    /// keyed by its trimmed VALUE so that null and empty compare equal (a null-vs-empty mismatch would
    /// re-send an unchanged note-only line as cancel + add). Lines with the same product, note and order
    /// type MERGE into one line, matching the POS cart.
    /// </summary>
    public string Key => $"{ProductId}|{Note?.Trim() ?? string.Empty}|{OrderType ?? string.Empty}";
}

/// <summary>
/// A station's job for one (re)order: the lines to add and the lines to cancel on its ticket.
/// </summary>
public sealed record StationTicketPlan(Station Station, StationTicketKind Kind,
    IReadOnlyList<TicketLine> Added, IReadOnlyList<TicketLine> Cancelled);

/// <summary>
/// The pure core of the orders-station fan-out: given the current merged order, the last committed send
/// per station, and each station's category filter, decide exactly which tickets to print. Side-effect
/// free so it can be tested in isolation; the caller does the printing.
/// </summary>
public static class StationTicketPlanner
{
    /// <summary>A station's view of the live order: the lines its allowed categories own.</summary>
    public static List<TicketLine> LinesFor(Station station, IEnumerable<TicketLine> order,
        IReadOnlyDictionary<int, int?> parentOf)
        => Collapse(order.Where(l => station.Covers(l.CategoryId, parentOf)));

    /// <summary>
    /// Lines sharing a Key merge into the first line's name, note and category with summed
    /// quantity; e.g. two lines of product 7, note "hot", qty 1 and 2 become one line of qty 3.
    /// </summary>
    private static List<TicketLine> Collapse(IEnumerable<TicketLine> lines)
        => lines.GroupBy(l => l.Key)
                .Select(g => g.First() with { Quantity = g.Sum(l => l.Quantity) })
                .ToList();

    /// <summary>
    /// Diff the current order against each station's last committed send and return the tickets to
    /// print, in station order.
    /// A station that gains NO lines and loses none is omitted, so it never prints anything new.
    /// For each line bucket: quantity up emits an Add for the delta, quantity down a Cancel for
    /// it, removed emits a Cancel, new emits an Add. A station that had lines and now has none emits a
    /// cancel of everything it had.
    /// `cancelAll` is the post-completion path: the order was just finalised, so EVERY target station
    /// that had sent lines voids its whole ticket regardless of whether its categories are still present
    /// in the completed cart.
    /// </summary>
    public static List<StationTicketPlan> Plan(
        IEnumerable<Station> stations,
        IReadOnlyDictionary<int, int?> parentOf,
        IReadOnlyList<TicketLine> order,
        IReadOnlyDictionary<int, IReadOnlyList<TicketLine>> sent,
        bool cancelAll = false)
    {
        var plans = new List<StationTicketPlan>();
        foreach (var s in stations)
        {
            // Prior sends are collapsed too, so duplicate stored lines cannot produce two
            // dictionary entries with the same Key below.
            var prior = sent.TryGetValue(s.Id, out var p) ? Collapse(p) : new List<TicketLine>();

            // On finalisation the live order and category filter are ignored; only what was sent
            // decides the void.
            if (cancelAll)
            {
                // Void whatever this station had sent. A station with nothing sent prints nothing.
                if (prior.Count > 0)
                    plans.Add(new StationTicketPlan(s, StationTicketKind.CancelAll,
                        Array.Empty<TicketLine>(), prior));
                // Skips the diff entirely, so cancelAll never emits additions.
                continue;
            }

            var current = LinesFor(s, order, parentOf);
            // ToDictionary would throw on duplicate keys; both sides are collapsed first, which
            // keeps keys unique.
            var had = prior.ToDictionary(l => l.Key);
            var want = current.ToDictionary(l => l.Key);

            var added = new List<TicketLine>();
            var cancelled = new List<TicketLine>();
            foreach (var c in current)
            {
                // A bucket never sent counts as quantity zero, so a brand-new line becomes an Add
                // of its full quantity.
                var prevQty = had.TryGetValue(c.Key, out var h) ? h.Quantity : 0m;
                // Only the delta is printed; e.g. sent 2, now 5 adds 3, and sent 5, now 2 cancels
                // 3. Equal quantities print nothing.
                if (c.Quantity > prevQty) added.Add(c with { Quantity = c.Quantity - prevQty });
                else if (c.Quantity < prevQty) cancelled.Add(c with { Quantity = prevQty - c.Quantity });
            }
            // Removed entirely (or entirely emptied out): cancel everything this station had.
            foreach (var prev in prior.Where(l => !want.ContainsKey(l.Key))) cancelled.Add(prev);

            // An unchanged station produces no plan, so re-sending an identical order prints
            // nothing.
            if (added.Count == 0 && cancelled.Count == 0) continue;

            // Nothing sent before: a new ticket. Only additions: a correction. Only cancellations: a
            // cancel. Both additions and cancellations: a mixed ticket.
            var kind = prior.Count == 0 ? StationTicketKind.New
                     : cancelled.Count == 0 ? StationTicketKind.Correction
                     : added.Count == 0 ? StationTicketKind.Cancel
                     : StationTicketKind.Mixed;
            // Kind is New whenever nothing was sent before, even though cancelled is then
            // necessarily empty.
            plans.Add(new StationTicketPlan(s, kind, added, cancelled));
        }
        return plans;
    }
}
