/*
 * Runs the sendout of one newsletter on a background thread. Start loads the newsletter, skips it
 * if already sent, pre-renders it, lets SendningInitializing handlers cancel, and then starts
 * SendEmails. SendEmails creates tracking items on the first run and lets Sending handlers cancel.
 * It then dequeues items in batches of 20, renders and sends each one, and records successes and
 * failures until no unsent item remains or Stop sets ShouldStop. Static events let other code
 * cancel or observe each stage. SendNewsLetterServiceFactory keeps one service per newsletter id,
 * so Start and Stop reach the same thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Threading;
using NewsletterStudio.Bll;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Core.Interfaces.Services;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Infrastucture.Events;
using NewsletterStudio.Services.RenderTasks;
using NewsletterStudio.Services.SendoutProviders;
using NewsletterStudio.Web.Licensing;
using umbraco.BusinessLogic;

namespace NewsletterStudio.Services
{
    public class SendNewsletterService
    {
        public int NewsletterId { get; private set; }
        /// <summary>
        /// Polled after every message and at the end of every batch; SendEmails also sets it itself
        /// when nothing is left to send.
        /// </summary>
        public bool ShouldStop { get; set; }
        /// <summary>
        /// Read from the license at construction and handed to EmailTrackingItemService when
        /// tracking items are created.
        /// </summary>
        public bool TrialMode { get; set; }

        private Thread _senderThread;
        private RenderEngine _renderEngine;
        private ILocalizationService _localization { get; set; }
        /// <summary>
        /// Filled once in the constructor with the two texts that SendEmails formats into error
        /// messages.
        /// </summary>
        public Dictionary<string, string> localizedStrings { get; set; }
       
        public static event EventHandler<NewsletterSendningInitializingEventArgs> SendningInitializing;
        public static event EventHandler<NewsletterSendingEventArgs> Sending;
        public static event EventHandler<NewsletterSentEventArgs> Sent;

        public static event EventHandler<NewsletterSendingUniqueEventArgs> SendingUnique;
        public static event EventHandler<NewsletterSentUniqueEventArgs> SentUnique;
       

        public SendNewsletterService(int newsletterId)
        {
            this.NewsletterId = newsletterId;
            this.ShouldStop = false;
            this.TrialMode = LicenseManager.Current.IsTrial();

            this._localization = GlobalFactory.Current.LocalizationService;
            this.localizedStrings = new  Dictionary<string, string>();
            localizedStrings.Add("ns_canceledBy3rdPartyExtention", _localization.Get("ns_canceledBy3rdPartyExtention"));
            localizedStrings.Add("ns_errorMessageNoSubscribersInMailingLists", _localization.Get("ns_errorMessageNoSubscribersInMailingLists"));
        }

        public void Start()
        {
            // A finished thread is dropped so the service can run again; while a thread is alive,
            // Start does nothing.
            if (_senderThread != null && !_senderThread.IsAlive)
            {
                _senderThread = null;
            }

            if (_senderThread == null)
            {
                INewsletterRepository repo = GlobalFactory.Current.NewsletterRepository;
                Newsletter model = repo.GetById(NewsletterId);
               
                // A newsletter already marked Sent is never sent again.
                if (model.Status == (int)NewsletterStatuses.Sent)
                {
                   return;
                }

                _renderEngine = new RenderEngine(model);
                // The render engine is built and pre-rendered on the calling thread, before the
                // cancel event. SendEmails reuses it for every message.
                _renderEngine.PreRender();

                // Reset here because an earlier Stop, or the end of an earlier run, leaves it
                // true.
                ShouldStop = false;

                if (SendningInitializing != null)
                {
                    var e = new NewsletterSendningInitializingEventArgs();
                    e.Newsletter = model;

                    SendningInitializing(this, e);
                    if (e.Cancel)
                    {
                        // The handler's CancelMessage is placed into the localized text, and the
                        // newsletter is saved with Error status; no thread is started.
                        model.ErrorMessage = string.Format(localizedStrings["ns_canceledBy3rdPartyExtention"], e.CancelMessage);
                        model.Status = (int)NewsletterStatuses.Error;
                        repo.Save(model);
                        return;
                    }
                }


                _senderThread = new Thread(SendEmails);
                // A background thread does not keep the process alive once other threads end.
                _senderThread.IsBackground = true;
                _senderThread.Start();
            }
        }

        public void Stop()
        {
            if (_senderThread != null)
            {
                // This only requests a stop. The thread finishes the current message and that
                // batch's bookkeeping, then leaves the loop.
                ShouldStop = true;
            }
        }

        public void SendEmails()
        {
            INewsletterRepository newsletterRepo = GlobalFactory.Current.NewsletterRepository;
            IEmailTrackingItemRepository trackingItemRepo = GlobalFactory.Current.EmailTrackingItemRepository;
            ISubscriberRepository subscriberRepo = GlobalFactory.Current.SubscriberRepository;
            bool isSent = false;
            // This copy has its status saved at the start and end of the run; each batch reloads
            // its own copy for sending.
            Newsletter newsletter = newsletterRepo.GetById(NewsletterId);

            try
            {
                // Tracking items are created only once. After a stop, Initialized is true and the
                // remaining items are reused.
                if (!newsletter.Initialized)
                {
                    newsletter.Status = (int)NewsletterStatuses.Initializing;
                    newsletterRepo.Save(newsletter);

                    var trackingService = new EmailTrackingItemService(newsletter){ TrialMode = TrialMode };
                    trackingService.CreateTrackingItems();
                }
                // Counts the newsletter's tracking items; zero ends the run with the
                // no-subscribers error.
                var emailsLeft = trackingItemRepo.CountBy(newsletter.Id);

                if (emailsLeft > 0)
                {
                   var cancelAfterInit = false;
                   var e = new NewsletterSendingEventArgs();
                   if(Sending != null)
                   {
                       e.Newsletter = newsletter;
                       e.ReceiversCount = emailsLeft;
                       Sending(this, e);
                       // Cancel is read only when a handler is attached; otherwise it stays false.
                       cancelAfterInit = e.Cancel;
                   }

                   if (cancelAfterInit == false)
                   {
                       newsletter.Initialized = true;
                       newsletter.Status = (int)NewsletterStatuses.Sending;
                       newsletterRepo.Save(newsletter);
                   }
                   else
                   {
                       // A cancel here removes the tracking items and clears Initialized, so the
                       // next Start builds them again.
                       trackingItemRepo.RemoveByNewsletterId(newsletter.Id);

                       newsletter.Initialized = false;
                       newsletter.Status = (int)NewsletterStatuses.Error;
                       newsletter.ErrorMessage = string.Format(localizedStrings["ns_canceledBy3rdPartyExtention"], e.CancelMessage);
                       newsletterRepo.Save(newsletter);
                       
                       return;
                   }

                }
                else
                {
                    newsletter.Status = (int)NewsletterStatuses.Error;
                    newsletter.ErrorMessage = localizedStrings["ns_errorMessageNoSubscribersInMailingLists"];
                    newsletterRepo.Save(newsletter);
                    return;
                }

                var bounceManagementSettings = ConfigManager.NewsletterStudio.BounceManagement;
                // One provider is kept for the whole run, so its client rotation and throttling
                // state carry across batches.
                SendoutProviderBase sendoutProvider = new SmtpSendoutProvider();
                List<EmailTrackingItem> succesfullySentTackingItems = new List<EmailTrackingItem>();

                do
                {
                    
                    // The newsletter is reloaded for every batch, so saved changes to sender
                    // fields apply from the next batch on.
                    Newsletter curNewsletter = newsletterRepo.GetById(NewsletterId);

                    // Takes up to 20 items; an empty batch sends nothing and goes straight to the
                    // remaining-count check.
                    IList<EmailTrackingItem> emailsToSend = trackingItemRepo.DequeueForSendout(NewsletterId, 20);

                    if(bounceManagementSettings.Enabled && !string.IsNullOrEmpty(bounceManagementSettings.Email))
                    {
                        // Only this batch's in-memory copy gets the bounce mailbox as sender; it
                        // is not saved.
                        curNewsletter.EmailFrom = bounceManagementSettings.Email;
                    }

                    foreach (EmailTrackingItem emailTrackingItem in emailsToSend)
                    {
                        try
                        {
                            var message = _renderEngine.RenderNewMessage(emailTrackingItem);
                            // The sender address and name come from the reloaded copy, after any
                            // bounce-mailbox override.
                            message.From = new MailAddress(curNewsletter.EmailFrom, curNewsletter.SenderName);

                            if (SendingUnique != null)
                            {
                                var e = new NewsletterSendingUniqueEventArgs();
                                e.Newsletter = curNewsletter;
                                e.EmailTrackingItem = emailTrackingItem;
                                e.MailMessage = message;

                                SendingUnique(this, e);

                                // A per-message cancel marks only that item as an error and skips
                                // sending; the item is not added to the success list.
                                if (e.Cancel)
                                {
                                    emailTrackingItem.Error = string.Format(localizedStrings["ns_canceledBy3rdPartyExtention"], e.CancelMessage);
                                    emailTrackingItem.Status = (int) TrackingItemStatus.Error;
                                    trackingItemRepo.Save(emailTrackingItem);
                                    continue;
                                }
                            }

                            sendoutProvider.Send(message);
                            // Success is kept in memory and saved for the whole batch after the
                            // loop.
                            succesfullySentTackingItems.Add(emailTrackingItem);

                            if (SentUnique != null)
                            {
                                var e = new NewsletterSentUniqueEventArgs();
                                e.Newsletter = curNewsletter;
                                e.EmailTrackingItem = emailTrackingItem;
                                e.MailMessage = message;

                                SentUnique(this, e);
                            }

                        }
                        catch (Exception ex)
                        {
                            // A failed send is recorded on the item and, for built-in subscribers,
                            // marks the subscriber as bounced; the loop then moves on, so one bad address
                            // never stops the sendout.
                            emailTrackingItem.Error = ex.Message + "<br/>" + (ex.InnerException != null ? ex.InnerException.Message : "") + ex.StackTrace;
                            // The full message, inner message and stack trace are kept on the
                            // item.
                            emailTrackingItem.Status = (int)TrackingItemStatus.Error;
                            SetSubscriberTo(emailTrackingItem, SubscriberStatus.Bounced, subscriberRepo);
                            trackingItemRepo.Save(emailTrackingItem);
                        }

                        // Checked after each item, whether it succeeded or failed, so Stop takes
                        // effect in the middle of a batch.
                        if (ShouldStop)
                            break;
                    }

                    int[] sucessfullSentTrackingIds =
                        succesfullySentTackingItems.Select(eti => eti.Id).ToArray();
                    
                    // Items sent in this batch are marked succeeded in one call and their
                    // subscribers set active. The list is then cleared so the next batch starts
                    // empty.
                    trackingItemRepo.SetAsSucceeded(sucessfullSentTrackingIds);

                    SetSubscribersAsActive(succesfullySentTackingItems, subscriberRepo);
                    succesfullySentTackingItems.Clear();

                    // Counts items still NotSent. Zero ends the loop with the newsletter marked
                    // Sent; a stop with items left marks it Ready for a later Start.
                    isSent = trackingItemRepo.CountBy((int)EmailTrackingItemStatus.NotSent, this.NewsletterId) == 0;
                    if (isSent)
                    {
                        ShouldStop = true;
                    }
                    
                }
                while (!ShouldStop);

                // SentDate is set whenever the loop ends, also after a stop with items left.
                newsletter.SentDate = DateTime.Now;
                newsletter.Status = isSent ? (int)NewsletterStatuses.Sent : (int)NewsletterStatuses.Ready;
                newsletterRepo.Save(newsletter);

                if (Sent != null)
                {
                    var e = new NewsletterSentEventArgs();
                    e.Newsletter = newsletter;

                    // Raised after a stop as well as after a complete sendout, since it follows
                    // the status save either way.
                    Sent(this, e);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception outside the per-message handler is logged and stored on the
                // newsletter with Error status, and the thread then ends.
                string error = "NewsletterStudio, SendNewsletterService: " + ex.Message + " : " + ex.InnerException + ex.StackTrace;
                Log.Add(LogTypes.Error, 0, error);

                newsletter.ErrorMessage = error;
                newsletter.Status = (int)NewsletterStatuses.Error;
                newsletterRepo.Save(newsletter);
            }

        }

        private void SetSubscriberTo(EmailTrackingItem trackingItem, int status, ISubscriberRepository repo)
        {
            // Only subscribers from the built-in subscription provider are changed; items from
            // other providers are skipped.
            if (!trackingItem.SubscriptionAlias.Contains("NewsletterStudioSubscriptionProvider")) return;

            var s = repo.GetById(Convert.ToInt32(trackingItem.SubscriberId));
            s.Status = status;
            repo.Save(s);
        }

        private void SetSubscribersAsActive(List<EmailTrackingItem> trackingItems, ISubscriberRepository repo)
        {
            // Same provider filter as SetSubscriberTo; the string ids are converted with
            // Convert.ToInt32 before the bulk update.
            var subscriberIds = trackingItems.Where(x => x.SubscriptionAlias.Contains("NewsletterStudioSubscriptionProvider")).Select(it => Convert.ToInt32(it.SubscriberId)).ToArray();
            repo.SetAsActive(subscriberIds);
        }
       
    }

    public class SendNewsLetterServiceFactory
    {
        /// <summary>
        /// Static and locked on every use; entries are never removed.
        /// </summary>
        private static Dictionary<int, SendNewsletterService> services = new Dictionary<int, SendNewsletterService>();

        /// <summary>
        /// The same service object is returned for an id every time.
        /// </summary>
        public static SendNewsletterService GetService(int newsletterId)
        {
            lock (services)
            {
                if (!services.ContainsKey(newsletterId))
                {
                    var service = new SendNewsletterService(newsletterId);
                    services.Add(newsletterId, service);
                }

                return services[newsletterId];
            }
        }

        /// <summary>
        /// True once GetService has run for the id, whether or not a sendout is running.
        /// </summary>
        public static bool HasServiceFor(int newsletterId)
        {
            lock (services)
            {
                return services.ContainsKey(newsletterId);
            }
        }
    }
}
