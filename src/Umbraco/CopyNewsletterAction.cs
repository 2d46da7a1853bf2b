/*
 * Defines the "copy newsletter" menu action for Umbraco as one shared instance implementing
 * IAction. loadNewsletters attaches that instance to each newsletter node's menu, and
 * NewsletterTreeController adds it by type to menus of numeric newsletter ids. Every property
 * returns a fixed constant: the alias, the icon, the letter, and flags that allow permission
 * assignment and notifier display.
 */
using umbraco.interfaces;

namespace NewsletterStudio.Umbraco
{
    public class CopyNewsletterAction : IAction
    {
        /// <summary>
        /// Created once when the type is initialised, so every caller of Instance gets the same
        /// object.
        /// </summary>
        private static readonly CopyNewsletterAction m_instance = new CopyNewsletterAction();
        public static CopyNewsletterAction Instance
        {
            get
            {
                return m_instance;
            }
        }

        #region IAction Members

        public string Alias
        {
            get
            {
                return "copyNewsletter";
            }
        }

        public bool CanBePermissionAssigned
        {
            get
            {
                return true;
            }
        }

        public string Icon
        {
            get
            {
                return "globe";
            }
        }

        public string JsFunctionName
        {
            get
            {
                return "";
            }
        }

        public string JsSource
        {
            get
            {
                return "";
            }
        }

        public char Letter
        {
            get
            {
                return 'J';
            }
        }

        public bool ShowInNotifier
        {
            get
            {
                return true;
            }
        }


        #endregion
    }
}
