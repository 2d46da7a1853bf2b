/*
 * Describes the columns, keys and indexes of each newsletter table as TableDefinition objects,
 * which a syntax provider turns into SQL. Each class holds no state and builds a new definition on
 * every GetDefinition call. Foreign keys name the table they point at by string, so that table has
 * to be created first: ns_Subscribers points at ns_Subscriptions, and ns_EmailTrackingItems points
 * at ns_Newsletters. Most text columns use DbType.String, and the rest use the NTEXT special type,
 * set through DbType together with HasSpecialDbType.
 */
using NewsletterStudio.Infrastucture.Data;
using NewsletterStudio.Infrastucture.Data.SqlSyntax;
using NewsletterStudio.Infrastucture.Data.SqlSyntax.Definitions;
using System;
using System.Data;

namespace NewsletterStudio.Infrastucture.Data.Schema
{
    /// <summary>
    /// Defines ns_Newsletters, whose identity Id is the column that the foreign key in
    /// EmailTrackingItemTableDefinition points at.
    /// </summary>
    public class NewsletterTableDefinition : ITableInstallDefinition
    {
        public TableDefinition GetDefinition()
        {
            var table = new TableDefinition { Name = "ns_Newsletters" };
            // The primary key name and its column list sit on the Id column definition itself, not
            // on the table, and every table here follows this pattern.
            table.Columns.Add(
                new ColumnDefinition
                {
                    Name = "Id",
                    Type = DbType.Int32,
                    IsIdentity = true,
                    IsPrimaryKey = true,
                    PrimaryKeyColumns = "Id",
                    PrimaryKeyName = "PK_Newsletters",
                    IsIndexed = true
                });
            // NTEXT columns set DbType to the special type and set HasSpecialDbType to true
            // instead of setting Type, and every NTEXT column in these definitions sets both.
            table.Columns.Add(new ColumnDefinition { Name = "MessageBody", DbType = SpecialDbTypes.NTEXT, HasSpecialDbType = true, IsNullable = true });
            table.Columns.Add(new ColumnDefinition { Name = "Name", Type = DbType.String });
            table.Columns.Add(new ColumnDefinition { Name = "EmailSubject", Type = DbType.String });
            table.Columns.Add(new ColumnDefinition { Name = "SubscriptionAlias", DbType = SpecialDbTypes.NTEXT, HasSpecialDbType = true, IsNullable = true });
            table.Columns.Add(new ColumnDefinition { Name = "CreatedDate", Type = DbType.DateTime });
            table.Columns.Add(new ColumnDefinition { Name = "SentDate", Type = DbType.DateTime, IsNullable = true });
            table.Columns.Add(new ColumnDefinition { Name = "ScheduledSendDate", Type = DbType.DateTime, IsNullable = true });
            table.Columns.Add(new ColumnDefinition { Name = "Status", Type = DbType.Int16 });
            table.Columns.Add(new ColumnDefinition { Name = "EmailFrom", Type = DbType.String });
            table.Columns.Add(new ColumnDefinition { Name = "SenderName", Type = DbType.String, IsNullable = true });
            table.Columns.Add(new ColumnDefinition { Name = "SkinAlias", Type = DbType.String, IsNullable = true });
            // CreatedByUserId states IsNullable = false outright, while Name, EmailSubject,
            // EmailFrom and the other plain columns leave nullability unset.
            table.Columns.Add(new ColumnDefinition { Name = "CreatedByUserId", Type = DbType.Int32, IsNullable = false });
            table.Columns.Add(new ColumnDefinition { Name = "ErrorMessage", DbType = SpecialDbTypes.NTEXT, HasSpecialDbType = true, IsNullable = true });
            table.Columns.Add(new ColumnDefinition { Name = "ContentNodeId", Type = DbType.Int32, IsNullable = true });
            // Initialized is the only column in these definitions with a default value, false, so
            // a row inserted without it still gets a defined flag.
            table.Columns.Add(new ColumnDefinition { Name = "Initialized", Type = DbType.Boolean, IsNullable = false, DefaultValue = false });
            //indices
            var contentNodeIndex = new IndexDefinition
            {
                IndexType = IndexTypes.NonClustered,
                Name = "NCI_Newsletters_ContentNodeId",
                ColumnName = "ContentNodeId",
                IsClustered = false,
                TableName = "ns_Newsletters",
                IsUnique = false
            };
            // The index names its column twice, once in ColumnName and once as an ascending
            // IndexColumnDefinition in Columns, and both must name the same column.
            contentNodeIndex.Columns.Add(new IndexColumnDefinition { Direction = Direction.Ascending, Name = "ContentNodeId" });
            table.Indexes.Add(contentNodeIndex);
            // The second index, on Status, is non-unique and non-clustered, built the same way as
            // the ContentNodeId index.
            var statusIndex = new IndexDefinition
            {
                IndexType = IndexTypes.NonClustered,
                Name = "NCI_Newsletters_Status",
                ColumnName = "Status",
                IsClustered = false,
                TableName = "ns_Newsletters",
                IsUnique = false
            };
            statusIndex.Columns.Add(new IndexColumnDefinition { Direction = Direction.Ascending, Name = "Status" });
            table.Indexes.Add(statusIndex);

            return table;
        }
    }

