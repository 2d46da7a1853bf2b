/*
 * Reads bounce messages from a POP3 mailbox and turns each hard bounce into data changes: the
 * receiver's email tracking items get the error status and the subscriber is marked bounced.
 * Page_Load fills the two repository fields before calling StartHandleBounces, which relies on
 * them, and it calls it only when bounce management is enabled. Messages are wrapped in
 * MessageLoopObject so each one is flagged once looked at, and changes are committed in batches of
 * up to 200. The mailbox is closed with CommitAndQuit only after all batches and the unsubscribe
 * step.
 */
using NewsletterStudio.Bll;
using NewsletterStudio.Bll.Configuration;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Services.Mail;
using System;
using System.Collections.Generic;
using System.Linq;
using umbraco.BusinessLogic;

namespace NewsletterStudio.App_Plugins.NewsletterStudio.Pages
{
    public class HandleBounces : System.Web.UI.Page
    {
        private ISubscriberRepository _subscriberRepository;
        private IEmailTrackingItemRepository _emailTrackingItemRepository;
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            _subscriberRepository = GlobalFactory.Current.SubscriberRepository;
            _emailTrackingItemRepository = GlobalFactory.Current.EmailTrackingItemRepository;

            if (ConfigManager.NewsletterStudio.BounceManagement.Enabled)
            {
                StartHandleBounces();
            }
        }


        public void StartHandleBounces()
        {
            ConfigurationBounceManagement settings = ConfigManager.NewsletterStudio.BounceManagement;
            
            // A port of 0 means none was configured, so the standard POP3 port 110 is used.
            int port = settings.Port == 0 ? 110 : settings.Port;
            var mail = new Pop3BounceMailConnector(settings.Host, port);
            mail.User = settings.Username;
            mail.Password = settings.Password;
            mail.Connect();
            // Attached before StartProcessBounces runs; it marks every message it receives as
            // deleted, whether or not that message turns out to be a hard bounce.
            mail.ProcessEmail += (object s, EmailEventArgs args) =>
            {
                args.Deleted = true;
            };
            Log.Add((LogTypes)Enum.Parse(typeof(LogTypes), "Debug"), 0, "Newsletter: Bounce process start");
            // ToList reads the messages once, so the batch loop below works on this fixed list.
            var mailObjects = mail.StartProcessBounces().Select(item => new MessageLoopObject(item)).ToList();
            Log.Add((LogTypes)Enum.Parse(typeof(LogTypes), "Debug"), 0, "Newsletter: Bounce process ended, starting sql-querys with trackingitems-table. Message list-count: " + mailObjects.Count);
            bool fetch = true;
            int handled = 0;

            List<string> committList = new List<string>();

            while (fetch)
            {
                // Takes up to 200 items not yet handled, so 450 messages give three rounds of 200,
                // 200 and 50.
                foreach (var x in mailObjects.Where(x => x.Handled == false).Take(200))
                {

                    if (!string.IsNullOrEmpty(x.Message.ReceiverEmail) && x.Message.BounceType == BounceType.HardBounce)
                    {
                        committList.Add(x.Message.ReceiverEmail);
                        handled = handled + 1;
                    }
                    else
                    {
                        Log.Add((LogTypes)Enum.Parse(typeof(LogTypes), "Debug"), 0, "Newsletter: Could not process item. Reciver: " + x.Message.ReceiverEmail + ", type: " + x.Message.BounceType);
                    }
                    // Every item is flagged, committed or not, so each one is taken once and the
                    // while loop can end.
                    x.Handled = true;
                }
                if (committList.Any())
                {
                    Log.Add((LogTypes)Enum.Parse(typeof(LogTypes), "Debug"), 0, "Newsletter: Commiting error list of " + committList.Count + " hard bounces.");
                    _emailTrackingItemRepository.SetStatus(committList, "BounceHandler: Hard Bounce", (int)EmailTrackingStatus.Error);
                    _subscriberRepository.SetAsBounced(committList);
                    Log.Add((LogTypes)Enum.Parse(typeof(LogTypes), "Debug"), 0, "Newsletter: Done committing changes.");
                }

                committList.Clear();
                fetch = mailObjects.Where(x => x.Handled == false).Count() > 0;
            }

            if (ConfigManager.NewsletterStudio.SendFailuresBeforeUnsubscribingSubscriber > 0)
            {
                // Passes the configured failure count to the repository; a value of 0 or less
                // skips this step.
                _subscriberRepository.SetAsUnsubscribed(ConfigManager.NewsletterStudio.SendFailuresBeforeUnsubscribingSubscriber);
            }
            // handled counts only hard bounces, not every message that was marked deleted.
            Log.Add((LogTypes)Enum.Parse(typeof(LogTypes), "Debug"), 0, "Newsletter: Done deleting, closing connection to pop3. Removed emails: " + handled + " of " + mailObjects.Count + " emails");
            mail.CommitAndQuit();
        }
        
    }

    /// <summary>
    /// Pairs a bounce message with the flag the batch loop sets once the message has been looked
    /// at; new objects start unhandled.
    /// </summary>
    public class MessageLoopObject
    {
        public IBounceMessage Message { get; set; }
        public bool Handled { get; set; }
        public MessageLoopObject(IBounceMessage mess)
        {
            Handled = false;
            Message = mess;
        }


    }
}
