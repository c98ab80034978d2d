using JalneVik.Application.Interfaces;
using JalneVik.Infrastructure.Tenancy;

namespace JalneVik.Desktop.Services;

/// <summary>The saved sales-invoice footer choice — what prints under an invoice's signature.
/// The default is the product footer.</summary>
public static class InvoiceFooter
{
    /// <summary>The default key: <see cref="InvoiceFooterKeys.None"/> when that was chosen,
    /// otherwise <see cref="InvoiceFooterKeys.Software"/>, the product footer.</summary>
    public static async Task<string> DefaultKeyAsync(ISettingsService settings)
    {
        var saved = await settings.GetSettingAsync(TenantSettingKeys.InvoiceFooterKey);
        // Any saved value other than the None key, including no value or an unrecognised key,
        // falls back to the product footer.
        return saved == InvoiceFooterKeys.None ? InvoiceFooterKeys.None : InvoiceFooterKeys.Software;
    }
}
