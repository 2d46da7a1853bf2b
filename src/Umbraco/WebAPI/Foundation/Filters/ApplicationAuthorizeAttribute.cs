/*
 * Web API filter that lets a request through only when the current back-office user has the
 * NewsletterStudio section among their applications.
 */
using System.Linq;
using System.Web.Http;
using System.Web.Http.Controllers;
using umbraco.BusinessLogic;

namespace NewsletterStudio.Umbraco.WebAPI.Foundation.Filters
{
    public class ApplicationAuthorizeAttribute : AuthorizeAttribute
    {
        /// <summary>
        /// Static switch shared by every use; when false, every request is authorized.
        /// </summary>
        internal static bool Enable = true;

        private readonly string[] _appNames;

        public ApplicationAuthorizeAttribute(params string[] appName)
        {
            _appNames = appName;
        }

        protected override bool IsAuthorized(HttpActionContext actionContext)
        {
            if (!Enable) return true;

            var currentUser = User.GetCurrent();
            if (currentUser != null)
            {
                // Matches the fixed alias; with no current user, the request is refused.
                return currentUser.Applications.Count(x=> x.alias == "NewsletterStudio") > 0;
            }
            return false;
        }
    }
}
