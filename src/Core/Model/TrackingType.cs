/*
 * Kinds of tracked recipient action, numbered from 1, so no member has the value zero.
 */
namespace NewsletterStudio.Core.Model
{
    public enum TrackingType
    {
        Click = 1,
        Open = 2,
    }
}
