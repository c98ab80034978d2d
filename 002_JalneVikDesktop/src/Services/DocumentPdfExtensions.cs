using QuestPDF.Fluent;
using QuestPDF.Infrastructure;

namespace JalneVik.Desktop.Services;

/// <summary>
/// GeneratePdf off the calling thread: the bytes, or the file at a path.
/// </summary>
public static class DocumentPdfExtensions
{
    public static Task<byte[]> GeneratePdfAsync(this IDocument document) => Task.Run(() => document.GeneratePdf());

    public static Task GeneratePdfAsync(this IDocument document, string filePath) => Task.Run(() => document.GeneratePdf(filePath));
}
