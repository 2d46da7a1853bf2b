/*
 * Wraps SMTP sending behind a disposable interface, with write-only credentials and a SendCount
 * that callers can read but not set.
 */
using System;
using System.Net;
using System.Net.Mail;

namespace NewsletterStudio.Services.Mail
{
    public interface ISmtpClient : IDisposable
    {
        string Host { get; set; }

        bool EnableSsl { get; set; }

        int Port { get; set; }

        ICredentialsByHost Credentials { set; }

        int SendCount { get; }

        void Send(MailMessage mail);
    }
}
