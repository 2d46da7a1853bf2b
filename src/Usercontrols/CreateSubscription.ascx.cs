/*
 * Backs the create-mailing-list dialog. On submit it saves a new list named from the text box,
 * tells the client tree a child was created, closes the modal, and opens that list's subscription
 * page using the list's id as read after the save.
 */
using System;
using System.Web.UI;
using Newtonsoft.Json;
using NewsletterStudio.Infrastucture;

namespace NewsletterStudio.Usercontrols
{
    public partial class CreateSubscription : UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void btnSubmit_Click(object sender, EventArgs e)
        {
            var mailingList = new Core.Model.MailingList();
            mailingList.Name = txtName.Text;

            GlobalFactory.Current.MailingListRepository.Save(mailingList);

            //Save successful -> Now closing the modal..
            umbraco.BasePages.BasePage.Current.ClientTools
                   .ChildNodeCreated()
                   .CloseModalWindow()
                   .ChangeContentFrameUrl(string.Format("{0}/newsletterstudio/pages/subscription.aspx?id={1}", umbraco.GlobalSettings.Path, mailingList.Id));
        }
    }
}
