// Stand-in for the licence server behind ILicensingService, which the first commit does not hold.
// It always refuses: no key is valid, no trial starts, and the machine reports NotActivated.
using JalneVik.Core.Interfaces;

namespace JalneVik.LicensingStub;

public sealed class RefusingLicensingService : ILicensingService
{
    public string GetHardwareId() => Environment.MachineName;

    public bool ValidateKey(string key) => false;

    public LicenseStatus GetLicenseStatus() => LicenseStatus.NotActivated;

    public bool HasTrialStarted() => false;

    public void StartTrial() { }
}
