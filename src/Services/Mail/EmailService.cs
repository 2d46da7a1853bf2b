/*
 * Declares the handler signature for email processing events, taking the sender and an
 * EmailEventArgs.
 */
using System.Net.Mail;

namespace NewsletterStudio.Services.Mail
{
    public delegate void ProcessEmailEventHandler(object sender, EmailEventArgs e);
}
