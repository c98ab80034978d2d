/*
 * Provides create, read, update, delete and path-based lookup for a tree of categories, where each
 * category points to an optional parent by id. Every public method opens its own short-lived
 * database context from the factory and disposes it when done. Writes check the input with the
 * injected validator, then check for a same-named sibling, save the change and then write an audit
 * entry. Reads rebuild each category's display path and depth in memory by walking parent links.
 * Deletion sets a flag rather than removing the row, and is refused while children, products or
 * active quick buttons still refer to the category.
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
/// Manages the category tree hierarchy.
/// </summary>
public class CategoryService : ICategoryService
{
    /// <summary>
    /// Each method creates and disposes its own context from this factory, so no tracked entities
    /// are shared between calls.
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

    /// <summary>
    /// Retrieves all categories and correctly builds hierarchical PathDisplay and Depth.
    /// </summary>
    public async Task<List<Category>> GetAllAsync()
    {
        // The categories and product links are loaded in two queries, and everything after that is
        // computed in memory.
        await using var context = await _contextFactory.CreateDbContextAsync();
        var categories = await context.Categories.AsNoTracking().OrderBy(c => c.Name).ToListAsync();
        // Product category ids are de-duplicated by the database and then put in a hash set, so
        // the per-category membership test below is a constant-time lookup.
        var linkedCategoryIds = (await context.Products.AsNoTracking()
            .Where(p => p.CategoryId != null)
            .Select(p => p.CategoryId!.Value)
            .Distinct()
            .ToListAsync())
            .ToHashSet();
        // Counts children per parent id, but only key presence is used, to set HasChildren.
        var childCountByParent = categories
            .Where(c => c.ParentCategoryId.HasValue)
            .GroupBy(c => c.ParentCategoryId!.Value)
            .ToDictionary(g => g.Key, g => g.Count());

        // The id lookup lets BuildPath walk up the tree without further queries.
        var byId = categories.ToDictionary(c => c.Id);
        foreach (var cat in categories)
        {
            cat.HasChildren = childCountByParent.ContainsKey(cat.Id);
            cat.HasLinkedProducts = linkedCategoryIds.Contains(cat.Id);
            var (path, depth) = BuildPath(cat, byId);
            cat.PathDisplay = path;
            cat.Depth = depth;
        }

        // The final order is by the full path string, so each parent's path comes directly before
        // the paths of its children.
        return categories.OrderBy(c => c.PathDisplay).ToList();
    }

    /// <summary>
    /// Retrieves a flat list of categories sorted by their full hierarchical path.
    /// </summary>
    public async Task<List<Category>> GetPathListAsync()
    {
        return await GetAllAsync();
    }

    /// <summary>
    /// Retrieves a single category by ID.
    /// </summary>
    public async Task<Category?> GetByIdAsync(int id)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        return await context.Categories.AsNoTracking().FirstOrDefaultAsync(c => c.Id == id);
    }

    /// <summary>
    /// Creates a category.
    /// </summary>
    public async Task<Category> CreateAsync(Category category)
    {
        // The validator runs before a context is opened, so input it rejects never reaches the
        // database.
        await _validator.ValidateAndThrowAsync(category);

        await using var context = await _contextFactory.CreateDbContextAsync();

        // Throws if a sibling under the same parent already has the name, ignoring case.
        await ValidateCategoryMembers(context, category.Name, category.ParentCategoryId);

        category.CreatedAt = DateTime.UtcNow;
        context.Categories.Add(category);
        // Saving assigns the generated Id, which the audit entry below needs.
        await context.SaveChangesAsync();

        await _auditService.LogAsync(
            AuditActionType.CategoryCreate,
            "Category",
            category.Id.ToString(),
            details: "Created: " + category.Name
        );

        return category;
    }

    /// <summary>
    /// Updates a category.
    /// </summary>
    public async Task<Category> UpdateAsync(Category category)
    {
        await _validator.ValidateAndThrowAsync(category);

        await using var context = await _contextFactory.CreateDbContextAsync();

        // The found entity is tracked, so the property assignments further down are what
        // SaveChangesAsync writes.
        var existing = await context.Categories.FindAsync(category.Id)
            ?? throw new KeyNotFoundException("Category not found");
        // The category's own id is excluded, so keeping its current name does not count as a
        // duplicate.
        await ValidateCategoryMembers(context, category.Name, category.ParentCategoryId, category.Id);

        // Catches the direct self-parent case before the full ancestor walk is loaded.
        if (category.ParentCategoryId == category.Id)
        {
            throw new InvalidOperationException("Cannot set category as parent of itself");
        }

        // Walks up from the new parent to check that the category would not become its own
        // ancestor. Example: moving A under C, where C's parent is B and B's parent is A, reaches
        // A's id on the second step and throws.
        if (category.ParentCategoryId != null)
        {
            var allCategories = (await context.Categories.AsNoTracking().ToListAsync()).ToDictionary(c => c.Id);

            int? currentId = category.ParentCategoryId;
            while (currentId.HasValue)
            {
                if (currentId == category.Id)
                {
                    throw new InvalidOperationException("Cannot set category as parent of itself");
                }

                // The walk ends at a root (null parent) or at a parent id missing from the loaded
                // set.
                currentId = allCategories.TryGetValue(currentId.Value, out var parent) ? parent.ParentCategoryId : null;
            }
        }

        // The old name is kept only for the audit message.
        var oldName = existing.Name;
        existing.Name = category.Name;
        existing.ImagePath = category.ImagePath;
        existing.ParentCategoryId = category.ParentCategoryId;
        existing.UpdatedAt = DateTime.UtcNow;

        await context.SaveChangesAsync();

        await _auditService.LogAsync(
            AuditActionType.CategoryUpdate,
            "Category",
            existing.Id.ToString(),
            details: "Updated Category: " + oldName + " -> " + existing.Name
        );

        return existing;
    }

    /// <summary>
    /// Deletes a category.
    /// </summary>
    public async Task DeleteAsync(int id)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();

        var category = await context.Categories.FindAsync(id);
        if (category == null)
        {
            // A missing id returns quietly instead of throwing.
            return;
        }

        // These three checks run in order, so only the first blocking reason is reported, as a
        // message key.
        var hasChildren = await context.Categories.AnyAsync(c => c.ParentCategoryId == id);
        if (hasChildren)
        {
            throw new InvalidOperationException("MsgCategoryHasChildren");
        }

        var hasLinkedProducts = await context.Products.AnyAsync(p => p.CategoryId == id);
        if (hasLinkedProducts)
        {
            throw new InvalidOperationException("MsgCategoryHasProducts");
        }

        var hasLinkedButtons = await context.QuickButtons.AnyAsync(b =>
            b.IsActive &&
            b.CategoryId == id);
        if (hasLinkedButtons)
        {
            throw new InvalidOperationException("MsgCategoryHasButtons");
        }

        // The row is kept and only flagged as deleted.
        category.IsDeleted = true;
        await context.SaveChangesAsync();

        await _auditService.LogAsync(
            AuditActionType.CategoryDelete,
            "Category",
            id.ToString(),
            details: "Deleted Category: " + category.Name
        );
    }

    /// <summary>
    /// Smart lookup backend resolver that parses a text structure containing nested forward slashes (e.g. "Docs/Archive/2024").
    /// Traverses categories tree step-by-step. For any missing path branches, it transparently creates the category records on the fly.
    /// </summary>
    public async Task<Category> GetOrCreateByPathAsync(string typedText)
    {
        if (string.IsNullOrWhiteSpace(typedText))
        {
            throw new ArgumentException("Invalid category path text string");
        }

        // Splitting trims each segment and drops empty ones. Example: "Docs / Archive//2024" gives
        // "Docs", "Archive" and "2024". Input made only of slashes and spaces gives no parts, and
        // the check below throws.
        var parts = typedText.Split('/', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (parts.Length == 0)
        {
            throw new ArgumentException("Invalid category path text string");
        }

        await using var context = await _contextFactory.CreateDbContextAsync();

        // Starts at the root level, where ParentCategoryId is null.
        int? currentParentId = null;
        Category? lastCategory = null;

        foreach (var name in parts)
        {
            // Find child with exact name matching current parent
            var existing = await context.Categories.FirstOrDefaultAsync(c =>
                c.ParentCategoryId == currentParentId &&
                c.Name.ToLower() == name.ToLower());

            if (existing == null)
            {
                // Found gap in the tree -> transparently create on the fly!
                var newCategory = new Category
                {
                    Name = name,
                    ParentCategoryId = currentParentId,
                    CreatedAt = DateTime.UtcNow,
                };

                context.Categories.Add(newCategory);
                // Each new level is saved at once so that its generated Id can be the parent for
                // the next segment.
                await context.SaveChangesAsync();

                await _auditService.LogAsync(
                    AuditActionType.CategoryCreate,
                    "Category",
                    newCategory.Id.ToString(),
                    details: "Created: " + newCategory.Name
                );

                existing = newCategory;
            }

            lastCategory = existing;
            currentParentId = existing.Id; // Next level search parent
        }

        // At least one segment was processed, so the deepest category found or created is always
        // set here.
        return lastCategory!;
    }

    // ============================================================================
    // INTERNAL HELPERS
    // ============================================================================

    /// <summary>
    /// Ensures that no duplicate category name exists at the exact same tree level
    /// (i.e. same parent). A category can safely share a name with another category
    /// as long as they have different parents. Case-insensitive.
    /// </summary>
    private static async Task ValidateCategoryMembers(JalneVikDbContext ctx, string name, int? parentId, int? excludeId = null)
    {
        // Only the incoming name is trimmed. Stored names are lower-cased but not trimmed in this
        // comparison.
        var lowerName = name.Trim().ToLower();

        var duplicate = await ctx.Categories.AnyAsync(c =>
            c.Id != (excludeId ?? -1) &&
            c.ParentCategoryId == parentId &&
            c.Name.ToLower() == lowerName);

        if (duplicate)
        {
            throw new InvalidOperationException("MsgCategoryDuplicate");
        }
    }

    /// <summary>
    /// Builds ' &gt; ' separated full path string by traversing parent links upward.
    /// </summary>
    private static (string Path, int Depth) BuildPath(Category cat, Dictionary<int, Category> lookup)
    {
        var path = new List<string> { cat.Name };
        var depth = 0;
        var currentId = cat.ParentCategoryId;

        while (currentId != null && lookup.TryGetValue(currentId.Value, out var parent))
        {
            path.Insert(0, parent.Name);
            currentId = parent.ParentCategoryId;
            depth++;
        }

        // Example: "2024" under "Archive" under root "Docs" gives "Docs > Archive > 2024" with
        // depth 2. A root category gives its own name and depth 0.
        return (string.Join(" > ", path), depth);
    }
}
