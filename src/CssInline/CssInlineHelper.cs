using PreMailer.Net;

namespace NewsletterStudio.CssInline
{
    /// <summary>
    /// Moves the rules of the message's style blocks into style attributes, which e-mail clients keep.
    /// The work is done by the PreMailer.Net library.
    /// </summary>
    public class CssInlineHelper
    {
        public string InlineCss(string html)
        {
            return PreMailer.Net.PreMailer.MoveCssInline(html, true).Html;
        }
    }
}
