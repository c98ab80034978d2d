using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using JalneVik.Desktop.ViewModels.PurchaseOrders;

namespace JalneVik.Desktop.Views.PurchaseOrders;

public partial class CreatePurchaseOrderView : UserControl
{
    private CreatePurchaseOrderViewModel? _viewModel;

    public CreatePurchaseOrderView()
    {
        InitializeComponent();

        // ─── Click-to-open (GotFocus + PointerPressed) ───
        // AutoCompleteBox.IsDropDownOpen defaults to false. When the user focuses
        // or clicks the supplier field, force-open the popup so the supplier list
        // is available immediately.
        var supplierSearchBox = this.FindControl<AutoCompleteBox>("SupplierSearchBox")!;
        if (supplierSearchBox != null)
        {
            supplierSearchBox.GotFocus += (s, _) => supplierSearchBox.IsDropDownOpen = true;
            // Tunnel routing runs this before the box handles the press, so the popup opens even
            // when the click lands on its inner text field.
            supplierSearchBox.AddHandler(Avalonia.Input.InputElement.PointerPressedEvent,
                (s, _) => supplierSearchBox.IsDropDownOpen = true,
                Avalonia.Interactivity.RoutingStrategies.Tunnel);

            // ─── Enter → pick supplier and move on to the product search ───
            supplierSearchBox.AddHandler(Avalonia.Input.InputElement.KeyDownEvent,
                ProductSearchBox_KeyDown,
                Avalonia.Interactivity.RoutingStrategies.Tunnel, handledEventsToo: true);

            // Item filtering also searches by Phone, NIF, NIS and RC
            // so the popup never hides valid suppliers when the user types one of them.
            supplierSearchBox.ItemFilter = (search, item) =>
            {
                // Entries that are not Supplier objects are never listed.
                if (item is not JalneVik.Core.Entities.Supplier supplier)
                {
                    return false;
                }

                // Empty or whitespace text keeps every supplier visible.
                if (string.IsNullOrWhiteSpace(search))
                {
                    return true;
                }

                // Name, Phone, NIF, NIS and RC are all lowercased and matched against
                // the trimmed, lowercased text.
                var typedText = search.Trim().ToLowerInvariant();
                return (supplier.Name != null && supplier.Name.ToLowerInvariant().Contains(typedText)) ||
                       (supplier.Phone != null && supplier.Phone.ToLowerInvariant().Contains(typedText)) ||
                       (supplier.Nif != null && supplier.Nif.ToLowerInvariant().Contains(typedText)) ||
                       (supplier.Nis != null && supplier.Nis.ToLowerInvariant().Contains(typedText)) ||
                       (supplier.Rc != null && supplier.Rc.ToLowerInvariant().Contains(typedText));
            };
        }


        // Auto-focus the supplier search box so the cashier can start typing right away
        this.AttachedToVisualTree += (s, _) =>
        {
            var supplierSearchBoxRef = this.FindControl<AutoCompleteBox>("SupplierSearchBox")!;
            // Focus is only taken while the box is visible.
            if (supplierSearchBoxRef != null && supplierSearchBoxRef.IsVisible)
            {
                supplierSearchBoxRef.Focus();
                // Re-apply focus once layout has settled
                Avalonia.Threading.Dispatcher.UIThread.Post(() =>
                {
                    // This Background post runs after pending layout, so it takes focus back if
                    // something else grabbed it while the view was being attached.
                    if (supplierSearchBoxRef.IsVisible)
                        supplierSearchBoxRef.Focus();
                }, Avalonia.Threading.DispatcherPriority.Background);
            }
        };
    }

    /// <summary>
    /// Clears the supplier search and puts the focus back on it.
    /// </summary>
    private void OnResetSupplierSearch(object? sender, RoutedEventArgs e)
    {
        var supplierBox = this.FindControl<AutoCompleteBox>("SupplierSearchBox");
        if (supplierBox != null)
        {
            // Text and SelectedItem are both cleared so neither the typed filter nor the previous
            // pick survives.
            supplierBox.Text = string.Empty;
            supplierBox.SelectedItem = null;
            supplierBox.Focus();
            Avalonia.Threading.Dispatcher.UIThread.Post(() => supplierBox.Focus(),
                Avalonia.Threading.DispatcherPriority.Background);
        }
    }

