// This file stands in for the host CMS (see README): base controllers and filters of the back office.
using System;
using System.Globalization;
using System.Net.Http.Formatting;
using System.Threading;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Filters;
using System.Web.Http.ModelBinding;
using Umbraco.Core;
using umbraco.BusinessLogic;

namespace Umbraco.Web
{
    /// <summary>The request's view of the application: the current back-office user and the services.</summary>
    public class UmbracoContext
    {
        private static readonly UmbracoContext _current = new UmbracoContext();

        public static UmbracoContext Current { get { return _current; } }

        public User UmbracoUser { get { return User.GetCurrent(); } }

        public ApplicationContext Application { get { return ApplicationContext.Current; } }
    }
}

namespace Umbraco.Web.Mvc
{
    /// <summary>Names the plug-in whose back-office route serves the controller.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PluginControllerAttribute : Attribute
    {
        public string AreaName { get; private set; }

        public PluginControllerAttribute(string areaName)
        {
            AreaName = areaName;
        }
    }

    /// <summary>MVC controller served under umbraco/surface/{controller}/{action}.</summary>
    public abstract class SurfaceController : System.Web.Mvc.Controller
    {
    }
}

namespace Umbraco.Web.WebApi
{
    /// <summary>Lets only a logged-in back-office user through.</summary>
    public class UmbracoAuthorizeAttribute : AuthorizeAttribute
    {
        protected override bool IsAuthorized(HttpActionContext actionContext)
        {
            return User.GetCurrent() != null;
        }
    }

    /// <summary>Runs the action in the culture of the back-office user's language.</summary>
    public class IsBackOfficeAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(HttpActionContext actionContext)
        {
            var user = User.GetCurrent();
            if (user == null) return;
            try { Thread.CurrentThread.CurrentUICulture = new CultureInfo(user.Language); }
            catch (CultureNotFoundException) { }
        }
    }

    [UmbracoAuthorize]
    public abstract class UmbracoAuthorizedApiController : ApiController
    {
        protected User UmbracoUser { get { return umbraco.BusinessLogic.User.GetCurrent(); } }
    }

    /// <summary>Binds an action parameter to the request's query string.</summary>
    public class HttpQueryStringModelBinder : IModelBinder
    {
        public bool BindModel(HttpActionContext actionContext, ModelBindingContext bindingContext)
        {
            bindingContext.Model = new FormDataCollection(actionContext.Request.RequestUri);
            return true;
        }
    }
}

namespace Umbraco.Web.WebApi.Filters
{
    /// <summary>Tells the client how many seconds the back-office login has left (umbracoTimeOutInMinutes).</summary>
    public class UmbracoUserTimeoutFilterAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuted(HttpActionExecutedContext context)
        {
            int minutes;
            if (context.Response == null || User.GetCurrent() == null) return;
            if (!int.TryParse(System.Configuration.ConfigurationManager.AppSettings["umbracoTimeOutInMinutes"], out minutes)) minutes = 20;
            context.Response.Headers.Add("X-Umbraco-User-Seconds", (minutes * 60).ToString(CultureInfo.InvariantCulture));
        }
    }
}

namespace Umbraco.Web.Editors
{
    public abstract class UmbracoAuthorizedJsonController : Umbraco.Web.WebApi.UmbracoAuthorizedApiController
    {
    }
}
