using NewsletterStudio.Core.Model;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Infrastucture.Data;
using NewsletterStudio.Infrastucture.Services;
using System;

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
            if (ProccessQueryString())
            {
                _trackingService.AddTrackingItem(_newsletterId, _email, TrackingType.Click, _urlDecoded);
            }
            if (Request.QueryString["url"] != null)
            {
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

            try
            {
                IUrlEncoder encoder = new HttpUtilityUrlEncoder();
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
    }
}
