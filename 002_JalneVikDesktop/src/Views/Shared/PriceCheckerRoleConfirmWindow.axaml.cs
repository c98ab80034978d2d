/*
 * Title bar handlers for the price-checker role confirmation window: the drag bar moves it and the
 * buttons minimize it or toggle maximize, while closing ends the whole process.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using JalneVik.Desktop.ViewModels.Shared;

namespace JalneVik.Desktop.Views.Shared;

public partial class PriceCheckerRoleConfirmWindow : Window
{
    public PriceCheckerRoleConfirmWindow()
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
        WindowState = WindowState == WindowState.Maximized
            ? WindowState.Normal
            : WindowState.Maximized;
    }

    /// <summary>
    /// Environment.Exit(0) ends the process with exit code 0 directly, without going through this
    /// window's Close().
    /// </summary>
    private void CloseButton_Click(object? sender, RoutedEventArgs e)
    {
        // Fully exit the app
        System.Environment.Exit(0);
    }
}
