// GridHelper.cs - Avalonia Attached Property for dynamic Grid columns/rows
// Since Avalonia Grid doesn't support bindable definitions directly

using Avalonia;
using Avalonia.Controls;

namespace JalneVik.Desktop.Utilities;

/// <summary>
/// Helper class to dynamically update Grid column and row definitions
/// </summary>
public static class GridHelper
{
    /// <summary>
    /// The attached string property is registered on Grid with string.Empty as default, isn't
    /// inherited by children and binds one-way by default.
    /// </summary>
    public static readonly AttachedProperty<string> ColumnDefinitionsProperty =
        AvaloniaProperty.RegisterAttached<Grid, string>(eaa.fkk.apH(), typeof(GridHelper), string.Empty, inherits: false, defaultBindingMode: Avalonia.Data.BindingMode.OneWay);

    public static readonly AttachedProperty<string> RowDefinitionsProperty =
        AvaloniaProperty.RegisterAttached<Grid, string>(eaa.fkk.aph(), typeof(GridHelper), string.Empty, inherits: false, defaultBindingMode: Avalonia.Data.BindingMode.OneWay);

    public static string GetColumnDefinitions(Grid grid) => grid.GetValue(ColumnDefinitionsProperty);
    public static void SetColumnDefinitions(Grid grid, string value) => grid.SetValue(ColumnDefinitionsProperty, value);

    public static string GetRowDefinitions(Grid grid) => grid.GetValue(RowDefinitionsProperty);
    public static void SetRowDefinitions(Grid grid, string value) => grid.SetValue(RowDefinitionsProperty, value);

    /// <summary>
    /// The static constructor runs on first use of any static member, so both handlers exist before
    /// a value is set. Each one fires for every Grid whose value changes.
    /// </summary>
    static GridHelper()
    {
        ColumnDefinitionsProperty.Changed.AddClassHandler<Grid>((grid, e) =>
        {
            // A null or empty value leaves the grid's current definitions in place rather than
            // clearing them.
            if (e.NewValue is string defs && !string.IsNullOrEmpty(defs))
            {
                // The whole collection is replaced; text that Parse rejects is swallowed, and the
                // grid keeps its previous definitions.
                try { grid.ColumnDefinitions = ColumnDefinitions.Parse(defs); } catch { }
            }
        });

        RowDefinitionsProperty.Changed.AddClassHandler<Grid>((grid, e) =>
        {
            if (e.NewValue is string defs && !string.IsNullOrEmpty(defs))
            {
                try { grid.RowDefinitions = RowDefinitions.Parse(defs); } catch { }
            }
        });
    }
}
