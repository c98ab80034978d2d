using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using Serilog;

namespace JalneVik.Desktop.Services;

/// <summary>
/// The bitmap steps between a rendered page (PNG) and the printer: stitch, feed margin, 1-bit,
/// ESC/POS raster, and the driver (GDI) route.
/// </summary>
public partial class HardwarePrintingService
{
    // Thermal heads print about 8 dots per millimetre (203 dpi).
    private const double DotsPerMm = 203d / 25.4d;

    /// <summary>
    /// Stacks the page images top to bottom on white, as wide as the widest page, and cuts the
    /// blank paper under the last printed row: receipt pages are laid out taller than their
    /// content. Null when there is no page.
    /// </summary>
    private static Bitmap? CombineImagesVertically(IList<byte[]> images)
    {
        using var stacked = MergeImages(images);
        if (stacked == null)
            return null;

        var (pixels, width, height) = ReadArgb(stacked);
        int lastRow = height - 1;
        while (lastRow > 0 && !Enumerable.Range(lastRow * width, width).Any(i => IsDark(pixels[i])))
            lastRow--;
        return stacked.Clone(new Rectangle(0, 0, width, lastRow + 1), PixelFormat.Format32bppArgb);
    }

    private static Bitmap? StitchImages(IList<byte[]> images) => CombineImagesVertically(images);

    /// <summary>
    /// The pages stacked as they are, blank paper included: a label keeps its full size.
    /// </summary>
    private static Bitmap? MergeImages(IList<byte[]> images)
    {
        if (images.Count == 0)
            return null;

        var pages = images.Select(CreateBitmapFromPngBytes).ToList();
        try
        {
            var combined = new Bitmap(pages.Max(p => p.Width), pages.Sum(p => p.Height), PixelFormat.Format32bppArgb);
            using var g = Graphics.FromImage(combined);
            g.Clear(Color.White);
            int y = 0;
            foreach (var page in pages)
            {
                g.DrawImage(page, 0, y, page.Width, page.Height);
                y += page.Height;
            }
            return combined;
        }
        finally
        {
            foreach (var page in pages)
                page.Dispose();
        }
    }

    private static Bitmap CreateBitmapFromPngBytes(byte[] png)
    {
        using var ms = new MemoryStream(png);
        using var decoded = new Bitmap(ms);
        return new Bitmap(decoded);
    }

    /// <summary>
    /// A copy of the image with feedMm of blank paper added under it, so the last line clears the
    /// tear bar when the printer does not cut. 0 gives a plain copy.
    /// </summary>
    private static Bitmap ResizeToWidth(Bitmap source, double feedMm)
    {
        int extra = feedMm > 0 ? (int)Math.Round(feedMm * DotsPerMm) : 0;
        var result = new Bitmap(source.Width, source.Height + extra, PixelFormat.Format32bppArgb);
        using var g = Graphics.FromImage(result);
        g.Clear(Color.White);
        g.DrawImage(source, 0, 0, source.Width, source.Height);
        return result;
    }

    private static Bitmap ResizeBitmap(Bitmap source, double feedMm) => ResizeToWidth(source, feedMm);

    private static Bitmap ScaleImage(Bitmap source, double feedMm) => ResizeToWidth(source, feedMm);

