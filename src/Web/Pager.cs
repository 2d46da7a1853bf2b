/*
 * Turns a page size and a 1-based page number into row bounds for paged queries. The page comes
 * either from a constructor argument or from the current request's query string. It is stored
 * zero-based, so Page adds one, and StartRow and EndRow multiply by the zero-based index. With
 * page size 20 and "?page=3", StartRow is 40 and EndRow is 60.
 */
using System;
using NewsletterStudio.Core.Interfaces;

namespace NewsletterStudio.Web
{
    /// <summary>
    /// Pager, Http query pager
    /// </summary>
    public class Pager : IPager
    {
        private int _pageSize;
        private int _page;
        private string[] _queryStringParameters;

        // Default
        //  - queryStringParameterName: "Page", "page", "P", "p"
        public Pager() : this(20) { }

        // Default
        //  - queryStringParameterName: "Page", "page", "P", "p"
        //  - pageSize
        public Pager(int pageSize)
        {
            _pageSize = pageSize;
            _page = 0;
            // The names are tried in this order, and the first parameter present in the query
            // wins.
            _queryStringParameters = new[] { "page", "Page", "p", "P" };
            
            TryFetchPageFromQueryString();
        }

        // Default
        //  - pageSize
        public Pager(string queryStringPatameterName)
        {
            _pageSize = 20; // default page size
            _page = 0;
            // When the parameter is absent, _page stays 0, the first page.
            FetchFromQueryString(queryStringPatameterName);
        }

        public Pager(int pageSize, int page)
        {
            _pageSize = pageSize;
            _page = page;
        }

        public Pager(int pageSize, string queryStringParameterName)
        {
            _pageSize = pageSize;
            // _page is not set before the lookup, so a missing parameter leaves the field's
            // default of 0.
            FetchFromQueryString(queryStringParameterName);
        }

        public int Page
        {
            get { return _page + 1; } // index starting with 1, not 0
        }

        public int PageSize
        {
            get { return _pageSize; }
        }

        public int StartRow
        {
            get { return _pageSize * _page; }
        }

        public int EndRow
        {
            // Always StartRow plus PageSize.
            get { return (_pageSize * _page) + _pageSize; }   
        }

        private void TryFetchPageFromQueryString()
        {   
            foreach(var item in _queryStringParameters)
            {   
                if (FetchFromQueryString(item))
                {
                    break;
                }
            }
        } 

        private bool FetchFromQueryString(string queryStringParameterName)
        {
            // Reads HttpContext.Current, so the constructors that consult the query string need a
            // request. A present but non-numeric value throws. A value of "0" stores -1, which
            // makes StartRow negative.
            if (System.Web.HttpContext.Current.Request.QueryString[queryStringParameterName] != null)
            {
                int page;
                if (!int.TryParse(System.Web.HttpContext.Current.Request.QueryString[queryStringParameterName], out page))
                {
                    throw new ArgumentException("Pagers querystring needs to be numeric");
                }

                // Converts the 1-based query value to the zero-based index used by StartRow.
                _page = page - 1; // normalize
                return true;
            }
            return false;
        }
    }
}
