/*
 * Chooses which license validator implementation the application uses.
 */
using System.Web;
using NewsletterStudio.Core.Interfaces;

namespace NewsletterStudio.Web.Licensing
{
    public static class LicenseManager
    {
        private static ILicenseValidatior _validator;

        public static ILicenseValidatior Current
        {
            get
            {
                //For unit testing
                if(_validator == null)
                {
                    // _validator is never assigned, so each read builds a new validator. The
                    // Umbraco-based one is used when AllaToNewsletterStudio.lic exists in bin;
                    // otherwise the other one is used. The check needs HttpContext.Current.
                    if (System.IO.File.Exists(HttpContext.Current.Server.MapPath("~/bin/AllaToNewsletterStudio.lic")))
                    {
                        return new UmbracoLicensingValidator();
                    }

                    return new PackageGardenValidator();
                }

                return _validator;

            }
        }
    }
}
