/*
 * Builds the element tree behind the fluent calls: each call attaches an element to the container
 * it is given and returns the slot for the next call. Only the members listed here exist, and
 * several accept arguments they do not act on.
 */
using QuestPDF.Drawing;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using SkiaSharp;

namespace QuestPDF.Infrastructure
{
    public interface ITableCellContainer : IContainer
    {
    }
}

namespace QuestPDF.Fluent
{
    public class PageDescriptor
    {
        internal PageSize PageSize = PageSizes.A4;
        internal float Left, Top, Right, Bottom;
        internal Color? Color;
        internal TextStyle Style = TextStyle.Default;
        internal bool Rtl;
        internal readonly ContainerEl HeaderSlot = new(), ContentSlot = new(), FooterSlot = new();

        public void Size(PageSize pageSize) => PageSize = pageSize;
        public void Size(float width, float height, Unit unit = Unit.Point) => PageSize = new PageSize(width, height, unit);

        public void Margin(float value, Unit unit = Unit.Point) => Left = Top = Right = Bottom = value.ToPoints(unit);
        public void MarginHorizontal(float value, Unit unit = Unit.Point) => Left = Right = value.ToPoints(unit);
        public void MarginVertical(float value, Unit unit = Unit.Point) => Top = Bottom = value.ToPoints(unit);
        public void MarginTop(float value, Unit unit = Unit.Point) => Top = value.ToPoints(unit);
        public void MarginBottom(float value, Unit unit = Unit.Point) => Bottom = value.ToPoints(unit);
        public void MarginLeft(float value, Unit unit = Unit.Point) => Left = value.ToPoints(unit);
        public void MarginRight(float value, Unit unit = Unit.Point) => Right = value.ToPoints(unit);

        public void PageColor(Color color) => Color = color;
        public void DefaultTextStyle(TextStyle style) => Style = style.Over(Style);
        public void DefaultTextStyle(Func<TextStyle, TextStyle> handler) => Style = handler(TextStyle.Default).Over(Style);
        public void ContentFromRightToLeft() => Rtl = true;
        public void ContentFromLeftToRight() => Rtl = false;

        public IContainer Header() => HeaderSlot;
        public IContainer Content() => ContentSlot;
        public IContainer Footer() => FooterSlot;
    }

    /// <summary>The pages of a document, as <c>Document.Create</c> collects them.</summary>
    public class DocumentContainer : IDocumentContainer
    {
        internal readonly List<PageDescriptor> Pages = [];
    }

    public static class DocumentContainerExtensions
    {
        public static IDocumentContainer Page(this IDocumentContainer container, Action<PageDescriptor> handler)
        {
            var page = new PageDescriptor();
            handler(page);
            ((DocumentContainer)container).Pages.Add(page);
            return container;
        }
    }

    public class Document : IDocument
    {
        private readonly Action<IDocumentContainer> _content;

        private Document(Action<IDocumentContainer> content) => _content = content;

        public static Document Create(Action<IDocumentContainer> handler) => new(handler);

        public void Compose(IDocumentContainer container) => _content(container);
    }

    public class ColumnDescriptor
    {
        internal readonly ColumnEl Column = new();

        public void Spacing(float value, Unit unit = Unit.Point) => Column.Spacing = value.ToPoints(unit);

        public IContainer Item()
        {
            var item = new ContainerEl();
            Column.Items.Add(item);
            return item;
        }
    }

    public class RowDescriptor
    {
        internal readonly RowEl Row = new();

        public void Spacing(float value, Unit unit = Unit.Point) => Row.Spacing = value.ToPoints(unit);

        private IContainer Add(ItemKind kind, float size)
        {
            var item = new ContainerEl();
            Row.Items.Add((kind, size, item));
            return item;
        }

        public IContainer RelativeItem(float size = 1) => Add(ItemKind.Relative, size);
        public IContainer ConstantItem(float size, Unit unit = Unit.Point) => Add(ItemKind.Constant, size.ToPoints(unit));
        public IContainer AutoItem() => Add(ItemKind.Auto, 0);
    }

    public class TableColumnsDefinitionDescriptor
    {
        internal readonly TableEl Table;
        internal TableColumnsDefinitionDescriptor(TableEl table) => Table = table;

