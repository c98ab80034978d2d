/*
 * Lets the user select table cards on a TablesViewModel map and drag them. A left press selects
 * the table and records start positions. Each move applies the total pointer delta after a 4-pixel
 * dead zone, clamps to the model's bounds and snaps to the other tables. Release or capture loss
 * ends the drag and saves the table only if it left the dead zone. Drags by a non-mouse pointer
 * lock the map's ScrollViewer and restore its offset afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using JalneVik.Desktop.ViewModels.Tables;

namespace JalneVik.Desktop.Views.Tables;

public partial class TablesView : UserControl
{
    /// <summary>
    /// Set by a left press on a table and held until CompleteDrag, which clears it first so that a
    /// second completion, such as capture loss after release, saves nothing.
    /// </summary>
    private TableItemViewModel? _draggedTable;
    private Avalonia.Point _dragStartPointer;
    private double _dragStartTableX;
    private double _dragStartTableY;
    /// <summary>
    /// Becomes true once the pointer leaves the dead zone and stays true until the next press.
    /// </summary>
    private bool _isDragging;
    private const double SnapThreshold = 8;

    /// <summary>
    /// Saved by DisableScrollForDrag; the flag stops a second save from overwriting it.
    /// </summary>
    private ScrollBarVisibility _previousHorizontalScrollBarVisibility;
    private ScrollBarVisibility _previousVerticalScrollBarVisibility;
    private Avalonia.Vector _previousScrollOffset;
    private bool _hasSavedScrollState;

    public TablesView()
    {
        InitializeComponent();
    }

    private Control? Map => this.FindControl<ItemsControl>("TablesItems");

    private void OnTablesViewportChanged(object? sender, SizeChangedEventArgs e)
    {
        if (DataContext is TablesViewModel vm)
        {
            // Each dimension is reported 4 pixels smaller, so 804 by 604 becomes 800 by 600.
            vm.SetViewport(e.NewSize.Width - 4, e.NewSize.Height - 4);
        }
    }

    private void OnMapPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        if (DataContext is TablesViewModel vm)
        {
            vm.SelectTableCommand.Execute(null);
        }
    }

    private void OnTableCardPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        e.Handled = true;
    }

    private void OnTablePointerPressed(object? sender, PointerPressedEventArgs e)
    {
        if (sender is not Border source || source.DataContext is not TableItemViewModel table || Map is null)
        {
            return;
        }

        if (!e.GetCurrentPoint(source).Properties.IsLeftButtonPressed)
        {
            return;
        }

        if (DataContext is TablesViewModel vm)
        {
            vm.SelectTableCommand.Execute(table);
        }

        // Each move applies the total delta since the press rather than a running sum, so per-move
        // rounding does not build up.
        _draggedTable = table;
        _dragStartPointer = e.GetPosition(Map!);
        _dragStartTableX = table.X;
        _dragStartTableY = table.Y;
        _isDragging = false;
        if (e.Pointer.Type != PointerType.Mouse)
        {
            DisableScrollForDrag();
        }
        // Capture keeps move and release events coming to this card after the pointer leaves it.
        e.Pointer.Capture(source);
        e.Handled = true;
    }

    private void OnTablePointerMoved(object? sender, PointerEventArgs e)
    {
        if (_draggedTable is null || Map is null)
        {
            return;
        }

        var pointer = e.GetPosition(Map!);
        var deltaX = pointer.X - _dragStartPointer.X;
        var deltaY = pointer.Y - _dragStartPointer.Y;

        // Dead zone: a delta of (3, 3) returns without moving the table.
        if (!_isDragging && Math.Abs(deltaX) < 4 && Math.Abs(deltaY) < 4)
        {
            return;
        }

        _isDragging = true;
        var vmCtx = DataContext as TablesViewModel;
        if (vmCtx is not null)
        {
            vmCtx.IsDraggingTable = true;
        }

        // Example: start (100, 50) plus delta (10.6, -60) rounds to (111, -10), and Y then clamps
        // to 0.
        var rawX = Math.Round(_dragStartTableX + deltaX);
        var rawY = Math.Round(_dragStartTableY + deltaY);
        var newX = Math.Clamp(rawX, 0d, vmCtx?.MaxTileX ?? double.MaxValue);
        var newY = Math.Clamp(rawY, 0d, vmCtx?.MaxTileY ?? double.MaxValue);

        // Snap to the edges and centers of the other tables
        if (vmCtx is not null)
        {
            var others = vmCtx.Tables.Where(t => t != _draggedTable).ToList();
            (newX, var gx) = Snap(newX, 96, others.Select(t => t.X));
            (newY, var gy) = Snap(newY, 76, others.Select(t => t.Y));
            // Snapping can push a value past the bounds, so it is clamped again.
            newX = Math.Clamp(newX, 0, vmCtx.MaxTileX);
            newY = Math.Clamp(newY, 0, vmCtx.MaxTileY);
            vmCtx.GuideX = gx;
            vmCtx.GuideY = gy;
        }

        _draggedTable.X = newX;
        _draggedTable.Y = newY;
    }

    // Returns the Snap value adjusted by up to SnapThreshold toward any other table's
    // start / center / end, plus the guide line to draw (NaN when no snap happened).
    private static (double snap, double guide) Snap(double snap, double size, IEnumerable<double> others)
    {
        // Starting above the threshold means only closer candidates are recorded, and the strict
        // test keeps the first of equal ones.
        var best = SnapThreshold + 1;
        var adjust = 0d;
        var guide = double.NaN;
        foreach (var other in others)
        {
            for (var p = 0; p < 3; p++)
            {
                // Offsets 0, size/2 and size give the start, center and end. Example: snap 100,
                // size 96, other 150; center 148 against start 150 differs by 2, so the result is
                // 102 with guide 150.
                var mine = snap + size * p / 2;
                for (var q = 0; q < 3; q++)
                {
                    var theirs = other + size * q / 2;
                    var diff = theirs - mine;
                    if (Math.Abs(diff) < best)
                    {
                        best = Math.Abs(diff);
                        adjust = diff;
                        guide = theirs;
                    }
                }
            }
        }
        // A closest difference such as 8.5 passes the loop test but fails here, so nothing snaps.
        return best <= SnapThreshold ? (snap + adjust, guide) : (snap, double.NaN);
    }

    private void OnTablePointerReleased(object? sender, PointerReleasedEventArgs e)
    {
        e.Pointer.Capture(null);
        CompleteDrag();
    }

    private void OnTablePointerCaptureLost(object? sender, PointerCaptureLostEventArgs e)
    {
        CompleteDrag();
    }

    private async void CompleteDrag()
    {
        var table = _draggedTable;
        _draggedTable = null;
        RestoreScrollAfterDrag();

        if (DataContext is TablesViewModel vm)
        {
            vm.IsDraggingTable = false;
            vm.ClearGuides();
        }

        // A press that never left the dead zone only resets the guides and scrolling.
        if (table is null || !_isDragging)
        {
            return;
        }

        if (DataContext is TablesViewModel viewModel)
        {
            await viewModel.SaveMovedTableAsync(table);
        }
    }

    private void DisableScrollForDrag()
    {
        var scrollViewer = this.FindControl<ScrollViewer>("MapScrollViewer");
        if (scrollViewer is null || _hasSavedScrollState)
        {
            return;
        }

        _previousHorizontalScrollBarVisibility = scrollViewer.HorizontalScrollBarVisibility;
        _previousVerticalScrollBarVisibility = scrollViewer.VerticalScrollBarVisibility;
        _previousScrollOffset = scrollViewer.Offset;
        scrollViewer.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
        scrollViewer.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
        _hasSavedScrollState = true;
    }

    private void RestoreScrollAfterDrag()
    {
        var scrollViewer = this.FindControl<ScrollViewer>("MapScrollViewer");
        if (scrollViewer is null || !_hasSavedScrollState)
        {
            return;
        }

        scrollViewer.HorizontalScrollBarVisibility = _previousHorizontalScrollBarVisibility;
        scrollViewer.VerticalScrollBarVisibility = _previousVerticalScrollBarVisibility;
        var restoredOffset = _previousScrollOffset;

        // Background priority lets pending higher-priority work, such as layout for the restored
        // scroll bars, run first; the local copy keeps this drag's offset.
        Dispatcher.UIThread.Post(() => scrollViewer.Offset = restoredOffset, DispatcherPriority.Background);
        _hasSavedScrollState = false;
    }
}
