using JalneVik.Core.Entities;

namespace JalneVik.Application.Interfaces;

/// <summary>
/// Fast-entry notes/tags a cashier attaches to an item
/// (e.g. "adjustment", "urgent").
/// </summary>
public interface IItemNoteService
{
    /// <summary>
    /// Inactive notes are included only when includeInactive is true.
    /// </summary>
    Task<List<ItemNote>> GetAllAsync(bool includeInactive = false);
    Task<ItemNote> CreateAsync(ItemNote note);
    Task<ItemNote> UpdateAsync(ItemNote note);
    Task DeleteAsync(int id);
}
