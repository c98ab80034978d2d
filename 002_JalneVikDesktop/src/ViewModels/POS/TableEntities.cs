using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Helpers;
using JalneVik.Desktop.Models;

namespace JalneVik.Desktop.ViewModels.POS;

/// <summary>
/// صورة لطاولة في منتقي الطاولات.
/// </summary>
public sealed class PickerTable
{
    /// <summary>معرّف الطاولة في قاعدة البيانات.</summary>
    public int Id { get; init; }
    public string Name { get; init; } = string.Empty;
    /// <summary>الموضع الأفقي على خريطة الأرضية.</summary>
    public double X { get; init; }
    /// <summary>الموضع العمودي المماثل لـ X.</summary>
    public double Y { get; init; }
    /// <summary>حالة الطاولة وقت بناء الصورة.</summary>
    public PickerTableState State { get; init; }
    /// <summary>عرض الجسم.</summary>
    public double Width { get; init; } = 110;
    /// <summary>ارتفاع الجسم.</summary>
    public double Height { get; init; } = 88;
    /// <summary>صورة الفاتورة المعلّقة على الطاولة — null لو كانت فاضية.</summary>
    public SuspendedInvoiceSummary? Held { get; init; }
    /// <summary>نسخة من الصورة بإحداثياتها ومقاسها الجديدة.</summary>
    public PickerTable WithLayout(double x, double y, double width, double height)
    {
        // Copies every init property by hand. A new property on PickerTable must be added here or
        // it is lost in the copy.
        return new PickerTable
        {
            Id = Id,
            Name = Name,
            X = x,
            Y = y,
            Width = width,
            Height = height,
            State = State,
            Held = Held
        };
    }

    /// <summary>
    /// All three flags compare the same State, so at most one is true.
    /// </summary>
    public bool IsFree => State == PickerTableState.Free;
    public bool IsOccupied => State == PickerTableState.Occupied;
    public bool IsCurrent => State == PickerTableState.Current;

    /// <summary>
    /// Every state other than Occupied and Current reads as free.
    /// </summary>
    public string StateText => Localizer.Get(State switch
    {
        PickerTableState.Occupied => I18n.TableOccupied,
        PickerTableState.Current => I18n.TableCurrent,
        _ => I18n.TableFree
    });
    /// <summary>سطر التفاصيل تحت الاسم — رقم الطلب والإجمالي للفاتورة المعلّقة.
    /// طاولة فارغة بلا سطر.</summary>
    public string DetailText => Held is { } h
        ? (h.HasOrderNumber ? h.OrderNumberText + " · " : string.Empty) + h.Total.ToString(I18n.NumberFormat)
        : string.Empty;

    /// <summary>
    /// Follows Held rather than DetailText. A held invoice always gives a non-empty detail because
    /// the total is always written.
    /// </summary>
    public bool HasDetail => Held != null;

    public string AutomationName
    {
        get
        {
            // The localized format takes the table name as {0} and the state word as {1}.
            string name = string.Format(Localizer.Get(I18n.TableItemNameFormat), Name, StateText);
            return Held != null ? name + " · " + DetailText : name;
        }
    }
}

/// <summary>
/// طابق من خريطة الطاولات في المنتقي.
/// </summary>
public sealed partial class PickerFloor : ObservableObject
{
    public int Id { get; init; }

    public string Name { get; init; } = string.Empty;
    /// <summary>
    /// Tables is a plain list. AutomationName counts its free tables on each read and raises no
    /// change when the list is edited.
    /// </summary>
    public List<PickerTable> Tables { get; init; } = new();

    /// <summary>أبعاد أرضية هذا الطابق، أو null لو لم تُحدَّد.</summary>
    public double? MapWidth { get; init; }
    public double? MapHeight { get; init; }

    /// <summary>الاسم وعدد الطاولات الحرة.</summary>
    public string AutomationName => string.Format(
        Localizer.Get(I18n.FloorNameFormat), Name, Tables.Count(b => b.IsFree));

    [ObservableProperty]
    private bool _isSelected;

    public int FreeCount => Tables.Count(t => t.IsFree);
    public int TableCount => Tables.Count;
}

/// <summary>
/// بطاقة متغيّر (مقاس/لون) في منتقي المتغيّرات.
/// </summary>
public class VariantPickCard
{
    public VariantPickCard(ProductVariant variant, Product product)
    {
        Variant = variant;
        SizeName = variant.SizeName;
        ColorName = variant.ColorName;
        HasColor = variant.Color != null;
        // HasColor checks Color, while the brush parses ColorHex. A blank hex gives a fixed
        // fallback colour, and an unparsable one gives black.
        ColorBrush = HasColor ? new SolidColorBrush(ParseColor(variant.ColorHex)) : null;
        Quantity = variant.Quantity;
        // The price is computed once here, so the card does not follow later price changes.
        PriceText = VariantPricing.EffectiveRetail(product, variant).ToString("0.##", CultureInfo.InvariantCulture);
    }

    private static Avalonia.Media.Color ParseColor(string? hex)
    {
        try { return Avalonia.Media.Color.Parse(string.IsNullOrWhiteSpace(hex) ? "#333333" : hex!); }
        catch { return Avalonia.Media.Colors.Black; }
    }

    /// <summary>المتغيّر نفسه — الضغط يضيفه، لا اللون والمقاس منفصلين.</summary>
    public ProductVariant Variant { get; }
    public string SizeName { get; }
    public string ColorName { get; }
    public bool HasColor { get; }
    /// <summary>فرشاة لون المتغيّر، أو null إن لم يكن له لون.</summary>
    public IBrush? ColorBrush { get; }
    public decimal Quantity { get; }
    public string PriceText { get; }
    /// <summary>
    /// Keeps up to three decimals, so 1.5 shows as "1.5" and 2 as "2".
    /// </summary>
    public string QuantityText => Quantity.ToString("0.###", CultureInfo.InvariantCulture);
    /// <summary>نفد المخزون (صفر أو أقل).</summary>
    public bool IsOut => Quantity <= 0;
    /// <summary>
    /// Out-of-stock cards stay visible but faded.
    /// </summary>
    public double CardOpacity => IsOut ? 0.55 : 1;
    /// <summary>المقاس، وإلا اللون، وإلا النص الافتراضي.</summary>
    public string Title => !string.IsNullOrEmpty(SizeName) ? SizeName
        : !string.IsNullOrEmpty(ColorName) ? ColorName : I18n.ProductFallback;
}
