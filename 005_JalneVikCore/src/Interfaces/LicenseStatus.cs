namespace JalneVik.Core.Interfaces;

/// <summary>
/// What ILicensingService.GetLicenseStatus reports about this machine.
/// </summary>
public enum LicenseStatus
{
    NotActivated,
    Trial,
    TrialExpired,
    Activated
}
