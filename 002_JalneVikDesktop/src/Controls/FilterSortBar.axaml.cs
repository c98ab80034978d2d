/*
 * A search, filter and sort bar that exposes its inputs, commands and state as Avalonia styled
 * properties for binding, and shows its filter content in a popup covering the whole window.
 * OpenFilterModal anchors the popup to the window, sizes the overlay to the window's client area,
 * and subscribes to the window's property changes so the overlay follows resizes. CloseFilterModal
 * undoes that subscription and closes the popup. The two methods share the remembered window in
 * _topLevel. A secondary layered panel inside the modal is driven by IsSecondaryOpen; Escape
 * closes that panel before the modal, while closing the modal also closes it.
 */
using System.Collections;
using System.Collections.ObjectModel;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using JalneVik.Desktop.Models;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;
using System.Windows.Input;

namespace JalneVik.Desktop.Controls;

public partial class FilterSortBar : UserControl
{
    public static readonly StyledProperty<bool> FocusSearchOnOpenProperty =
        AvaloniaProperty.Register<FilterSortBar, bool>(nameof(FocusSearchOnOpen), false);

    /// <summary>
    /// Two-way by default, so clearing the search from inside the control writes the empty string
    /// back to the bound source.
    /// </summary>
    public static readonly StyledProperty<string> SearchTextProperty =
        AvaloniaProperty.Register<FilterSortBar, string>(nameof(SearchText), string.Empty, defaultBindingMode: BindingMode.TwoWay);

    public static readonly StyledProperty<string> SearchWatermarkProperty =
        AvaloniaProperty.Register<FilterSortBar, string>(nameof(SearchWatermark), string.Empty);

    public static readonly StyledProperty<object?> FilterContentProperty =
        AvaloniaProperty.Register<FilterSortBar, object?>(nameof(FilterContent));

    public static readonly StyledProperty<int> ActiveFilterCountProperty =
        AvaloniaProperty.Register<FilterSortBar, int>(nameof(ActiveFilterCount));

    public static readonly StyledProperty<IEnumerable?> SortOptionsProperty =
        AvaloniaProperty.Register<FilterSortBar, IEnumerable?>(nameof(SortOptions));

    public static readonly StyledProperty<ObservableCollection<ActiveSort>?> ActiveSortsProperty =
        AvaloniaProperty.Register<FilterSortBar, ObservableCollection<ActiveSort>?>(nameof(ActiveSorts));

    public static readonly StyledProperty<ICommand?> AddSortCommandProperty =
        AvaloniaProperty.Register<FilterSortBar, ICommand?>(nameof(AddSortCommand));

    public static readonly StyledProperty<ICommand?> RemoveSortCommandProperty =
        AvaloniaProperty.Register<FilterSortBar, ICommand?>(nameof(RemoveSortCommand));

    public static readonly StyledProperty<ICommand?> ToggleSortCommandProperty =
        AvaloniaProperty.Register<FilterSortBar, ICommand?>(nameof(ToggleSortCommand));

    public static readonly StyledProperty<ICommand?> ClearFiltersCommandProperty =
        AvaloniaProperty.Register<FilterSortBar, ICommand?>(nameof(ClearFiltersCommand));

    /// <summary>
    /// Defaults to true, so the filter part counts as present unless a consumer binds it to false.
    /// </summary>
    public static readonly StyledProperty<bool> HasFiltersProperty =
        AvaloniaProperty.Register<FilterSortBar, bool>(nameof(HasFilters), true);

    /// <summary>
    /// Defaults to true, like HasFilters.
    /// </summary>
    public static readonly StyledProperty<bool> HasSortProperty =
        AvaloniaProperty.Register<FilterSortBar, bool>(nameof(HasSort), true);

    public static readonly StyledProperty<string?> ResultCountTextProperty =
        AvaloniaProperty.Register<FilterSortBar, string?>(nameof(ResultCountText));

    public static readonly StyledProperty<object?> SecondaryContentProperty =
        AvaloniaProperty.Register<FilterSortBar, object?>(nameof(SecondaryContent));

