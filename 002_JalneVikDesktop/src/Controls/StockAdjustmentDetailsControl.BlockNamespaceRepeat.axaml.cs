/*
 * Code-behind for a stock adjustment details panel. It exposes the adjustment DTO and a close
 * command as styled properties for its markup and only loads that markup when constructed.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using JalneVik.Application.DTOs;

namespace JalneVik.Desktop.Controls
{
    public partial class StockAdjustmentDetailsControl : UserControl
    {
        /// <summary>
        /// Null until set, so the markup has to handle a missing adjustment.
        /// </summary>
        public static readonly StyledProperty<StockAdjustmentDto?> AdjustmentProperty =
            AvaloniaProperty.Register<StockAdjustmentDetailsControl, StockAdjustmentDto?>(nameof(Adjustment));

        public static readonly StyledProperty<ICommand?> CloseCommandProperty =
            AvaloniaProperty.Register<StockAdjustmentDetailsControl, ICommand?>(nameof(CloseCommand));

        public StockAdjustmentDto? Adjustment
        {
            get => GetValue(AdjustmentProperty);
            set => SetValue(AdjustmentProperty, value);
        }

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
}
