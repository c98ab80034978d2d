namespace AppResources;

/// <summary>
/// The text keys of the price fluctuation tab (not in the first commit; written from its
/// callers): each the key's own name.
/// </summary>
public static class AppResources
{
    public const string DAT_6814_ = "DAT_6814_";
    public const string DAT_8953_EG = "DAT_8953_EG";
    public const string DAT_B9E1_ = "DAT_B9E1_";
}
