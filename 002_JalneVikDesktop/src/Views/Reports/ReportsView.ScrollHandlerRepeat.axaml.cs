/*
 * Code-behind for the reports view that asks ReportsViewModel for its next page when scrolling
 * comes within 40 units of the bottom.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using JalneVik.Desktop.Behaviors;
using JalneVik.Desktop.ViewModels.QuickButtons;

namespace JalneVik.Desktop.Views.Reports
{
    public partial class ReportsView : UserControl
    {
        public ReportsView()
        {
            InitializeComponent();
        }

        private void OnScrollChanged(object? sender, Avalonia.Controls.ScrollChangedEventArgs e)
        {
            if (sender is ScrollViewer scrollViewer)
            {
                double totalScrollableHeight = scrollViewer.Extent.Height - scrollViewer.Viewport.Height;

                // Skips the check when the content fits in the viewport, because then there is
                // nothing to scroll.
                if (totalScrollableHeight > 0)
                {
                    if (totalScrollableHeight - scrollViewer.Offset.Y < 40)
                    {
                        if (DataContext is JalneVik.Desktop.ViewModels.Reports.ReportsViewModel viewModel)
                        {
                            // CanExecute guards against running the load when the command is
                            // unavailable.
                            if (viewModel.LoadNextPageCommand.CanExecute(null))
                            {
                                viewModel.LoadNextPageCommand.Execute(null);
                            }
                        }
                    }
                }
            }
        }
    }
}
