/*
 * Code-behind for the input dialog view, which only loads its markup.
 */
using Avalonia.Controls;

namespace JalneVik.Desktop.Views.Shared;

public partial class InputDialogView : UserControl
{
    public InputDialogView()
    {
        InitializeComponent();
    }
}
