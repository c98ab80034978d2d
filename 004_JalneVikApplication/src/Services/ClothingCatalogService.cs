/*
 * Keeps the global clothing reference lists (size groups with their sizes, product colors and
 * brands) and resolves which size groups a category inherits through its parent chain. Each public
 * method opens its own short-lived context from the factory, so the service keeps no entity state
 * between calls, and entities it returns are no longer tracked. Save methods trim and validate
 * names, reject duplicates among rows not soft-deleted, write the change, then record an audit
 * entry. Delete methods soft-delete, or only deactivate a row that variants, products or category
 * links still reference, and report which happened. EnsureDefaultsAsync seeds localized size
 * groups and colors into empty tables once, guarded by a settings flag.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

/// <summary>
/// The CRUD catalogs behind the clothing features: the product-color and brand reference lists
/// and the shared size groups (with their sizes) used by categories and product variants. The
/// lists are global, with no company scoping. Default size groups and colors are seeded once,
/// and only into empty tables; a setting flag records that the seeding has run.
/// </summary>
public class ClothingCatalogService : IClothingCatalogService
{
    /// <summary>
    /// Settings key for the seeding flag; EnsureDefaultsAsync returns early once it reads true and
    /// sets it only after the seed rows are saved.
    /// </summary>
    private const string SeedFlagKey = "Clothing_CatalogDefaultsSeeded";

    /// <summary>
    /// Each method creates and disposes its own context, so two calls never share tracked entities.
    /// </summary>
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
    private readonly IAuditService _auditService;
    private readonly ISettingsService _settings;
    /// <summary>
    /// Used only to turn resource keys into display text while seeding defaults.
    /// </summary>
    private readonly IStringLocalizer _localizer;

    public ClothingCatalogService(
        IDbContextFactory<JalneVikDbContext> contextFactory,
        IAuditService auditService,
        ISettingsService settings,
        IStringLocalizer localizer)
    {
        _contextFactory = contextFactory;
        _auditService = auditService;
        _settings = settings;
        _localizer = localizer;
    }

    /// <summary>
    /// Trims the name and throws with the given message plus "!" when nothing remains; "  Denim  "
    /// becomes "Denim", while null or "   " throws.
    /// </summary>
    private static string NormalizeName(string? name, string needed)
    {
        var trimmed = (name ?? string.Empty).Trim();
        if (trimmed.Length == 0)
            throw new ArgumentException(needed + "!");
        return trimmed;
    }

    #region Size groups

    /// <summary>Every size group (with its sizes), optionally including the inactive ones.</summary>
    public async Task<List<SizeGroup>> GetSizeGroupsAsync(bool includeInactive = false)
    {
        await using var db = await _contextFactory.CreateDbContextAsync();
        IQueryable<SizeGroup> query = db.SizeGroups.AsNoTracking().Include(g => g.Sizes);
        // Soft-deleted groups are always left out; inactive ones only when includeInactive is
        // false.
        query = query.Where(g => !g.IsDeleted && (includeInactive || g.IsActive));
        var groups = await query.OrderBy(g => g.SortOrder).ThenBy(g => g.Id).ToListAsync();
        // Include loads every size of the group, so deleted and, if asked, inactive sizes are
        // dropped here in memory, and the rest are sorted by SortOrder, then Id.
        foreach (var group in groups)
            group.Sizes = group.Sizes.Where(s => !s.IsDeleted && (includeInactive || s.IsActive)).OrderBy(s => s.SortOrder).ThenBy(s => s.Id).ToList();
        return groups;
    }

    /// <summary>Creates or updates a size group together with its size rows. The group name is unique.</summary>
    public async Task<SizeGroup> SaveSizeGroupAsync(SizeGroup group)
    {
        // All input checks run before any context is opened, so invalid input never reaches the
        // database.
        var name = NormalizeName(group.Name, "Size group name is required");

        // Null names become empty text so a missing name fails the blank check below rather than
        // throwing a null reference.
        var texts = group.Sizes.Select(s => (s.Name ?? string.Empty).Trim()).ToList();
        if (texts.Any(string.IsNullOrWhiteSpace))
            throw new ArgumentException("Every size needs a name!");
        // Size names are compared case-insensitively, so "M" and "m" in the same group are
        // rejected.
        if (texts.Select(t => t.ToLowerInvariant()).Distinct().Count() != texts.Count)
            throw new ArgumentException("Size names must be unique within the group!");

        await using var db = await _contextFactory.CreateDbContextAsync();
        // The group's own Id is excluded, so saving a group under its unchanged name passes the
        // check.
        if (await db.SizeGroups.AnyAsync(g => !g.IsDeleted && g.Id != group.Id && g.Name == name))
            throw new ArgumentException("A size group named '" + name + "' already exists!");

        SizeGroup? entity;
        if (group.Id == 0)
        {
            entity = new SizeGroup { CreatedAt = DateTime.UtcNow };
            // The int? cast makes Max return null on an empty table, so the first group gets 1;
            // with a highest SortOrder of 7 the new group gets 8.
            entity.SortOrder = (await db.SizeGroups.MaxAsync(g => (int?)g.SortOrder)).GetValueOrDefault() + 1;
            db.SizeGroups.Add(entity);
        }
        else
        {
            // Sizes are loaded with the group because the loop below matches incoming sizes
            // against them by Id; a soft-deleted group is treated as not found.
            entity = await db.SizeGroups.Include(g => g.Sizes).FirstOrDefaultAsync(g => g.Id == group.Id && !g.IsDeleted)
                     ?? throw new ArgumentException("Size group not found!");
        }
        entity.Name = name;
        entity.IsActive = group.IsActive;

        // SortOrder follows the position in the incoming list, from 1 upward, so the caller's list
        // order becomes the stored order.
        var sortOrder = 0;
        var keptIds = new HashSet<int>();
        foreach (var source in group.Sizes)
        {
            sortOrder++;
            var sourceName = source.Name.Trim();
            // An incoming size with Id 0, or with an Id not among this group's sizes, becomes a
            // new row.
            var size = source.Id == 0 ? null : entity.Sizes.FirstOrDefault(s => s.Id == source.Id);
            if (size == null)
            {
                size = new ProductSize();
                entity.Sizes.Add(size);
            }
            size.Name = sourceName;
            size.SortOrder = sortOrder;
            size.IsActive = source.IsActive;
            // Clearing IsDeleted lets an incoming size matched by Id come back even if it had been
            // soft-deleted.
            size.IsDeleted = false;
            if (size.Id != 0)
                keptIds.Add(size.Id);
        }
        // Sizes missing from the incoming list are handled here; Id 0 skips rows added in this
        // call, and ToList copies the set because the loop removes from it.
        foreach (var size in entity.Sizes.Where(s => s.Id != 0 && !keptIds.Contains(s.Id)).ToList())
        {
            // A size still used by a variant is kept as an inactive row so the variant's reference
            // stays valid; an unused one is removed outright.
            if (await db.SizeUsedByVariantsAsync(size.Id))
            {
                size.IsActive = false;
                size.IsDeleted = false;
            }
            else
            {
                db.ProductSizes.Remove(size);
            }
        }

        await db.SaveChangesAsync();
        // The incoming Id decides Create or Update, while the logged Id comes from the entity
        // after saving, so a new group logs its generated Id.
        await _auditService.LogAsync(group.Id == 0 ? AuditActionType.Create : AuditActionType.Update,
            "catalogs", entity.Id.ToString(), $"Size group: {entity.Name}");
        // New sizes were appended after existing ones, so the returned list is re-sorted into the
        // stored order.
        entity.Sizes = entity.Sizes.OrderBy(s => s.SortOrder).ToList();
        return entity;
    }

    /// <summary>Soft-deletes a size group; only deactivates it when a category link or a variant still uses it.</summary>
    public async Task<CatalogDeleteResult> DeleteSizeGroupAsync(int id)
    {
        await using var db = await _contextFactory.CreateDbContextAsync();
        // A missing or already deleted group yields Deleted, so repeated deletes return the same
        // result.
        var group = await db.SizeGroups.Include(g => g.Sizes).FirstOrDefaultAsync(g => g.Id == id && !g.IsDeleted);
        if (group == null)
            return CatalogDeleteResult.Deleted;
        // Any category link blocks deletion; only when there is none are the group's sizes checked
        // one by one, stopping at the first size a variant uses.
        var blocked = await db.CategorySizeGroups.AnyAsync(l => l.SizeGroupId == id);
        if (!blocked)
        {
            foreach (var size in group.Sizes)
            {
                if (await db.SizeUsedByVariantsAsync(size.Id))
                { blocked = true; break; }
            }
        }
        if (blocked)
        {
            group.IsActive = false;
        }
        else
        {
            // Only the group is flagged deleted; its size rows are left as they are.
            group.IsDeleted = true;
        }
        await db.SaveChangesAsync();
        await _auditService.LogAsync(AuditActionType.Delete, "catalogs", id.ToString(), $"Size group: {group.Name}{(blocked ? " (deactivated, still in use)" : string.Empty)}");
        return blocked ? CatalogDeleteResult.Deactivated : CatalogDeleteResult.Deleted;
    }

    /// <summary>Copies a size group (with its active sizes) under a new name.</summary>
    public async Task<SizeGroup> CopySizeGroupAsync(int id, string newName)
    {
        // Inactive groups are included so an inactive group can be copied, while only its active,
        // non-deleted sizes are carried over.
        var groups = await GetSizeGroupsAsync(includeInactive: true);
        var source = groups.FirstOrDefault(s => s.Id == id)
                     ?? throw new ArgumentException("Size group not found!");
        // Copied sizes have Id 0, so SaveSizeGroupAsync creates them as new rows, and the new name
        // goes through the same trim, blank and uniqueness checks.
        var copy = new SizeGroup
        {
            Name = newName,
            IsActive = true,
            Sizes = source.Sizes
                .Where(s => s.IsActive)
                .Select(s => new ProductSize
                {
                    Name = s.Name,
                    IsActive = true
                })
                .ToList()
        };
        return await SaveSizeGroupAsync(copy);
    }

    /// <summary>
    /// The size groups feeding a category: the category's own assigned size groups, or — when
    /// the category has none — the ones assigned to its closest ancestor that has any.
    /// Returns an empty list when nothing in the chain has any.
    /// </summary>
    public async Task<List<SizeGroup>> GetSizeGroupsForCategoryAsync(int? categoryId)
    {
        if (categoryId is null)
            return [];
        // Categories are read ignoring query filters, so a hidden category still passes on its
        // assigned groups.
        await using var db = await _contextFactory.CreateDbContextAsync();
        // All categories and all links are loaded once and the walk runs in memory, not with one
        // query per ancestor.
        var allCategories = await db.Categories.AsNoTracking().IgnoreQueryFilters()
            .Select(c => new { c.Id, c.ParentCategoryId }).ToDictionaryAsync(c => c.Id);
        var ownLinks = await db.CategorySizeGroups.AsNoTracking().ToListAsync();
        var linkedIds = ownLinks.GroupBy(l => l.CategoryId).ToDictionary(g => g.Key, g => g.Select(x => x.SizeGroupId).ToList());
        List<int>? ids = null;
        var current = categoryId;
        // Walks from the category toward the root; for category 12 with no links whose parent 5
        // has groups 3 and 4, the result is groups 3 and 4. The depth limit of 50 stops the walk
        // if parent links form a loop.
        for (var depth = 0; current is not null && depth < 50; depth++)
        {
            // An id missing from the category table ends the walk with no result.
            if (!allCategories.TryGetValue(current.Value, out var c))
                break;
            if (linkedIds.TryGetValue(c.Id, out var own) && own.Count > 0)
            {
                ids = own;
                break;
            }
            current = c.ParentCategoryId;
        }
        if (ids == null)
            return [];
        // Only soft-deleted groups and sizes are excluded here, so inactive ones are still
        // returned, ordered by group SortOrder, not by link order.
        var visible = await db.SizeGroups.AsNoTracking()
            .Include(g => g.Sizes)
            .Where(g => ids.Contains(g.Id) && !g.IsDeleted)
            .OrderBy(g => g.SortOrder).ThenBy(g => g.Id)
            .ToListAsync();
        foreach (var group in visible)
            group.Sizes = group.Sizes.Where(s => !s.IsDeleted).OrderBy(s => s.SortOrder).ThenBy(s => s.Id).ToList();
        return visible;
    }

    /// <summary>
    /// The size groups feeding a category (see <see cref="GetSizeGroupsForCategoryAsync"/>),
    /// merged into one group. Null when the whole chain has none.
    /// </summary>
    public async Task<SizeGroup?> GetSizeGroupForCategoryAsync(int? categoryId)
    {
        // Groups "Letters" and "Numbers" merge into a group named "Letters / Numbers" whose sizes
        // are the letters' sizes followed by the numbers' sizes.
        var groups = await GetSizeGroupsForCategoryAsync(categoryId);
        if (groups.Count == 0)
            return null;
        // The merged group carries the first group's id, the joined names and all the sizes.
        return new SizeGroup { Id = groups[0].Id, Name = string.Join(" / ", groups.Select(g => g.Name)), IsActive = true,
            Sizes = groups.SelectMany(g => g.Sizes).ToList() };
    }

    /// <summary>The ids of the size groups assigned directly to a category.</summary>
    public async Task<List<int>> GetCategorySizeGroupIdsAsync(int categoryId)
    {
        await using var db = await _contextFactory.CreateDbContextAsync();
        return (await db.CategorySizeGroups.AsNoTracking()
            .Where(l => l.CategoryId == categoryId)
            .Select(l => l.SizeGroupId).ToListAsync()).ToList();
    }

    /// <summary>Assigns size groups to a category; an empty list clears the assignment.</summary>
    public async Task SetCategorySizeGroupsAsync(int categoryId, IEnumerable<int> sizeGroupIds)
    {
        await using var db = await _contextFactory.CreateDbContextAsync();
        // Duplicate ids collapse into one link.
        var ids = sizeGroupIds.Distinct().ToHashSet();
        var current = await db.CategorySizeGroups.Where(l => l.CategoryId == categoryId).ToListAsync();
        // Only the difference is written: with current links {1, 2} and requested {2, 3}, link 1
        // is removed, 3 is added and 2 is left untouched.
        db.CategorySizeGroups.RemoveRange(current.Where(l => !ids.Contains(l.SizeGroupId)));
        foreach (var id in ids.Where(id => current.All(l => l.SizeGroupId != id)))
            db.CategorySizeGroups.Add(new CategorySizeGroup { CategoryId = categoryId, SizeGroupId = id });
        await db.SaveChangesAsync();
        await _auditService.LogAsync(AuditActionType.Update, "Category", categoryId.ToString(), $"Clothing defaults: {ids.Count} size group(s)");
    }

    #endregion

    #region Colors

    /// <summary>Every product color, optionally including the inactive ones.</summary>
    public async Task<List<ProductColor>> GetColorsAsync(bool includeInactive = false)
    {
        await using var db = await _contextFactory.CreateDbContextAsync();
        IQueryable<ProductColor> query = db.ProductColors.AsNoTracking();
        // Same filter as size groups: deleted colors never appear, inactive ones only on request.
        query = query.Where(c => !c.IsDeleted && (includeInactive || c.IsActive));
        return await query.OrderBy(c => c.SortOrder).ThenBy(c => c.Id).ToListAsync();
    }

    /// <summary>
    /// Accepts only '#' followed by six hex digits, after trimming, and returns it upper-cased;
    /// "#1b2a4a" becomes "#1B2A4A", while "1B2A4A" or "#FFF" throws.
    /// </summary>
    private static string NormalizeHex(string? hex)
    {
        var trimmed = (hex ?? string.Empty).Trim();
        if (!System.Text.RegularExpressions.Regex.IsMatch(trimmed, "^#[0-9A-Fa-f]{6}$"))
            throw new ArgumentException("Color value (hex) must be in the form #RRGGBB!");
        return trimmed.ToUpperInvariant();
    }

    /// <summary>Creates or updates a color; the name is unique among the colors that are not deleted.</summary>
    public async Task<ProductColor> SaveColorAsync(ProductColor color)
    {
        // Name and hex are both checked before the context is opened.
        var name = NormalizeName(color.Name, "Color name is required");
        var hex = NormalizeHex(color.HexValue);
        await using var db = await _contextFactory.CreateDbContextAsync();

        // The uniqueness check uses the trimmed name and skips the color's own row, so an
        // unchanged name passes on update.
        if (await db.ProductColors.AnyAsync(c => !c.IsDeleted && c.Id != color.Id && c.Name == name))
            throw new ArgumentException("A color named '" + name + "' already exists!");

        ProductColor entity;
        if (color.Id == 0)
        {
            entity = new ProductColor { CreatedAt = DateTime.UtcNow };
            // one above the current highest sort order
            entity.SortOrder = (await db.ProductColors.MaxAsync(c => (int?)c.SortOrder)).GetValueOrDefault() + 1;
            db.ProductColors.Add(entity);
        }
        else
        {
            var loaded = await db.ProductColors.FirstOrDefaultAsync(c => c.Id == color.Id && !c.IsDeleted);
            entity = loaded ?? throw new ArgumentException("Color not found!");
        }
        entity.Name = name;
        entity.HexValue = hex;
        entity.IsActive = color.IsActive;

        await db.SaveChangesAsync();
        await _auditService.LogAsync(color.Id == 0 ? AuditActionType.Create : AuditActionType.Update,
            "Clothing colors", entity.Id.ToString(), $"Color: {entity.Name}");
        return entity;
    }

    /// <summary>Soft-deletes a color; only deactivates it when a product variant still uses it.</summary>
    public async Task<CatalogDeleteResult> DeleteColorAsync(int id)
    {
        await using var db = await _contextFactory.CreateDbContextAsync();
        var color = await db.ProductColors.FirstOrDefaultAsync(c => c.Id == id && !c.IsDeleted);
        if (color == null)
            return CatalogDeleteResult.Deleted;
        // A color referenced by any variant is only deactivated so that variant keeps a valid
        // color.
        var blocked = await db.ColorUsedByVariantsAsync(id);
        if (blocked)
        {
            color.IsActive = false;
        }
        else
        {
            color.IsDeleted = true;
        }
        await db.SaveChangesAsync();
        await _auditService.LogAsync(AuditActionType.Delete, "Clothing colors", id.ToString(), $"Color: {color.Name}{(blocked ? " (deactivated, still in use)" : string.Empty)}");
        return blocked ? CatalogDeleteResult.Deactivated : CatalogDeleteResult.Deleted;
    }

    #endregion

    #region Brands

    /// <summary>Every brand, optionally including the inactive ones.</summary>
    public async Task<List<Brand>> GetBrandsAsync(bool includeInactive = false)
    {
        await using var db = await _contextFactory.CreateDbContextAsync();
        IQueryable<Brand> query = db.Brands.AsNoTracking();
        query = query.Where(b => !b.IsDeleted && (includeInactive || b.IsActive));
        // Brands have no SortOrder and are always listed by name.
        return await query.OrderBy(b => b.Name).ToListAsync();
    }

    /// <summary>Creates or updates a brand; the name is unique.</summary>
    public async Task<Brand> SaveBrandAsync(Brand brand)
    {
        var name = NormalizeName(brand.Name, "Brand name is required");
        await using var db = await _contextFactory.CreateDbContextAsync();

        // Same uniqueness rule as colors: trimmed name, own row excluded, deleted brands ignored.
        if (await db.Brands.AnyAsync(b => !b.IsDeleted && b.Id != brand.Id && b.Name == name))
            throw new ArgumentException("A brand named '" + name + "' already exists!");

        Brand entity;
        if (brand.Id == 0)
        {
            entity = new Brand { CreatedAt = DateTime.UtcNow };
            db.Brands.Add(entity);
        }
        else
        {
            var loaded = await db.Brands.FirstOrDefaultAsync(b => b.Id == brand.Id && !b.IsDeleted);
            entity = loaded ?? throw new ArgumentException("Brand not found!");
        }
        entity.Name = name;
        // Blank or whitespace-only image paths are stored as null.
        entity.ImagePath = string.IsNullOrWhiteSpace(brand.ImagePath) ? null : brand.ImagePath;
        entity.IsActive = brand.IsActive;

        await db.SaveChangesAsync();
        await _auditService.LogAsync(brand.Id == 0 ? AuditActionType.Create : AuditActionType.Update,
            "Brands", entity.Id.ToString(), $"Brand: {entity.Name}");
        return entity;
    }

    /// <summary>Soft-deletes a brand; only deactivates it when a product still uses it.</summary>
    public async Task<CatalogDeleteResult> DeleteBrandAsync(int id)
    {
        await using var db = await _contextFactory.CreateDbContextAsync();
        var brand = await db.Brands.FirstOrDefaultAsync(b => b.Id == id && !b.IsDeleted);
        if (brand == null)
            return CatalogDeleteResult.Deleted;
        // Query filters are ignored, so hidden products also keep their brand in use.
        var usedByProducts = await db.Products.IgnoreQueryFilters().AnyAsync(p => p.BrandId == id);
        if (usedByProducts)
        {
            brand.IsActive = false;
        }
        else
        {
            brand.IsDeleted = true;
        }
        await db.SaveChangesAsync();
        await _auditService.LogAsync(AuditActionType.Delete, "Brands", id.ToString(), $"Brand: {brand.Name}{(usedByProducts ? " (deactivated, still in use)" : string.Empty)}");
        return usedByProducts ? CatalogDeleteResult.Deactivated : CatalogDeleteResult.Deleted;
    }

    #endregion

    /// <summary>
    /// Resolves a resource key through the localizer; the seed data below stores the resolved text,
    /// not the key.
    /// </summary>
    private string Localize(string key)
    {
        return _localizer.Get(key);
    }

    public async Task EnsureDefaultsAsync()
    {
        // Once the flag is set, the method does nothing, even if the tables are later emptied.
        if (await _settings.GetSettingAsync(SeedFlagKey, false))
            return;
        await using var db = await _contextFactory.CreateDbContextAsync();
        // Each table is seeded only when empty, so existing rows are never duplicated or
        // overwritten.
        if (!await db.SizeGroups.AnyAsync())
        {
            // the size groups first (each its sizes in order) ...
            var group = 0;
            // Group names are resource keys, so seeded names are stored in the language active at
            // seeding time; NumberRange(38, 54, 2) gives 38, 40 up to 54, nine sizes.
            foreach (var (name, sizes) in new (string, string[])[]
            {
                ("SizeGroupLettersShort", ["XXS", "XS", "S", "M", "L", "XL", "XXL"]),
                ("SizeGroupNumbersEvenBands", NumberRange(38, 54, 2)),
                ("SizeGroupNumbersEvenSmall", NumberRange(34, 48, 2)),
                ("SizeGroupNumbersLargeEven", NumberRange(39, 46, 1)),
                ("SizeGroupNumbersLargeSmall", NumberRange(35, 41, 1)),
                ("SizeGroupNumbersExpanded", NumberRange(20, 35, 1)),
                ("SizeGroupNumbersOneSizeSpan", new[] { 1, 2, 3, 4, 5, 6, 8, 10, 12, 14, 16 }.Select(YearLabel).ToArray()),
                ("SizeGroupNumbersBabyAges", new[] { (0, 3), (3, 6), (6, 9), (9, 12), (12, 18), (18, 24) }.Select(AgeRangeLabel).ToArray()),
                ("SizeGroupSingleSize", [Localize("SizeGroupSingleSize")])
            })
            {
                // Groups get SortOrder 1 to 9 in list order, and each group's sizes 1, 2, 3 and so
                // on.
                group++;
                var sizeGroup = new SizeGroup { Name = Localize(name), SortOrder = group };
                var sizeSort = 0;
                foreach (var text in sizes)
                    sizeGroup.Sizes.Add(new ProductSize { Name = text, SortOrder = ++sizeSort });
                db.SizeGroups.Add(sizeGroup);
            }
        }

        // ... then the colors; like the size groups they are added only to an empty table.
        if (!await db.ProductColors.AnyAsync())
        {
            var sort = 0;
            // Colors get SortOrder 1 to 13 in list order, with localized names.
            foreach (var (name, hex) in new (string, string)[]
            {
                ("ColorWhite", "#FFFFFF"), ("ColorBlack", "#000000"), ("ColorNavy", "#1B2A4A"),
                ("ColorRed", "#C0392B"), ("ColorBurgundy", "#6D1B2C"), ("ColorBlue", "#2F7DC0"),
                ("ColorLightBlue", "#9FD3F0"), ("ColorGreen", "#1E8449"), ("ColorBeige", "#D9C4AA"),
                ("ColorSand", "#E3CFA8"), ("ColorGray", "#8C8C8C"), ("ColorLightGray", "#CCCCCC"),
                ("ColorTaupe", "#8F8173")
            })
                db.ProductColors.Add(new ProductColor { Name = Localize(name), HexValue = hex, SortOrder = ++sort });
        }

        // Groups and colors are saved together before the flag is written; if saving throws, the
        // flag stays unset and the next call tries again.
        await db.SaveChangesAsync();
        await _settings.SetSettingAsync(SeedFlagKey, true);
    }

    /// <summary>
    /// Both ends are included when the step reaches them; (35, 41, 1) gives the seven labels 35 to
    /// 41.
    /// </summary>
    private static string[] NumberRange(int from, int to, int step)
    {
        var list = new List<string>();
        for (int i = from; i <= to; i += step)
            list.Add(i.ToString());
        return list.ToArray();
    }

    /// <summary>
    /// Builds one label per age for the group seeded with years 1 to 16.
    /// </summary>
    private string YearLabel(int years)
    {
        // The localized text is formatted with the age in years as {0}.
        return string.Format(Localize("sYears"), years);
    }

    /// <summary>
    /// Builds one label per month range for the baby-age group, such as the range from 0 to 3.
    /// </summary>
    private string AgeRangeLabel((int, int) range)
    {
        // The localized text receives the range start as {0} and the end as {1}, both in months.
        return string.Format(Localize("MsgSizeAgeMonthsToMonthsN2"), range.Item1, range.Item2);
    }
}
