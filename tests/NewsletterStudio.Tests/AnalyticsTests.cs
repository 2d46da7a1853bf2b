/*
 * Drives a full send-out through the back-office API, then checks what the analytics endpoints
 * report about it. TrackedSendOut creates a list, subscribers and a newsletter, starts the send,
 * waits for it to finish and collects each delivered mail from the mail server's log; Hit then
 * requests tracking links found in those mails. AnalyticsSendOut is the class fixture, which runs
 * once for all AnalyticsTests. It leaves a fixed pattern of opens, clicks and one unsubscribe, so
 * every test can compare counts and filters against receivers by index. The error test makes its
 * own send-out, so the shared one stays free of errors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NewsletterStudio.Tests
{
    /// <summary>
    /// A send-out as the back office makes one: a mailing list of the given addresses, a newsletter
    /// with two links, SendController's SaveNewsletter and StartSendNewsletter; then the delivered
    /// mails as the mail server printed them, by address.
    /// </summary>
    public class TrackedSendOut
    {
        /// <summary>
        /// The log is shared by every send-out, so the constructor tells this send-out's mails
        /// apart only by the tag in their subject.
        /// </summary>
        public static readonly string SmtpLog = Environment.GetEnvironmentVariable("NS_SMTP_LOG") ?? "/tmp/newsletterstudio/smtp.log";
        /// <summary>
        /// Redirects are not followed, so Hit returns the tracking endpoint's own status (a
        /// redirect for clicks) rather than that of the link's target. One client serves every
        /// instance.
        /// </summary>
        static readonly HttpClient Reader = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

        public readonly SiteClient Site = new SiteClient();
        /// <summary>
        /// A fresh "t" plus 10 hex digits per send-out. It serves as list name, newsletter name and
        /// subject, which lets the constructor pick this run's mails from the shared log and lets
        /// bounce tests name their mailbox files.
        /// </summary>
        public readonly string Tag = "t" + Guid.NewGuid().ToString("N").Substring(0, 10);
        public readonly int NewsletterId;
        /// <summary>
        /// Maps each receiver address to the whole text of the mail delivered to it; the
        /// constructor fills it.
        /// </summary>
        public readonly Dictionary<string, string> Mails = new Dictionary<string, string>();

        /// <summary>A unique address of 25 characters at most (longer ones make mail lines the mail server refuses).</summary>
        public static string Address(string prefix)
        {
            // For prefix "r0" this gives 2 + 1 + 10 + 12 = 25 characters. The Guid part gives
            // every call an address not used before.
            return prefix + "-" + Guid.NewGuid().ToString("N").Substring(0, 10) + "@example.com";
        }

        public TrackedSendOut(params string[] emails)
        {
            // Site.Api answers parsed JSON. The new list's id is read from it and used for the
            // subscribers and, further down, for the subscription alias.
            var list = (int)Site.Api("MailingList/Save", new { name = Tag })["id"];
            for (var i = 0; i < emails.Length; i++)
                Site.Api("Subscriber/Save", new { email = emails[i], name = "R" + i + " " + Tag, mailingListId = list, statusName = "Active" });
            NewsletterId = (int)Site.Api("Newsletter/Save", new { name = Tag })["id"];
            // The newsletter is read back in full, and only its subject and body properties are
            // changed before it is saved again, so every other property keeps what the server
            // gave.
            var newsletter = Site.Api("Newsletter/GetById?id=" + NewsletterId);
            newsletter["properties"].First(p => (string)p["propertyAlias"] == "EmailSubject")["value"] = Tag;
            // The two links give the click tests two distinct targets. The unsubscribe link the
            // tests also use is not in this body, so it comes from the send itself.
            newsletter["properties"].First(p => (string)p["propertyAlias"] == "MessageBody")["value"] = "<p><a href=\"http://example.com/one\">one</a> <a href=\"http://example.com/two\">two</a></p>";
            Site.Api("Newsletter/Save", newsletter);

            var send = Site.Api("Send/GetSendViewModelForNewsletter", new { id = NewsletterId, section = "NewsletterStudio" });
            send["selectedAction"] = "send";
            // Of all subscription groups, only the entry whose alias is the provider prefix plus
            // this list's id is checked, so the send reaches this list and none left by earlier
            // runs.
            foreach (var s in send["subscriptions"].SelectMany(g => g["subscriptions"]))
                s["checked"] = (string)s["alias"] == "NewsletterStudioSubscriptionProvider_" + list;
            Site.Api("Send/SaveNewsletter", send);
            // The action and list choice are saved first, then the send is started for the same
            // newsletter id.
            Site.Api("Send/StartSendNewsletter?id=" + NewsletterId);

            // Polls every 500 ms until the reported status is 4, giving up after 120 tries (60 s)
            // without failing here. The mail count check below catches a send that did not finish.
            for (var i = 0; i < 120 && (int)Site.Api("Send/GetSendingStatus?id=" + NewsletterId)["newsletter"]["status"] != 4; i++) Thread.Sleep(500);
            // Only entries holding "@" are looked for in the log; the others are still sent to but
            // expected in no mail.
            var delivered = emails.Where(e => e.Contains("@")).ToList();
            // Re-reads the whole log up to 20 times, 500 ms apart, since mails may be written
            // after the status is done. Each pass splits at the message separator, keeps parts
            // with this tag's subject and files each under the deliverable address shown in angle
            // brackets. Re-reading overwrites the same keys, so a mail found twice counts once.
            for (var i = 0; i < 20 && Mails.Count < delivered.Count; i++, Thread.Sleep(500))
                foreach (var mail in File.ReadAllText(SmtpLog).Split(new[] { "---------- MESSAGE FOLLOWS" }, StringSplitOptions.None).Where(m => m.Contains("Subject: " + Tag)))
                    Mails[delivered.First(e => mail.Contains("<" + e + ">"))] = mail;
            // The fixture fails when any deliverable address still has no mail after the waits
            // above.
            Assert.Equal(delivered.Count, Mails.Count);
        }

        /// <summary>Requests the first tracking link holding linkPart in the receiver's mail, as a mail reader does (no redirect followed).</summary>
        public HttpStatusCode Hit(string email, string linkPart)
        {
            // Collects every src and href value, HTML-decodes it into the URL a mail reader would
            // request, and takes the first tracking link containing linkPart. First throws when
            // there is none, failing the caller.
            var link = Regex.Matches(Mails[email], "(?:src|href)=\"([^\"]+)\"").Cast<Match>().Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).First(l => l.Contains("/tracking/track") && l.Contains(linkPart));
            // Blocks on the request. The open pixel must answer 200 and click links a redirect, as
            // AnalyticsSendOut asserts.
            return Reader.GetAsync(link).Result.StatusCode;
        }
    }

    /// <summary>
    /// Five receivers: 0 opens and clicks both links, 1 opens, clicks one and the unsubscribe link,
    /// 2 only opens, 3 and 4 do nothing.
    /// </summary>
    public class AnalyticsSendOut : TrackedSendOut
    {
        public readonly string[] Emails;

        /// <summary>
        /// xUnit builds the fixture through this constructor. It makes five addresses, r0 to r4,
        /// and hands the same array to the private one, which keeps it as Emails so tests can map
        /// addresses back to indexes.
        /// </summary>
        public AnalyticsSendOut() : this(Enumerable.Range(0, 5).Select(i => Address("r" + i)).ToArray()) { }

        AnalyticsSendOut(string[] emails) : base(emails)
        {
            Emails = emails;
            // Receivers 0, 1 and 2 load the open pixel; 3 and 4 load nothing.
            foreach (var e in emails.Take(3)) Assert.Equal(HttpStatusCode.OK, Hit(e, "trackpixel"));
            // Each entry is a receiver index, "|", then a piece of the tracking link; "%2f" is an
            // encoded slash, since the target is URL-encoded inside the link. For
            // "1|unsubscribe.aspx", part[0] - '0' gives 1 and Substring(2) gives
            // "unsubscribe.aspx".
            foreach (var part in new[] { "0|example.com%2fone", "0|example.com%2ftwo", "1|example.com%2fone", "1|unsubscribe.aspx" })
                Assert.Equal(HttpStatusCode.Redirect, Hit(emails[part[0] - '0'], part.Substring(2)));
        }
    }

    /// <summary>
    /// The fixture's opens and clicks are made once, before any test here. These tests add none, so
    /// each one sees the same numbers in any order.
    /// </summary>
    public class AnalyticsTests : IClassFixture<AnalyticsSendOut>
    {
        readonly AnalyticsSendOut _sent;
        readonly SiteClient _site;

        public AnalyticsTests(AnalyticsSendOut sent)
        {
            _sent = sent;
            _site = sent.Site;
        }

        /// <summary>
        /// Every GetDetails request carries the fixture's newsletter id, a zero-based page number
        /// and a page size. The filter object adds fields such as status, url or searchText.
        /// </summary>
        JToken Details(object filter, int page = 0, int pageSize = 10)
        {
            var request = JObject.FromObject(filter);
            request["newsletterId"] = _sent.NewsletterId;
            request["currentPageNumber"] = page;
            request["pageSize"] = pageSize;
            return _site.Api("Analytics/GetDetails", request);
        }

        /// <summary>
        /// Turns the returned items into receiver indexes in their order, e.g. rows for r0, r1 and
        /// r2 give "0 1 2". An address outside Emails would show as -1.
        /// </summary>
        string Receivers(JToken details)
        {
            return string.Join(" ", details["items"].Select(x => (string)x["email"]).Select(e => Array.IndexOf(_sent.Emails, e)));
        }

        [Fact]
        public void GetOverViewById_gives_percentages_click_summary_and_opens_timeline()
        {
            var o = _site.Api("Analytics/GetOverViewById?id=" + _sent.NewsletterId);
            Assert.Equal(5, (int)o["totalRecivers"]);
            // Reads count and whole percent for each status out of 5 receivers: 3 opened = 60, 2
            // not opened = 40, 2 clicked = 40, 1 unsubscribed = 20, no errors. The percent arrives
            // as a decimal and is cut to an int. Below, link one has 2 clicks (receivers 0 and 1)
            // against 3, giving 66.67.
            Assert.Equal("3 60 2 40 2 40 1 20 0 0", string.Join(" ", new[] { "opens", "notOpened", "clicked", "unsubscribed", "errors" }.SelectMany(k => new[] { (int)o[k]["count"], (int)(decimal)o[k]["percent"] })));
            // Unsubscribe links are left out; the rate is per open.
            Assert.Equal("http://example.com/one 2 66.67|http://example.com/two 1 33.33", string.Join("|", o["clicks"].OrderBy(c => (string)c["url"]).Select(c => c["url"] + " " + c["clickCount"] + " " + c["clickRate"])));
            // The timeline has 120 entries. All three opens came just after the send, so all of
            // them fall in the first entry, and the sum shows none is counted twice.
            Assert.Equal(120, o["opensAfterSendOut"].Count());
            Assert.Equal(3, (int)o["opensAfterSendOut"][0]["count"]);
            Assert.Equal(3, o["opensAfterSendOut"].Sum(x => (int)x["count"]));
            // Subject and list names both equal the tag that TrackedSendOut set.
            Assert.Equal(_sent.Tag + " " + _sent.Tag, o["subject"] + " " + o["lists"]);
        }

        [Theory]
        [InlineData("", "0 1 2 3 4")]
        [InlineData("opened", "0 1 2")]
        [InlineData("clicked", "0 1")]
        [InlineData("unsubscribed", "1")]
        [InlineData("notopened", "3 4")]
        [InlineData("error", "")]
        [InlineData("nosuchstatus", "0 1 2 3 4")]
        public void GetDetails_status_filter_lists_the_receivers(string status, string receivers)
        {
            // An unknown status such as "nosuchstatus" filters nothing, like the empty one.
            // "error" gives no rows, since every fixture mail was delivered.
            var details = Details(new { status });
            Assert.Equal(receivers, Receivers(details));
            // Each expected set fits on one page of 10, so the total must equal the rows returned.
            Assert.Equal(details["items"].Count(), (int)details["totalItemsCount"]);
        }

        [Theory]
        [InlineData(0, "0 1")]
        [InlineData(1, "2 3")]
        [InlineData(2, "4")]
        [InlineData(3, "")]
        public void GetDetails_pages_by_zero_based_page_number(int page, string receivers)
        {
            // Five receivers in pages of 2: page 0 holds 0 and 1, page 1 holds 2 and 3, page 2
            // holds 4, and page 3 is empty. The total stays 5 on every page.
            var details = Details(new { }, page, 2);
            Assert.Equal(receivers, Receivers(details));
            Assert.Equal(5, (int)details["totalItemsCount"]);
        }

        [Fact]
        public void GetDetails_filters_by_a_clicked_url_from_the_url_items_and_by_free_text()
        {
            // urlItems come only when includeInitialInformationInResponse is set. They map each
            // clicked URL's text, the unsubscribe link included, to the value the url filter
            // expects.
            var urls = Details(new { includeInitialInformationInResponse = true })["urlItems"].ToDictionary(x => (string)x["text"], x => (string)x["value"]);
            Assert.Equal(new[] { "/unsubscribe.aspx", "http://example.com/one", "http://example.com/two" }, urls.Keys.OrderBy(x => x));
            // Link one was clicked by 0 and 1, link two only by 0, and the unsubscribe link only
            // by 1.
            Assert.Equal("0 1", Receivers(Details(new { url = urls["http://example.com/one"] })));
            Assert.Equal("0", Receivers(Details(new { url = urls["http://example.com/two"] })));
            Assert.Equal("1", Receivers(Details(new { url = urls["/unsubscribe.aspx"] })));
            // The first 8 characters start with "r2-", which no other receiver's address has.
            Assert.Equal("2", Receivers(Details(new { searchText = _sent.Emails[2].Substring(0, 8) })));
        }

        [Fact]
        public void GetDetails_error_filter_lists_the_receiver_the_send_failed_for()
        {
            // A separate send-out, so the shared fixture keeps zero errors. TrackedSendOut waits
            // only for the mail to the valid address.
            var sent = new TrackedSendOut(TrackedSendOut.Address("ok"), "not an address");
            var details = sent.Site.Api("Analytics/GetDetails", new { newsletterId = sent.NewsletterId, currentPageNumber = 0, pageSize = 10, status = "error" });
            Assert.Equal("not an address", (string)details["items"].Single()["email"]);
            // The stored error text of the failed receiver must mention the address problem.
            Assert.Contains("e-mail address", (string)details["items"].Single()["error"]);
            var o = sent.Site.Api("Analytics/GetOverViewById?id=" + sent.NewsletterId);
            // One failure out of two receivers gives 50 percent.
            Assert.Equal("1 50", o["errors"]["count"] + " " + (int)(decimal)o["errors"]["percent"]);
        }

        [Fact]
        public void GetTrackingItemDetails_lists_one_receivers_opens_and_clicks()
        {
            // Receiver 0's items come in the order the fixture made them: the open, then link one,
            // then link two. The open has no url, hence the trailing space after "Opened".
            var items = _site.Api("Analytics/GetTrackingItemDetails", new { newsletterId = _sent.NewsletterId, email = _sent.Emails[0] });
            Assert.Equal("Opened |Clicked a link http://example.com/one|Clicked a link http://example.com/two", string.Join("|", items.Select(x => x["action"] + " " + x["url"])));
            // Receiver 3 did nothing, so the answer is an empty list rather than an error.
            Assert.Empty(_site.Api("Analytics/GetTrackingItemDetails", new { newsletterId = _sent.NewsletterId, email = _sent.Emails[3] }));
            // Without an email the request is refused with 400. Send returns the raw response, so
            // its status can be checked.
            Assert.Equal(HttpStatusCode.BadRequest, _site.Send("umbraco/backoffice/NewsletterStudio/Analytics/GetTrackingItemDetails", new { newsletterId = _sent.NewsletterId }).StatusCode);
        }

        [Fact]
        public void ExportToMailingList_makes_a_sendable_list_of_the_openers()
        {
            var name = "openers " + _sent.Tag;
            // Exports everyone with the opened status, receivers 0 to 2, into a new list named
            // after the tag.
            var answer = _site.Api("Analytics/ExportToMailingList", new { newsletterId = _sent.NewsletterId, status = "opened", mailingListName = name });
            var list = (int)answer["mailingListId"];
            var subscribers = _site.Api("Subscriber/GetByMailingListId", new { mailingListId = list, currentPageNumber = 1, pageSize = 10 })["subscribers"];
            // The three exported addresses sort as r0, r1, r2, the same order as Emails.Take(3).
            Assert.Equal(_sent.Emails.Take(3), subscribers.Select(x => (string)x["email"]).OrderBy(x => x));
            Assert.Equal(name, (string)_site.Api("MailingList/GetById?id=" + list)["name"]);
            // The send-out screen counts the receivers a send-out to the new list would reach.
            var lists = _site.Api("Send/GetSendViewModelForNewsletter", new { id = _sent.NewsletterId, section = "NewsletterStudio" })["subscriptions"].SelectMany(g => g["subscriptions"]);
            // Exactly one subscription entry belongs to the new list, and it reports all three
            // openers.
            Assert.Equal(3, (int)lists.Single(s => (string)s["alias"] == "NewsletterStudioSubscriptionProvider_" + list)["subscribersCount"]);

            // An empty list name is refused with 400.
            Assert.Equal(HttpStatusCode.BadRequest, _site.Send("umbraco/backoffice/NewsletterStudio/Analytics/ExportToMailingList", new { newsletterId = _sent.NewsletterId, status = "opened", mailingListName = "" }).StatusCode);
        }
    }
}
