/*
 * Gives the window its own title bar: pressing the drag bar moves the window, and the buttons
 * minimize it, toggle maximize and close only this window.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using JalneVik.Desktop.ViewModels.Shared;

namespace JalneVik.Desktop.Views.Shared;

public partial class ConnectionLostWindow : Window
{
    public ConnectionLostWindow()
    {
        InitializeComponent();
    }

    private void DragBar_PointerPressed(object? sender, PointerPressedEventArgs e)
    {
        BeginMoveDrag(e);
    }

    private void MinimizeButton_Click(object? sender, RoutedEventArgs e)
    {
        WindowState = WindowState.Minimized;
    }

    private void MaximizeButton_Click(object? sender, RoutedEventArgs e)
    {
        // A maximized window goes back to Normal, and a Normal or Minimized one goes to Maximized.
        WindowState = WindowState == WindowState.Maximized
            ? WindowState.Normal
            : WindowState.Maximized;
    }

    private void CloseButton_Click(object? sender, RoutedEventArgs e)
    {
        Close();
    }
}
