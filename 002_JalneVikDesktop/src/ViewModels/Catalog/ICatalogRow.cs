namespace JalneVik.Desktop.ViewModels.Catalog;

/// <summary>
/// A row of a catalog list (brands, colours, size groups, services...): what the list searches
/// (Name) and filters on (IsActive).
/// </summary>
public interface ICatalogRow
{
    string Name { get; }
    bool IsActive { get; }
}
