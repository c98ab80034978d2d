/*
 * Declares asynchronous supplier operations: listing, searching, paged filtered queries, lookup by
 * id, create, update and delete.
 */
using JalneVik.Core.Entities;

namespace JalneVik.Application.Interfaces;

public interface ISupplierService
{
    Task<IEnumerable<Supplier>> GetAllAsync();
    Task<IEnumerable<Supplier>> SearchAsync(string query);
    /// <summary>
    /// sorts pairs each column name with a descending flag; the result carries TotalCount beside
    /// the page.
    /// </summary>
    Task<(IEnumerable<Supplier> Suppliers, int TotalCount)> GetPagedSuppliersAsync(string search, string? statusFilter, string? debtFilter, List<(string Column, bool Desc)>? sorts, int page, int pageSize);
    Task<Supplier?> GetByIdAsync(int id);
    Task<Supplier> CreateAsync(Supplier supplier);
    Task<Supplier> UpdateAsync(Supplier supplier);
    Task DeleteAsync(int id);
}
