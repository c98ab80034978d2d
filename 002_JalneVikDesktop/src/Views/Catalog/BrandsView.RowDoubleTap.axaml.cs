/*
 * Opens brand editing when a brand grid row is double-tapped, by running the selected row's own
 * edit command.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.VisualTree;
using JalneVik.Desktop.ViewModels.Catalog;

namespace JalneVik.Desktop.Views.Catalog;

public partial class BrandsView : UserControl
{
    public BrandsView()
    {
        InitializeComponent();
    }

    private void OnRowDoubleTapped(object? sender, Avalonia.Input.TappedEventArgs e)
    {
        // Skips taps outside any row, such as on column headers.
        if (e.Source is global::Avalonia.Visual v && v.FindAncestorOfType<DataGridRow>() == null)
            return;

        // Edit runs only if its CanExecute with a null parameter returns true.
        if (DataContext is BrandsViewModel vm && sender is DataGrid dg &&
            dg.SelectedItem is BrandRowViewModel row && row.EditCommand.CanExecute(null))
            row.EditCommand.Execute(null);
    }
}