        public void ConstantColumn(float width, Unit unit = Unit.Point) => Table.Columns.Add((true, width.ToPoints(unit)));
        public void RelativeColumn(float width = 1) => Table.Columns.Add((false, width));
    }

    public class TableCellDescriptor
    {
        private readonly List<TableCell> _cells;
        internal TableCellDescriptor(List<TableCell> cells) => _cells = cells;

        public ITableCellContainer Cell()
        {
            var cell = new TableCell();
            _cells.Add(cell);
            return cell;
        }
    }

    public class TableDescriptor
    {
        internal readonly TableEl Table = new();

        public void ColumnsDefinition(Action<TableColumnsDefinitionDescriptor> handler) => handler(new TableColumnsDefinitionDescriptor(Table));
        public void Header(Action<TableCellDescriptor> handler) => handler(new TableCellDescriptor(Table.HeaderCells));
        public void Footer(Action<TableCellDescriptor> handler) => handler(new TableCellDescriptor(Table.FooterCells));

        public ITableCellContainer Cell() => new TableCellDescriptor(Table.Cells).Cell();
    }

    public class GridDescriptor
    {
        internal readonly TableEl Table = new();
        private int _columns = 12;

        public void Columns(int value = 12) => _columns = value;
        public void Spacing(float value, Unit unit = Unit.Point) { VerticalSpacing(value, unit); HorizontalSpacing(value, unit); }
        public void VerticalSpacing(float value, Unit unit = Unit.Point) => Table.VerticalSpacing = value.ToPoints(unit);
        public void HorizontalSpacing(float value, Unit unit = Unit.Point) => Table.HorizontalSpacing = value.ToPoints(unit);

        public IContainer Item(int columns = 1)
        {
            var cell = new TableCell { ColumnSpanValue = columns };
            Table.Cells.Add(cell);
            return cell;
        }

        internal TableEl Build()
        {
            Table.Columns.Clear();
            for (var i = 0; i < _columns; i++) Table.Columns.Add((false, 1));
            return Table;
        }
    }

    public static class ElementExtensions
    {
        private static T Attach<T>(this IContainer container, T element) where T : Element
            => ((ContainerEl)container).Set(element);

        private static T Decorate<T>(this IContainer container) where T : ContainerEl, new()
            => container as T ?? container.Attach(new T());

        public static void Element(this IContainer container, Action<IContainer> handler) => handler(container);

        public static IContainer Element(this IContainer container, Func<IContainer, IContainer> handler) => handler(container);

        public static void Column(this IContainer container, Action<ColumnDescriptor> handler)
        {
            var d = new ColumnDescriptor();
            handler(d);
            container.Attach(d.Column);
        }

        public static void Row(this IContainer container, Action<RowDescriptor> handler)
        {
            var d = new RowDescriptor();
            handler(d);
            container.Attach(d.Row);
        }

        public static void Table(this IContainer container, Action<TableDescriptor> handler)
        {
            var d = new TableDescriptor();
            handler(d);
            if (d.Table.Columns.Count == 0) d.Table.Columns.Add((false, 1));
            container.Attach(d.Table);
        }

        public static void Grid(this IContainer container, Action<GridDescriptor> handler)
        {
            var d = new GridDescriptor();
            handler(d);
            container.Attach(d.Build());
        }

        public static ITableCellContainer ColumnSpan(this ITableCellContainer cell, uint value)
        {
            ((TableCell)cell).ColumnSpanValue = (int)value;
            return cell;
        }

        /// <summary>
        /// The span value is ignored and the cell stays one row tall, unlike QuestPDF, where the
        /// cell covers the given number of rows.
        /// </summary>
        public static ITableCellContainer RowSpan(this ITableCellContainer cell, uint value) => cell;

        public static ITableCellContainer Row(this ITableCellContainer cell, uint value)
        {
            ((TableCell)cell).RowValue = (int)value;
            return cell;
        }

        public static ITableCellContainer Column(this ITableCellContainer cell, uint value)
        {
            ((TableCell)cell).ColumnValue = (int)value;
            return cell;
        }

