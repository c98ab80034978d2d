namespace JalneVik.Desktop.ViewModels.Settings;

/// <summary>One choice of the scale settings' lists: the stored key and the text shown.</summary>
public sealed record ScaleOption(string Key, string Label)
{
    public override string ToString() => Label;
}
