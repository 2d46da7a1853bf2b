/*
 * Data access contract shaped like PetaPoco calls: each query is given either as raw SQL with
 * positional parameters or as a built Sql object. Insert and Update take the table and primary key
 * names, so callers decide where an object is stored. The Page overloads return one page of rows,
 * and one of them also takes a separate count query.
 */
using NewsletterStudio.Infrastucture.Data.Detection;
using System.Collections.Generic;
using NewsletterStudio.Infrastucture.Data.PetaPoco;
using NewsletterStudio.Infrastucture.Data.SqlSyntax;

namespace NewsletterStudio.Core.Interfaces.Data
{
    public interface IDatabase
    {
        object Insert(string tableName, string primaryKeyName, object obj);

        int Update(string tableName, string primaryKeyName, object obj);

        int Execute(string sql, params object[] parameters);

        int Execute(Sql sql);

        T First<T>(string sql, params object[] parameters);

        T FirstOrDefault<T>(string sql, params object[] parameters);

        IList<T> Fetch<T>(string sql, params object[] obj);

        IList<T> Fetch<T>(Sql sql);

        Page<T> Page<T>(long page, long itemsPerPage, string sql, params object[] parameters);

        Page<T> Page<T>(long page, long itemsPerPage, Sql sql);

        Page<T> Page<T>(long page, long itemsPerPage, Sql sqlCount, Sql sql);

        T ExecuteScalar<T>(string sql, params object[] obj);

        T ExecuteScalar<T>(Sql sql);

        IEnumerable<T> Query<T>(string sql, params object[] objs);
    }
}
