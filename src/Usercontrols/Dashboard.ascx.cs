/*
 * Fills the Newsletter Studio dashboard on first load. It records an application start, shows a
 * version header with a trial notice when the license is a trial, and binds draft, sent and
 * in-progress newsletters from NewsletterService. When all three lists are empty, a first-time
 * panel replaces the draft and sent sections. Public helpers return a newsletter's open percentage
 * and iframe URLs built from the product and Umbraco versions.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using NewsletterStudio.Bll;
using NewsletterStudio.Core.Extensions;
using NewsletterStudio.Infrastucture.Services;

namespace NewsletterStudio.Usercontrols
{
    public partial class Dashboard : UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Tracking and data binding happen only on the first request and not on postbacks.
            if (!Page.IsPostBack)
            {
                var tracker = new Infrastucture.Tracking.TrackingManager();
                tracker.TrackApplicationStart();


                var version = Helper.GetNewsletterStudioVersionAsString();
                if (Web.Licensing.LicenseManager.Current.IsTrial())
                {
                    header.InnerText = string.Format("Newsletter Studio v{0} (trial-mode)", version);
                    divTrial.Visible = true;
                }
                else
                {
                    header.InnerText = string.Format("Newsletter Studio v{0}", version);
                }

                var newsletterService = new NewsletterService(Infrastucture.GlobalFactory.Current.NewsletterRepository);

                // The controls are bound before the checks below, so their Items.Count reflects
                // the bound rows.
                rptUnsent.DataSource = newsletterService.GetDraft();
                rptUnsent.DataBind();

                rptLatestSent.DataSource = newsletterService.GetSent();
                rptLatestSent.DataBind();

                // The in-progress section is shown only when at least one newsletter is returned
                // as in progress.
                var inProgressList = newsletterService.GetInProgress();
                if (inProgressList.Count() > 0)
                {
                    divShowProgress.Visible = true;

                    lwInProgress.DataSource = inProgressList;
                    lwInProgress.DataBind();

                }
                else
                {
                    divShowProgress.Visible = false;
                }

                // The first-time panel appears only when nothing is in progress, drafted or sent;
                // otherwise the draft and sent sections keep the visibility set in markup.
                if (!inProgressList.Any() && rptUnsent.Items.Count == 0 && rptLatestSent.Items.Count == 0)
                {
                    divShowDraft.Visible = false;
                    divShowSent.Visible = false;

                    divFirstTime.Visible = true;
                }
            }
        }

        /// <summary>
        /// Builds a new AnalyticsService from the three repositories on each call and returns its
        /// open percentage for the given newsletter.
        /// </summary>
        public decimal GetOpenPercent(int newsletterId)
        {
            var analyticsService = new AnalyticsService(Infrastucture.GlobalFactory.Current.AnalyticsRepository, Infrastucture.GlobalFactory.Current.AnalyticsDetailsRepository, Infrastucture.GlobalFactory.Current.NewsletterRepository);

            return analyticsService.GetOpenPercent(newsletterId, 0);
        }

        /// <summary>
        /// Creates the URL for the iframe used to promote upgrading the product based on the current version of Helper.GetNewsletterStudioVersionAsString() and Umbraco
        /// </summary>
        /// <returns>New URL</returns>
        public string GetIframeUpgradeUrl()
        {
            var urlFormat = "http://www.vendor-site.example/remotepages/dashboard-upgrade/?nsv={0}&umbv={1}";
            // Fills the two placeholders with the product version string and the display text of
            // the current Umbraco version.
            var url = string.Format(urlFormat, Helper.GetNewsletterStudioVersionAsString(), new UmbracoUtilityFacade().GetCurrentUmbracoVersion.AsDisplayText(3));

            return url;
        }

        /// <summary>
        /// Creates the URL for the iframe used to promote purchasing the product based on the current version of Helper.GetNewsletterStudioVersionAsString() and Umbraco
        /// </summary>
        /// <returns>New URL</returns>
        public string GetIframeDashboardNewInstallUrl()
        {
            var urlFormat = "http://www.vendor-site.example/remotepages/dashboard-new-installs/?nsv={0}&umbv={1}";
            // Uses the same placeholder pattern as the upgrade URL; only the remote page differs.
            var url = string.Format(urlFormat, Helper.GetNewsletterStudioVersionAsString(), new UmbracoUtilityFacade().GetCurrentUmbracoVersion.AsDisplayText(3));

            return url;
        }
    }
}
