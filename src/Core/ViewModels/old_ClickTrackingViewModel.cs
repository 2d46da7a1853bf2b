/*
 * Holds a URL's click count against the number sent, and builds a click-rate string from the two
 * numbers.
 */
using System;

namespace NewsletterStudio.Core.ViewModels
{
    public class old_ClickTrackingViewModel
    {
        public int Count { get; set; }

        public string Url { get; set; }

        public int TotalSent { get; set; }

        public old_ClickTrackingViewModel(int totalSent)
        {
            this.TotalSent = totalSent;
        }

        public string ClickRate
        {
            get
            {
                // One click out of 3 sent gives 33.33 followed by %, written with the current
                // culture's decimal separator. A TotalSent of 0 makes the decimal division throw
                // DivideByZeroException.
                return Math.Round(Convert.ToDecimal(Count)/Convert.ToDecimal(TotalSent)*100, 2)
                                 .ToString() + "%";
            }
        }
    }
}
