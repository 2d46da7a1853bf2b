/*
 * Hands out SMTP clients for a sendout, rotating through the configured servers and renewing
 * clients after a number of sends. One client is kept at a time. _sendCountInScope counts
 * GetSmtpClient calls on the current server; when it reaches MessagesBeforeJumpingToNextServer,
 * the client is disposed and the next server is used. Separately, a client whose own SendCount
 * reaches EmailsBeforeReInstantiateResources is replaced on the same server. With no servers
 * configured, a default client is created instead.
 */
using System.Net;
using NewsletterStudio.Bll.Configuration;

namespace NewsletterStudio.Services.Mail
{
    public class SmtpClientFactory
    {
        private readonly ConfigurationOutgoingEmailElement _config;
        private ISmtpClient _currentClient;
        private int _serverIndex;
        private int _sendCountInScope;

        public int EmailsBeforeReInstantiateResources { get; set; }

        public SmtpClientFactory(ConfigurationOutgoingEmailElement config)
        {
            _config = config;
            EmailsBeforeReInstantiateResources = 10;
        }

        #region static methods

        private static ISmtpClient GetNewInstance()
        {
            return new NsSmtpClient();
        }

        #endregion

        public ISmtpClient GetSmtpClient()
        {
            if (_currentClient == null)
            {
                // Only the very first call takes this branch, and it always starts on server 0.
                _currentClient = _config.SmptServers.Count == 0 
                                     ? GetNewInstance() 
                                     : GetClientFromServerConfig(_config.SmptServers[0]);

                _sendCountInScope++;
                return _currentClient;
            }

            // With a limit of 3 and two servers, calls 1 to 3 use server 0. Call 4 finds the count
            // at 3, disposes, moves to index 1, resets the count and creates a client for server
            // 1.
            if (_sendCountInScope >= _config.MessagesBeforeJumpingToNextServer)
            {
                _currentClient.Dispose();
                _currentClient = null;

                _serverIndex = GetNextServerIndex(_serverIndex);
                _sendCountInScope = 0;
            }

            // The scope count is not reset here, so server rotation continues on its own schedule.
            if (_currentClient != null && _currentClient.SendCount >= EmailsBeforeReInstantiateResources)
            {
                _currentClient.Dispose();
                _currentClient = null;
            }

            if (_currentClient == null)
            {
                _currentClient = _config.SmptServers.Count == 0
                                     ? GetNewInstance()
                                     : GetClientFromServerConfig(_config.SmptServers[_serverIndex]);
            }

            _sendCountInScope++;
            return _currentClient;
        }

        private int GetNextServerIndex(int fromIndex)
        {
            // With one server the index stays put; otherwise it wraps, so with 3 servers index 2
            // goes to 0.
            if (_config.SmptServers.Count == 1)
            {
                return fromIndex;
            }

            return fromIndex == _config.SmptServers.Count - 1 ? 0 : fromIndex + 1;
        }

        private static ISmtpClient GetClientFromServerConfig(ConfigurationSmtpServerElement server)
        {
            var client = GetNewInstance();
            if (!string.IsNullOrEmpty(server.Host))
            {
                client.Host = server.Host;
                client.EnableSsl = server.EnableSsl;

                if (server.Port > 0)
                {
                    client.Port = server.Port;
                }

                if (!string.IsNullOrEmpty(server.Username))
                {
                    client.Credentials = new NetworkCredential(server.Username, server.Password);
                }

                return client;
            }

            // A server entry without a host yields null instead of a client.
            return null;
        }
    }
}
