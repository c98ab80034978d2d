/*
 * Code-behind for the spreadsheet import view, which only loads its markup.
 */
using Avalonia.Controls;

namespace JalneVik.Desktop.Views.Settings;

public partial class ExcelImportView : UserControl
{
    public ExcelImportView()
    {
        InitializeComponent();
    }
}
