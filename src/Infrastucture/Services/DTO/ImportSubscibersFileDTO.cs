/*
 * Holds an uploaded import file's stream, an import type code and the id of the target mailing
 * list.
 */
using System.IO;

namespace NewsletterStudio.Infrastucture.Services.DTO
{
    public class ImportSubscibersFileDTO
    {
        public FileStream FileStream { get; set; }
        public int ImportSubscribersType { get; set; }
        public int MailingListId { get; set; }
    }
}
