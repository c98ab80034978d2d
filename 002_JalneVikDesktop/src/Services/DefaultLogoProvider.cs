using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Avalonia.Platform;
using Serilog;

namespace JalneVik.Desktop.Services;

/// <summary>
/// Supplies the bundled JalneVik logo as a real file path.
///
/// Consumers that look logos up through <see cref="File.Exists"/> and
/// <see cref="System.Drawing.Image.FromFile(string)"/> can fall back to it without
/// having to learn a second asset-loading path.
/// </summary>
public static class DefaultLogoProvider
{
    private static readonly object _gate = new();
    private static string? _path;

    /// <summary>
    /// Returns the path of the bundled logo on disk, extracting it on first use.
    /// Returns null if the asset cannot be loaded, in which case callers fall back
    /// to whatever placeholder they already have.
    /// </summary>
    public static string? GetDefaultLogoFilePath()
    {
        // Double-checked locking.
        if (_path != null && File.Exists(_path))
            return _path;

        lock (_gate)
        {
            // Checked again under the lock so that two first callers don't both extract.
            // File.Exists also catches a temp file deleted since the last call, which forces a new
            // extraction.
            if (_path != null && File.Exists(_path))
                return _path;

            try
            {
                var target = Path.Combine(Path.GetTempPath(), eaa.fkk.aRE());

                // A file already at the target is reused as it is, even one left by an earlier
                // run.
                if (!File.Exists(target))
                {
                    var uri = new Uri(eaa.fkk.ne());

                    // Requests the 256x256 image, or the closest size the icon holds, and saves it
                    // as PNG.
                    using (var stream = AssetLoader.Open(uri))
                    using (var icon = new Icon(stream, 256, 256))
                    using (var bitmap = icon.ToBitmap())
                        bitmap.Save(target, ImageFormat.Png);
                }

                _path = target;
                return target;
            }
            catch (Exception ex)
            {
                // _path stays null on failure, so the next call tries again.
                Log.Warning(ex, eaa.fkk.aRe());
                return null;
            }
        }
    }
}
