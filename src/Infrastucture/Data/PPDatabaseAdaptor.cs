/*
 * Implements IDatabase by passing each call to a Database from
 * DatabaseFactory.GetNewDatabaseInstance and disposing it when the call returns. The adaptor keeps
 * no database object of its own. Every method returns values that are already read, such as lists,
 * pages, scalars or single objects.
 */
using System.Collections.Generic;
using NewsletterStudio.Core.Interfaces.Data;
using NewsletterStudio.Infrastucture.Data.PetaPoco;

namespace NewsletterStudio.Infrastucture.Data
{
    public class PPDatabaseAdaptor : IDatabase
    {
        private IDatabaseConnectionInfo _dbInfo;

        public PPDatabaseAdaptor(IDatabaseConnectionInfo dbInfo)
        {
            _dbInfo = dbInfo;
        }

        public object Insert(string tableName, string primaryKeyName, object obj)
        {
            using (var db = DatabaseFactory.GetNewDatabaseInstance())
            {
                // Returns the primary key value the insert produced, typed as object because its
                // type depends on the table.
                return db.Insert(tableName, primaryKeyName, obj);
            }
        }

        public int Update(string tableName, string primaryKeyName, object obj)
        {
            using (var db = DatabaseFactory.GetNewDatabaseInstance())
            {
                // Returns the number of updated rows, which the repositories' Save methods pass
                // back unchanged.
                return db.Update(tableName, primaryKeyName, obj);
            }
        }

        public int Execute(string sql, params object[] parameters)
        {
            using (var db = DatabaseFactory.GetNewDatabaseInstance())
            {
                // Returns the affected row count. The parameters bind to @0, @1 and so on, in
                // order.
                return db.Execute(sql, parameters);
            }
        }

        public int Execute(Sql sql)
        {
            using (var db = DatabaseFactory.GetNewDatabaseInstance())
            {
                return db.Execute(sql);
            }
        }

        public T First<T>(string sql, params object[] parameters)
        {
            using (var db = DatabaseFactory.GetNewDatabaseInstance())
            {
                // First throws when the query returns no rows, whereas FirstOrDefault below
                // returns default(T).
                return db.First<T>(sql, parameters);
            }
        }

        public T FirstOrDefault<T>(string sql, params object[] parameters)
        {
            using (var db = DatabaseFactory.GetNewDatabaseInstance())
            {
                return db.FirstOrDefault<T>(sql, parameters);
            }
        }

        public IList<T> Fetch<T>(string sql, params object[] obj)
        {
            using (var db = DatabaseFactory.GetNewDatabaseInstance())
            {
                // Fetch returns a filled list, so the rows stay usable after the database is
                // disposed.
                return db.Fetch<T>(sql, obj); 
            }
        }

        public IList<T> Fetch<T>(Sql sql)
        {
            using (var db = DatabaseFactory.GetNewDatabaseInstance())
            {
                return db.Fetch<T>(sql);
            }
        }

        public Page<T> Page<T>(long page, long itemsPerPage, string sql, params object[] parameters)
        {
            using (var db = DatabaseFactory.GetNewDatabaseInstance())
            {
                // Page numbers start at 1. The returned Page carries the items along with the
                // total counts.
                return db.Page<T>(page, itemsPerPage, sql, parameters);
            }
        }

        public Page<T> Page<T>(long page, long itemsPerPage, Sql sql)
        {
            using (var db = DatabaseFactory.GetNewDatabaseInstance())
            {
                return db.Page<T>(page, itemsPerPage, sql);
            }
        }

		public Page<T> Page<T>(long page, long itemsPerPage, Sql sqlCount, Sql sql)
		{
			using (var db = DatabaseFactory.GetNewDatabaseInstance())
			{
				// This overload takes the count query separately instead of deriving it from sql.
				return db.Page<T>(page, itemsPerPage, sqlCount, sql);
			}
		}

        public T ExecuteScalar<T>(string sql, params object[] obj)
        {
            using (var db = DatabaseFactory.GetNewDatabaseInstance())
            {
                // Returns the first column of the first row converted to T, which is how the
                // repositories' COUNT queries read their result.
                return db.ExecuteScalar<T>(sql, obj);
            }
        }

        public T ExecuteScalar<T>(Sql sql)
        {
            using (var db = DatabaseFactory.GetNewDatabaseInstance())
            {
                return db.ExecuteScalar<T>(sql);
            }
        }

        /// <summary>
        /// Database.Query reads every row before it returns, so the results stay readable after
        /// the database is disposed.
        /// </summary>
        public IEnumerable<T> Query<T>(string sql, params object[] objs)
        {
            using (var db = DatabaseFactory.GetNewDatabaseInstance())
            {
                return db.Query<T>(sql, objs);
            }
        }
    }
}
