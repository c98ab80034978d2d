using System.Threading.Tasks;

namespace JalneVik.Desktop.Services;

/// <summary>
/// Product and brand images: the full local path of a stored image path (a terminal keeps a
/// copy of the host's image), and storing a picked image file.
/// </summary>
public interface IImageCacheService
{
    Task<string> ResolveAndCacheAsync(string imagePath);
    Task<string> UploadAsync(string sourceFilePath);
}
