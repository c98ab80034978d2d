/*
 * Shows a PaymentReceiptDto in a panel and offers a close command, both as styled properties so a
 * parent view can bind them. The class adds no logic of its own; its layout comes from
 * InitializeComponent.
 */
using Avalonia;
using Avalonia.Controls;
using JalneVik.Application.DTOs;
using System.Windows.Input;

namespace JalneVik.Desktop.Controls;

public partial class PaymentReceiptControl : UserControl
{
    public static readonly StyledProperty<PaymentReceiptDto?> ReceiptProperty =
        AvaloniaProperty.Register<PaymentReceiptControl, PaymentReceiptDto?>(nameof(Receipt));

    public PaymentReceiptDto? Receipt
    {
        get => GetValue(ReceiptProperty);
        set => SetValue(ReceiptProperty, value);
    }

    public static readonly StyledProperty<ICommand?> CloseCommandProperty =
        AvaloniaProperty.Register<PaymentReceiptControl, ICommand?>(nameof(CloseCommand));

    public ICommand? CloseCommand
    {
        get => GetValue(CloseCommandProperty);
        set => SetValue(CloseCommandProperty, value);
    }

    public PaymentReceiptControl()
    {
        InitializeComponent();
    }
}
