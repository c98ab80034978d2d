using Avalonia;
using Avalonia.Controls;

namespace JalneVik.Desktop.Converters;

/// <summary>
/// The UI-scale values a style sets on a control (the price checker's caption buttons set them),
/// written from the styles that set them: UiWeight and UiScale.
/// </summary>
public static class UiScaleResources
{
    public static readonly AttachedProperty<double> UiWeightProperty =
        AvaloniaProperty.RegisterAttached<Control, double>("UiWeight", typeof(UiScaleResources), 1d);

    public static readonly AttachedProperty<double> UiScaleProperty =
        AvaloniaProperty.RegisterAttached<Control, double>("UiScale", typeof(UiScaleResources), 1d);

    public static double GetUiWeight(Control control) => control.GetValue(UiWeightProperty);
    public static void SetUiWeight(Control control, double value) => control.SetValue(UiWeightProperty, value);
    public static double GetUiScale(Control control) => control.GetValue(UiScaleProperty);
    public static void SetUiScale(Control control, double value) => control.SetValue(UiScaleProperty, value);
}
