/*
 * Reads a POP3 mailbox of bounce messages over a plain TCP connection and drives their handling.
 * The calls run in this order: connect, log in, then LIST to build the message list. For each
 * message it then sends RETR, parses the text through Pop3BounceMessage, raises ProcessEmail, and
 * sends DELE if the handler asked for deletion; CommitAndQuit ends with QUIT. Loggon and PullList
 * each run the earlier step themselves when it has not run, and TotalBounceEmails and
 * StartProcessBounces pull the list on first use. Every command shares one socket, stream and
 * reader, so each command must be followed by reading exactly its reply.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace NewsletterStudio.Services.Mail
{
    internal class Pop3BounceMailConnector : IMailConnector
    {
        private TcpClient _tcpClient;
        private NetworkStream _netStream;
        private StreamReader _strReader;
        /// <summary>
        /// Set once PullList has read the whole LIST reply; it guards the lazy pulls in
        /// TotalBounceEmails and StartProcessBounces.
        /// </summary>
        private bool listPulled;

        public event ProcessEmailEventHandler ProcessEmail;

        public string Host { get; set; }
        public int Port { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public bool IsLoggedin { get; set; }
        /// <summary>
        /// Counts only messages for which DELE was sent.
        /// </summary>
        public int ProcessedEmails { get; internal set; }
        public int TotalBounceEmails
        {
            get
            {
                if (!listPulled) PullList();
                return _emails.Count;
            }
        }

        /// <summary>
        /// PullList fills this with one undownloaded entry per LIST line, and DownloadMessage fills
        /// in their bodies in place. CommitAndQuit sets it to null.
        /// </summary>
        private List<IBounceMessage> _emails = new List<IBounceMessage>();

        
        public Pop3BounceMailConnector(string host, int port)
        {
            this.Host = host;
            this.Port = port;
        }

        public bool Connect()
        {
            _tcpClient = new TcpClient(Host, Port);
            _netStream = _tcpClient.GetStream();
            _strReader = new StreamReader(_netStream);

            return _tcpClient.Connected;
        }

        public bool Loggon()
        {
            if (_tcpClient == null) { Connect(); }
            // IsLoggedin is set before the exchange and reset only when the reply to PASS contains
            // ERR (as in -ERR). A later call after a successful login therefore sends nothing.
            if(!IsLoggedin) 
            {
                IsLoggedin = true;
                // The greeting and the USER reply are only echoed to the console, but they must
                // still be read so the PASS reply is the next line.
                Console.WriteLine(_strReader.ReadLine());
                SendToClient("USER " + User);
                Console.WriteLine(_strReader.ReadLine());
                SendToClient("PASS " + Password);
                if (_strReader.ReadLine().Contains("ERR")) { IsLoggedin = false; }

            }
            return IsLoggedin;
        }

        public void PullList()
        {
            if (_tcpClient == null) { Connect(); }
            // A failed login stops the pull with an exception that names the mailbox and host.
            if (!Loggon()) throw new InvalidOperationException("Could not log in to the bounce mailbox " + User + " on " + Host);
            SendToClient("LIST");

            // Skips the +OK status line; entries follow one per line until a line holding a single
            // dot.
            _strReader.ReadLine();
            bool endOfReply = false;
            while (!endOfReply)
            {
                var line = _strReader.ReadLine();
                if (line == ".") {
                    endOfReply = true;
                }
                else if(!string.IsNullOrEmpty(line))
                {
                    var pattern = "([\\w]+\\s+)";
                    try
                    {
                        // For an entry "3 1204" the pattern matches "3 ", and Convert.ToInt32
                        // accepts the trailing space, giving id 3. A line whose first token is not
                        // a number is dropped by the empty catch.
                        _emails.Add(Pop3BounceMessage.CreateMessage(Convert.ToInt32(Regex.Match(line, pattern, RegexOptions.IgnoreCase).ToString())));
                    }
                    catch (Exception) { }
                   
                }

            }
            listPulled = true;
        }

        public IBounceMessage DownloadMessage(int id)
        {
            // First throws when the id is not in the list, so PullList must have run.
            var msg = _emails.First(x => x.Id == id);
            if (msg.Downloaded) return msg;

            var sb = new StringBuilder();

            // The loop reads up to the lone-dot terminator. The +OK status line of RETR is read in
            // the same loop and becomes the first line of the raw body.
            SendToClient("RETR " + id);
            bool endOfReply = false;
            while (!endOfReply)
            {
                var line = _strReader.ReadLine();
                if (line == ".")
                {
                    endOfReply = true;
                }
                else
                {
                    sb.AppendLine(line);
                }
            }
            // Parsing fills Subject, ReceiverEmail and BounceType and sets Downloaded, so a second
            // call returns early.
            msg.ProcessRawBody(sb.ToString());
            
            return msg;
        }

        public List<IBounceMessage> StartProcessBounces()
        {
            if (!listPulled) PullList();

            // Requires a current HTTP request. A report table with one row per message is written
            // straight to its response while processing.
            HttpContext.Current.Response.Write("<link rel=\"stylesheet\" href=\"//netdna.bootstrapcdn.com/bootstrap/3.0.3/css/bootstrap.min.css\">");
            HttpContext.Current.Response.Write("<table class=\"table table-striped\">");
            HttpContext.Current.Response.Write("<tr><th>Type</th><th>E-mail</th><th>Subject</th></tr>");

            foreach (var email in _emails)
            {

                if(!email.Downloaded) DownloadMessage(email.Id);

                // Deleted starts false here, so a message is removed only if a handler sets it to
                // true. ProcessEmail is raised without a null check, so a handler must be
                // attached.
                EmailEventArgs e = new EmailEventArgs(){ Message = email, Deleted = false};
                this.ProcessEmail(this, e);

                // Address and subject are HTML-encoded; a null subject is shown as empty.
                HttpContext.Current.Response.Write(String.Format("<tr><td>{0}</td><td>{1}</td><td>{2}</td></tr>", email.BounceType.ToString(), HttpUtility.HtmlEncode(email.ReceiverEmail), HttpUtility.HtmlEncode(email.Subject ?? "")));

                if(e.Deleted)
                { 
                    ProcessedEmails++;
                    // DELE only marks the message; the server removes it when CommitAndQuit sends
                    // QUIT. Its one-line reply is read and discarded to keep the reader in step.
                    SendToClient("DELE " + email.Id);
                    _strReader.ReadLine();
                    email.Deleted = true;
                }
            }

            HttpContext.Current.Response.Write("</table>");
            return _emails;
        }

        private void SendToClient(string command)
        {
            // POP3 commands end in CRLF, and the text goes out as ASCII bytes.
            command += ("\r\n");
            byte[] szData = Encoding.ASCII.GetBytes(command.ToCharArray());
            _netStream.Write(szData, 0, szData.Length);
        }

        /// <summary>
        /// QUIT makes the server apply the DELE marks; the connector cannot be reused afterwards
        /// because the message list is set to null.
        /// </summary>
        public void CommitAndQuit()
        {
            SendToClient("quit");
            _strReader.ReadLine();
            _tcpClient.Close();
            _tcpClient = null;
            _strReader.Dispose();
            _strReader = null;
            _netStream.Dispose();
            _netStream = null;
            _emails = null;
        }

        public void Dispose()
        {
            // Disposing sends QUIT, so any DELE marks are applied here as well.
            this.CommitAndQuit();
        }

    }
}
