/*
 * Tests newsletter send-outs in two ways. SendTests drives the back-office API over HTTP through
 * SiteClient: it builds a mailing list and a newsletter, saves the send settings, starts the
 * send-out and polls GetSendingStatus until it ends. SendRuleTests runs SendNewsletterService
 * in-process against the test database, installing its own NewsletterStudioConfig in the
 * constructor and restoring the previous one in Dispose. The in-process tests capture mail through
 * the static SentUnique event, filtered by the newsletter id that Service stores in _id, so
 * Service must be called before Run or Items. Static handlers added inside a test are removed in
 * finally blocks so later tests never receive them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Threading;
using System.Web;
using NewsletterStudio.Bll;
using NewsletterStudio.Bll.Configuration;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Infrastucture.Events;
using NewsletterStudio.Services;
using NewsletterStudio.Services.RenderTasks;
using NewsletterStudio.Services.RenderTasks.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NewsletterStudio.Tests
{
    /// <summary>The send jobs over HTTP, as the back office and the scheduler call them on the running site.</summary>
    public class SendTests
    {
        /// <summary>
        /// Members is a member-group subscription alias in the same provider_name form as list
        /// aliases; Api is the relative path prefix passed to _site.Send, while _site.Api is given
        /// the bare controller and action.
        /// </summary>
        private const string Members = "UmbracoNewSubscriptionProvider_Newsletter members", Api = "umbraco/backoffice/NewsletterStudio/";
        private readonly SiteClient _site = new SiteClient();

        public static string[] Emails(int count)
        {
            var unique = DataFixture.Unique();
            return Enumerable.Range(1, count).Select(i => "r" + i + "." + unique + "@example.net").ToArray();
        }

        /// <summary>A new mailing list of the addresses (named Reader1..n); returns its subscription alias.</summary>
        public static string List(SiteClient site, string[] emails)
        {
            // The new list's id from the Save response is used both for the import and in the
            // returned alias.
            var list = (int)site.Api("MailingList/Save", new { name = "List " + DataFixture.Unique() })["id"];
            // The zero-based Select index plus one pairs each address in order with Reader1,
            // Reader2 and so on.
            site.Api("MailingList/ImportSubscibers", new { mailingListId = list, subscribers = emails.Select((e, i) => new { email = e, name = "Reader" + (i + 1) }) });
            return "NewsletterStudioSubscriptionProvider_" + list;
        }

        /// <summary>A new newsletter with merge fields, a link and [unsubscribe], saved for sending to the aliases if any.</summary>
        public static int Newsletter(SiteClient site, DateTime? scheduled, params string[] aliases)
        {
            var name = "Send " + DataFixture.Unique();
            // The first save with only a name creates the newsletter and returns its id; the
            // second save with that id sets the properties.
            var id = (int)site.Api("Newsletter/Save", new { name })["id"];
            Func<string, string, object> p = (alias, value) => new { propertyAlias = alias, value };
            // The body holds the [name] and [email] merge fields, a link with a query string and
            // the [unsubscribe] token, so a send exercises merging and link handling.
            site.Api("Newsletter/Save", new { id, name, properties = new[] { p("EmailSubject", "Hi [name]"), p("SenderName", "News"), p("SenderEmail", "news@example.net"),
                p("MessageBody", "<p>Dear [name] ([email]), read <a href=\"http://example.com/page?x=1\">this</a>. [unsubscribe]</p>") } });
            // Without aliases nothing is saved for sending, which leaves the choice to the caller;
            // a null date chooses "send", otherwise "schedule" at that date.
            if (aliases.Length > 0) site.Api("Send/SaveNewsletter", Save(id, scheduled == null ? "send" : "schedule", scheduled, aliases));
            return id;
        }

        private static object Save(int id, string action, DateTime? scheduled, params string[] aliases)
        {
            // One subscription group with every alias checked; with no aliases the group is empty,
            // which the first BadRequest assertion relies on.
            return new { selectedAction = action, newsletter = new { id, scheduledSendDate = scheduled }, subscriptions = new[] { new { subscriptions = aliases.Select(alias => new { alias, @checked = true }) } } };
        }

        /// <summary>Waits until GetSendingStatus shows the send-out completed or failed.</summary>
        public static JToken Finished(SiteClient site, string controller, int id)
        {
            // Up to 240 polls at 250 ms, about a minute; the sleep sits in the iterator, so it
            // follows every unfinished check, including the last one before the timeout.
            for (var i = 0; i < 240; i++, Thread.Sleep(250))
            {
                var status = site.Api(controller + "/GetSendingStatus?id=" + id);
                if ((int)status["newsletter"]["status"] == NewsletterStatus.Completed || (int)status["newsletter"]["status"] == NewsletterStatus.Error) return status;
            }
            throw new TimeoutException("send-out " + id);
        }

        [Fact]
        public void SendController_saves_sends_a_test_and_sends_to_a_list_and_a_member_group()
        {
            var emails = Emails(3);
            var list = List(_site, emails);
            var id = Newsletter(_site, null);
            // Sending with no subscription chosen is rejected.
            Assert.Equal(HttpStatusCode.BadRequest, _site.Send(Api + "Send/SaveNewsletter", Save(id, "send", null)).StatusCode);
            // Scheduling with a null date is rejected even when a list is chosen.
            Assert.Equal(HttpStatusCode.BadRequest, _site.Send(Api + "Send/SaveNewsletter", Save(id, "schedule", null, list)).StatusCode);
            _site.Api("Send/SaveNewsletter", Save(id, "send", null, list, Members));
            // The saved view model must list the member-group alias among the entries of all its
            // subscription groups.
            Assert.Contains(Members, _site.Api("Send/GetSendViewModelForNewsletter", new { id, section = "NewsletterStudio" })["subscriptions"].SelectMany(s => s["subscriptions"]).Select(s => (string)s["alias"]));
            var empty = (int)_site.Api("Newsletter/Save", new { name = "Empty " + DataFixture.Unique() })["id"];
            // Two rejected test sends: a malformed address, and a newsletter saved with only a
            // name, so it has no subject or body.
            foreach (var test in new[] { new { sendTestEmailTo = "not-an-address", newsletter = new { id } }, new { sendTestEmailTo = "test." + emails[0], newsletter = new { id = empty } } })
                Assert.Equal(HttpStatusCode.BadRequest, _site.Send(Api + "Send/SendTestEmail", test).StatusCode);
            Assert.True((bool)_site.Api("Send/SendTestEmail", new { sendTestEmailTo = "test." + emails[0], newsletter = new { id } })["success"]);

            Assert.True((bool)_site.Api("Send/StartSendNewsletter?id=" + id)["success"]);
            var status = Finished(_site, "Send", id);
            // Four receivers: the three list addresses plus the member group's single member, with
            // no errors.
            Assert.Equal(new[] { NewsletterStatus.Completed, 4, 0, 4 }, new[] { (int)status["newsletter"]["status"], (int)status["sentCount"], (int)status["errorCount"], (int)status["totalCount"] });
            // Joins the addresses of tracking items with status 3 for one alias, sorted, into one
            // comma-separated string.
            Func<string, object> sent = alias => SiteClient.Scalar("SELECT GROUP_CONCAT(Email ORDER BY Email) FROM ns_emailtrackingitems WHERE Newsletter_Id = @0 AND Status = 3 AND SubscriptionAlias = @1", id, alias);
            // The list's addresses come from Emails already in r1, r2, r3 order, which matches the
            // sorted join for single-digit counts.
            Assert.Equal(new object[] { string.Join(",", emails), "anna@example.org" }, new[] { sent(list), sent(Members) });
        }

        [Fact]
        public void SendContentController_sends_a_content_page_downloaded_as_the_body()
        {
            // The page's view model carries an id above zero when a newsletter already exists for
            // content node 1100; deleting it makes the following save start from id 0.
            var existing = (int)_site.Api("SendContent/GetSendViewModelForNewsletter", new { id = 1100 })["newsletter"]["id"];
            if (existing > 0) _site.Api("Newsletter/DeleteById?id=" + existing);
            var emails = Emails(2);
            // The newly saved newsletter's id comes back in "data".
            var id = (int)_site.Api("SendContent/SaveNewsletter", new { contentNodeId = 1100, selectedAction = "send", emailSubject = "Welcome [name]", senderName = "Site", senderEmail = "site@example.net",
                newsletter = new { id = 0 }, subscriptions = new[] { new { subscriptions = new[] { new { alias = List(_site, emails), @checked = true } } } } })["data"];
            var vm = _site.Api("SendContent/GetSendViewModelForNewsletter", new { id = 1100 });
            Assert.Equal(new object[] { id, "Welcome [name]" }, new object[] { (int)vm["newsletter"]["id"], (string)vm["emailSubject"] });
            Assert.True((bool)_site.Api("SendContent/SendTestEmail", new { sendTestEmailTo = "test." + emails[0], newsletter = new { id } })["success"]);
            // The preview renders the content page itself, so the assertion checks that page's
            // markup.
            Assert.Contains("<strong>first newsletter</strong>", _site.Send(Api + "SendContent/GetPreviewFor?id=1100").Content.ReadAsStringAsync().Result);

            // StartSendNewsletter and GetSendingStatus on SendContent take the content node id,
            // not the newsletter id.
            Assert.True((bool)_site.Api("SendContent/StartSendNewsletter?id=1100")["success"]);
            var status = Finished(_site, "SendContent", 1100);
            Assert.Equal(new[] { 2, 2 }, new[] { (int)status["sentCount"], (int)status["totalCount"] });
            Assert.True((bool)_site.Api("SendContent/GetSendViewModelForNewsletter", new { id = 1100 })["isSent"]);
        }

        [Fact]
        public void A_due_scheduled_newsletter_is_started_by_the_check_page_and_by_the_surface_action()
        {
            var list = List(_site, Emails(1));
            foreach (var check in new[] { "App_Plugins/NewsletterStudio/Pages/NewsletterCheckForScheduledSendOut.aspx", "umbraco/surface/Actions/NewsletterCheckForScheduledSendOut" })
            {
                // Scheduled a minute in the past, so it is already due; each check path gets its
                // own newsletter, so neither sees the other's completed send-out.
                var id = Newsletter(_site, DateTime.Now.AddMinutes(-1), list);
                Assert.Equal("schedule", (string)_site.Api("Send/GetSendViewModelForNewsletter", new { id, section = "NewsletterStudio" })["selectedAction"]);
                // The check is requested through a second SiteClient built with null rather than
                // through _site.
                Assert.Contains("Starts sending", new SiteClient(null).Send(check).Content.ReadAsStringAsync().Result);
                Assert.Equal(1, (int)Finished(_site, "Send", id)["sentCount"]);
            }
        }
    }

    /// <summary>The send-out's rules, in-process on the test database through SendNewsletterService as the controllers start it.</summary>
    [Collection("Data")]
    public class SendRuleTests : IDisposable
    {
        /// <summary>
        /// Messages of the current newsletter only, appended by OnSent from the send-out's thread.
        /// </summary>
        private readonly List<MailMessage> _sent = new List<MailMessage>();
        /// <summary>
        /// The configuration in place before the test, put back by Dispose.
        /// </summary>
        private readonly NewsletterStudioConfig _shipped = ConfigManager.NewsletterStudio;
        /// <summary>
        /// Set by Service; OnSent, Run and Items all key on it.
        /// </summary>
        private int _id;

        /// <summary>Reads the test's config before a request exists: from then on Mono reads the web configuration.</summary>
        public SendRuleTests()
        {
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            // Port 25 is the default; the SMTP failure test switches to port 1 after creating its
            // service.
            Configure(25);
            SendNewsletterService.SentUnique += OnSent;
        }

        public void Dispose()
        {
            SendNewsletterService.SentUnique -= OnSent;
            ConfigManager.NewsletterStudio = _shipped;
            HttpContext.Current = null;
        }

        private void OnSent(object sender, NewsletterSentUniqueEventArgs e)
        {
            // The event is static, so mail from other newsletters is ignored.
            if (e.Newsletter.Id == _id) _sent.Add(e.MailMessage);
        }

        /// <summary>The mail server's port, the merge-field task and both subscription providers.</summary>
        internal static void Configure(int smtpPort)
        {
            // Replaces the whole configuration, so only this server, this render task and these
            // two providers exist.
            var config = new NewsletterStudioConfig();
            config.OutgoingEmail.SmptServers.Add(new ConfigurationSmtpServerElement { Name = "Default", Host = "127.0.0.1", Port = smtpPort });
            config.RenderTasks.Add(new ConfigurationRenderTaskElement { Name = "Merge", Type = "NewsletterStudio.Services.RenderTasks.Tasks.ReplaceUniqMergeFieldsRenderTask, NewsletterStudio" });
            // Both providers are registered so that aliases with either prefix resolve.
            foreach (var provider in new[] { "NewsletterStudioSubscriptionProvider", "UmbracoNewSubscriptionProvider" })
                config.SubscriptionProviders.Add(new ConfigurationSubscriptionProviderElement { Name = provider, Type = "NewsletterStudio.Bll.Providers." + provider + ", NewsletterStudio" });
            ConfigManager.NewsletterStudio = config;
        }

        /// <summary>A send-out service for a newsletter with merge fields to a new mailing list of the given size.</summary>
        private SendNewsletterService Service(int subscribers)
        {
            var list = DataFixture.MailingList();
            var unique = DataFixture.Unique();
            for (var i = 0; i < subscribers; i++)
                GlobalFactory.Current.SubscriberRepository.Save(new Subscriber { Name = "R" + i, Email = "r" + i + "." + unique + "@example.net", SubscriptionId = list, Status = SubscriberStatus.Active, SubscribeDate = DateTime.Now });
            var newsletter = DataFixture.Newsletter();
            newsletter.EmailSubject = "Hi [name]";
            newsletter.MessageBody = "<p>[name] [email]</p>";
            newsletter.SubscriptionAlias = "NewsletterStudioSubscriptionProvider_" + list;
            GlobalFactory.Current.NewsletterRepository.Save(newsletter);
            // _id is assigned inside the constructor argument, so it always matches the service
            // just built.
            return new SendNewsletterService(_id = newsletter.Id);
        }

        /// <summary>Starts the send-out and waits for its thread to leave the newsletter in one of the states (default: sent, error or stopped).</summary>
        private Newsletter Run(SendNewsletterService service, params int[] until)
        {
            service.Start();
            // Up to 300 polls at 100 ms, about 30 seconds, reading the stored status rather than
            // the service's.
            for (var i = 0; i < 300; i++, Thread.Sleep(100))
            {
                var newsletter = GlobalFactory.Current.NewsletterRepository.GetById(_id);
                if ((until.Length > 0 ? until : new[] { NewsletterStatus.Sent, NewsletterStatus.Error, NewsletterStatus.Paused }).Contains(newsletter.Status)) return newsletter;
            }
            throw new TimeoutException("send-out " + _id);
        }

        private List<EmailTrackingItem> Items(object status)
        {
            // Casting the status to int lets callers pass either EmailTrackingStatus or
            // TrackingItemStatus values.
            return GlobalFactory.Current.EmailTrackingItemRepository.GetBy(_id, (int)status).ToList();
        }

        [Fact]
        public void A_trial_send_out_goes_to_20_receivers_each_with_own_merge_fields()
        {
            // 25 subscribers, but the trial send-out is expected to reach only 20 of them.
            var service = Service(25);
            Assert.True(service.TrialMode);

            Assert.Equal(NewsletterStatus.Sent, Run(service).Status);
            Assert.Equal(20, Items(EmailTrackingStatus.Sent).Count);
            Assert.Equal(20, _sent.Select(m => m.To[0].Address).Distinct().Count());
            // Subject and body are joined with a bar so one assertion checks that both carry this
            // receiver's own name and address.
            Assert.All(_sent, m => Assert.Equal("Hi " + m.To[0].DisplayName + "|<p>" + m.To[0].DisplayName + " " + m.To[0].Address + "</p>", m.Subject + "|" + m.Body));
        }

        [Fact]
        public void A_cancelled_Sending_event_marks_the_newsletter_and_removes_its_items()
        {
            var service = Service(2);
            // Cancels only for this newsletter and only when it has exactly two receivers.
            EventHandler<NewsletterSendingEventArgs> cancel = (s, e) => e.Cancel = e.Newsletter.Id == _id && e.ReceiversCount == 2;
            SendNewsletterService.Sending += cancel;
            try
            {
                var result = Run(service);
                // The cancelled send-out ends in Error, is not initialized and leaves no tracking
                // items.
                Assert.Equal(new object[] { NewsletterStatus.Error, false, 0 }, new object[] { result.Status, result.Initialized, GlobalFactory.Current.EmailTrackingItemRepository.CountBy(_id) });
                Assert.NotNull(result.ErrorMessage);
                Assert.Empty(_sent);
            }
            finally { SendNewsletterService.Sending -= cancel; }
        }

        [Fact]
        public void An_smtp_failure_marks_the_item_and_the_subscriber()
        {
            var service = Service(1);
            // Port 1 is set after the service exists, so the newsletter is built normally and only
            // the SMTP delivery is expected to fail.
            Configure(1);

            // The newsletter still ends Sent; the failure is recorded on the item instead.
            Assert.Equal(NewsletterStatus.Sent, Run(service).Status);
            var item = Items(TrackingItemStatus.Error).Single();
            Assert.NotEmpty(item.Error);
            // The subscriber's status takes the item's error value.
            Assert.Equal((int)TrackingItemStatus.Error, GlobalFactory.Current.SubscriberRepository.GetById(Convert.ToInt32(item.SubscriberId)).Status);
        }

        [Fact]
        public void A_stopped_send_out_is_Ready_and_resumes_with_the_rest()
        {
            var service = Service(3);
            // Stops the service from inside the first SentUnique event, so exactly one mail goes
            // out.
            EventHandler<NewsletterSentUniqueEventArgs> stop = (s, e) => service.Stop();
            SendNewsletterService.SentUnique += stop;
            try
            {
                // Ready is one of Run's default end states, since this call returns with it.
                Assert.Equal((int)NewsletterStatuses.Ready, Run(service).Status);
            }
            finally { SendNewsletterService.SentUnique -= stop; }
            Assert.Single(Items(EmailTrackingStatus.Sent));

            // The same service runs again, waiting only for Sent or Error, because the default end
            // states include the Ready state the newsletter already has and would return at once.
            Assert.Equal(NewsletterStatus.Sent, Run(service, NewsletterStatus.Sent, NewsletterStatus.Error).Status);
            // Three sent items after both runs: the two remaining receivers were added to the
            // first one.
            Assert.Equal(3, Items(EmailTrackingStatus.Sent).Count);
            // _sent accumulates across both runs, so all three addresses must appear.
            Assert.Equal(3, _sent.Select(m => m.To[0].Address).Distinct().Count());
        }

        [Fact]
        public void A_newsletter_with_no_list_chosen_is_not_valid_for_sending()
        {
            var errors = new List<string>();
            // Sender, subject and body are set but no subscription alias, and that alone must make
            // it invalid.
            Assert.False(new Newsletter { EmailFrom = "news@example.net", EmailSubject = "Hi", MessageBody = "<p>Hi</p>" }.ValidForSending(ref errors));
        }

        [Fact]
        public void Pre_render_keeps_a_missing_page_link_and_tracks_relative_links_on_the_site()
        {
            // An empty content.xml means no document can be found for the local link.
            var content = global::Umbraco.Core.IO.IOHelper.MapPath("~/App_Data/content.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(content));
            File.WriteAllText(content, "<content />");
            // Three links: a local link to a random document, a site-relative path and a
            // protocol-relative address.
            var newsletter = new Newsletter { Id = 7, MessageBody = "<a href=\"/{localLink:umb://document/" + Guid.NewGuid().ToString("N") + "}\">gone</a><a href=\"/page\">a</a><a href=\"//cdn.example.org/x\">b</a>" };
            var result = new RenderResult(newsletter);
            // Local links are replaced first, then click tags wrap every link; both tasks run only
            // their pre-render step.
            foreach (var task in new RenderTask[] { new ReplaceLocalLinksRenderTask(), new AddClickTagsRenderTask() })
                task.ProcessPreRender(result, new RenderTaskParameters { Newsletter = newsletter });

            // The unresolved local link is kept, prefixed with the site root and wrapped as the
            // tracking url parameter.
            Assert.Contains("url=" + HttpUtility.UrlEncode("http://127.0.0.1/{localLink:umb://document/"), result.MessageBody);
            // The trailing quote shows the url parameter ends where the href does.
            Assert.Contains("url=" + HttpUtility.UrlEncode("http://127.0.0.1/page") + "\"", result.MessageBody);
            Assert.Contains("url=" + HttpUtility.UrlEncode("http://cdn.example.org/x") + "\"", result.MessageBody);
        }
    }
}
