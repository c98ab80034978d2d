/*
 * Declares supplier search, paging, lookup, create, update and delete.
 */
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Application.DTOs;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace JalneVik.Application.Interfaces
{
    public interface ISupplierService
    {
        Task<IEnumerable<Supplier>> GetAllAsync();
        Task<IEnumerable<Supplier>> SearchAsync(string query);
        /// <summary>
        /// sorts is an optional list of path and direction pairs; search, statusFilter and
        /// debtFilter are nullable strings, and the result pairs the page's items with the total
        /// count.
        /// </summary>
        Task<(IEnumerable<Supplier> Items, int TotalCount)> GetPagedSuppliersAsync(
            string? search, string? statusFilter, string? debtFilter,
            List<(string Path, bool Descending)>? sorts, int page, int pageSize);
        Task<Supplier?> GetByIdAsync(int id);
        Task<Supplier> CreateAsync(Supplier supplier);
        Task<Supplier> UpdateAsync(Supplier supplier);
        Task DeleteAsync(int id);
    }
}
