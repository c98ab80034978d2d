namespace JalneVik.Core;

/// <summary>
/// Text keys of the core (not in the first commit; written from its callers): each the key's own
/// name.
/// </summary>
public static class CoreResources
{
    public const string DAT_3402_j9f = "DAT_3402_j9f";
}
