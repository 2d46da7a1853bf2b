/*
 * Carries one bounce message to event handlers; Deleted requests its removal.
 */
using System;

namespace NewsletterStudio.Services.Mail
{
    public class EmailEventArgs : EventArgs
    {
        public IBounceMessage Message;
        public bool Deleted = true;
    }
}
