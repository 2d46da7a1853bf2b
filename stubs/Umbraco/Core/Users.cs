// This file stands in for the host CMS (see README): back-office users (App_Data/users.xml, HTTP Basic login).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml.Linq;
using Umbraco.Core.Events;
using Umbraco.Core.Models.Membership;
using Umbraco.Core.Persistence;
using Umbraco.Core.Services;

namespace umbraco.BusinessLogic
{
    public class User : IUser
    {
        private const string StoreFile = "users.xml";
        private readonly List<string> _sections;

        public delegate void SavingEventHandler(User sender, EventArgs e);

        public static event SavingEventHandler Saving;

        public int Id { get; private set; }
        public string LoginName { get; private set; }
        public string Email { get; private set; }
        public string Language { get; private set; }
        private bool _admin;
        private string _password;

        public User(int id) : this(XmlStore.Load(StoreFile).Root.Elements("user").First(e => (int)e.Attribute("id") == id))
        {
        }

        private User(XElement e)
        {
            Id = (int)e.Attribute("id");
            LoginName = (string)e.Attribute("login");
            _password = (string)e.Attribute("password");
            Email = (string)e.Attribute("email");
            Language = (string)e.Attribute("language");
            _admin = (bool)e.Attribute("admin");
            _sections = ((string)e.Attribute("sections") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        public bool IsAdmin()
        {
            return _admin;
        }

        public Application[] Applications
        {
            get { return _sections.Select(a => new Application(a)).ToArray(); }
        }

        /// <summary>Gives the user access to a section and stores it.</summary>
        public void addApplication(string appAlias)
        {
            if (_sections.Contains(appAlias)) return;
            _sections.Add(appAlias);
            new UserService().Save(this);
        }

        internal void Save()
        {
            if (Saving != null) Saving(this, EventArgs.Empty);
            XmlStore.Update(StoreFile, doc =>
            {
                var e = doc.Root.Elements("user").First(x => (int)x.Attribute("id") == Id);
                e.SetAttributeValue("sections", string.Join(",", _sections));
            });
        }

        /// <summary>The user whose HTTP Basic credentials came with the current request, or null.</summary>
        public static User GetCurrent()
        {
            // The user comes from HTTP Basic credentials in this stub, unlike Umbraco, which takes
            // the current back-office user from its login cookie.
            var context = HttpContext.Current;
            var header = context == null ? null : context.Request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return null;
            string credentials;
            try { credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim())); }
            catch (FormatException) { return null; }
            var colon = credentials.IndexOf(':');
            if (colon < 0) return null;
            var login = credentials.Substring(0, colon);
            var password = credentials.Substring(colon + 1);
            return XmlStore.Load(StoreFile).Root.Elements("user").Select(e => new User(e))
                .FirstOrDefault(u => u.LoginName == login && u._password == password);
        }
    }

    /// <summary>A back-office section.</summary>
    public class Application
    {
        public string alias;

        public Application(string alias)
        {
            this.alias = alias;
        }

        public static DataLayer.ISqlHelper SqlHelper
        {
            // This stub always gives a MySqlHelper, unlike Umbraco, which picks the helper type
            // from the configured connection string.
            get { return new DataLayer.MySqlHelper(GlobalSettings.DbDSN); }
        }
    }
}

namespace umbraco
{
    public static class helper
    {
        public static BusinessLogic.User GetCurrentUmbracoUser()
        {
            return BusinessLogic.User.GetCurrent();
        }
    }
}

namespace Umbraco.Core.Models.Membership
{
    public interface IUser
    {
    }
}

namespace Umbraco.Core.Events
{
    public delegate void TypedEventHandler<in TSender, in TEventArgs>(TSender sender, TEventArgs e);

    public class SaveEventArgs<TEntity> : EventArgs
    {
    }
}

namespace Umbraco.Core.Services
{
    public interface IUserService
    {
        void Save(IUser user);
    }

    public class UserService : IUserService
    {
        public static event TypedEventHandler<IUserService, SaveEventArgs<IUser>> SavedUser;

        public void Save(IUser user)
        {
            ((umbraco.BusinessLogic.User)user).Save();
            if (SavedUser != null) SavedUser(this, new SaveEventArgs<IUser>());
        }
    }
}
