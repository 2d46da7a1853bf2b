/*
 * Sets up the shared database for the "Data" test collection and gives the tests small helpers
 * that insert rows with unique names. The fixture constructor runs once for the collection. It
 * drops each plug-in table that exists, with referencing tables before the tables they point at,
 * and then recreates the whole schema. The tests never clear tables, so they insert their own rows
 * through Unique, Newsletter and MailingList and filter results down to their own ids.
 * DataSchemaTests then checks the keys and indexes that CreateTables produced, and how legacy
 * connection strings are cut.
 */
using System;
using System.Collections.Generic;
using NewsletterStudio.Core.Model;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Infrastucture.Data;
using NewsletterStudio.Infrastucture.Data.Detection;
using NewsletterStudio.Infrastucture.Data.Schema;
using Xunit;

namespace NewsletterStudio.Tests
{
    /// <summary>
    /// Drops the tables and creates them once for the "Data" collection. The data layer keeps one
    /// connection per thread, so the classes of this collection run one after another.
    /// </summary>
    public class DataFixture
    {
        public DataFixture()
        {
            // A separate database instance that only the fixture uses, to drop the old tables and
            // check which ones exist.
            var db = DatabaseFactory.GetNewDatabaseInstance();
            // The order matters: ns_emailtrackingitems goes before ns_newsletters and
            // ns_subscribers before ns_subscriptions, because MySQL refuses to drop a table that a
            // foreign key still references.
            foreach (var table in new[] { "ns_trackingitems", "ns_emailtrackingitems", "ns_subscribers", "ns_subscriptions", "ns_newsletters" })
                // Not DROP TABLE IF EXISTS: the note it leaves for a missing table comes back in a
                // character set MySql.Data 6.9 cannot read.
                if (db.ExecuteScalar<int>("SELECT COUNT(*) FROM information_schema.tables WHERE table_schema = DATABASE() AND table_name = @0", table) > 0)
                    db.Execute("DROP TABLE " + table);
            // Runs only after every drop, so the schema is built from nothing and matches what
            // DataSchemaTests expects.
            new DatabaseDefaultSchema().CreateTables();
        }

        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens; the first 12 are kept so names and
        /// email local parts stay short and still differ from one run to the next.
        /// </summary>
        public static string Unique()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        /// <summary>
        /// Saves a newsletter with a fixed subject and sender and a unique name. The tests rely on
        /// Save to fill n.Id, which DataNewsletterTests checks with Id &gt; 0. The same object is
        /// returned, so callers can edit it and save it again.
        /// </summary>
        public static Newsletter Newsletter(int status = NewsletterStatus.Created, DateTime? sent = null, DateTime? scheduled = null)
        {
            var n = new Newsletter { Name = Unique(), EmailSubject = "S", EmailFrom = "f@example.com", CreatedByUserId = 0, Status = status, SentDate = sent, ScheduledSendDate = scheduled };
            GlobalFactory.Current.NewsletterRepository.Save(n);
            return n;
        }

        /// <summary>
        /// Returns whatever Save returns; the callers use it as the new list's id.
        /// </summary>
        public static int MailingList()
        {
            return GlobalFactory.Current.MailingListRepository.Save(new MailingList { Name = Unique() });
        }
    }

    /// <summary>
    /// xUnit creates DataFixture once, before the first class in this collection, and runs the
    /// classes of one collection one after another.
    /// </summary>
    [CollectionDefinition("Data")]
    public class DataCollection : ICollectionFixture<DataFixture> { }

    [Collection("Data")]
    public class DataSchemaTests
    {
        [Fact]
        public void CreateTables_makes_five_tables_with_auto_increment_keys_foreign_keys_and_indexes()
        {
            // INFORMATION_SCHEMA answers in utf8mb3, which the MySQL driver cannot decode: convert.
            var db = DatabaseFactory.GetNewDatabaseInstance();
            // Builds "SELECT CONVERT(what USING utf8mb4) FROM INFORMATION_SCHEMA.<where> AND
            // TABLE_SCHEMA = DATABASE() ORDER BY 1". The where argument must therefore bring its
            // own WHERE clause, and the sorting makes the comparisons with the fixed arrays
            // independent of order.
            Func<string, string, List<string>> rows = (what, where) => db.Fetch<string>("SELECT CONVERT(" + what + " USING utf8mb4) FROM INFORMATION_SCHEMA." + where + " AND TABLE_SCHEMA = DATABASE() ORDER BY 1");
            // Only tables whose Id column is an auto-increment primary key pass the filter, so
            // getting all five names proves that every table has such a key.
            Assert.Equal(new[] { "ns_emailtrackingitems", "ns_newsletters", "ns_subscribers", "ns_subscriptions", "ns_trackingitems" },
                rows("TABLE_NAME", "COLUMNS WHERE TABLE_NAME LIKE 'ns%' AND COLUMN_NAME = 'Id' AND COLUMN_KEY = 'PRI' AND EXTRA LIKE '%auto_increment%'"));
            // Each foreign key comes back as "name table.column referenced_table.column", and
            // exactly two are expected.
            Assert.Equal(new[] { "FK_EmailTrackingItemNewsletter1 ns_emailtrackingitems.Newsletter_Id ns_newsletters.Id", "FK_SubscribeListSubscriber1 ns_subscribers.SubscriptionId ns_subscriptions.Id" },
                rows("CONCAT(CONSTRAINT_NAME, ' ', TABLE_NAME, '.', COLUMN_NAME, ' ', REFERENCED_TABLE_NAME, '.', REFERENCED_COLUMN_NAME)", "KEY_COLUMN_USAGE WHERE REFERENCED_TABLE_NAME IS NOT NULL"));
            Assert.Equal(new[] { "ns_emailtrackingitems.NCI_EmailTrackingItems_Email.Email", "ns_emailtrackingitems.NCI_EmailTrackingItems_Newsletter_Id1.Newsletter_Id", "ns_newsletters.NCI_Newsletters_ContentNodeId.ContentNodeId", "ns_newsletters.NCI_Newsletters_Status.Status", "ns_trackingitems.NCI_TrackingItems_Email1.Email", "ns_trackingitems.NCI_TrackingItems_NewsletterId1.NewsletterId" },
                rows("CONCAT(TABLE_NAME, '.', INDEX_NAME, '.', COLUMN_NAME)", "STATISTICS WHERE INDEX_NAME LIKE 'NCI%'"));
        }

        [Fact]
        public void Legacy_mysql_connection_string_with_spaces_is_cut_before_its_datalayer()
        {
            // The input has spaces around every "=" and ";" and ends with a datalayer part. The
            // expected result has the spaces removed and stops right after the ";" that comes
            // before datalayer.
            var info = new LegacyAppSettingsDatabaseDetector { ConnectionString = "server = 127.0.0.1 ; database = ns ; datalayer = MySql" }.DetectServerType();
            Assert.Equal("server=127.0.0.1;database=ns;", info.ConnectionString);
        }
    }
}
