/*
 * Implements ISmtpClient without any network traffic: Send ignores the message, sleeps 50 ms and
 * increments SendCount. The connection properties are only stored, and Dispose does nothing.
 */
using System.Net;
using System.Net.Mail;
using System.Threading;

namespace NewsletterStudio.Services.Mail
{
    public class FakeSmtpClient : ISmtpClient
    {
        private int _sendCount;

        public int SendCount
        {
            get { return _sendCount; }
        }
        
        public string Host { get; set; }
        public bool EnableSsl { get; set; }
        public int Port { get; set; }
        public ICredentialsByHost Credentials { get; set; }

        public void Send(MailMessage mail)
        {
            Thread.Sleep(50);
            _sendCount++;
        }

        public void Dispose()
        {
            
        }
    }
}
