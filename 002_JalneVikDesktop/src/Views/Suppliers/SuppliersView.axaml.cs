using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Media;
using JalneVik.Desktop.ViewModels.Suppliers;

namespace JalneVik.Desktop.Views.Suppliers;

/// <summary>
/// Suppliers screen; initializes its view model whenever one becomes the data context.
/// </summary>
public partial class SuppliersView : UserControl
{
    /// <summary>Voided ledger lines are struck through.</summary>
    public static readonly IValueConverter StrikeWhenTrue =
        new FuncValueConverter<bool, TextDecorationCollection?>(v => v ? TextDecorations.Strikethrough : null);

    public SuppliersView()
    {
        InitializeComponent();
    }

    protected override async void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);

        if (DataContext is SuppliersViewModel vm)
        {
            await vm.InitializeAsync();
        }
    }
}
