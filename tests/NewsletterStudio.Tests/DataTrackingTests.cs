/*
 * Tests the per-recipient email tracking items, the open and click tracking rows, and the
 * analytics counts built from them. Item and Track insert rows for a newsletter that DataFixture
 * created just before, so every count and query can be scoped to that newsletter's id. Statuses
 * are passed as ints through the constants, because the repositories take and return plain ints.
 * The last tests go one layer up, to AnalyticsService and PercentItemViewModel, to check how rates
 * come out when there is nothing to divide by.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Core.ViewModels;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Infrastucture.Services;
using Xunit;

namespace NewsletterStudio.Tests
{
    [Collection("Data")]
    public class DataTrackingTests
    {
        /// <summary>
        /// The statuses cast to int once, because the repositories compare plain int status values.
        /// </summary>
        private const int NotSent = (int)EmailTrackingItemStatus.NotSent, Sent = (int)EmailTrackingItemStatus.Succeeded, Error = (int)TrackingItemStatus.Error;
        private readonly Core.Interfaces.Data.IEmailTrackingItemRepository _items = GlobalFactory.Current.EmailTrackingItemRepository;
        private readonly Core.Interfaces.Data.ITrackingItemRepository _tracking = GlobalFactory.Current.TrackingItemRepository;

        /// <summary>
        /// Saves an item with a unique address unless one is given; the tests rely on Save to fill
        /// item.Id.
        /// </summary>
        private EmailTrackingItem Item(int newsletterId, int status = NotSent, string email = null)
        {
            var item = new EmailTrackingItem { Newsletter_Id = newsletterId, Status = status, Email = email ?? DataFixture.Unique() + "@example.com", Name = "N", SubscriberId = "1", SubscriptionAlias = "a", CreateDate = DateTime.Now };
            _items.Save(item);
            return item;
        }

        private void Track(int newsletterId, string email, TrackingType type, int minutesAgo = 0, string url = null)
        {
            // CreatedDate is set minutesAgo minutes before now, which is what the minute-window
            // counts below measure.
            _tracking.Save(new TrackingItem { NewsletterId = newsletterId, Email = email, TrackingType = (int)type, CreatedDate = DateTime.Now.AddMinutes(-minutesAgo), Url = url });
        }

        [Fact]
        public void DequeueForSendout_takes_at_most_count_unsent_items_of_the_newsletter_in_id_order()
        {
            var newsletter = DataFixture.Newsletter().Id;
            // An unsent item of another newsletter, which the dequeue must ignore.
            Item(DataFixture.Newsletter().Id);
            var ids = new[] { NotSent, Sent, NotSent, NotSent }.Select(x => Item(newsletter, x).Id).ToList();

            // The statuses give unsent items at ids[0], ids[2] and ids[3]. With a count of 2, the
            // first two in id order come back.
            Assert.Equal(new[] { ids[0], ids[2] }, _items.DequeueForSendout(newsletter, 2).Select(x => x.Id));
        }

        [Fact]
        public void SetAsSucceeded_moves_items_between_the_status_counts()
        {
            var newsletter = DataFixture.Newsletter().Id;
            var ids = new[] { Item(newsletter).Id, Item(newsletter).Id };
            Item(newsletter);

            // An empty id array changes nothing and returns false.
            Assert.False(_items.SetAsSucceeded(new int[0]));
            Assert.True(_items.SetAsSucceeded(ids));
            // Two items succeeded, one is still unsent and three exist in total; the overload
            // without a status counts them all.
            Assert.Equal(new[] { 2, 1, 3 }, new[] { _items.CountBy(Sent, newsletter), _items.CountBy(NotSent, newsletter), _items.CountBy(newsletter) });
            var succeeded = _items.GetBy(newsletter, Sent);
            Assert.Equal(ids, succeeded.Select(x => x.Id).OrderBy(x => x));
            // SetAsSucceeded also stamps a SendDate on each item it changes.
            Assert.All(succeeded, x => Assert.NotNull(x.SendDate));
        }

        [Fact]
        public void SetStatus_marks_the_listed_emails_in_every_newsletter()
        {
            var email = DataFixture.Unique() + "@example.com";
            var one = DataFixture.Newsletter().Id;
            var two = DataFixture.Newsletter().Id;
            Item(one, NotSent, email);
            Item(two, Sent, email);
            var other = Item(one).Email;

            // Every item with the address gets status Error and error text "Bounce", in both
            // newsletters and whatever its earlier status. The other address keeps NotSent and a
            // null error.
            _items.SetStatus(new List<string> { email }, "Bounce", Error);
            var items = new[] { _items.GetBy(email, one), _items.GetBy(email, two), _items.GetBy(other, one) };
            Assert.Equal(new object[] { Error, "Bounce", Error, "Bounce", NotSent, null }, items.SelectMany(x => new object[] { x.Status, x.Error }));
        }

        [Fact]
        public void TrackingItem_counts_by_type_with_and_without_a_minutes_window()
        {
            var newsletter = DataFixture.Newsletter().Id;
            var email = DataFixture.Unique() + "@example.com";
            Track(newsletter, email, TrackingType.Open, 10);
            Track(newsletter, email, TrackingType.Open, 60);
            Track(newsletter, email, TrackingType.Click, 5, "http://example.com/");
            Track(newsletter, "other@example.com", TrackingType.Open);

            // Both opens by the address count when there is no window, while the other address's
            // open doesn't.
            Assert.Equal(2, _tracking.CountBy(newsletter, email, (int)TrackingType.Open));
            // A 30-minute window takes the open from 10 minutes ago and drops the one from 60
            // minutes ago.
            Assert.Equal(1, _tracking.CountBy(newsletter, email, (int)TrackingType.Open, 30));
            // GetBy returns this address's rows of every type: two opens and one click.
            Assert.Equal(3, _tracking.GetBy(newsletter, email).Count);
        }

        [Fact]
        public void Analytics_counts_each_recipient_once()
        {
            var newsletter = DataFixture.Newsletter().Id;
            var a = Item(newsletter, Sent).Email;
            var b = Item(newsletter, Sent).Email;
            Item(newsletter, Error);
            foreach (var email in new[] { a, a, b })
                Track(newsletter, email, TrackingType.Open);
            Track(newsletter, a, TrackingType.Click, 0, "http://example.com/");
            Track(newsletter, a, TrackingType.Click, 0, "http://example.com/unsubscribe.aspx");
            var r = GlobalFactory.Current.AnalyticsRepository;

            // There are three items, two Sent and one Error, so receivers are 3, sent 2 and errors
            // 1. Three opens by a and b give 2 opened. Address a's two clicks give 1 click, and
            // the unsubscribe link gives 1 unsubscribe.
            Assert.Equal(new[] { 3, 2, 1, 2, 1, 1 }, new[] { r.CountRecivers(newsletter), r.CountSent(newsletter), r.CountErrors(newsletter), r.CountOpened(newsletter), r.CountClicks(newsletter), r.CountUnsubscribe(newsletter) });
            // Inside a window of five minutes either side of now, the open rows belong to two
            // distinct addresses.
            Assert.Equal(2, GlobalFactory.Current.AnalyticsDetailsRepository.CountUniqueBy(newsletter, (int)TrackingType.Open, DateTime.Now.AddMinutes(-5), DateTime.Now.AddMinutes(5)));
        }

        [Fact]
        public void Analytics_rates_are_zero_without_receivers_or_opens()
        {
            var newsletter = DataFixture.Newsletter().Id;
            // A click is tracked while the newsletter has no receivers and no opens, so the rate
            // has nothing to divide by.
            Track(newsletter, DataFixture.Unique() + "@example.com", TrackingType.Click, 0, "http://example.com/");
            var service = new AnalyticsService(GlobalFactory.Current.AnalyticsRepository, GlobalFactory.Current.AnalyticsDetailsRepository, GlobalFactory.Current.NewsletterRepository);

            Assert.Equal("0", service.GetClickSummery(newsletter, 0).Single().ClickRate);
            // A percent item of 0 out of 0 also gives 0.
            Assert.Equal(0, new PercentItemViewModel(0, 0).Percent);
        }
    }
}
