/*
 * Runs an expenses view model's initialization whenever that model becomes the data context, and
 * asks it for the next page when the user scrolls near the bottom.
 */
using Avalonia.Controls;
namespace JalneVik.Desktop.Views.Expenses;

public partial class AdditionalExpensesView : UserControl
{
    public AdditionalExpensesView()
    {
        InitializeComponent();
    }

    private void OnScrollChanged(object? sender, ScrollChangedEventArgs e)
    {
        if (sender is not ScrollViewer scrollViewer) return;
        if (this.DataContext is not JalneVik.Desktop.ViewModels.Expenses.AdditionalExpensesViewModel vm) return;
        var max = scrollViewer.Extent.Height - scrollViewer.Viewport.Height;
        if (max <= 0) return;
        const double threshold = 40;
        // Requests more once within 40 units of the end: for example, max 1000 and offset 965
        // leave 35, so the next page loads.
        if (max - scrollViewer.Offset.Y < threshold && vm.LoadNextPageCommand.CanExecute(null))
        {
            vm.LoadNextPageCommand.Execute(null);
        }
    }

    protected override async void OnDataContextChanged(System.EventArgs e)
    {
        base.OnDataContextChanged(e);
        if (this.DataContext is JalneVik.Desktop.ViewModels.Expenses.AdditionalExpensesViewModel avm)
        {
            await avm.InitializeAsync();
        }
    }
}
