// This file stands in for the host CMS (see README): page rendering, published content and property editors.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Routing;
using Newtonsoft.Json;
using Umbraco.Core.Models;
using Umbraco.Core.PropertyEditors;
using Umbraco.Core.Services;
using umbraco.cms.businesslogic.macro;
using umbraco.cms.businesslogic.template;
using umbraco.cms.businesslogic.templateControls;

namespace Umbraco.Web
{
    public class UmbracoHelper
    {
        /// <summary>
        /// The context is ignored in this stub, whereas Umbraco's UmbracoHelper keeps the
        /// UmbracoContext it is given for its lookups.
        /// </summary>
        public UmbracoHelper(UmbracoContext umbracoContext)
        {
        }

        /// <summary>The published page with the given key, or null.</summary>
        public IPublishedContent TypedContent(Guid id)
        {
            return new ContentService().GetAll().FirstOrDefault(c => c.Key == id);
        }
    }
}

namespace Umbraco.Web.Routing
{
    /// <summary>Routes a URL that is a page's url to the page, rendered with its template or ?altTemplate=alias.</summary>
    public class ContentRouteHandler : IRouteHandler, IRouteConstraint, IHttpHandler
    {
        private readonly Content _page;

        public ContentRouteHandler()
        {
        }

        private ContentRouteHandler(Content page)
        {
            _page = page;
        }

        public bool Match(HttpContextBase httpContext, Route route, string parameterName, RouteValueDictionary values, RouteDirection routeDirection)
        {
            return routeDirection == RouteDirection.IncomingRequest && Find(values[parameterName] as string) != null;
        }

        public IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            return new ContentRouteHandler(Find(requestContext.RouteData.Values["path"] as string));
        }

        private static Content Find(string path)
        {
            if (path == null) return null;
            var url = "/" + path.Trim('/');
            return new ContentService().GetAll().FirstOrDefault(c =>
                string.Equals(c.Url.TrimEnd('/').Replace(".aspx", ""), url.Replace(".aspx", ""), StringComparison.OrdinalIgnoreCase));
        }

        public bool IsReusable { get { return false; } }

        public void ProcessRequest(HttpContext context)
        {
            var template = Template.GetByAlias(context.Request.QueryString["altTemplate"] ?? _page.Template.Alias);
            if (template == null)
            {
                context.Response.StatusCode = 404;
                return;
            }
            context.Response.ContentType = "text/html";
            context.Response.Write(MacroTagParser.ReplaceTags(template.Design, (tag, attributes) =>
                tag.Equals("Item", StringComparison.OrdinalIgnoreCase) ? new Item { Field = attributes["field"] }.Render(_page) : ""));
        }
    }
}

namespace Umbraco.Core.PropertyEditors
{
    public class PreValueEditor
    {
        /// <summary>Turns the editor's form values into stored prevalues: text stays, other values become JSON.</summary>
        public IDictionary<string, PreValue> ConvertEditorToDb(IDictionary<string, object> editorValue, PreValueCollection currentValue)
        {
            return editorValue.ToDictionary(x => x.Key, x => new PreValue(x.Value as string ?? JsonConvert.SerializeObject(x.Value)));
        }
    }
}

namespace Umbraco.Web.PropertyEditors
{
    public class RichTextPropertyEditor
    {
        public PreValueEditor PreValueEditor { get; private set; }

        public RichTextPropertyEditor()
        {
            PreValueEditor = new PreValueEditor();
        }
    }
}

namespace Umbraco.Web.Models.ContentEditing
{
    /// <summary>A data type as the back-office editor posts it.</summary>
    public class DataTypeSave
    {
    }

    public class PreValueFieldSave
    {
        public string Key { get; set; }
        public object Value { get; set; }
    }
}
