/*
 * Copies a mailing list's Id and Name into a new view model; a null model throws when its Id is
 * read.
 */
using NewsletterStudio.Core.Model;

namespace NewsletterStudio.Core.ViewModels.Extensions
{
    public static class MailingListExtensions
    {        
        public static MailingListViewModel ToViewModel(this MailingList model)
        {
            return new MailingListViewModel()
            {
                Id = model.Id,
                Name = model.Name
            };
        }
    }
}
