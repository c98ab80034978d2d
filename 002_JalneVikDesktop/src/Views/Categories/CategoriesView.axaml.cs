/*
 * Categories table code-behind that rewrites the bound column-width string on every resize; the
 * default matches the widest layout.
 */
using Avalonia;
using Avalonia.Controls;
using JalneVik.Desktop.ViewModels.Catalog;

namespace JalneVik.Desktop.Views.Categories;

public partial class CategoriesView : UserControl
{
    public static readonly StyledProperty<string> TableColumnDefinitionsProperty =
        AvaloniaProperty.Register<CategoriesView, string>(
            nameof(TableColumnDefinitions), 
            "*,180,140,220");

    public string TableColumnDefinitions
    {
        get => GetValue(TableColumnDefinitionsProperty);
        set => SetValue(TableColumnDefinitionsProperty, value);
    }

    public CategoriesView()
    {
        InitializeComponent();
        this.SizeChanged += (s, e) =>
        {
            var width = e.NewSize.Width;
            // Below 960 the third column is zeroed and the others split evenly; below 1200 the
            // first column gets twice the share of the second and fourth.
            if (width < 960)
                TableColumnDefinitions = "*,*,0,*"; 
            else if (width < 1200)
                TableColumnDefinitions = "2*,*,0,*";
            else
                TableColumnDefinitions = "*,180,140,220";
        };
    }
}
