/*
 * Internal contract holding the host, port, user and password needed to connect to a mail server.
 */
namespace NewsletterStudio.Services.Mail
{
    internal interface IMailConnector
    {
        string Host { get; set; }

        int Port { get; set; }

        string User { get; set; }

        string Password { get; set; }     
    }
}
