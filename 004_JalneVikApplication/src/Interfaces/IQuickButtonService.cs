/*
 * Declares storage for quick buttons: read, create singly, from a category or in bulk, update,
 * delete and reorder.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using JalneVik.Core.Entities;

namespace JalneVik.Application.Interfaces
{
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
        /// Receives only the button ids, in the order to apply.
        /// </summary>
        Task ReorderAsync(List<int> orderedIds);
    }
}
