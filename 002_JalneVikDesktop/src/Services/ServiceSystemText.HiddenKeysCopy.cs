/*
 * Turns English system-generated invoice and service line text into the user's language. Translate
 * tries the anchored prefix patterns in order, then a trailing continuation marker by recursion,
 * then bracketed reverse markers; text that matches none of them comes back unchanged. ItemName
 * and HasNoUnit recognise system service lines by their name and missing sources, and
 * HasUnitConverter exposes the unit check to Avalonia bindings.
 */
using Avalonia.Data.Converters;
using JalneVik.Core.Entities;
using System.Text.RegularExpressions;

namespace JalneVik.Desktop.Services;

/// <summary>
/// Translates system-generated invoice/service line text for display.
/// </summary>
public static class ServiceSystemText
{
    /// <summary>
    /// Each entry pairs a prefix pattern with a localization key; the first matching entry wins,
    /// and its captured tail becomes the {0} argument of the localized template.
    /// </summary>
    private static readonly (Regex Pattern, string Key)[] ServicePatterns =
    [
        (Prefix("Fee for "), SL.L("Message_ServiceSystemText_003")),
        (Prefix("Post-pay fee for "), SL.L("Microsoft_VisualBasic_CompilerServices_StandardSequenceGenerated_024")),
        (Prefix("Fee reverted for "), SL.L("Microsoft_VisualBasic_CompilerServices_StandardSequenceGenerated_025")),
        (Prefix("Prepaid deduction for "), SL.L("Message_ServiceSystemText_004")),
        (Prefix("Reverted prepaid deduction for "), SL.L("Message_ProformaRetail_011")),
        (Prefix("Reverted product charge for "), SL.L("Microsoft_VisualBasic_CompilerServices_StandardSequenceGenerated_026")),
        (Prefix("Returned fee for "), SL.L("Message_ServiceSystemText_005")),
        (Prefix("Reverted return for "), SL.L("Message_ServiceSystemText_006")),
        (Prefix("Renewal fee for "), SL.L("Message_ServiceSystemText_007")),
        (Prefix("Salary for employee #"), SL.L("Message_ServiceSystemText_008")),
        (Prefix("Cash received for invoice "), SL.L("Message_ServiceSystemText_009")),
        (Prefix("Cash refund for invoice "), SL.L("Message_ServiceSystemText_010")),
        (Prefix("Reverted cash received for invoice "), SL.L("Message_ServiceSystemText_011")),
        (Prefix("Reverted cash refund for invoice "), SL.L("Message_ServiceSystemText_012")),
        (Prefix("Payment for "), SL.L("Microsoft_VisualBasic_CompilerServices_StandardSequenceGenerated_027")),
        (Prefix("Refund for "), SL.L("Microsoft_VisualBasic_CompilerServices_StandardSequenceGenerated_028")),
    ];

    /// <summary>
    /// Matches text ending in a space, "(continue" and a closing dot or parenthesis; group 1 is the
    /// text before it and group 2 is that closing character.
    /// </summary>
    private static readonly Regex ContinuedAccountPattern = new("^(.+) \\(continue(\\.|\\))\\s*$", RegexOptions.Singleline);
    private static readonly Regex ReverseMarkerPattern = new(@"\[Reverse of #(\d+)\]");

    private static Regex Prefix(string prefix) =>
        new("^" + prefix + "(.+)$");

    private static string Tr(ILocalizationService loc, string key, string? lang)
    {
        if (!string.IsNullOrEmpty(lang))
            return loc.Get(key, lang);

        return loc.Get(key);
    }

    public static string Translate(string? text, ILocalizationService loc, string? lang = null)
    {
        if (string.IsNullOrEmpty(text))
            return string.Empty;

        foreach (var (pattern, key) in ServicePatterns)
        {
            var m = pattern.Match(text);
            if (!m.Success)
                continue;
            var prefix = Tr(loc, key, lang);
            // A missing translation, or one that just echoes its key, leaves the original text
            // untouched instead of showing a raw key.
            if (string.IsNullOrEmpty(prefix) || prefix == key)
                return text;
            // Example: "Fee for Gym" captures "Gym", so the localized template receives "Gym" as
            // {0}.
            return string.Format(prefix, m.Groups.Cast<Group>().Skip(1).Select(g => (object)g.Value).ToArray());
        }

        var cont = ContinuedAccountPattern.Match(text);
        // The part before the marker is translated recursively, then two spaces and the captured
        // closing character are appended.
        if (cont.Success)
            return Translate(cont.Groups[1].Value, loc, lang) + "  " + cont.Groups[2].Value;

        // Without a "[Reverse of #N]" marker nothing below applies, so the reverse labels are
        // never looked up.
        if (!ReverseMarkerPattern.IsMatch(text))
            return text;

        var reverseOf = Tr(loc, SL.L("Message_ServiceSystemText_016"), lang);
        var reversalOf = Tr(loc, SL.L("Message_ServiceSystemText_020"), lang);
        var reversedInvoice = Tr(loc, SL.L("Message_ServiceSystemText_017"), lang);

        // Runs before the plain replacements so that "Reverse of #N]" is rewritten as a whole with
        // N passed as {0}; the later "[Reverse of " replacement then only touches occurrences this
        // did not rewrite.
        text = Regex.Replace(text, @"Reverse of\s+#(\d+)\]", m =>
            string.Format(Tr(loc, SL.L("Message_GeneratedMessage_001"), lang), m.Groups[1].Value));

        text = text
            .Replace("[Reverse of ", "[" + reverseOf + " ")
            .Replace("[Reversal of  #", "[" + reversalOf + " ")
            .Replace("[Reversed invoice ", "[" + reversedInvoice + " ");

        return text;
    }

    /// <summary>
    /// The unit name must be an empty string, not null, and both source ids must be null.
    /// </summary>
    private static bool IsSystemServiceLine(InvoiceItem item) =>
        item.ProductName == SL.L("Message_ServiceSystemText_018")
        && item is { SourceProductId: null, SourceServiceItemId: null, BaseUnitName: "" };

    /// <summary>Line name, with a localized label for system service lines.</summary>
    public static string ItemName(InvoiceItem item, ILocalizationService loc, string? lang = null)
    {
        if (IsSystemServiceLine(item))
            return Tr(loc, SL.L("Message_ServiceSystemText_019"), lang);

        return item.ProductName ?? string.Empty;
    }

    /// <summary>Lines without a displayable unit (service items and system service lines).</summary>
    public static bool HasNoUnit(InvoiceItem item) =>
        item.SourceServiceItemId != null || IsSystemServiceLine(item);

    /// <summary>
    /// Values that are not an InvoiceItem convert to false.
    /// </summary>
    public static IValueConverter HasUnitConverter { get; } = new FuncValueConverter<object?, bool>(
        value => value is InvoiceItem item && !HasNoUnit(item));
}
