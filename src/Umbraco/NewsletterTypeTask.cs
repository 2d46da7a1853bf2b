/*
 * Handles Umbraco's legacy delete task for a newsletter. Delete parses the numeric id out of
 * Alias, removes that newsletter through NewsletterService and then opens the newsletterstudio
 * dashboard in the client.
 */
using umbraco;
using umbraco.BasePages;
using umbraco.interfaces;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Infrastucture.Services;

namespace NewsletterStudio.Umbraco
{
    public class NewsletterTypeTask : ITask
    {
        public int TypeID { get; set; }
        public int UserId { set { } }
        public string Alias { get; set; }
        public int ParentID { get; set; }

        public bool Save()
        {
            throw new System.NotImplementedException("Save is not implementet in Umbraco.newsletterTask");
        }

        public bool Delete()
        {
            // Alias is expected to be "newsletter" followed by digits, so "newsletter17" gives 17.
            // Convert.ToInt32 throws a FormatException if any other characters remain after the
            // prefix is removed.
            var id = System.Convert.ToInt32(Alias.Replace("newsletter", ""));

            var newsletterService = new NewsletterService(GlobalFactory.Current.NewsletterRepository);
            newsletterService.RemoveById(id);
            
            BasePage.Current.ClientTools.OpenDashboard("newsletterstudio");
            return true;
        }
    }
}
