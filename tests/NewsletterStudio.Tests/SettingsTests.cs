/*
 * Exercises the site's back-office settings endpoints over HTTP through SiteClient, plus
 * in-process checks of the skin folder repository and of the localization fallback. The general
 * settings test saves a changed deep copy of the current settings. It then checks that the change
 * is read back and shows in the settings tree and in the insert-URL dialog. The original is
 * restored in a finally block, so later tests see an unchanged site. Skin tests create, rename and
 * delete skin files under unique names from DataFixture. LocalizationRuleTests overrides GetAll
 * with a fixed dictionary to test Get without the site.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using NewsletterStudio.Infrastucture.Data;
using NewsletterStudio.Infrastucture.Services;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NewsletterStudio.Tests
{
    /// <summary>General settings, SMTP test, texts, skins and dialogs through the site's back-office API.</summary>
    public class SettingsTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own client. This
        /// parameterless client sees the settings tree unhidden while settings are admin-only,
        /// unlike the editor login below.
        /// </summary>
        private readonly SiteClient _site = new SiteClient();

        [Fact]
        public void SaveGeneralSettings_is_read_back_replaces_the_smtp_servers_wholesale_and_rules_the_tree_and_url_dialog()
        {
            // Kept untouched so the finally block can save it back whichever assertion fails.
            var original = (JObject)_site.Api("Settings/GetGeneralSettings");
            // Deep copy, so edits to changed, including the template node taken from it below,
            // leave original intact for the restore.
            var changed = (JObject)original.DeepClone();
            // The unique suffix proves the value read back comes from this save and not from an
            // earlier run.
            changed["gaContent"] = "content-" + DataFixture.Unique();
            // Turning this on is what makes the editor's settings root node hidden below.
            changed["settingsOnlyForAdmins"] = true;
            // The node belongs to changed, so marking it checked is part of the saved settings;
            // its value must then appear among the dialog's allowed templates.
            var template = changed["templates"].First();
            template["checked"] = true;
            // Both servers reach the local mail server, so send-outs running meanwhile still work.
            changed["smtps"] = JArray.FromObject(new[] { new { host = "127.0.0.1", port = 25 }, new { host = "localhost", port = 25 } });
            try
            {
                Assert.Equal(true, (bool)_site.SaveGeneralSettings(changed)["success"]);
                var read = _site.Api("Settings/GetGeneralSettings");
                Assert.Equal(changed["gaContent"], read["gaContent"]);
                // Two servers saved come back as exactly these two, in order: the list is
                // replaced, not merged with the old entries.
                Assert.Equal(new[] { "127.0.0.1", "localhost" }, read["smtps"].Select(x => (string)x["host"]));
                // The editor login's raw response carries a hidden marker because
                // settingsOnlyForAdmins is now true.
                Assert.Contains("hidden", new SiteClient("editor", "editor").Send("umbraco/backoffice/NewsletterStudio/SettingsTree/GetRootNode").Content.ReadAsStringAsync().Result);
                // The same node for the default client has no CSS classes.
                Assert.Empty(_site.Api("SettingsTree/GetRootNode")["CssClasses"]);
                // Lowercased, since the dialog lists the allowed template values in lower case.
                Assert.Contains(((string)template["value"]).ToLower(), _site.Api("Dialog/GetInsertUrlContentViewModel")["allowedTemplates"].Select(x => (string)x["value"]));
            }
            finally
            {
                _site.SaveGeneralSettings(original);
            }
            // Checked after restoring: the server count must match the original again, so the
            // restore also replaced the list wholesale.
            var restored = _site.Api("Settings/GetGeneralSettings");
            Assert.Equal(original["smtps"].Count(), restored["smtps"].Count());
            Assert.Equal(original["gaContent"], restored["gaContent"]);
        }

        [Fact]
        public void TestSmtpServer_answers_success_for_the_local_mail_server_and_the_failure_text_for_a_closed_port()
        {
            // The local mail server on port 25 answers with success.
            Assert.Equal(true, (bool)_site.Api("Settings/TestSmtpServer", new { host = "127.0.0.1", port = 25 })["success"]);

            // Port 0 lets the system choose a free port; stopping the listener at once leaves a
            // port where nothing listens, so the connect must fail.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var closedPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Sent raw rather than through Api so the 400 status and the body can both be checked.
            var response = _site.Send("umbraco/backoffice/NewsletterStudio/Settings/TestSmtpServer", new { host = "127.0.0.1", port = closedPort });
            var answer = JObject.Parse(response.Content.ReadAsStringAsync().Result);
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.False((bool)answer["success"]);
            Assert.StartsWith("Could not connect to the SMTP server: ", (string)answer["message"]);
            // Longer than the prefix, so the connection error's own text follows it.
            Assert.True(((string)answer["message"]).Length > "Could not connect to the SMTP server: ".Length);
        }

        [Fact]
        public void Localization_GetAll_gives_the_texts_by_area_and_key()
        {
            // Keys join area and key with an underscore, e.g. area ns and key newsletters give
            // ns_newsletters.
            var texts = _site.Api("Localization/GetAll");
            Assert.Equal("Newsletters", (string)texts["ns_newsletters"]);
            Assert.Equal("The settings were saved", (string)texts["ns_settingsSaved"]);
        }

        [Fact]
        public void Skin_create_get_save_under_a_new_name_and_delete_work_on_the_skins_folder()
        {
            var name = "Skin " + DataFixture.Unique();
            // Create returns the alias in data; for a name with a space it equals the name
            // unchanged.
            var alias = (string)_site.Api("Settings/Create", new { name })["data"];
            Assert.Equal(name, alias);
            // URL-encoded because the alias contains a space.
            var skin = _site.Api("Settings/GetSkinViewModelById?id=" + WebUtility.UrlEncode(alias));
            // A new skin's content holds the [content] placeholder.
            Assert.Contains("[content]", (string)skin["content"]);
            // The skins folder node lists each skin with its alias as Id.
            Assert.Contains(alias, _site.Api("SettingsTree/GetNodes?id=settingsSkins").Select(x => (string)x["Id"]));

            // Saving under another name renames the file: the old alias is gone.
            var saved = _site.Api("Settings/SaveSkin", new { alias, name = name + "_b", content = "<div>[content]</div>" });
            // The name "Skin x_b" gives the alias "Skin x b": saving turns the underscore into a
            // space.
            var newAlias = (string)saved["data"]["alias"];
            Assert.Equal(name + " b", newAlias);
            Assert.Equal("<div>[content]</div>", (string)_site.Api("Settings/GetSkinViewModelById?id=" + WebUtility.UrlEncode(newAlias))["content"]);
            // The old alias now gives a 500, since its file was renamed; sent raw to read the
            // status.
            Assert.Equal(HttpStatusCode.InternalServerError, _site.Send("umbraco/backoffice/NewsletterStudio/Settings/GetSkinViewModelById?id=" + WebUtility.UrlEncode(alias)).StatusCode);

            Assert.Equal(true, (bool)_site.Api("Settings/Delete", new { alias = newAlias })["success"]);
            Assert.DoesNotContain(newAlias, _site.Api("SettingsTree/GetNodes?id=settingsSkins").Select(x => (string)x["Id"]));
        }

        [Fact]
        public void Skin_file_named_with_an_underscore_is_read_by_its_alias_while_open_elsewhere_and_keeps_it_when_saved()
        {
            // Works in-process on the skins folder directly, not through the site.
            var repo = new SkinFolderRepository();
            var alias = "My_skin-" + DataFixture.Unique();
            // The file is the alias plus .html, and the alias keeps its underscore, unlike aliases
            // made through SaveSkin above.
            var file = Path.Combine(Path.GetFullPath(SkinFolderRepository.SkinsStoragePath), alias + ".html");
            Directory.CreateDirectory(SkinFolderRepository.SkinsStoragePath);
            File.WriteAllText(file, "<p>[content]</p>");
            // A read handle stays open while GetByAlias runs, so the repository's read must allow
            // another reader of the same file.
            using (File.OpenRead(file))
                Assert.Equal("<p>[content]</p>", repo.GetByAlias(alias).Content);

            var skin = repo.GetAll(true).Single(x => x.Alias == alias);
            // Saving the listed skin unchanged must keep the underscore alias and the same file.
            repo.Save(skin);
            Assert.Equal(alias, skin.Alias);
            Assert.True(File.Exists(file));
            repo.Remove(alias);
        }

        [Fact]
        public void Dialogs_give_the_url_options_list_the_templates_and_give_their_html()
        {
            // The site's settings have directory URLs turned off.
            Assert.Equal(false, (bool)_site.Api("Dialog/GetInsertUrlContentViewModel")["useDirectoryUrls"]);
            var template = _site.Api("Dialog/GetTemplateList").Single(x => (string)x["alias"] == "Two_columns");
            // A template's URL is the templates folder plus its alias and .html.
            Assert.Equal("/app_plugins/newsletterstudio/templates/Two_columns.html", (string)template["url"]);

            var html = _site.Send("umbraco/backoffice/NewsletterStudio/Dialog/GetTemplateContentByAlias?alias=Two_columns");
            Assert.Equal("text/html", html.Content.Headers.ContentType.MediaType);
            Assert.Contains("<table", html.Content.ReadAsStringAsync().Result);
            // An unknown alias gives a 500.
            Assert.Equal(HttpStatusCode.InternalServerError, _site.Send("umbraco/backoffice/NewsletterStudio/Dialog/GetTemplateContentByAlias?alias=none" + DataFixture.Unique()).StatusCode);
        }
    }

    public class LocalizationRuleTests
    {
        /// <summary>
        /// Replaces GetAll with one fixed entry, so Get runs against a known dictionary without the
        /// site.
        /// </summary>
        private class Texts : LocalizationService
        {
            public override Dictionary<string, string> GetAll()
            {
                return new Dictionary<string, string> { { "ns_known", "Known text" } };
            }
        }

        [Fact]
        public void Get_gives_the_text_or_the_key_itself_when_no_text_has_it()
        {
            var texts = new Texts();
            Assert.Equal("Known text", texts.Get("ns_known"));
            // A missing key comes back as itself, whether or not it has an underscore.
            Assert.Equal("ns_missingText", texts.Get("ns_missingText"));
            Assert.Equal("nounderscore", texts.Get("nounderscore"));
        }
    }
}
