/*
 * Result of a bulk subscriber add, serialised to JSON under camel-case names. The two counts are
 * derived from the duplicates list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using NewsletterStudio.Core.Model;

namespace NewsletterStudio.Infrastucture.Services.DTO
{
    public class AddListOfSubscribersResponse
    {
        [JsonProperty("duplicates")]
        public IList<Subscriber> Duplicates { get; set; }

        [JsonProperty("totalAddCount")]
        public int TotalAddCount { get; set; }

        [JsonProperty("duplicatesCount")]
        public int DuplicatesCount
        {
            // Needs Duplicates to be set. AddListOfSubscribers always sets it, to an empty list
            // when the input was empty.
            get { return Duplicates.Count; }
        }    

        [JsonProperty("realAddCount")]
        public int RealAddCount
        {
            // Example: 10 submitted subscribers with 3 duplicates removed gives a real add count
            // of 7.
            get { return TotalAddCount - DuplicatesCount; }
        }
    }
}
