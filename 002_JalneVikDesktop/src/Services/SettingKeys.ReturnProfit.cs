namespace JalneVik.Desktop.Services;

/// <summary>Setting keys the desktop services read (key = name).</summary>
public static partial class SettingKeys
{
    public const string ReturnProfitEnabled = nameof(ReturnProfitEnabled);
    public const string ReturnProfitMode = nameof(ReturnProfitMode);
    public const string ScaleBarcode = JalneVik.Application.Scale.ScaleBarcodeConfig.SettingKey;
}

/// <summary>The stored modes of the profit of a return: delayed, or at cost.</summary>
public static class ReturnProfitModes
{
    public const string Delay = nameof(Delay);
    public const string Cost = nameof(Cost);
}
