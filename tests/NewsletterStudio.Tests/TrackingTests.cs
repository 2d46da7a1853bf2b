/*
 * Follows one send-out to three new addresses through the pages a reader reaches on the running
 * site: the read-online render, the tracking pixel, the click redirect and the unsubscribe link.
 * xUnit builds the SentOut fixture once for the class; it sends the newsletter and checks that all
 * three mails went out. Each test then uses a different address, so tracking counts don't mix.
 * Links are taken from the rendered mail with a regex, and counts are read from ns_trackingitems
 * with SQL. TrackingRuleTests runs the tracking service in-process on a swapped configuration that
 * Dispose puts back.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Infrastucture.Data;
using NewsletterStudio.Infrastucture.Services;
using Xunit;

namespace NewsletterStudio.Tests
{
    /// <summary>
    /// The pages a mail's reader reaches, over HTTP on the running site, with the links of a mail of one send-out
    /// as the read-online page shows it.
    /// </summary>
    public class TrackingTests : IClassFixture<TrackingTests.SentOut>
    {
        /// <summary>
        /// Relative to the reader's base address, so it joins onto it.
        /// </summary>
        private const string Pages = "app_plugins/newsletterstudio/pages/";

        /// <summary>One newsletter sent to a new list of three.</summary>
        public class SentOut
        {
            public readonly int Id;
            public readonly string[] Emails = SendTests.Emails(3);

            public SentOut()
            {
                var site = new SiteClient();
                Id = SendTests.Newsletter(site, null, SendTests.List(site, Emails));
                site.Api("Send/StartSendNewsletter?id=" + Id);
                // The fixture fails unless all three mails were sent before any test runs.
                Assert.Equal(3, (int)SendTests.Finished(site, "Send", Id)["sentCount"]);
            }
        }

        private readonly SentOut _sent;
        /// <summary>
        /// Redirects are not followed, so tests can see the 302 and its Location; the reader has no
        /// login.
        /// </summary>
        private readonly HttpClient _reader = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri(SiteClient.BaseUrl) };

        public TrackingTests(SentOut sent)
        {
            _sent = sent;
        }

        private string ReadOnline(string email)
        {
            // The newsletter id and the address are passed compressed with the site's compressor,
            // as the mail's own links carry them.
            var compressor = GlobalFactory.Current.Compressor;
            return _reader.GetStringAsync(Pages + "newsletterrender.aspx?nid=" + compressor.Compress(_sent.Id.ToString()) + "&e=" + compressor.Compress(email)).Result;
        }

        /// <summary>The links of the mail as received, href or src, whose address contains the text.</summary>
        private string Link(string email, string containing)
        {
            // Takes every href or src value and turns &amp; back into &, since the HTML escapes it
            // in query strings. Returns the first value that contains the text; First throws if
            // none does.
            return Regex.Matches(ReadOnline(email), "(?:href|src)=\"(.*?)\"").Cast<Match>().Select(m => m.Groups[1].Value.Replace("&amp;", "&")).First(x => x.Contains(containing));
        }

        private long Tracked(string email, TrackingType type)
        {
            // COUNT(*) comes back as a long, hence the cast.
            return (long)SiteClient.Scalar("SELECT COUNT(*) FROM ns_trackingitems WHERE NewsletterId = @0 AND Email = @1 AND TrackingType = @2", _sent.Id, email, (int)type);
        }

        [Fact]
        public void NewsletterRender_shows_the_mail_as_received_and_a_content_page_only_to_a_back_office_user()
        {
            var mail = ReadOnline(_sent.Emails[0]);
            Assert.Contains("<title>Hi Reader1</title>", mail);
            Assert.Contains("Dear Reader1 (" + _sent.Emails[0] + ")", mail);
            // The pixel is an absolute URL on the site's base address.
            Assert.Contains("<img src=\"" + SiteClient.BaseUrl + Pages + "tracking/trackpixel.aspx?nid=", mail);

            // Without nid and e the page renders a content node instead of a mail.
            const string page = Pages + "newsletterrender.aspx?nodeId=1100";
            Assert.Contains("<strong>first newsletter</strong>", new SiteClient().Send(page).Content.ReadAsStringAsync().Result);
            // The anonymous reader gets the page without the node's text.
            Assert.DoesNotContain("first newsletter", _reader.GetStringAsync(page).Result);
        }

        [Fact]
        public void TrackPixel_returns_the_image_and_counts_one_open_within_five_minutes()
        {
            var pixel = Link(_sent.Emails[0], "trackpixel.aspx");
            // Two requests in a row both get the GIF, but the second falls within five minutes, so
            // only one open is stored.
            for (var i = 0; i < 2; i++)
            {
                var response = _reader.GetAsync(pixel).Result;
                Assert.Equal("image/gif", response.Content.Headers.ContentType.MediaType);
            }
            Assert.Equal(1, Tracked(_sent.Emails[0], TrackingType.Open));
        }

        [Fact]
        public void TrackClick_counts_an_open_first_then_the_click_and_redirects_to_the_target()
        {
            var response = _reader.GetAsync(Link(_sent.Emails[1], "example.com")).Result;
            Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
            Assert.Equal("http://example.com/page?x=1", response.Headers.Location.ToString());
            // A click with no earlier open also stores an open, so each count is one.
            Assert.Equal(new[] { 1L, 1L }, new[] { Tracked(_sent.Emails[1], TrackingType.Open), Tracked(_sent.Emails[1], TrackingType.Click) });

            // The same link with its url parameter swapped for another host is not redirected.
            var elsewhere = _reader.GetAsync(Regex.Replace(Link(_sent.Emails[1], "example.com"), "url=[^&]*", "url=" + WebUtility.UrlEncode("http://elsewhere.example.org/"))).Result;
            Assert.NotEqual(HttpStatusCode.Redirect, elsewhere.StatusCode);
        }

        [Fact]
        public void Unsubscribe_link_unsubscribes_and_a_test_mail_link_only_shows_the_notice()
        {
            // Read afresh on each call, so it shows the status before and after.
            Func<object> status = () => SiteClient.Scalar("SELECT Status FROM ns_subscribers WHERE Email = @0", _sent.Emails[2]);
            // preview=true only shows the notice and leaves the subscriber active.
            Assert.Contains("Can't unsubscribe from a test e-mail", _reader.GetStringAsync(Pages + "tracking/unsubscribe.aspx?preview=true").Result);
            Assert.Equal(SubscriberStatus.Active, Convert.ToInt32(status()));

            // The mail's link redirects to the unsubscribe page, which is then requested itself.
            var unsubscribe = _reader.GetAsync(Link(_sent.Emails[2], "unsubscribe.aspx")).Result.Headers.Location;
            Assert.StartsWith(SiteClient.BaseUrl + Pages + "tracking/unsubscribe.aspx?", unsubscribe.ToString());
            _reader.GetAsync(unsubscribe).Result.EnsureSuccessStatusCode();
            Assert.Equal(SubscriberStatus.Unsubscribed, Convert.ToInt32(status()));
        }
    }

    /// <summary>The unsubscribe link's rule for the host's members, in-process on a members file of the test's own.</summary>
    [Collection("Data")]
    public class TrackingRuleTests : IDisposable
    {
        /// <summary>
        /// Kept so Dispose can put the shipped configuration back after Configure replaces it; the
        /// Data collection keeps these tests from running in parallel with others in that
        /// collection.
        /// </summary>
        private readonly Bll.Configuration.NewsletterStudioConfig _shipped = Bll.ConfigManager.NewsletterStudio;

        public TrackingRuleTests()
        {
            SendRuleTests.Configure(25);
        }

        public void Dispose()
        {
            Bll.ConfigManager.NewsletterStudio = _shipped;
        }

        [Fact]
        public void AddTrackingItem_stores_an_open_as_an_open()
        {
            var id = DataFixture.Newsletter().Id;
            Assert.True(new TrackingService(new TrackingItemRepository()).AddTrackingItem(id, "open@example.org", TrackingType.Open, ""));
            // One open stored and no click.
            Assert.Equal(new[] { 1, 0 }, new[] { TrackingType.Open, TrackingType.Click }.Select(t => new TrackingItemRepository().CountBy(id, "open@example.org", (int)t)));
        }

        [Fact]
        public void Unsubscribing_a_member_group_member_sets_the_members_opt_out()
        {
            var file = global::Umbraco.Core.IO.IOHelper.MapPath("~/App_Data/members.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // Writes the test's own members file: one group, Readers, and one member in it whose
            // newsletter property is 1.
            File.WriteAllText(file, "<members><group id=\"1\" name=\"Readers\" /><member id=\"2\" name=\"Ann\" email=\"ann@example.org\" username=\"ann\" groups=\"Readers\"><property alias=\"newsletter\">1</property></member></members>");

            // The provider key is the provider name joined by an underscore to the group name.
            Assert.True(new TrackingService(new TrackingItemRepository()).Unsubscribe("ann@example.org", "UmbracoNewSubscriptionProvider_Readers"));
            // Unsubscribing sets the member's newsletter property to 0 in the file.
            Assert.Equal("0", XDocument.Load(file).Root.Element("member").Element("property").Value);
        }
    }
}
