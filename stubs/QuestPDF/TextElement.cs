/*
 * Lays text spans out in lines and draws them with SkiaSharp: TextEl resolves each span's style
 * over the inherited one, turns page-number spans into the environment's numbers, splits the text
 * at line breaks and after each run of spaces, and Place moves a word to a new line or breaks it
 * between characters when it is wider than the line. Measure and Draw each run Layout afresh for
 * the width they are given, and a line's height is its tallest ascent plus descent, times 1.1.
 * Draw aligns each line, lets Bidi order its words by direction and draws right-to-left words
 * shaped with HarfBuzz. Fonts caches one SKFont for each family, weight, slant and size and one
 * shaper for each typeface, and picks a fallback face for a word with a letter the cached font
 * lacks.
 */
using System.Collections.Concurrent;
using QuestPDF.Infrastructure;
using SkiaSharp;
using SkiaSharp.HarfBuzz;

namespace QuestPDF.Drawing
{
    internal enum SpanKind { Text, PageNumber, TotalPages }

    internal sealed class SpanPart
    {
        public SpanKind Kind;
        public string Text = "";
        public TextStyle Style = TextStyle.Default;
    }

    internal enum TextAlign { Start, Left, Center, Right }

    /// <summary>Spans laid out in lines: words wrap at spaces (or anywhere), lines keep the spans' styles.</summary>
    internal sealed class TextEl : Element
    {
        public readonly List<SpanPart> Spans = [];
        public TextStyle Style = TextStyle.Default;
        public TextAlign Align = TextAlign.Start;

        private sealed record Piece(string Text, SKFont Font, SKColor Color, float Width, bool Rtl);

        private sealed class Line
        {
            public readonly List<Piece> Pieces = [];
            public float Width, Ascent, Descent;
        }

        private List<Line> Layout(Env env, Inh inh, float width)
        {
            var lines = new List<Line> { new() };
            var baseStyle = Style.Over(inh.Style);
            foreach (var span in Spans)
            {
                var style = span.Style.Over(baseStyle);
                var text = span.Kind switch
                {
                    SpanKind.PageNumber => env.PageNumber.ToString(),
                    SpanKind.TotalPages => env.TotalPages.ToString(),
                    _ => span.Text ?? ""
                };
                var color = new SKColor(style.Color?.Hex ?? 0xFF000000u);
                var anywhere = style.Anywhere == true;
                var parts = text.Replace("\r\n", "\n").Split('\n');
                for (var p = 0; p < parts.Length; p++)
                {
                    if (p > 0) lines.Add(new Line());
                    foreach (var word in Words(parts[p]))
                        Place(lines, word, style, color, width, anywhere);
                }
            }
            foreach (var line in lines)
            {
                if (line.Pieces.Count == 0)
                {
                    var font = Fonts.Get(baseStyle, " ");
                    line.Ascent = -font.Metrics.Ascent;
                    line.Descent = font.Metrics.Descent;
                }
                // trailing spaces take no room at the end of a line
                if (line.Pieces.Count > 0)
                {
                    var last = line.Pieces[^1];
                    line.Width -= last.Width - Fonts.Measure(last.Font, last.Text.TrimEnd());
                }
            }
            return lines;
        }

        private static IEnumerable<string> Words(string text)
        {
            var start = 0;
            for (var i = 1; i <= text.Length; i++)
                if (i == text.Length || (text[i] != ' ' && text[i - 1] == ' '))
                {
                    yield return text[start..i];
                    start = i;
                }
        }

        private static void Place(List<Line> lines, string word, TextStyle style, SKColor color, float width, bool anywhere)
        {
            var font = Fonts.Get(style, word);
            var w = Fonts.Measure(font, word);
            var trimmed = Fonts.Measure(font, word.TrimEnd());
            var line = lines[^1];
            if (anywhere && line.Pieces.Count > 0 && line.Width + trimmed > width + 0.01f)
            {
                // wrap-anywhere fills the rest of the line with the word's first letters
                var fit = 0;
                while (fit < word.Length && line.Width + font.MeasureText(word[..(fit + 1)]) <= width) fit++;
                if (fit > 0)
                {
                    Add(line, word[..fit], font, color);
                    lines.Add(new Line());
                    Place(lines, word[fit..], style, color, width, anywhere);
                    return;
                }
            }
            if (line.Pieces.Count > 0 && line.Width + trimmed > width + 0.01f)
            {
                line = new Line();
                lines.Add(line);
            }
            if (trimmed > width + 0.01f && word.Trim().Length > 1)
            {
                // a word longer than the line is broken between characters
                var cut = 1;
                while (cut < word.Length && font.MeasureText(word[..(cut + 1)]) <= width) cut++;
                Add(line, word[..cut], font, color);
                lines.Add(new Line());
                Place(lines, word[cut..], style, color, width, anywhere);
                return;
            }
            Add(line, word, font, color, w);
        }

        private static void Add(Line line, string text, SKFont font, SKColor color, float? width = null)
        {
            var w = width ?? Fonts.Measure(font, text);
            line.Pieces.Add(new Piece(text, font, color, w, Bidi.IsRtl(text)));
            line.Width += w;
            line.Ascent = Math.Max(line.Ascent, -font.Metrics.Ascent);
            line.Descent = Math.Max(line.Descent, font.Metrics.Descent);
        }

        public override SKSize Measure(Env env, Inh inh, float width, float height)
        {
            var lines = Layout(env, inh, width);
            return new SKSize(Math.Min(width, lines.Max(l => l.Width)), lines.Sum(l => l.Ascent + l.Descent) * 1.1f);
        }

