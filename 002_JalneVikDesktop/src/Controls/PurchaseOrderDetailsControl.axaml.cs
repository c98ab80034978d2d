/*
 * Shows a PurchaseOrder together with a separate list of its items and offers a close command, all
 * as styled properties that a parent view binds. Beyond these properties the class only loads its
 * layout in the constructor.
 */
using Avalonia;
using Avalonia.Controls;
using JalneVik.Core.Entities;
using System.Windows.Input;

namespace JalneVik.Desktop.Controls;

public partial class PurchaseOrderDetailsControl : UserControl
{
    public static readonly StyledProperty<PurchaseOrder?> OrderProperty =
        AvaloniaProperty.Register<PurchaseOrderDetailsControl, PurchaseOrder?>(nameof(Order));

    public PurchaseOrder? Order
    {
        get => GetValue(OrderProperty);
        set => SetValue(OrderProperty, value);
    }

    /// <summary>
    /// Items come through their own property rather than from Order; any non-generic sequence is
    /// accepted, and null is allowed.
    /// </summary>
    public static readonly StyledProperty<System.Collections.IEnumerable?> OrderItemsProperty =
        AvaloniaProperty.Register<PurchaseOrderDetailsControl, System.Collections.IEnumerable?>(nameof(OrderItems));

    public System.Collections.IEnumerable? OrderItems
    {
        get => GetValue(OrderItemsProperty);
        set => SetValue(OrderItemsProperty, value);
    }

    public static readonly StyledProperty<ICommand?> CloseCommandProperty =
        AvaloniaProperty.Register<PurchaseOrderDetailsControl, ICommand?>(nameof(CloseCommand));

    public ICommand? CloseCommand
    {
        get => GetValue(CloseCommandProperty);
        set => SetValue(CloseCommandProperty, value);
    }

    public PurchaseOrderDetailsControl()
    {
        InitializeComponent();
    }
}
