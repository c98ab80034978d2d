/*
 * Handles window interactions for the price checker: dragging by pointer press, toggling maximized
 * state, and deferred focus on the barcode box.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.Views.PriceChecker
{
    public partial class PriceCheckerWindow : Window
    {
        private void Window_PointerPressed(object? sender, PointerPressedEventArgs e)
        {
            // Each press reaching this handler starts a platform window move.
            BeginMoveDrag(e);
        }

        private void OnMaximizeClick(object? sender, RoutedEventArgs e)
        {
            // Only Maximized returns to Normal; any other state becomes Maximized.
            this.WindowState = this.WindowState == Avalonia.Controls.WindowState.Maximized
                ? Avalonia.Controls.WindowState.Normal
                : Avalonia.Controls.WindowState.Maximized;
        }

        private void FocusBarcodeInput()
        {
            // Background priority runs the focus after queued higher-priority work such as layout.
            Dispatcher.UIThread.Post(() =>
            {
                var barcodeTextBox = this.FindControl<TextBox>("BarcodeInput");
                // Focus is skipped when no control named BarcodeInput is found.
                barcodeTextBox?.Focus();
            }, DispatcherPriority.Background);
        }
    }
}
