/*
 * Code-behind for a purchase order details panel. It declares styled properties for the order, its
 * line items and a close command, and loads the markup in its constructor. It holds the values for
 * binding and acts on none of them in this class.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using JalneVik.Desktop.Converters;

namespace JalneVik.Desktop.Controls
{
    public partial class PurchaseOrderDetailsControl : UserControl
    {
        public static readonly StyledProperty<Core.Entities.PurchaseOrder?> OrderProperty =
            AvaloniaProperty.Register<PurchaseOrderDetailsControl, Core.Entities.PurchaseOrder?>(nameof(Order));

        /// <summary>
        /// A non-generic IEnumerable, so any list or collection of items can be bound here.
        /// </summary>
        public static readonly StyledProperty<IEnumerable?> OrderItemsProperty =
            AvaloniaProperty.Register<PurchaseOrderDetailsControl, IEnumerable?>(nameof(OrderItems));

        /// <summary>
        /// Only stored here, so whatever the host binds decides what closing does.
        /// </summary>
        public static readonly StyledProperty<ICommand?> CloseCommandProperty =
            AvaloniaProperty.Register<PurchaseOrderDetailsControl, ICommand?>(nameof(CloseCommand));

        public Core.Entities.PurchaseOrder? Order
        {
            get => GetValue(OrderProperty);
            set => SetValue(OrderProperty, value);
        }

        public IEnumerable? OrderItems
        {
            get => GetValue(OrderItemsProperty);
            set => SetValue(OrderItemsProperty, value);
        }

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
}
