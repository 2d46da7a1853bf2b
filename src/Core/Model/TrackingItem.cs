/*
 * Tracking event record that ties an email and a URL to a newsletter; its int and date fields are
 * nullable.
 */
using System;

namespace NewsletterStudio.Core.Model
{
    public class TrackingItem
    {
        public int Id { get; set; }
        public string Email { get; set; }
        public int? TrackingType { get; set; }
        public int? NewsletterId { get; set; }
        public DateTime? CreatedDate { get; set; }
        public string Url { get; set; }
    }
}