    /// <summary>
    /// Two-way by default, so each place this control closes the panel by setting false is seen by
    /// the bound source as well.
    /// </summary>
    public static readonly StyledProperty<bool> IsSecondaryOpenProperty =
        AvaloniaProperty.Register<FilterSortBar, bool>(nameof(IsSecondaryOpen), false, defaultBindingMode: BindingMode.TwoWay);

    public static readonly StyledProperty<string?> SecondaryTitleProperty =
        AvaloniaProperty.Register<FilterSortBar, string?>(nameof(SecondaryTitle));

    public static readonly StyledProperty<ICommand?> SecondaryClearCommandProperty =
        AvaloniaProperty.Register<FilterSortBar, ICommand?>(nameof(SecondaryClearCommand));

    /// <summary>
    /// Set only while the filter modal is open; when it is not null, OnTopLevelPropertyChanged is
    /// subscribed on that window and must be removed from it on close.
    /// </summary>
    private TopLevel? _topLevel;

    public bool FocusSearchOnOpen
    {
        get => GetValue(FocusSearchOnOpenProperty);
        set => SetValue(FocusSearchOnOpenProperty, value);
    }

    public string SearchText
    {
        get => GetValue(SearchTextProperty);
        set => SetValue(SearchTextProperty, value);
    }

    public string SearchWatermark
    {
        get => GetValue(SearchWatermarkProperty);
        set => SetValue(SearchWatermarkProperty, value);
    }

    public object? FilterContent
    {
        get => GetValue(FilterContentProperty);
        set => SetValue(FilterContentProperty, value);
    }

    public int ActiveFilterCount
    {
        get => GetValue(ActiveFilterCountProperty);
        set => SetValue(ActiveFilterCountProperty, value);
    }

    public IEnumerable? SortOptions
    {
        get => GetValue(SortOptionsProperty);
        set => SetValue(SortOptionsProperty, value);
    }

    public ObservableCollection<ActiveSort>? ActiveSorts
    {
        get => GetValue(ActiveSortsProperty);
        set => SetValue(ActiveSortsProperty, value);
    }

    public ICommand? AddSortCommand
    {
        get => GetValue(AddSortCommandProperty);
        set => SetValue(AddSortCommandProperty, value);
    }

    public ICommand? RemoveSortCommand
    {
        get => GetValue(RemoveSortCommandProperty);
        set => SetValue(RemoveSortCommandProperty, value);
    }

    public ICommand? ToggleSortCommand
    {
        get => GetValue(ToggleSortCommandProperty);
        set => SetValue(ToggleSortCommandProperty, value);
    }

    public ICommand? ClearFiltersCommand
    {
        get => GetValue(ClearFiltersCommandProperty);
        set => SetValue(ClearFiltersCommandProperty, value);
    }

    public bool HasFilters
    {
        get => GetValue(HasFiltersProperty);
        set => SetValue(HasFiltersProperty, value);
    }

    public bool HasSort
    {
        get => GetValue(HasSortProperty);
        set => SetValue(HasSortProperty, value);
    }

    public string? ResultCountText
    {
        get => GetValue(ResultCountTextProperty);
        set => SetValue(ResultCountTextProperty, value);
    }

    public object? SecondaryContent
    {
        get => GetValue(SecondaryContentProperty);
        set => SetValue(SecondaryContentProperty, value);
    }

    public bool IsSecondaryOpen
    {
        get => GetValue(IsSecondaryOpenProperty);
        set => SetValue(IsSecondaryOpenProperty, value);
    }

    public string? SecondaryTitle
    {
        get => GetValue(SecondaryTitleProperty);
        set => SetValue(SecondaryTitleProperty, value);
    }

    public ICommand? SecondaryClearCommand
    {
        get => GetValue(SecondaryClearCommandProperty);
        set => SetValue(SecondaryClearCommandProperty, value);
    }

    public FilterSortBar()
    {
        // Loads the markup; the named controls that FindControl looks up later (FilterPopup,
        // FilterOverlayLayer) come from it.
        InitializeComponent();
    }

