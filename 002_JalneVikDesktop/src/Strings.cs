using Microsoft.Extensions.DependencyInjection;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop;

/// <summary>
/// The text keys the screens read as properties. Each gives the key's text in the current
/// language; where no text ships for a key, the key's own name is the text.
/// </summary>
public static partial class Strings
{
    private static string Get(string key) =>
        App.Services?.GetService<ILocalizationService>()?.Get(key) ?? key;

    public static string Title_AddProduct => Get(nameof(Title_AddProduct));
    public static string Title_EditProduct => Get(nameof(Title_EditProduct));
    public static string Title_Warning => Get(nameof(Title_Warning));
    public static string Adjust_Reason_Placeholder => Get(nameof(Adjust_Reason_Placeholder));
    public static string Unit_Pcs => Get(nameof(Unit_Pcs));
    public static string Common_None => Get(nameof(Common_None));
    // Compared with App.WeightUnitDisplay, which holds "kg" in kilogram display.
    public static string Label_KG => "kg";
    public static string Warn_NonPositivePrice => Get(nameof(Warn_NonPositivePrice));
    public static string Prompt_Confirm => Get(nameof(Prompt_Confirm));
    public static string Confirm_DeleteProduct => Get(nameof(Confirm_DeleteProduct));
    public static string AddProduct_Error_Save => Get(nameof(AddProduct_Error_Save));
}

/// <summary>Text keys named through nameof by the validation attributes.</summary>
public static class UiStrings
{
    public const string AddEditProduct_WholesalePriceRequired = nameof(AddEditProduct_WholesalePriceRequired);
}
