/*
 * Code-behind for the showcase screen; its visuals come from the paired markup.
 */
using Avalonia.Controls;

namespace JalneVik.Desktop.Views;

public partial class ShowcaseView : UserControl
{
    public ShowcaseView()
    {
        InitializeComponent();
    }
}