        public override void Draw(Env env, Inh inh, SKRect a)
        {
            if (env.Canvas is not { } c) return;
            var y = a.Top;
            foreach (var line in Layout(env, inh, a.Width))
            {
                var gap = line.Ascent + line.Descent;
                var baseline = y + gap * 0.05f + line.Ascent;
                var align = Align == TextAlign.Start ? (inh.Rtl ? TextAlign.Right : TextAlign.Left) : Align;
                var x = align switch
                {
                    TextAlign.Center => a.Left + (a.Width - line.Width) / 2,
                    TextAlign.Right => a.Right - line.Width,
                    _ => a.Left
                };
                foreach (var (piece, spaceLeft) in Bidi.Order(line.Pieces, inh.Rtl, p => p.Text))
                {
                    using var paint = new SKPaint { Color = piece.Color, IsAntialias = true };
                    var space = spaceLeft ? piece.Width - Fonts.Measure(piece.Font, piece.Text.TrimEnd()) : 0;
                    Fonts.DrawText(c, piece.Text, x + space, baseline, piece.Font, paint, piece.Rtl);
                    x += piece.Width;
                }
                y += gap * 1.1f;
            }
        }
    }

    internal static class Bidi
    {
        private static IEnumerable<T> Reverse<T>(this IEnumerable<T> items, bool reverse) => reverse ? items.Reverse() : items;

        public static bool IsRtl(string text) => text.Any(ch => ch is >= '\u0590' and <= '\u08FF' or >= '\uFB1D' and <= '\uFEFC');

        private static bool IsLtr(string text) => text.Any(char.IsLetterOrDigit) && !IsRtl(text);

        /// <summary>Visual order of a line's words (runs of the other direction reversed as a whole), each with
        /// whether its trailing space shows on its left: inside right-to-left runs, and after the last word of a
        /// run in the paragraph's direction's favour.</summary>
        public static IEnumerable<(T Item, bool SpaceLeft)> Order<T>(List<T> items, bool rtlBase, Func<T, string> textOf)
        {
            // words without letters or digits take the direction of the words around them, or the paragraph's
            var strong = items.Select(i => IsRtl(textOf(i)) ? true : IsLtr(textOf(i)) ? false : (bool?)null).ToList();
            var runs = new List<(bool Rtl, List<T> Items)>();
            for (var i = 0; i < items.Count; i++)
            {
                var before = strong.Take(i).LastOrDefault(d => d != null);
                var after = strong.Skip(i + 1).FirstOrDefault(d => d != null);
                var rtl = strong[i] ?? (before != null && before == after ? before.Value : rtlBase);
                if (runs.Count == 0 || runs[^1].Rtl != rtl) runs.Add((rtl, []));
                runs[^1].Items.Add(items[i]);
            }
            if (rtlBase) runs.Reverse();
            return runs.SelectMany(r => r.Items
                .Select((item, i) => (item, i == r.Items.Count - 1 ? rtlBase : r.Rtl))
                .Reverse(r.Rtl));
        }
    }

    /// <summary>Typefaces by family, weight and slant; a font that lacks a word's letters falls back to one that has them.</summary>
    internal static class Fonts
    {
        private static readonly ConcurrentDictionary<(string?, int, bool, float), SKFont> Cache = new();

        public static SKFont Get(TextStyle style, string text)
        {
            var key = (style.Family, style.Weight ?? 400, style.IsItalic == true, style.Size ?? 12);
            var font = Cache.GetOrAdd(key, k =>
            {
                var fs = new SKFontStyle(k.Item2, (int)SKFontStyleWidth.Normal, k.Item3 ? SKFontStyleSlant.Italic : SKFontStyleSlant.Upright);
                // the first of the named families that the system has, else the system's default face
                var face = (k.Item1 ?? "").Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries)
                    .Select(name => SKFontManager.Default.MatchFamily(name, fs))
                    .FirstOrDefault(t => t != null) ?? SKTypeface.FromFamilyName(null, fs) ?? SKTypeface.Default;
                return new SKFont(face, k.Item4) { Subpixel = true, LinearMetrics = true, Hinting = SKFontHinting.None };
            });
            var missing = text.FirstOrDefault(ch => !char.IsWhiteSpace(ch) && !font.ContainsGlyph(ch));
            if (missing == default) return font;
            var fallback = SKFontManager.Default.MatchCharacter(font.Typeface.FamilyName, font.Typeface.FontStyle, null, missing);
            return fallback == null ? font : new SKFont(fallback, font.Size) { Subpixel = true, LinearMetrics = true, Hinting = SKFontHinting.None };
        }

        private static readonly ConcurrentDictionary<SKTypeface, SKShaper> Shapers = new();

        private static SKShaper Shaper(SKFont font) => Shapers.GetOrAdd(font.Typeface, t => new SKShaper(t));

        /// <summary>Width of a word; right-to-left words are measured shaped (joined letters).</summary>
        public static float Measure(SKFont font, string text)
        {
            if (!Bidi.IsRtl(text)) return font.MeasureText(text);
            var trimmed = text.TrimEnd();
            return Shaper(font).Shape(trimmed, font).Width + font.MeasureText(text[trimmed.Length..]);
        }

        public static void DrawText(SKCanvas canvas, string text, float x, float y, SKFont font, SKPaint paint, bool rtl)
        {
            if (rtl)
                canvas.DrawShapedText(Shaper(font), text.TrimEnd(), x, y, SKTextAlign.Left, font, paint);
            else
                canvas.DrawText(text, x, y, SKTextAlign.Left, font, paint);
        }
    }
}
