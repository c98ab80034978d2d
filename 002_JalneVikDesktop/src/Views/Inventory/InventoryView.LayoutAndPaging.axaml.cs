using Avalonia.Controls;
using Avalonia.Interactivity;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.Inventory;
using System;

namespace JalneVik.Desktop.Views.Inventory;

public partial class InventoryView : UserControl
{
    // Constant for 1080p horizontal threshold (1920 - 420 sidebar - Safety Margin)
    private const double FHD_WIDTH_THRESHOLD = 1500.0;

    public InventoryView()
    {
        InitializeComponent();

        // Monitor layout changes for 1080p auto-optimization
        this.SizeChanged += OnSizeChanged;
        this.Loaded += OnLoaded;
    }

    /// <summary>
    /// Manages visibility of desktop/mobile controls based on screen width.
    /// Activates "Ultra-Compact Mode" on 1080p screens.
    /// </summary>
    private void OnAdaptiveLayoutRequired(double width)
    {
        // Below 1500 px only the mobile addon button shows, otherwise only the desktop one; both
        // are always set to opposite values.
        bool isNarrow = width < FHD_WIDTH_THRESHOLD;

        // Control centralized addon visibility
        var desktopBtn = this.FindControl<Control>("DesktopAdasonBtn");
        if (desktopBtn != null) desktopBtn.IsVisible = !isNarrow;

        var mobileBtn = this.FindControl<Control>("MobileAdasonBtn");
        if (mobileBtn != null) mobileBtn.IsVisible = isNarrow;
    }

    private void OnScrollChanged(object? sender, ScrollChangedEventArgs e)
    {
        if (sender is not ScrollViewer scrollViewer) return;
        var max = scrollViewer.Extent.Height - scrollViewer.Viewport.Height;
        // A list shorter than its viewport gives max <= 0, so scrolling it never requests another
        // page.
        if (max <= 0) return;
        const double threshold = 40;
        // E.g. extent 1000 and viewport 600 give max 400, so an offset above 360 loads the next
        // page, if the command allows it.
        if (max - scrollViewer.Offset.Y < threshold &&
            this.DataContext is InventoryViewModel vm &&
            vm.LoadNextPageCommand.CanExecute(null))
        {
            vm.LoadNextPageCommand.Execute(null);
        }
    }

    private void OnSizeChanged(object? sender, Avalonia.Controls.SizeChangedEventArgs e)
    {
        // Trigger our manual optimization method
        OnAdaptiveLayoutRequired(e.NewSize.Width);
    }

    private void OnLoaded(object? sender, RoutedEventArgs e)
    {
        // Manual trigger to set column visibility on initial load
        OptimizeGridLayout();
    }

    /// <summary>
    /// Logic to optimize DataGrid columns based on specific business types (e.g. Weight).
    /// </summary>
    private void OptimizeGridLayout()
    {
        // 1. Check for specific business types (e.g. Weight)
        if (BusinessFeatures.Instance.UsesWeight)
        {
            return; // Weight type has its own specific design, don't optimize columns
        }

        var grid = this.FindControl<Grid>("DataGridArea");
        // Requiring at least five columns guarantees index 4 exists before the Tags column is
        // collapsed.
        if (grid != null && grid.ColumnDefinitions.Count >= 5)
        {
            // Hide "Tags" column (Index 4) as it's covered by centralized addons
            grid.ColumnDefinitions[4].Width = new GridLength(0);

            // Unlock the grid's minimum width to prevent horizontal scroll on Scale 1.0
            grid.MinWidth = 880;
        }
    }
}
