using JalneVik.Application.Interfaces;

namespace JalneVik.Application.Services;

/// <summary>
/// Text keys of the business profile: the setting the business type is stored under (the key the
/// profile has always used), the two halves of the refusal of a type this build does not offer,
/// and the marker of a trial build's version.
/// </summary>
internal static class K
{
    public const string BusinessProfile = IBusinessProfileService.SettingKey;
    public const string TrialTypeLocked1 = "TrialTypeLocked1";
    public const string TrialTypeLocked2 = "TrialTypeLocked2";
    public const string TrialNeedle = "TrialNeedle";
}
