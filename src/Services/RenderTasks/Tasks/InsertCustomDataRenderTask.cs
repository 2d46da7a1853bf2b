/*
 * When custom data collection is enabled, replaces each [#field] marker in a recipient's copy of
 * the body with that field's value from the recipient's tracking data. Pre-render does nothing.
 */
using NewsletterStudio.Bll;
using NewsletterStudio.Core.Model;
using System.Text.RegularExpressions;

namespace NewsletterStudio.Services.RenderTasks.Tasks
{
    public class InsertCustomDataRenderTask : RenderTask
    {
        private EmailTrackingItem _trackingItem;

        public override void ProcessPreRender(RenderResult renderResult, RenderTaskParameters parameters)
        {
        }

        public override void ProcessUniqueItem(RenderResult renderResult, RenderTaskUniqueItemParameters parameters)
        {
            if (!ConfigManager.NewsletterStudio.ActivateCustomDataCollection)
            {
                return;
            }

            // Kept in a field because the regex match callback only receives the match.
            _trackingItem = parameters.EmailTrackingItem;

            // Captures the text up to the first closing bracket; for example, [#city] looks up the
            // key city.
            Regex regex = new Regex("\\[#([^]]*)\\]");
            renderResult.MessageBody = regex.Replace(renderResult.MessageBody, GetCustomData);
        }

        private string GetCustomData(Match match)
        {
            var fieldName = match.Groups[1].Value;

            if (_trackingItem.Data.ContainsKey(fieldName))
            {
                return _trackingItem.Data[fieldName].ToString();
            }

            // A field with no matching key becomes empty text instead of leaving the marker
            // visible.
            return string.Empty;
        }
    }
}
