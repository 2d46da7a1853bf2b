namespace NewsletterStudio.Usercontrols {
    
    
    public partial class CreateSubscription {
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected global::System.Web.UI.WebControls.TextBox txtName;
        protected global::System.Web.UI.WebControls.TextBox Textbox1;
        protected global::System.Web.UI.WebControls.Button btnSubmit;
    }
}