    /// <summary>
    /// Defines ns_Subscriptions with only an identity Id and a Name. Its Id is what the
    /// ns_Subscribers foreign key points at, so it is installed before SubscriberTableDefinition.
    /// </summary>
    public class MailingListTableDefinition : ITableInstallDefinition
    {
        public TableDefinition GetDefinition()
        {
            // The Columns initializer has no new, so its two entries are added through Add to the
            // collection that TableDefinition already holds.
            return new TableDefinition
            {
                Name = "ns_Subscriptions",
                Columns =
                {
                    new ColumnDefinition { Name = "Id", Type = DbType.Int32,
                                           IsIdentity = true, IsPrimaryKey = true,
                                           PrimaryKeyColumns = "Id",
                                           PrimaryKeyName = "PK_Subscriptions",
                                           IsIndexed = true },
                   new ColumnDefinition { Name = "Name", Type = DbType.String }
                }
            };
        }
    }

    /// <summary>
    /// Defines ns_Subscribers, where each row points at one ns_Subscriptions row through
    /// SubscriptionId.
    /// </summary>
    public class SubscriberTableDefinition : ITableInstallDefinition
    {
        public TableDefinition GetDefinition()
        {
            var table = new TableDefinition { Name = "ns_Subscribers" };
            table.Columns.Add(new ColumnDefinition { Name = "Id", Type = DbType.Int32, IsIdentity = true, IsPrimaryKey = true, PrimaryKeyColumns = "Id", PrimaryKeyName = "PK_Subscribers", IsIndexed = true });
            table.Columns.Add(new ColumnDefinition { Name = "Name", Type = DbType.String });
            table.Columns.Add(new ColumnDefinition { Name = "Email", Type = DbType.String });
            table.Columns.Add(new ColumnDefinition { Name = "SubscribeDate", Type = DbType.DateTime });
            // IsForeignKey only flags the column. The constraint itself is the
            // ForeignKeyDefinition added below, which names SubscriptionId again.
            table.Columns.Add(new ColumnDefinition { Name = "SubscriptionId", Type = DbType.Int32, IsForeignKey = true });
            table.Columns.Add(new ColumnDefinition { Name = "Status", Type = DbType.Int16, IsNullable = true });
            table.Columns.Add(new ColumnDefinition { Name = "ErrorCount", Type = DbType.Int16, IsNullable = true });

            // Ties ns_Subscribers.SubscriptionId to ns_Subscriptions.Id. PrimaryColumns and
            // ForeignColumns are filled by collection initializers, which add to the lists the
            // definition already holds.
            table.ForeignKeys.Add(new ForeignKeyDefinition()
            {
                Name = "FK_SubscribeListSubscriber1",
                PrimaryTable = "ns_Subscriptions",
                PrimaryColumns = { "Id" },
                ForeignTable = "ns_Subscribers",
                ForeignColumns = { "SubscriptionId" }
            });
            return table;
        }
    }

