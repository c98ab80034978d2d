/*
 * Maintains a hierarchy of categories where each row points to an optional parent. Every public
 * method opens its own database context, and nothing is cached between calls. Listing loads all
 * categories and product links once, then builds paths and depth in memory. Create, update and
 * delete check sibling names, parent cycles, and dependent rows before saving. After every
 * successful save, an audit entry is written using the saved Id.
 */
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

/// <summary>
/// Provides business logic for managing product categories, including hierarchical structures,
/// duplicate and circular nesting checks, and guarded soft deletion.
/// </summary>
public class CategoryService : ICategoryService
{
    /// <summary>
    /// Each call creates a short-lived context from this factory and disposes it when the method
    /// ends, so entities returned by one method are not tracked by the next.
    /// </summary>
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
    private readonly IAuditService _auditService;
    private readonly IValidator<Category> _validator;
    private readonly IStringLocalizer _localizer;

    public CategoryService(
        IDbContextFactory<JalneVikDbContext> contextFactory,
        IAuditService auditService,
        IValidator<Category> validator,
        IStringLocalizer localizer)
    {
        _contextFactory = contextFactory;
        _auditService = auditService;
        _validator = validator;
        _localizer = localizer;
    }

    /// <inheritdoc />
    public async Task<List<Category>> GetAllAsync()
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        // Reads with no tracking because the computed display properties set below are only for
        // the caller, and nothing here is saved.
        var cats = await context.Categories.AsNoTracking().OrderBy(c => c.Name).ToListAsync();
        // Holds one entry per category id that has at least one product, so the flag below only
        // checks membership.
        var activeCounts = await context.Products.AsNoTracking().Where(p => p.CategoryId != null).Select(p => p.CategoryId!.Value).Distinct().ToListAsync();
        // Counts children per parent id; only whether a key exists is used below.
        var childrenMapping = cats.Where(c => c.ParentCategoryId != null).GroupBy(c => c.ParentCategoryId!.Value).ToDictionary(g => g.Key, g => g.Count());
        // Map of every loaded category by Id, which the path walk uses to climb from child to
        // parent without more queries.
        var lookup = cats.ToDictionary(c => c.Id);
        // Each category's names from the root down, walked once and used for the display and the order.
        var pathNames = new Dictionary<int, List<string>>();

        foreach (var c in cats)
        {
            c.HasChildren = childrenMapping.ContainsKey(c.Id);
            c.HasLinkedProducts = activeCounts.Contains(c.Id);
            var names = pathNames[c.Id] = GetPathNames(c, lookup);
            // The display path runs from the root down, and the depth counts the ancestors found
            // in the lookup: a root gets 0, and Cola under Soda under Drinks gets 2 with the
            // display text "Drinks / Soda / Cola".
            c.PathDisplay = string.Join(" / ", names);
            c.Depth = names.Count - 1;
        }

