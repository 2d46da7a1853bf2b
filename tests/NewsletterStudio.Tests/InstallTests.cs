/*
 * Runs the plug-in's whole package lifecycle against a separate site instance and database. The
 * test clears the plug-in tables and lays out a fresh site folder. It starts the site with
 * example/run so the package installs, checks the database, config files and API, uninstalls and
 * checks what was removed, and installs again as an upgrade. Last it fakes an older recorded
 * version to check that the upgrade step adds the column back. Run starts bash in the repository
 * root with environment variables that point example/run at this instance. Rows opens its own
 * MySQL connection to the same database, and the finally block always stops the site.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using MySql.Data.MySqlClient;
using Xunit;

namespace NewsletterStudio.Tests
{
    /// <summary>
    /// Install, uninstall and upgrade through the host stand-in's package installer, on a site instance of
    /// their own that the test lays out, starts and stops with example/run: its own folder, ports
    /// (NS_INSTALL_PORT, default 8081) and database (NS_INSTALL_DB, as example/run's NS_DB; its user must see
    /// no other database of the plug-in, as UpgradeHelper counts the tables of every database it sees).
    /// The shared site of the other tests stays installed.
    /// </summary>
    public class InstallTests
    {
        /// <summary>
        /// Every path, port and connection setting below comes from this port, so an instance on
        /// another port never shares them.
        /// </summary>
        private static readonly int Port = int.Parse(Environment.GetEnvironmentVariable("NS_INSTALL_PORT") ?? "8081");
        private static readonly string Db = Environment.GetEnvironmentVariable("NS_INSTALL_DB") ?? "database=newsletterstudio_install;user id=nsinstall;password=nsinstall";
        private static readonly string RunFolder = "/tmp/newsletterstudio-install-" + Port;
        private static readonly string Site = RunFolder + "/site/";
        /// <summary>
        /// The folder five levels above the test output directory, which Run uses as the working
        /// directory and where the example site files are read from.
        /// </summary>
        private static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));

        [Fact]
        public void Installs_on_an_empty_database_uninstall_removes_its_files_and_a_second_install_is_an_upgrade()
        {
            // (No DROP TABLE IF EXISTS: the note it leaves comes back in a character set MySql.Data cannot read.)
            var tables = Rows("SELECT CONVERT(table_name USING utf8mb4) FROM information_schema.tables WHERE table_schema = DATABASE()");
            // Only the tables that exist are dropped, with the referencing ones first.
            foreach (var table in new[] { "ns_trackingitems", "ns_emailtrackingitems", "ns_subscribers", "ns_subscriptions", "ns_newsletters" }.Where(tables.Contains))
                Rows("DROP TABLE " + table);
            // A fresh site on that database whose admin (user 0) has no access to the section yet.
            Run("rm -rf " + Site + " && mkdir -p " + Site + "App_Data");
            var users = XDocument.Load(Root + "/example/App_Data/users.xml");
            // User 0 gets "content" as its only section, and the install has to add its own
            // section.
            users.Root.Elements("user").First(u => (string)u.Attribute("id") == "0").SetAttributeValue("sections", "content");
            users.Save(Site + "App_Data/users.xml");
            try
            {
                // Without a build, the site starts from what is already built, and its output must
                // show the package as installed.
                Assert.Contains("Packages installed now: [\"NewsletterStudio\"]", Run("example/run --no-build"));
                var log = File.ReadAllText(Site + "App_Data/Logs/log.txt");
                Assert.Contains("ApplicationStarting ran: NewsletterStudio.Bootstrapping.BootstrapNewsletterStudio", log);
                // The log must not contain an " Error " entry from the first start.
                Assert.DoesNotContain(" Error ", log);

                // A fresh install seeds one mailing list named "Default".
                Assert.Equal(new[] { "Default" }, Rows("SELECT Name FROM ns_Subscriptions"));
                var config = XDocument.Load(Site + "config/newsletterStudio.config").Root;
                Assert.Equal("2.1.6", (string)config.Attribute("lastInstalledVersion"));
                // A fresh install writes 13 render tasks; the upgrade path below leaves only
                // PreMailer.
                Assert.Equal(13, config.Element("renderTasks").Elements("add").Count());
                Assert.Equal("localhost", (string)config.Element("outgoingEmail").Element("smtpServers").Element("add").Attribute("host"));
                var dataType = XDocument.Load(Site + "App_Data/datatypes.xml").Root.Elements("dataType")
                    .Single(d => (string)d.Attribute("name") == "Richtext Editor Newsletter Studio");
                // The config must point at the id of the rich text data type that the install
                // created.
                Assert.Equal((string)dataType.Attribute("id"), (string)config.Attribute("tinyMCEDataTypeId"));
                Assert.Equal("Ntext", (string)dataType.Attribute("dbType"));
                var tinyMce = File.ReadAllText(Site + "config/tinyMceConfig.config");
                Assert.Contains("<umbracoAlias>newsletterstudiotemplate</umbracoAlias>", tinyMce);
                Assert.Contains("<plugin loadOnFrontend=\"true\">newsletterstudio</plugin>", tinyMce);
                Assert.Contains("img[data-url|id|", tinyMce);
                Assert.Contains("<section alias=\"NewsletterStudioDashboard\">", File.ReadAllText(Site + "config/Dashboard.config"));
                Assert.Contains("version=\"2\"", File.ReadAllText(Site + "config/ClientDependency.config"));
                // The back-office endpoint answers once the package is installed and gives
                // NotFound after the uninstall.
                Assert.Equal(HttpStatusCode.OK, Client().Send("umbraco/backoffice/NewsletterStudio/DashboardData/GetMainDashboardViewModel").StatusCode);

                Assert.Contains("Uninstalled NewsletterStudio: true", Run("example/run uninstall"));
                // The uninstall must empty App_Plugins and remove every NewsletterStudio assembly
                // from bin.
                Assert.Empty(Directory.GetFileSystemEntries(Site + "App_Plugins"));
                Assert.Empty(Directory.GetFiles(Site + "bin", "NewsletterStudio.*"));
                Assert.False(File.Exists(Site + "config/newsletterStudio.config"));
                Assert.DoesNotContain("Richtext Editor Newsletter Studio", File.ReadAllText(Site + "App_Data/datatypes.xml"));
                Assert.DoesNotContain("NewsletterStudioDashboard", File.ReadAllText(Site + "config/Dashboard.config"));
                Assert.Equal(HttpStatusCode.NotFound, Client().Send("umbraco/backoffice/NewsletterStudio/DashboardData/GetMainDashboardViewModel").StatusCode);

                // The files come back and the tables are still there: the install runs as an upgrade.
                Assert.Contains("Packages installed now: [\"NewsletterStudio\"]", Run("example/run --no-build"));
                Assert.Equal(new[] { "Default" }, Rows("SELECT Name FROM ns_Subscriptions"));
                config = XDocument.Load(Site + "config/newsletterStudio.config").Root;
                // On the upgrade path the config has a single render task and the rich text data
                // type isn't added again.
                Assert.Equal(new[] { "PreMailer" }, config.Element("renderTasks").Elements("add").Select(e => (string)e.Attribute("name")));
                Assert.Equal("2.1.6", (string)config.Attribute("lastInstalledVersion"));
                Assert.DoesNotContain("Richtext Editor Newsletter Studio", File.ReadAllText(Site + "App_Data/datatypes.xml"));

                // Installed again over a config that records 1.9.0: the 2.0.0 step adds its column, the older steps
                // do not run again.
                Rows("ALTER TABLE ns_EmailTrackingItems DROP COLUMN CustomData");
                config.SetAttributeValue("lastInstalledVersion", "1.9.0");
                config.Document.Save(Site + "config/newsletterStudio.config");
                var packages = XDocument.Load(Site + "App_Data/packages.xml");
                // Removing the package entries makes the next start treat the package as not
                // installed and install it again.
                packages.Root.Elements("package").Remove();
                packages.Save(Site + "App_Data/packages.xml");
                // Deleting the log means the Error check below sees only this run.
                File.Delete(Site + "App_Data/Logs/log.txt");
                Assert.Contains("Packages installed now: [\"NewsletterStudio\"]", Run("example/run --no-build"));
                Assert.DoesNotContain(" Error ", File.ReadAllText(Site + "App_Data/Logs/log.txt"));
                Assert.Contains("CustomData", Rows("SELECT CONVERT(column_name USING utf8mb4) FROM information_schema.columns WHERE table_schema = DATABASE() AND table_name = 'ns_emailtrackingitems'"));
            }
            finally
            {
                // Stops the site even when an assertion failed, so the port isn't left in use.
                Run("example/run stop");
            }
        }

        /// <summary>
        /// Points a client at this instance's HTTP port instead of the shared site.
        /// </summary>
        private static SiteClient Client()
        {
            var client = new SiteClient();
            client.Http.BaseAddress = new Uri("http://127.0.0.1:" + Port + "/");
            return client;
        }

        /// <summary>Runs a command in the repository's root against this site instance; returns its output.</summary>
        private static string Run(string command)
        {
            // The command goes inside a double-quoted bash -c argument, so it must not contain
            // double quotes. Its stdout and stderr are both sent to a file next to RunFolder,
            // which is read back after the process exits.
            var info = new ProcessStartInfo("bash", "-c \"" + command + " > " + RunFolder + ".out 2>&1\"")
            {
                UseShellExecute = false,
                WorkingDirectory = Root
            };
            info.EnvironmentVariables["NS_RUN"] = RunFolder;
            info.EnvironmentVariables["NS_DB"] = Db;
            info.EnvironmentVariables["NS_HTTP_PORT"] = Port.ToString();
            // The FastCGI port is 1000 above the HTTP port, so the default 8081 gives 9081.
            info.EnvironmentVariables["NS_FASTCGI_PORT"] = (Port + 1000).ToString();
            using (var process = Process.Start(info))
            {
                process.WaitForExit();
                var output = File.ReadAllText(RunFolder + ".out");
                // A nonzero exit fails the test, and the message carries the command and
                // everything it printed.
                Assert.True(process.ExitCode == 0, command + ": " + output);
                return output;
            }
        }

        /// <summary>
        /// Each call opens a new connection and returns the first column of every row as a string.
        /// Statements that return no rows, such as DROP and ALTER, give an empty list.
        /// </summary>
        private static List<string> Rows(string sql)
        {
            var rows = new List<string>();
            using (var connection = new MySqlConnection("server=127.0.0.1;port=3306;" + Db))
            using (var command = new MySqlCommand(sql, connection))
            {
                connection.Open();
                using (var reader = command.ExecuteReader())
                    while (reader.Read()) rows.Add(reader.GetString(0));
            }
            return rows;
        }
    }
}