    /// <summary>
    /// Obsolete with error set to true, so any code that references this class fails to compile.
    /// DatabaseDefaultSchema does not include it, so no ns_Skins table is created.
    /// </summary>
    [Obsolete("This is not needed since we moved templates into the file system.", true)]
    public class SkinTableDefinition : ITableInstallDefinition
    {
        public TableDefinition GetDefinition()
        {
            return new TableDefinition
            {
                Name = "ns_Skins",
                Columns = 
                {
                    new ColumnDefinition { Name = "Id", Type = DbType.Int32,
                                           IsIdentity = true, IsPrimaryKey = true,
                                           PrimaryKeyColumns = "Id",
                                           PrimaryKeyName = "PK_Templates1",
                                           IsIndexed = true },
                    new ColumnDefinition { Name = "Name", Type = DbType.String },
                    new ColumnDefinition { Name = "Alias", Type = DbType.String },
                    new ColumnDefinition { Name = "Content", DbType = SpecialDbTypes.NTEXT, HasSpecialDbType = true }
                }
            };
        }
    }

    

    /// <summary>
    /// Defines ns_EmailTrackingItems. Its Newsletter_Id column gets both an index and a foreign key
    /// to ns_Newsletters.Id.
    /// </summary>
    public class EmailTrackingItemTableDefinition : ITableInstallDefinition
    {
        public TableDefinition GetDefinition()
        {
            var table = new TableDefinition { Name = "ns_EmailTrackingItems" };
            table.Columns.Add(
                new ColumnDefinition
                {
                    Name = "Id",
                    Type = DbType.Int32,
                    IsIdentity = true,
                    IsPrimaryKey = true,
                    PrimaryKeyColumns = "Id",
                    PrimaryKeyName = "PK_EmailTrackingItems",
                    IsIndexed = true
                });
            table.Columns.Add(
                new ColumnDefinition
                {
                    Name = "Newsletter_Id",
                    Type = DbType.Int32,
                    IsForeignKey = true
                });
            // SubscriberId is stored as a string, unlike the Int32 Id of ns_Subscribers, and no
            // foreign key links the two.
            table.Columns.Add(new ColumnDefinition { Name = "SubscriberId", Type = DbType.String });
            table.Columns.Add(new ColumnDefinition { Name = "Status", Type = DbType.Int32 });
            table.Columns.Add(new ColumnDefinition { Name = "Name", Type = DbType.String });
            table.Columns.Add(new ColumnDefinition { Name = "Email", Type = DbType.String });
            table.Columns.Add(new ColumnDefinition { Name = "Error", DbType = SpecialDbTypes.NTEXT, HasSpecialDbType = true, IsNullable = true });
            table.Columns.Add(new ColumnDefinition { Name = "SendDate", Type = DbType.DateTime, IsNullable = true });
            table.Columns.Add(new ColumnDefinition { Name = "CreateDate", Type = DbType.DateTime, IsNullable = true });
            // SubscriptionAlias and CustomData are NTEXT with IsNullable left unset, while Error
            // just above sets it to true.
            table.Columns.Add(new ColumnDefinition { Name = "SubscriptionAlias", DbType = SpecialDbTypes.NTEXT, HasSpecialDbType = true });
            table.Columns.Add(new ColumnDefinition { Name = "CustomData", DbType = SpecialDbTypes.NTEXT, HasSpecialDbType = true });
         
            //indices
            var emailIndex = new IndexDefinition
            {
                IndexType = IndexTypes.NonClustered,
                Name = "NCI_EmailTrackingItems_Email",
                ColumnName = "Email",
                IsClustered = false,
                TableName = "ns_EmailTrackingItems",
                IsUnique = false
            };
            // Like the other indexes, this one repeats its column as an ascending
            // IndexColumnDefinition to match ColumnName.
            emailIndex.Columns.Add(new IndexColumnDefinition { Direction = Direction.Ascending, Name = "Email"});
            table.Indexes.Add(emailIndex);
            
            var newsletterIndex = new IndexDefinition
            {
                IndexType = IndexTypes.NonClustered,
                Name = "NCI_EmailTrackingItems_Newsletter_Id1",
                ColumnName = "Newsletter_Id",
                IsClustered = false,
                TableName = "ns_EmailTrackingItems",
                IsUnique = false
            };
            newsletterIndex.Columns.Add(new IndexColumnDefinition { Direction = Direction.Ascending, Name = "Newsletter_Id"});
            table.Indexes.Add(newsletterIndex);
            // This foreign key is built with assignments and Add calls instead of an initializer,
            // but it ends up with the same fields as the one in SubscriberTableDefinition.
            var fk = new ForeignKeyDefinition();
            fk.Name = "FK_EmailTrackingItemNewsletter1";
            fk.ForeignTable = "ns_EmailTrackingItems";
            fk.ForeignColumns.Add("Newsletter_Id");
            fk.PrimaryTable = "ns_Newsletters";
            fk.PrimaryColumns.Add("Id");

            // DatabaseDefaultSchema runs this key's SQL right after it creates
            // ns_EmailTrackingItems, so ns_Newsletters must already exist by then, and the install
            // order ensures that.
            table.ForeignKeys.Add(fk);

            return table;
        }
    }

