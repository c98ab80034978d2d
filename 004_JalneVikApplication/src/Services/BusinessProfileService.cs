/*
 * Holds the current business type and derives feature switches from it. LoadAsync restores the
 * saved type from settings and SetAsync stores a new one; both check the type against the
 * supported list. Either one raises Changed only when Current actually differs, so listeners skip
 * no-op updates. The Uses* switches are computed from Current on every read, so they follow any
 * load or set.
 */
using System.Linq;
using System.Reflection;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Enums;

namespace JalneVik.Application.Services;

/// <summary>
/// خدمة الهوية التجارية: نوع النشاط + الأوضاع المشتقة + مؤشر النسخة التجريبية.
/// </summary>
public class BusinessProfileService : IBusinessProfileService
{
    private const bool RestrictedMode = true;
    private const bool TrialIndicatorEnabled = true;

    /// <summary>
    /// Filled once when the type initializes; IsAvailable and AvailableTypes both read this array.
    /// </summary>
    private static readonly BusinessType[] SupportedTypes = ResolveAvailable();

    private readonly ISettingsService _settings;
    /// <summary>
    /// Starts as Supermarket, the same fallback LoadAsync uses, so every switch has a value before
    /// any load.
    /// </summary>
    private BusinessType _current = BusinessType.Supermarket;

    public BusinessProfileService(ISettingsService settings)
    {
        _settings = settings;
    }

    public BusinessType Current
    {
        get => _current;
        private set => _current = value;
    }

    /// <summary>الأنواع المتاحة في هذه النسخة (لواجهة اختيار النوع).</summary>
    public IReadOnlyList<BusinessType> AvailableTypes => SupportedTypes;
    private bool IsRestaurant => Current == BusinessType.Restaurant;
    /// <summary>
    /// Every type except Restaurant counts as a shop, Services included. UsesWholesale leaves
    /// Services out separately.
    /// </summary>
    private bool IsShop => !IsRestaurant;

    /// <summary>
    /// Example: Clothing is a shop and is not Services, so wholesale is on. Services is a shop but
    /// is left out here, so it is off. Restaurant is not a shop, so it is off too.
    /// </summary>
    public bool UsesWholesale => IsShop && Current != BusinessType.Services;
    public bool UsesPackaging => Current == BusinessType.Supermarket || IsRestaurant;
    public bool UsesWeight => Current == BusinessType.Supermarket;
    public bool UsesProductReference => Current == BusinessType.Supermarket;
    public bool UsesPosCategoryTabs => IsRestaurant || Current == BusinessType.Clothing;

    public bool UsesBarcode => IsShop;
    public bool UsesPrintCenter => IsShop;
    public bool UsesOrderDetails => IsRestaurant;
    public bool UsesProforma => IsShop;
    public bool UsesPurchaseOrders => IsShop;
    public bool UsesSuppliers => IsShop;
    public bool UsesZakat => IsShop;
    public bool UsesVariants => Current == BusinessType.Clothing;
    public bool UsesServiceOrders => Current == BusinessType.Services;

    public event EventHandler? Changed;

    /// <summary>هل هذا النوع مسموح في النسخة الحالية؟</summary>
    public bool IsAvailable(BusinessType type) => Array.IndexOf(SupportedTypes, type) >= 0;

    public async Task<BusinessType> LoadAsync()
    {
        var raw = await _settings.GetSettingAsync(K.BusinessProfile);
        // Enum.TryParse also accepts numeric text. IsDefined rejects numbers with no named member,
        // so empty, unknown or undefined values all become Supermarket.
        var parsed = Enum.TryParse<BusinessType>(raw, ignoreCase: true, out var t) && Enum.IsDefined(typeof(BusinessType), t)
            ? t
            : BusinessType.Supermarket;

        // A stored type outside the supported list is quietly replaced by Supermarket, whereas
        // SetAsync throws for the same case.
        var next = IsAvailable(parsed) ? parsed : BusinessType.Supermarket;
        if (next != Current) { Current = next; Changed?.Invoke(this, EventArgs.Empty); }
        return Current;
    }
    public async Task SetAsync(BusinessType type)
    {
        if (!IsAvailable(type))
            throw new InvalidOperationException($"{K.TrialTypeLocked1}{type}{K.TrialTypeLocked2}");

        // The setting is written before Current changes, so a failed save leaves Current and
        // listeners on the old type. It is also written when the type is unchanged.
        await _settings.SetSettingAsync(K.BusinessProfile, type.ToString());

        if (Current != type)
        {
            Current = type;
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    private static bool IsTrialBuild()
    {
        try
        {
            // A missing entry assembly or version attribute gives empty text instead of throwing,
            // and any exception counts as not a trial build.
            var v = Assembly.GetEntryAssembly()?.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? string.Empty;
            return v.Contains(K.TrialNeedle, StringComparison.OrdinalIgnoreCase);
        }
        catch { return false; }
    }

    private static BusinessType[] ResolveAvailable() =>
        [BusinessType.Supermarket, BusinessType.Restaurant, BusinessType.Clothing, BusinessType.Services];
}
