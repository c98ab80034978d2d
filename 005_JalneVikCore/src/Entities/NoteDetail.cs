/*
 * A priced text line attached to a note, stored as a JSON list. Its display strings are skipped by
 * the serializer, so only text, price and cost are saved.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace JalneVik.Core.Entities;

public class NoteDetail
{
    public string Text { get; set; } = string.Empty;
    public decimal Price { get; set; }
    public decimal Cost { get; set; }

    [JsonIgnore]
    public bool HasPrice => Price > 0;

    [JsonIgnore]
    public string PriceValue => Price.ToString("0.##");

    [JsonIgnore]
    public string CostValue => Cost.ToString("0.##");

    [JsonIgnore]
    public string ProfitValue => (Price - Cost).ToString("0.##");

    /// <summary>
    /// Shows a sign only for positive prices: 12.50 gives "+12.5", and zero gives an empty string.
    /// </summary>
    [JsonIgnore]
    public string PriceText => Price > 0 ? $"+{Price:0.##}" : string.Empty;

    public static string? ToJson(IEnumerable<NoteDetail>? details)
    {
        // Details with blank text are dropped, and an empty result becomes null rather than "[]".
        var list = details?.Where(d => !string.IsNullOrWhiteSpace(d.Text)).ToList();
        return list is null || list.Count == 0 ? null : JsonSerializer.Serialize(list);
    }

    public static List<NoteDetail> FromJson(string? json)
    {
        if (string.IsNullOrWhiteSpace(json)) return [];
        // Malformed JSON or a JSON null gives an empty list instead of throwing.
        try { return JsonSerializer.Deserialize<List<NoteDetail>>(json) ?? []; }
        catch { return []; }
    }
}
