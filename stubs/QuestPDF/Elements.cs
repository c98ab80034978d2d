/*
 * Lays out elements in two passes, measuring and then drawing onto a SkiaSharp canvas, and cuts
 * content into blocks that pagination places whole. Unlike QuestPDF, which continues a long text
 * on the next page, this stub never breaks an element below the block level, so a paragraph stays
 * in one piece.
 */
using QuestPDF.Infrastructure;
using SkiaSharp;

namespace QuestPDF.Drawing
{
    /// <summary>Options of the barcode bridge (<c>BarcodeCode128</c>, <c>Barcode</c>) the documents call.</summary>
    public class BarcodeRenderOptions
    {
        public bool IncludeContentAsText { get; set; } = true;
    }

    /// <summary>Drawing state of one pass: the canvas (null while measuring) and the page numbers.</summary>
    internal sealed class Env
    {
        public SKCanvas? Canvas;
        public int PageNumber = 1;
        public int TotalPages = 1;
    }

    /// <summary>What an element inherits from its parents: the text style and the direction.</summary>
    internal readonly record struct Inh(TextStyle Style, bool Rtl);

    /// <summary>A horizontal slice of content that pagination places whole; <see cref="Header"/> repeats on new pages.</summary>
    internal sealed class Block
    {
        public float Height;
        public Action<Env, float, float> Draw = (_, _, _) => { };
        public Block? Header;

        public static Block Of(Element element, Inh inh, float width)
        {
            var size = element.Measure(new Env(), inh, width, float.PositiveInfinity);
            return new Block
            {
                Height = size.Height,
                Draw = (env, x, y) => element.Draw(env, inh, new SKRect(x, y, x + width, y + size.Height))
            };
        }

        public static Block Space(float height) => new() { Height = height };

        /// <summary>Maps every block (and the headers they share) once.</summary>
        public static List<Block> Map(List<Block> blocks, Func<Block, bool, bool, Block> map)
        {
            var headers = new Dictionary<Block, Block>();
            var result = new List<Block>();
            for (var i = 0; i < blocks.Count; i++)
            {
                var b = map(blocks[i], i == 0, i == blocks.Count - 1);
                if (blocks[i].Header is { } h)
                {
                    if (!headers.TryGetValue(h, out var mh))
                        headers[h] = mh = map(h, false, false);
                    b.Header = mh;
                }
                result.Add(b);
            }
            return result;
        }
    }

    internal abstract class Element
    {
        /// <summary>Natural size within the available width and height.</summary>
        public abstract SKSize Measure(Env env, Inh inh, float width, float height);

        public abstract void Draw(Env env, Inh inh, SKRect area);

        /// <summary>Slices for pagination; by default the element is one slice.</summary>
        public virtual List<Block> Split(Inh inh, float width) => [Block.Of(this, inh, width)];
    }

    /// <summary>A slot that holds one child; the decorations below are slots too, so chained calls reach them.</summary>
    internal class ContainerEl : Element, IContainer
    {
        public Element? Child;

        public virtual Inh Pass(Inh inh) => inh;

        public override SKSize Measure(Env env, Inh inh, float width, float height)
            => Child?.Measure(env, Pass(inh), width, height) ?? SKSize.Empty;

        public override void Draw(Env env, Inh inh, SKRect area) => Child?.Draw(env, Pass(inh), area);

        public override List<Block> Split(Inh inh, float width) => Child?.Split(Pass(inh), width) ?? [];

        public T Set<T>(T child) where T : Element
        {
            Child = child;
            return child;
        }
    }

    internal sealed class PaddingEl : ContainerEl
    {
        public float Left, Top, Right, Bottom;

        public override SKSize Measure(Env env, Inh inh, float width, float height)
        {
            var s = base.Measure(env, inh, Math.Max(0, width - Left - Right), Math.Max(0, height - Top - Bottom));
            return new SKSize(s.Width + Left + Right, s.Height + Top + Bottom);
        }

        public override void Draw(Env env, Inh inh, SKRect a)
            => base.Draw(env, inh, new SKRect(a.Left + Left, a.Top + Top, a.Right - Right, a.Bottom - Bottom));