        // Sorting by path segments, one name at a time, places each parent directly before its
        // subtree, since a parent's path is a prefix of its children's paths.
        return cats.OrderBy(c => pathNames[c.Id], Comparer<List<string>>.Create(ComparePaths)).ToList();
    }

    /// <inheritdoc />
    public async Task<List<Category>> GetPathListAsync()
    {
        return await GetAllAsync();
    }

    /// <inheritdoc />
    public async Task<Category> GetByIdAsync(int id)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        var entity = await context.Categories.AsNoTracking().FirstOrDefaultAsync(c => c.Id == id);
        // When no row matches, null is returned.
        return entity!;
    }

    /// <inheritdoc />
    public async Task<Category> CreateAsync(Category category)
    {
        // A failed FluentValidation check throws here, before any database work is done.
        await _validator.ValidateAndThrowAsync(category);

        await using var context = await _contextFactory.CreateDbContextAsync();

        // Verify duplicated name check within parent bounds
        await ValidateNameConflictAsync(context, category.Name, category.ParentCategoryId, null);

        category.CreatedAt = DateTime.UtcNow;
        context.Categories.Add(category);
        // EF assigns the generated Id during this save, so the audit entry below can record it.
        await context.SaveChangesAsync();

        await _auditService.LogAsync(AuditActionType.CategoryCreated, nameof(Category), category.Id.ToString(), $"Created category: {category.Name}");
        return category;
    }

    /// <inheritdoc />
    public async Task<Category> UpdateAsync(Category category)
    {
        await _validator.ValidateAndThrowAsync(category);

        await using var context = await _contextFactory.CreateDbContextAsync();
        // FindAsync returns a tracked entity, so the property assignments further down are what
        // SaveChangesAsync persists.
        var existing = await context.Categories.FindAsync(category.Id);
        if (existing == null)
            throw UserErrors.WithText<KeyNotFoundException>(new KeyNotFoundException("Category not found."), "Category does not exist in database.");

        // Verify duplicated name check within parent bounds
        await ValidateNameConflictAsync(context, category.Name, category.ParentCategoryId, category.Id);

        // Circular Nesting check
        if (category.ParentCategoryId == category.Id)
            throw UserErrors.WithText<InvalidOperationException>(new InvalidOperationException("Category cannot parent itself."), "A category cannot be parented to itself.");

        // Walks up from the proposed parent through the stored hierarchy; reaching this category's
        // own Id means the new parent is one of its descendants. Example: with A above B above C,
        // making C A's parent visits C, then B, then A, and throws.
        if (category.ParentCategoryId != null)
        {
            var allCats = await context.Categories.AsNoTracking().ToListAsync();
            var lookup = allCats.ToDictionary(c => c.Id);
            var currentParent = category.ParentCategoryId;
            while (currentParent != null)
            {
                if (currentParent == category.Id)
                    throw UserErrors.WithText<InvalidOperationException>(new InvalidOperationException("Category cannot parent itself."), "A category cannot be parented to itself.");
                // A parent id missing from the lookup ends the walk, the same as reaching a root.
                currentParent = lookup.TryGetValue(currentParent.Value, out var p) ? p.ParentCategoryId : null;
            }
        }

        // The old name is saved before it is overwritten so the audit message can show both names.
        var oldName = existing.Name;
        // Only name, image and parent are copied from the input; other fields on the passed
        // category are ignored.
        existing.Name = category.Name;
        existing.ImagePath = category.ImagePath;
        existing.ParentCategoryId = category.ParentCategoryId;
        existing.UpdatedAt = DateTime.UtcNow;

        await context.SaveChangesAsync();
        await _auditService.LogAsync(AuditActionType.CategoryUpdated, nameof(Category), existing.Id.ToString(), $"Updated category from '{oldName}' to '{existing.Name}'.");
        return existing;
    }

    /// <inheritdoc />
    public async Task DeleteAsync(int id)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        var cat = await context.Categories.FindAsync(id);
        // A missing id is treated as already deleted, so repeated calls do nothing.
        if (cat == null) return;

        // Check for child category presence preventing deletion
        var hasChildren = await context.Categories.AnyAsync(c => c.ParentCategoryId == id);
        if (hasChildren)
            throw UserErrors.WithText<InvalidOperationException>(new InvalidOperationException("Cannot delete category containing sub-categories."), "Please reassign or delete all child sub-categories before removing this category.");

        // Check active product linkups preventing structural destruction
        var linkedProducts = await context.Products.AnyAsync(p => p.CategoryId == id);
        if (linkedProducts)
            throw UserErrors.WithText<InvalidOperationException>(new InvalidOperationException("Cannot delete category with linked products."), "Cannot delete this category because there are products actively linked to it.");

        // Only active quick buttons block deletion; inactive ones may still point at the category.
        var linkedQuickButtons = await context.QuickButtons.AnyAsync(q => q.IsActive && q.CategoryId == id);
        if (linkedQuickButtons)
            throw UserErrors.WithText<InvalidOperationException>(new InvalidOperationException("Cannot delete category with active quick buttons."), "Cannot delete this category because active quick buttons reference it.");

        // Soft delete: the row stays, with its flag set, and no related rows are touched.
        cat.IsDeleted = true;
        await context.SaveChangesAsync();
        await _auditService.LogAsync(AuditActionType.CategoryDeleted, nameof(Category), id.ToString(), $"Soft Deleted category: {cat.Name}");
    }

    /// <inheritdoc />
    public async Task<Category> GetOrCreateByPathAsync(string typedText)
    {
        if (string.IsNullOrWhiteSpace(typedText))
            throw UserErrors.WithText<ArgumentException>(new ArgumentException("Typed path cannot be empty."), "Please specify a valid category name.");

        // Blank and padded pieces are dropped. Example: " / Drinks// Soda " gives ["Drinks",
        // "Soda"], while "/ /" passes the whitespace check above but gives no segments.
        var segments = typedText.Split('/', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (segments.Length == 0)
            throw UserErrors.WithText<ArgumentException>(new ArgumentException("Typed path cannot be empty."), "Please specify a valid category name.");

        await using var context = await _contextFactory.CreateDbContextAsync();
        Category? currentParent = null;
        int? currentParentId = null;

        foreach (var segment in segments)
        {
            // The name match ignores case and is limited to the current level; on the first pass,
            // currentParentId is null, so only root categories are searched.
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
                // Each new segment is saved right away so its generated Id can be the parent of
                // the next segment.
                await context.SaveChangesAsync();
                await _auditService.LogAsync(AuditActionType.CategoryCreated, nameof(Category), match.Id.ToString(), $"Created category: {match.Name}");
            }
            currentParent = match;
            currentParentId = match.Id;
        }

        // Segments is not empty at this point, so the loop ran at least once and this is the
        // category for the last segment.
        return currentParent!;
    }

    /// <summary>
    /// Verifies if a sibling category with the same name already exists at the same parent level.
    /// </summary>
    private static async Task ValidateNameConflictAsync(JalneVikDbContext context, string name, int? parentId, int? excludeId)
    {
        // The candidate is trimmed and lowered, but stored names are only lowered. Example: " Soda
        // " is compared as "soda" and matches a sibling named "SODA".
        var lowerName = name.Trim().ToLower();
        // With no excludeId, -1 is used, so no ordinary positive Id is excluded; on update, the
        // category's own row is skipped so keeping its name is not a conflict.
        var conflict = await context.Categories.AnyAsync(c => c.Id != (excludeId ?? -1) && c.ParentCategoryId == parentId && c.Name.ToLower() == lowerName);
        if (conflict)
            throw UserErrors.WithText<InvalidOperationException>(new InvalidOperationException("Name conflict within bounds."), "A category with this name already exists at this hierarchical level.");
    }

    /// <summary>
    /// Compares two root-first name paths, segment by segment.
    /// </summary>
    private static int ComparePaths(List<string> pa, List<string> pb)
    {
        for (int i = 0; i < Math.Min(pa.Count, pb.Count); i++)
        {
            int r = string.Compare(pa[i], pb[i], StringComparison.CurrentCulture);
            if (r != 0) return r;
        }
        return pa.Count.CompareTo(pb.Count);
    }

    /// <summary>
    /// Returns the category names from the root down to the category, climbing through the
    /// ancestors found in the lookup.
    /// </summary>
    private static List<string> GetPathNames(Category c, Dictionary<int, Category> lookup)
    {
        var parts = new List<string> { c.Name };
        var parentId = c.ParentCategoryId;
        while (parentId != null && lookup.TryGetValue(parentId.Value, out var parent))
        {
            parts.Insert(0, parent.Name);
            parentId = parent.ParentCategoryId;
        }
        return parts;
    }
}
