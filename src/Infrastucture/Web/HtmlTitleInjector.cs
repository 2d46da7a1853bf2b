/*
 * Inserts markup right after the first occurrence of an opening tag, which is used to add a title
 * to HTML that lacks one. Inject edits the string through its ref parameter and reports whether
 * the tag was found. InjectTitle calls it first on <head> and, if that fails, wraps the title in a
 * new head placed after <html>.
 */
using System;

namespace NewsletterStudio.Infrastucture.Web
{
    public class HtmlTitleInjector
    {
        public bool Inject(string tagName, string injectContent, ref string orginalContent)
        {
            // A bare name becomes a tag, so "head" turns into "<head>". Only this exact text
            // matches, so a tag with attributes, such as <head id="x">, is not found.
            if (!tagName.StartsWith("<") || !tagName.EndsWith(">"))
                tagName = string.Format("<{0}>", tagName);

            if (orginalContent.Contains(tagName))
            {
                var head = orginalContent.Substring(0, orginalContent.IndexOf(tagName) + tagName.Length);
                var end = orginalContent.Substring(head.Length, orginalContent.Length - head.Length);
                orginalContent = head + injectContent + end;

                return true;
            }
            return false;
        }

        public string InjectTitle(string title, ref string html)
        {
            if (!html.Contains("<title>"))
            {
                var injectContent = "<title>" + title + "</title>";
                if (!Inject("head", injectContent, ref html))
                {
                    injectContent = "<head>" + injectContent + "</head>";
                    // If <html> is missing as well, html is returned unchanged.
                    this.Inject("html", injectContent, ref html);
                } 
            }
            return html;
        }
    }
}
