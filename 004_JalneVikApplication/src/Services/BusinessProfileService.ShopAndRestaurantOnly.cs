using JalneVik.Application.Interfaces;
using JalneVik.Core.Enums;

namespace JalneVik.Application.Services;

/// <summary>
/// Implements the canonical business profile. Owns the active type, loads it from the persisted
/// setting on startup, validates that the chosen type is available, and notifies subscribers when it
/// changes. The per-feature predicates switch features on or off by business type.
/// </summary>
public class BusinessProfileService : IBusinessProfileService
{
    private readonly ISettingsService _settings;

    // Only shop and restaurant are user-selectable; any other type is withheld from selection.
    private static readonly BusinessType[] ReleaseTypes = [BusinessType.Supermarket, BusinessType.Restaurant];

    /// <summary>
    /// Shop until LoadAsync adopts the persisted setting, so predicates read before loading answer
    /// for a shop.
    /// </summary>
    private BusinessType _current = BusinessType.Supermarket;

    public BusinessProfileService(ISettingsService settings)
    {
        _settings = settings;
    }

    /// <inheritdoc />
    public BusinessType Current => _current;

    /// <inheritdoc />
    public IReadOnlyList<BusinessType> AvailableTypes => ReleaseTypes;

    /// <inheritdoc />
    public bool IsAvailable(BusinessType type) => Array.IndexOf(ReleaseTypes, type) >= 0;

    /// <summary>
    /// Any type other than Restaurant counts as a shop for the feature predicates, including types
    /// not offered for selection.
    /// </summary>
    private bool IsShop => _current != BusinessType.Restaurant;

    /// <summary>
    /// Read the persisted setting and adopt it, falling back to Shop when the value is missing,
    /// unrecognized, or not available. Raises Changed only when the effective type actually changes.
    /// </summary>
    public async Task<BusinessType> LoadAsync()
    {
        var raw = await _settings.GetSettingAsync(IBusinessProfileService.SettingKey);
        // IsDefined rejects numeric strings that TryParse accepts but match no named value;
        // IsAvailable then limits the result to the selectable types.
        var parsed = Enum.TryParse<BusinessType>(raw, ignoreCase: true, out var type)
                     && Enum.IsDefined(type)
                     && IsAvailable(type)
            ? type
            : BusinessType.Supermarket;

        // Changed is not raised when loading confirms the current type, so subscribers are not
        // refreshed needlessly.
        if (parsed != _current)
        {
            _current = parsed;
            Changed?.Invoke(this, EventArgs.Empty);
        }
        return _current;
    }

    /// <inheritdoc />
    public async Task SetAsync(BusinessType type)
    {
        // Validation happens before persisting, so an unavailable type is never written to the
        // setting.
        if (!IsAvailable(type))
            throw new InvalidOperationException($"Business type '{type}' is not available under the current entitlement.");

        // The setting is written even when the type is unchanged; if the write throws, the
        // in-memory type stays as it was.
        await _settings.SetSettingAsync(IBusinessProfileService.SettingKey, type.ToString());

        if (type != _current)
        {
            _current = type;
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    public event EventHandler? Changed;

    // ---- per-feature predicates ----

    /// <inheritdoc />
    public bool UsesWholesale => IsShop;

    /// <inheritdoc />
    public bool UsesPackaging => true;

    /// <inheritdoc />
    public bool UsesWeight => IsShop;

    /// <inheritdoc />
    public bool UsesProductReference => IsShop;

    /// <inheritdoc />
    public bool UsesPosCategoryTabs => !IsShop;

    /// <inheritdoc />
    public bool UsesBarcode => IsShop;

    /// <inheritdoc />
    public bool UsesPrintCenter => IsShop;

    /// <inheritdoc />
    public bool UsesOrderDetails => !IsShop;

    /// <inheritdoc />
    public bool UsesProforma => IsShop;

    /// <inheritdoc />
    public bool UsesPurchaseOrders => IsShop;

    /// <inheritdoc />
    public bool UsesSuppliers => IsShop;

    /// <inheritdoc />
    public bool UsesZakat => IsShop;

    /// <inheritdoc />
    public bool UsesVariants => _current == BusinessType.Clothing;

    /// <inheritdoc />
    public bool UsesServiceOrders => _current == BusinessType.Services;
}
