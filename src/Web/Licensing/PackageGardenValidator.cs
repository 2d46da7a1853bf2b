/*
 * Reports trial unless the shared license is both valid and not a trial, so an invalid license
 * also counts as trial.
 */
using NewsletterStudio.Core.Interfaces;

namespace NewsletterStudio.Web.Licensing
{
    public class PackageGardenValidator : ILicenseValidatior
    {
        public bool IsTrial()
        {
            return !(PackageGardenLicense.Instance.IsValid() && !PackageGardenLicense.Instance.IsTrial());
        }
    }
}
