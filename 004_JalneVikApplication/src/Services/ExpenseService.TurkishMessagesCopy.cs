/*
 * Manages expense categories and expense records through Entity Framework Core, and writes an
 * audit entry after each successful create, update or delete. Each public method opens its own
 * short-lived context from the factory and disposes it on return, so no tracked entities carry
 * over between calls. Categories are matched by trimmed, lower-cased name, and an expense given an
 * unknown category name creates that category first. Expenses store both a CategoryId and a copy
 * of the category name; renames rewrite that copy, and the list filters compare against it.
 * Deletes set IsDeleted and save instead of removing rows.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;
using System.Text.Json;

namespace JalneVik.Application.Services
{
    public class ExpenseService : IExpenseService
    {
        /// <summary>
        /// A factory rather than one injected context, so each async call works on a context of its
        /// own.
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
            var list = await context.ExpenseCategories.AsNoTracking().OrderBy(c => c.Name).ToListAsync();
            // Only non-null CategoryId values are taken and Distinct collapses repeats, so
            // expenses pointing at categories 3, 3 and 7 yield [3, 7].
            var linked = await context.AdditionalExpenses.AsNoTracking()
                .Where(e => e.CategoryId != null)
                .Select(e => e.CategoryId!.Value)
                .Distinct()
                .ToListAsync();
            // The flag is set in memory on untracked entities and is never saved, so it reflects
            // usage only at the moment of this query.
            foreach (var c in list)
                c.HasLinkedExpenses = linked.Contains(c.Id);
            return list;
        }

        public async Task<ExpenseCategory> AddCategoryAsync(string name)
        {
            if (string.IsNullOrWhiteSpace(name)) throw new ArgumentException("Kategori adı boş olamaz.");
            using var context = await _contextFactory.CreateDbContextAsync();
            name = name.Trim();
            // A case-insensitive match returns the existing category as is, and writes no audit
            // entry.
            var exists = await context.ExpenseCategories.FirstOrDefaultAsync(c => c.Name.ToLower() == name.ToLower());
            if (exists != null) return exists;
            var cat = new ExpenseCategory { Name = name };
            context.ExpenseCategories.Add(cat);
            // Saving before logging makes the key assigned on insert available for the audit
            // entry.
            await context.SaveChangesAsync();
            await _auditService.LogAsync(AuditActionType.ExpenseCategoryCreated, "Kategori", cat.Id.ToString(), $"Kategori: {cat.Name}");
            return cat;
        }

        public async Task<ExpenseCategory> UpdateCategoryAsync(int id, string newName)
        {
            if (string.IsNullOrWhiteSpace(newName)) throw new ArgumentException("Kategori adı boş olamaz.");
            using var context = await _contextFactory.CreateDbContextAsync();
            var cat = await context.ExpenseCategories.FindAsync(id);
            if (cat == null) throw new KeyNotFoundException("Kategori bulunamadı.");

            newName = newName.Trim();
            var oldName = cat.Name;

            // The category itself is excluded from the duplicate check, so changing only the
            // casing, for example "food" to "Food", is allowed.
            var duplicate = await context.ExpenseCategories
                .FirstOrDefaultAsync(c => c.Id != id && c.Name.ToLower() == newName.ToLower());
            if (duplicate != null) throw new InvalidOperationException("Bu isimde bir kategori zaten var.");

            // Update linked expenses
            var linkedExpenses = await context.AdditionalExpenses
                .Where(e => e.CategoryId == id)
                .ToListAsync();
            // Expenses keep their own copy of the category name. The rename and these rewrites go
            // out in the single SaveChangesAsync call below.
            foreach (var exp in linkedExpenses)
                exp.CategoryName = newName;

            cat.Name = newName;
            await context.SaveChangesAsync();
            await _auditService.LogAsync(AuditActionType.ExpenseCategoryUpdated, "Kategori", id.ToString(),
                $"Eski: {oldName}, Yeni: {newName}");
            return cat;
        }

        public async Task<bool> DeleteCategoryAsync(int id)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var cat = await context.ExpenseCategories.FindAsync(id);
            if (cat == null) return false;

            // Deletion is refused while any expense references the category, so only unused
            // categories get flagged.
            var hasExpenses = await context.AdditionalExpenses.AnyAsync(e => e.CategoryId == id);
            if (hasExpenses) throw new InvalidOperationException("Bu kategoriye ait harcama(lar) bulunduğu için silinemez.");

            // Soft delete: the row stays, with IsDeleted set.
            cat.IsDeleted = true;
            await context.SaveChangesAsync();
            await _auditService.LogAsync(AuditActionType.ExpenseCategoryDeleted, "Kategori", id.ToString(), $"Kategori: {cat.Name}");

            return true;
        }

        public async Task<List<AdditionalExpense>> GetExpensesAsync(DateTime? start = null, DateTime? end = null, string? categoryName = null, string? search = null)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var query = context.AdditionalExpenses.Include(e => e.User).Include(e => e.Category).AsNoTracking();

            // The start bound is cut to midnight, so any time of day on the argument is ignored.
            if (start.HasValue)
                query = query.Where(e => e.Date >= start.Value.Date);

            if (end.HasValue)
                query = query.Where(e => e.Date <= end.Value.Date.AddDays(1).AddTicks(-1));

            // Filters by exact equality on the stored name copy, not on CategoryId.
            if (!string.IsNullOrWhiteSpace(categoryName))
                query = query.Where(e => e.CategoryName == categoryName);

            if (!string.IsNullOrWhiteSpace(search))
            {
                // Search text is lower-cased and trimmed, then matched against notes, the category
                // name or the amount rendered as text, so "12" also hits an amount whose text
                // contains 12.
                var s = search.ToLower().Trim();
                query = query.Where(e => (e.Notes != null && e.Notes.ToLower().Contains(s))
                                      || e.CategoryName.ToLower().Contains(s)
                                      || e.Amount.ToString().Contains(s));
            }

            // Newest date first; expenses on the same date are ordered by creation time, newest
            // first.
            return await query.OrderByDescending(e => e.Date).ThenByDescending(e => e.CreatedAt).ToListAsync();
        }

        public async Task<AdditionalExpense> AddExpenseAsync(decimal amount, DateTime date, string categoryName, string? notes, int? userId = null)
        {
            if (amount <= 0) throw new ArgumentException("Tutar 0'dan büyük olmalıdır.");
            if (string.IsNullOrWhiteSpace(categoryName)) throw new ArgumentException("Kategori adı boş olamaz.");
            using var context = await _contextFactory.CreateDbContextAsync();

            categoryName = categoryName.Trim();
            var category = await context.ExpenseCategories
                .FirstOrDefaultAsync(c => c.Name.ToLower() == categoryName.ToLower());
            // An unknown category is created and saved first so its Id exists for the expense. The
            // expense takes the stored category's name, so an existing category's casing wins over
            // the input.
            if (category == null)
            {
                category = new ExpenseCategory { Name = categoryName };
                context.ExpenseCategories.Add(category);
                await context.SaveChangesAsync();
            }

            var expense = new AdditionalExpense { Amount = amount, Date = date, CategoryName = category.Name, CategoryId = category.Id, Notes = notes, UserId = userId };
            context.AdditionalExpenses.Add(expense);
            await context.SaveChangesAsync();

            // The JSON snapshot stores the date as year-month-day text, so time of day is not
            // recorded in it.
            var newValues = JsonSerializer.Serialize(new { Amount = amount, Category = category.Name, Date = date.ToString("yyyy-MM-dd"), Notes = notes });
            // With a userId, the explicit overload receives that id and the literal "N/A"; without
            // one, LogAsync is used.
            if (userId.HasValue)
            {
                await _auditService.LogExplicitAsync((int)userId.Value, "N/A", AuditActionType.ExpenseCreated, "Harcama", expense.Id.ToString(), $"Tutar: {amount}, Kategori: {category.Name}", null, newValues);
            }
            else
            {
                await _auditService.LogAsync(AuditActionType.ExpenseCreated, "Harcama", expense.Id.ToString(), $"Tutar: {amount}, Kategori: {category.Name}", null, newValues);
            }
            return expense;
        }

        public async Task<AdditionalExpense> UpdateExpenseAsync(int id, decimal amount, DateTime date, string categoryName, string? notes, int? userId = null)
        {
            if (amount <= 0) throw new ArgumentException("Tutar 0'dan büyük olmalıdır.");
            if (string.IsNullOrWhiteSpace(categoryName)) throw new ArgumentException("Kategori adı boş olamaz.");
            using var context = await _contextFactory.CreateDbContextAsync();
            var expense = await context.AdditionalExpenses.FindAsync(id);
            if (expense == null) throw new KeyNotFoundException("Harcama bulunamadı.");

            categoryName = categoryName.Trim();
            var category = await context.ExpenseCategories
                .FirstOrDefaultAsync(c => c.Name.ToLower() == categoryName.ToLower());
            // Same lookup-or-create step as for adding; the new category is saved before the
            // expense is changed.
            if (category == null)
            {
                category = new ExpenseCategory { Name = categoryName };
                context.ExpenseCategories.Add(category);
                await context.SaveChangesAsync();
            }

            // Old amount and category are captured before being overwritten, so the audit entry
            // can show both sides.
            var oldAmount = expense.Amount;
            var oldCategory = expense.CategoryName;
            expense.Amount = amount;
            expense.Date = date;
            expense.CategoryName = category.Name;
            expense.CategoryId = category.Id;
            expense.Notes = notes;
            // A null userId keeps the stored UserId instead of clearing it.
            if (userId.HasValue) expense.UserId = userId;
            await context.SaveChangesAsync();

            var newValues = JsonSerializer.Serialize(new { OldAmount = oldAmount, Amount = amount, OldCategory = oldCategory, Category = category.Name, Date = date.ToString("yyyy-MM-dd"), Notes = notes });
            await _auditService.LogAsync(AuditActionType.ExpenseUpdated, "Harcama", id.ToString(), $"Eski: {oldAmount}, Yeni: {amount}, Kategori: {category.Name}", null, newValues);
            return expense;
        }

        public async Task<bool> DeleteExpenseAsync(int id)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var expense = await context.AdditionalExpenses.FindAsync(id);
            // An unknown id returns false instead of throwing.
            if (expense == null) return false;

            expense.IsDeleted = true;
            await context.SaveChangesAsync();
            // Amount and category for the audit message come from the entity loaded above.
            await _auditService.LogAsync(AuditActionType.ExpenseDeleted, "Harcama", id.ToString(),
                $"Tutar: {expense.Amount}, Kategori: {expense.CategoryName}");
            return true;
        }

        public async Task<ExpenseListPage> QueryExpensesAsync(ExpenseListQuery q)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var query = context.AdditionalExpenses.AsNoTracking();

            if (q.StartDate.HasValue) query = query.Where(e => e.Date >= q.StartDate.Value.Date);
            if (q.EndDate.HasValue)   query = query.Where(e => e.Date <= q.EndDate.Value.Date.AddDays(1).AddTicks(-1));
            if (!string.IsNullOrWhiteSpace(q.Category)) query = query.Where(e => e.CategoryName == q.Category);

            if (!string.IsNullOrWhiteSpace(q.Search))
            {
                var s = q.Search.ToLower().Trim();
                query = query.Where(e => (e.Notes != null && e.Notes.ToLower().Contains(s))
                                      || e.CategoryName.ToLower().Contains(s)
                                      || e.Amount.ToString().Contains(s));
            }

            // Count and sum run on the filtered query before paging, so the totals cover every
            // match, not just the returned page.
            var total = await query.CountAsync();
            // Casting to nullable decimal makes the sum of an empty set come back as null, which
            // becomes 0.
            var totalAmount = (await query.SumAsync(e => (decimal?)e.Amount)) ?? 0m;

            // Page below 1 becomes 1, and PageSize is clamped to 1..200. For example, Page 3 with
            // PageSize 50 skips 100 rows and takes 50, and PageSize 500 becomes 200.
            var page = Math.Max(1, q.Page);
            var take = Math.Clamp(q.PageSize, 1, 200);
            var items = await query
                .Include(e => e.User)
                .Include(e => e.Category)
                .OrderByDescending(e => e.Date).ThenByDescending(e => e.CreatedAt).ThenByDescending(e => e.Id)
                .Skip((page - 1) * take).Take(take)
                .ToListAsync();

            return new ExpenseListPage { Items = items, TotalCount = total, TotalAmount = totalAmount };
        }
    }
}
