/*
 * Maps rows to objects and objects to INSERT and UPDATE statements over one connection, choosing
 * the SQL dialect from the provider or connection name. Every command goes through CreateCommand,
 * which opens the connection if needed and turns args into numbered parameters. Fetch reads each
 * result fully and builds a column-to-property mapper once per result set, and ConvertTo coerces
 * every value between database and property types. The paged queries rewrite the caller's SQL for
 * each dialect and run a count beside it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using NewsletterStudio.Infrastucture.Data.Detection;

namespace NewsletterStudio.Infrastucture.Data.PetaPoco
{
    /// <summary>
    /// Runs SQL on one connection and maps rows to objects by column name. Dispose only closes
    /// the connection, so the next call opens it again.
    /// </summary>
    public class Database : IDisposable
    {
        /// <summary>
        /// Matches a trailing ORDER BY whose clause has no parentheses, with group 1 holding the
        /// clause, e.g. " ORDER BY name DESC" gives "name DESC". A clause that contains a function
        /// call does not match, and the whole text is then treated as the body.
        /// </summary>
        private static readonly Regex OrderByRegex = new Regex(@"\s+ORDER\s+BY\s+([^()]*)$", RegexOptions.IgnoreCase);
        private readonly DbConnection _connection;
        /// <summary>
        /// Fixed at construction, it chooses the identity query in Insert, the paging form in Page
        /// and the quote characters.
        /// </summary>
        private readonly DatabaseType _type;

        public Database(DbConnection connection)
        {
            _connection = connection;
            // The connection's class name decides the dialect, e.g. MySqlConnection gives MySql
            // and SqlCeConnection gives SqlCe.
            _type = GetDatabaseType(connection.GetType().Name);
        }

        public Database(string connectionString, string providerName)
        {
            // A factory must be registered under providerName. The connection starts closed and is
            // opened by the first command.
            _connection = DbProviderFactories.GetFactory(providerName).CreateConnection();
            _connection.ConnectionString = connectionString;
            _type = GetDatabaseType(providerName);
        }

        /// <summary>
        /// Inserts every column but the key, then reads the new identity back into the key
        /// property and returns it.
        /// </summary>
        public object Insert(string tableName, string primaryKeyName, object poco)
        {
            var pk = GetProperty(poco.GetType(), primaryKeyName);
            // The columns are all public settable properties except the key. Placeholders @0, @1,
            // ... follow their order, so args below must be built from the same list.
            var columns = GetColumns(poco.GetType()).Where(x => x != pk).ToList();
            var sql = "INSERT INTO " + Quote(tableName) + " (" + string.Join(", ", columns.Select(x => Quote(x.Name))) +
                      ") VALUES (" + string.Join(", ", columns.Select((x, i) => "@" + i)) + ")";
            var args = columns.Select(x => x.GetValue(poco, null)).ToArray();
            object id;
            if (_type == DatabaseType.SqlServer)
            {
                // Both statements go in one batch so that SCOPE_IDENTITY sees this insert. It
                // returns a decimal, which is converted to the key type below.
                id = ExecuteScalar<object>(sql + ";\nSELECT SCOPE_IDENTITY()", args);
            }
            else
            {
                Execute(sql, args);
                // This runs as a second command on the same open connection, which stays open
                // between calls, so the session's last identity belongs to the insert just made.
                id = ExecuteScalar<object>(_type == DatabaseType.MySql ? "SELECT LAST_INSERT_ID()" : "SELECT @@IDENTITY");
            }
            // E.g. a decimal 42 from the database becomes int 42 when the key property is an int.
            id = ConvertTo(id, pk.PropertyType);
            pk.SetValue(poco, id, null);
            return id;
        }

        public int Update(string tableName, string primaryKeyName, object poco)
        {
            var pk = GetProperty(poco.GetType(), primaryKeyName);
            var columns = GetColumns(poco.GetType()).Where(x => x != pk).ToList();
            // The key value is the last argument: with three columns the values are @0 to @2 and
            // the WHERE uses @3.
            var sql = "UPDATE " + Quote(tableName) + " SET " + string.Join(", ", columns.Select((x, i) => Quote(x.Name) + " = @" + i)) +
                      " WHERE " + Quote(pk.Name) + " = @" + columns.Count;
            var args = columns.Select(x => x.GetValue(poco, null)).Concat(new[] { pk.GetValue(poco, null) }).ToArray();
            return Execute(sql, args);
        }

        public int Execute(string sql, params object[] args)
        {
            using (var cmd = CreateCommand(sql, args))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        public int Execute(Sql sql)
        {
            return Execute(sql.SQL, sql.Arguments);
        }

        public T ExecuteScalar<T>(string sql, params object[] args)
        {
            using (var cmd = CreateCommand(sql, args))
            {
                // A null or DBNull result, as from a query with no rows, gives default(T), e.g. 0
                // for int.
                return (T)ConvertTo(cmd.ExecuteScalar(), typeof(T));
            }
        }

        public T ExecuteScalar<T>(Sql sql)
        {
            return ExecuteScalar<T>(sql.SQL, sql.Arguments);
        }

        /// <summary>
        /// Throws when there is no row.
        /// </summary>
        public T First<T>(string sql, params object[] args)
        {
            return Fetch<T>(sql, args).First();
        }

        public T FirstOrDefault<T>(string sql, params object[] args)
        {
            return Fetch<T>(sql, args).FirstOrDefault();
        }

        /// <summary>
        /// Reads all rows at once, so the result outlives Dispose.
        /// </summary>
        public IEnumerable<T> Query<T>(string sql, params object[] args)
        {
            return Fetch<T>(sql, args);
        }

        public List<T> Fetch<T>(Sql sql)
        {
            return Fetch<T>(sql.SQL, sql.Arguments);
        }

        public List<T> Fetch<T>(string sql, params object[] args)
        {
            var list = new List<T>();
            using (var cmd = CreateCommand(sql, args))
            using (var reader = cmd.ExecuteReader())
            {
                // The mapper is built after ExecuteReader because it needs the result's column
                // names, then reused for every row.
                var map = GetMapper(typeof(T), reader);
                while (reader.Read())
                {
                    list.Add((T)map(reader));
                }
            }
            // Reader and command are disposed before returning, but the connection stays open for
            // later calls.
            return list;
        }

        public Page<T> Page<T>(long page, long itemsPerPage, Sql sql)
        {
            return Page<T>(page, itemsPerPage, sql.SQL, sql.Arguments);
        }

        /// <summary>
        /// Counts the rows of sql without its ORDER BY, then fetches the rows of the given page.
        /// </summary>
        public Page<T> Page<T>(long page, long itemsPerPage, string sql, params object[] args)
        {
            var statement = new Sql(sql, args);
            sql = statement.SQL;
            // The paging parameters are numbered after the existing arguments, so this list grows
            // by two below.
            var arguments = statement.Arguments.ToList();
            var orderBy = OrderByRegex.Match(sql);
            var body = orderBy.Success ? sql.Substring(0, orderBy.Index) : sql;
            // The count wraps the body without its ORDER BY and reuses the original arguments,
            // because the paging ones are added only afterwards.
            var count = new Sql("SELECT COUNT(*) FROM (" + body + ") page_count", statement.Arguments);
            // Pages are 1-based: page 3 with 20 per page gives skip 40.
            var skip = (page - 1) * itemsPerPage;

            if (_type == DatabaseType.MySql)
            {
                // With two existing arguments this appends LIMIT @2, @3, bound to skip and
                // itemsPerPage.
                sql += "\nLIMIT @" + arguments.Count + ", @" + (arguments.Count + 1);
                arguments.Add(skip);
                arguments.Add(itemsPerPage);
            }
            else if (_type == DatabaseType.SqlCe)
            {
                sql += "\nOFFSET @" + arguments.Count + " ROWS FETCH NEXT @" + (arguments.Count + 1) + " ROWS ONLY";
                arguments.Add(skip);
                arguments.Add(itemsPerPage);
            }
            else
            {
                // Rows are numbered by the captured ORDER BY clause, or in no set order when there
                // is none. Only rows above skip and up to skip + itemsPerPage are kept, e.g. 41 to
                // 60 for page 3 of 20.
                sql = "SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY " + (orderBy.Success ? orderBy.Groups[1].Value.Trim() : "(SELECT NULL)") +
                      ") page_rn, page_inner.* FROM (" + body + ") page_inner) page_outer WHERE page_rn > @" + arguments.Count +
                      " AND page_rn <= @" + (arguments.Count + 1) + " ORDER BY page_rn";
                arguments.Add(skip);
                arguments.Add(skip + itemsPerPage);
            }

            return Page<T>(page, itemsPerPage, count, new Sql(sql, arguments.ToArray()));
        }

        /// <summary>
        /// Runs both statements as given; sql pages itself.
        /// </summary>
        public Page<T> Page<T>(long page, long itemsPerPage, Sql sqlCount, Sql sql)
        {
            return new Page<T>
            {
                TotalItems = ExecuteScalar<long>(sqlCount),
                Items = Fetch<T>(sql)
            };
        }

        public void Dispose()
        {
            _connection.Close();
        }

        private static DatabaseType GetDatabaseType(string name)
        {
            // MySql is tested first. Both CE spellings are checked because "SqlServerCe" does not
            // contain "SqlCe", and any other name falls back to SqlServer.
            if (name.IndexOf("MySql", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return DatabaseType.MySql;
            }
            if (name.IndexOf("SqlCe", StringComparison.OrdinalIgnoreCase) >= 0 || name.IndexOf("SqlServerCe", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return DatabaseType.SqlCe;
            }
            return DatabaseType.SqlServer;
        }

        private string Quote(string name)
        {
            return _type == DatabaseType.MySql ? "`" + name + "`" : "[" + name + "]";
        }

        private DbCommand CreateCommand(string sql, object[] args)
        {
            // Opens lazily, so the first command after construction or Dispose reopens the
            // connection.
            if (_connection.State != ConnectionState.Open)
            {
                _connection.Open();
            }
            var cmd = _connection.CreateCommand();
            // Sql.ProcessParams gets a callback that adds each argument as a real parameter and
            // returns the name to put in the text.
            cmd.CommandText = Sql.ProcessParams(sql, args, value => AddParameter(cmd, value));
            return cmd;
        }

        /// <summary>
        /// A list (not a string) becomes one parameter per item, for IN (..).
        /// </summary>
        private static string AddParameter(DbCommand cmd, object value)
        {
            if (value is IEnumerable && !(value is string))
            {
                // Each item is added recursively, e.g. new[] {1, 2, 3} as the first argument gives
                // "@p0,@p1,@p2". Strings are excluded because they are IEnumerable of char.
                return string.Join(",", ((IEnumerable)value).Cast<object>().Select(x => AddParameter(cmd, x)));
            }
            var parameter = cmd.CreateParameter();
            parameter.ParameterName = "@p" + cmd.Parameters.Count;
            // Null is sent as DBNull, and an enum is sent as its underlying integer value.
            parameter.Value = value == null ? DBNull.Value : value.GetType().IsEnum ? Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType())) : value;
            cmd.Parameters.Add(parameter);
            return parameter.ParameterName;
        }

        private static PropertyInfo GetProperty(Type type, string name)
        {
            // Matching ignores case, so a column "email" matches a property Email. Returns null
            // when no such property exists.
            return type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
        }

        /// <summary>
        /// Readable properties with a public setter and no [Ignore].
        /// </summary>
        private static IEnumerable<PropertyInfo> GetColumns(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                       .Where(x => x.CanRead && x.GetSetMethod() != null && x.GetIndexParameters().Length == 0 && !x.IsDefined(typeof(IgnoreAttribute), true));
        }

        /// <summary>
        /// Simple types read the first column; other types get each column in the property of
        /// the same name (any case), unknown columns are skipped.
        /// </summary>
        private static Func<IDataRecord, object> GetMapper(Type type, IDataRecord reader)
        {
            var plain = Nullable.GetUnderlyingType(type) ?? type;
            // Simple types, nullable or not, take column 0 of each row and ignore the other
            // columns.
            if (plain.IsPrimitive || plain.IsEnum || plain == typeof(string) || plain == typeof(DateTime) || plain == typeof(decimal))
            {
                return r => ConvertTo(r.GetValue(0), type);
            }
            var properties = new PropertyInfo[reader.FieldCount];
            for (var i = 0; i < properties.Length; i++)
            {
                var property = GetProperty(type, reader.GetName(i));
                // Properties without a public setter are left null here and skipped for every row.
                properties[i] = property != null && property.GetSetMethod() != null ? property : null;
            }
            return r =>
            {
                var poco = Activator.CreateInstance(type);
                for (var i = 0; i < properties.Length; i++)
                {
                    if (properties[i] != null)
                    {
                        properties[i].SetValue(poco, ConvertTo(r.GetValue(i), properties[i].PropertyType), null);
                    }
                }
                return poco;
            };
        }

        private static object ConvertTo(object value, Type type)
        {
            var plain = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || value is DBNull)
            {
                // Null or DBNull gives the default of a non-nullable value type, e.g. 0 for int,
                // and null for reference and Nullable types.
                return type.IsValueType && plain == type ? Activator.CreateInstance(type) : null;
            }
            if (plain.IsInstanceOfType(value))
            {
                return value;
            }
            if (plain.IsEnum)
            {
                // E.g. a long 2 read for an int-backed enum is first made an int, then turned into
                // the enum member with value 2.
                return Enum.ToObject(plain, Convert.ChangeType(value, Enum.GetUnderlyingType(plain), CultureInfo.InvariantCulture));
            }
            // Invariant culture keeps string-to-number and date conversions independent of the
            // server's locale.
            return Convert.ChangeType(value, plain, CultureInfo.InvariantCulture);
        }
    }
}
