using System.Text.Json;

namespace JalneVik.Application.Stations;

/// <summary>
/// Every member is a bool, so the shallow Clone gives a fully independent copy.
/// </summary>
public class StationTicketOptions
{
    /// <summary>Show station name as header</summary>
    public bool ShowStationName { get; set; } = true;
    /// <summary>Show ticket kind (FIRED/SALE)</summary>
    public bool ShowTicketKind { get; set; } = true;
    /// <summary>Show order number (#TKT-XXXX)</summary>
    public bool ShowOrderNumber { get; set; } = true;
    /// <summary>Show table name (hide for takeaway)</summary>
    public bool ShowTable { get; set; } = true;
    /// <summary>Show date and time</summary>
    public bool ShowDateTime { get; set; } = true;
    /// <summary>Show cashier name</summary>
    public bool ShowCashier { get; set; } = true;
    /// <summary>Show order type (Dine-In / Takeaway)</summary>
    public bool ShowOrderType { get; set; } = true;
    /// <summary>Show order notes</summary>
    public bool ShowNotes { get; set; } = true;

    /// <summary>Create a shallow copy of the options.</summary>
    public StationTicketOptions Clone() => (StationTicketOptions)MemberwiseClone();

    /// <summary>Serialize the options to JSON.</summary>
    public string ToJson() => JsonSerializer.Serialize(this);

    /// <summary>Parse stored options. An empty or invalid value yields the defaults
    /// (every toggle defaults to true); missing properties keep their defaults.</summary>
    public static StationTicketOptions FromJson(string? json)
    {
        if (string.IsNullOrWhiteSpace(json)) return new StationTicketOptions();
        // A stored JSON null deserializes to null, hence the fallback. Property names match
        // case-sensitively, as ToJson writes them; keys with other casing are ignored and keep
        // their defaults.
        try { return JsonSerializer.Deserialize<StationTicketOptions>(json) ?? new StationTicketOptions(); }
        catch (JsonException) { return new StationTicketOptions(); }
    }
}
