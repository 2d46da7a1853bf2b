/*
 * When enabled in configuration, adds Google Analytics tracking to links in the pre-rendered body
 * that point at the current site. Source and medium come from configuration. The name defaults to
 * the newsletter's name unless configuration overrides it. The content value defaults to the email
 * subject.
 */
using System.Text.RegularExpressions;
using NewsletterStudio.Bll;

namespace NewsletterStudio.Services.RenderTasks.Tasks
{
    public class GoogleAnalyticsRenderTask : RenderTask
    {
        /// <summary>
        /// Set in ProcessPreRender and read by the match callback, so it always reflects the
        /// newsletter pre-rendered most recently.
        /// </summary>
        private GAUrlBuilder _urlBuilder;

        public override void ProcessPreRender(RenderResult renderResult, RenderTaskParameters parameters)
        {
            var config = ConfigManager.NewsletterStudio;
            
            //exit if not configured to use this render-task
            if (!config.EnableGoogleAnalyticsTracking)
            {
                return;
            }

            _urlBuilder = new GAUrlBuilder(config.GoogleAnalyticsSource, config.GoogleAnalyticsMedium, parameters.Newsletter.Name);
            
            if (!string.IsNullOrEmpty(config.GoogleAnalyticsName))
            {
                _urlBuilder.Name = config.GoogleAnalyticsName;    
            }

            _urlBuilder.Content = string.IsNullOrEmpty(config.GoogleAnalyticsContent)
                ? parameters.Newsletter.EmailSubject
                : config.GoogleAnalyticsContent;


            Regex regex = new Regex("href=\"(.*?)\"");
            renderResult.MessageBody = regex.Replace(renderResult.MessageBody, GetUrlWithGA);
        }

        private string GetUrlWithGA(Match match)
        {
            string link = match.Groups[1].Value;
            //Only add GA-Tracking when its on the same domain
            if (link.Contains(ProtocolAndHost.ToString()))
            {
                return string.Format("href=\"{0}\"", _urlBuilder.GetTrackedUrl(link));
            }
            else
            {
                return string.Format("href=\"{0}\"", link);
            }
        }
    }
}
