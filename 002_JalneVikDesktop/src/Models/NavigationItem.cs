using Material.Icons;

namespace JalneVik.Desktop.Models;

/// <summary>
/// One entry of the shell's navigation: the screen's key, its shown title and icon, and the full
/// name of its view model. IsAvailable is false while that screen has no view model in the
/// container yet.
/// </summary>
public sealed record NavigationItem(string Key, string Title, MaterialIconKind Icon, string ViewModelType, bool IsAvailable);