    private void OnOpenFilterClick(object? sender, RoutedEventArgs e)
    {
        // A click on the nested clear button also reaches this handler through event routing; it
        // is ignored here so clearing filters does not also open the modal.
        if (e.Source is Button { Name: "ClearFiltersButton" })
            return;

        OpenFilterModal();
    }

    public void OpenFilterModal()
    {
        var topLevel = TopLevel.GetTopLevel(this);
        var popup = this.FindControl<Popup>("FilterPopup");
        var overlayLayer = this.FindControl<Grid>("FilterOverlayLayer");

        // If the control is not yet in a window or a named part is missing, nothing is opened and
        // no handler is attached.
        if (topLevel == null || popup == null || overlayLayer == null)
            return;

        _topLevel = topLevel;
        // Anchoring to the window rather than to this bar lets the popup and its overlay cover the
        // whole window.
        popup.PlacementTarget = topLevel;
        // Must follow the assignment of _topLevel, because SyncOverlaySize does nothing while it
        // is null.
        SyncOverlaySize();
        topLevel.PropertyChanged += OnTopLevelPropertyChanged;
        popup.IsOpen = true;
        // Posting defers the focus call until after the current work, when the just-opened popup
        // content can take focus and receive keys such as Escape.
        Dispatcher.UIThread.Post(() => overlayLayer.Focus());
    }

    private void CloseFilterModal()
    {
        // Closing the modal also closes the layered panel, so the next open starts without it.
        IsSecondaryOpen = false;

        if (_topLevel != null)
            _topLevel.PropertyChanged -= OnTopLevelPropertyChanged;

        _topLevel = null;

        var popup = this.FindControl<Popup>("FilterPopup");
        if (popup != null)
            popup.IsOpen = false;
    }

    private void SyncOverlaySize()
    {
        if (_topLevel == null)
            return;

        var overlayLayer = this.FindControl<Grid>("FilterOverlayLayer");
        if (overlayLayer == null)
            return;

        // The overlay gets explicit pixel sizes matching the window's client area; a 1280 by 720
        // client area gives a 1280 by 720 overlay.
        overlayLayer.Width = _topLevel.ClientSize.Width;
        overlayLayer.Height = _topLevel.ClientSize.Height;
    }

    private void OnTopLevelPropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
    {
        // Only client-size changes resize the overlay; every other window property change is
        // ignored.
        if (e.Property == TopLevel.ClientSizeProperty)
            SyncOverlaySize();
    }

    private void OnClearSearchClick(object? sender, RoutedEventArgs e)
    {
        // Through the two-way SearchText binding, the bound source also receives the empty string.
        SearchText = string.Empty;
    }

    private void OnCloseFilterClick(object? sender, RoutedEventArgs e)
    {
        CloseFilterModal();
    }

    private void OnCloseSecondaryClick(object? sender, RoutedEventArgs e)
    {
        // Closes only the layered panel; the filter modal stays open.
        IsSecondaryOpen = false;
    }

    // Solid surface: a click on the panel container's own background closes the
    // layered panel. Source is sender only when the container itself was hit.
    private void OnSecondarySurfacePointerPressed(object? sender, PointerPressedEventArgs e)
    {
        if (!ReferenceEquals(e.Source, sender))
            return;

        IsSecondaryOpen = false;
        // Marking the press handled stops it from routing further to ancestors such as the
        // overlay.
        e.Handled = true;
    }

    private void OnOverlayPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        // Source equals sender only for a press on the overlay's own background; presses inside
        // the filter content have a child as Source and leave the modal open.
        if (ReferenceEquals(e.Source, sender))
            CloseFilterModal();
    }

    private void OnOverlayKeyDown(object? sender, KeyEventArgs e)
    {
        // Other keys are left unhandled and keep routing normally.
        if (e.Key != Key.Escape)
            return;

        // Close the layered panel first, then the filter modal on a second Escape.
        if (IsSecondaryOpen)
            IsSecondaryOpen = false;
        else
            CloseFilterModal();

        // Escape is marked handled in both branches, so a single press closes only one layer.
        e.Handled = true;
    }
}
