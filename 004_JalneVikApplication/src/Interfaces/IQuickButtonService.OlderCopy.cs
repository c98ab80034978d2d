/*
 * Declares asynchronous operations for quick buttons: reading, single, category-based and batch
 * creation, update, delete and reordering.
 */
using JalneVik.Core.Entities;

namespace JalneVik.Application.Interfaces;

public interface IQuickButtonService
{
    Task<List<QuickButton>> GetAllAsync();
    Task<QuickButton?> GetByIdAsync(int id);
    Task<QuickButton> CreateAsync(QuickButton button);
    Task<QuickButton> CreateCategoryButtonAsync(int categoryId, string label, string? color);
    Task<List<QuickButton>> CreateManyAsync(IReadOnlyCollection<QuickButton> buttons);
    Task<QuickButton> UpdateAsync(QuickButton button);
    Task<bool> DeleteAsync(int id);
    /// <summary>
    /// ReorderAsync's only input is the id list orderedIds.
    /// </summary>
    Task ReorderAsync(List<int> orderedIds);
}
