/*
 * Extends the send request with content-node details for the send-out property. Its JSON includes
 * every base field plus sent state, node id, access flag, subject and sender settings.
 */
using Newtonsoft.Json;

namespace NewsletterStudio.Core.ViewModels
{
    public class SendOutPropertyViewModel : SendNewsletterViewModel
    {
        [JsonProperty("isSent")]
        public bool IsSent { get; set; }

        /// <summary>
        /// Here ContentNodeId is a non-null int, while NewsletterViewModel has a nullable one, so a
        /// missing value becomes 0.
        /// </summary>
        [JsonProperty("contentNodeId")]
        public int ContentNodeId { get; set; }

        [JsonProperty("currentUserHasAccess")]
        public bool CurrentUserHasAccess { get; set; }

        [JsonProperty("emailSubject")]
        public string EmailSubject { get; set; }

        [JsonProperty("forceSenderDefaults")]
        public bool ForceSenderDefaults { get; set; }

        [JsonProperty("senderName")]
        public string SenderName { get; set; }

        [JsonProperty("senderEmail")]
        public string SenderEmail { get; set; }
    }
}
