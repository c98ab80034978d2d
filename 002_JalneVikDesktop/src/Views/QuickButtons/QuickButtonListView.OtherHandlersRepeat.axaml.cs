/*
 * Code-behind for the quick-button list view. It subscribes to the current view model's property
 * changes so that turning bulk mode on moves focus to the bulk amount input. Its scroll handlers
 * load further pages once the scroll position comes within 40 units of the bottom. In bulk mode,
 * pressing Enter in the search box selects the first search result and puts focus back in the box.
 */
using Avalonia.Controls;

namespace JalneVik.Desktop.Views.QuickButtons
{
    using System;
    using System.ComponentModel;
    using Avalonia.Input;
    using Avalonia.Interactivity;
    using JalneVik.Desktop.ViewModels.QuickButtons;

    public partial class QuickButtonListView : UserControl
    {
        /// <summary>
        /// Keeps the view model that is currently subscribed to, so its handler can be detached
        /// when the DataContext is replaced.
        /// </summary>
        private QuickButtonListViewModel? _viewModel;

        public QuickButtonListView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object? sender, EventArgs e)
        {
            // Detaching from the old view model before attaching to the new one keeps a single
            // subscription.
            if (_viewModel is not null)
                _viewModel.PropertyChanged -= OnViewModelPropertyChanged;

            // This is null when the new DataContext is not a QuickButtonListViewModel, and then no
            // handler is attached.
            _viewModel = DataContext as QuickButtonListViewModel;

            if (_viewModel is not null)
                _viewModel.PropertyChanged += OnViewModelPropertyChanged;
        }

        private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            // Reacts only when IsBulkMode becomes true; turning it off or changes to other
            // properties are ignored.
            if (e.PropertyName != nameof(QuickButtonListViewModel.IsBulkMode)
                || _viewModel?.IsBulkMode != true)
                return;

            JalneVik.Desktop.Behaviors.AutoFocus.Request(BulkAmountInput, delayMs: 0);
        }

        private void OnScrollChanged(object? sender, Avalonia.Controls.ScrollChangedEventArgs e)
        {
            if (sender is not ScrollViewer scroll
                || DataContext is not QuickButtonListViewModel vm)
                return;

            var total = scroll.Extent.Height - scroll.Viewport.Height;
            if (scroll.Viewport.Height <= 0)
                return;

            // Example: Extent 1000, Viewport 600 and Offset 370 give total 400, which leaves 30
            // (below 40), so the next list page loads if HasMoreListRows is set.
            if (total - scroll.Offset.Y < 40 && vm.HasMoreListRows)
                vm.LoadNextListPageCommand.Execute(null);
        }


        private void OnScrollChangedPos(object? sender, ScrollChangedEventArgs e)
        {
            if (sender is ScrollViewer scrollViewer)
            {
                double totalScrollableHeight = scrollViewer.Extent.Height - scrollViewer.Viewport.Height;

                // A total of zero or less means the content fits in the viewport, so nothing
                // loads.
                if (totalScrollableHeight > 0)
                {
                    if (totalScrollableHeight - scrollViewer.Offset.Y < 40)
                    {
                        if (DataContext is QuickButtonListViewModel viewModel)
                        {
                            if (viewModel.LoadNextPageCommand.CanExecute(null))
                            {
                                viewModel.LoadNextPageCommand.Execute(null);
                            }
                        }
                    }
                }
            }
        }

        private async void OnSearchBoxKeyDown(object? sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter || sender is not TextBox searchBox)
                return;

            if (DataContext is not QuickButtonListViewModel vm)
                return;

            if (!vm.IsBulkMode)
                return;

            // Enter is marked handled only in bulk mode; in other modes it passes through.
            e.Handled = true;

            await vm.SelectFirstSearchResultAsync();

            // After the awaited selection, focus returns to the search box with the caret at the
            // end of its text, or at 0 when Text is null.
            searchBox.Focus();
            searchBox.CaretIndex = searchBox.Text?.Length ?? 0;
        }
    }
}
