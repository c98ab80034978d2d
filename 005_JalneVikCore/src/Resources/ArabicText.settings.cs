namespace JalneVik.Core.Resources;

/// <summary>
/// Keys of the weight unit setting (the program shows the key until translations ship).
/// </summary>
public static partial class ArabicText
{
    public const string Weight_Unit_Display = "Weight_Unit_Display";
    public const string Weight_Unit_Kg = "Weight_Unit_Kg";
    public const string Kilograms_English = "Kilograms_English";
}
