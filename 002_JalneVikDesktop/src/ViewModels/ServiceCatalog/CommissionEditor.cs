using System.Globalization;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Core.Enums;
using static JalneVik.Desktop.Helpers.FormText;
using Keys = JalneVik.Core.L;

namespace JalneVik.Desktop.ViewModels.ServiceCatalog;

// The one form every "doctor gets paid from a client's payment" field uses.
public partial class CommissionEditor : ObservableObject
{
    // Percent is a cut of the client payment; fixed is a sum per occurrence.
    // "None" is kept as the first, default, option so a new row never silently
    // starts out charging somebody.
    public static IReadOnlyList<string> TypeOptions => new[]
    {
        Tr(Keys.CommissionNone), Tr(Keys.Percent), Tr(Keys.FixedDirham)
    };

    public CommissionEditor(CommissionType type = CommissionType.None, decimal value = 0)
    {
        // The index is the enum's numeric value. TypeIndex 1 and 2 are read as Percent and
        // FixedDirham, so TypeOptions must stay in the enum's order.
        _typeIndex = (int)type;
        // For example, 12.50m gives "12.5" and 10m gives "10". None starts with an empty box.
        _valueText = type is CommissionType.None ? string.Empty : value.ToString("0.##", CultureInfo.InvariantCulture);
    }

    [NotifyPropertyChangedFor(nameof(HasValue), nameof(IsPercent), nameof(IsFixed))]
    [ObservableProperty] private int _typeIndex;

    // Typed, not "a decimal.TryParse that falls back to 0": a blank box while
    // "%" is selected is a value nobody has decided on yet, which is a different
    // state from a deliberate 0.
    [ObservableProperty] private string _valueText;

    // Switching to percent caps a value above 100.
    partial void OnTypeIndexChanged(int value)
    {
        // For example, "150" becomes "100". Text that parses to null counts as 0 and is left
        // alone.
        if (value == 1 && (ParseMoney(ValueText) ?? 0m) > 100m)
            ValueText = "100";
    }

    public bool HasValue => TypeIndex != 0;
    public bool IsPercent => TypeIndex == 1;
    public bool IsFixed => TypeIndex == 2;

    [RelayCommand]
    private void IncreaseValue() => ValueText = Math.Min(Math.Floor(ParseMoney(ValueText) ?? 0m) + 1m, IsPercent ? 100m : 99999m)
        .ToString(CultureInfo.InvariantCulture);

    [RelayCommand]
    private void DecreaseValue() => ValueText = Math.Max(Math.Ceiling(ParseMoney(ValueText) ?? 0m) - 1m, 0m)
        .ToString(CultureInfo.InvariantCulture);

    /// <summary>
    /// The clamp keeps an out-of-range index from becoming an undefined enum value.
    /// </summary>
    public CommissionType Type => (CommissionType)Math.Clamp(TypeIndex, 0, 2);

    // 0 for "None", whatever the (now discarded) box says: nothing is owed.
    public decimal Value => Type is CommissionType.None ? 0m : ParseMoney(ValueText) ?? 0m;

    public string Summary => Describe(Type, Value);

    public static string Describe(CommissionType type, decimal value) => type switch
    {
        CommissionType.Percent => $"{value:0.##}%",
        CommissionType.Fixed => $"{value:0.##} {Tr(Keys.Manat)}",
        _ => string.Empty
    };

    // Null when valid; the exact reason otherwise.
    public string? Problem()
    {
        const decimal MaxPercent = 100m;
        if (Type is CommissionType.None) return null;
        var value = ParseMoney(ValueText);
        // A null parse fails here, so a blank box is rejected once a type is chosen.
        if (value is null or < 0 or > 10000000) return Tr(Keys.CommissionInvalid);
        if (Type is CommissionType.Percent && value > MaxPercent) return Tr(Keys.PercentRange);
        return null;
    }
}
