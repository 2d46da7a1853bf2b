/*
 * Classification of a bounced email; Unknown is zero, so it is the default value.
 */
namespace NewsletterStudio.Services.Mail
{
    public enum BounceType
    {
        Unknown = 0,
        HardBounce = 1,
        SoftBounce = 2
    }
}
