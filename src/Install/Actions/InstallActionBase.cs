/*
 * Gives each install action the Do/Undo pair the installer calls, plus two flags that both read
 * UpgradeHelper's cached answer, so every action in one run sees the same kind of install.
 */
using NewsletterStudio.Bll;
using NewsletterStudio.Install.Actions.Upgrades;
using NewsletterStudio.Infrastucture;
using NewsletterStudio.Infrastucture.Data;
using umbraco.interfaces;

namespace NewsletterStudio.Install.Actions
{
    public abstract class InstallActionBase : IInstallAction
    {
        public abstract void Do();
        public abstract void Undo();

        public bool IsUpgrade
        {
            get { return UpgradeHelper.IsUpgrade; }
        }

        public bool IsFirstInstall
        {
            get { return !UpgradeHelper.IsUpgrade; }
        }
    }
}
