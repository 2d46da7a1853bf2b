/*
 * Base class for the steps the render engine runs in sequence. Each task must edit the result
 * during pre-render and may add per-recipient and preview steps. Preview falls back to the
 * pre-render step unless a task overrides it. The class also gives tasks a lazily created URL
 * encoder and the current request's scheme and host, for building absolute links.
 */
using System;
using System.Web;
using NewsletterStudio.Infrastucture;

namespace NewsletterStudio.Services.RenderTasks
{
    public abstract class RenderTask
    {
        private IUrlEncoder _urls;

        public IUrlEncoder UrlEncoder
        {
            get
            {
                // Created on first use unless an encoder was assigned through the setter first.
                if (_urls == null)
                {
                    _urls = new HttpUtilityUrlEncoder();
                }

                return _urls;
            }
            set { _urls = value; }
        }

        public abstract void ProcessPreRender(RenderResult renderResult, RenderTaskParameters parameters);

        public virtual void ProcessUniqueItem(RenderResult renderResult, RenderTaskUniqueItemParameters parameters)
        {
        }

        public virtual void ProcessPreview(RenderResult renderResult, RenderTaskParameters parameters)
        {
            this.ProcessPreRender(renderResult, parameters);
        }

        public static Uri ProtocolAndHost
        {
            get
            {
                if (HttpContext.Current != null)
                {
                    var uri = HttpContext.Current.Request.Url;
                    return new Uri(uri.Scheme + "://" + uri.Host + (uri.Port != 80 ? ":" + uri.Port : "")); 
                }
                else
                {
                    // Outside a web request, a fixed placeholder host is used.
                    return new Uri("http://unit-test/");
                }
            }
        }
    }
}
