/*
 * Event data holding a newsletter, plus a Cancel flag and a CancelMessage that a handler can set.
 */
using System;
using NewsletterStudio.Core.Model;

namespace NewsletterStudio.Infrastucture.Events
{
    public class NewsletterSendningInitializingEventArgs : EventArgs
    {
        public Newsletter Newsletter { get; set; }
        public bool Cancel { get; set; }
        public string CancelMessage { get; set; }
    }
}
