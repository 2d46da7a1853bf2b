/*
 * Checks SMTP settings by sending a short test e-mail. TestConnection builds a message from and to
 * the configured test address. It sends the message through an SmtpClient set up from the given
 * host, port, credentials and SSL flag. On failure it returns false and leaves the exception text
 * in Messages. TestAllConfiguredConnections runs that test for each SMTP server in the
 * configuration and adds one message per failing server to the caller's list.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Mail;
using System.Web;

namespace NewsletterStudio.Bll
{
    public class SmtpHelper
    {
        /// <summary>
        /// Holds the text of the last failed test; a later success does not clear it.
        /// </summary>
        public string Messages { get; set; }
        
        public bool TestConnection(string host, int port)
        {
            // Tests without credentials and without SSL.
            return TestConnection(host, port, "", "", false);
        }

        public bool TestConnection(string host, int port, string username, string password, bool ssl)
        {
            try
            {
                using (MailMessage msg = new MailMessage())
                {
                    msg.From = new MailAddress(ConfigManager.NewsletterStudio.OutgoingEmail.SendConnectionTestEmailsTo);
                    msg.To.Add(ConfigManager.NewsletterStudio.OutgoingEmail.SendConnectionTestEmailsTo);
                    msg.Subject = "Newsletter Studio Test";
                    msg.Body =  "This is a Newsletter Studio test e-mail sent to: newsletter@mailtest.example. "+
                                "This mailbox does not exist but the server will not return an error so this will indicate that the "+
                                "SMTP-server is working. If you want to use another email than the defualt one. Please set the "+
                                "/newsletterStudio/outgoingEmail/sendConnectionTestEmailsTo-attritue in /conifg/newsletterStudio.config "+
                                "to the perfered email. \r\n";
                    using (SmtpClient smtpClient = new SmtpClient())
                    {
                        // Without a host, port, SSL and credentials are all ignored, and
                        // SmtpClient keeps its defaults from the mailSettings configuration. A
                        // port of zero or less keeps the default port, and credentials are set
                        // only when a username is given.
                        if (!String.IsNullOrEmpty(host))
                        {
                            smtpClient.Host = host;
                            if (port > 0)
                                smtpClient.Port = port;
                            smtpClient.EnableSsl = ssl;
                            if (!String.IsNullOrEmpty(username))
                                smtpClient.Credentials = new NetworkCredential(username, password);
                        }

                        smtpClient.Send(msg);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any exception ends up here as false, including an unparsable test address, a
                // missing configuration section or a rejected send.
                this.Messages = ex.Message;
                return false;
            }
        }

        public void TestAllConfiguredConnections(ref List<string> errs)
        {
            // Servers are tested one after another, and a failure does not stop the rest. errs
            // must be non-null.
            foreach (NewsletterStudio.Bll.Configuration.ConfigurationSmtpServerElement server in ConfigManager.NewsletterStudio.OutgoingEmail.SmptServers)
            {
                if (!TestConnection(server.Host, server.Port, server.Username, server.Password, server.EnableSsl))
                    errs.Add(string.Format("Could not connect to the SMTP-server with name \"{0}\". Please check your settings.", server.Name) );
            }
        }
    }
}
