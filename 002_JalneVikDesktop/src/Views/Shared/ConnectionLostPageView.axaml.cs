/*
 * Code-behind for a connection-lost page that draws its own window chrome: its handlers drag,
 * minimize, toggle maximize and close whichever Window hosts this control.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace JalneVik.Desktop.Views.Shared;

public partial class ConnectionLostPageView : UserControl
{
    public ConnectionLostPageView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Null when the top level is not a Window, which makes every handler below do nothing.
    /// </summary>
    private Window? HostWindow => TopLevel.GetTopLevel(this) as Window;

    private void OnDragChromePressed(object? sender, PointerPressedEventArgs e)
    {
        HostWindow?.BeginMoveDrag(e);
    }

    private void OnMinimizeClick(object? sender, RoutedEventArgs e)
    {
        if (HostWindow is { } window)
        {
            window.WindowState = WindowState.Minimized;
        }
    }

    private void OnMaximizeClick(object? sender, RoutedEventArgs e)
    {
        if (HostWindow is { } window)
        {
            window.WindowState = window.WindowState == WindowState.Maximized
                ? WindowState.Normal
                : WindowState.Maximized;
        }
    }

    private void OnCloseClick(object? sender, RoutedEventArgs e)
    {
        HostWindow?.Close();
    }
}