        // padding
        private static IContainer Padding(IContainer c, float? l, float? t, float? r, float? b, Unit unit)
        {
            // When padding is chained onto an existing padding, the named sides are overwritten
            // here. QuestPDF instead adds each call's value to the side, so
            // Padding(5).PaddingLeft(10) gives a left padding of 10 here and 15 there.
            var p = c.Decorate<PaddingEl>();
            p.Left = l?.ToPoints(unit) ?? p.Left;
            p.Top = t?.ToPoints(unit) ?? p.Top;
            p.Right = r?.ToPoints(unit) ?? p.Right;
            p.Bottom = b?.ToPoints(unit) ?? p.Bottom;
            return p;
        }

        public static IContainer Padding(this IContainer c, float value, Unit unit = Unit.Point) => Padding(c, value, value, value, value, unit);
        public static IContainer PaddingHorizontal(this IContainer c, float value, Unit unit = Unit.Point) => Padding(c, value, null, value, null, unit);
        public static IContainer PaddingVertical(this IContainer c, float value, Unit unit = Unit.Point) => Padding(c, null, value, null, value, unit);
        public static IContainer PaddingTop(this IContainer c, float value, Unit unit = Unit.Point) => Padding(c, null, value, null, null, unit);
        public static IContainer PaddingBottom(this IContainer c, float value, Unit unit = Unit.Point) => Padding(c, null, null, null, value, unit);
        public static IContainer PaddingLeft(this IContainer c, float value, Unit unit = Unit.Point) => Padding(c, value, null, null, null, unit);
        public static IContainer PaddingRight(this IContainer c, float value, Unit unit = Unit.Point) => Padding(c, null, null, value, null, unit);

        // borders and background
        private static IContainer Border(IContainer c, float? l, float? t, float? r, float? b)
        {
            var e = c.Decorate<BorderEl>();
            e.Left = l ?? e.Left;
            e.Top = t ?? e.Top;
            e.Right = r ?? e.Right;
            e.Bottom = b ?? e.Bottom;
            return e;
        }

        public static IContainer Border(this IContainer c, float value) => Border(c, value, value, value, value);
        public static IContainer BorderTop(this IContainer c, float value) => Border(c, null, value, null, null);
        public static IContainer BorderBottom(this IContainer c, float value) => Border(c, null, null, null, value);
        public static IContainer BorderLeft(this IContainer c, float value) => Border(c, value, null, null, null);
        public static IContainer BorderRight(this IContainer c, float value) => Border(c, null, null, value, null);

        public static IContainer BorderColor(this IContainer c, Color color)
        {
            var e = c.Decorate<BorderEl>();
            e.Color = color;
            return e;
        }

        public static IContainer Background(this IContainer c, Color color)
        {
            var e = c.Attach(new BackgroundEl());
            e.Color = color;
            return e;
        }

        // alignment
        private static IContainer Align(IContainer c, HAlign? h, VAlign? v)
        {
            var e = c.Decorate<AlignEl>();
            e.H = h ?? e.H;
            e.V = v ?? e.V;
            return e;
        }

        public static IContainer AlignLeft(this IContainer c) => Align(c, HAlign.Left, null);
        public static IContainer AlignCenter(this IContainer c) => Align(c, HAlign.Center, null);
        public static IContainer AlignRight(this IContainer c) => Align(c, HAlign.Right, null);
        public static IContainer AlignTop(this IContainer c) => Align(c, null, VAlign.Top);
        public static IContainer AlignMiddle(this IContainer c) => Align(c, null, VAlign.Middle);
        public static IContainer AlignBottom(this IContainer c) => Align(c, null, VAlign.Bottom);

        // size
        private static IContainer Size(IContainer c, Action<SizeEl> set)
        {
            var e = c.Decorate<SizeEl>();
            set(e);
            return e;
        }

