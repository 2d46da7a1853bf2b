/*
 * Fills per-recipient merge fields in each recipient's copy of the result. In the subject it fills
 * name and email; in the body it fills subject, email, name, subscription alias and the compressed
 * tracking email. Preview swaps name, email and subject for sample text, and pre-render does
 * nothing.
 */
using NewsletterStudio.Core.Interfaces;
using System.Text.RegularExpressions;
using NewsletterStudio.Infrastucture;

namespace NewsletterStudio.Services.RenderTasks.Tasks
{
    public class ReplaceUniqMergeFieldsRenderTask : RenderTask
    {
        public override void ProcessPreRender(RenderResult renderResult, RenderTaskParameters parameters)
        {
            //Noop
        }

        public override void ProcessUniqueItem(RenderResult renderResult, RenderTaskUniqueItemParameters parameters)
        {
            ICompressor compressor = GlobalFactory.Current.Compressor;
            // The subject is merged first, so [subject] in the body receives the recipient's
            // personalised subject.
            HandleSubject(renderResult, parameters);
            string messageBody = renderResult.MessageBody;
            messageBody = messageBody.Replace("[subject]", renderResult.Subject);
            messageBody = messageBody.Replace("[email]", parameters.EmailTrackingItem.Email);
            messageBody = messageBody.Replace("[name]", parameters.EmailTrackingItem.Name);
            // Matches the URL-encoded form of the placeholder, case-insensitively. That form
            // appears when a link holding the placeholder was encoded as a whole, as the
            // click-tracking task does with its target URL.
            messageBody = Regex.Replace(messageBody, UrlEncoder.Encode("[subscriptionid]"), UrlEncoder.Encode(parameters.EmailTrackingItem.SubscriptionAlias.ToString()), RegexOptions.IgnoreCase);
            // The email is compressed and then encoded twice. The raw and the encoded placeholder
            // forms both receive this same value.
            messageBody = messageBody.Replace("[trackemail]", UrlEncoder.Encode(UrlEncoder.Encode(compressor.Compress(parameters.EmailTrackingItem.Email))));
            messageBody = Regex.Replace(messageBody, UrlEncoder.Encode("[trackemail]"), UrlEncoder.Encode(UrlEncoder.Encode(compressor.Compress(parameters.EmailTrackingItem.Email))), RegexOptions.IgnoreCase);

            renderResult.MessageBody = messageBody;
        }

        public override void ProcessPreview(RenderResult renderResult, RenderTaskParameters parameters)
        {
            string messageBody = renderResult.MessageBody;
            messageBody = messageBody.Replace("[email]", "email@example.com");
            messageBody = messageBody.Replace("[name]", "Subscriber Name");
            messageBody = messageBody.Replace("[subject]", "Subject");
            renderResult.MessageBody = messageBody;
        }

        public void HandleSubject(RenderResult renderResult, RenderTaskUniqueItemParameters parameters)
        {
            // Only [name] and [email] are merged in the subject; for example, "Hi [name]" with the
            // name Ann becomes "Hi Ann".
            renderResult.Subject = renderResult.Subject.Replace("[name]", parameters.EmailTrackingItem.Name);
            renderResult.Subject = renderResult.Subject.Replace("[email]", parameters.EmailTrackingItem.Email);
        }
    }
}
