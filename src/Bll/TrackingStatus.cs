/*
 * None carries the number of EmailTrackingStatus.Ready, so casts between the two enums line up.
 */
using NewsletterStudio.Core.Model;

namespace NewsletterStudio.Bll
{
    public enum TrackingStatus
    {
        None = (int)EmailTrackingStatus.Ready
    }
}
