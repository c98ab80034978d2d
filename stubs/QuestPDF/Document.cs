// Stand-in for the QuestPDF package (document layout), which is not served here. Written from the
// desktop's callers only: it offers exactly the fluent members the documents call (Document.Create,
// Page, Header/Content/Footer, Column/Row/Table/Grid, Text/Span, Image, Padding, Border, Align...,
// PageSizes, Colors, Settings.License) and lays them out plainly: column items top to bottom, row
// items side by side, table cells in their columns, text wrapped at spaces, content that does not fit
// on a page continued on the next one (table headers repeated). No layout engine beyond that.
// GeneratePdf writes a real PDF through SkiaSharp's PDF backend (the text stays extractable);
// GenerateImages renders one PNG per page with SkiaSharp.
using QuestPDF.Drawing;
using QuestPDF.Infrastructure;
using SkiaSharp;

namespace QuestPDF.Fluent
{
    public static class GenerateExtensions
    {
        public static byte[] GeneratePdf(this IDocument document)
        {
            using var stream = new MemoryStream();
            document.GeneratePdf(stream);
            return stream.ToArray();
        }

        public static void GeneratePdf(this IDocument document, string filePath)
        {
            using var stream = File.Create(filePath);
            document.GeneratePdf(stream);
        }

        public static void GeneratePdf(this IDocument document, Stream stream)
        {
            var pages = Paginator.Layout(document);
            using var pdf = SKDocument.CreatePdf(stream);
            foreach (var page in pages)
            {
                var canvas = pdf.BeginPage(page.Width, page.Height);
                page.Draw(canvas);
                pdf.EndPage();
            }
            pdf.Close();
        }

        public static IEnumerable<byte[]> GenerateImages(this IDocument document, ImageGenerationSettings settings)
        {
            var scale = settings.RasterDpi / 72f;
            foreach (var page in Paginator.Layout(document))
            {
                var info = new SKImageInfo((int)Math.Ceiling(page.Width * scale), (int)Math.Ceiling(page.Height * scale));
                using var surface = SKSurface.Create(info);
                surface.Canvas.Clear(SKColors.White);
                surface.Canvas.Scale(scale);
                page.Draw(surface.Canvas);
                using var image = surface.Snapshot();
                using var png = image.Encode(SKEncodedImageFormat.Png, 100);
                yield return png.ToArray();
            }
        }

        public static IEnumerable<byte[]> GenerateImages(this IDocument document)
            => document.GenerateImages(new ImageGenerationSettings());

        /// <summary>There is no previewer application here: the document is written as a PDF to the temp folder.</summary>
        public static void ShowInPreviewer(this IDocument document, int port = 12500)
            => document.GeneratePdf(Path.Combine(Path.GetTempPath(), $"QuestPDF-preview-{Guid.NewGuid():N}.pdf"));
    }
}

namespace QuestPDF.Drawing
{
    /// <summary>Places each page's content blocks on pages of its size, header and footer on each.</summary>
    internal static class Paginator
    {
        internal sealed class LaidPage
        {
            public float Width, Height;
            public Action<SKCanvas> Draw = _ => { };
        }

        public static List<LaidPage> Layout(IDocument document)
        {
            var container = new QuestPDF.Fluent.DocumentContainer();
            document.Compose(container);
            var laid = new List<(QuestPDF.Fluent.PageDescriptor Page, List<(Block Block, float Y)> Blocks)>();
            foreach (var page in container.Pages)
            {
                var inh = new Inh(page.Style.Over(TextStyle.Root), page.Rtl);
                var width = page.PageSize.Width - page.Left - page.Right;
                var env = new Env { PageNumber = 99, TotalPages = 99 };
                var header = page.HeaderSlot.Measure(env, inh, width, float.PositiveInfinity).Height;
                var footer = page.FooterSlot.Measure(env, inh, width, float.PositiveInfinity).Height;
                var room = page.PageSize.Height - page.Top - page.Bottom - header - footer;
                var current = new List<(Block, float)>();
                float y = 0;
                foreach (var block in page.ContentSlot.Split(inh, width))
                {
                    if (y + block.Height > room + 0.01f && current.Count > 0)
                    {
                        laid.Add((page, current));
                        current = [];
                        y = 0;
                        if (block.Header is { } h && h != block)
                        {
                            current.Add((h, 0));
                            y = h.Height;
                        }
                    }
                    current.Add((block, y));
                    y += block.Height;
                }
                laid.Add((page, current));
            }

            var total = laid.Count;
            return laid.Select((p, index) => new LaidPage
            {
                Width = p.Page.PageSize.Width,
                Height = p.Page.PageSize.Height,
                Draw = canvas => DrawPage(canvas, p.Page, p.Blocks, index + 1, total)
            }).ToList();
        }

        private static void DrawPage(SKCanvas canvas, QuestPDF.Fluent.PageDescriptor page, List<(Block Block, float Y)> blocks, int number, int total)
        {
            var env = new Env { Canvas = canvas, PageNumber = number, TotalPages = total };
            var inh = new Inh(page.Style.Over(TextStyle.Root), page.Rtl);
            var size = page.PageSize;
            if (page.Color is { } color)
            {
                using var paint = Paint.Fill(color);
                canvas.DrawRect(0, 0, size.Width, size.Height, paint);
            }
            var left = page.Left;
            var right = size.Width - page.Right;
            var width = right - left;
            var header = page.HeaderSlot.Measure(env, inh, width, float.PositiveInfinity).Height;
            var footer = page.FooterSlot.Measure(env, inh, width, float.PositiveInfinity).Height;
            page.HeaderSlot.Draw(env, inh, new SKRect(left, page.Top, right, page.Top + header));
            var top = page.Top + header;
            foreach (var (block, y) in blocks)
                block.Draw(env, left, top + y);
            var bottom = size.Height - page.Bottom;
            page.FooterSlot.Draw(env, inh, new SKRect(left, bottom - footer, right, bottom));
        }
    }
}

namespace QuestPDF.Previewer
{
    // The settings screen imports this namespace of the real package; the previewer itself has no stand-in
    // (ShowInPreviewer writes a PDF, see GenerateExtensions).
    internal static class PreviewerNamespace
    {
    }
}