        public static IContainer Width(this IContainer c, float value, Unit unit = Unit.Point) => Size(c, e => e.Width = value.ToPoints(unit));
        public static IContainer MinWidth(this IContainer c, float value, Unit unit = Unit.Point) => Size(c, e => e.MinWidth = value.ToPoints(unit));
        public static IContainer MaxWidth(this IContainer c, float value, Unit unit = Unit.Point) => Size(c, e => e.MaxWidth = value.ToPoints(unit));
        public static IContainer Height(this IContainer c, float value, Unit unit = Unit.Point) => Size(c, e => e.Height = value.ToPoints(unit));
        public static IContainer MinHeight(this IContainer c, float value, Unit unit = Unit.Point) => Size(c, e => e.MinHeight = value.ToPoints(unit));
        public static IContainer MaxHeight(this IContainer c, float value, Unit unit = Unit.Point) => Size(c, e => e.MaxHeight = value.ToPoints(unit));

        public static IContainer ScaleToFit(this IContainer c) => c.Attach(new ScaleToFitEl());

        // style and direction
        public static IContainer DefaultTextStyle(this IContainer c, TextStyle style)
        {
            var e = c.Attach(new StyleEl());
            e.Style = style;
            return e;
        }

        public static IContainer DefaultTextStyle(this IContainer c, Func<TextStyle, TextStyle> handler)
            => c.DefaultTextStyle(handler(TextStyle.Default));

        public static IContainer ContentFromRightToLeft(this IContainer c) => c.Attach(new DirectionEl { Rtl = true });
        public static IContainer ContentFromLeftToRight(this IContainer c) => c.Attach(new DirectionEl { Rtl = false });

        // lines and images
        public static LineDescriptor LineHorizontal(this IContainer c, float size, Unit unit = Unit.Point)
            => new(c.Attach(new LineEl { Thickness = size.ToPoints(unit) }));

        /// <summary>
        /// An empty byte array leaves an empty image place instead of an error. QuestPDF rejects
        /// image data that it cannot decode.
        /// </summary>
        public static ImageDescriptor Image(this IContainer c, byte[] imageData)
            => new(c.Attach(new ImageEl { Image = imageData is { Length: > 0 } ? SKImage.FromEncodedData(imageData) : null }));

        /// <summary>An image file; a path that names no file leaves the place empty.</summary>
        public static ImageDescriptor Image(this IContainer c, string filePath)
            => new(c.Attach(new ImageEl { Image = File.Exists(filePath) ? SKImage.FromEncodedData(filePath) : null }));

        public static ImageDescriptor Image(this IContainer c, Stream stream)
            => new(c.Attach(new ImageEl { Image = SKImage.FromEncodedData(stream) }));

        // text
        public static TextBlockDescriptor Text(this IContainer c, string? text)
        {
            var e = c.Attach(new TextEl());
            var span = new SpanPart { Text = text ?? "" };
            e.Spans.Add(span);
            return new TextBlockDescriptor(e, span);
        }

        public static TextBlockDescriptor Text(this IContainer c, object? text) => c.Text(text?.ToString());

        public static void Text(this IContainer c, Action<TextDescriptor> handler)
        {
            var d = new TextDescriptor(c.Attach(new TextEl()));
            handler(d);
        }

        /// <summary>"page / total" as one line of text.</summary>
        public static void PageNumberWithTotal(this IContainer c) => c.Text(t =>
        {
            t.CurrentPageNumber();
            t.Span(" / ");
            t.TotalPages();
        });
    }

    public class LineDescriptor
    {
        private readonly LineEl _line;
        internal LineDescriptor(LineEl line) => _line = line;

        public LineDescriptor LineColor(Color color)
        {
            _line.Color = color;
            return this;
        }
    }

    public class ImageDescriptor
    {
        private readonly ImageEl _image;
        internal ImageDescriptor(ImageEl image) => _image = image;

        public ImageDescriptor FitArea()
        {
            _image.Fit = ImageFit.Area;
            return this;
        }

        public ImageDescriptor FitWidth()
        {
            _image.Fit = ImageFit.Width;
            return this;
        }
    }

    public class TextSpanDescriptor
    {
        internal readonly SpanPart Span;
        internal TextSpanDescriptor(SpanPart span) => Span = span;
    }

    public class TextPageNumberDescriptor : TextSpanDescriptor
    {
        internal TextPageNumberDescriptor(SpanPart span) : base(span) { }
    }

