/*
 * Runs the view model's LoadNextPageCommand when the user scrolls close to the bottom of the view,
 * so more items load as the user scrolls.
 */
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using JalneVik.Desktop.ViewModels.Products;

namespace JalneVik.Desktop.Views.Products;

public partial class LabelPrintingView : UserControl
{
    public LabelPrintingView()
    {
        InitializeComponent();
    }
    
    private void InitializeComponent()
    {
        AvaloniaXamlLoader.Load(this);
    }

    private void OnScrollChanged(object? sender, ScrollChangedEventArgs e)
    {
        if (sender is ScrollViewer scroll)
        {
            // This is the scrollable range. For example, an extent of 1000 with a viewport of 400
            // allows offsets from 0 to 600.
            var disatnceToBottom = scroll.Extent.Height - scroll.Viewport.Height;
            if (disatnceToBottom <= 0)
                return; // no scrolling needed
            // This is how far is left to scroll. With the range above and an offset of 570, 30
            // remains, which is under 40, so a load is triggered.
            var distance = disatnceToBottom - scroll.Offset.Y;
            if (distance < 40)
            {
                // The handler can fire many times while the user is near the bottom, so the
                // command runs only when CanExecute allows it.
                if (DataContext is LabelPrintingViewModel vm &&
                    vm.LoadNextPageCommand.CanExecute(null))
                {
                    vm.LoadNextPageCommand.Execute(null);
                }
            }   
        }
    }
}
