/*
 * Adapts the static Umbraco licensing class to the license validator interface by forwarding
 * IsTrial.
 */
using NewsletterStudio.Core.Interfaces;

namespace NewsletterStudio.Web.Licensing
{
    public class UmbracoLicensingValidator : ILicenseValidatior
    {
        public bool IsTrial()
        {
            return global::Umbraco.Licensing.UmbracoLicensing.IsTrial();
        }
    }
}
