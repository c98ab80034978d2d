/*
 * Contract for expense categories and for querying, listing, adding, editing and deleting
 * expenses.
 */
using JalneVik.Application.DTOs;
using JalneVik.Core.Entities;

namespace JalneVik.Application.Interfaces;

public interface IExpenseService
{
    Task<List<ExpenseCategory>> GetCategoriesAsync();
    Task<ExpenseCategory?> AddCategoryAsync(string name);
    Task<ExpenseCategory?> UpdateCategoryAsync(int id, string newName);
    Task<bool> DeleteCategoryAsync(int id);
    /// <summary>
    /// Takes a query object and returns one page, while GetExpensesAsync returns a plain list
    /// filtered by optional dates, category name and search.
    /// </summary>
    Task<ExpenseListPage> QueryExpensesAsync(ExpenseListQuery query);
    Task<List<AdditionalExpense>> GetExpensesAsync(DateTime? start = null, DateTime? end = null,
        string? categoryName = null, string? search = null);
    /// <summary>
    /// The category is named by text here, not by id.
    /// </summary>
    Task<AdditionalExpense?> AddExpenseAsync(decimal amount, DateTime date, string categoryName, string notes,
        int? userId = null);
    Task<AdditionalExpense?> UpdateExpenseAsync(int id, decimal amount, DateTime date, string categoryName,
        string notes, int? userId = null);
    Task<bool> DeleteExpenseAsync(int id);
}
