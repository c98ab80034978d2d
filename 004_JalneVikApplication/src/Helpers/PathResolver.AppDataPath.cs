using System;
using System.IO;

namespace JalneVik.Application.Helpers;

public static class PathResolver
{
    /// <summary>
    /// Resolves a database path that may have been saved with either Roaming or Local AppData
    /// to the correct path on the current PC.
    /// </summary>
    public static string Resolve(string path)
    {
        if (string.IsNullOrEmpty(path)) return path;

        // Normalize slashes
        string normalized = path.Replace('/', '\\');

        // 1. Check if it contains Local AppData path pattern
        string localPattern = "AppData\\Local\\JalneVik";
        int localIdx = normalized.IndexOf(localPattern, StringComparison.OrdinalIgnoreCase);

        if (localIdx >= 0)
        {
            string localBase = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string suffix = normalized.Substring(localIdx + localPattern.Length);
            return Path.Combine(localBase, "JalneVik" + suffix);
        }

        // 2. Check if it contains Roaming AppData path pattern
        string roamingPattern = "AppData\\Roaming\\JalneVik";
        int roamingIdx = normalized.IndexOf(roamingPattern, StringComparison.OrdinalIgnoreCase);

        if (roamingIdx >= 0)
        {
            string roamingBase = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            string suffix = normalized.Substring(roamingIdx + roamingPattern.Length);
            return Path.Combine(roamingBase, "JalneVik" + suffix);
        }

        // 3. Return path as is for other cases (custom drives or network paths)
        return path;
    }
}
