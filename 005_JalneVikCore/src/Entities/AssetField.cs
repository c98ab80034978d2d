using JalneVik.Core.Enums;

namespace JalneVik.Core.Entities;

/// <summary>
/// One field of an asset type. Options holds the choices of a Choice field.
/// </summary>
public class AssetField
{
    public int Id { get; set; }
    public int AssetTypeId { get; set; }
    public string Name { get; set; } = string.Empty;
    public AssetFieldType FieldType { get; set; }
    public string? Options { get; set; }
    public bool IsRequired { get; set; }
    public int SortOrder { get; set; }
    public bool IsActive { get; set; } = true;
    public bool IsDeleted { get; set; }
}
