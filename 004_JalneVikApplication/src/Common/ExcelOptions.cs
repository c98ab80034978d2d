namespace JalneVik.Application.Common;

/// <summary>
/// Choices the Excel export and import share, so an exported file can be imported the same way.
/// </summary>
public class ExcelOptions
{
    public string DefaultWeightUnit { get; set; } = string.Empty;
    public bool SupportMultipleBarcodes { get; set; }
    public bool IncludePackaging { get; set; }
}
