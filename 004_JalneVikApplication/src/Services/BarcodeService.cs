/*
 * Renders text as a Code 128 barcode PNG on a thread-pool task. ZXing produces raw pixel data, and
 * SkiaSharp wraps that buffer without copying it. The buffer is then encoded as PNG and returned
 * in a memory stream.
 */
using JalneVik.Application.Interfaces;
using SkiaSharp;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;

namespace JalneVik.Application.Services;

public class BarcodeService : IBarcodeService
{
    public Task<Stream> GenerateBarcodeImageAsync(string content, int width, int height)
    {
        return Task.Run(() =>
        {
            var writer = new BarcodeWriterPixelData
            {
                Format = BarcodeFormat.CODE_128,
                Options = new EncodingOptions
                {
                    Height = height,
                    Width = width,
                    Margin = 10
                }
            };

            // The result's own Width and Height size every later step, not the width and height
            // passed in.
            var pixelData = writer.Write(content);

            using var bitmap = new SKBitmap(pixelData.Width, pixelData.Height, false);
            var info = new SKImageInfo(pixelData.Width, pixelData.Height, SKColorType.Bgra8888, SKAlphaType.Premul);

            // Pinning stops the garbage collector from moving the pixel array while Skia reads it
            // through a raw pointer. The finally block frees the handle even if encoding throws.
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(pixelData.Pixels, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                using var tempBitmap = new SKBitmap();
                tempBitmap.InstallPixels(info, handle.AddrOfPinnedObject(), info.RowBytes);

                using var image = SKImage.FromBitmap(tempBitmap);
                using var data = image.Encode(SKEncodedImageFormat.Png, 100);

                var stream = new MemoryStream();
                data.SaveTo(stream);
                // Rewinding lets the caller read the PNG from its first byte; the caller owns the
                // returned stream.
                stream.Position = 0;
                return (Stream)stream;
            }
            finally
            {
                handle.Free();
            }
        });
    }
}
