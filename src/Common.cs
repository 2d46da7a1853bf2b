/*
 * Holds static helpers shared across the package: the current request URI and host, address
 * validation through MailAddress parsing, casing helpers, and obsolete compression wrappers that
 * forward to the global factory's compressor. Outside a web request, both URI properties fall back
 * to a fixed placeholder.
 */
using System;
using System.Globalization;
using System.Net.Mail;
using System.Threading;
using System.Web;
using NewsletterStudio.Infrastucture;
using umbraco.NodeFactory;
using umbraco.BusinessLogic.Utils;
using umbraco.DataLayer;
using umbraco.cms.businesslogic.macro;
using umbraco.cms.businesslogic.template;


namespace NewsletterStudio
{
    /// <summary>
    /// Common, used for generic functions
    /// </summary>
    public static class Common
    {
        #region Properties
        /// <summary>
        /// Current Uri for this Request
        /// </summary>
        public static Uri uri
        {
            get
            {
                if (HttpContext.Current != null)
                {
                    return HttpContext.Current.Request.Url;
                }
                // Outside an HTTP request, for example in unit tests, a fixed URI is returned
                // instead of throwing.
                return new Uri("http://unit-test/");
            }
        }

        public static Uri CurrentHost
        {
            get
            {
                if (HttpContext.Current != null)
                {
                    var uri = HttpContext.Current.Request.Url;
                    return new Uri(uri.Scheme + "://" + uri.Host + (uri.Port != 80 ? ":" + uri.Port : ""));
                }
                return new Uri("http://unit-test/");
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Validates an email address
        /// </summary>
        public static bool IsValidEmail(this string email)
        {
            try
            {
                // The MailAddress constructor throws on null, empty or malformed input, and any
                // exception maps to false. An address is valid exactly when MailAddress can parse
                // it.
                new MailAddress(email);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Uppercase first letter of a tring
        /// </summary>
        public static string UppercaseFirst(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }

            // The rest of the string is lower-cased too, so "hELLO" becomes "Hello".
            return char.ToUpper(s[0]) + s.Substring(1).ToLower();
        }

        public static string UpperCaseFirstCharInEachWord(string s)
        {
            var textInfo = Thread.CurrentThread.CurrentCulture.TextInfo;
            // Lower-casing first matters because ToTitleCase leaves all-uppercase words untouched;
            // "JOHN SMITH" becomes "John Smith". A null s throws here.
            return textInfo.ToTitleCase(s.ToLower());
        }

        [Obsolete("Use the GlobalFactory.Current.Compressor to decuple the code")]
        public static string Compress(string text)
        {
            return GlobalFactory.Current.Compressor.Compress(text);
        }

        [Obsolete("Use the GlobalFactory.Current.Compressor to decuple the code")]
        public static string Decompress(string compressedText)
        {
            return GlobalFactory.Current.Compressor.Decompress(compressedText);
        }
        #endregion
    }
}
