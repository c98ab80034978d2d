namespace JalneVik.Desktop.Services.Http;

/// <summary>
/// The host's charge type routes (ChargeTypeEndpoints), relative to the host address.
/// </summary>
internal static class ConfigHttp
{
    public const string BaseUrlChargeTypes = "api/charge-types";
}