        public override List<Block> Split(Inh inh, float width)
        {
            var inner = base.Split(inh, Math.Max(0, width - Left - Right));
            if (inner.Count <= 1) return [Block.Of(this, inh, width)];
            var result = Block.Map(inner, (b, _, _) => new Block
            {
                Height = b.Height,
                Draw = (env, x, y) => b.Draw(env, x + Left, y)
            });
            if (Top > 0) result.Insert(0, Block.Space(Top));
            if (Bottom > 0) result.Add(Block.Space(Bottom));
            return result;
        }
    }

    internal sealed class BorderEl : ContainerEl
    {
        public float Left, Top, Right, Bottom;
        public Color Color = new(0xFF000000u);

        public override void Draw(Env env, Inh inh, SKRect a)
        {
            base.Draw(env, inh, a);
            Lines(env, a, true, true);
        }

        private void Lines(Env env, SKRect a, bool top, bool bottom)
        {
            if (env.Canvas is not { } c) return;
            using var paint = Paint.Fill(Color);
            if (Left > 0) c.DrawRect(new SKRect(a.Left - Left / 2, a.Top, a.Left + Left / 2, a.Bottom), paint);
            if (Right > 0) c.DrawRect(new SKRect(a.Right - Right / 2, a.Top, a.Right + Right / 2, a.Bottom), paint);
            if (top && Top > 0) c.DrawRect(new SKRect(a.Left, a.Top - Top / 2, a.Right, a.Top + Top / 2), paint);
            if (bottom && Bottom > 0) c.DrawRect(new SKRect(a.Left, a.Bottom - Bottom / 2, a.Right, a.Bottom + Bottom / 2), paint);
        }

        public override List<Block> Split(Inh inh, float width)
        {
            var inner = base.Split(inh, width);
            if (inner.Count <= 1) return [Block.Of(this, inh, width)];
            return Block.Map(inner, (b, first, last) => new Block
            {
                Height = b.Height,
                Draw = (env, x, y) =>
                {
                    b.Draw(env, x, y);
                    Lines(env, new SKRect(x, y, x + width, y + b.Height), first, last);
                }
            });
        }
    }

    internal sealed class BackgroundEl : ContainerEl
    {
        public Color Color;

        public override void Draw(Env env, Inh inh, SKRect a)
        {
            Fill(env, a);
            base.Draw(env, inh, a);
        }

        private void Fill(Env env, SKRect a)
        {
            if (env.Canvas is not { } c) return;
            using var paint = Paint.Fill(Color);
            c.DrawRect(a, paint);
        }

        public override List<Block> Split(Inh inh, float width)
        {
            var inner = base.Split(inh, width);
            if (inner.Count <= 1) return [Block.Of(this, inh, width)];
            return Block.Map(inner, (b, _, _) => new Block
            {
                Height = b.Height,
                Draw = (env, x, y) =>
                {
                    Fill(env, new SKRect(x, y, x + width, y + b.Height));
                    b.Draw(env, x, y);
                }
            });
        }
    }

    internal enum HAlign { None, Left, Center, Right }
    internal enum VAlign { None, Top, Middle, Bottom }

    internal sealed class AlignEl : ContainerEl
    {
        public HAlign H;
        public VAlign V;

        public override void Draw(Env env, Inh inh, SKRect a)
        {
            var s = base.Measure(env, inh, a.Width, a.Height);
            var w = H == HAlign.None ? a.Width : Math.Min(s.Width, a.Width);
            var h = V == VAlign.None ? a.Height : Math.Min(s.Height, a.Height);
            var x = H switch { HAlign.Center => a.Left + (a.Width - w) / 2, HAlign.Right => a.Right - w, _ => a.Left };
            var y = V switch { VAlign.Middle => a.Top + (a.Height - h) / 2, VAlign.Bottom => a.Bottom - h, _ => a.Top };
            base.Draw(env, inh, new SKRect(x, y, x + w, y + h));
        }

        public override List<Block> Split(Inh inh, float width)
        {
            var inner = base.Split(inh, width);
            return inner.Count <= 1 ? [Block.Of(this, inh, width)] : inner;
        }
    }

    internal sealed class SizeEl : ContainerEl
    {
        public float? Width, MinWidth, MaxWidth, Height, MinHeight, MaxHeight;

