using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Helpers;
using JalneVik.Desktop.Services;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;

namespace JalneVik.Desktop.ViewModels.QuickButtons;

/// <summary>
/// Represents a user-selectable product row in the quick button configuration
/// dialog. Carries the selection state and exposes the product fields needed
/// to render the picker.
/// </summary>
public partial class QuickButtonProductSelectionItem : ObservableObject
{
    private readonly Action<QuickButtonProductSelectionItem, bool> _selectionChanged;

    public QuickButtonProductSelectionItem(Product product, bool isSelected, Action<QuickButtonProductSelectionItem, bool> selectionChanged)
    {
        Product = product;
        // Assigns the backing field directly so the selection callback is not raised while the
        // item is being built.
        _isSelected = isSelected;
        _selectionChanged = selectionChanged;
    }

    public Product Product { get; }

    public int Id => Product.Id;
    public string Name => Product.Name;
    public string? ImagePath => Product.ImagePath;
    public string? DefaultBarcode => Product.DefaultBarcode;
    public decimal RetailPrice => Product.RetailPrice;

    [ObservableProperty]
    private bool _isSelected;

    /// <summary>
    /// Raised on every change of IsSelected, whether from the UI or from code, so the owner sees
    /// each toggle once.
    /// </summary>
    partial void OnIsSelectedChanged(bool value) => _selectionChanged(this, value);
}

public partial class QuickButtonViewModel : ObservableObject
{
    // Thumbnails are decoded at display width rather than full source size to
    // keep the memory footprint small. Throttling parallel loads smooths the
    // UI thread while a screen's worth of thumbnails decodes.
    // Two separate semaphores: image cache resolution MUST NOT consume decode
    // slots, otherwise thumbnail decodes stall behind (possibly slow) cache
    // work. Cache resolution is bounded too.
    private static readonly SemaphoreSlim _decodeSemaphore = new(3);
    /// <summary>
    /// Two concurrent cache resolutions at most, counted apart from the three decode slots.
    /// </summary>
    private static readonly SemaphoreSlim _reuploadSemaphore = new(2);

    [ObservableProperty]
    private QuickButton _quickButton = null!;

    [ObservableProperty]
    private Avalonia.Media.Imaging.Bitmap? _thumbnail;

    [ObservableProperty]
    private bool _hasImage;

    [ObservableProperty]
    private int _badgeNumber;

    [ObservableProperty]
    private bool _isSoldOut;

    [ObservableProperty]
    private bool _isBadgeVisible = true;

    private System.Threading.CancellationTokenSource? _loadCancellation;

    public QuickButtonViewModel(QuickButton quickButton, bool lazyThumbnail = false)
    {
        _quickButton = quickButton;
        // Sold out when the product is marked sold out today, or when it is a variant parent whose
        // tracked stock is drained.
        _isSoldOut = quickButton.Product?.IsSoldOutToday == true
            || IsVariantOutOfStock(quickButton.Product);
        // Set from the paths alone before any load runs; cleared later if the file cannot be found
        // or decoded.
        _hasImage = !string.IsNullOrEmpty(quickButton.ImagePath)
                   || !string.IsNullOrEmpty(quickButton.Product?.ImagePath);

        // With lazyThumbnail the bitmap is not loaded here; it loads when the
        // card first becomes visible (see OnShown).
        if (_hasImage && !lazyThumbnail)
            _ = LoadThumbnailAsync();
    }

    public string Label => QuickButton.Label;
    public string? Color => QuickButton.Color;
    /// <summary>
    /// A linked product's price always wins; the button's own price is used only when no product is
    /// attached.
    /// </summary>
    public decimal RetailPrice => QuickButton.Product?.RetailPrice ?? QuickButton.RetailPrice;
    public decimal WholesalePrice => QuickButton.Product?.WholesalePrice ?? QuickButton.WholesalePrice;
    public string? Name => QuickButton.Product?.Name ?? QuickButton.Name;
    /// <summary>
    /// The button's image overrides the product's; an empty button path counts as unset.
    /// </summary>
    public string? ImagePath => string.IsNullOrEmpty(QuickButton.ImagePath)
        ? QuickButton.Product?.ImagePath
        : QuickButton.ImagePath;
    /// <summary>
    /// &amp;&amp; binds tighter than ||: enabled when the product's wholesale is active, or when
    /// the button has a wholesale price above zero.
    /// </summary>
    public bool IsWholesaleEnabled => QuickButton.Product != null && QuickButton.Product.IsWholesaleActive ||
                                      QuickButton.WholesalePrice > 0;
    public bool IsCategoryButton => QuickButton.IsCategoryButton;
    public string? CategoryPath => QuickButton.Category?.Name;

    /// <summary>Keyboard shortcut slot, or null if no shortcut
    /// is bound to this cell.</summary>
    public int? ShortcutSlot => QuickButton.ShortcutSlot;
    public bool HasShortcut => ShortcutSlot.HasValue;

    /// <summary>Badge text shown on the card when a shortcut is set.</summary>
    public string? ShortcutBadgeText => ShortcutSlot is { } slot
        ? $"{PosBadgeGlyphs.Shortcut}{slot}"
        : null;

    /// <summary>Variant parents are priced only on their leaf variants; their
    /// own prices are nothing more than template fallbacks and showing them
    /// would contradict the variant tiles the cashier picks from.</summary>
    public bool IsVariantProduct =>
        QuickButton.Product != null
        && QuickButton.Product.HasVariants
        && BusinessFeatures.Instance.UsesVariants;

