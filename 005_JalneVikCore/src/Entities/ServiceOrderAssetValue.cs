namespace JalneVik.Core.Entities;

/// <summary>
/// The value entered for one field of the order's asset type (serial number, model...).
/// FieldName is a snapshot of the field's name.
/// </summary>
public class ServiceOrderAssetValue
{
    public int Id { get; set; }
    public int ServiceOrderId { get; set; }
    public int? AssetFieldId { get; set; }
    public string FieldName { get; set; } = string.Empty;
    public string? Value { get; set; }
    public int SortOrder { get; set; }
}
