/*
 * Unsubscribes a receiver from the subscription of the newsletter named in the query string and
 * tells them the outcome. ProccessQueryString turns away test e-mails and fills in the address,
 * the optional sb aliases and the newsletter id. Page_Load then looks up the newsletter's
 * subscription alias and asks the tracking service to unsubscribe. On success the visitor is
 * redirected to the configured confirmation URL with their address appended, or shown a thank-you
 * text; otherwise one of two localized texts is shown.
 */
using NewsletterStudio.Core.Interfaces.Services;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Infrastucture.Data;
using NewsletterStudio.Infrastucture.Services;
using System;
using System.Web.UI;

namespace NewsletterStudio.App_Plugins.NewsletterStudio.Pages.Tracking
{
    public class Unsubscribe : System.Web.UI.Page
    {
        private ILocalizationService _localization;
        private string _email;
        private string _subscriptionAliases;
        private string _nid;
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            ProccessQueryString();

            _localization = GlobalFactory.Current.LocalizationService;
            var subscriptionAlias = GlobalFactory.Current.NewsletterRepository.GetById(Convert.ToInt32(_nid)).SubscriptionAlias;

            var trackingService = new TrackingService(new TrackingItemRepository());

            var unsubed = trackingService.Unsubscribe(_email, subscriptionAlias);

            if (unsubed == true)
            {
                string redirectUrl = Bll.ConfigManager.NewsletterStudio.UnsubscribeConfirmUrl;
                if (!string.IsNullOrEmpty(redirectUrl))
                {
                    string redirectLink;
                    // Appends with & when the URL already has a query, so "/thanks" gives
                    // "/thanks?email=a%40b.com" and "/thanks?x=1" gives
                    // "/thanks?x=1&email=a%40b.com".
                    if (redirectUrl.Contains("?"))
                    {
                        redirectLink = string.Format("{0}&email={1}", redirectUrl, Server.UrlEncode(_email));
                    }
                    else
                    {
                        redirectLink = string.Format("{0}?email={1}", redirectUrl, Server.UrlEncode(_email));
                    }
                    Response.Redirect(redirectLink);
                }
                else
                {
                    Response.Write(_localization.Get("ns_unsubscribeThankYou"));
                }
            }
            else
            {
                // When sb was given, it is checked in place of the newsletter's own alias; a
                // legacy Umbraco provider name in it gets the issue text rather than the
                // already-removed text.
                if ((_subscriptionAliases ?? subscriptionAlias).Contains(new Bll.Providers.UmbracoLegacySubscriptionProvider().UniqueName))
                {
                    Response.Write(_localization.Get("ns_unsubscribeIssue"));
                    return;
                }
                else
                {
                    Response.Write(_localization.Get("ns_unsubscribeAlreadyRemoved"));
                }

            }
        }

        private void ProccessQueryString()
        {
            IUrlEncoder encoder = new HttpUtilityUrlEncoder();
            if (Request.QueryString["preview"] != null && Request.QueryString["preview"].ToString() == "true")
            {
                Response.Write("Can't unsubscribe from a test e-mail. To try the unsubscribe feature, please perform a real send out to a list of test e-mail addresses.");
                // End stops the request, so for a test e-mail Page_Load never reaches the
                // newsletter lookup.
                Response.End();
                return;
            }

            if (Request.QueryString["e"] == null)
            {
                throw new ArgumentException("Can't unsubscribe without e-mail (e)");
            }
            else
            {
                // e is decompressed without URL decoding, unlike sb and nid.
                _email = GlobalFactory.Current.Compressor.Decompress(Request.QueryString["e"].ToString());
            }
            if (Request.QueryString["sb"] != null && !string.IsNullOrEmpty(Request.QueryString["sb"].ToString()))
            {
                _subscriptionAliases = encoder.Decode(Request.QueryString["sb"]);
            }
            if (Request.QueryString["nid"] != null && !string.IsNullOrEmpty(Request.QueryString["nid"].ToString()))
            {
                _nid = GlobalFactory.Current.Compressor.Decompress(encoder.Decode(Request.QueryString["nid"]));
            }
        }
    }
}
