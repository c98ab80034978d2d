/*
 * Contract for category create, read, update and delete, a path list, and finding or creating a
 * category from typed path text.
 */
using JalneVik.Core.Entities;

namespace JalneVik.Application.Interfaces;

public interface ICategoryService
{
    Task<List<Category>> GetAllAsync();
    Task<List<Category>> GetPathListAsync();
    Task<Category?> GetByIdAsync(int id);
    Task<Category> CreateAsync(Category category);
    Task<Category?> UpdateAsync(Category category);
    Task DeleteAsync(int id);
    Task<Category> GetOrCreateByPathAsync(string typedText);
}
