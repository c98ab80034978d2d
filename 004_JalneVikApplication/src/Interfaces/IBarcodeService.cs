/*
 * Contract that renders barcode content as an image stream of the given width and height.
 */
namespace JalneVik.Application.Interfaces;

public interface IBarcodeService
{
    Task<Stream> GenerateBarcodeImageAsync(string content, int width, int height);
}
