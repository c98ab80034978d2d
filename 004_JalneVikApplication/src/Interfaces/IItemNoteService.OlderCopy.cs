/*
 * Declares listing, creating, updating and deleting item notes, with no lookup of one note by id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using JalneVik.Core.Entities;

namespace JalneVik.Application.Interfaces;

public interface IItemNoteService
{
    Task<List<ItemNote>> GetAllAsync(bool includeInactive = false);
    Task<ItemNote> CreateAsync(ItemNote note);
    Task<ItemNote> UpdateAsync(ItemNote note);
    Task DeleteAsync(int id);
}
