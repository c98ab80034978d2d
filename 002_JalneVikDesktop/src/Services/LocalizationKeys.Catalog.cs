namespace JalneVik.Desktop.Services;

/// <summary>Text keys the catalog screens (brands, colours) look up.</summary>
public static partial class LocalizationKeys
{
    public const string Brands_BrandDeleted = "Brands.BrandDeleted";
    public const string Brands_BrandNameRequired = "Brands.BrandNameRequired";
    public const string Brands_BrandSaved = "Brands.BrandSaved";
    public const string Brands_DeleteConfirmMessage = "Brands.DeleteConfirmMessage";
    public const string Brands_DialogAddTitle = "Brands.DialogAddTitle";
    public const string Brands_DialogEditTitle = "Brands.DialogEditTitle";
    public const string Brands_LoadFailed = "Brands.LoadFailed";
    public const string Catalog_FormOp = "Catalog.FormOp";
    public const string ColorsDeactivated = "ColorsDeactivated";
    public const string ColorsDeleteConfirm = "ColorsDeleteConfirm";
    public const string ColorsRecordSaved = "ColorsRecordSaved";
    public const string ColorsTitleAdd = "ColorsTitleAdd";
    public const string ColorsTitleEdit = "ColorsTitleEdit";
    public const string ColorsValidationNameRequired = "ColorsValidationNameRequired";
    public const string SizesDialogTitle = "SizesDialogTitle";
}
