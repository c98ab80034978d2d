namespace JalneVik;

/// <summary>
/// The splash window's texts and names (SplashWindow): the control names its markup gives, the
/// language codes the localization service uses, the rest as their own names.
/// </summary>
internal static class Lang
{
    public const string JalneVik = "JalneVik";
    public const string Arabic = "ar";
    public const string French = "fr";
    public const string StatusTextBlock = "StatusTextBlock";
    public const string LogoTextTextBlock = "LogoTextTextBlock";
    public const string TaglineTextBlock = "TaglineTextBlock";
    public const string LogoImage = "LogoImage";
    public const string SplashWindowLogoLoadFailed = "SplashWindowLogoLoadFailed";
    public const string SplashWindowBrandFailed = "SplashWindowBrandFailed";
}
