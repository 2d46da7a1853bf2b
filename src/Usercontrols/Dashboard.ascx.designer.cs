namespace NewsletterStudio.Usercontrols {
    
    
    public partial class Dashboard {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl header;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divShowProgress;

        protected global::System.Web.UI.WebControls.ListView lwInProgress;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divShowDraft;

        protected global::System.Web.UI.WebControls.ListView rptUnsent;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divShowSent;

        protected global::System.Web.UI.WebControls.Repeater rptLatestSent;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divFirstTime;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divTrial;
    }
}
