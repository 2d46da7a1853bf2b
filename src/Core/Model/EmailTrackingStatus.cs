/*
 * Send states of one email tracking item, with explicit values so they can be passed as the
 * repository's int status arguments.
 */
namespace NewsletterStudio.Core.Model
{
    public enum EmailTrackingStatus
    {
        Ready = 0,
        InProgress = 1,
        Error = 2,
        Sent = 3
    }
}
