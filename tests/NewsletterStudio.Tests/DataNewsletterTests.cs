/*
 * Tests the newsletter and mailing list repositories against the shared collection database. Each
 * test creates its own rows through DataFixture. Where a query can also return rows left by other
 * tests, the test keeps only its own ids before comparing, so the results hold whatever order the
 * tests run in. The counts are checked as differences from a reading taken before the inserts, for
 * the same reason.
 */
using System;
using System.Linq;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Infrastucture;
using Xunit;

namespace NewsletterStudio.Tests
{
    [Collection("Data")]
    public class DataNewsletterTests
    {
        /// <summary>
        /// Read when the class is instantiated; xUnit creates a new instance for each test.
        /// </summary>
        private readonly Core.Interfaces.Data.INewsletterRepository _repo = GlobalFactory.Current.NewsletterRepository;

        [Fact]
        public void Save_inserts_with_the_new_id_then_updates_what_GetById_and_GetByContentNodeId_read()
        {
            var n = DataFixture.Newsletter();
            Assert.True(n.Id > 0);
            n.EmailSubject = "Changed";
            n.ContentNodeId = 1000000 + n.Id;
            n.Initialized = true;
            // The first Save filled in the id. A Save on an existing row returns 1 here, and the
            // test reads that as one row updated.
            Assert.Equal(1, _repo.Save(n));

            var read = _repo.GetById(n.Id);
            Assert.Equal(new object[] { n.Name, "Changed", true }, new object[] { read.Name, read.EmailSubject, read.Initialized });
            Assert.Equal(n.Id, _repo.GetByContentNodeId(1000000 + n.Id).Id);
            // A content node id that no row has gives null, not an exception.
            Assert.Null(_repo.GetByContentNodeId(-1));
        }

        [Fact]
        public void GetByStatus_returns_only_the_given_statuses()
        {
            var created = DataFixture.Newsletter().Id;
            var error = DataFixture.Newsletter(NewsletterStatus.Error).Id;
            var paused = DataFixture.Newsletter(NewsletterStatus.Paused).Id;

            // The Where keeps only this test's three ids, and the Created one must not be among
            // them.
            var ids = _repo.GetByStatus(NewsletterStatus.Error, NewsletterStatus.Paused).Select(x => x.Id).Where(new[] { created, error, paused }.Contains);
            Assert.Equal(new[] { error, paused }, ids.OrderBy(x => x));
        }

        [Fact]
        public void GetScheduledThatShouldBeSent_takes_due_and_paused_but_not_future_sending_or_sent()
        {
            var past = DateTime.Now.AddHours(-1);
            var due = DataFixture.Newsletter(scheduled: past).Id;
            var paused = DataFixture.Newsletter(NewsletterStatus.Paused).Id;
            // The future schedule, the Sending status with a past schedule and the Sent status are
            // the three cases that must be left out.
            var mine = new[] { due, paused, DataFixture.Newsletter(scheduled: DateTime.Now.AddDays(1)).Id,
                DataFixture.Newsletter(NewsletterStatus.Sending, scheduled: past).Id, DataFixture.Newsletter(NewsletterStatus.Sent, past, past).Id };

            // Only the Created newsletter scheduled an hour ago and the Paused one come back.
            Assert.Equal(new[] { due, paused }, _repo.GetScheduledThatShouldBeSent().Select(x => x.Id).Where(mine.Contains).OrderBy(x => x));
        }

        [Fact]
        public void Counts_split_drafts_recent_sent_and_archived_at_90_days()
        {
            Func<int[]> counts = () => new[] { _repo.CountDraft(), _repo.CountSent(), _repo.CountArchive() };
            var before = counts();
            DataFixture.Newsletter(NewsletterStatus.Paused);
            DataFixture.Newsletter(NewsletterStatus.Sent, DateTime.Now.AddDays(-1));
            DataFixture.Newsletter(NewsletterStatus.Sent, DateTime.Now.AddDays(-200));

            // Each of the three counts rises by exactly one: the Paused newsletter as a draft, the
            // one sent a day ago as sent, and the one sent 200 days ago as archived, past the
            // 90-day limit in the test name.
            Assert.Equal(before.Select(x => x + 1), counts());
        }

        [Fact]
        public void MailingList_save_get_getall_and_remove()
        {
            var repo = GlobalFactory.Current.MailingListRepository;
            var list = new MailingList { Name = DataFixture.Unique() };
            Assert.True(repo.Save(list) > 0);
            list.Name += " renamed";
            Assert.Equal(1, repo.Save(list));
            Assert.Equal(list.Name, repo.GetById(list.Id).Name);
            Assert.Contains(repo.GetAll(), x => x.Id == list.Id && x.Name == list.Name);

            // The first Remove finds the row and returns true; the second finds nothing and
            // returns false.
            Assert.True(repo.Remove(list.Id));
            Assert.False(repo.Remove(list.Id));
            // Unlike GetByContentNodeId, GetById on an id that no row has throws instead of
            // returning null.
            Assert.Throws<InvalidOperationException>(() => repo.GetById(list.Id));
        }
    }
}
