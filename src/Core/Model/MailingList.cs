/*
 * Mailing list record, holding just its id and display name.
 */
namespace NewsletterStudio.Core.Model
{    
    public class MailingList
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
