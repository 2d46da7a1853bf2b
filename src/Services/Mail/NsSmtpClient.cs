/*
 * Wraps System.Net.Mail.SmtpClient behind ISmtpClient and forwards Host, EnableSsl, Port and
 * Credentials to it. SendCount counts completed sends. SmtpClientFactory reads that count to
 * decide when to replace the client.
 */
using System.Net;
using System.Net.Mail;

namespace NewsletterStudio.Services.Mail
{
    public class NsSmtpClient : ISmtpClient
    {
        private SmtpClient _client = new SmtpClient();
        private int _sendCount;

        public int SendCount { get { return _sendCount; } }

        public string Host
        {
            get { return _client.Host; }
            set { _client.Host = value; }
        }

        public bool EnableSsl
        {
            get { return _client.EnableSsl; }
            set { _client.EnableSsl = value; }
        }

        public int Port
        {
            get { return _client.Port; }
            set { _client.Port = value; }
        }

        public ICredentialsByHost Credentials
        {
            get { return _client.Credentials; }
            set { _client.Credentials = value; }
        }

        public void Send(MailMessage mail)
        {
            _client.Send(mail);
            // The count rises only after the inner Send returns, so a send that throws is not
            // counted.
            _sendCount++;
        }

        public void Dispose()
        {
            _client.Dispose();
            // After Dispose the inner client is null, so any later property access or Send throws
            // NullReferenceException.
            _client = null;
        }
    }
}