        private float W(float available) => Width ?? Math.Min(available, MaxWidth ?? float.PositiveInfinity);
        private float H(float available) => Height ?? Math.Min(available, MaxHeight ?? float.PositiveInfinity);

        public override SKSize Measure(Env env, Inh inh, float width, float height)
        {
            var s = base.Measure(env, inh, W(width), H(height));
            var w = Width ?? Math.Clamp(s.Width, MinWidth ?? 0, MaxWidth ?? float.PositiveInfinity);
            var h = Height ?? Math.Clamp(s.Height, MinHeight ?? 0, MaxHeight ?? float.PositiveInfinity);
            return new SKSize(w, h);
        }

        public override void Draw(Env env, Inh inh, SKRect a)
        {
            var w = Width ?? Math.Min(a.Width, MaxWidth ?? float.PositiveInfinity);
            var h = Height ?? Math.Min(a.Height, MaxHeight ?? float.PositiveInfinity);
            env.Canvas?.Save();
            env.Canvas?.ClipRect(new SKRect(a.Left, a.Top, a.Left + w, a.Top + h));
            base.Draw(env, inh, new SKRect(a.Left, a.Top, a.Left + w, a.Top + h));
            env.Canvas?.Restore();
        }

        public override List<Block> Split(Inh inh, float width)
        {
            if (Width != null || MaxWidth != null || Height != null || MaxHeight != null || MinHeight != null)
                return [Block.Of(this, inh, width)];
            return base.Split(inh, width);
        }
    }

    internal sealed class StyleEl : ContainerEl
    {
        public TextStyle Style = TextStyle.Default;
        public override Inh Pass(Inh inh) => inh with { Style = Style.Over(inh.Style) };
    }

    internal sealed class DirectionEl : ContainerEl
    {
        public bool Rtl;
        public override Inh Pass(Inh inh) => inh with { Rtl = Rtl };
    }

    /// <summary>Shrinks its content when it is taller than the space it is given.</summary>
    internal sealed class ScaleToFitEl : ContainerEl
    {
        public override SKSize Measure(Env env, Inh inh, float width, float height)
        {
            var s = base.Measure(env, inh, width, float.PositiveInfinity);
            return new SKSize(s.Width, Math.Min(s.Height, height));
        }

        public override void Draw(Env env, Inh inh, SKRect a)
        {
            var s = base.Measure(env, inh, a.Width, float.PositiveInfinity);
            if (s.Height <= a.Height || env.Canvas is not { } c || s.Height <= 0)
            {
                base.Draw(env, inh, a);
                return;
            }
            var k = a.Height / s.Height;
            c.Save();
            c.Translate(a.Left, a.Top);
            c.Scale(k);
            base.Draw(env, inh, new SKRect(0, 0, a.Width / k, s.Height));
            c.Restore();
        }

        public override List<Block> Split(Inh inh, float width) => [Block.Of(this, inh, width)];
    }

    internal sealed class LineEl : Element
    {
        public float Thickness;
        public Color Color = new(0xFF000000u);

        public override SKSize Measure(Env env, Inh inh, float width, float height) => new(width, Thickness);

        public override void Draw(Env env, Inh inh, SKRect a)
        {
            if (env.Canvas is not { } c) return;
            using var paint = Paint.Fill(Color);
            c.DrawRect(new SKRect(a.Left, a.Top, a.Right, a.Top + Thickness), paint);
        }
    }

    internal enum ImageFit { Width, Area }

    internal sealed class ImageEl : Element
    {
        public SKImage? Image;
        public ImageFit Fit = ImageFit.Width;

        private SKSize Fitted(float width, float height)
        {
            if (Image is null || Image.Width == 0 || Image.Height == 0) return SKSize.Empty;
            var k = width / Image.Width;
            if (!float.IsInfinity(height) && Image.Height * k > height) k = height / Image.Height;
            return new SKSize(Image.Width * k, Image.Height * k);
        }

        public override SKSize Measure(Env env, Inh inh, float width, float height) => Fitted(width, height);

