using CommunityToolkit.Mvvm.ComponentModel;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.ViewModels.Promotions;

/// <summary>
/// One checkbox row in the discount scope picker, carrying its own discount state.
/// </summary>
public partial class DiscountScopeOption : ObservableObject
{
    private readonly string _baseText;

    public DiscountScopeOption(ProductVariant variant, string baseText)
    {
        Variant = variant;
        // The base text is kept apart so the suffix is never appended twice.
        _baseText = baseText;
    }

    public ProductVariant Variant { get; }

    /// <summary>
    /// Raising Text along with this flag lets a bound label refresh when the discount toggles.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Text))]
    private bool _hasDiscount;

    /// <summary>The base text, with a suffix appended when the variant carries a discount.</summary>
    public string Text => HasDiscount ? _baseText + "%" : _baseText;
}
