/*
 * Code-behind for a choice dialog control; it only loads its markup.
 */
using Avalonia.Controls;

namespace JalneVik.Desktop.Views.Shared;

public partial class ChoiceDialogView : UserControl
{
    public ChoiceDialogView()
    {
        InitializeComponent();
    }
}
