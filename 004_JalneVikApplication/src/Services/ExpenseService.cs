/*
 * Manages expense categories and expense records, and writes an audit entry after each change has
 * been saved. Every method opens its own database context from the factory and disposes it on
 * return, so no tracked state carries over between calls. Expenses hold both a category id and a
 * copied category name. The add and update paths find or create the category first, then copy its
 * stored spelling onto the expense, and a rename rewrites that copy on every linked expense. List
 * queries filter, search and sort by the copied name rather than by joining on the category.
 */
using Microsoft.EntityFrameworkCore;
using System.Text.Json;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services
{
    public class ExpenseService : IExpenseService
    {
        /// <summary>
        /// Each method takes a new context from this factory, so calls share nothing through Entity
        /// Framework change tracking.
        /// </summary>
        private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
        private readonly IAuditService _auditService;

        public ExpenseService(IDbContextFactory<JalneVikDbContext> contextFactory, IAuditService auditService)
        {
            _contextFactory = contextFactory;
            _auditService = auditService;
        }

        public async Task<List<ExpenseCategory>> GetCategoriesAsync()
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var categories = await context.ExpenseCategories
                .AsNoTracking()
                .OrderBy(c => c.Name)
                .ToListAsync();

            // One query for all category ids that are in use, instead of one query per category.
            var usedIds = await context.AdditionalExpenses.AsNoTracking()
                .Where(e => e.CategoryId != null)
                .Select(e => e.CategoryId!.Value).Distinct()
                .ToListAsync();
            // The flag is set only in memory on untracked objects and is never saved. It uses the
            // same rule that DeleteCategoryAsync enforces before it refuses a delete.
            foreach (var c in categories)
                c.HasLinkedExpenses = usedIds.Contains(c.Id);
            return categories;
        }

        public async Task<ExpenseCategory> AddCategoryAsync(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw UserErrors.WithText(new ArgumentException("Category name cannot be empty."), "Kategori adı boş olamaz.");

            using var context = await _contextFactory.CreateDbContextAsync();

            // The name is compared case-insensitively after trimming, so an input of "  fuel "
            // matches a stored "Fuel".
            var existing = await context.ExpenseCategories
                .FirstOrDefaultAsync(c => c.Name.ToLower() == name.ToLower().Trim());

            // When the name already exists, the stored row is returned with its original spelling,
            // nothing is saved and no audit entry is written.
            if (existing != null)
                return existing; // Exists, return it

            var category = new ExpenseCategory { Name = name.Trim() };
            context.ExpenseCategories.Add(category);
            await context.SaveChangesAsync();

            // Audit: new expense category.
            await _auditService.LogAsync(AuditActionType.ExpenseCategoryAdded, "Gider Kategorisi", category.Id.ToString(), $"Yeni kategori: {category.Name}");

            return category;
        }

        public async Task<ExpenseCategory> UpdateCategoryAsync(int id, string newName)
        {
            if (string.IsNullOrWhiteSpace(newName))
                throw UserErrors.WithText(new ArgumentException("Category name cannot be empty."), "Kategori adı boş olamaz.");

            using var context = await _contextFactory.CreateDbContextAsync();
            var category = await context.ExpenseCategories.FindAsync(id);
            if (category == null)
                throw UserErrors.WithText(new KeyNotFoundException($"Category {id} not found."), $"Kategori bulunamadı (#{id}).");

            // The current row is excluded, so changing only the letter case of a category's own
            // name, such as "fuel" to "Fuel", is allowed.
            var duplicate = await context.ExpenseCategories
                .FirstOrDefaultAsync(c => c.Id != id && c.Name.ToLower() == newName.ToLower().Trim());
            if (duplicate != null)
                throw UserErrors.WithText(new InvalidOperationException("A category with that name already exists."), "Bu isimde bir kategori zaten var.");

            var oldName = category.Name;
            category.Name = newName.Trim();

            // These expenses are tracked, so the save below writes the new category name and every
            // copied expense name in one call.
            var expenses = await context.AdditionalExpenses.Where(e => e.CategoryId == id).ToListAsync();
            foreach (var e in expenses)
                e.CategoryName = category.Name; // Keep denormalized name in sync

            await context.SaveChangesAsync();

            // Audit: expense category renamed.
            await _auditService.LogAsync(AuditActionType.ExpenseCategoryUpdated, "Gider Kategorisi", id.ToString(), $"Kategori adı: {oldName} → {category.Name}");

            return category;
        }

        public async Task<bool> DeleteCategoryAsync(int id)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var category = await context.ExpenseCategories.FindAsync(id);
            // A missing id returns false, while a category that is still in use throws. Callers
            // must handle both outcomes.
            if (category == null) return false;

            if (await context.AdditionalExpenses.AnyAsync(e => e.CategoryId == id))
                throw UserErrors.WithText(new InvalidOperationException("Cannot delete category that is used by existing expenses."), "Bu kategori mevcut masraflar tarafından kullanıldığı için silinemez.");

            // The row is only flagged as deleted, not removed, and it is saved before the audit
            // entry is written.
            category.IsDeleted = true;
            await context.SaveChangesAsync();

            // Audit: expense category deleted.
            await _auditService.LogAsync(AuditActionType.ExpenseCategoryDeleted, "Gider Kategorisi", id.ToString(), $"Silinen kategori: {category.Name}");
            return true;
        }

        public async Task<List<AdditionalExpense>> GetExpensesAsync(DateTime? start = null, DateTime? end = null, string? categoryName = null, string? search = null)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            // AsNoTracking: read-only list, never mutated or re-saved.
            var query = context.AdditionalExpenses.AsNoTracking().Include(e => e.User).Include(e => e.Category).AsQueryable();

            // Only the date part of start is used, so a start of 15:00 still includes expenses
            // from midnight of that day.
            if (start.HasValue)
                query = query.Where(e => e.Date >= start.Value.Date);

            if (end.HasValue)
            {
                // Include the entire end day (through 23:59:59.9999999)
                var endDate = end.Value.Date.AddDays(1).AddTicks(-1);
                query = query.Where(e => e.Date <= endDate);
            }

            if (!string.IsNullOrWhiteSpace(categoryName))
                query = query.Where(e => e.CategoryName == categoryName);

            if (!string.IsNullOrWhiteSpace(search))
            {
                // The search term is lowercased and trimmed once. A row matches when the term
                // occurs in its notes, its category name or the text form of its amount.
                var s = search.ToLower().Trim();
                query = query.Where(e =>
                    (e.Notes != null && e.Notes.ToLower().Contains(s)) ||
                    e.CategoryName.ToLower().Contains(s) ||
                    e.Amount.ToString().Contains(s)
                );
            }

            // Newest date comes first, and expenses on the same date are ordered by creation time,
            // newest first.
            return await query.OrderByDescending(e => e.Date).ThenByDescending(e => e.CreatedAt).ToListAsync();
        }

        // Server-side paginated list + summary.
        public async Task<ExpenseListPage> QueryExpensesAsync(ExpenseListQuery q)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            // Related entities are not included yet, so the count and sum below run against the
            // filtered expense rows alone.
            var query = context.AdditionalExpenses.AsNoTracking().AsQueryable();

            if (q.StartDate.HasValue)
                query = query.Where(e => e.Date >= q.StartDate.Value.Date);
            if (q.EndDate.HasValue)
            {
                var endDate = q.EndDate.Value.Date.AddDays(1).AddTicks(-1);
                query = query.Where(e => e.Date <= endDate);
            }
            if (!string.IsNullOrWhiteSpace(q.Category))
                query = query.Where(e => e.CategoryName == q.Category);
            if (!string.IsNullOrWhiteSpace(q.Search))
            {
                var s = q.Search.ToLower().Trim();
                query = query.Where(e =>
                    (e.Notes != null && e.Notes.ToLower().Contains(s)) ||
                    e.CategoryName.ToLower().Contains(s) ||
                    e.Amount.ToString().Contains(s));
            }

            // The count and total cover every row that passes the filters, not just the returned
            // page.
            var totalCount = await query.CountAsync();
            // The cast to a nullable decimal makes the sum of an empty set come back as null,
            // which then becomes 0.
            var totalAmount = await query.SumAsync(e => (decimal?)e.Amount) ?? 0m;

            var pageQuery = query.Include(e => e.User).Include(e => e.Category);
            // Out-of-range paging values are corrected rather than rejected. A page of 0 becomes
            // 1, and a page size of 500 becomes 200 while a size of 0 becomes 1.
            var page = Math.Max(1, q.Page);
            var size = Math.Clamp(q.PageSize, 1, 200);
            // Id is the final tie-breaker, which gives a fixed order so rows do not repeat or go
            // missing between pages. Page 3 with size 50 skips 100 rows and takes the next 50.
            var items = await pageQuery
                .OrderByDescending(e => e.Date)
                .ThenByDescending(e => e.CreatedAt)
                .ThenByDescending(e => e.Id)
                .Skip((page - 1) * size)
                .Take(size)
                .ToListAsync();

            // TotalCount lets the caller work out the page count. TotalAmount is the sum over all
            // filtered rows.
            return new ExpenseListPage { Items = items, TotalCount = totalCount, TotalAmount = totalAmount };
        }

        public async Task<AdditionalExpense> AddExpenseAsync(decimal amount, DateTime date, string categoryName, string notes, int? userId = null)
        {
            // Zero and negative amounts are rejected before any database work starts.
            if (amount <= 0)
                throw UserErrors.WithText(new ArgumentException("Amount must be greater than zero."), "Tutar sıfırdan büyük olmalıdır.");

            if (string.IsNullOrWhiteSpace(categoryName))
                throw UserErrors.WithText(new ArgumentException("Category name cannot be empty."), "Kategori adı boş olamaz.");

            using var context = await _contextFactory.CreateDbContextAsync();

            // Find or create category automatically to ensure dropdown always has entries
            var normalizedCategory = categoryName.Trim();
            // A new category is saved at once so that its generated Id is available for the
            // expense. If the later expense save fails, the category remains saved.
            var category = await context.ExpenseCategories.FirstOrDefaultAsync(c => c.Name.ToLower() == normalizedCategory.ToLower());
            if (category == null)
            {
                category = new ExpenseCategory { Name = normalizedCategory };
                context.ExpenseCategories.Add(category);
                await context.SaveChangesAsync();
            }

            // CategoryName takes the stored spelling, so an input of "fuel" against an existing
            // "Fuel" is recorded as "Fuel".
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

            // Audit: new additional expense; attributed to the given user when one is provided.
            var details = System.Text.Json.JsonSerializer.Serialize(new { Amount = amount, Category = category.Name, Date = date.ToString("yyyy-MM-dd"), Notes = notes });
            const AuditActionType expenseAuditType = AuditActionType.ExpenseAdded;
            // If a user id is given, the entry is attributed to that user, under the user's name.
            // Otherwise LogAsync is used.
            if (userId.HasValue)
                await _auditService.LogExplicitAsync(userId.Value, (await context.Users.FindAsync(userId.Value))?.FullName ?? "System",
                    expenseAuditType, "Masraf", expense.Id.ToString(),
                    $"Tutar: {amount}, Kategori: {category.Name}",
                    null, details);
            else
                await _auditService.LogAsync(
                    expenseAuditType, "Masraf", expense.Id.ToString(),
                    $"Tutar: {amount}, Kategori: {category.Name}",
                    null, details);

            return expense;
        }

        public async Task<AdditionalExpense> UpdateExpenseAsync(int id, decimal amount, DateTime date, string categoryName, string notes, int? userId = null)
        {
            if (amount <= 0)
                throw UserErrors.WithText(new ArgumentException("Amount must be greater than zero."), "Tutar sıfırdan büyük olmalıdır.");

            if (string.IsNullOrWhiteSpace(categoryName))
                throw UserErrors.WithText(new ArgumentException("Category name cannot be empty."), "Kategori adı boş olamaz.");

            using var context = await _contextFactory.CreateDbContextAsync();
            // A missing id throws here, whereas DeleteExpenseAsync returns false for the same
            // case.
            var expense = await context.AdditionalExpenses.FindAsync(id);
            if (expense == null)
                throw UserErrors.WithText(new KeyNotFoundException($"Expense {id} not found."), $"Masraf kaydı bulunamadı (#{id}).");

            // Audit: capture before-values.
            var oldAmount = expense.Amount;
            // The old values are read before any assignment, because the tracked entity is changed
            // in place below.
            var oldCategoryName = expense.CategoryName;

            // Find or create new category
            var normalizedCategory = categoryName.Trim();
            // This uses the same find-or-create lookup as AddExpenseAsync. A new category is saved
            // before the expense so that its Id exists.
            var category = await context.ExpenseCategories.FirstOrDefaultAsync(c => c.Name.ToLower() == normalizedCategory.ToLower());
            if (category == null)
            {
                category = new ExpenseCategory { Name = normalizedCategory };
                context.ExpenseCategories.Add(category);
                await context.SaveChangesAsync();
            }

            expense.Amount = amount;
            expense.Date = date;
            expense.CategoryName = category.Name;
            expense.CategoryId = category.Id;
            expense.Notes = notes;
            // A null userId keeps the user already stored on the expense instead of clearing it.
            if (userId.HasValue)
                expense.UserId = userId;
            await context.SaveChangesAsync();

            // Audit: expense updated (old -> new values).
            var updDetails = JsonSerializer.Serialize(new { OldAmount = oldAmount, NewAmount = amount, OldCategory = oldCategoryName, NewCategory = category.Name, Date = date.ToString("yyyy-MM-dd"), Notes = notes });
            const AuditActionType updExpenseType = AuditActionType.ExpenseUpdated;
            // This entry always goes through LogAsync, even when a userId was passed. The details
            // hold both the old and the new amount and category.
            await _auditService.LogAsync(
                updExpenseType, "Masraf", id.ToString(),
                $"Tutar: {oldAmount} → {amount}, Kategori: {category.Name}",
                null, updDetails);

            return expense;
        }

        public async Task<bool> DeleteExpenseAsync(int id)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var expense = await context.AdditionalExpenses.FindAsync(id);
            if (expense == null) return false;
            // The expense is flagged as deleted rather than removed. Its amount and category name
            // are still read for the audit text after the save.
            expense.IsDeleted = true;
            await context.SaveChangesAsync();

            // Audit: additional expense deleted.
            await _auditService.LogAsync(AuditActionType.ExpenseDeleted, "Masraf", id.ToString(), $"Silinen masraf: {expense.Amount} ₺ ({expense.CategoryName}");
            return true;
        }
    }
}