    /// <summary>
    /// A 1-bit copy (index 0 black, 1 white): a pixel whose luminance is under half prints black.
    /// This is the form the raster commands and the network helper read.
    /// </summary>
    private static Bitmap ConvertToMonochrome(Bitmap source)
    {
        var (pixels, width, height) = ReadArgb(source);
        var mono = new Bitmap(width, height, PixelFormat.Format1bppIndexed);
        var data = mono.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);
        try
        {
            var row = new byte[data.Stride];
            for (int y = 0; y < height; y++)
            {
                Array.Clear(row);
                for (int x = 0; x < width; x++)
                {
                    if (!IsDark(pixels[y * width + x]))
                        row[x >> 3] |= (byte)(0x80 >> (x & 7));
                }
                Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, row.Length);
            }
        }
        finally
        {
            mono.UnlockBits(data);
        }
        return mono;
    }

    private static Bitmap ConvertToBlackAndWhite(Bitmap source) => ConvertToMonochrome(source);

    /// <summary>
    /// Thermal heads print black or nothing, so the grey levels end here as the same 1-bit image
    /// the raster step sends.
    /// </summary>
    private static Bitmap ToGrayscaleBitmap(Bitmap source) => ConvertToMonochrome(source);

    /// <summary>
    /// The image as one ESC/POS raster block: GS v 0 m xL xH yL yH, then one bit per dot, 1 = black.
    /// </summary>
    private static byte[] ConvertToEscPosRaster(Bitmap image)
    {
        var (pixels, width, height) = ReadArgb(image);
        int widthBytes = (width + 7) / 8;
        var bytes = new byte[8 + widthBytes * height];
        bytes[0] = 0x1D;
        bytes[1] = 0x76;
        bytes[2] = 0x30;
        bytes[3] = 0x00;
        bytes[4] = (byte)(widthBytes & 0xFF);
        bytes[5] = (byte)((widthBytes >> 8) & 0xFF);
        bytes[6] = (byte)(height & 0xFF);
        bytes[7] = (byte)((height >> 8) & 0xFF);
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                if (IsDark(pixels[y * width + x]))
                    bytes[8 + y * widthBytes + (x >> 3)] |= (byte)(0x80 >> (x & 7));
            }
        }
        return bytes;
    }

    private static byte[] ConvertImageToEscPosGsV0(Bitmap image) => ConvertToEscPosRaster(image);

    private static bool IsDark(int argb)
    {
        int a = (argb >> 24) & 0xFF, r = (argb >> 16) & 0xFF, g = (argb >> 8) & 0xFF, b = argb & 0xFF;
        // Transparent pixels count as paper.
        return a >= 128 && (r * 299 + g * 587 + b * 114) / 1000 < 128;
    }

    /// <summary>
    /// The pixels as ARGB values, read through one lock. A 1-bit image is read bit by bit, since
    /// libgdiplus does not convert it on lock.
    /// </summary>
    private static (int[] Pixels, int Width, int Height) ReadArgb(Bitmap image)
    {
        int width = image.Width, height = image.Height;
        var pixels = new int[width * height];
        if (image.PixelFormat == PixelFormat.Format1bppIndexed)
        {
            var data = image.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format1bppIndexed);
            try
            {
                var row = new byte[data.Stride];
                var palette = image.Palette.Entries;
                for (int y = 0; y < height; y++)
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                    for (int x = 0; x < width; x++)
                    {
                        int index = (row[x >> 3] >> (7 - (x & 7))) & 1;
                        pixels[y * width + x] = palette.Length > index ? palette[index].ToArgb() : (index == 0 ? Color.Black : Color.White).ToArgb();
                    }
                }
            }
            finally
            {
                image.UnlockBits(data);
            }
            return (pixels, width, height);
        }

        var argb = image.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
        try
        {
            for (int y = 0; y < height; y++)
                Marshal.Copy(argb.Scan0 + y * argb.Stride, pixels, y * width, width);
        }
        finally
        {
            image.UnlockBits(argb);
        }
        return (pixels, width, height);
    }

    /// <summary>
    /// Prints the image through the printer's driver (GDI), scaled into the printable area and
    /// pinned to the top. paperSize is in millimetres; margin in millimetres on every side.
    /// Failures are logged.
    /// </summary>
    private static void PrintBitmapWithDriver(Bitmap image, string printerName, int copies, (double Width, double Height)? paperSize, double margin, float? pageWidthMm)
    {
        try
        {
            using var pd = new PrintDocument();
            pd.PrinterSettings.PrinterName = printerName;
            pd.PrinterSettings.Copies = (short)Math.Max(1, copies);
            // PaperSize and Margins take hundredths of an inch.
            if (paperSize is { } size)
                pd.DefaultPageSettings.PaperSize = new PaperSize("Custom", MmToHundredths(size.Width), MmToHundredths(size.Height));
            int m = MmToHundredths(margin);
            pd.DefaultPageSettings.Margins = new Margins(m, m, m, m);

            pd.PrintPage += (_, e) =>
            {
                if (e.Graphics == null)
                    return;
                var area = e.MarginBounds;
                float width = pageWidthMm is > 0 ? Math.Min(area.Width, MmToHundredths(pageWidthMm.Value)) : area.Width;
                float scale = Math.Min(width / image.Width, (float)area.Height / image.Height);
                e.Graphics.DrawImage(image, area.Left, area.Top, image.Width * scale, image.Height * scale);
                e.HasMorePages = false;
            };
            pd.Print();
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Driver print to {Printer} failed", printerName);
        }
    }

    private static void PrintImageInternal(Bitmap image, string printerName, int copies, (double Width, double Height)? paperSize, double margin, float? pageWidthMm)
        => PrintBitmapWithDriver(image, printerName, copies, paperSize, margin, pageWidthMm);

    private static void PrintBitmap(Bitmap image, string printerName, int copies)
        => PrintBitmapWithDriver(image, printerName, copies, null, 0d, null);

    /// <summary>The system queue prints the image at its own resolution through the driver.</summary>
    private static void PrintBitmapViaSystemQueue(Bitmap image, int dpi, string jobName)
    {
        Log.Information("Printing {Job} at {Dpi} dpi through the system queue", jobName, dpi);
        PrintBitmapWithDriver(image, new PrinterSettings().PrinterName, 1, null, 0d, null);
    }

    private static int MmToHundredths(double mm) => (int)Math.Round(mm / 25.4d * 100d);

    private static int ClampDpi(int dpi, int min, int max) => Math.Clamp(dpi, min, max);
}
