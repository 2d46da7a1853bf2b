/*
 * Contract for one install step, with Do to perform it and Undo to take it back.
 */
using Umbraco.Core;
using Umbraco.Core.Persistence;

namespace NewsletterStudio.Install
{
    public interface IInstallAction
    {
        void Do();

        void Undo();
    }
}
