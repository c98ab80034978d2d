/*
 * Drives the purchase order screen's code-behind. The constructor makes the supplier
 * AutoCompleteBox open on focus or press, filters suppliers across several fields and picks one on
 * Enter, then sends focus to the product search box. Size handlers set the ItemColumns,
 * CompactItems and StackedItems styled properties, which the line-item layout binds to. The view
 * follows the current CreatePurchaseOrderViewModel's item-added and focus-request events and
 * re-subscribes on every DataContext change. Most focus moves are posted to the dispatcher at
 * background priority so they run after the UI has applied pending changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using Avalonia.VisualTree;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.Products;
using JalneVik.Desktop.ViewModels.PurchaseOrders;
using JalneVik.Core.Entities;
using System.Globalization;

namespace JalneVik.Desktop.Views.PurchaseOrders;

public partial class CreatePurchaseOrderView : UserControl
{
    public CreatePurchaseOrderView()
    {
        InitializeComponent();

        // FindControl yields null when no control has that name, and in that case all of the
        // supplier wiring below is skipped.
        var supplierSearchBox = this.FindControl<AutoCompleteBox>("SupplierSearchBox");
        if (supplierSearchBox != null)
        {
            // Focus coming from inside the box (a pressed suggestion hands it back to the text box)
            // does not reopen the dropdown, which would refill the list under the press.
            supplierSearchBox.GotFocus += (s, e) =>
            {
                if (e.OldFocusedElement is not ILogical old || !supplierSearchBox.IsLogicalAncestorOf(old))
                    supplierSearchBox.IsDropDownOpen = true;
            };
            // Tunnel routing opens the dropdown on a press even when the box already has focus,
            // where GotFocus would not fire again.
            supplierSearchBox.AddHandler(InputElement.PointerPressedEvent,
                (_, _) => supplierSearchBox.IsDropDownOpen = true,
                RoutingStrategies.Tunnel);
            // Registered for the tunnel phase and with handledEventsToo, so Enter still reaches
            // OnSupplierSearchBoxKeyDown when something has already marked the key handled.
            supplierSearchBox.AddHandler(KeyDownEvent, OnSupplierSearchBoxKeyDown, RoutingStrategies.Tunnel,
                handledEventsToo: true);

            // Custom filter to search by multiple properties
            supplierSearchBox.ItemFilter = (search, item) =>
            {
                // Items that are not Supplier never match, and an empty or whitespace search
                // matches every supplier, so the dropdown then lists all of them.
                if (item is not Core.Entities.Supplier supplier) return false;
                if (string.IsNullOrWhiteSpace(search)) return true;

                // The search text is trimmed and lowercased once; Name, Phone, Nif, Nis and Rc
                // are lowercased before being matched as substrings.
                var searchLower = search.Trim().ToLowerInvariant();
                return (supplier.Name != null && supplier.Name.ToLowerInvariant().Contains(searchLower)) ||
                       (supplier.Phone != null && supplier.Phone.ToLowerInvariant().Contains(searchLower)) ||
                       (supplier.Nif != null && supplier.Nif.ToLowerInvariant().Contains(searchLower)) ||
                       (supplier.Nis != null && supplier.Nis.ToLowerInvariant().Contains(searchLower)) ||
                       (supplier.Rc != null && supplier.Rc.ToLowerInvariant().Contains(searchLower));
            };
        }

        // Refocus the supplier search box whenever the view is attached.
        AttachedToVisualTree += OnAttachedToVisualTree;
    }

    /// <summary>
    /// Refocuses the supplier search box whenever the view is attached to the visual tree,
    /// and once more after the dispatcher has processed pending work.
    /// </summary>
    private void OnAttachedToVisualTree(object? s, VisualTreeAttachmentEventArgs e)
    {
        var searchBox = this.FindControl<AutoCompleteBox>("SupplierSearchBox");
        // The pattern covers both a missing box and a hidden one, and focusing is skipped in
        // either case.
        if (searchBox is not { IsVisible: true }) return;
        searchBox.Focus();
        // The posted second Focus runs after work already queued on the dispatcher, and it checks
        // visibility again because the box may have been hidden by then.
        Avalonia.Threading.Dispatcher.UIThread.Post(() =>
        {
            if (searchBox.IsVisible)
                searchBox.Focus();
        }, Avalonia.Threading.DispatcherPriority.Background);
    }

    /// <summary>
    /// Clears the supplier search box and puts the focus back into it.
    /// </summary>
    private void ClearSupplier_Click(object? sender, RoutedEventArgs e)
    {
        var searchBox = this.FindControl<AutoCompleteBox>("SupplierSearchBox");
        if (searchBox == null) return;

        // Both Text and SelectedItem are reset so no supplier stays picked in the box. Focus is
        // then set now and once more after pending dispatcher work.
        searchBox.Text = string.Empty;
        searchBox.SelectedItem = null;
        searchBox.Focus();
        Dispatcher.UIThread.Post(() => searchBox.Focus(), DispatcherPriority.Background);
    }

    /// <summary>
    /// Defaults to the full layout, which applies until the header first reports a size.
    /// </summary>
    public static readonly StyledProperty<string> ItemColumnsProperty =
        AvaloniaProperty.Register<CreatePurchaseOrderView, string>(nameof(ItemColumns), FullItemColumns);

    public string ItemColumns
    {
        get => GetValue(ItemColumnsProperty);
        set => SetValue(ItemColumnsProperty, value);
    }

    /// <summary>
    /// Set by HeaderCol_SizeChanged together with StackedItems; StackedItems is only ever true
    /// while CompactItems is true.
    /// </summary>
    public static readonly StyledProperty<bool> CompactItemsProperty =
        AvaloniaProperty.Register<CreatePurchaseOrderView, bool>(nameof(CompactItems));

    public bool CompactItems
    {
        get => GetValue(CompactItemsProperty);
        set => SetValue(CompactItemsProperty, value);
    }

    public static readonly StyledProperty<bool> StackedItemsProperty =
        AvaloniaProperty.Register<CreatePurchaseOrderView, bool>(nameof(StackedItems));

    public bool StackedItems
    {
        get => GetValue(StackedItemsProperty);
        set => SetValue(StackedItemsProperty, value);
    }

    /// <summary>
    /// Bool-to-double converter: yields the base spacing token when the items are stacked, otherwise zero.
    /// </summary>
    public static readonly FuncValueConverter<bool, double> GapWhenStacked =
        new(stacked => stacked ? SpacingTokens.Base : 0);

    // Column definition strings for the line-items ItemsControl.
    // Full mode: 7 columns, one of them star-sized.
    // Compact mode: the first column collapses to 0 and the fixed columns narrow.
    public const string FullItemColumns    = "44,*,150,84,92,96,36";
    /// <summary>
    /// Fixed widths add up to 400 here, against 502 in the full layout, because the first column is
    /// 0 and three others are narrower.
    /// </summary>
    public const string CompactItemColumns = "0,*,116,64,92,92,36";

    /// <summary>
    /// Minimum width reserved for the star-sized product column.
    /// </summary>
    public const double MinProductWidth = 140.0;

    /// <summary>
    /// Adds every entry except "*", parsed with the invariant culture so the result does not depend
    /// on the user's decimal separator. Full gives 44+150+84+92+96+36 = 502.
    /// </summary>
    private static double PixelSum(string columns) =>
        columns.Split(',').Where(s => s.Trim() != "*").Sum(s => double.Parse(s, System.Globalization.CultureInfo.InvariantCulture));

    // Compact when the full fixed columns leave less than the minimum product width.
    public static bool NeedsCompactItems(double headerWidth) =>
        headerWidth - PixelSum(FullItemColumns) < MinProductWidth;

    // Stacked when even the compact fixed columns leave less than the minimum product width.
    public static bool NeedsStackedItems(double headerWidth) =>
        headerWidth - PixelSum(CompactItemColumns) < MinProductWidth;

    /// <summary>
    /// Left/right split Grid — resize the left column based on the grid's width.
    /// </summary>
    private void SplitGrid_SizeChanged(object? sender, SizeChangedEventArgs e)
    {
        // Only the first column is resized, but the guard requires at least two so that a split
        // exists.
        if (sender is not Grid grid || grid.ColumnDefinitions.Count < 2) return;

        // For example, a grid 850 wide gets 280, 950 gets 320, and 1000 or wider gets 400.
        double leftWidth = e.NewSize.Width < 900  ? 280
                         : e.NewSize.Width < 1000 ? 320
                         : 400;

        // Compares the numeric value first and assigns a new GridLength only when the width
        // actually changes.
        if (grid.ColumnDefinitions[0].Width.Value != leftWidth)
            grid.ColumnDefinitions[0].Width = new GridLength(leftWidth);
    }

    /// <summary>
    /// Line item column header — picks the adaptive layout from the available width:
    /// full columns, compact columns, or compact columns with stacked items.
    /// </summary>
    private void HeaderCol_SizeChanged(object? sender, SizeChangedEventArgs e)
    {
        // Only a Border sender is handled, because its Padding is subtracted below.
        if (sender is not Border header) return;

        // Measure the full available content width (header border minus its own padding)
        double available = e.NewSize.Width - header.Padding.Left - header.Padding.Right;

        // Compact applies below 642 available (502 + 140) and stacked below 540 (400 + 140).
        // Example: a header 620 wide with padding 8 on each side leaves 604, so it is compact (604
        // < 642) but not stacked (604 ≥ 540).
        bool compact = NeedsCompactItems(available);
        CompactItems = compact;

        // Stacked when compact AND the compact columns still leave too little room.
        bool stacked = compact && NeedsStackedItems(available);
        StackedItems = stacked;

        ItemColumns = compact ? CompactItemColumns : FullItemColumns;
    }

    /// <summary>
    /// Holds the view model whose events are subscribed, so those handlers can be detached when
    /// DataContext changes.
    /// </summary>
    private CreatePurchaseOrderViewModel? _viewModel;

    /// <summary>
    /// Sizes the split grid's left column from the whole view's width: 320 below 1150, otherwise
    /// 400. SplitGrid_SizeChanged sets the same column from the grid's own width, so the width that
    /// remains comes from whichever handler ran last.
    /// </summary>
    protected override void OnSizeChanged(SizeChangedEventArgs e)
    {
        base.OnSizeChanged(e);

        var splitGrid = this.FindControl<Grid>("SplitGrid");
        if (splitGrid == null || splitGrid.ColumnDefinitions.Count == 0) return;

        double leftWidth = e.NewSize.Width < 1150 ? 320 : 400;
        splitGrid.ColumnDefinitions[0].Width = new GridLength(leftWidth);
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);

        // Unsubscribe from old ViewModel
        if (_viewModel != null)
        {
            // Detaching stops the replaced view model from calling into this view.
            _viewModel.ItemAddedToOrder -= OnItemAdded;
            _viewModel.FocusProductSearchRequested -= OnFocusProductSearchRequested;
        }

        // Subscribe to new ViewModel
        _viewModel = DataContext as CreatePurchaseOrderViewModel;
        // A DataContext of any other type leaves _viewModel null, and then no events are
        // subscribed.
        if (_viewModel != null)
        {
            _viewModel.ItemAddedToOrder += OnItemAdded;
            _viewModel.FocusProductSearchRequested += OnFocusProductSearchRequested;
        }

        // Re-register shortcut handler on the new DataContext
        RemoveHandler(KeyDownEvent, DataGrid_KeyDown);
        // Removing the handler first keeps DataGrid_KeyDown registered once, however often
        // DataContext changes. handledEventsToo lets Enter reach it after a TextBox has already
        // handled the key.
        AddHandler(KeyDownEvent, DataGrid_KeyDown, RoutingStrategies.Bubble, handledEventsToo: true);
    }

    private void OnFocusProductSearchRequested()
    {
        // Post to dispatcher so focus is set after the UI has updated (e.g. search box cleared)
        Dispatcher.UIThread.Post(() => FocusProductSearchBox(), DispatcherPriority.Background);
    }

    private void FocusProductSearchBox()
    {
        // Does nothing if no control is named ProductSearchBox.
        this.FindControl<TextBox>("ProductSearchBox")?.Focus();
    }

    private void OnItemAdded(PurchaseOrderItemViewModel item)
    {
        // Post at background priority so the new item's container exists before focusing it.
        Dispatcher.UIThread.Post(() =>
        {
            // ContainerFromItem finds nothing until the item's container exists, which is why this
            // work is posted. The product field is the descendant TextBox whose Tag is
            // "ProductLine".
            var container = this.FindControl<ItemsControl>("ItemsControl")?.ContainerFromItem(item);
            var productField = container?.GetVisualDescendants().OfType<TextBox>()
                .FirstOrDefault(tb => tb.Tag as string == "ProductLine");
            if (productField == null)
                return;

            // Selecting all lets the next keystrokes replace the field's content.
            productField.Focus();
            productField.SelectAll();
        }, DispatcherPriority.Background);
    }

    private void SearchBox_PointerPressed(object? sender, TappedEventArgs e)
    {
        // Handled: picks search result from tapping on an autocomplete suggestion.
        if (sender is Control control && control.DataContext is ProductListItemViewModel result)
        {
            // The tap is marked handled only when the page's view model is present to run
            // PickSearchResultCommand.
            if (DataContext is CreatePurchaseOrderViewModel viewModel)
            {
                viewModel.PickSearchResultCommand.Execute(result);
                e.Handled = true;
            }
        }
    }

    /// <summary>
    /// Handles keyboard shortcuts and line-item navigation for the new purchase order page.
    /// </summary>
    private void DataGrid_KeyDown(object? sender, KeyEventArgs e)
    {
        // Ctrl+S — Save purchase order
        if (e.Key == Key.S && e.KeyModifiers == KeyModifiers.Control && !e.Handled)
        {
            // Ctrl+S is skipped while the product form is open. Otherwise the key is marked
            // handled even when SaveOrderCommand cannot execute.
            if (DataContext is CreatePurchaseOrderViewModel viewModel && !viewModel.IsProductFormOpen)
            {
                if (viewModel.SaveOrderCommand.CanExecute(null))
                    viewModel.SaveOrderCommand.Execute(null);
                e.Handled = true;
                return;
            }
        }

        // Enter on a line item field returns focus to the product search box.
        if (e.Key != Key.Enter) return;

        // Enter acts only on TextBoxes tagged "ProductLine"; any other Enter passes through
        // unhandled.
        if (e.Source is TextBox tb && tb.Tag as string == "ProductLine")
        {
            this.FindControl<TextBox>("ProductSearchBox")?.Focus();
            e.Handled = true;
        }
    }

    private void SerialTextBox_ValueChanged(object? sender, NumericUpDownValueChangedEventArgs e)
    {
        // Every value change runs RecalculateCommand so the view model recalculates after each
        // edit.
        if (DataContext is CreatePurchaseOrderViewModel viewModel)
            viewModel.RecalculateCommand.Execute(null);
    }

    /// <summary>
    /// Picks the supplier when its suggestion item is pressed, closes the dropdown
    /// and moves the focus to the product search box.
    /// </summary>
    private void SuggestionItem_PointerPressed(object? sender, PointerPressedEventArgs e)
    {
        // Acts only when the pressed Grid's DataContext is a Supplier. The dropdown closes and
        // focus moves even when no view model is attached.
        if (sender is Grid grid && grid.DataContext is Supplier supplier)
        {
            if (DataContext is CreatePurchaseOrderViewModel viewModel)
                viewModel.SelectedSupplier = supplier;

            var supplierSearchBox = this.FindControl<AutoCompleteBox>("SupplierSearchBox");
            if (supplierSearchBox != null)
                supplierSearchBox.IsDropDownOpen = false;

            this.FindControl<TextBox>("ProductSearchBox")?.Focus();
            e.Handled = true;
        }
    }

    /// <summary>
    /// Handles Enter on the supplier search box / dropdown.
    /// - Picks the selected item when present.
    /// - Otherwise falls back to the first supplier matching the current search text.
    /// </summary>
    private void OnSupplierSearchBoxKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key != Key.Enter)
            return;

        // The handler is only attached to SupplierSearchBox, so sender is that AutoCompleteBox.
        var searchBox = (AutoCompleteBox)sender!;
        var viewModel = DataContext as CreatePurchaseOrderViewModel;

        if (viewModel != null)
        {
            // A highlighted suggestion wins. Otherwise the first supplier in ItemsSource matching
            // the same rules as ItemFilter is taken, so empty text picks the first supplier in the
            // list.
            if (searchBox.SelectedItem is Supplier selectedSupplier)
            {
                viewModel.SelectedSupplier = selectedSupplier;
            }
            else if (searchBox.ItemsSource is IEnumerable<Supplier> suppliers)
            {
                var searchText = (searchBox.Text ?? string.Empty).Trim().ToLowerInvariant();
                var firstMatch = suppliers.FirstOrDefault(supplier =>
                    string.IsNullOrWhiteSpace(searchText) ||
                    (supplier.Name != null && supplier.Name.ToLowerInvariant().Contains(searchText)) ||
                    (supplier.Phone != null && supplier.Phone.ToLowerInvariant().Contains(searchText)) ||
                    (supplier.Nif != null && supplier.Nif.ToLowerInvariant().Contains(searchText)) ||
                    (supplier.Nis != null && supplier.Nis.ToLowerInvariant().Contains(searchText)) ||
                    (supplier.Rc != null && supplier.Rc.ToLowerInvariant().Contains(searchText)));

                // When nothing matches, SelectedSupplier keeps its previous value.
                if (firstMatch != null)
                    viewModel.SelectedSupplier = firstMatch;
            }
        }

        // On every Enter the dropdown closes and focus moves to product search, whether or not a
        // supplier was picked.
        searchBox.IsDropDownOpen = false;

        this.FindControl<TextBox>("ProductSearchBox")?.Focus();
        e.Handled = true;
    }
}
