/*
 * Shows the item notes screen; the constructor only loads its markup and adds no behavior of its
 * own.
 */
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Threading;
using JalneVik.Desktop.Models;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.ItemNotes;

namespace JalneVik.Desktop.Views.ItemNotes;

public partial class ItemNotesView : UserControl
{
    public ItemNotesView()
    {
        InitializeComponent();
    }
}
