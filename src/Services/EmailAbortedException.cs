/*
 * Serializable exception that carries only a message string.
 */
using System;

namespace NewsletterStudio.Services
{
    [Serializable]
    public class EmailAbortedException : Exception
    {
        public EmailAbortedException(string message) : base(message) { }
    }
}
