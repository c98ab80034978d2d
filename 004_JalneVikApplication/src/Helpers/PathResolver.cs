/*
 * Maps a path under the local or roaming root onto this machine's matching application data folder
 * and leaves any other path unchanged.
 */
using JalneVik.Core.Constants;

namespace JalneVik.Application.Helpers;

public static class PathResolver
{
    public static string Resolve(string path)
    {
        if (string.IsNullOrEmpty(path)) return path;

        // Slashes become backslashes before matching, so forward-slash paths still match.
        var normalized = path.Replace('/', '\\');

        // Local profile path -> this machine's local application data folder
        var localIdx = normalized.IndexOf(StorInfoFolder.LocalRoot, StringComparison.OrdinalIgnoreCase);
        // The local root is tried first and may match anywhere in the text; everything after it is
        // kept.
        if (localIdx >= 0)
        {
            var rel = normalized[(localIdx + StorInfoFolder.LocalRoot.Length)..];
            return Path.Combine(AppFolders.LocalApplicationData, StorInfoFolder.Root + rel);
        }

        // Roaming profile path -> this machine's roaming application data folder
        var roamIdx = normalized.IndexOf(StorInfoFolder.RoamingRoot, StringComparison.OrdinalIgnoreCase);
        if (roamIdx >= 0)
        {
            var rel = normalized[(roamIdx + StorInfoFolder.RoamingRoot.Length)..];
            return Path.Combine(AppFolders.ApplicationData, StorInfoFolder.Root + rel);
        }

        // An unmatched path comes back as given, with its original slashes.
        return path;
    }
}
