/*
 * Reads, validates, creates, updates, soft-deletes and resolves product categories that form a
 * tree through ParentCategoryId. Each public method opens its own short-lived context from the
 * factory, so no tracked state is shared between calls. Writes pass through the validator, then a
 * per-parent case-insensitive name check, and are saved before an audit entry is logged, so the
 * logged Id is the one the database assigned. Reads return untracked entities enriched with tree
 * data (children, linked products, slash-joined path and depth) computed in memory from one full
 * load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;
using FluentValidation;

namespace JalneVik.Application.Services
{
    public class CategoryService : ICategoryService
    {
        private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
        private readonly IAuditService _auditService;
        private readonly IValidator<Category> _validator;
        private readonly IStringLocalizer _localizer;

        public CategoryService(IDbContextFactory<JalneVikDbContext> contextFactory, IAuditService auditService, IValidator<Category> validator, IStringLocalizer localizer)
        {
            _contextFactory = contextFactory;
            _auditService = auditService;
            _validator = validator;
            _localizer = localizer;
        }

        public async Task<List<Category>> GetAllAsync()
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            // Loads every category once so the parent chains below can be walked from the
            // in-memory dictionary without further queries.
            var categories = await context.Categories.AsNoTracking().OrderBy(c => c.Name).ToListAsync();
            var usedIds = await context.Products
                .AsNoTracking()
                .Where(p => p.CategoryId != null)
                .Select(p => p.CategoryId!.Value)
                .Distinct()
                .ToListAsync();

            // Maps each parent Id to its number of direct children; only key presence is used, to
            // set HasChildren.
            var childLookup = categories.Where(c => c.ParentCategoryId.HasValue)
                .GroupBy(c => c.ParentCategoryId!.Value)
                .ToDictionary(g => g.Key, g => g.Count());
            var byId = categories.ToDictionary(c => c.Id);

            foreach (var category in categories)
            {
                category.HasChildren = childLookup.ContainsKey(category.Id);
                category.HasLinkedProducts = usedIds.Contains(category.Id);
                var (path, depth) = BuildPath(category, byId);
                category.PathDisplay = path;
                category.Depth = depth;
            }

            // Sorting by the joined path places each parent directly before its descendants, e.g.
            // "Drinks" before "Drinks/Tea".
            return categories.OrderBy(c => c.PathDisplay).ToList();
        }

        public async Task<List<Category>> GetPathListAsync()
        {
            // Returns the same path-sorted, enriched list as GetAllAsync.
            return await GetAllAsync();
        }

        public async Task<Category?> GetByIdAsync(int id)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            return await context.Categories.AsNoTracking().FirstOrDefaultAsync(c => c.Id == id);
        }

        public async Task<Category> CreateAsync(Category category)
        {
            await _validator.ValidateAndThrowAsync(category);
            using var context = await _contextFactory.CreateDbContextAsync();

            await EnsureNoDuplicateNameAsync(context, category.Name, category.ParentCategoryId);

            // CreatedAt is always overwritten with the current UTC time, whatever the caller set.
            category.CreatedAt = DateTime.UtcNow;
            context.Categories.Add(category);
            await context.SaveChangesAsync();

            // Runs after SaveChangesAsync so category.Id holds the generated key.
            await _auditService.LogAsync(AuditActionType.CategoryCreated, nameof(Category), category.Id.ToString(), $"Created category: {category.Name}");
            return category;
        }

        public async Task<Category> UpdateAsync(Category category)
        {
            await _validator.ValidateAndThrowAsync(category);
            using var context = await _contextFactory.CreateDbContextAsync();

            // Loaded with tracking so the property assignments below are written by
            // SaveChangesAsync.
            var existing = await context.Categories.FindAsync(category.Id) ?? throw new KeyNotFoundException("Category not found");

            // Passing the category's own Id keeps an unchanged name from clashing with itself.
            await EnsureNoDuplicateNameAsync(context, category.Name, category.ParentCategoryId, category.Id);

            if (category.ParentCategoryId == category.Id)
            {
                throw new InvalidOperationException("CircularCategoryReference");
            }

            if (category.ParentCategoryId.HasValue)
            {
                // Walks the stored ancestors of the new parent; if the walk reaches this category,
                // the move would create a loop. Example: moving A under C where C's stored parent
                // is B and B's is A gives C→B→A and throws. A missing ancestor ends the walk
                // without error.
                var allCategories = await context.Categories.AsNoTracking().ToListAsync();
                var byId = allCategories.ToDictionary(c => c.Id);
                var cursor = category.ParentCategoryId;

                while (cursor.HasValue)
                {
                    if (cursor.Value == category.Id)
                    {
                        throw new InvalidOperationException("CircularCategoryReference");
                    }

                    if (!byId.TryGetValue(cursor.Value, out var parent))
                    {
                        break;
                    }

                    cursor = parent.ParentCategoryId;
                }
            }

            // Captured before overwriting so the audit message can show both names.
            var oldName = existing.Name;
            // Only name, image path and parent are copied from the input; other incoming fields
            // are ignored.
            existing.Name = category.Name;
            existing.ImagePath = category.ImagePath;
            existing.ParentCategoryId = category.ParentCategoryId;
            existing.UpdatedAt = DateTime.UtcNow;

            await context.SaveChangesAsync();
            await _auditService.LogAsync(AuditActionType.CategoryUpdated, nameof(Category), existing.Id.ToString(), $"Updated category: {oldName} -> {existing.Name}");
            return existing;
        }

        public async Task DeleteAsync(int id)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var category = await context.Categories.FindAsync(id);
            // An unknown Id is treated as already deleted and returns without error or audit
            // entry.
            if (category == null) return;

            // Checks run in order children, products, active quick buttons; the first one that
            // matches throws its code and nothing is changed.
            var hasChildren = await context.Categories.AnyAsync(c => c.ParentCategoryId == id);
            if (hasChildren)
            {
                throw new InvalidOperationException("CategoryHasChildren");
            }

            var hasProducts = await context.Products.AnyAsync(p => p.CategoryId == id);
            if (hasProducts)
            {
                throw new InvalidOperationException("CategoryHasProducts");
            }

            var hasActiveQuickButton = await context.QuickButtons.AnyAsync(q => q.IsActive && q.CategoryId == id);
            if (hasActiveQuickButton)
            {
                throw new InvalidOperationException("CategoryHasQuickButton");
            }

            // Soft delete: the row stays and is only flagged.
            category.IsDeleted = true;
            await context.SaveChangesAsync();
            await _auditService.LogAsync(AuditActionType.CategoryDeleted, nameof(Category), id.ToString(), $"Deleted category: {category.Name}");
        }

        public async Task<Category> GetOrCreateByPathAsync(string typedText)
        {
            if (string.IsNullOrWhiteSpace(typedText)) throw new ArgumentException("Category path cannot be empty");

            // Empty and whitespace-only segments are dropped, so " Drinks / /Tea " becomes
            // ["Drinks", "Tea"].
            var segments = typedText.Split('/', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            if (segments.Length == 0) throw new ArgumentException("Category path cannot be empty");

            using var context = await _contextFactory.CreateDbContextAsync();
            Category? current = null;
            int? currentParentId = null;

            foreach (var segment in segments)
            {
                // Each segment is matched case-insensitively among children of the previous
                // segment's category, starting at the roots.
                var match = await context.Categories.FirstOrDefaultAsync(c => c.ParentCategoryId == currentParentId && c.Name.ToLower() == segment.ToLower());
                if (match == null)
                {
                    match = new Category
                    {
                        Name = segment,
                        ParentCategoryId = currentParentId,
                        CreatedAt = DateTime.UtcNow
                    };
                    context.Categories.Add(match);
                    // Saved per segment because the new Id becomes the parent for the next
                    // segment's lookup.
                    await context.SaveChangesAsync();
                    await _auditService.LogAsync(AuditActionType.CategoryCreated, nameof(Category), match.Id.ToString(), $"Created category: {match.Name}");
                }

                current = match;
                currentParentId = match.Id;
            }

            // Non-null here since at least one segment was processed.
            return current!;
        }

        private static async Task EnsureNoDuplicateNameAsync(JalneVikDbContext context, string name, int? parentCategoryId, int? excludeId = null)
        {
            // The input is trimmed and lowered but stored names are only lowered, so they are
            // compared as stored.
            var normalizedName = name.Trim().ToLower();
            // With no excludeId the filter uses -1, so on create only a row whose Id is -1 would
            // be skipped.
            var exists = await context.Categories.AnyAsync(c => c.Id != (excludeId ?? -1) && c.ParentCategoryId == parentCategoryId && c.Name.ToLower() == normalizedName);
            if (exists) throw new InvalidOperationException("CategoryNameExists");
        }

        /// <summary>
        /// Prepends ancestor names while walking up; depth counts ancestors found. "Tea" under root
        /// "Drinks" yields ("Drinks/Tea", 1). The walk stops at a parent Id absent from the
        /// dictionary.
        /// </summary>
        private static (string PathDisplay, int Depth) BuildPath(Category category, IReadOnlyDictionary<int, Category> byId)
        {
            var parts = new List<string> { category.Name };
            var depth = 0;
            var parentId = category.ParentCategoryId;

            while (parentId.HasValue && byId.TryGetValue(parentId.Value, out var parent))
            {
                parts.Insert(0, parent.Name);
                parentId = parent.ParentCategoryId;
                depth++;
            }

            return (string.Join("/", parts), depth);
        }
    }
}
