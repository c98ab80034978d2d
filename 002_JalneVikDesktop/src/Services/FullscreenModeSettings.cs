/*
 * Maps a stored fullscreen preference to one of three modes, then decides from that mode whether a
 * given view should be fullscreen.
 */
namespace JalneVik.Desktop.Services;

public static class FullscreenModeSettings
{
    public const string PreferenceKey = "App_Fullscreen_Mode";
    public const string PosOnly = "PosOnly";
    public const string WholeSystem = "WholeSystem";
    public const string None = "None";

    /// <summary>
    /// Matching ignores case. "wholesystem" gives WholeSystem, while null or "abc" falls back to
    /// PosOnly.
    /// </summary>
    public static string Normalize(string? raw)
    {
        if (string.Equals(raw, WholeSystem, System.StringComparison.OrdinalIgnoreCase))
            return WholeSystem;
        if (string.Equals(raw, None, System.StringComparison.OrdinalIgnoreCase))
            return None;
        return PosOnly;
    }

    /// <summary>
    /// Under PosOnly, the result is just isPosView.
    /// </summary>
    public static bool ShouldBeFullscreen(string mode, bool isPosView) =>
        Normalize(mode) switch
        {
            WholeSystem => true,
            None => false,
            _ => isPosView,
        };
}
