/*
 * Shows a StockAdjustmentDto and offers a close command, both as bindable styled properties. The
 * constructor only loads the layout.
 */
using Avalonia;
using Avalonia.Controls;
using JalneVik.Application.DTOs;
using System.Windows.Input;

namespace JalneVik.Desktop.Controls;

public partial class StockAdjustmentDetailsControl : UserControl
{
    public static readonly StyledProperty<StockAdjustmentDto?> AdjustmentProperty =
        AvaloniaProperty.Register<StockAdjustmentDetailsControl, StockAdjustmentDto?>(nameof(Adjustment));

    public StockAdjustmentDto? Adjustment
    {
        get => GetValue(AdjustmentProperty);
        set => SetValue(AdjustmentProperty, value);
    }

    /// <summary>
    /// Null is allowed, so the panel can be shown without a close action bound.
    /// </summary>
    public static readonly StyledProperty<ICommand?> CloseCommandProperty =
        AvaloniaProperty.Register<StockAdjustmentDetailsControl, ICommand?>(nameof(CloseCommand));

    public ICommand? CloseCommand
    {
        get => GetValue(CloseCommandProperty);
        set => SetValue(CloseCommandProperty, value);
    }

    public StockAdjustmentDetailsControl()
    {
        InitializeComponent();
    }
}
