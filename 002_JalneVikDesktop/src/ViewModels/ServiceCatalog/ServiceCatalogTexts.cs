using JalneVik.Desktop.Helpers;

namespace JalneVik.Desktop.ViewModels.ServiceCatalog;

// Text keys and small text helpers the service-catalog screens name; each key's value is its own
// name, shown until translations ship.

/// <summary>Keys of the asset-types screen.</summary>
public static class Loc
{
    public const string AssetTypesTitle = "AssetTypes.Title";
    public const string AssetTypesAdd = "AssetTypes.Add";
    public const string AssetTypesEdit = "AssetTypes.Edit";
    public const string AssetTypeFieldTypeText = "AssetTypes.FieldType.Text";
    public const string AssetTypeFieldTypeNumber = "AssetTypes.FieldType.Number";
    public const string AssetTypeFieldTypeDate = "AssetTypes.FieldType.Date";
    public const string AssetTypeFieldTypeChoice = "AssetTypes.FieldType.Choice";
    public const string AssetTypeFieldNameRequired = "AssetTypes.FieldNameRequired";
    public const string AssetTypeFieldOptionsRequired = "AssetTypes.FieldOptionsRequired";
}

/// <summary>Money format and the words a service row shows.</summary>
public static class AppBrand
{
    public const string Money = "0.##";
    public static string Currency => Localizer.Get("Currency");
    public static string Free => Localizer.Get("Services.Free");
    public static string NotSet => Localizer.Get("Services.NotSet");
    public static string Commission => Localizer.Get("Services.Commission");

    /// <summary>Unit name of ServiceRowViewModel.UnitMinutes' index: minute, hour, day, month, year.</summary>
    public static string DurationUnit(int index) =>
        Localizer.Get(new[] { "Duration.Minutes", "Duration.Hours", "Duration.Days", "Duration.Months", "Duration.Years" }[index]);
}

/// <summary>Reads a typed number ("12,5" or "12.5"); null when it is not one.</summary>
public static class ServiceNumberText
{
    public static decimal? ParseDecimal(this string? text) => FormText.ParseMoney(text);
}

/// <summary>The colour a new order status starts with.</summary>
public static class StatusColor
{
    public const string Default = "#64748B";
}

public partial class ServicesViewModel
{
    /// <summary>The key's translation; a missing one shows the English text given with it, if any.</summary>
    private static string Translate(string key, string? english = null)
    {
        var text = Localizer.Get(key);
        return text == key && english != null ? english : text;
    }
}
