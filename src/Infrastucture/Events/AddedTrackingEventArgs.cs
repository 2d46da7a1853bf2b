/*
 * Event payload that TrackingService raises after a tracking item is stored, carrying its type,
 * address, URL and newsletter id.
 */
using System;
using NewsletterStudio.Core.Model;

namespace NewsletterStudio.Infrastucture.Events
{
    public class AddedTrackingEventArgs : EventArgs
    {
        public TrackingType TrackingType { get; set; }

        public string Email { get; set; }

        public string Url { get; set; }

        public int NewsletterId { get; set; }
    }
}
