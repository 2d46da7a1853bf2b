/*
 * Describes one bounce message: its id, receiver, subject and raw body, its bounce type, download
 * and deletion flags, and a method that processes raw body text.
 */
namespace NewsletterStudio.Services.Mail
{
    public interface IBounceMessage
    {
        int Id { get; set; }

        string ReceiverEmail { get; set; }

        string Subject { get; set; }

        bool Deleted { get; set; }

        bool Downloaded { get; set; }

        string RawBody { get; set; }

        BounceType BounceType { get; set; }

        void ProcessRawBody(string rawBody);
    }
}
