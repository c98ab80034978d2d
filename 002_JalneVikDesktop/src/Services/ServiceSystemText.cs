/*
 * Turns the English labels stored for built-in services, invoice notes and price-adjustment rows
 * into the current or a given UI language through ILocalizationService, and decides whether a sale
 * item shows a unit. Translate tries the exact service-name patterns first, then the
 * source-invoice note form, then bilingual EN:/AR: text, and returns anything else unchanged.
 * ItemName, HasNoUnit and the HasUnitConverter binding all share one price-adjustment test.
 */
using JalneVik.Core.Entities;
using JalneVik.Application.Interfaces;
using Avalonia.Data;
using Avalonia.Data.Converters;
using System.Text.RegularExpressions;

namespace JalneVik.Desktop.Services;

/// <summary>
/// Translates built-in service / catalog row labels from the database (English)
/// into the active UI language. Custom rows pass through unchanged.
/// </summary>
public static class ServiceSystemText
{
    // ── System service (BaseUnitName is empty) ───────────
    private const string PriceAdjustmentEn = "Price adjustment";

    /// <summary>
    /// Each pattern must match the whole label, and the first match in array order decides the
    /// localization key.
    /// </summary>
    private static readonly (Regex Pattern, string Key)[] _patterns =
    [
        (Pattern(@"^Fee$"),                                                 "service_sys_fee"),
        (Pattern(@"^Port usage daily charge$"),                            "service_sys_port_usage_daily"),
        (Pattern(@"^Degressive handling charge$"),                        "service_sys_degressive"),
        (Pattern(@"^Restacking charge$"),                                  "service_sys_restacking"),
        (Pattern(@"^Loading service$"),                                    "service_sys_loading"),
        (Pattern(@"^Unloading 6 m container$"),                            "service_sys_unload_6m"),
        (Pattern(@"^Loading 6 m container$"),                              "service_sys_load_6m"),
        (Pattern(@"^Unloading 12 m container$"),                           "service_sys_unload_12m"),
        (Pattern(@"^Loading 12 m container$"),                             "service_sys_load_12m"),
        (Pattern(@"^Unloading 16 m container$"),                           "service_sys_unload_16m"),
        (Pattern(@"^Loading 16 m container$"),                             "service_sys_load_16m"),
        (Pattern(@"^Unloading 20 ft container$"),                          "service_sys_unload_20ft"),
        (Pattern(@"^Loading 20 ft container$"),                            "service_sys_load_20ft"),
        (Pattern(@"^Loading 40 ft container$"),                            "service_sys_load_40ft"),
        (Pattern(@"^Unloading or loading container inside yard$"),          "service_sys_unload_in_yard"),
        (Pattern(@"^Weighing per ton$"),                                   "service_sys_weighing"),
    ];

    private static Regex Pattern(string enPattern)
        => new("^" + enPattern + "$");

    private static readonly Regex NotesPattern = new(
        @"^(Source invoice) #(.+)$",
        RegexOptions.Singleline);

    private static readonly Regex BilingualPattern = new(@"EN:");

    /// <summary>
    /// A null or empty language means the active UI language. Otherwise the key is read for that
    /// language code.
    /// </summary>
    private static string? Lookup(ILocalizationService loc, string key, string? lang)
        => string.IsNullOrEmpty(lang) ? loc.Get(key) : loc.Get(key, lang)!;

    public static string Translate(string? text, ILocalizationService loc, string? lang = null)
    {
        if (string.IsNullOrEmpty(text))
            return string.Empty;

        foreach (var (pattern, key) in _patterns)
        {
            var m = pattern.Match(text);
            if (!m.Success) continue;
            var tpl = Lookup(loc, key, lang);
            // A missing translation, or one that comes back as the key itself, leaves the English
            // text in place.
            if (string.IsNullOrEmpty(tpl) || tpl == key) return text;
            // Capture groups after group 0 become format arguments in order. These patterns
            // capture none, so the template is formatted with no arguments.
            return string.Format(tpl, m.Groups.Cast<Group>().Skip(1).Select(g => (object)g.Value).ToArray());
        }

        // For notes of the form "Source invoice #…", the label is passed through Translate again
        // and the text after "#" follows it unchanged.
        var nm = NotesPattern.Match(text);
        if (nm.Success)
            return Translate(nm.Groups[1].Value, loc, lang) + " #" + nm.Groups[2].Value;

        // Only text containing "EN:" gets its language markers and invoice numbers rewritten.
        // Everything else returns as is.
        if (!BilingualPattern.IsMatch(text))
            return text;

        // " EN:" is replaced before the bare "EN:", so a marker that follows a space gets the
        // service_sys_lang_en label while one at the very start gets the inline label. " AR:"
        // starts a new line with the Arabic label.
        text = text
            .Replace(" EN:", " " + Lookup(loc, "service_sys_lang_en", lang) + ":")
            .Replace("EN:", " " + Lookup(loc, "service_sys_lang_en_inline", lang) + ":")
            .Replace(" AR:", "\n" + Lookup(loc, "service_sys_lang_ar", lang) + ":");

        // Every "#" followed by digits is rebuilt from the invoice-suffix template, with the
        // digits as argument 0. For example, "#42" becomes that template formatted with "42".
        return Regex.Replace(
            text,
            @"#(\d+)",
            m => string.Format(Lookup(loc, "service_sys_invoice_suffix", lang)!, m.Groups[1].Value));
    }

    /// <summary>
    /// A price adjustment is recognised by its exact English name, together with no source product,
    /// no source service item and an empty base unit name.
    /// </summary>
    private static bool IsPriceAdjustment(InvoiceItem item)
        => item.ProductName == PriceAdjustmentEn
            && !item.SourceProductId.HasValue
            && !item.SourceServiceItemId.HasValue
            && item.BaseUnitName == string.Empty;

    /// <summary>Display name of a sale item.</summary>
    public static string ItemName(InvoiceItem item, ILocalizationService loc, string? lang = null)
        => IsPriceAdjustment(item)
            ? Lookup(loc, "service_sys_price_adjustment", lang)!
            : item.ProductName ?? string.Empty;

    /// <summary>
    /// Service items and price adjustments are treated as having no unit.
    /// </summary>
    public static bool HasNoUnit(InvoiceItem item)
        => item.SourceServiceItemId.HasValue || IsPriceAdjustment(item);

    /// <summary>
    /// This binding helper is true only for an InvoiceItem that has a unit. Any other value,
    /// including null, gives false.
    /// </summary>
    public static IValueConverter HasUnitConverter { get; }
        = new FuncValueConverter<object?, bool>(v =>
            v is InvoiceItem i && !HasNoUnit(i));
}
