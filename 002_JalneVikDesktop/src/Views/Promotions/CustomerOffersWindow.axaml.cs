using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using JalneVik.Desktop.ViewModels.Promotions;
using System;

namespace JalneVik.Desktop.Views.Promotions;

/// <summary>
/// Ventana de ofertas para el cliente, pensada para un monitor secundario
/// en pantalla completa.
/// </summary>
public partial class CustomerOffersWindow : Window
{
    public CustomerOffersWindow()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object? sender, EventArgs e)
    {
        if (DataContext is CustomerOffersViewModel vm)
        {
            // Lets the view model close this window. OnClosed removes this handler after running
            // Cleanup.
            vm.RequestClose += Close;
        }
    }

    // Pantalla destino
    public Avalonia.Platform.Screen? TargetScreen { get; set; }

    protected override void OnOpened(EventArgs e)
    {
        base.OnOpened(e);
        
        // CRÍTICO: Primero movemos la ventana a la pantalla objetivo
        // PERO con un desplazamiento para que quede dentro de los bounds del monitor
        if (TargetScreen != null)
        {
            // Offset 60 pixels from the monitor origin, so the window at (X+60, Y+60) lands inside
            // that screen. With no target screen, the window keeps the position the platform gave
            // it.
            Position = new PixelPoint(TargetScreen.Bounds.X + 60, TargetScreen.Bounds.Y + 60);
        }
        
        // RETRASAR explícitamente cambios de estado para darle tiempo a X11/Wayland
        // a procesar el movimiento de coordenadas.
        Avalonia.Threading.Dispatcher.UIThread.Post(() =>
        {
            SystemDecorations = WindowDecorations.None;
            WindowState = WindowState.FullScreen;
        }, Avalonia.Threading.DispatcherPriority.Background);
    }

    // F11 toggles full-screen
    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);
        if (e.Key == Key.F11)
        {
            if (WindowState == WindowState.FullScreen)
            {
                WindowState = WindowState.Normal;
                SystemDecorations = WindowDecorations.Full;
                // Leaving full screen brings the borders back and sets a fixed 1100 by 700 window;
                // the earlier size is not kept.
                Width = 1100; Height = 700;
            }
            else
            {
                SystemDecorations = WindowDecorations.None;
                WindowState = WindowState.FullScreen;
            }
            // Mark as handled so the key does not reach other handlers
            e.Handled = true;
        }
    }

    protected override void OnClosed(EventArgs e)
    {
        base.OnClosed(e);
        if (DataContext is CustomerOffersViewModel vm)
        {
            // Only the view model that is the DataContext at close time is cleaned up and
            // detached.
            vm.Cleanup();
            vm.RequestClose -= Close;
        }
    }
}
