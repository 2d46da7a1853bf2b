/*
 * Records and reads per-newsletter tracking events, and removes addresses from subscriptions.
 * Static events let other code watch or veto these actions. AddingTrackingEvent and Unsubscribing
 * run before the change and can cancel it. AddedTrackingEvent and Unsubscribed run only after the
 * change succeeds. Because the events are static, one handler applies to every instance.
 * GetTrackingItemsFor turns stored items into view models with localised action names and
 * shortened URLs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NewsletterStudio.Bll;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Bll.Providers;
using NewsletterStudio.Core.ViewModels;
using NewsletterStudio.Infrastucture.Data;
using NewsletterStudio.Infrastucture.Events;

namespace NewsletterStudio.Infrastucture.Services
{
    public class TrackingService
    {
        private readonly ITrackingItemRepository _trackingItemRepository;

        public static event EventHandler<AddedTrackingEventArgs> AddedTrackingEvent;
        public static event EventHandler<AddingTrackingEventArgs> AddingTrackingEvent;
        public static event EventHandler<UnsubscribingEventArgs> Unsubscribing;
        public static event EventHandler<UnsubscribedEventArgs> Unsubscribed;

        public TrackingService(ITrackingItemRepository trackingItemRepository)
        {
            _trackingItemRepository = trackingItemRepository;
        }

        public IList<AnalyticsDetailsTrackingItemViewModel> GetTrackingItemsFor(int newsletterId, string email)
        {
            // Action starts as the tracking type's name and is turned into localised text in the
            // loop below.
            var items = _trackingItemRepository.GetBy(newsletterId, email).Select(item => new AnalyticsDetailsTrackingItemViewModel
                {
                    Action = item.TrackingType.Value.ToString(),
                    TimeStamp = item.CreatedDate.ToString(),
                    Url = item.Url
                })
                .ToList();

            foreach (var i in items)
            {
                // The action name becomes part of a localisation key; for example, Click looks up
                // "ns_trackItemTypeClick".
                i.Action = GlobalFactory.Current.LocalizationService.Get("ns_trackItemType" + i.Action);

                // A null URL becomes empty so that the Contains checks below cannot throw.
                if (i.Url == null)
                {
                    i.Url = "";
                }                
                // Unsubscribe and web-render links are collapsed to their bare page path, dropping
                // any query string. For every other URL, each occurrence of the current host's
                // text is replaced by "/".
                if (i.Url.Contains("/tracking/unsubscribe.aspx"))
                {
                    i.Url = "/tracking/unsubscribe.aspx";
                }
                else if (i.Url.Contains("/pages/newsletterrender.aspx"))
                {
                    i.Url = "/pages/newsletterrender.aspx";
                }else
                {
                    i.Url = i.Url.Replace(Common.CurrentHost.ToString(), "/");
                }
            }

            return items;
        }

        /// <summary>
        /// Returns true only when the item is saved; handlers can cancel before anything is
        /// written.
        /// </summary>
        public bool AddTrackingItem(int newsletterId, string email, TrackingType trackingType, string url)
        {
            // make sure this is a valid email address
            if (!Common.IsValidEmail(email)) return false;

            // throw event (can be canceled)
            if (AddingTrackingEvent != null)
            {
                // Handlers receive the raw URL, before tracking parameters are stripped.
                var args = new AddingTrackingEventArgs()
                {
                    Email = email,
                    NewsletterId = newsletterId,
                    TrackingType = trackingType,
                    Url = url
                };
                // Every handler runs before Cancel is read, so a later handler can overwrite an
                // earlier handler's choice.
                AddingTrackingEvent(this, args);
                if (args.Cancel)
                {
                    return false;
                }
            }


            // for clicks add a open-item if there is none for this.
            if (trackingType == TrackingType.Click &&
                _trackingItemRepository.CountBy(newsletterId, email, (int)TrackingType.Open, 5) == 0)
            {
                // A click with no matching open already counted gets an open item, without a URL,
                // saved first.
                var opentTracking = new TrackingItem()
                {
                    TrackingType = (int)TrackingType.Open,
                    CreatedDate = DateTime.Now,
                    Email = email,
                    NewsletterId = newsletterId
                };
                _trackingItemRepository.Save(opentTracking);
            }


            // The stored URL has its tracking parameters stripped by GAUrlBuilder, while both
            // events carry the original URL.
            var ti = new TrackingItem()
            {
                NewsletterId = newsletterId,
                Email = email,
                TrackingType = (int)trackingType,
                Url = GAUrlBuilder.StripTrackingFromUrl(url),
                CreatedDate = DateTime.Now
            };

            // A save result above zero counts as success, and only then is AddedTrackingEvent
            // raised.
            if(_trackingItemRepository.Save(ti) > 0)
            {
                // throw event
                if (AddedTrackingEvent != null)
                {
                    var args = new AddedTrackingEventArgs()
                    {
                        Email = email,
                        NewsletterId = newsletterId,
                        TrackingType = trackingType,
                        Url = url
                    };
                    AddedTrackingEvent(this, args);
                }
                return true;
            }

            return false;
        }


        public bool Unsubscribe(string email, string subscriptionAliases)
        {
            var anyChange = false;
            // The provider factory splits the alias string into individual aliases, and each alias
            // is handled on its own.
            var subscriptions = SubscriptionProviderFactory.ParseSubscriptionAliasesToListOfSubscriptionsAlias(subscriptionAliases);

            foreach (var subscriptionAlias in subscriptions)
            {
                if (Unsubscribing != null)
                {
                    var args = new UnsubscribingEventArgs()
                    {
                        Email = email,
                        SubscriptionAlias = subscriptionAlias
                    };
                    Unsubscribing(this, args);
                    if (args.Cancel)
                    {
                        // A cancelled alias is skipped without affecting the other aliases.
                        continue;
                    }
                }

                // Unsubscribed is raised only when Api.UnSubscribe reports true for that alias.
                if (Api.UnSubscribe(email, subscriptionAlias))
                {
                    // throw event
                    if (Unsubscribed != null)
                    {

                        var args = new UnsubscribedEventArgs()
                        {
                            Email = email,
                            SubscriptionAlias = subscriptionAlias
                        };
                        Unsubscribed(this, args);
                    }

                    anyChange = true;
                }
            }

            // Returns true if at least one alias was removed. Returns false when every alias was
            // cancelled or every UnSubscribe call returned false.
            return anyChange;
        }
    }
}
