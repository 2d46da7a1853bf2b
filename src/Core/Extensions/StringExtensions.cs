using System;

namespace NewsletterStudio.Core.Extensions
{    
    public static class StringExtensions
    {
        /// <summary>
        /// Removes the given string from the end of the given string
        /// </summary>
        /// <param name="value"></param>
        /// <param name="forRemoving"></param>
        /// <returns></returns>
        public static string TrimEnd(this string value, string forRemoving)
        {
            if (string.IsNullOrEmpty(value)) return value;// return if null or empty;
            if (string.IsNullOrEmpty(forRemoving)) return value;// return if forRemoving null or empty;

            //repeatedly remove the trailing string if found
            while (value.EndsWith(forRemoving, StringComparison.InvariantCultureIgnoreCase))
            {
                value = value.Remove(value.LastIndexOf(forRemoving, StringComparison.InvariantCultureIgnoreCase));
            }
            return value;
        }

        /// <summary>
        /// Removes characters that are reprisented as ../ or ..\ in a string,
        /// used for making strings path safe.
        /// all string in Newsletter Studio that are used for paths MUST first be "path safed"
        /// using this method.
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string MakePathSafe(this string str)
        {
            string result = str;
            string previous;
            do
            {
                previous = result;
                result = result.Replace("../", "").Replace("..\\", "");
            }
            while (result != previous);
            return result;
        }

        /// <summary>
        /// Returns a boolean true if a string is numeric
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsNumeric(this string value)
        {
            var ok = false;
            try
            {
                var i = 0;
                ok = int.TryParse(value, out i);
            }
            catch (Exception)
            {   
                return ok;
            }
            return ok;
        }
    }
}
