namespace JalneVik.Desktop;

public static partial class Strings
{
    /// <summary>Text keys of the size groups screen, each the key's own name.</summary>
    public static class Loc
    {
        public const string lpi_ui_load_failed = "lpi_ui_load_failed";
        public const string lpi_ui_saved = "lpi_ui_saved";
        public const string pxT_notifications = "pxT_notifications";
    }
}
