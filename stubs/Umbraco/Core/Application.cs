// This file stands in for the host CMS (see README): application start, plug-in discovery and routing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Hosting;
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Routing;
using Umbraco.Core.ObjectResolution;
using Umbraco.Core.Services;
using Umbraco.Web.Mvc;
using Umbraco.Web.Routing;
using umbraco.BusinessLogic.Utils;

namespace Umbraco.Core
{
    /// <summary>Base of the plug-in start-up hooks; the application calls every subclass at start.</summary>
    public abstract class ApplicationEventHandler
    {
        /// <summary>
        /// This stub calls only this hook, unlike Umbraco, whose handlers also get
        /// ApplicationInitialized and ApplicationStarted around it.
        /// </summary>
        protected virtual void ApplicationStarting(UmbracoApplicationBase umbracoApplication, ApplicationContext applicationContext)
        {
        }

        internal void OnApplicationStarting(UmbracoApplicationBase umbracoApplication, ApplicationContext applicationContext)
        {
            ApplicationStarting(umbracoApplication, applicationContext);
        }
    }

    public class ApplicationContext
    {
        private static readonly ApplicationContext _current = new ApplicationContext();

        public static ApplicationContext Current { get { return _current; } }

        public ServiceContext Services { get; private set; }

        private ApplicationContext()
        {
            Services = new ServiceContext();
        }
    }

    /// <summary>The application class Global.asax inherits: plug-in start-up and routes.</summary>
    public abstract class UmbracoApplicationBase : HttpApplication
    {
        private static bool _started;

        protected void Application_Start(object sender, EventArgs e)
        {
            // Mono's application factory finds this inherited handler once per class level.
            if (_started) return;
            _started = true;
            var routes = RouteTable.Routes;
            var plugins = TypeFinder.FindClassesOfType<System.Web.Http.Controllers.IHttpController>()
                .Select(t => t.GetCustomAttributes(typeof(PluginControllerAttribute), true).Cast<PluginControllerAttribute>().FirstOrDefault())
                .Where(a => a != null).Select(a => a.AreaName).Distinct().ToArray();
            if (plugins.Length > 0)
                routes.MapHttpRoute("umbraco-backoffice", "umbraco/backoffice/{plugin}/{controller}/{action}/{id}",
                    new { id = RouteParameter.Optional }, new { plugin = string.Join("|", plugins) });
            var surfaceNamespaces = TypeFinder.FindClassesOfType<SurfaceController>().Select(t => t.Namespace).Distinct().ToArray();
            if (surfaceNamespaces.Length > 0)
                routes.MapRoute("umbraco-surface", "umbraco/surface/{controller}/{action}", new { action = "Index" }, surfaceNamespaces);
            routes.Add("umbraco-content", new Route("{*path}", null, new RouteValueDictionary { { "path", new ContentRouteHandler() } }, new ContentRouteHandler()));
            GlobalConfiguration.Configuration.EnsureInitialized();

            foreach (var handler in ApplicationEventsResolver.Current.ApplicationEventHandlers)
            {
                handler.OnApplicationStarting(this, ApplicationContext.Current);
                umbraco.BusinessLogic.Log.Add(umbraco.BusinessLogic.LogTypes.System, 0, "ApplicationStarting ran: " + handler.GetType().FullName);
            }
        }

        /// <summary>Refused back-office requests ask for HTTP Basic credentials.</summary>
        protected void Application_EndRequest(object sender, EventArgs e)
        {
            // The challenge asks for HTTP Basic credentials, unlike Umbraco, whose back office
            // signs users in through a login form and cookie.
            if (Response.StatusCode == 401 && Response.Headers["WWW-Authenticate"] == null)
                Response.AddHeader("WWW-Authenticate", "Basic realm=\"umbraco\"");
        }
    }
}

namespace Umbraco.Web
{
    public class UmbracoApplication : Umbraco.Core.UmbracoApplicationBase
    {
    }
}

namespace Umbraco.Core.ObjectResolution
{
    /// <summary>Holds one instance of every start-up handler found in the application's assemblies.</summary>
    public class ApplicationEventsResolver
    {
        private static readonly Lazy<ApplicationEventsResolver> _current = new Lazy<ApplicationEventsResolver>(() => new ApplicationEventsResolver());

        public static ApplicationEventsResolver Current { get { return _current.Value; } }

        public IEnumerable<ApplicationEventHandler> ApplicationEventHandlers { get; private set; }

        private ApplicationEventsResolver()
        {
            ApplicationEventHandlers = TypeFinder.FindClassesOfType<ApplicationEventHandler>()
                .Select(t => (ApplicationEventHandler)Activator.CreateInstance(t)).ToList();
        }
    }
}

namespace umbraco.BusinessLogic.Utils
{
    public static class TypeFinder
    {
        /// <summary>Non-abstract classes deriving from T in the loaded assemblies and the bin folder.</summary>
        public static IEnumerable<Type> FindClassesOfType<T>()
        {
            var bin = HostingEnvironment.IsHosted ? HttpRuntime.BinDirectory : AppDomain.CurrentDomain.BaseDirectory;
            if (Directory.Exists(bin))
                foreach (var file in Directory.GetFiles(bin, "*.dll"))
                    try { Assembly.Load(AssemblyName.GetAssemblyName(file)); } catch (Exception) { }
            var types = new List<Type>();
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                try { types.AddRange(assembly.GetTypes()); }
                catch (ReflectionTypeLoadException ex) { types.AddRange(ex.Types.Where(t => t != null)); }
            }
            return types.Where(t => t.IsClass && !t.IsAbstract && typeof(T).IsAssignableFrom(t)).Distinct().ToList();
        }
    }
}