    /// <summary>
    /// Dynamically narrow the left column on very small windows to avoid horizontal overflow
    /// </summary>
    protected override void OnSizeChanged(Avalonia.Controls.SizeChangedEventArgs e)
    {
        base.OnSizeChanged(e);

        var grid = this.FindControl<Grid>("SplitViewGrid");
        if (grid == null || grid.ColumnDefinitions.Count == 0)
        {
            return; // Grid not yet initialized, skip sizing
        }

        var leftCol = grid.ColumnDefinitions[0];
        // For example, a width of 1100 gives a 320 px left column, and 1150 or more gives 400 px.
        if (e.NewSize.Width < 1150)
        {
            leftCol.Width = new GridLength(320);
        }
        else
        {
            leftCol.Width = new GridLength(400);
        }
    }

    protected override void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);

        // Unsubscribe from previous VM
        if (_viewModel != null)
        {
            // The old view model must be detached before replacing it; otherwise its events would
            // keep moving focus in this view and keep the view referenced.
            _viewModel.ItemAddedToOrder -= OnItemAddedToOrder;
            _viewModel.FocusProductSearchRequested -= OnFocusProductSearchRequested;
        }

        _viewModel = DataContext as CreatePurchaseOrderViewModel;

        // Subscribe to VM event to focus the new item's quantity field
        if (_viewModel != null)
        {
            _viewModel.ItemAddedToOrder += OnItemAddedToOrder;
            _viewModel.FocusProductSearchRequested += OnFocusProductSearchRequested;
        }

        // Attach the keyboard shortcuts at the ROOT (UserControl) level,
        // in the bubble phase and including already handled events.
        this.RemoveHandler(Avalonia.Input.InputElement.KeyDownEvent, OnQBasicKeyDown);
        // Paired with the RemoveHandler just before it, so repeated DataContext changes register
        // one handler. handledEventsToo lets the Enter branch see keys a child already handled;
        // the Ctrl+S branch still skips those.
        this.AddHandler(
            Avalonia.Input.InputElement.KeyDownEvent,
            OnQBasicKeyDown,
            Avalonia.Interactivity.RoutingStrategies.Bubble,
            handledEventsToo: true);
    }

    /// <summary>
    /// Focus the product search box after a product is added to the order.
    /// </summary>
    private void OnFocusProductSearchRequested()
    {
        // Posted so focus moves only after the UI has processed the change that raised the
        // request.
        Avalonia.Threading.Dispatcher.UIThread.Post(() =>
        {
            var searchBox = this.FindControl<TextBox>("ProductSearchInput");
            searchBox?.Focus();
        }, Avalonia.Threading.DispatcherPriority.Background);
    }

    /// <summary>
    /// Focus the last added item's quantity field so the user can type the quantity right away
    /// and press Enter to loop back to the product search.
    /// </summary>
    private void OnItemAddedToOrder(PurchaseOrderItemViewModel item)
    {
        Avalonia.Threading.Dispatcher.UIThread.Post(() =>
        {
            // The row container exists only once layout has realized the new item, which is why
            // this runs posted at Background. If there is no container or no tagged box, nothing
            // happens.
            var itemsControl = this.FindControl<ItemsControl>("OrderItemsDataGrid");
            var container = itemsControl?.ContainerFromItem(item);
            var qtyBox = container?.GetVisualDescendants()
                .OfType<TextBox>()
                .FirstOrDefault(t => t.Tag is string s && s == "ProductQuantityInput");
            if (qtyBox != null)
            {
                qtyBox.Focus();
                // Selecting the text lets the first keystroke replace the existing quantity.
                qtyBox.SelectAll();
            }
        }, DispatcherPriority.Background);
    }



    /// <summary>
    /// Handles product search result selection (double-tap)
    /// </summary>
    private void OnSearchResultTapped(object? sender, TappedEventArgs e)
    {
        if (sender is Control control && control.DataContext is JalneVik.Desktop.ViewModels.Products.ProductListItemViewModel item)
        {
            if (DataContext is Desktop.ViewModels.PurchaseOrders.CreatePurchaseOrderViewModel viewModel)
            {
                viewModel.PickSearchResultCommand.Execute(item);
                e.Handled = true;
            }
        }
    }

    /// <summary>
    /// Implements QBasic keyboard shortcuts
    /// </summary>
    private void OnQBasicKeyDown(object? sender, Avalonia.Input.KeyEventArgs e)
    {
        // Ctrl+S — saves the order when the product form is not open
        if (e.Key == Avalonia.Input.Key.S && e.KeyModifiers == Avalonia.Input.KeyModifiers.Control && !e.Handled)
        {
            if (DataContext is Desktop.ViewModels.PurchaseOrders.CreatePurchaseOrderViewModel vm)
            {
                // While the product form is open, Ctrl+S is left unhandled here and falls through
                // to the Enter check, which returns.
                if (!vm.IsProductFormOpen)
                {
                    if (vm.SaveOrderCommand.CanExecute(null))
                    {
                        vm.SaveOrderCommand.Execute(null);
                    }
                    // The key is marked handled even when saving cannot run, so Ctrl+S goes no
                    // further.
                    e.Handled = true;
                    return;
                }
            }
        }

        // Only handle Enter key
        if (e.Key != Avalonia.Input.Key.Enter) return;

        // Enter on an item's quantity field → loop back to the product search
        var source = e.Source as TextBox;
        // Quantity boxes are recognised by Tag, the same value OnItemAddedToOrder looks for.
        if (source != null && source.Tag as string == "ProductQuantityInput")
        {
            this.FindControl<TextBox>("ProductSearchInput")?.Focus();
            e.Handled = true;
        }
    }

    private void SupplierCell_Tapped(object? sender, Avalonia.Input.PointerPressedEventArgs e)
    {
        if (sender is Grid grid && grid.DataContext is JalneVik.Core.Entities.Supplier supplier)
        {
            if (this.DataContext is JalneVik.Desktop.ViewModels.PurchaseOrders.CreatePurchaseOrderViewModel _vm)
            {
                _vm.SelectedSupplier = supplier;
            }

            // Close the suppliers dropdown then focus the product search field
            var supplierBoxSel = this.FindControl<AutoCompleteBox>("SupplierSearchBox");
            // The dropdown is closed explicitly because the supplier is picked through the view
            // model, not the box.
            if (supplierBoxSel != null) supplierBoxSel.IsDropDownOpen = false;

            var productBox = this.FindControl<TextBox>("ProductSearchInput");
            productBox?.Focus();
            e.Handled = true;
        }
    }

    private void ProductSearchBox_KeyDown(object? sender, Avalonia.Input.KeyEventArgs e)
    {
        if (e.Key == Avalonia.Input.Key.Enter)
        {
            // The sender is always the supplier box, since this handler is only attached there.
            var combo = (AutoCompleteBox)sender!;
            if (this.DataContext is JalneVik.Desktop.ViewModels.PurchaseOrders.CreatePurchaseOrderViewModel vm)
            {
                // The highlighted item wins. Otherwise the first item matching the filter rule is
                // used, and with empty text that is the first supplier in the list.
                if (combo.SelectedItem is JalneVik.Core.Entities.Supplier selected)
                {
                    vm.SelectedSupplier = selected;
                }
                else if (combo.ItemsSource is IEnumerable<JalneVik.Core.Entities.Supplier> items)
                {
                    // Fall back to the first supplier matching the typed text
                    var typedText = (combo.Text ?? "").Trim().ToLowerInvariant();
                    var match = items.FirstOrDefault(s =>
                        string.IsNullOrWhiteSpace(typedText) ||
                        (s.Name != null && s.Name.ToLowerInvariant().Contains(typedText)) ||
                        (s.Phone != null && s.Phone.ToLowerInvariant().Contains(typedText)) ||
                        (s.Nif != null && s.Nif.ToLowerInvariant().Contains(typedText)) ||
                        (s.Nis != null && s.Nis.ToLowerInvariant().Contains(typedText)) ||
                        (s.Rc != null && s.Rc.ToLowerInvariant().Contains(typedText)));
                    // With no match the current supplier stays as it is, but the dropdown still
                    // closes and focus still moves.
                    if (match != null)
                    {
                        vm.SelectedSupplier = match;
                    }
                }
            }

            combo.IsDropDownOpen = false;
            // Move focus to the product search after selection
            this.FindControl<TextBox>("ProductSearchInput")?.Focus();
            // Marking Enter handled in the tunnel phase keeps it from reaching the box's own text
            // field.
            e.Handled = true;
        }
    }

    private void QuantityNud_ValueChanged(object? sender, Avalonia.Controls.NumericUpDownValueChangedEventArgs e)
    {
        // Trigger recalculation after the quantity changes
        if (this.DataContext is JalneVik.Desktop.ViewModels.PurchaseOrders.CreatePurchaseOrderViewModel _vm)
        {
            // Every quantity change triggers a full recalculation.
            _vm.RecalculateCommand.Execute(null);
        }
    }
}
