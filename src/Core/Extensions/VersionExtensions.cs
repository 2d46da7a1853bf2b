using System;


// ReSharper disable once CheckNamespace
namespace NewsletterStudio.Core.Extensions
{
    public static class VersionExtensions
    {
        /// <summary>
        /// Method works like standard build in comparison operator '>'
        /// Example:
        ///      1.0.0.0 is equal or high than 0.0.0.0  >> TRUE
        ///      1.0.0.0 is equal or high than 1.1.0.0  >> FALSE
        /// </summary>
        /// <returns>TRUE or FALSE depending on version</returns>
        public static bool IsEqualOrHigherThan(this Version compare, Version compareWith)
        {
            // Compare == compareWith or compare > compareWith
            return compare.CompareTo(compareWith) == 0 ||
                   compare.CompareTo(compareWith) == 1;
        }

        /// <summary>
        /// Method returns string version of version number where you can specify number of digits to show.
        /// </summary>        
        public static string AsDisplayText(this Version version, int numberOfDigits = 4)
        {
            // Negative counts get past both checks and give an empty string.
            if (numberOfDigits == 0)
            {
                throw new ArgumentException("Can't show zero digits i version name");
            }
            if (numberOfDigits > 4)
            {
                throw new ArgumentException("Can't show more than 4 digits i version name");
            }

            switch (numberOfDigits)
            {
                case 1:
                    return string.Format("{0}", version.Major);
                case 2:
                    return string.Format("{0}.{1}", version.Major, version.Minor);
                case 3:
                    return string.Format("{0}.{1}.{2}", version.Major, version.Minor, version.Build);
                case 4:
                    return string.Format("{0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.Revision);
                default:
                    return "";
            }
        }
    }
}
