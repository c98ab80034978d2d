namespace JalneVik.Desktop.ViewModels;

/// <summary>
/// How the first run sets this PC up.
/// </summary>
public enum SetupMode
{
    FreshStart
}
