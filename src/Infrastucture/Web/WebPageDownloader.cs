/*
 * Downloads a page as text and tries to decode it with the right character set. It first reads the
 * body using the charset from the response header, or UTF-8 when there is none. It then looks for
 * a meta charset in the text and, if that names a different charset, requests the URL a second
 * time and decodes the new body with it. Any failure is logged and rethrown as a WebException.
 */
using System.IO;
using System.Net;
using System.Text;

namespace NewsletterStudio.Infrastucture.Web
{
    public class WebPageDownloader
    {
        public string DownloadWebPage(string url)
        {
            var responseData = "";
            try
            {
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
                string charset;
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    charset = response.CharacterSet;
                    // No charset in the response: read as UTF-8, the charset in the html content decides below.
                    var enc = string.IsNullOrEmpty(charset) ? Encoding.UTF8 : Encoding.GetEncoding(charset);

                    using (StreamReader loResponseStream = new StreamReader(response.GetResponseStream(), enc))
                    {
                        responseData = loResponseStream.ReadToEnd();
                        loResponseStream.Close();
                    }
                }

                // An empty body makes CharsetParser throw, so an empty page ends in the catch and
                // surfaces as a WebException.
                var parser = new CharsetParser(responseData);
                // Was the charset defined the information accessible through the web request?
                // If not the charset may be defined in the html content.
                if (parser.HasCharset() && parser.GetCharset() != charset)
                {
                    // The comparison is exact text: a header "UTF-8" and a meta "utf-8" differ, so
                    // the page is fetched again even though the encoding is the same. An unknown
                    // charset name makes GetEncoding throw.
                    var htmlEncoding = Encoding.GetEncoding(parser.GetCharset());
                    // This is a new request, so the body read here can differ from the one that
                    // was parsed above.
                    using (StreamReader loResponseStream = new StreamReader(((HttpWebResponse)WebRequest.Create(url).GetResponse()).GetResponseStream(), htmlEncoding))
                    {
                        responseData = loResponseStream.ReadToEnd();
                        loResponseStream.Close();
                    }
                }
            }
            catch (System.Exception ex)
            {
                umbraco.BusinessLogic.Log.Add(umbraco.BusinessLogic.LogTypes.Error, 0, "Newsletter Studio error in DownloadWebPage()" + ex.InnerException);
                // Callers see only this WebException; its text includes the caught exception's
                // InnerException.
                throw new WebException("Could not load url: " + url + ". Inner exception: " + ex.InnerException);
            }
            return responseData;
        }
    }
}
