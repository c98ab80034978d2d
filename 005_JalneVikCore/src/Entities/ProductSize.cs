/*
 * One size within a size group, with its sort position and active and deleted flags.
 */
namespace JalneVik.Core.Entities;

public class ProductSize
{
    public int Id { get; set; }
    public int SizeGroupId { get; set; }
    public string Name { get; set; } = string.Empty;
    public int SortOrder { get; set; }
    public bool IsActive { get; set; } = true;
    public bool IsDeleted { get; set; }
}
