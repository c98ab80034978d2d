/*
 * Builds the view for a view model by deriving the view's type name from the view model's full
 * name and creating that type without arguments.
 */
using System;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using JalneVik.Desktop.ViewModels;

namespace JalneVik.Desktop;

/// <summary>
/// Finds the view of a view model by name: JalneVik.Desktop.ViewModels.X.FooViewModel shows
/// JalneVik.Desktop.Views.X.FooView.
/// </summary>
public class ViewLocator : IDataTemplate
{
    public Control? Build(object? data)
    {
        if (data is null) return null;

        var name = data.GetType().FullName!.Replace(".ViewModels.", ".Views.", StringComparison.Ordinal);
        // FooViewModel loses its last five letters and becomes FooView; a name without that ending
        // is looked up unchanged.
        if (name.EndsWith("ViewModel", StringComparison.Ordinal))
            name = name[..^"Model".Length];
        var type = Type.GetType(name);

        if (type != null)
            return (Control)Activator.CreateInstance(type)!;

        return new TextBlock { Text = "Not Found: " + name };
    }

    public bool Match(object? data) => data is ViewModelBase;
}
