using System.ComponentModel.DataAnnotations.Schema;

namespace JalneVik.Core.Entities;

public class ExpenseCategory
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public bool IsDeleted { get; set; }

    /// <summary>Filled by the expense service for lists: a used category cannot be deleted.</summary>
    [NotMapped]
    public bool HasLinkedExpenses { get; set; }
}