    /// <summary>
    /// Defines ns_TrackingItems. NewsletterId is flagged IsForeignKey and indexed, but unlike the
    /// other two tables, no ForeignKeyDefinition is added for it.
    /// </summary>
    public class TrackingItemTableDefinition : ITableInstallDefinition
    {
        public TableDefinition GetDefinition()
        {
            var table = new TableDefinition { Name = "ns_TrackingItems" };
            table.Columns.Add(
                new ColumnDefinition
                {
                    Name = "Id",
                    Type = DbType.Int32,
                    IsIdentity = true,
                    IsPrimaryKey = true,
                    PrimaryKeyColumns = "Id",
                    PrimaryKeyName = "PK_TrackingItems",
                    IsIndexed = true
                });
            table.Columns.Add(new ColumnDefinition { Name = "Email", Type = DbType.String });
            table.Columns.Add(new ColumnDefinition { Name = "TrackingType", Type = DbType.Int16 });
            table.Columns.Add(
                new ColumnDefinition
                {
                    Name = "NewsletterId",
                    Type = DbType.Int32,
                    IsForeignKey = true
                });
            table.Columns.Add(new ColumnDefinition { Name = "CreatedDate", Type = DbType.DateTime, IsNullable = true });
            // Url is the only column in these definitions with an explicit Size, 4000, and the
            // other String columns set no Size at all.
            table.Columns.Add(new ColumnDefinition { Name = "Url", Type = DbType.String, Size = 4000, IsNullable = true });
            
            // Email and NewsletterId each get a non-unique, non-clustered ascending index, built
            // the same way as the indexes in the other tables.
            var emailIndex = new IndexDefinition
            {
                IndexType = IndexTypes.NonClustered,
                Name = "NCI_TrackingItems_Email1",
                ColumnName = "Email",
                IsClustered = false,
                TableName = "ns_TrackingItems",
                IsUnique = false
            };
            emailIndex.Columns.Add(new IndexColumnDefinition { Direction = Direction.Ascending, Name = "Email" });
            table.Indexes.Add(emailIndex);

            var newsletterIndex = new IndexDefinition
            {
                IndexType = IndexTypes.NonClustered,
                Name = "NCI_TrackingItems_NewsletterId1",
                ColumnName = "NewsletterId",
                IsClustered = false,
                TableName = "ns_TrackingItems",
                IsUnique = false
            };
            newsletterIndex.Columns.Add(new IndexColumnDefinition { Direction = Direction.Ascending, Name = "NewsletterId" });
            table.Indexes.Add(newsletterIndex);

            return table;
        }
    }

}
