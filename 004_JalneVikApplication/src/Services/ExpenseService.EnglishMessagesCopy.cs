/*
 * Manages expense categories and the expenses filed under them. A category is matched by trimmed,
 * case-insensitive name, and each expense stores both the category's Id and a copy of its name.
 * Adding or updating an expense creates a missing category on the fly. Renaming a category
 * rewrites the copied name on its linked expenses, because the expense list filters on that copy.
 * Deletes set IsDeleted instead of removing rows, and a category cannot be deleted while any
 * expense links to it. Each change is saved first and then audited.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Common;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services
{
    public class ExpenseService : IExpenseService
    {
        private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
        private readonly IAuditService _auditService;

        public ExpenseService(IDbContextFactory<JalneVikDbContext> contextFactory, IAuditService auditService)
        {
            _contextFactory = contextFactory;
            _auditService = auditService;
        }

        /// <summary>
        /// Runs two queries, one for the categories and one for the distinct category ids in use.
        /// It then sets HasLinkedExpenses on each category in memory, so the flag is computed and
        /// not read from storage.
        /// </summary>
        public async Task<List<ExpenseCategory>> GetCategoriesAsync()
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var categories = await context.ExpenseCategories
                .AsNoTracking()
                .OrderBy(c => c.Name)
                .ToListAsync();
                
            var linkedCategoryIds = await context.AdditionalExpenses
                .AsNoTracking()
                .Where(e => e.CategoryId != null)
                .Select(e => e.CategoryId!.Value)
                .Distinct()
                .ToListAsync();
                
            foreach (var cat in categories)
            {
                cat.HasLinkedExpenses = linkedCategoryIds.Contains(cat.Id);
            }
            
            return categories;
        }

        /// <summary>
        /// Input is trimmed and compared case-insensitively, so " fuel " finds an existing "Fuel".
        /// That match is returned as it is, without an insert or an audit entry. Only a real insert
        /// is audited.
        /// </summary>
        public async Task<ExpenseCategory> AddCategoryAsync(string name)
        {
            if (string.IsNullOrWhiteSpace(name)) throw new ArgumentException("Category name cannot be empty");
            
            using var context = await _contextFactory.CreateDbContextAsync();
            var normalizedName = name.Trim();
            var existing = await context.ExpenseCategories
                .FirstOrDefaultAsync(c => c.Name.ToLower() == normalizedName.ToLower());
                
            if (existing != null)
            {
                return existing; // Return existing category if already present
            }

            var category = new ExpenseCategory { Name = normalizedName };
            context.ExpenseCategories.Add(category);
            await context.SaveChangesAsync();

            await _auditService.LogAsync(
                Core.Enums.AuditActionType.ExpenseCategoryCreated,
                "ExpenseCategory",
                category.Id.ToString(),
                $"Created expense category: {category.Name}"
            );
            
            return category;
        }

        /// <summary>
        /// The duplicate check skips the category's own Id, so changing only the letter case of a
        /// category's name is allowed. A clash with another category throws with the key text
        /// "CategoryNameExists" as its message.
        /// </summary>
        public async Task<ExpenseCategory> UpdateCategoryAsync(int id, string newName)
        {
            if (string.IsNullOrWhiteSpace(newName)) throw new ArgumentException("Category name cannot be empty");
            
            using var context = await _contextFactory.CreateDbContextAsync();
            var category = await context.ExpenseCategories.FindAsync(id);
            if (category == null) throw new KeyNotFoundException("Category not found");
            
            var normalizedNewName = newName.Trim();
            var oldName = category.Name;

            var existing = await context.ExpenseCategories
                .FirstOrDefaultAsync(c => c.Id != id && c.Name.ToLower() == normalizedNewName.ToLower());
                
            if (existing != null)
            {
                throw new InvalidOperationException("CategoryNameExists");
            }

            // The new name and the copies on linked expenses go out in one SaveChangesAsync call.
            // Without the sync, filtering by category name would miss the old rows.
            category.Name = normalizedNewName;
            
            // Also update historical expenses string sync
            var linkedExpenses = await context.AdditionalExpenses
                .Where(e => e.CategoryId == id)
                .ToListAsync();
            foreach (var expense in linkedExpenses)
            {
                expense.CategoryName = normalizedNewName;
            }
            
            await context.SaveChangesAsync();

            await _auditService.LogAsync(
                Core.Enums.AuditActionType.ExpenseCategoryUpdated,
                "ExpenseCategory",
                id.ToString(),
                $"Updated expense category: {oldName} -> {normalizedNewName}"
            );
            
            return category;
        }

        /// <summary>
        /// Returns false for an unknown id. It throws "CannotDeleteLinkedCategory" while any
        /// expense still references the category. Otherwise it soft-deletes and audits using the
        /// name the category had.
        /// </summary>
        public async Task<bool> DeleteCategoryAsync(int id)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var category = await context.ExpenseCategories.FindAsync(id);
            if (category == null) return false;

            var hasLinkedExpenses = await context.AdditionalExpenses
                .AnyAsync(e => e.CategoryId == id);
                
            if (hasLinkedExpenses)
            {
                throw new InvalidOperationException("CannotDeleteLinkedCategory");
            }

            category.IsDeleted = true;
            await context.SaveChangesAsync();

            await _auditService.LogAsync(
                Core.Enums.AuditActionType.ExpenseCategoryDeleted,
                "ExpenseCategory",
                id.ToString(),
                $"Deleted expense category: {category.Name}"
            );
            
            return true;
        }

        /// <summary>
        /// Optional filters combine with AND. The start bound begins at midnight of its day. The
        /// category filter is an exact match on the stored name, unlike the case-insensitive
        /// category lookup used elsewhere.
        /// </summary>
        public async Task<List<AdditionalExpense>> GetExpensesAsync(DateTime? start = null, DateTime? end = null, string? categoryName = null, string? search = null)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var query = context.AdditionalExpenses
                .AsNoTracking()
                .Include(e => e.User)
                .Include(e => e.Category)
                .AsQueryable();

            if (start.HasValue)
            {
                var startDate = start.Value.Date;
                query = query.Where(e => e.Date >= startDate);
            }

            if (end.HasValue)
            {
                // Moves the end bound to the last tick of its day, so expenses at any time on that
                // date are included. Example: an end value at noon becomes midnight of the next
                // day minus one tick.
                var endDate = end.Value.Date.AddDays(1).AddTicks(-1);
                query = query.Where(e => e.Date <= endDate);
            }

            if (!string.IsNullOrWhiteSpace(categoryName))
            {
                query = query.Where(e => e.CategoryName == categoryName);
            }
            
            if (!string.IsNullOrWhiteSpace(search))
            {
                // The lowered, trimmed search text is matched against the notes, the category name
                // and the amount rendered as text. A search for "150" therefore also finds an
                // amount of 1500.
                var lowerSearch = search.ToLower().Trim();
                query = query.Where(e => 
                    (e.Notes != null && e.Notes.ToLower().Contains(lowerSearch)) ||
                    e.CategoryName.ToLower().Contains(lowerSearch) ||
                    e.Amount.ToString().Contains(lowerSearch)
                );
            }

            // Newest date first. CreatedAt breaks ties between expenses on the same date.
            return await query
                .OrderByDescending(e => e.Date)
                .ThenByDescending(e => e.CreatedAt)
                .ToListAsync();
        }

        /// <summary>
        /// Rejects zero and negative amounts and blank category names. It reuses a category that
        /// matches case-insensitively or creates one. A new category is saved at once so that
        /// category.Id holds its stored key when the expense copies it.
        /// </summary>
        public async Task<AdditionalExpense> AddExpenseAsync(decimal amount, DateTime date, string categoryName, string? notes, int? userId = null)
        {
            if (amount <= 0)
                throw new ArgumentException("Expense amount must be greater than zero");
            if (string.IsNullOrWhiteSpace(categoryName))
                throw new ArgumentException("Category name cannot be empty");

            using var context = await _contextFactory.CreateDbContextAsync();
            
            var trimmedCatName = categoryName.Trim();
            var category = await context.ExpenseCategories
                .FirstOrDefaultAsync(c => c.Name.ToLower() == trimmedCatName.ToLower());
                
            if (category == null)
            {
                category = new ExpenseCategory { Name = trimmedCatName };
                context.ExpenseCategories.Add(category);
                await context.SaveChangesAsync();
            }

            // CategoryName takes the stored category's spelling, not the input. Input "fuel "
            // matching "Fuel" stores "Fuel".
            var expense = new AdditionalExpense
            {
                Amount = amount,
                Date = date,
                CategoryName = category.Name,
                CategoryId = category.Id,
                Notes = notes,
                UserId = userId
            };

            context.AdditionalExpenses.Add(expense);
            await context.SaveChangesAsync();
            
            var newValues = System.Text.Json.JsonSerializer.Serialize(new { amount, category = category.Name, date = date.ToString("yyyy-MM-dd"), notes });
            // When the caller supplies a user, the audit records that user explicitly. Otherwise
            // LogAsync is used.
            if (userId.HasValue)
            {
                await _auditService.LogExplicitAsync(userId.Value, "User", Core.Enums.AuditActionType.ExpenseCreated, "AdditionalExpense", expense.Id.ToString(), $"Recorded additional expense: {amount} DA for {category.Name}", null, newValues);
            }
            else
            {
                await _auditService.LogAsync(Core.Enums.AuditActionType.ExpenseCreated, "AdditionalExpense", expense.Id.ToString(), $"Recorded additional expense: {amount} DA for {category.Name}", null, newValues);
            }
            
            return expense;
        }

        /// <summary>
        /// Follows the same validation and category find-or-create steps as AddExpenseAsync. The
        /// old amount and category are captured before they are overwritten so the audit can show
        /// both. The stored UserId is replaced only when a user is given, and the audit always goes
        /// through LogAsync.
        /// </summary>
        public async Task<AdditionalExpense> UpdateExpenseAsync(int id, decimal amount, DateTime date, string categoryName, string? notes, int? userId = null)
        {
            if (amount <= 0)
                throw new ArgumentException("Expense amount must be greater than zero");
            if (string.IsNullOrWhiteSpace(categoryName))
                throw new ArgumentException("Category name cannot be empty");

            using var context = await _contextFactory.CreateDbContextAsync();
            var expense = await context.AdditionalExpenses.FindAsync(id);
            if (expense == null) throw new KeyNotFoundException("Expense not found");
            
            var trimmedCatName = categoryName.Trim();
            var category = await context.ExpenseCategories
                .FirstOrDefaultAsync(c => c.Name.ToLower() == trimmedCatName.ToLower());
                
            if (category == null)
            {
                category = new ExpenseCategory { Name = trimmedCatName };
                context.ExpenseCategories.Add(category);
                await context.SaveChangesAsync();
            }

            var oldAmount = expense.Amount;
            var oldCategory = expense.CategoryName;
            
            expense.Amount = amount;
            expense.Date = date;
            expense.CategoryName = category.Name;
            expense.CategoryId = category.Id;
            expense.Notes = notes;
            
            if (userId.HasValue)
            {
                expense.UserId = userId.Value;
            }
            
            await context.SaveChangesAsync();
            
            var newValues = System.Text.Json.JsonSerializer.Serialize(new { oldAmount, newAmount = amount, oldCategory, newCategory = category.Name, date = date.ToString("yyyy-MM-dd"), notes });
            await _auditService.LogAsync(Core.Enums.AuditActionType.ExpenseUpdated, "AdditionalExpense", id.ToString(), $"Updated additional expense: {oldAmount} DA -> {amount} DA for {category.Name}", null, newValues);
            
            return expense;
        }

        /// <summary>
        /// Returns false for an unknown id. Otherwise it soft-deletes the expense and audits it
        /// using the amount and category name it still holds.
        /// </summary>
        public async Task<bool> DeleteExpenseAsync(int id)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var expense = await context.AdditionalExpenses.FindAsync(id);
            if (expense == null) return false;

            expense.IsDeleted = true;
            await context.SaveChangesAsync();

            await _auditService.LogAsync(
                Core.Enums.AuditActionType.ExpenseDeleted, 
                "AdditionalExpense", 
                id.ToString(), 
                $"Deleted additional expense of {expense.Amount} DA for category {expense.CategoryName}");

            return true;
        }
    }
}
