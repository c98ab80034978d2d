namespace JalneVik.Desktop;

public static partial class Strings
{
    /// <summary>Log message templates of the floors and tables screen.</summary>
    public static class Log
    {
        public const string TablesLoadFailed = "Loading the floors and tables failed";
        public const string TablesSaveMapFailed = "Saving the map size failed";
    }
}
