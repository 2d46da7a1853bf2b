using System.Net;
using System.Xml.Linq;
using System.Xml.XPath;
using Xunit;

namespace NewsletterStudio.Tests
{
    /// <summary>The running example site: the plug-in's start and the back-office login as the host stand-in does them.</summary>
    public class HostTests
    {
        [Fact]
        public void Start_ran_the_plug_ins_handler_which_names_its_section_in_the_hosts_language_file()
        {
            // The example's en.xml has no such key: only BootstrapNewsletterStudio.ApplicationStarting adds it.
            var lang = XDocument.Parse(new SiteClient(null).Http.GetStringAsync("umbraco/config/lang/en.xml").Result);
            var key = lang.XPathSelectElement("language/area[@alias='sections']/key[@alias='NewsletterStudio']");
            Assert.Equal("Newsletter Studio", key == null ? null : key.Value);
        }

        [Fact]
        public void Back_office_refuses_anonymous_and_wrong_logins_and_users_without_the_section()
        {
            const string dashboard = "umbraco/backoffice/NewsletterStudio/DashboardData/GetMainDashboardViewModel";
            var anonymous = new SiteClient(null).Send(dashboard);
            Assert.Equal(HttpStatusCode.Unauthorized, anonymous.StatusCode);
            Assert.Equal("Basic", anonymous.Headers.WwwAuthenticate.ToString().Split(' ')[0]);
            Assert.Equal(HttpStatusCode.Unauthorized, new SiteClient("admin", "wrong").Send(dashboard).StatusCode);

            // The editor is logged in (an action without the section check answers) but lacks the section.
            var editor = new SiteClient("editor", "editor");
            Assert.Equal(HttpStatusCode.OK, editor.Send("umbraco/backoffice/NewsletterStudio/BackofficeApi/GetAllMailingLists").StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, editor.Send(dashboard).StatusCode);

            Assert.Equal("2.1.6", (string)new SiteClient().Api("DashboardData/GetMainDashboardViewModel")["newsletterStudioVersion"]);
        }
    }
}
