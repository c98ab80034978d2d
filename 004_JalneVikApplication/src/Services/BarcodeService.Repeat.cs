using JalneVik.Application.Interfaces;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;
using SkiaSharp;
using System.IO;
using System.Threading.Tasks;

namespace JalneVik.Application.Services;

/// <summary>
/// Service for generating Code 128 barcode images.
/// Uses ZXing.Net for native barcode generation and SkiaSharp for PNG image creation.
/// </summary>
public class BarcodeService : IBarcodeService
{
    public Task<Stream> GenerateBarcodeImageAsync(string content, int width, int height)
    {
        return Task.Run<Stream>(() =>
        {
            // 1. Generate pixel data using ZXing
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

            PixelData pixelData = writer.Write(content);

            // 2. Build SkiaSharp SKBitmap from raw pixel data
            // ZXing's Pixels array is always 4-byte per pixel formatted in BGRA32 order
            using var bitmap = new SKBitmap(pixelData.Width, pixelData.Height, isOpaque: false);

            var imageInfo = new SKImageInfo(pixelData.Width, pixelData.Height, SKColorType.Bgra8888, SKAlphaType.Premul);
            var handle = System.Runtime.InteropServices.GCHandle.Alloc(pixelData.Pixels, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                using var bmp = new SKBitmap();
                bmp.InstallPixels(imageInfo, handle.AddrOfPinnedObject(), imageInfo.RowBytes);
                
                // 3. Encode to PNG stream
                using var image = SKImage.FromBitmap(bmp);
                using var data = image.Encode(SKEncodedImageFormat.Png, 100);

                var stream = new MemoryStream();
                data.SaveTo(stream);
                stream.Position = 0;
                return stream;
            }
            finally
            {
                handle.Free();
            }
        });
    }
}
