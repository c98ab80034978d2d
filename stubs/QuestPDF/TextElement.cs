using System.Collections.Concurrent;
using QuestPDF.Infrastructure;
using SkiaSharp;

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
                    line.Width -= last.Width - last.Font.MeasureText(last.Text.TrimEnd());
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
            var w = font.MeasureText(word);
            var trimmed = font.MeasureText(word.TrimEnd());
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
            var w = width ?? font.MeasureText(text);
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
                foreach (var piece in Bidi.Order(line.Pieces, inh.Rtl, p => p.Text))
                {
                    using var paint = new SKPaint { Color = piece.Color, IsAntialias = true };
                    Fonts.DrawText(c, piece.Text, x, baseline, piece.Font, paint, piece.Rtl);
                    x += piece.Width;
                }
                y += gap * 1.1f;
            }
        }
    }

    internal static class Bidi
    {
        public static bool IsRtl(string text) => text.Any(ch => ch is >= '\u0590' and <= '\u08FF' or >= '\uFB1D' and <= '\uFEFC');

        private static bool IsLtr(string text) => text.Any(char.IsLetterOrDigit) && !IsRtl(text);

        /// <summary>Visual order of a line's words: runs of the other direction are reversed as a whole.</summary>
        public static IEnumerable<T> Order<T>(List<T> items, bool rtlBase, Func<T, string> textOf)
        {
            var runs = new List<(bool Rtl, List<T> Items)>();
            foreach (var item in items)
            {
                var text = textOf(item);
                var rtl = IsRtl(text) || (!IsLtr(text) && (runs.Count == 0 ? rtlBase : runs[^1].Rtl));
                if (runs.Count == 0 || runs[^1].Rtl != rtl) runs.Add((rtl, []));
                runs[^1].Items.Add(item);
            }
            if (rtlBase) runs.Reverse();
            return runs.SelectMany(r => r.Rtl ? Enumerable.Reverse(r.Items) : r.Items);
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
                var face = SKTypeface.FromFamilyName(k.Item1, fs) ?? SKTypeface.Default;
                return new SKFont(face, k.Item4) { Subpixel = true, LinearMetrics = true, Hinting = SKFontHinting.None };
            });
            var missing = text.FirstOrDefault(ch => !char.IsWhiteSpace(ch) && !font.ContainsGlyph(ch));
            if (missing == default) return font;
            var fallback = SKFontManager.Default.MatchCharacter(style.Family, font.Typeface.FontStyle, null, missing);
            return fallback == null ? font : new SKFont(fallback, font.Size) { Subpixel = true, LinearMetrics = true, Hinting = SKFontHinting.None };
        }

        public static void DrawText(SKCanvas canvas, string text, float x, float y, SKFont font, SKPaint paint, bool rtl)
        {
            // right-to-left words are drawn with their letters in visual order
            var shown = rtl ? new string(text.TrimEnd().Reverse().ToArray()) : text;
            canvas.DrawText(shown, x, y, SKTextAlign.Left, font, paint);
        }
    }
}