        public override void Draw(Env env, Inh inh, SKRect a)
        {
            if (env.Canvas is not { } c || Image is null) return;
            var s = Fitted(a.Width, a.Height);
            var x = Fit == ImageFit.Area ? a.Left + (a.Width - s.Width) / 2 : a.Left;
            var y = Fit == ImageFit.Area ? a.Top + (a.Height - s.Height) / 2 : a.Top;
            c.DrawImage(Image, new SKRect(x, y, x + s.Width, y + s.Height),
                new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear));
        }
    }

    internal sealed class ColumnEl : Element
    {
        public readonly List<ContainerEl> Items = [];
        public float Spacing;

        public override SKSize Measure(Env env, Inh inh, float width, float height)
        {
            float w = 0, h = 0;
            for (var i = 0; i < Items.Count; i++)
            {
                var s = Items[i].Measure(env, inh, width, float.PositiveInfinity);
                w = Math.Max(w, s.Width);
                h += s.Height + (i > 0 ? Spacing : 0);
            }
            return new SKSize(w, h);
        }

        public override void Draw(Env env, Inh inh, SKRect a)
        {
            var y = a.Top;
            foreach (var item in Items)
            {
                var s = item.Measure(env, inh, a.Width, float.PositiveInfinity);
                item.Draw(env, inh, new SKRect(a.Left, y, a.Right, y + s.Height));
                y += s.Height + Spacing;
            }
        }

        public override List<Block> Split(Inh inh, float width)
        {
            var result = new List<Block>();
            for (var i = 0; i < Items.Count; i++)
            {
                if (i > 0 && Spacing > 0) result.Add(Block.Space(Spacing));
                result.AddRange(Items[i].Split(inh, width));
            }
            return result;
        }
    }

    internal enum ItemKind { Relative, Constant, Auto }

    internal sealed class RowEl : Element
    {
        public readonly List<(ItemKind Kind, float Size, ContainerEl Item)> Items = [];
        public float Spacing;

        private float[] Widths(Env env, Inh inh, float width)
        {
            var widths = new float[Items.Count];
            var free = width - Spacing * Math.Max(0, Items.Count - 1);
            float weights = 0;
            for (var i = 0; i < Items.Count; i++)
            {
                var (kind, size, item) = Items[i];
                if (kind == ItemKind.Constant) widths[i] = size;
                else if (kind == ItemKind.Auto) widths[i] = item.Measure(env, inh, Math.Max(0, free), float.PositiveInfinity).Width;
                else weights += size;
                if (kind != ItemKind.Relative) free -= widths[i];
            }
            for (var i = 0; i < Items.Count; i++)
                if (Items[i].Kind == ItemKind.Relative)
                    widths[i] = weights > 0 ? Math.Max(0, free) * Items[i].Size / weights : 0;
            return widths;
        }

        public override SKSize Measure(Env env, Inh inh, float width, float height)
        {
            var widths = Widths(env, inh, width);
            float h = 0;
            for (var i = 0; i < Items.Count; i++)
                h = Math.Max(h, Items[i].Item.Measure(env, inh, widths[i], height).Height);
            var natural = Items.Any(i => i.Kind == ItemKind.Relative)
                ? width
                : widths.Sum() + Spacing * Math.Max(0, Items.Count - 1);
            return new SKSize(Math.Min(width, natural), h);
        }

        public override void Draw(Env env, Inh inh, SKRect a)
        {
            var widths = Widths(env, inh, a.Width);
            var x = inh.Rtl ? a.Right : a.Left;
            for (var i = 0; i < Items.Count; i++)
            {
                var left = inh.Rtl ? x - widths[i] : x;
                Items[i].Item.Draw(env, inh, new SKRect(left, a.Top, left + widths[i], a.Bottom));
                x += (inh.Rtl ? -1 : 1) * (widths[i] + Spacing);
            }
        }
    }

    /// <summary>Cells placed in columns (tables and grids): rows of cells, each cell spanning columns.</summary>
    internal sealed class TableEl : Element
    {
        public readonly List<(bool Constant, float Size)> Columns = [];
        public readonly List<TableCell> HeaderCells = [], Cells = [], FooterCells = [];
        public float HorizontalSpacing, VerticalSpacing;

        private float[] ColumnWidths(float width)
        {
            var free = width - HorizontalSpacing * Math.Max(0, Columns.Count - 1) - Columns.Where(c => c.Constant).Sum(c => c.Size);
            var weights = Columns.Where(c => !c.Constant).Sum(c => c.Size);
            return Columns.Select(c => c.Constant ? c.Size : weights > 0 ? Math.Max(0, free) * c.Size / weights : 0).ToArray();
        }

        /// <summary>Groups the cells into rows by their column spans (or their given row and column).</summary>
        private List<List<(int Col, TableCell Cell)>> Rows(List<TableCell> cells)
        {
            var rows = new List<List<(int, TableCell)>>();
            int row = 0, col = 0;
            foreach (var cell in cells)
            {
                var span = Math.Clamp(cell.ColumnSpanValue, 1, Math.Max(1, Columns.Count));
                if (cell.RowValue is { } r) { row = r - 1; col = 0; }
                if (cell.ColumnValue is { } c) col = c - 1;
                if (col + span > Columns.Count && col > 0) { row++; col = 0; }
                while (rows.Count <= row) rows.Add([]);
                rows[row].Add((col, cell));
                col += span;
                if (col >= Columns.Count) { row++; col = 0; }
            }
            return rows;
        }

        private (float X, float W) Span(float[] widths, int col, int span, float width, bool rtl)
        {
            float x = 0;
            for (var i = 0; i < col && i < widths.Length; i++) x += widths[i] + HorizontalSpacing;
            float w = 0;
            for (var i = col; i < col + span && i < widths.Length; i++) w += widths[i] + (i > col ? HorizontalSpacing : 0);
            return (rtl ? width - x - w : x, w);
        }

        private Block RowBlock(List<(int Col, TableCell Cell)> row, Inh inh, float width, float[] widths)
        {
            var env = new Env();
            float h = 0;
            foreach (var (col, cell) in row)
                h = Math.Max(h, cell.Measure(env, inh, Span(widths, col, Math.Max(1, cell.ColumnSpanValue), width, false).W, float.PositiveInfinity).Height);
            return new Block
            {
                Height = h,
                Draw = (e, x, y) =>
                {
                    foreach (var (col, cell) in row)
                    {
                        var (cx, cw) = Span(widths, col, Math.Max(1, cell.ColumnSpanValue), width, inh.Rtl);
                        cell.Draw(e, inh, new SKRect(x + cx, y, x + cx + cw, y + h));
                    }
                }
            };
        }

        private static Block Stack(List<Block> blocks) => new()
        {
            Height = blocks.Sum(b => b.Height),
            Draw = (e, x, y) =>
            {
                foreach (var b in blocks) { b.Draw(e, x, y); y += b.Height; }
            }
        };

        public override List<Block> Split(Inh inh, float width)
        {
            var widths = ColumnWidths(width);
            var result = new List<Block>();
            Block? header = HeaderCells.Count > 0
                ? Stack(Rows(HeaderCells).Select(r => RowBlock(r, inh, width, widths)).ToList())
                : null;
            if (header != null) result.Add(header);
            var rows = Rows(Cells);
            for (var i = 0; i < rows.Count; i++)
            {
                if (i > 0 && VerticalSpacing > 0) result.Add(new Block { Height = VerticalSpacing, Header = header });
                var b = RowBlock(rows[i], inh, width, widths);
                b.Header = header;
                result.Add(b);
            }
            // Footer cells form one block at the very end of the table. QuestPDF repeats the table
            // footer on each page the table spans, but this stub draws it only once, after the
            // last row.
            if (FooterCells.Count > 0)
                result.Add(Stack(Rows(FooterCells).Select(r => RowBlock(r, inh, width, widths)).ToList()));
            return result;
        }

        public override SKSize Measure(Env env, Inh inh, float width, float height)
            => new(width, Split(inh, width).Sum(b => b.Height));

        public override void Draw(Env env, Inh inh, SKRect a)
        {
            var y = a.Top;
            foreach (var b in Split(inh, a.Width)) { b.Draw(env, a.Left, y); y += b.Height; }
        }
    }

    internal static class Paint
    {
        public static SKPaint Fill(Color color) => new()
        {
            Color = new SKColor(color.Hex), Style = SKPaintStyle.Fill, IsAntialias = true
        };
    }
}
