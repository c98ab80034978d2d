/*
 * Avalonia user control whose content comes from its XAML, loaded in the constructor.
 */
using Avalonia.Controls;

namespace JalneVik.Desktop.Views.ItemNotes;

public partial class ItemNotesView : UserControl
{
    public ItemNotesView()
    {
        InitializeComponent();
    }
}
