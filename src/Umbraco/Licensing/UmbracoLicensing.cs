/*
 * Keeps static licensing state: a lazily created Validator built from the product name and the
 * embedded parameters, and a lazily created licensing web service client. License queries such as
 * IsTrial and IsInvalid go through getValidator. The inject methods put a styled banner at the top
 * of an admin page when the license is trial or invalid. Both cached objects live in static
 * fields, so every request in the application domain shares them, and they are created on first
 * use without locking.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using umbraco.uicontrols;

namespace Umbraco.Licensing
{
    public class UmbracoLicensing
    {
        /// <summary>
        /// When true, IsInvalid throws on an invalid license instead of returning true.
        /// </summary>
        public static bool ThrowExceptionsOnError = true;

        #region LicenseVariables
        public const string LICENSE_CONTACTINFO = "Please contact Umbraco on either e-mail: deli-support@umbraco.org or phone: DK +45 70 26 11 62 / US: 1.88.UMBRACO.1.";
        public const string LICENSE_PRODUCTNAME = "allatonewsletterstudio";
        public const string LICENSE_DELI_ID = "YOUR_DELI_ID";
        public const string LICENSE_PARAMETERS = "<EncryptedLicenseParameters>\r\n                          <ProductName>allatonewsletterstudio</ProductName>\r\n                          <RSAKeyValue>\r\n                            <Modulus>YOUR_MODULUS</Modulus>\r\n                            <Exponent>AQAB</Exponent>\r\n                            <P>YOUR_P</P>\r\n                            <Q>YOUR_Q</Q>\r\n                            <DP>YOUR_DP</DP>\r\n                            <DQ>YOUR_DQ</DQ>\r\n                            <InverseQ>YOUR_INVERSEQ</InverseQ>\r\n                            <D>YOUR_D</D>\r\n                          </RSAKeyValue>\r\n                          <DesignSignature>YOUR_DESIGN_SIGNATURE</DesignSignature>\r\n                          <RuntimeSignature>YOUR_RUNTIME_SIGNATURE</RuntimeSignature>\r\n                          <KeyStrength>7</KeyStrength>\r\n                        </EncryptedLicenseParameters>";
        #endregion



        private static Validator _validator = null;
        private static Umbraco.Licensing.Webservices.Licensing _licenseService = null;

        public static bool IsValid()
        {
            // Returns the validator's trial state, the same value IsTrial returns.
            return getValidator().IsTrial();
        }

        public static bool IsInvalid()
        {
            var result = getValidator().IsInvalid();

            // An invalid license throws only when ThrowExceptionsOnError is set. The message
            // appends the contact text and the validator's list of licensed IPs or domains.
            if (result && ThrowExceptionsOnError)
            {
                throw new Exceptions.InvalidLicenseException(string.Concat("This license is invalid. ", LICENSE_CONTACTINFO, "\n\nYour license has been approved for the following IPs/Domains:\n\n", getValidator().GetLicenseLimitations()));
            }
            return result;
        }

        public static bool IsTrial()
        {
            return getValidator().IsTrial();
        }

        public static void InjectTrialMessage(string trialMessage, System.Web.UI.Page page)
        {
            if (IsTrial())
            {
                injectMessage(trialMessage, "background:#FFF6BF;color:#514721;border-color:#FFD324; border-bottom: #FFD324 2px solid;", page);
            }
        }

        public static void InjectErrorMessage(string errorMessage, System.Web.UI.Page page)
        {
            // Queries the validator directly rather than calling IsInvalid, so this method never
            // throws even when ThrowExceptionsOnError is set.
            if (getValidator().IsInvalid())
            {
                injectMessage(errorMessage, "background:#FFF6BF;color:red;border-color:red;", page);
            }
        }

        private static void injectMessage(string message, string style, Page page)
        {
            // The message and style are inserted without HTML encoding, so callers pass ready-made
            // markup.
            string messageHtml = string.Format("<div style=\"{1} margin-bottom: 20px; padding: 15px; font-size: 12px; text-align: center;\">{0}</div>",
                                                message,
                                                style);

            var tv1 = FindControlRecursive(page, "TabView1");
            // A page with a control named TabView1 gets the banner on every tab. Otherwise the
            // banner goes into Panel1, and when that is absent, to the top of the form.
            if (tv1 != null)
            {
                var tabView = tv1 as TabView;
                foreach (TabPage tp in tabView.GetPanels())
                {
                    // A new LiteralControl is created for each tab because a control can belong to
                    // only one parent collection.
                    var content = new LiteralControl(messageHtml);
                    tp.Controls.AddAt(0, content);
                }
            }
            else
            {

                var div = new System.Web.UI.LiteralControl(messageHtml);
                //find the panel1
                var p1 = FindControlRecursive(page, "Panel1");

                if (p1 != null)
                {
                    p1.Controls.AddAt(0, div);
                }
                else
                {
                    page.Form.Controls.AddAt(0, div);
                }
            }

            
            
        }

        /// <summary>
        /// Searches depth-first, checking a control before its children, and returns the first
        /// control whose ID matches, or null when none does.
        /// </summary>
        private static Control FindControlRecursive(Control Root, string Id)
        {
            if (Root.ID == Id)
                return Root;

            foreach (Control Ctl in Root.Controls)
            {
                Control FoundCtl = FindControlRecursive(Ctl, Id);
                if (FoundCtl != null)
                    return FoundCtl;
            }

            return null;
        }

        public static Validator getValidator()
        {
            // Created lazily without locking, so concurrent first calls may each build a
            // Validator, and the last assignment is the one kept.
            if (_validator == null)
            {
                _validator = new Validator(LICENSE_PRODUCTNAME, LICENSE_PARAMETERS);
            }

            return _validator;
        }

        public static Umbraco.Licensing.Webservices.Licensing getLicenseService()
        {
            if (_licenseService == null)
            {
                _licenseService = new Umbraco.Licensing.Webservices.Licensing();
                // The endpoint URL is set only once, when the client is first created.
                _licenseService.Url = "http://deli.umbraco.com/webservices/licensing.asmx";
            }

            return _licenseService;
        }

    }
}
