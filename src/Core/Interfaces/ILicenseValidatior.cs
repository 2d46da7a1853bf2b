/*
 * Reports whether the running license is a trial.
 */
namespace NewsletterStudio.Core.Interfaces
{
    public interface ILicenseValidatior
    {
        bool IsTrial();
    }
}
