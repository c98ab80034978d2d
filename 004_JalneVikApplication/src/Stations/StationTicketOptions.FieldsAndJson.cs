using System.Text.Json;

namespace JalneVik.Application.Stations;

/// <summary>
/// Which printable fields appear on a station ticket. A plain value class (never a raw JSON blob).
/// The inspector binds the print sheet's eight field toggles 1:1 to these flags.
/// </summary>
/// <remarks>
/// These are the ticket's printable FIELD toggles. The ticket's PAPER SIZE is a `PrintProfile` of the
/// print-centre target; until the per-sheet print template editor (proposal-D scope, deferred) persists
/// field selections per sheet, all flags default to ON, preserving the pre-proposal behaviour exactly.
/// </remarks>
public class StationTicketOptions
{
    /// <summary>Print the station's own name on the ticket.</summary>
    public bool ShowStationName { get; set; } = true;
    /// <summary>Print whether the order is new or a later addition/cancellation ticket.</summary>
    public bool ShowTicketKind { get; set; } = true;
    /// <summary>Print the shared daily order number.</summary>
    public bool ShowOrderNumber { get; set; } = true;
    /// <summary>Print the table (dine-in) or that it is takeaway.</summary>
    public bool ShowTable { get; set; } = true;
    /// <summary>Print the date and time.</summary>
    public bool ShowDateTime { get; set; } = true;
    /// <summary>Print the cashier (recorder) attribution.</summary>
    public bool ShowCashier { get; set; } = true;
    /// <summary>Print the per-line takeaway/dine-in flag on lines of a mixed order.</summary>
    public bool ShowOrderType { get; set; } = true;
    /// <summary>Print notes: each line's item note and the order header note.</summary>
    public bool ShowNotes { get; set; } = true;

    /// <summary>
    /// A copy of this record; used to snapshot the printed options behind the `PrintRequested` guard
    /// (payload-snapshot rule).
    /// </summary>
    public StationTicketOptions Clone() => (StationTicketOptions)MemberwiseClone();

    /// <summary>Serialise the flags to the dedicated JSON column.</summary>
    public string ToJson() => JsonSerializer.Serialize(this);

    /// <summary>
    /// Deserialise the dedicated JSON column, tolerating blank input and malformed JSON. A corrupt
    /// column degrades to the default flag set (all fields shown), never crashes a render or create path.
    /// </summary>
    public static StationTicketOptions FromJson(string? json)
    {
        // Blank or whitespace-only input means nothing was stored yet, so it yields the
        // all-fields-shown default instead of trying to parse.
        if (string.IsNullOrWhiteSpace(json)) return new StationTicketOptions();
        // A literal JSON null deserialises to null, hence the fallback; keys absent from the JSON
        // keep their property initialisers, so a column written before a flag existed shows that
        // field.
        try { return JsonSerializer.Deserialize<StationTicketOptions>(json) ?? new StationTicketOptions(); }
        catch (JsonException) { return new StationTicketOptions(); }
    }
}
