/*
 * Finds the charset declared in a meta tag of an HTML string. The page is parsed once, on the
 * first call to HasCharset or GetCharset, and the result is cached in the fields for later calls.
 */
using System;
using System.Text.RegularExpressions;

namespace NewsletterStudio.Infrastucture.Web
{
    public class CharsetParser
    {
        private readonly string _html;
        private string _charset;
        private bool _parsed;
        private bool _hasCharset;

        public CharsetParser(string html)
        {
            this._html = html;
        }

        public bool HasCharset()
        {
            ParseHtml();
            return _hasCharset;
        }

        public string GetCharset()
        {
            ParseHtml();
            return _charset;
        }

        private void ParseHtml()
        {
            if (_parsed)
                return;

            // Because _parsed is set only after this check, every call on an empty or null page
            // throws again.
            if (string.IsNullOrEmpty(_html))
                throw new ArgumentException("Can't parse empty page");

            _parsed = true;
            _hasCharset = false;
            // Matches a meta tag whose first attribute is not name or value, and captures the
            // charset value up to whitespace, a quote, a slash or >. Both <meta charset="utf-8">
            // and content="text/html; charset=ISO-8859-1" yield the bare name. Matching is
            // case-sensitive, and only the first match counts.
            string pattern = @"<meta(?!\s*(?:name|value)\s*=)[^>]*?charset\s*=[\s""']*([^\s""'/>]*)";
            Match m = Regex.Match(_html, pattern);
            if (m.Success)
            {
                _charset = m.Groups[1].Value;
                _hasCharset = true;
            }
        }
    }
}
