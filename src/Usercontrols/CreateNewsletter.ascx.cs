/*
 * Backs the create-newsletter dialog, which makes either a blank newsletter or a copy of an
 * existing one. The nodeId query parameter decides: "rootNewsletters" means a new newsletter, and
 * any other value is read as a newsletter node id whose number names the source to copy. On first
 * load a copy's name is prefilled. On submit the new newsletter is saved, and the client's tree,
 * modal and content frame are updated.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using NewsletterStudio.Bll;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Infrastucture;

namespace NewsletterStudio.Usercontrols
{
    public partial class CreateNewsletter : UserControl
    {
        INewsletterRepository _newsletterRepository = GlobalFactory.Current.NewsletterRepository;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Prefills only on the first request, so a postback keeps the name the user typed.
            if (!Page.IsPostBack)
            {
                if (Request.QueryString["nodeId"] != "rootNewsletters")
                {
                    // "newsletter17" gives 17; Convert.ToInt32 throws a FormatException if other
                    // characters remain.
                    var id = Convert.ToInt32(Request.QueryString["nodeId"].Replace("newsletter", ""));

                    var newsletter = _newsletterRepository.GetById(id);

                    txtName.Text = string.Format("Copy of {0}", newsletter.Name);
                }
            }
        }

        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            var newsletter = new Core.Model.Newsletter();
            newsletter.Name = txtName.Text;

            if(Request.QueryString["nodeId"] != "rootNewsletters")
            {
                var id = Convert.ToInt32(Request.QueryString["nodeId"].Replace("newsletter", ""));

                var copyNewsletter = _newsletterRepository.GetById(id);

                newsletter.MessageBody = copyNewsletter.MessageBody;
                newsletter.EmailSubject = copyNewsletter.EmailSubject;
                newsletter.SkinAlias = copyNewsletter.SkinAlias;
                // When configuration forces the sender defaults, they replace the copied sender;
                // otherwise the source's values are kept. Body, subject and skin are copied in
                // both cases, and the name always comes from the text box.
                newsletter.EmailFrom = ConfigManager.NewsletterStudio.SenderDefaultsForced ? ConfigManager.NewsletterStudio.SenderDefaultEmail : copyNewsletter.EmailFrom;
                newsletter.SenderName = ConfigManager.NewsletterStudio.SenderDefaultsForced ? ConfigManager.NewsletterStudio.SenderDefaultName : copyNewsletter.SenderName;
            }
            else
            {
                // A newsletter created from the root always starts with the configured default
                // sender.
                newsletter.SenderName = ConfigManager.NewsletterStudio.SenderDefaultName;
                newsletter.EmailFrom = ConfigManager.NewsletterStudio.SenderDefaultEmail;
            }

            // The editor URL built below reads newsletter.Id after this save.
            _newsletterRepository.Save(newsletter);

            // Both branches refresh the newsletters root, close the modal and open the editor for
            // the new id; they differ only in whether the refresh or the close is called first.
            if (Request.QueryString["nodeId"].ToString() == "rootNewsletters")
            {
                //Save successful -> Now closing the modal..
                umbraco.BasePages.BasePage.Current.ClientTools.RefreshTree("rootNewsletters")
                       .CloseModalWindow()
                       .ChangeContentFrameUrl(string.Format("{0}/newsletterstudio/pages/Newsletter.aspx?id={1}", umbraco.GlobalSettings.Path, newsletter.Id));
            }
            else
            {
                //Save successful -> Now closing the modal..
                umbraco.BasePages.BasePage.Current.ClientTools.CloseModalWindow()
                        .RefreshTree("rootNewsletters")
                        .ChangeContentFrameUrl(string.Format("{0}/newsletterstudio/pages/Newsletter.aspx?id={1}", umbraco.GlobalSettings.Path, newsletter.Id));
            }
        }
    }
}
