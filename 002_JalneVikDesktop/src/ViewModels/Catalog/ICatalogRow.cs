namespace JalneVik.Desktop.ViewModels.Catalog;

/// <summary>
/// A row of a catalog list (brands, colours, size groups, services...): what the list searches
/// (Name), filters on (IsActive) and sorts by date created on (Id, given in creation order).
/// </summary>
public interface ICatalogRow
{
    int Id { get; }
    string Name { get; }
    bool IsActive { get; }
}
