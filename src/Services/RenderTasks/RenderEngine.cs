/*
 * Turns one newsletter into mail messages by running a configured chain of render tasks over its
 * body and subject. A pre-render pass applies the steps shared by every recipient once and keeps
 * the result. Each recipient then gets a clone of that result, on which the per-recipient steps
 * run. A preview pass runs the tasks' preview variants and marks the shared result as not
 * pre-rendered, so the next send pre-renders again.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using NewsletterStudio.Bll;
using NewsletterStudio.Bll.Configuration;
using NewsletterStudio.Core.Model;

namespace NewsletterStudio.Services.RenderTasks
{
    public class RenderEngine
    {
        private Newsletter newsletter;
        /// <summary>
        /// This working result is shared across calls. Its PreRendered flag tells Render whether
        /// the result can be reused or must be rebuilt first.
        /// </summary>
        private RenderResult renderResult;
        private List<RenderTask> _renderTasks;

        public RenderEngine(Newsletter letter)
        {
            newsletter = letter;
            renderResult = new RenderResult(newsletter);
        }

        public void PreRender()
        {
            renderResult.ResetToOrginal();

            foreach (RenderTask task in GetRenderTasks())
            {
                task.ProcessPreRender(renderResult, new RenderTaskParameters { Newsletter = newsletter });
            }

            renderResult.PreRendered = true;
        }

        public string RenderPreview()
        {
            renderResult.ResetToOrginal();

            foreach (RenderTask task in GetRenderTasks())
            {
                task.ProcessPreview(renderResult, new RenderTaskParameters { Newsletter = newsletter });
            }

            // The shared result now holds preview output, so it is flagged as not pre-rendered.
            // That makes Render pre-render again instead of sending the preview.
            renderResult.PreRendered = false;

            return renderResult.MessageBody;
        }

        public RenderResult Render(EmailTrackingItem emailTrackingItem, MailMessage message)
        {
            if (!renderResult.PreRendered)
            {
                PreRender();
            }

            // The per-recipient tasks receive this clone, not the shared result that later calls
            // to Render reuse.
            RenderResult uniqueResult = renderResult.Clone();

            foreach (RenderTask task in GetRenderTasks())
            {
                task.ProcessUniqueItem(uniqueResult, new RenderTaskUniqueItemParameters
                {
                    Newsletter = newsletter,
                    EmailTrackingItem = emailTrackingItem,
                    MailMessage = message
                });
            }

            return uniqueResult;
        }

        public MailMessage RenderNewMessage(EmailTrackingItem item)
        {
            var message = new MailMessage();
            // The sender is set before Render because the per-recipient tasks receive this same
            // message object.
            message.From = new MailAddress(newsletter.EmailFrom, newsletter.SenderName);

            RenderResult result = Render(item, message);

            // A blank or whitespace-only name gives a recipient address with no display name.
            if (!string.IsNullOrWhiteSpace(item.Name))
            {
                message.To.Add(new MailAddress(item.Email, item.Name));
            }
            else
            {
                message.To.Add(new MailAddress(item.Email));
            }

            message.Subject = result.Subject;
            message.Body = result.MessageBody;
            message.IsBodyHtml = true;

            return message;
        }

        private List<RenderTask> GetRenderTasks()
        {
            // Tasks are built once and then reused. An empty list counts as not built, so with no
            // configured tasks the configuration is read again on every call.
            if (_renderTasks != null && _renderTasks.Count > 0)
            {
                return _renderTasks;
            }

            _renderTasks = new List<RenderTask>();

            foreach (ConfigurationRenderTaskElement element in ConfigManager.NewsletterStudio.RenderTasks)
            {
                _renderTasks.Add(TaskFromType(element.Type));
            }

            return _renderTasks;
        }

        public RenderTask TaskFromType(string type)
        {
            // Type names come from configuration. Type.GetType returns null for an unknown name,
            // which makes CreateInstance throw. Each type also needs a public parameterless
            // constructor.
            return (RenderTask)Activator.CreateInstance(Type.GetType(type));
        }
    }
}
