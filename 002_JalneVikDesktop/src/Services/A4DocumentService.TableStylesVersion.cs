/*
 * Supplies the language-dependent layout helpers and the shared QuestPDF container styles used by
 * A4DocumentService when it lays out tables and receipt boxes. GetRtl reads the
 * "language_direction" setting through a new DI scope and falls back to qlu.CurrentLanguage.
 * Direction, Align and Pad each take a language code, use qlu.CurrentLanguage when that code is
 * null or empty, and mirror their layout only for exactly "ar". The static TableN and ReceiptBox
 * helpers are pure functions: each chains borders, colours, padding and a default text style onto
 * the given container and returns the result, so any of them can be passed wherever a
 * container-to-container function is expected.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using QuestPDF.Fluent;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using Serilog;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Desktop.Localization;
using System.Diagnostics.CodeAnalysis;

namespace JalneVik.Desktop.Services;

public partial class A4DocumentService : IA4DocumentService
{
    // ─── Print target via AsyncLocal ───────────────────────────────────
    private static readonly AsyncLocal<PrintTarget> _printTarget = new();

    /// <summary>
    /// Returns the stored "language_direction" value if it is non-empty, otherwise the current
    /// language from qlu. Any exception raised while creating the scope, resolving ISettingsService
    /// or reading the setting is swallowed, and the method falls through to the same fallback.
    /// </summary>
    private async Task<string> GetRtl()
    {
        try
        {
            // A fresh scope is created on every call, so the settings service is resolved, and its
            // scoped dependencies disposed, inside this method.
            using var scope = _sp.CreateScope();
            var settings = scope.ServiceProvider.GetRequiredService<ISettingsService>();
            var val = await settings.GetSettingAsync("language_direction");
            // A null and an empty string are handled alike, so a blank stored setting behaves the
            // same as a missing one.
            if (!string.IsNullOrEmpty(val)) return val;
        }
        catch { }
        return qlu.CurrentLanguage;
    }

    /// <summary>Resolves content direction: App language for UI, Document language for print.</summary>
    private IContainer Direction(IContainer container, string lang)
    {
        // An empty lang means "no document language given", so the layout follows
        // qlu.CurrentLanguage instead.
        string targetLang = string.IsNullOrEmpty(lang) ? qlu.CurrentLanguage : lang;
        // The comparison is exact and case-sensitive: "ar" turns on right-to-left, but "AR" or
        // "ar-SA" do not.
        bool isArabic = targetLang == "ar";
        // Only Arabic changes the container; every other language returns the container unchanged,
        // so left-to-right stays the default.
        return isArabic ? container.ContentFromRightToLeft() : container;
    }

    /// <summary>Resolves alignment: App language for UI, Document language for print.</summary>
    private IContainer Align(IContainer container, string lang, bool alignEnd = true)
    {
        // alignEnd chooses the end of the reading direction rather than a fixed side. For example,
        // lang "ar" with alignEnd true gives AlignLeft, while lang "en" with alignEnd true gives
        // AlignRight.
        string targetLang = string.IsNullOrEmpty(lang) ? qlu.CurrentLanguage : lang;
        bool isArabic = targetLang == "ar";
        if (isArabic)
            return alignEnd ? container.AlignLeft() : container.AlignRight();
        else
            return alignEnd ? container.AlignRight() : container.AlignLeft();
    }

    /// <summary>Resolves padding: App language for UI, Document language for print.</summary>
    private IContainer Pad(IContainer container, string lang)
    {
        string targetLang = string.IsNullOrEmpty(lang) ? qlu.CurrentLanguage : lang;
        bool isArabic = targetLang == "ar";
        // Puts 10 points of space on the side where a line ends: the left for "ar" and the right
        // for every other language.
        return isArabic ? container.PaddingLeft(10) : container.PaddingRight(10);
    }

    /// <summary>
    /// Border comes before Padding, so the 8-point padding lies inside the light border and the
    /// grey background, and the content is centred within that padded area.
    /// </summary>
    internal static IContainer ReceiptBox(IContainer c) =>
        c.Border(1).BorderColor(Colors.Grey.Lighten2).Background(Colors.Grey.Lighten5)
         .Padding(8).AlignCenter();

    /// <summary>
    /// Header styles set the font only as a default text style, so text inside can still override
    /// it. They also leave out BorderColor, so the 1-point bottom rule uses QuestPDF's default
    /// colour, not the grey of the cells.
    /// </summary>
    internal static IContainer Table1Header(IContainer c) =>
        c.DefaultTextStyle(x => x.FontSize(14).Bold()).BorderBottom(1).PaddingVertical(5);

    internal static IContainer Table1Cell(IContainer c) =>
        c.BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).PaddingVertical(5);

    internal static IContainer Table2Header(IContainer c) =>
        c.DefaultTextStyle(x => x.FontSize(9)).BorderBottom(1).PaddingVertical(5);

    internal static IContainer Table2Cell(IContainer c) =>
        c.BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).PaddingVertical(5);

    internal static IContainer Table3Header(IContainer c) =>
        c.DefaultTextStyle(x => x.FontSize(8)).BorderBottom(1).PaddingVertical(5);

    internal static IContainer Table3Cell(IContainer c) =>
        c.BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).PaddingVertical(5);

    internal static IContainer Table4Header(IContainer c) =>
        c.DefaultTextStyle(x => x.FontSize(7)).BorderBottom(1).PaddingVertical(5);

    internal static IContainer Table4Cell(IContainer c) =>
        c.BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).PaddingVertical(5);

    /// <summary>
    /// Footer styles draw a 1-point black rule above the row, which sets the row apart from the
    /// body cells and their thin grey bottom rules.
    /// </summary>
    internal static IContainer Table4Footer(IContainer c) =>
        c.BorderTop(1).BorderColor(Colors.Black).PaddingVertical(5);

    internal static IContainer Table5Header(IContainer c) =>
        c.DefaultTextStyle(x => x.FontSize(7)).BorderBottom(1).PaddingVertical(5);

    internal static IContainer Table5Cell(IContainer c) =>
        c.BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).PaddingVertical(5);

    internal static IContainer Table5Footer(IContainer c) =>
        c.BorderTop(1).BorderColor(Colors.Black).PaddingVertical(5);

    internal static IContainer Table6Header(IContainer c) =>
        c.DefaultTextStyle(x => x.FontSize(9).Bold()).BorderBottom(1).PaddingVertical(5);

    internal static IContainer Table6Cell(IContainer c) =>
        c.BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).PaddingVertical(5);

    internal static IContainer Table6Footer(IContainer c) =>
        c.BorderTop(1).BorderColor(Colors.Black).PaddingVertical(5);

    internal static IContainer Table7Header(IContainer c) =>
        c.DefaultTextStyle(x => x.FontSize(12).Bold()).BorderBottom(1).PaddingVertical(5);

    internal static IContainer Table7Cell(IContainer c) =>
        c.BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).PaddingVertical(5);

    internal static IContainer Table7Footer(IContainer c) =>
        c.BorderTop(1).BorderColor(Colors.Black).PaddingVertical(5);

    internal static IContainer Table8Header(IContainer c) =>
        c.DefaultTextStyle(x => x.FontSize(12).Bold()).BorderBottom(1).PaddingVertical(5);

    internal static IContainer Table8Cell(IContainer c) =>
        c.BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).PaddingVertical(5);

    internal static IContainer Table8Footer(IContainer c) =>
        c.BorderTop(1).BorderColor(Colors.Black).PaddingVertical(5);

    internal static IContainer Table9Header(IContainer c) =>
        c.DefaultTextStyle(x => x.FontSize(8)).BorderBottom(1).PaddingVertical(5);

    internal static IContainer Table9Cell(IContainer c) =>
        c.BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).PaddingVertical(5);

    internal static IContainer Table9Footer(IContainer c) =>
        c.BorderTop(1).BorderColor(Colors.Black).PaddingVertical(5);

    internal static IContainer Table10Header(IContainer c) =>
        c.DefaultTextStyle(x => x.FontSize(8)).BorderBottom(1).PaddingVertical(5);

    internal static IContainer Table10Cell(IContainer c) =>
        c.BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).PaddingVertical(5);

    internal static IContainer Table10Footer(IContainer c) =>
        c.BorderTop(1).BorderColor(Colors.Black).PaddingVertical(5);

    internal static IContainer Table11Header(IContainer c) =>
        c.DefaultTextStyle(x => x.FontSize(8)).BorderBottom(1).PaddingVertical(5);

    /// <summary>
    /// This cell uses 4 points of vertical padding rather than 5, which makes its rows slightly
    /// tighter than those of Table11Header and Table11Footer.
    /// </summary>
    internal static IContainer Table11Cell(IContainer c) =>
        c.BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).PaddingVertical(4);

    internal static IContainer Table11Footer(IContainer c) =>
        c.BorderTop(1).BorderColor(Colors.Black).PaddingVertical(5);

    internal static IContainer Table12Header(IContainer c) =>
        c.DefaultTextStyle(x => x.FontSize(8)).BorderBottom(1).PaddingVertical(5);

    internal static IContainer Table12Cell(IContainer c) =>
        c.BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).PaddingVertical(5);

    /// <summary>
    /// A heavier 2-point black rule and 6 points of padding give this header more weight than the
    /// 1-point headers above.
    /// </summary>
    internal static IContainer Table13Header(IContainer c) =>
        c.DefaultTextStyle(x => x.FontSize(9).Bold()).BorderBottom(2).BorderColor(Colors.Black)
         .PaddingVertical(6);

    internal static IContainer Table13Cell(IContainer c) =>
        c.BorderBottom(1).BorderColor(Colors.Grey.Lighten3).PaddingVertical(6);

    internal static IContainer Table14Header(IContainer c) =>
        c.DefaultTextStyle(x => x.FontSize(10).Bold()).BorderBottom(1).PaddingVertical(5);

    internal static IContainer Table14Cell(IContainer c) =>
        c.BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).PaddingVertical(5);

    internal static IContainer Table15Header(IContainer c) =>
        c.DefaultTextStyle(x => x.FontSize(9).Bold()).BorderBottom(2).BorderColor(Colors.Black)
         .PaddingVertical(6);

    /// <summary>
    /// A shaded block has a background but no border, with 4 points of vertical and 6 of horizontal
    /// padding, so its text lines up with the 6-point horizontal inset of Table15Cell.
    /// </summary>
    internal static IContainer Table15Shaded(IContainer c) =>
        c.Background(Colors.Grey.Lighten4).PaddingVertical(4).PaddingHorizontal(6);

    internal static IContainer Table15Cell(IContainer c) =>
        c.BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).PaddingVertical(6)
         .PaddingHorizontal(6);

    /// <summary>
    /// Background is applied before padding, so the shading fills the 6-point padding as well as
    /// the text. The default text style is set last, but it still applies to whatever content goes
    /// inside.
    /// </summary>
    internal static IContainer Table16Header(IContainer c) =>
        c.BorderBottom(1).BorderColor(Colors.Black).Background(Colors.Grey.Lighten5)
         .PaddingVertical(6).PaddingHorizontal(6).DefaultTextStyle(x => x.FontSize(9).Bold());

    /// <summary>
    /// Same font size, weight and padding as Table14Header, and Table17Cell matches Table14Cell, so
    /// restyling one table leaves the other unchanged.
    /// </summary>
    internal static IContainer Table17Header(IContainer c) =>
        c.DefaultTextStyle(x => x.FontSize(10).Bold()).BorderBottom(1).PaddingVertical(5);

    internal static IContainer Table17Cell(IContainer c) =>
        c.BorderBottom(0.5f).BorderColor(Colors.Grey.Lighten2).PaddingVertical(5);
}
