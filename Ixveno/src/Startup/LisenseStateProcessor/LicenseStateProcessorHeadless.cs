using AvidManager;
using Ixveno.Startup.LisenseStateProcessor;
using FenleNex.Win.SharedDependencies.LicenseController.License;

namespace Ixveno;

/// <summary>
/// Without a user interface a licence change only starts or stops bin locking.
/// </summary>
public class LicenseStateProcessorHeadless : ILicenseStateProcessor
{
    public Task ProcessOnLicenseChangeAsync(AvidStatus avidStatus, LicenseInformation licenseInformation)
    {
        return LicenseStateProcessorHelper.ProcessBinLockingAsync(avidStatus, licenseInformation);
    }
}
