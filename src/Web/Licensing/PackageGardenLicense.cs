/*
 * Holds one shared Validator from the licensing library. It is built on first access from the
 * embedded product settings and the first license file found in the bin folder.
 */
using System.IO;
using System.Security;
using System.Web;
using NewsletterStudio.Core.Interfaces;
using PackageGarden.Licensing;


namespace NewsletterStudio.Web.Licensing
{
    public sealed class PackageGardenLicense
    {
        static Validator _validator;
        const string LicenseSupportInfo = @"Please contact Northwind Licensing on support@northwind-licensing.example";
        const string ProductKey = @"YOUR_PRODUCT_KEY";
        const string ProductParameters = @"YOUR_PRODUCT_PARAMETERS";
        const int ProductVersion = 1;

        public static string LicenseFilePath()
        {
            // The names are checked in this order, and the first file that exists wins.
            var licenseFiles = new[] { "newsletterstudio.lic"
                                        , "newsletter-studio.lic"
                                        , "AllaToNewsletterStudio.lic" };

            foreach (var item in licenseFiles)
            {
                if (File.Exists(HttpContext.Current.Server.MapPath("~/bin/" + item)))
                {
                    return "~/bin/" + item;
                }
            }

            // When no file exists, the first name is returned anyway, so the validator always
            // receives a path.
            return "~/bin/newsletterstudio.lic";
        }

        public static Validator Instance
        {
            get
            {
                // Created lazily without locking, so simultaneous first accesses may each
                // construct one.
                if(_validator == null)
                {
                    _validator = new Validator(ProductParameters
                                               ,ProductKey
                                               ,LicenseFilePath()
                                               , LicenseSupportInfo
                                               , ProductVersion);
                }

                // Called on every access, including after the cached instance exists; its return
                // value is discarded.
                _validator.LicensedDomainsOrIps();
                return _validator;
            }
        }
    }
}
