namespace JalneVik.Core.Enums;

/// <summary>
/// Supermarket = 0 is the default when no type is set.
/// </summary>
public enum BusinessType
{
    Supermarket = 0,
    Restaurant = 1,
    Clothing = 2,
    Services = 3,
    /// <summary>A backup whose type marker is missing or unknown.</summary>
    None = -1
}
