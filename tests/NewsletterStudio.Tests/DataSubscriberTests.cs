/*
 * Tests the subscriber repository, the Pager and the SQL list helper against the shared collection
 * database. Most tests make a new mailing list through DataFixture and add subscribers to it with
 * Add, so every query can be scoped to that list. Rows in a second list are added where a query
 * must prove it stays inside its own list. The tests compare sorted id arrays from Ids, so the
 * order in which the database returns rows doesn't matter unless the order is what is being
 * tested.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using NewsletterStudio.Core.Extensions;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Web;
using Xunit;
using S = NewsletterStudio.Core.Model.SubscriberStatus;

namespace NewsletterStudio.Tests
{
    [Collection("Data")]
    public class DataSubscriberTests
    {
        private readonly Core.Interfaces.Data.ISubscriberRepository _repo = GlobalFactory.Current.SubscriberRepository;

        /// <summary>
        /// Saves an Active subscriber with no errors and a unique address unless told otherwise,
        /// and returns Save's result, which the tests use as the id.
        /// </summary>
        private int Add(int list, string email = null, int status = S.Active, int? errors = 0, string name = "N")
        {
            return _repo.Save(new Subscriber { SubscriptionId = list, Email = email ?? DataFixture.Unique() + "@example.com", Name = name, Status = status, ErrorCount = errors, SubscribeDate = DateTime.Now });
        }

        private static int[] Ids(IEnumerable<Subscriber> subscribers)
        {
            // Sorting lets the tests compare sets of ids whatever order the query returns.
            return subscribers.Select(x => x.Id).OrderBy(x => x).ToArray();
        }

        [Fact]
        public void GetAllSubscribers_pages_newest_first()
        {
            var list = DataFixture.MailingList();
            var ids = Enumerable.Range(0, 5).Select(x => Add(list)).ToList();

            // The five ids newest first are ids[4], ids[3], ids[2], ids[1], ids[0]. With pages of
            // two, the second argument 1 picks the second page, which is ids[2] and ids[1].
            // TotalCount still counts all five rows.
            var page = _repo.GetAllSubscribers(list, "", "", new Pager(2, 1));
            Assert.Equal(5, page.TotalCount);
            Assert.Equal(new[] { ids[2], ids[1] }, page.Items.Select(x => x.Id));
        }

        [Fact]
        public void Pager_starts_at_the_first_page_when_the_query_string_has_no_page()
        {
            // Pager reads the request's query string, so a fake context with "x=3" is installed.
            // The finally block removes it so that no other test sees it.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", "x=3"), new HttpResponse(new StringWriter()));
            try
            {
                // A pager built only from a size, and one whose query key "page" is absent, both
                // start at page 1 with StartRow 0. The key "x" reads 3 and gives StartRow 40.
                Assert.Equal("1 0|1 0|3 40", string.Join("|", new[] { new Pager(10), new Pager("page"), new Pager("x") }.Select(p => p.Page + " " + p.StartRow)));
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        [Fact]
        public void ToSQLCommaList_quotes_emails_as_they_are_stored()
        {
            // Each address is put in single quotes and any quote inside is doubled, so O'Neil
            // becomes 'O''Neil'; the items are joined by commas.
            Assert.Equal("'anna@example.com','O''Neil'", new List<string> { "anna@example.com", "O'Neil" }.ToSQLCommaList());
        }

        [Fact]
        public void GetAllSubscribers_filters_by_name_part_of_email_whole_address_and_status()
        {
            var list = DataFixture.MailingList();
            var anna = Add(list, "anna@berg.example.com", name: "Anna Berg");
            var bo = Add(list, "bo@ek.example.com", S.Bounced, name: "Bo Ek");
            // An empty status or search text means no filter of that kind.
            Func<string, string, int[]> find = (status, text) => Ids(_repo.GetAllSubscribers(list, status, text, new Pager(10, 0)).Items);

            Assert.Equal(new[] { anna }, find("", "Berg"));
            Assert.Equal(new[] { bo }, find("", "ek.example"));
            Assert.Equal(new[] { bo }, find("", "bo@ek.example.com"));
            // This part of bo's address finds nothing, while "ek.example" and the whole address
            // both find bo.
            Assert.Empty(find("", "o@ek.example.com"));
            Assert.Equal(new[] { bo }, find(S.Bounced.ToString(), ""));
        }

        [Fact]
        public void GetDuplicates_returns_the_newest_row_of_each_repeated_email_in_the_list()
        {
            var list = DataFixture.MailingList();
            // The addresses in order are a, a, b, a, c, c. "a" repeats at ids 0, 1 and 3, so its
            // newest row is ids[3]; "c" repeats at ids 4 and 5, so its newest is ids[5]. "b"
            // appears once in this list, and its copy in another list doesn't make it a duplicate.
            var ids = "a a b a c c".Split(' ').Select(x => Add(list, x + "@example.com")).ToList();
            Add(DataFixture.MailingList(), "b@example.com");

            Assert.Equal(new[] { ids[3], ids[5] }, Ids(_repo.GetDuplicates(list)));
        }

        [Fact]
        public void Remove_by_ids_and_by_mailing_list()
        {
            var list = DataFixture.MailingList();
            var other = DataFixture.MailingList();
            var gone = new[] { Add(list), Add(list) };
            var kept = Add(list);
            var elsewhere = Add(other);

            // An empty id array removes nothing and returns false.
            Assert.False(_repo.Remove(new int[0]));
            Assert.True(_repo.Remove(gone));
            Assert.Equal(new[] { kept }, Ids(_repo.GetAllSubscribers(list)));
            // This deletes what is left of the list, the kept row, and the other list's row must
            // survive.
            _repo.RemoveByMailingListId(list);
            Assert.Empty(_repo.GetAllSubscribers(list));
            Assert.Equal(new[] { elsewhere }, Ids(_repo.GetAllSubscribers(other)));
        }

        [Fact]
        public void SetAsBounced_counts_an_error_in_every_list_and_SetAsActive_clears_the_status()
        {
            var email = DataFixture.Unique() + "@example.com";
            // Two lists share one address, one of them with two errors already; the third row has
            // a different address.
            var ids = new[] { Add(DataFixture.MailingList(), email), Add(DataFixture.MailingList(), email, errors: 2), Add(DataFixture.MailingList()) };

            _repo.SetAsBounced(new List<string> { email });
            // Every row with the address becomes Bounced and its ErrorCount goes up by one, so 0
            // becomes 1 and 2 becomes 3. The third row stays Active with 0.
            Assert.Equal(new int?[] { S.Bounced, 1, S.Bounced, 3, S.Active, 0 }, ids.Select(_repo.GetById).SelectMany(x => new[] { x.Status, x.ErrorCount }));

            Assert.True(_repo.SetAsActive(new[] { ids[0] }));
            // SetAsActive changes only the id it is given, so the second row stays Bounced.
            Assert.Equal(new int?[] { S.Active, S.Bounced }, ids.Take(2).Select(x => _repo.GetById(x).Status));
        }

        [Fact]
        public void SetAsUnsubscribed_takes_only_error_counts_above_the_threshold()
        {
            var list = DataFixture.MailingList();
            var ids = new[] { Add(list, errors: 3), Add(list, errors: 4) };

            // With a threshold of 3, a count of exactly 3 stays Active and only 4 becomes
            // Unsubscribed.
            _repo.SetAsUnsubscribed(3);
            Assert.Equal(new int?[] { S.Active, S.Unsubscribed }, ids.Select(x => _repo.GetById(x).Status));
        }

        [Fact]
        public void Valid_subscribers_leave_out_unsubscribed_and_four_errors_and_the_count_agrees()
        {
            var list = DataFixture.MailingList();
            // These three count as valid: Active with no errors, Added with a null count, and
            // Bounced with three errors. Four errors, the Unsubscribed status and a row in another
            // list are all excluded.
            var valid = new[] { Add(list), Add(list, null, S.Added, null), Add(list, null, S.Bounced, 3) };
            Add(list, errors: 4);
            Add(list, status: S.Unsubscribed);
            Add(DataFixture.MailingList(), errors: null);

            Assert.Equal(valid, Ids(_repo.GetAllValidSubscribers(list)));
            Assert.Equal(3, _repo.CountAllValidSubscribers(list));
        }
    }
}
