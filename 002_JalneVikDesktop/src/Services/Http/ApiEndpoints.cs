namespace JalneVik.Desktop.Services.Http;

/// <summary>
/// The host's clothing catalog routes (ClothingCatalogEndpoints), relative to the host address.
/// </summary>
internal static class ApiEndpoints
{
    public const string ClothingSizeGroups = "api/clothing-catalog/size-groups";
    public const string ClothingSize = "api/clothing-catalog/size-groups";
    public const string ClothingCategorySize = "api/clothing-catalog/size-group-for-category";
    public const string ClothingCategorySizes = "api/clothing-catalog/size-groups-for-category";
    public const string ClothingCategorySizeIds = "api/clothing-catalog/category-size-groups";
    public const string ClothingColors = "api/clothing-catalog/colors";
    public const string ClothingColor = "api/clothing-catalog/colors";
    public const string ClothingBrands = "api/clothing-catalog/brands";
    public const string ClothingBrand = "api/clothing-catalog/brands";
    public const string ClothingBootstrapDefaults = "api/clothing-catalog/ensure-defaults";
}
