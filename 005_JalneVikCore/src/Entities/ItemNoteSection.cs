/*
 * One note's include or exclude rule for a category; 0 means uncategorized.
 */
namespace JalneVik.Core.Entities;

public class ItemNoteSection
{
    public int Id { get; set; }
    public int ItemNoteId { get; set; }
    public int CategoryId { get; set; } = 0;
    public bool IsExcluded { get; set; }
}
