/*
 * Response envelope with a message, a success flag and free-form data; ApiActionResponse adds the
 * id of the item acted on.
 */
using Newtonsoft.Json;

namespace NewsletterStudio.Umbraco.WebAPI.Foundation
{
    public class ApiActionResponse : ApiResponse
    {
        [JsonProperty("id")]
        public int Id { get; set; }
    }

    public class ApiResponse
    {
        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("success")]
        public bool Success { get; set; }

        [JsonProperty("data")]
        public object Data { get; set; }
    }
}
