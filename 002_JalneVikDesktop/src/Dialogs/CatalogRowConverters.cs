using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using JalneVik.Desktop.Helpers;

namespace JalneVik.Desktop.Dialogs;

/// <summary>A catalog row's flag as a colour: on is the accent green, off is grey.</summary>
public class RowActiveToBrushConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => value is true ? Brushes.SeaGreen : Brushes.Gray;

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}

/// <summary>An order status's flag (closes the order, deducts stock) as the word Yes or No; used as {dialogs:ClosedToStatusTextConverter}.</summary>
public class ClosedToStatusTextConverter : MarkupExtension, IValueConverter
{
    public override object ProvideValue(IServiceProvider serviceProvider) => this;

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        => Localizer.Get(value is true ? "Common.Yes" : "Common.No");

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        => throw new NotSupportedException();
}
