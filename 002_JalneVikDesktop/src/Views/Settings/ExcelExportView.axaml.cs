/*
 * Code-behind for the spreadsheet export view, which only loads its markup.
 */
using Avalonia.Controls;

namespace JalneVik.Desktop.Views.Settings;

public partial class ExcelExportView : UserControl
{
    public ExcelExportView()
    {
        InitializeComponent();
    }
}
