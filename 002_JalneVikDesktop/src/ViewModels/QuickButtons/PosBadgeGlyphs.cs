namespace JalneVik.Desktop.ViewModels.QuickButtons;

/// <summary>The marks shown in the corner badges of the sale screen's tiles.</summary>
public static class PosBadgeGlyphs
{
    /// <summary>Put before the number of the shortcut slot a tile is bound to.</summary>
    public const string Shortcut = "#";
}
