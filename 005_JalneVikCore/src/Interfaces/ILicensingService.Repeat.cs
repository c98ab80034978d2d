/*
 * Contract for hardware ID, licence key validation, licence status and trial start.
 */
namespace JalneVik.Core.Interfaces;

public interface ILicensingService
{
    string GetHardwareId();
    bool ValidateKey(string key);
    LicenseStatus GetLicenseStatus();
    bool HasTrialStarted();
    void StartTrial();
}
