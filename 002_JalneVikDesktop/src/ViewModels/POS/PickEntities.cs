using System.Globalization;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using JalneVik.Application.Helpers;
using JalneVik.Core.Entities;
using JalneVik.Desktop.Helpers;
using JalneVik.Desktop.Models;
using JalneVik.Desktop.Services;

namespace JalneVik.Desktop.ViewModels.POS;

/// <summary>
/// اختيار خصم أو إضافة للفاتورة — كائن حقيقي لا نصّ.
/// </summary>
public sealed class ChargeChoice
{
    private readonly ChargeType _type;

    public ChargeChoice(ChargeType type)
    {
        _type = type;
        string unit;
        // Only percentage and fixed-per-invoice modes show their value. Any other mode shows the
        // name alone. "0.##" drops trailing zeros, so 12.50 shows as "12.5" and 10 as "10".
        switch (type.Mode)
        {
            case ChargeAmountMode.Percentage:
                unit = $" · {type.Value.ToString("0.##", CultureInfo.InvariantCulture)}%";
                break;
            case ChargeAmountMode.FixedPerInvoice:
                unit = $" · {type.Value.ToString("0.##", CultureInfo.InvariantCulture)}";
                break;
            default:
                unit = string.Empty;
                break;
        }

        Label = type.Name + unit;
    }

    public ChargeType Type => _type;
    public string Label { get; }
}

/// <summary>
/// خصم أو إضافة تمّ ضمّها للفاتورة. القيمة قابلة للتعديل لتظهر المجملات
/// مباشرة حتى لو حرّر البائع المبلغ قبل الإضافة.
/// </summary>
public sealed partial class AppliedChargeRow : ObservableObject
{
    private readonly ChargeType _type;
    private readonly decimal _asked;

    /// <summary>
    /// Falls back to the key when there is no service provider, no registered service, or a null
    /// translation, so the row still renders.
    /// </summary>
    private static string T(string key) =>
        (App.Services?.GetService(typeof(ILocalizationService)) as ILocalizationService)?.Get(key) ?? key;

    public AppliedChargeRow(ChargeType type, decimal asked)
    {
        _type = type;
        _asked = asked;
    }

    public ChargeType Type => _type;
    public decimal Asked => _asked;

    /// <summary>الاسم، ومعه النسبة إن كان المبلغ نسبيًا.</summary>
    public string Label => _type.Mode == ChargeAmountMode.Percentage
        ? _type.Name + " · " + _type.Value.ToString("0.##", CultureInfo.InvariantCulture) + "%"
        : _type.Name;

    /// <summary>
    /// Each set of Amount also raises a change for AmountDisplay.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(AmountDisplay))]
    private decimal _amount;

    /// <summary>المبلغ المعروض — بلا كسور إن كان صحيحًا، وإلا بكسوره.</summary>
    public string AmountDisplay => Amount.ToString(Amount % 1 == 0 ? I18n.NumberFormat : "0.##", CultureInfo.CurrentCulture);

    /// <summary>الأثر بالكلمة لا بالرمز +/− فقط — اللون وحده إشارة لا تكفي.</summary>
    public string EffectLabel => T("charge." + _type.ProfitEffect);

    /// <summary>
    /// Any effect other than Adds or Reduces uses the primary colours. BadgeForeground follows the
    /// same mapping.
    /// </summary>
    public string BadgeBackground => _type.ProfitEffect switch
    {
        ChargeProfitEffect.Adds => DesignTheme.SuccessSoftHex,
        ChargeProfitEffect.Reduces => DesignTheme.WarningSoftHex,
        _ => DesignTheme.PrimarySoftHex
    };

    public string BadgeForeground => _type.ProfitEffect switch
    {
        ChargeProfitEffect.Adds => DesignTheme.SuccessHex,
        ChargeProfitEffect.Reduces => DesignTheme.WarningHex,
        _ => DesignTheme.PrimaryHex
    };

    /// <summary>الأثر الموقع للربح.</summary>
    public decimal ProfitEffectAmount => ChargeCalculator.ProfitEffect(_type, Amount);
}

/// <summary>
/// ملاحظة سريعة في لوحة الإدخال — مقترح قابل للتعديل لا قيد صلب.
/// </summary>
public sealed partial class NoteChoice : ObservableObject
{
    private readonly int _id;
    private readonly string _text;
    private readonly decimal _price;
    private readonly decimal _cost;
    private readonly int _number;

    public NoteChoice(ItemNote note, int number)
    {
        _id = note.Id;
        _text = note.Text;
        _price = note.Price;
        _cost = note.Cost;
        _number = number;
    }

    /// <summary>معرّف المقترح.</summary>
    public int Id => _id;

    /// <summary>النص الذي يُدرج في الصف.</summary>
    public string Text => _text;

    /// <summary>سعر الملاحظة عند العميل.</summary>
    public decimal Price => _price;

    /// <summary>تكلفتها — تكلفة الصف تزيد بها فيوافق الربح ما يدفعه المشتري.</summary>
    public decimal Cost => _cost;

    public int Number => _number;

    /// <summary>رقم الاختصار — يُعرض فقط للأعداد التسعة الأولى.</summary>
    public string NumberHint => Number <= 9 ? Number.ToString(CultureInfo.InvariantCulture) : string.Empty;

    /// <summary>
    /// Must use the same bound as NumberHint so that the hint and its visibility agree.
    /// </summary>
    public bool HasNumberHint => Number <= 9;

    /// <summary>
    /// A zero or negative price counts as no price, so PriceText is left out of AutomationName.
    /// </summary>
    public bool HasPrice => _price > 0;

    /// <summary>
    /// Whole prices use I18n.NumberFormat, and others keep up to two decimals, so 2.5 shows as
    /// "+2.5".
    /// </summary>
    public string PriceText => "+" + Price.ToString(Price % 1 == 0 ? I18n.NumberFormat : "0.##", CultureInfo.CurrentCulture);

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(StateText), nameof(AutomationName))]
    private bool _isSelected;

    /// <summary>الحالة بكلمة لا بلون فقط.</summary>
    public string StateText => Localizer.Get(IsSelected ? I18n.NoteSelected : I18n.NoteNotSelected);

    /// <summary>
    /// Builds name, then state, then price only when the price is positive, for example "Extra
    /// cheese. Selected. +2.5".
    /// </summary>
    public string AutomationName => Text + ". " + StateText + (HasPrice ? ". " + PriceText : string.Empty);
}
