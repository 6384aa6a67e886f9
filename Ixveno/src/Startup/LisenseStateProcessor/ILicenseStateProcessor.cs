/*
 * Contract for reacting asynchronously to a license change, given the current status and license
 * details.
 */
using FenleNex.Win.SharedDependencies.LicenseController.License;
using AvidManager;

namespace Ixveno.Startup.LisenseStateProcessor;

public interface ILicenseStateProcessor
{
    Task ProcessOnLicenseChangeAsync(AvidStatus avidStatus, LicenseInformation licenseInformation);
}
