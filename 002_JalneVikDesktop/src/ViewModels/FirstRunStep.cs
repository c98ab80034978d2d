namespace JalneVik.Desktop.ViewModels;

/// <summary>
/// The steps of the first-run wizard, in order.
/// </summary>
public enum FirstRunStep
{
    Welcome,
    GenerateKey,
    SetupUser
}
