/*
 * Builds click statistics from a list of clicked URLs. Each constructor reduces its input to a
 * string array, and Load creates one entry per input URL along with a count of matching URLs.
 * Unsubscribe and newsletter render links are folded into fixed paths, and the current host is
 * stripped from all others. AllClicks therefore holds one entry per occurrence, while
 * DistinctClicks yields the first entry for each distinct resulting URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NewsletterStudio.Core.ViewModels;

namespace NewsletterStudio.Web
{
    public class UrlListParser
    {
        private List<AnalyticsDetailsClickViewModel> _allClicks = new List<AnalyticsDetailsClickViewModel>();

        public IEnumerable<AnalyticsDetailsClickViewModel> AllClicks
        {
            get { return _allClicks; }
        }

        public IEnumerable<AnalyticsDetailsClickViewModel> DistinctClicks
        {
            get
            {
                // Enumeration is deferred, so the result reflects the list at the time it is read.
                // AllClicks is scanned again for each distinct URL.
                foreach (var item in AllClicks.Select(x => x.Url).Distinct())
                {
                    yield return AllClicks.First(x => x.Url == item);
                }
            }
        }

        public UrlListParser(string urls, params char[] splitChars)
        {
            Load(urls, splitChars);
        }

        public UrlListParser(IEnumerable<string> urls)
        {
            Load(urls);
        }

        public UrlListParser(string[] urls)
        {
            Load(urls);
        }

        private void Load(string urls, char[] splitChars)
        {
            // Null, empty or whitespace input leaves the list empty.
            if (urls == null || string.IsNullOrWhiteSpace(urls))
            {
                return;
            }


            // RemoveEmptyEntries drops blanks left by adjacent separators, so "a,,b" split on ','
            // gives two URLs.
            var arrUrls = urls.Split(splitChars, StringSplitOptions.RemoveEmptyEntries);            

            // Input made only of separators leaves no entries and returns early.
            if (!arrUrls.Any())
            {
                return;
            }

            Load(arrUrls);         
        }



        private void Load(IEnumerable<string> urls)
        {
            Load(urls.ToArray());
        }


        private void Load(string[] arrUrls)
        {
            // ToString on a host-only Uri ends in '/', so replacing it with '/' turns an absolute
            // link on this site into a root-relative path.
            var host = Common.CurrentHost.ToString();
            for (var i = 0; i < arrUrls.Count(); i++)
            {
                //Handle different webaddresses i db
                if (arrUrls[i].Contains("unsubscribe.aspx"))
                {
                    _allClicks.Add
                    (
                        new AnalyticsDetailsClickViewModel()
                        {
                            Id = i,
                            Url = "/unsubscribe.aspx",
                            Count = arrUrls.Count(x => x.Contains("unsubscribe.aspx"))
                        });
                }
                else if (arrUrls[i].Contains("newsletterrender.aspx"))
                {
                    _allClicks.Add
                    (
                        new AnalyticsDetailsClickViewModel()
                        {
                            Id = i,
                            Url = "/newsletterrender.aspx",
                            Count = arrUrls.Count(x => x.Contains("newsletterrender.aspx"))
                        });
                }
                else
                {
                    _allClicks.Add
                    (
                        new AnalyticsDetailsClickViewModel()
                        {
                            Id = i,                            
                            Url = arrUrls[i].Replace(host, "/"),
                            Count = arrUrls.Count(x => x == arrUrls[i])
                        });
                }
            }
        }
    }
}
