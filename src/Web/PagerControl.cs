/*
 * Renders an HTML unordered list of page links for a result set. The constructor derives
 * TotalPages by ceiling division of the item count by the page size. Render then adds previous and
 * next links around a window of numbered links centred on the current page, at most
 * MaximumVisibleItems wide. Every link points at the current URL with its page query value
 * replaced.
 */
using System;
using System.Text;
using System.Web;
using NewsletterStudio.Core.Interfaces;


namespace NewsletterStudio.Web
{
    public class PagerControl
    {

        public long TotalPages { get; set; }

        public long CurrentPage { get; set; }

        public long TotalItems { get; set; }

        public long PageSize { get; set; }

        public int MaximumVisibleItems { get; set; }

        public int ItemsPerSide
        {
            // Half the window width: a width of 20 gives 10 pages on either side.
            get { return MaximumVisibleItems / 2;}
        }

        public PagerControl(long pageSize, int currentPage, long totalItemsCount)
        {
            TotalItems = totalItemsCount;
            CurrentPage = currentPage;
            PageSize = pageSize;
            // Integer division followed by the remainder check below gives ceiling division: 45
            // items at 20 per page give 2, then 3. A PageSize of zero throws
            // DivideByZeroException.
            TotalPages = TotalItems / PageSize;
            MaximumVisibleItems = 20;

            //if the page size does not fit fully in PageSize we add one more page to TotalPage
            if (TotalItems % PageSize != 0)
            {
                TotalPages++;
            }            
        }

        public string Render()
        {
            //dont output a pager if only one page
            if (TotalPages <= 1)
            {
                // Zero or one page produces an empty string rather than an empty list.
                return "";
            }
            
            var bld = new StringBuilder();
            bld.Append("<ul class=\"pager\">");
                        
            //if we are on page higher tann 1 we show the prev button
            if (CurrentPage > 1) {                
                bld.Append(string.Format("<li><a href=\"{0}\">&lt;&lt;</a></li>", GetUrlWithPageValue((CurrentPage - 1).ToString())));
            }

            //figure out where to start        
            var iStart = GetFirstPageToRender();
            var iEnd = GetLastPageToRender(iStart);

            // iEnd is exclusive. When the window is narrower than MaximumVisibleItems, its start
            // moves left, clamped at 1. With 50 pages and current page 45, start 35 and end 51
            // give a width of 16, so start becomes 31 and pages 31 to 50 show.
            if (iEnd - iStart < MaximumVisibleItems)
            {
                iStart -= (MaximumVisibleItems - (iEnd - iStart));
                if (iStart < 1)
                {
                    iStart = 1;
                }
            }
            
            // If the window is still short and more pages exist than fit, the end is extended to
            // the right. With 50 pages and current page 3, start 1 and end 13 give a width of 12,
            // so end becomes 21 and pages 1 to 20 show.
            if (iEnd - iStart < MaximumVisibleItems && TotalPages > MaximumVisibleItems)
            {
                iEnd += (MaximumVisibleItems - (iEnd - iStart));
            }
            
            // The loop stops before iEnd, which is why GetLastPageToRender returns one past the
            // last page to show.
            for (var i = iStart; i < iEnd; i++)
            {
                var htmlClass = (i == CurrentPage) ? "class=\"current\"" : "";
                var url = GetUrlWithPageValue(i.ToString());
                bld.Append(string.Format("<li {0}><a href=\"{1}\">{2}</a></li>", htmlClass, url, i));
            }

            if (CurrentPage < TotalPages)
            {
                bld.Append(string.Format("<li><a href=\"{0}\">&gt;&gt;</a></li>", GetUrlWithPageValue((CurrentPage + 1).ToString())));
            }

            bld.Append("</ul>");
            return bld.ToString();
        }

        private long GetLastPageToRender(long iStart)
        {
            if (TotalPages <= MaximumVisibleItems)
            {
                return TotalPages + 1;
            }
            
            if (TotalPages > MaximumVisibleItems)
            {
                // Near the end, the window is capped at TotalPages + 1 so the last page is still
                // included.
                if (CurrentPage + ItemsPerSide > TotalPages)
                {
                    return TotalPages + 1;
                }
                return CurrentPage + ItemsPerSide;
            }
                
            // The two conditions above cover every value, so execution never reaches this throw.
            throw new Exception("Something went wrong with the pageing.");
        }

        private long GetFirstPageToRender()
        {
            if (TotalPages <= MaximumVisibleItems)
            {
                return 1;
            }

            if (TotalPages > MaximumVisibleItems && CurrentPage == 1)
            {
                return 1;
            }

            if (TotalPages > MaximumVisibleItems && CurrentPage <= ItemsPerSide)
            {
                return 1;
            }

            if (TotalPages > MaximumVisibleItems && CurrentPage > ItemsPerSide)
            {
                // Centres the window on the current page: page 45 with 10 pages per side starts at
                // 35.
                return CurrentPage - ItemsPerSide;
            }

            throw new Exception("Problem with pager, did not handle items per page.");

        }

        public static string GetUrlWithPageValue(string pageValue)
        {   
            var values = System.Web.HttpUtility.ParseQueryString(HttpContext.Current.Request.Url.Query);           
            // Replaces or adds the "page" key while keeping the other query values; the result is
            // a path plus query string without scheme or host.
            values.Set("page", pageValue);
            return string.Format("{0}?{1}", HttpContext.Current.Request.Url.AbsolutePath, values.ToString());
        }
    }
}
