/*
 * Reports send-out progress by combining sent and error counts with a total. It also derives a
 * processed count and a rounded whole-number percent, both read by serialization. The Newsletter
 * must be set before either derived value is read.
 */
using System;
using Newtonsoft.Json;
using NewsletterStudio.Core.Model;

namespace NewsletterStudio.Core.ViewModels
{
    public class SendInfoViewModel
    {
        [JsonProperty("sentCount")]
        public int SentCount { get; set; }

        [JsonProperty("errorCount")]
        public int ErrorCount { get; set; }

        [JsonProperty("totalCount")]
        public int TotalCount { get; set; }

        [JsonProperty("newsletter")]
        public NewsletterViewModel Newsletter { get; set; }

        [JsonProperty("processedCount")]
        public int ProcessedCount
        {
            get
            {
                // While the newsletter is initializing, this reports 0 processed whatever the counts say.
                if (Newsletter.Status == NewsletterStatus.Initializing)
                    return 0;
                else
                    return ErrorCount + SentCount;
            }

        }

        [JsonProperty("percentFinished")]
        public int PercentFinished
        {
            get
            {
                // Zero processed, including the initializing case, short-circuits to 0 before any
                // division happens.
                if (ProcessedCount == 0)
                    return 0;

                try
                {

                    // Processed 45 of total 120 gives 37.5, which Math.Round takes to 38 because
                    // the default rounding goes to the even integer. A TotalCount of 0 gives
                    // Infinity, Convert.ToInt32 throws, and the catch returns 0.
                    return
                        Convert.ToInt32(
                            Math.Round(
                                (Convert.ToDouble(ProcessedCount)/
                                 Convert.ToDouble(TotalCount)) * 100,
                                0));
                }
                catch (Exception)
                {
                    return 0;
                }
            }
        }

    }
}
