/*
 * Appends Google Analytics campaign parameters to a link and strips them off again. GetTrackedUrl
 * requires source, medium and name. It opens the parameters with ? or &, depending on whether the
 * link already has a query string. It adds term and content only when they are set and URL-encodes
 * every value. StripTrackingFromUrl cuts the link at the utm_source parameter.
 */
using System;
using System.Web;
using umbraco;

namespace NewsletterStudio.Bll
{
    // http://www.google.com/support/googleanalytics/bin/answer.py?answer=55578
    public class GAUrlBuilder
    {
        public string Source { get; set; }
        public string Medium { get; set; }
        public string Term { get; set; }
        public string Content { get; set; }
        public string Name { get; set; }

        public GAUrlBuilder(string source, string medium, string name)
        {
            Source = source;
            Medium = medium;
            Name = name;
        }

        /// <summary>
        /// Throws before building anything if any required part is null or empty. Term and Content
        /// are optional.
        /// </summary>
        public string GetTrackedUrl(string url)
        {
            if (String.IsNullOrEmpty(this.Source) || String.IsNullOrEmpty(this.Medium) || String.IsNullOrEmpty(this.Name))
            {
                throw new ArgumentException("Source, Medium and Name are requried");
            }

            // Example: /page?id=1 with source news, medium email and name spring gives
            // /page?id=1&utm_source=news&utm_medium=email&utm_campaign=spring. Only the values are
            // encoded, not the keys.
            bool hasNoQueryString = !url.Contains("?");

            var sb = new System.Text.StringBuilder();
            sb.Append(url);
            sb.Append(EncodeLine((hasNoQueryString ? "?" : "&") + "utm_source", this.Source));
            sb.Append(EncodeLine("&utm_medium", this.Medium));
            if (!String.IsNullOrEmpty(this.Term)) sb.Append(EncodeLine("&utm_term", this.Term));
            if (!String.IsNullOrEmpty(this.Content)) sb.Append(EncodeLine("&utm_content", this.Content));
            sb.Append(EncodeLine("&utm_campaign", this.Name));

            return sb.ToString();
        }

        private static string EncodeLine(string key, string value)
        {
            return String.Format("{0}={1}", key, HttpUtility.UrlEncode(value));
        }

        /// <summary>
        /// Everything from utm_source to the end is dropped, including any parameters after it. If
        /// both forms occur, the &amp;utm_source cut is taken from the original url and wins.
        /// </summary>
        public static string StripTrackingFromUrl(string url)
        {
            string strippedUrl = url;

            if (url.Contains("?utm_source"))
            {
                int index = url.IndexOf("?utm_source");
                strippedUrl = url.Substring(0, index);
            }

            if (url.Contains("&utm_source"))
            {
                strippedUrl = url.Substring(0, url.IndexOf("&utm_source"));
            }

            return strippedUrl;
        }
    }
}