    /// <summary>A text block with one span (<c>container.Text("...")</c>): span style and block alignment.</summary>
    public class TextBlockDescriptor : TextSpanDescriptor
    {
        private readonly TextEl _text;
        internal TextBlockDescriptor(TextEl text, SpanPart span) : base(span) => _text = text;

        public TextBlockDescriptor AlignLeft() { _text.Align = TextAlign.Left; return this; }
        public TextBlockDescriptor AlignCenter() { _text.Align = TextAlign.Center; return this; }
        public TextBlockDescriptor AlignRight() { _text.Align = TextAlign.Right; return this; }
    }

    public class TextDescriptor
    {
        private readonly TextEl _text;
        internal TextDescriptor(TextEl text) => _text = text;

        private SpanPart Add(SpanKind kind, string text = "")
        {
            var span = new SpanPart { Kind = kind, Text = text };
            _text.Spans.Add(span);
            return span;
        }

        public TextSpanDescriptor Span(string? text) => new(Add(SpanKind.Text, text ?? ""));
        public TextSpanDescriptor Line(string? text) => new(Add(SpanKind.Text, (text ?? "") + "\n"));
        public TextPageNumberDescriptor CurrentPageNumber() => new(Add(SpanKind.PageNumber));
        public TextPageNumberDescriptor TotalPages() => new(Add(SpanKind.TotalPages));

        public void DefaultTextStyle(TextStyle style) => _text.Style = style;
        public void DefaultTextStyle(Func<TextStyle, TextStyle> handler) => _text.Style = handler(TextStyle.Default);

        public void AlignLeft() => _text.Align = TextAlign.Left;
        public void AlignCenter() => _text.Align = TextAlign.Center;
        public void AlignRight() => _text.Align = TextAlign.Right;
    }

    public static class TextStyleExtensions
    {
        public static TextStyle FontSize(this TextStyle s, float value) => s.With(size: value);
        public static TextStyle FontColor(this TextStyle s, Color value) => s.With(color: value);
        public static TextStyle FontFamily(this TextStyle s, params string[] values) => s.With(family: string.Join(",", values));
        public static TextStyle Bold(this TextStyle s) => s.With(weight: 700);
        public static TextStyle SemiBold(this TextStyle s) => s.With(weight: 600);
        public static TextStyle ExtraBold(this TextStyle s) => s.With(weight: 800);
        public static TextStyle Italic(this TextStyle s, bool value = true) => s.With(italic: value);
        public static TextStyle WrapAnywhere(this TextStyle s, bool value = true) => s.With(anywhere: value);
    }

    public static class TextSpanDescriptorExtensions
    {
        private static T Style<T>(T d, Func<TextStyle, TextStyle> change) where T : TextSpanDescriptor
        {
            d.Span.Style = change(d.Span.Style);
            return d;
        }

        public static T FontSize<T>(this T d, float value) where T : TextSpanDescriptor => Style(d, s => s.FontSize(value));
        public static T FontColor<T>(this T d, Color value) where T : TextSpanDescriptor => Style(d, s => s.FontColor(value));
        public static T FontFamily<T>(this T d, params string[] values) where T : TextSpanDescriptor => Style(d, s => s.FontFamily(values));
        public static T Bold<T>(this T d) where T : TextSpanDescriptor => Style(d, s => s.Bold());
        public static T SemiBold<T>(this T d) where T : TextSpanDescriptor => Style(d, s => s.SemiBold());
        public static T ExtraBold<T>(this T d) where T : TextSpanDescriptor => Style(d, s => s.ExtraBold());
        public static T Italic<T>(this T d, bool value = true) where T : TextSpanDescriptor => Style(d, s => s.Italic(value));
        public static T WrapAnywhere<T>(this T d, bool value = true) where T : TextSpanDescriptor => Style(d, s => s.WrapAnywhere(value));
        public static T Style<T>(this T d, TextStyle style) where T : TextSpanDescriptor => Style(d, s => style.Over(s));
    }
}

namespace QuestPDF.Drawing
{
    internal sealed class TableCell : ContainerEl, ITableCellContainer
    {
        public int ColumnSpanValue = 1;
        public int? RowValue, ColumnValue;
    }
}
