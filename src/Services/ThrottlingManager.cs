/*
 * Paces repeated work and creates tracking records for a newsletter send. ThrottlingManager counts
 * Throttle calls on its own instance. Once a batch is full, it blocks the calling thread for the
 * set pause and then starts a new count, so batching only holds when one instance sees every call.
 * EmailTrackingItemService asks the subscription provider for a newsletter's receivers and saves
 * one tracking item per receiver with status None.
 */
using System;
using System.Linq;
using System.Threading;
using NewsletterStudio.Bll;
using NewsletterStudio.Bll.Configuration;

namespace NewsletterStudio.Services
{
    public class ThrottlingManager
    {
        /// <summary>
        /// Calls counted since the last pause; reset to zero after each sleep.
        /// </summary>
        private int _messageCount = 0;

        public bool Enabled { get; set; }
        public int MessagesPerBatch { get; set; }
        public int SecondsBetweenBatches { get; set; }

        public ThrottlingManager() { }

        public ThrottlingManager(ConfigurationOutgoingEmailElement config)
        {
             Enabled = config.ThrottlingEnabled;
             MessagesPerBatch = config.ThrottlingMessagesPerBatch;
             SecondsBetweenBatches = config.ThrottlingSecondsBetweenBatches;
        }

        /// <summary>
        /// With 3 per batch and 10 seconds, calls one to three return at once. The fourth sleeps 10
        /// s, resets the count and counts itself as one. With MessagesPerBatch at zero or below,
        /// every enabled call sleeps.
        /// </summary>
        public void Throttle()
        {
            if (!Enabled)
                return;

            if (_messageCount >= MessagesPerBatch)
            {
                Thread.Sleep(SecondsBetweenBatches * 1000);
                _messageCount = 0;
            }

            _messageCount++;
        }

        private void ValidateSettings()
        {
            if (MessagesPerBatch == 0)
            {
                throw new ArgumentException("NewsletterStudio Throttling.MessagesPerBatch can't be zero (0)");
            }

            if (SecondsBetweenBatches == 0)
            {
                throw new ArgumentException("NewsletterStudio Throttling.SecondsBetweenBatches can't be zero (0)");
            }
        }
    }

    public class EmailTrackingItemService
    {
        private readonly Core.Model.Newsletter _newsletter;
        public bool TrialMode { get; set; }
        public EmailTrackingItemService(Core.Model.Newsletter newsletter)
        {
            _newsletter = newsletter;
        }

        public void CreateTrackingItems()
        {
            var receivers = Bll.Providers.SubscriptionProviderFactory
                .GetReceiversBySubscriptionAlias(_newsletter.SubscriptionAlias, new Bll.Providers.SendOutParams() { Newsletter = _newsletter });

            // Trial mode keeps only the first 20 receivers, in the provider's order.
            if (TrialMode)
                receivers = receivers.Take(20).ToList();

            var repository = Infrastucture.GlobalFactory.Current.EmailTrackingItemRepository;

            foreach (var receiver in receivers)
            {
                var item = new Core.Model.EmailTrackingItem();
                item.SubscriberId = receiver.DataProviderKey;
                item.SubscriptionAlias = receiver.SubscriptionAlias;
                item.Name = receiver.Fullname;
                item.Email = receiver.Email;
                item.Newsletter_Id = _newsletter.Id;
                item.CreateDate = DateTime.Now;
                item.Status = (int)Bll.TrackingStatus.None;
                item.Data = receiver.Data;

                // Each item is saved on its own; nothing here checks for existing items.
                repository.Save(item);
            }
        }
    }
}
