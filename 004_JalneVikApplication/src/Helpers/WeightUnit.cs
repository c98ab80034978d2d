using JalneVik.Application.Interfaces;

namespace JalneVik.Application.Helpers;

/// <summary>
/// Which unit a weighing is shown in.
///
/// Weighed quantities are stored in grams; the Weight_Unit_Display setting
/// chooses whether they are shown in kilograms.
/// </summary>
public static class WeightUnit
{
    public const string SettingKey = "Weight_Unit_Display";

    /// <summary>
    /// Only the two kilogram texts mean kilograms. A missing or any other value means grams, and
    /// Grams then leaves the quantity as entered; 1.25 shown in kilograms saves as 1250.
    /// </summary>
    public static async Task<bool> IsKilogramsAsync(ISettingsService settings)
    {
        var value = await settings.GetSettingAsync(Core.Resources.ArabicText.Weight_Unit_Display);
        return value is Core.Resources.ArabicText.Weight_Unit_Kg or Core.Resources.ArabicText.Kilograms_English;
    }

    /// <summary>The raw grams figure a weighing is saved under, whatever unit it is shown in.</summary>
    public static decimal Grams(decimal quantity, bool kilograms)
        => kilograms ? quantity * 1000m : quantity;
}
