/*
 * Holds the process-wide service factory: Current creates a DefaultNewsletterStudioGlobalFactory
 * on its first read, and SetGlobalFactory replaces the factory for all later reads.
 */
using NewsletterStudio.Core.Interfaces;

namespace NewsletterStudio.Infrastucture
{
    public static class GlobalFactory
    {
        /// <summary>
        /// Static, so it is shared by all requests. Passing null to SetGlobalFactory makes the next
        /// read of Current build a new default factory.
        /// </summary>
        private static INewsletterStudioGlobalFactory _globalFactory;
        public static INewsletterStudioGlobalFactory Current
        {
            get
            {
                if (_globalFactory == null)
                {
                    _globalFactory = new DefaultNewsletterStudioGlobalFactory();
                }

                return _globalFactory;
            }
        }

        public static void SetGlobalFactory(INewsletterStudioGlobalFactory factory)
        {
            _globalFactory = factory;
        }
    }
}
