using JalneVik.Core.Entities;

namespace JalneVik.Application.Interfaces;

/// <summary>
/// Clothing catalog: size groups, colours, brands and category-to-size-group links. A category with
/// no direct links uses the groups of its nearest parent that has some.
/// </summary>
public interface IClothingCatalogService
{
    // ── Size Groups ─────────────────────────────────────────────────────
    Task<List<SizeGroup>> GetSizeGroupsAsync(bool includeInactive = false);
    /// <summary>
    /// One call covers both insert and update of a size group.
    /// </summary>
    Task<SizeGroup> SaveSizeGroupAsync(SizeGroup group);
    /// <summary>
    /// An entry that is still referenced may come back as Disabled instead of Deleted, so callers
    /// must handle both outcomes.
    /// </summary>
    Task<CatalogDeleteResult> DeleteSizeGroupAsync(int id);
    Task<SizeGroup> CopySizeGroupAsync(int id, string newName);

    // ── Product Colors ──────────────────────────────────────────────────
    Task<List<ProductColor>> GetColorsAsync(bool includeInactive = false);
    Task<ProductColor> SaveColorAsync(ProductColor color);
    Task<CatalogDeleteResult> DeleteColorAsync(int id);

    // ── Brands ──────────────────────────────────────────────────────────
    Task<List<Brand>> GetBrandsAsync(bool includeInactive = false);
    Task<Brand> SaveBrandAsync(Brand brand);
    Task<CatalogDeleteResult> DeleteBrandAsync(int id);

    // ── Category → Size Group linking ───────────────────────────────────
    /// <summary>
    /// Walks up from the given category until an assigned size group is found.
    /// </summary>
    Task<SizeGroup?> GetSizeGroupForCategoryAsync(int? categoryId);

    /// <summary>
    /// Returns every size group(s) applicable to a category, walking up the
    /// parent chain until reaching a level with assigned groups (nearest
    /// assigned level wins). The first returned is the primary/default group.
    /// Returns an empty list if nothing is assigned anywhere up the chain.
    /// </summary>
    Task<List<SizeGroup>> GetSizeGroupsForCategoryAsync(int? categoryId);

    /// <summary>Direct category→group links for a category (no inheritance).</summary>
    Task<List<int>> GetCategorySizeGroupIdsAsync(int categoryId);

    /// <summary>
    /// Replaces a category's size-group links with exactly the provided set.
    /// </summary>
    Task SetCategorySizeGroupsAsync(int categoryId, IEnumerable<int> sizeGroupIds);

    /// <summary>Seeds default brands and size groups.</summary>
    Task EnsureDefaultsAsync();
}
