/*
 * Code-behind for the quick-button list. It follows the current view model so that it can focus
 * the bulk search box when bulk mode turns on. It asks for more rows as either scroll area nears
 * its end. Enter in the bulk search box picks the first match and leaves the box focused.
 */
using Avalonia.Controls;
using Avalonia.Input;
using JalneVik.Desktop.Behaviors;
using JalneVik.Desktop.ViewModels.QuickButtons;

namespace JalneVik.Desktop.Views.QuickButtons;

using Avalonia.Styling;
using Converters = JalneVik.Desktop.Converters;
using Inventory = JalneVik.Desktop.ViewModels.Inventory;

public partial class QuickButtonListView : UserControl
{
    /// <summary>
    /// Kept so that the PropertyChanged handler can be removed from the previous view model when
    /// DataContext changes.
    /// </summary>
    private QuickButtonListViewModel? _vm;

    public QuickButtonListView()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object? sender, System.EventArgs e)
    {
        if (_vm != null)
        {
            _vm.PropertyChanged -= OnVmPropertyChanged;
        }

        _vm = DataContext as QuickButtonListViewModel;
        if (_vm != null)
        {
            _vm.PropertyChanged += OnVmPropertyChanged;
        }
    }

    private void OnVmPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Only a change of IsBulkMode to true moves focus; turning bulk mode off does nothing.
        if (e.PropertyName != nameof(QuickButtonListViewModel.IsBulkMode) || _vm?.IsBulkMode != true)
        {
            return;
        }

        AutoFocus.Request(BulkSearchBox);
    }

    private void ContentScroll_ScrollChanged(object? sender, ScrollChangedEventArgs e)
    {
        if (sender is not ScrollViewer scroll || DataContext is not QuickButtonListViewModel vm)
        {
            return;
        }

        var distance = scroll.Extent.Height - scroll.Viewport.Height;
        // Skipped until layout has given the viewport a height.
        if (scroll.Viewport.Height <= 0)
        {
            return;
        }

        // If the content is shorter than the viewport, distance is negative, so this check passes
        // and pages keep loading while more rows exist.
        if (distance - scroll.Offset.Y < 40 && vm.HasMoreListRows)
        {
            vm.LoadNextListPageCommand.Execute(null);
        }
    }

    private void OnScrollChanged(object? sender, ScrollChangedEventArgs e)
    {
        if (sender is ScrollViewer scroll)
        {
            var distance = scroll.Extent.Height - scroll.Viewport.Height;
            // This uses the same 40-unit rule, but for LoadNextPageCommand, and only when the
            // content actually scrolls.
            if (distance > 0
                && distance - scroll.Offset.Y < 40
                && DataContext is QuickButtonListViewModel vm
                && vm.LoadNextPageCommand.CanExecute(null))
            {
                vm.LoadNextPageCommand.Execute(null);
            }
        }
    }

    private async void OnBulkSearchKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter && sender is TextBox box
            && DataContext is QuickButtonListViewModel { IsBulkMode: true } vm)
        {
            // Marked handled before the await, because after the await the key event has already
            // finished routing.
            e.Handled = true;
            await vm.SelectFirstSearchResultAsync();
            // Focus returns to the box and the caret moves past the text, so the user can keep
            // typing.
            box.Focus();
            box.CaretIndex = box.Text?.Length ?? 0;
        }
    }
}
