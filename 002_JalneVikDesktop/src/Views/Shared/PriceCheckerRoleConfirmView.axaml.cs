/*
 * Code-behind for the price-checker role confirmation content, which only loads its markup.
 */
using Avalonia.Controls;
using JalneVik.Desktop.ViewModels.Shared;

namespace JalneVik.Desktop.Views.Shared;

public partial class PriceCheckerRoleConfirmView : UserControl
{
    public PriceCheckerRoleConfirmView()
    {
        InitializeComponent();
    }
}
