/*
 * Loads the report layout and asks the report view model for its next page when the user scrolls
 * within 40 units of the bottom and the command allows it.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using JalneVik.Desktop.ViewModels.Reports;

namespace JalneVik.Desktop.Views.Reports;

using Avalonia.Styling;
using JalneVik.Desktop.Controls;
using Converters = JalneVik.Desktop.Converters;

public partial class ReportsView : UserControl
{
    public ReportsView()
    {
        InitializeComponent();
    }

    private void ContentScroll_ScrollChanged(object? sender, ScrollChangedEventArgs e)
    {
        if (sender is ScrollViewer scroll)
        {
            var distance = scroll.Extent.Height - scroll.Viewport.Height;
            // Example: an extent of 1000 and a viewport of 400 give a distance of 600, so an
            // offset of 570 leaves 30 and a page loads. A distance of 0 means nothing scrolls, so
            // no page loads.
            if (distance > 0 && distance - scroll.Offset.Y < 40
                && DataContext is ReportsViewModel vm
                && vm.LoadNextPageCommand.CanExecute(null))
            {
                vm.LoadNextPageCommand.Execute(null);
            }
        }
    }
}