    /// <summary>Market-table / grocery behaviour: one product, one price —
    /// the card carries a single price.</summary>
    public bool ShowsSinglePrice =>
        BusinessFeatures.Instance.UsesPosCategoryTabs && !IsVariantProduct;

    /// <summary>A variant parent whose stock is tracked and drained can
    /// never be sold directly. Feature-gated so untracked and non-variant
    /// products are unaffected.</summary>
    private static bool IsVariantOutOfStock(Product? product) =>
        product != null
        && product.HasVariants && product.TrackStock
        && product.Quantity <= 0 && BusinessFeatures.Instance.UsesVariants;

    // Aliases kept for binding compatibility in the POS XAML.
    public decimal DisplayRetailPrice => RetailPrice;
    public decimal DisplayWholesalePrice => WholesalePrice;

    /// <summary>Called when the card becomes visible.
    /// No-op when the thumbnail is already loaded or a load is already in flight.</summary>
    public void OnShown()
    {
        // A null token source means no load is pending, so it doubles as the in-flight marker.
        if (!HasImage || Thumbnail != null || _loadCancellation != null)
            return;

        _loadCancellation = new System.Threading.CancellationTokenSource();
        _ = LoadThumbnailAsync(_loadCancellation.Token);
    }

    /// <summary>Called when the card scrolls out of view or the window
    /// closes. Cancels any in-flight load and drops the cached bitmap.</summary>
    public void OnHidden()
    {
        // Cancelling and clearing the source together lets the next OnShown start a new load.
        _loadCancellation?.Cancel();
        _loadCancellation = null;

        if (Thumbnail != null)
        {
            var previous = Thumbnail;
            Thumbnail = null;
            previous.Dispose();
        }
    }

    public Task LoadThumbnailAsync() => LoadThumbnailAsync(default);

    private async Task LoadThumbnailAsync(System.Threading.CancellationToken cancellationToken)
    {
        // Read once so every later step works on the same path even if QuickButton changes
        // mid-load.
        var imagePath = ImagePath;
        if (string.IsNullOrEmpty(imagePath))
        {
            Thumbnail = null;
            HasImage = false;
            return;
        }

        try
        {
            // Resolve the local path; on a miss, let the image cache
            // resolve and cache the image.
            var localPath = PathResolver.Resolve(imagePath);
            if (string.IsNullOrEmpty(localPath) || !File.Exists(localPath))
            {
                if (App.Services?.GetService(typeof(IImageCacheService)) is IImageCacheService imageCache)
                {
                    // Bound ResolveAndCacheAsync concurrency so cache work
                    // does not queue ahead of decode when the POS grid opens.
                    await _reuploadSemaphore.WaitAsync(cancellationToken);
                    try
                    {
                        localPath = await imageCache.ResolveAndCacheAsync(imagePath);
                    }
                    finally
                    {
                        _reuploadSemaphore.Release();
                    }
                }
            }

            // Cancelled loads leave HasImage untouched; the card may be shown again and retried.
            if (cancellationToken.IsCancellationRequested)
                return;

            if (string.IsNullOrEmpty(localPath) || !File.Exists(localPath))
            {
                Thumbnail = null;
                HasImage = false;
                return;
            }

            // Acquired outside the try so the finally releases only a slot actually held.
            await _decodeSemaphore.WaitAsync(cancellationToken);
            Avalonia.Media.Imaging.Bitmap? bitmap = null;
            try
            {
                // Decode at display width rather than full source size:
                // avoids multi-MB bitmaps per card on screens that may
                // scroll through dozens of items.
                bitmap = await Task.Run(() =>
                {
                    try
                    {
                        using (PosGridDiagnostics.BeginDecode())
                        {
                            using var stream = File.OpenRead(localPath);
                            // Aspect ratio follows the width: a 4000×3000 source decodes to
                            // 200×150, about 120 KB instead of about 48 MB.
                            return Avalonia.Media.Imaging.Bitmap.DecodeToWidth(
                                stream,
                                200,
                                Avalonia.Media.Imaging.BitmapInterpolationMode.HighQuality);
                        }
                    }
                    catch
                    {
                        // Any decode failure becomes a null bitmap, which hides the image below.
                        PosGridDiagnostics.DecodeFailed();
                        return null;
                    }
                }, cancellationToken);
            }
            finally
            {
                _decodeSemaphore.Release();
            }

            // A load cancelled during decode never publishes its bitmap.
            if (cancellationToken.IsCancellationRequested)
            {
                bitmap?.Dispose();
                return;
            }

            if (bitmap == null)
            {
                Thumbnail = null;
                HasImage = false;
                return;
            }

            // Decoded off-thread; publish on the UI thread.
            Avalonia.Threading.Dispatcher.UIThread.Post(() =>
            {
                // Checked again because OnHidden may run between Post and the callback.
                if (cancellationToken.IsCancellationRequested)
                {
                    bitmap.Dispose();
                    return;
                }

                Thumbnail = bitmap;
                HasImage = true;
            });
        }
        catch (OperationCanceledException)
        {
            // Expected when the card scrolls away or the window unloads.
        }
        catch
        {
            // Any other failure hides the image rather than propagating out of the fire-and-forget
            // call.
            Thumbnail = null;
            HasImage = false;
        }
        finally
        {
            // Drop the slot only if the load was not cancelled. If OnHidden
            // already cancelled + nulled us, leave null so a new OnShown can
            // start a fresh load.
            if (!cancellationToken.IsCancellationRequested)
                _loadCancellation = null;
        }
    }
}
