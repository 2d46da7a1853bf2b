/*
 * Serves an image that records a receiver opening a newsletter when it loads. The compressed
 * receiver address and newsletter id come from the query string. An open is saved only for a valid
 * address, and only when the repository counts none already. The image is written whether or not
 * anything was tracked, except when e or nid is missing, where an ArgumentException stops the
 * request before any image.
 */
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Infrastucture.Data;
using NewsletterStudio.Infrastucture.Services;
using System;

namespace NewsletterStudio.App_Plugins.NewsletterStudio.Pages.Tracking
{
    public class TrackPixel : System.Web.UI.Page
    {
        private int _newsletterId;
        private string _email;
        private ITrackingItemRepository _trackingItemRepository;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
  

        protected void Page_Load(object sender, EventArgs e)
        {
            _trackingItemRepository = GlobalFactory.Current.TrackingItemRepository;
            ProccessQueryString();
            if (!string.IsNullOrEmpty(_email))
            {
                TrackMailOpened();
            }

            Response.Clear();
            // Base64 image bytes sent as the response body.
            string beaconImage = "R0lGODlhAQABAPcAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAACH5BAEAAP8ALAAAAAABAAEAAAgEAP8FBAA7";
            Response.ContentType = "image/gif";
            // Sent after Clear, so the response holds only the GIF, and End keeps the page from
            // rendering its own markup.
            Response.BinaryWrite(Convert.FromBase64String(beaconImage));
            Response.End();
        }

        private void TrackMailOpened()
        {
            // The count is checked first, so repeated loads of the image by one receiver add no
            // further open rows once CountBy reports the earlier one.
            if (_trackingItemRepository.CountBy(_newsletterId, _email, (int)TrackingType.Open, 5) == 0) //no open count recorded
            {
                //Only register view for valid emails
                if (!Common.IsValidEmail(_email))
                {
                    return;
                }
                var item = new TrackingItem();
                item.TrackingType = (int)TrackingType.Open;
                item.CreatedDate = DateTime.Now;
                item.Email = _email;
                item.NewsletterId = _newsletterId;
                _trackingItemRepository.Save(item);
            }
        }

        private void ProccessQueryString()
        {
            if (Request.QueryString["e"] == null)
            {
                throw new ArgumentException("Can't track click without e-mail (e)");
            }
            if (Request.QueryString["nid"] == null)
            {
                throw new ArgumentException("Can't track click without newsletter id (nid)");
            }
            IUrlEncoder encoder = new HttpUtilityUrlEncoder();
            // e is decoded twice and nid once before decompressing; a value that fails to
            // decompress or parse throws, since nothing here catches it.
            _email = Common.Decompress(encoder.Decode(encoder.Decode(Request.QueryString["e"].ToString())));
            _newsletterId = Convert.ToInt32(Common.Decompress(encoder.Decode(Request.QueryString["nid"])));
        }
    }
}
