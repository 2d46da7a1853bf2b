// This file stands in for the host CMS (see README): settings, paths, log, texts, XML helpers and the SQL helper.
using System;
using System.Configuration;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using MySql.Data.MySqlClient;
using Umbraco.Core.Configuration;

namespace Umbraco.Core.Configuration
{
    public static class UmbracoVersion
    {
        public static Version Current { get { return new Version(7, 5, 0); } }
    }
}

namespace Umbraco.Core.IO
{
    public static class IOHelper
    {
        /// <summary>Maps "~/x", "/x" or "x" under the site root (the app's base folder, which is the site root under a web host).</summary>
        public static string MapPath(string path)
        {
            // Touching HostingEnvironment outside a web host swaps in the web configuration system
            // (then the connection strings of App.config are gone), so only the base folder is read.
            var root = AppDomain.CurrentDomain.BaseDirectory;
            root = root.TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
            var relative = path.TrimStart('~').TrimStart('/', '\\').Replace('\\', '/').Replace('/', Path.DirectorySeparatorChar);
            return root + relative;
        }
    }
}

namespace umbraco.IO
{
    public static class IOHelper
    {
        public static string MapPath(string path)
        {
            return Umbraco.Core.IO.IOHelper.MapPath(path);
        }
    }

    public static class SystemFiles
    {
        public static string TinyMceConfig { get { return "~/config/tinyMceConfig.config"; } }
        public static string DashboardConfig { get { return "~/config/Dashboard.config"; } }
    }
}

namespace umbraco
{
    public static class GlobalSettings
    {
        /// <summary>The umbracoDbDSN connection string; a MySQL one carries "datalayer=MySql" at its end.</summary>
        public static string DbDSN
        {
            get
            {
                var setting = ConfigurationManager.ConnectionStrings["umbracoDbDSN"];
                if (setting == null) return "";
                var dsn = setting.ConnectionString;
                if ((setting.ProviderName ?? "").StartsWith("MySql", StringComparison.OrdinalIgnoreCase) && dsn.IndexOf("datalayer", StringComparison.OrdinalIgnoreCase) < 0)
                    dsn = dsn.TrimEnd(';') + ";datalayer=MySql";
                return dsn;
            }
        }

        public static string FullpathToRoot { get { return Umbraco.Core.IO.IOHelper.MapPath("~/"); } }

        public static bool UseDirectoryUrls
        {
            get { bool value; return bool.TryParse(ConfigurationManager.AppSettings["umbracoUseDirectoryUrls"], out value) && value; }
        }

        public static string CurrentVersion { get { return UmbracoVersion.Current.ToString(3); } }
    }

    public static class library
    {
        public static string NiceUrl(int nodeId)
        {
            return new NodeFactory.Node(nodeId).NiceUrl;
        }

        /// <summary>Cuts text to at most maxLength characters and adds addString when it was cut.</summary>
        public static string TruncateString(string text, int maxLength, string addString)
        {
            if (text == null || text.Length <= maxLength) return text;
            return text.Substring(0, maxLength) + addString;
        }
    }

    public static class ui
    {
        /// <summary>The host's text for area/key in the current user's language, or null when it has none.</summary>
        public static string Text(string area, string key)
        {
            var user = BusinessLogic.User.GetCurrent();
            var file = Umbraco.Core.IO.IOHelper.MapPath("~/umbraco/config/lang/" + (user == null ? "en" : user.Language) + ".xml");
            if (!File.Exists(file)) file = Umbraco.Core.IO.IOHelper.MapPath("~/umbraco/config/lang/en.xml");
            return File.Exists(file)
                ? XDocument.Load(file).Root.Elements("area").Where(a => (string)a.Attribute("alias") == area)
                    .Elements("key").Where(k => (string)k.Attribute("alias") == key).Select(k => k.Value).FirstOrDefault()
                : null;
        }
    }

    public static class xmlHelper
    {
        /// <summary>Loads the XML file at a virtual path.</summary>
        public static XmlDocument OpenAsXmlDocument(string filePath)
        {
            var doc = new XmlDocument();
            doc.Load(Umbraco.Core.IO.IOHelper.MapPath(filePath));
            return doc;
        }

        public static XmlAttribute addAttribute(XmlDocument xd, string name, string value)
        {
            var attribute = xd.CreateAttribute(name);
            attribute.Value = value;
            return attribute;
        }
    }
}

namespace umbraco.BusinessLogic
{
    public enum LogTypes
    {
        Debug,
        Error,
        Notify,
        ScheduledTask,
        System
    }

    /// <summary>Writes log lines to App_Data/Logs/log.txt and the console.</summary>
    public static class Log
    {
        private static readonly object Lock = new object();

        public static void Add(LogTypes type, int nodeId, string comment)
        {
            Add(type, null, nodeId, comment);
        }

        public static void Add(LogTypes type, User user, int nodeId, string comment)
        {
            var line = string.Format("{0:yyyy-MM-dd HH:mm:ss} {1} user {2} node {3}: {4}", DateTime.Now, type, user == null ? "-" : user.Id.ToString(), nodeId, comment);
            Console.WriteLine(line);
            lock (Lock)
            {
                var file = Umbraco.Core.IO.IOHelper.MapPath("~/App_Data/Logs/log.txt");
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.AppendAllText(file, line + Environment.NewLine);
            }
        }
    }
}

namespace umbraco.DataLayer
{
    public interface ISqlHelper
    {
        T ExecuteScalar<T>(string commandText);
        int ExecuteNonQuery(string commandText);
    }

    /// <summary>Runs SQL as given over the umbracoDbDSN MySQL connection.</summary>
    public class MySqlHelper : ISqlHelper
    {
        private readonly string _connectionString;

        public MySqlHelper(string dsn)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = dsn };
            builder.Remove("datalayer");
            _connectionString = builder.ConnectionString;
        }

        public T ExecuteScalar<T>(string commandText)
        {
            return (T)Convert.ChangeType(Run(c => c.ExecuteScalar(), commandText), typeof(T));
        }

        public int ExecuteNonQuery(string commandText)
        {
            return (int)Run(c => c.ExecuteNonQuery(), commandText);
        }

        private object Run(Func<MySqlCommand, object> execute, string commandText)
        {
            using (var connection = new MySqlConnection(_connectionString))
            using (var command = new MySqlCommand(commandText, connection))
            {
                connection.Open();
                return execute(command);
            }
        }
    }
}
