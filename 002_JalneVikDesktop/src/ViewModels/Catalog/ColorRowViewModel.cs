/*
 * Edits one catalog color row and keeps an RGB color, three HSV slider values and a typed hex
 * string in step. Setting PickedColor writes its values into Hue, Saturation, Brightness and
 * HexInput under a suppression flag, so those writes do not loop back. Edits to the sliders or the
 * hex text set PickedColor in turn. Edit and delete are passed to the owning ColorsViewModel, and
 * ToEntity turns the row back into a ProductColor with a trimmed name and a #RRGGBB value.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.ViewModels.Catalog;

public partial class ColorRowViewModel : ObservableObject, ICatalogRow
{
    private readonly ColorsViewModel _owner;

    /// <summary>
    /// Without a source the row is new (Id 0), active and black; the name and active flag are
    /// written to their backing fields, so no change notifications fire for them.
    /// </summary>
    public ColorRowViewModel(ColorsViewModel owner, ProductColor? source = null)
    {
        _owner = owner;
        // Going through the setter fills the HSV values and HexInput from the start.
        PickedColor = Colors.Black;
        if (source is null) return;
        Id = source.Id;
        _name = source.Name;
        _isActive = source.IsActive;
        PickedColor = ParseOrBlack(source.HexValue);
    }

    public int Id { get; set; }
    public bool IsNew => Id == 0;

    [ObservableProperty] private string _name = string.Empty;
    [ObservableProperty] private bool _isActive = true;

    private Color _pickedColor;
    public Color PickedColor
    {
        get => _pickedColor;
        set
        {
            if (_pickedColor == value) return;
            _pickedColor = value;
            OnPropertyChanged();
            OnPropertyChanged(nameof(Hex));
            OnPropertyChanged(nameof(Brush));
            SyncHsvFromColor();
        }
    }

    private bool _suppressHsvSync;

    [ObservableProperty] private double _hue;
    [ObservableProperty] private double _saturation;
    [ObservableProperty] private double _brightness;

    partial void OnHueChanged(double value) => PushHsvToColor();
    partial void OnSaturationChanged(double value) => PushHsvToColor();
    partial void OnBrightnessChanged(double value) => PushHsvToColor();

    private void PushHsvToColor()
    {
        if (_suppressHsvSync) return;
        // Alpha is fixed at 1, so a picked color is always opaque.
        PickedColor = new HsvColor(1.0, Hue, Saturation, Brightness).ToRgb();
    }

    private void SyncHsvFromColor()
    {
        _suppressHsvSync = true;
        try
        {
            var hsv = _pickedColor.ToHsv();
            // Grays and black carry no usable hue, so the hue slider keeps its old value; dragging
            // brightness to 0 and back then returns to the same hue.
            if (hsv.S > 0.001 && hsv.V > 0.001)
            {
                Hue = hsv.H;
            }
            Saturation = hsv.S;
            Brightness = hsv.V;
            HexInput = ToHex(_pickedColor);
        }
        finally
        {
            _suppressHsvSync = false;
        }
    }

    public IReadOnlyList<PresetColor> Presets => PresetColor.All;

    [ObservableProperty] private string _hexInput = string.Empty;

    partial void OnHexInputChanged(string value)
    {
        // Skips the write made by SyncHsvFromColor, so the hex text cannot set again the color it
        // came from.
        if (_suppressHsvSync) return;
        var s = (value ?? string.Empty).Trim();
        // Input with or without the leading '#' is accepted, but only the complete seven-character
        // form is parsed, so partly typed values are ignored; digits that do not parse leave the
        // color unchanged.
        if (s.Length > 0 && s[0] != '#') s = "#" + s;
        if (s.Length != 7) return;
        try
        {
            PickedColor = Color.Parse(s);
        }
        catch { }
    }

    [RelayCommand]
    private void SelectPreset(PresetColor preset)
    {
        if (preset is not null) PickedColor = preset.Color;
    }

    public string Hex => ToHex(PickedColor);
    /// <summary>
    /// A new brush is created on each read.
    /// </summary>
    public IBrush Brush => new SolidColorBrush(PickedColor);

    public bool CanManage => _owner.CanManage;

    [RelayCommand]
    private void Edit() => _owner.Edit(this);

    [RelayCommand]
    private Task DeleteAsync() => _owner.RemoveAsync(this);

    public ProductColor ToEntity() => new()
    {
        Id = Id,
        Name = (Name ?? string.Empty).Trim(),
        HexValue = Hex,
        IsActive = IsActive
    };

    public static Color ParseOrBlack(string? hex)
    {
        try
        {
            // Blank input parses as black, and input that fails to parse also gives black through
            // the catch.
            return Color.Parse(string.IsNullOrWhiteSpace(hex) ? "#000000" : hex!);
        }
        catch
        {
            return Colors.Black;
        }
    }

    /// <summary>
    /// Alpha is not written, e.g. opaque orange gives "#FF8000".
    /// </summary>
    public static string ToHex(Color c) => $"#{c.R:X2}{c.G:X2}{c.B:X2}";
}
