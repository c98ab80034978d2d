/*
 * Loads the thumbnail for a staged item by resolving its path and decoding the image on a worker
 * thread into StagedThumbnail. The thumbnail is cleared for an empty path, a missing file or any
 * exception while loading.
 */
using System.IO;
using System.Text.Json;
using Avalonia;
using Avalonia.Media;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Helpers;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using Serilog;

namespace JalneVik.Desktop.ViewModels.POS;

public partial class PosViewModel
{
    private async Task LoadStagedThumbnailAsync(string imagePath)
    {
        // Resolution runs before the empty check, so a path that resolves to empty also clears the
        // thumbnail.
        imagePath = PathResolver.Resolve(imagePath);
        if (string.IsNullOrEmpty(imagePath))
        {
            StagedThumbnail = null;
            return;
        }

        try
        {
            if (File.Exists(imagePath))
            {
                var bitmap = await Task.Run(() => new Avalonia.Media.Imaging.Bitmap(imagePath));
                StagedThumbnail = bitmap;
            }
            else
            {
                StagedThumbnail = null;
            }
        }
        catch
        {
            StagedThumbnail = null;
        }
    }
}
