/*
 * Drives the management features of the running shared site through its back-office API.
 * SiteClient sends the requests and returns the parsed JSON. SiteClient.Scalar reads or writes the
 * site's tables directly where a test needs a state, such as a status or a sent date, that the API
 * calls here don't set. ManageTests creates lists and newsletters with unique names through
 * NewList and NewNewsletter and checks membership, not exact contents, because the site keeps data
 * from other tests. ImportFormatTests and ApiSubscribeTests belong to the Data collection: they
 * call ImportSubscribersFileService and Api in-process against the repositories and check the
 * stored rows.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Core.ViewModels;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Infrastucture.Services;
using NewsletterStudio.Infrastucture.Services.DTO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NewsletterStudio.Tests
{
    /// <summary>Trees, newsletters, mailing lists, subscribers, import, export and dashboard through the site's back-office API.</summary>
    public class ManageTests
    {
        /// <summary>
        /// A new client for each test instance, with no base address set here.
        /// </summary>
        private readonly SiteClient _site = new SiteClient();

        private int NewList()
        {
            // Id 0 asks Save to create a list; the new id is read from the JSON reply.
            return (int)_site.Api("MailingList/Save", new { id = 0, name = "List " + DataFixture.Unique() })["id"];
        }

        private int NewNewsletter()
        {
            return (int)_site.Api("Newsletter/Save", new { id = 0, name = "Newsletter " + DataFixture.Unique() })["id"];
        }

        /// <summary>
        /// Null status and search send no filter, and the page number counts from 1.
        /// </summary>
        private JToken Subscribers(int list, int page = 1, int pageSize = 10, string status = null, string search = null)
        {
            return _site.Api("Subscriber/GetByMailingListId", new { currentPageNumber = page, pageSize, mailingListId = list, status, searchText = search });
        }

        private static string[] Emails(JToken page)
        {
            // Sorting lets the tests compare addresses whatever order the page lists them in.
            return page["subscribers"].Select(x => (string)x["email"]).OrderBy(x => x).ToArray();
        }

        [Fact]
        public void Newsletter_tree_shows_folders_newsletters_by_state_and_their_menus()
        {
            var draft = NewNewsletter();
            var sent = NewNewsletter();
            // The status and dates are written straight into the table, since Save above set only
            // a name; the assertions below show which folder each newsletter lands in.
            SiteClient.Scalar("UPDATE ns_newsletters SET Status = 3, ScheduledSendDate = @0 WHERE Id = @1", DateTime.Now.AddDays(1), draft);
            SiteClient.Scalar("UPDATE ns_newsletters SET Status = 4, SentDate = @0 WHERE Id = @1", DateTime.Now, sent);

            // The root node lists the three folders in this order.
            Assert.Equal(new[] { "draft", "sent", "archive" }, _site.Api("NewsletterTree/GetNodes?id=-1").Select(x => (string)x["Id"]));
            var draftNode = _site.Api("NewsletterTree/GetNodes?id=draft").Single(x => (string)x["Id"] == draft.ToString());
            // The scheduled draft carries both CSS classes, in this order.
            Assert.Equal(new[] { "ns-is-scheduled", "ns-has-error" }, draftNode["CssClasses"].Select(x => (string)x));
            var sentNode = _site.Api("NewsletterTree/GetNodes?id=sent").Single(x => (string)x["Id"] == sent.ToString());
            // A sent newsletter's node opens its analytics view.
            Assert.Equal("NewsletterStudio/Newsletter/analytics/" + sent, (string)sentNode["RoutePath"]);
            // A sent newsletter must not also appear among the drafts.
            Assert.DoesNotContain(sent.ToString(), _site.Api("NewsletterTree/GetNodes?id=draft").Select(x => (string)x["Id"]));

            Assert.Equal("create", (string)_site.Api("NewsletterTree/GetMenu?id=draft")["DefaultMenuAlias"]);
            // A draft's menu offers copy, delete and refresh, while the sent folder offers only
            // refresh.
            Assert.Equal(new[] { "copyNewsletter", "delete", "refreshNode" }, _site.Api("NewsletterTree/GetMenu?id=" + draft)["Items"].Select(x => (string)x["Alias"]));
            Assert.Equal(new[] { "refreshNode" }, _site.Api("NewsletterTree/GetMenu?id=sent")["Items"].Select(x => (string)x["Alias"]));
        }

        [Fact]
        public void Mailing_list_and_settings_trees_list_their_items()
        {
            var list = NewList();
            Assert.Contains(list.ToString(), _site.Api("MailingListTree/GetNodes?id=-1").Select(x => (string)x["Id"]));
            Assert.Equal(new[] { "delete" }, _site.Api("MailingListTree/GetMenu?id=" + list)["Items"].Select(x => (string)x["Alias"]));
            Assert.Equal(new[] { "settingsGeneral", "settingsSkins" }, _site.Api("SettingsTree/GetNodes?id=-1").Select(x => (string)x["Id"]));
            Assert.Contains("Default", _site.Api("SettingsTree/GetNodes?id=settingsSkins").Select(x => (string)x["Id"]));
        }

        [Fact]
        public void Newsletter_save_edit_preview_copy_and_delete()
        {
            // Send returns the raw response, so the status code of a refused save can be checked;
            // an empty name gives BadRequest.
            var refused = _site.Send("umbraco/backoffice/NewsletterStudio/Newsletter/Save", new { id = 0, name = "" });
            Assert.Equal(HttpStatusCode.BadRequest, refused.StatusCode);

            var id = NewNewsletter();
            // The model from GetById is edited and posted back whole, so every field that isn't
            // changed goes through the save unchanged.
            var model = (JObject)_site.Api("Newsletter/GetById?id=" + id);
            Assert.Equal("draft", (string)model["folderName"]);
            Assert.Equal("rte", (string)model["properties"].Single(x => (string)x["propertyAlias"] == "MessageBody")["view"]);
            model["properties"].Single(x => (string)x["propertyAlias"] == "EmailSubject")["value"] = "Subject of " + id;
            model["properties"].Single(x => (string)x["propertyAlias"] == "MessageBody")["value"] = "<p>Hello [name], body " + id + "</p>";
            Assert.Equal(id, (int)_site.Api("Newsletter/Save", model)["id"]);

            var preview = (string)_site.Api("Newsletter/GetPreviewById?id=" + id);
            // In the preview, [name] becomes "Subscriber Name".
            Assert.Contains("<p>Hello Subscriber Name, body " + id + "</p>", preview);

            var copy = (int)_site.Api("Newsletter/CopyToNew", new { sourceNewsletterId = id, name = "Copy of " + id })["id"];
            var copied = _site.Api("Newsletter/GetById?id=" + copy);
            Assert.Equal("Copy of " + id, (string)copied["name"]);
            // The copy takes the new name and keeps the source's subject.
            Assert.Equal("Subject of " + id, (string)copied["properties"].Single(x => (string)x["propertyAlias"] == "EmailSubject")["value"]);

            Assert.True((bool)_site.Api("Newsletter/DeleteById?id=" + copy)["success"]);
            // Scalar returns COUNT(*) as a long, hence 0L; the delete must leave the source
            // newsletter in place.
            Assert.Equal(0L, SiteClient.Scalar("SELECT COUNT(*) FROM ns_newsletters WHERE Id = @0", copy));
            Assert.Equal(1L, SiteClient.Scalar("SELECT COUNT(*) FROM ns_newsletters WHERE Id = @0", id));
        }

        [Fact]
        public void Mailing_list_save_get_rename_and_delete_with_its_subscribers()
        {
            var list = NewList();
            _site.Api("MailingList/Save", new { id = list, name = "Renamed " + list });
            Assert.Equal("Renamed " + list, (string)_site.Api("MailingList/GetById?id=" + list)["name"]);
            // The mailing list dropdown data comes back as Value and Text pairs.
            Assert.Contains(_site.Api("BackofficeApi/GetAllMailingLists"), x => (int)x["Value"] == list && (string)x["Text"] == "Renamed " + list);

            _site.Api("Subscriber/Save", new { id = 0, email = DataFixture.Unique() + "@example.com", mailingListId = list });
            Assert.True((bool)_site.Api("MailingList/DeleteById?id=" + list)["success"]);
            // Deleting a list also deletes its subscribers.
            Assert.Equal(0L, SiteClient.Scalar("SELECT COUNT(*) FROM ns_subscribers WHERE SubscriptionId = @0", list));
            Assert.DoesNotContain(_site.Api("BackofficeApi/GetAllMailingLists"), x => (int)x["Value"] == list);
        }

        [Fact]
        public void Subscribers_add_refuse_a_repeat_edit_page_search_filter_and_delete()
        {
            var list = NewList();
            var other = NewList();
            var ids = new[] { "anna", "bo", "cai" }.Select(n => (int)_site.Api("Subscriber/Save", new { id = 0, name = n, email = n + "@example.com", statusName = "Active", mailingListId = list })["id"]).ToArray();
            // The same address in a different list is accepted.
            _site.Api("Subscriber/Save", new { id = 0, name = "anna", email = "anna@example.com", mailingListId = other });

            var repeat = _site.Send("umbraco/backoffice/NewsletterStudio/Subscriber/Save", new { id = 0, email = "anna@example.com", mailingListId = list });
            // A second subscriber with the same address in the same list is refused, and the reply
            // names the address.
            Assert.Equal(HttpStatusCode.BadRequest, repeat.StatusCode);
            Assert.Contains("anna@example.com", repeat.Content.ReadAsStringAsync().Result);

            // Saving with an existing id edits that subscriber, changing its name and status.
            Assert.Equal("The subscriber was saved", (string)_site.Api("Subscriber/Save", new { id = ids[2], name = "Cai Dee", email = "cai@example.com", statusName = "Unsubscribed", mailingListId = list })["message"]);

            var first = Subscribers(list, 1, 2);
            Assert.Equal(3, (int)first["totalCount"]);
            Assert.Equal(2, first["subscribers"].Count());
            // Three subscribers at two per page leave one on page 2.
            Assert.Single(Subscribers(list, 2, 2)["subscribers"]);
            var unsubscribed = Subscribers(list, status: "Unsubscribed");
            Assert.Equal(new[] { "cai@example.com" }, Emails(unsubscribed));
            Assert.Equal("Cai Dee", (string)unsubscribed["subscribers"][0]["name"]);
            // The search text "bo@" finds only bo's address.
            Assert.Equal(new[] { "bo@example.com" }, Emails(Subscribers(list, search: "bo@")));

            Assert.True((bool)_site.Api("Subscriber/DeleteByIds", ids.Take(2).ToArray())["success"]);
            Assert.Equal(new[] { "cai@example.com" }, Emails(Subscribers(list)));
            // Deleting the ids in one list leaves anna's row in the other list.
            Assert.Single(Subscribers(other)["subscribers"]);
        }

        [Fact]
        public void ImportSubscibers_adds_a_json_list_skipping_repeats_and_reporting_addresses_already_there()
        {
            var list = NewList();
            _site.Api("Subscriber/Save", new { id = 0, email = "there@example.com", mailingListId = list });
            // The input holds one address twice, one already in the list and one that isn't an
            // email address.
            var subscribers = new[] { "new@example.com", "new@example.com", "there@example.com", "not-an-email" }.Select(e => new { email = e, name = "N" });

            var result = _site.Api("MailingList/ImportSubscibers", new { mailingListId = list, subscribers })["data"];
            // The invalid address and the repeat are dropped first, leaving two candidates. Only
            // "new" is actually added, because "there" already exists, and it is reported in
            // duplicates under the key "Email".
            Assert.Equal(2, (int)result["totalAddCount"]);
            Assert.Equal(1, (int)result["realAddCount"]);
            Assert.Equal("there@example.com", (string)result["duplicates"].Single()["Email"]);
            Assert.Equal(new[] { "new@example.com", "there@example.com" }, Emails(Subscribers(list)));
        }

        [Fact]
        public void ImportFile_reads_an_uploaded_file_in_the_chosen_format_and_refuses_other_content()
        {
            var list = NewList();
            var form = new MultipartFormDataContent();
            // The form carries a JSON model part and a file part. Type 3 is the "name;email" line
            // format, the same value as in ImportFormatTests' theory.
            form.Add(new StringContent("{\"mailingListId\":" + list + ",\"importSubscribersType\":3}"), "model");
            form.Add(new ByteArrayContent(Encoding.UTF8.GetBytes("Anna Berg;anna.berg@example.com\r\nBo Ek;bo@example.com\r\n")), "file", "list.txt");
            var response = _site.Http.PostAsync("umbraco/backoffice/NewsletterStudio/MailingList/ImportFile", form).Result;
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal(2, (int)JObject.Parse(response.Content.ReadAsStringAsync().Result)["realAddCount"]);
            var page = Subscribers(list);
            Assert.Equal(new[] { "anna.berg@example.com", "bo@example.com" }, Emails(page));
            // Rows imported through this endpoint show the status name "Added".
            Assert.Contains(page["subscribers"], x => (string)x["name"] == "Anna Berg" && (string)x["statusName"] == "Added");

            // A plain JSON body instead of a multipart form gives UnsupportedMediaType.
            Assert.Equal(HttpStatusCode.UnsupportedMediaType, _site.Send("umbraco/backoffice/NewsletterStudio/MailingList/ImportFile", new { mailingListId = list }).StatusCode);
        }

        [Fact]
        public void ExportToCsv_downloads_the_list_as_an_attachment_named_after_it()
        {
            var list = NewList();
            var name = (string)_site.Api("MailingList/GetById?id=" + list)["name"];
            _site.Api("Subscriber/Save", new { id = 0, name = "Anna Berg", email = "anna@example.com", statusName = "Active", mailingListId = list });

            var response = _site.Send("umbraco/backoffice/NewsletterStudio/Download/ExportToCsv?id=" + list);
            Assert.Equal("attachment", response.Content.Headers.ContentDisposition.DispositionType);
            // The file name may come quoted in the header, so the quotes are trimmed before
            // comparing.
            Assert.Equal(name + ".csv", response.Content.Headers.ContentDisposition.FileName.Trim('"'));
            var lines = response.Content.ReadAsStringAsync().Result.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal("Name;Email;Added;Status;ErrorCount", lines[0]);
            // One header line and one subscriber line; empty lines, such as after the final line
            // break, are dropped by the split.
            Assert.Equal(2, lines.Length);
            Assert.StartsWith("Anna Berg;anna@example.com;", lines[1]);
            Assert.EndsWith(";Active;0", lines[1]);
        }

        [Fact]
        public void Dashboard_shows_drafts_newsletters_sent_in_the_last_two_weeks_and_the_trial()
        {
            var draft = NewNewsletter();
            var recent = NewNewsletter();
            var old = NewNewsletter();
            SiteClient.Scalar("UPDATE ns_newsletters SET Status = 4, SentDate = @0 WHERE Id = @1", DateTime.Now.AddDays(-13), recent);
            // Sent 13 and 15 days ago, one on each side of the two-week limit.
            SiteClient.Scalar("UPDATE ns_newsletters SET Status = 4, SentDate = @0 WHERE Id = @1", DateTime.Now.AddDays(-15), old);

            var dashboard = _site.Api("DashboardData/GetMainDashboardViewModel");
            Assert.Contains(dashboard["drafts"], x => (int)x["id"] == draft);
            var sent = dashboard["sent"].Select(x => (int)x["id"]).ToList();
            Assert.Contains(recent, sent);
            Assert.DoesNotContain(old, sent);
            // A newsletter marked as sent must not stay among the drafts.
            Assert.DoesNotContain(dashboard["drafts"], x => (int)x["id"] == recent);
            Assert.True((bool)dashboard["isTrialMode"]);
            Assert.Equal("Newsletter Studio v2.1.6 (trial-mode)", (string)dashboard["headline"]);
        }

        [Fact]
        public void Dashboard_model_without_any_newsletter_serializes_as_having_none()
        {
            // A model with no newsletters set serializes hasAnyNewsletters as false.
            Assert.Contains("\"hasAnyNewsletters\":false", JsonConvert.SerializeObject(new DashboardNewsletterMainViewModel()));
        }
    }

    [Collection("Data")]
    public class ImportFormatTests
    {
        /// <summary>
        /// Expected values are "Name &lt;email&gt;" entries, sorted by address and joined by "|".
        /// Invalid and repeated addresses are dropped. Where a format has no name, the name comes
        /// from the local part, so "anna.berg" gives "Anna Berg". Type 3 drops a line with an empty
        /// name and ignores the extra field; type 5 keeps only the line with exactly three quoted
        /// fields.
        /// </summary>
        [Theory]
        [InlineData(0, "anna.berg@example.com, bo@example.com,\r\ncai@example.com,bo@example.com,no-email", "Anna Berg <anna.berg@example.com>|Bo <bo@example.com>|Cai <cai@example.com>")]
        [InlineData(1, "anna.berg@example.com;bo@example.com ;\r\ncai@example.com", "Anna Berg <anna.berg@example.com>|Bo <bo@example.com>|Cai <cai@example.com>")]
        [InlineData(2, "anna.berg@example.com\r\n\r\n bo@example.com \r\nno-email\r\nbo@example.com", "Anna Berg <anna.berg@example.com>|Bo <bo@example.com>")]
        [InlineData(3, "Anna Berg;anna@example.com;extra\r\n;bo@example.com\r\nCai; cai@example.com", "Anna Berg <anna@example.com>|Cai <cai@example.com>")]
        [InlineData(4, "Anna Berg,anna@example.com\r\nBo Ek,not-an-email\r\nCai,cai@example.com", "Anna Berg <anna@example.com>|Cai <cai@example.com>")]
        [InlineData(5, "\"Anna\",\"Berg\",\"anna@example.com\"\r\nBo,bo@example.com\r\nCai,Dee,cai@example.com,x", "Anna Berg <anna@example.com>")]
        public void ImportFileFromPath_reads_each_of_the_six_formats(int type, string content, string expected)
        {
            var list = DataFixture.MailingList();
            var repository = GlobalFactory.Current.SubscriberRepository;
            var file = Path.GetTempFileName();
            File.WriteAllText(file, content);
            // The service reads the open stream; the type picks one of the six formats in the
            // theory data.
            var response = new ImportSubscribersFileService(repository).ImportFileFromPath(new ImportSubscibersFileDTO
            {
                FileStream = File.OpenRead(file), ImportSubscribersType = type, MailingListId = list
            });
            File.Delete(file);

            var saved = repository.GetAllSubscribers(list, "", "", new Web.Pager(10, 0)).Items;
            // RealAddCount equals the number of entries expected to be stored.
            Assert.Equal(expected.Split('|').Length, response.RealAddCount);
            Assert.Equal(expected, string.Join("|", saved.OrderBy(x => x.Email).Select(x => x.Name + " <" + x.Email + ">")));
            // Every row stored by a file import carries the FromImport status.
            Assert.All(saved, x => Assert.Equal(SubscriberStatus.FromImport, x.Status));
        }

        [Fact]
        public void GetFileEncoding_knows_the_little_endian_utf16_byte_order_mark()
        {
            // A stream that starts with these two bytes is read as Encoding.Unicode.
            Assert.Equal(Encoding.Unicode, ImportSubscribersFileService.GetFileEncoding(new MemoryStream(new byte[] { 0xff, 0xfe, 0x61, 0 })));
        }
    }

    [Collection("Data")]
    public class ApiSubscribeTests
    {
        /// <summary>
        /// Every stored row for the address, across all lists.
        /// </summary>
        private static Subscriber[] Rows(string email)
        {
            return GlobalFactory.Current.SubscriberRepository.GetSubscribersByEmail(email).ToArray();
        }

        [Fact]
        public void Subscribe_adds_to_the_given_or_first_list_and_reactivates_an_address_already_there()
        {
            var list = DataFixture.MailingList();
            // Subscribe without a list puts the address in this first list.
            var first = GlobalFactory.Current.MailingListRepository.GetAll().First().Id;
            var email = "anna.berg." + DataFixture.Unique() + "@example.com";

            Assert.True(Api.Subscribe(email, list));
            var row = Rows(email).Single();
            Assert.Equal(Tuple.Create(list, SubscriberStatus.Added), Tuple.Create(row.SubscriptionId, row.Status.Value));
            // The name comes from the address, so "anna.berg.<unique>" gives a name starting "Anna
            // Berg ".
            Assert.StartsWith("Anna Berg ", row.Name);

            row.Status = SubscriberStatus.Unsubscribed;
            GlobalFactory.Current.SubscriberRepository.Save(row);
            Assert.True(Api.Subscribe(email, " Anna ", list));
            // Subscribing an address that is already unsubscribed in the list sets that same row
            // to Active, with no second row.
            Assert.Equal(SubscriberStatus.Active, Rows(email).Single().Status);

            var other = "bo." + DataFixture.Unique() + "@example.com";
            Assert.True(Api.Subscribe(other));
            Assert.True(Api.Subscribe(" " + other.ToUpper() + " ", "Bo"));
            // Padding and upper case still resolve to the same address, and every row for it is in
            // the first list.
            Assert.Equal(new[] { first }, Rows(other).Select(x => x.SubscriptionId).Distinct());
            // The row saved last carries the name given in the second call.
            Assert.Equal("Bo", Rows(other).Last().Name);
        }

        [Fact]
        public void Subscribe_refuses_an_invalid_email_an_empty_name_and_no_list()
        {
            // An invalid address, a blank name and list 0 each throw ArgumentException.
            Assert.Throws<ArgumentException>(() => Api.Subscribe("not-an-email", "Name", 1));
            Assert.Throws<ArgumentException>(() => Api.Subscribe("a@example.com", " ", 1));
            Assert.Throws<ArgumentException>(() => Api.Subscribe("a@example.com", "Name", 0));
        }

        [Fact]
        public void UnSubscribe_sets_unsubscribed_in_the_named_list_only()
        {
            var list = DataFixture.MailingList();
            var other = DataFixture.MailingList();
            var email = DataFixture.Unique() + "@example.com";
            Api.Subscribe(email, "N", list);
            Api.Subscribe(email, "N", other);

            // The provider name "NewsletterStudioSubscriptionProvider_" plus a list id picks that
            // list. Only that list's row becomes Unsubscribed, and the other stays Added.
            Assert.True(Api.UnSubscribe(email, "NewsletterStudioSubscriptionProvider_" + list));
            Assert.Equal(SubscriberStatus.Unsubscribed, Rows(email).Single(x => x.SubscriptionId == list).Status);
            Assert.Equal(SubscriberStatus.Added, Rows(email).Single(x => x.SubscriptionId == other).Status);
            // An unknown provider prefix matches no list and returns false.
            Assert.False(Api.UnSubscribe(email, "NoSuchProvider_" + list));
        }
    }
}
