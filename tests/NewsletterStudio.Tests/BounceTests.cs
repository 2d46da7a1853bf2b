/*
 * Tests bounce handling at two levels. The theory feeds raw mails straight to
 * Pop3BounceMessage.ProcessRawBody and checks the receiver and bounce type it finds, varying three
 * base mails by one text replacement each. The page tests run a real send-out and drop matching
 * bounce mails into the mailbox folder. They then call the HandleBounces page and check its table,
 * the tracking and subscriber rows in the database, and that the mails were removed. The last test
 * breaks the bounce password and restores it in finally, so later tests still reach the mailbox.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NewsletterStudio.Services.Mail;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NewsletterStudio.Tests
{
    public class BounceTests
    {
        /// <summary>
        /// Must be the mailbox the site's bounce settings read from, since the page test expects
        /// the site to find the files written here.
        /// </summary>
        public static readonly string Maildir = Environment.GetEnvironmentVariable("NS_BOUNCE_MAILDIR") ?? "/tmp/newsletterstudio/mail/bounces";

        // A delivery status report with a 5xx code, one with a 4xx "over quota" delay, an auto-reply.
        static readonly string[] Mails =
        {
            "Envelope-to: bounces@example.com\nFrom: Mail Delivery System <mailer-daemon@mx.example.com>\nTo: bounces@example.com\nSubject: Mail delivery failed\n" +
            "Content-Type: multipart/report; report-type=delivery-status; boundary=\"b1\"\n\n--b1\nContent-Type: message/delivery-status\n\n" +
            "Reporting-MTA: dns; mx.example.com\n\nFinal-Recipient: rfc822; receiver@example.com\nAction: failed\nStatus: 5.1.1\nDiagnostic-Code: smtp; 550 5.1.1 User unknown\n\n--b1--\n",
            "Envelope-to: bounces@example.com\nFrom: Mail Delivery System <mailer-daemon@mx.example.com>\nTo: bounces@example.com\nSubject: Delivery Status Notification (Delay)\n" +
            "Content-Type: multipart/report; report-type=delivery-status; boundary=\"b1\"\n\n--b1\nContent-Type: message/delivery-status\n\n" +
            "Reporting-MTA: dns; mx.example.com\n\nFinal-Recipient: rfc822; receiver@example.com\nAction: delayed\nStatus: 4.2.2\nDiagnostic-Code: smtp; 452 4.2.2 Mailbox over quota\n\n--b1--\n",
            "Envelope-to: bounces@example.com\nFrom: Receiver <receiver@example.com>\nTo: bounces@example.com\nSubject: Out of Office: Newsletter\nAuto-Submitted: auto-replied\n\nI am away until Monday.\n"
        };

        /// <summary>
        /// Each row takes base mail number mail and, when from is not empty, replaces from with to
        /// before parsing. Rows 4 and 5 rewrite the auto-reply's subject: "Undeliverable" makes it
        /// hard, "Re" leaves it Unknown. Row 6 swaps the 4xx diagnostic for a 554 one, making the
        /// delay hard. Row 7 adds a headers part whose Message-ID contains 550, yet the result
        /// stays soft. Row 8 replaces Final-Recipient with a To line, and the receiver is still
        /// found.
        /// </summary>
        [Theory]
        [InlineData(0, "", "", BounceType.HardBounce)]
        [InlineData(1, "", "", BounceType.SoftBounce)]
        [InlineData(2, "", "", BounceType.SoftBounce)]
        [InlineData(2, "Out of Office", "Undeliverable", BounceType.HardBounce)]
        [InlineData(2, "Out of Office", "Re", BounceType.Unknown)]
        [InlineData(1, "452 4.2.2 Mailbox over quota", "554 5.7.1 Rejected", BounceType.HardBounce)]
        [InlineData(1, "\n\n--b1--", "\n\n--b1\nContent-Type: text/rfc822-headers\n\nMessage-ID: <550.1@example.com>\n--b1--", BounceType.SoftBounce)]
        [InlineData(0, "Final-Recipient: rfc822; receiver@example.com", "To: Receiver <receiver@example.com>", BounceType.HardBounce)]
        public void ProcessRawBody_finds_the_receiver_and_the_bounce_type(int mail, string from, string to, BounceType type)
        {
            var message = Pop3BounceMessage.CreateMessage(1);
            // The text starts with a POP3 "+OK" status line, as a server's reply to a message
            // download does, and the parser is given it as is.
            message.ProcessRawBody("+OK 300 octets\n" + (from == "" ? Mails[mail] : Mails[mail].Replace(from, to)));
            // Receiver and type are compared as one string, so a failure shows both.
            Assert.Equal("receiver@example.com " + type, message.ReceiverEmail + " " + message.BounceType);
            // Parsing the body also marks the message as downloaded.
            Assert.True(message.Downloaded);
        }

        [Fact]
        public void HandleBounces_page_marks_hard_bounces_and_empties_the_mailbox()
        {
            // Three receivers, one per base mail: hard gets the failure report, soft the delay,
            // and away the auto-reply.
            var emails = new[] { "hard", "soft", "away" }.Select(TrackedSendOut.Address).ToArray();
            var sent = new TrackedSendOut(emails);
            for (var i = 0; i < 3; i++)
            {
                // File names carry the tag, so the final check can find any file this run left
                // behind.
                var file = sent.Tag + "." + i + ".localhost";
                // Each base mail is readdressed to its receiver, written to tmp and then moved to
                // new, as Maildir delivery does, so a reader never sees a half-written file.
                File.WriteAllText(Path.Combine(Maildir, "tmp", file), Mails[i].Replace("receiver@example.com", emails[i]));
                File.Move(Path.Combine(Maildir, "tmp", file), Path.Combine(Maildir, "new", file));
            }

            // Requesting the page runs the bounce handling and returns a table of what it found.
            var page = sent.Site.Send("App_Plugins/NewsletterStudio/Pages/HandleBounces.aspx").Content.ReadAsStringAsync().Result;
            // Each row holds the bounce type, then the address; the dictionary is keyed by
            // address.
            var rows = Regex.Matches(page, "<tr><td>(\\w+)</td><td>([^<]*)</td>").Cast<Match>().ToDictionary(m => m.Groups[2].Value, m => m.Groups[1].Value);
            Assert.Equal("HardBounce SoftBounce SoftBounce", string.Join(" ", emails.Select(e => rows[e])));

            // Tracking item status/error and subscriber status/error count: only the hard bounce is marked (Error 2, Bounced 2).
            Assert.Equal("2 BounceHandler: Hard Bounce|3 |3 ", string.Join("|", emails.Select(e => SiteClient.Scalar("select concat(Status, ' ', ifnull(Error, '')) from ns_emailtrackingitems where Email = @0", e))));
            // SiteClient.Scalar runs the query with the address as @0, one value per receiver;
            // ErrorCount shows 1 only for the hard bounce.
            Assert.Equal("2 1|1 0|1 0", string.Join("|", emails.Select(e => SiteClient.Scalar("select concat(Status, ' ', ErrorCount) from ns_subscribers where Email = @0", e))));
            // Every handled mail, the soft ones and the auto-reply included, must be gone from all
            // subfolders.
            Assert.Empty(Directory.GetFiles(Maildir, sent.Tag + "*", SearchOption.AllDirectories));
        }

        [Fact]
        public void HandleBounces_page_fails_at_once_when_the_mailbox_refuses_the_password()
        {
            var site = new SiteClient();
            var original = (JObject)site.Api("Settings/GetGeneralSettings");
            // The settings are cloned before the change, so the untouched original can be saved
            // back.
            var changed = (JObject)original.DeepClone();
            changed["bouncePassword"] = "wrong";
            site.SaveGeneralSettings(changed);
            try
            {
                // The request is waited on for at most 30 s. A wrong password must end it with an
                // error status rather than leave it hanging on the mailbox.
                var page = site.Http.GetAsync("App_Plugins/NewsletterStudio/Pages/HandleBounces.aspx");
                Assert.True(page.Wait(TimeSpan.FromSeconds(30)));
                Assert.False(page.Result.IsSuccessStatusCode);
            }
            finally
            {
                // Restores the settings even when an assertion fails, so the other bounce tests
                // can still log in.
                site.SaveGeneralSettings(original);
            }
        }
    }
}
