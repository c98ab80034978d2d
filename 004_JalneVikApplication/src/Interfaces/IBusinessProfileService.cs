using JalneVik.Core.Enums;

namespace JalneVik.Application.Interfaces;

/// <summary>
/// Single source of truth for the device-wide business_type mode (clothing,
/// wholesale, …) and the features it enables.
/// </summary>
public interface IBusinessProfileService
{
    /// <summary>
    /// The mode is stored under this key. Renaming it strands values already saved under the old
    /// key.
    /// </summary>
    const string SettingKey = "Business_Type";

    BusinessType Current { get; }

    /// <summary>Derived from the active profile.</summary>
    bool UsesWholesale { get; }
    bool UsesPackaging { get; }
    bool UsesWeight { get; }
    bool UsesProductReference { get; }
    bool UsesPosCategoryTabs { get; }
    bool UsesBarcode { get; }
    bool UsesPrintCenter { get; }
    bool UsesOrderDetails { get; }
    bool UsesProforma { get; }
    bool UsesPurchaseOrders { get; }
    bool UsesSuppliers { get; }
    bool UsesZakat { get; }
    bool UsesVariants { get; }
    bool UsesServiceOrders { get; }

    IReadOnlyList<BusinessType> AvailableTypes { get; }
    bool IsAvailable(BusinessType type);

    Task<BusinessType> LoadAsync();
    Task SetAsync(BusinessType type);

    /// <summary>
    /// Raised when the mode changes, so the Uses* flags must be read again.
    /// </summary>
    event EventHandler? Changed;
}
