/*
 * Event data carrying a newsletter and a receiver count, with a settable Cancel flag and
 * CancelMessage for handlers to fill in.
 */
using System;
using NewsletterStudio.Core.Model;

namespace NewsletterStudio.Infrastucture.Events
{
    public class NewsletterSendingEventArgs : EventArgs
    {
        public Newsletter Newsletter { get; set; }
        public int ReceiversCount { get; set; }
        public bool Cancel { get; set; }
        public string CancelMessage { get; set; }
    }
}
