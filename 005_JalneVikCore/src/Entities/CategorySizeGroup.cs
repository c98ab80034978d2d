namespace JalneVik.Core.Entities;

/// <summary>
/// Links a category to a size group its products may use; one category can have many.
/// </summary>
public class CategorySizeGroup
{
    public int CategoryId { get; set; }
    public int SizeGroupId { get; set; }
}
