/*
 * Event data that carries only the newsletter concerned.
 */
using System;
using NewsletterStudio.Core.Model;

namespace NewsletterStudio.Infrastucture.Events
{
    public class NewsletterSentEventArgs : EventArgs
    {
        public Newsletter Newsletter { get; set; }
    }
}
