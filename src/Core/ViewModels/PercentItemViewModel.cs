using System;
using Newtonsoft.Json;

namespace NewsletterStudio.Core.ViewModels
{
    public class PercentItemViewModel
    {
        /// <summary>
        /// Count is stored as given and Percent is count/total*100, rounded to percentDecimalCount
        /// places, or 0 when total is 0. For example, total 3 and count 1 give 33.33.
        /// </summary>
        public PercentItemViewModel(int total, int count, int percentDecimalCount = 2)
        {
            this.Count = count;
            // The division is done in decimal to avoid binary rounding. Math.Round on a decimal
            // uses banker's rounding by default.
            this.Percent = total == 0 ? 0 : Math.Round(Convert.ToDecimal(this.Count) / Convert.ToDecimal(total) * 100,
                percentDecimalCount);
        }

        [JsonProperty("count")]
        public int Count { get; set; }

        [JsonProperty("percent")]
        public decimal Percent { get; set; }
    }
}
