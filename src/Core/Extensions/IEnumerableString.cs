using System.Collections.Generic;
using System.Linq;


// ReSharper disable once CheckNamespace
namespace NewsletterStudio.Core.Extensions
{
    public static class IEnumerableString
    {

        /// <summary>
        /// Quotes each value for SQL, doubling ', so "O'Neil" becomes 'O''Neil'.
        /// </summary>
        public static string ToSQLCommaList(this IList<string> list)
        {
            string[] array = list.ToArray();
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = "'" + array[i].Replace("'", "''") + "'";
            }
            return string.Join(",", array);
        }
    }
}
