/*
 * Creates the newsletter tables on a database from DatabaseFactory, building SQL with the syntax
 * provider of the detected connection type. Each definition is handled in list order: create
 * table, then primary key, then foreign keys, then indexes. Subscriptions comes before Subscribers
 * and Newsletters before EmailTrackingItems, so the table each foreign key points at already
 * exists when that key's SQL runs.
 */
using NewsletterStudio.Infrastucture.Data;
using NewsletterStudio.Infrastucture.Data.PetaPoco;
using NewsletterStudio.Infrastucture.Data.SqlSyntax;
using NewsletterStudio.Infrastucture.Data.SqlSyntax.Definitions;
using System.Collections.Generic;

namespace NewsletterStudio.Infrastucture.Data.Schema
{
    public class DatabaseDefaultSchema
    {
        /// <summary>
        /// The constructor sets this once, and every statement that CreateTables runs is built by
        /// it.
        /// </summary>
        public ISqlSyntaxProvider SyntaxProvider;
        public DatabaseDefaultSchema()
        {
            var dbc = DatabaseFactory.GetConnectionType();
            SyntaxProvider = dbc.SyntaxProvider;
        }

        public void CreateTables()
        {

            var db = DatabaseFactory.GetNewDatabaseInstance();

            var coll = new List<ITableInstallDefinition>();
            coll.Add(new NewsletterTableDefinition());
            coll.Add(new MailingListTableDefinition());
            coll.Add(new SubscriberTableDefinition());
            coll.Add(new EmailTrackingItemTableDefinition());
            coll.Add(new TrackingItemTableDefinition());

            foreach (var tableDef in coll)
            {

                var table = tableDef.GetDefinition();

                //create sql to create table
                Execute(db, SyntaxProvider.Format(table));

                //create sql for primary key
                Execute(db, SyntaxProvider.FormatPrimaryKey(table));

                //create foreign keys
                foreach (var sql in SyntaxProvider.Format(table.ForeignKeys))
                {
                    Execute(db, sql);
                }

                //create indexes
                foreach (var sql in SyntaxProvider.Format(table.Indexes))
                {
                    Execute(db, sql);
                }

            }

        }

        public void Execute(Database db, string sql)
        {
            // Null or empty SQL is skipped, so a syntax provider may return nothing for a step
            // that needs no statement.
            if ((string.IsNullOrEmpty(sql) == false)) db.Execute(sql);
        }
    }
}
