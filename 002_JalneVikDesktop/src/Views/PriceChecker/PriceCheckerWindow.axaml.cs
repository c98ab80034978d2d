/*
 * Runs a borderless price-checker window with its own title-bar actions and keeps the barcode box
 * focused. Opening and every later activation queue the same focus request, so the box is focused
 * again when the user comes back to the window.
 */
using System;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.Views.PriceChecker;

public partial class PriceCheckerWindow : Window
{
    public PriceCheckerWindow()
    {
        InitializeComponent();

        // The window is registered with ResponsiveLayoutManager before the open and activate
        // handlers are attached.
        ResponsiveLayoutManager.RegisterWindow(this);

        Opened += OnWindowOpened;
        Activated += OnWindowActivated;
    }

    private void OnWindowReady()
    {
        // Background priority runs the focus call after pending work of higher priority, so it
        // does not run ahead of the window's own work.
        Dispatcher.UIThread.Post(
            FocusScannerInput,
            DispatcherPriority.Background);
    }

    private void OnTitleBarPointerPressed(
        object? sender,
        PointerPressedEventArgs e)
    {
        // Without system decorations this press is the only way to drag the window.
        BeginMoveDrag(e);
    }

    private void OnMinimizeClick(object? sender, RoutedEventArgs e)
    {
        WindowState = WindowState.Minimized;
    }

    private void OnMaximizeRestoreClick(
        object? sender,
        RoutedEventArgs e)
    {
        WindowState = WindowState == WindowState.Maximized
            ? WindowState.Normal
            : WindowState.Maximized;
    }

    private void OnCloseClick(object? sender, RoutedEventArgs e)
    {
        Close();
    }

    private void OnWindowOpened(object? sender, EventArgs e)
    {
        OnWindowReady();
    }

    private void OnWindowActivated(object? sender, EventArgs e)
    {
        OnWindowReady();
    }

    private void FocusScannerInput()
    {
        // If the box is not found, nothing gets focus.
        this.FindControl<TextBox>("ScannerInput")
            ?.Focus();
    }
}
