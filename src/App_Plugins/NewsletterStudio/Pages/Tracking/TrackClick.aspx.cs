/*
 * Records a click on a newsletter link, then sends the visitor on to the link's target. The query
 * string carries the target url, plus the receiver address and newsletter id in compressed form.
 * If any of these is missing or fails to decode, nothing is recorded and there is no redirect. The
 * click is saved before the link check, so a valid query string is tracked even when the target is
 * not followed.
 */
using NewsletterStudio.Core.Model;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Infrastucture.Data;
using NewsletterStudio.Infrastucture.Services;
using NewsletterStudio.Services.RenderTasks;
using System;
using System.Net.Mail;

namespace NewsletterStudio.App_Plugins.NewsletterStudio.Pages.Tracking
{
    public class TrackClick : System.Web.UI.Page
    {
        private int _newsletterId;
        private string _urlDecoded;
        private string _email;
        private TrackingService _trackingService;
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            _trackingService = new TrackingService(GlobalFactory.Current.TrackingItemRepository);
            bool okToTrack = ProccessQueryString();
            if (okToTrack)
            {
                _trackingService.AddTrackingItem(_newsletterId, _email, TrackingType.Click, _urlDecoded);
            }
            if (Request.QueryString["url"] != null && okToTrack && IsLinkOfTheNewsletter())
            {
                // Rendered bodies may escape ampersands in links, so "a?x=1&amp;y=2" is sent on as
                // "a?x=1&y=2".
                Response.Redirect(_urlDecoded.Replace("&amp;", "&"));
            }
        }

        //Proccesses the querystring. The result tells us if this is a click on a real newsletter or a test message
        private bool ProccessQueryString()
        {
            bool okToTrack = true;
            if (Request.QueryString["e"] == null)
            {
                okToTrack = false;
            }
            if (Request.QueryString["nid"] == null)
            {
                okToTrack = false;
            }
            if (Request.QueryString["url"] == null)
            {
                okToTrack = false;
            }

            // A missing key makes ToString throw on null here, and the catch turns that into false
            // as well.
            try
            {
                IUrlEncoder encoder = new HttpUtilityUrlEncoder();
                // url is decoded only once.
                _urlDecoded = encoder.Decode(Request.QueryString["url"].ToString());
                _email = Common.Decompress(encoder.Decode(encoder.Decode(Request.QueryString["e"].ToString())));
                _newsletterId = Convert.ToInt32(Common.Decompress(encoder.Decode(encoder.Decode(Request.QueryString["nid"])))); //note double decode, because of a "bug" in IE9 that decode the query string
            }
            catch (Exception)
            {
                okToTrack = false;
            }

            return okToTrack;
        }

        //Only a link that the newsletter, as sent to this receiver, holds is followed, so the page sends no one to another site.
        private bool IsLinkOfTheNewsletter()
        {
            try
            {
                var newsletter = GlobalFactory.Current.NewsletterRepository.GetById(_newsletterId);
                var trackingItem = GlobalFactory.Current.EmailTrackingItemRepository.GetBy(_email, _newsletterId);
                string body = new RenderEngine(newsletter).Render(trackingItem, new MailMessage()).MessageBody;
                // The re-encoded url must be followed by a closing quote, so it matches a whole
                // link value and not the prefix of a longer one.
                return body.Contains("url=" + new HttpUtilityUrlEncoder().Encode(Request.QueryString["url"]) + "\"");
            }
            catch (Exception)
            {
                // no such newsletter, or it was not sent to this receiver
                return false;
            }
        }
    }
}
