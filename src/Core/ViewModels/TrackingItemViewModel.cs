/*
 * Obsolete view of one tracking event. Its TrackingTypeDisplay maps the integer type to fixed
 * English text: Click and Open get their names, and any other value gets an empty string. Every
 * use of the type raises an obsolete warning.
 */
using System;

namespace NewsletterStudio.Core.ViewModels
{
    [Obsolete("Don't use this model since it doesent support the new language features.")]
    public class TrackingItemViewModel
    {
        public int Id { get; set; }
        public string Email { get; set; }
        public int TrackingType { get; set; }
        public int NewsletterId { get; set; }
        public DateTime CreatedDate { get; set; }
        public string Url { get; set; }

        public string TrackingTypeDisplay
        {
            get
            {
                switch (TrackingType)
                {
                    case (int)Model.TrackingType.Click:
                        return "Click";
                    case (int)Model.TrackingType.Open:
                        return "Open";
                    default:
                        return "";
                }
            }
        }
    }
}
