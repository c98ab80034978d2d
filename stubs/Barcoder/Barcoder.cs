// Stand-in for the Barcoder package (QR and Code128 barcodes), which is not served here. It offers only
// the members the desktop's documents call: Qr.QrEncoder.Encode, Code128.Code128Writer.Generate and the
// QuestPDF bridge (container.Barcode(...), container.BarcodeCode128(...)); the encoding is handed on to
// ZXing.Net and the modules are drawn to PNG with SkiaSharp.
using SkiaSharp;
using ZXing;
using ZXing.Common;

namespace Barcoder
{
    /// <summary>An encoded barcode: a grid of dark (true) and light modules, quiet zone included.</summary>
    public interface IBarcode
    {
        string Content { get; }
        int Width { get; }
        int Height { get; }
        bool At(int x, int y);
    }

    internal sealed class MatrixBarcode : IBarcode
    {
        private readonly BitMatrix _matrix;

        public MatrixBarcode(string content, BitMatrix matrix)
        {
            Content = content;
            _matrix = matrix;
        }

        public string Content { get; }
        public int Width => _matrix.Width;
        public int Height => _matrix.Height;
        public bool At(int x, int y) => _matrix[x, y];
    }

    internal static class Png
    {
        /// <summary>Draws the modules, each <paramref name="moduleWidth"/> by <paramref name="moduleHeight"/> pixels.</summary>
        public static byte[] Render(IBarcode code, int moduleWidth, int moduleHeight, SKColor dark, SKColor light)
        {
            using var bitmap = new SKBitmap(code.Width * moduleWidth, code.Height * moduleHeight);
            using (var canvas = new SKCanvas(bitmap))
            {
                canvas.Clear(light);
                using var paint = new SKPaint { Color = dark, Style = SKPaintStyle.Fill };
                for (var y = 0; y < code.Height; y++)
                    for (var x = 0; x < code.Width; x++)
                        if (code.At(x, y))
                            canvas.DrawRect(x * moduleWidth, y * moduleHeight, moduleWidth, moduleHeight, paint);
            }
            using var data = bitmap.Encode(SKEncodedImageFormat.Png, 100);
            return data.ToArray();
        }
    }
}

namespace Barcoder.Qr
{
    public enum ErrorCorrectionLevel { L, M, Q, H }

    public enum Encoding { Auto }

    public static class QrEncoder
    {
        public static IBarcode Encode(string content, ErrorCorrectionLevel level, Encoding encoding)
        {
            var hints = new Dictionary<EncodeHintType, object>
            {
                [EncodeHintType.ERROR_CORRECTION] = level switch
                {
                    ErrorCorrectionLevel.L => ZXing.QrCode.Internal.ErrorCorrectionLevel.L,
                    ErrorCorrectionLevel.Q => ZXing.QrCode.Internal.ErrorCorrectionLevel.Q,
                    ErrorCorrectionLevel.H => ZXing.QrCode.Internal.ErrorCorrectionLevel.H,
                    _ => ZXing.QrCode.Internal.ErrorCorrectionLevel.M
                },
                [EncodeHintType.CHARACTER_SET] = "UTF-8",
                [EncodeHintType.MARGIN] = 2
            };
            var matrix = new ZXing.QrCode.QRCodeWriter().encode(content, BarcodeFormat.QR_CODE, 0, 0, hints);
            return new MatrixBarcode(content, matrix);
        }
    }
}

namespace Barcoder.Code128
{
    public static class Code128Encoder
    {
        /// <summary>One row of Code128 modules (ZXing always adds the check symbol; <paramref name="gs1"/> starts with FNC1).</summary>
        public static IBarcode Encode(string content, bool includeChecksum = true, bool gs1 = false)
        {
            var hints = new Dictionary<EncodeHintType, object> { [EncodeHintType.MARGIN] = 10 };
            if (gs1) hints[EncodeHintType.GS1_FORMAT] = true;
            var matrix = new ZXing.OneD.Code128Writer().encode(content, BarcodeFormat.CODE_128, 0, 1, hints);
            return new MatrixBarcode(content, matrix);
        }
    }

    public static class Code128Writer
    {
        /// <summary>A Code128 as PNG bytes: bars in <paramref name="foreground"/> on <paramref name="background"/>,
        /// <paramref name="scale"/> pixels per module, a third as tall as wide.</summary>
        public static byte[] Generate(string content, QuestPDF.Infrastructure.Color foreground, QuestPDF.Infrastructure.Color background, int scale)
        {
            var code = Code128Encoder.Encode(content);
            var height = Math.Max(1, code.Width * scale / 3);
            return Png.Render(code, scale, height, new SKColor(foreground.Hex), new SKColor(background.Hex));
        }
    }
}

namespace QuestPDF.Fluent
{
    using Barcoder;
    using QuestPDF.Drawing;
    using QuestPDF.Infrastructure;

    /// <summary>The documents' bridge from a barcode to a QuestPDF container: the code drawn as an image that fits its place.</summary>
    public static class BarcodeContainerExtensions
    {
        private const int ModulePixels = 8;

        public static void Barcode(this IContainer container, IBarcode barcode, BarcodeRenderOptions? options = null)
        {
            var png = Png.Render(barcode, ModulePixels, barcode.Height == 1 ? ModulePixels * 30 : ModulePixels, SKColors.Black, SKColors.White);
            if (options?.IncludeContentAsText != true)
            {
                container.Image(png).FitArea();
                return;
            }
            container.Column(column =>
            {
                column.Item().Image(png).FitArea();
                column.Item().AlignCenter().Text(barcode.Content);
            });
        }

        public static void BarcodeCode128(this IContainer container, string content, bool includeChecksum, bool gs1, BarcodeRenderOptions? options = null)
            => container.Barcode(Barcoder.Code128.Code128Encoder.Encode(content, includeChecksum, gs1), options);
    }
}
