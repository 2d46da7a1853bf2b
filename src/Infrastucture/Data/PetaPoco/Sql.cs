using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace NewsletterStudio.Infrastucture.Data.PetaPoco
{
    /// <summary>
    /// Builds a statement from segments. Each segment numbers its own @0.. (or names the
    /// properties of one object); the builder renumbers them into one argument list.
    /// </summary>
    public class Sql
    {
        private static readonly Regex ParamRegex = new Regex(@"@@|@(\w+)", RegexOptions.Compiled);
        private readonly StringBuilder _sql = new StringBuilder();
        private readonly List<object> _args = new List<object>();
        private bool _hasWhere;

        public Sql(string sql, params object[] args)
        {
            Append(sql, args);
        }

        public string SQL
        {
            get { return _sql.ToString(); }
        }

        public object[] Arguments
        {
            get { return _args.ToArray(); }
        }

        public Sql Append(string sql, params object[] args)
        {
            if (_sql.Length > 0)
            {
                _sql.Append("\n");
            }
            _sql.Append(ProcessParams(sql, args, value =>
            {
                _args.Add(value);
                return "@" + (_args.Count - 1);
            }));
            return this;
        }

        /// <summary>
        /// The first call adds WHERE (..), later calls AND (..).
        /// </summary>
        public Sql Where(string sql, params object[] args)
        {
            var prefix = _hasWhere ? "AND (" : "WHERE (";
            _hasWhere = true;
            return Append(prefix + sql + ")", args);
        }

        public Sql OrderBy(params string[] columns)
        {
            return Append("ORDER BY " + string.Join(", ", columns));
        }

        /// <summary>
        /// Replaces each @0.. or @Name in sql by what add returns for its value; @@ stays as it is.
        /// </summary>
        internal static string ProcessParams(string sql, object[] args, Func<object, string> add)
        {
            return ParamRegex.Replace(sql, m =>
            {
                if (m.Value == "@@")
                {
                    return m.Value;
                }
                var name = m.Groups[1].Value;
                int index;
                if (int.TryParse(name, out index))
                {
                    return add(args[index]);
                }
                var property = args[0].GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property == null)
                {
                    throw new ArgumentException("No value for the parameter @" + name);
                }
                return add(property.GetValue(args[0], null));
            });
        }
    }
}
